/*
 * Runs the gacha tab of the shop popup. Start builds or reuses the shop set, wires the tab and buy
 * buttons through the shared parent UI m_CUI, and fills prices with InitScroll, while Update and
 * RefreshNewMark keep the free-pull countdowns and new marks current. A buy click goes to
 * EH_btn_Gacha: gold pulls go straight to GoGacha, and cash pulls usually pass through the
 * EH_btn_BuyExChange confirmation popup and EH_btn_BuyExchangeOK first. GoGacha draws items with
 * seeds from pShopSaveInfo, applies the duplicate and multi-pull corrections, charges or uses up a
 * free pull, grants the items, saves, and schedules PopupItemResult. The pity counters, free-pull
 * counters and their timers all live on pShopSaveInfo, which every method here reads or writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every widget is reached through m_CUI by object name, so the strings passed below must match
/// object names in the loaded prefabs, including the "_item" and "_result" suffixes added to
/// dynamically created popups.
/// </summary>
public class CChildShopGachaUI : CChildUI
{
    /// <summary>
    /// Character indices that the next single ruby pull of shop item 703 must pick from. While the
    /// list is non-empty, that pull is free: EH_btn_Gacha routes it to GoGacha without a cash
    /// check, and InitScroll shows FREE on cash01. GoGacha clears the list once it has used it.
    /// </summary>
    public List<int> m_lstForceRandomGachaCharacter = new List<int>();

    /// <summary>
    /// Empties the forced-character list so that no pending forced pull outlives this component.
    /// </summary>
    private void OnDestroy()
    {
        m_lstForceRandomGachaCharacter.Clear();
    }
	
	void Awake ()
    {
	}
	
	/// <summary>
	/// Setup order matters: the shop set must exist before any button or label below can be found
	/// by name, and InitScroll runs before RefreshNewMark so the labels are filled before the marks
	/// are evaluated.
	/// </summary>
	void Start ()
    {
        // 상점 팝업
        if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
        {
            // The first visit creates the shop set from its prefab. The Unity clone gets the
            // "(Clone)" suffix, which is the name the GetUI lookup above searches for on later
            // visits.
            GameObject objPopupShopGacha = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
            m_CUI.AddDynamicUI(objPopupShopGacha.transform, "Anchor", string.Empty);
            // Registers the new popup under the shopGacha child ID. The Tapjoy store content is
            // shown only on this first-creation path, not when an existing shop set is reused.
            m_CUI.AddPopupUI(objPopupShopGacha.name, EChildID.shopGacha);

            // 샵창 열었을때 탭죠이 이벤트
            CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store);
        }
        else
        {
            // The shop set already exists, for example when switching back from another tab, so
            // only its child ID is reassigned. The tutorial check then runs as a coroutine after a
            // 0.1 second delay, given the UI root name.
            m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopGacha);
            
            // 강제 가챠 튜토리얼 01
            CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            StartCoroutine(pTutorialControl.CheckTutorialEvent(0.1f, m_CUI.m_goUIRoot.name));
        }

        // Records globally that the gacha tab is the current shop tab.
        CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.gacha;

        // Each button needs two links: the script object that receives the message, and the name
        // of the function to call on it. Here the target is m_CUI, so RemovePopupUI runs on the
        // parent UI, not on this component.
        m_CUI.EditButtonLinkScript("Btt_close_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The tab buttons all call handlers on m_CUI. Switching tabs is therefore handled outside
        // this class, and only the gacha buy buttons in InitScroll target this component.
        m_CUI.EditButtonLinkScript("Btt_shop_tab_gacha", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_gacha", "EH_btn_GoShopGacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_shop_tab_gold", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_gold", "EH_btn_GoShopGold", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_shop_tab_Ruby", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_Ruby", "EH_btn_GoShopCash", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_shop_tab_honor", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_honor", "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_shop_tab_winner", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_winner", "EH_btn_GoShopWinner", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_shop_tab_challenge", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_challenge", "EH_btn_GoShopChallenge", UIButtonMessage.Trigger.OnClick);

        // 기간별 상점
        m_CUI.EditButtonLinkScript("Btt_event_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        // The event-shop button follows the same two-step linking, routed to the parent UI's
        // EH_btn_GoEventCloseShop.
        m_CUI.EditButtonLinkFunction("Btt_event_shop_set", "EH_btn_GoEventCloseShop", UIButtonMessage.Trigger.OnClick);

        // Exactly one tab highlight is on, the gacha one. Only the gacha content set is shown; the
        // item set used by the other tabs is hidden.
        m_CUI.ActiveUI("seleted_tab_gacha", true);
        m_CUI.ActiveUI("seleted_tab_gold", false);
        m_CUI.ActiveUI("seleted_tab_Ruby", false);
        m_CUI.ActiveUI("seleted_tab_honor", false);
        m_CUI.ActiveUI("seleted_tab_winner", false);
        m_CUI.ActiveUI("seleted_tab_challenge", false);
        // shop_gacha_set holds the widgets that InitScroll and Update fill; shop_item_set is
        // hidden while this tab is active.
        m_CUI.ActiveUI("shop_gacha_set", true);
        m_CUI.ActiveUI("shop_item_set", false);

        //할인 아이템이 있을 경우 표시
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        //상점 할인 소탕권
        m_CUI.ActiveUI("Label_tab_gacha_event", false);
        //상점 할인 골드
        m_CUI.ActiveUI("Label_tab_gold_event", pDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale,1) > 0);
        //상점 할인 루비
        m_CUI.ActiveUI("Label_tab_ruby_event", pDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 2) > 0);
        //상점 할인 명예
        m_CUI.ActiveUI("Label_tab_honor_event", pDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 3) > 0);
        //상점 할인 영웅
        m_CUI.ActiveUI("Label_tab_winner_event", pDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 4) > 0);
        //상점 할인 도전
        m_CUI.ActiveUI("Label_tab_challenge_event", pDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 5) > 0);

        // The reset label is fixed text, and its button is disabled on the gacha tab.
        m_CUI.EditUILabelText("txt_reset", "RESET");
        m_CUI.SetUIButtonEnabled("Btt_reset_shop_set", false);
        
        // 제품 갱신
        InitScroll();
        // Passing true bypasses the 0.1 second throttle, so the marks are correct on the first
        // frame instead of waiting for Update.
        RefreshNewMark(true);
    }

    /// <summary>
    /// Unscaled time before which RefreshNewMark skips its work. It starts at 0, so the first
    /// unforced call always runs.
    /// </summary>
    float m_fNewMarkUpdateTime = 0;
    /// <summary>
    /// Sets the three new-mark badges from the free-pull state and the tutorial order. Update calls
    /// it every frame, but the timestamp limits the real work to about ten times a second unless
    /// bForce is set.
    /// </summary>
    public void RefreshNewMark(bool bForce = false)
    {
        // Time.unscaledTime is used so the refresh keeps running even when the game's time scale
        // is 0.
        if(m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
        {
            // The next refresh is allowed 0.1 seconds later. Example: a call at 12.00 s runs and
            // blocks every unforced call until 12.10 s.
            m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

            // The control registered under CI_START_INIT is cast to CMapControl here; the cast
            // fails if that registration ever changes type.
            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            System.DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
            // This is the last cleared normal-type map, used only by the equality test below.
            int iLastClearDungeOn = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
            
            // 10. 데몬퀘스트는 해금되므로 무조건 해금한다.
            if (iLastClearDungeOn == 1010)
            {
                
                // Every badge is toggled only when its parent is active, so hidden tab widgets are
                // never changed. In this branch all three are turned off and the rest of the
                // method is skipped.
                if (m_CUI.GetParentActiveUI("new_mark_shop_gacha"))
                    m_CUI.ActiveUI("new_mark_shop_gacha", false);

                if (m_CUI.GetParentActiveUI("new_mark_shop_gold"))
                    m_CUI.ActiveUI("new_mark_shop_gold", false);

                if (m_CUI.GetParentActiveUI("new_mark_shop_cash"))
                    m_CUI.ActiveUI("new_mark_shop_cash", false);

                // Returning here also skips the tutorial check, so the gacha mark cannot be forced
                // on by the tutorial in this state.
                return;
            }
            
            // [STR_4015] 20006. 강제 가챠 튜토리얼 01
            CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            // True when the tutorial control reports order 20006. This only matters for the gacha
            // mark when no free pull is available.
            bool bTutorial = pTutorialControl.CheckTutorialOrder(20006);

            // The gacha mark is on if a free gold pull is both counted and due (its time is not
            // after server time), or if a free ruby pull is counted. Otherwise it follows
            // bTutorial. Example: 0 gold free, 0 ruby free, and tutorial true, so the mark shows.
            if (m_CUI.GetParentActiveUI("new_mark_shop_gacha"))
                m_CUI.ActiveUI("new_mark_shop_gacha", ((pShopSaveInfo.btFreeGachaGold > 0 && System.DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, dtServerTime) <= 0) || pShopSaveInfo.btFreeGachaRuby > 0) ? true : bTutorial);

            // The gold mark needs both a remaining free-gold count and an expired timer. !(Compare
            // > 0) is the same test as Compare <= 0 used for the gacha mark.
            if (m_CUI.GetParentActiveUI("new_mark_shop_gold"))
                m_CUI.ActiveUI("new_mark_shop_gold", pShopSaveInfo.btFreeGachaGold > 0 && !(System.DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, dtServerTime) > 0));

            // The cash mark depends only on the ruby counter; the ruby timer is not checked here.
            if (m_CUI.GetParentActiveUI("new_mark_shop_cash"))
                m_CUI.ActiveUI("new_mark_shop_cash", pShopSaveInfo.btFreeGachaRuby > 0);
        }
    }

    /// <summary>
    /// Overrides the base Escape with a constant false; no state is read or changed.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

	/// <summary>
	/// Runs every frame: it refreshes the badges (throttled), keeps the gold countdown and its free
	/// count current, and shows the ruby countdown while no free ruby pull is left.
	/// </summary>
	void Update ()
    {
        RefreshNewMark();

        //레디알 프로그래스 바 시간 설정
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        // The gold labels update only below 5 free pulls. At 5 the block is skipped and the labels
        // keep what InitScroll wrote.
        if (pShopSaveInfo.btFreeGachaGold < 5)
        {
            // Clamps a saved gold timer to at most 10 minutes from now whenever a free pull
            // remains. Example: a stored time three hours ahead becomes now plus 10 minutes.
            // GoGacha also uses a 10 minute gap between free pulls.
            if (pShopSaveInfo.btFreeGachaGold > 0)
            {
                System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                var timespan = pShopSaveInfo.dtFreeGachaGold - dtNow;
                if (timespan.TotalMinutes > 10)
                    pShopSaveInfo.dtFreeGachaGold = dtNow.AddMinutes(10);
            }

            // A positive result means the next free gold pull is still in the future.
            int iResult = System.DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime());
            if (iResult > 0)
            {
                // The remaining time is recomputed from a fresh server time, not from the clamped
                // value above.
                System.TimeSpan timeGoldTime = pShopSaveInfo.dtFreeGachaGold - CSingletonMono<CWebManager>.newInstance.GetServerTime();
                string strResultTime = m_CUI.TimeSpanToString(timeGoldTime);
                // Label layout: the countdown text, a space, localized text 20000628, then the
                // remaining count out of 5. Example: 3 free pulls left gives "... (3/5)".
                m_CUI.EditUILabelText("gold_get_time01", m_CUI.SbString(strResultTime, " ", pLanguageControl.GetText(20000628), " (", pShopSaveInfo.btFreeGachaGold, "/5)"));
                CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
                // While waiting, the price label shows the normal gold price of shop item 801, the
                // single gold pull.
                stShopItem stGacha = pShopControl.GetShopItemInfo(801);
                m_CUI.EditUILabelText("gold01", m_CUI.InsertComma(stGacha.iPriceGold.ToString()));
            }
            else
            {
                // The timer is due and a free pull remains, so the ready text and FREE are shown.
                // With 0 pulls and an expired timer, neither branch writes and the labels stay
                // unchanged.
                if (pShopSaveInfo.btFreeGachaGold > 0)
                {
                    m_CUI.EditUILabelText("gold_get_time01", m_CUI.SbString(pLanguageControl.GetText(20000719), " (", pShopSaveInfo.btFreeGachaGold, "/5)"));
                    m_CUI.EditUILabelText("gold01", "FREE");
                }
            }
        }

        // The ruby countdown runs only while the free ruby counter is 0, so the fraction always
        // reads "(0/1)".
        if (pShopSaveInfo.btFreeGachaRuby == 0)
        {
            System.TimeSpan timeCashTime = pShopSaveInfo.dtFreeGachaRuby - CSingletonMono<CWebManager>.newInstance.GetServerTime();
            string strResultTime = m_CUI.TimeSpanToString(timeCashTime);
            // Built the same way as the gold countdown label, using the ruby timer.
            m_CUI.EditUILabelText("cash_get_time01", m_CUI.SbString(strResultTime, " ", pLanguageControl.GetText(20000628), " (", pShopSaveInfo.btFreeGachaRuby, "/1)"));
        }
	
	}

    /// <summary>
    /// Writes the currency totals and the four gacha offers into the shop set and links the buy
    /// buttons. GoGacha calls it again after every pull, so the FREE and price labels and the
    /// button data reflect the updated counters.
    /// </summary>
    public void InitScroll()
    {
        // user info
        int iHonerPoint = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
        // Counts of item indices 400007, 400006 and 400008 are shown as the honor, winner and
        // challenge balances; the same indices are attached to their icons below.
        int iWinPoint = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
        int iChallengePoint = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);
        // Balances are passed through InsertComma for display only; the stored integers are
        // unchanged.
        m_CUI.EditUILabelText("txt_gold_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
        m_CUI.EditUILabelText("txt_ruby_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
        m_CUI.EditUILabelText("txt_honer_shop", m_CUI.InsertComma(iHonerPoint.ToString()));
        m_CUI.EditUILabelText("txt_winner_shop", m_CUI.InsertComma(iWinPoint.ToString()));
        m_CUI.EditUILabelText("txt_challenge_shop", m_CUI.InsertComma(iChallengePoint.ToString()));

        // Each currency icon gets a press handler, a release handler, and an item index stored on
        // the press trigger. Holding the icon calls EH_btn_PressItemDetail on m_CUI with that
        // index, and releasing calls EH_btn_ReleaseItemDetail.
        m_CUI.EditButtonLinkScript("gold_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        // The gold and ruby icons use indices 899998 and 899999, which are not inventory counts
        // read above; they are only passed to the detail handler.
        m_CUI.SetUIData("gold_image_shop", 899998, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript("gold_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("ruby_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("ruby_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("ruby_image_shop", 899999, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript("ruby_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("ruby_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("honer_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("honer_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("honer_image_shop", 400007, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript("honer_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("honer_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("winner_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("winner_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("winner_image_shop", 400006, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript("winner_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("winner_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("challenge_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("challenge_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("challenge_image_shop", 400008, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript("challenge_image_shop", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("challenge_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        // shop
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // Shop items 801 and 802 are the gold offers, and 703 and 704 are the cash offers. The
        // first of each pair is the single pull, whose price label can switch to FREE.
        stShopItem gacha01Info = pShopControl.GetShopItemInfo(801);
        stShopItem gacha02Info = pShopControl.GetShopItemInfo(802);
        stShopItem gacha03Info = pShopControl.GetShopItemInfo(703);
        stShopItem gacha04Info = pShopControl.GetShopItemInfo(704);

        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // A single gold pull shows FREE whenever a free count remains, even if its timer is not
        // yet due. Update corrects the label on the next frame when the timer is still running.
        if (pShopSaveInfo.btFreeGachaGold > 0)
        {
            m_CUI.EditUILabelText("gold_get_time01", m_CUI.SbString(pLanguageControl.GetText(20000719), " (", pShopSaveInfo.btFreeGachaGold, "/5)"));
            m_CUI.EditUILabelText("gold01", "FREE");
        }
        else
            m_CUI.EditUILabelText("gold01", m_CUI.InsertComma(gacha01Info.iPriceGold.ToString()));
        // The count labels combine the shop item's iItemCount with localized text.
        m_CUI.EditUILabelText("txt_spc", m_CUI.SbString(gacha01Info.iItemCount, " ", pLanguageControl.GetText(20000699)));

        m_CUI.EditUILabelText("txt_spc2", m_CUI.SbString(gacha02Info.iItemCount, " ", pLanguageControl.GetText(20000611)));
        m_CUI.EditUILabelText("gold02", m_CUI.InsertComma(gacha02Info.iPriceGold.ToString()));

        // A single ruby pull shows FREE when a free ruby pull remains or a forced character is
        // pending. In that case the ruby countdown label is hidden.
        if (pShopSaveInfo.btFreeGachaRuby > 0 || m_lstForceRandomGachaCharacter.Count != 0)
        {
            m_CUI.ActiveUI("cash_get_time01", false);
            // The text is still written to the hidden countdown label, so it is ready when GoGacha
            // shows the label again after a pull.
            m_CUI.EditUILabelText("cash_get_time01", m_CUI.SbString(pLanguageControl.GetText(20000719), " (", pShopSaveInfo.btFreeGachaRuby, "/1)"));
            m_CUI.EditUILabelText("cash01", "FREE");
        }
        else
            m_CUI.EditUILabelText("cash01", m_CUI.InsertComma(gacha03Info.iPriceCash.ToString()));
        // Pulls left before the guaranteed ruby draw. btGachaRubyCount is stored modulo 10 by
        // GoGacha, so its range is 0 to 9 and the result runs 9 to 0. Example: count 3 gives 10 -
        // 3 - 1 = 6, and count 9 gives 0.
        int iRemainTimes = 10 - pShopSaveInfo.btGachaRubyCount - 1;
        // At 0 the next ruby pull is the guaranteed one, so fixed text 20001580 is shown instead
        // of the count template.
        if (iRemainTimes == 0)
        {
            m_CUI.EditUILabelText("cash_get_time01_hunter", m_CUI.SbString(pLanguageControl.GetText(20001580)));
        }
        else
        {
            // Text 20001579 is a template whose "[value]" placeholder is replaced with the
            // remaining count.
            m_CUI.EditUILabelText("cash_get_time01_hunter", m_CUI.SbString(pLanguageControl.GetText(20001579).Replace("[value]", iRemainTimes.ToString())));
        }
        m_CUI.EditUILabelText("txt_spc3", m_CUI.SbString(gacha03Info.iItemCount, " ", pLanguageControl.GetText(20000699)));
        
        m_CUI.EditUILabelText("txt_spc4", m_CUI.SbString(gacha04Info.iItemCount, " ", pLanguageControl.GetText(20000611)));
        m_CUI.EditUILabelText("cash02", m_CUI.InsertComma(gacha04Info.iPriceCash.ToString()));
        
        // The buy buttons target this component, not m_CUI, so EH_btn_Gacha below receives the
        // click.
        m_CUI.EditButtonLinkScript("Btt_shop_gold01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_gold01", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        // The stShopItem read at this moment is stored on the button. EH_btn_Gacha reads it back,
        // so prices seen at click time are those from the last InitScroll.
        m_CUI.SetUIData("Btt_shop_gold01", gacha01Info, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_shop_gold02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_gold02", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_shop_gold02", gacha02Info, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_shop_cash01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_cash01", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_shop_cash01", gacha03Info, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_shop_cash02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_cash02", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_shop_cash02", gacha04Info, UIButtonMessage.Trigger.OnClick);
    }

    void EH_btn_GoBack()
    {
        m_CUI.EH_btn_GoMain();
    }

    /// <summary>
    /// Entry point for the four buy buttons. The data argument is the clicked GameObject, whose
    /// name is used to fetch the stShopItem stored by InitScroll. A missing entry ends the call
    /// without doing anything.
    /// </summary>
    void EH_btn_Gacha(object data)
    {
        // Fetches the stored data once to test for null and again below to cast it. Without the
        // test, the unboxing cast would throw on a button that has no data.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        stShopItem sShopItem = (stShopItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        // Gold pulls have no confirmation popup: when the balance check passes they go straight to
        // GoGacha.
        if (sShopItem.ePriceType == e_PriceType.gold)
        {
            // A short balance blocks the pull unless it can be free: free count above 0, timer not
            // after server time, and a single pull. Example: 0 gold, one free pull due, and a
            // single pull, so GoGacha runs and spends the free pull.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < sShopItem.iPriceGold)
            {
                int iResult = System.DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime());
                if (pShopSaveInfo.btFreeGachaGold == 0 || iResult > 0 || sShopItem.iItemCount > 1)
                {
                    m_CUI.OpenNeedGoldPopup();
                    return;
                }
            }
            // GoGacha makes the final free-or-charge decision, so enough gold or a qualifying free
            // pull both reach the same call.
            GoGacha(sShopItem);
        }
        else if(sShopItem.ePriceType == e_PriceType.cash)
        {
            // Only shop item 703 skips the confirmation popup, when a free ruby pull or a forced
            // character is pending. GoGacha then takes the forced or free path and charges
            // nothing.
            if (sShopItem.iIndex == 703)
            {
                //10. 루비 소환 단일 3항목에서 영웅 1명 랜덤.
                //강제로 나와야할 영웅이 있으면 나와야 한다.
                if (pShopSaveInfo.btFreeGachaRuby != 0 || m_lstForceRandomGachaCharacter.Count != 0)
                {
                    GoGacha(sShopItem);
                    return;
                }
            }

            // With too little cash, only a single pull with a free ruby count left goes on.
            // Multi-pulls and a zero free count open the need-cash popup.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < sShopItem.iPriceCash)
            {
                if(pShopSaveInfo.btFreeGachaRuby == 0 || sShopItem.iItemCount > 1)
                {
                    m_CUI.OpenNeedCashPopup(0);
                    return;
                }
            }
            // Every other cash pull goes to the confirmation popup, and EH_btn_BuyExchangeOK
            // performs the purchase after the player confirms.
            EH_btn_BuyExChange(sShopItem);
        }
    }

    /// <summary>
    /// Builds the purchase confirmation popup for a cash offer. The item preview comes from the
    /// offer's iItemIndex and its item type, and only the shop index is stored on the confirm
    /// button.
    /// </summary>
    void EH_btn_BuyExChange(stShopItem sShopItem)
    {
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // The popup is instantiated fresh each call. The "_item" suffix passed to AddDynamicUI is
        // appended to every widget name looked up below and to the popup name removed in
        // EH_btn_BuyExchangeOK.
        GameObject objectBuyItem = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
        string strIndex = "_item";
        m_CUI.AddDynamicUI(objectBuyItem.transform, "Anchor", strIndex);
        m_CUI.AddPopupUI(objectBuyItem.name, EChildID.none);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strIndex), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
        // Only the integer shop index is stored. EH_btn_BuyExchangeOK looks the offer up again, so
        // it does not rely on the struct captured here.
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strIndex), sShopItem.iIndex, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The cash price is always shown. The sale label is hidden and the currency icon is set to
        // the cash sprite below.
        int iPrice = sShopItem.iPriceCash;
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strIndex), m_CUI.InsertComma(iPrice.ToString()));
        m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", strIndex), false);
        
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // The item type decides which slot sprite is visible. Exactly one slot matches for rune,
        // material, etc, part, relic and character items, and none does for group items until the
        // switch below turns one on.
        CItem.e_Type eType = pItemControl.GetItemType(sShopItem.iItemIndex);
        int iItemIndex = sShopItem.iItemIndex;

        // The grade overlay is shown only for runes, because only the rune case sets a rarity
        // sprite.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strIndex), eType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strIndex), eType == CItem.e_Type.material);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strIndex), eType == CItem.e_Type.etc);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strIndex), eType == CItem.e_Type.part);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strIndex), eType == CItem.e_Type.relic);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strIndex), eType == CItem.e_Type.character);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strIndex), eType == CItem.e_Type.rune);

        // Rune, group and relic items show the status line. Etc items of group 12 turn it on below.
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strIndex), eType == CItem.e_Type.rune || eType == CItem.e_Type.group || eType == CItem.e_Type.relic);

        // The quantity label shows "x" followed by the offer's item count. Example: a count of 10
        // gives "x10".
        m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strIndex), m_CUI.SbString("x", sShopItem.iItemCount));

        m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "cash02");

        // The preview slot gets the same press and release item-detail handlers as the currency
        // icons. The item index is stored on both triggers, because each trigger keeps its own
        // data.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strIndex), iItemIndex, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strIndex), iItemIndex, UIButtonMessage.Trigger.OnRelease);

        // Each case fills the icon, name, type and description labels from that type's table and
        // tints the rarity frame by grade. Types with no case leave the labels as the prefab has
        // them.
        switch (eType)
        {
            case CItem.e_Type.rune:
                stRuneInfo sRune = pItemControl.GetRuneInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strIndex), sRune.strIcon);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strIndex), m_CUI.SbString("rarity_", (byte)sRune.eGrade));

                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sRune.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), sRune.iCodeOption);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sRune.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.strRuneOption(null, sRune));
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor((byte)sRune.eGrade));
                break;
            case CItem.e_Type.material:
                stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strIndex), sMaterial.strIcon);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sMaterial.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), sMaterial.iCodeOption);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sMaterial.iCodeExplain);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(sMaterial.btGrade));
                break;
            case CItem.e_Type.etc:
                stEtcInfo sEtc = pItemControl.GetEtcInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strIndex), sEtc.strIcon);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sEtc.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), sEtc.iCodeOption);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sEtc.iCodeExplain);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(sEtc.btGrade));
                // Only etc items of group 12 show a status line. Their fEtcValue is floored and
                // appended after text 10000003. Example: 12.7 displays as "+12".
                if (sEtc.btGroup == 12)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strIndex), true);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.SbString(pLanguageControl.GetText(10000003), " +", Mathf.FloorToInt(sEtc.fEtcValue)));
                }
                break;
            case CItem.e_Type.part:
                stPartInfo sPart = pItemControl.GetPartInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strIndex), sPart.strIcon);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sPart.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), sPart.iCodeOption);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sPart.iCodeExplain);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(sPart.btGrade));
                break;
            case CItem.e_Type.relic:
                stRelicInfo sRelic = pItemControl.GetRelicInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strIndex), sRelic.strIcon);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sRelic.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), sRelic.iCodeOption);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sRelic.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.strRelricOption(sRelic));
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(sRelic.btGrade));
                break;
            case CItem.e_Type.character:
                stItemChaInfo sCharacter = pItemControl.GetItemChaInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strIndex), sCharacter.strIcon);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sCharacter.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), sCharacter.iCodeOption);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sCharacter.iCodeExplain);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btGrade));
                break;
            // A group item has no slot of its own. Its icon is tried against the atlas of each
            // slot in the fixed order rune, material, etc, part, relic, character, and the first
            // slot whose atlas contains that icon is shown. If none matches, no icon is shown.
            case CItem.e_Type.group:
                stGroupInfo sGroup = pItemControl.GetGroupInfo(iItemIndex);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(sGroup.btGrade));

                if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", strIndex), sGroup.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strIndex), sGroup.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", strIndex), sGroup.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strIndex), sGroup.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", strIndex), sGroup.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strIndex), sGroup.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", strIndex), sGroup.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strIndex), sGroup.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", strIndex), sGroup.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strIndex), sGroup.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", strIndex), sGroup.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strIndex), sGroup.strIcon);
                }

                // For group items, iCodeOption goes into the status line, which was made visible
                // above for group types, and not into txt_item_type.
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sGroup.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), sGroup.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), sGroup.iCodeOption);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Confirm handler of the purchase popup. It closes the popup, re-reads the offer by the stored
    /// index, re-checks the cash balance, then calls GoGacha.
    /// </summary>
    void EH_btn_BuyExchangeOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        string strIndex = "_item";
        // The popup name is the prefab clone name plus the "_item" suffix used when it was added.
        // The popup is closed before any check, so it also closes on the failure paths below.
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strIndex), true);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem sShopItem = pShopControl.GetShopItemInfo(iIndex);
        // An iIndex of 0 means no offer was found for the stored index, so nothing is charged or
        // drawn.
        if (sShopItem.iIndex == 0)
            return;

        int iPrice = sShopItem.iPriceCash;
        // Only the cash balance is checked here; the free-pull counters are not consulted on this
        // path.
        if(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iPrice)
        {
            m_CUI.OpenNeedCashPopup(0);
            return;
        }

        // GoGacha still decides between a free ruby pull and charging cash, based on the counters
        // at this moment.
        GoGacha(sShopItem);
    }

    /// <summary>
    /// Draws, corrects, pays for and grants one gacha purchase, then shows the results. The pity
    /// counter for the offer's currency advances once per item. Any failed draw aborts before
    /// anything is charged or saved.
    /// </summary>
    void GoGacha(stShopItem sShopItem)
    {
        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // Works on a local copy of the currency's pity counter, which is written back to
        // pShopSaveInfo only after the draw succeeds.
        byte btGachaCount = 0;

        if (sShopItem.ePriceType == e_PriceType.gold)
        {
            btGachaCount = pShopSaveInfo.btGachaGoldCount;
        }
        else if(sShopItem.ePriceType == e_PriceType.cash)
        {
            btGachaCount = pShopSaveInfo.btGachaRubyCount;
        }
        
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        List<stGachaItem> lstGachaItem = new List<stGachaItem>();
        // One draw per item in the offer, so a ten-item offer loops ten times.
        for (int i = 0; i < sShopItem.iItemCount; i++)
        {
            // The counter wraps at 10, and the draw where it reaches 0 uses the pool at the price
            // type's byte value plus 10. Example: a stored count of 8 with a ten-item offer goes
            // 9, 0, 1, ... 8, so exactly one of the ten draws uses the +10 pool and the counter
            // ends back at 8.
            btGachaCount += 1;
            btGachaCount %= 10;
            byte btGachaType = (byte)sShopItem.ePriceType;
            if (btGachaCount == 0)
            {
                btGachaType += 10;
            }
            // Seeds come from pShopSaveInfo.GetRandom keyed by the shop index, so every draw,
            // including the rerolls below, takes the next seed from that source.
            int iRandomSeed = pShopSaveInfo.GetRandom(sShopItem.iIndex);

            stGachaItem sGachaItem = pShopControl.GetGachaItem(btGachaType, iRandomSeed);
            // An item index of 0 means the pool returned nothing. The loop stops early, and the
            // count check below then aborts the whole purchase.
            if (sGachaItem.iItemIndex == 0)
                break;

            CItem.e_Type eType = pItemControl.GetItemType(sGachaItem.iItemIndex);

            // Parts and characters may not repeat within one purchase. The draw is repeated from
            // the same pool with new seeds until its index differs from every item already kept.
            // Other item types may repeat.
            if (eType == CItem.e_Type.part || eType == CItem.e_Type.character)
            {
                while (lstGachaItem.Exists(_sGachaItem => _sGachaItem.iItemIndex == sGachaItem.iItemIndex))
                {
                    iRandomSeed = pShopSaveInfo.GetRandom(sShopItem.iIndex);

                    sGachaItem = pShopControl.GetGachaItem(btGachaType, iRandomSeed);
                }
            }
            lstGachaItem.Add(sGachaItem);
        }
        // Reached when a draw came back empty. Returning here means no currency, free pull or
        // counter has been changed yet.
        if (lstGachaItem.Count != sShopItem.iItemCount)
            return;
        
        // Multi-pulls must contain at least two part or character items. Missing ones are drawn
        // from pool 10 and written over randomly chosen other slots.
        if (sShopItem.iItemCount > 1)
        {
            //===== 11. 가챠 보장 옆에 다른 형태가 없을 시 파편 영웅을 직접 넣어주자 - 1
            byte btPartCharacterCount = 0;
            // Positions in lstGachaItem that hold neither a part nor a character; these are the
            // only slots that may be overwritten.
            List<int> lstSameSlot = new List<int>();

            //파편 영웅 개수는 세고 다른 강화석은 리스트에서 관리
            for (int i = 0; i < lstGachaItem.Count; i++)
            {
                CItem.e_Type eType = pItemControl.GetItemType(lstGachaItem[i].iItemIndex);

                // The else-if only collects the non-part, non-character positions; its condition
                // is always true whenever it is reached.
                if(eType == CItem.e_Type.part || eType == CItem.e_Type.character)
                    btPartCharacterCount++;
                else if(eType != CItem.e_Type.character)
                    lstSameSlot.Add(i);
            }

            
            
            //11. 보장받은 아이템 중 영웅이 2개 미만 일경우 보정하자. 
            if (btPartCharacterCount < 2)
            {
                // With n items and p below 2 parts or characters, there are n - p other slots, and
                // since n is at least 2 that is never fewer than the 2 - p replacements needed.
                // Example: ten items with one part gives 1 replacement chosen from 9 slots.
                int iGetPartCount = 2 - btPartCharacterCount;

                //신규 제품 2개가 나와야 한다.
                for(int i =0; i < iGetPartCount; ++i)
                {
                    int iRandomSeed = pShopSaveInfo.GetRandom(sShopItem.iIndex);
                    // Replacements always come from pool 10, whatever the price type, and are
                    // redrawn until their index is not already in the list.
                    stGachaItem pNewPackage = pShopControl.GetGachaItem(10, iRandomSeed);
                    while (lstGachaItem.Exists(_sGachaItem => _sGachaItem.iItemIndex == pNewPackage.iItemIndex))
                    {
                        iRandomSeed = pShopSaveInfo.GetRandom(sShopItem.iIndex);
                        pNewPackage = pShopControl.GetGachaItem(10, iRandomSeed);
                    }

                    System.Random pRandInit = new System.Random();

                    // A random other slot is picked and then removed from the candidates, so two
                    // replacements never overwrite the same slot.
                    int iChanceSlot = pRandInit.Next(lstSameSlot.Count);

                    lstGachaItem[lstSameSlot[iChanceSlot]] = pNewPackage;
                    lstSameSlot.RemoveAt(iChanceSlot);
                }
            }
        }
        

        // Gold payment: the gold pity counter is stored, and either one free gold pull is used or
        // the price is deducted and reported to quests.
        if (sShopItem.ePriceType == e_PriceType.gold)
        {
            // Gacha type 0 marks gold and 1 marks cash on the parent UI, along with the pull
            // count; this is shared state read elsewhere through m_CUI.
            m_CUI.m_btGachaType = 0;
            m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;
            pShopSaveInfo.btGachaGoldCount = btGachaCount;

            int iResult = System.DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime());
            // Free only for a single pull with a free count left and a due timer, the same three
            // conditions EH_btn_Gacha allowed through with too little gold.
            if (pShopSaveInfo.btFreeGachaGold > 0 && sShopItem.iItemCount == 1 && iResult <= 0)
            {
                pShopSaveInfo.btFreeGachaGold -= 1;
                System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                if (pShopSaveInfo.btFreeGachaGold > 0)
                {
                    // While free pulls remain, the next one becomes due 10 minutes after this one.
                    pShopSaveInfo.dtFreeGachaGold = dtNow.AddMinutes(10);
                }
                else
                {
                    // After the last free pull, the next is due at midnight of the following day.
                    // Formatting as yyyyMMdd and parsing it back drops the time of day. Example: a
                    // pull at 15:30 sets the timer to 00:00 of the next day.
                    System.DateTime dtAddOneDay = dtNow.AddDays(1);
                    int iTommorowDate = int.Parse(dtAddOneDay.ToString("yyyyMMdd"));
                    pShopSaveInfo.dtFreeGachaGold = System.DateTime.ParseExact(iTommorowDate.ToString(), "yyyyMMdd", null);
                }
            }
            else
            {
                // Paid path: the gold price is deducted and the quest system is told how much gold
                // was used.
                CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= sShopItem.iPriceGold;
                CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, sShopItem.iPriceGold);
            }
        }

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        // Cash payment has three exclusive paths: a pending forced character on a single pull, a
        // free ruby pull on a single pull, or a normal charge.
        if (sShopItem.ePriceType == e_PriceType.cash)
        {
            m_CUI.m_btGachaType = 1;
            m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;
            // The ruby pity counter is stored even when the forced path below replaces the drawn
            // items.
            pShopSaveInfo.btGachaRubyCount = btGachaCount;

            //강제 나와야 할 제품이 있으면 강제 로직을 탄다.
            if(m_lstForceRandomGachaCharacter.Count != 0 && sShopItem.iItemCount == 1)
            {
                //랜덤시드 뽑기는 이쪽에서 호출
                int iIdx = pShopSaveInfo.GetRandom(1);
                // The forced character is chosen by the random table value at an index from
                // GetRandom(1), taken modulo the list size. Example: a value of 7 with three
                // candidates picks index 1.
                int iRandomSeed = CSingleton<CRandomTable>.Instance.GetRandomNumber(iIdx);
                int iModIdx = iRandomSeed % m_lstForceRandomGachaCharacter.Count;

                stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(m_lstForceRandomGachaCharacter[iModIdx]);

                //모든 로직탔으면 클리어해주자.
                m_lstForceRandomGachaCharacter.Clear();

                // The forced path throws away the normal draw and grants exactly one entry, the
                // chosen character's item with count 1.
                lstGachaItem.Clear();
                stGachaItem sCharGacha = new stGachaItem();
                // The list is cleared just before this, so each forced set applies to one pull
                // only.
                sCharGacha.iType = 1;
                sCharGacha.iItemIndex = pCharacterInfo.iCharacterItem;
                sCharGacha.iItemCount = 1;

                lstGachaItem.Add(sCharGacha);

                //강제로 나왔기 때문에 리셋타임 갱신
                if (pShopSaveInfo.btFreeGachaRuby == 0)
                {
                    // The forced pull does not use up the free ruby counter. If the counter was
                    // already 0, the ruby timer restarts at midnight of the following day, as in
                    // the gold case above.
                    System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                    System.DateTime dtAddOneDay = dtNow.AddDays(1);
                    int iTommorowDate = int.Parse(dtAddOneDay.ToString("yyyyMMdd"));
                    pShopSaveInfo.dtFreeGachaRuby = System.DateTime.ParseExact(iTommorowDate.ToString(), "yyyyMMdd", null);

                    // Shows the ruby countdown label that InitScroll hid while the pull was free.
                    m_CUI.ActiveUI("cash_get_time01", true);
                }
            }
            else if (pShopSaveInfo.btFreeGachaRuby == 1 && sShopItem.iItemCount == 1)
            {
                // Uses up the single free ruby pull and sets the next one to midnight of the
                // following day.
                pShopSaveInfo.btFreeGachaRuby = 0;
                System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                System.DateTime dtAddOneDay = dtNow.AddDays(1);
                int iTommorowDate = int.Parse(dtAddOneDay.ToString("yyyyMMdd"));
                pShopSaveInfo.dtFreeGachaRuby = System.DateTime.ParseExact(iTommorowDate.ToString(), "yyyyMMdd", null);

                m_CUI.ActiveUI("cash_get_time01", true);
            }
            else
            {
                // Paid path: the cash price is deducted and the quest system is told how many
                // rubies were used.
                CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= sShopItem.iPriceCash;
                CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, sShopItem.iPriceCash);
            }
        }

        // 12. 튜토리얼 스페셜 가챠 가면 가차 캐릭터 획득
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // The reward list shown in the popup is built from copied index and count values, so
        // changes made to it below do not alter lstGachaItem.
        List<cGachaRewardItem> lstRewardItem = new List<cGachaRewardItem>();

        List<stNewCharacter> lstNewCharcter = new List<stNewCharacter>();
        for (int i = 0; i < lstGachaItem.Count; i++)
        {
            // Each drawn item is added to the reward list first, so the reward list stays
            // index-aligned with lstGachaItem for the ModifyItem call.
            lstRewardItem.Add(new cGachaRewardItem(lstGachaItem[i].iItemIndex, lstGachaItem[i].iItemCount));

            // 4. 획득한 가챠 캐릭터가 HD 장착 가능한 캐릭터인지 체크
            CItem.e_Type eType = pItemControl.GetItemType(lstGachaItem[i].iItemIndex);
            if (eType == CItem.e_Type.character)
            {
                stItemChaInfo sChaItemInfo = pItemControl.GetItemChaInfo(lstGachaItem[i].iItemIndex);

                // 이미 획득한 가챠 캐릭터라면 HD 우선 장착 X
                bool bGetCharacter = (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(sChaItemInfo.iCharacterIndex) != null) ? true : false;

                // A character the player already owns is shown in the popup as its character part,
                // in the minimum count for the character's minimum rank.
                if (bGetCharacter)
                {
                    // [STR_2100] HD 장착 가능한 캐릭터 체크 후. HD큐에 집어넣어주자
                    stCharacterInfo sCharInfo = pCharacterControl.GetCharacterInfo(sChaItemInfo.iCharacterIndex);
                    stRank sRankInfo = pAdvanceControl.GetRankInfo(sCharInfo.btMinimunRank);
                    lstRewardItem[i].ModifyItem(sChaItemInfo.iCharacterPart, sRankInfo.iMinimumCount);
                }

                // Every drawn character is reported to the tutorial control together with whether
                // it was already owned.
                lstNewCharcter.Add(new stNewCharacter(sChaItemInfo.iCharacterIndex, bGetCharacter));
            }
        }
        // The new-character notice starts 1.1 seconds later, after the 1 second delay used for the
        // result popup below.
        if (lstNewCharcter.Count != 0)
        {
            // 튜토리얼 캐릭터 뽑기 알림
            CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);

            m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(1.1f, lstNewCharcter));
        }

        // The inventory receives the entries of lstGachaItem as drawn; the ModifyItem change above
        // affects only the popup list.
        for (int i = 0; i < lstGachaItem.Count; i++)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(lstGachaItem[i].iItemIndex, lstGachaItem[i].iItemCount);
        }

        // 3. 가챠(보물상자) 등장 이펙트
        m_CUI.GachaEffectStart();

        // 6. 가챠 획득 리스트 팝업 호출
        m_CUI.StartCoroutine(PopupItemResult(1f, sShopItem, lstRewardItem));

        // Pull quests count the items actually granted, so a forced pull counts as 1.
        if (sShopItem.ePriceType == e_PriceType.gold)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.gachaGold, lstGachaItem.Count);
        }
        else if (sShopItem.ePriceType == e_PriceType.cash)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.gachaCash, lstGachaItem.Count);
        }

        // Order matters: the main UI is set and the file saved before InitScroll refreshes the
        // labels, so the FREE and price labels and the pity text read the counters just written.
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        // Saving here persists the currency, the counters, the timers and the granted items
        // together.
        CSingleton<CFileControl>.Instance.SaveFile();

        // Shop 가챠 횟수 갱신
        InitScroll();

        //로그 아웃 게임
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopItem.iIndex.ToString(), string.Empty);
    }

    /// <summary>
    /// Coroutine that shows the gacha results after fDelay seconds. One reward fills the
    /// single-item layout, and any other count fills the ten-slot layout in random order. An empty
    /// list shows nothing.
    /// </summary>
    IEnumerator PopupItemResult(float fDelay, stShopItem sShopItem, List<cGachaRewardItem> lstGachaRewardItem)
    {
        // The wait lets the chest effect started by GachaEffectStart play before the popup opens.
        yield return new WaitForSeconds(fDelay);

        // The delay runs first, so even an empty list waits before ending.
        if (lstGachaRewardItem.Count == 0)
            yield break;

        string strIndex = "_result";

        // 이미 사용중이면 건너감
        if (m_CUI.GetUI("demong_buy_EXP_set(Clone)") == null)
        {
            // An existing result popup is reused rather than duplicated. Its widgets are
            // overwritten below with the "_result" suffix.
            GameObject objectBuyWin = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_buy_EXP_set"));
            m_CUI.AddDynamicUI(objectBuyWin.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objectBuyWin.name, EChildID.none);

        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // The popup title is the shop offer's name code, and its OK button closes the popup
        // through m_CUI.RemovePopupUI.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_buy_EXP_name", strIndex), sShopItem.iNameCode);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_ok", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_ok", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        //10. 1개만 나온 경우 1개만 나오는 스크롤을 보여줍니다.
        if (lstGachaRewardItem.Count == 1)
        {
            // Single layout: the icon matching the item type is shown and the press and release
            // detail handlers are bound to the button with the item index. The grade overlay
            // appears only for runes.
            CItem.e_Type eType = pItemControl.GetItemType(lstGachaRewardItem[0].iItemIndex);
            
            m_CUI.ActiveUI(m_CUI.SbString("group_one", strIndex), true);
            m_CUI.ActiveUI(m_CUI.SbString("group_ten", strIndex), false);
            
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_rune_one", strIndex), eType == CItem.e_Type.rune);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade_one", strIndex), eType == CItem.e_Type.rune);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_material_one", strIndex), eType == CItem.e_Type.material);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_etc_one", strIndex), eType == CItem.e_Type.etc);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_part_one", strIndex), eType == CItem.e_Type.part);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_relic_one", strIndex), eType == CItem.e_Type.relic);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_cha_one", strIndex), eType == CItem.e_Type.character);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_one", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_one", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_buy_one", strIndex), lstGachaRewardItem[0].iItemIndex, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_one", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_one", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_buy_one", strIndex), lstGachaRewardItem[0].iItemIndex, UIButtonMessage.Trigger.OnRelease);

            switch (eType)
            {
                case CItem.e_Type.rune:
                    stRuneInfo sRune = pItemControl.GetRuneInfo(lstGachaRewardItem[0].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_rune_one", strIndex), sRune.strIcon);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade_one", strIndex), m_CUI.SbString("rarity_", (byte)sRune.eGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sRune.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_content", strIndex), sRune.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity_one", strIndex), pAdvanceControl.GetMasteryColor((byte)sRune.eGrade));
                    break;
                case CItem.e_Type.material:
                    stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(lstGachaRewardItem[0].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_material_one", strIndex), sMaterial.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sMaterial.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_content", strIndex), sMaterial.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity_one", strIndex), pAdvanceControl.GetMasteryColor(sMaterial.btGrade));
                    break;
                case CItem.e_Type.etc:
                    stEtcInfo sEtc = pItemControl.GetEtcInfo(lstGachaRewardItem[0].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_etc_one", strIndex), sEtc.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sEtc.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_content", strIndex), sEtc.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity_one", strIndex), pAdvanceControl.GetMasteryColor(sEtc.btGrade));
                    break;
                case CItem.e_Type.part:
                    stPartInfo sPart = pItemControl.GetPartInfo(lstGachaRewardItem[0].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_part_one", strIndex), sPart.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sPart.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_content", strIndex), sPart.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity_one", strIndex), pAdvanceControl.GetMasteryColor(sPart.btGrade));
                    break;
                case CItem.e_Type.relic:
                    stRelicInfo sRelic = pItemControl.GetRelicInfo(lstGachaRewardItem[0].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_relic_one", strIndex), sRelic.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sRelic.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_content", strIndex), sRelic.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity_one", strIndex), pAdvanceControl.GetMasteryColor(sRelic.btGrade));
                    break;
                case CItem.e_Type.character:
                    stItemChaInfo sCharacter = pItemControl.GetItemChaInfo(lstGachaRewardItem[0].iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_cha_one", strIndex), sCharacter.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sCharacter.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_content", strIndex), sCharacter.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity_one", strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btGrade));
                    break;
            }

            // For an owned character converted by ModifyItem, this count and the index above come
            // from the modified reward entry.
            m_CUI.EditUILabelText(m_CUI.SbString("text_item_count_one", strIndex), m_CUI.SbString("x", lstGachaRewardItem[0].iItemCount));
        }
        else
        {
            // Ten-slot layout, used for every count other than 1.
            m_CUI.ActiveUI(m_CUI.SbString("group_one", strIndex), false);
            m_CUI.ActiveUI(m_CUI.SbString("group_ten", strIndex), true);
            //10. 10개 이상 나온 경우. 
            List<cGachaRewardItem> lstTempRewardItem = new List<cGachaRewardItem>();
            // The rewards are copied out and the original list emptied, so the loop below can
            // refill it in a new order.
            lstTempRewardItem.AddRange(lstGachaRewardItem.ToArray());
            lstGachaRewardItem.Clear();

            //강화석 10개를 랜덤하게 섞어줍니다.
            for (int i = 0; i < lstTempRewardItem.Count; i--, i++)
            {
                // The loop's update step decrements and then increments, so i stays 0 and the loop
                // runs until the temporary list is empty. Each pass moves one randomly chosen
                // item, giving a random order of all rewards.
                int chanceIndex = Random.Range(0, lstTempRewardItem.Count);
                lstGachaRewardItem.Add(lstTempRewardItem[chanceIndex]);
                lstTempRewardItem.RemoveAt(chanceIndex);
            }
            
            // Exactly ten slots are processed. Slots past the reward count are hidden, and rewards
            // past the tenth are not shown.
            for (int i = 0; i < 10; i++)
            {
                string strIndex2 = string.Empty;
                // Slot suffixes are two digits: index 0 gives "01", index 8 gives "09", and index
                // 9 gives "10". The object name is built from the base name, this suffix and
                // "_result", for example buy_slot03_result for index 2.
                if (i + 1 < 10)
                {
                    strIndex2 = m_CUI.SbString("0", i + 1);
                }
                else
                {
                    strIndex2 = "10";
                }

                // Each filled slot gets the same type-based icon switch and detail handlers as the
                // single layout, without the name or description labels.
                if (i < lstGachaRewardItem.Count)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("buy_slot", strIndex2, strIndex), true);
                
                    CItem.e_Type eType = pItemControl.GetItemType(lstGachaRewardItem[i].iItemIndex);

                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_rune", strIndex2, strIndex), eType == CItem.e_Type.rune);
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strIndex2, strIndex), eType == CItem.e_Type.rune);
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_material", strIndex2, strIndex), eType == CItem.e_Type.material);
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_etc", strIndex2, strIndex), eType == CItem.e_Type.etc);
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_part", strIndex2, strIndex), eType == CItem.e_Type.part);
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_relic", strIndex2, strIndex), eType == CItem.e_Type.relic);
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_item_cha", strIndex2, strIndex), eType == CItem.e_Type.character);

                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_slot", strIndex2, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_slot", strIndex2, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                    m_CUI.SetUIData(m_CUI.SbString("Btt_buy_slot", strIndex2, strIndex), lstGachaRewardItem[i].iItemIndex, UIButtonMessage.Trigger.OnPress);

                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_slot", strIndex2, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_slot", strIndex2, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                    m_CUI.SetUIData(m_CUI.SbString("Btt_buy_slot", strIndex2, strIndex), lstGachaRewardItem[i].iItemIndex, UIButtonMessage.Trigger.OnRelease);

                    switch (eType)
                    {
                        case CItem.e_Type.rune:
                            stRuneInfo sRune = pItemControl.GetRuneInfo(lstGachaRewardItem[i].iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_rune", strIndex2, strIndex), sRune.strIcon);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strIndex2, strIndex), m_CUI.SbString("rarity_", (byte)sRune.eGrade));
                            m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity", strIndex2, strIndex), pAdvanceControl.GetMasteryColor((byte)sRune.eGrade));
                            break;
                        case CItem.e_Type.material:
                            stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(lstGachaRewardItem[i].iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_material", strIndex2, strIndex), sMaterial.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity", strIndex2, strIndex), pAdvanceControl.GetMasteryColor(sMaterial.btGrade));
                            break;
                        case CItem.e_Type.etc:
                            stEtcInfo sEtc = pItemControl.GetEtcInfo(lstGachaRewardItem[i].iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_etc", strIndex2, strIndex), sEtc.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity", strIndex2, strIndex), pAdvanceControl.GetMasteryColor(sEtc.btGrade));
                            break;
                        case CItem.e_Type.part:
                            stPartInfo sPart = pItemControl.GetPartInfo(lstGachaRewardItem[i].iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_part", strIndex2, strIndex), sPart.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity", strIndex2, strIndex), pAdvanceControl.GetMasteryColor(sPart.btGrade));
                            break;
                        case CItem.e_Type.relic:
                            stRelicInfo sRelic = pItemControl.GetRelicInfo(lstGachaRewardItem[i].iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_relic", strIndex2, strIndex), sRelic.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity", strIndex2, strIndex), pAdvanceControl.GetMasteryColor(sRelic.btGrade));
                            break;
                        case CItem.e_Type.character:
                            stItemChaInfo sCharacter = pItemControl.GetItemChaInfo(lstGachaRewardItem[i].iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_item_cha", strIndex2, strIndex), sCharacter.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity", strIndex2, strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btGrade));
                            break;
                    }

                    m_CUI.EditUILabelText(m_CUI.SbString("text_item_count", strIndex2, strIndex), m_CUI.SbString("x", lstGachaRewardItem[i].iItemCount));
                }
                else
                {
                    // Unused slots are hidden, so a reused popup does not keep items from an
                    // earlier, larger result.
                    m_CUI.ActiveUI(m_CUI.SbString("buy_slot", strIndex2, strIndex), false);
                }
            }
        }
    }
}
