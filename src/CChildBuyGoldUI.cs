/*
 * Runs the gold-purchase tab of the shop popup, opening the shared buy-point popup if it does not
 * exist yet, pointing its tab sprites, labels and buttons at the gold group, and filling in gold
 * prices and daily purchase limits. InitScroll computes the labels and button states, and the two
 * purchase paths call it again after every change so the screen matches the saved counters.
 * EH_btn_Buy buys shop item 702 directly, while EH_btn_BuyExChange opens a confirmation popup
 * whose confirm button calls EH_btn_BuyExchangeOK to buy item 902. Update calls RefreshNewMark
 * every frame, which throttles itself to refresh the ad badges.
 */
using System;
using UnityEngine;

public class CChildBuyGoldUI : CChildUI
{
	/// <summary>
	/// Unscaled-time deadline before which RefreshNewMark skips its work unless forced; it starts
	/// at zero, so the first unforced call always runs.
	/// </summary>
	float m_fNewMarkUpdateTime = 0.0f;

	/// <summary>
	/// Removes each "shop_ruby_element(Clone)" dynamic UI entry named from a dicShopCash key, then
	/// asks every other singleton screen that still exists to redraw.
	/// </summary>
	void OnDestroy()
	{
		// When the shop control lookup returns null, no elements are removed, but the display
		// resets below still happen.
		CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		if (shopControl != null)
			foreach (int index in shopControl.dicShopCash.Keys)
					m_CUI.RemoveDynamicUI(m_CUI.SbString("shop_ruby_element(Clone)", index));

		// Each singleton is checked for null first, because any of these screens may not exist
		// when this child is destroyed.
		if (CSingletonMono<CCharacterUI>.Instance != null)
			CSingletonMono<CCharacterUI>.Instance.ResetDisplay();

		if (CSingletonMono<CChildCoreUpgradeUI>.Instance != null)
			CSingletonMono<CChildCoreUpgradeUI>.Instance.ResetDisplay();

		if (CSingletonMono<CChildRankPointUI>.Instance != null)
			CSingletonMono<CChildRankPointUI>.Instance.ResetDisplay();

	}

	// Use this for initialization
	void Awake()
	{
	}

