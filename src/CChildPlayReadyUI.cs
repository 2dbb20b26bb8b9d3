/*
 * Builds and refreshes the stage-detail popup for the currently selected map, and handles the
 * popup's buttons. Start reads the selected map's info, try counts, event bonus, clear rank, drop
 * list and shop entries, fills the panel through the shared m_CUI helper, and wires each button
 * either to handlers in this class or to handlers on m_CUI. Start can run more than once, because
 * EH_btn_BuyExchangeOK calls it again after a purchase, so it reuses an existing panel and resets
 * the drop slots before filling them. InitMonsterScroll fills the monster grid as a coroutine
 * started at the end of Start. EH_btn_GoPlay and EH_btn_GoRotation share the same try-limit and
 * energy checks before loading the stage, and EH_btn_BuyExChange opens a confirm popup whose
 * button leads to EH_btn_BuyExchangeOK.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every widget is found by object name through m_CUI, so the names used here must match the
/// prefab's children. Per-slot names are built with SbString by appending a digit such as 1 to 5,
/// or the "_item" tag, to a base name.
/// </summary>
public class CChildPlayReadyUI : CChildUI
{
	public CChildPlayReadyUI()
	{
	}

	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Fills the whole panel from the current selection in pGameMode.iSelectMap. It is safe to call
	/// again on an open panel: the panel is reused, the drop slots are hidden first, and the
	/// buttons are rewired from the current state.
	/// </summary>
	public new void Start()
	{
		// Each control is fetched by id and then cast. If an id were paired with the wrong class,
		// the cast would throw InvalidCastException.
		CItemControl control = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CMapControl mapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CLanguageControl lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl advanceCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		int iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
		stMapInfo info = mapCtrl.GetMapInfo(iSelectMap);
		bool bJoypadFocused = false;
		int iIndex = info.iIndex;
		GameObject pPanel;
		// The prefab is instantiated only when no clone exists yet, so a second call to Start
		// reuses the open panel instead of stacking a duplicate.
		if (m_CUI.GetUI(m_CUI.SbString((object)"demong_map_stage_detail(Clone)")) == null)
		{
			pPanel = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_map_stage_detail"));
			m_CUI.AddDynamicUI(pPanel.transform, "Anchor");
			m_CUI.AddPopupUI(((Object)pPanel).name, CChildUI.EChildID.playReady);
		}
		// The panel is re-centred on every call, whether it was just created or reused.
		m_CUI.SetLocalPosition("demong_map_stage_detail", Vector3.zero);
		int lastClearMapInfo = mapCtrl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
		// The new-stage mark is changed only when its parent is active. When shown, it needs both
		// the selected stage index and the last cleared normal stage to equal 1010.
		if (m_CUI.GetParentActiveUI("new_mark_stage"))
		{
			m_CUI.ActiveUI("new_mark_stage", iIndex == 1010 && lastClearMapInfo == 1010);
		}
		// Builds "Area (Name)" from the two language codes. When the area text is empty, the name
		// is used alone, so no bare " (Name)" is shown.
		string strStageName = m_CUI.SbString(lang.GetText(info.iCodeArea), " (", lang.GetText(info.iCodeName), ")");
		if (string.IsNullOrEmpty(lang.GetText(info.iCodeArea)))
		{
			strStageName = lang.GetText(info.iCodeName);
		}
		m_CUI.EditUILabelText("txt_stage_name", strStageName);
		m_CUI.EditUILabelText("txt_explain", info.iCodeExplain);
		m_CUI.EditUILabelText("txt_round_num", m_CUI.SbString("Round ", info.usRound));
		m_CUI.EditUILabelText("txt_hart_num", info.btWinEnergy.ToString());
		// The heart count, its image and its caption are hidden together when the stage's win
		// energy is 0.
		m_CUI.ActiveUI("txt_hart_num", info.btWinEnergy != 0);
		m_CUI.ActiveUI("hart_image", info.btWinEnergy != 0);
		m_CUI.ActiveUI("txt_hart", info.btWinEnergy != 0);
		// The limit widgets follow btTryCount only. A stage with no base try limit hides them,
		// even if an event bonus applies.
		m_CUI.ActiveUI("txt_limit_num", info.btTryCount != 0);
		m_CUI.ActiveUI("txt_Clear_nm", info.btTryCount != 0);
		CDailyControl dailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// The event bonus for this stage type is floored to whole tries. For example, a value of
		// 1.7 gives 1, and any value below 1 gives 0, which hides the event group.
		int iBonusTries = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)info.eType));
		if (iBonusTries > 0)
		{
			m_CUI.ActiveUI("event_group", true);
			int specialEventIndex = dailyControl.GetSpecialEventIndex(e_EventSpecial.mappluscount, (byte)info.eType);
			// The event's sub text has its "[value]" placeholder replaced with the bonus. A bonus
			// of 2 turns "[value]" into "2".
			string value = lang.GetText(dailyControl.dicSpecialEvent[specialEventIndex][0].iCodeSub).Replace("[value]", iBonusTries.ToString());
			m_CUI.EditUILabelText("event_text", value);
		}
		else
		{
			m_CUI.ActiveUI("event_group", false);
		}
		// Hard stages count the tries already used on this stage alone, and the other types count
		// the tries used across the whole type. For example, btTryCount 3, bonus 2 and 1 try used
		// show "4/5".
		if (info.eType == stMapInfo.e_Type.hard)
		{
			m_CUI.EditUILabelText("txt_Clear_nm", m_CUI.SbString(iBonusTries + info.btTryCount - mapCtrl.GetDayTryCount(iIndex), "/", info.btTryCount + iBonusTries));
		}
		else
		{
			m_CUI.EditUILabelText("txt_Clear_nm", m_CUI.SbString(iBonusTries + info.btTryCount - mapCtrl.GetDayTypeTryCount(info.eType), "/", info.btTryCount + iBonusTries));
		}
		// The close button calls RemovePopupUI on m_CUI, not on this class.
		m_CUI.EditButtonLinkScript("Btt_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// The Cleared and new-land labels are exclusive, and both follow the stage's clear check.
		bool bCleared = mapCtrl.CheckStageClear(iIndex);
		m_CUI.ActiveUI("txt_Cleared", bCleared);
		m_CUI.ActiveUI("txt_new_land", !bCleared);
		m_CUI.EditUILabelText("txt_select_auto_clear_stage", 10000199);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem stShopItem = cShopControl.GetShopItemInfo(706);
		// This flag feeds the auto_clear_stage_lock test further down. When it is set, the lock
		// stays hidden even without an S rank.
		bool bLiftAutoClearLock = false;
		// Hard stages whose daily tries are used up disable play, rotation and the paid auto-clear
		// buttons. The auto-clear button stays usable, but its label changes and its lock is
		// lifted (see bLiftAutoClearLock).
		bool bOutOfTries = info.eType == stMapInfo.e_Type.hard && iBonusTries + info.btTryCount <= mapCtrl.GetDayTryCount(info.iIndex);
		if (info.eType == stMapInfo.e_Type.hard && iBonusTries + info.btTryCount <= mapCtrl.GetDayTryCount(info.iIndex))
		{
			bLiftAutoClearLock = true;
			m_CUI.EditUILabelText("txt_select_auto_clear_stage", 20000698);
		}
		m_CUI.SetUIButtonEnabled("Btt_select_stage", !bOutOfTries);
		m_CUI.SetUIButtonEnabled("Btt_stage_rotation", !bOutOfTries);
		m_CUI.SetUIButtonEnabled("Btt_select_auto_10clear_stage", !bOutOfTries);
		m_CUI.SetUIButtonEnabled("Btt_select_auto_30clear_stage", !bOutOfTries);
		// A stage with no clear record is treated as rank F, and that rank drives the stars, the
		// rotation lock and all of the auto-clear buttons below.
		stClearMapInfo clearMap = mapCtrl.GetClearMap(info.iIndex);
		CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;
		if (clearMap != null)
		{
			eMapResult = clearMap.eMapResult;
		}
		// S lights all three rank sprites, A lights the first two, and B lights only the third. F,
		// or any other value, lights none.
		switch (eMapResult)
		{
		case CUserInfo.e_MapResult.S:
			m_CUI.ActiveUI("stage_Total_clear_rank01", true);
			m_CUI.ActiveUI("stage_Total_clear_rank02", true);
			m_CUI.ActiveUI("stage_Total_clear_rank03", true);
			break;
		case CUserInfo.e_MapResult.A:
			m_CUI.ActiveUI("stage_Total_clear_rank01", true);
			m_CUI.ActiveUI("stage_Total_clear_rank02", true);
			m_CUI.ActiveUI("stage_Total_clear_rank03", false);
			break;
		case CUserInfo.e_MapResult.B:
			m_CUI.ActiveUI("stage_Total_clear_rank01", false);
			m_CUI.ActiveUI("stage_Total_clear_rank02", false);
			m_CUI.ActiveUI("stage_Total_clear_rank03", true);
			break;
		default:
			m_CUI.ActiveUI("stage_Total_clear_rank01", false);
			m_CUI.ActiveUI("stage_Total_clear_rank02", false);
			m_CUI.ActiveUI("stage_Total_clear_rank03", false);
			break;
		}
		// All five drop slots are hidden first. A slot filled by an earlier call to Start
		// therefore does not stay visible when the stage now has fewer drops.
		for (byte b = 0; b < 5; b = (byte)(b + 1))
		{
			m_CUI.ActiveUI(m_CUI.SbString("dropitem0", b + 1), false);
		}
		// Stages without an entry in dicDropStage keep all five drop slots hidden.
		if (control.dicDropStage.ContainsKey(iIndex))
		{
			List<int> viewDropSet = control.dicDropStage[iIndex].GetViewDropSet();
			for (byte b2 = 0; b2 < 5; b2 = (byte)(b2 + 1))
			{
				// A position past the end of the view list, or holding item id 0, leaves its slot
				// hidden. With a list of [11, 0, 12], only slots 1 and 3 are shown.
				if (b2 >= viewDropSet.Count || viewDropSet[b2] == 0)
				{
					continue;
				}
				m_CUI.ActiveUI(m_CUI.SbString("dropitem0", b2 + 1));
				// Exactly one icon widget per slot matches the item type. For a group item none of
				// these match, so all of them start hidden and the group case below turns one of
				// them on.
				CItem.e_Type itemType = control.GetItemType(viewDropSet[b2]);
				m_CUI.ActiveUI(m_CUI.SbString("drop_grade0", b2 + 1), itemType == CItem.e_Type.rune);
				m_CUI.ActiveUI(m_CUI.SbString("drop_rune0", b2 + 1), itemType == CItem.e_Type.rune);
				m_CUI.ActiveUI(m_CUI.SbString("drop_material0", b2 + 1), itemType == CItem.e_Type.material);
				m_CUI.ActiveUI(m_CUI.SbString("drop_etc0", b2 + 1), itemType == CItem.e_Type.etc);
				m_CUI.ActiveUI(m_CUI.SbString("drop_part0", b2 + 1), itemType == CItem.e_Type.part);
				m_CUI.ActiveUI(m_CUI.SbString("drop_relic0", b2 + 1), itemType == CItem.e_Type.relic);
				m_CUI.ActiveUI(m_CUI.SbString("drop_char0", b2 + 1), itemType == CItem.e_Type.character);
				// Press and release are both routed to m_CUI's item-detail handlers, with the item
				// id as data, so the detail shows only while the slot is held.
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dropitem0", b2 + 1), m_CUI, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dropitem0", b2 + 1), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				m_CUI.SetUIData(m_CUI.SbString("Btt_dropitem0", b2 + 1), viewDropSet[b2], UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dropitem0", b2 + 1), m_CUI, UIButtonMessage.Trigger.OnRelease);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dropitem0", b2 + 1), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
				m_CUI.SetUIData(m_CUI.SbString("Btt_dropitem0", b2 + 1), viewDropSet[b2], UIButtonMessage.Trigger.OnRelease);
				// Each case sets the icon sprite and the rarity colour for its type. Types not
				// listed skip the rest of the slot and keep only the generic setup above.
				switch (itemType)
				{
				default:
					continue;
				case CItem.e_Type.rune:
				{
					stRuneInfo runeInfo = control.GetRuneInfo(viewDropSet[b2]);
					m_CUI.EditUISprite(m_CUI.SbString("drop_rune0", b2 + 1), runeInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor((byte)runeInfo.eGrade));
					m_CUI.EditUISprite(m_CUI.SbString("drop_grade0", b2 + 1), m_CUI.SbString("rarity_", (byte)runeInfo.eGrade));
					break;
				}
				case CItem.e_Type.material:
				{
					stMaterialInfo materialInfo = control.GetMaterialInfo(viewDropSet[b2]);
					m_CUI.EditUISprite(m_CUI.SbString("drop_material0", b2 + 1), materialInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor(materialInfo.btGrade));
					break;
				}
				case CItem.e_Type.etc:
				{
					stEtcInfo etcInfo = control.GetEtcInfo(viewDropSet[b2]);
					m_CUI.EditUISprite(m_CUI.SbString("drop_etc0", b2 + 1), etcInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor(etcInfo.btGrade));
					break;
				}
				case CItem.e_Type.part:
				{
					stPartInfo partInfo = control.GetPartInfo(viewDropSet[b2]);
					m_CUI.EditUISprite(m_CUI.SbString("drop_part0", b2 + 1), partInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor(partInfo.btGrade));
					break;
				}
				case CItem.e_Type.relic:
				{
					stRelicInfo relicInfo = control.GetRelicInfo(viewDropSet[b2]);
					m_CUI.EditUISprite(m_CUI.SbString("drop_relic0", b2 + 1), relicInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor(relicInfo.btGrade));
					break;
				}
				case CItem.e_Type.character:
				{
					stItemChaInfo itemChaInfo = control.GetItemChaInfo(viewDropSet[b2]);
					m_CUI.EditUISprite(m_CUI.SbString("drop_char0", b2 + 1), itemChaInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor(itemChaInfo.btGrade));
					break;
				}
				case CItem.e_Type.group:
				{
					stGroupInfo groupInfo = control.GetGroupInfo(viewDropSet[b2]);
					m_CUI.SetColor(m_CUI.SbString("drop_rarity0", b2 + 1), advanceCtrl.GetMasteryColor(groupInfo.btGrade));
					// A group has no fixed icon widget. Its sprite is tested against each widget's
					// atlas in turn, and the first widget whose atlas holds the sprite is enabled
					// and set. If no atlas holds it, the slot shows only its rarity colour.
					if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_rune0", b2 + 1), groupInfo.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("drop_rune0", b2 + 1));
						m_CUI.EditUISprite(m_CUI.SbString("drop_rune0", b2 + 1), groupInfo.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_material0", b2 + 1), groupInfo.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("drop_material0", b2 + 1));
						m_CUI.EditUISprite(m_CUI.SbString("drop_material0", b2 + 1), groupInfo.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_etc0", b2 + 1), groupInfo.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("drop_etc0", b2 + 1));
						m_CUI.EditUISprite(m_CUI.SbString("drop_etc0", b2 + 1), groupInfo.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_part0", b2 + 1), groupInfo.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("drop_part0", b2 + 1));
						m_CUI.EditUISprite(m_CUI.SbString("drop_part0", b2 + 1), groupInfo.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_relic0", b2 + 1), groupInfo.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("drop_relic0", b2 + 1));
						m_CUI.EditUISprite(m_CUI.SbString("drop_relic0", b2 + 1), groupInfo.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_char0", b2 + 1), groupInfo.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("drop_char0", b2 + 1));
						m_CUI.EditUISprite(m_CUI.SbString("drop_char0", b2 + 1), groupInfo.strIcon);
					}
					break;
				}
				}
			}
		}
		// Play and rotation are wired to this class, and the stage index is stored as UI data on
		// each button. EH_btn_GoPlay and EH_btn_GoRotation read that index back by the button's
		// name.
		m_CUI.EditButtonLinkScript("Btt_select_stage", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_select_stage", "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_select_stage", iIndex, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_stage_rotation", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_stage_rotation", "EH_btn_GoRotation", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_stage_rotation", iIndex, UIButtonMessage.Trigger.OnClick);
		// Rotation is locked until the stage has any recorded rank other than F.
		m_CUI.ActiveUI("stage_rotation_lock", eMapResult == CUserInfo.e_MapResult.F);
		// The single auto-clear button goes to m_CUI.EH_btn_AutoClearStage. It carries the stage
		// index as data and 1 in the second data slot, while the 10 and 30 variants below carry 10
		// and 30.
		m_CUI.EditButtonLinkScript("Btt_select_auto_clear_stage", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_select_auto_clear_stage", "EH_btn_AutoClearStage", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_select_auto_clear_stage", iIndex, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2("Btt_select_auto_clear_stage", 1, UIButtonMessage.Trigger.OnClick);
		// The lock shows unless the stage is rank S, or the hard-stage out-of-tries case above set
		// bLiftAutoClearLock.
		m_CUI.ActiveUI("auto_clear_stage_lock", eMapResult != CUserInfo.e_MapResult.S && !bLiftAutoClearLock);
		// This save info holds btExchangeAutoClearCount. The 30-clear button checks it below, and
		// EH_btn_BuyExchangeOK sets it after a purchase.
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		stShopItem = cShopControl.GetShopItemInfo(1001);
		// By default the 10-clear button opens the purchase popup for shop entry 1001. Only an
		// S-ranked stage shows it, and in that case the block below points it at auto clear
		// instead.
		m_CUI.EditButtonLinkScript("Btt_select_auto_10clear_stage", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_select_auto_10clear_stage", "EH_btn_BuyExChange", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_select_auto_10clear_stage", stShopItem.iIndex, UIButtonMessage.Trigger.OnClick);
		m_CUI.ActiveUI("Btt_select_auto_10clear_stage", eMapResult == CUserInfo.e_MapResult.S);
		// On an S-ranked stage, the lock covers the 10-clear button while sHunterRank is below 16.
		m_CUI.ActiveUI("auto_10clear_stage_lock", eMapResult == CUserInfo.e_MapResult.S && CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank < 16);
		// The button's script, function and data are set again, to EH_btn_AutoClearStage on m_CUI,
		// with a count of 10.
		if (eMapResult == CUserInfo.e_MapResult.S)
		{
			m_CUI.EditButtonLinkScript("Btt_select_auto_10clear_stage", m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_select_auto_10clear_stage", "EH_btn_AutoClearStage", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData("Btt_select_auto_10clear_stage", iIndex, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2("Btt_select_auto_10clear_stage", 10, UIButtonMessage.Trigger.OnClick);
		}
		// The 30-clear button first links to the purchase of shop entry 1002. It is shown only on
		// S-ranked stages when sHunterRank is at least 16.
		stShopItem = cShopControl.GetShopItemInfo(1002);
		m_CUI.EditButtonLinkScript("Btt_select_auto_30clear_stage", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_select_auto_30clear_stage", "EH_btn_BuyExChange", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("Btt_select_auto_30clear_stage", stShopItem.iIndex, UIButtonMessage.Trigger.OnClick);
		m_CUI.ActiveUI("Btt_select_auto_30clear_stage", eMapResult == CUserInfo.e_MapResult.S && CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank >= 16);
		// Until the daily limit of entry 1002 has been reached by btExchangeAutoClearCount, the
		// lock shows and the purchase link stays. Once it is reached, the block below relinks the
		// button to auto clear with a count of 30. EH_btn_BuyExchangeOK sets the count to that
		// limit and reruns Start, which is how the button turns into auto clear after buying.
		m_CUI.ActiveUI(m_CUI.SbString("auto_30clear_stage_lock"), eMapResult == CUserInfo.e_MapResult.S && CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank >= 16 && stShopItem.btDailyLimit > pShopSaveInfo.btExchangeAutoClearCount);
		if (eMapResult == CUserInfo.e_MapResult.S && CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank >= 16 && stShopItem.btDailyLimit <= pShopSaveInfo.btExchangeAutoClearCount)
		{
			m_CUI.EditButtonLinkScript("Btt_select_auto_30clear_stage", m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_select_auto_30clear_stage", "EH_btn_AutoClearStage", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData("Btt_select_auto_30clear_stage", iIndex, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2("Btt_select_auto_30clear_stage", 30, UIButtonMessage.Trigger.OnClick);
		}
		// bJoypadFocused is a local that starts false on every call, so this block always runs. It cancels
		// earlier coroutines, including any monster-list build still pending, and then focuses the
		// play button for joypad input.
		if (!bJoypadFocused)
		{
			bJoypadFocused = true;
			StopAllCoroutines();
			StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadSelectForce(0.1f, m_CUI.SbString("Btt_select_stage")));
		}
		// This starts after StopAllCoroutines, so the joypad coroutine cancelled just above does
		// not also stop it.
		StartCoroutine(InitMonsterScroll(0f));
	}

	/// <summary>
	/// Returns false for the escape request and does nothing else.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Fills monster_list_grid for the selected map, with bosses first and normal monsters after
	/// them. Elements are found by the "monster_list_element(Clone)" name plus the slot number and
	/// reused when present, so running it again does not duplicate elements it already made.
	/// </summary>
	private IEnumerator InitMonsterScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		// When the panel has no monster grid, the coroutine ends without changing anything.
		if (m_CUI.GetUI("monster_list_grid") == null)
		{
			yield break;
		}
		GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/monster_list_element");
		GameObject newColume = null;
		int iIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo sMapInfo = pMapControl.GetMapInfo(iIndex);
		// Boss slots use indices 0 to boss count minus 1, with mon_text turned on and the sprite
		// taken from lstMonsterBoss.
		for (int i = 0; i < sMapInfo.lstMonsterBoss.Count; i++)
		{
			if (m_CUI.GetUI(m_CUI.SbString("monster_list_element(Clone)", i)) == null)
			{
				newColume = Object.Instantiate(go);
				m_CUI.AddDynamicUI(newColume.transform, "monster_list_grid", i.ToString());
			}
			m_CUI.ActiveUI(m_CUI.SbString("mon_text", i));
			m_CUI.EditUISprite(m_CUI.SbString("mon_image", i), sMapInfo.lstMonsterBoss[i]);
		}
		for (int i = 0; i < sMapInfo.lstMonsterNormal.Count; i++)
		{
			// Normal monsters continue after the bosses. With 2 bosses, normal entry 0 goes to
			// slot 2, so the slot names never collide.
			int iSlot = sMapInfo.lstMonsterBoss.Count + i;
			if (m_CUI.GetUI(m_CUI.SbString("monster_list_element(Clone)", iSlot)) == null)
			{
				newColume = Object.Instantiate(go);
				m_CUI.AddDynamicUI(newColume.transform, "monster_list_grid", iSlot.ToString());
			}
			// The text is hidden and the boss line is set to white for each normal slot, which
			// sets them apart from the boss slots above.
			m_CUI.ActiveUI(m_CUI.SbString("mon_text", iSlot), false);
			m_CUI.EditUISprite(m_CUI.SbString("mon_image", iSlot), sMapInfo.lstMonsterNormal[i]);
			m_CUI.SetColor(m_CUI.SbString("mon_boss_line", iSlot), Color.white, false);
		}
		// The scroll view is clamped and the grid repositioned only after all elements exist, so
		// the layout includes every one of them.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("monster_list_panel", 0f));
		m_CUI.SetUIGridRepositionNow("monster_list_grid", true);
	}

	/// <summary>
	/// Called with the clicked button's GameObject as data. The stage index is read from the UI
	/// data that Start stored under that button's name.
	/// </summary>
	private void EH_btn_GoPlay(object data)
	{
		if (m_CUI.GetUIData(((Object)(GameObject)data).name) == null)
		{
			return;
		}
		int iMapIndex = (int)m_CUI.GetUIData(((Object)(GameObject)data).name);
		// Normal play clears bAutoFire, and EH_btn_GoRotation sets it instead. This is set before
		// any of the checks below, so it holds even when the method returns early.
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
		CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = cMapControl.GetMapInfo(iMapIndex);
		// A stage index of 0 is treated as no stage, and the method stops.
		if (mapInfo.iIndex == 0)
		{
			return;
		}
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iBonusTries = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapInfo.eType));
		// Hard stages are out of tries when base plus bonus tries are no more than that stage's
		// daily count. Other types compare against the per-type daily count, and a total of 0
		// counts as unlimited, so those stages are never blocked. For example, btTryCount 5, bonus
		// 0 and 5 tries used is blocked.
		if (mapInfo.eType == stMapInfo.e_Type.hard && iBonusTries + mapInfo.btTryCount <= cMapControl.GetDayTryCount(mapInfo.iIndex) || (mapInfo.eType != stMapInfo.e_Type.hard && iBonusTries + mapInfo.btTryCount != 0 && iBonusTries + mapInfo.btTryCount <= cMapControl.GetDayTypeTryCount(mapInfo.eType)))
		{
			CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			stShopItem shopItemInfo = cShopControl.GetShopItemInfo(706);
			stShopItem shopItemInfo2 = cShopControl.GetShopItemInfo(2001);
			// When a hard stage is out of tries, the method first offers a day reset. That happens
			// while the stage's reset count is below the daily limit of entry 706 plus the extra
			// resets the player has bought.
			if (mapInfo.eType == stMapInfo.e_Type.hard && cMapControl.GetDayResetCount(mapInfo.iIndex) < shopItemInfo.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount)
			{
				m_CUI.EH_btn_day_reset_check(mapInfo.iIndex);
				return;
			}
			// When no reset is left, it offers to buy more resets, but only while the number
			// bought is below the daily limit of entry 2001.
			if (mapInfo.eType == stMapInfo.e_Type.hard && CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount < shopItemInfo2.btDailyLimit)
			{
				m_CUI.EH_btn_BuyExChangeHardResetCount();
				return;
			}
			// When neither a reset nor a purchase is available, or the stage is not hard, it shows
			// a two-second centre message with text 20000812.
			CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(20000812));
		}
		else
		{
			// A stage whose win energy exceeds the player's iLife opens m_CUI's OpenNeedAutoPopup
			// instead of starting.
			if (mapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
			{
				m_CUI.OpenNeedAutoPopup();
				return;
			}
			// Before the scene is requested, the start time is recorded, experience is reset, the
			// last map is stored, the selection is copied to both singletons and the hunt-monster
			// record is cleared. The file is saved after all of these steps so that it holds them.
			CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
			CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
			CSingleton<CClient>.Instance.pUser.pUserInfo.SetLastSelectMap(mapInfo);
			CSingleton<CGlobalUI>.Instance.iSelectMap = (CSingleton<CClient>.Instance.pGameMode.iSelectMap = iMapIndex);
			CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
			CSingleton<CFileControl>.Instance.SaveFile(false);
			m_CUI.requestNetworkStateLoadScene();
		}
	}

	/// <summary>
	/// Same flow as EH_btn_GoPlay, but it sets bAutoFire to true. After the try and energy checks,
	/// it also requires the stage to have a recorded rank other than F.
	/// </summary>
	private void EH_btn_GoRotation(object data)
	{
		if (m_CUI.GetUIData(((Object)(GameObject)data).name) == null)
		{
			return;
		}
		int iMapIndex = (int)m_CUI.GetUIData(((Object)(GameObject)data).name);
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = true;
		CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = cMapControl.GetMapInfo(iMapIndex);
		if (mapInfo.iIndex == 0)
		{
			return;
		}
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iBonusTries = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapInfo.eType));
		if (mapInfo.eType == stMapInfo.e_Type.hard && iBonusTries + mapInfo.btTryCount <= cMapControl.GetDayTryCount(mapInfo.iIndex) || (mapInfo.eType != stMapInfo.e_Type.hard && iBonusTries + mapInfo.btTryCount != 0 && iBonusTries + mapInfo.btTryCount <= cMapControl.GetDayTypeTryCount(mapInfo.eType)))
		{
			CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			stShopItem shopItemInfo = cShopControl.GetShopItemInfo(706);
			stShopItem shopItemInfo2 = cShopControl.GetShopItemInfo(2001);
			if (mapInfo.eType == stMapInfo.e_Type.hard && cMapControl.GetDayResetCount(mapInfo.iIndex) < shopItemInfo.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount)
			{
				m_CUI.EH_btn_day_reset_check(mapInfo.iIndex);
				return;
			}
			if (mapInfo.eType == stMapInfo.e_Type.hard && CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount < shopItemInfo2.btDailyLimit)
			{
				m_CUI.EH_btn_BuyExChangeHardResetCount();
				return;
			}
			CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(20000812));
		}
		else
		{
			if (mapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
			{
				m_CUI.OpenNeedAutoPopup();
				return;
			}
			// A missing clear record counts as F, the same rule Start uses for the rotation lock.
			stClearMapInfo clearMap = cMapControl.GetClearMap(mapInfo.iIndex);
			CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;
			if (clearMap != null)
			{
				eMapResult = clearMap.eMapResult;
			}
			if (eMapResult == CUserInfo.e_MapResult.F)
			{
				CSystemMessageControl cSystemMessageControl2 = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				CLanguageControl cLanguageControl2 = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				// An unranked stage shows a two-second centre message with text 20001287 and does
				// not start.
				cSystemMessageControl2.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl2.GetText(20001287));
			}
			else
			{
				CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
				CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
				CSingleton<CClient>.Instance.pUser.pUserInfo.SetLastSelectMap(mapInfo);
				CSingleton<CGlobalUI>.Instance.iSelectMap = (CSingleton<CClient>.Instance.pGameMode.iSelectMap = iMapIndex);
				CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
				CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
				CSingleton<CFileControl>.Instance.SaveFile(false);
				m_CUI.requestNetworkStateLoadScene();
			}
		}
	}

	/// <summary>
	/// Opens a confirmation popup for the shop entry whose index Start stored on the clicked
	/// 10-clear or 30-clear button. Nothing is bought here; the popup's buy button leads to
	/// EH_btn_BuyExchangeOK.
	/// </summary>
	private void EH_btn_BuyExChange(object data)
	{
		if (m_CUI.GetUIData(((Object)(GameObject)data).name) == null)
		{
			return;
		}
		int iIndex = (int)m_CUI.GetUIData(((Object)(GameObject)data).name);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(iIndex);
		// A shop entry with index 0 is treated as not found, and no popup opens.
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		int iPriceCash = shopItemInfo.iPriceCash;
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		GameObject pPopup = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		// The "_item" tag is appended to every child name of the new popup. EH_btn_BuyExchangeOK
		// closes it by the same tagged name, so the two strings must stay equal.
		string tag = "_item";
		m_CUI.AddDynamicUI(pPopup.transform, "Anchor", tag);
		// The popup is registered with EChildID.none, and its close button is wired to
		// m_CUI.RemovePopupUI.
		m_CUI.AddPopupUI(((Object)pPopup).name, CChildUI.EChildID.none);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", tag), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", tag), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", tag), shopItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", tag), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", tag), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// The label shows iPriceCash with thousands commas. EH_btn_BuyExchangeOK also charges
		// iPriceCash from iCash, whatever ePriceType says.
		m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", tag), m_CUI.InsertComma(iPriceCash.ToString()));
		m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", tag), false);
		CAdvanceControl advanceCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl control = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type itemType = control.GetItemType(shopItemInfo.iItemIndex);
		int iItemIndex = shopItemInfo.iItemIndex;
		m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", tag), itemType == CItem.e_Type.rune);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", tag), itemType == CItem.e_Type.material);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", tag), itemType == CItem.e_Type.etc);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", tag), itemType == CItem.e_Type.part);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", tag), itemType == CItem.e_Type.relic);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", tag), itemType == CItem.e_Type.character);
		// The grade sprite shows only for runes, and the base-status line shows for runes and
		// relics. For etc items in group 12 it is turned on further down.
		m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", tag), itemType == CItem.e_Type.rune);
		m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", tag), itemType == CItem.e_Type.rune || itemType == CItem.e_Type.relic);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", tag), m_CUI.SbString("x", shopItemInfo.iItemCount));
		// The currency icon follows ePriceType. Any type not listed keeps the prefab's sprite.
		switch (shopItemInfo.ePriceType)
		{
		case e_PriceType.gold:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", tag), "image_cash");
			break;
		case e_PriceType.cash:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", tag), "cash02");
			break;
		case e_PriceType.honer:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", tag), "stone_coin_1");
			break;
		case e_PriceType.winner:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", tag), "stone_coin_0");
			break;
		case e_PriceType.challenge:
			m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", tag), "stone_coin_3");
			break;
		}
		// As in the drop slots of Start, press and release on the item show and hide m_CUI's item
		// detail for iItemIndex.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", tag), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", tag), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", tag), iItemIndex, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", tag), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", tag), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", tag), iItemIndex, UIButtonMessage.Trigger.OnRelease);
		// Each item type fills its own slot sprite, name, explanation, type text and rarity
		// colour.
		switch (itemType)
		{
		case CItem.e_Type.rune:
		{
			stRuneInfo runeInfo = control.GetRuneInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", tag), runeInfo.strIcon);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", tag), m_CUI.SbString("rarity_", (byte)runeInfo.eGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), runeInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), runeInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), runeInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor((byte)runeInfo.eGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", tag), m_CUI.strRuneOption(null, runeInfo));
			break;
		}
		case CItem.e_Type.material:
		{
			stMaterialInfo materialInfo = control.GetMaterialInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", tag), materialInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), materialInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), materialInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), materialInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor(materialInfo.btGrade));
			break;
		}
		case CItem.e_Type.etc:
		{
			stEtcInfo etcInfo = control.GetEtcInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", tag), etcInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), etcInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), etcInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), etcInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor(etcInfo.btGrade));
			// For etc items whose btGroup is 12, the status line shows text 10000003 followed by "
			// +" and the floored fEtcValue. A value of 3.9 is shown as "+3".
			if (etcInfo.btGroup == 12)
			{
				m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", tag));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", tag), m_CUI.SbString(cLanguageControl.GetText(10000003), " +", Mathf.FloorToInt(etcInfo.fEtcValue)));
			}
			break;
		}
		case CItem.e_Type.part:
		{
			stPartInfo partInfo = control.GetPartInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", tag), partInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), partInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), partInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), partInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor(partInfo.btGrade));
			break;
		}
		case CItem.e_Type.relic:
		{
			stRelicInfo relicInfo = control.GetRelicInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", tag), relicInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), relicInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), relicInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), relicInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor(relicInfo.btGrade));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", tag), m_CUI.strRelricOption(relicInfo));
			break;
		}
		case CItem.e_Type.character:
		{
			stItemChaInfo itemChaInfo = control.GetItemChaInfo(iItemIndex);
			m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", tag), itemChaInfo.strIcon);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), itemChaInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), itemChaInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), itemChaInfo.iCodeOption);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor(itemChaInfo.btGrade));
			break;
		}
		// Group items get the same atlas search as the drop slots in Start: the first slot widget
		// whose atlas holds the sprite is enabled and set.
		case CItem.e_Type.group:
		{
			stGroupInfo groupInfo = control.GetGroupInfo(iItemIndex);
			m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", tag), advanceCtrl.GetMasteryColor(groupInfo.btGrade));
			if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", tag), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", tag));
				m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", tag), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", tag), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", tag));
				m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", tag), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", tag), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", tag));
				m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", tag), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", tag), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", tag));
				m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", tag), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", tag), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", tag));
				m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", tag), groupInfo.strIcon);
			}
			else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", tag), groupInfo.strIcon) != null)
			{
				m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", tag));
				m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", tag), groupInfo.strIcon);
			}
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", tag), groupInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", tag), groupInfo.iCodeExplain);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", tag), groupInfo.iCodeOption);
			break;
		}
		}
	}

	/// <summary>
	/// Runs when the confirm button is pressed, with the shop entry index that EH_btn_BuyExChange
	/// stored on that button.
	/// </summary>
	private void EH_btn_BuyExchangeOK(object data)
	{
		if (m_CUI.GetUIData(((Object)(GameObject)data).name) == null)
		{
			return;
		}
		int iShopItemIndex = (int)m_CUI.GetUIData(((Object)(GameObject)data).name);
		string strTag = "_item";
		// The popup is closed before any check. Every early return below therefore still leaves it
		// closed.
		m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strTag));
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(iShopItemIndex);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// A purchase is refused once btExchangeAutoClearCount has reached the entry's daily limit.
		if (pShopSaveInfo.btExchangeAutoClearCount >= shopItemInfo.btDailyLimit)
		{
			return;
		}
		int iPriceCash = shopItemInfo.iPriceCash;
		// When iCash is below the price, m_CUI's need-cash popup opens and nothing is charged.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iPriceCash)
		{
			m_CUI.OpenNeedCashPopup();
			return;
		}
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iPriceCash;
		// The count is set to the daily limit, not raised by one. After that, the check above
		// refuses any further purchase.
		pShopSaveInfo.btExchangeAutoClearCount = shopItemInfo.btDailyLimit;
		// The bought item id and count are queued on m_CUI's gacha lists, and then the gacha
		// effect is played.
		m_CUI.m_lstGachaIndex.Add(shopItemInfo.iItemIndex);
		m_CUI.m_lstGachaCount.Add(shopItemInfo.iItemCount);
		m_CUI.GachaEffectInvoke();
		// Start rebuilds the open panel from the updated count, which switches the 30-clear button
		// to auto clear and hides its lock.
		Start();
		// Quest progress is recorded twice: once for buying the shop entry, and once for spending
		// the price.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iShopItemIndex);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPriceCash);
		CSingleton<CFileControl>.Instance.SaveFile(false);
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iIndex.ToString(), string.Empty);
	}
}
