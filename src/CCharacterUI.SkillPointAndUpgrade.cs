/*
 * Runs the character screen's skill economy: the countdown to the next refilled skill point,
 * buying skill points with cash, raising a skill's power with gold and a point, and raising its
 * grade with gold and materials. Button handlers read values stored on the clicked button through
 * GetUIData and GetUIData2. They check and change the shared CUserInfo, then call SetMainUI and
 * SaveFile. The countdown is measured from lSkillPointDateKey, a yyyyMMddHHmmss number that a
 * point purchase, and some power upgrades, rewrite from server time. Buying points takes two
 * steps: EH_btn_skill_point_check builds a confirm popup, and its OK button carries the shop item
 * into EH_btn_skill_point_ok.
 */
using UnityEngine;
using System;

public partial class CCharacterUI : CUI
{
	/// <summary>
	/// Refreshes the refill countdown and the point count at most once per m_fDelayTime seconds,
	/// unless bForce is set. EH_btn_skill_point_ok forces a refresh so the labels change right
	/// after a purchase.
	/// </summary>
	void UpdateSkillPointTime(bool bForce = false)
	{	
		if(m_fUpdateTime < Time.time || bForce == true ) 
		{
			// The next refresh is scheduled before the visibility check, so the throttle also
			// holds while the label is hidden.
			m_fUpdateTime = Time.time + m_fDelayTime;
			// While the countdown label is inactive, nothing is written, including the point count
			// below.
			if(GetActiveUI("txt_skill_point_time_num") == true)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				// The cap is 20 plus the rank bonus. For example, a bonus of 3 allows 23 points
				// before the label reads "(FULL)".
				int iBonusPoint = (int)pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_point);

				if( pUserInfo.iSkillPoint < 20 + iBonusPoint )
				{
					DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
					// The key is stored as a number, so its ToString must yield all 14 digits of
					// the pattern or ParseExact throws.
					DateTime LastTime = DateTime.ParseExact(pUserInfo.lSkillPointDateKey.ToString(), "yyyyMMddHHmmss", null);
					TimeSpan CheckTime = ServerTime - LastTime;

					string strRestMin;
					// The time left is 300 seconds minus the time elapsed since the key. For
					// example, 130 seconds elapsed leaves 170 seconds, and 170 / 60 ≈ 2.83 goes to
					// FloorPoint as the minutes.
					float fRemainMin = CDefine.FloorPoint((float)(((60 * 5) - CheckTime.TotalSeconds) / 60d), 0);
					strRestMin = fRemainMin.ToString();

					// The seconds come from the remainder of the same span: 170 % 60 = 50.
					string strRestSec = CDefine.FloorPoint((float)(((60 * 5) - CheckTime.TotalSeconds) % 60d), 0).ToString();
					// A one-digit value is padded, so 5 becomes "05" and the label reads like
					// "[m:05] +1".
					if(strRestSec.Length == 1)
						strRestSec = "0" + strRestSec;
					EditUILabelText("txt_skill_point_time_num", SbString("[", strRestMin, ":", strRestSec, "] +1"));
				}
				else
					EditUILabelText("txt_skill_point_time_num", "(FULL)");
				
				EditUILabelText("txt_skill_point_num", InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iSkillPoint.ToString()));
			}
			
		}
		
	}

	//스킬 충전 요청
	void EH_btn_skill_point_check(object data)
	{
		// The button's OnClick data is the shop item index. A button with no data opens nothing.
		if(GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		int iIndex = (int)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);

		CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
		CLanguageControl pLanguageControl = (CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)) as CLanguageControl;

		//구매정보
		stShopItem pBuyItem = pShopControl.GetShopItemInfo(iIndex);

		//다이아몬드 구입
		UnityEngine.Object pDiaShopResource = ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel");

		// The popup is instanced from a prefab. Unity names the copy with "(Clone)", which is why
		// AddPopupUI looks it up under that name.
		GameObject pDiaShopObj = Instantiate(pDiaShopResource) as GameObject;
		string strUIAdd = "_item";
		// AddDynamicUI attaches the popup's child names with the "_item" suffix, so every lookup
		// below builds its name with SbString(name, strUIAdd).
		AddDynamicUI(pDiaShopObj.transform, "Anchor", strUIAdd);
		AddPopupUI(SbString("popup_buy_item_Q_Panel(Clone)", strUIAdd), CChildUI.EChildID.none);

		//ok
		EditButtonLinkScript(SbString("Btt_buy_item_Q_ok", strUIAdd), this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction(SbString("Btt_buy_item_Q_ok", strUIAdd), "EH_btn_skill_point_ok", UIButtonMessage.Trigger.OnClick);
		// The item struct stored on the OK button is how EH_btn_skill_point_ok learns what is
		// being bought.
		SetUIData(SbString("Btt_buy_item_Q_ok", strUIAdd), pBuyItem, UIButtonMessage.Trigger.OnClick);
		//cancel
		EditButtonLinkScript(SbString("Btt_buy_item_Q_cancel", strUIAdd), this, UIButtonMessage.Trigger.OnClick);
		// Cancel only closes the popup and leaves the user's state unchanged.
		EditButtonLinkFunction(SbString("Btt_buy_item_Q_cancel", strUIAdd), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		//상품이름
		EditUILabelText(SbString("popup_txt_goods", strUIAdd), pBuyItem.iNameCode);
		//상품설명내용
		EditUILabelText(SbString("popup_txt_help", strUIAdd), pBuyItem.iExplainCode);
		//가진 다이아몬드	
		EditUILabelText(SbString("txt_cash_image001", strUIAdd), InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
		//현재가격
		ActiveUI(SbString("cash_group", strUIAdd), true);
		// The price shown is iPriceCash, the same field the OK handler compares and subtracts.
		EditUILabelText(SbString("cash_price", strUIAdd), InsertComma(pBuyItem.iPriceCash.ToString()));
	}
	/// <summary>
	/// Finishes the purchase. The popup is closed first, so every exit path below leaves it closed.
	/// </summary>
	void EH_btn_skill_point_ok(object data)
	{
		if(GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		stShopItem pBuyItem = (stShopItem)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);

		RemovePopupUI();

		CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;

		// An item with index 0 returns here, with nothing bought or charged.
		if(pBuyItem.iIndex == 0)
		{
			// UI 이슈로 우선 막음.
			return;
		}
		else
		{
			// The price is compared before subtracting, so this path never drives iCash negative.
			// A shortfall opens the need-cash popup instead.
			if(pBuyItem.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
			{
				OpenNeedCashPopup(0);
				return;
			}

			CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= pBuyItem.iPriceCash;
		}

		// Adds a flat 20 with no clamp to the cap, so the count can exceed 20 plus the bonus.
		// UpdateSkillPointTime then shows "(FULL)".
		CSingleton<CClient>.Instance.pUser.pUserInfo.iSkillPoint += 20;

		{
			// Restarts the refill clock at server time, in the same format that
			// UpdateSkillPointTime parses.
			DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			CSingleton<CClient>.Instance.pUser.pUserInfo.lSkillPointDateKey = 
				Int64.Parse(ServerTime.ToString("yyyyMMddHHmmss"));
		}

		// Quest progress is credited with the cash spent.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, pBuyItem.iPriceCash);

		//사운드
		CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
		pSoundControl.Play("fx_Get_item");

		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		// Saves only after cash, points and the new key have all changed, so the file holds them
		// together.
		CSingleton<CFileControl>.Instance.SaveFile();

		// The forced refresh skips the throttle, so the new count and countdown appear at once.
		UpdateSkillPointTime(true);

		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", pBuyItem.iItemIndex.ToString());
	}

	//스킬 업그레이드
	void EH_btn_UpgradeSkill(object data)
	{
		// The upgrade needs both values on the button: data holds the character index and data2
		// the skill index.
		if(GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if(GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		int iCharacterIndex = (int)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);
		int iSkillIndex = (int)GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnClick);

		CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
		stCharacterInfo pCharacter = pCharacterControl.GetCharacterInfo(iCharacter);

		CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
		stSkillInfo pSkill = pSkillControl.GetSkillInfo(iSkillIndex);
		// The slot position picks the "Levelup0N" and "txt_skill_lv0N" widgets, where N is the
		// slot plus 1.
		int iSlotPos = pCharacterControl.GetCharacterSkillSlot(iCharacterIndex, iSkillIndex);

		CCharacter pMyCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		CCharacter.cSkillInfo pMySkill = pMyCharacter.GetSkill(iSkillIndex);

		// The checks run in order: power below 100, power below the character's level, at least
		// one point, and enough gold. A failure shows a 2-second centered message or the gold
		// popup and changes nothing.
		if(pMySkill.iSkillPower >= 100)
		{
			CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL)
				as CSystemMessageControl;
			CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)
				as CLanguageControl;
			
			pMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000890));
			
			return;
		}
		else if(pMyCharacter.sLevel <= pMySkill.iSkillPower )
		{
			CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL)
				as CSystemMessageControl;
			CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)
				as CLanguageControl;
			
			pMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000097));
			
			return;
		}
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		if(pUserInfo.iSkillPoint <= 0)
		{
			CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL)
				as CSystemMessageControl;
			CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)
				as CLanguageControl;
			
			pMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000098));
			
			return;
		}

		// The price is looked up from the current power, so it is the cost of going from power to
		// power + 1.
		int iBasePrice = pSkillControl.GetSkillPrice(iCharacter, pMySkill.iIndex, pMySkill.iSkillPower);

		if( pUserInfo.iGold < iBasePrice )
		{
			OpenNeedGoldPopup();
			return;
		}


		//스킬업
		pMyCharacter.SetSkillPower(pMySkill.iIndex, (pMySkill.iSkillPower + 1));
		// Gold is deducted only after every check has passed.
		pUserInfo.iGold -= iBasePrice;
		

		pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, iBasePrice);

		{
			int iBonusPoint = (int)pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_point);
			// The refill clock restarts only when points sit exactly at the cap before spending.
			// For example, with a cap of 23 and 23 points, the key is set to now and then the
			// count drops to 22, so the countdown starts from a full 300 seconds. Below the cap,
			// the running clock is kept.
			if( (20 + iBonusPoint == pUserInfo.iSkillPoint) && (pUserInfo.iSkillPoint - 1 < 20 + iBonusPoint) ) 
			{
				DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
				pUserInfo.lSkillPointDateKey = Int64.Parse(ServerTime.ToString("yyyyMMddHHmmss"));
			}
		}
		// The decrement comes after the cap check, because that check needs the count from before
		// spending.
		pUserInfo.iSkillPoint -= 1;
		
		// Removing and then reactivating the slot's effect restarts it. For example, slot 0 uses
		// "Levelup01".
		RemoveActiveUI("Levelup0"+(iSlotPos+1).ToString());
		ActiveUI("Levelup0"+(iSlotPos+1).ToString(), true, false);
		
		SetTweenerEnable("Levelup0"+(iSlotPos+1).ToString(), true, false);
		// The hide call gets the tween's time, so the effect is turned off in step with the
		// tween's length.
		ActiveUI("Levelup0"+(iSlotPos+1).ToString(), false, false, GetTweenTime("Levelup0"+(iSlotPos+1).ToString()));
		

		EditUILabelText("txt_skill_lv0"+(iSlotPos+1).ToString(), "Lv."+pMySkill.iSkillPower.ToString());

		// The impact effect on the level label uses the same tween time, so both effects run
		// together.
		AddImpactUI("txt_skill_lv0"+(iSlotPos+1).ToString(), 0.0f, GetTweenTime("Levelup0"+(iSlotPos+1).ToString()));
		

		//사운드
		CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
		pSoundControl.Play("fx_Get_item");

		pSoundControl.Play("fx_ui_button3");
		
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CFileControl>.Instance.SaveFile();

		// Redraws the detail panel with the skill's new values.
		ShowSkillInfo(iCharacterIndex, iSkillIndex);

		CSingleton<CClient>.Instance.TrackEvent("Level", "SkillUp", pSkill.iIndex.ToString());
	}

	//스킬 그레이드 업
	void EH_btn_GradeSkill(object data)
	{
		// Reads the same two values from the button as the power upgrade: the character index and
		// the skill index.
		if(GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if(GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		int iCharacterIndex = (int)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);
		int iSkillIndex = (int)GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnClick);

		CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
		CLanguageControl pLanguageControl = (CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)) as CLanguageControl;

		CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
		stCharacterInfo pCharacter = pCharacterControl.GetCharacterInfo(iCharacter);
		
		CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
		stSkillInfo pSkill = pSkillControl.GetSkillInfo(iSkillIndex);

		int iSlotPos = pCharacterControl.GetCharacterSkillSlot(iCharacterIndex, iSkillIndex);

		CCharacter pMyCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		CCharacter.cSkillInfo pMySkill = pMyCharacter.GetSkill(iSkillIndex);
		
		// The grade table is looked up by the current grade, which gives the material, count and
		// price for the next step.
		stSkillGrade pSkillGrade = pSkillControl.GetSkillGrade(iCharacterIndex, iSkillIndex, pMySkill.btGrade);
		
		CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
		stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(pSkillGrade.iItem);

		// The number of that material the user owns, compared with pSkillGrade.iCount below.
		int iItemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(pMaterialInfo.iIndex);

		// The checks run in order: grade below 7, grade below the character's mastery, enough
		// material, and enough gold. None of them changes state.
		if(7 <= pMySkill.btGrade)
		{
			CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL)
				as CSystemMessageControl;
			
			pMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000290));
			
			return;
		}
		else if(pMyCharacter.btMastery <= pMySkill.btGrade)
		{
			CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL)
				as CSystemMessageControl;
			
			pMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000288));
			
			return;
		}
		else if(iItemCount < pSkillGrade.iCount)
		{
			CSystemMessageControl pMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL)
				as CSystemMessageControl;
			
			pMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000289));
			
			return;
		}

		int iBasePrice = pSkillGrade.iPrice;

		if(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iBasePrice)
		{
			OpenNeedGoldPopup();
			return;
		}


		GameObject pResultPopup;
		// An existing result popup is reused. One is instanced only when none is found.
		if(GetUI("popup_skill_up_result_panel(Clone)") == null)
		{
			UnityEngine.Object pObj = ResourceSwitcher.Load("Prefabs/UI/popup_skill_up_result_panel");
			
			pResultPopup = Instantiate(pObj) as GameObject;
			AddDynamicUI(pResultPopup.transform, "Anchor", string.Empty);
			AddPopupUI(pResultPopup.name);
		}
		//스킬 정보갱신
		EditUILabelText("skill1_name", pSkill.iNameCode);
		EditUILabelText("skill2_name", pSkill.iNameCode);

		// Grade 0 shows white, and higher grades take the mastery color.
		if(pMySkill.btGrade == 0)
		{
			SetColor("skill1_name", Color.white);
		}
		else
		{
			SetColor("skill1_name", pAdvanceControl.GetMasteryColor(pMySkill.btGrade));
		}
		EditUISprite("icon_skill1", pSkill.strIcon);
		EditUISprite("icon_skill2", pSkill.strIcon);
		// Grade + 1 is an int, so it is cast back to byte. It fits because the grade is below 7
		// here.
		SetColor("skill2_name", pAdvanceControl.GetMasteryColor((byte)(pMySkill.btGrade+1)));
		SetColor("icon_skill1_grade", pAdvanceControl.GetMasteryColor(pMySkill.btGrade));
		SetColor("icon_skill2_grade", pAdvanceControl.GetMasteryColor((byte)(pMySkill.btGrade+1)));
		
		// Both levels show the same power, because a grade step does not change iSkillPower.
		EditUILabelText("skill1_level", "Lv."+pMySkill.iSkillPower.ToString());
		EditUILabelText("skill2_level", "Lv."+pMySkill.iSkillPower.ToString());

		EditButtonLinkScript("Btt_star_rank_upgrade_result", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_star_rank_upgrade_result", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		
		// The "skill1" panel is filled before SetSkillGrade, so it shows the stats before the
		// upgrade. "skill2" is filled after it, so it shows the new grade. Moving either call
		// across SetSkillGrade breaks the before-and-after comparison.
		display_skill_string(pMySkill.iIndex, "skill1");
		
		pMyCharacter.SetSkillGrade(pMySkill.iIndex, (byte)(pMySkill.btGrade+1));

		// A skill in slot 4 also gets its level set from the grade. display_skill_string reads
		// that level back through GetSkillLevel for slot 4.
		if(iSlotPos == 4)
		{
			pMyCharacter.SetSkillLevel(pMySkill.iIndex, pMySkill.btGrade);
		}
		// The material count and the gold price are consumed only after the grade has been raised.
		CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(pMaterialInfo.iIndex, pSkillGrade.iCount);
		
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= iBasePrice;
		
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, iBasePrice);
		
		SetColor("skill0"+(iSlotPos+1)+"_grade", pAdvanceControl.GetMasteryColor(pMySkill.btGrade));

		// The slot's effect is shown only when pMySkill.btGrade reads 7.
		ActiveUI("active_skill0"+(iSlotPos+1)+"_fx", (pMySkill.btGrade == 7));

		//사운드
		CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
		pSoundControl.Play("fx_Get_item");

		pSoundControl.Play("fx_ui_button3");
		
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CFileControl>.Instance.SaveFile();


		display_skill_string(pMySkill.iIndex, "skill2");
		ShowSkillInfo(iCharacterIndex, iSkillIndex);

		CSingleton<CClient>.Instance.TrackEvent("Level", "SkillGrade", pSkill.iIndex.ToString());
	}

	/// <summary>
	/// Writes one skill's stat text into "&lt;strIndex&gt;_status" and
	/// "&lt;strIndex&gt;_add_status", using the iCharacter character's copy of the skill. Branch
	/// order matters. Indices 9001/9011, 9002/9012 and 9003 are tested before slot 4, so they keep
	/// their own formulas even in slot 4. 191 and 192 are tested after it, so in slot 4 they show
	/// TextAttribute's text instead.
	/// </summary>
	void display_skill_string(int iSkillIndex, string strIndex)
	{
		CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
		CLanguageControl pLanguageControl = (CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)) as CLanguageControl;
		
		CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
		stSkillInfo pSkill = pSkillControl.GetSkillInfo(iSkillIndex);


		CCharacter pMyCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		CCharacter.cSkillInfo pMySkill = pMyCharacter.GetSkill(iSkillIndex);

		int iSlotPos = pCharacterControl.GetCharacterSkillSlot(pMyCharacter.iCharacterIndex, iSkillIndex);



		if(pSkill.iIndex == 9001 || pSkill.iIndex == 9011)
		{
			// The value grows from the base by fIncreaseValue for each power above 1. For example,
			// base 10, increase 0.5 and power 5 give 12.
			float fValuePoint = pSkill.fBaseValue + ((pMySkill.iSkillPower-1) * pSkill.fIncreaseValue);
			if(0 < pMySkill.btGrade)
			{
				// The grade bonus is added to the value. For example, grade 2 with fGradeValue 1.5
				// adds 3, giving "+15%" and "(+3%)".
				float fGradeValue = pMySkill.btGrade * pSkill.fGradeValue;
				
				ActiveUI(SbString(strIndex, "_add_status"), true);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000242)," ","+", InsertComma(CDefine.ToHalfAdjust(fValuePoint + fGradeValue, 2).ToString()),"%"));
				EditUILabelText(SbString(strIndex, "_add_status"),  SbString("(+", InsertComma(CDefine.ToHalfAdjust(fGradeValue, 1).ToString()), "%)"));
			}
			else
			{
				// At grade 0 the extra label is hidden and only the base value is shown.
				ActiveUI(SbString(strIndex, "_add_status"), false);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000242), " ", "+", InsertComma(CDefine.ToHalfAdjust(fValuePoint, 2).ToString()), "%"));
			}
		}
		else if(pSkill.iIndex == 9002 || pSkill.iIndex == 9012)
		{
			// Uses the same formula as the 9001 branch, with a different label text.
			float fValuePoint = pSkill.fBaseValue + ((pMySkill.iSkillPower-1) * pSkill.fIncreaseValue);
			if(0 < pMySkill.btGrade)
			{
				float fGradeValue = pMySkill.btGrade * pSkill.fGradeValue;
				
				ActiveUI(SbString(strIndex, "_add_status"), true);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000243)," ","+", InsertComma(CDefine.ToHalfAdjust(fValuePoint + fGradeValue, 2).ToString()),"%"));
				EditUILabelText(SbString(strIndex, "_add_status"),  SbString("(+", InsertComma(CDefine.ToHalfAdjust(fGradeValue, 1).ToString()), "%)"));
			}
			else
			{
				ActiveUI(SbString(strIndex, "_add_status"), false);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000243), " ", "+", InsertComma(CDefine.ToHalfAdjust(fValuePoint, 2).ToString()), "%"));
			}
		}
		else if(pSkill.iIndex == 9003)
		{
			stSkillLevel pLevel = pMyCharacter.GetSkillLevel(iSkillIndex);
			// This skill's status has two lines: the value with a unit text, then a percentage of
			// 5 plus the grade bonus.
			float fValuePoint = pSkill.fBaseValue + ((pMySkill.iSkillPower-1) * pSkill.fIncreaseValue);
			if(0 < pMySkill.btGrade)
			{
				float fGradeValue = pMySkill.btGrade * pSkill.fGradeValue;
				
				ActiveUI(SbString(strIndex, "_add_status"), true);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000406)," ","+", InsertComma(CDefine.ToHalfAdjust(fValuePoint,1).ToString()),pLanguageControl.GetText(20000417),"\n", SbString(pLanguageControl.GetText(20001005)," ", InsertComma(CDefine.ToHalfAdjust(5f + fGradeValue,1).ToString()),"%")));
				EditUILabelText(SbString(strIndex, "_add_status"),  SbString("\n","(+", InsertComma(CDefine.ToHalfAdjust(fGradeValue, 1).ToString()), "%)"));
			}
			else
			{
				ActiveUI(SbString(strIndex, "_add_status"), false);
				// At grade 0 the second line is the fixed 5.
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000406), " ", "+", InsertComma(CDefine.ToHalfAdjust(fValuePoint, 1).ToString()),pLanguageControl.GetText(20000417), "\n", SbString(pLanguageControl.GetText(20001005)," ", InsertComma((5).ToString()), "%")));
			} 
		}
		else if( iSlotPos == 4 )
		{
			stSkillLevel pLevel = pMyCharacter.GetSkillLevel(iSkillIndex);
				
			// In slot 4 the whole text comes from TextAttribute and the character's stored skill
			// level.
			EditUILabelText(SbString(strIndex, "_status"), TextAttribute(iSkillIndex, pLevel));
			ActiveUI(SbString(strIndex, "_add_status"), false);
		}
		else if(iSkillIndex == 191)
		{
			if(0 < pMySkill.btGrade)
			{
				
				ActiveUI(SbString(strIndex, "_add_status"), true);
				// The attack is the main player's attack times fWeaponPer. The grade bonus is that
				// attack times grade × fGradeValue.
				float fMainAtt = pMyCharacter.GetMainPlayer().fAttack * pSkill.fWeaponPer;
				float fGradeValue = fMainAtt * (pMySkill.btGrade * pSkill.fGradeValue);
				
				// This second value uses the full power, not power minus 1 as the percentage
				// branches do.
				float fUp = pSkill.fBaseValue + (pMySkill.iSkillPower) * pSkill.fIncreaseValue;
				
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(10006033), " ", InsertComma(CDefine.ToHalfAdjust(fMainAtt + fGradeValue, 0).ToString()), "\n", pLanguageControl.GetText(20000411), " ", InsertComma(CDefine.ToHalfAdjust(fUp, 0).ToString())));
				EditUILabelText(SbString(strIndex, "_add_status"),  SbString("(+", InsertComma(CDefine.ToHalfAdjust(fGradeValue, 0).ToString()), ")","\n"));
			}
			else
			{
				ActiveUI(SbString(strIndex, "_add_status"), false);
				
				float fMainAtt = pMyCharacter.GetMainPlayer().fAttack * pSkill.fWeaponPer;
				float fUp = pSkill.fBaseValue + (pMySkill.iSkillPower) * pSkill.fIncreaseValue;
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(10006033), " ", InsertComma(CDefine.ToHalfAdjust(fMainAtt, 0).ToString()), "\n", pLanguageControl.GetText(20000411), " ", InsertComma(CDefine.ToHalfAdjust(fUp, 0).ToString())));
			}
			
		}
		else if( iSkillIndex == 192 )
		{
			if(0 < pMySkill.btGrade)
			{
				ActiveUI(SbString(strIndex, "_add_status"), true);
				
				// Life is the base plus power × increase. The grade bonus is a proportion of it,
				// grade × fGradeValue.
				float flife = pSkill.fBaseValue + (pMySkill.iSkillPower) * pSkill.fIncreaseValue;
				float fGradeValue = flife * (pMySkill.btGrade * pSkill.fGradeValue);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000411), " ", InsertComma(CDefine.ToHalfAdjust(flife + fGradeValue, 0).ToString())));
				EditUILabelText(SbString(strIndex, "_add_status"),  SbString("(+", InsertComma(CDefine.ToHalfAdjust(fGradeValue, 0).ToString()), ")"));
			}
			else
			{
				ActiveUI(SbString(strIndex, "_add_status"), false);
				
				float flife = pSkill.fBaseValue + (pMySkill.iSkillPower) * pSkill.fIncreaseValue;
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(20000411), " ", InsertComma(CDefine.ToHalfAdjust(flife, 0).ToString())));
			}
		}
		else
		{
			// The default attack is attack × fWeaponPer plus power × increase. For example, attack
			// 100, fWeaponPer 1.2, power 10 and increase 2 give 140. Grade 2 with fGradeValue 0.05
			// then adds 14, shown as 154 and "(+14)".
			float fAttackPoint = pMyCharacter.GetMainPlayer().fAttack * pSkill.fWeaponPer + (pMySkill.iSkillPower) * pSkill.fIncreaseValue;
			
			if(0 < pMySkill.btGrade)
			{
				float fGradeValue = fAttackPoint * (pMySkill.btGrade * pSkill.fGradeValue);
				
				ActiveUI(SbString(strIndex, "_add_status"), true);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(10006033), " ", InsertComma(CDefine.ToHalfAdjust(fAttackPoint + fGradeValue, 0).ToString())));
				EditUILabelText(SbString(strIndex, "_add_status"),  SbString("(+", InsertComma(CDefine.ToHalfAdjust(fGradeValue, 0).ToString()), ")"));
			}
			else
			{
				ActiveUI(SbString(strIndex, "_add_status"), false);
				EditUILabelText(SbString(strIndex, "_status"),  SbString(pLanguageControl.GetText(10006033), " ", InsertComma(CDefine.ToHalfAdjust(fAttackPoint, 0).ToString())));
			}
		}
	}
}