	/// <summary>
	/// Builds the popup, wires its buttons and fills every label before the first frame, and leaves
	/// the new-mark refresh for last.
	/// </summary>
	void Start()
	{
		GameObject objBuyPoint = null;
		// Instantiates the popup only when no clone exists; otherwise the existing clone is reused
		// and only its child id is switched to buyGold, so opening the tab again does not stack a
		// second popup.
		if (m_CUI.GetUI("demong_ui_buy_point_set(Clone)") == null)
		{
			// The new clone is parented under "Anchor" and registered as a popup with the buyGold
			// id, which lets the close button's RemovePopupUI find it.
			objBuyPoint = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_buy_point_set"));
			m_CUI.AddDynamicUI(objBuyPoint.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(objBuyPoint.name, EChildID.buyGold);
			if (CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store) == false)
			{

			}
		}
		else
			m_CUI.SetPopupChildID("demong_ui_buy_point_set(Clone)", EChildID.buyGold);

		// Records the gold tab as the current buy tab in the global UI state.
		CSingleton<CGlobalUI>.Instance.eBuyTab = CGlobalUI.e_BuyTab.gold;

		// Exactly one of the three buy groups is shown; the gold group is the one filled in by
		// InitScroll.
		m_CUI.ActiveUI("buy_ruby_group", false);
		m_CUI.ActiveUI("buy_action_point_group", false);
		m_CUI.ActiveUI("buy_gold_group", true);

		// The close button and all three tab buttons route to handlers on m_CUI, not this child,
		// so switching tabs is handled outside this class.
		m_CUI.EditButtonLinkScript("Btt_buy_point_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_buy_point_gold", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_buy_point_ruby", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_buy_point_action", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_point_action", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);

		m_CUI.ActiveUI("sprite_select_buy_point_ruby", false);
		m_CUI.ActiveUI("sprite_select_buy_point_gold", true);
		m_CUI.ActiveUI("sprite_select_buy_point_action", false);
		m_CUI.EditUILabelText("txt_tag", "루비 구매");

		m_CUI.ActiveUI("pet_set", false);
		m_CUI.ActiveUI("Ad_back", true);
		m_CUI.ActiveUI("seleted_tab_gacha", false);
		m_CUI.ActiveUI("seleted_tab_gold", false);
		m_CUI.ActiveUI("seleted_tab_ring", false);
		m_CUI.ActiveUI("seleted_tab_Ruby", true);
		m_CUI.ActiveUI("seleted_tab_potion", false);

		// Both balances are formatted through InsertComma; they are refreshed again only through
		// the later SetMainUI calls, not by this method.
		m_CUI.EditUILabelText("shop_gold_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));

		m_CUI.ActiveUI("shop_special_element", false);
		m_CUI.ActiveUI("shop_rune_element", false);
		m_CUI.ActiveUI("select_shop_Panel", true);

		// The ad video button passes e_AdsType.gold as its click data, so playAdsVideo on m_CUI
		// can tell which reward to give.
		m_CUI.EditButtonLinkScript("Btt_show_ADpop_menu05", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_show_ADpop_menu05", "playAdsVideo", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_show_ADpop_menu05", CUserInfo.e_AdsType.gold, UIButtonMessage.Trigger.OnClick);
        
        // The button is enabled only when LimitAdTime() is zero or negative, meaning no ad
        // cooldown is left; for example, a remaining value of 30 disables it.
        m_CUI.SetUIButtonEnabled("Btt_show_ADpop_menu05", (CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime() <= 0 ? true : false));

        CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, true);

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

		// InitScroll runs before the forced badge refresh so that all gold labels and button
		// states are set before the first badge pass.
		InitScroll();

		// Forced, so the badges are correct right away regardless of the throttle deadline.
		RefreshNewMark(true);
	}

	/// <summary>
	/// Shows or hides the three ad badges from the ad cooldown; unforced calls run at most once per
	/// 0.1 seconds of unscaled time, so pausing the game timescale does not stop them.
	/// </summary>
	public void RefreshNewMark(bool bForce = false)
	{
		// With bForce true the deadline is ignored but still pushed forward, so the next unforced
		// call waits the full 0.1 seconds.
		if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce == true)
		{
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

			CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			System.DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cShopSaveInfo sShopSaveInfo = userInfo.pShopSaveInfo;
			// When the last cleared normal map equals 1010, every visible badge is switched off
			// and the method returns before the cooldown checks.
			int iMapLastClearNormal = mapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
			// 튜토리얼 진행中
			if (iMapLastClearNormal == 1010)
			{
				if (m_CUI.GetParentActiveUI("new_mark_AD_03") == true)
					m_CUI.ActiveUI("new_mark_AD_03", false);
				if (m_CUI.GetParentActiveUI("new_mark_AD_04") == true)
					m_CUI.ActiveUI("new_mark_AD_04", false);
				if (m_CUI.GetParentActiveUI("new_mark_AD_05") == true)
					m_CUI.ActiveUI("new_mark_AD_05", false);
				return;
			}
			// A badge is only changed when GetParentActiveUI reports true for it; otherwise it
			// keeps whatever state it had.
			if (m_CUI.GetParentActiveUI("new_mark_AD_03") == true)
				m_CUI.ActiveUI("new_mark_AD_03", userInfo.LimitAdTime() <= 0);
			// This badge also needs iTodayAdsLifeCount below 5; for example, at a count of 5 it
			// stays hidden even with no cooldown.
			if (m_CUI.GetParentActiveUI("new_mark_AD_04") == true)
				m_CUI.ActiveUI("new_mark_AD_04", userInfo.LimitAdTime() <= 0 && CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount < 5);
			if (m_CUI.GetParentActiveUI("new_mark_AD_05") == true)
				m_CUI.ActiveUI("new_mark_AD_05", userInfo.LimitAdTime() <= 0);
		}
	}

	/// <summary>
	/// Returns false on every call and does nothing else.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	/// <summary>
	/// Runs every frame, but the 0.1-second throttle in RefreshNewMark keeps the badge work light.
	/// </summary>
	void Update()
	{
		RefreshNewMark(false);
	}

