/*
 * Drives the ready screen shown before a PvP or tournament match: it builds the popup, shows the
 * player's team next to the opponent's, and lets the player edit, auto-fill and save the team. It
 * also pays for opponent refreshes and extra attempts, and finally builds a bot copy of the
 * opponent before the match scene loads. Every widget is found by a base name joined with the
 * suffix in m_strIndex, so the same display methods write into either the main popup or the
 * formation popup, whichever suffix is current. The team is edited in the working copy m_pTeamInfo
 * and is written back to the user's saved team only on save or on start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen controller hosted by m_CUI; button handlers are bound by method name through
/// EditButtonLinkFunction, so renaming an EH_ method silently unbinds its button.
/// </summary>
public class CChildPvpReadyUI : CChildUI {
    void OnDestroy()
    {
    }

    private void Awake() {
    }

    /// <summary>
    /// Chooses which saved team of the user is edited and compared: pvp by default, tournament when
    /// the selected map is a tournament map.
    /// </summary>
    private e_TeamType m_eTeamType;
    /// <summary>
    /// Snapshot of the working team taken just before an auto formation, used only to decide which
    /// filled slots get a flash effect.
    /// </summary>
    private cTeamInfo m_pPrevTeamInfo = new cTeamInfo();
    /// <summary>
    /// Working team being edited; it is reloaded from the saved team on every Start and is
    /// persisted only by EH_btn_SaveFormation or EH_btn_GoPlay.
    /// </summary>
    private cTeamInfo m_pTeamInfo = new cTeamInfo();
    /// <summary>
    /// Widget-name suffix shared by all display methods: "pvp_ready" while the main popup is
    /// current, "formation" while the formation popup is open; changing it redirects where
    /// DisplayTeamMatch and InitScroll write.
    /// </summary>
    private string m_strIndex = "pvp_ready";
    /// <summary>
    /// Character list rebuilt on each InitScroll run; it holds only active entries in SortByOrder
    /// order.
    /// </summary>
    private List<stCharacterInfo> m_lstCharacterInfo = new List<stCharacterInfo>();

    /// <summary>
    /// Builds or reuses the ready popup and fills it for the currently selected map. It is also
    /// called again by EH_btn_RefreshPVP, so every step must tolerate running on a popup that
    /// already exists.
    /// </summary>
    public void Start()
    {
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        int iMapIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
        stMapInfo sMapInfo = pMapControl.GetMapInfo(iMapIndex);
        bool bInit = false;
        int iIndex = sMapInfo.iIndex;

        // Resets the suffix so a repeated Start writes into the main popup even if the formation
        // popup had switched it.
        m_strIndex = "pvp_ready";

        // The popup is created only once; later calls only rebind buttons and refresh text on the
        // existing instance.
        if (m_CUI.GetUI("demong_dungeon_PvP_detail(Clone)" + m_strIndex) == null)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_PvP_detail"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", m_strIndex);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.pvpReady);
        }
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_fomation", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_fomation", m_strIndex), "EH_btn_AutoFomation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_fomation_setting", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_fomation_setting", m_strIndex), "EH_btn_SetFomation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_pvp", m_strIndex), (object)m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_pvp", m_strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // bInit is a local set to false just above, so this block runs on every Start call and
        // restarts the joypad focus coroutine after stopping any running coroutines of this
        // component.
        if (!bInit)
        {
            bInit = true;
            StopAllCoroutines();
            StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadSelectForce(0.1f, m_CUI.SbString("Btt_select_stage", m_strIndex)));
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        m_eTeamType = e_TeamType.pvp;
        // Exactly one of the two headers is shown, chosen by the map type; for any other type both
        // stay hidden.
        m_CUI.ActiveUI(m_CUI.SbString("set_pvp", m_strIndex), sMapInfo.eType == stMapInfo.e_Type.pvp, false);
        m_CUI.ActiveUI(m_CUI.SbString("set_tournament", m_strIndex), sMapInfo.eType == stMapInfo.e_Type.tournament, false);

        // Tournament maps switch the team type, so every later GetTeam call in this class targets
        // the tournament team.
        if (sMapInfo.eType == stMapInfo.e_Type.tournament)
        {
            m_eTeamType = e_TeamType.tournament;
            cTournament pTournament = pAdvanceControl.GetTournament(pUserInfo.sPvpInfo.iTournamentIndex);
            if (pTournament != null)
                m_CUI.SetColor(m_CUI.SbString("txt_tournament_num", m_strIndex), pAdvanceControl.GetMasteryColor((byte)pTournament.eGrade), false);

            m_CUI.EditUILabelText(m_CUI.SbString("txt_tournament_num", m_strIndex), pAdvanceControl.GetTournamentName(pUserInfo.sPvpInfo.iTournamentIndex));
            // The label receives the sum as an int, so each win moves to the next value; a win
            // count of 2 passes 20001797.
            m_CUI.EditUILabelText(m_CUI.SbString("txt_tournament_vs", m_strIndex), 20001795 + pUserInfo.sPvpInfo.iTournamentWinCount);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_refresh_pvp", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_refresh_pvp", m_strIndex), "EH_btn_RefreshPVP", UIButtonMessage.Trigger.OnClick);


            // The division is integer division and runs before ToRoundUp: refresh counts 0 and 1
            // give 1, 2 and 3 give 2, 4 and 5 give 3. If ToRoundUp leaves whole values as they
            // are, subtracting one prices refreshes at 0, 0, 1, 1, 2, 2 and so on.
            // EH_btn_RefreshPVP repeats this exact formula, so the two must change together.
            int iRefreshCashCount = (int)CDefine.ToRoundUp((pUserInfo.sPvpInfo.iTournamentRefreshCount + 2) / 2, 1) - 1;
            if (iRefreshCashCount < 0)
                iRefreshCashCount = 0;

            // A zero price shows the free label; any other price shows the ruby background and the
            // count label.
            m_CUI.ActiveUI(m_CUI.SbString("label_refresh_pvp_free", m_strIndex), iRefreshCashCount == 0, false);
            m_CUI.ActiveUI(m_CUI.SbString("Background_refresh_ruby_pvp", m_strIndex), iRefreshCashCount != 0, false);
            m_CUI.ActiveUI(m_CUI.SbString("label_refresh_count_pvp", m_strIndex), iRefreshCashCount != 0, false);
            m_CUI.EditUILabelText(m_CUI.SbString("label_refresh_count_pvp", m_strIndex), m_CUI.InsertComma(m_CUI.SbString(iRefreshCashCount)));

            // The ruby icon gets a press handler and a release handler on m_CUI, with 899999
            // passed as the press data for the item detail view.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("ruby_image007", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("ruby_image007", m_strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("ruby_image007", m_strIndex), 899999, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("ruby_image007", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("ruby_image007", m_strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        }

        // The saved team for the current type; it is copied into the working team at the end and
        // is compared against in DisplayTeamMatch.
        cTeamInfo pTeamInfo = pUserInfo.GetTeam(m_eTeamType);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_PvP_start", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_PvP_start", m_strIndex), "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
        // Stores the map index on the start button so EH_btn_GoPlay can read it back from the
        // clicked object.
        m_CUI.SetUIData(m_CUI.SbString("Btt_PvP_start", m_strIndex), iIndex, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_team_name", m_strIndex), pUserInfo.strName);

        // Overwrites any unsaved edits in the working team with the saved team before both sides
        // are drawn.
        m_pTeamInfo.Copy(pTeamInfo);
        DisplayTeamMatch();
        DisplayEnemyMatch();
    }

    /// <summary>
    /// Pays for a new tournament opponent, then redraws the whole screen through Start.
    /// </summary>
    void EH_btn_RefreshPVP(object data)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iRefreshCashCount = (int)CDefine.ToRoundUp((pUserInfo.sPvpInfo.iTournamentRefreshCount + 2) / 2, 1) - 1;
        if (iRefreshCashCount < 0)
            iRefreshCashCount = 0;

        // When the cash is short, the refresh count is left unchanged and a purchase popup opens
        // instead.
        if (pUserInfo.iCash < iRefreshCashCount)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }
        pUserInfo.iCash -= iRefreshCashCount;

        // The amount is reported to quest progress even when it is zero, which is the case for the
        // first two refreshes.
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iRefreshCashCount);
        pUserInfo.sPvpInfo.iTournamentRefreshCount++;

        List<cPvpRank> lstPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetTournamentList(pUserInfo.sPvpInfo.iTournamentIndex);
        // The opponent is the list entry at the player's current win count; when the win count is
        // at or past the list length, the opponent stays as it is.
        if (pUserInfo.sPvpInfo.iTournamentWinCount < lstPvpRank.Count)
        {
            // The enemy slots flash only when the chosen opponent actually differs from the
            // current one; the flash uses the new opponent's character count.
            if (CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq != lstPvpRank[pUserInfo.sPvpInfo.iTournamentWinCount].lUserSeq)
            {
                CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = lstPvpRank[pUserInfo.sPvpInfo.iTournamentWinCount].lUserSeq;
                for (byte btSlot = 0; btSlot < lstPvpRank[pUserInfo.sPvpInfo.iTournamentWinCount].lstCharacter.Count; btSlot++)
                {
                    m_CUI.AddImpactUI(m_CUI.SbString("enemy_slot", btSlot + 1, m_strIndex), 0.0f, 0.2f, true, false, false);
                }
            }
        }

        // Start redraws everything, including DisplayEnemyMatch, which reads the updated
        // l3v3UserSeq, and it reloads the working team from the saved team.
        Start();
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        CSingleton<CClient>.Instance.TrackEvent("PVP", "TournamentRefresh", iRefreshCashCount.ToString(), string.Empty, 1L);

        // Tells the tournament list screen to rebuild its scroll when that screen exists.
        if (CSingletonMono<CChildTournamentUI>.Instance != null)
        {
            CSingletonMono<CChildTournamentUI>.Instance.StartCoroutine(CSingletonMono<CChildTournamentUI>.Instance.InitScroll(0));
        }
    }

    /// <summary>
    /// Opens the formation editor popup and points the shared suffix at it, so the next
    /// DisplayTeamMatch and InitScroll calls write into this popup.
    /// </summary>
    void EH_btn_SetFomation(object data)
    {
        m_strIndex = "formation";

        // The formation popup is created once and then reused; its suffix "formation" must stay in
        // step with the names used in EH_btn_SaveFormation, EH_btn_CloseThisFormation and Escape.
        if (m_CUI.GetUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)", m_strIndex)) == null)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_challenge_formation"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", m_strIndex);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_formation_setting_set", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_formation_setting_set", m_strIndex), "EH_btn_CloseThisFormation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_save_formation", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_save_formation", m_strIndex), "EH_btn_SaveFormation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_formation", m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_formation", m_strIndex), "EH_btn_AutoFomation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_buff", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_buff", m_strIndex), "EH_btn_goTeamBuff", UIButtonMessage.Trigger.OnClick);

        // DisplayTeamMatch ends by starting InitScroll, which fills the character grid that exists
        // only in this popup.
        DisplayTeamMatch();
    }

    /// <summary>
    /// Comparer for auto formation that adds the power difference (higher power first) to the order
    /// difference (lower iOrder first). The two terms mix: with a at power 100 and order 2 and b at
    /// power 120 and order 5 the result is 20 - 3 = 17, so b comes first. With a at 100 and order 1
    /// and b at 101 and order 10 the result is 1 - 9 = -8, so a comes first despite lower power.
    /// </summary>
    public static int SortByOrderAutoFomation(CCharacter a, CCharacter b)
    {
        return (b.iCalcPower - a.iCalcPower) +
            (a.sCharacterInfo.iOrder - b.sCharacterInfo.iOrder);
    }

    /// <summary>
    /// Rebuilds the working team from scratch with the strongest eligible characters and flashes
    /// the slots whose occupant changed.
    /// </summary>
    void EH_btn_AutoFomation(object data)
    {
        // The previous team is snapshotted before the reset so the flash test below can compare
        // against it.
        m_pPrevTeamInfo.Reset();
        m_pPrevTeamInfo.Copy(m_pTeamInfo);

        m_pTeamInfo.Reset();

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        List<CCharacter> lstCharacter = new List<CCharacter>();

        CCharacter pCharacter = null;
        for (int i = 0; i < pUserInfo.lstCharacter.Count; ++i)
        {
            pCharacter = pUserInfo.lstCharacter[i];
            // Only characters that CheckGoPossibleCharacter accepts for this map are candidates.
            if (CChildChallengeReadyUI.CheckGoPossibleCharacter(pCharacter.iCharacterIndex, sMapInfo.iIndex))
            {
                lstCharacter.Add(pCharacter);
            }
        }

        lstCharacter.Sort(SortByOrderAutoFomation);

        for (int i = 0; i < lstCharacter.Count; ++i)
        {
            // At most five characters are added; the loop keeps running after that but adds
            // nothing more.
            if (m_pTeamInfo.CharacterCount() < 5)
            {
                pCharacter = lstCharacter[i];

                m_pTeamInfo.AddTeamCharacter(pCharacter.iCharacterIndex, 0);
                cTeamCharacter pTeamCharacter = m_pTeamInfo.GetTeamCharacter(pCharacter.iCharacterIndex);

                if (pTeamCharacter != null)
                {
                    // A slot flashes when IsSameCharacter finds no match for the new entry in the
                    // snapshot.
                    if (!m_pPrevTeamInfo.IsSameCharacter(pTeamCharacter))
                    {
                        m_CUI.AddImpactUI(m_CUI.SbString("team_slot", pTeamCharacter.btSlot + 1, m_strIndex), 0.0f, 0.2f, true, false, false);
                    }
                }
            }
        }

        // When no character qualifies, the team is left empty and a message is shown; the display
        // below then hides every slot.
        if (m_pTeamInfo.CharacterCount() == 0)
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLang.GetText(20001213));
        }

        DisplayTeamMatch();
    }

    /// <summary>
    /// Redraws the five team slots, the team power, the save button state and the point total into
    /// the popup named by the current suffix, then refreshes the character grid.
    /// </summary>
    void DisplayTeamMatch()
    {
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        // Slots are keyed 0 to 4 in dicTeamCharacter while widget names are numbered 1 to 5, hence
        // every btSlot + 1.
        for (byte btSlot = 0; btSlot < 5; btSlot++)
        {
            if (m_pTeamInfo.dicTeamCharacter.ContainsKey(btSlot))
            {
                CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex);

                m_CUI.ActiveUI(m_CUI.SbString("team_slot", btSlot + 1, m_strIndex), true, false);
                m_CUI.EditUISprite(m_CUI.SbString("slot_image0", btSlot + 1, m_strIndex), pCharacter.sCharacterInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_Lv0", btSlot + 1, m_strIndex), m_CUI.SbString("Lv.", pCharacter.sLevel));

                // Stars 1 to 7 are shown up to the character's grade; a grade of 3 shows stars 1,
                // 2 and 3 and hides 4 to 7.
                for (byte i = 1; i < 8; ++i)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("slot_star0", btSlot + 1, "_0", i, m_strIndex), pCharacter.btGrade >= i, false);
                }

                m_CUI.SetColor(m_CUI.SbString("slot_rarity_line_0", btSlot + 1, m_strIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery), false);

                m_CUI.EditButtonLinkScript(m_CUI.SbString("team_slot", btSlot + 1, m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("team_slot", btSlot + 1, m_strIndex), "EH_btn_team_discard", UIButtonMessage.Trigger.OnClick);
                // The slot key is stored on the button so that a click calls EH_btn_team_discard
                // for that slot.
                m_CUI.SetUIData(m_CUI.SbString("team_slot", btSlot + 1, m_strIndex), m_pTeamInfo.dicTeamCharacter[btSlot].btSlot, UIButtonMessage.Trigger.OnClick);

                // The "+rank" label appears only for a master rank above zero and takes the
                // mastery color.
                if (pCharacter.btMasterRank > 0)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity0", btSlot + 1, m_strIndex), true, false);
                    m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity0", btSlot + 1, m_strIndex), m_CUI.SbString("+", pCharacter.btMasterRank));
                    m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity0", btSlot + 1, m_strIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery), false);
                }
                else
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity0", btSlot + 1, m_strIndex), false, false);
                }

                float fHP = 1.0f;
                // The team HP bar is always drawn full on this screen.
                m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_hp_bar", btSlot + 1, m_strIndex), fHP);
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("team_slot", btSlot + 1, m_strIndex), false, false);
            }
        }

        m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num", m_strIndex), m_CUI.InsertComma(m_pTeamInfo.CalcTeamPower(CSingleton<CClient>.Instance.pUser.pUserInfo).ToString()));

        // Saving is allowed only when the team is not empty and differs from the saved team of the
        // current type.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_save_formation", m_strIndex), m_pTeamInfo.dicTeamCharacter.Count > 0 && !CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo), false);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_team_fight_total_num_count", m_strIndex), m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iPoint.ToString()));

        // Runs with no delay; InitScroll exits at once when the current popup has no character
        // grid.
        StartCoroutine(InitScroll(0.0f));
    }

    /// <summary>
    /// Draws the opponent stored under l3v3UserSeq and the reward shown for beating it.
    /// </summary>
    void DisplayEnemyMatch()
    {
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        cPvpRank pEnemyRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
        // One slot is shown for each character of the opponent, using the same 1-based naming as
        // the team slots.
        for (byte btSlot = 0; btSlot < pEnemyRank.lstCharacter.Count; ++btSlot)
        {
            m_CUI.ActiveUI(m_CUI.SbString("enemy_slot", btSlot + 1, m_strIndex), true, false);

            stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pEnemyRank.lstCharacter[btSlot].iCharacterIndex);
            // Level, mastery and master rank come from the per-character PvP record, while the
            // grade comes from the rank entry itself.
            cCharPvpInfo sCharPvpInfo = CSingletonMono<PvpRankManager>.newInstance.GetCharPvpInfo(pEnemyRank.lstCharacter[btSlot].iIndex);

            m_CUI.EditUISprite(m_CUI.SbString("slot_enemy_image0", btSlot + 1, m_strIndex), sCharacterInfo.strIcon);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_enemy_Lv0", btSlot + 1, m_strIndex), m_CUI.SbString("Lv.", sCharPvpInfo.sLevel));

            for (byte i = 1; i < 8; ++i)
            {
                m_CUI.ActiveUI(m_CUI.SbString("slot_enemy_star0", btSlot + 1, "_0", i, m_strIndex), pEnemyRank.lstCharacter[btSlot].btGrade >= i, false);
            }
            m_CUI.SetColor(m_CUI.SbString("slot_enemy_rarity_line_0", btSlot + 1, m_strIndex), pAdvanceControl.GetMasteryColor(sCharPvpInfo.btMastery), false);

            if (sCharPvpInfo.btMasterRank > 0)
            {
                m_CUI.ActiveUI(m_CUI.SbString("enemy_item_txt_rarity0", btSlot + 1, m_strIndex), true, false);
                m_CUI.EditUILabelText(m_CUI.SbString("enemy_item_txt_rarity0", btSlot + 1, m_strIndex), m_CUI.SbString("+", sCharPvpInfo.btMasterRank));
                m_CUI.SetColor(m_CUI.SbString("enemy_item_txt_rarity0", btSlot + 1, m_strIndex), pAdvanceControl.GetMasteryColor(sCharPvpInfo.btMastery), false);
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("enemy_item_txt_rarity0", btSlot + 1, m_strIndex), false, false);
            }
        }

        m_CUI.EditUILabelText(m_CUI.SbString("txt_enemy_power_num", m_strIndex), m_CUI.InsertComma(pEnemyRank.iPower.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_enemy_name", m_strIndex), pEnemyRank.strName);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_enemy_fight_total_num_count", m_strIndex), m_CUI.InsertComma(pEnemyRank.iPoint.ToString()));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_winner_element", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_winner_element", m_strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        // The press and release handlers both receive 400006 as data.
        m_CUI.SetUIData(m_CUI.SbString("Btt_winner_element", m_strIndex), 400006, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_winner_element", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_winner_element", m_strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_winner_element", m_strIndex), 400006, UIButtonMessage.Trigger.OnRelease);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        int iCash = 0;
        // The base reward is the amount listed for item 400006 in the reward table of 1070001, or
        // 0 when the item is absent.
        Dictionary<int, int> dicItemList = pItemControl.GetStageItem(1070001);
        if (dicItemList.ContainsKey(400006))
            iCash = dicItemList[400006];

        // Bonus for a stronger opponent: a point gap of 1000 or more adds 5, a gap of 500 to 999
        // adds 2, anything less adds nothing. For example, enemy 2300 against player 1500 is a gap
        // of 800, which adds 2.
        if (pEnemyRank.iPoint - pUserInfo.sPvpInfo.iPoint >= 1000)
            iCash += 5;
        else if (pEnemyRank.iPoint - pUserInfo.sPvpInfo.iPoint >= 500)
            iCash += 2;

        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The text looked up for 20001096 is combined with the computed count to form the label.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_winnner_num", m_strIndex), m_CUI.SbString(pLang.GetText(20001096), iCash));
    }

    /// <summary>
    /// Toggles a character from the grid: removes it if it is already in the team, otherwise adds
    /// it when fewer than five are placed; with a full team a click on a new character does
    /// nothing.
    /// </summary>
    void EH_btn_team_select(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // The character index is the one InitScroll stored on the grid button.
        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // Characters the user does not own are ignored, even though their grid entry is shown.
        if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iIndex))
            return;

        cTeamCharacter pTeamCharacter = m_pTeamInfo.GetTeamCharacter(iIndex);
        if (pTeamCharacter != null)
        {
            m_pTeamInfo.RemoveTeamAuto(pTeamCharacter.btSlot);
            DisplayTeamMatch();
        }
        else if (m_pTeamInfo.CharacterCount() < 5)
        {
            m_pTeamInfo.AddTeamCharacter(iIndex, 0);
            pTeamCharacter = m_pTeamInfo.GetTeamCharacter(iIndex);

            if (pTeamCharacter != null)
            {
                // Only a newly added character flashes its slot; a removal just redraws.
                m_CUI.AddImpactUI(m_CUI.SbString("team_slot", pTeamCharacter.btSlot + 1, m_strIndex), 0.0f, 0.2f, true, false, false);
            }

            DisplayTeamMatch();
        }
    }

    /// <summary>
    /// Removes the character in the slot key that DisplayTeamMatch stored on the slot button, then
    /// redraws.
    /// </summary>
    void EH_btn_team_discard(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        byte btSlot = (byte)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        m_pTeamInfo.RemoveTeamAuto(btSlot);
        DisplayTeamMatch();
    }

    /// <summary>
    /// Persists the working team when it differs from the saved one, then returns to the main
    /// popup.
    /// </summary>
    void EH_btn_SaveFormation()
    {
        if (!CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo))
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Copy(m_pTeamInfo);
            CSingleton<CFileControl>.Instance.SaveFile(false, false);

            // The match screen, when present, refreshes its menu so it reflects the saved team.
            if (CSingletonMono<CChildPvpMatchUI>.Instance != null)
            {
                CSingletonMono<CChildPvpMatchUI>.Instance.SetPVPButtonMenu();
            }
        }

        // The suffix is switched back before redrawing, so DisplayTeamMatch updates the main popup
        // and not the formation popup that is about to be removed.
        m_strIndex = "pvp_ready";

        DisplayTeamMatch();

        m_CUI.RemovePopupUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)", "formation"), true);
    }

    /// <summary>
    /// Closes the formation popup without saving; the edits stay in the working team, so the main
    /// popup shows them until the next Start reloads the saved team.
    /// </summary>
    void EH_btn_CloseThisFormation()
    {
        m_strIndex = "pvp_ready";

        m_CUI.RemovePopupUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)", "formation"), true);

        DisplayTeamMatch();
    }

    /// <summary>
    /// Back-key handling: closes the formation popup when it is open and reports the key as used;
    /// otherwise returns false so the caller handles the key.
    /// </summary>
    public override bool Escape()
    {
        if (m_CUI.GetUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)", "formation")) != null)
        {
            EH_btn_CloseThisFormation();
            return true;
        }

        return false;
    }

    private void Update() {
    }

    /// <summary>
    /// Fills the formation grid with every active character after the given delay, five per row.
    /// Row and item objects are created only when missing, so repeated runs reuse them and only
    /// refresh their contents.
    /// </summary>
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // The grid exists only while the formation popup is current, so with the "pvp_ready"
        // suffix this coroutine ends here.
        if (m_CUI.GetUI(m_CUI.SbString("select_formation_cha_grid", m_strIndex)) == null)
            yield break;

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_dungeon_challenge_item");
        GameObject newColume = null;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        m_lstCharacterInfo.Clear();

        foreach (int iKey in pCharacterControl.dicCharacterInfo.Keys)
        {
            if (!pCharacterControl.dicCharacterInfo[iKey].bActive)
                continue;

            m_lstCharacterInfo.Add(pCharacterControl.dicCharacterInfo[iKey]);
        }

        m_lstCharacterInfo.Sort(CChildChallengeReadyUI.SortByOrder);

        int iTotalCount = 0;
        int iRecordCount = 0;
        int iColumCount = 0;

        for (int i = 0; i < m_lstCharacterInfo.Count; i++)
        {
            // A new row starts on every fifth character. With 12 characters, rows 1, 2 and 3 get
            // 5, 5 and 2 items, and character 7 lands in row 2 at cha_slot index 1 (iColumCount 2
            // minus 1).
            if (iTotalCount % 5 == 0)
            {
                iRecordCount++;
                iColumCount = 0;

                if (m_CUI.GetUI(m_CUI.SbString("demong3_dungeon_challenge_cha_slot(Clone)", iRecordCount, m_strIndex)) == null)
                {
                    GameObject colume = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_dungeon_challenge_cha_slot"));
                    m_CUI.AddDynamicUI(colume.transform, m_CUI.SbString("select_formation_cha_grid", m_strIndex), m_CUI.SbString(iRecordCount, m_strIndex));
                }

            }
            iTotalCount++;
            iColumCount++;

            stCharacterInfo sCharacterInfo = m_lstCharacterInfo[i];
            int iIndex = sCharacterInfo.iIndex;
            if (m_CUI.GetUI(m_CUI.SbString("demong3_dungeon_challenge_item(Clone)", iIndex, m_strIndex)) == null)
            {
                newColume = (GameObject)GameObject.Instantiate(go);
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot", iColumCount - 1, iRecordCount, m_strIndex), m_CUI.SbString(iIndex, m_strIndex));
            }

            m_CUI.EditUISprite(m_CUI.SbString("team_item_image", iIndex, m_strIndex), sCharacterInfo.strIcon);

            // HP defaults to full; only challenge and boss maps read a saved HP ratio, so PvP maps
            // always show full bars.
            float fHP = 1.0f;

            if (sMapInfo.eType == stMapInfo.e_Type.challenge)
            {
                cDungeonSaveInfo.cChar pChar = pUserInfo.pDungeonChallengeInfo.GetChar(sCharacterInfo.iIndex);
                if (pChar != null)
                {
                    CCharacter pCharacter = pUserInfo.GetCharacter(sCharacterInfo.iIndex);
                    if (pCharacter != null)
                        fHP = CDefine.CalPercent(pCharacter.GetMainPlayer().fMaxHP, pChar.fHP);
                }
            }
            else if (sMapInfo.eType == stMapInfo.e_Type.boss)
            {
                cDungeonSaveInfo.cChar pChar = pUserInfo.pDungeonBossInfo.GetChar(sCharacterInfo.iIndex);
                if (pChar != null)
                {
                    CCharacter pCharacter = pUserInfo.GetCharacter(sCharacterInfo.iIndex);
                    if (pCharacter != null)
                        fHP = CDefine.CalPercent(pCharacter.GetMainPlayer().fMaxHP, pChar.fHP);
                }
            }

            m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_item_hp_bar", iIndex, m_strIndex), fHP);

            // Characters that CheckGoPossibleCharacter rejects for this map keep their entry but
            // have the button disabled.
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), CChildChallengeReadyUI.CheckGoPossibleCharacter(sCharacterInfo.iIndex, sMapInfo.iIndex), false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), "EH_btn_team_select", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), iIndex, UIButtonMessage.Trigger.OnClick);

            // All three markers are hidden first and re-enabled below only when they apply,
            // because reused items keep their state from earlier runs.
            m_CUI.ActiveUI(m_CUI.SbString("team_item_select", iIndex, m_strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iIndex, m_strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("team_item_rest_set", iIndex, m_strIndex), false, false);

            // Owned characters show their own level, grade and team state; characters not owned
            // fall to the else branch, which shows only gray stars for the minimum rank.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iIndex))
            {
                CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iIndex);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv", iIndex, m_strIndex), true, false);
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", iIndex, m_strIndex), m_CUI.SbString("Lv.", pCharacter.sLevel));

                for (byte j = 1; j < 8; ++j)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_star", j, iIndex, m_strIndex), pCharacter.btGrade >= j, false);
                    if (pCharacter.btGrade >= j)
                        m_CUI.SetColor(m_CUI.SbString("team_item_star", j, iIndex, m_strIndex), Color.white, false);
                }

                {
                    if (CChildChallengeReadyUI.CheckGoPossibleCharacter(sCharacterInfo.iIndex, sMapInfo.iIndex))
                        m_CUI.SetColor(m_CUI.SbString("team_item_image", iIndex, m_strIndex), Color.white, false);
                    else
                    {
                        m_CUI.SetColor(m_CUI.SbString("team_item_image", iIndex, m_strIndex), Color.gray, false);
                        // A character that is not allowed on this map is grayed out and gets the
                        // rest marker.
                        m_CUI.ActiveUI(m_CUI.SbString("team_item_rest_set", iIndex, m_strIndex), true, false);
                    }
                }

                // The select and check markers mirror membership in the working team, so they stay
                // correct after every add or remove.
                bool bTeam = m_pTeamInfo.CheckTeam(iIndex);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_select", iIndex, m_strIndex), bTeam, false);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iIndex, m_strIndex), bTeam, false);

                m_CUI.SetColor(m_CUI.SbString("team_rarity_line", iIndex, m_strIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery), false);
                if (pCharacter.btMasterRank > 0)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iIndex, m_strIndex), true, false);
                    m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity", iIndex, m_strIndex), m_CUI.SbString("+", pCharacter.btMasterRank));
                    m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity", iIndex, m_strIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery), false);
                }
                else
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iIndex, m_strIndex), false, false);
                }
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv", iIndex, m_strIndex), false, false);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iIndex, m_strIndex), false, false);

                for (byte j = 1; j < 8; ++j)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_star", j, iIndex, m_strIndex), sCharacterInfo.btMinimunRank >= j, false);
                    if (sCharacterInfo.btMinimunRank >= j)
                        m_CUI.SetColor(m_CUI.SbString("team_item_star", j, iIndex, m_strIndex), Color.gray, false);
                }

                m_CUI.SetColor(m_CUI.SbString("team_item_image", iIndex, m_strIndex), Color.gray, false);
            }
        }

        // After the items are placed, the scroll view is pulled back within its bounds and the
        // grid is repositioned right away.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_pvp_cha_Panel", m_strIndex), 0));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_formation_cha_grid", m_strIndex), true);
    }

    /// <summary>
    /// Validates the attempt, saves the team and sets up the match, then asks for the scene load.
    /// The checks run in order (daily limit, energy, team size, remaining PvP plays), and each one
    /// returns early with its own message or popup.
    /// </summary>
    void EH_btn_GoPlay(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // Auto fire is switched off before any check, so it stays off even when the start is
        // rejected.
        CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(iIndex);

        // A map index of 0 is treated as no map, and nothing further happens.
        if (sMapInfo.iIndex == 0)
            return;

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_DAILY_CONTROL );
        // Event bonus to the daily try limit for this map type; the value is floored to a whole
        // number.
        int iTryCountPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)sMapInfo.eType));

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Hard maps count tries per map; other types count tries per map type and have no limit
        // when limit plus bonus is 0. For example, a limit of 3 plus a bonus of 1 blocks once the
        // day's count reaches 4.
        if ((sMapInfo.eType == stMapInfo.e_Type.hard && iTryCountPlus + sMapInfo.btTryCount <= pMapControl.GetDayTryCount(sMapInfo.iIndex)) ||
            (sMapInfo.eType != stMapInfo.e_Type.hard && (iTryCountPlus + sMapInfo.btTryCount) != 0 && iTryCountPlus + sMapInfo.btTryCount <= pMapControl.GetDayTypeTryCount(sMapInfo.eType)))
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLang.GetText(20000812));

            return;
        }

        // Starting needs at least btWinEnergy life; otherwise the refill popup opens.
        if (sMapInfo.btWinEnergy > pUserInfo.iLife)
        {
            m_CUI.OpenNeedAutoPopup();
            return;
        }
        else if (m_pTeamInfo.CharacterCount() < 1 || (sMapInfo.eType == stMapInfo.e_Type.pvp && m_pTeamInfo.CharacterCount() < 5))
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLang.GetText(20000504));
            return;
        }
        else if (m_pTeamInfo.CharacterCount() < 1 || (sMapInfo.eType == stMapInfo.e_Type.tournament && m_pTeamInfo.CharacterCount() < 5))
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLang.GetText(20000504));
            return;
        }

        // A PvP start needs remaining plays plus the event bonus above zero; otherwise the charge
        // popup opens instead of the match.
        if (sMapInfo.eType == stMapInfo.e_Type.pvp && pUserInfo.sPvpInfo.iRemineCount + iTryCountPlus <= 0)
        {
            EH_Btn_PopUpPVPCharge(null);
            return;
        }

        // An edited team is saved here too, so starting a match keeps the formation the player
        // used.
        if (!pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo))
        {
            pUserInfo.GetTeam(m_eTeamType).Copy(m_pTeamInfo);
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
        }

        CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
        pUserInfo.ResetExperience();

        pUserInfo.SetLastSelectMap(sMapInfo);

        // The chosen map is written to both the global UI and the game mode so that both read the
        // same selection during loading.
        CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = iIndex;
        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        // For PvP the team is also copied into the buffer team and the match screen is told a
        // start was requested; then the bot opponent is built and one play is consumed.
        if (sMapInfo.eType == stMapInfo.e_Type.pvp)
        {
            pUserInfo.GetTeam(e_TeamType.pvpBuffer).Copy(m_pTeamInfo);

            if (CSingletonMono<CChildPvpMatchUI>.Instance != null)
            {
                CSingletonMono<CChildPvpMatchUI>.Instance.RequestPvpStart();
            }

            Create3v3(sMapInfo.eType);
            PVPStart();
        }
        else if (sMapInfo.eType == stMapInfo.e_Type.tournament)
        {
            // Tournaments copy into their own buffer and build the bot, but do not call PVPStart,
            // so no PvP play count is spent.
            pUserInfo.GetTeam(e_TeamType.tournamentBuffer).Copy(m_pTeamInfo);
            Create3v3(sMapInfo.eType);
        }

        m_CUI.requestNetworkStateLoadScene();
    }

    /// <summary>
    /// Opens a purchase popup for one more PvP attempt. It is created on every call without an
    /// existence check, under the suffix "_pvpCharge" that EH_btn_ChargePVP uses to update it.
    /// </summary>
    void EH_Btn_PopUpPVPCharge(object data)
    {
        string strIndex = "_pvpCharge";
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_buy_charge_pvp_panel"));
        m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
        m_CUI.AddPopupUI(go.name, CChildUI.EChildID.none);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_DAILY_CONTROL );
        int iTryCountPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)stMapInfo.e_Type.pvp));
        // Shows remaining plays against the maximum, both raised by the event bonus; a bonus of 1
        // with 3 remaining shows "4/6".
        m_CUI.EditUILabelText(m_CUI.SbString("energy_count", strIndex), m_CUI.SbString(iTryCountPlus + pUserInfo.sPvpInfo.iRemineCount, "/", 5 + iTryCountPlus));
        // Price of the next charge: 10 plus 5 per earlier charge, so the prices run 10, 15, 20 and
        // so on; EH_btn_ChargePVP uses the same formula.
        m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_pvp", strIndex), m_CUI.InsertComma(m_CUI.SbString(10 + pUserInfo.sPvpInfo.iChargeCount * 5)));

        m_CUI.EditUILabelText(m_CUI.SbString("txt_cash_image001", strIndex), m_CUI.InsertComma(pUserInfo.iCash.ToString()));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_charge_pvp", strIndex), (object)this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_charge_pvp", strIndex), "EH_btn_ChargePVP", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_charge_pvp", strIndex), (object)m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_charge_pvp", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// Buys one extra PvP play at the rising price and refreshes the open charge popup.
    /// </summary>
    void EH_btn_ChargePVP(object data)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iCash = 10 + pUserInfo.sPvpInfo.iChargeCount * 5;

        if (pUserInfo.iCash < iCash)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }
        pUserInfo.iCash -= iCash;

        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iCash);

        // Raising the charge count here is what makes the next purchase cost 5 more.
        pUserInfo.sPvpInfo.iRemineCount++;
        pUserInfo.sPvpInfo.iChargeCount++;

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        string strIndex = "_pvpCharge";
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_DAILY_CONTROL );
        int iTryCountPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)stMapInfo.e_Type.pvp));
        // The labels are rewritten under the charge popup's suffix so the open popup shows the new
        // count, price and cash.
        m_CUI.EditUILabelText(m_CUI.SbString("energy_count", strIndex), m_CUI.SbString(iTryCountPlus + pUserInfo.sPvpInfo.iRemineCount, "/", 5 + iTryCountPlus));
        m_CUI.EditUILabelText(m_CUI.SbString("label_charge_count_pvp", strIndex), m_CUI.InsertComma(m_CUI.SbString(10 + pUserInfo.sPvpInfo.iChargeCount * 5)));

        m_CUI.EditUILabelText(m_CUI.SbString("txt_cash_image001", strIndex), m_CUI.InsertComma(pUserInfo.iCash.ToString()));

        CSingleton<CClient>.Instance.TrackEvent("PVP", "Charge", iCash.ToString(), string.Empty, 1L);
    }

    /// <summary>
    /// Spends one PvP play and stamps the time keys that the refill and cool-down logic read.
    /// </summary>
    void PVPStart()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        pUserInfo.sPvpInfo.iRemineCount--;
        pUserInfo.sPvpInfo.iPlayCount++;
        pUserInfo.sPvpInfo.iTotalPlayCount++;

        // Holds when the count was 5 before this start. The key is the server time formatted as
        // yyyyMMddHHmmss and parsed to a 14-digit long, so later keys compare as larger numbers.
        if (pUserInfo.sPvpInfo.iRemineCount + 1 == 5)
        {
            System.DateTime pDateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            long dateKey = long.Parse(pDateTime.ToString("yyyyMMddHHmmss"));

            pUserInfo.sPvpInfo.lRemineTimeDateKey = dateKey;
        }

        // Checked after the increment, so the cool-down key is stamped on each of the first four
        // plays of the period.
        if (pUserInfo.sPvpInfo.iPlayCount < 5)
        {
            System.DateTime pDateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            long dateKey = long.Parse(pDateTime.ToString("yyyyMMddHHmmss"));

            pUserInfo.sPvpInfo.lCoolTimeDateKey = dateKey;
        }
    }

    /// <summary>
    /// Marks the player as team 0 before the bot user is built as team 1.
    /// </summary>
    void Create3v3(stMapInfo.e_Type eType)
    {
        CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam = 0;
        Create3v3BotUser(eType);
    }

    /// <summary>
    /// Replaces any earlier bot users with a fresh one that copies the opponent's rank entry and
    /// fills its buffer team slot by slot. It must run after l3v3UserSeq points at a rank entry,
    /// since GetPvpRank is read without a null check.
    /// </summary>
    void Create3v3BotUser(stMapInfo.e_Type eType)
    {
        CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        // Users under both the previous enemy sequence and the current opponent sequence are
        // removed first, so adding the new bot does not leave a second copy.
        pUserControl.RemoveUser(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.lEnemySeq);
        pUserControl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

        cPvpRank pEnemy = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

        CUser pUser = new CUser();
        pUser.lUserSeq = pEnemy.lUserSeq;
        CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = pUser.lUserSeq;
        pUser.eFriendType = CUser.e_FriendType.play;
        pUserControl.AddUser(pUser);

        pUser.pUserInfo = new CUserInfo();
        pUser.pUserInfo.strName = pEnemy.strName;
        // The bot shares the player's hunter rank, while its name comes from the rank entry.
        pUser.pUserInfo.sHunterRank = CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
        pUser.pUserInfo.btPVPTeam = 1;

        cTeamInfo pTeam = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(eType == stMapInfo.e_Type.tournament ? e_TeamType.tournament : e_TeamType.pvp);
        // Enemy slots follow the keys of the player's saved team for this match (pvp or
        // tournament). The enemy list therefore needs an entry at every key the player uses, or
        // the index fails.
        foreach (byte iKey in pTeam.dicTeamCharacter.Keys)
        {
            CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pTeam.dicTeamCharacter[iKey].iCharacterIndex);
            if (eType == stMapInfo.e_Type.pvp)
            {
                pUser.pUserInfo.AddTeamCharacter(e_TeamType.pvpBuffer, new cTeamCharacter(iKey, pEnemy.lstCharacter[iKey].iCharacterIndex, 0));
            }
            else if (eType == stMapInfo.e_Type.tournament)
            {
                pUser.pUserInfo.AddTeamCharacter(e_TeamType.tournamentBuffer, new cTeamCharacter(iKey, pEnemy.lstCharacter[iKey].iCharacterIndex, 0));
            }
            Create3v3BotCharacter(pUser, pCharacter, pEnemy.lstCharacter[iKey]);
        }
    }

    /// <summary>
    /// Builds one bot character from the opponent's PvP record and scales its equipment from the
    /// player character in the same slot.
    /// </summary>
    void Create3v3BotCharacter(CUser pUser, CCharacter pMainCharacter, cPvpRank.cChar pChar)
    {
        CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);

        // iBot is fixed at 1 here, so the clamp below never changes it and the upgrade table is
        // always read at element 1.
        int iBot = 1;

        if (iBot >= 9) { iBot = 9; }

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pChar.iCharacterIndex);

        CCharacter pCharacter = new CCharacter();
        pCharacter.iCharacterIndex = sCharacterInfo.iIndex;

        int iLevel;

        cCharPvpInfo pCharPvpInfo = CSingletonMono<PvpRankManager>.newInstance.GetCharPvpInfo(pChar.iIndex);
        pCharacter.fBaseAttack = pCharPvpInfo.fAttack;
        pCharacter.fBaseDeffence = pCharPvpInfo.fDeffence;
        pCharacter.fBaseHP = pCharPvpInfo.fHP;
        pCharacter.iCalcPower = pCharPvpInfo.iPower;
        pCharacter.sLevel = pCharPvpInfo.sLevel;
        pCharacter.btMastery = pCharPvpInfo.btMastery;
        pCharacter.btMasterRank = pCharPvpInfo.btMasterRank;
        pCharacter.btGrade = pChar.btGrade;

        iLevel = pCharPvpInfo.sLevel;
        // The level is clamped to 1–100 only for the experience lookup; sLevel keeps the raw
        // record value.
        if (iLevel < 1) { iLevel = 1; }
        if (iLevel > 100) { iLevel = 100; }

        pCharacter.iExperience = pUnitControl.LevelToExp((short)iLevel);

        // The selected flag is taken from the player character placed in the same slot.
        pCharacter.bSelected = pMainCharacter.bSelected;

        pUser.pUserInfo.AddCharacter(pCharacter);

        for (int i = 0; i < sCharacterInfo.lstSkillActive.Count; ++i)
        {
            // The first two active skills are always given; later skills only while the index is
            // below the grade. A grade of 3 with five skills keeps indexes 0, 1 and 2 and skips 3
            // and 4.
            if (i >= 2 && i >= pCharacter.btGrade)
                continue;

            CCharacter.cSkillInfo pSkillInfo = new CCharacter.cSkillInfo();
            pSkillInfo.iIndex = sCharacterInfo.lstSkillActive[i];
            pSkillInfo.btSkillLevel = 0;
            pSkillInfo.btSlot = (byte)(i + 1);

            pSkillInfo.bEquipSkill = true;
            // Skill power equals the record level, raised to 1 when it is 0; the skill grade
            // follows the mastery.
            pSkillInfo.iSkillPower = pCharPvpInfo.sLevel;

            if (pSkillInfo.iSkillPower == 0) { pSkillInfo.iSkillPower = 1; }

            pSkillInfo.btGrade = pCharacter.btMastery;

            pUser.pUserInfo.SetSkillActive(pCharacter.iCharacterIndex, pSkillInfo);
        }

        // 방어구, 악세사리
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        for (int i = 0; i < pMainCharacter.lstItemUpgrade.Count; ++i)
        {
            // Each upgrade level is the player's level minus one plus the table bonus, at least 1
            // and at most the part's maximum. A player level of 10 with a bonus of b gives 9 + b,
            // cut down to sMaxLevel if it is higher.
            iLevel = pMainCharacter.lstItemUpgrade[i].sLevel - 1;
            iLevel += CDefine.iBotUpgrade[iBot];

            if (iLevel < 1) { iLevel = 1; }

            stEquipInfo sEquipInfo = pItemControl.GetEquipInfo(pCharacter.iCharacterIndex, pMainCharacter.lstItemUpgrade[i].eItemPart);
            if (iLevel > sEquipInfo.sMaxLevel)
            {
                iLevel = sEquipInfo.sMaxLevel;
            }

            pUser.pUserInfo.SetItemUpgrade(pCharacter.iCharacterIndex, pItemControl.GetEquipInfo(pCharacter.iCharacterIndex, pMainCharacter.lstItemUpgrade[i].eItemPart).iIndex, (short)(byte)iLevel, 0);
        }

        // One random relic of the same grade for each relic of the player character.
        for (int k = 0; k < pMainCharacter.lstRelic.Count; ++k)
        {
            stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(pMainCharacter.lstRelic[k]);
            pCharacter.lstRelic.Add(pItemControl.GetRandomRelicGrade(sRelicInfo).iIndex);
        }
    }
}
