/*
 * Shows a team buff popup with two tabs, all buffs and set buffs, listing each buff's name, text
 * and the characters linked to it. Start creates the popup once, binds close and the two tab
 * buttons, and shows the new mark from CGlobalUI.bOnAlarmNewTeamBuff before running InitScroll.
 * Each tab button carries its e_BuffMenu value as data. InitScroll fetches the buff list for
 * m_eBuffMenu, removes surplus grid rows, creates missing ones and fills up to seven character
 * slots per row. Opening the set tab clears the new-buff flag and saves the account.
 * EH_btn_team_buff rebuilds the list only when the tab actually changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CChildTeamBuffUI : CChildUI
{
	public enum e_BuffMenu
	{
		all = 0,
		set,
	}

	/// <summary>
	/// new e_BuffMenu() is the zero value, all, so the popup opens on the all tab.
	/// </summary>
	e_BuffMenu m_eBuffMenu  = new e_BuffMenu();
	/// <summary>
	/// Replaced by each InitScroll run with the list for the current tab.
	/// </summary>
	List<stTeamBuff> m_lstTeamBuff = new List<stTeamBuff>();

	void OnDestroy()
	{
	}

	void Awake()
	{
	}
	
	// Use this for initialization
	public void Start ()
	{
		string strIndex = "_buff";
		// This existence check appends the "_buff" suffix to the clone name.
		if( m_CUI.GetUI("popup_hunter_buff_panel(Clone)"+strIndex) == null )
		{
			GameObject newGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_hunter_buff_panel"));
			m_CUI.AddDynamicUI( newGameObject.transform, "Anchor", strIndex );
			m_CUI.AddPopupUI( newGameObject.name, EChildID.teamBuff );
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_all_buff", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_all_buff", strIndex), "EH_btn_team_buff", UIButtonMessage.Trigger.OnClick);
		// The tab value stored here is what EH_btn_team_buff reads back to choose the tab.
		m_CUI.SetUIData(m_CUI.SbString("Btt_all_buff", strIndex), e_BuffMenu.all, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_setting_buff", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_setting_buff", strIndex), "EH_btn_team_buff", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("Btt_setting_buff", strIndex), e_BuffMenu.set, UIButtonMessage.Trigger.OnClick);

		m_CUI.ActiveUI( m_CUI.SbString("new_mark_setting_buff", strIndex), CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff );

		StartCoroutine( InitScroll(0f) );
	}

	void Update()
	{

	}

	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds( fDelay );

		string strIndex = "_buff";
		// Stops without building anything if the grid is not present.
		if( m_CUI.GetUI(m_CUI.SbString("select_hunter_buff_grid", strIndex)) == null )
		{
			yield break;
		}

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/buff_element");
		GameObject newColume = null;

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		// Passes true when the set tab is active.
		m_lstTeamBuff = pAdvanceControl.GetTeamBuff( m_eBuffMenu == e_BuffMenu.set, CSingleton<CClient>.Instance.pUser.pUserInfo );

		// Rows are named by list index, so surplus ones are removed by index: a grid of 5 rows
		// with 3 buffs removes rows 3 and 4.
		int iChildCount = m_CUI.GetUIGridChildCount( m_CUI.SbString("select_hunter_buff_grid", strIndex) );
		// 현재 그리드 보다 컬럼이 더 적을 때
		for( int i = m_lstTeamBuff.Count; i < iChildCount; ++i )
		{
			// 현재 컬럼에 맞춰서 UI 감소 
			m_CUI.RemoveDynamicUI( m_CUI.SbString("buff_element(Clone)", i), true );
		}

		// The empty-list message is shown only when there are no buffs.
		m_CUI.ActiveUI( m_CUI.SbString("txt_hunter_buff_not_anymore", strIndex), m_lstTeamBuff.Count <= 0 );
		m_CUI.ActiveUI( m_CUI.SbString("sprite_all_buff", strIndex), m_eBuffMenu == e_BuffMenu.all );
		m_CUI.ActiveUI( m_CUI.SbString("sprite_setting_buff", strIndex), m_eBuffMenu == e_BuffMenu.set );
		// 새로운 팀버프 등록이 있을 경우
		if( m_eBuffMenu == e_BuffMenu.set && CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff == true ) 
		{
			// 새로운 팀버프 등록 UI Off 로 처리
			CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff = false;
			CSingleton<CFileControl>.Instance.SaveAccount();
			m_CUI.ActiveUI( m_CUI.SbString("new_mark_setting_buff", strIndex), CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff );
			if (CSingletonMono<CChildFormationUI>.Instance != null)
			{
				CSingletonMono<CChildFormationUI>.Instance.RefreshNewMark();
			}
		}
	
		for(int i = 0; i < m_lstTeamBuff.Count; i++)
		{
			// Existing rows are reused by index name; only missing indexes are instantiated and
			// added under the grid with suffix i.
			if( m_CUI.GetUI( m_CUI.SbString("buff_element(Clone)", i) ) == null )
			{
				newColume = (GameObject)Instantiate(go);
				m_CUI.AddDynamicUI( newColume.transform, m_CUI.SbString("select_hunter_buff_grid", strIndex), i.ToString() );
			}

			m_CUI.EditUILabelText(m_CUI.SbString("txt_buff_name", i) , m_lstTeamBuff[i].iCodeName );

			string strBuff = pLangControl.GetText( m_lstTeamBuff[i].iCodeBuff );
			// Replaces the "[value]" placeholder with the floored buff value, e.g. 12.7 becomes
			// "12".
			strBuff = strBuff.Replace( "[value]", ( (int)Mathf.FloorToInt( m_lstTeamBuff[i].fValue ) ).ToString() );
			m_CUI.EditUILabelText(m_CUI.SbString("txt_buff_content", i) , strBuff );

			// The type label is shown with bracketed text for all and self buffs and hidden for
			// any other set type.
			if( m_lstTeamBuff[i].eSetType == stTeamBuff.e_SetBuff.all )
			{
				m_CUI.ActiveUI( m_CUI.SbString("txt_buff_type", i), true );
				m_CUI.EditUILabelText(m_CUI.SbString("txt_buff_type", i), m_CUI.SbString("[",pLangControl.GetText(20001578),"]") );
			}
			else if( m_lstTeamBuff[i].eSetType == stTeamBuff.e_SetBuff.self )
			{
				m_CUI.ActiveUI( m_CUI.SbString("txt_buff_type", i), true );
				m_CUI.EditUILabelText(m_CUI.SbString("txt_buff_type", i), m_CUI.SbString("[",pLangControl.GetText(20001577),"]" ) );
			}
			else
			{
				m_CUI.ActiveUI( m_CUI.SbString("txt_buff_type", i), false );
			}

			// Each row has seven fixed slots named by slot j and row i; with 3 characters, slots
			// 0–2 are filled and 3–6 hidden.
			for( int j = 0; j < 7; ++j )
			{
				if( m_lstTeamBuff[i].lstCharacter.Count > j )
				{
					m_CUI.ActiveUI( m_CUI.SbString("character_", j, i), true );
					stCharacterInfo pInfo = pCharacterControl.GetCharacterInfo( m_lstTeamBuff[i].lstCharacter[j] );

					m_CUI.EditUISprite(m_CUI.SbString("buff_hunter_image_", j, i), pInfo.strIcon );
					bool bGetcharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter( pInfo.iIndex );
					// Owned characters show white with their rarity frame; others are gray without
					// it.
					if(bGetcharacter)
					{
						m_CUI.SetColor(m_CUI.SbString("buff_hunter_image_", j, i), Color.white);
						m_CUI.ActiveUI(m_CUI.SbString("buff_hunter_rarity_", j, i), true);
					}
					else
					{
						m_CUI.SetColor(m_CUI.SbString("buff_hunter_image_", j, i), Color.gray);
						m_CUI.ActiveUI(m_CUI.SbString("buff_hunter_rarity_", j, i), false);
					}

					m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_element_", j, i), m_CUI, UIButtonMessage.Trigger.OnPress);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_element_", j, i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
					// The character's item index is the data for the detail view on press and
					// release.
					m_CUI.SetUIData(m_CUI.SbString("Btt_hunter_element_", j, i), pInfo.iCharacterItem, UIButtonMessage.Trigger.OnPress);

					m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_element_", j, i), m_CUI, UIButtonMessage.Trigger.OnRelease);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_element_", j, i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
					m_CUI.SetUIData(m_CUI.SbString("Btt_hunter_element_", j, i), pInfo.iCharacterItem, UIButtonMessage.Trigger.OnRelease);
				}
				else
				{
					m_CUI.ActiveUI( m_CUI.SbString("character_", j, i), false );
				}
			} 
		} 
		// Scroll bounds are forced and the grid repositioned after every row is filled.
		m_CUI.StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce( m_CUI.SbString("select_hunter_buff_panel", strIndex), 0f ) );
		m_CUI.SetUIGridRepositionNow( m_CUI.SbString("select_hunter_buff_grid", strIndex), true );
	}

	void EH_btn_team_buff(object data)
	{
		if( m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null )
		{	return;	}

		e_BuffMenu eBuffMenu = (e_BuffMenu)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		// Clicking the tab already shown does nothing.
		if( m_eBuffMenu == eBuffMenu )
		{	return;	}

		m_eBuffMenu = eBuffMenu;
		StartCoroutine( InitScroll(0f) );
	}
}
