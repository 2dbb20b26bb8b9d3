/*
 * Runs the core inventory popup for one character. It lists the character's core (rune) items for
 * the selected part in a grid and keeps a toggled selection of item indices in
 * m_lstSelectUseCoreIndex. Upgrade, mix, sell and equip buttons are set up from that selection and
 * from the core equipped in m_iSelectCoreSlot. Each click handler changes the selection and then
 * rebuilds the list before the buttons. Selling shows the selected cores in a popup, totals their
 * sell prices and on confirm removes them, adds the gold and saves. Equipping into an occupied
 * slot first shows a comparison popup, then swaps the cores, saves and refreshes every core view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CCharacterUI : CUI
{
	#region [    Core EInven List & Detail & Equip   ]

	/// <summary>
	/// Rebuilds the reusable grid of core items for the selected part. It returns early if the
	/// popup is not open, the grid is missing, or the character has no upgrade info for
	/// m_eSelectPart. The grid is cleared and refilled on every call, so click handlers can call it
	/// after each selection change.
	/// </summary>
	void InitCoreInvenListScroll()
	{
		if(!IsExistPopUIName("popup_core_inven_panel(Clone)"))
			return;

		// The suffix that tells this grid's cell objects apart from same-named cells in other
		// panels.
		string str = "_coreList";

		if(GetUI(SbString("scrollview_core_inven_grid", "_core")) == null)
			return;

		CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CCharacter.cItemUpgrade pUpgradeInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		if (pUpgradeInfo == null)
			return;

		// The items are sorted with SortByOrder before indexing, so cell i always shows the i-th
		// item in that order.
		List<CItem> listItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetRuneItemList(pUpgradeInfo.eItemPart);

		listItem.Sort(SortByOrder);

		//reuseinit
		UIReuseGridInitData("scrollview_core_inven_grid_core");

		UIReuseGridClearItem("scrollview_core_inven_grid_core", false);

		// The cell count is at least 15 and is rounded up to a multiple of 5, which fills whole
		// rows of five. For example, 0 items give 15 cells, 17 items give 20, and 20 items stay at
		// 20.
		int iItemCount = 15;

		if (iItemCount < listItem.Count)
			iItemCount = listItem.Count;

		if (iItemCount % 5 != 0)
			iItemCount += 5 - iItemCount % 5;

		for (int i = 0; i < iItemCount; ++i)
		{
			CItem pItem = null;

			// Cells past the real items get m_pTempItem as filler, so the grid shows empty slots
			// instead of leaving gaps.
			if (i < listItem.Count)
				pItem = listItem[i];
			else
				pItem = m_pTempItem;

			UIReuseGridAddItem("scrollview_core_inven_grid_core", new CReuseCellData(i, pItem), false);

			// Only the first 15 cells get a cell object attached here. Cells at index 15 and above
			// are added to the reuse grid only as data.
			if (i >= 15) continue;

			// The cell object is created only if it is missing, so repeated rebuilds do not
			// duplicate the first 15 cell objects.
			if (GetUI(SbString("demong3_rune_item_reuse(Clone)", i, str)) == null)
			{
				UIReuseScrollViewCell pCtrl = UIReuseGridGetScrollViewCell("scrollview_core_inven_grid_core", i);

				AddDynamicUI(pCtrl.transform, "scrollview_core_inven_grid_core", SbString(i, str));

				pCtrl.SetIndex(i.ToString());
			}
		}

		// Pushes the newly added cell data into the visible cells in one pass, after all items
		// have been added.
		UIReuseGridUpdateAllCellData("scrollview_core_inven_grid_core");

	}

	/// <summary>
	/// Click handler for a grid cell. The clicked GameObject's OnClick data is expected to be a
	/// CItem. Filler cells have item index 0 and are ignored.
	/// </summary>
	void EH_btn_inven_rune_slot(System.Object data)
	{
		if(GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		CItem pData = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		if(pData.iItemIndex == 0)
			return;

		int iSelectUseCoreIndex = pData.iItemIndex;

		// Toggles the index: it is removed if present and added otherwise. Through this toggle the
		// list holds each index at most once.
		if(m_lstSelectUseCoreIndex.Exists(value=>iSelectUseCoreIndex == value))
			m_lstSelectUseCoreIndex.Remove(iSelectUseCoreIndex);
		else m_lstSelectUseCoreIndex.Add(iSelectUseCoreIndex);

		// The list is rebuilt before the buttons are set, so both reflect the new selection.
		InitCoreInvenListScroll();

		SetCoreInvenButton();
	}
	
	/// <summary>
	/// Sets the states of the equip, upgrade, mix and sell buttons and their data from the
	/// selection count and the core in the selected slot. It does nothing while the inventory popup
	/// is closed.
	/// </summary>
	void SetCoreInvenButton()
	{
		if(!IsExistPopUIName("popup_core_inven_panel(Clone)"))
			return;

		string strRune = "_core";

		// Links the four buttons to this script. The handler functions are assigned further down.
		EditButtonLinkScript(SbString("Btt_core_setting", strRune), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkScript(SbString("Btt_core_upgrade02", strRune), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkScript(SbString("Btt_core_mix02", strRune), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkScript(SbString("Btt_core_sell", strRune), this, UIButtonMessage.Trigger.OnClick);

		bool bUseMaxLevel = false;
		bool bUpgrade = false;
		bool bMix = false;
		bool bSell = false;

		// pDestItem is dereferenced below without a null check. An empty slot is recognized by
		// iItemIndex 0.
		CItem pDestItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipCore(iCharacter, m_iSelectCoreSlot, m_eSelectPart);

		// Equipping needs a chosen slot (not -1) and exactly one selected core.
		if (m_iSelectCoreSlot != -1 && m_lstSelectUseCoreIndex.Count == 1)
			bUseMaxLevel = true;

		// With nothing selected, the equipped core decides between mix and upgrade. A core at
		// level 5 with grade below 7 goes to mix, and anything else goes to upgrade. For example,
		// level 5 and grade 3 gives mix, level 5 and grade 7 gives upgrade, and level 2 gives
		// upgrade.
		if (pDestItem.iItemIndex != 0 && m_lstSelectUseCoreIndex.Count == 0)
		{
			if (pDestItem.btRuneLevel == 5 && (int)pDestItem.eGrade < 7)
			{
				bMix = true;
				// The mix button carries the item index as its first data and the character as its
				// second data.
				SetUIData(SbString("Btt_core_mix02", strRune), (object)pDestItem.iItemIndex, UIButtonMessage.Trigger.OnClick);
				SetUIData2(SbString("Btt_core_mix02", strRune), (object)iCharacter, UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				bUpgrade =true;
				SetUIData(SbString("Btt_core_upgrade02", strRune), (object)pDestItem.iItemIndex, UIButtonMessage.Trigger.OnClick);
			}
				
		}

		// With no slot chosen and exactly one core selected, that core decides by the same level
		// and grade rule. This block and the one above cannot both run, because one needs a count
		// of 0 and the other a count of 1.
		if (m_iSelectCoreSlot == -1 && m_lstSelectUseCoreIndex.Count == 1)
		{
			CItem pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUseCoreIndex[0]);
			
			if (pItem.btRuneLevel == 5 && (int)pItem.eGrade < 7)
			{
				bMix = true;
				SetUIData(SbString("Btt_core_mix02", strRune), (object)pItem.iItemIndex, UIButtonMessage.Trigger.OnClick);
				SetUIData2(SbString("Btt_core_mix02", strRune), (object)iCharacter, UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				bUpgrade = true;
				SetUIData(SbString("Btt_core_upgrade02", strRune), (object)pItem.iItemIndex, UIButtonMessage.Trigger.OnClick);
			}
		}
				
		// Selling is allowed as soon as at least one core is selected.
		if (m_lstSelectUseCoreIndex.Count > 0)
			bSell = true;

		// When neither action applies, the upgrade button stays visible but disabled and the mix
		// button is hidden.
		if (!bUpgrade && !bMix)
		{
			ActiveUI(SbString("Btt_core_upgrade02", strRune), true);
			ActiveUI(SbString("Btt_core_mix02", strRune), false);
			SetUIButtonEnabled(SbString("Btt_core_upgrade02", strRune), false);
		}
		else
		{
			ActiveUI(SbString("Btt_core_upgrade02", strRune), bUpgrade);
			SetUIButtonEnabled(SbString("Btt_core_upgrade02", strRune), bUpgrade);
			ActiveUI(SbString("Btt_core_mix02", strRune), bMix);
			SetUIButtonEnabled(SbString("Btt_core_mix02", strRune), bMix);
			// Handler functions are linked only on this branch, because only here can one of the
			// two buttons be enabled.
			EditButtonLinkFunction(SbString("Btt_core_upgrade02", strRune), "EH_btn_GoCoreUpgrade", UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction(SbString("Btt_core_mix02", strRune), "EH_btn_GoCoreMix", UIButtonMessage.Trigger.OnClick);
		}

		SetUIButtonEnabled(SbString("Btt_core_sell", strRune), bSell);
		EditButtonLinkFunction(SbString("Btt_core_sell", strRune), "EH_btn_popup_CoreSell", UIButtonMessage.Trigger.OnClick);

		SetUIButtonEnabled(SbString("Btt_core_setting", strRune), bUseMaxLevel);

		// An empty slot is filled directly. An occupied slot opens the comparison popup first.
		if (bUseMaxLevel == true)
		{
			if (pDestItem.iItemIndex == 0)
				EditButtonLinkFunction(SbString("Btt_core_setting", strRune), "EH_btn_set_core_item", UIButtonMessage.Trigger.OnClick);
			else
				EditButtonLinkFunction(SbString("Btt_core_setting", strRune), "EH_btn_popup_core_change", UIButtonMessage.Trigger.OnClick);
			
			// The selected CItem becomes the button's OnClick data. Both target handlers read the
			// item from that data.
			CItem pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUseCoreIndex[0]);

			SetUIData(SbString("Btt_core_setting", strRune), pItem, UIButtonMessage.Trigger.OnClick);
		}

	}
	
	/// <summary>
	/// Opens or refreshes the sell popup, creating it once under the suffix "_coresell". It draws
	/// only from m_lstSelectUseCoreIndex, so the data argument is unused, and EH_btn_sell_rune_slot
	/// calls it with null.
	/// </summary>
	void EH_btn_popup_CoreSell(System.Object data)
	{
		string str = "_coresell";

		if (GetUI("popup_core_sell_Panel(Clone)" + str) == null)
		{
			GameObject pObj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_core_sell_Panel"));
        
			AddDynamicUI(pObj.transform, "Anchor", str);

			AddPopupUI(pObj.name);
		}

		CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		GameObject pUiObj = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_rune_item");

		GameObject pRuneObj = null;

		// Resolves each selected index to its item and sorts the items the same way as the
		// inventory grid.
		List<CItem> lstCore = new List<CItem>();

		for (int i=0; i<m_lstSelectUseCoreIndex.Count; i++)
		{
			lstCore.Add(CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUseCoreIndex[i]));
		}

		lstCore.Sort(SortByOrder);

		// The slot count uses the same rule as the inventory grid: at least 15, rounded up to a
		// multiple of 5.
		int iGold = 0;
		int iObjectCount = 15;
		int iCoreCount = lstCore.Count;
		int iCurrCount = 0;
		int iSetRow = 0;
		int iInputColumn = 0;
		if (iObjectCount < iCoreCount)
			iObjectCount = iCoreCount;

		if (iObjectCount % 5 != 0)
			iObjectCount += 5 - iObjectCount % 5;
		
		// Row objects are named 1 to N, and iObjectCount / 5 rows are needed. Rows beyond that are
		// removed. For example, going from 20 slots (4 rows) to 15 slots gives i = 3, which
		// removes row 4.
		int iRemoveIndex = GetUIGridChildCount(SbString("scrollview_core_inven_grid", str));

		for (int i = iObjectCount / 5; i < iRemoveIndex; ++i)
			RemoveDynamicUI(SbString("demong3_select_rune_slot(Clone)", i + 1, str));

		if (iObjectCount > 0)
		{
			for (int i = 0; i < iObjectCount; ++i)
			{
				// Every fifth slot starts a new row and resets the column, creating the row object
				// if it is missing. For example, slot 7 lands in row 2 and is the third slot of
				// that row (column index 2).
				if (iCurrCount % 5 == 0)
				{
					++iSetRow;
					iInputColumn = 0;
                    
					if (GetUI(SbString("demong3_select_rune_slot(Clone)", iSetRow, str)) == null)
					{
						GameObject pObj2 = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_rune_slot"));
						AddDynamicUI(pObj2.transform, SbString("scrollview_core_inven_grid", str), SbString(iSetRow, str));
					}
				}
				++iCurrCount;
				++iInputColumn;

				if (GetUI(SbString("demong3_rune_item(Clone)", i, str)) == null)
				{
					pRuneObj = (GameObject)Instantiate(pUiObj);

					// A new slot object is attached under the column and row holder of its row, so
					// slots must be created in index order after their row.
					AddDynamicUI(pRuneObj.transform, SbString("rune_slot", iInputColumn - 1, iSetRow, str), SbString(i, str));
				}

				// All decorations are hidden first, and filled slots turn back on only what they
				// use.
				ActiveUI(SbString("rune_grade_num", i, str), false);
				ActiveUI(SbString("slot_sprite_lock", i, str), false);
				ActiveUI(SbString("txt_slot", i, str), false);
				ActiveUI(SbString("slot_rarity", i, str), false);
				ActiveUI(SbString("slot_select", i, str), false);

				if (iCoreCount > i)
				{
					ActiveUI(SbString("slot_sprite", i, str), true);
					ActiveUI(SbString("grade_image", i, str), true);
					ActiveUI(SbString("slot_rarity", i, str), true);
					ActiveUI(SbString("rune_add", i, str), false);

					EditUISprite(SbString("slot_sprite", i, str), lstCore[i].sRuneInfo.strIcon);
					EditUISprite(SbString("grade_image", i, str), SbString("rarity_", (byte)lstCore[i].sRuneInfo.eGrade));
					SetColor(SbString("slot_rarity", i, str), pAdvControl.GetMasteryColor((byte)lstCore[i].sRuneInfo.eGrade));

					if (lstCore[i].btRuneLevel > 0)
					{
						ActiveUI(SbString("rune_grade_num", i, str), true);
						EditUILabelText(SbString("rune_grade_num", i, str), SbString("+", lstCore[i].btRuneLevel));
					}

                    // A click toggles selection through EH_btn_sell_rune_slot. Press and release
                    // show or hide item details by info index. Rune items also pass their item
                    // index as second press data.
                    EditButtonLinkScript(SbString("Btt_Rune", i, str), this, UIButtonMessage.Trigger.OnClick);
                    EditButtonLinkFunction(SbString("Btt_Rune", i, str), "EH_btn_sell_rune_slot", UIButtonMessage.Trigger.OnClick);
                    SetUIData(SbString("Btt_Rune", i, str), lstCore[i], UIButtonMessage.Trigger.OnClick);

                    EditButtonLinkScript(SbString("Btt_Rune", i, str), this, UIButtonMessage.Trigger.OnPress);
                    EditButtonLinkFunction(SbString("Btt_Rune", i, str), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                    SetUIData(SbString("Btt_Rune", i, str), lstCore[i].iInfoIndex, UIButtonMessage.Trigger.OnPress);

					if(lstCore[i].eItemType == CItem.e_Type.rune)
						SetUIData2(SbString("Btt_Rune", i, str), lstCore[i].iItemIndex, UIButtonMessage.Trigger.OnPress);

                    EditButtonLinkScript(SbString("Btt_Rune", i, str), this, UIButtonMessage.Trigger.OnRelease);
                    EditButtonLinkFunction(SbString("Btt_Rune", i, str), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                    SetUIData(SbString("Btt_Rune", i, str), lstCore[i].iInfoIndex, UIButtonMessage.Trigger.OnRelease);

					// Adds up the sell prices of the selected cores for the gold label.
					iGold += lstCore[i].sRuneInfo.iSellPrice;
				}
				else
				{
					// Empty slots have their click and press data cleared, so the null checks in
					// the handlers ignore them.
					SetUIData(SbString("Btt_Rune", i, str), null, UIButtonMessage.Trigger.OnClick);
					SetUIData(SbString("Btt_Rune", i, str), null, UIButtonMessage.Trigger.OnPress);
					ActiveUI(SbString("slot_sprite", i, str), false);
					ActiveUI(SbString("grade_image", i, str), false);
					ActiveUI(SbString("rune_add", i, str), false);
					ActiveUI(SbString("slot_rarity", i, str), false);
				}
			
			}
		}

		EditUILabelText(SbString("txt_use_core_sell_gold_num", str), InsertComma(iGold.ToString()));

		// The confirm button is disabled when nothing is selected.
		SetUIButtonEnabled(SbString("Btt_core_sell", str), !(lstCore.Count == 0));
		EditButtonLinkScript(SbString("Btt_core_sell", str), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction(SbString("Btt_core_sell", str), "EH_btn_CoreSellOK", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript(SbString("btt_core_sell_close", str), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction(SbString("btt_core_sell_close", str), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// Repositions the grid and then forces the scroll view back within its bounds, so that
		// removed rows leave no gap.
		SetUIGridRepositionNow(SbString("scrollview_core_inven_grid", str), true);
		StartCoroutine(UIScrollViewRestrictWithinBoundsForce(SbString("scrollview_core_inven_slot_Set", str), 0f));
	}

    /// <summary>
    /// Click handler for a slot in the sell popup. It toggles the core's index like the inventory
    /// click does, then refreshes the sell popup, the inventory list and the buttons, in that
    /// order, so all three show the same selection.
    /// </summary>
    void EH_btn_sell_rune_slot(System.Object data)
    {
		if(GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		CItem pData = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		if(pData.iItemIndex == 0)
			return;

		int iSelectUseCoreIndex = pData.iItemIndex;

		if(m_lstSelectUseCoreIndex.Exists(value=>iSelectUseCoreIndex == value))
			m_lstSelectUseCoreIndex.Remove(iSelectUseCoreIndex);
		else m_lstSelectUseCoreIndex.Add(iSelectUseCoreIndex);
		
		EH_btn_popup_CoreSell(null);
		InitCoreInvenListScroll();
		SetCoreInvenButton();
	}

	/// <summary>
	/// Confirms the sale. For each selected index that still resolves to an item, it adds that
	/// item's sell price and removes the item. Indices with no item are skipped.
	/// </summary>
	void EH_btn_CoreSellOK(System.Object data)
	{
		int iGold = 0;
		CItem pItem;
		for (int i = 0; i < m_lstSelectUseCoreIndex.Count; i++)
		{
			pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUseCoreIndex[i]);

			if (pItem == null)
				continue;

			iGold += pItem.sRuneInfo.iSellPrice;
			CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(pItem.iItemIndex);
		}

		// The selection is cleared before the views are rebuilt, so the buttons show no selected
		// cores.
		m_lstSelectUseCoreIndex.Clear();

		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold += iGold;
		
		CSoundControl pSndControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSndControl.Play("fx_Get_item");

		// Restores this UI as the main UI, closes the sell popup and refreshes the inventory. The
		// save runs after the gold and item changes are applied.
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		RemovePopupUI("popup_core_sell_Panel(Clone)");
		InitCoreInvenListScroll();
		SetCoreInvenButton();
		
		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		CSingleton<CClient>.Instance.TrackEvent("Item", "Sell", "Core", string.Empty, 1);
	}

	/// <summary>
	/// Shows a comparison popup between the equipped core (pre) and the candidate core (next). The
	/// equipped core is looked up by the candidate's own part rather than m_eSelectPart. Nothing
	/// happens if that slot is empty.
	/// </summary>
	void EH_btn_popup_core_change(object data)
	{
        if(GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

        CItem pData = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		if(pData.iItemIndex == 0)
			return;

		CItem pDestItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipCore(iCharacter, m_iSelectCoreSlot, pData.sRuneInfo.ePart);

		if (pDestItem.iItemIndex == 0)
			return;

		string str = "_change";

		if (GetUI("popup_core_change_Panel(Clone)" + str) == null)
		{
			GameObject pObj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_core_change_Panel"));
        
			AddDynamicUI(pObj.transform, "Anchor", str);

			AddPopupUI(pObj.name);
		}
		
		CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		EditUISprite(SbString("popup_item_pre", str), pDestItem.sRuneInfo.strIcon);
		EditUISprite(SbString("popup_item_next", str), pData.sRuneInfo.strIcon);
		EditUISprite(SbString("popup_grade_pre", str), SbString("rarity_", (byte)pDestItem.sRuneInfo.eGrade));
		EditUISprite(SbString("popup_grade_next", str), SbString("rarity_", (byte)pData.sRuneInfo.eGrade));

		EditUILabelText(SbString("popup_txt_stat_01_pre", str), pDestItem.sRuneInfo.iCodeName);

		EditUILabelText(SbString("popup_txt_stat_01_next", str), pData.sRuneInfo.iCodeName);

		SetColor(SbString("popup_rarity_pre", str), pAdvControl.GetMasteryColor((byte)pDestItem.sRuneInfo.eGrade));
		SetColor(SbString("popup_rarity_next", str), pAdvControl.GetMasteryColor((byte)pData.sRuneInfo.eGrade));

		// Both level labels are hidden first and shown only for a level above 0, so a "+0" label
		// is never displayed.
		ActiveUI(SbString("popup_txt_upgrade_pre", str), false);
		ActiveUI(SbString("popup_txt_upgrade_next", str), false);

		if (pDestItem.btRuneLevel > 0)
		{
			ActiveUI(SbString("popup_txt_upgrade_pre", str), true);
			EditUILabelText(SbString("popup_txt_upgrade_pre", str), SbString("+", pDestItem.btRuneLevel));
		}

		if (pData.btRuneLevel > 0)
		{
			ActiveUI(SbString("popup_txt_upgrade_next", str), true);
			EditUILabelText(SbString("popup_txt_upgrade_next", str), SbString("+", pData.btRuneLevel));
		}

		EditUILabelText(SbString("popup_txt_stat_02_pre", str), strRuneOption(pDestItem, pDestItem.sRuneInfo));
		EditUILabelText(SbString("popup_txt_stat_02_next", str), strRuneOption(pData, pData.sRuneInfo));

		EditButtonLinkScript(SbString("Btt_overdrive_cancel", str), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction(SbString("Btt_overdrive_cancel", str), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// OK routes to EH_btn_set_core_item with the candidate as OnClick data, the same contract
		// the equip button uses.
		EditButtonLinkScript(SbString("Btt_overdrive_ok", str), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction(SbString("Btt_overdrive_ok", str), "EH_btn_set_core_item", UIButtonMessage.Trigger.OnClick);
		SetUIData(SbString("Btt_overdrive_ok", str), pData, UIButtonMessage.Trigger.OnClick);

		// Press and release on either side show the item details, in the same way as the sell
		// popup slots.
		EditButtonLinkScript(SbString("Btt_slot_pre", str), this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction(SbString("Btt_slot_pre", str), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		SetUIData(SbString("Btt_slot_pre", str), pDestItem.iInfoIndex, UIButtonMessage.Trigger.OnPress);

		if(pDestItem.eItemType == CItem.e_Type.rune)
			SetUIData2(SbString("Btt_slot_pre", str), pDestItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
			
        EditButtonLinkScript(SbString("Btt_slot_pre", str), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("Btt_slot_pre", str), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        SetUIData(SbString("Btt_slot_pre", str), pDestItem.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

		EditButtonLinkScript(SbString("Btt_slot_next", str), this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction(SbString("Btt_slot_next", str), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		SetUIData(SbString("Btt_slot_next", str), pData.iInfoIndex, UIButtonMessage.Trigger.OnPress);

		if(pData.eItemType == CItem.e_Type.rune)
			SetUIData2(SbString("Btt_slot_next", str), pData.iItemIndex, UIButtonMessage.Trigger.OnPress);
			
        EditButtonLinkScript(SbString("Btt_slot_next", str), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("Btt_slot_next", str), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        SetUIData(SbString("Btt_slot_next", str), pData.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

    }

    /// <summary>
    /// Equips the core from the button's OnClick data into m_iSelectCoreSlot. If a core is already
    /// there, it closes the comparison popup and calls UseItem on the previous core's index before
    /// the new core is set.
    /// </summary>
    void EH_btn_set_core_item(System.Object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pNewItem = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CItem pBeforeItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipCore(iCharacter, m_iSelectCoreSlot, m_eSelectPart);
		
		if (pBeforeItem.iItemIndex != 0)
		{
			RemovePopupUI("popup_core_change_Panel(Clone)");	// 이전 코어 팝업창 닫기
			CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(pBeforeItem.iItemIndex);
		}
		
		// Sets the slot, marks the new core as equipped and then resets the character's stat
		// points.
		CSingleton<CClient>.Instance.pUser.pUserInfo.SetEquipCore(iCharacter, m_iSelectCoreSlot, pNewItem);
		CSingleton<CClient>.Instance.pUser.pUserInfo.EquipRune(pNewItem.iItemIndex, true);
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(iCharacter);

		// The selection is cleared so the rebuilt list and buttons start with nothing selected.
		m_lstSelectUseCoreIndex.Clear();

		CSoundControl pSndControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSndControl.Play("fx_ui_button3");

		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		// Refreshes every core view after the save. The list is rebuilt before the buttons,
		// because SetCoreInvenButton reads the newly equipped core.
		InitEquipRuneScroll();
		InitCoreInvenEquipDetail();
		InitCoreInvenEquipRuneScroll();
		InitCoreInvenListScroll();
		SetCoreInvenButton();
		
		CSingleton<CClient>.Instance.TrackEvent("Item", "Use", pNewItem.iInfoIndex.ToString(), string.Empty, 1);
	}
	#endregion
}
