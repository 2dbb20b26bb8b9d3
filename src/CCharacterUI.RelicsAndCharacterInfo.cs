/*
 * Draws a character's equipment and relic slots and runs relic equipping from the inventory popup.
 * common_equipment_ui fills the gear row and then calls display_equip_relic, which sets up five
 * relic slots that unlock with mastery. Clicking an open slot opens the inventory popup, which
 * InitRelicScroll fills. Selecting a relic there arms the equip button, and equipping either
 * appends the relic to the character's relic list or, if the slot is occupied, goes through a
 * confirm popup that replaces it in place. After every change the relic slots, the scroll, the
 * stat panel and the save file are refreshed, and the slot chosen for the popup is kept in
 * iSelectRelicSlot.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CCharacterUI : CUI
{
	/// <summary>
	/// Widget names are built from the numeric part value, so part index 0 drives "Equip00",
	/// "EquipLv00" and so on; the parts enum must stay dense from weapon up to max.
	/// </summary>
	void common_equipment_ui()
	{
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CCharacter pHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		for (CItem.e_ItemPart eItemType = CItem.e_ItemPart.weapon; eItemType < CItem.e_ItemPart.max; ++eItemType)
		{
			stEquipInfo sEquipInfo = pItemControl.GetEquipInfo(this.iCharacter, eItemType);
			// Defaults stand for a character the user does not own: level 1, grade 1 and no cores,
			// so the row still shows base gear.
			short iLevel = 1;
			byte iGrade = 1;
			byte iStoneCount = 0;
			if (pHaveCharacter != null)
			{
				iLevel = pHaveCharacter.GetEquipLevel(eItemType);
				iGrade = pItemControl.GetEquipGrade(iLevel, sEquipInfo.eItemPart);
				iStoneCount = pHaveCharacter.GetEquipCoreCount(sEquipInfo.eItemPart);
			}

			ActiveUI("Equip0" + (int)eItemType, true);
			ActiveUI("EquipLv0" + (int)eItemType, true);
			EditUISprite("Equip0" + (int)eItemType, sEquipInfo.strIcon);
			EditUILabelText("EquipLv0" + (int)eItemType, "Lv." + iLevel);
			// The core count badge only shows when at least one core is fitted, but its text and
			// colour are set either way.
			ActiveUI("EquipCore0" + (int)eItemType, (iStoneCount != 0));
			EditUILabelText("EquipCore0" + (int)eItemType, "+" + iStoneCount);
			SetColor("EquipCore0" + (int)eItemType, pAdvanceControl.GetMasteryColor(2));
			// The rarity frame is keyed by the part from the equip info rather than the loop
			// variable, and is coloured by the grade derived from the equip level.
			SetColor("sprite_equip_rarity0" + (byte)sEquipInfo.eItemPart, pAdvanceControl.GetMasteryColor(iGrade));

			ActiveUI("Equip_upgrade0" + (int)eItemType, false);
			// Every slot shares one upgrade handler, and the part stored as button data tells that
			// handler which slot was pressed.
			EditButtonLinkFunction("Btt_EquipSlot0" + (int)eItemType, "EH_btn_UI_Upgrade");
			SetUIData("Btt_EquipSlot0" + (int)eItemType, eItemType);
		}

		display_equip_relic();
	}

	void display_equip_relic()
	{
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CCharacter pHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
		// Relic slots are numbered 1 to 5, and slot i shows the relic at list index i-1, so the
		// relic list is read as filled from the front with no gaps.
		for (byte i = 1; i < 6; i++)
		{
			ActiveUI("Equip_ruin_slot_select0" + i, false);

			// Slot i unlocks when mastery exceeds i+1, so slot 1 needs mastery 3 and slot 5 needs
			// mastery 7.
			if (pHaveCharacter.btMastery > i + 1)
			{
				ActiveUI("Equip_ruin_lock0" + i, false);

				EditButtonLinkScript("Btt_Equip_ruin_Slot0" + i, this);
				EditButtonLinkFunction("Btt_Equip_ruin_Slot0" + i, "EH_btn_PopupArtifact");
				// The click data is the slot number, which EH_btn_PopupArtifact reads back to know
				// which slot to fill.
				SetUIData("Btt_Equip_ruin_Slot0" + i, i);
				// A slot holds a relic only when the list reaches its index; with two relics,
				// slots 1 and 2 are filled and slot 3 shows the add marker.
				if (pHaveCharacter.lstRelic.Count > i - 1)
				{
					stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(pHaveCharacter.lstRelic[i - 1]);

					ActiveUI("Equip_ruin0" + i, true);
					EditUISprite("Equip_ruin0" + i, sRelicInfo.strIcon);
					ActiveUI("Equip_ruin0" + i + "_add", false);

					// The slot frame takes the colour of the equipped relic's grade.
					SetColor("Equip_ruin_slot_color0" + i, pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));

					// 장비 팝업 띄우기
					SetUIData("Btt_Equip_ruin_Slot0" + i, pHaveCharacter.lstRelic[i - 1], UIButtonMessage.Trigger.OnPress);
					EditButtonLinkScript("Btt_Equip_ruin_Slot0" + i, this, UIButtonMessage.Trigger.OnPress);
					EditButtonLinkFunction("Btt_Equip_ruin_Slot0" + i, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
					SetUIData("Btt_Equip_ruin_Slot0" + i, pHaveCharacter.lstRelic[i - 1], UIButtonMessage.Trigger.OnPress);

					// Press and release are wired as a pair so that holding a filled slot shows
					// the relic details and letting go hides them.
					EditButtonLinkScript("Btt_Equip_ruin_Slot0" + i, this, UIButtonMessage.Trigger.OnRelease);
					EditButtonLinkFunction("Btt_Equip_ruin_Slot0" + i, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
					SetUIData("Btt_Equip_ruin_Slot0" + i, pHaveCharacter.lstRelic[i - 1], UIButtonMessage.Trigger.OnRelease);
				}
				else
				{
					ActiveUI("Equip_ruin0" + i, false);
					ActiveUI("Equip_ruin0" + i + "_add", true);
					SetColor("Equip_ruin_slot_color0" + i, Color.white);
					// Null press data leaves an empty slot without a detail popup.
					SetUIData("Btt_Equip_ruin_Slot0" + i, null, UIButtonMessage.Trigger.OnPress);
				}
			}
			else
			{
				// A locked slot shows the lock, hides both the relic icon and the add marker, and
				// answers clicks with a system message instead of the inventory popup.
				ActiveUI("Equip_ruin_lock0" + i, true);
				ActiveUI("Equip_ruin0" + i, false);
				ActiveUI("Equip_ruin0" + i + "_add", false);

				EditButtonLinkScript("Btt_Equip_ruin_Slot0" + i, this);
				EditButtonLinkFunction("Btt_Equip_ruin_Slot0" + i, "EH_btn_system_message");

				SetColor("Equip_ruin_slot_color0" + i, Color.white);

				// The message value moves up by one per slot, so slot 1 passes 20000435 and slot 5
				// passes 20000439.
				SetUIData("Btt_Equip_ruin_Slot0" + i, 20000435 + i -1);

				SetUIData("Btt_Equip_ruin_Slot0" + i, null, UIButtonMessage.Trigger.OnPress);	// 장비 팝업 안띄우기
			}
		}
	}

	/// <summary>
	/// Opens the relic inventory for the slot stored on the clicked button, marks that slot as
	/// selected and rebuilds the inventory grid.
	/// </summary>
	void EH_btn_PopupArtifact(object data)
	{
		var pButton = (GameObject)data;
		// 유물을 선택할수 없는 상태 그럴일은 없다.
		if (GetUIData(pButton.name) == null)
			return;
		byte btSlot = (byte)GetUIData(pButton.name);

		// 팝업창
		string strChildObjName = "_arti";
		// The popup is created only once and is found again by its clone name plus the "_arti"
		// suffix, which is also the suffix that every lookup in InitRelicScroll uses.
		if(GetUI("popup_artifact_inven_panel(Clone)" + strChildObjName) == null)
		{
			GameObject objPopup = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/UI/popup_artifact_inven_panel"));
			AddDynamicUI(objPopup.transform, "Anchor", strChildObjName);
			AddPopupUI(objPopup.name);
		}
		
		for (byte i = 1; i < 6; ++i)
		{
			if (i == btSlot)
				ActiveUI("Equip_ruin_slot_select0" + i, true);
			else
				ActiveUI("Equip_ruin_slot_select0" + i, false);
		}

		InitRelicScroll(btSlot);
	}

	/// <summary>
	/// Fills the inventory grid in rows of four cells, reusing cells and rows that already exist
	/// and removing rows left over from a longer list.
	/// </summary>
	void InitRelicScroll(byte btSlot)
	{
		string strChildObjName = "_arti";
		GameObject resource_gamobj = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_relic_item");
		GameObject pInstance = null;
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		List<CItem> lstRelic = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.relic);
		// Sorting here must match the sort in EH_btn_select_Relic, because both map the list
		// position i to the cell named with i.
		lstRelic.Sort(SortByOrder);	// 정렬

		// The grid has at least 20 cells and is rounded up to a whole row, so 22 relics give 24
		// cells in 6 rows and 3 relics give 20 cells in 5 rows.
		int iCount = 20;

		if (lstRelic.Count > iCount)
			iCount = lstRelic.Count;

		// 찌꺼지 정리
		if (iCount % 4 != 0)
			iCount = iCount + (4 - iCount % 4);

		// Rows are numbered from 1, so with 5 rows needed and 7 present this loop removes rows 6
		// and 7.
		int iNextPage = GetUIGridChildCount("scrollview_artifact_inven_grid" + strChildObjName);
		for ( int i = iCount / 4; i < iNextPage; ++i)
		{
			RemoveDynamicUI("demong3_select_relic_slot(Clone)" + (i+1) + strChildObjName);
		}

		// Remembers the target slot; EH_btn_select_Relic will not arm the equip button while this
		// is zero.
		iSelectRelicSlot = btSlot;

		int iSlotChild = 0;
		int iLine = 0;
		int iRow = 0;
		for (int i = 0; i < iCount; ++i)
		{
			// A new row starts on every fourth cell, and the column counter restarts at that
			// point.
			if(iSlotChild %4 == 0)
			{
				iLine++;
				iRow = 0;
				if( GetUI("demong3_select_relic_slot(Clone)" + iLine + strChildObjName) == null)
				{
					pInstance = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_relic_slot"));
					AddDynamicUI(pInstance.transform, "scrollview_artifact_inven_grid" + strChildObjName, iLine + strChildObjName);
				}
			}
			++iSlotChild;
			++iRow;

			if( GetUI("demong3_relic_item(Clone)" + i + strChildObjName) == null)
			{
				pInstance = (GameObject)Instantiate( resource_gamobj);
				// The cell is parented to a column holder named by column then row, so cell 5 goes
				// under "relic_slot12" (column 1 of row 2).
				AddDynamicUI(pInstance.transform, "relic_slot" + (iRow - 1) + iLine + strChildObjName, i + strChildObjName);
			}

			// Cells past the end of the list stay in place but are blanked, so the grid keeps
			// whole rows.
			if (i < lstRelic.Count)
			{
				ActiveUI("relic_sprite" + i + strChildObjName, true);
				ActiveUI("relic_rarity" + i + strChildObjName, true);	
				ActiveUI("txt_relic" + i + strChildObjName, true);
				EditUILabelText("txt_relic" + i + strChildObjName, "x" + lstRelic[i].iItemCount);
				EditUISprite("relic_sprite" + i + strChildObjName, lstRelic[i].sRelicInfo.strIcon);
				SetColor("relic_rarity"	+ i + strChildObjName, pAdvanceControl.GetMasteryColor(lstRelic[i].sRelicInfo.btGrade));

				// 선택 버튼
				EditButtonLinkScript("Btt_Relic" + i + strChildObjName, this);
				EditButtonLinkFunction("Btt_Relic" + i + strChildObjName, "EH_btn_select_Relic");
				// The click data is the item index rather than the grid position, so selection
				// survives a different sort position.
				SetUIData("Btt_Relic" + i + strChildObjName, lstRelic[i].iItemIndex);

				// 팝업 띄우기
				EditButtonLinkScript("Btt_Relic" + i + strChildObjName, this, UIButtonMessage.Trigger.OnPress);
				EditButtonLinkFunction("Btt_Relic" + i + strChildObjName, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				SetUIData("Btt_Relic" + i + strChildObjName, lstRelic[i].iItemIndex, UIButtonMessage.Trigger.OnPress);
				EditButtonLinkScript("Btt_Relic" + i + strChildObjName, this, UIButtonMessage.Trigger.OnRelease);
				EditButtonLinkFunction("Btt_Relic" + i + strChildObjName, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
				SetUIData("Btt_Relic" + i + strChildObjName, lstRelic[i].iItemIndex, UIButtonMessage.Trigger.OnRelease);
			}
			else
			{
				ActiveUI("relic_sprite" + i + strChildObjName, false);
				ActiveUI("relic_rarity" + i + strChildObjName, false);	
				ActiveUI("txt_relic" + i + strChildObjName, false);

				SetUIData("Btt_Relic" + i + strChildObjName, null, UIButtonMessage.Trigger.OnPress);	// 팝업 안띄우기
			}

			// Any earlier selection highlight is cleared, since the grid is rebuilt with nothing
			// selected.
			ActiveUI("relic_select" + i + strChildObjName, false);
		}

		// 아티팩트 장착 버튼 활성처리
		EditButtonLinkScript("Btt_artifact_inven_setting" + strChildObjName, this);
		EditButtonLinkFunction("Btt_artifact_inven_setting" + strChildObjName, "EH_btn_setting_relic");
		SetUIData("Btt_artifact_inven_setting" + strChildObjName, btSlot);
		// The equip button carries the target slot but stays disabled until a relic is picked.
		SetUIButtonEnabled("Btt_artifact_inven_setting" + strChildObjName, false);

		SetUIGridRepositionNow("scrollview_artifact_inven_grid"+ strChildObjName);

		// The scroll view is forced back inside its bounds after the grid changed size.
		StartCoroutine(UIScrollViewRestrictWithinBoundsForce(("scrollview_artifact_inven_slot_Set" + strChildObjName), 0f));

		EditButtonLinkScript("btt_artifact_inven_close" + strChildObjName, this);
		EditButtonLinkFunction("btt_artifact_inven_close" + strChildObjName, "RemovePopupUI"); // 팝업 닫기
		
	}

	/// <summary>
	/// Closes the relic detail popup opened by Disp_RelicInfo_Press.
	/// </summary>
	void Disp_RelicInfo_Release()
	{
		RemovePopupUI("popup_relic_ex(Clone)");
	}

	/// <summary>
	/// Shows the detail popup for the relic index stored as the button's press data, creating the
	/// popup on first use; null press data means an empty cell or slot, and nothing opens.
	/// </summary>
	void Disp_RelicInfo_Press(object data)
	{
		var pButton = (GameObject)data;
		if (GetUIData(pButton.name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		int iRelicIndex = (int)GetUIData(pButton.name,UIButtonMessage.Trigger.OnPress);

		// 팝업창
		GameObject objPopup;
		if(GetUI("popup_relic_ex(Clone)") == null)
		{
			objPopup = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/UI/popup_relic_ex"));
			AddDynamicUI(objPopup.transform, "Anchor", string.Empty);
			AddPopupUI(objPopup.name);
		}

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		// 유물 정보
		stRelicInfo temp_relic = pItemControl.GetRelicInfo(iRelicIndex);

		EditUILabelText("txt_item_name_ex", temp_relic.iCodeName); // 유물이름
		EditUILabelText("txt_item_ex", strRelricOption(temp_relic));
	}


	/// <summary>
	/// Highlights the cell whose item matches the clicked index, and passes that item to the equip
	/// button as its second data value.
	/// </summary>
	void EH_btn_select_Relic(object data)
	{
		var pButton = (GameObject)data;
		if (GetUIData(pButton.name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iIndex = (int)GetUIData(pButton.name, UIButtonMessage.Trigger.OnClick);

		string strChildObjName = "_arti";
		// 활성화 처리
		List<CItem> lstRelic = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.relic);
		// This must be the same sort as in InitRelicScroll, or highlight i would mark a different
		// cell from the one that was clicked.
		lstRelic.Sort(SortByOrder);

		CItem pItemCheck = null;
		for (int i = 0; i < lstRelic.Count; ++i)
		{
			if (lstRelic[i].iItemIndex == iIndex)
			{
				ActiveUI("relic_select" + i + strChildObjName, true);
				pItemCheck = lstRelic[i];
			}
			else
			{
				ActiveUI("relic_select" + i + strChildObjName, false);
			}
		}

		// 아티팩트 장착 버튼 활성처리
		if (iSelectRelicSlot > 0 && pItemCheck != null)
		{
			SetUIButtonEnabled("Btt_artifact_inven_setting" + strChildObjName, true);
			SetUIData2("Btt_artifact_inven_setting" + strChildObjName, pItemCheck);
		}	
	}

	/// <summary>
	/// Equips the selected relic into the slot on the button, after checking for a duplicate
	/// option; an occupied slot is sent to the replace confirmation instead.
	/// </summary>
	void EH_btn_setting_relic(object data)
	{
		var pButton = (GameObject)data;
		if (GetUIData(pButton.name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		byte btSlot = (byte)GetUIData(pButton.name);

		if (GetUIData2(pButton.name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		CItem pItem = (CItem)GetUIData2(pButton.name);

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CCharacter pHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pHaveCharacter.iCharacterIndex);
		// 기존것 중에 중복된 것은 아닌지 확인
		bool isAlreadySetRelics = false;
		// Only one relic per option may be equipped; the relic already in the target slot is
		// skipped, so swapping it for another relic with the same option is allowed.
		for(int i=0; i < pHaveCharacter.lstRelic.Count; ++i)
		{
			stRelicInfo temp_relic = pItemControl.GetRelicInfo(pHaveCharacter.lstRelic[i]);
			if (temp_relic.eOption == pItem.sRelicInfo.eOption)
			{
				// Example: with option X in slot 2, picking another X relic passes for slot 2 but
				// is refused for slot 3.
				if (i == (btSlot-1))
					continue;
				else
				{
					isAlreadySetRelics = true;
					break;
				}
			}
		}

		// 중복된 옵션 선택시
		if (isAlreadySetRelics)
		{
			CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLanguageControl.GetText(10000159));
			return;
		}

		// 아티팩트 장착 체크
		if( pHaveCharacter.lstRelic.Count > (btSlot - 1))
		{
			popup_change_relic_check(btSlot, pItem);
			return;
		}

		// The relic is appended, so it goes to list index Count and shows in the first empty slot,
		// whichever empty slot was picked.
		pHaveCharacter.lstRelic.Add(pItem.iItemIndex);
		// One unit is taken from inventory, and stat points are reset because the relic changes
		// the character's totals.
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(pItem.iItemIndex, 1);
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(this.iCharacter);

		// 다음 슬롯 선택
		byte btNextSlot = btSlot;
		// Moves the selection to the first unlocked slot that is still empty; if none is left, the
		// current slot stays selected.
		for (byte i = 1; i < 6; ++i)
		{
			if (pHaveCharacter.btMastery > i + 1 && pHaveCharacter.lstRelic.Count <= (i - 1))
			{
				btNextSlot = i;
				break;
			}
		}

		// The grid is rebuilt first so that counts reflect the used item, then the slots are
		// redrawn with the new relic.
		InitRelicScroll(btNextSlot);
		display_equip_relic();

		for (byte i = 1; i < 6; ++i)
		{
			if (i == btNextSlot)
				ActiveUI("Equip_ruin_slot_select0" + i, true);
			else
				ActiveUI("Equip_ruin_slot_select0" + i, false);
		}

		disp_characterinfo(sCharacterInfo, pHaveCharacter);

		// 강화 소리
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_ui_button3");

		// Saves to file right away so the equip is kept.
		CSingleton<CFileControl>.Instance.SaveFile();

		CSingleton<CClient>.Instance.TrackEvent("Item", "Use", pItem.iInfoIndex.ToString());
	}

	/// <summary>
	/// Fills the replace confirmation with the relic now in the slot beside the new one, and hands
	/// the slot and the item to the OK button for EH_btn_change_relic.
	/// </summary>
	void popup_change_relic_check(byte btSlot, CItem pItem)
	{
		CCharacter pHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
		// Returns without a popup if the slot is empty, since there is nothing to compare.
		if (pHaveCharacter.lstRelic.Count <= (btSlot - 1))
			return;

		string strChildObjName = "_change";
		GameObject objPopup;
		if(GetUI("popup_relic_change_Panel(Clone)" + strChildObjName) == null)
		{
			objPopup = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/UI/popup_relic_change_Panel"));
			AddDynamicUI(objPopup.transform, "Anchor", strChildObjName);
			AddPopupUI(objPopup.name);
		}

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		// 장착 아티팩트
		stRelicInfo temp_relic = pItemControl.GetRelicInfo(pHaveCharacter.lstRelic[btSlot - 1]);
		EditUISprite("popup_item_pre" + strChildObjName, temp_relic.strIcon);	// 백그라운드
		EditUILabelText("popup_txt_stat_01_pre" + strChildObjName, temp_relic.iCodeName); // 옵션
		SetColor("popup_item_rarity_pre" + strChildObjName, pAdvanceControl.GetMasteryColor(temp_relic.btGrade));
		EditUILabelText("popup_txt_stat_02_pre" + strChildObjName, strRelricOption(temp_relic));
		// 팝업 띄우기
		EditButtonLinkScript("Btt_relic_pre" + strChildObjName, this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction("Btt_relic_pre" + strChildObjName, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		// Press data holds the relic info index, which Disp_RelicInfo_Press casts to int and looks
		// up.
		SetUIData("Btt_relic_pre" + strChildObjName, temp_relic.iIndex, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkScript("Btt_relic_pre" + strChildObjName, this, UIButtonMessage.Trigger.OnRelease);
		EditButtonLinkFunction("Btt_relic_pre" + strChildObjName, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		SetUIData("Btt_relic_pre" + strChildObjName, temp_relic.iIndex, UIButtonMessage.Trigger.OnRelease);

		// 변경하려는 아티팩트
		EditUISprite("popup_item_next" + strChildObjName, pItem.sRelicInfo.strIcon);
		EditUILabelText("popup_txt_stat_01_next" + strChildObjName, pItem.sRelicInfo.iCodeName);
		SetColor("popup_item_rarity_next" + strChildObjName, pAdvanceControl.GetMasteryColor(pItem.sRelicInfo.btGrade));
		EditUILabelText("popup_txt_stat_02_next" + strChildObjName, strRelricOption(pItem.sRelicInfo));
		// 팝업 띄우기
		EditButtonLinkScript("Btt_relic_next" + strChildObjName, this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction("Btt_relic_next" + strChildObjName, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		SetUIData("Btt_relic_next" + strChildObjName, pItem.sRelicInfo.iIndex, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkScript("Btt_relic_next" + strChildObjName, this, UIButtonMessage.Trigger.OnRelease);
		EditButtonLinkFunction("Btt_relic_next" + strChildObjName, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		SetUIData("Btt_relic_next" + strChildObjName, pItem.sRelicInfo.iIndex, UIButtonMessage.Trigger.OnRelease);

		// 취소
		EditButtonLinkScript("Btt_relic_cancel" + strChildObjName, this);
		EditButtonLinkFunction("Btt_relic_cancel" + strChildObjName, "RemovePopupUI");
		// 확인
		EditButtonLinkScript("Btt_relic_ok" + strChildObjName, this);
		EditButtonLinkFunction("Btt_relic_ok" + strChildObjName, "EH_btn_change_relic");
		SetUIData("Btt_relic_ok" + strChildObjName, btSlot);
		SetUIData2("Btt_relic_ok" + strChildObjName, pItem);
	}

	/// <summary>
	/// Overwrites the relic at the slot's list index with the chosen item, then makes the same
	/// refresh, save and tracking calls as a plain equip and closes the confirmation.
	/// </summary>
	void EH_btn_change_relic(object data)
	{
		var pButton = (GameObject)data;
		if (GetUIData(pButton.name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		byte btSlot = (byte)GetUIData(pButton.name);

		if (GetUIData2(pButton.name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		CItem pItem = (CItem)GetUIData2(pButton.name);

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CCharacter pHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pHaveCharacter.iCharacterIndex);
		// 꼈던 아이템 교체
		if (pHaveCharacter.lstRelic.Count > (btSlot - 1))
		{
			pHaveCharacter.lstRelic[btSlot - 1] = pItem.iItemIndex;
		}

		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(pItem.iItemIndex, 1);
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(this.iCharacter);

		// 다음 슬롯 선택
		byte btNextSlot = btSlot;
		for (byte i = 1; i < 6; ++i)
		{
			if (pHaveCharacter.btMastery > i + 1 && pHaveCharacter.lstRelic.Count <= (i - 1))
			{
				btNextSlot = i;
				break;
			}
		}

		InitRelicScroll(btNextSlot);
		display_equip_relic();

		for (byte i = 1; i < 6; ++i)
		{
			if (i == btNextSlot)
				ActiveUI("Equip_ruin_slot_select0" + i, true);
			else
				ActiveUI("Equip_ruin_slot_select0" + i, false);
		}

		disp_characterinfo(sCharacterInfo, pHaveCharacter);

		// 강화 소리
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_ui_button3");

		CSingleton<CFileControl>.Instance.SaveFile();

		// Closes the confirmation popup once the change has been made.
		RemovePopupUI();

		CSingleton<CClient>.Instance.TrackEvent("Item", "Use", pItem.iInfoIndex.ToString());
	}

	/// <summary>
	/// Refills the stat panel from a CStateDisplay built on the character; with no character only
	/// the skin option is hidden.
	/// </summary>
	void disp_characterinfo(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
		ActiveUI("Btt_skinoption", false);
		if(pHaveCharacter != null)
		{
			CStateDisplay pStateDisplay = new CStateDisplay();
			pStateDisplay.SetUserInfo(CSingleton<CClient>.Instance.pUser.pUserInfo);
			pStateDisplay.SetState(pHaveCharacter);

			CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);

			EditUILabelText("playHP", InsertComma(pStateDisplay.iHpMax.ToString()));
			EditUILabelText("playAtt", InsertComma(pStateDisplay.iAttack.ToString()));
			EditUILabelText("playDef", InsertComma(pStateDisplay.iDeffence.ToString()));
			// Percentages are rounded to two decimals by CDefine.ToHalfAdjust before the percent
			// sign is added.
			EditUILabelText("playCri", CDefine.ToHalfAdjust(pStateDisplay.fCritical, 2) + "%");
			EditUILabelText("playparry", CDefine.ToHalfAdjust(pStateDisplay.fAvoid, 2) + "%");

			EditUILabelText("playHP_up", InsertComma(pStateDisplay.iHpInc.ToString()));
			EditUILabelText("playAtt_up", InsertComma(pStateDisplay.iAttackInc.ToString()));
			EditUILabelText("playDef_up", InsertComma(pStateDisplay.iDeffenceInc.ToString()));
			// The crit and parry bonus labels show the damage increase and damage reduction
			// values.
			EditUILabelText("playCri_up", CDefine.ToHalfAdjust(pStateDisplay.fDamageInc, 2) + "%");
			EditUILabelText("playparry_up", CDefine.ToHalfAdjust(pStateDisplay.fDamageReduce, 2) + "%");

			EditUILabelText("txt_power_value", InsertComma(pHaveCharacter.iCalcPower.ToString()));
			EditUILabelText("txt_character_Lv", "Lv." + pHaveCharacter.sLevel);

			EditUILabelText("txt_hunter_rank_num", CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank.ToString());	// 유저헌터레벨

			// Shows experience within the current level against the amount that level needs, and
			// the slider shows their percentage.
			int iExpGain = pUnitControl.LevelToGainExp(pHaveCharacter.iExperience) ;
			int iExpNecessary = pUnitControl.LevelNeedExp(pUnitControl.ExpToLevel(pHaveCharacter.iExperience));
			float fPercent = CDefine.CalPercent(iExpNecessary, iExpGain);
			// 경험치
			EditUILabelText("exp_count", iExpGain + " / " + iExpNecessary);
			EditUISliderValue("exp_Prog", fPercent);

			// A character with no passives gets a red notice text; otherwise the label goes back
			// to its original colour.
			if (pHaveCharacter.lstPassive.Count > 0)
				RevertOriginalColor("txt_Ability");
			else
			{
				SetColor("txt_Ability", Color.red);
				EditUILabelText("txt_Ability", 10000502);
			}

			ActiveUI("Btt_select_cha", true);
		}
	}
	
	/// <summary>
	/// Starts the skin scroll at index 0 as a coroutine, so it fills in over frames rather than at
	/// once.
	/// </summary>
	void disp_skin(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
		StartCoroutine (InitSkinScroll (0, sCharacterInfo, pHaveCharacter));
	}
}
