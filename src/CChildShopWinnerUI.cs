/*
 * Runs one tab of a shared shop panel whose slots are priced in item 400006. Start creates or
 * reuses the panel, rewires its buttons and calls InitScroll. InitScroll builds or reloads the
 * tab's item list from the saved shop data under key 3 and fills the slot widgets named by each
 * entry's btSlot. A slot click opens a buy popup, whose OK handler spends the item, marks the slot
 * as bought for the current tab key and redraws through InitScroll. The reset button leads through
 * a cash confirmation popup to EH_btn_reset_shop, which regenerates the list and clears the bought
 * records. Update throttles the new-mark badges and rewrites the reset countdown every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class CChildShopWinnerUI : CChildUI
{
	/// <summary>
	/// Unscaled time before which RefreshNewMark skips its work unless forced. It starts at 0, and
	/// Start forces the first refresh anyway.
	/// </summary>
	private float m_fNewMarkUpdateTime;

	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Opens this tab on the shared shop panel. It sets the highlight, prices and event badges for
	/// this tab, then fills the slots and badges. The panel may already exist from another tab, so
	/// every binding here is written again on each open.
	/// </summary>
	private void Start()
	{
		// Unity appends "(Clone)" to instantiated objects, so this lookup finds a panel made by
		// this line on an earlier open. If none exists, the prefab is created and registered as a
		// popup. If it exists, only its popup child ID is switched to this tab.
		if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
		{
			GameObject pPanel = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			m_CUI.AddDynamicUI(pPanel.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(pPanel.name, CChildUI.EChildID.shopWinner);
			// Runs only when the panel is newly created, not when an existing panel is reused.
			CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store);
		}
		else
		{
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", CChildUI.EChildID.shopWinner);
		}
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.winner;
		// Close and tab buttons are routed to handlers on m_CUI. Only the reset button, further
		// down, is routed to this component, because its handler is defined here.
		m_CUI.EditButtonLinkScript("Btt_close_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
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
		m_CUI.EditButtonLinkScript("Btt_event_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_event_shop_set", "EH_btn_GoEventCloseShop", UIButtonMessage.Trigger.OnClick);
		// Exactly one selected-tab highlight stays active, the one for this tab.
		m_CUI.ActiveUI("seleted_tab_gacha", false);
		m_CUI.ActiveUI("seleted_tab_gold", false);
		m_CUI.ActiveUI("seleted_tab_Ruby", false);
		m_CUI.ActiveUI("seleted_tab_honor", false);
		m_CUI.ActiveUI("seleted_tab_winner", true);
		m_CUI.ActiveUI("seleted_tab_challenge", false);
		m_CUI.ActiveUI("shop_gacha_set", false);
		m_CUI.ActiveUI("shop_item_set", true);
		// Slot numbers 1 through 8 each carry one price sprite per currency. Only the winner
		// sprite is left visible, so the shared slots show this tab's currency.
		for (int i = 1; i < 9; i++)
		{
			m_CUI.ActiveUI(m_CUI.SbString("sprite_price_gold0", i), false);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_price_ruby0", i), false);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_price_honer0", i), false);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_price_winner0", i), true);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_price_challenge0", i), false);
		}
		// The reset button is enabled again here because the shared panel may hold the state left
		// by another tab.
		m_CUI.SetUIButtonEnabled("Btt_reset_shop_set");
		m_CUI.EditButtonLinkScript("Btt_reset_shop_set", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_reset_shop_set", "EH_btn_reset_check", UIButtonMessage.Trigger.OnClick);
		// The sum 705 is stored as the button's data. EH_btn_reset_check reads it back as the shop
		// item index passed to GetShopItemInfo.
		m_CUI.SetUIData("Btt_reset_shop_set", 4 + 701);
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		m_CUI.ActiveUI("Label_tab_gacha_event", false);
		// Each tab's event badge appears when GetSpecialEventIndex for shopsale with that tab's
		// number is above 0, and the gacha badge is always hidden. Number 4 is the one InitScroll
		// and the buy handlers use for this tab's sale value.
		m_CUI.ActiveUI("Label_tab_gold_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 1) > 0);
		m_CUI.ActiveUI("Label_tab_ruby_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 2) > 0);
		m_CUI.ActiveUI("Label_tab_honor_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 3) > 0);
		m_CUI.ActiveUI("Label_tab_winner_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 4) > 0);
		m_CUI.ActiveUI("Label_tab_challenge_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 5) > 0);
		// InitScroll runs first so the slots are filled before the forced badge refresh.
		InitScroll();
		RefreshNewMark(true);
	}

	/// <summary>
	/// Shows or hides the gacha, gold and cash new-mark badges from the saved free-gacha state, the
	/// server time and tutorial progress. A badge is touched only while GetParentActiveUI reports
	/// true for it. Update calls this every frame, and bForce bypasses the throttle.
	/// </summary>
	public void RefreshNewMark(bool bForce = false)
	{
		// Throttle: after a run, the next one waits 0.1 s of unscaled time, which keeps running
		// when the time scale is 0. A forced call always runs and also restarts the wait.
		if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
		{
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
			CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
			int lastClearMapInfo = cMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
			// When the last cleared normal map reports 1010, all three badges are hidden whatever
			// the free-gacha state.
			if (lastClearMapInfo == 1010)
			{
				if (m_CUI.GetParentActiveUI("new_mark_shop_gacha"))
				{
					m_CUI.ActiveUI("new_mark_shop_gacha", false);
				}
				if (m_CUI.GetParentActiveUI("new_mark_shop_gold"))
				{
					m_CUI.ActiveUI("new_mark_shop_gold", false);
				}
				if (m_CUI.GetParentActiveUI("new_mark_shop_cash"))
				{
					m_CUI.ActiveUI("new_mark_shop_cash", false);
				}
			}
			else
			{
				CTutorialControl cTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
				// A pending tutorial step 20006 keeps the gacha badge visible even with no free
				// gacha left.
				bool bTutorialPending = cTutorialControl.CheckTutorialOrder(20006);
				if (m_CUI.GetParentActiveUI("new_mark_shop_gacha"))
				{
					// By De Morgan's law the gacha badge shows when a free gold gacha is ready
					// (count above 0 and its time reached), a free ruby gacha remains, or the
					// tutorial is pending. For example, a gold count of 1 with a due time already
					// passed shows it.
					if ((pShopSaveInfo.btFreeGachaGold <= 0 || DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, serverTime) > 0) && pShopSaveInfo.btFreeGachaRuby <= 0 && !bTutorialPending)
					{
						m_CUI.ActiveUI("new_mark_shop_gacha", false);
					}
					else
					{
						m_CUI.ActiveUI("new_mark_shop_gacha", true);
					}
				}
				if (m_CUI.GetParentActiveUI("new_mark_shop_gold"))
				{
					// Ready means a count above 0 and a due time at or before the server time. A
					// count of 1 whose due time is still ahead leaves the gold badge off.
					if (pShopSaveInfo.btFreeGachaGold > 0 && DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, serverTime) <= 0)
					{
						m_CUI.ActiveUI("new_mark_shop_gold", true);
					}
					else
					{
						m_CUI.ActiveUI("new_mark_shop_gold", false);
					}
				}
				if (m_CUI.GetParentActiveUI("new_mark_shop_cash"))
				{
					if (pShopSaveInfo.btFreeGachaRuby > 0)
					{
						m_CUI.ActiveUI("new_mark_shop_cash", true);
					}
					else
					{
						m_CUI.ActiveUI("new_mark_shop_cash", false);
					}
				}
			}
		}
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>
	/// Called every frame: refreshes the badges through the throttled path, then rewrites the reset
	/// countdown label.
	/// </summary>
	private void Update()
	{
		RefreshNewMark();
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		long shopTabKey = cShopControl.GetShopTabKey();
		// Only a key whose decimal form has exactly 10 digits is parsed. Any other key, such as 0,
		// leaves the label as it is.
		if (shopTabKey.ToString().Length != 10)
		{
			return;
		}
		// The key's digits are read as year, month, day and hour. The null provider makes
		// ParseExact use the current culture, which does not change how these digits are read.
		DateTime dateTime = DateTime.ParseExact(shopTabKey.ToString(), "yyyyMMddHH", null);
		// The countdown ends 3 hours after the hour in the key. A key ending in hour 21 counts
		// down to hour 00 of the next day, as AddHours rolls over the date.
		dateTime = dateTime.AddHours(3.0);
		TimeSpan ts = dateTime - CSingletonMono<CWebManager>.newInstance.GetServerTime();
		string strTimeLeft = m_CUI.TimeSpanToString(ts);
		m_CUI.EditUILabelText("txt_reset", m_CUI.SbString("RESET (", strTimeLeft, ")"));
	}

	/// <summary>
	/// Refreshes the currency labels and the item-detail bindings, then picks this tab's item list
	/// and draws each slot. The list is taken from saved data, or generated when the tab key
	/// changed or nothing was saved yet. Called from Start, after a purchase and after a reset, so
	/// it must tolerate being run repeatedly.
	/// </summary>
	public void InitScroll()
	{
		int iHonorCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
		int iWinnerCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
		int iChallengeCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);
		m_CUI.EditUILabelText("txt_gold_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("txt_ruby_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		m_CUI.EditUILabelText("txt_honer_shop", m_CUI.InsertComma(iHonorCount.ToString()));
		m_CUI.EditUILabelText("txt_winner_shop", m_CUI.InsertComma(iWinnerCount.ToString()));
		m_CUI.EditUILabelText("txt_challenge_shop", m_CUI.InsertComma(iChallengeCount.ToString()));
		// Each currency icon gets press and release handlers on m_CUI. The press carries an index
		// that EH_btn_PressItemDetail receives: 899998 and 899999 for gold and ruby, and the same
		// item indices used for the counts above for the other three.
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
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		long shopTabKey = cShopControl.GetShopTabKey();
		List<stShopTab> lstShopTab = new List<stShopTab>();
		// Key 3 is this tab's entry in the three saved dictionaries, dicShopResetTime, dicShopTab
		// and dicShopResetcount. EH_btn_reset_shop uses the same key.
		byte key = 3;
		bool bSaveNeeded = false;
		if (!pShopSaveInfo.dicShopResetTime.ContainsKey(key))
		{
			pShopSaveInfo.dicShopResetTime.Add(key, shopTabKey);
			bSaveNeeded = true;
		}
		// A missing tab list is saved as an empty list, so the Count == 0 test below generates
		// items on first use.
		if (!pShopSaveInfo.dicShopTab.ContainsKey(key))
		{
			pShopSaveInfo.dicShopTab.Add(key, lstShopTab);
			bSaveNeeded = true;
		}
		// The list is regenerated when the saved key differs from the current tab key, or when the
		// saved list is empty. Otherwise the saved list is reused, so slots stay the same within
		// one key.
		if (pShopSaveInfo.dicShopResetTime[key] != shopTabKey || pShopSaveInfo.dicShopTab[key].Count == 0)
		{
			lstShopTab = cShopControl.GetShopTabItems(e_PriceType.winner);
			pShopSaveInfo.dicShopResetTime[key] = shopTabKey;
			pShopSaveInfo.dicShopTab[key] = lstShopTab;
			bSaveNeeded = true;
		}
		else
		{
			// The literal 3 is the same value as key.
			lstShopTab = pShopSaveInfo.dicShopTab[3];
		}
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The event value is floored before use, so 12.7 becomes a 12 percent sale. A value below
		// 1 hides the sale labels.
		int iSalePercent = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 4));
		for (int i = 0; i < lstShopTab.Count; i++)
		{
			CItem.e_Type itemType = cItemControl.GetItemType(lstShopTab[i].iItemIndex);
			// Rune entries show both the rune icon and the grade sprite. Every other type shows
			// one icon sprite.
			m_CUI.ActiveUI(m_CUI.SbString("sprite_item_rune0", lstShopTab[i].btSlot), itemType == CItem.e_Type.rune);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade0", lstShopTab[i].btSlot), itemType == CItem.e_Type.rune);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_item_material0", lstShopTab[i].btSlot), itemType == CItem.e_Type.material);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_item_etc0", lstShopTab[i].btSlot), itemType == CItem.e_Type.etc);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_item_part0", lstShopTab[i].btSlot), itemType == CItem.e_Type.part);
			m_CUI.ActiveUI(m_CUI.SbString("sprite_item_relic0", lstShopTab[i].btSlot), itemType == CItem.e_Type.relic);
			m_CUI.ActiveUI(m_CUI.SbString("txt_event_shop0", lstShopTab[i].btSlot), iSalePercent > 0);
			int iPrice = lstShopTab[i].iPrice;
			if (iSalePercent > 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString("txt_event_shop0", lstShopTab[i].btSlot), m_CUI.SbString("EVENT SALE\n", iSalePercent, "%"));
				// The shown price is reduced by iSalePercent percent of price, rounded down. With price 1000
				// and value 20 this gives 1000 - 200 = 800. The same formula is repeated in
				// EH_btn_BuyExChange and EH_btn_BuyExchangeOK, so the popup, the label and the
				// amount charged agree.
				iPrice -= (int)((long)iPrice * iSalePercent / 100);
			}
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_price0", lstShopTab[i].btSlot), m_CUI.InsertComma(iPrice.ToString()));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_count0", lstShopTab[i].btSlot), m_CUI.SbString("x", m_CUI.InsertComma(lstShopTab[i].iItemCount.ToString())));
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot), "EH_btn_buy_item", UIButtonMessage.Trigger.OnClick);
			// A saved key at or above the current tab key means the slot was bought in this
			// period, so the button is disabled and the sold label shown. A key left from an
			// earlier period is numerically smaller, so the slot reopens without clearing
			// dicShopWinner.
			if (pShopSaveInfo.dicShopWinner.ContainsKey(lstShopTab[i].btSlot))
			{
				m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot), pShopSaveInfo.dicShopWinner[lstShopTab[i].btSlot] < shopTabKey);
				m_CUI.ActiveUI(m_CUI.SbString("txt_item_sell_ok0", lstShopTab[i].btSlot), pShopSaveInfo.dicShopWinner[lstShopTab[i].btSlot] >= shopTabKey);
			}
			else
			{
				m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot));
				m_CUI.ActiveUI(m_CUI.SbString("txt_item_sell_ok0", lstShopTab[i].btSlot), false);
			}
			// The entry is stored on the button so EH_btn_buy_item can read it back from the
			// clicked object's name.
			m_CUI.SetUIData(m_CUI.SbString("Btt_item0", lstShopTab[i].btSlot), lstShopTab[i], UIButtonMessage.Trigger.OnClick);
			// Only the five types with their own slot sprite fill an icon, name and colour.
			// Entries of any other type keep whatever those widgets showed before.
			switch (itemType)
			{
			case CItem.e_Type.rune:
			{
				stRuneInfo runeInfo = cItemControl.GetRuneInfo(lstShopTab[i].iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_rune0", lstShopTab[i].btSlot), runeInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), runeInfo.iCodeName);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade0", lstShopTab[i].btSlot), m_CUI.SbString("rarity_", (byte)runeInfo.eGrade));
				m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade));
				break;
			}
			case CItem.e_Type.material:
			{
				stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(lstShopTab[i].iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_material0", lstShopTab[i].btSlot), materialInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), materialInfo.iCodeName);
				m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(materialInfo.btGrade));
				break;
			}
			case CItem.e_Type.etc:
			{
				stEtcInfo etcInfo = cItemControl.GetEtcInfo(lstShopTab[i].iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_etc0", lstShopTab[i].btSlot), etcInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), etcInfo.iCodeName);
				m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(etcInfo.btGrade));
				break;
			}
			case CItem.e_Type.part:
			{
				stPartInfo partInfo = cItemControl.GetPartInfo(lstShopTab[i].iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_part0", lstShopTab[i].btSlot), partInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), partInfo.iCodeName);
				m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(partInfo.btGrade));
				break;
			}
			case CItem.e_Type.relic:
			{
				stRelicInfo relicInfo = cItemControl.GetRelicInfo(lstShopTab[i].iItemIndex);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_item_relic0", lstShopTab[i].btSlot), relicInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name0", lstShopTab[i].btSlot), relicInfo.iCodeName);
				m_CUI.SetColor(m_CUI.SbString("sprite_item_rarity0", lstShopTab[i].btSlot), cAdvanceControl.GetMasteryColor(relicInfo.btGrade));
				break;
			}
			}
		}
		// Saving happens only when the saved dictionaries were added to or the list was
		// regenerated.
		if (bSaveNeeded)
		{
			CSingleton<CFileControl>.Instance.SaveFile();
		}
	}

	/// <summary>
	/// Slot click handler: data is the clicked GameObject, whose name looks up the entry stored by
	/// InitScroll.
	/// </summary>
	private void EH_btn_buy_item(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name) != null)
		{
			stShopTab sShopTab = (stShopTab)m_CUI.GetUIData(((GameObject)data).name);
			// An item index of 0 is treated as an empty entry and opens no popup.
			if (sShopTab.iItemIndex != 0)
			{
				EH_btn_BuyExChange(sShopTab);
			}
		}
	}

	/// <summary>
	/// Builds the purchase confirmation popup for one entry. It shows the same discounted price as
	/// the slot, the currency icon and the item details, and routes OK to EH_btn_BuyExchangeOK with
	/// the entry attached.
	/// </summary>
	private void EH_btn_BuyExChange(stShopTab sShopTab)
	{
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		GameObject pPopup = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		// Every widget lookup in this popup appends this same suffix passed to AddDynamicUI.
		// EH_btn_BuyExchangeOK removes the popup by the same suffixed name, so they must stay in
		// step.
		string strName = "_item";
		m_CUI.AddDynamicUI(pPopup.transform, "Anchor", strName);
		m_CUI.AddPopupUI(pPopup.name);
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iSalePercent = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 4));
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strName), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		// The entry is carried to the OK handler, which re-reads it instead of using values
		// computed here.
		m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strName), sShopTab, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strName), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", strName), iSalePercent > 0);
		int iPrice = sShopTab.iPrice;
		if (iSalePercent > 0)
		{
			m_CUI.EditUILabelText(m_CUI.SbString("txt_event_sale", strName), m_CUI.SbString("EVENT SALE ", iSalePercent, "%"));
			iPrice -= (int)((long)iPrice * iSalePercent / 100);
		}
		m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strName), m_CUI.InsertComma(iPrice.ToString()));
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type itemType = cItemControl.GetItemType(sShopTab.iItemIndex);
		int iItemIndex = sShopTab.iItemIndex;
		m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strName), itemType == CItem.e_Type.rune);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strName), itemType == CItem.e_Type.material);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strName), itemType == CItem.e_Type.etc);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strName), itemType == CItem.e_Type.part);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strName), itemType == CItem.e_Type.relic);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strName), itemType == CItem.e_Type.character);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strName), itemType == CItem.e_Type.rune);
		// The base-status line starts visible only for type value 0 and for relics. The etc branch
		// below may turn it on for group 12.
		m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strName), (int)itemType == 0 || itemType == CItem.e_Type.relic);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strName), m_CUI.SbString("x", sShopTab.iItemCount));
		// The currency icon follows the entry's own ePriceType. A price type not listed leaves the
		// icon unchanged.
		switch (sShopTab.ePriceType)
		{
		case e_PriceType.gold:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strName), "image_cash");
			break;
		case e_PriceType.cash:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strName), "cash02");
			break;
		case e_PriceType.honer:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strName), "stone_coin_1");
			break;
		case e_PriceType.winner:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strName), "stone_coin_0");
			break;
		case e_PriceType.challenge:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strName), "stone_coin_3");
			break;
		}
		// The press and release both carry the item index, so the detail view on m_CUI can open on
		// press and close on release.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strName), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strName), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strName), iItemIndex, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strName), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strName), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strName), iItemIndex, UIButtonMessage.Trigger.OnRelease);
		switch (itemType)
		{
		case CItem.e_Type.rune:
		{
			stRuneInfo runeInfo2 = cItemControl.GetRuneInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strName), runeInfo2.strIcon);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strName), m_CUI.SbString("rarity_", (byte)runeInfo2.eGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), runeInfo2.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), runeInfo2.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), runeInfo2.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor((byte)runeInfo2.eGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strName), m_CUI.strRuneOption(null, runeInfo2));
			break;
		}
		case CItem.e_Type.material:
		{
			stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strName), materialInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), materialInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), materialInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), materialInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor(materialInfo.btGrade));
			break;
		}
		case CItem.e_Type.etc:
		{
			stEtcInfo etcInfo = cItemControl.GetEtcInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strName), etcInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), etcInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), etcInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), etcInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor(etcInfo.btGrade));
			// Etc items of group 12 show text 10000003 followed by " +" and the floored fEtcValue.
			// For example, a value of 15.9 is shown as 15.
			if (etcInfo.btGroup == 12)
			{
				m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strName), true);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strName), m_CUI.SbString(cLanguageControl.GetText(10000003), " +", Mathf.FloorToInt(etcInfo.fEtcValue)));
			}
			break;
		}
		case CItem.e_Type.part:
		{
			stPartInfo partInfo = cItemControl.GetPartInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strName), partInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), partInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), partInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), partInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor(partInfo.btGrade));
			break;
		}
		case CItem.e_Type.relic:
		{
			stRelicInfo relicInfo = cItemControl.GetRelicInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strName), relicInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), relicInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), relicInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), relicInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor(relicInfo.btGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strName), m_CUI.strRelricOption(relicInfo));
			break;
		}
		case CItem.e_Type.character:
		{
			stItemChaInfo itemChaInfo = cItemControl.GetItemChaInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strName), itemChaInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), itemChaInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), itemChaInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), itemChaInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor(itemChaInfo.btGrade));
			break;
		}
		// Group items have no slot sprite of their own; their type matched none of the slot
		// toggles above, so all six stay hidden until one is picked here.
		case CItem.e_Type.group:
		{
			stGroupInfo groupInfo = cItemControl.GetGroupInfo(iItemIndex);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strName), cAdvanceControl.GetMasteryColor(groupInfo.btGrade));
			// The slot sprites are tried in a fixed order: rune, material, etc, part, relic, then
			// character. The first whose atlas contains the group icon is activated and shows it;
			// if none do, no icon appears.
			if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", strName), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strName), true);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strName), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", strName), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strName), true);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strName), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", strName), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strName), true);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strName), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", strName), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strName), true);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strName), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", strName), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strName), true);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strName), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", strName), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strName), true);
				m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strName), groupInfo.strIcon);
			}
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strName), groupInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strName), groupInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strName), groupInfo.iCodeOption);
			break;
		}
		}
	}

	/// <summary>
	/// Confirms a purchase. It recomputes the sale price, checks the balance of item 400006,
	/// records the slot as bought for the current tab key, then grants the item and deducts the
	/// price. Finally it saves and redraws.
	/// </summary>
	private void EH_btn_BuyExchangeOK(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name) == null)
		{
			return;
		}
		stShopTab sShopTab = (stShopTab)m_CUI.GetUIData(((GameObject)data).name);
		// The balance checked is the count of item 400006, the same item deducted below.
		int itemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The sale value is read again at confirmation, so the charge follows the event value now,
		// not the one the popup showed.
		int iSalePercent = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 4));
		int iPrice = sShopTab.iPrice;
		if (iSalePercent > 0)
		{
			iPrice -= (int)((long)iPrice * iSalePercent / 100);
		}
		// With too little balance, a message with text 20000895 shows for 2 seconds and the popup
		// stays open. Nothing is changed.
		if (iPrice > itemCount)
		{
			CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(20000895));
			return;
		}
		string strName = "_item";
		// Closed by the instance name plus the suffix used in EH_btn_BuyExChange.
		m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strName));
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		long shopTabKey = cShopControl.GetShopTabKey();
		// Storing the current tab key for this slot makes InitScroll disable its button until a
		// later key or a reset.
		if (pShopSaveInfo.dicShopWinner.ContainsKey(sShopTab.btSlot))
		{
			pShopSaveInfo.dicShopWinner[sShopTab.btSlot] = shopTabKey;
		}
		else
		{
			pShopSaveInfo.dicShopWinner.Add(sShopTab.btSlot, shopTabKey);
		}
		// The item is granted before the price is used, and the amount used is the discounted
		// iPrice.
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(sShopTab.iItemIndex, sShopTab.iItemCount);
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(400006, iPrice);
		// The bought index and count are queued on m_CUI before GachaEffectInvoke is called.
		m_CUI.m_lstGachaIndex.Add(sShopTab.iItemIndex);
		m_CUI.m_lstGachaCount.Add(sShopTab.iItemCount);
		m_CUI.GachaEffectInvoke();
		int iTabNumber = 4;
		// Tab number 4 matches the number this tab uses for its sale value and event badge.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, sShopTab.iItemIndex, iTabNumber);
		CSingleton<CFileControl>.Instance.SaveFile();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		// Redraws the slots so the bought slot turns disabled, and refreshes the currency labels.
		InitScroll();
		if (CSingletonMono<CChildInventoryUI>.Instance != null)
		{
			CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
		}
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopTab.iItemIndex.ToString(), string.Empty, 1L);
	}

	/// <summary>
	/// Reset button handler. It reads the shop item index stored in Start (705), looks up its info
	/// and checks the cash price against the player's cash. Only then does it open a confirmation
	/// popup whose OK button calls EH_btn_reset_shop.
	/// </summary>
	private void EH_btn_reset_check(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name) != null)
		{
			int itemIndex = (int)m_CUI.GetUIData(((GameObject)data).name);
			CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			stShopItem shopItemInfo = cShopControl.GetShopItemInfo(itemIndex);
			// An index of 0 in the returned info means no shop item matched, and the click does
			// nothing.
			if (shopItemInfo.iIndex != 0)
			{
				// Too little cash opens the need-cash popup instead of the confirmation.
				if (shopItemInfo.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
				{
					m_CUI.OpenNeedCashPopup();
					return;
				}
				// This popup uses the same "_item" suffix as the buy popup, so its widgets are
				// looked up the same way.
				GameObject pPopup = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));
				string strName = "_item";
				m_CUI.AddDynamicUI(pPopup.transform, "Anchor", strName);
				m_CUI.AddPopupUI(m_CUI.SbString("popup_buy_item_Q_Panel(Clone)", strName));
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_Q_ok", strName), this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_Q_ok", strName), "EH_btn_reset_shop", UIButtonMessage.Trigger.OnClick);
				m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_Q_ok", strName), shopItemInfo, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_Q_cancel", strName), m_CUI, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_Q_cancel", strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
				m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_goods", strName), shopItemInfo.iNameCode);
				m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_help", strName), m_CUI.SbString(cLanguageControl.GetText(20000531), " ", cLanguageControl.GetText(20000716)));
				m_CUI.ActiveUI(m_CUI.SbString("cash_group", strName), true);
				m_CUI.EditUILabelText(m_CUI.SbString("cash_price", strName), m_CUI.InsertComma(shopItemInfo.iPriceCash.ToString()));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_cash_image001", strName), m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
			}
		}
	}

	/// <summary>
	/// Performs the reset. It charges the cash price and counts the reset, then generates a new
	/// item list for this tab and clears every bought-slot record. It saves and redraws at the end.
	/// </summary>
	private void EH_btn_reset_shop(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name) != null)
		{
			stShopItem sShopItem = (stShopItem)m_CUI.GetUIData(((GameObject)data).name);
			// The popup is closed before any check, so the early returns below also dismiss it.
			m_CUI.RemovePopupUI();
			CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			if (sShopItem.iIndex == 0)
			{
				return;
			}
			// Cash is checked again because the balance may have changed since the confirmation
			// popup opened.
			if (sShopItem.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
			{
				m_CUI.OpenNeedCashPopup();
				return;
			}
			cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
			// Cash is deducted directly from iCash, and QuestProcess reports the same amount as
			// rubies used.
			CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= sShopItem.iPriceCash;
			CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, sShopItem.iPriceCash, 0, 0, 0, 0, 0, 0, 0, 0);
			long shopTabKey = cShopControl.GetShopTabKey();
			byte key = 3;
			// The reset count for key 3 starts at 1 on the first reset and increases by 1 on each
			// later one.
			if (!pShopSaveInfo.dicShopResetcount.ContainsKey(key))
			{
				pShopSaveInfo.dicShopResetcount.Add(key, 1);
			}
			else
			{
				pShopSaveInfo.dicShopResetcount[key]++;
			}
			// Setting the reset time to the current tab key keeps InitScroll from regenerating the
			// list that is assigned next.
			if (!pShopSaveInfo.dicShopResetTime.ContainsKey(key))
			{
				pShopSaveInfo.dicShopResetTime.Add(key, shopTabKey);
			}
			else
			{
				pShopSaveInfo.dicShopResetTime[key] = shopTabKey;
			}
			// The indexer assigns the list whether or not key 3 was present before.
			pShopSaveInfo.dicShopTab[key] = cShopControl.GetShopTabItems(e_PriceType.winner);
			// Clearing dicShopWinner removes every entry it holds, so all slots become purchasable
			// again.
			pShopSaveInfo.dicShopWinner.Clear();
			CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			cSoundControl.Play("fx_Get_item");
			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
			// Saving comes before InitScroll so the stored data already holds the new list when
			// the slots are redrawn.
			CSingleton<CFileControl>.Instance.SaveFile();
			InitScroll();
			CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopItem.iItemIndex.ToString(), string.Empty, 1L);
		}
	}
}
