/*
 * Drives the reward presentation of this partial CUI class: a gacha reveal sequence and a
 * rewarded-video ad flow, plus a few store links and small helpers. GachaEffectStart shows an
 * intro effect chosen by m_btGachaType and m_btGachaCount. On a timer it hands off to
 * GachaEffectInvoke, which takes one entry at a time from the parallel m_lstGachaIndex and
 * m_lstGachaCount queues until they are empty. For ads, playAdsVideo records m_eAdsType and then
 * either spends a held item or asks the Android layer for permission; the permission reply reaches
 * goPlayAdsVideo, which starts the selected network's video. Each network's completion path ends
 * in MovieSuccess, which grants life, gold or cash. m_bStartMovieAd and m_dtStartMovieAd are
 * shared between the start step and the reward step so the ad can be timed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public partial class CUI : MonoBehaviour {

	#region UIExtension
	/// <summary>
	/// Store link handlers: each passes a fixed market URI with a package id to
	/// Application.OpenURL.
	/// </summary>
	private void EH_btn_battlesquad() {
		Application.OpenURL("market://details?id=com.calmetro.battlesquad");
	}

	private void EH_btn_dungeonbreakers() {
		Application.OpenURL("market://details?id=com.calmetro.dungeonbreakers");
	}
    #endregion

    #region DungeonAdventure
    /// <summary>
    /// Starts the reveal: it spawns the intro effect, sets its central image and text from
    /// m_btGachaType, then schedules GachaEffectInvoke after fDelay seconds (1, or 2 for the
    /// tournament cases). m_lstGachaIndex should already hold the items to show, because
    /// GachaEffectInvoke ends the sequence at once when that queue is empty.
    /// </summary>
    public void GachaEffectStart() {
        GameObject objEff = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/core_gacha_fx_set"));
        AddDynamicUI(objEff.transform, "Anchor", string.Empty);
        // The effect keeps the topmost popup's depth minus 100 on z, with x and y set to 0. For
        // example, a popup at z -50 puts the effect at z -150.
        Vector3 vLocal = GetLocalPosition(GetLastPopupUIName());
        vLocal.x = vLocal.y = 0;
        vLocal.z = vLocal.z - 100;
        SetLocalPosition(objEff.name, vLocal);
        float fDelay = 1.0f;
        // The byte m_btGachaCount means something different in each case: single versus pack for
        // gold and cash, an index into CDefine.fPotentialExp for potential, and a direction (1 up,
        // 2 down) for pvp_grobal.
        switch (m_btGachaType) {
        case (byte)CAdventureControl.e_GachaType.gold:
            if (m_btGachaCount == 1)
                EditUISprite("core_mix_image", "core_gold");
            else
                EditUISprite("core_mix_image", "core_gold_pack");
            break;
        case (byte)CAdventureControl.e_GachaType.cash:
            if (m_btGachaCount == 1)
                EditUISprite("core_mix_image", "core_ruby");
            else
                EditUISprite("core_mix_image", "core_ruby_pack");
            break;
        case (byte)CAdventureControl.e_GachaType.normal:
            EditUISprite("core_mix_image", "core_gacha_normal");
            break;
        case (byte)CAdventureControl.e_GachaType.gachacontinue:
            EditUISprite("core_mix_image", "core_gacha_high");
            break;

        case (byte)CAdventureControl.e_GachaType.potential:
           {
                EditUISprite("core_mix_image", "material_image300");
                ActiveUI("txt_core_mix", true);

                CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                // Reads the multiplier at index m_btGachaCount and falls back to index 0 when the
                // count is past the end. With a three-entry array, a count of 2 reads entry 2 and
                // a count of 3 reads entry 0.
                float fPotential = ((float)CDefine.fPotentialExp.Length <= m_btGachaCount ? CDefine.fPotentialExp[0] : CDefine.fPotentialExp[m_btGachaCount]);
                // A multiplier of exactly 1.0 shows only the title. Any other value adds a block
                // after a blank line with the multiplier, such as " X 1.5".
                if (fPotential == 1.0f)
                    EditUILabelText("txt_core_mix", SbString(langControl.GetText(20001785)));
                else
                    EditUILabelText("txt_core_mix", SbString(langControl.GetText(20001785), "\n\n", langControl.GetText(10000003), " X ", fPotential));
           }
           break;
        case (byte) CAdventureControl.e_GachaType.pvp_grobal:
            // Tournament results wait 2 seconds instead of 1 before the first item appears.
            fDelay = 2;
            EditUISprite("core_mix_image", "Leaderboards");
            ActiveUI("txt_core_mix_tournament", true);
            // Counts other than 1 or 2 hide both arrows, and neither label branch below runs, so
            // the tournament text is left unset.
            ActiveUI("core_mix_arrow_up", m_btGachaCount == 1);
            ActiveUI("core_mix_arrow_down", m_btGachaCount == 2);

            {
                CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
                cTournament _tournament = advanceControl.GetTournament(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentIndex);
                // When the stored tournament index finds no tournament, tinting is skipped and the
                // image and label keep their current colors.
                if (_tournament != null)
                {
                    SetColor(SbString("core_mix_image"), advanceControl.GetMasteryColor((byte)_tournament.eGrade));
                    SetColor(SbString("txt_core_mix_tournament"), advanceControl.GetMasteryColor((byte)_tournament.eGrade));
                }

                CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                if (m_btGachaCount == 1)
                    EditUILabelText("txt_core_mix_tournament", SbString(advanceControl.GetTournamentName(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentIndex), "\n\n", langControl.GetText(20001807)));
                else if (m_btGachaCount == 2)
                    EditUILabelText("txt_core_mix_tournament", SbString(advanceControl.GetTournamentName(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentIndex), "\n\n", langControl.GetText(20001808)));
            }
            break;
        // Same layout as pvp_grobal, but with one fixed message and no arrows.
        case (byte) CAdventureControl.e_GachaType.pvp_rank_up:
            fDelay = 2;
            EditUISprite("core_mix_image", "Leaderboards");
            ActiveUI("txt_core_mix_tournament", true);
            {
                CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
                cTournament _tournament = advanceControl.GetTournament(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentIndex);
                if (_tournament != null)
                {
                    SetColor(SbString("core_mix_image"), advanceControl.GetMasteryColor((byte)_tournament.eGrade));
                    SetColor(SbString("txt_core_mix_tournament"), advanceControl.GetMasteryColor((byte)_tournament.eGrade));
                }

                CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                EditUILabelText("txt_core_mix_tournament", SbString(advanceControl.GetTournamentName(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentIndex), "\n\n", langControl.GetText(20001802)));
            }
            break;
        case (byte) CAdventureControl.e_GachaType.awakeitem:
           {
                EditUISprite("core_mix_image", "material_image300");
                ActiveUI("txt_core_mix", true);

                CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                EditUILabelText("txt_core_mix", SbString(langControl.GetText(20001785)));

                // The message is shown once and then cleared, so a later awakeitem reveal without
                // a new message does not show it again.
                if (!string.IsNullOrEmpty(m_strPotentialMessage))
                {
                    ActiveUI("txt_core_potential_up1", true);
                    EditUILabelText("txt_core_potential_up1", m_strPotentialMessage);
                    m_strPotentialMessage = string.Empty;
                }
            }
            break;
        }
        // Invoke calls by method name. Renaming GachaEffectInvoke means updating this string, the
        // CancelInvoke strings and the skip-button link as well.
        Invoke("GachaEffectInvoke", fDelay);
    }

    /// <summary>
    /// Coroutine variant: waits fDelay seconds, appends the item indices and counts to the shared
    /// queues, then shows the first entry at once. The two lists are appended separately, so
    /// callers must pass them with equal length for later pairs to line up.
    /// </summary>
    public IEnumerator DelayGachaEffectInvoke(float fDelay, List<int> lstItem, List<int> lstCount)
    {
        yield return new WaitForSeconds(fDelay);

        for (int i = 0; i < lstItem.Count; i++)
            m_lstGachaIndex.Add(lstItem[i]);
        for (int i = 0; i < lstCount.Count; i++)
            m_lstGachaCount.Add(lstCount[i]);

        GachaEffectInvoke();
    }

    /// <summary>
    /// Shows one queued item per call. It removes the previous effect objects, takes the front
    /// index/count pair, displays it, and schedules itself again in 1.5 seconds, or GachaEffectEnd
    /// after the last item. It is also the skip button's handler, so CancelInvoke first drops any
    /// pending timed call; without that, a skip would let the old timer fire too and advance twice.
    /// </summary>
    public void GachaEffectInvoke() {
        CancelInvoke("GachaEffectInvoke");
        RemoveDynamicUI("core_gacha_fx_set(Clone)");
        RemoveDynamicUI("core_mix_set(Clone)");
        // An empty queue, whether at the start or after a skip, ends the sequence without spawning
        // core_mix_set.
        if (m_lstGachaIndex.Count == 0) {
            GachaEffectEnd();
            return;
        }
        GameObject objEff = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/core_mix_set"));
        AddDynamicUI(objEff.transform, "Anchor", string.Empty);
        Vector3 vLocal = GetLocalPosition(GetLastPopupUIName());
        vLocal.x = vLocal.y = 0;
        vLocal.z = vLocal.z - 100;
        SetLocalPosition(objEff.name, vLocal);
        // The skip button is linked only while more items follow this one; on the last item it is
        // not linked here.
        if (m_lstGachaIndex.Count > 1) {
            EditButtonLinkScript("Btt_skip", this);
            EditButtonLinkFunction("Btt_skip", "GachaEffectInvoke");
        }
        // The two queues are read as pairs from the front, so m_lstGachaCount must have at least
        // as many entries as m_lstGachaIndex or this indexing throws.
        int iIndex = m_lstGachaIndex[0];
        int iCount = m_lstGachaCount[0];
        m_lstGachaIndex.RemoveAt(0);
        m_lstGachaCount.RemoveAt(0);
        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CItem.e_Type eType = itemControl.GetItemType(iIndex);
        // One type image is enabled per item. CItem.e_Type.max is treated as unknown: it hides the
        // caption and the description, shows no type image and matches no case below.
        ActiveUI("txt_item_get", eType != CItem.e_Type.max);
        ActiveUI("core_image", eType == CItem.e_Type.rune);
        ActiveUI("material_image", eType == CItem.e_Type.material);
        ActiveUI("etc_image", eType == CItem.e_Type.etc);
        ActiveUI("part_image", eType == CItem.e_Type.part);
        ActiveUI("relic_image", eType == CItem.e_Type.relic);
        ActiveUI("cha_image", eType == CItem.e_Type.character);
        ActiveUI("txt_core_mix_02", eType != CItem.e_Type.max);
        ActiveUI("core_mix_Lv", false);
        ActiveUI("core_mix_Lv02", false);
        // The caption defaults to text 10000542; the character case overwrites it with 10010745.
        EditUILabelText("txt_item_get", 10000542);
        switch (eType) {
        // Runes never show a count. The label gets the rune's name id, and the description comes
        // from strRuneOption.
        case CItem.e_Type.rune:
            EditUISprite("core_image", itemControl.GetRuneInfo(iIndex).strIcon);
            EditUILabelText("txt_core_mix", itemControl.GetRuneInfo(iIndex).iCodeName);
            EditUILabelText("txt_core_mix_02", strRuneOption(null, itemControl.GetRuneInfo(iIndex)));
            break;
        case CItem.e_Type.material:
            EditUISprite("material_image", itemControl.GetMaterialInfo(iIndex).strIcon);
            // A count above 1 appends " x " and the comma-formatted count to the localized name,
            // e.g. a count of 3 appends " x 3". A count of 1 or less passes the name id directly.
            if (iCount > 1)
                EditUILabelText("txt_core_mix", SbString(langControl.GetText(itemControl.GetMaterialInfo(iIndex).iCodeName), " x ", InsertComma(iCount.ToString())));
            else
                EditUILabelText("txt_core_mix", itemControl.GetMaterialInfo(iIndex).iCodeName);
            EditUILabelText("txt_core_mix_02", langControl.GetText(itemControl.GetMaterialInfo(iIndex).iCodeExplain));
            break;
        case CItem.e_Type.etc:
            EditUISprite("etc_image", itemControl.GetEtcInfo(iIndex).strIcon);
            if (iCount > 1)
                EditUILabelText("txt_core_mix", SbString(langControl.GetText(itemControl.GetEtcInfo(iIndex).iCodeName), " x ", InsertComma(iCount.ToString())));
            else
                EditUILabelText("txt_core_mix", itemControl.GetEtcInfo(iIndex).iCodeName);
            EditUILabelText("txt_core_mix_02", langControl.GetText(itemControl.GetEtcInfo(iIndex).iCodeExplain));
            break;
        case CItem.e_Type.relic:
            EditUISprite("relic_image", itemControl.GetRelicInfo(iIndex).strIcon);
            if (iCount > 1)
                EditUILabelText("txt_core_mix", SbString(langControl.GetText(itemControl.GetRelicInfo(iIndex).iCodeName), " x ", InsertComma(iCount.ToString())));
            else
                EditUILabelText("txt_core_mix", itemControl.GetRelicInfo(iIndex).iCodeName);
            EditUILabelText("txt_core_mix_02", strRelricOption(itemControl.GetRelicInfo(iIndex)));
            break;
        case CItem.e_Type.part:
            EditUISprite("part_image", itemControl.GetPartInfo(iIndex).strIcon);
            if (iCount > 1)
                EditUILabelText("txt_core_mix", SbString(langControl.GetText(itemControl.GetPartInfo(iIndex).iCodeName), " x ", InsertComma(iCount.ToString())));
            else
                EditUILabelText("txt_core_mix", itemControl.GetPartInfo(iIndex).iCodeName);
            EditUILabelText("txt_core_mix_02", langControl.GetText(itemControl.GetPartInfo(iIndex).iCodeExplain));
            break;
        case CItem.e_Type.character:
            EditUISprite("cha_image", itemControl.GetItemChaInfo(iIndex).strIcon);
            if (iCount > 1)
                EditUILabelText("txt_core_mix", SbString(langControl.GetText(itemControl.GetItemChaInfo(iIndex).iCodeName), " x ", InsertComma(iCount.ToString())));
            else
                EditUILabelText("txt_core_mix", itemControl.GetItemChaInfo(iIndex).iCodeName);
            EditUILabelText("txt_item_get", 10010745);
            EditUILabelText("txt_core_mix_02", langControl.GetText(itemControl.GetItemChaInfo(iIndex).iCodeExplain));
            break;
        }
        // The check comes after the removal, so entering with one item left shows that item and
        // then schedules GachaEffectEnd.
        if (m_lstGachaIndex.Count > 0)
            Invoke("GachaEffectInvoke", 1.5f);
        else
            Invoke("GachaEffectEnd", 1.5f);
    }

    /// <summary>
    /// Cancels any pending advance and removes the item display; the intro effect was already
    /// removed by GachaEffectInvoke.
    /// </summary>
    void GachaEffectEnd() {
        CancelInvoke("GachaEffectInvoke");
        RemoveDynamicUI("core_mix_set(Clone)");
    }

    /// <summary>
    /// Reads the list of new characters stored as UI data under the clicked GameObject's name and
    /// passes it to the tutorial control. When there is no data, it just closes the top popup.
    /// </summary>
    void GetNewCharacter(object data) {
        if (GetUIData(((GameObject)data).name) == null) {
            RemovePopupUI();
            return;
        }
        List<stNewCharacter> lstNewChar = (List<stNewCharacter>)GetUIData(((GameObject)data).name);
        CTutorialControl tutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        tutorialControl.GetNewCharacter(lstNewChar);
    }
    #endregion

    #region ad
    /// <summary>
    /// Opens the offer wall in two steps: this asks the Android layer to check account permission,
    /// and onCheckPermissionAccount opens the wall only when the reply is exactly "YES".
    /// </summary>
    void requestAdpopcorn()
    {
        AndroidManager.Instance.requestCheckPermissionAccount();
    }

    void onCheckPermissionAccount(string strValue)
    {
        if (string.IsNullOrEmpty(strValue))
            return;

        if (strValue == "YES")
        {
            openAdpopcorn();
        }
    }

    /// <summary>
    /// Reply handler for the storage permission request. "YES_STORAGE" prepares the file path and
    /// storage before marking the check done, "YES" marks it done without that work, and "NO"
    /// clears m_bRequestPermissionStorage. Null, empty or any other reply changes nothing.
    /// </summary>
    void onCheckPermissionStorage(string strValue)
    {
        if (string.IsNullOrEmpty(strValue))
            return;

        if (strValue == "YES_STORAGE")
        {
            CSingleton<CFileControl>.Instance.CheckFilePath();
            CSingleton<CFileControl>.Instance.CheckPermissionStorage();
            m_bCheckPermissionStorage = true;
        }
        else if (strValue == "YES")
        {
            m_bCheckPermissionStorage = true;
        }
        else if (strValue == "NO")
        {
            m_bRequestPermissionStorage = false;
        }
    }

    void openAdpopcorn()
    {
        CSingletonMono<IgaworksManager>.newInstance.OpenOfferWall();
    }

    /// <summary>
    /// Shows the offer wall menu through the manager's newInstance accessor.
    /// </summary>
    void requestTapjoy()
    {
        CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.OfferWall);
    }

    /// <summary>
    /// ad_was_shown is not read here. Whether a reward is given is decided only by the elapsed-time
    /// check in MovieSuccess.
    /// </summary>
    void OnVideoFinished(bool ad_was_shown)
    {
        MovieSuccess(COptionControl.e_SelectVideoAds.adColony);
    }

    /// <summary>
    /// Handles AppLovin event strings. Most branches match with Contains, so an event only needs to
    /// include the keyword; the load-failure case needs an exact match. A loaded interstitial is
    /// passed to MovieSuccess, which grants the reward only if more than 5 seconds have passed
    /// since the ad started.
    /// </summary>
    void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("DISPLAYEDINTER")) {
            EH_btn_popup_empty();
        }
        // The interstitial ad view has been closed.
        else if (ev.Contains("HIDDENINTER")) {
            EH_btn_popup_empty();
            AppLovin.PreloadInterstitial(null); //Load a new Interstitial ad after the current one is hidden.
        }
        // An interstitial ad was successfully loaded.
        else if (ev.Contains("LOADEDINTER")) {
            MovieSuccess(COptionControl.e_SelectVideoAds.appLovin);
        } else if (string.Equals(ev, "LOADINTERFAILED")) {
            EH_btn_popup_empty();

            CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // The failure message uses the same text id as the other ad failure paths.
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(10010920));
        }
        // A rewarded video was successfully displayed and rewarded to the user.
        else if (ev.Contains("REWARDAPPROVEDINFO")) {
            // The format is "REWARDAPPROVEDINFO|AMOUNT|CURRENCY"
            char split = '|';
            string[] arr = ev.Split(split);

            double amount       = double.Parse(arr[1]);  // "AMOUNT"
            string currencyName = arr[2];                // "CURRENCY"
        }
        // A rewarded video was successfully loaded.
        else if (ev.Contains("LOADEDREWARDED")) {
        }
        // A rewarded video failed to load.
        else if (ev.Contains("LOADREWARDEDFAILED")) {
        }
        // A rewarded video was closed.  Preload the next rewarded video.
        else if (ev.Contains("HIDDENREWARDED")) {
            AppLovin.LoadRewardedInterstitial(null);
        }
    }

    void OnEnable()
    {
        // Passes this GameObject's name to AppLovin as the listener for its event messages.
        AppLovin.SetUnityAdListener(name);
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Parses a "type|a.b.c" reply and acts only on type 19. Each of the three parts is multiplied
    /// by 10 when below 10, then packed as a*10000 + b*100 + c. For "3.1.5" that gives 30, 10, 50 =
    /// 301050, while the fixed "2.0.0" gives 20, 0, 0 = 200000. Since 200000 &lt;= 301050,
    /// bKitkat_ArtRuntime is set. Replies with fewer than two fields or without exactly three dot
    /// parts are ignored, and a non-numeric part makes int.Parse throw.
    /// </summary>
    private void onCheckRuntimeMode(string strValue)
    {
        if (string.IsNullOrEmpty(strValue) == true)
            return;

        string[] result = strValue.Split('|');
        if (result == null)
            return;

        if (result.Length < 2)
            return;

        int appType = int.Parse(result[0]);
        if (appType != 19)
            return;

        string oldVersion = result[1];
        string[] newVersion = { "2", "0", "0" };
        string[] arrVersionString = oldVersion.Split('.');
        if (arrVersionString.Length == 3 && newVersion.Length == 3)
        {
            int iVersionOld1 = int.Parse(arrVersionString[0]);
            if (iVersionOld1 < 10)
                iVersionOld1 = iVersionOld1 * 10;

            int iVersionOld2 = int.Parse(arrVersionString[1]);
            if (iVersionOld2 < 10)
                iVersionOld2 = iVersionOld2 * 10;

            int iVersionOld3 = int.Parse(arrVersionString[2]);
            if (iVersionOld3 < 10)
                iVersionOld3 = iVersionOld3 * 10;

            int iVersionNew1 = int.Parse(newVersion[0]);
            if (iVersionNew1 < 10)
                iVersionNew1 = iVersionNew1 * 10;

            int iVersionNew2 = int.Parse(newVersion[1]);
            if (iVersionNew2 < 10)
                iVersionNew2 = iVersionNew2 * 10;

            int iVersionNew3 = int.Parse(newVersion[2]);
            if (iVersionNew3 < 10)
                iVersionNew3 = iVersionNew3 * 10;


            int iVersionOld = iVersionOld1 * 10000 + iVersionOld2 * 100 + iVersionOld3;
            int iVersionNew = iVersionNew1 * 10000 + iVersionNew2 * 100 + iVersionNew3;

            if (iVersionNew <= iVersionOld)
            {
                CSingleton<CGlobalUI>.Instance.bKitkat_ArtRuntime = true;
            }
        }
    }

    /// <summary>
    /// Handler for the combined permission request. Only "YES_STORAGE" does any work, preparing the
    /// file path and saving; every other reply is ignored.
    /// </summary>
    void onCheckPermissionAll(string strValue)
    {
        if (string.IsNullOrEmpty(strValue))
            return;

        if (strValue == "YES_STORAGE")
        {
            CSingleton<CFileControl>.Instance.CheckFilePath();
            CSingleton<CFileControl>.Instance.SaveFile(false);
        }
    }

    /// <summary>
    /// Reply to the permission check started by playAdsVideo. "YES_STORAGE" first saves the game
    /// file, then both it and "YES" continue to goPlayAdsVideo; any other reply stops the ad flow
    /// here.
    /// </summary>
    void onCheckPermissionMovie(string strValue)
    {
        if (string.IsNullOrEmpty(strValue))
            return;

        if (strValue == "YES_STORAGE")
        {
            CSingleton<CFileControl>.Instance.CheckFilePath();
            CSingleton<CFileControl>.Instance.SaveFile(false);
            goPlayAdsVideo();
        }
        if (strValue == "YES")
        {
            goPlayAdsVideo();
        }
    }

    /// <summary>
    /// Entry point from an ad button. The ads type is stored as UI data under the button's
    /// GameObject name and kept in m_eAdsType for MovieSuccess to read later. If the user holds
    /// item 440007, one is spent and the reward is paid at once through MovieSuccess with none,
    /// skipping the ad and its timing check. Otherwise a permission check starts the video path.
    /// </summary>
    public void playAdsVideo(object data) {
        if (GetUIData(((GameObject)data).name) == null)
        {
            return;
        }
        m_eAdsType = (CUserInfo.e_AdsType)GetUIData(((GameObject)data).name);

        CUserInfo UserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // With iTodayAdsLifeCount at 5 or more, a life request only shows a message. MovieSuccess
        // increments this count for each life reward, so this caps life ads at five per day.
        if ((int)m_eAdsType == (int)CUserInfo.e_AdsType.life && 5 <= CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount)
        {            
            CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(20000889));
            return;
        }

        if (UserInfo.GetItemCount(440007) > 0)
        {
            UserInfo.AddItem(440007, -1);

            CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // The message fills [value1] with the item's name text and [value2] with the count
            // left after spending, e.g. 3 held shows 2.
            string text = langControl.GetText(32100121).Replace("[value1]", langControl.GetText(32100119)).Replace("[value2]", UserInfo.GetItemCount(440007).ToString());
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, text);

            MovieSuccess(COptionControl.e_SelectVideoAds.none);
        }
        else
        {
            AndroidManager.Instance.requestCheckPermissionMovie();
        }
    }

    /// <summary>
    /// Starts the video from the network chosen in options. It stops with a message when the
    /// network check fails, and ignores calls within 1000 ms of the last start, so a double tap or
    /// repeated permission reply cannot launch two ads. Each network case records the start flag
    /// and time that MovieSuccess checks, shows an empty popup and sets m_eReview to ad.
    /// </summary>
    private void goPlayAdsVideo()
    {
        if (!AndroidManager.Instance.requestDirectCheckNetworkState())
        {
            CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(10000255));
            return;
        }

        if ((DateTime.Now - m_dtStartMovieAd).TotalMilliseconds < 1000)
        {
            return;
        }

        COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        COptionControl.e_SelectVideoAds eSelectVideoAds = optionControl.GetSelectVideoAds();
        // The ad menu button is disabled before the switch, including in the none case where no ad
        // starts.
        SetUIButtonEnabled("Btt_show_ADpop_menu03", false);
        switch (eSelectVideoAds)
        {
            case COptionControl.e_SelectVideoAds.none:
                {
                    CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                    CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(10010920));
                }
                break;
            case COptionControl.e_SelectVideoAds.unityAds:
                {
                    m_bStartMovieAd = true;
                    m_dtStartMovieAd = DateTime.Now;

                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                    m_eReview = e_Review.ad;
                    string zone = "rewardedVideoZone";

                    ShowOptions options = new ShowOptions();
                    // Only Failed and Finished are handled here; any other result grants nothing
                    // and leaves the empty popup in place.
                    options.resultCallback = result =>  {
                        if (result == ShowResult.Failed)
                        {
                            EH_btn_popup_empty();

                            CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                            CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(10010920));
                        }
                        else if(result == ShowResult.Finished)
                        {
                            MovieSuccess(COptionControl.e_SelectVideoAds.unityAds);
                        }
                    };

                    Advertisement.Show(zone, options);
                }
                break;
            case COptionControl.e_SelectVideoAds.admob:
                {
                    m_bStartMovieAd = true;
                    m_dtStartMovieAd = DateTime.Now;

                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                    m_eReview = e_Review.ad;
                    CSingletonMono<AdMobManager>.newInstance.UserOptToWatchAd();
                }
                break;
            case COptionControl.e_SelectVideoAds.appLovin:
                {
                    m_bStartMovieAd = true;
                    m_dtStartMovieAd = DateTime.Now;

                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                    m_eReview = e_Review.ad;
                    AppLovin.ShowInterstitial();
                }
                break;
            case COptionControl.e_SelectVideoAds.adColony:
                {
                    m_bStartMovieAd = true;
                    m_dtStartMovieAd = DateTime.Now;

                    CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                    m_eReview = e_Review.ad;
                    AdColony.ShowVideoAd(CDefine.ADCOLONY_ZONE_ID);
                }
                break;
        }
    }

    /// <summary>
    /// Grants the ad reward and shows the result popup. A real ad counts only when m_bStartMovieAd
    /// is set and more than 5000 ms have passed since goPlayAdsVideo recorded the start; none
    /// bypasses both checks, which is how the item path pays out. For example, a callback 3 seconds
    /// after the start only clears the popup. A callback at 6 seconds pays out and clears
    /// m_bStartMovieAd, so a second callback for the same ad pays nothing.
    /// </summary>
    public void MovieSuccess(COptionControl.e_SelectVideoAds eSelectVideoAds)
    {
        // The empty popup is cleared first, even when no reward follows.
        EH_btn_popup_empty();

        TimeSpan ts = DateTime.Now - m_dtStartMovieAd;
        if ( (m_bStartMovieAd == true && 5000 < ts.TotalMilliseconds) || (int)eSelectVideoAds == (int)COptionControl.e_SelectVideoAds.none)
        {
            m_bStartMovieAd = false;

            string mutipleName = "adpop";
            // The popup is created only if no instance with the adpop suffix exists, so repeated
            // rewards reuse one popup and update its labels.
            if (GetUI(SbString("popup_Adpop(Clone)", mutipleName)) == null)
            {
                GameObject objPopup = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
                AddDynamicUI(objPopup.transform, "Anchor", mutipleName);
                AddPopupUI(objPopup.name, CChildUI.EChildID.none);
                EditButtonLinkScript(SbString("Btt_popup_Adpop", mutipleName), this);
                EditButtonLinkFunction(SbString("Btt_popup_Adpop", mutipleName), "RemovePopupUI");
            }

            CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CDailyControl dailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
            int iGetExtraItemCount = 0;

            switch (m_eAdsType)
            {
                case CUserInfo.e_AdsType.life:
                    // Base rewards are 50 life, 10000 gold or 10 cash, plus the current event
                    // bonus, which is passed through CDefine.ToHalfAdjust with 0 and cast to int.
                    // A bonus of 5 on the life type shows and grants 55. Every type reuses the
                    // ruby_num label and hides the other two currency icons.
                    iGetExtraItemCount = (int)CDefine.ToHalfAdjust(dailyControl.GetSpecialEventValue(e_EventSpecial.adlifeplus), 0);
                    EditUILabelText(SbString("txt_popup_title_Adpop", mutipleName), langControl.GetText(20000885));
                    EditUILabelText(SbString("txt_popup_Adpop_contents", mutipleName), langControl.GetText(20000886));
                    EditUILabelText(SbString("ruby_num", mutipleName), SbString(InsertComma((50 + iGetExtraItemCount).ToString()), " ", langControl.GetText(20000620)));
                    ActiveUI(SbString("gold_image", mutipleName), false);
                    ActiveUI(SbString("ruby_image", mutipleName), false);

                    CSingleton<CClient>.Instance.pUser.pUserInfo.iLife += 50 + iGetExtraItemCount;
                    CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount++;
                    break;
                case CUserInfo.e_AdsType.gold:
                    iGetExtraItemCount = (int)CDefine.ToHalfAdjust(dailyControl.GetSpecialEventValue(e_EventSpecial.adgoldplus), 0);
                    EditUILabelText(SbString("txt_popup_title_Adpop", mutipleName), langControl.GetText(10006048));
                    EditUILabelText(SbString("txt_popup_Adpop_contents", mutipleName), langControl.GetText(10006049));
                    EditUILabelText(SbString("ruby_num", mutipleName), SbString(InsertComma((10000 + iGetExtraItemCount).ToString()), " ", langControl.GetText(10006050)));
                    ActiveUI(SbString("life_image", mutipleName), false);
                    ActiveUI(SbString("ruby_image", mutipleName), false);

                    CSingleton<CClient>.Instance.pUser.pUserInfo.iGold += 10000 + iGetExtraItemCount;
                    break;
                case CUserInfo.e_AdsType.cash:
                    iGetExtraItemCount = (int)CDefine.ToHalfAdjust(dailyControl.GetSpecialEventValue(e_EventSpecial.adrubyplus), 0);
                    EditUILabelText(SbString("txt_popup_title_Adpop", mutipleName), langControl.GetText(10008564));
                    EditUILabelText(SbString("txt_popup_Adpop_contents", mutipleName), langControl.GetText(10008565));
                    EditUILabelText(SbString("ruby_num", mutipleName), SbString(InsertComma((10 + iGetExtraItemCount).ToString()), " ", langControl.GetText(10008566)));
                    ActiveUI(SbString("life_image", mutipleName), false);
                    ActiveUI(SbString("gold_image", mutipleName), false);

                    CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += 10 + iGetExtraItemCount;
                    break;
            }

            // Green marks a reward that an event bonus has raised above its base amount.
            if (iGetExtraItemCount > 0)
                SetColor(SbString("ruby_num", mutipleName), Color.green);
            else
                SetColor(SbString("ruby_num", mutipleName), Color.white);

            CSoundControl soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            soundControl.Play("fx_Get_item");

            // After paying out, the steps run in this order: quest progress, an analytics event
            // per network, main UI refresh, ad timer reset, save, and a new ad request. none sends
            // no analytics event.
            CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.admovie, 1);
            if (eSelectVideoAds == COptionControl.e_SelectVideoAds.unityAds)
                CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "UnityAds", string.Empty);
            else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.admob)
                CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "Admob", string.Empty);
            else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.appLovin)
                CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "appLovin", string.Empty);
            else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.adColony)
                CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "adColony", string.Empty);

            CSingleton<CGlobalUI>.Instance.SetMainUI(this);
            CSingleton<CClient>.Instance.pUser.pUserInfo.InitAdTime();
            // Saving here persists the new balance and the daily life-ad count.
            CSingleton<CFileControl>.Instance.SaveFile(false);

            COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            optionControl.requestAd();
            CSingleton<CGlobalUI>.Instance.AdTimeUpdate(this, true);

            // If a result screen instance exists, its movie ad button is hidden after the reward.
            if (CSingletonMono<CChildResultUI>.Instance != null)
            {
                ActiveUI("Btt_result_movie_ad", false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Formats the span as HH:mm:ss with zero padding, e.g. 1 h 5 min 9 s gives "01:05:09". It
    /// reads TimeSpan.Hours, the hours component from 0 to 23, so whole days are not included.
    /// </summary>
    public string TimeSpanToString(TimeSpan ts) {
        string strResult = string.Empty;
        if (ts.Hours < 10)
            strResult = SbString("0", ts.Hours.ToString());
        else
            strResult = ts.Hours.ToString();
        if (ts.Minutes < 10)
            strResult = SbString(strResult, ":0", ts.Minutes.ToString());
        else
            strResult = SbString(strResult, ":", ts.Minutes.ToString());
        if (ts.Seconds < 10)
            strResult = SbString(strResult, ":0", ts.Seconds.ToString());
        else
            strResult = SbString(strResult, ":", ts.Seconds.ToString());
        return strResult;
    }

    /// <summary>
    /// Closes the item info popup only when the last pressed detail button is one of the three
    /// reward buttons listed; otherwise it does nothing.
    /// </summary>
    public void ReleaseItemDetailQuestReward()
    {
        if (m_strPressItemDetailButtonName == "Btt_reward01_elementreservReward" ||
            m_strPressItemDetailButtonName == "Btt_reward02_elementreservReward" ||
            m_strPressItemDetailButtonName == "Btt_reward03_elementreservReward")
        {
            RemovePopupUI("popup_inven_item_info(Clone)");
        }
    }
}
