/*
 * Shows the player's mail list in a popup and lets the player claim each mail's reward one at a
 * time or all at once. Start creates the popup if it is missing, wires its buttons and runs
 * InitScroll, which builds one grid row per entry in the user's mail list, marks entries as seen
 * and saves. Claims go through EH_btn_receive_item or EH_btn_receive_all. Each grants the items or
 * runs the cash purchase path, reports the claim to the server by mail sequence, fills a second
 * receive popup, flags the mails as received, then reruns InitScroll so the rows show the new
 * state. The mail objects returned by GetMail are shared: the bCheck and bReceive flags set here
 * are what later refreshes and claims read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Child controller that works through the inherited m_CUI for every widget. Widgets are found by
/// GameObject name, and per-row names are built with SbString from a base name plus the row index
/// or the "_ok" popup suffix.
/// </summary>
public class CChildMailUI : CChildUI
{
	void OnDestroy()
	{
	}
    private void Awake()
    {
    }
    public void Start()
    {

        // The "(Clone)" name check lets a repeated Start reuse an existing panel instead of
        // stacking a second copy.
        if (m_CUI.GetUI("popup_mail_panel(Clone)") == null)
        {
            GameObject childUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_panel"));
            m_CUI.AddDynamicUI(childUI.transform, "Anchor");
            // Registering the panel as a popup with EChildID.mail is what lets RemovePopupUI,
            // wired to the close button below, take it down again.
            m_CUI.AddPopupUI(childUI.name, CChildUI.EChildID.mail);
        }

        // The close button calls RemovePopupUI on m_CUI, while the receive-all button targets this
        // component. A handler name must therefore be linked to the object that defines it.
        m_CUI.EditButtonLinkScript("Btt_close", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_mail_receive", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_mail_receive", "EH_btn_receive_all", UIButtonMessage.Trigger.OnClick);
        // The coroutine is started on m_CUI rather than on this component, so it runs on m_CUI's
        // MonoBehaviour.
        m_CUI.StartCoroutine(InitScroll(0));
    }

    /// <summary>
    /// Rebuilds the mail grid from the user's mail list after fDelay seconds. It exits early if the
    /// grid is missing. Rows are matched to list entries by index, so existing rows are reused,
    /// missing ones are instantiated and surplus ones are removed. Every shown mail is marked as
    /// seen, and the file is saved once at the end if any mail was seen for the first time.
    /// </summary>
    private IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // The grid belongs to popup_mail_panel, so nothing runs when that panel has been removed
        // before the delay elapsed.
        if (m_CUI.GetUI("select_mail_grid") == null)
        {
            yield break;
        }
        List<stMailInfo> lstMailInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetMail();

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/mail_element");
        GameObject newColume = null;

        bool bSaveFile = false;
        // Rows past the end of the list are left from a longer earlier list, for example after
        // mails were removed. With 3 mails and 5 children, rows 3 and 4 are destroyed.
        int iChildCount = m_CUI.GetUIGridChildCount("select_mail_grid");
        for (int i = lstMailInfo.Count; i < iChildCount; ++i)
        {
            m_CUI.RemoveDynamicUI(m_CUI.SbString("mail_element(Clone)", i), true);
        }

        // The empty-list message is shown only when there are no mails. In that case the row loop
        // below does nothing.
        m_CUI.ActiveUI("txt_mail_not_anymore", 0 == lstMailInfo.Count);

        for (int i = 0; i < lstMailInfo.Count; ++i)
        {
            
            // Row i is named "mail_element(Clone)" with i appended, which matches the suffix
            // i.ToString() given to AddDynamicUI. Reuse therefore depends on that naming staying
            // in step.
            if (m_CUI.GetUI(m_CUI.SbString("mail_element(Clone)", i)) == null)
            {
                newColume = Instantiate(go);
                m_CUI.AddDynamicUI(newColume.transform, "select_mail_grid", i.ToString());
            }

            CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            CItem.e_Type type = pItemControl.GetItemType(lstMailInfo[i].iItemIndex);

            // Shows only the reward image whose number equals the item type's integer value and
            // hides the other five. The switch below then sets the icon on the image chosen for
            // that type.
            for (byte k = 0; k < 6; ++k)
            {
                m_CUI.ActiveUI(m_CUI.SbString("reward_image_", k, i), k == (int)type);
            }
            // The grade badge applies only to runes, so it is hidden for every other type.
            m_CUI.ActiveUI(m_CUI.SbString("reward_grade", i), CItem.e_Type.rune == type);

            // Only item mails (btItemType 0) get press and release links that show and hide the
            // item detail, with the item index as data. Cash mails get none.
            if (0 == lstMailInfo[i].btItemType)
            {
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mail_element", i), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mail_element", i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString("Btt_mail_element", i), lstMailInfo[i].iItemIndex, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mail_element", i), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mail_element", i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                m_CUI.SetUIData(m_CUI.SbString("Btt_mail_element", i), lstMailInfo[i].iItemIndex, UIButtonMessage.Trigger.OnRelease);
            }

            // Holds the text id of the reward's name. It stays 0 if the type matches no case. It
            // is only used as the title when the mail has neither a numeric nor a string title.
            int iItemName = 0;
            switch (type)
            {
                case CItem.e_Type.rune:
                    stRuneInfo RuneInfo = pItemControl.GetRuneInfo(lstMailInfo[i].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("reward_image_0", i), RuneInfo.strIcon);
                    // The rune's grade number picks both the "rarity_" sprite and the rarity
                    // colour.
                    m_CUI.EditUISprite(m_CUI.SbString("reward_grade", i), m_CUI.SbString("rarity_", (byte)RuneInfo.eGrade));
                    m_CUI.SetColor(m_CUI.SbString("reward_rarity", i), pAdvanceControl.GetMasteryColor((byte)RuneInfo.eGrade));
                    iItemName = RuneInfo.iCodeName;
                    break;
                case CItem.e_Type.material:
                    stMaterialInfo MaterialInfo = pItemControl.GetMaterialInfo(lstMailInfo[i].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("reward_image_1", i), MaterialInfo.strIcon);

                    m_CUI.SetColor(m_CUI.SbString("reward_rarity", i), pAdvanceControl.GetMasteryColor(MaterialInfo.btGrade));
                    iItemName = MaterialInfo.iCodeName;
                    break;
                case CItem.e_Type.etc:
                    stEtcInfo EtcInfo = pItemControl.GetEtcInfo(lstMailInfo[i].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("reward_image_2", i), EtcInfo.strIcon);

                    m_CUI.SetColor(m_CUI.SbString("reward_rarity", i), pAdvanceControl.GetMasteryColor(EtcInfo.btGrade));
                    iItemName = EtcInfo.iCodeName;
                    break;
                case CItem.e_Type.part:
                    stPartInfo PartInfo = pItemControl.GetPartInfo(lstMailInfo[i].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("reward_image_3", i), PartInfo.strIcon);

                    m_CUI.SetColor(m_CUI.SbString("reward_rarity", i), pAdvanceControl.GetMasteryColor(PartInfo.btGrade));
                    iItemName = PartInfo.iCodeName;
                    break;
                case CItem.e_Type.relic:
                    stRelicInfo RelicInfo = pItemControl.GetRelicInfo(lstMailInfo[i].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("reward_image_4", i), RelicInfo.strIcon);

                    m_CUI.SetColor(m_CUI.SbString("reward_rarity", i), pAdvanceControl.GetMasteryColor(RelicInfo.btGrade));
                    iItemName = RelicInfo.iCodeName;
                    break;
                case CItem.e_Type.character:
                    stItemChaInfo ChaInfo = pItemControl.GetItemChaInfo(lstMailInfo[i].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("reward_image_5", i), ChaInfo.strIcon);

                    m_CUI.SetColor(m_CUI.SbString("reward_rarity", i), pAdvanceControl.GetMasteryColor(ChaInfo.btGrade));
                    iItemName = ChaInfo.iCodeName;
                    break;
            }

            // A cash mail hides every numbered reward image from 0 to 98, including any the type
            // switch just set. It then shows the cash image instead. Its name comes from the shop
            // cash entry rather than from the item tables.
            if (1 == lstMailInfo[i].btItemType)
            {
                
                for (byte k = 0; k < 99; ++k)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("reward_image_", k, i), false);
                }

                m_CUI.ActiveUI(m_CUI.SbString("reward_image_cash", i), true);

                stShopPrice Shop = pShopControl.GetShopCash(lstMailInfo[i].iItemIndex);

                iItemName = Shop.iCodeName;
            }

            // The title is chosen in order: a positive numeric title first, then a non-empty
            // string title, then the reward name. A mail with iTitle 0 and strTitle "Gift" shows
            // "Gift".
            if(0 < lstMailInfo[i].iTitle)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_mail", i), lstMailInfo[i].iTitle);
            }
            else if(!string.IsNullOrEmpty(lstMailInfo[i].strTitle))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_mail", i), lstMailInfo[i].strTitle) ;
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_mail", i), iItemName);
            }

            // The "new" badge reflects bCheck as it was before this pass. The flag is set right
            // after, so the badge shows on this refresh and is gone on the next.
            m_CUI.ActiveUI(m_CUI.SbString("image_new", i), !lstMailInfo[i].bCheck);
            
            // DateTime.Compare is positive only when the end date is later than the server time.
            // Expired mails and mails ending exactly now get no remaining-time label.
            int iDiffDate = DateTime.Compare(lstMailInfo[i].dtEndDate, CSingletonMono<CWebManager>.newInstance.GetServerTime());
            if (0 < iDiffDate)
            {
                m_CUI.ActiveUI(m_CUI.SbString("txt_date", i), true);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_date", i), GetLimitDate(lstMailInfo[i].dtEndDate));
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("txt_date", i), false);
            }
            // Only a mail seen for the first time triggers a save. A refresh in which every mail
            // was already checked writes no file.
            if (!lstMailInfo[i].bCheck)
            {
                bSaveFile = true;
             }

            // Writing through the list element changes the shared mail object, which the user info
            // keeps. This is what makes the seen state persist across refreshes and the save.
            lstMailInfo[i].bCheck = true;

            // A count is shown only above 1, as "x" plus the comma-grouped number. For example,
            // 1500 becomes "x1,500". A single item shows no count.
            if (1 < lstMailInfo[i].iItemCount)
            {
                m_CUI.ActiveUI(m_CUI.SbString("reward_count", i), true);
                m_CUI.EditUILabelText(m_CUI.SbString("reward_count", i), m_CUI.SbString("x", m_CUI.InsertComma(lstMailInfo[i].iItemCount.ToString())));
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("reward_count", i), false);
            }
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_get_ok", i), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_get_ok", i), "EH_btn_receive_item", UIButtonMessage.Trigger.OnClick);
            // The whole mail object is stored as the button's data. EH_btn_receive_item reads it
            // back and sets bReceive on that same object.
            m_CUI.SetUIData(m_CUI.SbString("Btt_get_ok", i), lstMailInfo[i], UIButtonMessage.Trigger.OnClick);

            // Already-received mails keep their row but with the claim button disabled.
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_get_ok", i), !lstMailInfo[i].bReceive);

        }

        // Clamping the scroll view and repositioning the grid come after all rows are filled, so
        // the layout uses the final row count.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_mail_panel", 0.0f));
        m_CUI.SetUIGridRepositionNow("select_mail_grid", true);
        if (bSaveFile)
        {
            CSingleton<CFileControl>.Instance.SaveFile(false);
        }
    }

    /// <summary>
    /// Builds the remaining-time text up to dtLimitDate from server time, using its two largest
    /// non-zero units. Days are followed by hours, hours by minutes, or minutes alone. It returns
    /// an empty string when less than one minute is left or the date has passed.
    /// </summary>
    private string GetLimitDate(DateTime dtLimitDate)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strLimitTime = string.Empty;

        TimeSpan timespan = dtLimitDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();
        
        // With 2 days 5 hours left, this branch gives 2, one day text, a space, 5 and the hour
        // text. With 2 days 0 hours it gives 2 followed by a different day text id used for the
        // days-only form.
        if (0 < timespan.Days)
        {
            if(0 == timespan.Hours)
            {
                strLimitTime = m_CUI.SbString(timespan.Days, pLangControl.GetText(10000527));
            }
            else
            {
                strLimitTime = m_CUI.SbString(timespan.Days, pLangControl.GetText(10010731), " ", timespan.Hours, pLangControl.GetText(10000528));
            }
        }
        else if(0 < timespan.Hours)
        {
            if(0 == timespan.Minutes)
            {
                strLimitTime = m_CUI.SbString(timespan.Hours, pLangControl.GetText(10000528));
            }
            else
            {
                strLimitTime = m_CUI.SbString(timespan.Hours, pLangControl.GetText(10010732), " ", timespan.Minutes, pLangControl.GetText(10000529));
            }
        }
        else if(0 < timespan.Minutes)
        {
            strLimitTime = m_CUI.SbString(timespan.Minutes, pLangControl.GetText(10000529));
        }

        return strLimitTime;
    }

     /// <summary>
     /// Claims the reward of the single mail whose row button was clicked. data is that button's
     /// GameObject, and its name keys the stored mail object. It returns without effect when no
     /// mail is stored or the mail is already received. Otherwise it grants the reward, reports the
     /// claim, shows the receive popup with one row, marks the mail received, refreshes the list
     /// and saves.
     /// </summary>
     private void EH_btn_receive_item(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        stMailInfo mailInfo = (stMailInfo)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        // This guard, together with bReceive being set further down, keeps a second click on the
        // same mail from granting the reward twice.
        if (mailInfo.bReceive)
        {
            return;
        }
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // The receive popup's widgets are registered with the "_ok" suffix, which keeps their
        // names apart from same-named widgets in the mail panel, such as Btt_close.
        string strPopupSuffix = "_ok";
        GameObject popup;
        if (m_CUI.GetUI("popup_mail_receive_panel(Clone)") == null)
        {
            popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));

            m_CUI.AddDynamicUI(popup.transform, "Anchor", strPopupSuffix);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strPopupSuffix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strPopupSuffix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The receive button only closes the popup, like Btt_close. By the time the popup is
        // visible the reward has already been granted.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", strPopupSuffix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", strPopupSuffix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
        GameObject newColume = null;
        // A display row with suffix "0" is instantiated only for item mails. Cash mails add no row
        // here.
        if (0 == mailInfo.btItemType)
        {
            newColume = Instantiate(go);
            m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("item_receive_grid", strPopupSuffix), "0");
        }

        CItem.e_Type type = pItemControl.GetItemType(mailInfo.iItemIndex);

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        List<cGachaRewardItem> lstReward = new List<cGachaRewardItem>();
        List<stNewCharacter> stNewCha = new List<stNewCharacter>();
        // The reward is wrapped in a one-element list so that the character conversion below works
        // on the same reward object type as the receive-all path.
        lstReward.Add(new cGachaRewardItem(mailInfo.iItemIndex, mailInfo.iItemCount));
        
        cGachaRewardItem item = lstReward[0];

        if (type == CItem.e_Type.character)
        {
            stItemChaInfo ItemChaInfo = pItemControl.GetItemChaInfo(item.iItemIndex);
            bool bHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(ItemChaInfo.iCharacterIndex) != null;
            // When the player already owns the character, the reward is changed with ModifyItem to
            // the character's part item. The count is set to the minimum count of the character's
            // minimum rank. The entry still goes into the new-character list, flagged with whether
            // it was already owned.
            if (bHaveCharacter)
            {
                stCharacterInfo ChaInfo = pCharacterControl.GetCharacterInfo(ItemChaInfo.iCharacterIndex);
                stRank stNowRank = pAdvanceControl.GetRankInfo(ChaInfo.btMinimunRank);
                item.ModifyItem(ItemChaInfo.iCharacterPart, stNowRank.iMinimumCount);
            }
            stNewCha.Add(new stNewCharacter(ItemChaInfo.iCharacterIndex, bHaveCharacter));
        }

        if (0 != stNewCha.Count)
        {
            CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            // The new-character sequence is started after a 0.5 second delay, on m_CUI.
            m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.5f, stNewCha));
        }

        // Item mails add the possibly converted reward to the user's items. Any other btItemType
        // runs the cash purchase path for the shop entry, with a fresh GUID string as its
        // identifier.
        if (0 == mailInfo.btItemType)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(item.iItemIndex, item.iItemCount);
        }
        else
        {
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

            stShopPrice stResult = pShopControl.GetShopCash(mailInfo.iItemIndex);

            m_CUI.BuySuccessProcess(stResult, System.Guid.NewGuid().ToString(), false);
        }

        // The server is told of the claim only for mails with a positive sequence number. The
        // request is started on the web manager and is not awaited, so the local grant above does
        // not depend on its result.
        if (0 < mailInfo.lMailSeq)
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", "mailitemok");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            form.AddField("mailseq", mailInfo.lMailSeq.ToString());

            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseMailItemOK, false, 30009));
        }

        // The type is read again from the reward because ModifyItem may have swapped an owned
        // character for its part item. The row must show what was actually granted.
        type = pItemControl.GetItemType(item.iItemIndex);
        for (byte k = 0; k < 6; ++k)
        {
            m_CUI.ActiveUI(m_CUI.SbString("receive_image_", k, "0"),k == (int)type);
        }
        m_CUI.ActiveUI(m_CUI.SbString("receive_grade", "0"), CItem.e_Type.rune == type);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", "0"), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", "0"), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", "0"), item.iItemIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", "0"), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", "0"), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", "0"), item.iItemIndex, UIButtonMessage.Trigger.OnRelease);

        switch (type)
        {
            case CItem.e_Type.rune:
                stRuneInfo RuneInfo = pItemControl.GetRuneInfo(item.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", "0"), RuneInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", "0"), RuneInfo.iCodeName);
                m_CUI.EditUISprite(m_CUI.SbString("receive_grade", "0"), m_CUI.SbString("rarity_", (byte)RuneInfo.eGrade));
                m_CUI.SetColor(m_CUI.SbString("receive_rarity", "0"), pAdvanceControl.GetMasteryColor((byte)RuneInfo.eGrade));
                break;
            case CItem.e_Type.material:
                stMaterialInfo MaterialInfo = pItemControl.GetMaterialInfo(item.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", "0"), MaterialInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", "0"), MaterialInfo.iCodeName);
                m_CUI.SetColor(m_CUI.SbString("receive_rarity", "0"), pAdvanceControl.GetMasteryColor(MaterialInfo.btGrade));
                break;
            case CItem.e_Type.etc:
                stEtcInfo EtcInfo = pItemControl.GetEtcInfo(item.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", "0"), EtcInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", "0"), EtcInfo.iCodeName);
                m_CUI.SetColor(m_CUI.SbString("receive_rarity", "0"), pAdvanceControl.GetMasteryColor(EtcInfo.btGrade));
                break;
            case CItem.e_Type.part:
                stPartInfo PartInfo = pItemControl.GetPartInfo(item.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", "0"), PartInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", "0"), PartInfo.iCodeName);
                m_CUI.SetColor(m_CUI.SbString("receive_rarity", "0"), pAdvanceControl.GetMasteryColor(PartInfo.btGrade));
                break;
            case CItem.e_Type.relic:
                stRelicInfo RelicInfo = pItemControl.GetRelicInfo(item.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", "0"), RelicInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", "0"), RelicInfo.iCodeName);
                m_CUI.SetColor(m_CUI.SbString("receive_rarity", "0"), pAdvanceControl.GetMasteryColor(RelicInfo.btGrade));
                break;
            case CItem.e_Type.character:
                stItemChaInfo ChaInfo = pItemControl.GetItemChaInfo(item.iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", "0"), ChaInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", "0"), ChaInfo.iCodeName);
                m_CUI.SetColor(m_CUI.SbString("receive_rarity", "0"), pAdvanceControl.GetMasteryColor(ChaInfo.btGrade));
                break;
        }

        // The receive row always shows the count, even when it is 1, unlike the mail list, which
        // hides counts of 1.
        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", "0"), m_CUI.SbString("x", m_CUI.InsertComma(item.iItemCount.ToString())));

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strPopupSuffix), 0.0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strPopupSuffix), true);

        // Setting bReceive on the shared mail object before InitScroll reruns makes the refreshed
        // row show its claim button disabled.
        mailInfo.bReceive = true;
        
        m_CUI.StartCoroutine(InitScroll(0));

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        // Saving last persists the granted reward together with the received flag.
        CSingleton<CFileControl>.Instance.SaveFile(false);
    }

    /// <summary>
    /// Callback for the claim request. Its body is empty, so the server reply is not examined here.
    /// </summary>
    private void ResponseMailItemOK(string data)
     {
     }
   

    /// <summary>
    /// Claims every mail not yet received, in list order. Item rewards are gathered in lstReward
    /// and granted after the loop. Cash rewards go through BuySuccessProcess straight away. Item
    /// rewards with the same item index are merged into one popup row whose count is their sum. It
    /// returns without effect when the mail list is empty.
    /// </summary>
    private void EH_btn_receive_all()
    {
        List<stMailInfo> lstMailInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetMail();
        if (0 == lstMailInfo.Count)
        {
            return;
        }

        string strPopupSuffix = "_ok";
        GameObject popup;
        if (m_CUI.GetUI("popup_mail_receive_panel(Clone)") == null)
        {
            popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));

            m_CUI.AddDynamicUI(popup.transform, "Anchor", strPopupSuffix);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strPopupSuffix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strPopupSuffix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", strPopupSuffix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", strPopupSuffix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
        GameObject newColume = null;

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        List<cGachaRewardItem> lstReward = new List<cGachaRewardItem>();
        List<stNewCharacter> stNewCha = new List<stNewCharacter>();

        // bReceive is set before the reward is granted. If a later step throws, that mail stays
        // claimed on this client.
        for (int i = 0; i < lstMailInfo.Count; ++i)
        {
            if (true == lstMailInfo[i].bReceive)
            {
                continue;
            }

            lstMailInfo[i].bReceive = true;

            if (0 == lstMailInfo[i].btItemType)
            {
                lstReward.Add(new cGachaRewardItem(lstMailInfo[i].iItemIndex, lstMailInfo[i].iItemCount));

                // The reward just appended is the one converted below when it is an already-owned
                // character. Only item mails reach this branch.
                cGachaRewardItem item = lstReward[lstReward.Count - 1];

                CItem.e_Type type = pItemControl.GetItemType(item.iItemIndex);

                if (type == CItem.e_Type.character)
                {
                    stItemChaInfo ItemChaInfo = pItemControl.GetItemChaInfo(item.iItemIndex);
                    bool bHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(ItemChaInfo.iCharacterIndex) != null;
                    if (bHaveCharacter)
                    {
                        stCharacterInfo ChaInfo = pCharacterControl.GetCharacterInfo(ItemChaInfo.iCharacterIndex);
                        stRank stNowRank = pAdvanceControl.GetRankInfo(ChaInfo.btMinimunRank);
                        item.ModifyItem(ItemChaInfo.iCharacterPart, stNowRank.iMinimumCount);
                    }
                    stNewCha.Add(new stNewCharacter(ItemChaInfo.iCharacterIndex, bHaveCharacter));
                }
            }
            else
            {
                CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

                stShopPrice stResult = pShopControl.GetShopCash(lstMailInfo[i].iItemIndex);

                m_CUI.BuySuccessProcess(stResult, System.Guid.NewGuid().ToString(), false);
            }

            if (0 < lstMailInfo[i].lMailSeq)
            {
                WWWForm form = new WWWForm();
                form.AddField("cmd", "mailitemok");
                form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                form.AddField("mailseq", lstMailInfo[i].lMailSeq.ToString());

                CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseMailItemOK, false, 30009));
            }
        }

        // New characters from the whole batch go into a single tutorial sequence started after 0.5
        // seconds.
        if (0 != stNewCha.Count)
        {
            CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.5f, stNewCha));
        }

        // Sums counts per item index for display. Two mails giving 100 and 50 of the same index
        // become one row showing "x150". Each reward is still passed to AddItem separately.
        var outGameDic = new Dictionary<int, int>();
        for (int i = 0; i < lstReward.Count; ++i)
        {
            if (outGameDic.ContainsKey(lstReward[i].iItemIndex))
            {
                outGameDic[lstReward[i].iItemIndex] += lstReward[i].iItemCount;
            }
            else
            {
                outGameDic.Add(lstReward[i].iItemIndex, lstReward[i].iItemCount);
            }

            CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(lstReward[i].iItemIndex, lstReward[i].iItemCount);            
        }

        // iCount is the popup row index, counting merged keys rather than mails. Row names and
        // suffixes are built from it.
        int iCount = 0;

        // Rows follow the dictionary's enumeration order of item indices. If every unclaimed mail
        // is cash, or none is unclaimed, the dictionary is empty and no row is filled, though the
        // popup is still opened.
        foreach (var item in outGameDic.Keys)
        {
            // Existing receive rows are reused by name, and only missing ones are instantiated.
            // Rows beyond iCount from an earlier fill are left as they are.
            if (m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)",iCount)) == null)
            {
                newColume = Instantiate(go);
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("item_receive_grid", strPopupSuffix), iCount.ToString());
            }

            CItem.e_Type type = pItemControl.GetItemType(item);
            m_CUI.ActiveUI(m_CUI.SbString("receive_grade", iCount), CItem.e_Type.rune == type);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iCount), item, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iCount), item, UIButtonMessage.Trigger.OnRelease);

            for (byte k = 0; k < 6; ++k)
            {
                // This compares against the type cast to byte, where the single-claim path casts
                // to int. Both show exactly one of images 0 to 5.
                m_CUI.ActiveUI(m_CUI.SbString("receive_image_", k, iCount), k == (byte)type);
            }

            switch (type)
            {
                case CItem.e_Type.rune:
                    stRuneInfo RuneInfo = pItemControl.GetRuneInfo(item);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", iCount), RuneInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), RuneInfo.iCodeName);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_grade", iCount), m_CUI.SbString("rarity_", (byte)RuneInfo.eGrade));
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)RuneInfo.eGrade));
                    break;
                case CItem.e_Type.material:
                    stMaterialInfo MaterialInfo = pItemControl.GetMaterialInfo(item);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", iCount), MaterialInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), MaterialInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(MaterialInfo.btGrade));
                    break;
                case CItem.e_Type.etc:
                    stEtcInfo EtcInfo = pItemControl.GetEtcInfo(item);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", iCount), EtcInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), EtcInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(EtcInfo.btGrade));
                    break;
                case CItem.e_Type.part:
                    stPartInfo PartInfo = pItemControl.GetPartInfo(item);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", iCount), PartInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), PartInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(PartInfo.btGrade));
                    break;
                case CItem.e_Type.relic:
                    stRelicInfo RelicInfo = pItemControl.GetRelicInfo(item);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", iCount), RelicInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), RelicInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(RelicInfo.btGrade));
                    break;
                case CItem.e_Type.character:
                    stItemChaInfo ChaInfo = pItemControl.GetItemChaInfo(item);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", iCount), ChaInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), ChaInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(ChaInfo.btGrade));
                    break;
            }

            // The count shown is the merged total for the item index, not a single mail's count.
            m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", iCount), m_CUI.SbString("x", m_CUI.InsertComma(outGameDic[item].ToString())));

            ++iCount;

        }

       
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strPopupSuffix), 0.0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strPopupSuffix), true);

        
        // The mail list is refreshed after the flags are set, so every claimed row shows a
        // disabled button. The save at the end persists the claims.
        m_CUI.StartCoroutine(InitScroll(0));

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSingleton<CFileControl>.Instance.SaveFile(false);
    }
   
    /// <summary>
    /// Empty. The mail list is rebuilt only from Start and after claims, not every frame.
    /// </summary>
    void Update()
    {
    }
    
}
