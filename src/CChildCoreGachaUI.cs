/*
 * Drives the core gacha popup. Start creates or reuses the panel and wires its close button, and
 * InitScroll fills in prices, free-pull labels and currency totals, then binds three purchase
 * buttons to shop items 1101, 1102 and 1103. Update redraws the free-pull countdowns and,
 * throttled, the new marks. A click goes to EH_btn_Gacha, which checks free pulls and balances. A
 * cash pull without a free pull first opens a confirmation popup (EH_btn_BuyExChange, confirmed by
 * EH_btn_BuyExchangeOK). GoGacha rolls the items, spends currency or the free pull, grants the
 * items, saves, and schedules PopupItemResult to show them after a delay. State is shared through
 * the user's shop save info and m_CUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Child panel of m_CUI that finds every control by name through m_CUI. Its button handlers are
/// bound by method-name strings, so renaming EH_btn_Gacha or EH_btn_BuyExchangeOK breaks the
/// buttons silently.
/// </summary>
public class CChildCoreGachaUI : CChildUI
{
	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	/// <summary>
	/// The panel is instantiated only when no "demong_core_gacha_set(Clone)" exists, so reopening
	/// reuses the live one. It is registered as a popup under the coreGacha child ID. Every later
	/// call edits controls by name, so the panel must exist before those edits run.
	/// </summary>
	private void Start()
	{
		if (m_CUI.GetUI("demong_core_gacha_set(Clone)") == null)
		{
			GameObject pPanel = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_core_gacha_set")) as GameObject;
			m_CUI.AddDynamicUI(pPanel.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(pPanel.name, CChildUI.EChildID.coreGacha);
		}
		// The close button targets m_CUI rather than this panel, so RemovePopupUI is invoked on
		// the parent UI.
		m_CUI.EditButtonLinkScript("Btt_close_core_gacha_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_core_gacha_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// Forced so the new marks are set at once on opening, ignoring the 0.1 s throttle that
		// Update goes through.
		this.RefreshNewMark(true);
		this.InitScroll();
	}

	/// <summary>
	/// Returns false with no other action.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	/// <summary>
	/// Runs every frame. The countdown labels are rewritten only while a counter is zero; when a
	/// free pull is available, InitScroll has already written the static "(1/1)" style label
	/// instead.
	/// </summary>
	private void Update()
	{
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		if (pShopSaveInfo.btFreeCoreGold == 0)
		{
			// Remaining time until the free gold pull, as the stored reset time minus the server
			// clock. This can go negative once the reset time has passed and the counter has not
			// been refreshed yet.
			TimeSpan time = pShopSaveInfo.dtFreeCoreGold - CSingletonMono<CWebManager>.newInstance.GetServerTime();
			string strGoldTimeLeft = this.m_CUI.TimeSpanToString(time);
			// Builds "<time left> <text 20000628> (0/1)". The counter is always 0 inside this
			// branch.
			m_CUI.EditUILabelText("core_gacha_gold_get_time01", m_CUI.SbString(new object[]
			{
				strGoldTimeLeft,
				" ",
				pLanguageControl.GetText(20000628),
				" (",
				pShopSaveInfo.btFreeCoreGold,
				"/1)"
			}));
		}
		if (pShopSaveInfo.btFreeCoreRuby == 0)
		{
			TimeSpan time2 = pShopSaveInfo.dtFreeCoreRuby - CSingletonMono<CWebManager>.newInstance.GetServerTime();
			string strRubyTimeLeft = this.m_CUI.TimeSpanToString(time2);
			// Same layout as the gold countdown, for the ruby/cash free pull.
			m_CUI.EditUILabelText("core_gacha_cash_get_time01", m_CUI.SbString(new object[]
			{
				strRubyTimeLeft,
				" ",
				pLanguageControl.GetText(20000628),
				" (",
				pShopSaveInfo.btFreeCoreRuby,
				"/1)"
			}));
		}
		// Not forced, so the throttle limits how often the mark refresh work runs.
		this.RefreshNewMark(false);
	}

	/// <summary>
	/// Shows each new mark only when its free pull counter is above zero. Runs at most once per 0.1
	/// s of unscaled time unless bForce is set. For example, a run at unscaled time 5.00 stores
	/// 5.10, so unforced calls up to and including 5.10 return early.
	/// </summary>
	public void RefreshNewMark(bool bForce = false)
	{
		// Unscaled time is used so the throttle keeps working when Time.timeScale is changed or
		// zero.
		if (this.m_fNewMarkUpdateTime >= Time.unscaledTime && !bForce)
		{
			return;
		}
		this.m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
		// The last cleared normal map index decides whether the marks may show at all.
		int iLastClearMap = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
		// When the last cleared normal map is exactly 1010, both marks are hidden regardless of
		// the free pull counters, and the method stops.
		if (iLastClearMap == 1010)
		{
			// Each mark is touched only when its parent is active, so hidden sections are left
			// alone.
			if (this.m_CUI.GetParentActiveUI("new_mark_core_gacha_gold"))
			{
				this.m_CUI.ActiveUI("new_mark_core_gacha_gold", false, false);
			}
			if (this.m_CUI.GetParentActiveUI("new_mark_core_gacha_cash"))
			{
				this.m_CUI.ActiveUI("new_mark_core_gacha_cash", false, false);
			}
			return;
		}
		// Normal case: for example, btFreeCoreGold = 1 shows the gold mark, and 0 hides it.
		if (this.m_CUI.GetParentActiveUI("new_mark_core_gacha_gold"))
		{
			this.m_CUI.ActiveUI("new_mark_core_gacha_gold", pShopSaveInfo.btFreeCoreGold > 0, false);
		}
		if (this.m_CUI.GetParentActiveUI("new_mark_core_gacha_cash"))
		{
			this.m_CUI.ActiveUI("new_mark_core_gacha_cash", pShopSaveInfo.btFreeCoreRuby > 0, false);
		}
	}

	/// <summary>
	/// Refreshes every static label and rebinds the three purchase buttons. GoGacha calls it again
	/// after each purchase, so currency totals and FREE/price labels track the new state.
	/// </summary>
	public void InitScroll()
	{
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		// Shop item 1101 backs the single gold button (gold01), 1102 the cash button (cash01), and
		// 1103 the second gold button (gold02).
		stShopItem shopItemInfo = pShopControl.GetShopItemInfo(1101);
		stShopItem shopItemInfo2 = pShopControl.GetShopItemInfo(1102);
		stShopItem shopItemInfo3 = pShopControl.GetShopItemInfo(1103);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// With a free gold pull available, the price label reads "FREE" and the time label shows
		// text 20000719 with the count, e.g. "(1/1)". Otherwise the label shows 1101's gold price
		// with thousands separators.
		if (pShopSaveInfo.btFreeCoreGold > 0)
		{
			m_CUI.EditUILabelText("core_gacha_gold_get_time01", m_CUI.SbString(new object[]
			{
				pLanguageControl.GetText(20000719),
				" (",
				pShopSaveInfo.btFreeCoreGold,
				"/1)"
			}));
			m_CUI.EditUILabelText("core_gacha_gold01", "FREE");
		}
		else
		{
			// Only the price is written in this branch. The time label is left for Update to fill
			// with the countdown.
			m_CUI.EditUILabelText("core_gacha_gold01", m_CUI.InsertComma(shopItemInfo.iPriceGold.ToString()));
		}
		// Same choice for the cash button, using item 1102's cash price when no free ruby pull
		// remains.
		if (pShopSaveInfo.btFreeCoreRuby > 0)
		{
			m_CUI.EditUILabelText("core_gacha_cash_get_time01", m_CUI.SbString(new object[]
			{
				pLanguageControl.GetText(20000719),
				" (",
				pShopSaveInfo.btFreeCoreRuby,
				"/1)"
			}));
			m_CUI.EditUILabelText("core_gacha_cash01", "FREE");
		}
		else
		{
			m_CUI.EditUILabelText("core_gacha_cash01", m_CUI.InsertComma(shopItemInfo2.iPriceCash.ToString()));
		}
		// Item-count captions: spc uses 1101, spc02 uses 1103 and spc3 uses 1102. Each reads
		// "<count> <text>".
		m_CUI.EditUILabelText("txt_core_gacha_spc", m_CUI.SbString(new object[]
		{
			shopItemInfo.iItemCount,
			" ",
			pLanguageControl.GetText(20000699)
		}));
		m_CUI.EditUILabelText("txt_core_gacha_spc02", m_CUI.SbString(new object[]
		{
			shopItemInfo3.iItemCount,
			" ",
			pLanguageControl.GetText(20000611)
		}));
		m_CUI.EditUILabelText("txt_core_gacha_spc3", m_CUI.SbString(new object[]
		{
			shopItemInfo2.iItemCount,
			" ",
			pLanguageControl.GetText(20000699)
		}));
		// The second gold button always shows its price, because the free pull applies only
		// through the single-item paths checked in EH_btn_Gacha and GoGacha.
		m_CUI.EditUILabelText("core_gacha_gold02", m_CUI.InsertComma(shopItemInfo3.iPriceGold.ToString()));
		// Current gold and cash balances, comma-formatted, e.g. 1234567 becomes "1,234,567" if
		// InsertComma groups by thousands.
		m_CUI.EditUILabelText("txt_core_gacha_gold_image001", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("txt_core_gacha_ruby_image001", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		// Each button is linked to this panel and EH_btn_Gacha, with its stShopItem stored as the
		// button's data. EH_btn_Gacha reads it back by the clicked object's name.
		m_CUI.EditButtonLinkScript("Btt_core_gacha_gold01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_core_gacha_gold01", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_core_gacha_gold01", shopItemInfo, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_core_gacha_gold02", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_core_gacha_gold02", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_core_gacha_gold02", shopItemInfo3, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_core_gacha_cash01", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_core_gacha_cash01", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_core_gacha_cash01", shopItemInfo2, UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Sends the user back to the main screen through the parent UI.
	/// </summary>
	private void EH_btn_GoBack()
	{
		m_CUI.EH_btn_GoMain();
	}

	/// <summary>
	/// Click handler for all three purchase buttons. data is the clicked GameObject, and its name
	/// is the key for the stShopItem stored in InitScroll. A button with no stored data is ignored.
	/// </summary>
	private void EH_btn_Gacha(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stShopItem sShopItem = (stShopItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// Gold path. With enough gold, it goes straight to GoGacha. With too little, the pull goes
		// ahead only when a free pull is counted, its reset time is not in the future, and exactly
		// one item is bought. Otherwise the need-gold popup opens.
		if (sShopItem.ePriceType == e_PriceType.gold)
		{
			if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < sShopItem.iPriceGold)
			{
				// DateTime.Compare is positive when the stored free time is still later than the
				// server time, meaning the free pull is not due yet.
				int iGoldFreeCompare = DateTime.Compare(pShopSaveInfo.dtFreeCoreGold, CSingletonMono<CWebManager>.newInstance.GetServerTime());
				if (pShopSaveInfo.btFreeCoreGold == 0 || iGoldFreeCompare > 0 || sShopItem.iItemCount > 1)
				{
					m_CUI.OpenNeedGoldPopup();
					return;
				}
			}
			this.GoGacha(sShopItem);
		}
		else if (sShopItem.ePriceType == e_PriceType.cash)
		{
			// A counted free ruby pull skips both the balance check and the confirmation popup.
			// GoGacha then decides whether the free pull or cash pays, based on the item count.
			if (pShopSaveInfo.btFreeCoreRuby != 0)
			{
				this.GoGacha(sShopItem);
				return;
			}
			// This point is reached only with btFreeCoreRuby equal to 0, so the first condition
			// holds and a short cash balance always opens the need-cash popup.
			if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < sShopItem.iPriceCash)
			{
				int iRubyFreeCompare = DateTime.Compare(pShopSaveInfo.dtFreeCoreRuby, CSingletonMono<CWebManager>.newInstance.GetServerTime());
				if (pShopSaveInfo.btFreeCoreRuby == 0 || iRubyFreeCompare > 0)
				{
					m_CUI.OpenNeedCashPopup(0);
					return;
				}
			}
			// Cash purchases with enough balance go through a confirmation popup instead of
			// rolling at once.
			this.EH_btn_BuyExChange(sShopItem);
		}
	}

	/// <summary>
	/// Builds a buy-confirmation popup for a cash shop item. Its controls are addressed by base
	/// name plus the "_item" tag given to AddDynamicUI. The confirm button carries the shop index
	/// to EH_btn_BuyExchangeOK, and the item button shows details on press and release.
	/// </summary>
	private void EH_btn_BuyExChange(stShopItem sShopItem)
	{
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// A new popup instance is created on every call, with no check for an existing one.
		GameObject pPopup = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel")) as GameObject;
		string strTag = "_item";
		m_CUI.AddDynamicUI(pPopup.transform, "Anchor", strTag);
		m_CUI.AddPopupUI(pPopup.name, CChildUI.EChildID.none);
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[]
		{
			"Btt_shop_buy_item",
			strTag
		}), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[]
		{
			"Btt_shop_buy_item",
			strTag
		}), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		// Only the shop index is stored, not the struct. EH_btn_BuyExchangeOK looks the item up
		// again by this index.
		m_CUI.SetUIData(m_CUI.SbString(new object[]
		{
			"Btt_shop_buy_item",
			strTag
		}), sShopItem.iIndex, UIButtonMessage.Trigger.OnClick);
		// Close goes to m_CUI.RemovePopupUI, which dismisses the popup without buying.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[]
		{
			"Btt_close",
			strTag
		}), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[]
		{
			"Btt_close",
			strTag
		}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// The displayed cost is always the cash price, drawn with the "cash02" sprite below,
		// because only the cash path opens this popup.
		int iPriceCash = sShopItem.iPriceCash;
		m_CUI.EditUILabelText(m_CUI.SbString(new object[]
		{
			"popup_txt_cost_buy_item_num",
			strTag
		}), m_CUI.InsertComma(iPriceCash.ToString()));
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"txt_event_sale",
			strTag
		}), false, false);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// The item type picks which of the six slot sprites is visible. Each ActiveUI below turns
		// one on only for its own type, so at most one stays visible, and none for group items
		// until the group case picks one.
		CItem.e_Type itemType = pItemControl.GetItemType(sShopItem.iItemIndex);
		int iItemIndex = sShopItem.iItemIndex;
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_rune_slot",
			strTag
		}), itemType == CItem.e_Type.rune, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_material_slot",
			strTag
		}), itemType == CItem.e_Type.material, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_etc_slot",
			strTag
		}), itemType == CItem.e_Type.etc, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_part_slot",
			strTag
		}), itemType == CItem.e_Type.part, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_relic_slot",
			strTag
		}), itemType == CItem.e_Type.relic, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_char_slot",
			strTag
		}), itemType == CItem.e_Type.character, false);
		// The grade sprite is shown only for runes. The base-status text is shown for runes and
		// relics, and the etc case may turn it on later.
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"sprite_item_grade",
			strTag
		}), itemType == CItem.e_Type.rune, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[]
		{
			"txt_item_base_Status",
			strTag
		}), itemType == CItem.e_Type.rune || itemType == CItem.e_Type.relic, false);
		// Quantity caption, e.g. an item count of 10 gives "x10".
		m_CUI.EditUILabelText(m_CUI.SbString(new object[]
		{
			"txt_slot_num",
			strTag
		}), m_CUI.SbString(new object[]
		{
			"x",
			sShopItem.iItemCount
		}));
		m_CUI.EditUISprite(m_CUI.SbString(new object[]
		{
			"popup_image_gold",
			strTag
		}), "cash02");
		// Press and release both go to m_CUI handlers with the item index as data, so holding the
		// slot shows details and letting go hides them.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			strTag
		}), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			strTag
		}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			strTag
		}), iItemIndex, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			strTag
		}), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			strTag
		}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			strTag
		}), iItemIndex, UIButtonMessage.Trigger.OnRelease);
		// Fills the visible slot's icon, name, type, explanation and rarity color from the item
		// table for that type. Each case returns after filling, except etc outside group 12 and
		// group, which break out instead.
		switch (itemType)
		{
		case CItem.e_Type.rune:
		{
			stRuneInfo runeInfo = pItemControl.GetRuneInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_rune_slot",
				strTag
			}), runeInfo.strIcon);
			// The rarity sprite name is "rarity_" followed by the grade's numeric value, e.g.
			// grade value 3 gives "rarity_3".
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_item_grade",
				strTag
			}), m_CUI.SbString(new object[]
			{
				"rarity_",
				(byte)runeInfo.eGrade
			}));
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), runeInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_type",
				strTag
			}), runeInfo.iCodeOption);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), runeInfo.iCodeExplain);
			// Rune stat text comes from m_CUI.strRuneOption, called with a null first argument.
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_base_Status",
				strTag
			}), this.m_CUI.strRuneOption(null, runeInfo));
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
			return;
		}
		case CItem.e_Type.material:
		{
			stMaterialInfo materialInfo = pItemControl.GetMaterialInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_material_slot",
				strTag
			}), materialInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), materialInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_type",
				strTag
			}), materialInfo.iCodeOption);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), materialInfo.iCodeExplain);
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
			return;
		}
		case CItem.e_Type.etc:
		{
			stEtcInfo etcInfo = pItemControl.GetEtcInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_etc_slot",
				strTag
			}), etcInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), etcInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_type",
				strTag
			}), etcInfo.iCodeOption);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), etcInfo.iCodeExplain);
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
			// Etc items whose group is 12 also show a base-status line: text 10000003, " +", and
			// fEtcValue floored, e.g. 12.7 gives "+12".
			if (etcInfo.btGroup == 12)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"txt_item_base_Status",
					strTag
				}), true, false);
				m_CUI.EditUILabelText(m_CUI.SbString(new object[]
				{
					"txt_item_base_Status",
					strTag
				}), m_CUI.SbString(new object[]
				{
					pLanguageControl.GetText(10000003),
					" +",
					Mathf.FloorToInt(etcInfo.fEtcValue)
				}));
				return;
			}
			break;
		}
		case CItem.e_Type.part:
		{
			stPartInfo partInfo = pItemControl.GetPartInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_part_slot",
				strTag
			}), partInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), partInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_type",
				strTag
			}), partInfo.iCodeOption);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), partInfo.iCodeExplain);
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
			return;
		}
		case CItem.e_Type.relic:
		{
			stRelicInfo relicInfo = pItemControl.GetRelicInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_relic_slot",
				strTag
			}), relicInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), relicInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_type",
				strTag
			}), relicInfo.iCodeOption);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), relicInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_base_Status",
				strTag
			}), this.m_CUI.strRelricOption(relicInfo));
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor(relicInfo.btGrade), false);
			return;
		}
		case CItem.e_Type.character:
		{
			stItemChaInfo itemChaInfo = pItemControl.GetItemChaInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString(new object[]
			{
				"sprite_char_slot",
				strTag
			}), itemChaInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), itemChaInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_type",
				strTag
			}), itemChaInfo.iCodeOption);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), itemChaInfo.iCodeExplain);
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
			return;
		}
		// Group items have no fixed slot type. The icon is shown in the first slot, in the order
		// rune, material, etc, part, relic, character, whose atlas contains a sprite named
		// strIcon. If none has it, no slot icon is shown.
		case CItem.e_Type.group:
		{
			stGroupInfo groupInfo = pItemControl.GetGroupInfo(iItemIndex);
			m_CUI.SetColor(m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				strTag
			}), pAdvanceControl.GetMasteryColor(groupInfo.btGrade), false);
			if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString(new object[]
			{
				"sprite_rune_slot",
				strTag
			}), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"sprite_rune_slot",
					strTag
				}), true, false);
				m_CUI.EditUISprite(m_CUI.SbString(new object[]
				{
					"sprite_rune_slot",
					strTag
				}), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString(new object[]
			{
				"sprite_material_slot",
				strTag
			}), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"sprite_material_slot",
					strTag
				}), true, false);
				m_CUI.EditUISprite(m_CUI.SbString(new object[]
				{
					"sprite_material_slot",
					strTag
				}), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString(new object[]
			{
				"sprite_etc_slot",
				strTag
			}), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"sprite_etc_slot",
					strTag
				}), true, false);
				m_CUI.EditUISprite(m_CUI.SbString(new object[]
				{
					"sprite_etc_slot",
					strTag
				}), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString(new object[]
			{
				"sprite_part_slot",
				strTag
			}), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"sprite_part_slot",
					strTag
				}), true, false);
				m_CUI.EditUISprite(m_CUI.SbString(new object[]
				{
					"sprite_part_slot",
					strTag
				}), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString(new object[]
			{
				"sprite_relic_slot",
				strTag
			}), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"sprite_relic_slot",
					strTag
				}), true, false);
				m_CUI.EditUISprite(m_CUI.SbString(new object[]
				{
					"sprite_relic_slot",
					strTag
				}), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString(new object[]
			{
				"sprite_char_slot",
				strTag
			}), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[]
				{
					"sprite_char_slot",
					strTag
				}), true, false);
				m_CUI.EditUISprite(m_CUI.SbString(new object[]
				{
					"sprite_char_slot",
					strTag
				}), groupInfo.strIcon);
			}
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_name",
				strTag
			}), groupInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				strTag
			}), groupInfo.iCodeExplain);
			// For group items, the option text code is written into the base-status label, not
			// into txt_item_type.
			m_CUI.EditUILabelText(m_CUI.SbString(new object[]
			{
				"txt_item_base_Status",
				strTag
			}), groupInfo.iCodeOption);
			break;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Confirm handler of the buy popup. It reads the stored shop index, closes the popup by its
	/// tagged clone name, re-reads the shop item and checks the cash balance a second time before
	/// rolling.
	/// </summary>
	private void EH_btn_BuyExchangeOK(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int pItemIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string strTag = "_item";
		// The name must match the clone name plus the "_item" tag used in EH_btn_BuyExChange, or
		// the popup stays open.
		m_CUI.RemovePopupUI(m_CUI.SbString(new object[]
		{
			"popup_buy_item_Panel(Clone)",
			strTag
		}), true);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = pShopControl.GetShopItemInfo(pItemIndex);
		// An iIndex of zero from the lookup ends the handler without a purchase.
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		int iPriceCash = shopItemInfo.iPriceCash;
		// The balance may have changed since the popup opened, so it is checked again here.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iPriceCash)
		{
			m_CUI.OpenNeedCashPopup(0);
			return;
		}
		this.GoGacha(shopItemInfo);
	}

	/// <summary>
	/// Performs one purchase. It rolls iItemCount items from gacha table b, then either spends the
	/// free pull (single-item purchase with the free counter at 1) or deducts the price and reports
	/// the quest action. It then grants the items, starts the effect and the delayed result popup,
	/// saves the file, and refreshes the panel.
	/// </summary>
	private void GoGacha(stShopItem sShopItem)
	{
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		byte btCoreGoldCount = 0;
		byte btCoreGoldCount2 = 0;
		byte b = 0;
		if (sShopItem.ePriceType == e_PriceType.gold)
		{
			btCoreGoldCount = pShopSaveInfo.btCoreGoldCount;
			btCoreGoldCount2 = pShopSaveInfo.btCoreGoldCount;
			// b selects the gacha table passed to GetGachaItem and is also stored as
			// m_btGachaType: 2 for gold, 3 for cash. Any other price type leaves it 0.
			b = 2;
		}
		else if (sShopItem.ePriceType == e_PriceType.cash)
		{
			btCoreGoldCount = pShopSaveInfo.btCoreRubyCount;
			btCoreGoldCount2 = pShopSaveInfo.btCoreRubyCount;
			b = 3;
		}
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		List<stGachaItem> lstGachaItem = new List<stGachaItem>();
		// One roll per item, each drawing a fresh value from the save info's random source keyed
		// by the shop index.
		for (int i = 0; i < sShopItem.iItemCount; i++)
		{
			int random = pShopSaveInfo.GetRandom(sShopItem.iIndex);
			stGachaItem gachaItem = pShopControl.GetGachaItem((int)b, random);
			lstGachaItem.Add(gachaItem);
		}
		if (lstGachaItem.Count != sShopItem.iItemCount)
		{
			return;
		}
		if (sShopItem.ePriceType == e_PriceType.gold)
		{
			this.m_CUI.m_btGachaType = 2;
			this.m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;
			pShopSaveInfo.btCoreGoldCount = btCoreGoldCount;
			// The free pull is consumed only for single-item purchases. Multi-item gold purchases
			// always pay, even when a free pull is counted.
			if (pShopSaveInfo.btFreeCoreGold == 1 && sShopItem.iItemCount == 1)
			{
				pShopSaveInfo.btFreeCoreGold = 0;
				DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
				// Next reset = server time plus one day, formatted as yyyyMMdd and parsed back.
				// The round trip drops the time of day, so the timer ends at midnight at the start
				// of the following calendar day.
				DateTime d = serverTime.AddDays(1.0);
				int value = int.Parse(d.ToString("yyyyMMdd"));
				pShopSaveInfo.dtFreeCoreGold = DateTime.ParseExact(value.ToString(), "yyyyMMdd", null);
				// Shows the countdown label again, which Update now fills because the counter is
				// 0.
				this.m_CUI.ActiveUI("core_gacha_gold_get_time01", true, false);
			}
			else
			{
				// Paid path: gold is deducted and the spend is reported to quest processing with
				// the price as the amount.
				CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= sShopItem.iPriceGold;
				CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, sShopItem.iPriceGold, 0, 0, 0, 0, 0, 0, 0, 0, false);
			}
		}
		if (sShopItem.ePriceType == e_PriceType.cash)
		{
			this.m_CUI.m_btGachaType = 3;
			this.m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;
			pShopSaveInfo.btCoreRubyCount = btCoreGoldCount;
			// Cash mirrors the gold rules: free only when the counter is 1 and exactly one item is
			// bought, otherwise iPriceCash is deducted and reported as ruby use.
			if (pShopSaveInfo.btFreeCoreRuby == 1 && sShopItem.iItemCount == 1)
			{
				pShopSaveInfo.btFreeCoreRuby = 0;
				DateTime serverTime2 = CSingletonMono<CWebManager>.newInstance.GetServerTime();
				DateTime d2 = serverTime2.AddDays(1.0);
				int value2 = int.Parse(d2.ToString("yyyyMMdd"));
				pShopSaveInfo.dtFreeCoreRuby = DateTime.ParseExact(value2.ToString(), "yyyyMMdd", null);
				this.m_CUI.ActiveUI("core_gacha_cash_get_time01", true, false);
			}
			else
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= sShopItem.iPriceCash;
				CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, sShopItem.iPriceCash, 0, 0, 0, 0, 0, 0, 0, 0, false);
			}
		}
		// Every rolled item is granted immediately and copied into the reward list. The rewards
		// are therefore already owned before the result popup appears.
		List<cGachaRewardItem> lstRewardItem = new List<cGachaRewardItem>();
		for (int j = 0; j < lstGachaItem.Count; j++)
		{
			lstRewardItem.Add(new cGachaRewardItem(lstGachaItem[j].iItemIndex, lstGachaItem[j].iItemCount));
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(lstGachaItem[j].iItemIndex, lstGachaItem[j].iItemCount);
		}
		this.m_CUI.GachaEffectStart();
		// The coroutine runs on m_CUI, so it follows m_CUI's lifetime. It shows the results 1 s
		// later, after the effect has started.
		this.m_CUI.StartCoroutine(this.PopupItemResult(1f, sShopItem, lstRewardItem));
		CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);
		// Saving follows the currency and item changes, so the new balances, free timers and items
		// are written together.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		if (CSingletonMono<CCharacterUI>.Instance != null)
		{
			CSingletonMono<CCharacterUI>.Instance.ResetDisplay();
		}
		// Rebinds the buttons and rewrites prices and balances to match the new state.
		this.InitScroll();
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopItem.iIndex.ToString(), string.Empty, 1L);
	}

	/// <summary>
	/// Waits fDelay seconds, then fills the result popup (created if missing, tagged "_result"). A
	/// single reward uses the "one" layout; two or more use the ten-slot grid in shuffled order. An
	/// empty list shows nothing.
	/// </summary>
	private IEnumerator PopupItemResult(float fDelay, stShopItem sShopItem, List<cGachaRewardItem> lstGachaRewardItem)
	{
		yield return new WaitForSeconds(fDelay);
		if (lstGachaRewardItem.Count == 0)
		{
			yield break;
		}
		string strIndex = "_result";
		// If the result popup already exists it is reused, and its controls are overwritten in
		// place.
		if (this.m_CUI.GetUI("demong_buy_EXP_set(Clone)") == null)
		{
			GameObject goPopupUI = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_buy_EXP_set")) as GameObject;
			this.m_CUI.AddDynamicUI(goPopupUI.transform, "Anchor", strIndex);
			this.m_CUI.AddPopupUI(goPopupUI.name, CChildUI.EChildID.none);
		}
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"txt_buy_EXP_name",
			strIndex
		}), sShopItem.iNameCode);
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_ok",
			strIndex
		}), this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_ok",
			strIndex
		}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// Exactly one reward: only group_one is shown, and its slot sprite, name, explanation,
		// rarity color and count are filled by item type. Group-type rewards get only the count
		// here.
		if (lstGachaRewardItem.Count == 1)
		{
			CItem.e_Type itemType = pItemControl.GetItemType(lstGachaRewardItem[0].iItemIndex);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"group_one",
				strIndex
			}), true, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"group_ten",
				strIndex
			}), false, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_rune_one",
				strIndex
			}), itemType == CItem.e_Type.rune, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_grade_one",
				strIndex
			}), itemType == CItem.e_Type.rune, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_material_one",
				strIndex
			}), itemType == CItem.e_Type.material, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_etc_one",
				strIndex
			}), itemType == CItem.e_Type.etc, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_part_one",
				strIndex
			}), itemType == CItem.e_Type.part, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_relic_one",
				strIndex
			}), itemType == CItem.e_Type.relic, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_cha_one",
				strIndex
			}), itemType == CItem.e_Type.character, false);
			this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
			{
				"Btt_buy_one",
				strIndex
			}), this.m_CUI, UIButtonMessage.Trigger.OnPress);
			this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
			{
				"Btt_buy_one",
				strIndex
			}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
			{
				"Btt_buy_one",
				strIndex
			}), lstGachaRewardItem[0].iItemIndex, UIButtonMessage.Trigger.OnPress);
			this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
			{
				"Btt_buy_one",
				strIndex
			}), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
			this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
			{
				"Btt_buy_one",
				strIndex
			}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
			{
				"Btt_buy_one",
				strIndex
			}), lstGachaRewardItem[0].iItemIndex, UIButtonMessage.Trigger.OnRelease);
			switch (itemType)
			{
			case CItem.e_Type.rune:
			{
				stRuneInfo runeInfo = pItemControl.GetRuneInfo(lstGachaRewardItem[0].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rune_one",
					strIndex
				}), runeInfo.strIcon);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_grade_one",
					strIndex
				}), this.m_CUI.SbString(new object[]
				{
					"rarity_",
					(byte)runeInfo.eGrade
				}));
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name",
					strIndex
				}), runeInfo.iCodeName);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_content",
					strIndex
				}), runeInfo.iCodeExplain);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity_one",
					strIndex
				}), pAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
				break;
			}
			case CItem.e_Type.material:
			{
				stMaterialInfo materialInfo = pItemControl.GetMaterialInfo(lstGachaRewardItem[0].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_material_one",
					strIndex
				}), materialInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name",
					strIndex
				}), materialInfo.iCodeName);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_content",
					strIndex
				}), materialInfo.iCodeExplain);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity_one",
					strIndex
				}), pAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.etc:
			{
				stEtcInfo etcInfo = pItemControl.GetEtcInfo(lstGachaRewardItem[0].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_etc_one",
					strIndex
				}), etcInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name",
					strIndex
				}), etcInfo.iCodeName);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_content",
					strIndex
				}), etcInfo.iCodeExplain);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity_one",
					strIndex
				}), pAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.part:
			{
				stPartInfo partInfo = pItemControl.GetPartInfo(lstGachaRewardItem[0].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_part_one",
					strIndex
				}), partInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name",
					strIndex
				}), partInfo.iCodeName);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_content",
					strIndex
				}), partInfo.iCodeExplain);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity_one",
					strIndex
				}), pAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.relic:
			{
				stRelicInfo relicInfo = pItemControl.GetRelicInfo(lstGachaRewardItem[0].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_relic_one",
					strIndex
				}), relicInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name",
					strIndex
				}), relicInfo.iCodeName);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_content",
					strIndex
				}), relicInfo.iCodeExplain);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity_one",
					strIndex
				}), pAdvanceControl.GetMasteryColor(relicInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.character:
			{
				stItemChaInfo itemChaInfo = pItemControl.GetItemChaInfo(lstGachaRewardItem[0].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_cha_one",
					strIndex
				}), itemChaInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name",
					strIndex
				}), itemChaInfo.iCodeName);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_content",
					strIndex
				}), itemChaInfo.iCodeExplain);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity_one",
					strIndex
				}), pAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
				break;
			}
			}
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"text_item_count_one",
				strIndex
			}), this.m_CUI.SbString(new object[]
			{
				"x",
				lstGachaRewardItem[0].iItemCount
			}));
		}
		else
		{
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"group_one",
				strIndex
			}), false, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"group_ten",
				strIndex
			}), true, false);
			// Copies the rewards, then moves them back one at a time from random positions,
			// shuffling the display order. index stays 0 on each pass, so the loop runs until
			// lstRemaining is empty.
			List<cGachaRewardItem> lstRemaining = new List<cGachaRewardItem>();
			lstRemaining.AddRange(lstGachaRewardItem.ToArray());
			lstGachaRewardItem.Clear();
			int index = 0;
			while (index < lstRemaining.Count)
			{
				int iPick = UnityEngine.Random.Range(0, lstRemaining.Count);
				lstGachaRewardItem.Add(lstRemaining[iPick]);
				lstRemaining.RemoveAt(iPick);
				index--;
				index++;
			}
			// Ten fixed slots named "01" to "10", e.g. i = 0 gives "01" and i = 9 gives "10". With
			// 3 rewards, slots 01 to 03 are filled and 04 to 10 hidden. Rewards past the tenth are
			// not displayed.
			for (int i = 0; i < 10; i++)
			{
				string strSlot = string.Empty;
				if (i + 1 < 10)
				{
					strSlot = this.m_CUI.SbString(new object[]
					{
						"0",
						i + 1
					});
				}
				else
				{
					strSlot = "10";
				}
				// Filled slots show the sprite for their item type, press/release detail buttons,
				// icon, rarity color and count. Unlike the single layout, no name or explanation
				// is written.
				if (i < lstGachaRewardItem.Count)
				{
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"buy_slot",
						strSlot,
						strIndex
					}), true, false);
					CItem.e_Type itemType2 = pItemControl.GetItemType(lstGachaRewardItem[i].iItemIndex);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_rune",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.rune, false);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_grade",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.rune, false);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_material",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.material, false);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_etc",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.etc, false);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_part",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.part, false);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_relic",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.relic, false);
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"sprite_item_cha",
						strSlot,
						strIndex
					}), itemType2 == CItem.e_Type.character, false);
					this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
					{
						"Btt_buy_slot",
						strSlot,
						strIndex
					}), this.m_CUI, UIButtonMessage.Trigger.OnPress);
					this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
					{
						"Btt_buy_slot",
						strSlot,
						strIndex
					}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
					this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
					{
						"Btt_buy_slot",
						strSlot,
						strIndex
					}), lstGachaRewardItem[i].iItemIndex, UIButtonMessage.Trigger.OnPress);
					this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
					{
						"Btt_buy_slot",
						strSlot,
						strIndex
					}), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
					this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
					{
						"Btt_buy_slot",
						strSlot,
						strIndex
					}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
					this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
					{
						"Btt_buy_slot",
						strSlot,
						strIndex
					}), lstGachaRewardItem[i].iItemIndex, UIButtonMessage.Trigger.OnRelease);
					switch (itemType2)
					{
					case CItem.e_Type.rune:
					{
						stRuneInfo runeInfo2 = pItemControl.GetRuneInfo(lstGachaRewardItem[i].iItemIndex);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rune",
							strSlot,
							strIndex
						}), runeInfo2.strIcon);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_grade",
							strSlot,
							strIndex
						}), this.m_CUI.SbString(new object[]
						{
							"rarity_",
							(byte)runeInfo2.eGrade
						}));
						this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rarity",
							strSlot,
							strIndex
						}), pAdvanceControl.GetMasteryColor((byte)runeInfo2.eGrade), false);
						break;
					}
					case CItem.e_Type.material:
					{
						stMaterialInfo materialInfo2 = pItemControl.GetMaterialInfo(lstGachaRewardItem[i].iItemIndex);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_material",
							strSlot,
							strIndex
						}), materialInfo2.strIcon);
						this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rarity",
							strSlot,
							strIndex
						}), pAdvanceControl.GetMasteryColor(materialInfo2.btGrade), false);
						break;
					}
					case CItem.e_Type.etc:
					{
						stEtcInfo etcInfo2 = pItemControl.GetEtcInfo(lstGachaRewardItem[i].iItemIndex);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_etc",
							strSlot,
							strIndex
						}), etcInfo2.strIcon);
						this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rarity",
							strSlot,
							strIndex
						}), pAdvanceControl.GetMasteryColor(etcInfo2.btGrade), false);
						break;
					}
					case CItem.e_Type.part:
					{
						stPartInfo partInfo2 = pItemControl.GetPartInfo(lstGachaRewardItem[i].iItemIndex);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_part",
							strSlot,
							strIndex
						}), partInfo2.strIcon);
						this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rarity",
							strSlot,
							strIndex
						}), pAdvanceControl.GetMasteryColor(partInfo2.btGrade), false);
						break;
					}
					case CItem.e_Type.relic:
					{
						stRelicInfo relicInfo2 = pItemControl.GetRelicInfo(lstGachaRewardItem[i].iItemIndex);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_relic",
							strSlot,
							strIndex
						}), relicInfo2.strIcon);
						this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rarity",
							strSlot,
							strIndex
						}), pAdvanceControl.GetMasteryColor(relicInfo2.btGrade), false);
						break;
					}
					case CItem.e_Type.character:
					{
						stItemChaInfo itemChaInfo2 = pItemControl.GetItemChaInfo(lstGachaRewardItem[i].iItemIndex);
						this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
						{
							"sprite_item_cha",
							strSlot,
							strIndex
						}), itemChaInfo2.strIcon);
						this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
						{
							"sprite_item_rarity",
							strSlot,
							strIndex
						}), pAdvanceControl.GetMasteryColor(itemChaInfo2.btGrade), false);
						break;
					}
					}
					this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
					{
						"text_item_count",
						strSlot,
						strIndex
					}), this.m_CUI.SbString(new object[]
					{
						"x",
						lstGachaRewardItem[i].iItemCount
					}));
				}
				else
				{
					// Unused slots are hidden so leftovers from an earlier, larger result do not
					// stay visible.
					this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
					{
						"buy_slot",
						strSlot,
						strIndex
					}), false, false);
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Unscaled time after which RefreshNewMark may run again. It starts at 0, so the first
	/// unforced call always runs.
	/// </summary>
	private float m_fNewMarkUpdateTime;
}
