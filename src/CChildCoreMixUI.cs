/*
 * Drives a popup that combines the selected rune-type item with a second rune of the same part and
 * grade into a new item. Start loads the main item from the index held by CGlobalUI, creates the
 * popup once, and draws it with DispMixInfo and InitMixListScroll. Picking a list entry toggles
 * m_iSelectMixIndex and redraws through DispMixInfo. The mix button checks gold, asks CItemControl
 * for the result, swaps the two items for it, saves and closes the popup. The two index fields are
 * the only state shared between these handlers, and 0 serves as the cleared value for the partner.
 */
using UnityEngine;
using System.Collections.Generic;

public class CChildCoreMixUI : CChildUI
{
	/// <summary>
	/// Inventory index of the main item being mixed; GetMixCore and the redraw handlers read it
	/// back through GetItem.
	/// </summary>
	int m_iSelectItemIndex;
	/// <summary>
	/// Inventory index of the chosen partner item; 0 after Start and after deselecting.
	/// </summary>
	int m_iSelectMixIndex;

	// 제거
	void OnDestroy()
	{
	}

	// 초기화
	void Awake()
	{
	}

	// 초기화
	void Start()
	{
		// Without a valid main item the popup is neither built nor wired.
		CItem pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(CSingleton<CGlobalUI>.Instance.iCoreMixItemIndex);
		if (pItem == null)
			return;

		// Starts with no partner, so the first DispMixInfo call draws an empty right panel with
		// the mix button disabled.
		m_iSelectItemIndex = pItem.iItemIndex;
		m_iSelectMixIndex = 0;

		string strName = "_mix";

		// Reuses an existing popup instance so a second Start adds no duplicate; widget names get
		// the "_mix" suffix when added.
		if (m_CUI.GetUI("popup_core_mix_Panel(Clone)") == null)
		{
			GameObject pObject = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_core_mix_Panel"));
			m_CUI.AddDynamicUI(pObject.transform, "Anchor", strName);
			m_CUI.AddPopupUI(pObject.name, CChildUI.EChildID.coreMix);
		}

		// The close button routes to RemovePopupUI on the shared UI object.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_core_mix_close", strName), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_core_mix_close", strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// Draws the panel before the list, since the list relies on m_iSelectItemIndex set above.
		DispMixInfo(pItem);
		InitMixListScroll();
	}

	public override bool Escape()
	{
		return false;
	}

	// 업데이트
	void Update()
	{
	}

