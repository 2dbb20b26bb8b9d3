/*
 * Runs the ruby (cash) tab of the shop popup. Start builds or reuses the shop panel, wires its tab
 * buttons and shows only the ruby-priced widgets. InitScroll then fills the item slots from a list
 * cached in the player's cShopSaveInfo under key 1, and rebuilds that list whenever the shop tab
 * key changes. Update throttles the new-mark refresh and redraws the reset countdown every frame.
 * A purchase goes from a slot button to EH_btn_buy_item, then to the confirmation popup built by
 * EH_btn_BuyExChange, then to EH_btn_BuyExchangeOK, which charges cash, marks the slot as bought
 * under the current key, saves and redraws. The reset button follows the same popup pattern
 * through EH_btn_reset_check and EH_btn_reset_shop.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Every widget is reached by name through m_CUI, so the name prefixes here must match the panel
/// and popup prefabs. Handlers are bound as a pair of calls: EditButtonLinkScript picks the
/// receiving object (this or m_CUI), and EditButtonLinkFunction names the method to call on it.
/// </summary>
public class CChildShopCashUI : CChildUI
{
	/// <summary>
	/// Unscaled time after which RefreshNewMark may run again without being forced. It starts at 0,
	/// so the first unforced call always passes.
	/// </summary>
	private float m_fNewMarkUpdateTime;

	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	private void Start()
	{
		// The panel is looked up by its Unity clone name. A second Start therefore reuses the
		// existing panel instead of stacking another copy.
		if ((UnityEngine.Object)this.m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == (UnityEngine.Object)null)
		{
			// Only on first creation: the prefab is instantiated, attached under the "Anchor" node
			// with no name suffix, and registered as a popup owned by the shopCash child.
			UnityEngine.GameObject pPanel = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			this.m_CUI.AddDynamicUI(pPanel.transform, "Anchor", string.Empty);
			this.m_CUI.AddPopupUI(pPanel.name, CChildUI.EChildID.shopCash);
			// The Tapjoy store content is requested only when the panel is newly created, not when
			// an existing panel is reused. The returned flag leads to no action.
			if (false == CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store))
			{
			}
		}
		else
		{
			// The panel is already open, for example when switching from another tab. Only its
			// owning child id is retargeted to this tab.
			this.m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", CChildUI.EChildID.shopCash);
		}
		// The global tab marker is set before the buttons are rebound, so other code reading
		// eShopTab sees the ruby tab while this child is active.
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.cash;
		// The close button and all tab buttons go to handlers on m_CUI, not on this child. The
		// ruby tab button routes to EH_btn_GoShopCash, which belongs to the same tab.
		this.m_CUI.EditButtonLinkScript("Btt_close_shop_set", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_shop_tab_gacha", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_shop_tab_gacha", "EH_btn_GoShopGacha", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_shop_tab_gold", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_shop_tab_gold", "EH_btn_GoShopGold", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_shop_tab_Ruby", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_shop_tab_Ruby", "EH_btn_GoShopCash", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_shop_tab_honor", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_shop_tab_honor", "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_shop_tab_winner", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_shop_tab_winner", "EH_btn_GoShopWinner", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_shop_tab_challenge", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_shop_tab_challenge", "EH_btn_GoShopChallenge", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_event_shop_set", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_event_shop_set", "EH_btn_GoEventCloseShop", UIButtonMessage.Trigger.OnClick);
		// Exactly one tab highlight is on, the ruby one. The gacha set is hidden and the shared
		// item set is shown, because the gold, ruby, honor, winner and challenge tabs share one
		// item layout.
		this.m_CUI.ActiveUI("seleted_tab_gacha", false, false);
		this.m_CUI.ActiveUI("seleted_tab_gold", false, false);
		this.m_CUI.ActiveUI("seleted_tab_Ruby", true, false);
		this.m_CUI.ActiveUI("seleted_tab_honor", false, false);
		this.m_CUI.ActiveUI("seleted_tab_winner", false, false);
		this.m_CUI.ActiveUI("seleted_tab_challenge", false, false);
		this.m_CUI.ActiveUI("shop_gacha_set", false, false);
		this.m_CUI.ActiveUI("shop_item_set", true, false);
		// Slots 1 through 8: btSlot stops once it reaches 9. Each slot's price sprite name is a
		// prefix plus the slot number, and only the ruby price sprite stays visible. Slots not in
		// the current list keep whatever InitScroll last drew.
		for (byte btSlot = 1; btSlot < 9; btSlot += 1)
		{
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_price_gold0",
				btSlot
			}), false, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_price_ruby0",
				btSlot
			}), true, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_price_honer0",
				btSlot
			}), false, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_price_winner0",
				btSlot
			}), false, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_price_challenge0",
				btSlot
			}), false, false);
		}
		// The reset button is bound to this child, not to m_CUI. It carries the int 0x2C1, which
		// EH_btn_reset_check reads back and looks up with GetShopItemInfo to get the reset price.
		this.m_CUI.SetUIButtonEnabled("Btt_reset_shop_set", true, false);
		this.m_CUI.EditButtonLinkScript("Btt_reset_shop_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_reset_shop_set", "EH_btn_reset_check", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_reset_shop_set", 0x2C1, UIButtonMessage.Trigger.OnClick);
		// For each tab, its sale badge shows when the daily control reports a shopsale event index
		// above 0 for that tab's number: 1 gold, 2 ruby, 3 honor, 4 winner, 5 challenge. The gacha
		// badge is always hidden.
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		this.m_CUI.ActiveUI("Label_tab_gacha_event", false, false);
		this.m_CUI.ActiveUI("Label_tab_gold_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 1) > 0, false);
		this.m_CUI.ActiveUI("Label_tab_ruby_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 2) > 0, false);
		this.m_CUI.ActiveUI("Label_tab_honor_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 3) > 0, false);
		this.m_CUI.ActiveUI("Label_tab_winner_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 4) > 0, false);
		this.m_CUI.ActiveUI("Label_tab_challenge_event", cDailyControl.GetSpecialEventIndex(e_EventSpecial.shopsale, 5) > 0, false);
		// Slots are drawn before the marks. The forced refresh bypasses the 0.1 s throttle so the
		// marks are correct on the first frame.
		this.InitScroll();
		this.RefreshNewMark(true);
	}

	/// <summary>
	/// Updates the red "new" marks on the gacha, gold and cash tabs from the saved free-gacha
	/// state. Unless bForce is set, it runs at most once per 0.1 s of unscaled time, so calling it
	/// every frame from Update stays cheap.
	/// </summary>
	public void RefreshNewMark(bool bForce = false)
	{
		// The check is strict. If the last refresh set the field to 5.10, a frame at exactly 5.10
		// is skipped and the next later frame runs.
		if (this.m_fNewMarkUpdateTime < UnityEngine.Time.unscaledTime || bForce)
		{
			// The throttle time is stamped before the early return below, so the hide-all branch
			// is also limited to one run per 0.1 s.
			this.m_fNewMarkUpdateTime = UnityEngine.Time.unscaledTime + 0.1f;
			CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
			// When the last cleared normal map equals 1010, all three marks are hidden and the
			// free-gacha checks are skipped entirely.
			int lastClearMapInfo = cMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
			if (lastClearMapInfo == 1010)
			{
				// Each mark is touched only when GetParentActiveUI reports it as active, so tabs
				// whose mark objects are currently inactive keep their state.
				if (this.m_CUI.GetParentActiveUI("new_mark_shop_gacha"))
				{
					this.m_CUI.ActiveUI("new_mark_shop_gacha", false, false);
				}
				if (this.m_CUI.GetParentActiveUI("new_mark_shop_gold"))
				{
					this.m_CUI.ActiveUI("new_mark_shop_gold", false, false);
				}
				if (this.m_CUI.GetParentActiveUI("new_mark_shop_cash"))
				{
					this.m_CUI.ActiveUI("new_mark_shop_cash", false, false);
				}
				return;
			}
			CTutorialControl cTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			// A true tutorial-order check for 20006 forces the gacha mark on, even with no free
			// pulls.
			bool active = cTutorialControl.CheckTutorialOrder(20006);
			// The gacha mark combines both free-pull cases. A free gold pull counts only when
			// btFreeGachaGold > 0 and dtFreeGachaGold is at or before server time (Compare <= 0).
			// A free ruby pull counts whenever btFreeGachaRuby > 0. With gold count 1 but a
			// cooldown still running, and ruby count 0, the mark shows only if the tutorial flag
			// is set.
			if (this.m_CUI.GetParentActiveUI("new_mark_shop_gacha"))
			{
				this.m_CUI.ActiveUI("new_mark_shop_gacha", (pShopSaveInfo.btFreeGachaGold > 0 && DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, serverTime) <= 0) || pShopSaveInfo.btFreeGachaRuby > 0 || active, false);
			}
			if (this.m_CUI.GetParentActiveUI("new_mark_shop_gold"))
			{
				// The gold tab mark uses only the gold condition, including its cooldown time.
				this.m_CUI.ActiveUI("new_mark_shop_gold", pShopSaveInfo.btFreeGachaGold > 0 && DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, serverTime) <= 0, false);
			}
			if (this.m_CUI.GetParentActiveUI("new_mark_shop_cash"))
			{
				// The cash tab mark depends only on the ruby free-pull count and has no time
				// check.
				this.m_CUI.ActiveUI("new_mark_shop_cash", pShopSaveInfo.btFreeGachaRuby > 0, false);
			}
		}
	}

	/// <summary>
	/// Always returns false for an escape request. The method does no other work, such as closing
	/// the panel.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	/// <summary>
	/// Runs every frame. The new-mark refresh is throttled inside RefreshNewMark, but the countdown
	/// label is rebuilt on every frame.
	/// </summary>
	private void Update()
	{
		this.RefreshNewMark(false);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		long shopTabKey = cShopControl.GetShopTabKey();
		// The key is used only when its decimal text has exactly 10 digits, read as yyyyMMddHH. A
		// shorter key, a longer key, or a negative one (the minus sign adds a character) leaves
		// the label unchanged. Ten digits that don't form a valid date or hour make ParseExact
		// throw.
		if (shopTabKey.ToString().Length != 10)
		{
			return;
		}
		DateTime dateTime = DateTime.ParseExact(shopTabKey.ToString(), "yyyyMMddHH", null);
		// The displayed reset moment is three hours after the hour encoded in the key. With a key
		// whose hour field is 09, the countdown targets 12:00 on that day, measured against the
		// web manager's server time, not local time.
		dateTime = dateTime.AddHours(3.0);
		TimeSpan timeSpan = dateTime - CSingletonMono<CWebManager>.newInstance.GetServerTime();
		string strTimeLeft = this.m_CUI.TimeSpanToString(timeSpan);
		this.m_CUI.EditUILabelText("txt_reset", this.m_CUI.SbString(new object[]
		{
			"RESET (",
			strTimeLeft,
			")"
		}));
	}

	/// <summary>
	/// Redraws the currency counters and every item slot for the current tab key. It is called from
	/// Start, after a purchase and after a paid reset, so it must be safe to repeat: each call
	/// rebinds the same buttons and data.
	/// </summary>
	public void InitScroll()
	{
		// Honor, winner and challenge balances are item counts for 400007, 400006 and 400008. The
		// same indices are attached below to their images, so the press-and-hold detail shows the
		// matching item.
		int iHonorCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
		int iWinnerCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
		int iChallengeCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);
		this.m_CUI.EditUILabelText("txt_gold_shop", this.m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
		this.m_CUI.EditUILabelText("txt_ruby_shop", this.m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		this.m_CUI.EditUILabelText("txt_honer_shop", this.m_CUI.InsertComma(iHonorCount.ToString()));
		this.m_CUI.EditUILabelText("txt_winner_shop", this.m_CUI.InsertComma(iWinnerCount.ToString()));
		this.m_CUI.EditUILabelText("txt_challenge_shop", this.m_CUI.InsertComma(iChallengeCount.ToString()));
		// Each currency image gets a press handler that carries an item id and a release handler
		// on m_CUI. Gold and ruby pass 899998 and 899999 rather than inventory item indices.
		this.m_CUI.EditButtonLinkScript("gold_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.m_CUI.SetUIData("gold_image_shop", 899998, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkScript("gold_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkFunction("gold_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkScript("ruby_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkFunction("ruby_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.m_CUI.SetUIData("ruby_image_shop", 899999, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkScript("ruby_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkFunction("ruby_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkScript("honer_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkFunction("honer_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.m_CUI.SetUIData("honer_image_shop", 400007, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkScript("honer_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkFunction("honer_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkScript("winner_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkFunction("winner_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.m_CUI.SetUIData("winner_image_shop", 400006, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkScript("winner_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkFunction("winner_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkScript("challenge_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkFunction("challenge_image_shop", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.m_CUI.SetUIData("challenge_image_shop", 400008, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkScript("challenge_image_shop", this.m_CUI, UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkFunction("challenge_image_shop", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		long shopTabKey = cShopControl.GetShopTabKey();
		// The list starts empty. When the save has no entry yet, this empty list is stored, and
		// the Count == 0 test below then forces a fresh list to be generated on the same call.
		List<stShopTab> lstShopTab = new List<stShopTab>();
		// This tab always uses key 1 in dicShopResetTime, dicShopTab and dicShopResetcount.
		// dicShopRuby, by contrast, is keyed by slot number.
		byte key = 1;
		bool bSaveNeeded = false;
		// On a brand-new save, the reset time is seeded with the current key and the tab with an
		// empty list. Both paths set bSaveNeeded so the seeded entries are written out.
		if (!pShopSaveInfo.dicShopResetTime.ContainsKey(key))
		{
			pShopSaveInfo.dicShopResetTime.Add(key, shopTabKey);
			bSaveNeeded = true;
		}
		if (!pShopSaveInfo.dicShopTab.ContainsKey(key))
		{
			pShopSaveInfo.dicShopTab.Add(key, lstShopTab);
			bSaveNeeded = true;
		}
		// The list is regenerated when the stored key differs from the current one, meaning the
		// rotation has advanced, or when the stored list is empty. Otherwise the saved list is
		// reused, so the same items persist within one key period across restarts.
		if (pShopSaveInfo.dicShopResetTime[key] != shopTabKey || pShopSaveInfo.dicShopTab[key].Count == 0)
		{
			// The new list comes from GetShopTabItems(cash). Storing the key next to it is what
			// stops the next call from regenerating again.
			lstShopTab = cShopControl.GetShopTabItems(e_PriceType.cash);
			pShopSaveInfo.dicShopResetTime[key] = shopTabKey;
			pShopSaveInfo.dicShopTab[key] = lstShopTab;
			bSaveNeeded = true;
		}
		else
		{
			lstShopTab = pShopSaveInfo.dicShopTab[1];
		}
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The ruby tab's sale percentage comes from shopsale event value 2, floored. A value of
		// 20.9 becomes 20, and anything below 1 counts as no sale.
		int tiltFloorToInt = UnityEngine.Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 2));
		for (int i = 0; i < lstShopTab.Count; i++)
		{
			// Exactly one slot icon sprite stays visible, the one matching the item type. The
			// grade badge shows only for runes, and the sale badge follows the sale flag.
			CItem.e_Type itemType = cItemControl.GetItemType(lstShopTab[i].iItemIndex);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_rune0",
				lstShopTab[i].btSlot
			}), itemType == CItem.e_Type.rune, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_grade0",
				lstShopTab[i].btSlot
			}), itemType == CItem.e_Type.rune, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_material0",
				lstShopTab[i].btSlot
			}), itemType == CItem.e_Type.material, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_etc0",
				lstShopTab[i].btSlot
			}), itemType == CItem.e_Type.etc, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_part0",
				lstShopTab[i].btSlot
			}), itemType == CItem.e_Type.part, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"sprite_item_relic0",
				lstShopTab[i].btSlot
			}), itemType == CItem.e_Type.relic, false);
			this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
			{
				"txt_event_shop0",
				lstShopTab[i].btSlot
			}), tiltFloorToInt > 0, false);
			int iPrice = lstShopTab[i].iPrice;
			if (tiltFloorToInt > 0)
			{
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_event_shop0",
					lstShopTab[i].btSlot
				}), this.m_CUI.SbString(new object[]
				{
					"EVENT SALE\n",
					tiltFloorToInt,
					"%"
				}));
				// The cut is tilt percent of iPrice, rounded down. With price 300 and tilt 20:
				// 300 * 20 / 100 = 60, shown price 240. With price 15 and tilt 20 the cut is 3
				// and the price is 12.
				iPrice -= UnityEngine.Mathf.FloorToInt((float)iPrice * tiltFloorToInt / 100f);
			}
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_price0",
				lstShopTab[i].btSlot
			}), this.m_CUI.InsertComma(iPrice.ToString()));
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_count0",
				lstShopTab[i].btSlot
			}), this.m_CUI.SbString(new object[]
			{
				"x",
				this.m_CUI.InsertComma(lstShopTab[i].iItemCount.ToString())
			}));
			this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
			{
				"Btt_item0",
				lstShopTab[i].btSlot
			}), this, UIButtonMessage.Trigger.OnClick);
			this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
			{
				"Btt_item0",
				lstShopTab[i].btSlot
			}), "EH_btn_buy_item", UIButtonMessage.Trigger.OnClick);
			// dicShopRuby stores, per slot, the tab key at which that slot was bought. The button
			// is enabled only when the stored key is smaller than the current one, so an item
			// bought under key K stays disabled with the sold label while the key is K, and
			// becomes buyable once the key moves past K.
			if (pShopSaveInfo.dicShopRuby.ContainsKey(lstShopTab[i].btSlot))
			{
				this.m_CUI.SetUIButtonEnabled(this.m_CUI.SbString(new object[]
				{
					"Btt_item0",
					lstShopTab[i].btSlot
				}), pShopSaveInfo.dicShopRuby[lstShopTab[i].btSlot] < shopTabKey, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"txt_item_sell_ok0",
					lstShopTab[i].btSlot
				}), pShopSaveInfo.dicShopRuby[lstShopTab[i].btSlot] >= shopTabKey, false);
			}
			else
			{
				// A slot never bought has no entry, so it is enabled and its sold label is hidden.
				this.m_CUI.SetUIButtonEnabled(this.m_CUI.SbString(new object[]
				{
					"Btt_item0",
					lstShopTab[i].btSlot
				}), true, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"txt_item_sell_ok0",
					lstShopTab[i].btSlot
				}), false, false);
			}
			// The whole stShopTab entry is attached to the slot button. EH_btn_buy_item reads it
			// back from the clicked object's name, so it must be set for every listed slot.
			this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
			{
				"Btt_item0",
				lstShopTab[i].btSlot
			}), lstShopTab[i], UIButtonMessage.Trigger.OnClick);
			// Only material, etc, part, relic and rune get an icon, name and rarity color here.
			// For any other type, those slot widgets keep their previous content.
			switch (itemType)
			{
			case CItem.e_Type.material:
			{
				stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(lstShopTab[i].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_material0",
					lstShopTab[i].btSlot
				}), materialInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name0",
					lstShopTab[i].btSlot
				}), materialInfo.iCodeName);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity0",
					lstShopTab[i].btSlot
				}), cAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.etc:
			{
				stEtcInfo etcInfo = cItemControl.GetEtcInfo(lstShopTab[i].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_etc0",
					lstShopTab[i].btSlot
				}), etcInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name0",
					lstShopTab[i].btSlot
				}), etcInfo.iCodeName);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity0",
					lstShopTab[i].btSlot
				}), cAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.part:
			{
				stPartInfo partInfo = cItemControl.GetPartInfo(lstShopTab[i].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_part0",
					lstShopTab[i].btSlot
				}), partInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name0",
					lstShopTab[i].btSlot
				}), partInfo.iCodeName);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity0",
					lstShopTab[i].btSlot
				}), cAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.relic:
			{
				stRelicInfo relicInfo = cItemControl.GetRelicInfo(lstShopTab[i].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_relic0",
					lstShopTab[i].btSlot
				}), relicInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name0",
					lstShopTab[i].btSlot
				}), relicInfo.iCodeName);
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity0",
					lstShopTab[i].btSlot
				}), cAdvanceControl.GetMasteryColor(relicInfo.btGrade), false);
				break;
			}
			case CItem.e_Type.rune:
			{
				stRuneInfo runeInfo = cItemControl.GetRuneInfo(lstShopTab[i].iItemIndex);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rune0",
					lstShopTab[i].btSlot
				}), runeInfo.strIcon);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_name0",
					lstShopTab[i].btSlot
				}), runeInfo.iCodeName);
				// The rune grade badge sprite is named "rarity_" followed by the numeric grade. A
				// grade value of 3 selects sprite "rarity_3". The same grade byte also picks the
				// rarity tint.
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_item_grade0",
					lstShopTab[i].btSlot
				}), this.m_CUI.SbString(new object[]
				{
					"rarity_",
					(byte)runeInfo.eGrade
				}));
				this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
				{
					"sprite_item_rarity0",
					lstShopTab[i].btSlot
				}), cAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
				break;
			}
			}
		}
		// Saving happens only when this call changed the cached list or reset time, so a plain
		// redraw does not write the file.
		if (bSaveNeeded)
		{
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
		}
	}

	/// <summary>
	/// Entry point for a slot button. It reads back the stShopTab attached in InitScroll and stops
	/// if nothing is attached or the item index is 0, before opening the confirmation popup.
	/// </summary>
	private void EH_btn_buy_item(object data)
	{
		if (this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stShopTab shopTab = (stShopTab)this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (shopTab.iItemIndex == 0)
		{
			return;
		}
		this.EH_btn_BuyExChange(shopTab);
	}

	/// <summary>
	/// Builds the purchase confirmation popup for one shop entry. Its widgets are attached with the
	/// suffix "_item", so every name below is prefix plus "_item", for example "Btt_close_item".
	/// The entry is stored on the confirm button for EH_btn_BuyExchangeOK.
	/// </summary>
	private void EH_btn_BuyExChange(stShopTab sShopTab)
	{
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		UnityEngine.GameObject pPopup = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		string appendix = "_item";
		this.m_CUI.AddDynamicUI(pPopup.transform, "Anchor", appendix);
		this.m_CUI.AddPopupUI(pPopup.name, CChildUI.EChildID.none);
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The sale percent is read again here rather than passed in, so the popup reflects the
		// event value at the moment it opens.
		int tiltFloorToInt = UnityEngine.Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 2));
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_shop_buy_item",
			appendix
		}), this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_shop_buy_item",
			appendix
		}), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
		{
			"Btt_shop_buy_item",
			appendix
		}), sShopTab, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_close",
			appendix
		}), this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_close",
			appendix
		}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// The sale badge in the popup appears only when the percent is above 0. The text reads
		// "EVENT SALE 20%" for a percent of 20.
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"txt_event_sale",
			appendix
		}), tiltFloorToInt > 0, false);
		int iPrice = sShopTab.iPrice;
		if (tiltFloorToInt > 0)
		{
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_event_sale",
				appendix
			}), this.m_CUI.SbString(new object[]
			{
				"EVENT SALE ",
				tiltFloorToInt,
				"%"
			}));
			// Same reduction as the slot list, so the popup shows the same figure as the slot.
			// Price 300 with tilt 20 gives 240.
			iPrice -= UnityEngine.Mathf.FloorToInt((float)iPrice * tiltFloorToInt / 100f);
		}
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"popup_txt_cost_buy_item_num",
			appendix
		}), this.m_CUI.InsertComma(iPrice.ToString()));
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type itemType = cItemControl.GetItemType(sShopTab.iItemIndex);
		int iItemIndex = sShopTab.iItemIndex;
		// Each type-specific icon is shown only for its own type. For the group type, all of them
		// start hidden, and the group branch below turns on whichever one can display the icon.
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_rune_slot",
			appendix
		}), itemType == CItem.e_Type.rune, false);
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_material_slot",
			appendix
		}), itemType == CItem.e_Type.material, false);
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_etc_slot",
			appendix
		}), itemType == CItem.e_Type.etc, false);
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_part_slot",
			appendix
		}), itemType == CItem.e_Type.part, false);
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_relic_slot",
			appendix
		}), itemType == CItem.e_Type.relic, false);
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_char_slot",
			appendix
		}), itemType == CItem.e_Type.character, false);
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"sprite_item_grade",
			appendix
		}), itemType == CItem.e_Type.rune, false);
		// The base-status line starts visible only for runes and relics. The etc branch can turn
		// it on later for one group.
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"txt_item_base_Status",
			appendix
		}), itemType == CItem.e_Type.rune || itemType == CItem.e_Type.relic, false);
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"txt_slot_num",
			appendix
		}), this.m_CUI.SbString(new object[]
		{
			"x",
			this.m_CUI.InsertComma(sShopTab.iItemCount.ToString())
		}));
		// The currency icon is chosen from the entry's own price type. A price type not listed in
		// the switch leaves the sprite unchanged.
		switch (sShopTab.ePriceType)
		{
		case e_PriceType.gold:
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"popup_image_gold",
				appendix
			}), "image_cash");
			break;
		case e_PriceType.cash:
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"popup_image_gold",
				appendix
			}), "cash02");
			break;
		case e_PriceType.honer:
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"popup_image_gold",
				appendix
			}), "stone_coin_1");
			break;
		case e_PriceType.winner:
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"popup_image_gold",
				appendix
			}), "stone_coin_0");
			break;
		case e_PriceType.challenge:
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"popup_image_gold",
				appendix
			}), "stone_coin_3");
			break;
		}
		// The item icon gets press and release handlers on m_CUI. Both carry the item index, so
		// holding the icon shows the item's detail and releasing it ends that display.
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			appendix
		}), this.m_CUI, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			appendix
		}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			appendix
		}), iItemIndex, UIButtonMessage.Trigger.OnPress);
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			appendix
		}), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			appendix
		}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_element",
			appendix
		}), iItemIndex, UIButtonMessage.Trigger.OnRelease);
		switch (itemType)
		{
		case CItem.e_Type.material:
		{
			stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(iItemIndex);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_material_slot",
				appendix
			}), materialInfo.strIcon);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), materialInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), materialInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), materialInfo.iCodeOption);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.etc:
		{
			stEtcInfo etcInfo = cItemControl.GetEtcInfo(iItemIndex);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_etc_slot",
				appendix
			}), etcInfo.strIcon);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), etcInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), etcInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), etcInfo.iCodeOption);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
			// Etc items in group 12 also show the base-status line, built as a language text, "
			// +", then the floored fEtcValue. A value of 15.7 is shown as "+15".
			if (etcInfo.btGroup == 12)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"txt_item_base_Status",
					appendix
				}), true, false);
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"txt_item_base_Status",
					appendix
				}), this.m_CUI.SbString(new object[]
				{
					cLanguageControl.GetText(10000003),
					" +",
					UnityEngine.Mathf.FloorToInt(etcInfo.fEtcValue)
				}));
			}
			break;
		}
		case CItem.e_Type.part:
		{
			stPartInfo partInfo = cItemControl.GetPartInfo(iItemIndex);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_part_slot",
				appendix
			}), partInfo.strIcon);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), partInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), partInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), partInfo.iCodeOption);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.relic:
		{
			stRelicInfo relicInfo = cItemControl.GetRelicInfo(iItemIndex);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_relic_slot",
				appendix
			}), relicInfo.strIcon);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), relicInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), relicInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), relicInfo.iCodeOption);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor(relicInfo.btGrade), false);
			// For relics and runes, the base-status text is built by m_CUI from the item's info
			// record. Runes pass null as the first argument.
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_base_Status",
				appendix
			}), this.m_CUI.strRelricOption(relicInfo));
			break;
		}
		case CItem.e_Type.rune:
		{
			stRuneInfo runeInfo = cItemControl.GetRuneInfo(iItemIndex);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_rune_slot",
				appendix
			}), runeInfo.strIcon);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_item_grade",
				appendix
			}), this.m_CUI.SbString(new object[]
			{
				"rarity_",
				(byte)runeInfo.eGrade
			}));
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), runeInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), runeInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), runeInfo.iCodeOption);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_base_Status",
				appendix
			}), this.m_CUI.strRuneOption(null, runeInfo));
			break;
		}
		case CItem.e_Type.character:
		{
			stItemChaInfo itemChaInfo = cItemControl.GetItemChaInfo(iItemIndex);
			this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
			{
				"sprite_char_slot",
				appendix
			}), itemChaInfo.strIcon);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), itemChaInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), itemChaInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), itemChaInfo.iCodeOption);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
			break;
		}
		// Group entries have no fixed slot. The icon name is tried against each slot sprite's
		// atlas in a set order: rune, material, etc, part, relic, then character. The first atlas
		// that contains it is activated and set. If none contains it, no icon is shown, but the
		// name, text and rarity color are still filled.
		case CItem.e_Type.group:
		{
			stGroupInfo groupInfo = cItemControl.GetGroupInfo(iItemIndex);
			this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
			{
				"sprite_slot_rarity",
				appendix
			}), cAdvanceControl.GetMasteryColor(groupInfo.btGrade), false);
			if (this.m_CUI.GetUISpriteDataAtlas(this.m_CUI.SbString(new object[]
			{
				"sprite_rune_slot",
				appendix
			}), groupInfo.strIcon) != null)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"sprite_rune_slot",
					appendix
				}), true, false);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_rune_slot",
					appendix
				}), groupInfo.strIcon);
			}
			else if (this.m_CUI.GetUISpriteDataAtlas(this.m_CUI.SbString(new object[]
			{
				"sprite_material_slot",
				appendix
			}), groupInfo.strIcon) != null)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"sprite_material_slot",
					appendix
				}), true, false);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_material_slot",
					appendix
				}), groupInfo.strIcon);
			}
			else if (this.m_CUI.GetUISpriteDataAtlas(this.m_CUI.SbString(new object[]
			{
				"sprite_etc_slot",
				appendix
			}), groupInfo.strIcon) != null)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"sprite_etc_slot",
					appendix
				}), true, false);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_etc_slot",
					appendix
				}), groupInfo.strIcon);
			}
			else if (this.m_CUI.GetUISpriteDataAtlas(this.m_CUI.SbString(new object[]
			{
				"sprite_part_slot",
				appendix
			}), groupInfo.strIcon) != null)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"sprite_part_slot",
					appendix
				}), true, false);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_part_slot",
					appendix
				}), groupInfo.strIcon);
			}
			else if (this.m_CUI.GetUISpriteDataAtlas(this.m_CUI.SbString(new object[]
			{
				"sprite_relic_slot",
				appendix
			}), groupInfo.strIcon) != null)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"sprite_relic_slot",
					appendix
				}), true, false);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_relic_slot",
					appendix
				}), groupInfo.strIcon);
			}
			else if (this.m_CUI.GetUISpriteDataAtlas(this.m_CUI.SbString(new object[]
			{
				"sprite_char_slot",
				appendix
			}), groupInfo.strIcon) != null)
			{
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"sprite_char_slot",
					appendix
				}), true, false);
				this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
				{
					"sprite_char_slot",
					appendix
				}), groupInfo.strIcon);
			}
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_name",
				appendix
			}), groupInfo.iCodeName);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_ex",
				appendix
			}), groupInfo.iCodeExplain);
			this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
			{
				"txt_item_type",
				appendix
			}), groupInfo.iCodeOption);
			break;
		}
		}
	}

	/// <summary>
	/// Confirms a purchase. It closes the popup first, so the popup is gone even when the purchase
	/// fails for lack of cash.
	/// </summary>
	private void EH_btn_BuyExchangeOK(object data)
	{
		if (this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stShopTab stShopTab = (stShopTab)this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string appendix = "_item";
		this.m_CUI.RemovePopupUI(this.m_CUI.SbString(new object[]
		{
			"popup_buy_item_Panel(Clone)",
			appendix
		}), true);
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The discount is recomputed at confirmation time, so the amount charged follows the event
		// value at that moment, not the figure drawn earlier. Price 300 with sale 20 charges 240.
		int tiltFloorToInt = UnityEngine.Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.shopsale, 2));
		int iPrice = stShopTab.iPrice;
		if (tiltFloorToInt > 0)
		{
			iPrice -= UnityEngine.Mathf.FloorToInt((float)iPrice * tiltFloorToInt / 100f);
		}
		// The cash check uses the discounted price. With cash 250, an item listed at 300 under a
		// 20% sale (charged 240) is allowed. Without the sale it opens the need-cash popup and
		// nothing else changes.
		if (iPrice > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
		{
			this.m_CUI.OpenNeedCashPopup(0);
			return;
		}
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		long shopTabKey = cShopControl.GetShopTabKey();
		// The slot is stamped with the current key before InitScroll runs, so the redraw disables
		// it and shows the sold label until the key advances.
		if (pShopSaveInfo.dicShopRuby.ContainsKey(stShopTab.btSlot))
		{
			pShopSaveInfo.dicShopRuby[stShopTab.btSlot] = shopTabKey;
		}
		else
		{
			pShopSaveInfo.dicShopRuby.Add(stShopTab.btSlot, shopTabKey);
		}
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(stShopTab.iItemIndex, stShopTab.iItemCount);
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iPrice;
		// The bought index and count are queued on m_CUI's gacha lists before GachaEffectInvoke,
		// which plays the reward effect.
		this.m_CUI.m_lstGachaIndex.Add(stShopTab.iItemIndex);
		this.m_CUI.m_lstGachaCount.Add(stShopTab.iItemCount);
		this.m_CUI.GachaEffectInvoke();
		int eCategory = 2;
		// The purchase is reported to the quest system twice: once as a buyItem action with
		// category 2 for the item index, and once as a useRuby action.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, stShopTab.iItemIndex, eCategory, 0, 0, 0, 0, 0, false);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, stShopTab.iPrice, 0, 0, 0, 0, 0, 0, 0, 0, false);
		// Saving follows every state change (slot stamp, item, cash, quests) and comes before the
		// redraw and inventory refresh.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);
		this.InitScroll();
		// The inventory child is refreshed only when an instance exists, so buying with the
		// inventory closed skips this step.
		if (CSingletonMono<CChildInventoryUI>.Instance != null)
		{
			CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
		}
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", stShopTab.iItemIndex.ToString(), string.Empty, 1L);
	}

	/// <summary>
	/// Opens the paid reset confirmation. The reset button's data is an int, looked up with
	/// GetShopItemInfo, and an item index of 0 stops here without a popup. The popup is registered
	/// under "popup_buy_item_Q_Panel(Clone)_item".
	/// </summary>
	private void EH_btn_reset_check(object data)
	{
		if (this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int slot = (int)this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(slot);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		UnityEngine.GameObject pPopup = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));
		string appendix = "_item";
		this.m_CUI.AddDynamicUI(pPopup.transform, "Anchor", appendix);
		this.m_CUI.AddPopupUI(this.m_CUI.SbString(new object[]
		{
			"popup_buy_item_Q_Panel(Clone)",
			appendix
		}), CChildUI.EChildID.none);
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_Q_ok",
			appendix
		}), this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_Q_ok",
			appendix
		}), "EH_btn_reset_shop", UIButtonMessage.Trigger.OnClick);
		// The confirm button carries the looked-up stShopItem, so EH_btn_reset_shop charges the
		// price shown here.
		this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_Q_ok",
			appendix
		}), shopItemInfo, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_Q_cancel",
			appendix
		}), this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
		{
			"Btt_buy_item_Q_cancel",
			appendix
		}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"popup_txt_goods",
			appendix
		}), shopItemInfo.iNameCode);
		// The help line joins two language texts with a single space between them.
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"popup_txt_help",
			appendix
		}), this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(10008566),
			" ",
			cLanguageControl.GetText(20000716)
		}));
		this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
		{
			"cash_group",
			appendix
		}), true, false);
		// The popup shows both the reset price and the player's current cash, so the player can
		// compare them before confirming.
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"cash_price",
			appendix
		}), this.m_CUI.InsertComma(shopItemInfo.iPriceCash.ToString()));
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"txt_cash_image001",
			appendix
		}), this.m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
	}

	/// <summary>
	/// Performs a paid reset of the ruby tab. It closes the popup first, then stops on an empty
	/// item or too little cash. On success it charges iPriceCash, reports useRuby, and rebuilds the
	/// list.
	/// </summary>
	private void EH_btn_reset_shop(object data)
	{
		if (this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stShopItem item = (stShopItem)this.m_CUI.GetUIData(((UnityEngine.GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.RemovePopupUI();
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		if (item.iIndex == 0)
		{
			return;
		}
		if (item.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
		{
			this.m_CUI.OpenNeedCashPopup(0);
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= item.iPriceCash;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, item.iPriceCash, 0, 0, 0, 0, 0, 0, 0, 0, false);
		long shopTabKey = cShopControl.GetShopTabKey();
		byte key = 1;
		// The reset counter under key 1 starts at 1 on the first paid reset and goes up by one on
		// each later one. Nothing in this class decreases it.
		if (!pShopSaveInfo.dicShopResetcount.ContainsKey(key))
		{
			pShopSaveInfo.dicShopResetcount.Add(key, 1);
		}
		else
		{
			pShopSaveInfo.dicShopResetcount[key] = pShopSaveInfo.dicShopResetcount[key] + 1;
		}
		// The reset time is set to the current key, and dicShopTab is replaced with a fresh list.
		// On the next InitScroll the key matches and the list is not empty, so the paid list is
		// kept rather than generated again.
		if (!pShopSaveInfo.dicShopResetTime.ContainsKey(key))
		{
			pShopSaveInfo.dicShopResetTime.Add(key, shopTabKey);
		}
		else
		{
			pShopSaveInfo.dicShopResetTime[key] = shopTabKey;
		}
		pShopSaveInfo.dicShopTab[key] = cShopControl.GetShopTabItems(e_PriceType.cash);
		// Clearing every slot stamp makes all slots buyable again, even ones bought earlier under
		// the same key.
		pShopSaveInfo.dicShopRuby.Clear();
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		cSoundControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);
		// The save happens before InitScroll. Because dicShopTab and dicShopResetTime were already
		// updated, InitScroll finds nothing to regenerate and only redraws.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		this.InitScroll();
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", item.iItemIndex.ToString(), string.Empty, 1L);
	}
}
