/*
 * Button handlers for the main UI controller that move the player between screens. Most handlers
 * read a value from the clicked button's data with GetUIData, and sometimes GetUIData2, keyed by
 * the button GameObject's name and the trigger. They write that value into the CGlobalUI or
 * CClient singletons and then open a child UI. EH_btn_GoEventPage routes an event entry by its
 * kind and subtype. EH_btn_AutoClearStage checks daily tries, clear rank and life before an auto
 * clear, and diverts to the reset or reset-count purchase popups. Those popups are built at
 * runtime from prefabs with the "_item" suffix, and their buttons are linked back to handlers here
 * by method name.
 */
using System;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
	protected void EH_btn_popup_set_formationok()
	{
		// The popup is removed by its instance name, which is the prefab name plus the "(Clone)"
		// suffix Unity adds on Instantiate, so the string must follow the prefab's name.
		this.RemovePopupUI("popup_set_formation_ok(Clone)", true);
		this.AddChildUI(CChildUI.EChildID.formation);
	}

	protected void EH_btn_GoMail()
	{
		this.AddChildUI(CChildUI.EChildID.mail);
	}

	protected void EH_btn_GoQuickClear()
	{
		this.AddChildUI(CChildUI.EChildID.quickClear);
	}

	/// <summary>
	/// The first data value, the stage whose item drops are shown, is required. The second is
	/// optional; when it is missing, iFindInfoDropStage keeps the value it held before.
	/// </summary>
	protected void EH_btn_GoItemStage(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		// The unboxing cast needs the stored data to be a boxed int; any other type throws.
		CSingleton<CGlobalUI>.Instance.iFindItemDropStage = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
		{
			CSingleton<CGlobalUI>.Instance.iFindInfoDropStage = (int)this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		}
		this.AddChildUI(CChildUI.EChildID.itemStage);
	}

	protected void EH_btn_goTeamBuff()
	{
		this.AddChildUI(CChildUI.EChildID.teamBuff);
	}

	protected void EH_btn_GoFood()
	{
		this.AddChildUI(CChildUI.EChildID.food);
	}

	/// <summary>
	/// A button with no data does nothing. Otherwise the index is stored before the summon screen
	/// opens, so it is in place when the screen appears.
	/// </summary>
	protected void EH_btn_GoSummon(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iSummonCharacterIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CSingleton<CGlobalUI>.Instance.iSummonCharacterIndex = iSummonCharacterIndex;
		this.AddChildUI(CChildUI.EChildID.summon);
	}

	/// <summary>
	/// Same pattern as EH_btn_GoSummon: the item index goes into CGlobalUI first, then the core
	/// upgrade screen opens.
	/// </summary>
	protected void EH_btn_GoCoreUpgrade(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iCoreUpgradeItemIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CSingleton<CGlobalUI>.Instance.iCoreUpgradeItemIndex = iCoreUpgradeItemIndex;
		this.AddChildUI(CChildUI.EChildID.coreUpgrade);
	}

	/// <summary>
	/// Both data values are required. The item and character indexes are written only when both
	/// exist, so a button with only one leaves the previous pair unchanged.
	/// </summary>
	protected void EH_btn_GoCoreMix(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iItemIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iCharacterIndex = (int)this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CSingleton<CGlobalUI>.Instance.iCoreMixItemIndex = iItemIndex;
		CSingleton<CGlobalUI>.Instance.iCoreMixCharacterIndex = iCharacterIndex;
		this.AddChildUI(CChildUI.EChildID.coreMix);
	}

	/// <summary>
	/// The first-purchase event button leads to the same cash buy tab as the regular cash button.
	/// </summary>
	protected void EH_btn_GoFirstBuyEvent()
	{
		this.EH_btn_GoBuyCash();
	}

	/// <summary>
	/// The button data must be a boxed stSpecialEventGroup. The handler dispatches on its eEvent,
	/// and event kinds without a case do nothing.
	/// </summary>
	protected void EH_btn_GoEventPage(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stSpecialEventGroup eventGroup = (stSpecialEventGroup)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		e_EventSpecial eEvent = eventGroup.eEvent;
		switch (eEvent)
		{
		case e_EventSpecial.adlifeplus:
		case e_EventSpecial.buylifecount:
			this.EH_btn_GoBuyPoint();
			break;
		case e_EventSpecial.adgoldplus:
		case e_EventSpecial.buygoldcount:
			this.EH_btn_GoBuyGold();
			break;
		case e_EventSpecial.mapnormalreward:
			// m_btMapDisplay is set before the mission select screen opens: 1 on the normal-map
			// paths here, 2 on the hard-map paths.
			CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 1;
			this.EH_btn_GoSelectMission();
			break;
		case e_EventSpecial.maphardreward:
		{
			// The jump to hard maps is gated by CheckOpenHardMap. When it returns false, a
			// centered system message from the language table is shown and no screen opens.
			CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			if (cmapControl.CheckOpenHardMap())
			{
				CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 2;
				this.EH_btn_GoSelectMission();
			}
			else
			{
				CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(20001595));
			}
			break;
		}
		case e_EventSpecial.adrubyplus:
		case e_EventSpecial.buycashitem:
		case e_EventSpecial.buyrubyevent:
			this.EH_btn_GoBuyCash();
			break;
		case e_EventSpecial.mappluscount:
			// btSubType splits map-count events. 0 and 1 open normal maps, 2 opens hard maps with
			// the same lock check as maphardreward, and any other value opens the dungeon screen.
			if (eventGroup.btSubType == 0 || eventGroup.btSubType == 1)
			{
				CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 1;
				this.EH_btn_GoSelectMission();
			}
			else if (eventGroup.btSubType == 2)
			{
				CMapControl cmapControl2 = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
				if (cmapControl2.CheckOpenHardMap())
				{
					CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 2;
					this.EH_btn_GoSelectMission();
				}
				else
				{
					CSystemMessageControl cSystemMessageControl2 = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
					CLanguageControl cLanguageControl2 = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
					cSystemMessageControl2.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl2.GetText(20001595));
				}
			}
			else
			{
				this.EH_btn_GoDungeon();
			}
			break;
		case e_EventSpecial.shopsale:
			// Subtypes 1 to 5 open the gold, cash, honer, winner and challenge shop tabs. 0 or any
			// value above 5 does nothing, and the gacha tab is not reachable from here.
			switch (eventGroup.btSubType)
			{
			case 1:
				this.EH_btn_GoShopGold();
				break;
			case 2:
				this.EH_btn_GoShopCash();
				break;
			case 3:
				this.EH_btn_GoShopHoner();
				break;
			case 4:
				this.EH_btn_GoShopWinner();
				break;
			case 5:
				this.EH_btn_GoShopChallenge();
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Starts an auto clear of several runs on the map named by the button data. The checks run in
	/// order: the ten-run rank gate, the daily try limit, the S-rank clear record, then life. Only
	/// when all pass are the map, count and win flag stored and the auto result screen opened.
	/// </summary>
	private void EH_btn_AutoClearStage(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iMapIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		// The second data value is the run count. It is unboxed without a null check, so an auto
		// clear button needs both values set.
		int count = (int)this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = cmapControl.GetMapInfo(iMapIndex);
		// A ten-run auto clear needs sHunterRank of at least 16. Below that, a message is shown
		// and nothing else happens; other counts skip this gate.
		if (count == 10 && CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank < 16)
		{
			CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(20001636));
			return;
		}
		CDailyControl cdailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The mappluscount event value for this map type adds extra daily tries. The float is
		// floored, so 2.7 gives 2 extra tries.
		float specialEventValue = cdailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapInfo.eType);
		int iPlusCount = Mathf.FloorToInt(specialEventValue);
		// The daily limit is btTryCount plus the bonus. Hard maps count tries per map index, other
		// types per map type, and a non-hard limit of 0 never blocks. Example: btTryCount 3, bonus
		// 2 and 5 tries used gives 5 <= 5, so the run is blocked.
		if ((mapInfo.eType == stMapInfo.e_Type.hard && iPlusCount + (int)mapInfo.btTryCount <= cmapControl.GetDayTryCount(mapInfo.iIndex)) || (mapInfo.eType != stMapInfo.e_Type.hard && iPlusCount + (int)mapInfo.btTryCount != 0 && iPlusCount + (int)mapInfo.btTryCount <= cmapControl.GetDayTypeTryCount(mapInfo.eType)))
		{
			CShopControl cshopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			stShopItem shopItemInfo = cshopControl.GetShopItemInfo(706);
			stShopItem shopItemInfo2 = cshopControl.GetShopItemInfo(2001);
			// For a blocked hard map, a paid reset is offered while today's resets are below item
			// 706's btDailyLimit plus the extra counts bought. Example: limit 1 with 1 bought
			// allows 2 resets. Past that, buying another count is offered while fewer than item
			// 2001's btDailyLimit were bought; otherwise, and for every blocked non-hard map, a
			// limit message is shown.
			if (mapInfo.eType == stMapInfo.e_Type.hard && cmapControl.GetDayResetCount(mapInfo.iIndex) < (int)(shopItemInfo.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount))
			{
				this.EH_btn_day_reset_check(iMapIndex);
			}
			else if (mapInfo.eType == stMapInfo.e_Type.hard && CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount < (int)shopItemInfo2.btDailyLimit)
			{
				this.EH_btn_BuyExChangeHardResetCount();
			}
			else
			{
				CSystemMessageControl cSystemMessageControl2 = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				CLanguageControl cLanguageControl2 = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				cSystemMessageControl2.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl2.GetText(20000812));
			}
			return;
		}
		// Rank S and above passes this test, since the enum values are compared in order.
		stClearMapInfo clearMap = cmapControl.GetClearMap(iMapIndex);
		// Only stages cleared with rank S can be auto-cleared; a stage never cleared has no
		// record and is refused the same way.
		if (clearMap == null || clearMap.eMapResult < CUserInfo.e_MapResult.S)
		{
			CSystemMessageControl cSystemMessageControl3 = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl cLanguageControl3 = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cSystemMessageControl3.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl3.GetText(20000298));
		}
		else if ((int)mapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
		{
			this.OpenNeedAutoPopup();
		}
		else
		{
			// pGameMode gets the map, run count and bWin before the autoResult child UI is added,
			// so they are set by the time it opens.
			CSingleton<CClient>.Instance.pGameMode.iSelectMap = iMapIndex;
			CSingleton<CClient>.Instance.pGameMode.iAutoClearCount = count;
			CSingleton<CClient>.Instance.pGameMode.bWin = true;
			this.AddChildUI(CChildUI.EChildID.autoResult);
		}
	}

	/// <summary>
	/// Builds the purchase popup for one extra hard reset count (shop item 2001). Its buy button is
	/// linked to EH_btn_BuyExChangeHardResetCountOK with the shop index as data. A shop entry whose
	/// iIndex is 0 is treated as missing and no popup opens.
	/// </summary>
	public void EH_btn_BuyExChangeHardResetCount()
	{
		CShopControl cshopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cshopControl.GetShopItemInfo(2001);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// The price grows with each count already bought: base * (1 + bought). With base 50 and 2
		// bought, the label shows 150. The OK handler recomputes the price the same way before
		// charging.
		int iPrice = shopItemInfo.iPriceCash + shopItemInfo.iPriceCash * (int)pShopSaveInfo.btExchangeHardResetCount;
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		// The suffix is passed to AddDynamicUI and appended to every element name looked up below.
		// The OK handler removes the popup by the same clone name plus "_item".
		string str = "_item";
		this.AddDynamicUI(gameObject.transform, "Anchor", str);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		this.EditButtonLinkScript("Btt_shop_buy_item" + str, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_shop_buy_item" + str, "EH_btn_BuyExChangeHardResetCountOK", UIButtonMessage.Trigger.OnClick);
		this.SetUIData("Btt_shop_buy_item" + str, shopItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_close" + str, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_close" + str, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUILabelText("popup_txt_cost_buy_item_num" + str, this.InsertComma(iPrice.ToString()));
		// The event sale text is always hidden in this popup.
		this.ActiveUI("txt_event_sale" + str, false, false);
		CAdvanceControl cadvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl citemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type itemType = citemControl.GetItemType(shopItemInfo.iItemIndex);
		int iItemIndex = shopItemInfo.iItemIndex;
		// Only the slot sprite matching the item's type is shown. The grade sprite is shown only
		// for runes, and the base status text for runes and relics; etc items of group 12 turn it
		// on further down. For group items all of these start hidden.
		this.ActiveUI("sprite_rune_slot" + str, itemType == CItem.e_Type.rune, false);
		this.ActiveUI("sprite_material_slot" + str, itemType == CItem.e_Type.material, false);
		this.ActiveUI("sprite_etc_slot" + str, itemType == CItem.e_Type.etc, false);
		this.ActiveUI("sprite_part_slot" + str, itemType == CItem.e_Type.part, false);
		this.ActiveUI("sprite_relic_slot" + str, itemType == CItem.e_Type.relic, false);
		this.ActiveUI("sprite_char_slot" + str, itemType == CItem.e_Type.character, false);
		this.ActiveUI("sprite_item_grade" + str, itemType == CItem.e_Type.rune, false);
		this.ActiveUI("txt_item_base_Status" + str, itemType == CItem.e_Type.rune || itemType == CItem.e_Type.relic, false);
		this.EditUILabelText("txt_slot_num" + str, "x" + shopItemInfo.iItemCount);
		// The currency icon follows ePriceType. A price type not listed leaves the prefab's own
		// sprite in place.
		switch (shopItemInfo.ePriceType)
		{
		case e_PriceType.gold:
			this.EditUISprite("popup_image_gold" + str, "image_cash");
			break;
		case e_PriceType.cash:
			this.EditUISprite("popup_image_gold" + str, "cash02");
			break;
		case e_PriceType.honer:
			this.EditUISprite("popup_image_gold" + str, "stone_coin_1");
			break;
		case e_PriceType.winner:
			this.EditUISprite("popup_image_gold" + str, "stone_coin_0");
			break;
		case e_PriceType.challenge:
			this.EditUISprite("popup_image_gold" + str, "stone_coin_3");
			break;
		}
		// Pressing and releasing the item slot calls the item detail handlers. The item index is
		// stored under both triggers because button data is kept per trigger.
		this.EditButtonLinkScript("Btt_buy_item_element" + str, this, UIButtonMessage.Trigger.OnPress);
		this.EditButtonLinkFunction("Btt_buy_item_element" + str, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.SetUIData("Btt_buy_item_element" + str, iItemIndex, UIButtonMessage.Trigger.OnPress);
		this.EditButtonLinkScript("Btt_buy_item_element" + str, this, UIButtonMessage.Trigger.OnRelease);
		this.EditButtonLinkFunction("Btt_buy_item_element" + str, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.SetUIData("Btt_buy_item_element" + str, iItemIndex, UIButtonMessage.Trigger.OnRelease);
		// Fills the icon, name, explanation, type text and rarity colour from the item table entry
		// for the item's type. Runes and relics also fill the base status text.
		switch (itemType)
		{
		case CItem.e_Type.rune:
		{
			stRuneInfo runeInfo = citemControl.GetRuneInfo(iItemIndex);
			this.EditUISprite("sprite_rune_slot" + str, runeInfo.strIcon);
			this.EditUISprite("sprite_item_grade" + str, "rarity_" + (byte)runeInfo.eGrade);
			this.EditUILabelText("txt_item_name" + str, runeInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, runeInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, runeInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
			this.EditUILabelText("txt_item_base_Status" + str, this.strRuneOption(null, runeInfo));
			break;
		}
		case CItem.e_Type.material:
		{
			stMaterialInfo materialInfo = citemControl.GetMaterialInfo(iItemIndex);
			this.EditUISprite("sprite_material_slot" + str, materialInfo.strIcon);
			this.EditUILabelText("txt_item_name" + str, materialInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, materialInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, materialInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor(materialInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.etc:
		{
			stEtcInfo etcInfo = citemControl.GetEtcInfo(iItemIndex);
			this.EditUISprite("sprite_etc_slot" + str, etcInfo.strIcon);
			this.EditUILabelText("txt_item_name" + str, etcInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, etcInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, etcInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor(etcInfo.btGrade), false);
			if (etcInfo.btGroup == 12)
			{
				this.ActiveUI("txt_item_base_Status" + str, true, false);
				// The status line is a language text plus the floored fEtcValue; for example, 12.9
				// shows "+12".
				this.EditUILabelText("txt_item_base_Status" + str, cLanguageControl.GetText(10000003) + " +" + Mathf.FloorToInt(etcInfo.fEtcValue));
			}
			break;
		}
		case CItem.e_Type.part:
		{
			stPartInfo partInfo = citemControl.GetPartInfo(iItemIndex);
			this.EditUISprite("sprite_part_slot" + str, partInfo.strIcon);
			this.EditUILabelText("txt_item_name" + str, partInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, partInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, partInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor(partInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.relic:
		{
			stRelicInfo relicInfo = citemControl.GetRelicInfo(iItemIndex);
			this.EditUISprite("sprite_relic_slot" + str, relicInfo.strIcon);
			this.EditUILabelText("txt_item_name" + str, relicInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, relicInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, relicInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor(relicInfo.btGrade), false);
			this.EditUILabelText("txt_item_base_Status" + str, this.strRelricOption(relicInfo));
			break;
		}
		case CItem.e_Type.character:
		{
			stItemChaInfo itemChaInfo = citemControl.GetItemChaInfo(iItemIndex);
			this.EditUISprite("sprite_char_slot" + str, itemChaInfo.strIcon);
			this.EditUILabelText("txt_item_name" + str, itemChaInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, itemChaInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, itemChaInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.group:
		{
			// A group item has no slot sprite of its own. Its icon is tried in each slot's atlas
			// in the order rune, material, etc, part, relic, character, and the first slot whose
			// atlas returns data shows it. If none does, no icon appears.
			stGroupInfo groupInfo = citemControl.GetGroupInfo(iItemIndex);
			this.SetColor("sprite_slot_rarity" + str, cadvanceControl.GetMasteryColor(groupInfo.btGrade), false);
			if (this.GetUISpriteDataAtlas("sprite_rune_slot" + str, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_rune_slot" + str, true, false);
				this.EditUISprite("sprite_rune_slot" + str, groupInfo.strIcon);
			}
			else if (this.GetUISpriteDataAtlas("sprite_material_slot" + str, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_material_slot" + str, true, false);
				this.EditUISprite("sprite_material_slot" + str, groupInfo.strIcon);
			}
			else if (this.GetUISpriteDataAtlas("sprite_etc_slot" + str, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_etc_slot" + str, true, false);
				this.EditUISprite("sprite_etc_slot" + str, groupInfo.strIcon);
			}
			else if (this.GetUISpriteDataAtlas("sprite_part_slot" + str, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_part_slot" + str, true, false);
				this.EditUISprite("sprite_part_slot" + str, groupInfo.strIcon);
			}
			else if (this.GetUISpriteDataAtlas("sprite_relic_slot" + str, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_relic_slot" + str, true, false);
				this.EditUISprite("sprite_relic_slot" + str, groupInfo.strIcon);
			}
			else if (this.GetUISpriteDataAtlas("sprite_char_slot" + str, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_char_slot" + str, true, false);
				this.EditUISprite("sprite_char_slot" + str, groupInfo.strIcon);
			}
			this.EditUILabelText("txt_item_name" + str, groupInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + str, groupInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + str, groupInfo.iCodeOption);
			break;
		}
		}
	}

	/// <summary>
	/// Confirms the extra reset-count purchase. The popup closes first, then the item, daily limit
	/// and cash are checked again, and any failed check returns with the popup already closed.
	/// </summary>
	private void EH_btn_BuyExChangeHardResetCountOK(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string str = "_item";
		this.RemovePopupUI("popup_buy_item_Panel(Clone)" + str, true);
		CShopControl cshopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cshopControl.GetShopItemInfo(iIndex);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// No purchase happens once btExchangeHardResetCount reaches item 2001's btDailyLimit; this
		// is the same bound EH_btn_AutoClearStage uses before offering the popup.
		if ((int)pShopSaveInfo.btExchangeHardResetCount >= (int)shopItemInfo.btDailyLimit)
		{
			return;
		}
		int iPrice = shopItemInfo.iPriceCash + shopItemInfo.iPriceCash * (int)pShopSaveInfo.btExchangeHardResetCount;
		// With too little cash, the need-cash popup opens and nothing is deducted or counted.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iPrice)
		{
			this.OpenNeedCashPopup(0);
			return;
		}
		// Raising the bought count also raises the allowed resets that EH_btn_AutoClearStage
		// checks and EH_btn_day_reset_check displays, as both add it to item 706's daily limit.
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iPrice;
		pShopSaveInfo.btExchangeHardResetCount += 1;
		// The bought item and its count are appended to the gacha lists that GachaEffectInvoke is
		// called on next.
		this.m_lstGachaIndex.Add(shopItemInfo.iItemIndex);
		this.m_lstGachaCount.Add(shopItemInfo.iItemCount);
		this.GachaEffectInvoke();
		// Quest progress is reported twice: one item bought, with the shop index, and the cash
		// amount spent.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iIndex, 0, 0, 0, 0, 0, 0, false);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPrice, 0, 0, 0, 0, 0, 0, 0, 0, false);
		// The file is saved before the main UI is refreshed and the analytics event is sent.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iItemIndex.ToString(), string.Empty, 1L);
	}

	/// <summary>
	/// Builds the question popup for a paid daily reset of map iIndex, with OK linked to
	/// EH_btn_day_reset and the map index as its data. It fails silently when shop item 706 has
	/// iIndex 0.
	/// </summary>
	public void EH_btn_day_reset_check(int iIndex)
	{
		CShopControl cshopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cshopControl.GetShopItemInfo(706);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stShopItem shopItemInfo2 = cshopControl.GetShopItemInfo(706);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));
		string str = "_item";
		this.AddDynamicUI(gameObject.transform, "Anchor", str);
		this.AddPopupUI("popup_buy_item_Q_Panel(Clone)" + str, CChildUI.EChildID.none);
		this.EditButtonLinkScript("Btt_buy_item_Q_ok" + str, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_item_Q_ok" + str, "EH_btn_day_reset", UIButtonMessage.Trigger.OnClick);
		this.SetUIData("Btt_buy_item_Q_ok" + str, iIndex, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_buy_item_Q_cancel" + str, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_item_Q_cancel" + str, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUILabelText("popup_txt_goods" + str, shopItemInfo.iNameCode);
		// Max is btDailyLimit plus extra counts bought, and remaining is max minus resets used
		// today on this map. Example: limit 1, 1 bought and 0 used shows "(2/2)".
		int iRemainCount = (int)(shopItemInfo2.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount - cmapControl.GetDayResetCount(iIndex));
		int iMaxCount = (int)(shopItemInfo2.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount);
		this.EditUILabelText("popup_txt_help" + str, string.Concat(new object[]
		{
			cLanguageControl.GetText(shopItemInfo.iExplainCode),
			"\n\n",
			cLanguageControl.GetText(20001122),
			" (",
			iRemainCount,
			"/",
			iMaxCount,
			")"
		}));
		this.ActiveUI("cash_group" + str, true, false);
		// The reset price is item 706's fixed iPriceCash and does not grow with use, unlike the
		// reset-count price. The player's current cash is shown next to it.
		this.EditUILabelText("cash_price" + str, this.InsertComma(shopItemInfo.iPriceCash.ToString()));
		this.EditUILabelText("txt_cash_image001" + str, this.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
	}

	/// <summary>
	/// Performs the reset: closes the question popup, charges item 706's iPriceCash, clears today's
	/// tries on the map and counts one more reset, then saves and refreshes whatever screens are
	/// open.
	/// </summary>
	private void EH_btn_day_reset(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		this.RemovePopupUI();
		CShopControl cshopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cshopControl.GetShopItemInfo(706);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		// Cash is checked only after the popup is gone; a shortfall opens the need-cash popup
		// without charging.
		if (shopItemInfo.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
		{
			this.OpenNeedCashPopup(0);
			return;
		}
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= shopItemInfo.iPriceCash;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, shopItemInfo.iPriceCash, 0, 0, 0, 0, 0, 0, 0, 0, false);
		CMapControl cmapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		// Clearing the tries lets the map be played again today. Adding to the reset count is what
		// moves EH_btn_AutoClearStage toward the reset-count purchase once the allowed resets are
		// used.
		cmapControl.ResetDayTryCount(iIndex);
		cmapControl.AddDayResetCount(iIndex);
		CSoundControl csoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		csoundControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		// Each screen that shows try counts is refreshed only if its singleton instance exists.
		// The ready screens are redrawn by calling their Start method again directly.
		if (CSingletonMono<CChildPlayReadyUI>.Instance != null)
		{
			CSingletonMono<CChildPlayReadyUI>.Instance.Start();
		}
		if (CSingletonMono<CChildChallengeReadyUI>.Instance != null)
		{
			CSingletonMono<CChildChallengeReadyUI>.Instance.Start();
		}
		if (CSingletonMono<CChildQuickClearUI>.Instance != null)
		{
			CSingletonMono<CChildQuickClearUI>.Instance.RefreshTryCountUI(iIndex);
		}
		if (CSingletonMono<CChildAutoResultUI>.Instance != null)
		{
			CSingletonMono<CChildAutoResultUI>.Instance.RefreshTryCountUI(iIndex);
		}
		if (CSingletonMono<CChildSelectMissionUI>.Instance != null)
		{
			CSingletonMono<CChildSelectMissionUI>.Instance.ResetTryCount();
		}
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iItemIndex.ToString(), string.Empty, 1L);
	}

	#region 화면 이동
	/// <summary>
	/// Tab groups for GoTabChildUI. Opening a tab closes only the other members of its own group,
	/// so opening a buy tab leaves an open shop tab in place.
	/// </summary>
	private static readonly CChildUI.EChildID[] s_arShopTab = { CChildUI.EChildID.shopGacha, CChildUI.EChildID.shopGold, CChildUI.EChildID.shopCash, CChildUI.EChildID.shopHoner, CChildUI.EChildID.shopWinner, CChildUI.EChildID.shopChallenge };
	private static readonly CChildUI.EChildID[] s_arBuyTab = { CChildUI.EChildID.buyPoint, CChildUI.EChildID.buyGold, CChildUI.EChildID.buyCash };

	// 같은 팝업을 쓰는 탭끼리는 다른 탭의 자식 UI를 닫고 연다
	private void GoTabChildUI(CChildUI.EChildID eChildID, CChildUI.EChildID[] arTab)
	{
		for (int i = 0; i < arTab.Length; i++)
		{
			if (arTab[i] != eChildID) this.DestroyChildUI(arTab[i]);
		}
		this.AddChildUI(eChildID);
	}

	public void EH_btn_GoShop()
	{
		// Reopens the shop on the tab stored in eShopTab. Gold and any value not listed fall to
		// the gold tab.
		switch (CSingleton<CGlobalUI>.Instance.eShopTab)
		{
		case CGlobalUI.e_ShopTab.gacha:		this.EH_btn_GoShopGacha();		break;
		case CGlobalUI.e_ShopTab.cash:		this.EH_btn_GoShopCash();		break;
		case CGlobalUI.e_ShopTab.honor:		this.EH_btn_GoShopHoner();		break;
		case CGlobalUI.e_ShopTab.winner:	this.EH_btn_GoShopWinner();		break;
		case CGlobalUI.e_ShopTab.challenge:	this.EH_btn_GoShopChallenge();	break;
		default:							this.EH_btn_GoShopGold();		break;
		}
	}
	public void EH_btn_GoShopGacha()		{ this.GoTabChildUI(CChildUI.EChildID.shopGacha, s_arShopTab); }
	public void EH_btn_GoShopGold()			{ this.GoTabChildUI(CChildUI.EChildID.shopGold, s_arShopTab); }
	public void EH_btn_GoShopCash()			{ this.GoTabChildUI(CChildUI.EChildID.shopCash, s_arShopTab); }
	public void EH_btn_GoShopHoner()		{ this.GoTabChildUI(CChildUI.EChildID.shopHoner, s_arShopTab); }
	public void EH_btn_GoShopWinner()		{ this.GoTabChildUI(CChildUI.EChildID.shopWinner, s_arShopTab); }
	public void EH_btn_GoShopChallenge()	{ this.GoTabChildUI(CChildUI.EChildID.shopChallenge, s_arShopTab); }
	public void EH_btn_GoBuyPoint()			{ this.GoTabChildUI(CChildUI.EChildID.buyPoint, s_arBuyTab); }
	public void EH_btn_GoBuyGold()			{ this.GoTabChildUI(CChildUI.EChildID.buyGold, s_arBuyTab); }
	public void EH_btn_GoBuyCash()			{ this.GoTabChildUI(CChildUI.EChildID.buyCash, s_arBuyTab); }

	// 생명 부족 팝업의 확인: 팝업을 닫고 포인트 구매로
	protected void EH_btn_GoShopLife()
	{
		this.RemovePopupUI();
		this.EH_btn_GoBuyPoint();
	}
	// The need popups' buy buttons, as EH_btn_GoShopLife: the question closes, then the buy tab opens
	protected void EH_btn_NeedBuyGold()		{ this.RemovePopupUI(); this.EH_btn_GoBuyGold(); }
	protected void EH_btn_NeedBuyCash()		{ this.RemovePopupUI(); this.EH_btn_GoBuyCash(); }

	public void EH_btn_GoKCoin(stShopPrice sShopPrice)
	{
		// SetShopPrice is called right after AddChildUI, so the k_coin child must exist and be a
		// CChildKCoinUI by the time AddChildUI returns, or the cast or call fails.
		this.AddChildUI(CChildUI.EChildID.k_coin);
		((CChildKCoinUI)this.GetChildUI(CChildUI.EChildID.k_coin)).SetShopPrice(sShopPrice);
	}

	public void EH_btn_GoOption()			{ this.AddChildUI(CChildUI.EChildID.option); }
	public void EH_btn_GoSelectMission()	{ this.AddChildUI(CChildUI.EChildID.selectMission); }
	public void EH_btn_GoPlayReady()		{ this.AddChildUI(CChildUI.EChildID.playReady); }
	public void EH_btn_GoDungeon()			{ this.AddChildUI(CChildUI.EChildID.dungeon); }
	public void EH_btn_GoTimeDungeon()		{ this.AddChildUI(CChildUI.EChildID.timeDungeon); }
	public void EH_btn_GoDayOfWeek()		{ this.AddChildUI(CChildUI.EChildID.dayOfWeek); }
	public void EH_btn_GoBoss()				{ this.AddChildUI(CChildUI.EChildID.boss); }
	public void EH_btn_GoMirror()			{ this.AddChildUI(CChildUI.EChildID.mirror); }
	public void EH_btn_GoChallengeList()	{ this.AddChildUI(CChildUI.EChildID.challengeList); }
	public void EH_btn_GoChallengeReady()	{ this.AddChildUI(CChildUI.EChildID.challengeReady); }
	public void EH_btn_GoPvp()				{ this.AddChildUI(CChildUI.EChildID.pvpmatch); }
	public void EH_btn_GoPvpReady()			{ this.AddChildUI(CChildUI.EChildID.pvpReady); }
	public void EH_btn_GoTournament()		{ this.AddChildUI(CChildUI.EChildID.tournament); }
	public void EH_btn_GoInventory()		{ this.AddChildUI(CChildUI.EChildID.inventory); }
	public void EH_btn_GoFormation()		{ this.AddChildUI(CChildUI.EChildID.formation); }
	public void EH_btn_GoRankPoint()		{ this.AddChildUI(CChildUI.EChildID.rankPoint); }
	public void EH_btn_GoSelectLanguage()	{ this.AddChildUI(CChildUI.EChildID.selectLanguage); }
	public void EH_btn_GoCoreGacha()		{ this.AddChildUI(CChildUI.EChildID.coreGacha); }
	public void EH_btn_GoEvent()			{ this.AddChildUI(CChildUI.EChildID.eventSpecial); }
	public void EH_btn_GoMissionMark()		{ this.AddChildUI(CChildUI.EChildID.missionMark); }
	public void EH_btn_GoResult()			{ this.AddChildUI(CChildUI.EChildID.result); }
	// 무한 모드도 결과 화면은 같고, 결과 UI가 맵 종류를 보고 나눈다
	public void EH_btn_GoResultMuhan()		{ this.AddChildUI(CChildUI.EChildID.result); }

	// 상점/구매 팝업을 닫고 이벤트 화면으로
	protected void EH_btn_GoEventCloseShop()
	{
		this.RemovePopupUI();
		this.EH_btn_GoEvent();
	}
	/// <summary>
	/// Same steps as EH_btn_GoEventCloseShop, for the buy popup's button.
	/// </summary>
	protected void EH_btn_GoEventCloseBuy()
	{
		this.RemovePopupUI();
		this.EH_btn_GoEvent();
	}

	// 경고 팝업의 "준비" 버튼
	protected void EH_btn_GoPlayReadyScene()
	{
		this.RemovePopupUI();
		this.EH_btn_GoPlayReady();
	}

	// 던전 목록 버튼: 버튼 데이터의 맵으로 도전 준비 화면을 연다
	protected void EH_btn_PopChallengeReady(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iMap = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		// A chained assignment stores the map in both pGameMode and CGlobalUI before the challenge
		// ready screen opens.
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = CSingleton<CGlobalUI>.Instance.iSelectMap = iMap;
		// A mirror list button also carries its map number, the round the mirror's map plays (as the result's retry sets it).
		if (this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
			CSingleton<CClient>.Instance.pGameMode.iSelectRound = (int)this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		this.EH_btn_GoChallengeReady();
	}

	public void EH_btn_GoMain()
	{
		// Scene loads run through the LoadScene coroutine on this MonoBehaviour, so they continue
		// over later frames after the handler returns.
		this.StartCoroutine(this.LoadScene(CDefine.strSceneMain, 0f, null));
	}

	public void EH_btn_GoTitle()
	{
		this.StartCoroutine(this.LoadScene(CDefine.strSceneTitle, 0f, null));
	}

	public void EH_btn_GoSelectCharacter(object data)
	{
		// The button data is not read; every caller gets the same character scene load.
		this.StartCoroutine(this.LoadScene(CDefine.strSceneCharacter, 0f, null));
	}

	// 게임 플레이에서 메인으로: 유지하던 플레이 씬을 지우고 이동
	public void EH_btn_PlayGoMain()
	{
		// Time.timeScale is global and survives scene loads, so it is set back to 1 before leaving
		// play. The kept play scene is destroyed before the main scene load starts.
		Time.timeScale = 1f;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		pMapControl.DestroyGamePlayScene();
		this.StartCoroutine(this.LoadScene(CDefine.strSceneMain, 0f, null));
	}

	// 캐릭터 화면의 하위 메뉴(use_*)로 이동; 데이터2는 인벤토리로 돌아올 정보 "아이템|x|y|z|메뉴|캐릭터"
	private void GoCharacterMenu(string strMenu, string strReturn)
	{
		// The sub menu name is stored in CGlobalUI before the character scene loads.
		CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = strMenu;
		if (!string.IsNullOrEmpty(strReturn))
		{
			string[] arValue = strReturn.Split('|');
			// With fewer than six fields, the inventory return values stay as they were. With six,
			// "12|0.5|1|0|2|3" sets item 12, position (0.5, 1, 0), menu 2 and character 3. A
			// non-numeric field makes Parse throw.
			if (arValue.Length >= 6)
			{
				CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem = int.Parse(arValue[0]);
				CSingleton<CGlobalUI>.Instance.m_v3InvenSelectItem = new Vector3(float.Parse(arValue[1]), float.Parse(arValue[2]), float.Parse(arValue[3]));
				CSingleton<CGlobalUI>.Instance.m_eInvenMenuInvenSelectItem = (CChildInventoryUI.e_InvenMenu)byte.Parse(arValue[4]);
				CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = int.Parse(arValue[5]);
			}
		}
		// When called from the play scene, time scale is reset and the play scene destroyed first,
		// as EH_btn_PlayGoMain does.
		if (this.m_strThisScene == CDefine.strSceneGamePlay)
		{
			Time.timeScale = 1f;
			((CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT)).DestroyGamePlayScene();
		}
		this.StartCoroutine(this.LoadScene(CDefine.strSceneCharacter, 0f, null));
	}

	protected void EH_btn_GoItemUse(object data)
	{
		string strName = ((GameObject)data).name;
		// The first data value must be a non-empty menu string. The second is passed as return
		// info only if it is a string; otherwise it becomes null.
		string strMenu = this.GetUIData(strName, UIButtonMessage.Trigger.OnClick) as string;
		if (string.IsNullOrEmpty(strMenu))
		{
			return;
		}
		this.GoCharacterMenu(strMenu, this.GetUIData2(strName, UIButtonMessage.Trigger.OnClick) as string);
	}

	protected void EH_btn_GoInvenBow()
	{
		// No return info is passed, so the inventory selection already stored in CGlobalUI is kept
		// as it was.
		this.GoCharacterMenu("use_part_weapon", null);
	}

	protected void EH_btn_GoInvenArmor()
	{
		// Same as EH_btn_GoInvenBow, for the armor sub menu.
		this.GoCharacterMenu("use_part_armor", null);
	}
	#endregion
}
