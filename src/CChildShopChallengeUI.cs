/*
 * Runs the challenge-medal tab of the shop popup. Start loads the shop-set prefab, or reuses it if
 * already loaded. It wires the close, tab and reset buttons through m_CUI, shows only the
 * challenge price sprites and flags tabs that have a sale event, then calls InitScroll. InitScroll
 * fills the item slots from a list cached in pShopSaveInfo under key 4 and draws a new list when
 * the shop tab key changes. A purchase runs EH_btn_buy_item, then EH_btn_BuyExChange, then
 * EH_btn_BuyExchangeOK. A reset runs EH_btn_reset_check, then EH_btn_reset_shop. Both paths save
 * the file and call InitScroll again.
 */
using UnityEngine;

/// <summary>
/// Every widget is reached by name through the inherited m_CUI. Each button needs a target script
/// set by EditButtonLinkScript before EditButtonLinkFunction names the method, so the two calls are
/// always paired on the same trigger.
/// </summary>
public class CChildShopChallengeUI : CChildUI
{
    private void OnDestroy()
    {
    }

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Assigned only when the shop set has to be created; the reuse branch never touches it.
        GameObject oGameObject;
        // Unity names an instantiated copy after its prefab with "(Clone)" appended, so this
        // lookup tells whether the shop set is already on screen, for example after switching from
        // another shop tab.
        if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
        {
            // The prefab path is built from the same constant as the lookup name, so the two stay
            // in step.
            oGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));

            // An empty postfix keeps the prefab's widget names unchanged, which is why the later
            // calls use bare names such as Btt_close_shop_set.
            m_CUI.AddDynamicUI(oGameObject.transform, "Anchor", string.Empty);
            // The popup is registered with this tab's child ID so it is known as the challenge
            // shop.
            m_CUI.AddPopupUI(oGameObject.name, EChildID.shopChallenge);

            if( CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store) == false )
            {
                
            }
        }
        else
        {
            // When the set already exists, only its child ID is switched to this tab; the buttons
            // and labels below are rewired either way.
            m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopChallenge);
        }

        // 탭 상태 초기화
        CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.challenge;

        // 상점 창 닫기
        m_CUI.EditButtonLinkScript("Btt_close_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        // The close button's target script is m_CUI, so "RemovePopupUI" is looked up on m_CUI
        // rather than on this class.
        m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // 상점 탭 클릭
        m_CUI.EditButtonLinkScript("Btt_shop_tab_gacha", m_CUI, UIButtonMessage.Trigger.OnClick);
        // Each tab button goes to an m_CUI handler, including the challenge tab itself, so
        // clicking the current tab also goes through m_CUI.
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
        m_CUI.EditButtonLinkScript("Btt_event_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_event_shop_set", "EH_btn_GoEventCloseShop", UIButtonMessage.Trigger.OnClick);

        // Only the challenge tab's highlight is left on.
        m_CUI.ActiveUI("seleted_tab_gacha", false);
        m_CUI.ActiveUI("seleted_tab_gold", false);
        m_CUI.ActiveUI("seleted_tab_Ruby", false);
        m_CUI.ActiveUI("seleted_tab_honor", false);
        m_CUI.ActiveUI("seleted_tab_winner", false);
        m_CUI.ActiveUI("seleted_tab_challenge", true);
        // This tab uses the item grid, so the gacha layout is hidden and the item set is shown.
        m_CUI.ActiveUI("shop_gacha_set", false);
        m_CUI.ActiveUI("shop_item_set", true);
        // Covers slot suffixes 1 through 8. For example, i = 3 hides sprite_price_gold03 and the
        // other currencies' 03 sprites, and shows sprite_price_challenge03.
        for (int i = 1; i < 9; ++i)
        {
            m_CUI.ActiveUI(m_CUI.SbString("sprite_price_gold0", i), false);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_price_ruby0", i), false);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_price_honer0", i), false);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_price_winner0", i), false);
            m_CUI.ActiveUI(m_CUI.SbString("sprite_price_challenge0", i), true);
        }
        // Unlike the tab buttons, the reset button targets this class, so EH_btn_reset_check below
        // handles the click.
        m_CUI.SetUIButtonEnabled("Btt_reset_shop_set", true);
        m_CUI.EditButtonLinkScript("Btt_reset_shop_set", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_reset_shop_set", "EH_btn_reset_check", UIButtonMessage.Trigger.OnClick);
        // The 705 stored here comes back in EH_btn_reset_check as the index passed to
        // GetShopItemInfo, so it decides the price of a reset.
        m_CUI.SetUIData("Btt_reset_shop_set", 705, UIButtonMessage.Trigger.OnClick);
        ////////////////////////////////////////////이벤트////////////////////////////////////////////
        CDailyControl oDailyController = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // The gacha tab's sale label is always hidden. Tabs 1 to 5 are shown only when
        // GetSpecialEventIndex for shopsale returns a positive value. Index 5 matches the value
        // InitScroll uses for this tab's discount.
        m_CUI.ActiveUI("Label_tab_gacha_event", false);

        m_CUI.ActiveUI("Label_tab_gold_event", oDailyController.GetSpecialEventIndex(e_EventSpecial.shopsale, 1) > 0);
        m_CUI.ActiveUI("Label_tab_ruby_event", oDailyController.GetSpecialEventIndex(e_EventSpecial.shopsale, 2) > 0);
        m_CUI.ActiveUI("Label_tab_honor_event", oDailyController.GetSpecialEventIndex(e_EventSpecial.shopsale, 3) > 0);
        m_CUI.ActiveUI("Label_tab_winner_event", oDailyController.GetSpecialEventIndex(e_EventSpecial.shopsale, 4) > 0);
        m_CUI.ActiveUI("Label_tab_challenge_event", oDailyController.GetSpecialEventIndex(e_EventSpecial.shopsale, 5) > 0);
        ////////////////////////////////////////////이벤트////////////////////////////////////////////

        InitScroll();

        // Forcing skips the 0.1 s throttle so the marks are right on the first frame.
        RefreshNewMark(true);
    }

    /// <summary>
    /// The unscaled time before which RefreshNewMark skips its work. It starts at 0, so the first
    /// unforced call always runs.
    /// </summary>
    float m_fNewMarkUpdateTime = 0.0f;
    /// <summary>
    /// Update calls this every frame. Passing true runs it immediately.
    /// </summary>
    public void RefreshNewMark( bool bForce = false )
    {
        // Unscaled time keeps the throttle running even when Time.timeScale is changed or zero.
        if( m_fNewMarkUpdateTime < Time.unscaledTime || bForce )
        {
            // Sets the next allowed run 0.1 s ahead. Even if every frame calls this, the body runs
            // about ten times per second at most.
            m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

            CMapControl oMapController = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            System.DateTime oLocalTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            CUserInfo oUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cShopSaveInfo oShopSaveInfo = oUserInfo.pShopSaveInfo;
            // Only the last cleared map of the normal type is considered.
            int iMapIndex = oMapController.GetLastClearMapInfo(stMapInfo.e_Type.normal);
            // When that index equals 1010, all three marks are hidden and the method returns
            // before the tutorial check.
            if( iMapIndex == 1010 )
            {
                // Each mark is changed only when GetParentActiveUI reports true for it, so hidden
                // branches of the UI are left alone.
                if( m_CUI.GetParentActiveUI("new_mark_shop_gacha") )
                    m_CUI.ActiveUI("new_mark_shop_gacha", false);
                if( m_CUI.GetParentActiveUI( "new_mark_shop_gold" ) )
                    m_CUI.ActiveUI("new_mark_shop_gold", false);
                if( m_CUI.GetParentActiveUI( "new_mark_shop_cash" ) )
                    m_CUI.ActiveUI("new_mark_shop_cash", false);
                return;
            }

            CTutorialControl oTurtorialController = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);

            // A true result forces the gacha mark on, whatever the free-gacha state is.
            bool bMark = oTurtorialController.CheckTutorialOrder(20006);

            if( m_CUI.GetParentActiveUI("new_mark_shop_gacha") )
            {
                // The gold part needs a positive free-gold count and a due time not later than
                // server time. For example, a due time one minute after server time makes Compare
                // return a positive value, so only the ruby count or the tutorial flag can light
                // the mark.
                m_CUI.ActiveUI("new_mark_shop_gacha", (oShopSaveInfo.btFreeGachaGold > 0 && System.DateTime.Compare(oShopSaveInfo.dtFreeGachaGold, oLocalTime) <= 0)
                                                                || (oShopSaveInfo.btFreeGachaRuby > 0) || bMark);
            }
            if( m_CUI.GetParentActiveUI( "new_mark_shop_gold" ) )
            {
                // Uses the same gold condition as the gacha mark but ignores the ruby count and
                // the tutorial flag.
                m_CUI.ActiveUI("new_mark_shop_gold", (oShopSaveInfo.btFreeGachaGold > 0 && System.DateTime.Compare(oShopSaveInfo.dtFreeGachaGold, oLocalTime) <= 0));
            }
            if( m_CUI.GetParentActiveUI( "new_mark_shop_cash" ) )
            {
                // Depends only on the free-ruby count; no time check applies.
                m_CUI.ActiveUI("new_mark_shop_cash", oShopSaveInfo.btFreeGachaRuby > 0);
            }
        }
    }

    public override bool Escape()
    {
        return false;
    }

    /// <summary>
    /// The mark refresh is throttled inside RefreshNewMark, but the reset countdown below is
    /// recomputed every frame.
    /// </summary>
    private void Update()
    {
        RefreshNewMark();

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // The key is expected to be a 10-digit yyyyMMddHH number. Any other length leaves
        // txt_reset as it was.
        long iNextTime = pShopControl.GetShopTabKey();
        if (iNextTime.ToString().Length != 10) return;
        // The format has only digits, so a null format provider (current culture) does not change
        // the result.
        System.DateTime dtNext = System.DateTime.ParseExact(iNextTime.ToString(), "yyyyMMddHH", null);
        // The countdown target is three hours after the hour in the key. For example, a key ending
        // in 09 counts down to 12:00 of that day.
        dtNext = dtNext.AddHours(3);
        // Server time is used instead of device time. Once the target has passed, the span becomes
        // negative and TimeSpanToString formats it as given.
        System.TimeSpan tsLeft = dtNext - CSingletonMono<CWebManager>.newInstance.GetServerTime();
        string sTime = m_CUI.TimeSpanToString(tsLeft);
        // The label reads "RESET (" + the formatted span + ")".
        m_CUI.EditUILabelText("txt_reset", m_CUI.SbString("RESET (", sTime, ")"));
    }

    /// <summary>
    /// Start calls this, and so do the buy and reset handlers after they change state, so it must
    /// redraw every slot from saved data.
    /// </summary>
    public void InitScroll()
    {
        int iHonorMedal;

        // Three medal items are counted by index. The same indices appear below as detail data for
        // the matching image buttons.
        iHonorMedal = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
        int iWinnerMedal;

        iWinnerMedal = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
        int iChallengeMedal;

        iChallengeMedal = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);
        // ========== ========== ========== ========== ========== ========== ========== ========== ========== ========
        // 메달갯수설정
        m_CUI.EditUILabelText("txt_gold_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
        m_CUI.EditUILabelText("txt_ruby_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
        m_CUI.EditUILabelText("txt_honer_shop", m_CUI.InsertComma(iHonorMedal.ToString()));
		m_CUI.EditUILabelText("txt_winner_shop", m_CUI.InsertComma(iWinnerMedal.ToString()));
        m_CUI.EditUILabelText("txt_challenge_shop", m_CUI.InsertComma(iChallengeMedal.ToString()));

        // 아이템 상세 정보 버튼이벤트 처리
        m_CUI.EditButtonLinkScript("gold_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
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

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // 보유 아이템 정보 받아오기
        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // The current shop tab key is used as a time stamp for both the cached list and the
        // purchase marks.
        long iTab = pShopControl.GetShopTabKey();

        // Starts empty and is stored as-is if the tab has no entry yet.
        System.Collections.Generic.List<stShopTab> lstShopTab = new System.Collections.Generic.List<stShopTab>();
        // Key for this tab in dicShopResetTime, dicShopTab and dicShopResetcount.
        // EH_btn_reset_shop uses the same 4, and the two must match.
        byte btTabIndex = 4;
        // 탭 시스템에 데이터 미설정시 초기화
        bool isSave = false;
        // The first visit stores the current key so the comparison below has a value to read.
        if (pShopSaveInfo.dicShopResetTime.ContainsKey(btTabIndex) == false)
        {
            pShopSaveInfo.dicShopResetTime.Add(btTabIndex, iTab);
            isSave = true;
        }
        // The empty list stored here has Count 0, so the check below always draws a real list on
        // the first visit.
        if (pShopSaveInfo.dicShopTab.ContainsKey(btTabIndex) == false)
        {
            pShopSaveInfo.dicShopTab.Add(btTabIndex, lstShopTab);
            isSave = true;
        }
        // 탭 시스템의 태크 시간이 현재 시간과 다를 경우
        if (pShopSaveInfo.dicShopResetTime[btTabIndex] != iTab || pShopSaveInfo.dicShopTab[btTabIndex].Count == 0)
        {
            // Reached when the saved key differs from the current key, or when the cached list is
            // empty. A new list of challenge-priced items is stored with the current key, so later
            // visits with the same key show the same items.
            lstShopTab = pShopControl.GetShopTabItems(e_PriceType.challenge);
            pShopSaveInfo.dicShopResetTime[btTabIndex] = iTab;
            pShopSaveInfo.dicShopTab[btTabIndex] = lstShopTab;
            isSave = true;
        }
        else
        {
            // Reuses the saved list object as is.
            lstShopTab = pShopSaveInfo.dicShopTab[btTabIndex];
        }


        //////////////////////////////////////////이벤트////////////////////////////////////////////
        CDailyControl pDailyController = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // The sale percent for this tab is floored to an int. Zero or less means no discount and
        // hides the sale labels.
        int iSale = Mathf.FloorToInt(pDailyController.GetSpecialEventValue(e_EventSpecial.shopsale, 5));
        //////////////////////////////////////////이벤트////////////////////////////////////////////

        // 인덱스 별 생성
        for (int index = 0; index < lstShopTab.Count; ++index)
        {
            // 아이템 타입에 따른 화면 출력
            CItem.e_Type reloadType = pItemControl.GetItemType(lstShopTab[index].iItemIndex);
            // The widget suffix comes from the entry's btSlot, not its list position. For example,
            // btSlot 3 targets sprite_item_rune03. Only the sprite for the item's type is shown,
            // and the grade sprite appears only for runes. Slots with no entry in the list are not
            // touched.
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_rune0", lstShopTab[index].btSlot),
                            (reloadType == CItem.e_Type.rune));
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade0", lstShopTab[index].btSlot),
                            (reloadType == CItem.e_Type.rune));
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_material0", lstShopTab[index].btSlot),
                            (reloadType == CItem.e_Type.material));
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_etc0", lstShopTab[index].btSlot),
                            (reloadType == CItem.e_Type.etc));
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_part0", lstShopTab[index].btSlot),
                            (reloadType == CItem.e_Type.part));
            m_CUI.ActiveUI(m_CUI.SbString("sprite_item_relic0", lstShopTab[index].btSlot),
                            (reloadType == CItem.e_Type.relic));            

            //////////////////////////////////////////이벤트////////////////////////////////////////////
            m_CUI.ActiveUI(m_CUI.SbString("txt_event_shop0", lstShopTab[index].btSlot), iSale > 0);
            // Starts from the list price. EH_btn_BuyExChange and EH_btn_BuyExchangeOK repeat the
            // same formula, so the shown and charged prices agree.
            int iPrice = lstShopTab[index].iPrice;
            if (iSale > 0)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_event_shop0", lstShopTab[index].btSlot),
                                      m_CUI.SbString("EVENT SALE\n", iSale, "%"));
                // The discount is floored. For example, price 150 with a 15% sale gives 150 * 15 /
                // 100 = 22.5, floored to 22, so 128 is shown.
                iPrice -= Mathf.FloorToInt(iPrice * iSale / 100f);
            }
            //////////////////////////////////////////이벤트////////////////////////////////////////////
            m_CUI.EditUILabelText(m_CUI.SbString("txt_item_price0", lstShopTab[index].btSlot), 
                                    m_CUI.InsertComma(iPrice.ToString()));
            // 구매 수량 표기
            m_CUI.EditUILabelText(m_CUI.SbString("txt_item_count0", lstShopTab[index].btSlot), 
                                    m_CUI.SbString("x", m_CUI.InsertComma(lstShopTab[index].iItemCount.ToString())));
            // 상품 구매 버튼 이벤트 등록
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item0", lstShopTab[index].btSlot), this, UIButtonMessage.Trigger.OnClick);
            // Buy buttons target this class, so EH_btn_buy_item below handles the click.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item0", lstShopTab[index].btSlot), "EH_btn_buy_item", UIButtonMessage.Trigger.OnClick);

            // 재고처리 부분
            if( pShopSaveInfo.dicShopChallenge.ContainsKey(lstShopTab[index].btSlot))
            {
                // dicShopChallenge maps a slot to the key under which it was last bought. The
                // button is enabled only if that key is older than the current key, and the
                // sold-out label shows otherwise. yyyyMMddHH numbers grow with time, so a later
                // key always compares greater and the slot reopens.
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_item0", lstShopTab[index].btSlot), (pShopSaveInfo.dicShopChallenge[lstShopTab[index].btSlot] < iTab));
                m_CUI.ActiveUI(m_CUI.SbString("txt_item_sell_ok0", lstShopTab[index].btSlot), pShopSaveInfo.dicShopChallenge[lstShopTab[index].btSlot] >= iTab);
            }
            else
            {
                // A slot never bought this way is always purchasable.
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_item0", lstShopTab[index].btSlot), true);
                m_CUI.ActiveUI(m_CUI.SbString("txt_item_sell_ok0", lstShopTab[index].btSlot), false);
            }

            // The whole entry is stored as click data so the buy handler gets index, slot, count,
            // price and price type together.
            m_CUI.SetUIData(m_CUI.SbString("Btt_item0", lstShopTab[index].btSlot), lstShopTab[index], UIButtonMessage.Trigger.OnClick);

            // 아이템 타입과 정보 보여주기
            switch (reloadType)
            {
                // Runes also get a grade sprite named "rarity_" plus the grade byte. For example,
                // grade 3 gives "rarity_3". The rarity frame is tinted with GetMasteryColor for
                // the same grade.
                case CItem.e_Type.rune:
                    {
                        stRuneInfo InfoRune = pItemControl.GetRuneInfo(lstShopTab[index].iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_item_rune0", lstShopTab[index].btSlot), 
                                            InfoRune.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[index].btSlot), 
                                                InfoRune.iCodeName);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade0", lstShopTab[index].btSlot),
                                            m_CUI.SbString("rarity_", (byte)InfoRune.eGrade));
                        m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[index].btSlot),
                                        pAdvanceControl.GetMasteryColor((byte)InfoRune.eGrade));
                    } break;
                // Material, etc, part and relic items set only icon, name and rarity color, using
                // their own btGrade.
                case CItem.e_Type.material:
                    {
                        stMaterialInfo InfoMaterial = pItemControl.GetMaterialInfo(lstShopTab[index].iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_item_material0", lstShopTab[index].btSlot),
                                            InfoMaterial.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[index].btSlot),
                                                InfoMaterial.iCodeName);
                        m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[index].btSlot),
                                        pAdvanceControl.GetMasteryColor(InfoMaterial.btGrade));
                    } break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo InfoEtc = pItemControl.GetEtcInfo(lstShopTab[index].iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_item_etc0", lstShopTab[index].btSlot), 
                                            InfoEtc.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[index].btSlot), 
                                                InfoEtc.iCodeName);
                        m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[index].btSlot),
                                        pAdvanceControl.GetMasteryColor(InfoEtc.btGrade));
                    } break;
                case CItem.e_Type.part:
                    {
                        stPartInfo InfoPart = pItemControl.GetPartInfo(lstShopTab[index].iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_item_part0", lstShopTab[index].btSlot), 
                                            InfoPart.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[index].btSlot), 
                                                InfoPart.iCodeName);
                        m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[index].btSlot),
                                        pAdvanceControl.GetMasteryColor(InfoPart.btGrade));
                        
                    } break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo InfoRelic = pItemControl.GetRelicInfo(lstShopTab[index].iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_item_relic0", lstShopTab[index].btSlot), 
                                            InfoRelic.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[index].btSlot), 
                                                InfoRelic.iCodeName);
                        m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[index].btSlot),
                                        pAdvanceControl.GetMasteryColor(InfoRelic.btGrade));
                        
                    } break;
                // Character, group and any other types have no case here. The toggles above leave
                // all five type sprites of the slot hidden, and its name label keeps its previous
                // text.
                default: break;
            }
        }

        // Only writes to disk if this call added a missing entry or replaced the list.
        if( isSave ) CSingleton<CFileControl>.Instance.SaveFile();
    }

    /// <summary>
    /// The data argument is the clicked GameObject, and its name is the key for the stored
    /// stShopTab.
    /// </summary>
    void EH_btn_buy_item(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        stShopTab sShopTab = (stShopTab)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        // An item index of 0 is treated as an empty slot and opens nothing.
        if( sShopTab.iItemIndex == 0 ) return;

        EH_btn_BuyExChange(sShopTab);
    }

    /// <summary>
    /// Builds the purchase confirmation popup only; no balances or shop state change until its OK
    /// button is pressed.
    /// </summary>
    void EH_btn_BuyExChange(stShopTab sShopTab)
    {
        CLanguageControl pLanguageController = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // Each call creates a new popup instance from the prefab.
        GameObject oDepth = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));

        string sPostfix = "_item";
        // The "_item" postfix is added to the popup's widget names, so every lookup below appends
        // it, for example Btt_close_item.
        m_CUI.AddDynamicUI(oDepth.transform, "Anchor", sPostfix);
        m_CUI.AddPopupUI(oDepth.name, EChildID.none);

        //////////////////////////////////////////이벤트////////////////////////////////////////////
        CDailyControl pDailyController = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // Reads the sale value again instead of taking the price shown in the slot, using the same
        // event key 5 as InitScroll.
        int iSale = Mathf.FloorToInt(pDailyController.GetSpecialEventValue(e_EventSpecial.shopsale, 5));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", sPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", sPostfix), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
        // The OK button carries the same stShopTab to EH_btn_BuyExchangeOK, which recomputes the
        // price itself.
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", sPostfix), sShopTab, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", sPostfix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", sPostfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", sPostfix), iSale > 0);
        // Same floored discount as InitScroll. For example, 150 at 15% shows 128.
        int iPrice = sShopTab.iPrice;
        if (iSale > 0)
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_event_sale", sPostfix), m_CUI.SbString("EVENT SALE ", iSale, "%"));
            iPrice -= Mathf.FloorToInt(iPrice * iSale / 100f);
        }
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", sPostfix), m_CUI.InsertComma(iPrice.ToString()));
        //////////////////////////////////////////이벤트////////////////////////////////////////////

        CAdvanceControl pAdvanceController = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemController = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CItem.e_Type reloadType = pItemController.GetItemType(sShopTab.iItemIndex);


        int iShowItem = sShopTab.iItemIndex;

        // 아이템 슬롯 켜고 끄기
        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", sPostfix), reloadType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", sPostfix), reloadType == CItem.e_Type.material);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", sPostfix), reloadType == CItem.e_Type.etc);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", sPostfix), reloadType == CItem.e_Type.part);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", sPostfix), reloadType == CItem.e_Type.relic);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", sPostfix), reloadType == CItem.e_Type.character);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", sPostfix), reloadType == CItem.e_Type.rune);

        // The base-status line starts visible only for type value 0 or relics. The etc case below
        // can turn it on for group 12.
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", sPostfix), (int)reloadType == 0 || reloadType == CItem.e_Type.relic);
        // 아이템 개수 표시하기
        m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", sPostfix), m_CUI.SbString("x", sShopTab.iItemCount));

        // 판매 재화 이미지 바꾸기
        switch (sShopTab.ePriceType)
        {
            // The currency icon follows the entry's price type. A price type with no case here
            // leaves the prefab's icon unchanged.
            case e_PriceType.gold: m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", sPostfix), "image_cash"); break;
            case e_PriceType.cash: m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", sPostfix), "cash02"); break;
            case e_PriceType.honer: m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", sPostfix), "stone_coin_1"); break;
            case e_PriceType.winner: m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", sPostfix), "stone_coin_0"); break;
            case e_PriceType.challenge: m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", sPostfix), "stone_coin_3"); break;
        }

        // Press and release both carry the item index, so the detail view can be opened and closed
        // for the same item.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", sPostfix), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", sPostfix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", sPostfix), iShowItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", sPostfix), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", sPostfix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", sPostfix), iShowItem, UIButtonMessage.Trigger.OnRelease);

        // 아이템 타입과 정보 보여주기
        switch (reloadType)
        {
            // Only runes fill the grade sprite and pass the rune to strRuneOption for the
            // base-status text.
            case CItem.e_Type.rune:
                {
                    stRuneInfo InfoRune = pItemController.GetRuneInfo(iShowItem);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", sPostfix), InfoRune.strIcon);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", sPostfix), m_CUI.SbString("rarity_", (byte)InfoRune.eGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoRune.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoRune.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoRune.iCodeOption);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor((byte)InfoRune.eGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", sPostfix), m_CUI.strRuneOption(null, InfoRune));
                }
                break;
            case CItem.e_Type.material:
                {
                    stMaterialInfo InfoMaterial = pItemController.GetMaterialInfo(iShowItem);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", sPostfix), InfoMaterial.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoMaterial.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoMaterial.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoMaterial.iCodeOption);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor(InfoMaterial.btGrade));
                }
                break;
            case CItem.e_Type.etc:
                {
                    stEtcInfo InfoEtc = pItemController.GetEtcInfo(iShowItem);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", sPostfix), InfoEtc.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoEtc.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoEtc.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoEtc.iCodeOption);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor(InfoEtc.btGrade));
                    // Etc items of group 12 show the text for code 10000003 followed by " +" and
                    // the floored fEtcValue. For example, 12.7 shows " +12".
                    if (InfoEtc.btGroup == 12)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", sPostfix), true);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", sPostfix),
                            m_CUI.SbString(pLanguageController.GetText(10000003), " +", Mathf.FloorToInt(InfoEtc.fEtcValue)));
                    }
                }
                break;
            case CItem.e_Type.part:
                {
                    stPartInfo InfoPart = pItemController.GetPartInfo(iShowItem);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", sPostfix), InfoPart.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoPart.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoPart.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoPart.iCodeOption);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor(InfoPart.btGrade));
                }
                break;
            case CItem.e_Type.relic:
                {
                    stRelicInfo InfoRelic = pItemController.GetRelicInfo(iShowItem);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", sPostfix), InfoRelic.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoRelic.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoRelic.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoRelic.iCodeOption);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor(InfoRelic.btGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", sPostfix), m_CUI.strRelricOption(InfoRelic));
                }
                break;
            case CItem.e_Type.character:
                {
                    stItemChaInfo InfoChara = pItemController.GetItemChaInfo(iShowItem);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", sPostfix), InfoChara.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoChara.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoChara.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoChara.iCodeOption);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor(InfoChara.btGrade));
                }
                break;
            // A group item has no slot of its own. Its icon goes into the first slot, in the order
            // rune, material, etc, part, relic, char, whose atlas holds the sprite. If no atlas
            // matches, no icon is shown. The rarity color is set first either way.
            case CItem.e_Type.group:
                {
                    stGroupInfo InfoGroup = pItemController.GetGroupInfo(iShowItem);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", sPostfix), pAdvanceController.GetMasteryColor(InfoGroup.btGrade));
                    if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", sPostfix), InfoGroup.strIcon))
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", sPostfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", sPostfix), InfoGroup.strIcon);
                    }
                    else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", sPostfix), InfoGroup.strIcon))
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", sPostfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", sPostfix), InfoGroup.strIcon);
                    }
                    else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", sPostfix), InfoGroup.strIcon))
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", sPostfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", sPostfix), InfoGroup.strIcon);
                    }
                    else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", sPostfix), InfoGroup.strIcon))
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", sPostfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", sPostfix), InfoGroup.strIcon);
                    }
                    else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", sPostfix), InfoGroup.strIcon))
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", sPostfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", sPostfix), InfoGroup.strIcon);
                    }
                    else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", sPostfix), InfoGroup.strIcon))
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", sPostfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", sPostfix), InfoGroup.strIcon);
                    }

                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", sPostfix), InfoGroup.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", sPostfix), InfoGroup.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", sPostfix), InfoGroup.iCodeOption);
                }
                break;
            default: break;
        }


    }

    /// <summary>
    /// Handles OK in the confirmation popup. It checks the balance, stamps the slot, moves the
    /// items, saves, and redraws the shop.
    /// </summary>
    void EH_btn_BuyExchangeOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        stShopTab sShopTab = (stShopTab)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // iHonerCount holds the count of item 400008, the same item UseItem deducts below.
        int iHonerCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);

        //////////////////////////////////////////이벤트////////////////////////////////////////////
        CDailyControl pDailyController = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        int iSale = Mathf.FloorToInt(pDailyController.GetSpecialEventValue(e_EventSpecial.shopsale, 5));

        // The price is recomputed from the current event value. If the sale changed while the
        // popup was open, the charge follows the new value, not the shown one.
        int iPrice = sShopTab.iPrice;
        if (iSale > 0)
        {
            iPrice -= Mathf.FloorToInt(iPrice * iSale / 100f);
        }
        //////////////////////////////////////////이벤트////////////////////////////////////////////

        if (iPrice > iHonerCount)
        {
			// When the balance is short, a centered message with text 20000897 shows for 2
			// seconds. The confirmation popup stays open because the removal below is never
			// reached.
			CSystemMessageControl pControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl pLanguageController = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			pControl.Add(E_SYS_MESSAGE.centerItem, 2f,
						 pLanguageController.GetText(20000897));
			return;
        }

        string sPostfix = "_item";
        // The popup is closed by its instance name with the postfix appended,
        // "popup_buy_item_Panel(Clone)_item".
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", sPostfix), true);

        CItemControl pItemController = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        
        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // The current key becomes the slot's purchase stamp, which InitScroll compares to decide
        // sold-out state.
        long iTab = pShopControl.GetShopTabKey();

        // 아이템 구입 체크,
        if (pShopSaveInfo.dicShopChallenge.ContainsKey(sShopTab.btSlot))
        {
            // Overwriting an older stamp with the current key makes the slot sold out again until
            // the key moves on.
            pShopSaveInfo.dicShopChallenge[sShopTab.btSlot] = iTab;
        }
        else
        {
            pShopSaveInfo.dicShopChallenge.Add(sShopTab.btSlot, iTab);
        }

        // The items are added before the medals are removed.
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(sShopTab.iItemIndex, sShopTab.iItemCount);
        CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(400008, iPrice);
        // Index and count are queued in two parallel lists, in the same order, before
        // GachaEffectInvoke is called.
        m_CUI.m_lstGachaIndex.Add (sShopTab.iItemIndex);
        m_CUI.m_lstGachaCount.Add (sShopTab.iItemCount);   
		m_CUI.GachaEffectInvoke();

        // 퀘스트 처리
        int pItemType = 5;
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, sShopTab.iItemIndex, pItemType, 0, 0, 0, 0, 0, false);
		// Saves the new stamp, items and balance before the shop is redrawn.
		CSingleton<CFileControl>.Instance.SaveFile();
		//샵 갱신
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		// Redraws the balances, prices and slot states, so the bought slot now shows as sold out.
		InitScroll();
        // The open inventory view is reset so the new items appear; it is skipped when no instance
        // exists.
        if (null != CSingletonMono<CChildInventoryUI>.Instance)
        {
            CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
        }
		
        // Analytics logs the bought item's index as the event label.
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopTab.iItemIndex.ToString(), string.Empty);
    }

    // 리셋여부 체크하기
    void EH_btn_reset_check(object data)
    {
        // The stored value is the 705 set in Start. It is read back as an int and used only as an
        // index into GetShopItemInfo.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        int iPrice = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        CLanguageControl pLanguageController = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        stShopItem pShopInfo = pShopControl.GetShopItemInfo(iPrice);

        // An iIndex of 0 means no usable shop entry, so nothing happens.
        if (pShopInfo.iIndex == 0) return;

        // Too little cash opens m_CUI's need-cash popup instead of the confirmation.
        // EH_btn_reset_shop checks the balance again, because it can change while the popup is
        // open.
        if (pShopInfo.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        GameObject oDepth = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));

        string sPostfix = "_item";
        m_CUI.AddDynamicUI(oDepth.transform, "Anchor", sPostfix);
        // The popup is registered under its instance name plus "_item", the same pattern
        // EH_btn_BuyExchangeOK uses to remove its own popup.
        m_CUI.AddPopupUI(m_CUI.SbString("popup_buy_item_Q_Panel(Clone)", sPostfix), EChildID.none);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_Q_ok", sPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_Q_ok", sPostfix), "EH_btn_reset_shop", UIButtonMessage.Trigger.OnClick);
        // OK carries the whole stShopItem, so EH_btn_reset_shop does not look the entry up again.
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_Q_ok", sPostfix), pShopInfo, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_Q_cancel", sPostfix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_Q_cancel", sPostfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_goods", sPostfix), pShopInfo.iNameCode);
        // The help line joins texts 20000535 and 20000716 with a single space.
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_help", sPostfix), 
                                m_CUI.SbString(pLanguageController.GetText(20000535),
                                               " ", pLanguageController.GetText(20000716)));

        m_CUI.ActiveUI(m_CUI.SbString("cash_group", sPostfix), true);

        // Shows the reset price next to the player's current cash so the two can be compared.
        m_CUI.EditUILabelText(m_CUI.SbString("cash_price", sPostfix), m_CUI.InsertComma(pShopInfo.iPriceCash.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_cash_image001", sPostfix), m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
    }

    /// <summary>
    /// Performs the paid reset of this tab: it takes the cash, counts the reset, draws a new list,
    /// reopens all slots, saves and redraws.
    /// </summary>
    void EH_btn_reset_shop(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        stShopItem pShopInfo = (stShopItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        // The popup is closed before the checks, so it closes even when the method returns early
        // below.
        m_CUI.RemovePopupUI();

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        if (pShopInfo.iIndex == 0) return;

        // Repeats the balance check from EH_btn_reset_check, because the cash may have changed
        // since then.
        if (pShopInfo.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // 다이아 소모
        CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= pShopInfo.iPriceCash;
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, pShopInfo.iPriceCash, 0, 0, 0, 0, 0, 0, 0, 0, false);

        // 리셋 날짜 갱신, 필요하다면 리셋 횟수 갱신
        long iTab = pShopControl.GetShopTabKey();
        // Must stay the same key InitScroll uses for this tab.
        byte btTabIndex = 4;

		
		// 횟수 갱신
		if (pShopSaveInfo.dicShopResetcount.ContainsKey(btTabIndex) == false)
		{
		    // The first reset records 1, and each later one adds 1.
		    pShopSaveInfo.dicShopResetcount.Add(btTabIndex, 1);
		}
		else
		{
            pShopSaveInfo.dicShopResetcount[btTabIndex]++;
		}
        // 시간 갱신
        if (pShopSaveInfo.dicShopResetTime.ContainsKey(btTabIndex) == false)
		{
		    // Stamping the current key makes InitScroll's key check pass, so it keeps the list
		    // drawn below instead of replacing it.
		    pShopSaveInfo.dicShopResetTime.Add(btTabIndex, iTab);
		}
		else
		{
            pShopSaveInfo.dicShopResetTime[btTabIndex] = iTab;
		}



        // 아이템 갱신
        pShopSaveInfo.dicShopTab[btTabIndex] = pShopControl.GetShopTabItems(e_PriceType.challenge);
        // 재고를 초기화 한다.
        pShopSaveInfo.dicShopChallenge.Clear();
        CSoundControl pSoundController = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        // Plays the item-get sound effect for the reset.
        pSoundController.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

		
        // Saves the count, stamp, list and cash before the redraw.
        CSingleton<CFileControl>.Instance.SaveFile();

        InitScroll();
		
        // Analytics logs the reset as a "BuyItem" event labelled with the shop entry's iItemIndex.
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", pShopInfo.iItemIndex.ToString(), string.Empty);
    }

}
