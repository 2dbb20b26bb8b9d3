/*
 * Drives the action-point purchase popup of the shop. Start builds or reuses the popup prefab,
 * shows only the action-point group, wires the tab and close buttons to handlers on m_CUI, and
 * fills the purchase panel through InitScroll. The panel offers two buys: a fixed-price buy of
 * shop item 701, capped per day, and a rising-price exchange of item 901 that goes through a
 * second confirmation popup. Each completed buy changes pUserInfo and pShopSaveInfo, reruns
 * InitScroll to refresh counts and prices, reports quest progress, saves the file and calls
 * SetMainUI. Update calls RefreshNewMark every frame, and m_fNewMarkUpdateTime throttles it as it
 * toggles the ad markers.
 */
using UnityEngine;

public class CChildBuyPointUI : CChildUI
{
    /// <summary>
    /// Unscaled time after which RefreshNewMark may recompute the ad markers again. It starts at 0,
    /// so an unforced call passes the time test as soon as unscaled time is above 0.
    /// </summary>
    private float m_fNewMarkUpdateTime;

    /// <summary>
    /// Removes one dynamic shop element per key in dicShopCash, building each name by appending the
    /// key to the clone name; for example, key 3 gives "shop_ruby_element(Clone)3". When the shop
    /// control lookup returns null, nothing is removed.
    /// </summary>
    void OnDestroy()
    {
        CShopControl pControl;
        pControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);


