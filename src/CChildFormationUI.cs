/*
 * Edits the player's pve team in a popup, working on a local copy until the player saves. Start
 * builds the popup, wires its buttons, hides slot locks by hunter rank and copies the stored pve
 * team into m_pTeamInfo. Auto-formation, selecting a character and discarding a slot each change
 * only that copy and then call DisplayTeamMatch. DisplayTeamMatch redraws the five team slots, the
 * power label and the save button, then starts InitScroll to rebuild the character list. Saving
 * copies the working team back to the user's pve team, writes the file and closes the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildFormationUI : CChildUI 
{
	
//------------------------------------------------------------------------
//		Variables 
//------------------------------------------------------------------------	
	cTeamInfo m_pPrevTeamInfo = new cTeamInfo();
	/// <summary>
	/// Working team that every handler edits; the user's stored pve team changes only in
	/// EH_btn_SaveFormation.
	/// </summary>
	cTeamInfo m_pTeamInfo = new cTeamInfo();
	
	/// <summary>
	/// Passed as the last SbString argument for every UI name this class looks up or registers, so
	/// lookups match the objects added with AddDynamicUI under the same index.
	/// </summary>
	string m_strIndex = "formationUI";
	
//------------------------------------------------------------------------
//		MonoBehaviour Methods 
//------------------------------------------------------------------------	
	void OnDestroy()
	{
	}

	void Awake()
	{
	}

	void Start()
	{
		// Clears the new-character alarm on opening and saves the account so the cleared flag is
		// stored.
		if(CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter == true)
		{
			CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter = false;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}

		// Instantiates the popup only when it is not already present, so opening it again does not
		// add a second copy.
		if(m_CUI.GetUI(m_CUI.SbString("demong3_formation_setting_set(Clone)",m_strIndex)) == null)
		{
			GameObject formationUIPrefab = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_setting_set")) as GameObject;
			m_CUI.AddDynamicUI(formationUIPrefab.transform, "Anchor", m_strIndex);
			m_CUI.AddPopupUI(formationUIPrefab.name, CChildUI.EChildID.formation);
		}
		// The close button calls into m_CUI, while the auto and save buttons call into this
		// script.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_formation_setting_set", m_strIndex),m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_formation_setting_set",m_strIndex),"RemovePopupUI");

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_formation",m_strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_formation",m_strIndex), "EH_btn_AutoFomation");

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_save_formation",m_strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_save_formation",m_strIndex), "EH_btn_SaveFormation");
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_buff",m_strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_buff",m_strIndex), "EH_btn_goTeamBuff");
	
		// Rank thresholds match the team limits used elsewhere: below 4 allows 3 members, below 10
		// allows 4, and 10 or more allows 5.
		if(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank >= 4)
		{
			m_CUI.ActiveUI(m_CUI.SbString(m_CUI.SbString("slot_5line_lock01"),m_strIndex),false);
			m_CUI.ActiveUI(m_CUI.SbString(m_CUI.SbString("txt_slot_5line_lock01"),m_strIndex),false);
		}
		if(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank >= 10)
		{
			m_CUI.ActiveUI(m_CUI.SbString(m_CUI.SbString("slot_6line_lock02"),m_strIndex),false);
			m_CUI.ActiveUI(m_CUI.SbString(m_CUI.SbString("txt_slot_6line_lock02"),m_strIndex),false);
		}

		m_CUI.ActiveUI(m_CUI.SbString("txt_team_buff",m_strIndex), false);


		// Fills the working team from the stored pve team; the save button stays disabled until
		// the two differ.
		m_pTeamInfo.Copy(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve));
		
		DisplayTeamMatch();
		RefreshNewMark();
	}

	public void RefreshNewMark()
	{
		m_CUI.ActiveUI(m_CUI.SbString("new_mark_formation_buff",m_strIndex),CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff);
	}

//------------------------------------------------------------------------
//		CustomMethod 
//---------------------------------------------------	---------------------
	//set team
	public static int SortByOrderAutoFomation(CCharacter a, CCharacter b)
	{
		// Sorts by iCalcPower, highest first, with the iOrder difference added in. With a at power
		// 100 and order 2 and b at power 90 and order 1, the result is 90-100+2-1 = -9, so a comes
		// first. Because the terms are summed, a large order gap can outweigh a small power gap.
		// With a at 100 and order 5 and b at 98 and order 1, the result is 98-100+5-1 = 2, so b
		// comes first.
		return b.iCalcPower - a.iCalcPower + a.sCharacterInfo.iOrder - b.sCharacterInfo.iOrder;
	}
	void EH_btn_AutoFomation(object data)
	{
		// Takes the snapshot before the reset, so the comparison below sees the team as it was
		// before auto-formation.
		m_pPrevTeamInfo.Reset();
		m_pPrevTeamInfo.Copy(m_pTeamInfo);

		m_pTeamInfo.Reset();
		
		// This is the live user info; its characters are copied into lstNewCha so that sorting
		// does not reorder the user's own list.
		CUserInfo clonedData = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		List<CCharacter> lstNewCha = new List<CCharacter>();
		
		CCharacter ch = null;
		int i;
		for (i=0; i<clonedData.lstCharacter.Count; i++)
		{
			ch = clonedData.lstCharacter[i];
			lstNewCha.Add(ch);
		}
		    
		lstNewCha.Sort(SortByOrderAutoFomation);

		// Team size cap by hunter rank, matching the thresholds that hide the slot locks in Start.
		int limitTeamCount = 5;
		if(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank < 4)
		{
			limitTeamCount = 3;
		}
		else if(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank < 10)
		{
			limitTeamCount = 4;
		}
		// Walks the whole sorted list but adds only while the team is below the cap, so the
		// strongest characters fill it.
		for (int j = 0; j < lstNewCha.Count; j++)
		{
			if(m_pTeamInfo.CharacterCount() < limitTeamCount)
			{
				ch = lstNewCha[j];
				m_pTeamInfo.AddTeamCharacter(ch.iCharacterIndex, 0);
				
				cTeamCharacter leader = m_pTeamInfo.GetTeamCharacter(ch.iCharacterIndex);
				if(leader != null)
				{
					// A character already in the previous team does not flash; only changed slots
					// are highlighted.
					if(!m_pPrevTeamInfo.IsSameCharacter(leader))
					{
						//Change Color
						m_CUI.AddImpactUI(m_CUI.SbString("team_slot",leader.btSlot + 1, m_strIndex), 0.0f, 0.2f, true, false);
					}
				}
			}
		}
		
		// If the user has no characters, the team stays empty and a centre system message is shown
		// for 2 seconds.
		if(m_pTeamInfo.CharacterCount() == 0)
		{
			CSystemMessageControl pCSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl pCLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			pCSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pCLanguageControl.GetText(20001213));

		}
		DisplayTeamMatch();
	}
	/// <summary>
	/// Slots are keyed by byte index 0 to 4 in dicTeamCharacter, while their UI names are one-based
	/// (i + 1).
	/// </summary>
	void DisplayTeamMatch()
	{
		CAdvanceControl pCAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		for (byte i=0; i<5; i++)
		{
			if(m_pTeamInfo.dicTeamCharacter.ContainsKey(i))
			{
				CCharacter pCCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[i].iCharacterIndex);
				m_CUI.ActiveUI(m_CUI.SbString("team_slot", i + 1, m_strIndex), true);
				m_CUI.EditUISprite(m_CUI.SbString("slot_image0", i + 1, m_strIndex), pCCharacter.sCharacterInfo.strIcon);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_Lv0", i + 1, m_strIndex), m_CUI.SbString("Lv.", pCCharacter.sLevel));
				// Stars 1 to 7 are shown up to btGrade; grade 3 turns stars 1 to 3 on and stars 4
				// to 7 off.
				for (byte j = 1; j < 8; j++)
				{
					m_CUI.ActiveUI(m_CUI.SbString("slot_star0", i + 1, "_0", j, m_strIndex), (pCCharacter.btGrade >= j));
				}
				m_CUI.SetColor(m_CUI.SbString("slot_rarity_line_0", i + 1, m_strIndex),pCAdvanceControl.GetMasteryColor(pCCharacter.btMastery));

				m_CUI.EditButtonLinkScript(m_CUI.SbString("team_slot", i + 1, m_strIndex), this); // button
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("team_slot", i + 1, m_strIndex), "EH_btn_team_discard");
				// Stores the slot byte on the slot button; EH_btn_team_discard reads it back with
				// a byte cast, so the stored type must stay byte.
				m_CUI.SetUIData(m_CUI.SbString("team_slot", i + 1, m_strIndex), m_pTeamInfo.dicTeamCharacter[i].btSlot);

				if(pCCharacter.btMasterRank > 0)
				{
					m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), true);
					m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), m_CUI.SbString("+", pCCharacter.btMasterRank));
					m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), pCAdvanceControl.GetMasteryColor(pCCharacter.btMastery));
				}
				else
					m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), false);
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("team_slot", i + 1, m_strIndex), false);
			}
		}
		
		m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num",m_strIndex), m_CUI.InsertComma(m_pTeamInfo.CalcTeamPower(CSingleton<CClient>.Instance.pUser.pUserInfo).ToString()));
		// Save is enabled only when the team has members and differs from the stored pve team.
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_save_formation",m_strIndex), m_pTeamInfo.dicTeamCharacter.Count > 0 && !CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve).Equal(m_pTeamInfo));
		// Each redraw also rebuilds the list so its check marks follow the working team.
		StartCoroutine(InitScroll(0.0f));
	}
	//UIList
	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		
		// Stops if the grid is gone, for example when the popup has already been closed.
		if(m_CUI.GetUI(m_CUI.SbString("select_pvp_cha_grid",m_strIndex)) == null)
			yield break;
		
		GameObject objItemPrefab = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_item");
		GameObject objChaItem = null;
		
		CCharacterControl pCCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl pCAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		List<stCharacterInfo> lstNewInfo = new List<stCharacterInfo>();
		// Only active character infos are listed, in CCharacterUI.SortByOrder order.
		foreach (int i in pCCharacterControl.dicCharacterInfo.Keys)
		{
			if(!pCCharacterControl.dicCharacterInfo[i].bActive)
				continue;
			
			lstNewInfo.Add(pCCharacterControl.dicCharacterInfo[i]);
		}
		lstNewInfo.Sort(CCharacterUI.SortByOrder);

		// A new grid starts every 5 entries. Entry k goes to grid k/5 + 1 and to cha_slot k%5 in
		// that grid; entry 7, for example, lands in grid 2 at cha_slot 2.
		int iSlotIndex = 0;// select character grid count view limit is 5
		int iGridIndex = 0;// select character grid count view limit is 5 and each grid.
		int iItemIndex = 0;  // just sort, item unique index
		
		for (int i = 0; i < lstNewInfo.Count; i++)
		{
			if (iSlotIndex % 5 == 0) // generate grid 
			{
				iGridIndex++;
				iItemIndex = 0;
				if(m_CUI.GetUI(m_CUI.SbString("demong3_formation_cha_slot(Clone)", iGridIndex, m_strIndex)) == null)
				{
					GameObject objGrid = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_cha_slot")) as GameObject;
					m_CUI.AddDynamicUI(objGrid.transform, m_CUI.SbString("select_pvp_cha_grid",m_strIndex), m_CUI.SbString(iGridIndex, m_strIndex));
				}
			}
			
			iSlotIndex++;
			iItemIndex++;
			
			stCharacterInfo stInfo = lstNewInfo[i];
			int idCharacter = stInfo.iIndex;
			
			//generate prefab
			if(m_CUI.GetUI(m_CUI.SbString("demong3_formation_item(Clone)", idCharacter, m_strIndex)) == null)
			{
				objChaItem = (GameObject)Instantiate(objItemPrefab);
				m_CUI.AddDynamicUI(objChaItem.transform, m_CUI.SbString("cha_slot", iItemIndex - 1, iGridIndex, m_strIndex), m_CUI.SbString(idCharacter, m_strIndex));
			}

			m_CUI.EditUISprite(m_CUI.SbString("team_item_image",idCharacter, m_strIndex), stInfo.strIcon);

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character",idCharacter, m_strIndex), this); // button
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character",idCharacter, m_strIndex), "EH_btn_team_select");
			// Stores the character id on the button; EH_btn_team_select reads it back with an int
			// cast.
			m_CUI.SetUIData(m_CUI.SbString("Btt_Character",idCharacter, m_strIndex), idCharacter);
			
			m_CUI.ActiveUI(m_CUI.SbString("team_item_select",idCharacter, m_strIndex), false);
			m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check",idCharacter, m_strIndex), false);
			
			m_CUI.ActiveUI(m_CUI.SbString("new_mark_team_item",idCharacter, m_strIndex), false);

			// Owned characters show their level and grade stars in white. Unowned ones are grayed
			// out with btMinimunRank stars, and EH_btn_team_select ignores them.
			if(CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(idCharacter))
			{
				CCharacter pCCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(idCharacter);
				m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv",idCharacter, m_strIndex), true); 
				m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv",idCharacter, m_strIndex), m_CUI.SbString("Lv.", pCCharacter.sLevel));

				for (byte j = 1; j < 8; j++)
				{
					m_CUI.ActiveUI(m_CUI.SbString("team_item_star",j,idCharacter, m_strIndex), (pCCharacter.btGrade >= j));
					if(pCCharacter.btGrade >= j)
					{
						m_CUI.SetColor(m_CUI.SbString("team_item_star", j, idCharacter, m_strIndex), Color.white);
					}
				}

				// Selection and check marks show whether the character is in the working team, not
				// the saved one.
				bool bSet = m_pTeamInfo.CheckTeam(idCharacter);
				m_CUI.SetColor(m_CUI.SbString("team_item_image",idCharacter, m_strIndex), Color.white);
				m_CUI.ActiveUI(m_CUI.SbString("team_item_select",idCharacter, m_strIndex), bSet);
				m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check",idCharacter, m_strIndex), bSet);
				m_CUI.SetColor(m_CUI.SbString("team_rarity_line",idCharacter, m_strIndex),pCAdvanceControl.GetMasteryColor(pCCharacter.btMastery));

				if(pCCharacter.btMasterRank > 0)
				{
					m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity",idCharacter, m_strIndex), true);
					m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity",idCharacter, m_strIndex), m_CUI.SbString("+", pCCharacter.btMasterRank));
					m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity",idCharacter, m_strIndex), pCAdvanceControl.GetMasteryColor(pCCharacter.btMastery));
				}
				else
					m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity",idCharacter, m_strIndex), false);
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv",idCharacter, m_strIndex), false);
				m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity",idCharacter, m_strIndex), false);
				for (byte j = 1; j < 8; j++)
				{
					m_CUI.ActiveUI(m_CUI.SbString("team_item_star",j,idCharacter, m_strIndex), (stInfo.btMinimunRank >= j));
					if(stInfo.btMinimunRank >= j)
					{
						m_CUI.SetColor(m_CUI.SbString("team_item_star",j,idCharacter, m_strIndex), Color.gray);
					}
				}
				m_CUI.SetColor(m_CUI.SbString("team_item_image",idCharacter, m_strIndex), Color.gray);
			}
		}
		
		// Once every item is placed, restricts the scroll view to its bounds and repositions the
		// grid.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_pvp_cha_Panel",m_strIndex), 0.0f));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_pvp_cha_grid",m_strIndex), true);
	}

	//esc
	public override bool Escape()
	{
		return false ;
	}


//------------------------------------------------------------------------
//		Event
//------------------------------------------------------------------------
	void Update()
	{
	}
	
	void EH_btn_team_select(object data)
	{
		// data is the clicked button's GameObject; its name is the key for the value stored with
		// SetUIData.
		if (m_CUI.GetUIData(((GameObject)data).name) == null)
			return;
		
		int idCharacter = (int)m_CUI.GetUIData(((GameObject)data).name);
		
		if(!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(idCharacter))
			return;
		
		// A character already in the team is removed from its slot; otherwise it is added if the
		// team is below the rank cap.
		cTeamCharacter teamLeader = m_pTeamInfo.GetTeamCharacter(idCharacter);
		if(teamLeader != null)
		{
			m_pTeamInfo.RemoveTeamAuto(teamLeader.btSlot);
			DisplayTeamMatch();
		}
		else
		{
			// When the team is full at rank below 10, a message is shown and nothing is added. At
			// rank 10 or more the cap is 5, and a click on a full team adds nothing and shows no
			// message.
			int limitTeamCount = 5;
			if(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank < 4)
			{
				limitTeamCount = 3;
				
				if(m_pTeamInfo.CharacterCount() >= limitTeamCount)
				{
					CSystemMessageControl pCSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
					CLanguageControl pCLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
					pCSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pCLanguageControl.GetText(20000792));

				}
			}
			else if(CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank < 10)
			{
				limitTeamCount = 4;
				
				if(m_pTeamInfo.CharacterCount() >= limitTeamCount)
				{
					CSystemMessageControl pCSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
					CLanguageControl pCLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
					pCSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pCLanguageControl.GetText(20000795));

				}
			}
			
			if(m_pTeamInfo.CharacterCount() < limitTeamCount)
			{
				// The new member's slot flashes once it has been placed, and the view is then
				// redrawn.
				m_pTeamInfo.AddTeamCharacter(idCharacter, 0);

				teamLeader = m_pTeamInfo.GetTeamCharacter(idCharacter);
				if(teamLeader != null)
				{
					//Change Color
					m_CUI.AddImpactUI(m_CUI.SbString("team_slot",teamLeader.btSlot + 1, m_strIndex), 0.0f, 0.2f, true, false);
				}
				DisplayTeamMatch();
			}

		}
	}
	
	void EH_btn_team_discard(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name) == null)
			return;
		
		// Slot index stored by DisplayTeamMatch on the team_slot button.
		byte btSlotIndex = (byte)m_CUI.GetUIData(((GameObject)data).name);
		
		m_pTeamInfo.RemoveTeamAuto(btSlotIndex);
		DisplayTeamMatch();
	}

	void EH_btn_SaveFormation()
	{
		// The stored team, leader character and save file are written only when the working team
		// differs from the stored pve team. The main and character UIs are refreshed only if their
		// instances exist.
		if(!CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve).Equal(m_pTeamInfo))
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve).Copy(m_pTeamInfo);
			CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex = m_pTeamInfo.GetLeaderCharacter();

			CSingleton<CFileControl>.Instance.SaveFile(false, false);

			if(CSingletonMono<CMainUI>.Instance != null)
			{
				CSingletonMono<CMainUI>.Instance.ResetMainCharacter();
			}
			
			if(CSingletonMono<CCharacterUI>.Instance != null)
			{
				CSingletonMono<CCharacterUI>.Instance.StartCoroutine(CSingletonMono<CCharacterUI>.Instance.InitScrollCharSlot(0.0f));
			}
		}

		// Stat points are reset and the popup is closed whether or not the team changed.
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint();  // stat point allocation init

		m_CUI.RemovePopupUI(m_CUI.SbString("demong3_formation_setting_set(Clone)", m_strIndex), true);
	}

}