	/// <summary>
	/// Fills the gold-purchase and exchange widgets from shop items 702 and 902, the active special
	/// events and the saved counters; both purchase handlers call it again to refresh the screen.
	/// </summary>
	private void InitScroll()
	{
		CLanguageControl languageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		// When the returned entry's iIndex is not 702, the method stops before any label or button
		// is touched, and the exchange section is skipped as well.
		stShopItem shopItemInfo = shopControl.GetShopItemInfo(702);
		if (shopItemInfo.iIndex != 702) return;

		CDailyControl dailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// iTemp holds the extra daily purchases granted by the buygoldcount event, floored from
		// the event's first entry value; without the event it stays 0, and EH_btn_Buy repeats the
		// same calculation to check its limit.
		bool bIsContains = dailyControl.CheckSpecialEvent(e_EventSpecial.buygoldcount);
		int iTemp = 0, iBuyPlus = 0;
		if (bIsContains == true)
		{
			iBuyPlus = dailyControl.GetSpecialEventIndex(e_EventSpecial.buygoldcount, 0);
			// Only entry [0] of the event's list is read, and FloorToInt truncates, so a value of
			// 2.9 grants 2 extra purchases.
			iTemp = Mathf.FloorToInt(dailyControl.dicSpecialEvent[iBuyPlus][0].fValue);
			m_CUI.ActiveUI("event_buy_gold", true);
			string strBuyPlus = languageControl.GetText(dailyControl.dicSpecialEvent[iBuyPlus][0].iCodeSub).Replace("[value]", iTemp.ToString());
			m_CUI.EditUILabelText("event_gold_text", strBuyPlus);
		}
		else
			m_CUI.ActiveUI("event_buy_gold", false);

		//---- 광고 확률 증가 
		bIsContains = dailyControl.CheckSpecialEvent(e_EventSpecial.adgoldplus);
		// The ad gold event only changes a label here; the looked-up value is shown after " +" and
		// is not used in any calculation in this class.
		int iAdAddPercent = 0;
		if (bIsContains == true)
		{
			m_CUI.ActiveUI("event_ad_gold", true);
			iAdAddPercent = dailyControl.GetSpecialEventIndex(e_EventSpecial.adgoldplus, 0);
			m_CUI.EditUILabelText("event_adgold_text", m_CUI.SbString(languageControl.GetText(20001313), " +", m_CUI.InsertComma(Mathf.FloorToInt(dailyControl.dicSpecialEvent[iAdAddPercent][0].fValue).ToString())));
		}
		else
			m_CUI.ActiveUI("event_ad_gold", false);

		// The saved counters read here are the ones both purchase handlers increment, so calling
		// InitScroll after a purchase shows the new remaining count.
		cShopSaveInfo sShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		m_CUI.EditUILabelText("exchange_ruby_num",
			m_CUI.SbString(m_CUI.InsertComma(shopItemInfo.iPriceCash.ToString()), " ", languageControl.GetText(10008566)));
		m_CUI.EditUILabelText("buy_Gold_num",
			m_CUI.SbString(m_CUI.InsertComma(shopItemInfo.iItemCount.ToString()), " ", languageControl.GetText(10006050)));
		m_CUI.EditUILabelText("txt_popup_buy_gold_contents",
			shopItemInfo.iExplainCode);
		// Shows remaining/total, where total is the event bonus plus the daily limit plus the
		// exchanges made today; for example, with a bonus of 2, a limit of 3 and 1 exchange the
		// total is 6, and after 4 purchases the label reads 2/6.
		m_CUI.EditUILabelText("txt_popup_buy_gold_max",
			m_CUI.SbString("(", languageControl.GetText(20000610), " ", iTemp + shopItemInfo.btDailyLimit + sShopSaveInfo.btExchangeRubyToGoldCount - sShopSaveInfo.btRubyToGoldCount, "/",
			iTemp + shopItemInfo.btDailyLimit + sShopSaveInfo.btExchangeRubyToGoldCount, languageControl.GetText(20000611), ")"));
		// Unlike the tab buttons, this one routes to this child, and the item index stored as
		// click data tells EH_btn_Buy which item to buy.
		m_CUI.EditButtonLinkScript("Btt_popup_buy_gold", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_popup_buy_gold", "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_popup_buy_gold", shopItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		// The same comparison EH_btn_Buy checks; with the 4 of 6 example above the button stays
		// enabled, and at 6 of 6 it is disabled.
		m_CUI.SetUIButtonEnabled("Btt_popup_buy_gold", sShopSaveInfo.btRubyToGoldCount < iTemp + shopItemInfo.btDailyLimit + sShopSaveInfo.btExchangeRubyToGoldCount);

		// When item 902 is not found, the exchange button keeps whatever link and visibility it
		// already had.
		shopItemInfo = shopControl.GetShopItemInfo(902);
		if (shopItemInfo.iIndex != 902) return;

		m_CUI.EditButtonLinkScript("Btt_popup_buy_gold_add", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_popup_buy_gold_add", "EH_btn_BuyExChange", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_popup_buy_gold_add", shopItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		// The exchange price grows linearly with the exchanges already made today: price × (1 +
		// count), so a base of 100 with 2 exchanges shows 300, and EH_btn_BuyExChange and
		// EH_btn_BuyExchangeOK use the same formula.
		int iPrice = shopItemInfo.iPriceCash + (shopItemInfo.iPriceCash * sShopSaveInfo.btExchangeRubyToGoldCount);
		m_CUI.EditUILabelText("gold_ruby_num", m_CUI.InsertComma(iPrice.ToString()));
		// The exchange button is hidden, not just disabled, once today's exchange count reaches
		// the item's daily limit.
		m_CUI.ActiveUI("Btt_popup_buy_gold_add", sShopSaveInfo.btExchangeRubyToGoldCount < shopItemInfo.btDailyLimit);
	}

	/// <summary>
	/// Click handler for the direct gold purchase; data is the clicked GameObject, and its stored
	/// click data holds the shop item index.
	/// </summary>
	void EH_btn_Buy(object data)
	{
		// Clicks that carry no stored data are ignored before the cast to int.
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = shopControl.GetShopItemInfo(iIndex);
		// A returned iIndex of 0 is treated as an unknown item, and nothing is charged.
		if (shopItemInfo.iIndex == 0) return;

		CDailyControl dailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// Rebuilds the event bonus exactly as InitScroll does; if the two calculations drift
		// apart, the button state and this limit check will disagree.
		bool bIsContains = dailyControl.CheckSpecialEvent(e_EventSpecial.buygoldcount);
		int iTemp = 0, iBuyPlus = 0;
		if (bIsContains == true)
		{
			iBuyPlus = dailyControl.GetSpecialEventIndex(e_EventSpecial.buygoldcount, 0);
			iTemp = Mathf.FloorToInt(dailyControl.dicSpecialEvent[iBuyPlus][0].fValue);
		}

		cShopSaveInfo sShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// Limit check that InitScroll's button state mirrors: purchases so far must be below bonus
		// + daily limit + exchanges made today.
		if (sShopSaveInfo.btRubyToGoldCount >= iTemp + shopItemInfo.btDailyLimit + sShopSaveInfo.btExchangeRubyToGoldCount) return;
		// Not enough rubies opens the need-cash popup, and no counters change.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < shopItemInfo.iPriceCash)
		{
			m_CUI.OpenNeedCashPopup();
			return;
		}

		// Rubies are deducted, the item is granted, and the counter is raised locally; the state
		// is saved to file further down.
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= shopItemInfo.iPriceCash;
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(shopItemInfo.iItemIndex, shopItemInfo.iItemCount);
		sShopSaveInfo.btRubyToGoldCount++;

		// The reward is queued on m_CUI's gacha lists before GachaEffectInvoke plays it.
		m_CUI.m_lstGachaIndex.Add(shopItemInfo.iItemIndex);
		m_CUI.m_lstGachaCount.Add(shopItemInfo.iItemCount);
		m_CUI.GachaEffectInvoke();

		// Redraws the labels and buttons from the updated counter, which may disable the purchase
		// button.
		InitScroll();

		// Reports one purchase of this shop index and the rubies spent, in that order.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iIndex);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, shopItemInfo.iPriceCash);

		// Saves only after every change above has been applied, so the file holds the new balance
		// and counter.
		CSingleton<CFileControl>.Instance.SaveFile();

		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iItemIndex.ToString(), string.Empty, 1);
	}

	/// <summary>
	/// Opens a confirmation popup for the exchange item; no rubies or counters change until
	/// EH_btn_BuyExchangeOK runs.
	/// </summary>
	void EH_btn_BuyExChange(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = shopControl.GetShopItemInfo(iIndex);
		if (shopItemInfo.iIndex == 0) return;

		cShopSaveInfo sShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		// Same linear price as InitScroll, computed from the current exchange count, so the popup
		// shows the price the confirm step will charge.
		int iTicketPrice = shopItemInfo.iPriceCash + (shopItemInfo.iPriceCash * sShopSaveInfo.btExchangeRubyToGoldCount);

		CLanguageControl languageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Every widget in the popup is addressed by its base name plus the "_item" suffix passed
		// to AddDynamicUI, so each SbString name here must use the same suffix.
		GameObject myPrefab = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		string strExtendName = "_item";
		m_CUI.AddDynamicUI(myPrefab.transform, "Anchor", strExtendName);
		m_CUI.AddPopupUI(myPrefab.name, EChildID.none);

		// The confirm button carries the shop index, not the item index, because
		// EH_btn_BuyExchangeOK looks up the shop entry again.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strExtendName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strExtendName), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strExtendName), shopItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);

		// Closing goes to m_CUI.RemovePopupUI and leaves all counters as they were.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strExtendName), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strExtendName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strExtendName), m_CUI.InsertComma(iTicketPrice.ToString()));

		m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", strExtendName), false);

		CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		CItem.e_Type eItemType = itemControl.GetItemType(shopItemInfo.iItemIndex);
		int iItemIndex = shopItemInfo.iItemIndex;

		// Exactly one slot sprite is shown for the six listed types; a group item leaves all six
		// hidden here, and the group case below picks one.
		m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strExtendName), eItemType == CItem.e_Type.rune);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strExtendName), eItemType == CItem.e_Type.material);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strExtendName), eItemType == CItem.e_Type.etc);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strExtendName), eItemType == CItem.e_Type.part);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strExtendName), eItemType == CItem.e_Type.relic);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strExtendName), eItemType == CItem.e_Type.character);

		// The status line starts visible for rune and relic items, and the etc case can turn it on
		// later.
		m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strExtendName), eItemType == CItem.e_Type.rune);
		m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strExtendName), eItemType == CItem.e_Type.rune || eItemType == CItem.e_Type.relic);

		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strExtendName), m_CUI.SbString("x", shopItemInfo.iItemCount));

		// Picks the currency icon from the price type; any other type leaves the prefab's default
		// sprite.
		switch (shopItemInfo.ePriceType)
		{
			case e_PriceType.gold:
				m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strExtendName), "image_cash");
				break;
			case e_PriceType.cash:
				m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strExtendName), "cash02");
				break;
			case e_PriceType.honer:
				m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strExtendName), "stone_coin_1");
				break;
			case e_PriceType.winner:
				m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strExtendName), "stone_coin_0");
				break;
			case e_PriceType.challenge:
				m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strExtendName), "stone_coin_3");
				break;
			default:
				break;
		}

		// Press and release on the item slot both carry the item index and go to m_CUI's
		// item-detail handlers.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strExtendName), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strExtendName), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strExtendName), iItemIndex, UIButtonMessage.Trigger.OnPress);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strExtendName), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strExtendName), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strExtendName), iItemIndex, UIButtonMessage.Trigger.OnRelease);

		// Fills the icon, name, description, option text and rarity color from the type's info
		// record; each type reads a different info record.
		switch (eItemType)
		{
			case CItem.e_Type.rune:
				stRuneInfo runeInfo = itemControl.GetRuneInfo(iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strExtendName), runeInfo.strIcon);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strExtendName), m_CUI.SbString("rarity_", (byte)runeInfo.eGrade));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), runeInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), runeInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), runeInfo.iCodeOption);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor((byte)runeInfo.eGrade));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strExtendName), m_CUI.strRuneOption(null, runeInfo));
				break;
			case CItem.e_Type.material:
				stMaterialInfo materialInfo = itemControl.GetMaterialInfo(iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strExtendName), materialInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), materialInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), materialInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), materialInfo.iCodeOption);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor(materialInfo.btGrade));
				break;
			case CItem.e_Type.etc:
				stEtcInfo etcInfo = itemControl.GetEtcInfo(iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strExtendName), etcInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), etcInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), etcInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), etcInfo.iCodeOption);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor(etcInfo.btGrade));
				// Only etc items in group 12 show a status line, built from text 10000003 and the
				// floored fEtcValue.
				if (etcInfo.btGroup == 12)
				{
					m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strExtendName), true);
					m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strExtendName), m_CUI.SbString(languageControl.GetText(10000003), " +", Mathf.FloorToInt(etcInfo.fEtcValue)));
				}
				break;
			case CItem.e_Type.part:
				stPartInfo partInfo = itemControl.GetPartInfo(iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strExtendName), partInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), partInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), partInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), partInfo.iCodeOption);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor(partInfo.btGrade));
				break;
			case CItem.e_Type.relic:
				stRelicInfo relicInfo = itemControl.GetRelicInfo(iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strExtendName), relicInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), relicInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), relicInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), relicInfo.iCodeOption);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor(relicInfo.btGrade));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strExtendName), m_CUI.strRelricOption(relicInfo));
				break;
			case CItem.e_Type.character:
				stItemChaInfo itemChaInfo = itemControl.GetItemChaInfo(iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strExtendName), itemChaInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), itemChaInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), itemChaInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), itemChaInfo.iCodeOption);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor(itemChaInfo.btGrade));
				break;
			// Tries each slot's atlas in a fixed order, rune first and character last, and turns
			// on the first slot that contains the group icon; if none has it, no slot sprite is
			// shown.
			case CItem.e_Type.group:
				stGroupInfo groupInfo = itemControl.GetGroupInfo(iItemIndex);
				m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strExtendName), advanceControl.GetMasteryColor(groupInfo.btGrade));
				if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", strExtendName), groupInfo.strIcon) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strExtendName), true);
					m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strExtendName), groupInfo.strIcon);
				}
				else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", strExtendName), groupInfo.strIcon) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strExtendName), true);
					m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strExtendName), groupInfo.strIcon);
				}
				else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", strExtendName), groupInfo.strIcon) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strExtendName), true);
					m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strExtendName), groupInfo.strIcon);
				}
				else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", strExtendName), groupInfo.strIcon) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strExtendName), true);
					m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strExtendName), groupInfo.strIcon);
				}
				else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", strExtendName), groupInfo.strIcon) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strExtendName), true);
					m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strExtendName), groupInfo.strIcon);
				}
				else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", strExtendName), groupInfo.strIcon) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strExtendName), true);
					m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strExtendName), groupInfo.strIcon);
				}
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strExtendName), groupInfo.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strExtendName), groupInfo.iCodeExplain);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strExtendName), groupInfo.iCodeOption);
				break;
		}
	}

	/// <summary>
	/// Confirm handler for the exchange; it closes the popup first and then checks the limit and
	/// the balance.
	/// </summary>
	void EH_btn_BuyExchangeOK(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		string strExtendName = "_item";
		// The popup is removed before any check, so it closes even when the item is missing, the
		// limit is reached or rubies are short.
		m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strExtendName), true);
		
		CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = shopControl.GetShopItemInfo(iIndex);
		if (shopItemInfo.iIndex == 0) return;

		cShopSaveInfo sShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// The exchange is refused once today's count reaches the item's daily limit, the same
		// condition that hides the button in InitScroll.
		if (sShopSaveInfo.btExchangeRubyToGoldCount >= shopItemInfo.btDailyLimit) return;

		// The price is recomputed from the current counter, not taken from the popup label, so the
		// charge always matches the count at confirm time.
		int iTicketPrice = shopItemInfo.iPriceCash + (shopItemInfo.iPriceCash * sShopSaveInfo.btExchangeRubyToGoldCount);
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iTicketPrice)
		{
			m_CUI.OpenNeedCashPopup();
			return;
		}

		// Raising btExchangeRubyToGoldCount makes the next exchange more expensive and also adds
		// one to the direct gold purchase limit used by InitScroll and EH_btn_Buy.
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iTicketPrice;
		sShopSaveInfo.btExchangeRubyToGoldCount++;

		// Queues the exchange item for the gacha effect, the same way EH_btn_Buy does.
		m_CUI.m_lstGachaIndex.Add(shopItemInfo.iItemIndex);
		m_CUI.m_lstGachaCount.Add(shopItemInfo.iItemCount);
		m_CUI.GachaEffectInvoke();

		// Redraws the price, the remaining-count labels and both button states from the new
		// counter before the quest, save and tracking steps.
		InitScroll();

		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iIndex);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iTicketPrice);

		CSingleton<CFileControl>.Instance.SaveFile();

		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iIndex.ToString(), string.Empty, 1);
	}
}
