/*
 * Runs two character-upgrade flows on the character screen: potential training and star rank-up.
 * PopupPotentialResult waits, spends the next potential level's items and gold, and adds
 * experience. It raises the level when the bar fills, stores before and after stats in
 * m_sPotentialResult, and has PopupPotentialResult2 reveal the gains one second later. The two
 * Remove handlers first skip that reveal while Time.time is below m_fPotentialEffectTime, and only
 * close on a later press. EH_btn_rank_effect checks gold, previews the stars and schedules
 * EH_btn_rank_up, which spends costs for m_iGradeUpCount steps, applies the grade, shows a result
 * popup and saves.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public partial class CCharacterUI : CUI
{
    /// <summary>
    /// 잠재능력 결과창
    /// </summary>
    private IEnumerator PopupPotentialResult( float fDelay, float fExp)
	{
		// Nothing below runs until fDelay seconds pass, so if the coroutine is stopped during the
		// wait, no item, gold or experience changes.
		yield return new WaitForSeconds(fDelay);
		
		// The character is read through the screen's iCharacter field when the wait ends; a
		// missing character ends the coroutine before anything is spent.
		CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		if (pCharacter == null)
			yield break;
		
		#region UI 생성
		// Every widget name in this popup carries this suffix, matching the suffix given to
		// AddDynamicUI; the other potential methods must use the same string to find the same
		// clone.
		string strIndex = "_potential_result";
		// The popup is created only once and then reused, so later attempts only rewrite its
		// widgets.
		if (GetUI("popup_potential_result_Panel(Clone)" + strIndex) == null)
		{
			GameObject obj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_potential_result_Panel"));
			AddDynamicUI(obj.transform, "Anchor", strIndex);
			AddPopupUI(obj.name, CChildUI.EChildID.none);
		}

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		// Costs and required experience come from the level after the current one, e.g. a
		// character at potential 3 reads the entry for 4.
		cPotential pPotential = pAdvanceControl.GetPotential(pCharacter.iPotential + 1);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacter);
		// The part item charged is the character's own part type, reached through its character
		// info.
		stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);

		// 잠재능력 결과창 닫기
		EditButtonLinkScript("Btt_potential_close" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		// Close and cancel both start on Remove_PopupPotentialResult; cancel may be rebound to the
		// retry handler further down.
		EditButtonLinkFunction("Btt_potential_close" + strIndex, "Remove_PopupPotentialResult", UIButtonMessage.Trigger.OnClick);

		// 잠재능력 결과창 닫기
		EditButtonLinkScript("Btt_potential_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_potential_cancel" + strIndex, "Remove_PopupPotentialResult", UIButtonMessage.Trigger.OnClick);

		// fPercent is the fill before this attempt's experience is added; the label shows it
		// rounded to a whole percent.
		float fPercent = CDefine.CalPercent(pPotential.iNeedExp, pCharacter.iPotentialExp);
		EditUISpriteFillAmount("uisprite_potential_bar" + strIndex, fPercent);
		EditUILabelText("potential_count" + strIndex, CDefine.ToHalfAdjust(fPercent * 100.0f, 0) + " / 100%");

		// 연속 강화
		ActiveUI("txt_prog_potential_multi" + strIndex, (fExp > 1.0f ? true : false));
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		EditUILabelText("txt_prog_potential_multi" + strIndex, pLangControl.GetText(10000003) + " X " + fExp);
		#endregion
		#region 잠재능력 물품 소모
		// Costs are taken locally from the user info: the character's part plus two fixed item
		// indexes, each at the next level's required count.
		CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(sPartInfo.iIndex, pPotential.iNeedPart);
		CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(600001, pPotential.iNeedStar);
		CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(600030, pPotential.iNeedMaterial);
		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= pPotential.iNeedGold;
		// The gold just spent is passed to quest progress with the same amount.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, pPotential.iNeedGold, 0, 0, 0, 0, 0, 0, 0, 0, false);
		#endregion
		#region 잠재능력 초기화
		// Each attempt grants 30 experience times the multiplier, rounded: fExp 1 gives 30, fExp
		// 1.5 gives 45.
		pCharacter.iPotentialExp += (int)CDefine.ToHalfAdjust(30.0f * fExp, 0);
		float fNextPercent = CDefine.CalPercent(pPotential.iNeedExp, pCharacter.iPotentialExp);
		// The bar and counter animate from the old to the new percentage; the Remove handlers
		// delete these animations if the popup is closed early.
		AddUISpriteFillAmount("uisprite_potential_bar" + strIndex, 0.0f, 1.0f, fPercent, fNextPercent);
		AddEditUILabelTextNumber("potential_count" + strIndex, 0.0f, 1.0f, CDefine.ToHalfAdjust(fPercent * 100.0f, 0), CDefine.ToHalfAdjust(fNextPercent * 100.0f, 0), 0, string.Empty, " / 100%");

		float fHP = 0f;
		float fAttack = 0f;
		float fDeffence = 0f;
		float fCritical = 0f;
		float fAvoid = 0f;

		// This first stat set uses the potential level before any level-up and fills both columns;
		// PopupPotentialResult2 later overwrites the second column.
		pAdvanceControl.CalcPotentialPower(pCharacter.iPotential, ref fHP, ref fAttack, ref fDeffence, ref fCritical, ref fAvoid);
		EditUILabelText("playHP" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(fHP, 0).ToString()));
		EditUILabelText("playAtt" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(fAttack, 0).ToString()));
		EditUILabelText("playDef" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(fDeffence, 0).ToString()));
		EditUILabelText("playCri" + strIndex, "+ " + CDefine.ToHalfAdjust(fCritical, 2) + "%");
		EditUILabelText("playparry" + strIndex, "+ " + CDefine.ToHalfAdjust(fAvoid, 2) + "%");

		EditUILabelText("playHP2" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(fHP, 0).ToString()));
		EditUILabelText("playAtt2" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(fAttack, 0).ToString()));
		EditUILabelText("playDef2" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(fDeffence, 0).ToString()));
		EditUILabelText("playCri2" + strIndex, "+ " + CDefine.ToHalfAdjust(fCritical, 2) + "%");
		EditUILabelText("playparry2" + strIndex, "+ " + CDefine.ToHalfAdjust(fAvoid, 2) + "%");

		// Reaching the requirement raises the level and zeroes experience, dropping any surplus:
		// need 100, have 90 + 30 = 120 gives one level and 0 experience.
		if (pCharacter.iPotentialExp >= pPotential.iNeedExp)
		{
			pCharacter.iPotential += 1;
			pCharacter.iPotentialExp = 0;
		}

		// 잠재능력 재도전 가능
		bool bPossiblePotential = pItemControl.PossiblePotential(pCharacter.iCharacterIndex);
		// Retry is offered only when experience is still above zero, which excludes a level-up
		// this attempt, and PossiblePotential allows another try.
		if (pCharacter.iPotentialExp > 0)
		{
			if (true == bPossiblePotential)
			{
				EditButtonLinkScript("Btt_potential_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Btt_potential_cancel" + strIndex, "Remove_PopupPotentialResult_Retry", UIButtonMessage.Trigger.OnClick);
				// The cancel label is switched to the retry text to match its new handler.
				EditUILabelText("txt_potential_cancel" + strIndex, 20000216);
			}
		}
		#endregion

		float fHP2 = 0f;
		float fAttack2 = 0f;
		float fDeffence2 = 0f;
		float fCritical2 = 0f;
		float fAvoid2 = 0f;

		// The second stat set uses the level after a possible level-up, so it equals the first set
		// when no level was gained.
		pAdvanceControl.CalcPotentialPower(pCharacter.iPotential, ref fHP2, ref fAttack2, ref fDeffence2, ref fCritical2, ref fAvoid2);
		// Until this deadline, a press on close or cancel skips the reveal instead of closing.
		m_fPotentialEffectTime = Time.time + 1.0f;
		m_sPotentialResult.fNextPercent = fNextPercent;
		m_sPotentialResult.fHP = fHP;
		m_sPotentialResult.fAttack = fAttack;
		m_sPotentialResult.fDeffence = fDeffence;
		m_sPotentialResult.fCritical = fCritical;
		m_sPotentialResult.fAvoid = fAvoid;
		m_sPotentialResult.fHP2 = fHP2;
		m_sPotentialResult.fAttack2 = fAttack2;
		m_sPotentialResult.fDeffence2 = fDeffence2;
		m_sPotentialResult.fCritical2 = fCritical2;
		m_sPotentialResult.fAvoid2 = fAvoid2;

		// Started by name so the Remove handlers can stop it with StopCoroutine using the same
		// string.
		StartCoroutine("PopupPotentialResult2", 1.0f);

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		// Saving comes after the deductions and the experience change so both are stored together.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		EH_btn_popup_potential();
	}

	/// <summary>
	/// Two-stage close: within the effect window it restarts PopupPotentialResult2 with no delay,
	/// removes the running bar and counter animations, and writes the final values; otherwise it
	/// removes the popup.
	/// </summary>
	private void Remove_PopupPotentialResult()
	{
		string strIndex = "_potential_result";
		// m_fPotentialEffectTime is set one second ahead by PopupPotentialResult and zeroed below,
		// so only the first press in that second takes this branch.
		if (Time.time < m_fPotentialEffectTime)
		{
			StopCoroutine("PopupPotentialResult2");
			// The pending delayed reveal is replaced by an immediate one, so the after-stats and
			// highlight still appear.
			StartCoroutine("PopupPotentialResult2", 0.0f);
			DeleteUISpriteFillAmount("uisprite_potential_bar" + strIndex);
			DeleteEditUILabelTextNumber("potential_count" + strIndex);

			EditUISpriteFillAmount("uisprite_potential_bar" + strIndex, m_sPotentialResult.fNextPercent);
			EditUILabelText("potential_count" + strIndex, CDefine.ToHalfAdjust(m_sPotentialResult.fNextPercent * 100.0f, 0) + " / 100%");
			// Clearing the deadline makes the next press take the closing branch.
			m_fPotentialEffectTime = 0.0f;
		}
		else
		{
			RemovePopupUI("popup_potential_result_Panel(Clone)" + strIndex);
		}
	}

	/// <summary>
	/// Same skip stage as Remove_PopupPotentialResult; on the closing press it also removes the
	/// popup and then calls EH_btn_potential_ok with a null argument.
	/// </summary>
	private void Remove_PopupPotentialResult_Retry()
	{
		string strIndex = "_potential_result";
		if (Time.time < m_fPotentialEffectTime)
		{
			StopCoroutine("PopupPotentialResult2");
			StartCoroutine("PopupPotentialResult2", 0.0f);
			DeleteUISpriteFillAmount("uisprite_potential_bar" + strIndex);
			DeleteEditUILabelTextNumber("potential_count" + strIndex);

			EditUISpriteFillAmount("uisprite_potential_bar" + strIndex, m_sPotentialResult.fNextPercent);
			EditUILabelText("potential_count" + strIndex, CDefine.ToHalfAdjust(m_sPotentialResult.fNextPercent * 100.0f, 0) + " / 100%");
			m_fPotentialEffectTime = 0.0f;
		}
		else
		{
			RemovePopupUI("popup_potential_result_Panel(Clone)" + strIndex);
			EH_btn_potential_ok(null);
		}
	}

	/// <summary>
	/// Writes the after-stats into the second column, then highlights at most one stat that rose,
	/// in the order HP, attack, defence, critical, avoid; if none rose there is no highlight, sound
	/// or gacha effect.
	/// </summary>
	private IEnumerator PopupPotentialResult2(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_potential_result";
		EditUILabelText("playHP2" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(m_sPotentialResult.fHP2, 0).ToString()));
		EditUILabelText("playAtt2" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(m_sPotentialResult.fAttack2, 0).ToString()));
		EditUILabelText("playDef2" + strIndex, "+ " + InsertComma(CDefine.ToHalfAdjust(m_sPotentialResult.fDeffence2, 0).ToString()));
		EditUILabelText("playCri2" + strIndex, "+ " + CDefine.ToHalfAdjust(m_sPotentialResult.fCritical2, 2) + "%");
		EditUILabelText("playparry2" + strIndex, "+ " + CDefine.ToHalfAdjust(m_sPotentialResult.fAvoid2, 2) + "%");

		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Because this is an else-if chain, only the first increased stat is shown: if HP and
		// attack both rise, only HP turns green.
		if (m_sPotentialResult.fHP < m_sPotentialResult.fHP2)
		{
			SetColor("sprite_potential_arrow1" + strIndex, Color.green);
			SetColor("playHP2" + strIndex, Color.green);
			AddImpactUI("sprite_potential_arrow1" + strIndex, 0.0f, 0.2f);
			AddImpactUI("playHP2" + strIndex, 0.0f, 0.2f);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_ui_button3");

			// The message gives the gain rounded to a whole number with commas; it and
			// m_btGachaType are set before GachaEffectStart reads them.
			m_strPotentialMessage = pLangControl.GetText(10000005) + " + " + InsertComma(CDefine.ToHalfAdjust(m_sPotentialResult.fHP2 - m_sPotentialResult.fHP, 0).ToString());
			m_btGachaType = (byte)CAdventureControl.e_GachaType.potential;
			GachaEffectStart();
		}
		else if (m_sPotentialResult.fAttack < m_sPotentialResult.fAttack2)
		{
			SetColor("sprite_potential_arrow2" + strIndex, Color.green);
			SetColor("playAtt2" + strIndex, Color.green);
			AddImpactUI("sprite_potential_arrow2" + strIndex, 0.0f, 0.2f);
			AddImpactUI("playAtt2" + strIndex, 0.0f, 0.2f);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_ui_button3");

			m_strPotentialMessage = pLangControl.GetText(10000006) + " + " + InsertComma(CDefine.ToHalfAdjust(m_sPotentialResult.fAttack2 - m_sPotentialResult.fAttack, 0).ToString());
			m_btGachaType = (byte)CAdventureControl.e_GachaType.potential;
			GachaEffectStart();
		}
		else if (m_sPotentialResult.fDeffence < m_sPotentialResult.fDeffence2)
		{
			SetColor("sprite_potential_arrow3" + strIndex, Color.green);
			SetColor("playDef2" + strIndex, Color.green);
			AddImpactUI("sprite_potential_arrow3" + strIndex, 0.0f, 0.2f);
			AddImpactUI("playDef2" + strIndex, 0.0f, 0.2f);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_ui_button3");

			m_strPotentialMessage = pLangControl.GetText(10000007) + " + " + InsertComma(CDefine.ToHalfAdjust(m_sPotentialResult.fDeffence2 - m_sPotentialResult.fDeffence, 0).ToString());
			m_btGachaType = (byte)CAdventureControl.e_GachaType.potential;
			GachaEffectStart();
		}
		else if (m_sPotentialResult.fCritical < m_sPotentialResult.fCritical2)
		{
			SetColor("sprite_potential_arrow4" + strIndex, Color.green);
			SetColor("playCri2" + strIndex, Color.green);
			AddImpactUI("sprite_potential_arrow4" + strIndex, 0.0f, 0.2f);
			AddImpactUI("playCri2" + strIndex, 0.0f, 0.2f);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_ui_button3");

			// Critical and avoid gains keep two decimals and a percent sign, unlike the
			// whole-number stats above.
			m_strPotentialMessage = pLangControl.GetText(10000010) + " + " + CDefine.ToHalfAdjust(m_sPotentialResult.fCritical2 - m_sPotentialResult.fCritical, 2) + "%";
			m_btGachaType = (byte)CAdventureControl.e_GachaType.potential;
			GachaEffectStart();
		}
		else if (m_sPotentialResult.fAvoid < m_sPotentialResult.fAvoid2)
		{
			SetColor("sprite_potential_arrow5" + strIndex, Color.green);
			SetColor("playparry2" + strIndex, Color.green);
			AddImpactUI("sprite_potential_arrow5" + strIndex, 0.0f, 0.2f);
			AddImpactUI("playparry2" + strIndex, 0.0f, 0.2f);

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_ui_button3");

			m_strPotentialMessage = pLangControl.GetText(20000238) + " + " + CDefine.ToHalfAdjust(m_sPotentialResult.fAvoid2 - m_sPotentialResult.fAvoid, 2) + "%";
			m_btGachaType = (byte)CAdventureControl.e_GachaType.potential;
			GachaEffectStart();
		}
	}

	/// <summary>
	/// data is the pressed GameObject, whose UI data holds the CCharacter; the gold needed is the
	/// next grade's gold times m_iGradeUpCount, e.g. 500 × 3 = 1500.
	/// </summary>
	private void EH_btn_rank_effect(object data)
	{
		// A button with no bound data does nothing.
		if (GetUIData(((GameObject)data).name) == null)
			return;

		CCharacter pCharacter = (CCharacter)GetUIData(((GameObject)data).name);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		stRank sNextRank = pAdvanceControl.GetRankInfo((byte)(pCharacter.btGrade + 1));
		int iNeedGold = sNextRank.iGold * m_iGradeUpCount;

		// Short of gold, the gold popup opens and no effect or rank-up is scheduled.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iNeedGold)
		{
			OpenNeedGoldPopup();
			return;
		}

		// The effect object is created only if absent; EH_btn_rank_up removes it.
		if (GetUI("Rank_up_set(Clone)") == null)
		{
			GameObject pFxObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/FX/Rank_up_set"));
			AddDynamicUI(pFxObject.transform, "Anchor");
		}
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

		stMastery sMastery = pAdvanceControl.GetMasteryInfo(pCharacter.btMastery, pCharacter.btMasterRank);
		// A mastery entry with index 0 returns here, before the Invoke at the end, so no rank-up
		// is scheduled.
		if (sMastery.iIndex == 0)
			return;

		byte btRank =(byte) pCharacter.btGrade;
		// Ten parts make a star: grade 3 with part 7 and a count of 3 reaches 10, so the preview
		// shows grade 4.
		if ((m_iGradeUpCount + pCharacter.btGradePart) >= 10)
			btRank = (byte)(pCharacter.btGrade + 1);

		EditUISprite("Rank_up_item_image", pCharacter.sCharacterInfo.strIcon);
		EditUISprite("Rank_up02_item_image", pCharacter.sCharacterInfo.strIcon);

		EditUILabelText("Rank_up_item_txt_lv", "Lv." + pCharacter.sLevel);
		EditUILabelText("Rank_up02_item_txt_lv", "Lv." + pCharacter.sLevel);

		// Stars 1 to 7 are toggled, the left set by the current grade and the right by the
		// previewed one.
		for (byte i = 1; i < 8; ++i)
		{
			ActiveUI("Rank_up_item_star" + i, (pCharacter.btGrade >= i ? true : false));
			ActiveUI("Rank_up02_item_star" + i, (btRank >= i ? true : false));
		}

		SetColor("Rank_up_rarity_line", pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
		SetColor("Rank_up02_rarity_line", pAdvanceControl.GetMasteryColor(pCharacter.btMastery));

		// 마스터리 표시
		if (pCharacter.btMasterRank > 0)
		{
			ActiveUI("Rank_up_item_txt_rarity", true);
			ActiveUI("Rank_up02_item_txt_rarity", true);

			EditUILabelText("Rank_up_item_txt_rarity", "+" + pCharacter.btMasterRank);
			EditUILabelText("Rank_up02_item_txt_rarity", "+" + pCharacter.btMasterRank);

			SetColor("Rank_up_item_txt_rarity", pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
			SetColor("Rank_up02_item_txt_rarity", pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
		}
		else
		{
			ActiveUI("Rank_up_item_txt_rarity", false);
			ActiveUI("Rank_up02_item_txt_rarity", false);
		}

		// Cancelling first leaves a single pending rank-up, two seconds after the last press.
		CancelInvoke("EH_btn_rank_up");
		Invoke("EH_btn_rank_up", 2.0f);
	}

	private void EH_btn_rank_up()
	{
		RemoveDynamicUI("Rank_up_set(Clone)");

		// The character is read through iCharacter, not from the pressed button's data.
		CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		stRank sRank = pAdvanceControl.GetRankInfo(pCharacter.btGrade);

		byte btRankAfter = pCharacter.btGrade;
		// Parts after = count + current parts, capped at 10; at 10 the grade rises and parts
		// reset: 8 + 5 = 13 becomes 10, giving grade + 1 and 0 parts, and the extra 3 are dropped.
		byte btPartAfter = (byte)(m_iGradeUpCount + pCharacter.btGradePart);

		if (btPartAfter > 10)
			btPartAfter = 10;

		if (btPartAfter == 10)
		{
			btRankAfter = (byte)(pCharacter.btGrade + 1);
			btPartAfter = 0;
		}

		// sNextRank describes the resulting grade, so it equals sRank when no star was gained.
		stRank sNextRank = pAdvanceControl.GetRankInfo(btRankAfter);

		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);
		stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);

		CPlayerInfo pPlayer = pCharacter.GetMainPlayer();

		// Per-step costs always come from the grade above the current one and are multiplied by
		// the count: 5 parts per step × 3 = 15 parts.
		stRank sNextRankRes = pAdvanceControl.GetRankInfo((byte)(pCharacter.btGrade + 1));

		int iUsePart = sNextRankRes.iPartCountPart * m_iGradeUpCount;
		int iUseMaterial = sNextRankRes.iMaterialCountPart * m_iGradeUpCount;
		int iUseGold = sNextRankRes.iGold * m_iGradeUpCount;

		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(sPartInfo.iIndex, iUsePart);
		// The material item and its count both come from the grade above the current one, the
		// star being worked toward.
		CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(sNextRankRes.iMaterial, iUseMaterial);

		// The grade is taken from the rank table entry for the result, then grade parts are set to
		// the computed remainder.
		pCharacter.btGrade = sNextRank.btGrade;
		pCharacter.btGradePart = btPartAfter;

		// Stat points are reset only after the new grade is in place.
		pCharacter.ResetStatsPoint();

		CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= iUseGold;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, iUseGold, 0, 0, 0, 0, 0, 0, 0, 0, false);

        // The star quest is advanced by 1 per call, whatever the count was.
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.starCharacter, 1, 0, pCharacter.iCharacterIndex, 0, 0, 0, 0, 0, 0, false);

		string strIndex = "_rank";
		if (GetUI("popup_star_rank_upgrade_result_Panel(Clone)" + strIndex) == null)
		{
			GameObject pUIObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_star_rank_upgrade_result_Panel"));
			AddDynamicUI(pUIObject.transform, "Anchor", strIndex);
			AddPopupUI(pUIObject.name, CChildUI.EChildID.none);
		}

		// 승급 석급 승급 결과창 닫기
		EditButtonLinkScript("Btt_close" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		// Both buttons close the result popup through RemovePopupUI.
		EditButtonLinkFunction("Btt_close" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// 승급 석급 승급 결과창 닫기
		EditButtonLinkScript("Btt_star_rank_upgrade_result" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_star_rank_upgrade_result" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		EditUISprite("cha01_item_image" + strIndex, sCharacterInfo.strIcon);
		EditUISprite("cha02_item_image" + strIndex, sCharacterInfo.strIcon);

		// With a master rank the name text is built from GetText plus "+N"; without one the code
		// is passed to EditUILabelText directly.
		if (pCharacter.btMasterRank > 0)
		{
			EditUILabelText("cha01_change_name" + strIndex, pLangControl.GetText(sCharacterInfo.iCodeName) + " +" + pCharacter.btMasterRank);
			EditUILabelText("cha02_change_name" + strIndex, pLangControl.GetText(sCharacterInfo.iCodeName) + " +" + pCharacter.btMasterRank);
		}
		else
		{
			EditUILabelText("cha01_change_name" + strIndex, sCharacterInfo.iCodeName);
			EditUILabelText("cha02_change_name" + strIndex, sCharacterInfo.iCodeName);
		}
		
		SetColor("cha01_change_name" + strIndex, pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
		SetColor("cha02_change_name" + strIndex, pAdvanceControl.GetMasteryColor(pCharacter.btMastery));

		SetColor("cha01_rarity_line" + strIndex, pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
		SetColor("cha02_rarity_line" + strIndex, pAdvanceControl.GetMasteryColor(pCharacter.btMastery));

		EditUILabelText("cha01_item_txt_lv" + strIndex, "Lv." + pCharacter.sLevel);
		EditUILabelText("cha02_item_txt_lv" + strIndex, "Lv." + pCharacter.sLevel);

		for (byte i = 1; i < 8; ++i)
		{
			// Left stars follow the grade before this call and right stars the grade after;
			// "stars0" widgets carry no suffix.
			ActiveUI("cha01_item_star" + i + strIndex, (sRank.btGrade >= i ? true : false));
			ActiveUI("cha02_item_star" + i + strIndex, (sNextRank.btGrade >= i ? true : false));

			ActiveUI("stars0" + i, (sNextRank.btGrade >= i ? true : false));
		}

		// The display is filled from the already-updated character, so every value below reflects
		// the new grade.
		CStateDisplay pState01 = new CStateDisplay();

		pState01.SetUserInfo(CSingleton<CClient>.Instance.pUser.pUserInfo);
		pState01.SetState(pCharacter);

		// Rate fields are shown times 10000 and floored: 0.0125 shows as 125.
		EditUILabelText("cha01_change_offenseup" + strIndex, InsertComma(Mathf.FloorToInt(pState01.fGradeIncAttack * 10000.0f).ToString()));
		EditUILabelText("cha02_change_offenceup" + strIndex, InsertComma(pState01.iGradePlusAttack.ToString()));

		EditUILabelText("cha01_change_defenseup" + strIndex, InsertComma(Mathf.FloorToInt(pState01.fGradeIncDeffenc * 10000.0f).ToString()));
		EditUILabelText("cha02_change_defenceup" + strIndex, InsertComma(pState01.iGradePlusDeffence.ToString()));

		EditUILabelText("cha01_change_HPup" + strIndex, InsertComma(Mathf.FloorToInt(pState01.fGradeIncHp * 10000.0f).ToString()));
		EditUILabelText("cha02_change_HPup" + strIndex, InsertComma(pState01.iGradePlusHp.ToString()));


		EditUILabelText("cha02_rank_offenceup" + strIndex, InsertComma(pState01.iAttack.ToString()));
		EditUILabelText("cha02_rank_defenceup" + strIndex, InsertComma(pState01.iDeffence.ToString()));
		EditUILabelText("cha02_rank_hpup" + strIndex, InsertComma(pState01.iHpMax.ToString()));

		// 스킬 받았으면 스킬 보여주기
		if (pCharacter.btGrade <= sCharacterInfo.lstSkillActive.Count && sNextRank.btGrade > sRank.btGrade)
		{
			int iIndex = sCharacterInfo.lstSkillActive[pCharacter.btGrade - 1];
			CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
			stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iIndex);
			CCharacter.cSkillInfo pSkill = pCharacter.GetSkill(iIndex);

			EditUISprite("get_skill01" + strIndex, sSkillInfo.strIcon);
			EditButtonLinkScript("group_get_skill01" + strIndex, this, UIButtonMessage.Trigger.OnPress);
			EditButtonLinkFunction("group_get_skill01" + strIndex, "EH_btn_PressSkillDetail", UIButtonMessage.Trigger.OnPress);
			SetUIData("group_get_skill01" + strIndex, pSkill, UIButtonMessage.Trigger.OnPress);
			SetUIData2("group_get_skill01" + strIndex, pCharacter, UIButtonMessage.Trigger.OnPress);

			EditButtonLinkScript("group_get_skill01" + strIndex, this, UIButtonMessage.Trigger.OnRelease);
			EditButtonLinkFunction("group_get_skill01" + strIndex, "EH_btn_ReleaseSkillDetail", UIButtonMessage.Trigger.OnRelease);

			// Grades up to 2 get a different label text from higher grades.
			if (pCharacter.btGrade <= 2)
			{
				EditUILabelText("txt_add_skill" + strIndex, 20001214);	// 기본 공격 강화가 추가되었습니다.
			}
			else
			{
				EditUILabelText("txt_add_skill" + strIndex, 10010746);	// 액티브 스킬이 추가되었습니다.
			}
		}
		else
		{
			ActiveUI("group_get_skill01" + strIndex, false);
		}

        // Count and press time reset only after the costs and grade are applied.
        m_iGradeUpCount = 0;
        m_fGradePressTime = 0.0f;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(this);

        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        // 갱신
        disp_upgrade_rank(sCharacterInfo, pCharacter);

        StartCoroutine(InitScrollCharSlot(0.0f));

        // The tracked event carries the resulting grade as text.
        CSingleton<CClient>.Instance.TrackEvent("Level", "Star", sNextRank.btGrade.ToString());
	}
}