        if (pControl != null)
        {

            foreach (int iKey in pControl.dicShopCash.Keys)
            {
                m_CUI.RemoveDynamicUI("shop_ruby_element(Clone)" + iKey, true);
            }

        }



    }

    void Awake()
    {
        
    }

    /// <summary>
    /// The prefab is instantiated only when no clone with that name is registered yet; otherwise
    /// the existing clone gets this child ID again. Everything after the branch runs in both cases,
    /// so tab visibility, labels, button links and panel contents are rebuilt either way.
    /// </summary>
    void Start()
    {
        if( m_CUI.GetUI("demong_ui_buy_point_set(Clone)") == null )
        {
            // First opening: instantiate the prefab under the "Anchor" node, register it as the
            // buyPoint popup and show the Tapjoy store content. These three calls run only on this
            // path.
            GameObject objPopup  = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_buy_point_set"));
            m_CUI.AddDynamicUI(objPopup.transform, "Anchor", "");
            m_CUI.AddPopupUI(objPopup.name, CChildUI.EChildID.buyPoint);

            CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store);
        }
        else
        {
            // The popup already exists, so only its child ID is switched back to buyPoint instead
            // of creating a second clone.
            m_CUI.SetPopupChildID("demong_ui_buy_point_set(Clone)", CChildUI.EChildID.buyPoint);
        }

        CSingleton<CGlobalUI>.Instance.eBuyTab = CGlobalUI.e_BuyTab.point;


        // Only the action-point group stays visible; the ruby and gold groups live in the same
        // popup and are hidden here.
        m_CUI.ActiveUI("buy_ruby_group", false, false);
        m_CUI.ActiveUI("buy_action_point_group", true, false);
        m_CUI.ActiveUI("buy_gold_group", false, false);

        // Each button gets two calls: the first binds the target script and the second names the
        // method invoked on click. The tab buttons route to m_CUI, so switching to gold or ruby is
        // handled outside this class.
        m_CUI.EditButtonLinkScript("Btt_buy_point_close", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_buy_point_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_buy_point_gold", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_buy_point_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_buy_point_ruby", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_buy_point_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_buy_point_action", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_buy_point_action", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);
        
        // The selection sprites mirror the group made active above, marking the action tab as
        // selected.
        m_CUI.ActiveUI("sprite_select_buy_point_ruby", false, false);
        m_CUI.ActiveUI("sprite_select_buy_point_gold", false, false);
        m_CUI.ActiveUI("sprite_select_buy_point_action", true, false);

        m_CUI.EditUILabelText("txt_tag", "루비 구매");

        m_CUI.ActiveUI("pet_set", false, false);
        m_CUI.ActiveUI("Ad_back", true, false);
        m_CUI.ActiveUI("seleted_tab_gacha", false, false);
        m_CUI.ActiveUI("seleted_tab_gold", false, false);
        m_CUI.ActiveUI("seleted_tab_ring", false, false);
        m_CUI.ActiveUI("seleted_tab_Ruby", true, false);
        m_CUI.ActiveUI("seleted_tab_potion", false, false);

        // The header counters show the user's current gold and cash, formatted through
        // InsertComma.
        m_CUI.EditUILabelText("shop_gold_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
        m_CUI.EditUILabelText("shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));

        m_CUI.ActiveUI("shop_special_element", false, false);
        m_CUI.ActiveUI("shop_rune_element", false, false);
        m_CUI.ActiveUI("select_shop_Panel", true, false);

        //광고체력세팅했는지 체크
        m_CUI.EditButtonLinkScript("Btt_show_ADpop_menu04", m_CUI, UIButtonMessage.Trigger.OnClick);
        // The ad button calls playAdsVideo on m_CUI with the life ad type as click data. It is
        // enabled only while LimitAdTime() returns zero or below.
        m_CUI.EditButtonLinkFunction("Btt_show_ADpop_menu04", "playAdsVideo", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_show_ADpop_menu04", CUserInfo.e_AdsType.life, UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIButtonEnabled("Btt_show_ADpop_menu04", CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime() <= 0);

        // At 5 or more life ads today the button is tinted grey; its enabled state still comes
        // only from the LimitAdTime test above.
        if (5 <= CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount)
            m_CUI.SetColor("Btt_show_ADpop_menu04", Color.gray, true);

        CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, true);
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        // InitScroll and the forced refresh come after the popup branch because both address the
        // popup's child objects by name.
        InitScroll();

        // Forced, so the markers are set in Start regardless of m_fNewMarkUpdateTime.
        RefreshNewMark(true);
    }

    /// <summary>
    /// Toggles the three ad markers at most once per 0.1 s of unscaled time, unless bForce is set.
    /// Example: a call at 3.00 s sets the next allowed time to 3.10 s, so an Update call at 3.05 s
    /// does nothing and one at 3.12 s recomputes. Unscaled time keeps the throttle advancing even
    /// when Time.timeScale is 0. A marker is only touched when GetParentActiveUI reports it true.
    /// </summary>
    public void RefreshNewMark( bool bForce = false )
    {
        if ( m_fNewMarkUpdateTime < Time.unscaledTime || bForce )
        {
            m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            System.DateTime cNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cShopSaveInfo pInfo = pUserInfo.pShopSaveInfo;

            int iLastClearMapCode_Normal = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal); // 지금 클리어 해가는 스테이지 코드입니다.
            // When the last cleared normal map code equals 1010, all three markers are hidden and
            // the method returns before the ad-time checks.
            if (1010 == iLastClearMapCode_Normal)
            {

                if (m_CUI.GetParentActiveUI("new_mark_AD_03")) m_CUI.ActiveUI("new_mark_AD_03", false, false);
                if (m_CUI.GetParentActiveUI("new_mark_AD_04")) m_CUI.ActiveUI("new_mark_AD_04", false, false);
                if (m_CUI.GetParentActiveUI("new_mark_AD_05")) m_CUI.ActiveUI("new_mark_AD_05", false, false);

                return;
            }
           
            // Markers 03 and 05 show when LimitAdTime() is zero or below. Marker 04 also needs
            // fewer than 5 life ads today, matching the grey-out rule in Start.
            if (m_CUI.GetParentActiveUI("new_mark_AD_03")) m_CUI.ActiveUI("new_mark_AD_03", pUserInfo.LimitAdTime() <= 0, false);
            if (m_CUI.GetParentActiveUI("new_mark_AD_04")) m_CUI.ActiveUI("new_mark_AD_04", pUserInfo.LimitAdTime() <= 0 && 5 > CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount, false);
            if (m_CUI.GetParentActiveUI("new_mark_AD_05")) m_CUI.ActiveUI("new_mark_AD_05", pUserInfo.LimitAdTime() <= 0, false);
        }
        
    }

    /// <summary>
    /// Always returns false, without checking any popup state.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    /// <summary>
    /// Runs every frame, but the throttle in RefreshNewMark limits real work to about ten times a
    /// second.
    /// </summary>
    void Update()
    {
      
       RefreshNewMark(false);
    }

    /// <summary>
    /// Fills the purchase panel from shop items 701 and 901 and the user's shop save counts. It is
    /// called from Start and again after each successful buy, so labels, prices and button states
    /// follow the new counts. If item 701 is not found, it returns before writing anything. If item
    /// 901 is not found, it returns after the 701 part and leaves the exchange button untouched.
    /// </summary>
    private void InitScroll()
    {
        CLanguageControl pLangControl;
        pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CShopControl pControl;
        pControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // A result whose iIndex differs from 701 is treated as not found.
        stShopItem shopItem = pControl.GetShopItemInfo(701);
        if (shopItem.iIndex != 701)
            return;

        // 이벤트
        CDailyControl pDailyControl;
        // A running buylifecount event raises the daily purchase cap by the floored fValue of its
        // first entry; for example, fValue 2.7 gives 2 extra buys. Without the event the bonus
        // stays 0 and the event banner is hidden.
        pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        bool bSpecial = pDailyControl.CheckSpecialEvent(e_EventSpecial.buylifecount);
        int iEventCount = 0;
        if ( bSpecial )
        {
            int iIndex = pDailyControl.GetSpecialEventIndex(e_EventSpecial.buylifecount);
            iEventCount = Mathf.FloorToInt(pDailyControl.dicSpecialEvent[iIndex][0].fValue);
            m_CUI.ActiveUI("event_buy_life", true, false);
            // The event text is the localized string with its "[value]" token replaced by the
            // bonus count.
            string strEvent = pLangControl.GetText(pDailyControl.dicSpecialEvent[iIndex][0].iCodeSub).Replace("[value]", iEventCount.ToString());
            m_CUI.EditUILabelText("event_life_text", strEvent);
        }
        else
        {
            m_CUI.ActiveUI("event_buy_life", false, false);
        }

        // The adlifeplus event only changes a banner: its floored value is appended after " +" to
        // the localized text and does not enter any count in this class.
        bSpecial = pDailyControl.CheckSpecialEvent(e_EventSpecial.adlifeplus);
        if (bSpecial)
        {
            m_CUI.ActiveUI("event_ad_life", true, false);
            int iIndex = pDailyControl.GetSpecialEventIndex(e_EventSpecial.adlifeplus);
            m_CUI.EditUILabelText("event_adlife_text", m_CUI.SbString(pLangControl.GetText(20001313), " +", Mathf.FloorToInt(pDailyControl.dicSpecialEvent[iIndex][0].fValue)));
        }
        else
        {
            m_CUI.ActiveUI("event_ad_life", false, false);
        }
        cShopSaveInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        m_CUI.EditUILabelText("sell_ruby_num", m_CUI.SbString(m_CUI.InsertComma(shopItem.iPriceCash.ToString()), " ", pLangControl.GetText(10008566)));

        m_CUI.EditUILabelText("buy_action_point_num", m_CUI.InsertComma(shopItem.iItemCount.ToString()));
        m_CUI.EditUILabelText("txt_popup_buy_action_point_contents", shopItem.iExplainCode);
        // Remaining/total label: total = btDailyLimit + btExchangeRubyToLifeCount + iEventCount,
        // and remaining = total - btRubyToLifeCount. Example: limit 3, 1 exchange, event bonus 2
        // and 4 buys gives 2 of 6. Each exchange therefore allows one more regular buy for the
        // day.
        m_CUI.EditUILabelText("txt_popup_buy_action_point_max", m_CUI.SbString("(", pLangControl.GetText(20000610), " ", shopItem.btDailyLimit + pInfo.btExchangeRubyToLifeCount + iEventCount - pInfo.btRubyToLifeCount, "/", shopItem.btDailyLimit + pInfo.btExchangeRubyToLifeCount + iEventCount, pLangControl.GetText(20000611), ")"));
        // The buy button targets this component rather than m_CUI, so EH_btn_Buy handles the
        // click, with the item index as its data.
        m_CUI.EditButtonLinkScript("Btt_popup_buy_action_point", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_popup_buy_action_point", "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_popup_buy_action_point", shopItem.iIndex, UIButtonMessage.Trigger.OnClick);
        // Enabled while buys are below the same total used in the label. EH_btn_Buy repeats this
        // test before charging.
        m_CUI.SetUIButtonEnabled("Btt_popup_buy_action_point", pInfo.btRubyToLifeCount < shopItem.btDailyLimit + pInfo.btExchangeRubyToLifeCount + iEventCount);

        // From here shopItem holds item 901, the exchange offer; the item 701 values above are
        // already written.
        shopItem = pControl.GetShopItemInfo(901);
        if (shopItem.iIndex != 901)
            return;

        m_CUI.EditButtonLinkScript("Btt_popup_buy_action_point_add", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_popup_buy_action_point_add", "EH_btn_BuyExChange", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_popup_buy_action_point_add", shopItem.iIndex, UIButtonMessage.Trigger.OnClick);
        // The exchange price grows linearly with exchanges already made: base × (count + 1). With
        // a base of 50, the first exchange costs 50, the second 100 and the third 150.
        // EH_btn_BuyExChange and EH_btn_BuyExchangeOK use the same formula, so all three must
        // change together.
        int iPrice = shopItem.iPriceCash + (shopItem.iPriceCash * pInfo.btExchangeRubyToLifeCount);

        m_CUI.EditUILabelText("point_ruby_num", m_CUI.InsertComma(iPrice.ToString()));
        // The exchange button is hidden, not just disabled, once exchanges reach item 901's own
        // daily limit.
        m_CUI.ActiveUI("Btt_popup_buy_action_point_add", pInfo.btExchangeRubyToLifeCount < shopItem.btDailyLimit, false);
       
    }

    /// <summary>
    /// Handles the regular buy click. It reads the item index stored as click data, re-checks the
    /// daily cap and the cash balance, then charges, grants and records the buy. It returns without
    /// any change when the button has no data, the item lookup gives iIndex 0, or the cap is
    /// reached.
    /// </summary>
    void EH_btn_Buy(object data)
    {
        // data is the pressed button's GameObject. Its name is the key for the data that SetUIData
        // stored in InitScroll.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl pControl;
        pControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem shopItem = pControl.GetShopItemInfo(iIndex);
        if (shopItem.iIndex == 0)
            return;

        // 이벤트
        CDailyControl pDailyControl;
        // The event bonus is recomputed here instead of reusing the value from InitScroll, so the
        // cap reflects the event state at the moment of the click.
        pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        bool bSpecial = pDailyControl.CheckSpecialEvent(e_EventSpecial.buylifecount);
        int iEventCount = 0;
        if ( bSpecial )
        {
            int iIndexa = pDailyControl.GetSpecialEventIndex(e_EventSpecial.buylifecount);
            iEventCount = Mathf.FloorToInt(pDailyControl.dicSpecialEvent[iIndexa][0].fValue);
        }
       
        cShopSaveInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // Same cap as the label in InitScroll: buys made must stay below limit + exchanges + event
        // bonus.
        if (pInfo.btRubyToLifeCount >= shopItem.btDailyLimit + pInfo.btExchangeRubyToLifeCount + iEventCount)
            return;

        // Too little cash opens the shared need-cash popup and stops before anything is changed.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < shopItem.iPriceCash)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // Cash is deducted, the item added and the buy counted before InitScroll runs. That order
        // lets the refreshed panel already show the new remaining count and button state.
        CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= shopItem.iPriceCash;
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(shopItem.iItemIndex, shopItem.iItemCount);
        pInfo.btRubyToLifeCount++;
        
        // The item index and count are added at matching positions of the two lists before
        // GachaEffectInvoke plays the reward effect.
        m_CUI.m_lstGachaIndex.Add(shopItem.iItemIndex);
        m_CUI.m_lstGachaCount.Add(shopItem.iItemCount);
        m_CUI.GachaEffectInvoke();

        InitScroll();

        // Quest progress is reported twice: one buyItem action for this shop index, and useRuby
        // with the cash spent.
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iIndex);
                                                                                                                
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, shopItem.iPriceCash);
        // The file is saved only after the cash, item and counter changes above.
        CSingleton<CFileControl>.Instance.SaveFile();

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        // The analytics event is keyed by the granted item index.
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItem.iItemIndex.ToString(), string.Empty, 1);

    }

    /// <summary>
    /// Opens a confirmation popup for the exchange offer instead of buying at once. The popup is
    /// added with the "_item" suffix, so every child name below is the base name plus "_item", and
    /// EH_btn_BuyExchangeOK must use the same suffix to remove it. The price shown is the rising
    /// price for the current count; the charge happens only in EH_btn_BuyExchangeOK.
    /// </summary>
    void EH_btn_BuyExChange(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick); ;

        CShopControl pControl;
        pControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem shopItem = pControl.GetShopItemInfo(iIndex);
        if (shopItem.iIndex == 0)
            return;

        cShopSaveInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        int iPrice = shopItem.iPriceCash + (shopItem.iPriceCash * pInfo.btExchangeRubyToLifeCount);

        CLanguageControl pLangControl;
        pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        GameObject objPopup = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
        string strSupplant = "_item";
        m_CUI.AddDynamicUI(objPopup.transform, "Anchor", strSupplant);
        m_CUI.AddPopupUI(objPopup.name, CChildUI.EChildID.none);
        // Confirm goes to EH_btn_BuyExchangeOK on this component with the shop index as data;
        // close goes to RemovePopupUI on m_CUI.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strSupplant), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strSupplant), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strSupplant), shopItem.iIndex, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strSupplant), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strSupplant), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num",strSupplant), m_CUI.InsertComma(iPrice.ToString()));
        // The event-sale text is always hidden for this offer.
        m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", strSupplant), false, false);

        CAdvanceControl pAC = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);;
        // The item type decides which of the six slot sprites is visible. The group type matches
        // none of them here and gets its slot later through an atlas lookup.
        CItem.e_Type eType = pItemControl.GetItemType(shopItem.iItemIndex);
        int nItemCode = shopItem.iItemIndex;
        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strSupplant), eType == CItem.e_Type.rune, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strSupplant), eType == CItem.e_Type.material, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strSupplant), eType == CItem.e_Type.etc, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strSupplant), eType == CItem.e_Type.part, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strSupplant), eType == CItem.e_Type.relic, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strSupplant), eType == CItem.e_Type.character, false);

        // The grade sprite is shown only for runes. The base status label shows for type value 0
        // and for relics, and the etc case below may switch it on for group 12.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strSupplant), eType == CItem.e_Type.rune, false);
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strSupplant), eType == 0 || eType == CItem.e_Type.relic, false);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strSupplant), m_CUI.SbString("x", shopItem.iItemCount));

        // The currency icon follows the price type; a price type without a case keeps the prefab's
        // sprite.
        switch (shopItem.ePriceType)
        {
            case e_PriceType.gold:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSupplant), "image_cash");
                break;
            case e_PriceType.cash:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSupplant), "cash02");
                break;
            case e_PriceType.honer:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSupplant), "stone_coin_1");
                break;
            case e_PriceType.winner:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSupplant), "stone_coin_0");
                break;
            case e_PriceType.challenge:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strSupplant), "stone_coin_3");
                break;
        }

        // Pressing and releasing the item element show and hide the detail view through m_CUI, and
        // each trigger carries the item code.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strSupplant), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strSupplant), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strSupplant), nItemCode, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strSupplant), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strSupplant), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strSupplant), nItemCode, UIButtonMessage.Trigger.OnRelease);

        // Fills the icon, name, explanation, type text and rarity color from the info record for
        // the item's type. Any other type leaves these fields as the prefab had them.
        switch (eType)
        {
            case CItem.e_Type.rune:
                stRuneInfo rInfo;
                rInfo = pItemControl.GetRuneInfo(nItemCode);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strSupplant), rInfo.strIcon);
                // The rarity sprite name is "rarity_" plus the grade's byte value; for example,
                // grade 2 gives "rarity_2".
                m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strSupplant), m_CUI.SbString("rarity_", (byte)rInfo.eGrade));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), rInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), rInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), rInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor((byte)rInfo.eGrade));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strSupplant), m_CUI.strRuneOption(null, rInfo));
                break;
            case CItem.e_Type.material:
                stMaterialInfo mInfo;
                mInfo = pItemControl.GetMaterialInfo(nItemCode);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strSupplant), mInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), mInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), mInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), mInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor(mInfo.btGrade));
                break;
            case CItem.e_Type.etc:
                stEtcInfo eInfo;
                eInfo = pItemControl.GetEtcInfo(nItemCode);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strSupplant), eInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), eInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), eInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), eInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor(eInfo.btGrade));

                // 스킬 포인트
                if (eInfo.btGroup == 12)
                {
                    // For group 12, the label shows the floored fEtcValue after " +".
                    m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strSupplant), true, false);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strSupplant), m_CUI.SbString(pLangControl.GetText(10000003), " +", Mathf.FloorToInt(eInfo.fEtcValue)));
                    
                }
                break;
            case CItem.e_Type.part:
                stPartInfo partInfo;
                partInfo = pItemControl.GetPartInfo(nItemCode);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strSupplant), partInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), partInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), partInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), partInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor(partInfo.btGrade));
                break;
            case CItem.e_Type.relic:
                stRelicInfo reInfo;
                reInfo = pItemControl.GetRelicInfo(nItemCode);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strSupplant), reInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), reInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), reInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), reInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor(reInfo.btGrade));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strSupplant), m_CUI.strRelricOption(reInfo));
                break;
            case CItem.e_Type.character:
                stItemChaInfo chInfo;
                chInfo = pItemControl.GetItemChaInfo(nItemCode);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strSupplant), chInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), chInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), chInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), chInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor(chInfo.btGrade));
                break;
            case CItem.e_Type.group:
                stGroupInfo gInfo = pItemControl.GetGroupInfo(nItemCode);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strSupplant), pAC.GetMasteryColor(gInfo.btGrade));
                // A group item has no slot of its own. Its icon is tried against each slot's atlas
                // in the order rune, material, etc, part, relic, character, and the first slot
                // whose atlas has the sprite is shown. If none has it, no slot is made visible.
                if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", strSupplant), gInfo.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strSupplant), true, false);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strSupplant), gInfo.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", strSupplant), gInfo.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strSupplant), true, false);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strSupplant), gInfo.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", strSupplant), gInfo.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strSupplant), true, false);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strSupplant), gInfo.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", strSupplant), gInfo.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strSupplant), true, false);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strSupplant), gInfo.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", strSupplant), gInfo.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strSupplant), true, false);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strSupplant), gInfo.strIcon);
                }
                else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", strSupplant), gInfo.strIcon) != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strSupplant), true, false);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strSupplant), gInfo.strIcon);
                }
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strSupplant), gInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strSupplant), gInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strSupplant), gInfo.iCodeOption);
                break;
        }
    }

    /// <summary>
    /// Confirms the exchange. The popup is removed first, so it closes even when later checks
    /// refuse the purchase. The method then re-checks the exchange count against item 901's daily
    /// limit, and the cash against a price computed from the count before the increment.
    /// </summary>
    void EH_btn_BuyExchangeOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick); ;
        string strSupplant = "_item";
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strSupplant),true);

        CShopControl pControl;
        pControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem shopItem = pControl.GetShopItemInfo(iIndex);
        if (shopItem.iIndex == 0)
            return;

        cShopSaveInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        if (pInfo.btExchangeRubyToLifeCount >= shopItem.btDailyLimit)
            return;

        // Example: a base of 50 with 2 prior exchanges costs 50 + 100 = 150; after this buy the
        // count is 3 and the next exchange costs 200.
        int iPrice = shopItem.iPriceCash + (shopItem.iPriceCash * pInfo.btExchangeRubyToLifeCount);

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iPrice)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // Deducts the price and raises the exchange count. The following InitScroll then shows a
        // higher next price and one more allowed regular buy, because the regular cap includes
        // this count.
        CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iPrice;
        pInfo.btExchangeRubyToLifeCount++;

        m_CUI.m_lstGachaIndex.Add(shopItem.iItemIndex);
        m_CUI.m_lstGachaCount.Add(shopItem.iItemCount);
        m_CUI.GachaEffectInvoke();

        InitScroll();


        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iIndex);

        // The useRuby quest receives the actual price paid, which grows with each exchange.
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPrice);
        CSingleton<CFileControl>.Instance.SaveFile();
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItem.iIndex.ToString(), string.Empty, 1);
    }
}