	/// <summary>
	/// Fills the left panel from pItem and the right panel from the partner at m_iSelectMixIndex.
	/// When a partner exists it stores both items on the mix button, which EH_btn_core_mix reads
	/// back as data and data2.
	/// </summary>
	void DispMixInfo(CItem pItem)
	{
		string strName = "_mix";
		CAdvanceControl pAdvancedControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		// Left Panel
		m_CUI.EditUISprite(m_CUI.SbString("grade_resource_core_mix_sprite01", strName), m_CUI.SbString("rarity_", (byte)pItem.sRuneInfo.eGrade));
		m_CUI.EditUISprite(m_CUI.SbString("slot_resource_core_mix_sprite01", strName), pItem.sRuneInfo.strIcon);
		m_CUI.SetColor(m_CUI.SbString("slot_resource_core_mix_rarity01", strName), pAdvancedControl.GetMasteryColor((byte)pItem.sRuneInfo.eGrade));
		m_CUI.EditButtonLinkScript(m_CUI.SbString("resource_core_mix01", strName), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("resource_core_mix01", strName), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("resource_core_mix01", strName), pItem.iInfoIndex, UIButtonMessage.Trigger.OnPress);

		if (pItem.eItemType == CItem.e_Type.rune)
			m_CUI.SetUIData2(m_CUI.SbString("resource_core_mix01", strName), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("resource_core_mix01", strName), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("resource_core_mix01", strName), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("resource_core_mix01", strName), pItem.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

		// A null result here, including the cleared value 0 if GetItem finds nothing for it, takes
		// the empty branch: price "0" and the mix button disabled.
		CItem pNext = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectMixIndex);
		if (pNext == null)
		{
			m_CUI.ActiveUI(m_CUI.SbString("slot_resource_core_mix_sprite02", strName), false);    // Right Panel
			m_CUI.ActiveUI(m_CUI.SbString("grade_resource_core_mix_sprite02", strName), false);
			m_CUI.ActiveUI(m_CUI.SbString("txt_resource_core_mix_level02", strName), false);
			m_CUI.EditUILabelText(m_CUI.SbString("popup_use_core_mix_price", strName), "0");
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_mix_core", strName), false);
			m_CUI.SetUIData(m_CUI.SbString("resource_core_mix02", strName), null, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetColor(m_CUI.SbString("slot_resource_core_mix_rarity02", strName), Color.white);
		}
		else
		{
			m_CUI.ActiveUI(m_CUI.SbString("slot_resource_core_mix_sprite02", strName), true);    // Right Panel
			m_CUI.ActiveUI(m_CUI.SbString("grade_resource_core_mix_sprite02", strName), true);
			m_CUI.ActiveUI(m_CUI.SbString("txt_resource_core_mix_level02", strName), true);
			m_CUI.SetColor(m_CUI.SbString("slot_resource_core_mix_rarity02", strName), pAdvancedControl.GetMasteryColor((byte)pNext.sRuneInfo.eGrade));
			m_CUI.EditUISprite(m_CUI.SbString("slot_resource_core_mix_sprite02", strName), pNext.sRuneInfo.strIcon);
			m_CUI.EditUISprite(m_CUI.SbString("grade_resource_core_mix_sprite02", strName), m_CUI.SbString("rarity_", (byte)pNext.sRuneInfo.eGrade));
			// The price shown comes from the main item, the same value EH_btn_core_mix checks
			// against gold.
			m_CUI.EditUILabelText(m_CUI.SbString("popup_use_core_mix_price", strName), m_CUI.InsertComma(pItem.sRuneInfo.iMixPrice.ToString()));
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_mix_core", strName), true);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mix_core", strName), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mix_core", strName), "EH_btn_core_mix", UIButtonMessage.Trigger.OnClick);
			// Main item as data and partner as data2; EH_btn_core_mix depends on this pairing.
			m_CUI.SetUIData(m_CUI.SbString("Btt_mix_core", strName), pItem, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2(m_CUI.SbString("Btt_mix_core", strName), pNext, UIButtonMessage.Trigger.OnClick);

			m_CUI.EditButtonLinkScript(m_CUI.SbString("resource_core_mix02", strName), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("resource_core_mix02", strName), "EH_btn_select_mix_core", UIButtonMessage.Trigger.OnClick);
			// Clicking the right slot passes the current partner to EH_btn_select_mix_core, which
			// clears the selection because its index already matches.
			m_CUI.SetUIData(m_CUI.SbString("resource_core_mix02", strName), pNext, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("resource_core_mix02", strName), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("resource_core_mix02", strName), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("resource_core_mix02", strName), pNext.iInfoIndex, UIButtonMessage.Trigger.OnPress);

			if (pNext.eItemType == CItem.e_Type.rune)
				m_CUI.SetUIData2(m_CUI.SbString("resource_core_mix02", strName), pNext.iItemIndex, UIButtonMessage.Trigger.OnPress);

			m_CUI.EditButtonLinkScript(m_CUI.SbString("resource_core_mix02", strName), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("resource_core_mix02", strName), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("resource_core_mix02", strName), pNext.iInfoIndex, UIButtonMessage.Trigger.OnRelease);
		}
	}

	/// <summary>
	/// data is the clicked button's GameObject; its name is the key for the items stored by
	/// DispMixInfo.
	/// </summary>
	void EH_btn_core_mix(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (pItem == null)
			return;

		if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		CItem pMixItem = (CItem)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (pMixItem == null)
			return;

		// Gold is checked before the recipe lookup, so a player without enough gold gets the popup
		// and nothing else changes.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < pItem.sRuneInfo.iMixPrice)
		{
			m_CUI.OpenNeedGoldPopup();
			return;
		}

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// Looks up the result from the info indexes of both items; an iIndex of 0 or less means no
		// result, and the popup then closes with no change.
		stRuneInfo mixinfo = pItemControl.GetMixRuneItem(pItem.iInfoIndex, pMixItem.iInfoIndex);
		if (mixinfo.iIndex > 0)
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= pItem.sRuneInfo.iMixPrice;
			CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, pItem.sRuneInfo.iMixPrice, 0, 0, 0, 0, 0, 0, 0, 0);

			// An equipped main item is first removed from the character index held by CGlobalUI,
			// before it leaves the inventory.
			if (pItem.bEquipRune == true)
				CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveEquipCore(CSingleton<CGlobalUI>.Instance.iCoreMixCharacterIndex, pItem);

			// One of each input is removed, then one result item is added; the returned index is
			// passed on to CCharacterUI.
			CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(pItem.iItemIndex, 1);
			CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(pMixItem.iItemIndex, 1);
			int iIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(mixinfo.iIndex, 1);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_Get_item");
			pSoundControl.Play("fx_ui_button3");

			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
			// Saves right after the inventory change so the mix persists.
			CSingleton<CFileControl>.Instance.SaveFile();

			// Queues the result for the gacha-style reveal effect as a single entry with count 1.
			m_CUI.m_lstGachaIndex.Add(mixinfo.iIndex);
			m_CUI.m_lstGachaCount.Add(1);
			m_CUI.GachaEffectInvoke();

			// The character screen refreshes only if it exists.
			if (CSingletonMono<CCharacterUI>.Instance != null)
				CSingletonMono<CCharacterUI>.Instance.CoreMixAfterProcess(iIndex);

			if (CSingletonMono<CCharacterUI>.Instance != null)
				CSingletonMono<CCharacterUI>.Instance.ResetDisplay();

			CSingleton<CClient>.Instance.TrackEvent("Item", "CoreMix", mixinfo.ePart.ToString(), string.Empty, 1);
		}

