/*
 * Builds the mastery-upgrade and star-rank panels of the character screen and runs the mastery
 * upgrade. disp_upgrade_mastery and disp_upgrade_rank read the current and next step from
 * CAdvanceControl, fill labels, cost slots and buttons, and link button clicks to handlers in this
 * class. A mastery click goes to EH_btn_mastery_effect, which plays an effect and schedules
 * EH_btn_mastery_up. That method spends the items and gold, writes the new mastery onto the
 * character, shows a result popup and redraws the panel. The rank step buttons change the shared
 * m_iGradeUpCount and redraw through grade_up_display.
 */
using System;
using U3DXT.Utils;
using UnityEngine;

public partial class CCharacterUI : CUI
{
	/// <summary>
	/// Fills the mastery panel for an owned character: its current bonuses and totals, then the
	/// next step's item, level and gold costs. It also sets the upgrade button's enabled state.
	/// EH_btn_mastery_up calls it again after an upgrade, so it must read everything from the
	/// character as it is at that moment.
	/// </summary>
	private void disp_upgrade_mastery(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		stMastery masteryInfo = cAdvanceControl.GetMasteryInfo(pHaveCharacter.btMastery, pHaveCharacter.btMasterRank);
		// An iIndex of 0 means no mastery entry exists for this mastery and rank, so the panel is
		// left exactly as it was.
		if (masteryInfo.iIndex == 0)
		{
			return;
		}
		// The state display is filled from the user and this character; its iHpMax, iAttack and
		// iDeffence totals feed the "_add" labels below.
		CStateDisplay cStateDisplay = new CStateDisplay();
		cStateDisplay.SetUserInfo(CSingleton<CClient>.Instance.pUser.pUserInfo);
		cStateDisplay.SetState(pHaveCharacter);
		stMasteryState masteryState = cAdvanceControl.GetMasteryState(pHaveCharacter.btMastery, pHaveCharacter.btMasterRank, sCharacterInfo.eUIType);
		this.EditUILabelText("cha_mastery_playAtt", this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState.iCalcAttack.ToString())
		}));
		this.EditUILabelText("cha_mastery_playDef", this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState.iCalcDeffence.ToString())
		}));
		this.EditUILabelText("cha_mastery_playHP", this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState.iCalcHp.ToString())
		}));
		// With a master rank above zero, the grade label shows the localized mastery name followed
		// by " +" and the rank; rank 2 gives "name +2". With rank 0 the mastery code itself goes
		// to the label.
		if (masteryInfo.btMasterRank > 0)
		{
			this.EditUILabelText("cha_mastery_playgrade", this.SbString(new object[]
			{
				cLanguageControl.GetText(masteryInfo.iCodeMastery),
				" +",
				masteryInfo.btMasterRank
			}));
		}
		else
		{
			this.EditUILabelText("cha_mastery_playgrade", masteryInfo.iCodeMastery);
		}
		// Colour comes from the mastery tier alone, so names at different ranks of the same tier
		// share one colour.
		this.SetColor("cha_mastery_playgrade", cAdvanceControl.GetMasteryColor(masteryInfo.btMastery), false);
		if (masteryInfo.btMasterRank > 0)
		{
			this.EditUILabelText("txt_character_type", this.SbString(new object[]
			{
				cLanguageControl.GetText(masteryInfo.iCodeMastery),
				" +",
				masteryInfo.btMasterRank
			}));
		}
		else
		{
			this.EditUILabelText("txt_character_type", masteryInfo.iCodeMastery);
		}
		this.SetColor("txt_character_type", cAdvanceControl.GetMasteryColor(masteryInfo.btMastery), false);
		this.EditUILabelText("txt_power_value", this.InsertComma(pHaveCharacter.iCalcPower.ToString()));
		this.EditUILabelText("txt_character_Lv", this.SbString(new object[]
		{
			"Lv.",
			pHaveCharacter.sLevel
		}));
		// The next step is looked up by index + 1. An iIndex of 0 on the result means there is no
		// further step, and the panel then shows its max state.
		stMastery masteryInfo2 = cAdvanceControl.GetMasteryInfo(masteryInfo.iIndex + 1);
		this.EditButtonLinkScript("Btt_mastery_up", this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_mastery_up", "EH_btn_mastery_effect", UIButtonMessage.Trigger.OnClick);
		// The character is stored on the button so that EH_btn_mastery_effect can read it back
		// from the clicked object.
		this.SetUIData("Btt_mastery_up", pHaveCharacter, UIButtonMessage.Trigger.OnClick);
		// The button starts disabled and the level lock starts hidden on every redraw. Only the
		// checks in the else branch turn them back on, so nothing is left over from an earlier
		// character.
		this.SetUIButtonEnabled("Btt_mastery_up", false, false);
		this.ActiveUI("image_mastery_need_lock", false, false);
		this.ActiveUI("txt_mastery_need_lock_num", false, false);
		this.EditUILabelText("cha_mastery_playHP_add", this.InsertComma(cStateDisplay.iHpMax.ToString()));
		this.EditUILabelText("cha_mastery_playAtt_add", this.InsertComma(cStateDisplay.iAttack.ToString()));
		this.EditUILabelText("cha_mastery_playDef_add", this.InsertComma(cStateDisplay.iDeffence.ToString()));
		if (masteryInfo2.iIndex == 0)
		{
			// At the last step the resource group is hidden and the max marker is shown, so no
			// cost slots are drawn.
			this.ActiveUI("UI_mastery_resource", false, false);
			this.ActiveUI("mastery_max_set", true, false);
		}
		else
		{
			this.ActiveUI("UI_mastery_resource", true, false);
			this.ActiveUI("mastery_max_set", false, false);
			// Each slot call returns true when its cost is met or when the slot is unused, so
			// empty slots never block the upgrade.
			bool bSlot1Met = this.disp_mastery_slot(masteryInfo2.iItemIndex1, masteryInfo2.iItemCount1, 1, string.Empty);
			bool bSlot2Met = this.disp_mastery_slot(masteryInfo2.iItemIndex2, masteryInfo2.iItemCount2, 2, string.Empty);
			bool bSlot3Met = this.disp_mastery_slot(masteryInfo2.iItemIndex3, masteryInfo2.iItemCount3, 3, string.Empty);
			bool bSlot4Met = this.disp_mastery_slot(masteryInfo2.iItemIndex4, masteryInfo2.iItemCount4, 4, string.Empty);
			bool bSlot5Met = this.disp_mastery_slot(masteryInfo2.iItemIndex5, masteryInfo2.iItemCount5, 5, string.Empty);
			// Every slot must pass and the character's level must reach sLimitLevel. A limit of 0
			// always passes. Gold is not part of this check; the click handler checks it.
			if (bSlot1Met && bSlot2Met && bSlot3Met && bSlot4Met && bSlot5Met && masteryInfo2.sLimitLevel <= pHaveCharacter.sLevel)
			{
				this.SetUIButtonEnabled("Btt_mastery_up", true, false);
			}
			// The level lock appears only for a positive limit above the current level. For
			// example, limit 30 at level 25 shows "Lv.30".
			if (masteryInfo2.sLimitLevel > 0 && masteryInfo2.sLimitLevel > pHaveCharacter.sLevel)
			{
				this.ActiveUI("image_mastery_need_lock", true, false);
				this.ActiveUI("txt_mastery_need_lock_num", true, false);
				this.EditUILabelText("txt_mastery_need_lock_num", this.SbString(new object[]
				{
					"Lv.",
					masteryInfo2.sLimitLevel
				}));
			}
		}
		// This runs in both branches, so the gold label always shows the next step's iGold. It
		// turns red while the user's gold is below that cost.
		this.EditUILabelText("txt_mastery_need_gold_num", this.InsertComma(masteryInfo2.iGold.ToString()));
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < masteryInfo2.iGold)
		{
			this.SetColor("txt_mastery_need_gold_num", Color.red, false);
		}
		else
		{
			this.RevertOriginalColor("txt_mastery_need_gold_num", false);
		}
	}

	/// <summary>
	/// Same slot logic as disp_mastery_slot, but it reads the icon and grade from part info instead
	/// of material info. It returns true when the slot is unused or the user holds at least
	/// iItemCount of the item.
	/// </summary>
	private bool disp_part_slot(int iItemIndex, int iItemCount, int iIndex, string strIndex = "")
	{
		bool result = false;
		// A slot is drawn only when both the item index and the required count are positive;
		// otherwise it is hidden and counts as met.
		if (iItemIndex > 0 && iItemCount > 0)
		{
			// Control names are built from a prefix, then iIndex, then strIndex. The "_add" names
			// put "_add" between iIndex and strIndex.
			this.ActiveUI(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), true, false);
			CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
			stPartInfo partInfo = cItemControl.GetPartInfo(iItemIndex);
			this.EditUISprite(this.SbString(new object[]
			{
				"mastery_resource0",
				iIndex,
				strIndex
			}), partInfo.strIcon);
			this.SetColor(this.SbString(new object[]
			{
				"mastery_resource_rarity0",
				iIndex,
				strIndex
			}), cAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
			this.SetUIData(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), partInfo.iIndex, UIButtonMessage.Trigger.OnClick);
			this.EditButtonLinkScript(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), this, UIButtonMessage.Trigger.OnClick);
			this.EditButtonLinkFunction(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), "EH_btn_GoItemStage", UIButtonMessage.Trigger.OnClick);
			// The label shows owned over required, each with commas inserted, for example
			// "1,200/500".
			int itemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(iItemIndex);
			this.EditUILabelText(this.SbString(new object[]
			{
				"mastery_resource_num0",
				iIndex,
				strIndex
			}), this.SbString(new object[]
			{
				this.InsertComma(itemCount.ToString()),
				"/",
				this.InsertComma(iItemCount.ToString())
			}));
			// When enough is owned, the add marker is hidden, the icon is fully opaque and the
			// count reverts to its original colour. Otherwise the marker shows, the icon drops to
			// 0.3 alpha and the count turns red.
			if (itemCount >= iItemCount)
			{
				this.ActiveUI(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					"_add",
					strIndex
				}), false, false);
				this.SetAlpha(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					strIndex
				}), 1f, false);
				this.RevertOriginalColor(this.SbString(new object[]
				{
					"mastery_resource_num0",
					iIndex,
					strIndex
				}), false);
				result = true;
			}
			else
			{
				this.ActiveUI(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					"_add",
					strIndex
				}), true, false);
				this.SetAlpha(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					strIndex
				}), 0.3f, false);
				this.SetColor(this.SbString(new object[]
				{
					"mastery_resource_num0",
					iIndex,
					strIndex
				}), Color.red, false);
			}
		}
		else
		{
			result = true;
			this.ActiveUI(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), false, false);
		}
		return result;
	}

	/// <summary>
	/// Draws one numbered mastery cost slot from material info. It returns true when the slot is
	/// unused or the user owns at least iItemCount of the item. Clicking the slot calls
	/// EH_btn_GoItemStage with the material's index.
	/// </summary>
	private bool disp_mastery_slot(int iItemIndex, int iItemCount, int iIndex, string strIndex = "")
	{
		bool result = false;
		// A non-positive index or count hides the slot and returns true, so the caller's all-slots
		// check treats it as satisfied.
		if (iItemIndex > 0 && iItemCount > 0)
		{
			this.ActiveUI(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), true, false);
			CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
			stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(iItemIndex);
			this.EditUISprite(this.SbString(new object[]
			{
				"mastery_resource0",
				iIndex,
				strIndex
			}), materialInfo.strIcon);
			this.SetColor(this.SbString(new object[]
			{
				"mastery_resource_rarity0",
				iIndex,
				strIndex
			}), cAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
			// The material index is stored on the slot button as its click data for
			// EH_btn_GoItemStage.
			this.SetUIData(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), materialInfo.iIndex, UIButtonMessage.Trigger.OnClick);
			this.EditButtonLinkScript(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), this, UIButtonMessage.Trigger.OnClick);
			this.EditButtonLinkFunction(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), "EH_btn_GoItemStage", UIButtonMessage.Trigger.OnClick);
			int itemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(iItemIndex);
			this.EditUILabelText(this.SbString(new object[]
			{
				"mastery_resource_num0",
				iIndex,
				strIndex
			}), this.SbString(new object[]
			{
				this.InsertComma(itemCount.ToString()),
				"/",
				this.InsertComma(iItemCount.ToString())
			}));
			// Count met: the add marker is hidden, alpha is 1 and the colour reverts. Count short:
			// the marker shows, alpha is 0.3 and the count turns red. Only the met branch sets
			// result to true.
			if (itemCount >= iItemCount)
			{
				this.ActiveUI(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					"_add",
					strIndex
				}), false, false);
				this.SetAlpha(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					strIndex
				}), 1f, false);
				this.RevertOriginalColor(this.SbString(new object[]
				{
					"mastery_resource_num0",
					iIndex,
					strIndex
				}), false);
				result = true;
			}
			else
			{
				this.ActiveUI(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					"_add",
					strIndex
				}), true, false);
				this.SetAlpha(this.SbString(new object[]
				{
					"mastery_resource0",
					iIndex,
					strIndex
				}), 0.3f, false);
				this.SetColor(this.SbString(new object[]
				{
					"mastery_resource_num0",
					iIndex,
					strIndex
				}), Color.red, false);
			}
		}
		else
		{
			result = true;
			this.ActiveUI(this.SbString(new object[]
			{
				"Btt_mastery_resource_Slot0",
				iIndex,
				strIndex
			}), false, false);
		}
		return result;
	}

	/// <summary>
	/// Click handler for the mastery button. It re-checks that a next step exists and that gold
	/// covers it, then shows a before/after effect. The real upgrade runs in EH_btn_mastery_up once
	/// the panel's tween time has passed.
	/// </summary>
	private void EH_btn_mastery_effect(object data)
	{
		// The clicked object's name is the key for the character stored by disp_upgrade_mastery;
		// with no stored data the click is ignored.
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		CCharacter cCharacter = (CCharacter)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		stMastery masteryInfo = cAdvanceControl.GetMasteryInfo(cCharacter.btMastery, cCharacter.btMasterRank);
		stMastery masteryNext = cAdvanceControl.GetMasteryNext(cCharacter.btMastery, cCharacter.btMasterRank);
		if (masteryNext.iIndex == 0)
		{
			return;
		}
		// Not enough gold opens the gold popup and stops before any effect plays. Items are not
		// re-checked here; the button is only enabled when they are met.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < masteryNext.iGold)
		{
			this.OpenNeedGoldPopup();
			return;
		}
		// The effect prefab is created only when no clone is already present; EH_btn_mastery_up
		// removes it again.
		if (base.GetUI("mastery_up_set(Clone)") == null)
		{
			GameObject original = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/FX/mastery_up_set"));
			this.AddDynamicUI(original.transform, "Anchor", string.Empty);
		}
		this.EditUISprite("mastery_up_item_image", cCharacter.sCharacterInfo.strIcon);
		this.EditUISprite("mastery_up02_item_image", cCharacter.sCharacterInfo.strIcon);
		this.EditUILabelText("mastery_up_item_txt_lv", this.SbString(new object[]
		{
			"Lv.",
			cCharacter.sLevel
		}));
		this.EditUILabelText("mastery_up02_item_txt_lv", this.SbString(new object[]
		{
			"Lv.",
			cCharacter.sLevel
		}));
		// Stars 1 through 7 are toggled; star b is on when the grade is at least b, so grade 3
		// lights stars 1, 2 and 3 on both the before and after cards.
		for (byte b = 1; b < 8; b += 1)
		{
			this.ActiveUI(this.SbString(new object[]
			{
				"mastery_up_item_star",
				b
			}), cCharacter.btGrade >= b, false);
			this.ActiveUI(this.SbString(new object[]
			{
				"mastery_up02_item_star",
				b
			}), cCharacter.btGrade >= b, false);
		}
		this.SetColor("mastery_up_rarity_line", cAdvanceControl.GetMasteryColor(cCharacter.btMastery), false);
		// The after card is coloured by the next step's mastery tier, while the before card uses
		// the character's current tier.
		this.SetColor("mastery_up02_rarity_line", cAdvanceControl.GetMasteryColor(masteryNext.btMastery), false);
		// The "+rank" text shows only for ranks above zero, on each card separately.
		if (cCharacter.btMasterRank > 0)
		{
			this.ActiveUI("mastery_up_item_txt_rarity", true, false);
			this.EditUILabelText("mastery_up_item_txt_rarity", this.SbString(new object[]
			{
				"+",
				cCharacter.btMasterRank
			}));
			this.SetColor("mastery_up_item_txt_rarity", cAdvanceControl.GetMasteryColor(cCharacter.btMastery), false);
		}
		else
		{
			this.ActiveUI("mastery_up_item_txt_rarity", false, false);
		}
		if (masteryNext.btMasterRank > 0)
		{
			this.ActiveUI("mastery_up02_item_txt_rarity", true, false);
			this.EditUILabelText("mastery_up02_item_txt_rarity", this.SbString(new object[]
			{
				"+",
				masteryNext.btMasterRank
			}));
			this.SetColor("mastery_up02_item_txt_rarity", cAdvanceControl.GetMasteryColor(masteryNext.btMastery), false);
		}
		else
		{
			this.ActiveUI("mastery_up02_item_txt_rarity", false, false);
		}
		// Cancelling first means repeated clicks during the effect leave only one pending upgrade
		// call instead of several.
		base.CancelInvoke("EH_btn_mastery_up");
		// The upgrade is delayed by the tween time of the effect panel, so the effect plays before
		// the character changes.
		base.Invoke("EH_btn_mastery_up", this.GetTweenTime("mastery_up_Panel"));
	}

	/// <summary>
	/// Performs the mastery upgrade for the character named by iCharacter rather than the clicked
	/// button's data. It removes the effect, spends the next step's five items and gold, and fills
	/// a result popup with old and new bonuses. It then applies the new mastery and rank, saves,
	/// and redraws the panel.
	/// </summary>
	private void EH_btn_mastery_up()
	{
		base.RemoveDynamicUI("mastery_up_set(Clone)", true);
		CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		stMastery masteryInfo = cAdvanceControl.GetMasteryInfo(character.btMastery, character.btMasterRank);
		stMastery masteryNext = cAdvanceControl.GetMasteryNext(character.btMastery, character.btMasterRank);
		// The next step is looked up again, because the delay gives time for the state to change;
		// with none, nothing is spent.
		if (masteryNext.iIndex == 0)
		{
			return;
		}
		// A center system message shows only when the upgrade moves into a new mastery tier and
		// that tier is 3 or higher.
		if (masteryInfo.btMastery != masteryNext.btMastery && 3 <= masteryNext.btMastery)
		{
			CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguageControl.GetText(20001609));
		}
		stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(character.iCharacterIndex);
		// Both old and new bonuses are computed from explicit mastery and rank values, so they
		// stay correct even though the character is changed later.
		stMasteryState masteryState = cAdvanceControl.GetMasteryState(character.btMastery, character.btMasterRank, characterInfo.eUIType);
		stMasteryState masteryState2 = cAdvanceControl.GetMasteryState(masteryNext.btMastery, masteryNext.btMasterRank, characterInfo.eUIType);
		// All five item costs and the gold are spent locally. Then the gold spent is reported to
		// the quest system.
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(masteryNext.iItemIndex1, masteryNext.iItemCount1);
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(masteryNext.iItemIndex2, masteryNext.iItemCount2);
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(masteryNext.iItemIndex3, masteryNext.iItemCount3);
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(masteryNext.iItemIndex4, masteryNext.iItemCount4);
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(masteryNext.iItemIndex5, masteryNext.iItemCount5);
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= masteryNext.iGold;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, masteryNext.iGold, 0, 0, 0, 0, 0, 0, 0, 0, false);
		string strTag = "_mastery";
		// The popup is created once and tagged "_mastery". Every later control name here has that
		// tag appended so it finds this popup's controls.
		if (base.GetUI("popup_mastery_upgrade_result_Panel(Clone)" + strTag) == null)
		{
			GameObject pPopup = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mastery_upgrade_result_Panel"));
			this.AddDynamicUI(pPopup.transform, "Anchor", strTag);
			this.AddPopupUI(pPopup.name, CChildUI.EChildID.none);
		}
		// The close button and the result button both call RemovePopupUI.
		this.EditButtonLinkScript(this.SbString(new object[]
		{
			"Btt_close",
			strTag
		}), this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction(this.SbString(new object[]
		{
			"Btt_close",
			strTag
		}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript(this.SbString(new object[]
		{
			"Btt_mastery_upgrade_result",
			strTag
		}), this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction(this.SbString(new object[]
		{
			"Btt_mastery_upgrade_result",
			strTag
		}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUISprite(this.SbString(new object[]
		{
			"cha01_item_image",
			strTag
		}), characterInfo.strIcon);
		this.EditUISprite(this.SbString(new object[]
		{
			"cha02_item_image",
			strTag
		}), characterInfo.strIcon);
		// The before name is derived from the next step. Next rank 3 shows "+2". Next rank 0 in a
		// tier above 2 shows "+5". Every other case shows the plain name code.
		if (masteryNext.btMasterRank - 1 > 0)
		{
			this.EditUILabelText(this.SbString(new object[]
			{
				"cha01_change_name",
				strTag
			}), this.SbString(new object[]
			{
				cLanguageControl.GetText(characterInfo.iCodeName),
				" +",
				masteryNext.btMasterRank - 1
			}));
		}
		else if (masteryNext.btMastery > 2 && masteryNext.btMasterRank == 0)
		{
			this.EditUILabelText(this.SbString(new object[]
			{
				"cha01_change_name",
				strTag
			}), this.SbString(new object[]
			{
				cLanguageControl.GetText(characterInfo.iCodeName),
				" +",
				5
			}));
		}
		else
		{
			this.EditUILabelText(this.SbString(new object[]
			{
				"cha01_change_name",
				strTag
			}), characterInfo.iCodeName);
		}
		// At next rank 0 the before name takes the colour of the tier below the next one;
		// otherwise it uses the next tier's colour.
		if (masteryNext.btMasterRank == 0)
		{
			this.SetColor(this.SbString(new object[]
			{
				"cha01_change_name",
				strTag
			}), cAdvanceControl.GetMasteryColor((byte)(masteryNext.btMastery - 1)), false);
		}
		else
		{
			this.SetColor(this.SbString(new object[]
			{
				"cha01_change_name",
				strTag
			}), cAdvanceControl.GetMasteryColor(masteryNext.btMastery), false);
		}
		if (masteryNext.btMasterRank > 0)
		{
			this.EditUILabelText(this.SbString(new object[]
			{
				"cha02_change_name",
				strTag
			}), this.SbString(new object[]
			{
				cLanguageControl.GetText(characterInfo.iCodeName),
				" +",
				masteryNext.btMasterRank
			}));
		}
		else
		{
			this.EditUILabelText(this.SbString(new object[]
			{
				"cha02_change_name",
				strTag
			}), characterInfo.iCodeName);
		}
		this.SetColor(this.SbString(new object[]
		{
			"cha02_change_name",
			strTag
		}), cAdvanceControl.GetMasteryColor(masteryNext.btMastery), false);
		CPlayerInfo mainPlayer = character.GetMainPlayer();
		// The before card's bonuses come from masteryState, which was computed for the character's
		// current mastery and rank.
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha01_change_offense",
			strTag
		}), this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState.iCalcAttack.ToString())
		}));
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha01_change_defence",
			strTag
		}), this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState.iCalcDeffence.ToString())
		}));
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha01_change_HP",
			strTag
		}), this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState.iCalcHp.ToString())
		}));
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha01_item_txt_lv",
			strTag
		}), this.SbString(new object[]
		{
			"Lv.",
			character.sLevel
		}));
		this.SetColor(this.SbString(new object[]
		{
			"cha01_rarity_line",
			strTag
		}), cAdvanceControl.GetMasteryColor(character.btMastery), false);
		this.SetColor(this.SbString(new object[]
		{
			"cha02_rarity_line",
			strTag
		}), cAdvanceControl.GetMasteryColor(masteryNext.btMastery), false);
		// Both cards use the character's own grade, since a mastery upgrade does not change
		// btGrade.
		for (byte b = 1; b < 8; b += 1)
		{
			this.ActiveUI(this.SbString(new object[]
			{
				"cha01_item_star",
				b,
				strTag
			}), character.btGrade >= b, false);
			this.ActiveUI(this.SbString(new object[]
			{
				"cha02_item_star",
				b,
				strTag
			}), character.btGrade >= b, false);
		}
		// The new mastery and rank are written only after every before-card label is filled.
		// ResetStatsPoint is then called on the updated character.
		character.btMastery = masteryNext.btMastery;
		character.btMasterRank = masteryNext.btMasterRank;
		character.ResetStatsPoint();
		mainPlayer = character.GetMainPlayer();
		// The after card's bonuses come from masteryState2, which was computed for the next step.
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha02_change_offense",
			strTag
		}), this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState2.iCalcAttack.ToString())
		}));
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha02_change_defence",
			strTag
		}), this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState2.iCalcDeffence.ToString())
		}));
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha02_change_HP",
			strTag
		}), this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(masteryState2.iCalcHp.ToString())
		}));
		this.EditUILabelText(this.SbString(new object[]
		{
			"cha02_item_txt_lv",
			strTag
		}), this.SbString(new object[]
		{
			"Lv.",
			character.sLevel
		}));
		this.ActiveUI(this.SbString(new object[]
		{
			"txt_add_artifact",
			strTag
		}), false, false);
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		cSoundControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		// The save happens after items, gold and mastery have all changed. The redraw that follows
		// reads the updated character, so the panel moves on to the following step or the max
		// state.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		this.disp_upgrade_mastery(characterInfo, character);
		base.StartCoroutine(this.InitScrollCharSlot(0f));
		// The analytics event carries the new step's index as its label.
		CSingleton<CClient>.Instance.TrackEvent("Level", "Mastery", masteryNext.iIndex.ToString(), string.Empty, 1L);
	}

	/// <summary>
	/// Fills the star-rank panel: grade bonus values, totals, stars, and either the max state with
	/// a potential button or the next rank's part and material slots. It also fills the progress
	/// bar and the step buttons that adjust m_iGradeUpCount.
	/// </summary>
	private void disp_upgrade_rank(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stPartInfo partInfo = cItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);
		stRank rankInfo = cAdvanceControl.GetRankInfo(pHaveCharacter.btGrade);
		CStateDisplay cStateDisplay = new CStateDisplay();
		cStateDisplay.SetUserInfo(CSingleton<CClient>.Instance.pUser.pUserInfo);
		cStateDisplay.SetState(pHaveCharacter);
		// Each fraction is multiplied by 10000 and floored; 0.0125 becomes 125.
		this.EditUILabelText("cha_star_rank_playHP_per_num", this.InsertComma(Mathf.FloorToInt(cStateDisplay.fGradeIncHp * 10000f).ToString()));
		this.EditUILabelText("cha_star_rank_playAtt_per_num", this.InsertComma(Mathf.FloorToInt(cStateDisplay.fGradeIncAttack * 10000f).ToString()));
		this.EditUILabelText("cha_star_rank_playDef_per_num", this.InsertComma(Mathf.FloorToInt(cStateDisplay.fGradeIncDeffenc * 10000f).ToString()));
		this.EditUILabelText("cha_star_rank_playHP_num", this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(cStateDisplay.iGradePlusHp.ToString())
		}));
		this.EditUILabelText("cha_star_rank_playAtt_num", this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(cStateDisplay.iGradePlusAttack.ToString())
		}));
		this.EditUILabelText("cha_star_rank_playDef_num", this.SbString(new object[]
		{
			"+ ",
			this.InsertComma(cStateDisplay.iGradePlusDeffence.ToString())
		}));
		this.EditUILabelText("cha_rank_playHP_add", this.InsertComma(cStateDisplay.iHpMax.ToString()));
		this.EditUILabelText("cha_rank_playAtt_add", this.InsertComma(cStateDisplay.iAttack.ToString()));
		this.EditUILabelText("cha_rank_playDef_add", this.InsertComma(cStateDisplay.iDeffence.ToString()));
		this.EditUILabelText("txt_power_value", this.InsertComma(pHaveCharacter.iCalcPower.ToString()));
		this.EditUILabelText("txt_character_Lv", this.SbString(new object[]
		{
			"Lv.",
			pHaveCharacter.sLevel
		}));
		// Stars 1 through 7 follow the rank entry's grade; grade 5 lights stars 1 to 5.
		for (byte b = 1; b < 8; b += 1)
		{
			this.ActiveUI(this.SbString(new object[]
			{
				"cha_rank_stars0",
				b
			}), rankInfo.btGrade >= b, false);
		}
		this.EditButtonLinkScript("Btt_star_all_rank_up", this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_star_all_rank_up", "Popup_special_part_swap", UIButtonMessage.Trigger.OnClick);
		// The next rank is the entry for grade + 1. A returned btGrade of 0 means none exists, and
		// the panel then shows its max state.
		stRank rankInfo2 = cAdvanceControl.GetRankInfo((byte)(pHaveCharacter.btGrade + 1));
		stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(rankInfo2.iMaterial);
		if (rankInfo2.btGrade == 0)
		{
			this.ActiveUI("UI_star_rank_up_group", false, false);
			this.ActiveUI("rank_up_max_set", true, false);
			this.EditButtonLinkScript("Btt_star_potential_up", this, UIButtonMessage.Trigger.OnClick);
			this.EditButtonLinkFunction("Btt_star_potential_up", "EH_btn_popup_potential", UIButtonMessage.Trigger.OnClick);
		}
		else
		{
			this.ActiveUI("UI_star_rank_up_group", true, false);
			this.ActiveUI("rank_up_max_set", false, false);
			// The part slot compares the owned count with iPartCountPart, while whether the slot
			// is drawn depends on iPartCount. The same pattern holds for the material slot.
			if (rankInfo2.iPartCount > 0)
			{
				this.ActiveUI("star_rank_up_Slot01", true, false);
				this.EditUISprite("star_rank_up_01", partInfo.strIcon);
				int itemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(partInfo.iIndex);
				this.EditUILabelText("star_rank_up_num01", this.SbString(new object[]
				{
					this.InsertComma(itemCount.ToString()),
					"/0"
				}));
				this.SetColor("star_rank_up_rarity01", cAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
				if (itemCount >= rankInfo2.iPartCountPart)
				{
					this.ActiveUI("star_rank_up_01_add", false, false);
					this.SetAlpha("star_rank_up_01", 1f, false);
					this.RevertOriginalColor("star_rank_up_num01", false);
				}
				else
				{
					this.ActiveUI("star_rank_up_01_add", true, false);
					this.SetAlpha("star_rank_up_01", 0.3f, false);
					this.SetColor("star_rank_up_num01", Color.red, false);
				}
			}
			else
			{
				this.ActiveUI("star_rank_up_Slot01", true, false);
			}
			// The part index is stored on slot 1 whether or not the part branch ran.
			this.SetUIData("star_rank_up_Slot01", partInfo.iIndex, UIButtonMessage.Trigger.OnClick);
			if (rankInfo2.iMaterialCount > 0)
			{
				this.ActiveUI("star_rank_up_Slot02", true, false);
				this.EditUISprite("star_rank_up_02", materialInfo.strIcon);
				int itemCount2 = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(materialInfo.iIndex);
				this.EditUILabelText("star_rank_up_num02", this.SbString(new object[]
				{
					this.InsertComma(itemCount2.ToString()),
					"/0"
				}));
				this.SetColor("star_rank_up_rarity02", cAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
				if (itemCount2 >= rankInfo2.iMaterialCountPart)
				{
					this.ActiveUI("star_rank_up_02_add", false, false);
					this.SetAlpha("star_rank_up_02", 1f, false);
					this.RevertOriginalColor("star_rank_up_num02", false);
				}
				else
				{
					this.ActiveUI("star_rank_up_02_add", true, false);
					this.SetAlpha("star_rank_up_02", 0.3f, false);
					this.SetColor("star_rank_up_num02", Color.red, false);
				}
				this.SetUIData("star_rank_up_Slot02", materialInfo.iIndex, UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				this.ActiveUI("star_rank_up_Slot02", false, false);
			}
			// The gold label is set to "0" in white for every rank.
			this.EditUILabelText("txt_star_rank_up_need_gold_num", "0");
			this.SetColor("txt_star_rank_up_need_gold_num", Color.white, false);
			this.EditButtonLinkScript("Btt_star_rank_up", this, UIButtonMessage.Trigger.OnClick);
			this.EditButtonLinkFunction("Btt_star_rank_up", "EH_btn_rank_effect", UIButtonMessage.Trigger.OnClick);
			this.SetUIData("Btt_star_rank_up", pHaveCharacter, UIButtonMessage.Trigger.OnClick);
			// The rank-up button starts disabled; nothing in this method enables it.
			this.SetUIButtonEnabled("Btt_star_rank_up", false, false);
			// Progress is btGradePart tenths: 4 gives a fill of 0.4 on both bars and the label
			// "40/100".
			float fGradeProgress = (float)pHaveCharacter.btGradePart * 0.1f;
			this.EditUISpriteFillAmount("uisprite_star_rank_up_exp_bar", fGradeProgress);
			this.EditUISpriteFillAmount("uisprite_star_rank_up_exp_bar02", fGradeProgress);
			this.EditUILabelText("uisprite_star_rank_up_exp_count", this.SbString(new object[]
			{
				pHaveCharacter.btGradePart * 10,
				"/100"
			}));
			this.EditUILabelText("popup_change_star_rank_up_txt_num", "+0%");
			this.EditButtonLinkScript("Btt_change_star_rank_up_min", this, UIButtonMessage.Trigger.OnPress);
			this.EditButtonLinkFunction("Btt_change_star_rank_up_min", "EH_btn_grade_up_min", UIButtonMessage.Trigger.OnPress);
			// The next rank entry is stored on each step button so that the press handlers can
			// pass it to grade_up_display.
			this.SetUIData("Btt_change_star_rank_up_min", rankInfo2, UIButtonMessage.Trigger.OnPress);
			this.EditButtonLinkScript("Btt_change_star_rank_up_plus", this, UIButtonMessage.Trigger.OnPress);
			this.EditButtonLinkFunction("Btt_change_star_rank_up_plus", "EH_btn_grade_up_plus", UIButtonMessage.Trigger.OnPress);
			this.SetUIData("Btt_change_star_rank_up_plus", rankInfo2, UIButtonMessage.Trigger.OnPress);
			this.EditButtonLinkScript("Btt_change_star_rank_up_max", this, UIButtonMessage.Trigger.OnPress);
			this.EditButtonLinkFunction("Btt_change_star_rank_up_max", "EH_btn_grade_up_max", UIButtonMessage.Trigger.OnPress);
			this.SetUIData("Btt_change_star_rank_up_max", rankInfo2, UIButtonMessage.Trigger.OnPress);
			// Min and plus also get a release handler, EH_btn_grade_up_release; max has only a
			// press handler.
			this.EditButtonLinkScript("Btt_change_star_rank_up_min", this, UIButtonMessage.Trigger.OnRelease);
			this.EditButtonLinkFunction("Btt_change_star_rank_up_min", "EH_btn_grade_up_release", UIButtonMessage.Trigger.OnRelease);
			this.EditButtonLinkScript("Btt_change_star_rank_up_plus", this, UIButtonMessage.Trigger.OnRelease);
			this.EditButtonLinkFunction("Btt_change_star_rank_up_plus", "EH_btn_grade_up_release", UIButtonMessage.Trigger.OnRelease);
		}
	}

	/// <summary>
	/// Press handler that lowers m_iGradeUpCount by one. At zero or below it is clamped to 0 and
	/// redrawn without the button sound.
	/// </summary>
	private void EH_btn_grade_up_min(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}
		stRank sRank = (stRank)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		// Clamping here keeps the count from going negative when the button is pressed at 0.
		if (this.m_iGradeUpCount <= 0)
		{
			this.m_iGradeUpCount = 0;
			this.grade_up_display(sRank);
			return;
		}
		this.m_iGradeUpCount--;
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		cSoundControl.Play("fx_ui_button");
		this.grade_up_display(sRank);
	}

	/// <summary>
	/// Press handler that raises m_iGradeUpCount by one, up to the point where it plus the
	/// character's btGradePart reaches 10.
	/// </summary>
	private void EH_btn_grade_up_plus(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}
		stRank sRank = (stRank)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
		// The cap keeps count + btGradePart at no more than 10: with btGradePart 7 the count is
		// held at 3. A press at the cap redraws without the sound.
		if (10 <= this.m_iGradeUpCount + (int)character.btGradePart)
		{
			this.m_iGradeUpCount = 10 - (int)character.btGradePart;
			this.grade_up_display(sRank);
			return;
		}
		this.m_iGradeUpCount++;
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		cSoundControl.Play("fx_ui_button");
		this.grade_up_display(sRank);
	}
}
