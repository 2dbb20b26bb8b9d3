/*
 * Builds and refreshes the rune slot grids for the character in iCharacter and the equipment part
 * in m_eSelectPart, and handles clicks on those slots and on the part tabs. InitEquipRuneScroll
 * fills the grid in the main character view, with an empty name suffix.
 * InitCoreInvenEquipRuneScroll fills the same layout inside the popup panel, with the suffix
 * "_core", and first totals the stat bonuses of the equipped runes. Both grids highlight the slot
 * in m_iSelectCoreSlot; the click handlers change that field or m_eSelectPart and then rebuild.
 * Slots are laid out in pages of five, and SortByOrder is a comparison for ordering items.
 */
using UnityEngine;
using System;

public partial class CCharacterUI : CUI
{
	/// <summary>
	/// Returns without touching the UI when the user info has no upgrade record for this character
	/// and part. Otherwise it writes power and level, then creates any missing pages and rune
	/// items, reuses existing ones, and sets each slot to empty, filled or locked.
	/// </summary>
	void InitEquipRuneScroll()
	{
		CAdvanceControl _Advance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacter.cItemUpgrade _Character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		if (_Character == null)
		{
			return;
		}

		// Stays empty here, so every object name refers to the main-view copy. The popup builds
		// the same layout with "_core", which gives its objects distinct names so both grids can
		// exist at once.
		string strDerivative = string.Empty;

		CCharacter cPlayerCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		if (cPlayerCharacter != null)
		{
			EditUILabelText("txt_power_value", InsertComma(cPlayerCharacter.iCalcPower.ToString()));
			EditUILabelText("txt_character_Lv", SbString("Lv.", cPlayerCharacter.sLevel));
		}

		GameObject CoreObject = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_rune_item");
		GameObject cLastAddCoreObject = null;

		int iIndex = 0;

		// The grid shows at least ten slots, rounded up to whole pages of five. With
		// iRuneSlotCount 7, max stays 10 and slots 7–9 show as locked. With 12, max becomes 12 and
		// rounds up to 15, giving three pages with slots 12–14 locked. The scrollbar appears only
		// when the unlocked count exceeds ten.
		int max = 10;
		int current = _Character.iRuneSlotCount;
		ActiveUI("scrollbar_core_equiped_inven", max < current, false);
		if (max < current) max = current;
		if (max % 5 != 0)
		{
			max += 5 - (max % 5);
		}

		// Drops pages that are no longer needed when the page count shrinks. Page names are
		// 1-based, hence j + 1. For example, if the grid holds 3 pages and max is 10, j starts at
		// 2 and page "3" is removed.
		int gridchildCount = GetUIGridChildCount("scrollview_core_equiped_inven_grid" + strDerivative);
		for (int j = max / 5; j < gridchildCount; ++j)
		{
			RemoveDynamicUI("demong3_select_rune_slot(Clone)" + (j + 1) + strDerivative, true);
		}
		
		if (max > 0)
		{
			int ItemCount = 0;
			int Pageindex = 0;
			int Index = 0;

			for (int indexCore = 0; indexCore < max; indexCore++)
			{
				// Every fifth slot opens a new page. Pageindex counts from 1, and Index restarts
				// so it numbers the position within the page. For indexCore 7 the page is 2 and
				// Index becomes 3, so the item is attached under "rune_slot" + 2 + 2, i.e.
				// "rune_slot22".
				if (ItemCount % 5 == 0)
				{
					++Pageindex;
					Index = 0;
					if (GetUI("demong3_select_rune_slot(Clone)" + Pageindex + strDerivative) == null)
					{
						GameObject mPanelBtn = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_rune_slot"));
						AddDynamicUI(mPanelBtn.transform, "scrollview_core_equiped_inven_grid" + strDerivative, Pageindex + strDerivative);
					}
				}
				++ItemCount;
				++Index;

				// Rune items are created only once per slot index and reused on later rebuilds.
				// The lookup name is the clone name plus the slot index and suffix, matching the
				// last argument given to AddDynamicUI.
				if (GetUI("demong3_rune_item(Clone)" + indexCore + strDerivative) == null)
				{
					cLastAddCoreObject = (GameObject)GameObject.Instantiate(CoreObject);

					AddDynamicUI(cLastAddCoreObject.transform, "rune_slot" + (Index - 1) + Pageindex + strDerivative, indexCore + strDerivative);
				}
				// Resets the grade number and the selection frame first, so a reused item does not
				// keep the state from its previous contents.
				ActiveUI("rune_grade_num" + indexCore + strDerivative, false, false);
				ActiveUI("slot_select" + indexCore + strDerivative, false, false);

				// Slots below iRuneSlotCount are unlocked; the rest of the page is drawn locked.
				if (current > indexCore)
				{
					ActiveUI("slot_select" + indexCore + strDerivative, indexCore == m_iSelectCoreSlot, false);

					CItem cItemRune = _Character.GetRuneSlotItem(indexCore);
					// An empty unlocked slot loses its press data, so the detail handlers get
					// nothing, and shows the add marker instead of icon and rarity.
					if (cItemRune == null || cItemRune.iItemIndex == 0)
					{
						SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnPress);
						SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnClick);

						ActiveUI("slot_sprite" + indexCore + strDerivative, false, false);
						ActiveUI("grade_image" + indexCore + strDerivative, false, false);
						ActiveUI("slot_rarity" + indexCore + strDerivative, false, false);

						ActiveUI("rune_add" + indexCore + strDerivative, true, false);
					}
					else
					{
						ActiveUI("slot_sprite" + indexCore + strDerivative, true, false);
						ActiveUI("grade_image" + indexCore + strDerivative, true, false);
						ActiveUI("slot_rarity" + indexCore + strDerivative, true, false);

						ActiveUI("rune_add" + indexCore + strDerivative, false, false);
						EditUISprite("slot_sprite" + indexCore + strDerivative, cItemRune.sRuneInfo.strIcon);
						// The grade byte picks both the rarity sprite named "rarity_" plus the
						// number and the mastery color for the rarity frame.
						EditUISprite("grade_image" + indexCore + strDerivative, "rarity_" + (byte)cItemRune.sRuneInfo.eGrade);
						SetColor("slot_rarity" + indexCore + strDerivative, _Advance.GetMasteryColor((byte)cItemRune.sRuneInfo.eGrade));

						// The "+N" label appears only for upgraded runes; level 0 keeps the label
						// hidden, as reset above.
						if (cItemRune.btRuneLevel > 0)
						{
							ActiveUI("rune_grade_num" + indexCore + strDerivative, true, false);
							EditUILabelText("rune_grade_num" + indexCore + strDerivative, "+" + cItemRune.btRuneLevel);
						}

						// Press and release open and close the item detail through the listed
						// handlers, both keyed by iInfoIndex. Only rune-type items also carry
						// their item index as the second press datum.
						EditButtonLinkScript("Btt_Rune" + indexCore + strDerivative, this, UIButtonMessage.Trigger.OnPress);
						EditButtonLinkFunction("Btt_Rune" + indexCore + strDerivative, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
						SetUIData("Btt_Rune" + indexCore + strDerivative, cItemRune.iInfoIndex, UIButtonMessage.Trigger.OnPress);

						if (cItemRune.eItemType == CItem.e_Type.rune)
						{
							SetUIData2("Btt_Rune" + indexCore + strDerivative, cItemRune.iItemIndex, UIButtonMessage.Trigger.OnPress);
						}

						EditButtonLinkScript("Btt_Rune" + indexCore + strDerivative, this, UIButtonMessage.Trigger.OnRelease);
						EditButtonLinkFunction("Btt_Rune" + indexCore + strDerivative, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
						SetUIData("Btt_Rune" + indexCore + strDerivative, cItemRune.iInfoIndex, UIButtonMessage.Trigger.OnRelease);
						// Counts filled slots for the "filled/unlocked" label written after the
						// loop.
						iIndex++;
					}

					ActiveUI("slot_sprite_lock" + indexCore + strDerivative, false, false);

					// Every unlocked slot, empty or filled, sends clicks to EH_btn_equip_rune_slot
					// with its own index. This replaces the null click data set above for empty
					// slots, so empty slots can still be selected.
					EditButtonLinkScript("Btt_Rune" + indexCore + strDerivative, this, UIButtonMessage.Trigger.OnClick);
					EditButtonLinkFunction("Btt_Rune" + indexCore + strDerivative, "EH_btn_equip_rune_slot", UIButtonMessage.Trigger.OnClick);
					SetUIData("Btt_Rune" + indexCore + strDerivative, indexCore, UIButtonMessage.Trigger.OnClick);
				}
				else
				{
					// Locked slots get null press and click data. A click link left over from when
					// the slot was unlocked therefore reaches a handler that sees null and returns
					// early.
					SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnPress);
					SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnClick);

					ActiveUI("slot_sprite_lock" + indexCore + strDerivative, true, false);

					ActiveUI("slot_sprite" + indexCore + strDerivative, false, false);
					ActiveUI("grade_image" + indexCore + strDerivative, false, false);
					ActiveUI("slot_rarity" + indexCore + strDerivative, false, false);
					ActiveUI("rune_add" + indexCore + strDerivative, false, false);
				}
				ActiveUI("txt_slot" + indexCore + strDerivative, false, false);
			}
		}

		EditUILabelText("txt_set_core_slot_num" + strDerivative, iIndex + "/" + current);
		// Repositions the grid so newly added pages take their places, then starts the coroutine
		// that pulls the scroll view back inside its bounds.
		SetUIGridRepositionNow("scrollview_core_equiped_inven_grid" + strDerivative, true);
		StartCoroutine(UIScrollViewRestrictWithinBoundsForce("scrollview_core_equiped_inven_slot_Set" + strDerivative, 0f));

		// Binds the gacha button and the button that opens the popup inventory panel built by
		// EH_btn_PopupRuneListScroll.
		EditButtonLinkScript("Btt_core_gacha" + strDerivative, this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_core_gacha" + strDerivative, "EH_btn_GoCoreGacha", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_core_inven_open" + strDerivative, this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_core_inven_open" + strDerivative, "EH_btn_PopupRuneListScroll", UIButtonMessage.Trigger.OnClick);
	}


	/// <summary>
	/// Closes the rune info popup opened by Disp_CoreInfo_Press.
	/// </summary>
	void Disp_CoreInfo_Release()
	{
		RemovePopupUI("popup_core_ex(Clone)");
	}


	/// <summary>
	/// Expects the pressed object to carry a CItem as its press data and returns when there is
	/// none. The popup is created and registered once; later presses only rewrite its name and
	/// option text.
	/// </summary>
	void Disp_CoreInfo_Press(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}
		CItem _CoreItemUI = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		if (GetUI("popup_core_ex(Clone)") == null)
		{
			GameObject popup_core_ex = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_core_ex"));
			AddDynamicUI(popup_core_ex.transform, "Anchor");
			AddPopupUI(popup_core_ex.name);
		}

		EditUILabelText("txt_core_name_ex", _CoreItemUI.sRuneInfo.iCodeName);
		EditUILabelText("txt_core_ex", strRuneOption(_CoreItemUI, _CoreItemUI.sRuneInfo));
	}
	
	
	/// <summary>
	/// Toggles the selection. Clicking the selected slot again clears it to -1, and clicking
	/// another slot moves it there; for example, with 3 selected, clicking 3 gives -1 and clicking
	/// 5 gives 5. Both grids and the inventory buttons are then rebuilt.
	/// InitCoreInvenEquipRuneScroll does nothing while the popup is closed.
	/// </summary>
	void EH_btn_equip_rune_slot(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int i = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);


		if (m_iSelectCoreSlot == i)
			m_iSelectCoreSlot = -1;
		else
			m_iSelectCoreSlot = i;

		InitEquipRuneScroll();
		InitCoreInvenEquipRuneScroll();
		SetCoreInvenButton();
	}


	/// <summary>
	/// Creates and registers the popup only if it does not exist yet, so repeated calls just
	/// refresh it. The Init calls come after AddPopupUI because the two Init methods shown here
	/// return early unless the popup is registered.
	/// </summary>
	void EH_btn_PopupRuneListScroll(object data)
	{
		string strDerivative = "_core";

		if (GetUI("popup_core_inven_panel(Clone)" + strDerivative) == null)
		{
			GameObject popup_core_INVEN = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_core_inven_panel"));
			AddDynamicUI(popup_core_INVEN.transform, "Anchor", strDerivative);
			AddPopupUI(popup_core_INVEN.name);
		}

		EditButtonLinkScript("btt_core_inven_close" + strDerivative, this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("btt_core_inven_close" + strDerivative, "EH_btn_Close_popup_core_inven_panel", UIButtonMessage.Trigger.OnClick);

		InitCoreInvenEquipDetail();
		InitCoreInvenEquipRuneScroll();
		InitCoreInvenListScroll();
		SetCoreInvenButton();
	}
	
	
	void EH_btn_InitCoreInvenListScroll(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		// The part tab's click data is the part value stored by InitCoreInvenEquipDetail.
		CItem.e_ItemPart ePart = (CItem.e_ItemPart)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		// Switching to a different part clears the slot selection and the m_lstSelectUseCoreIndex
		// list, since slot indexes belong to one part. Re-clicking the current tab keeps both.
		if (m_eSelectPart != ePart)
		{
			m_iSelectCoreSlot = -1;

			m_lstSelectUseCoreIndex.Clear();
		}
		m_eSelectPart = ePart;

		// Reuses the open path to refresh every section of the popup for the new part.
		EH_btn_PopupRuneListScroll(null);
	}



	/// <summary>
	/// Returns (info1 − info2) + (R1 − R2) + (G1 − G2) + (L1 − L2). Here R is GetSort of the type
	/// times 100000000, G is grade times 10000000, and L is rune level times 1000000 (0 for
	/// non-runes). A negative result orders item1 first. Example: both items of sort 1; item1 grade
	/// 2, level 3, info 50; item2 grade 3, level 0, info 10. That gives 40 − 10000000 + 3000000 =
	/// −6999960, so item1 comes first. The heavier terms decide only while the lighter differences
	/// stay smaller than their weight.
	/// </summary>
	public static int SortByOrder(CItem _item1, CItem _item2)
	{
		int iRuneValue1 = CItem.GetSort(_item1.eItemType) * 100000000;
		int iRuneValue2 = CItem.GetSort(_item2.eItemType) * 100000000;

		int iRankValue1 = (int)_item1.eGrade * 10000000;
		int iRankValue2 = (int)_item2.eGrade * 10000000;
		
		int iLevelValue1 = 0;
		if (_item1.eItemType == CItem.e_Type.rune)
		{ 
			iLevelValue1 = _item1.btRuneLevel * 1000000;
		}

		int iLevelValue2 = 0;
		if (_item2.eItemType == CItem.e_Type.rune)
		{ 
			iLevelValue2 = _item2.btRuneLevel * 1000000;
		}
		
		return _item1.iInfoIndex - _item2.iInfoIndex - (iRuneValue2 - iRuneValue1) - (iRankValue2 - iRankValue1) - (iLevelValue2 - iLevelValue1);
	}
	
	
	/// <summary>
	/// Redraws the part tabs of the popup, returning early if the popup is closed or the selected
	/// part has no upgrade record. Each part from weapon up to max gets its icon, highlight when
	/// selected, and a click link carrying the part. It also shows the part's level, its "+count"
	/// of equipped-rune entries (visible only when nonzero), and a frame color from its equip
	/// grade.
	/// </summary>
	void InitCoreInvenEquipDetail()
	{
		if (IsExistPopUIName("popup_core_inven_panel(Clone)") == false)
		{
			return;
		}

		CCharacter.cItemUpgrade _Character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		if (_Character == null)
		{
			return;
		}

		string strDerivative = "_core";

		CAdvanceControl _Advance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl _Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		for (CItem.e_ItemPart i = CItem.e_ItemPart.weapon; i < CItem.e_ItemPart.max; ++i)
		{
			ActiveUI("sprite_core_equip_detail_" + (byte)i + strDerivative, i == m_eSelectPart, false);
			ActiveUI("select_core_equip_detail_" + (byte)i + strDerivative, i == m_eSelectPart, false);
			stEquipInfo _Temp = _Item.GetEquipInfo(iCharacter, i);
			EditUISprite("image_core_equip_detail_" + (byte)i + strDerivative, _Temp.strIcon);

			EditButtonLinkScript("Tab_core_equip_detail_" + (byte)i + strDerivative, this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Tab_core_equip_detail_" + (byte)i + strDerivative, "EH_btn_InitCoreInvenListScroll", UIButtonMessage.Trigger.OnClick);
			SetUIData("Tab_core_equip_detail_" + (byte)i + strDerivative, i, UIButtonMessage.Trigger.OnClick);
				
			CCharacter.cItemUpgrade _EquipItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, i);
			EditUILabelText("txt_core_equip_detail_" + (byte)i + strDerivative, "Lv." + _EquipItem.sLevel);
			ActiveUI("txt_core_equip_core_" + (byte)i + strDerivative, _EquipItem.dicEquipRune.Count != 0, false);
			// Count covers every entry in dicEquipRune, including entries whose value is 0, which
			// the stat totals in InitCoreInvenEquipRuneScroll skip.
			EditUILabelText("txt_core_equip_core_" + (byte)i + strDerivative, "+" + _EquipItem.dicEquipRune.Count);
			SetColor("txt_core_equip_core_" + (byte)i + strDerivative, _Advance.GetMasteryColor(2));
				
			SetColor("sprite_core_equip_detail2_" + (byte)i + strDerivative, _Advance.GetMasteryColor(_Item.GetEquipGrade(_EquipItem.sLevel, i)));
		}
	}

	/// <summary>
	/// Fills the popup's summary totals and then its rune grid. It returns early when the popup is
	/// closed or the selected part has no upgrade record.
	/// </summary>
	void InitCoreInvenEquipRuneScroll()
	{
		if (IsExistPopUIName("popup_core_inven_panel(Clone)") == false)
		{
			return;
		}

		CCharacter.cItemUpgrade _Character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		if (_Character == null)
		{
			return;
		}

		string strDerivative = "_core";

		CAdvanceControl _Advance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl _Language = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CItemControl _Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEquipInfo _EquipInfo = _Item.GetEquipInfo(iCharacter, m_eSelectPart);

		int iTotalAtk = 0;
		int iTotalDef = 0;
		int iTotalHp = 0;

		float fCriticalRate = 0f;
		float fAvoidRate = 0f;

		// Each part sums two stats: weapon sums attack and critical rate, armor sums HP and avoid
		// rate, glove sums attack and defence, and shoes sums defence and HP. Option types outside
		// a part's pair are ignored. Each branch also records the part's menu key in
		// m_strSelectMenu.
		CItem.e_ItemPart ePart = _EquipInfo.eItemPart;
		if (ePart == CItem.e_ItemPart.weapon)
		{
			m_strSelectMenu = "use_part_weapon";
			// Keys whose stored value is 0 are skipped. A rune counts only if it exists, has a
			// nonzero info index and has at least one option, and only its first option is used.
			foreach (int iIndex in _Character.dicEquipRune.Keys)
			{
				if (_Character.dicEquipRune[iIndex] == 0)
					continue;
				CItem cItem = _Character.GetRuneSlotItem(iIndex);
				if (cItem != null && cItem.iInfoIndex != 0 && cItem.sRuneInfo.lstRuneOption.Count > 0)
				{
					CItem.e_OptionType eOptionType = cItem.sRuneInfo.lstRuneOption[0].eType;

					switch (eOptionType)
					{
						case CItem.e_OptionType.attackUp:
							// Bonus = rune level × fUpgradeState + base option value. For example,
							// level 3 with 2.5 and 10 gives 17.5, which ToHalfAdjust rounds before
							// the cast to int.
							iTotalAtk += (int)CDefine.ToHalfAdjust(cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue); break;
						case CItem.e_OptionType.criticalPercentIncrease:
							fCriticalRate += cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue;
							// The running percentage is rounded to three decimals after each rune,
							// so 0.12345 becomes RoundToInt(123.45) = 123, i.e. 0.123.
							fCriticalRate = Mathf.RoundToInt(fCriticalRate * 1000f) / 1000f;
							break;
					}
				}
			}
		}
		else if (ePart == CItem.e_ItemPart.armor)
		{
			m_strSelectMenu = "use_part_armor";

			foreach (int iIndex in _Character.dicEquipRune.Keys)
			{
				if (_Character.dicEquipRune[iIndex] == 0)
					continue;
				CItem cItem = _Character.GetRuneSlotItem(iIndex);
				if (cItem != null && cItem.iInfoIndex != 0 && cItem.sRuneInfo.lstRuneOption.Count > 0)
				{
					CItem.e_OptionType eOptionType = cItem.sRuneInfo.lstRuneOption[0].eType;

					switch (eOptionType)
					{
						case CItem.e_OptionType.hpUp: iTotalHp += (int)CDefine.ToHalfAdjust(cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue); break;
						case CItem.e_OptionType.avoidPercent:
							fAvoidRate += cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue;
							fAvoidRate = Mathf.RoundToInt(fAvoidRate * 1000f) / 1000f;
							break;
					}
				}
			}
		}
		else if (ePart == CItem.e_ItemPart.glove)
		{
			m_strSelectMenu = "use_part_glove";

			foreach (int iIndex in _Character.dicEquipRune.Keys)
			{
				if (_Character.dicEquipRune[iIndex] == 0)
					continue;
				CItem cItem = _Character.GetRuneSlotItem(iIndex);
				if (cItem != null && cItem.iInfoIndex != 0 && cItem.sRuneInfo.lstRuneOption.Count > 0)
				{
					CItem.e_OptionType eOptionType = cItem.sRuneInfo.lstRuneOption[0].eType;

					switch (eOptionType)
					{
						case CItem.e_OptionType.attackUp: iTotalAtk += (int)CDefine.ToHalfAdjust(cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue); break;
						case CItem.e_OptionType.defenceUp: iTotalDef += (int)CDefine.ToHalfAdjust(cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue); break;
					}
				}
			}
		}
		else if (ePart == CItem.e_ItemPart.shoes)
		{
			m_strSelectMenu = "use_part_shose";

			foreach (int iIndex in _Character.dicEquipRune.Keys)
			{
				if (_Character.dicEquipRune[iIndex] == 0)
					continue;
				CItem cItem = _Character.GetRuneSlotItem(iIndex);
				if (cItem != null && cItem.iInfoIndex != 0 && cItem.sRuneInfo.lstRuneOption.Count > 0)
				{
					CItem.e_OptionType eOptionType = cItem.sRuneInfo.lstRuneOption[0].eType;

					switch (eOptionType)
					{
						case CItem.e_OptionType.defenceUp: iTotalDef += (int)CDefine.ToHalfAdjust(cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue); break;
						case CItem.e_OptionType.hpUp: iTotalHp += (int)CDefine.ToHalfAdjust(cItem.btRuneLevel * cItem.sRuneInfo.fUpgradeState + cItem.sRuneInfo.lstRuneOption[0].fValue); break;
					}
				}
			}
		}

		// Writes the two summary lines as localized text, "+ " and the matching total; percentage
		// totals get a trailing "%". A part outside these four leaves both labels unchanged.
		switch (_EquipInfo.eItemPart)
		{
			case CItem.e_ItemPart.weapon:
				EditUILabelText("txt_set_core_total_num" + strDerivative, _Language.GetText(10000006) + " " + "+ " + iTotalAtk);
				EditUILabelText("txt_set_core_total_num02" + strDerivative, _Language.GetText(10000010) + " " + "+ " + fCriticalRate + "%");
				break;
			case CItem.e_ItemPart.armor:
				EditUILabelText("txt_set_core_total_num" + strDerivative, _Language.GetText(10000005) + " " + "+ " + iTotalHp);
				EditUILabelText("txt_set_core_total_num02" + strDerivative, _Language.GetText(20000238) + " " + "+ " + fAvoidRate + "%");
				break;
			case CItem.e_ItemPart.glove:
				EditUILabelText("txt_set_core_total_num" + strDerivative, _Language.GetText(10000007) + " " + "+ " + iTotalDef);
				EditUILabelText("txt_set_core_total_num02" + strDerivative, _Language.GetText(10000006) + " " + "+ " + iTotalAtk);
				break;
			case CItem.e_ItemPart.shoes:
				EditUILabelText("txt_set_core_total_num" + strDerivative, _Language.GetText(10000007) + " " + "+ " + iTotalDef);
				EditUILabelText("txt_set_core_total_num02" + strDerivative, _Language.GetText(10000005) + " " + "+ " + iTotalHp);
				break;
		}

		GameObject CoreObject = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_rune_item");
		GameObject cLastAddCoreObject = null;

		// Counts filled slots for the "filled/unlocked" label at the end.
		int iEquipCount = 0;

		// Same paging rule as the main grid: at least ten slots, rounded up to a multiple of five.
		// Unlike the main grid, no scrollbar is toggled here.
		int max = 10;
		int current = _Character.iRuneSlotCount;
		if (max < current) max = current;
		if (max % 5 != 0)
		{
			max += 5 - (max % 5);
		}

		int gridchildCount = GetUIGridChildCount("scrollview_core_equiped_inven_grid" + strDerivative);
		for (int j = max / 5; j < gridchildCount; ++j)
		{
			RemoveDynamicUI("demong3_select_rune_slot(Clone)" + (j + 1) + strDerivative, true);
		}

		if (max > 0)
		{
			int ItemCount = 0;
			int Pageindex = 0;
			int Index = 0;

			// Same per-slot steps as in InitEquipRuneScroll, applied to the objects carrying the
			// "_core" suffix.
			for (int indexCore = 0; indexCore < max; indexCore++)
			{
				if (ItemCount % 5 == 0)
				{
					++Pageindex;
					Index = 0;
					if (GetUI("demong3_select_rune_slot(Clone)" + Pageindex + strDerivative) == null)
					{
						GameObject mPanelBtn = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_rune_slot"));
						AddDynamicUI(mPanelBtn.transform, "scrollview_core_equiped_inven_grid" + strDerivative, Pageindex + strDerivative);
					}
				}
				++ItemCount;
				++Index;

				if (GetUI("demong3_rune_item(Clone)" + indexCore + strDerivative) == null)
				{
					cLastAddCoreObject = (GameObject)GameObject.Instantiate(CoreObject);

					AddDynamicUI(cLastAddCoreObject.transform, "rune_slot" + (Index - 1) + Pageindex + strDerivative, indexCore + strDerivative);
				}
				ActiveUI("rune_grade_num" + indexCore + strDerivative, false, false);
				ActiveUI("slot_select" + indexCore + strDerivative, false, false);

				if (current > indexCore)
				{
					ActiveUI("slot_select" + indexCore + strDerivative, indexCore == m_iSelectCoreSlot, false);

					CItem cItemRune = _Character.GetRuneSlotItem(indexCore);
					if (cItemRune == null || cItemRune.iItemIndex == 0)
					{
						SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnPress);
						SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnClick);

						ActiveUI("slot_sprite" + indexCore + strDerivative, false, false);
						ActiveUI("grade_image" + indexCore + strDerivative, false, false);
						ActiveUI("slot_rarity" + indexCore + strDerivative, false, false);

						ActiveUI("rune_add" + indexCore + strDerivative, true, false);
					}
					else
					{
						ActiveUI("slot_sprite" + indexCore + strDerivative, true, false);
						ActiveUI("grade_image" + indexCore + strDerivative, true, false);
						ActiveUI("slot_rarity" + indexCore + strDerivative, true, false);

						ActiveUI("rune_add" + indexCore + strDerivative, false, false);
						EditUISprite("slot_sprite" + indexCore + strDerivative, cItemRune.sRuneInfo.strIcon);
						EditUISprite("grade_image" + indexCore + strDerivative, "rarity_" + (byte)cItemRune.sRuneInfo.eGrade);
						SetColor("slot_rarity" + indexCore + strDerivative, _Advance.GetMasteryColor((byte)cItemRune.sRuneInfo.eGrade));

						if (cItemRune.btRuneLevel > 0)
						{
							ActiveUI("rune_grade_num" + indexCore + strDerivative, true, false);
							EditUILabelText("rune_grade_num" + indexCore + strDerivative, "+" + cItemRune.btRuneLevel);
						}

						EditButtonLinkScript("Btt_Rune" + indexCore + strDerivative, this, UIButtonMessage.Trigger.OnPress);
						EditButtonLinkFunction("Btt_Rune" + indexCore + strDerivative, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
						SetUIData("Btt_Rune" + indexCore + strDerivative, cItemRune.iInfoIndex, UIButtonMessage.Trigger.OnPress);

						if (cItemRune.eItemType == CItem.e_Type.rune)
						{
							SetUIData2("Btt_Rune" + indexCore + strDerivative, cItemRune.iItemIndex, UIButtonMessage.Trigger.OnPress);
						}

						EditButtonLinkScript("Btt_Rune" + indexCore + strDerivative, this, UIButtonMessage.Trigger.OnRelease);
						EditButtonLinkFunction("Btt_Rune" + indexCore + strDerivative, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
						SetUIData("Btt_Rune" + indexCore + strDerivative, cItemRune.iInfoIndex, UIButtonMessage.Trigger.OnRelease);
						iEquipCount++;
					}

					ActiveUI("slot_sprite_lock" + indexCore + strDerivative, false, false);

					EditButtonLinkScript("Btt_Rune" + indexCore + strDerivative, this, UIButtonMessage.Trigger.OnClick);
					EditButtonLinkFunction("Btt_Rune" + indexCore + strDerivative, "EH_btn_equip_rune_slot", UIButtonMessage.Trigger.OnClick);
					SetUIData("Btt_Rune" + indexCore + strDerivative, indexCore, UIButtonMessage.Trigger.OnClick);
				}
				else
				{
					SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnPress);
					SetUIData("Btt_Rune" + indexCore + strDerivative, null, UIButtonMessage.Trigger.OnClick);

					ActiveUI("slot_sprite_lock" + indexCore + strDerivative, true, false);

					ActiveUI("slot_sprite" + indexCore + strDerivative, false, false);
					ActiveUI("grade_image" + indexCore + strDerivative, false, false);
					ActiveUI("slot_rarity" + indexCore + strDerivative, false, false);
					ActiveUI("rune_add" + indexCore + strDerivative, false, false);
				}
				ActiveUI("txt_slot" + indexCore + strDerivative, false, false);
			}
		}

		// Shows filled slots over unlocked slots, e.g. "3/7", then repositions the grid and keeps
		// the scroll view within bounds.
		EditUILabelText("txt_set_core_slot_num" + strDerivative, iEquipCount + "/" + current);
		SetUIGridRepositionNow("scrollview_core_equiped_inven_grid" + strDerivative, true);
		StartCoroutine(UIScrollViewRestrictWithinBoundsForce("scrollview_core_equiped_inven_slot_Set" + strDerivative, 0f));
	}
	
}