		// The popup closes whether or not the mix succeeded.
		m_CUI.RemovePopupUI("popup_core_mix_Panel(Clone)", true);
	}

	/// <summary>
	/// Builds the grid of partner candidates in rows of five, reusing any rows and slots already
	/// created and hiding unused slots.
	/// </summary>
	void InitMixListScroll()
	{
		string strName = "_list";
		CAdvanceControl pAdvancedControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		GameObject pObject = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_rune_item");
		GameObject pSlot = null;

		List<CItem> lstCoreList = GetMixCore();

		// At least 25 slots (five rows) are shown even with fewer candidates.
		int iSlotMaxCnt = 25;
		int iCoreListCnt = lstCoreList.Count;
		int iSlotIndex = 0;                                 // 인덱스
		int iRowIndex = 0;
		int iColIndex = 0;

		// The count is then rounded up to a multiple of five, and grid rows beyond count/5 are
		// removed. Example: 27 candidates give 27, then 30, so 6 rows; a grid holding 8 rows loses
		// rows 8 and 7.
		if (iSlotMaxCnt < iCoreListCnt)
			iSlotMaxCnt = iCoreListCnt;

		// 빈칸 넣어 준 숫자
		if (iSlotMaxCnt % 5 != 0)
			iSlotMaxCnt += 5 - (iSlotMaxCnt % 5);

		// 스크롤 정리
		for (int i = m_CUI.GetUIGridChildCount(m_CUI.SbString("scrollview_core_inven_grid", "_mix")); i > iSlotMaxCnt / 5; i--)
			m_CUI.RemoveDynamicUI(m_CUI.SbString("demong3_select_rune_slot(Clone)", i, strName), true);

		if (iSlotMaxCnt > 0)
		{
			for (int i = 0; i < iSlotMaxCnt; i++)
			{
				// iSlotIndex equals i at this point, so a new row starts at i = 0, 5, 10 and so
				// on, with rows numbered from 1.
				if (iSlotIndex % 5 == 0)
				{
					iRowIndex++;
					iColIndex = 0;

					if (m_CUI.GetUI(m_CUI.SbString("demong3_select_rune_slot(Clone)", iRowIndex, strName)) == null)
					{
						GameObject objItem = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_rune_slot"));
						m_CUI.AddDynamicUI(objItem.transform, m_CUI.SbString("scrollview_core_inven_grid", "_mix"), m_CUI.SbString(iRowIndex, strName));
					}
				}

				iSlotIndex++;
				iColIndex++;

				// 슬롯
				if (m_CUI.GetUI(m_CUI.SbString("demong3_rune_item(Clone)", i, strName)) == null)
				{
					pSlot = (GameObject)GameObject.Instantiate(pObject);
					// Slot i goes under column holder iColIndex-1 of row iRowIndex. Example: i = 7
					// gives row 2, column 3, so holder "rune_slot" 2 in row 2.
					m_CUI.AddDynamicUI(pSlot.transform, m_CUI.SbString("rune_slot", iColIndex - 1, iRowIndex, strName), m_CUI.SbString(i, strName));
				}

				// Level text, lock and slot text are hidden first; the level is shown again only
				// for filled slots whose level is above 0.
				m_CUI.ActiveUI(m_CUI.SbString("rune_grade_num", i, strName), false);
				m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_lock", i, strName), false);
				m_CUI.ActiveUI(m_CUI.SbString("txt_slot", i, strName), false);

				// 코어 정보
				if (lstCoreList.Count > i)
				{
					m_CUI.ActiveUI(m_CUI.SbString("slot_sprite", i, strName), true);
					m_CUI.ActiveUI(m_CUI.SbString("grade_image", i, strName), true);
					m_CUI.ActiveUI(m_CUI.SbString("rune_add", i, strName), false);
					m_CUI.EditUISprite(m_CUI.SbString("slot_sprite", i, strName), lstCoreList[i].sRuneInfo.strIcon);
					m_CUI.EditUISprite(m_CUI.SbString("grade_image", i, strName), m_CUI.SbString("rarity_", (byte)lstCoreList[i].sRuneInfo.eGrade));

					if (lstCoreList[i].btRuneLevel > 0)
					{
						m_CUI.ActiveUI(m_CUI.SbString("rune_grade_num", i, strName), true);
						m_CUI.EditUILabelText(m_CUI.SbString("rune_grade_num", i, strName), m_CUI.SbString("+", lstCoreList[i].btRuneLevel));
					}

					m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rune", i, strName), this, UIButtonMessage.Trigger.OnClick);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rune", i, strName), "EH_btn_select_mix_core", UIButtonMessage.Trigger.OnClick);
					m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strName), lstCoreList[i], UIButtonMessage.Trigger.OnClick);
					m_CUI.SetColor(m_CUI.SbString("slot_rarity", i, strName), pAdvancedControl.GetMasteryColor((byte)lstCoreList[i].sRuneInfo.eGrade));
					m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rune", i, strName), m_CUI, UIButtonMessage.Trigger.OnPress);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rune", i, strName), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
					m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strName), lstCoreList[i].iInfoIndex, UIButtonMessage.Trigger.OnPress);

					if (lstCoreList[i].eItemType == CItem.e_Type.rune)
						m_CUI.SetUIData2(m_CUI.SbString("Btt_Rune", i, strName), lstCoreList[i].iItemIndex, UIButtonMessage.Trigger.OnPress);

					m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rune", i, strName), m_CUI, UIButtonMessage.Trigger.OnRelease);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rune", i, strName), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
					m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strName), lstCoreList[i].iInfoIndex, UIButtonMessage.Trigger.OnRelease);
				}
				else
				{
					// Empty slots clear their click and press data, so tapping them finds null and
					// returns early.
					m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strName), null, UIButtonMessage.Trigger.OnClick);
					m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strName), null, UIButtonMessage.Trigger.OnPress);
					m_CUI.ActiveUI(m_CUI.SbString("slot_sprite", i, strName), false);
					m_CUI.ActiveUI(m_CUI.SbString("grade_image", i, strName), false);
					m_CUI.ActiveUI(m_CUI.SbString("rune_add", i, strName), false);
					m_CUI.SetColor(m_CUI.SbString("slot_rarity", i, strName), Color.white);
				}

				// Selection highlights reset on every rebuild; EH_btn_select_mix_core sets them.
				m_CUI.ActiveUI(m_CUI.SbString("slot_select", i, strName), false);
			}
		}

		// Repositions the grid and forces the scroll view back inside its bounds once the rows
		// have changed.
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("scrollview_core_inven_grid", "_mix"), true);
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("scrollview_core_inven_slot_Set", "_mix"), 0.0f));
	}

	/// <summary>
	/// Toggles the partner: choosing the current partner clears it to 0, anything else selects it.
	/// Only the highlight of the matching list entry is shown.
	/// </summary>
	void EH_btn_select_mix_core(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (pItem == null)
			return;

		// The list is rebuilt in the order InitMixListScroll used, so index i maps to the same
		// slot.
		List<CItem> lstCoreList = GetMixCore();
		if (m_iSelectMixIndex == pItem.iItemIndex)
			m_iSelectMixIndex = 0;
		else
			m_iSelectMixIndex = pItem.iItemIndex;

		string strName = "_list";
		for (int i = 0; i < lstCoreList.Count; i++)
			m_CUI.ActiveUI(m_CUI.SbString("slot_select", i, strName), lstCoreList[i].iItemIndex == m_iSelectMixIndex);

		// The setting button is disabled and hidden on every selection change.
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_core_setting", strName), false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_core_setting", strName), false);

		// Redraws from the stored main index rather than from the clicked item, which is the
		// partner.
		CItem pMain = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);
		DispMixInfo(pMain);
	}

	/// <summary>
	/// Sets the partner without toggling, then redraws the panel the same way as the selection
	/// handler.
	/// </summary>
	void EH_btn_setting_mix_core(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (pItem == null)
			return;

		m_iSelectMixIndex = pItem.iItemIndex;

		string strName = "_list";
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_core_setting", strName), false);
		CItem pMain = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);

		DispMixInfo(pMain);
	}

	/// <summary>
	/// Returns the rune items that can pair with the main item: level exactly 5, not the main item
	/// itself, and matching it in both part and grade. Order follows GetItemList.
	/// </summary>
	List<CItem> GetMixCore()
	{
		List<CItem> lstCores = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.rune);
		List<CItem> lstMixCore = new List<CItem>();

		CItem pCore = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);

		for (int i = 0; i < lstCores.Count; i++)
		{
			// Only level 5 runes qualify; a level 4 rune is skipped even if its part and grade
			// match.
			if (lstCores[i].btRuneLevel != 5)
				continue;

			// Excludes the main item so it cannot be mixed with itself.
			if (lstCores[i].iItemIndex == m_iSelectItemIndex)
				continue;

			if (lstCores[i].sRuneInfo.ePart != pCore.sRuneInfo.ePart)
				continue;

			if (lstCores[i].sRuneInfo.eGrade != pCore.sRuneInfo.eGrade)
				continue;

			lstMixCore.Add(lstCores[i]);
		}

		return lstMixCore;
	}
}
