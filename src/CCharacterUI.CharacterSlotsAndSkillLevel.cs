/*
 * Builds the character screen: TextAttribute turns a skill level's numbers into localized stat
 * lines chosen by skill index, swap_character repaints the header and whichever sub-panel the
 * display mode selects, and InitScrollCharSlot fills the horizontal strip of character slots in
 * SortByOrder order. A slot click reaches EH_btn_select_char_slot, which shows the new character's
 * loaded models, hides the previous ones and calls swap_character, and swap_character starts
 * InitScrollCharSlot again on both of its paths. Shared fields carry state between calls:
 * iCharacter, m_DicUnit and m_dicSelectSkin, plus m_eSwapCharacter, m_ePrevSwapCharacter and
 * m_bPrevHaveCharacter, which decide whether panels are rebuilt or only refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CCharacterUI : CUI
{
	/// <summary>
	/// Each case joins label text, a value passed through CDefine.ToHalfAdjust and InsertComma, and
	/// a suffix into one string through SbString. Most cases give two lines: attack delay followed
	/// by text 20000417, then a newline and a damage line ending in "%". An index with no case
	/// returns an empty string.
	/// </summary>
	string TextAttribute(int iSkillIndex, stSkillLevel sSkillLevel)
	{
		// Every label is looked up by numeric code in the language control, so the text follows
		// the client's current language.
		CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        
		string szText = string.Empty;
		// All handled indices end in 7, from 7 to 347, with no cases between 217 and 277. Cases
		// that share a body, such as 37, 47 and 67, give identical text.
		switch (iSkillIndex)
		{
			case 7:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000407), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			// Same layout as case 7, except the damage value gets 0 rather than 1 as its
			// ToHalfAdjust argument and uses label 20000411.
			case 17:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000408), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 27:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000411), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 37:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 47:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			// The second line ends with text 10011071 instead of "%", and its value gets 0 as the
			// ToHalfAdjust argument.
			case 57:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000409), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, pLang.GetText(10011071)
				);
				break;
			case 67:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 77:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000010), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			// There is no delay line. The first line shows btAttackCount with no suffix, followed
			// by the damage line.
			case 87:
				szText = SbString( /*OTL*/
					pLang.GetText(20000412), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.btAttackCount, 0).ToString())
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			// The first line shows fAttackDistance instead of attack delay and has no suffix text.
			case 97:
				szText = SbString( /*OTL*/
					pLang.GetText(20000415), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDistance, 1).ToString())
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 107:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000238), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			// Single line only: label 20001236 and the damage value with "%".
			case 117:
				szText = SbString( /*OTL*/
					pLang.GetText(20001236), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 127:
				szText = SbString( /*OTL*/
					pLang.GetText(20000415), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDistance, 1).ToString())
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 137:
				szText = SbString( /*OTL*/
					pLang.GetText(20001237), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.btAttackCount, 0).ToString())
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 147:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000238), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 157:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000010), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 167:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000407), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 177:
				szText = SbString( /*OTL*/
					pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 187:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000409), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, pLang.GetText(10011071)
				);
				break;
			case 197:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000411), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
					, "%"
				);
				break;
			case 207:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20000408), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 217:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10008523), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 277:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000010), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 287:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000008), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			// A third value, fEffectScale, is added after ", " on the same line as the damage
			// value, so this case still has two lines.
			case 297:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000010), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
					/*OTL*/
					, ", "
					, pLang.GetText(10000084), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fEffectScale, 1).ToString())
					, "%"
				);
				break;
			// The second line is a template: the "[value]" placeholder in text 20001778 is
			// replaced by the formatted damage value, so the template sets the surrounding words
			// and units.
			case 307:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(20001778).Replace("[value]", InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString()))
				);
				break;
			case 317:
				szText = SbString( /*OTL*/
					pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 327:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000008), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 337:
				szText = SbString( /*OTL*/
					pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
			case 347:
				szText = SbString( /*OTL*/
					pLang.GetText(20000406), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
					, pLang.GetText(20000417)
					, "\n"
					/*OTL*/
					, pLang.GetText(10000006), " "
					, InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
					, "%"
				);
				break;
		}

		return szText;
	}

	/// <summary>
	/// Runs after a purchase. It keeps the current character's models across a scene load and shows
	/// an OK popup.
	/// </summary>
	public void BuyAfterProcess(stShopPrice sShopPrice, int iItemIndex = 0)
	{
		foreach (int iKey in m_DicUnit[iCharacter].Keys)
		{
			// DontDestroyOnLoad keeps each loaded model of the current character in m_DicUnit
			// alive when Unity loads another scene.
			DontDestroyOnLoad(m_DicUnit[iCharacter][iKey].pVisual.pGameObject);
		} /*OTL*/

		{
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			// The popup text is message 10006043, a blank line, and the bought item's name taken
			// from sShopPrice.iCodeName. Its OK button calls EH_btn_GoMain on this object.
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLang.GetText(10006043), "\n\n", pLang.GetText(sShopPrice.iCodeName)), 0, "EH_btn_GoMain", this);
		}
	}
	void swap_character(CItem.e_ItemPart eSelectPart = CItem.e_ItemPart.weapon)
	{
		// The character next/prev buttons are re-enabled on every call, whatever state earlier
		// screens left them in.
		SetUIButtonEnabled("Btt_next", true);
		SetUIButtonEnabled("Btt_prev", true); /*OTL*/
		CCharacterControl pChar = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sChar = pChar.GetCharacterInfo(iCharacter); /*OTL*/
		// If the skin chosen for this character in m_dicSelectSkin has no model in m_DicUnit yet,
		// an empty-character popup is shown and LoadCharacter starts with no delay. Otherwise only
		// m_bLayerUpdate is cleared. Both dictionaries need an entry for sChar.iIndex.
		if (m_DicUnit[sChar.iIndex].ContainsKey(m_dicSelectSkin[sChar.iIndex]) == false)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmptyCha("", this);
			StartCoroutine(LoadCharacter(0f, sChar.iIndex, m_dicSelectSkin[sChar.iIndex]));
		}
		else
		{
			m_bLayerUpdate = false;
		} /*OTL*/

		// pCha is found by a linear search of the user's owned characters and stays null when the
		// character is not owned. That null check later chooses between the owned layout and the
		// purchase layout.
		CCharacter pCha = null;
		foreach (CCharacter pCharacter in CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter)
		{
			if (pCharacter.iCharacterIndex == iCharacter)
			{
				pCha = pCharacter;
				break;
			}
		} /*OTL*/
		// The previous mode is saved before it is overwritten, so the comparison below and the
		// checks in the later switch can tell whether the tab changed since the last swap.
		m_ePrevSwapCharacter = m_eSwapCharacter;
		m_eSwapCharacter = m_eDisplayUI; /*OTL*/
		// Panels are closed and rebuilt only when the display mode changed or the previous
		// character was not owned. Switching between two owned characters in the same mode keeps
		// the open panels and only refreshes them.
		if(m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter)
		{
			Close_All_UI(); /*OTL*/
			// A new character or mode starts with no item selected. The item-detail and map-detail
			// popups are removed so they do not show data from the previous character.
			m_iSelectItemIndex = 0;
			if (IsExistPopUIName("popup_item_detail_Panel(Clone)")) RemovePopupUI("popup_item_detail_Panel(Clone)"); // 장비 자세히보기
			if (GetUI("popup_hidden_map_detail_panel(Clone)_map") != null) RemovePopupUI("popup_hidden_map_detail_panel(Clone)"); //맵정보
			/*OTL*/		
		}
		// The core inventory popup belongs only to the upgrade view and is closed in every other
		// mode.
		if (m_eDisplayUI != e_DisplayUI.upgrade && IsExistPopUIName("popup_core_inven_panel(Clone)")) EH_btn_Close_popup_core_inven_panel();  /*OTL*/
		EditButtonLinkScript("Btt_hunter_buff", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_hunter_buff", "EH_btn_goTeamBuff", UIButtonMessage.Trigger.OnClick);/*OTL*/
		if (pCha != null)
		{
			// Stat points are reset before any value is displayed.
			pCha.ResetStatsPoint();

			CUnitControl pUnit = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
			string egstr365 = "txt_baselevel";
			// The base level label comes from experience through ExpToLevel, while
			// txt_character_Lv below shows the stored sLevel.
			short eqshort = pUnit.ExpToLevel(pCha.iExperience);
			EditUILabelText(egstr365, eqshort.ToString());
			EditUILabelText("txt_character", sChar.iCodeName); /*OTL*/ /*업그레이드 화면*/

			CAdvanceControl pAdv = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			stMastery sMaster = pAdv.GetMasteryInfo(pCha.btMastery, pCha.btMasterRank);
			// Any rank above 0 adds " +" and the rank to the mastery name; for example, rank 3
			// shows "<name> +3". Otherwise only the mastery text code is passed to the label.
			if (sMaster.btMasterRank > 0) //마스터 랭크가 -1이면 초보자
			{
				EditUILabelText("txt_character_type", SbString(pLang.GetText(sMaster.iCodeMastery), " +", sMaster.btMasterRank));
			}
			else
			{
				EditUILabelText("txt_character_type", sMaster.iCodeMastery);
			}
			SetColor("txt_character_type", pAdv.GetMasteryColor(sMaster.btMastery));/*OTL*/
			SetUIData("btn_mastery_type", (byte)0, UIButtonMessage.Trigger.OnPress);
			SetUIData("btn_mastery_type", (byte)0, UIButtonMessage.Trigger.OnRelease);/*OTL*/
			EditUILabelText("txt_power_value", InsertComma(pCha.iCalcPower.ToString()));
			EditUILabelText("txt_character_Lv", SbString("Lv.", pCha.sLevel));
			// The type text code is offset by the attack-type enum value, so value 1 reads code
			// 20001210 and value 2 reads 20001211.
			EditUILabelText("txt_character_uitype", pLang.GetText(20001210 + (int)sChar.eUIType - 1));

			// Star objects stars01 to stars07 are lit up to the grade. For example, grade 3 shows
			// stars01 to stars03 and hides the other four.
			for (byte i = 1; i < 8; i++)
			{
				ActiveUI(SbString("stars0", i), pCha.btGrade >= i); //별 표시
			} /*OTL*/
			StartCoroutine(InitScrollCharSlot(0));
		}
		else
		{
			// Not-owned path: fixed level 1, a "-" power value, a beginner mastery from
			// GetMasteryInfo(1, 0), the buy UI, and stars up to the minimum rank.
			EditUILabelText("txt_baselevel", "1");
			EditUILabelText("txt_character", sChar.iCodeName); /*OTL*/ /*신규 캐릭터 화면*/

			Close_All_UI();
			ActiveUI("UI_character_buy");
			ActiveUI("Btt_char_detail"); /*OTL*/
			BuyButtonProcess(sChar.iIndex);
			// pCha is null on this path, so this stores false. The next swap_character call
			// therefore passes the rebuild check above.
			m_bPrevHaveCharacter = (pCha == null ? false : true); /*OTL*/
			CAdvanceControl pAdv = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			stMastery sMaster = pAdv.GetMasteryInfo(1, 0); //소환 시 무조건 초보자로 시작
			if (sMaster.btMasterRank > 0) //마스터 랭크가 -1이면 초보자
			{
				EditUILabelText("txt_character_type", SbString(pLang.GetText(sMaster.iCodeMastery), " +", sMaster.btMasterRank));
			}
			else
			{
				EditUILabelText("txt_character_type", sMaster.iCodeMastery);
			}
			SetColor("txt_character_type", pAdv.GetMasteryColor(sMaster.btMastery));/*OTL*/
			EditUILabelText("txt_power_value", "-");
			EditUILabelText("txt_character_Lv", "Lv.1");
			EditUILabelText("txt_character_uitype", pLang.GetText(20001210 + (int)sChar.eUIType - 1));/*OTL*/
			for (byte i = 1; i < 8; i++)
			{
				ActiveUI(SbString("stars0", i), sChar.btMinimunRank >= i);
			} /*OTL*/ /*최소 랭크 별*/

			CItemControl pIteCon = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			stItemChaInfo sChaIte = pIteCon.GetItemChaInfo(sChar.iCharacterItem);
			stRank sRank = pAdv.GetRankInfo(sChar.btMinimunRank);/*OTL*/
			// iMax is the part count the minimum rank requires, and iExp is how many of this
			// character's part items the user holds.
			int iMax = sRank.iPartCount;
			int iExp = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sChaIte.iCharacterPart);
			bool bBlock = false;/*OTL*/
			// Character indices 22 to 25 are blocked: the counter reads "0 / 0", the bar is empty
			// and the find button is disabled.
			if (sChar.iIndex == 22 || sChar.iIndex == 23 || sChar.iIndex == 24 || sChar.iIndex == 25)
			{
				bBlock = true;
			} /*OTL*/
			if (bBlock)
			{
				iMax = 0;
				iExp = 0;
			}/*OTL*/
			EditUILabelText("exp_cha_find_count", SbString(iExp, " / ", iMax));
			float fPercent = CDefine.CalPercent(iMax, iExp);
			if (bBlock)
			{
				fPercent = 0;
			}/*OTL*/
			EditUISpriteFillAmount("uisprite_exp_cha_find_bar", fPercent);/*OTL*/
			EditButtonLinkScript("Btt_cha_find", this, UIButtonMessage.Trigger.OnClick);/*OTL*/
			// With enough parts, for example 30 held and 30 required, the button summons and
			// carries the character index. With fewer, for example "12 / 30", it leads to the item
			// stage and carries the part item index.
			if (!bBlock && iMax <= iExp)
			{
				EditButtonLinkFunction("Btt_cha_find", "EH_btn_GoSummon", UIButtonMessage.Trigger.OnClick);
				SetUIData("Btt_cha_find", sChar.iIndex, UIButtonMessage.Trigger.OnClick);/*OTL*/
				EditUILabelText("label_cha_find", 10000506); //소환하기
			}
			else
			{
				EditButtonLinkFunction("Btt_cha_find", "EH_btn_GoItemStage", UIButtonMessage.Trigger.OnClick);
				SetUIData("Btt_cha_find", sChaIte.iCharacterPart, UIButtonMessage.Trigger.OnClick);
				EditUILabelText("label_cha_find", 10000179); //찾으러 가기
			}
			SetUIButtonEnabled("Btt_cha_find", !bBlock);
			StartCoroutine(InitScrollCharSlot(0));/*OTL*/
			// A character that is not owned stops here, so none of the mode panels below are shown
			// for it.
			return;
		} //캐릭터가 없는경우 빼고 default UI 닫힘
		// The inventory new-marks are hidden, and the equipment set is shown only in the
		// character-info mode.
		ActiveUI("new_mark_inven_rune", false);
		ActiveUI("new_mark_inven_material", false);
		ActiveUI("new_mark_inven_etc", false);/*OTL*/
		ActiveUI("UI_Equipment_set", (m_eDisplayUI == e_DisplayUI.characterinfo));
		switch (m_eDisplayUI)
		{
			case e_DisplayUI.characterinfo:/*OTL*/
				// The equipment and info panels are activated only under the same rebuild
				// condition used above.
				if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter)
				{
					ActiveUI("UI_Equipment");
					ActiveUI("UI_character_info"); //장비 UI
				} /*OTL*/
				// Exactly one upgrade sub-panel and one selected-tab highlight are active,
				// matching m_eUpgradeMenu.
				ActiveUI("ui_cha_info_set", (m_eUpgradeMenu == e_UpgradeMenu.basic));
				ActiveUI("ui_cha_level_upgrade_set", (m_eUpgradeMenu == e_UpgradeMenu.level));
				ActiveUI("ui_cha_mastery_upgrade_set", (m_eUpgradeMenu == e_UpgradeMenu.mastery));
				ActiveUI("ui_cha_star_rank_upgrade_set", (m_eUpgradeMenu == e_UpgradeMenu.rank)); /*OTL*/
				ActiveUI("select_tab_cha_base", (m_eUpgradeMenu == e_UpgradeMenu.basic));
				ActiveUI("select_tab_cha_levelup", (m_eUpgradeMenu == e_UpgradeMenu.level));
				ActiveUI("select_tab_cha_mastery", (m_eUpgradeMenu == e_UpgradeMenu.mastery));
				ActiveUI("select_tab_cha_rank", (m_eUpgradeMenu == e_UpgradeMenu.rank)); /*OTL*/
				// Each of the four tabs calls EH_btn_UI_Status, with its e_UpgradeMenu value
				// stored as click data so the handler knows which tab was pressed.
				EditButtonLinkScript("Tab_cha_base", this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Tab_cha_base", "EH_btn_UI_Status", UIButtonMessage.Trigger.OnClick);
				SetUIData("Tab_cha_base", e_UpgradeMenu.basic, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkScript("Tab_cha_levelup", this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Tab_cha_levelup", "EH_btn_UI_Status", UIButtonMessage.Trigger.OnClick);
				SetUIData("Tab_cha_levelup", e_UpgradeMenu.level, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkScript("Tab_cha_mastery", this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Tab_cha_mastery", "EH_btn_UI_Status", UIButtonMessage.Trigger.OnClick);
				SetUIData("Tab_cha_mastery", e_UpgradeMenu.mastery, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkScript("Tab_cha_rank", this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Tab_cha_rank", "EH_btn_UI_Status", UIButtonMessage.Trigger.OnClick);
				SetUIData("Tab_cha_rank", e_UpgradeMenu.rank, UIButtonMessage.Trigger.OnClick); /*OTL*/
				ActiveUI("label_char_Levelup", false); /*OTL*/ /*레벨업에만 이펙트*/

				// Only the basic tab also refreshes the shared equipment UI before drawing its
				// content.
				switch (m_eUpgradeMenu)
				{
					case e_UpgradeMenu.basic:
						common_equipment_ui();
						disp_characterinfo(sChar, pCha); //장비 기본정보
						break;
					case e_UpgradeMenu.level:
						disp_upgrade_level(sChar, pCha); //장비 기본정보
						break;
					case e_UpgradeMenu.mastery:
						disp_upgrade_mastery(sChar, pCha); //장비 기본정보
						break;
					case e_UpgradeMenu.rank:
						disp_upgrade_rank(sChar, pCha); //장비 기본정보
						break;
				}
				break;
			case e_DisplayUI.upgrade:
				if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter)
				{
					ActiveUI("UI_cha_upgrade_right");
				} //코어 장착 UI
				// When the core inventory popup is open, its list is refreshed in place. Otherwise
				// the equipment detail is shown.
				if (IsExistPopUIName("popup_core_inven_panel(Clone)")) EH_btn_PopupRuneListScroll(null);
				else PopupEquipDetail();/*OTL*/
				break;
			case e_DisplayUI.skill:
				if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter)
				{
					ActiveUI("UI_Skill");
				} /*OTL*/
				// The current skill tab decides which view is drawn. The tabs are wired by method
				// name to disp_skill_levelup and disp_skill_rankup, which take no arguments.
				if (m_eSkillMenu == e_SkillMenu.levelup) disp_skill_levelup();
				else disp_skill_rankup();
				EditButtonLinkScript("Tab_skill_normal", this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Tab_skill_normal", "disp_skill_levelup", UIButtonMessage.Trigger.OnClick);
				ActiveUI("select_tab_skill_normal", (m_eSkillMenu == e_SkillMenu.levelup));
				EditButtonLinkScript("Tab_skill_rankup", this, UIButtonMessage.Trigger.OnClick);
				EditButtonLinkFunction("Tab_skill_rankup", "disp_skill_rankup", UIButtonMessage.Trigger.OnClick);
				ActiveUI("select_tab_skill_rankup", (m_eSkillMenu == e_SkillMenu.rankup));/*OTL*/
				break;
		}
		// The grade-up counter is reset, and ownership is recorded so the next call can run its
		// rebuild check.
		m_iGradeUpCount = 0;
		m_bPrevHaveCharacter = (pCha == null ? false : true);
		RefreshNewMark(true);

		// Joypad focus is set up for this UI root after a 0.1 second delay, and the tutorial check
		// runs after it.
		StartCoroutine( CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init, m_goUIRoot.name));
		{
			CTutorialControl cc = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			StartCoroutine(cc.CheckTutorialEvent(0, m_goUIRoot.name));
		}
	}

	/// <summary>
	/// Switches to the skill level-up tab: it sets the menu state and m_strSelectMenu to
	/// "use_skill", swaps the visible sets, and redraws the skills for iCharacter. pChaInfo is null
	/// for a character the user does not own.
	/// </summary>
	void disp_skill_levelup()
	{
		m_eSkillMenu = e_SkillMenu.levelup;
		m_strSelectMenu = "use_skill";
		ActiveUI("skill_levelup_set");
		ActiveUI("skill_rankup_set", false);
		ActiveUI("select_tab_skill_normal");
		ActiveUI("select_tab_skill_rankup", false);
		CCharacterControl pChar = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sChar = pChar.GetCharacterInfo(iCharacter);
		CCharacter pChaInfo = null;
		foreach (CCharacter pCharacter in CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter)
		{
			if (pCharacter.iCharacterIndex == iCharacter)
			{
				pChaInfo = pCharacter;
				break;
			}
		}
		disp_skill(sChar, pChaInfo);
		// The slot number follows a literal 0, so m_iSelectSkillSlot 2 reselects "group_skill02",
		// keeping the skill that was selected before the tab change.
		EH_btn_skillinfo_active(GetUI("group_skill0" + m_iSelectSkillSlot).gameObject);
	}

	/// <summary>
	/// Mirror of disp_skill_levelup for the rank-up tab. It sets m_strSelectMenu to "use_book" and
	/// shows the rank-up set instead.
	/// </summary>
	void disp_skill_rankup()
	{
		m_eSkillMenu = e_SkillMenu.rankup;
		m_strSelectMenu = "use_book";
		ActiveUI("skill_levelup_set", false);
		ActiveUI("skill_rankup_set");
		ActiveUI("select_tab_skill_normal", false);
		ActiveUI("select_tab_skill_rankup");
		CCharacterControl pChar = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sChar = pChar.GetCharacterInfo(iCharacter);
		CCharacter pChaInfo = null;
		foreach (CCharacter pCharacter in CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter)
		{
			if (pCharacter.iCharacterIndex == iCharacter)
			{
				pChaInfo = pCharacter;
				break;
			}
		}
		disp_skill(sChar, pChaInfo);
		EH_btn_skillinfo_active(GetUI("group_skill0" + m_iSelectSkillSlot).gameObject);
	}

	/// <summary>
	/// Comparison for List.Sort. A negative result places a first. Owned characters get 10000000
	/// and ten times their power, and both are subtracted, so owned characters come first and
	/// stronger ones lead. iOrder is added on top of this.
	/// </summary>
	public static int SortByOrder(stCharacterInfo a, stCharacterInfo b)
	{
		int iAValue = 0;
		int iBValue = 0;
		int iAPower = 0;
		int iBPower = 0; /*OTL*/
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(a.iIndex)) //A
		{
			iAValue = 10000000;
			CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(a.iIndex);
			iAPower = pChar.iCalcPower * 10;
		} /*OTL*/
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(b.iIndex)) //B
		{
			iBValue = 10000000;
			CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(b.iIndex);
			iBPower = pChar.iCalcPower * 10;
		} /*OTL*/
		// Example: a owned with order 3 and power 500, b not owned with order 1, gives 3 - 1 -
		// 10000000 - 5000, which is negative, so a comes first. With both owned, orders 2 and 5
		// and powers 100 and 120, the result is -3 + 200 = 197, so b comes first.
		return a.iOrder - b.iOrder - (iAValue - iBValue) - (iAPower - iBPower);
	}

	/// <summary>
	/// Coroutine that waits fDelay seconds when fDelay is above 0. It then sets up the NGUI scroll
	/// view, adds one slot per active character in sorted order, lays the slots out and highlights
	/// the current character.
	/// </summary>
	public IEnumerator InitScrollCharSlot(float fDelay)
	{
		if (fDelay > 0) yield return new WaitForSeconds(fDelay); /*OTL*/
		Close_UI("move_btt_right"); //업그레이드쪽에서 나올 가능성이 있는데 현재 불필요한 기능(수정하면 고치기) 
		Close_UI("move_btt_left");
		ScrollViewInfo pInfo = new ScrollViewInfo();
		pInfo.goViewStart = GetUI("Char_slot_start").gameObject;
		pInfo.goViewEnd = GetUI("Char_slot_end").gameObject;
		pInfo.goViewBox = GetUI("Char_slot_view").gameObject;
		pInfo.sizeType = ScrollViewInfo.SizeType.NONE; //창 사이즈에 맞춰서
		pInfo.directionType = ScrollViewInfo.DirectionType.HORIZONTAL; //상하
		pInfo.goCellObject = GetUI("character_slot_cell").gameObject;
		pInfo.iCellCountPerLine = 1; //한줄에 몇개
		pInfo.iTotalSlotCount = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count; //전체 몇개
		// The cells-per-line value is capped at the slot count, so it becomes 0 when the user owns
		// no characters.
		if(pInfo.iCellCountPerLine > pInfo.iTotalSlotCount)
		{
			pInfo.iCellCountPerLine = pInfo.iTotalSlotCount;
        }
		EditScrollInfo("character_slot", pInfo); /*OTL*/
		// Press, drag and release on the view box go to the NGUIScroll handlers under the
		// "character_slot" scroll name.
		AddEventTrigger(pInfo.goViewBox.gameObject, EventTriggerType.Pointer, "OnPress");
		EditEventTrigger(pInfo.goViewBox.gameObject, "character_slot", this, EventTriggerType.Pointer, "NGUIScrollPress");
		AddEventTrigger(pInfo.goViewBox.gameObject, EventTriggerType.Pointer, "OnDrag");
		EditEventTrigger(pInfo.goViewBox.gameObject, "character_slot", this, EventTriggerType.Pointer, "NGUIScrollDrag");
		AddEventTrigger(pInfo.goViewBox.gameObject, EventTriggerType.Pointer, "OnRelease");
		EditEventTrigger(pInfo.goViewBox.gameObject, "character_slot", this, EventTriggerType.Pointer, "NGUIScrollRelease");/*OTL*/
		// fx starts at 90 and advances by one cell width per slot. fy is the fixed row height of
		// -102 used for every cell in horizontal mode.
		float fx = 90;
		float fy = -102;
		StartNGUIScrollView("character_slot");
		ActiveUI("Btt_char_next");
		ActiveUI("Btt_char_prev"); /*OTL*/
		float fStartX = fx;
		int iIndex = 0;
		List<stCharacterInfo> lstInfo = null;
		CCharacterControl pChaCon = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl pAdv = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		lstInfo = pChaCon.ListActiveCharacters();
		lstInfo.Sort(SortByOrder); /*OTL*/ //이건 현재 보유중인 캐릭터 전부 가지고옴
		foreach (stCharacterInfo sInfo in lstInfo)
		{
			// The cell is named "character_slot" plus the character index, and it stores that
			// index as click data for EH_btn_select_char_slot.
			AddItemInScrollView("character_slot", sInfo.iIndex); //여긴 index

			GameObject go = GetUI(SbString("character_slot", sInfo.iIndex)).gameObject;
			SetUIData(go, sInfo.iIndex, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkScript(go, this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction(go, "EH_btn_select_char_slot", UIButtonMessage.Trigger.OnClick);
			Transform userTr;
			// In horizontal mode, each cell sits at (0, -102) and its illustration is moved to
			// -fx. fx then grows by cellBounds.size.x.
			if (pInfo.directionType == ScrollViewInfo.DirectionType.HORIZONTAL)
			{
				go.transform.localPosition = new Vector3(0, fy, 0);
				userTr = GetUI(SbString("uISp_CharIllust", sInfo.iIndex)).transform;
				if (userTr != null)
				{
					userTr.localPosition = new Vector3(-fx, 0, 0);
				}
				fx += pInfo.cellBounds.size.x;
			}
			else
			{
				go.transform.localPosition = new Vector3(fx, 0, 0);
				userTr = GetUI(SbString("uISp_CharIllust", sInfo.iIndex)).transform;
				if (userTr != null)
				{
					userTr.localPosition = new Vector3(0, 0, 0);
				}
				fy -= pInfo.cellBounds.size.y;
			} /*OTL*/
			// New-character and grade-up marks are shown when the user's lists of new and advanced
			// indices contain this character.
			ActiveUI(SbString("charslot_new_mark", sInfo.iIndex), CSingleton<CClient>.Instance.pUser.pUserInfo.lstNewCharacterIndex.Contains(sInfo.iIndex));
			ActiveUI(SbString("char_slot_new_mark_grade_up", sInfo.iIndex), CSingleton<CClient>.Instance.pUser.pUserInfo.lstNewAdvanceCharacterIndex.Contains(sInfo.iIndex));
			// A character the user does not own gets a black-and-white icon chosen by attack type,
			// a silhouette illustration, the "not summoned" details button and the piece bars.
			if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(sInfo.iIndex)) //보유하지 않은 캐릭터
			{
				EditUILabelText(go.transform.Find("1_button_char_lv_details/label_not_char_lv_details").GetComponent<UILabel>(), 10000221); //미소환
				SetUISprite(go.transform.Find("1_button_char_lv_details/uisprite_not_char_lv_details"), "button_char_lv_details");
				if (sInfo.eUIType == stCardInfo.e_AttackType.melee)
				{
					SetUISprite(go.transform.Find("CharacterIcon"), "UIT_Icon_Char_blade_BW");
				}
				else
				{
					SetUISprite(go.transform.Find("CharacterIcon"), "UIT_Icon_Char_gun_BW");
				}
				SetUISprite(userTr.gameObject, SbString("uISp_CharIllust", sInfo.iIndex, "_BW")); //실루엣
				ActiveUI(go.transform.Find("UIS_char_lever"));

				ActiveUI(go.transform.Find("1_button_char_lv_details"), true);
				ActiveUI(go.transform.Find("uisprite_LvBar"));
				ActiveUI(go.transform.Find("uisprite_piece_bar"));
				ActiveUI(go.transform.Find("2_piece_min"));
				ActiveUI(go.transform.Find("4_piece_max"));
				ActiveUI(go.transform.Find("piece_num"));
				ActiveUI(go.transform.Find("label_type"), false);
			}
			else
			{
				// The owned record is found by linear search. CheckCharacter has just confirmed
				// ownership, so the record is used without a null check.
				CCharacter pCharacter = null;
				foreach(CCharacter pCharacter1 in CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter)
				{
					if(pCharacter1.iCharacterIndex == sInfo.iIndex)
                    {
						pCharacter = pCharacter1;
						break;
                    }
                }
				SetUISprite(go.transform.Find("CharacterIcon"), SbString(pAdv.GetStatusIconName(pCharacter.btMastery), "_Type"));
				EditUILabelText("label_type", pAdv.GetMasterySimpliyTextCode(pCharacter.btMastery));/*OTL*/

				ActiveUI(go.transform.Find("UIS_char_lever"));
				EditUILabelText(userTr.Find("UIL_char_lever"), pCharacter.sLevel.ToString());
				ActiveUI(go.transform.Find("1_button_char_lv_details"), false);
				ActiveUI(go.transform.Find("uisprite_LvBar"));
				// The level bar fill is the level measured against CDefine.LIMIT_COMMON_LEVEL.
				float fValue = CDefine.CalPercent(CDefine.LIMIT_COMMON_LEVEL, pCharacter.sLevel);
				EditUISpriteFillAmount(go.transform.Find("uisprite_LvBar"), fValue);
				// At CDefine.MAX_GRADE or above, the piece progress is hidden and only the max
				// marker is shown. Below it, the bar and the "fGrade / iGradeMax" label show grade
				// progress.
				if (pCharacter.btGrade >= CDefine.MAX_GRADE)
				{
					ActiveUI(go.transform.Find("uisprite_piece_bar"), false);
					ActiveUI(go.transform.Find("2_piece_min"), false);
					ActiveUI(go.transform.Find("4_piece_max"));
					ActiveUI(go.transform.Find("piece_num"), false);
				}
				else
				{
					ActiveUI(go.transform.Find("uisprite_piece_bar"));
					ActiveUI(go.transform.Find("2_piece_min"));
					ActiveUI(go.transform.Find("4_piece_max"), false);
					ActiveUI(go.transform.Find("piece_num"));
					EditUISpriteFillAmount(go.transform.Find("uisprite_piece_bar"), pCharacter.fGrade);
					EditUILabelText(go.transform.Find("piece_num"), SbString(pCharacter.fGrade, " / ", pCharacter.iGradeMax));
				}
			}
		}
		// The background width equals the total advance of fx. For example, four cells 150 wide
		// end fx at 690, which gives width 600 and puts the end marker at 678.
		if (pInfo.directionType == ScrollViewInfo.DirectionType.HORIZONTAL)
		{
			GetUI("character_slot_back").transform.localScale = new Vector3(fx - fStartX, 200, 0);
		}
		else
		{
			GetUI("character_slot_back").transform.localScale = new Vector3(200, (-fy) - (-102), 0);
		}
		GetUI("character_slot_back").transform.localPosition = new Vector3(0, -102, 0);
		GetUI("character_slot_start").transform.localPosition = new Vector3(fStartX, -102, 0);
		GetUI("character_slot_end").transform.localPosition = new Vector3(fx - 12, -102, 0); /*OTL*/
		EditButtonLinkScript("Btt_char_next", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_char_next", "EH_btn_ChaScrollNext", UIButtonMessage.Trigger.OnClick);
		EditButtonLinkScript("Btt_char_prev", this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_char_prev", "EH_btn_ChaScrollPrev", UIButtonMessage.Trigger.OnClick);/*OTL*/
		// The current character's slot gets its index as data and is given the selected color, so
		// the highlight follows iCharacter after each rebuild.
		EH_btn_SetScroll(pInfo.goViewBox);
		Transform parentTr = GetUI(SbString("character_slot", iCharacter)).transform;
		SetUIData(parentTr, iCharacter);
		ScrollSetSlotColor(parentTr);
	}

	/// <summary>
	/// Slot click handler. data is the clicked slot GameObject, and its OnClick data is the
	/// character index stored by InitScrollCharSlot. A missing index or a click on the current
	/// character does nothing.
	/// </summary>
	void EH_btn_select_char_slot(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick); //chaIndex
		if (iCharacter == iIndex)
		{
			return;
		} /*OTL*/
		// The core slot selection and the chosen core list are cleared so they do not carry over
		// to the new character.
		m_iSelectCoreSlot = -1;
		m_lstSelectUseCoreIndex.Clear();
		iCharacterPrev = iCharacter;
		// iCharacter must change before swap_character runs, because that method reads it
		// throughout.
		iCharacter = iIndex; //0. 선택한 캐릭터 (이후 현재as화면에있는 캐릭터 다 끄고 선택된거만 켜기)/*OTL*/
		// All loaded models of the new character are shown and all models of the previous one are
		// hidden, with CLockPosition stopped on each. A skin not yet loaded is handled by
		// swap_character's load path.
		foreach (int iKey in m_DicUnit[iCharacter].Keys)
		{
			m_DicUnit[iCharacter][iKey].pVisual.pGameObject.SetActive(true);
			CLockPosition pLock = (CLockPosition)m_DicUnit[iCharacter][iKey].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
			if (pLock != null) pLock.Stop();
		}
		foreach (int iKey in m_DicUnit[iCharacterPrev].Keys)
		{
			m_DicUnit[iCharacterPrev][iKey].pVisual.pGameObject.SetActive(false);
			CLockPosition pLock = (CLockPosition)m_DicUnit[iCharacterPrev][iKey].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
			if (pLock != null) pLock.Stop();
		}
		swap_character();
		Set_char_detail_Info();
	}
}
