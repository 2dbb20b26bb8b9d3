/*
 * Drives the gold tab of a shop popup. On start it creates or reuses the shop prefab, wires the
 * tab, close and reset buttons, marks the gold tab as selected and fills the item slots.
 * InitScroll builds the slot list from saved shop data and regenerates it through the shop control
 * when the current shop tab key differs from the saved one or the saved list is empty. A slot
 * purchase runs from EH_btn_buy_item through EH_btn_BuyExChange (the confirmation popup) to
 * EH_btn_BuyExchangeOK (gold charged, item added, save), and a paid reset runs from
 * EH_btn_reset_check to EH_btn_reset_shop. Update refreshes the new-mark badges and the reset
 * countdown label every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Child UI for the gold shop tab. All widget work goes through the inherited m_CUI helper by
/// object name, so the name strings here must match the prefab's children.
/// </summary>
public class CChildShopGoldUI : CChildUI {
	/// <summary>
	/// Unscaled time before which RefreshNewMark skips its work; starting at 0 lets the first call
	/// through.
	/// </summary>
	float m_fNewMarkUpdateTime = 0f;
	
	// Use this for initialization
	void Start () {
		// create object
		if(m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null) {
			// The prefab is instantiated only when no clone of it is found, so re-entering the tab
			// reuses the existing popup instead of stacking a second copy.
			GameObject pObj = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			
			// Attaches the new object under the Anchor node and registers it as a popup tagged
			// shopGold, so later name lookups and RemovePopupUI can find it.
			m_CUI.AddDynamicUI(pObj.transform, "Anchor");
			m_CUI.AddPopupUI(pObj.name, EChildID.shopGold);
			
			// The Tapjoy store content is requested only on this creation path, not when an
			// existing popup is reused.
			CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store);
		}
		else {
			// When the popup already exists, only its child ID is switched to shopGold.
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopGold);
		}
		
		// check tab
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.gold;
		
		// button setting
		// close button
		m_CUI.EditButtonLinkScript("Btt_close_shop_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		// Each button gets a target script and then a method name for the given trigger. The tab
		// and close buttons target m_CUI, so their handlers live there, while the reset button
		// below targets this component.
		m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		// tab button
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
		
		// Only the gold tab's highlight is turned on, and the item list replaces the gacha list.
		m_CUI.ActiveUI("seleted_tab_gacha", false);
		m_CUI.ActiveUI("seleted_tab_gold", true);
		m_CUI.ActiveUI("seleted_tab_Ruby", false);
		m_CUI.ActiveUI("seleted_tab_honor", false);
		m_CUI.ActiveUI("seleted_tab_winner", false);
		m_CUI.ActiveUI("seleted_tab_challenge", false);
		
		m_CUI.ActiveUI("shop_gacha_set", false);
		m_CUI.ActiveUI("shop_item_set", true);
		
		// Slots 1 to 8 (names ending 01 to 08) show the gold price icon and hide the icons of the
		// four other currencies.
		for(int i = 1; i < 9; i++) {
			m_CUI.ActiveUI("sprite_price_gold0" + i, true);
			m_CUI.ActiveUI("sprite_price_ruby0" + i, false);
			m_CUI.ActiveUI("sprite_price_honer0" + i, false);
			m_CUI.ActiveUI("sprite_price_winner0" + i, false);
			m_CUI.ActiveUI("sprite_price_challenge0" + i, false);
		}
		
		// The reset button is bound to this component with 705 as its data. EH_btn_reset_check
		// reads that value back and passes it to the shop control as a slot position.
		m_CUI.SetUIButtonEnabled("Btt_reset_shop_set", true);
		m_CUI.EditButtonLinkScript("Btt_reset_shop_set", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_reset_shop_set", "EH_btn_reset_check", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_reset_shop_set", 705, UIButtonMessage.Trigger.OnClick);
		
		// Each tab's event label is shown when the daily control returns a shopsale event index
		// above 0 for that tab's number: 1 gold, 2 ruby, 3 honor, 4 winner, 5 challenge. The gacha
		// label is always hidden.
		CDailyControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
		
		m_CUI.ActiveUI("Label_tab_gacha_event", false);
		m_CUI.ActiveUI("Label_tab_gold_event", pControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 1) > 0);
		m_CUI.ActiveUI("Label_tab_ruby_event", pControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 2) > 0);
		m_CUI.ActiveUI("Label_tab_honor_event", pControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 3) > 0);
		m_CUI.ActiveUI("Label_tab_winner_event", pControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 4) > 0);
		m_CUI.ActiveUI("Label_tab_challenge_event", pControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 5) > 0);
		
		// init scroll display
		InitScroll();
		
		// Forced, so the badges are set at once rather than waiting for the throttle used from
		// Update.
		RefreshNewMark(true);
	}
	
	void OnDestroy() {
	}
	
	void Awake() {
	}
	
	/// <summary>
	/// Sets the gacha, gold and cash new-mark badges from saved shop state. Update calls it every
	/// frame, but it does its work at most once per 0.1 seconds of unscaled time unless bForce is
	/// true.
	/// </summary>
	public void RefreshNewMark(bool bForce = false) {
		if(m_fNewMarkUpdateTime < Time.unscaledTime || bForce) {
			// Unscaled time is used so the throttle still advances when Time.timeScale is 0.
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
			
			CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
			DateTime currTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cShopSaveInfo pShopInfo = pUserInfo.pShopSaveInfo;
			
			// If the last cleared normal map index is 1010, all three badges are hidden and the
			// method returns before the tutorial and free-gacha checks.
			int iMapIndex = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
			
			if(iMapIndex == 1010) {
				// Each badge is touched only when GetParentActiveUI returns true for that name;
				// otherwise it is left as it was.
				if(m_CUI.GetParentActiveUI("new_mark_shop_gacha")) {
					m_CUI.ActiveUI("new_mark_shop_gacha", false);
				}
				
				if(m_CUI.GetParentActiveUI("new_mark_shop_gold")) {
					m_CUI.ActiveUI("new_mark_shop_gold", false);
				}
				
				if(m_CUI.GetParentActiveUI("new_mark_shop_cash")) {
					m_CUI.ActiveUI("new_mark_shop_cash", false);
				}
				
				return;
			}
			
			CTutorialControl pTutorialControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL) as CTutorialControl;
			
			// Tutorial order 20006 is used only as the fallback value for the gacha badge.
			bool bTutorialBookMark = pTutorialControl.CheckTutorialOrder(20006);
			
			// The gacha badge is on when a gold free gacha is ready (btFreeGachaGold above 0 and
			// dtFreeGachaGold not after the server time) or btFreeGachaRuby is above 0; otherwise
			// it takes the tutorial result. Example: btFreeGachaGold 1, dtFreeGachaGold one hour
			// ahead and btFreeGachaRuby 0 fall back to bTutorialBookMark.
			if(m_CUI.GetParentActiveUI("new_mark_shop_gacha")) {
				m_CUI.ActiveUI("new_mark_shop_gacha", (pShopInfo.btFreeGachaGold > 0 && DateTime.Compare(pShopInfo.dtFreeGachaGold, currTime) <= 0) || pShopInfo.btFreeGachaRuby > 0 ? true : bTutorialBookMark);
			}
			
			// Uses the same gold condition as the gacha badge, without the tutorial fallback;
			// !(Compare > 0) is the same test as Compare <= 0.
			if(m_CUI.GetParentActiveUI("new_mark_shop_gold")) {
				m_CUI.ActiveUI("new_mark_shop_gold", (pShopInfo.btFreeGachaGold > 0 && !(DateTime.Compare(pShopInfo.dtFreeGachaGold, currTime) > 0)));
			}
			
			// The cash badge depends only on the ruby free gacha count.
			if(m_CUI.GetParentActiveUI("new_mark_shop_cash")) {
				m_CUI.ActiveUI("new_mark_shop_cash", pShopInfo.btFreeGachaRuby > 0);
			}
		}
	}
	
	/// <summary>
	/// Returns false on every call and does nothing else.
	/// </summary>
	public override bool Escape() {
		return false;
	}
	
	// Update is called once per frame
	void Update () {
		// The 0.1 second throttle inside RefreshNewMark limits how often the badge logic actually
		// runs.
		RefreshNewMark();
		
		CShopControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
		// The tab key's decimal digits are parsed as yyyyMMddHH below, and the countdown targets
		// that hour plus three.
		long iTabKey = pControl.GetShopTabKey();

		// Keys whose decimal form is not exactly ten digits, such as 0, leave the label untouched
		// and never reach ParseExact.
		if (iTabKey.ToString().Length != 10) return;

		DateTime sTabTime = DateTime.ParseExact(iTabKey.ToString(), "yyyyMMddHH", null);
		// The three hours are added to the parsed hour. Example: a key whose hour digits are 09
		// counts down to 12:00 of the same day.
		sTabTime = sTabTime.AddHours(3);
		
		// The remaining time is measured against server time, not the device clock, and formatted
		// by m_CUI.TimeSpanToString.
		TimeSpan sTimeGap = sTabTime - CSingletonMono<CWebManager>.newInstance.GetServerTime();

		string strTime = m_CUI.TimeSpanToString(sTimeGap);
		
		m_CUI.EditUILabelText("txt_reset", "RESET (" + strTime + ")");
	}
	
	/// <summary>
	/// Fills the balance labels, the item-detail buttons and the gold shop slots from the saved
	/// shop list, and regenerates and saves that list when needed. Start calls it, and it runs
	/// again after each purchase or reset to redraw.
	/// </summary>
	public void InitScroll() {
		// init rb, gold, honeor, winner, challenge text
		int iHonorIdx = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
		int iWinnerIdx = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
		int iChallengeIdx = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);
		
		// Gold and cash come from user fields, and the other three balances are inventory counts
		// of items 400007, 400006 and 400008. Each is shown with separators via InsertComma.
		m_CUI.EditUILabelText("txt_gold_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		m_CUI.EditUILabelText("txt_ruby_shop", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		m_CUI.EditUILabelText("txt_honer_shop", m_CUI.InsertComma(iHonorIdx.ToString()));
		m_CUI.EditUILabelText("txt_winner_shop", m_CUI.InsertComma(iWinnerIdx.ToString()));
		m_CUI.EditUILabelText("txt_challenge_shop", m_CUI.InsertComma(iChallengeIdx.ToString()));

		// button parameter setting
		m_CUI.EditButtonLinkScript("gold_image_shop", m_CUI, UIButtonMessage.Trigger.OnPress);
		// Each currency icon gets press and release handlers on m_CUI. Only the press trigger
		// carries data: the index 899998, 899999, 400007, 400006 or 400008.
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
		
		// init item scroll
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
		CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
		CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
		
		// Saved shop state lives on the user info and is written to disk through
		// CFileControl.SaveFile.
		cShopSaveInfo pShopInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		
		long iTabKey = pShopControl.GetShopTabKey();
		List<stShopTab> lstTabInfo = new List<stShopTab>();
		
		// Category 0 is the key this tab uses in dicShopResetTime and dicShopTab, and
		// EH_btn_reset_shop uses the same key.
		byte btCategory = 0;
		
		// Set whenever saved shop data is added or replaced, so the file is written at most once,
		// at the end, and only if something changed.
		bool bSave = false;
		
		// On the first visit the reset time is seeded with the current key and the tab list with
		// an empty list, so the empty-count check below forces a regeneration at once.
		if(!pShopInfo.dicShopResetTime.ContainsKey(btCategory)) {
			pShopInfo.dicShopResetTime.Add(btCategory, iTabKey);
			
			bSave = true;
		}
		
		if(!pShopInfo.dicShopTab.ContainsKey(btCategory)) {
			pShopInfo.dicShopTab.Add(btCategory, lstTabInfo);
			
			bSave = true;
		}
		
		// The stored list is replaced when the saved key differs from the current key or the list
		// is empty. Example: a saved key from an earlier period gets new items from
		// GetShopTabItems(gold) and the current key stored. An equal key with a non-empty list
		// reuses the stored items, so slots stay the same across visits.
		if(pShopInfo.dicShopResetTime[btCategory] != iTabKey || pShopInfo.dicShopTab[btCategory].Count == 0) {
			lstTabInfo = pShopControl.GetShopTabItems(e_PriceType.gold);
			
			pShopInfo.dicShopResetTime[btCategory] = iTabKey;
			pShopInfo.dicShopTab[btCategory] = lstTabInfo;
		
			bSave = true;
		}
		else {
			// Index 0 equals btCategory here, so this reads the same entry checked above.
			lstTabInfo = pShopInfo.dicShopTab[0];
		}
		
		DateTime dt = DateTime.ParseExact(iTabKey.ToString(), "yyyyMMddHH", null);

		CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
		
		// Only shopsale index 1 applies here, floored to a whole percent; 0 or below means no
		// discount.
		int iEventSale = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 1));
		
		// Each entry names its own slot through btSlot, so widget names are built from that number
		// (slot 3 gives names ending "03"), not from the loop index.
		for(byte i = 0; i < lstTabInfo.Count; i++) {
			CItem.e_Type btItemType = pItemControl.GetItemType(lstTabInfo[i].iItemIndex);
			
			// One type sprite is shown per slot, and rune items also show the grade sprite. Types
			// other than these five hide all of them.
			m_CUI.ActiveUI("sprite_item_rune0" + lstTabInfo[i].btSlot, btItemType == CItem.e_Type.rune);
			m_CUI.ActiveUI("sprite_item_grade0" + lstTabInfo[i].btSlot, btItemType == CItem.e_Type.rune);
			m_CUI.ActiveUI("sprite_item_material0" + lstTabInfo[i].btSlot, btItemType == CItem.e_Type.material);
			m_CUI.ActiveUI("sprite_item_etc0" + lstTabInfo[i].btSlot, btItemType == CItem.e_Type.etc);
			m_CUI.ActiveUI("sprite_item_part0" + lstTabInfo[i].btSlot, btItemType == CItem.e_Type.part);
			m_CUI.ActiveUI("sprite_item_relic0" + lstTabInfo[i].btSlot, btItemType == CItem.e_Type.relic);
			m_CUI.ActiveUI("txt_event_shop0" + lstTabInfo[i].btSlot, iEventSale > 0);
			
			int iPrice = lstTabInfo[i].iPrice;
			
			if(iEventSale > 0) {
				m_CUI.EditUILabelText("txt_event_shop0" + lstTabInfo[i].btSlot, "EVENT SALE\n" + iEventSale + "%");
				
				// The discount is floored, so the shown price keeps the remainder. Example: price
				// 999 at 15% gives 999 × 0.15 = 149.85, floored to 149, so 850 is shown.
				// EH_btn_BuyExChange and EH_btn_BuyExchangeOK repeat this formula, and all three
				// must stay in step.
				iPrice -= Mathf.FloorToInt(iPrice * (iEventSale / 100f));
			}
			
			m_CUI.EditUILabelText("txt_item_price0" + lstTabInfo[i].btSlot, m_CUI.InsertComma(iPrice.ToString()));
			
			m_CUI.EditUILabelText("txt_item_count0" + lstTabInfo[i].btSlot, "x" + m_CUI.InsertComma(lstTabInfo[i].iItemCount.ToString()));
			
			// Slot buttons target this component, so EH_btn_buy_item here handles the click.
			m_CUI.EditButtonLinkScript("Btt_item0" + lstTabInfo[i].btSlot, this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_item0" + lstTabInfo[i].btSlot, "EH_btn_buy_item", UIButtonMessage.Trigger.OnClick);
			
			// dicShopGold maps a slot to the tab key of its last purchase. Since keys are
			// yyyyMMddHH numbers, a stored key below the current key means an earlier period and
			// the slot can be bought again. An equal or higher key disables the button and shows
			// the sold label.
			if(pShopInfo.dicShopGold.ContainsKey(lstTabInfo[i].btSlot)) {
				m_CUI.SetUIButtonEnabled("Btt_item0" + lstTabInfo[i].btSlot, pShopInfo.dicShopGold[lstTabInfo[i].btSlot] < iTabKey);
			
				m_CUI.ActiveUI("txt_item_sell_ok0" + lstTabInfo[i].btSlot, pShopInfo.dicShopGold[lstTabInfo[i].btSlot] >= iTabKey);
			}
			else {
				// A slot that has never been bought is enabled, with no sold label.
				m_CUI.SetUIButtonEnabled("Btt_item0" + lstTabInfo[i].btSlot, true);
				
				m_CUI.ActiveUI("txt_item_sell_ok0" + lstTabInfo[i].btSlot, false);
			}
			
			// The whole stShopTab is stored as button data, and EH_btn_buy_item reads it back by
			// the clicked object's name.
			m_CUI.SetUIData("Btt_item0" + lstTabInfo[i].btSlot, lstTabInfo[i]);
			
			// Name, icon and rarity colour are filled per type. The rune grade is cast to byte for
			// both the "rarity_" sprite name and the mastery colour lookup. Types without a case
			// here get no name or icon.
			switch(btItemType) {
				case CItem.e_Type.rune:
					stRuneInfo sRI = pItemControl.GetRuneInfo(lstTabInfo[i].iItemIndex);
					
					m_CUI.EditUISprite("sprite_item_rune0" + lstTabInfo[i].btSlot, sRI.strIcon);
					
					m_CUI.EditUILabelText("txt_item_name0" + lstTabInfo[i].btSlot, sRI.iCodeName);
					m_CUI.EditUISprite("sprite_item_grade0" + lstTabInfo[i].btSlot, "rarity_" + (byte)sRI.eGrade);
					m_CUI.SetColor("sprite_item_rarity0" + lstTabInfo[i].btSlot, pAdvanceControl.GetMasteryColor((byte)sRI.eGrade));
					
					break;
					
				case CItem.e_Type.material:
					stMaterialInfo sMI = pItemControl.GetMaterialInfo(lstTabInfo[i].iItemIndex);
					
					m_CUI.EditUISprite("sprite_item_material0" + lstTabInfo[i].btSlot, sMI.strIcon);
					
					m_CUI.EditUILabelText("txt_item_name0" + lstTabInfo[i].btSlot, sMI.iCodeName);
					m_CUI.SetColor("sprite_item_rarity0" + lstTabInfo[i].btSlot, pAdvanceControl.GetMasteryColor(sMI.btGrade));
					
					break;
					
				case CItem.e_Type.etc:
					stEtcInfo sEI = pItemControl.GetEtcInfo(lstTabInfo[i].iItemIndex);
					
					m_CUI.EditUISprite("sprite_item_etc0" + lstTabInfo[i].btSlot, sEI.strIcon);
					
					m_CUI.EditUILabelText("txt_item_name0" + lstTabInfo[i].btSlot, sEI.iCodeName);
					m_CUI.SetColor("sprite_item_rarity0" + lstTabInfo[i].btSlot, pAdvanceControl.GetMasteryColor(sEI.btGrade));
					
					break;
				
				case CItem.e_Type.part:
					stPartInfo sPI = pItemControl.GetPartInfo(lstTabInfo[i].iItemIndex);
					
					m_CUI.EditUISprite("sprite_item_part0" + lstTabInfo[i].btSlot, sPI.strIcon);
					
					m_CUI.EditUILabelText("txt_item_name0" + lstTabInfo[i].btSlot, sPI.iCodeName);
					m_CUI.SetColor("sprite_item_rarity0" + lstTabInfo[i].btSlot, pAdvanceControl.GetMasteryColor(sPI.btGrade));
					
					break;
					
				case CItem.e_Type.relic:
					stRelicInfo sRELI = pItemControl.GetRelicInfo(lstTabInfo[i].iItemIndex);
					
					m_CUI.EditUISprite("sprite_item_relic0" + lstTabInfo[i].btSlot, sRELI.strIcon);
					
					m_CUI.EditUILabelText("txt_item_name0" + lstTabInfo[i].btSlot, sRELI.iCodeName);
					m_CUI.SetColor("sprite_item_rarity0" + lstTabInfo[i].btSlot, pAdvanceControl.GetMasteryColor(sRELI.btGrade));
					
					break;
			}
		}
		
		// Written only when bSave was set above.
		if(bSave) CSingleton<CFileControl>.Instance.SaveFile();
	}
	
	/// <summary>
	/// Click handler for a slot button: looks up the stShopTab stored under the clicked object's
	/// name and opens the confirmation popup. Returns early when no data is stored or the item
	/// index is 0.
	/// </summary>
	void EH_btn_buy_item(object data) {
		if(m_CUI.GetUIData((data as GameObject).name) == null) return;
		
		stShopTab sSI = (stShopTab)m_CUI.GetUIData((data as GameObject).name);
		
		if(sSI.iItemIndex == 0) return;
		
		EH_btn_BuyExChange(sSI);
	}
	
	/// <summary>
	/// Builds the purchase confirmation popup for one shop entry. It shows the discounted price,
	/// the currency icon, the item count and the item details for each type, and stores the entry
	/// on the confirm button for EH_btn_BuyExchangeOK.
	/// </summary>
	void EH_btn_BuyExChange(stShopTab sShopTab) {
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		
		GameObject pObj = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		
		// The suffix goes to AddDynamicUI and is appended to every child name looked up below.
		// EH_btn_BuyExchangeOK removes the popup by the clone name plus this same suffix.
		string addPostFix = "_item";
		
		// add ui
		m_CUI.AddDynamicUI(pObj.transform, "Anchor", addPostFix);
		m_CUI.AddPopupUI(pObj.name);
		
		CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
		
		int iEventSale = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 1));
		
		m_CUI.EditButtonLinkScript("Btt_shop_buy_item" + addPostFix, this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_shop_buy_item" + addPostFix, "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		// The entry is handed to the confirm button, so EH_btn_BuyExchangeOK gets the same slot,
		// item and base price.
		m_CUI.SetUIData("Btt_shop_buy_item" + addPostFix, sShopTab, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript("Btt_close" + addPostFix, m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close" + addPostFix, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI("txt_event_sale" + addPostFix, iEventSale > 0);
		
		int iPrice = sShopTab.iPrice;
		
		if(iEventSale > 0) {
			m_CUI.EditUILabelText("txt_event_sale" + addPostFix, "EVENT SALE " + iEventSale + "%");
			
			iPrice -= Mathf.FloorToInt(iPrice * (iEventSale / 100f));
		}
		
		m_CUI.EditUILabelText("popup_txt_cost_buy_item_num" + addPostFix, m_CUI.InsertComma(iPrice.ToString()));
		
		CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
		
		CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
		
		CItem.e_Type btType = pItemControl.GetItemType(sShopTab.iItemIndex);
		
		int iItemIndex = sShopTab.iItemIndex;
		
		// Slot sprites are toggled by type first. For group items all six start hidden, and the
		// group case below turns on at most one.
		m_CUI.ActiveUI("sprite_rune_slot" + addPostFix, btType == CItem.e_Type.rune);
		m_CUI.ActiveUI("sprite_material_slot" + addPostFix, btType == CItem.e_Type.material);
		m_CUI.ActiveUI("sprite_etc_slot" + addPostFix, btType == CItem.e_Type.etc);
		m_CUI.ActiveUI("sprite_part_slot" + addPostFix, btType == CItem.e_Type.part);
		m_CUI.ActiveUI("sprite_relic_slot" + addPostFix, btType == CItem.e_Type.relic);
		m_CUI.ActiveUI("sprite_char_slot" + addPostFix, btType == CItem.e_Type.character);
	
		// The grade sprite is for runes only. The base status line shows for runes and relics, and
		// also for etc items of group 12 below.
		m_CUI.ActiveUI("sprite_item_grade" + addPostFix, btType == CItem.e_Type.rune);
	
		m_CUI.ActiveUI("txt_item_base_Status" + addPostFix, btType == CItem.e_Type.rune || btType == CItem.e_Type.relic);
		
		m_CUI.EditUILabelText("txt_slot_num" + addPostFix, "x" + sShopTab.iItemCount);
		
		// The icon sprite is chosen by the entry's price type; a type outside these five leaves
		// the prefab's sprite as it is.
		switch(sShopTab.ePriceType) {
			case e_PriceType.gold:
				m_CUI.EditUISprite("popup_image_gold" + addPostFix, "image_cash");
				break;
			case e_PriceType.cash:
				m_CUI.EditUISprite("popup_image_gold" + addPostFix, "cash02");
				break;
			case e_PriceType.honer:
				m_CUI.EditUISprite("popup_image_gold" + addPostFix, "stone_coin_1");
				break;
			case e_PriceType.winner:
				m_CUI.EditUISprite("popup_image_gold" + addPostFix, "stone_coin_0");
				break;
			case e_PriceType.challenge:
				m_CUI.EditUISprite("popup_image_gold" + addPostFix, "stone_coin_3");
				break;
		}
		
		// Item 상세 정보
		m_CUI.EditButtonLinkScript("Btt_buy_item_element" + addPostFix, m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction("Btt_buy_item_element" + addPostFix, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		// Press and release both carry the item index here, unlike the currency icons in
		// InitScroll, where only press has data.
		m_CUI.SetUIData("Btt_buy_item_element" + addPostFix, iItemIndex, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript("Btt_buy_item_element" + addPostFix, m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction("Btt_buy_item_element" + addPostFix, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData("Btt_buy_item_element" + addPostFix, iItemIndex, UIButtonMessage.Trigger.OnRelease);

		switch(btType) {
			case CItem.e_Type.rune:
				stRuneInfo sRI = pItemControl.GetRuneInfo(iItemIndex);
				
				m_CUI.EditUISprite("sprite_rune_slot" + addPostFix, sRI.strIcon);
			
				m_CUI.EditUISprite("sprite_item_grade" + addPostFix, "rarity_" + (byte)sRI.eGrade);
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sRI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sRI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sRI.iCodeOption);
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor((byte)sRI.eGrade));
				m_CUI.EditUILabelText("txt_item_base_Status" + addPostFix, m_CUI.strRuneOption(null, sRI));
				
				break;
				
			case CItem.e_Type.material:
				stMaterialInfo sMI = pItemControl.GetMaterialInfo(iItemIndex);
				
				m_CUI.EditUISprite("sprite_material_slot" + addPostFix, sMI.strIcon);
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sMI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sMI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sMI.iCodeOption);
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor(sMI.btGrade));
				
				break;
				
			case CItem.e_Type.etc:
				stEtcInfo sEI = pItemControl.GetEtcInfo(iItemIndex);
				
				m_CUI.EditUISprite("sprite_etc_slot" + addPostFix, sEI.strIcon);
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sEI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sEI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sEI.iCodeOption);
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor(sEI.btGrade));
				
				// Etc items in group 12 also get a base status line: text 10000003 followed by "+"
				// and fEtcValue floored, so 12.7 shows "+12".
				if(sEI.btGroup == 12) {
					m_CUI.ActiveUI("txt_item_base_Status" + addPostFix, true);
					m_CUI.EditUILabelText("txt_item_base_Status" + addPostFix, pLanguageControl.GetText(10000003) + " +" + Mathf.FloorToInt(sEI.fEtcValue));
				}
				
				break;
			
			case CItem.e_Type.part:
				stPartInfo sPI = pItemControl.GetPartInfo(iItemIndex);
				
				m_CUI.EditUISprite("sprite_part_slot" + addPostFix, sPI.strIcon);
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sPI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sPI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sPI.iCodeOption);
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor(sPI.btGrade));
				
				break;
				
			case CItem.e_Type.relic:
				stRelicInfo sRELI = pItemControl.GetRelicInfo(iItemIndex);
				
				m_CUI.EditUISprite("sprite_relic_slot" + addPostFix, sRELI.strIcon);
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sRELI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sRELI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sRELI.iCodeOption);
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor(sRELI.btGrade));
				m_CUI.EditUILabelText("txt_item_base_Status" + addPostFix, m_CUI.strRelricOption(sRELI));
					
				break;
		
			case CItem.e_Type.character:
				stItemChaInfo sChaI = pItemControl.GetItemChaInfo(iItemIndex);
				
				m_CUI.EditUISprite("sprite_char_slot" + addPostFix, sChaI.strIcon);
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sChaI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sChaI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sChaI.iCodeOption);
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor(sChaI.btGrade));
				
				break;
			
			case CItem.e_Type.group:
				stGroupInfo sGI = pItemControl.GetGroupInfo(iItemIndex);
				
				m_CUI.SetColor("sprite_slot_rarity" + addPostFix, pAdvanceControl.GetMasteryColor(sGI.btGrade));
				
				// Each slot sprite's atlas is checked in the order rune, material, etc, part,
				// relic, character, and only the first that holds the group icon is shown. If none
				// holds it, no slot sprite is visible.
				if(m_CUI.GetUISpriteDataAtlas("sprite_rune_slot" + addPostFix, sGI.strIcon) != null) {
					m_CUI.ActiveUI("sprite_rune_slot" + addPostFix, true);
					m_CUI.EditUISprite("sprite_rune_slot" + addPostFix, sGI.strIcon);
				}
				else if(m_CUI.GetUISpriteDataAtlas("sprite_material_slot" + addPostFix, sGI.strIcon) != null) {
					m_CUI.ActiveUI("sprite_material_slot" + addPostFix, true);
					m_CUI.EditUISprite("sprite_material_slot" + addPostFix, sGI.strIcon);
				}
				else if(m_CUI.GetUISpriteDataAtlas("sprite_etc_slot" + addPostFix, sGI.strIcon) != null) {
					m_CUI.ActiveUI("sprite_etc_slot" + addPostFix, true);
					m_CUI.EditUISprite("sprite_etc_slot" + addPostFix, sGI.strIcon);
				}
				else if(m_CUI.GetUISpriteDataAtlas("sprite_part_slot" + addPostFix, sGI.strIcon) != null) {
					m_CUI.ActiveUI("sprite_part_slot" + addPostFix, true);
					m_CUI.EditUISprite("sprite_part_slot" + addPostFix, sGI.strIcon);
				}
				else if(m_CUI.GetUISpriteDataAtlas("sprite_relic_slot" + addPostFix, sGI.strIcon) != null) {
					m_CUI.ActiveUI("sprite_relic_slot" + addPostFix, true);
					m_CUI.EditUISprite("sprite_relic_slot" + addPostFix, sGI.strIcon);
				}
				else if(m_CUI.GetUISpriteDataAtlas("sprite_char_slot" + addPostFix, sGI.strIcon) != null) {
					m_CUI.ActiveUI("sprite_char_slot" + addPostFix, true);
					m_CUI.EditUISprite("sprite_char_slot" + addPostFix, sGI.strIcon);
				}
				
				m_CUI.EditUILabelText("txt_item_name" + addPostFix, sGI.iCodeName);
				m_CUI.EditUILabelText("txt_item_ex" + addPostFix, sGI.iCodeExplain);
				m_CUI.EditUILabelText("txt_item_type" + addPostFix, sGI.iCodeOption);
				
				break;
		}
	}
	
	/// <summary>
	/// Confirm handler: closes the popup and recomputes the discounted price. With enough gold it
	/// records the purchase, grants the item, spends the gold, runs quests, plays the gacha effect,
	/// saves and redraws.
	/// </summary>
	void EH_btn_BuyExchangeOK(object data) {
		if(m_CUI.GetUIData((data as GameObject).name) == null) return;
		
		stShopTab sShopTab = (stShopTab)m_CUI.GetUIData((data as GameObject).name);
		
		string addPostFix = "_item";
		
		// The popup is removed before the gold check, so it is gone even when the need-gold popup
		// opens instead.
		m_CUI.RemovePopupUI("popup_buy_item_Panel(Clone)" + addPostFix, true);
		
		CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
		
		// The sale percent is read again rather than taken from the popup, so the charge uses the
		// event value at confirm time.
		int iEventSale = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 1));
		
		int iPrice = sShopTab.iPrice;
		
		if(iEventSale > 0) {
			iPrice -= Mathf.FloorToInt(iPrice * (iEventSale / 100f));
		}
		
		// A price equal to the balance is allowed; only a price strictly above the gold balance
		// stops the purchase.
		if(iPrice > CSingleton<CClient>.Instance.pUser.pUserInfo.iGold) {
			m_CUI.OpenNeedGoldPopup();
			
			return;
		}
		
		CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
		
		cShopSaveInfo pShopInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		
		long iTabKey = pShopControl.GetShopTabKey();
		
		// Stores the current key for this slot. InitScroll then finds the stored key equal to the
		// current key and disables the slot until the key grows.
		if(pShopInfo.dicShopGold.ContainsKey(sShopTab.btSlot)) {
			pShopInfo.dicShopGold[sShopTab.btSlot] = iTabKey;
		}
		else {
			pShopInfo.dicShopGold.Add(sShopTab.btSlot, iTabKey);
		}
		
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(sShopTab.iItemIndex, sShopTab.iItemCount);
		
		// Gold is reduced by the discounted price, and the same amount feeds the useGold quest
		// action.
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= iPrice;
		
		// 퀘스트
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, iPrice, 0, 0, 0);
		
		// Index and count are appended in step to m_CUI's two gacha lists before
		// GachaEffectInvoke, so their positions match.
		m_CUI.m_lstGachaIndex.Add(sShopTab.iItemIndex);
		m_CUI.m_lstGachaCount.Add(sShopTab.iItemCount);

		m_CUI.GachaEffectInvoke();
		
		int iCnt = 1;
		
		// Quest Action
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, sShopTab.iItemIndex, iCnt);
		
		// Saved before the redraw, so the recorded purchase and balances are on disk first.
		CSingleton<CFileControl>.Instance.SaveFile();

		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		
		// Redraws slots and balances; the bought slot now comes up disabled with its sold label.
		InitScroll();
		
		// The inventory UI is reset only if its singleton instance exists.
		if(CSingletonMono<CChildInventoryUI>.Instance != null) {
			CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
		}
		
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopTab.iItemIndex.ToString());
	}
	
	/// <summary>
	/// Reset button handler: reads the number stored on the button (705 from Start) and looks up
	/// that shop item. With enough cash it opens a confirmation popup showing the item's cash
	/// price.
	/// </summary>
	void EH_btn_reset_check(object data) {
		if(m_CUI.GetUIData((data as GameObject).name) == null) return;
		
		int iSlotPosition = (int)m_CUI.GetUIData((data as GameObject).name);
		
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
		
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		
		stShopItem sSIrp = pShopControl.GetShopItemInfo(iSlotPosition);
		
		// An item index of 0 means no popup is opened.
		if(sSIrp.iIndex == 0) return;
		
		// Cash is checked here before the popup opens and again in EH_btn_reset_shop at confirm
		// time.
		if(sSIrp.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash) {
			m_CUI.OpenNeedCashPopup();
	
			return;
		}
		
		GameObject pObj = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));
		
		string addPostFix = "_item";
		
		// add ui
		m_CUI.AddDynamicUI(pObj.transform, "Anchor", addPostFix);
		// Registered under the clone name plus the suffix, the same suffix AddDynamicUI applies to
		// child names.
		m_CUI.AddPopupUI("popup_buy_item_Q_Panel(Clone)" + addPostFix);
		
		// 구매 처리 버튼
		m_CUI.EditButtonLinkScript("Btt_buy_item_Q_ok" + addPostFix, this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_item_Q_ok" + addPostFix, "EH_btn_reset_shop", UIButtonMessage.Trigger.OnClick);
		// The whole stShopItem is stored on the OK button, so EH_btn_reset_shop needs no second
		// lookup.
		m_CUI.SetUIData("Btt_buy_item_Q_ok" + addPostFix, sSIrp, UIButtonMessage.Trigger.OnClick);

		// 구매 창 닫기 버튼
		m_CUI.EditButtonLinkScript("Btt_buy_item_Q_cancel" + addPostFix, m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_buy_item_Q_cancel" + addPostFix, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		// 구매 항목 이름
		m_CUI.EditUILabelText("popup_txt_goods" + addPostFix, sSIrp.iNameCode);
		
		// 설명
		m_CUI.EditUILabelText("popup_txt_help" + addPostFix,  pLanguageControl.GetText(10006050) + " " + pLanguageControl.GetText(20000716));
		
		// 젬 비용
		m_CUI.ActiveUI("cash_group" + addPostFix, true);
		// Shows the cash price and, in the next label, the current cash balance, both with
		// separators.
		m_CUI.EditUILabelText("cash_price" + addPostFix, m_CUI.InsertComma(sSIrp.iPriceCash.ToString()));
		
		// 보유량
		m_CUI.EditUILabelText("txt_cash_image001" + addPostFix, m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
	}
	
	/// <summary>
	/// Confirms the paid reset: closes the popup, charges the cash price and bumps the reset count.
	/// It then stamps the current key, draws a new gold item list, clears all slot purchase
	/// records, saves and redraws.
	/// </summary>
	void EH_btn_reset_shop(object data) {
		if(m_CUI.GetUIData((data as GameObject).name) == null) return;
		
		stShopItem sSIrp = (stShopItem)m_CUI.GetUIData((data as GameObject).name);

		// The popup is removed first, so the early returns below still leave it closed.
		m_CUI.RemovePopupUI();
		
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
				
		if(sSIrp.iIndex == 0) return;
		
		// Runs the same balance test as EH_btn_reset_check, this time against the cash held at
		// confirm time; an equal balance is enough.
		if(sSIrp.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash) {
			m_CUI.OpenNeedCashPopup();
	
			return;
		}
		
		cShopSaveInfo pShopInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= sSIrp.iPriceCash;
		
		// 퀘스트
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, sSIrp.iPriceCash, 0, 0, 0);
		
		long iTabKey = pShopControl.GetShopTabKey();
		
		byte btCategory = 0;
		
		// The reset count for category 0 starts at 1 on the first reset and grows by 1 each time
		// after that.
		if(!pShopInfo.dicShopResetcount.ContainsKey(btCategory)) {
			pShopInfo.dicShopResetcount.Add(btCategory, 1);
		}
		else {
			pShopInfo.dicShopResetcount[btCategory] += 1;
		}
		
		// Stamping the current key makes InitScroll treat the new list as belonging to this period
		// rather than regenerating it.
		if(!pShopInfo.dicShopResetTime.ContainsKey(btCategory)) {
			pShopInfo.dicShopResetTime.Add(btCategory, iTabKey);
		}
		else {
			pShopInfo.dicShopResetTime[btCategory] = iTabKey;
		}
		
		// Indexer assignment, so it works whether or not the category key already exists.
		pShopInfo.dicShopTab[btCategory] = pShopControl.GetShopTabItems(e_PriceType.gold);
		
		// Clearing every slot record re-enables all slot buttons and hides every sold label on the
		// next InitScroll.
		pShopInfo.dicShopGold.Clear();
		
		
		CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
		
		pSoundControl.Play("fx_Get_item");
		
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		
		// Saved before InitScroll redraws from the stored list.
		CSingleton<CFileControl>.Instance.SaveFile();
		
		InitScroll();
		
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sSIrp.iItemIndex.ToString());
	}
}
