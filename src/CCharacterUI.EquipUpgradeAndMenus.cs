/*
 * Runs the equipment-upgrade and tab-navigation part of the character screen for the character in
 * iCharacter and the part in m_eSelectPart. A manual upgrade does one paid level-up and saves at
 * once. Auto upgrade repeats one level-up every 0.2 s through Invoke until a stop condition clears
 * bUpgradeAuto, and bCheckUpgrade defers the save to the end of the chain. Each successful
 * level-up refreshes labels, reports quest progress and shows an effect prefab that a coroutine
 * removes after 1.5 s. The tab handlers switch m_eDisplayUI. While the skill tab has unsaved
 * changes (bSameSkillSetting false), they first show a yes/no popup that carries the target tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using U3DXT.Resource;

using UnityEngine;

public partial class CCharacterUI : CUI
{		
	/// <summary>
	/// One step of the auto-upgrade chain. A successful step schedules the next one 0.2 s later, so
	/// the chain runs until max level, the character-level cap, lack of gold or a required material
	/// stops it. Every stop relinks the upgrade button and saves only if some step changed data.
	/// </summary>
	void EH_btn_equip_upgrade_auto()
	{
		// Assumed running until a check below clears it; the block at the end reads this flag to
		// decide whether the chain is over.
		bUpgradeAuto = true;
		CCharacter.cItemUpgrade	upgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		if (upgrade == null) return;

		// First stop condition: the part is already at the maximum level from its upgrade entry.
		// Shows language text 20000440 for 2 s.
		if (upgrade.sEquipInfo.sMaxLevel <= upgrade.sLevel)
		{
			CSystemMessageControl	control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl		lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			control.Add(E_SYS_MESSAGE.centerItem, 2.0f, lang.GetText(20000440));
			bUpgradeAuto = false;
			// bCheckUpgrade is only set after a step actually levelled up, so a chain stopping on
			// its first call skips the save.
			if (bCheckUpgrade)
			{
				CSingleton<CFileControl>.Instance.SaveFile(false, false);
				bCheckUpgrade = false;
			}

			// Relinks the upgrade button's click to RemoveEquipment_up_set on this UI; every stop
			// path restores the same link.
			EditButtonLinkScript("Btt_Equipment_up", this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Btt_Equipment_up", "RemoveEquipment_up_set", UIButtonMessage.Trigger.OnClick);

			return;
		}
		CCharacter				character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		// The part may not go above the character's level: with character level 30, part level 30
		// stops here and part level 29 continues.
		if (character.sLevel <= upgrade.sLevel)
		{
			CSystemMessageControl	control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl		lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			control.Add(E_SYS_MESSAGE.centerItem, 2.0f, lang.GetText(20000460));
			bUpgradeAuto = false;
			if (bCheckUpgrade)
			{
				CSingleton<CFileControl>.Instance.SaveFile(false, false);
				bCheckUpgrade = false;
			}

			EditButtonLinkScript("Btt_Equipment_up", this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Btt_Equipment_up", "RemoveEquipment_up_set", UIButtonMessage.Trigger.OnClick);

			return;
		}

		CCharacterControl			ccontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl				control2 = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEquipInfo					equip = control2.GetEquipInfo(iCharacter, m_eSelectPart);
		// Cost is looked up for the part's current level, before the upgrade is applied.
		int							iGold = (int)control2.GetEquipGold(equip.eItemPart, upgrade.sLevel);
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iGold)
		{
			OpenNeedGoldPopup();
			bUpgradeAuto = false;
			if (bCheckUpgrade)
			{
				CSingleton<CFileControl>.Instance.SaveFile(false, false);
				bCheckUpgrade = false;
			}

			EditButtonLinkScript("Btt_Equipment_up", this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Btt_Equipment_up", "RemoveEquipment_up_set", UIButtonMessage.Trigger.OnClick);

			return;
		}
		else if (equip.sMaxLevel > upgrade.sLevel)
		{
			CItem material = control2.GetEquipMaterial(upgrade.sLevel, equip.eItemPart);
			bool bCheckItem = false;
			// Auto mode only levels up when the level needs no material (item index 0); any
			// required material ends the chain, so those levels can only be bought with the manual
			// button.
			if (material.iItemIndex == 0)
			{
				bCheckItem = true;
			}

			if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold >= iGold && bCheckItem != false)
			{
				// Marks that this chain changed user data, so whichever stop comes later performs
				// the save.
				bCheckUpgrade = true;

				// Raises the upgrade level, takes the gold and reports it as gold used for quests,
				// in that order.
				CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemUpgrade(iCharacter, upgrade.iIndex);
				CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= (int)iGold;
				CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, iGold);
				if (material.iItemIndex > 0) CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(material.iItemIndex, material.iItemCount);

				CAdvanceControl				advance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
				// Re-read after SetItemUpgrade so the level label and the grade colour show the
				// new level.
				upgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);

				EditUILabelText("EquipLv0" + (byte)equip.eItemPart, "Lv." + upgrade.sLevel);
				SetColor("sprite_equip_rarity0" + (byte)equip.eItemPart, advance.GetMasteryColor(control2.GetEquipGrade(upgrade.sLevel, equip.eItemPart)));

				// Cancelling first keeps at most one pending step, so repeated clicks cannot start
				// parallel chains.
				CancelInvoke("EH_btn_equip_upgrade_auto");
				Invoke("EH_btn_equip_upgrade_auto", 0.2f);

				CSoundControl	sControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
				sControl.Play("fx_Get_item");
				CSingleton<CGlobalUI>.Instance.SetMainUI(this);

				CSingleton<CClient>.Instance.TrackEvent("Item", "UpgradeAuto", m_eSelectPart.ToString());

				EH_btn_popup_detail(m_eSelectPart);

				// Maps the upgraded part to its quest action; any part not listed keeps the weapon
				// default.
				CQuestControl.e_Action	eAction = CQuestControl.e_Action.levelupWeapon;
				switch (upgrade.sEquipInfo.eItemPart)
				{
				case CItem.e_ItemPart.weapon:	eAction = CQuestControl.e_Action.levelupWeapon;	break;
				case CItem.e_ItemPart.armor:	eAction = CQuestControl.e_Action.levelupArmor;	break;
				case CItem.e_ItemPart.glove:	eAction = CQuestControl.e_Action.levelupGlove;	break;
				case CItem.e_ItemPart.shoes:	eAction = CQuestControl.e_Action.levelupShoes;	break;
				}
				CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(eAction, 1, 0, upgrade.sLevel);

				stCharacterInfo				info = ccontrol.GetCharacterInfo(iCharacter);
				disp_characterinfo(info, character);
				DispUpgradeEffect();
			}
			else
			{
				bUpgradeAuto = false;
			}
		}
		else
		{
			bUpgradeAuto = false;
		}
		
		// Reached when the material or second max-level check stopped the chain; this path saves
		// whether or not an earlier step set bCheckUpgrade.
		if (!bUpgradeAuto)
		{
			EditButtonLinkScript("Btt_Equipment_up", this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Btt_Equipment_up", "RemoveEquipment_up_set", UIButtonMessage.Trigger.OnClick);

			CSingleton<CFileControl>.Instance.SaveFile(false, false);
			bCheckUpgrade = false;
		}
	}

	/// <summary>
	/// Manual upgrade button. After a successful step, it re-reads the upgrade entry only to log an
	/// analytics event with the part name.
	/// </summary>
	void EH_btn_equip_upgrade()
	{
		bool	bUpgrade = equip_upgrade();
		if (bUpgrade)
		{
			CCharacter.cItemUpgrade	upgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
			if (upgrade == null) return;
			CSingleton<CClient>.Instance.TrackEvent("Item", "UpgradeGold", m_eSelectPart.ToString());
		}
	}

	/// <summary>
	/// One manual level-up. Returns false after a message on max level or the character-level cap,
	/// or after the gold popup when gold is short. Unlike auto mode it accepts levels that need
	/// material, consumes it and shows text 20001598. It saves immediately and reports both the
	/// part-specific and the general equipment level-up quest actions.
	/// </summary>
	bool equip_upgrade()
	{
		CCharacter.cItemUpgrade	upgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		if (upgrade == null) return false;

		if (upgrade.sEquipInfo.sMaxLevel <= upgrade.sLevel)
		{
			CSystemMessageControl	cControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl		cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, cLang.GetText(20000440));

			return false;
		}

		
		CCharacter				character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		if (character.sLevel <= upgrade.sLevel)
		{
			CSystemMessageControl	cControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl		cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, cLang.GetText(20000460));

			return false;
		}

		CCharacterControl			ccontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl			control = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEquipInfo				equip = control.GetEquipInfo(iCharacter, m_eSelectPart);
		int						iGold = (int)control.GetEquipGold(equip.eItemPart, upgrade.sLevel);

		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iGold)
		{
			OpenNeedGoldPopup();
			return false;
		}

		// Material is looked up for the pre-upgrade level, the same level the gold cost used.
		CItem					material = control.GetEquipMaterial(upgrade.sLevel, equip.eItemPart);
		CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemUpgrade(iCharacter, upgrade.iIndex);
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= (int)iGold;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, iGold);
		// An item index of 0 means this level needs no material, so nothing is consumed and no
		// extra message appears.
		if (material.iItemIndex > 0)
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(material.iItemIndex, material.iItemCount);

			CSystemMessageControl	cControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl		cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, cLang.GetText(20001598));
		}

		CAdvanceControl			advance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		upgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		EditUILabelText("EquipLv0" + (byte)equip.eItemPart, "Lv." + upgrade.sLevel);
		SetColor("sprite_equip_rarity0" + (byte)equip.eItemPart, advance.GetMasteryColor(control.GetEquipGrade(upgrade.sLevel, equip.eItemPart)));
		CSoundControl	sControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		sControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		// Saves after every manual step, whereas auto mode saves once when its chain stops.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		// Restarts the rank-level image animation: it is dropped from the active set, its tweeners
		// are re-enabled, it is shown, and it is hidden again after its tween time.
		RemoveActiveUI("hunter_rank_lv_image_detail");
		SetTweenerEnable("item_info_slot_detail", true);
		ActiveUI("hunter_rank_lv_image_detail", true);
		SetTweenerEnable("hunter_rank_lv_image_detail", true);
		ActiveUI("hunter_rank_lv_image_detail", false, false, GetTweenTime("hunter_rank_lv_image_detail"));

		CQuestControl.e_Action	eAction = CQuestControl.e_Action.levelupWeapon;
		switch (upgrade.sEquipInfo.eItemPart)
		{
		case CItem.e_ItemPart.weapon:	eAction = CQuestControl.e_Action.levelupWeapon;	break;
		case CItem.e_ItemPart.armor:	eAction = CQuestControl.e_Action.levelupArmor;	break;
		case CItem.e_ItemPart.glove:	eAction = CQuestControl.e_Action.levelupGlove;	break;
		case CItem.e_ItemPart.shoes:	eAction = CQuestControl.e_Action.levelupShoes;	break;
		}
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(eAction, 1, 0, upgrade.sLevel);
		// Reported in addition to the part-specific action above, so one manual level-up advances
		// both kinds of quest.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.levelupEquip, 1, 0, upgrade.sLevel);

		EH_btn_popup_detail(m_eSelectPart);

		stCharacterInfo		info = ccontrol.GetCharacterInfo(iCharacter);
		disp_characterinfo(info, character);
		DispUpgradeEffect();

		EditButtonLinkScript("Btt_Equipment_up", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_Equipment_up", "RemoveEquipment_up_set", UIButtonMessage.Trigger.OnClick);

		return true;
	}

	/// <summary>
	/// Started by DispUpgradeEffect with a delay in seconds; it removes the effect prefab once the
	/// delay has passed.
	/// </summary>
	public IEnumerator DestroyEquipment_up_set(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		RemoveEquipment_up_set();
	}

	void RemoveEquipment_up_set()
	{
		RemoveDynamicUI("Equipment_up_set(Clone)");
	}

	/// <summary>
	/// Shows the level-up effect for the current part with its new stat totals. Any earlier effect
	/// and its pending removal are dropped first, so rapid auto steps replace the effect instead of
	/// stacking copies.
	/// </summary>
	void DispUpgradeEffect()
	{
		// Stopping by name works because the removal coroutine is started with the string overload
		// at the end of this method.
		StopCoroutine("DestroyEquipment_up_set");

		if(GetUI("Equipment_up_set(Clone)") != null) RemoveDynamicUI("Equipment_up_set(Clone)");

		GameObject				clone = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/Equipment_up_set"));
		AddDynamicUI(clone.transform, "Anchor", string.Empty);

		CItemControl			itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CLanguageControl		lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CCharacter.cItemUpgrade	upgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
		stEquipInfo				equip = itemControl.GetEquipInfo(iCharacter, m_eSelectPart);

		EditUISprite("Equipment_up_image", equip.strIcon);

		// Each shown stat is the part's total at its new level: level times the per-level value,
		// rounded by CDefine.ToHalfAdjust to 0 decimals. For example, level 12 with fValue1 2.5
		// shows 30.
		int		iAfter = 0;
		int		iAfter1 = 0;
		switch (equip.eItemPart)
		{
		case CItem.e_ItemPart.weapon:
			iAfter = (int)CDefine.ToHalfAdjust((upgrade.sLevel) * upgrade.sEquipInfo.fValue1, 0.0);
			EditUILabelText("txt_Equipment_up_status_num01", lang.GetText(10000006) + " " + InsertComma(iAfter.ToString()));
			ActiveUI("txt_Equipment_up_status_num02", false, false);

			break;

		case CItem.e_ItemPart.armor:
			iAfter = (int)CDefine.ToHalfAdjust((upgrade.sLevel) * upgrade.sEquipInfo.fValue1, 0.0);
			EditUILabelText("txt_Equipment_up_status_num01", lang.GetText(10000005) + " " + InsertComma(iAfter.ToString()));
			ActiveUI("txt_Equipment_up_status_num02", false, false);

			break;

		// Glove and shoes show a second stat from fValue2, so the second label is enabled; weapon
		// and armor hide it.
		case CItem.e_ItemPart.glove:
			iAfter = (int)CDefine.ToHalfAdjust((upgrade.sLevel) * upgrade.sEquipInfo.fValue1, 0.0);
			iAfter1 = (int)CDefine.ToHalfAdjust((upgrade.sLevel) * upgrade.sEquipInfo.fValue2, 0.0);
			ActiveUI("txt_Equipment_up_status_num02", true, false);
			EditUILabelText("txt_Equipment_up_status_num01", lang.GetText(10000007) + " " + InsertComma(iAfter.ToString()));
			EditUILabelText("txt_Equipment_up_status_num02", lang.GetText(10000005) + " " + InsertComma(iAfter1.ToString()));

			break;

		case CItem.e_ItemPart.shoes:
			iAfter = (int)CDefine.ToHalfAdjust((upgrade.sLevel) * upgrade.sEquipInfo.fValue1, 0.0);
			iAfter1 = (int)CDefine.ToHalfAdjust((upgrade.sLevel) * upgrade.sEquipInfo.fValue2, 0.0);
			ActiveUI("txt_Equipment_up_status_num02", true, false);
			EditUILabelText("txt_Equipment_up_status_num01", lang.GetText(10000007) + " " + InsertComma(iAfter.ToString()));
			EditUILabelText("txt_Equipment_up_status_num02", lang.GetText(10000005) + " " + InsertComma(iAfter1.ToString()));

			break;
		}

		// Removes the effect after 1.5 s unless a newer call stops this coroutine first.
		StartCoroutine("DestroyEquipment_up_set", 1.5f);
	}

	void EH_btn_coreinfo_close()
	{
		RemovePopupUI("popup_core_ex(Clone)");
	}

	/// <summary>
	/// Opens the core info popup for the pressed slot. It returns when the slot has no data or the
	/// rune index is 0. The popup is only filled when it is first created, so pressing while it is
	/// open does not refresh its content.
	/// </summary>
	void EH_btn_coreinfo_open(System.Object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null) return;
		stRuneInfo	info = (stRuneInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		if (info.iIndex == 0) return;

		if (GetUI("popup_core_ex(Clone)") == null)
		{
			GameObject				clone = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_core_ex"));
			AddDynamicUI(clone.transform, "Anchor", string.Empty);
			AddPopupUI(clone.name);

			CLanguageControl		lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			string					strOption = string.Empty;
			// Joins option texts with newlines and no trailing one: three options give three
			// lines, and an empty list leaves the label empty.
			for (int i = 0; i < info.lstRuneOption.Count; ++i)
			{
				if (i > 0) strOption += "\n";
				strOption += lang.GetText(info.lstRuneOption[i].iCodeOption);
			}

			EditUILabelText("txt_core_name_ex", info.iCodeName);
			EditUILabelText("txt_core_ex", strOption);
			EditUISprite("sprite_core_ex", info.strIcon);
		}
	}

	/// <summary>
	/// Creates the detail panel only once and stores the current tab on its close button, so later
	/// tab switches can tell which tab opened it; the name and face are refreshed on every call.
	/// </summary>
	void EH_btn_char_detail()
	{
		if(GetUI("character_char_detail_panel(Clone)") == null) 
		{
			GameObject		clone = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/character_char_detail_panel"));
			AddDynamicUI(clone.transform, "Anchor", string.Empty);
			AddPopupUI(clone.name);
			
			EditUIPanelDepth("character_char_detail_panel(Clone)", 41);

			EditButtonLinkScript("Btt_buy_pack", this);
			EditButtonLinkFunction("Btt_buy_pack", "EH_btn_check");
			EditButtonLinkScript("Btt_close_char_detail", this);
			EditButtonLinkFunction("Btt_close_char_detail", "RemovePopupUI");
			SetUIData("Btt_close_char_detail", m_eDisplayUI);
		}

		Set_char_detail_Info();
	}

	void Set_char_detail_Info()
	{
		CCharacterControl				char_ctrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo					info = char_ctrl.GetCharacterInfo(iCharacter);

		EditUILabelText("label_char_name", info.iCodeName);
		EditUISprite("sprite_char_face_image", info.strIcon);
	}

	/// <summary>
	/// Yes path: runs the shared handling, then calls EH_btn_swap_skill.
	/// </summary>
	private void CheckSkillSaveYes(System.Object data)
	{
		CheckSkillSaveProc(data);

		EH_btn_swap_skill();
	}

	private void CheckSkillSaveNo(System.Object data)
	{
		CheckSkillSaveProc(data);
	}

	/// <summary>
	/// Shared by both answers. Setting bSameSkillSetting before navigating lets the tab handlers
	/// pass their skill-tab guard instead of reopening this popup.
	/// </summary>
	private void CheckSkillSaveProc(System.Object data)
	{
		e_DisplayUI eDisp = e_DisplayUI.none;
		// The target tab comes from the popup button's click data. With none, which the go-main
		// prompt passes, nothing happens after the popup closes.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null) eDisp = (e_DisplayUI)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		bSameSkillSetting = true;

		RemovePopupUI();

		switch (eDisp)
		{
		case e_DisplayUI.none:	break;
		case e_DisplayUI.characterinfo:		EH_btn_UI_Status(null);		break;
		case e_DisplayUI.inventory:			EH_btn_UI_Inventory(null);	break;
		case e_DisplayUI.upgrade:			EH_btn_UI_Upgrade(null);	break;
		}
	}

	private void PopupCheckSkillSave(e_DisplayUI eDisp)
	{
		CLanguageControl	lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// The target tab is passed as popup data so CheckSkillSaveProc can read it back from the
		// pressed button.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(lang.GetText(10000549), eDisp, "CheckSkillSaveYes", "CheckSkillSaveNo", this, this, this);
	}

	void EH_btn_UI_GoMain()
	{
		// Leaving the skill tab while bSameSkillSetting is false asks about the skill settings
		// before navigating.
		if (m_eDisplayUI == e_DisplayUI.skill && !bSameSkillSetting)
		{
			PopupCheckSkillSave(e_DisplayUI.none);
		}
		else
		{
			EH_btn_GoMain();
		}
	}

	/// <summary>
	/// Closes the detail panel only when the switch came from a button (data not null) and the
	/// panel was opened from a different tab than the new one.
	/// </summary>
	private void CheckCloseCharacterCharDetailPanel(System.Object data, e_DisplayUI _eDisplayUI)
	{
		if (data != null)
		{
			if (IsExistPopUIName("character_char_detail_panel(Clone)"))
			{
				e_DisplayUI eDisp = (e_DisplayUI)GetUIData("Btt_close_char_detail", UIButtonMessage.Trigger.OnClick);
				if (eDisp != _eDisplayUI) RemovePopupUI("character_char_detail_panel(Clone)");
			}
		}
	}

	void EH_btn_UI_Status(System.Object data)
	{
		if (m_eDisplayUI == e_DisplayUI.skill && !bSameSkillSetting)
		{
			PopupCheckSkillSave(e_DisplayUI.characterinfo);
		}
		else
		{
			// The reward popup is only removed when no CChildAutoResultUI instance exists.
			if (CSingletonMono<CChildAutoResultUI>.Instance == null)
			{
				RemovePopupUI("demong_result_reward_set(Clone)");
			}

			if (data != null)
			{
				if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
				{
					System.Object	objUpgradeMenu = GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
					// Only data of exactly type e_UpgradeMenu changes the submenu; null or other
					// click data keeps the current m_eUpgradeMenu.
					if (objUpgradeMenu != null && objUpgradeMenu.GetType() == typeof(e_UpgradeMenu))
					{
						m_eUpgradeMenu = (e_UpgradeMenu)objUpgradeMenu;
					}
				}
			}

			// Maps the submenu to its menu key, the reverse of the first four entries in
			// SetCharacterMenu.
			switch (m_eUpgradeMenu)
			{
			case e_UpgradeMenu.basic:		m_strSelectMenu = "use_artifact";	break;
			case e_UpgradeMenu.level:		m_strSelectMenu = "use_potion";		break;
			case e_UpgradeMenu.mastery:		m_strSelectMenu = "use_jewel";		break;
			case e_UpgradeMenu.rank:		m_strSelectMenu = "use_star";		break;
			}

			m_eDisplayUI = e_DisplayUI.characterinfo;
			CheckCloseCharacterCharDetailPanel(data, m_eDisplayUI);

			ActiveUI("menu_select_set", false, true);
			ActiveUI("sprite_select_menu_info", true);

			// Every tab handler refreshes the screen through swap_character with the weapon part.
			swap_character(CItem.e_ItemPart.weapon);
		}
	}

	void EH_btn_UI_Inventory(System.Object data)
	{
		if (m_eDisplayUI == e_DisplayUI.skill && !bSameSkillSetting)
		{
			PopupCheckSkillSave(e_DisplayUI.inventory);
		}
		else
		{
			m_eDisplayUI = e_DisplayUI.inventory;
			CheckCloseCharacterCharDetailPanel(data, m_eDisplayUI);

			ActiveUI("menu_select_set", false, true);
			ActiveUI("sprite_select_menu_inventory", true);

			swap_character(CItem.e_ItemPart.weapon);
		}
	}

	void EH_btn_UI_Upgrade(System.Object data)
	{
		if (data != null)
		{
			if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
			{
				System.Object	objectSelectPart = GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
				if (objectSelectPart != null && objectSelectPart.GetType() == typeof(CItem.e_ItemPart))
				{
					CItem.e_ItemPart	eSelectPart = (CItem.e_ItemPart)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
					// Clicking the part already shown on the upgrade tab returns early, leaving
					// the screen as it is.
					if (m_eDisplayUI == e_DisplayUI.upgrade && m_eSelectPart == eSelectPart)
					{
						return;
					}

					m_eSelectPart = eSelectPart;
				}
			}
		}

		m_eDisplayUI = e_DisplayUI.upgrade;
		ActiveUI("menu_select_set", false, true);
		ActiveUI("sprite_select_menu_upgrade", true);

		swap_character(CItem.e_ItemPart.weapon);
	}

	/// <summary>
	/// Back button from the upgrade tab: returns to inventory, then passes the clicked button on to
	/// EH_btn_popup_detail.
	/// </summary>
	void EH_btn_UI_Upgrade_Back(System.Object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		CItem.e_ItemPart		eSelectPart = (CItem.e_ItemPart)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		EH_btn_UI_Inventory(null);
		EH_btn_popup_detail(data);
	}

	void EH_btn_system_message(System.Object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		// The button's click data is a language text id, shown as a centred message for 2 s.
		int		iType = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CSystemMessageControl	cControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		CLanguageControl		cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		cControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, cLang.GetText(iType));
	}

	/// <summary>
	/// No skill-save check is needed here because this handler opens the skill tab itself.
	/// </summary>
	void EH_btn_UI_Skill(System.Object data)
	{
		if (CSingletonMono<CChildAutoResultUI>.Instance == null)
		{
			RemovePopupUI("demong_result_reward_set(Clone)");
		}

		m_eDisplayUI = e_DisplayUI.skill;
		CheckCloseCharacterCharDetailPanel(data, m_eDisplayUI);

		ActiveUI("menu_select_set", false, true);
		ActiveUI("sprite_select_menu_skill", true);

		swap_character(CItem.e_ItemPart.weapon);
	}

	/// <summary>
	/// Hides every tab panel and the buy and detail buttons.
	/// </summary>
	void Close_All_UI()
	{
		ActiveUI("UI_character_buy", false, false);
		ActiveUI("Btt_char_detail", false, false);

		ActiveUI("UI_Equipment", false, false);
		ActiveUI("UI_character_info", false, false);
		ActiveUI("UI_Inventory", false, false);
		ActiveUI("UI_upgrade_left", false, false);
		ActiveUI("UI_upgrade_right", false, false);
		ActiveUI("UI_overdrive_right", false, false);
		ActiveUI("UI_Skill", false, false);
		ActiveUI("UI_Costume", false, false);
		ActiveUI("UI_cha_upgrade_right", false, false);
	}

	/// <summary>
	/// Lookup from menu key to case number, built on first use and shared by all instances. Keys
	/// and cases pair up in order, so "use_jewel" gives 2, which selects the mastery submenu.
	/// </summary>
	static Dictionary<string, int> asm;

	void SetCharacterMenu(string strMenu)
	{
		// Stat points are reset each time a menu is chosen, before any tab opens.
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(iCharacter);

		bool	bHandled = false;
		if(strMenu != null )
		{
			if(asm == null)
			{
				asm = new Dictionary<string, int>(10) { { "use_artifact", 0 }, { "use_potion", 1 }, { "use_jewel", 2 }, { "use_star", 3 }, { "use_skill", 4 }, { "use_book", 5 }, { "use_part_weapon", 6 }, { "use_part_armor", 7 }, { "use_part_glove", 8 }, { "use_part_shose", 9 }, };
			}

			int		idx;
			if (asm.TryGetValue(strMenu, out idx))
			{
				switch(idx)
				{
				case 0:
					m_eUpgradeMenu = e_UpgradeMenu.basic;
					EH_btn_UI_Status(null);
					bHandled = true;
					break;
				case 1:
					m_eUpgradeMenu = e_UpgradeMenu.level;
					EH_btn_UI_Status(null);
					bHandled = true;
					break;
				case 2:
					m_eUpgradeMenu = e_UpgradeMenu.mastery;
					EH_btn_UI_Status(null);
					bHandled = true;
					break;
				case 3:
					m_eUpgradeMenu = e_UpgradeMenu.rank;
					EH_btn_UI_Status(null);
					bHandled = true;
					break;
				// Skill keys set the skill submenu before EH_btn_UI_Skill, which redraws with it.
				case 4:
					m_eDisplayUI = e_DisplayUI.skill;
					m_eSkillMenu = e_SkillMenu.levelup;
					EH_btn_UI_Skill(null);
					bHandled = true;
					break;
				case 5:
					m_eDisplayUI = e_DisplayUI.skill;
					m_eSkillMenu = e_SkillMenu.rankup;
					EH_btn_UI_Skill(null);
					bHandled = true;
					break;
				// Part keys open the upgrade tab, then the detail popup for that part.
				case 6:
					EH_btn_UI_Upgrade(null);
					EH_btn_popup_detail(CItem.e_ItemPart.weapon);
					bHandled = true;
					break;
				case 7:
					EH_btn_UI_Upgrade(null);
					EH_btn_popup_detail(CItem.e_ItemPart.armor);
					bHandled = true;
					break;
				case 8:
					EH_btn_UI_Upgrade(null);
					EH_btn_popup_detail(CItem.e_ItemPart.glove);
					bHandled = true;
					break;
				case 9:
					EH_btn_UI_Upgrade(null);
					EH_btn_popup_detail(CItem.e_ItemPart.shoes);
					bHandled = true;
					break;
				}
			}
		}

		// A null or unknown key falls back to the status tab with whatever m_eUpgradeMenu already
		// holds.
		if (!bHandled) EH_btn_UI_Status(null);
		
		// Stored after the handlers ran, so this replaces the key EH_btn_UI_Status wrote. For a
		// null or unknown key, the stored value is that key, not the fallback's key.
		m_strSelectMenu = strMenu;
	}
}
