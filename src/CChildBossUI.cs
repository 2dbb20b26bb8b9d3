/*
 * Builds the boss-dungeon selection popup. Start reuses or instantiates the popup prefab,
 * registers it as the boss child popup, wires its close button and then starts InitScroll.
 * InitScroll fills one grid element per boss dungeon map using the map, card and user data, and
 * decides for each map whether it is locked, cleared today or playable. It then draws each map's
 * HP bar and result stars, picks one map to focus and scrolls the panel to it. The grid and panel
 * names used in InitScroll must exist inside the prefab, so Start has to attach it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildBossUI : CChildUI 
{
	public CChildBossUI()
	{
		
	}

	void OnDestroy ()
	{

	}

	void Awake ()
	{

	}

	void Start()
	{
		// An existing clone means the popup is already open, so only its child id is reassigned
		// and no second copy is created.
		if( m_CUI.GetUI( "demong_dungeon_boss_set(Clone)") == null)
		{
			GameObject Boss = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_boss_set")) as GameObject;
			
			m_CUI.AddDynamicUI(Boss.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI( Boss.name, EChildID.boss );
		}
		else
			m_CUI.SetPopupChildID( "demong_dungeon_boss_set(Clone)", EChildID.boss );
		
		m_CUI.EditButtonLinkScript( "Btt_close_dungeon_boss_set",  m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "Btt_close_dungeon_boss_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		
		StartCoroutine( InitScroll(0.0f) );
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{

	}

	IEnumerator InitScroll( float fDelay )
	{
		yield return new WaitForSeconds( fDelay );
		
		// Without the boss grid there is nowhere to put elements, so nothing is filled or
		// scrolled.
		if( m_CUI.GetUI( "select_dungeon_boss_grid") == null)
			yield break;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		
		GameObject go = ResourceSwitcher.Load("Prefabs/UI/element_dungeon_boss") as GameObject;
		GameObject newColume = null;
		System.DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// The yyyyMMddHHmmss text parses to a 14-digit number; the clear check below scales both
		// keys by 0.000001 and truncates them, which drops the six time digits and compares only
		// the yyyyMMdd part, that is, the same server calendar day.
		long lDateKey		= long.Parse(dtServerTime.ToString("yyyyMMddHHmmss"));
		// Set once the HP percentage has been taken from the boss card. As a result, only the
		// first entry not cleared today shows the stored HP.
		bool bCalcPercent	= false;
		// Ends as the iIndex of the last enabled map. If no map is enabled, it keeps the first
		// entry's iIndex, because the zero check below takes the first entry while the value is
		// still 0.
		int iSelectMapSlot	= 0;
		
		List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo( stMapInfo.e_Category.dungeon, stMapInfo.e_Type.boss );
		for( int iIndex = 0; iIndex < lstMapInfo.Count; iIndex++ )
		{
			stMapInfo sMapInfo = lstMapInfo[ iIndex ];
			
			int iMapSlot = sMapInfo.iIndex;
			// Elements are created only when missing, so running this again updates the existing
			// ones in place.
			if( m_CUI.GetUI( m_CUI.SbString( "element_dungeon_boss(Clone)", iMapSlot ) ) == null )
			{
				newColume = (GameObject)Instantiate(go);
				m_CUI.AddDynamicUI( newColume.transform, "select_dungeon_boss_grid", iMapSlot.ToString() );
			}
			
			bool bButtonEnable = true;
			// A nonzero iOpenMap names a prerequisite map, and this entry stays playable only if
			// that map has been cleared.
			if( sMapInfo.iOpenMap != 0 )
				bButtonEnable = pMapControl.CheckStageClear( sMapInfo.iOpenMap );
			
			bool bClear			= false;
			if( pMapControl.CheckStageClear( sMapInfo.iIndex ) )
			{
				System.DateTime dtStage = pMapControl.GetStageDateTime(iMapSlot);
				long lDateStageKey		= long.Parse(dtStage.ToString("yyyyMMddHHmmss"));
				
				// A map cleared on the same server day as now is shown as cleared and counts as
				// not enabled.
				if( ( (long)(lDateStageKey*0.000001) ) == ((long)(lDateKey*0.000001)) )
				{
					bButtonEnable = false;
					bClear = true;
				}
			}
			
			if( bButtonEnable )
				iSelectMapSlot = sMapInfo.iIndex;
			
			if( iSelectMapSlot == 0 )
				iSelectMapSlot = sMapInfo.iIndex;
			
			// Every entry is first enabled and linked, with its iMapSlot stored as click data;
			// only the not-cleared branch below may disable the button again.
			m_CUI.SetUIButtonEnabled( m_CUI.SbString( "Btt_dungeon_boss", iMapSlot ), true );
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_dungeon_boss", iMapSlot ), m_CUI, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_dungeon_boss", iMapSlot ), "EH_btn_PopChallengeReady", UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData( m_CUI.SbString( "Btt_dungeon_boss", iMapSlot ), (object)iMapSlot, UIButtonMessage.Trigger.OnClick );
			
			m_CUI.EditUISprite( m_CUI.SbString("sprite_boss", iMapSlot), sMapInfo.lstMonsterBoss[0] );
			m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_boss", iMapSlot), sMapInfo.iCodeName);
			m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_boss_name", iMapSlot), sMapInfo.iCodeArea);
			m_CUI.EditUILabelText(m_CUI.SbString("Label_boss_day", iMapSlot), sMapInfo.iCodeContinent);
			
			m_CUI.ActiveUI( m_CUI.SbString("image_clear_Boss_cha", iMapSlot), bClear );
			if( bClear )
			{
				m_CUI.ActiveUI( m_CUI.SbString("bass_level_lock", iMapSlot), false );
				m_CUI.EditUISpriteFillAmount( m_CUI.SbString("uisprite_boss_hp_bar", iMapSlot), 0.0f );
			}
			else
			{
				// fPercent is reset on every pass, so once bCalcPercent is set, the remaining
				// entries draw a full bar of 1.0.
				float fPercent = 1.0f;
				if( bCalcPercent == false )
				{
					if( pUserInfo.pDungeonBossInfo.lstMon.Count > 0 )
					{
						for( int iCardIndex = 0; iCardIndex < pUserInfo.pDungeonBossInfo.lstMon.Count; iCardIndex++ )
						{
							stCardInfo sCardInfo = pCardControl.GetCardInfo( pUserInfo.pDungeonBossInfo.lstMon[iCardIndex].iIndex );
							
							if( sCardInfo.eGrade == stCardInfo.e_Grade.boss )
							{
								fPercent = CDefine.CalPercent( sCardInfo.fHP, pUserInfo.pDungeonBossInfo.lstMon[iCardIndex].fHP );
								bCalcPercent = true;
								break;
							}
						}
					}
				}
				m_CUI.EditUISpriteFillAmount( m_CUI.SbString("uisprite_boss_hp_bar", iMapSlot), fPercent );
				
				m_CUI.ActiveUI( m_CUI.SbString("bass_level_lock", iMapSlot), !bButtonEnable );
				m_CUI.SetUIButtonEnabled( m_CUI.SbString( "Btt_dungeon_boss", iMapSlot ), bButtonEnable );
			}
			
			stClearMapInfo sClearMapInfo = pMapControl.GetClearMap( sMapInfo.iIndex );
			CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;
			
			// With no clear record the result stays F, which falls to the default case and hides
			// all three stars.
			if( sClearMapInfo != null )
				eMapResult = sClearMapInfo.eMapResult;
			
			// S lights all three star images, A lights the first two and B lights only the third.
			switch( eMapResult )
			{
			case CUserInfo.e_MapResult.S:
				m_CUI.ActiveUI( m_CUI.SbString( "image_star01", iMapSlot ), true );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star02", iMapSlot ), true );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star03", iMapSlot ), true );
				break;
			case CUserInfo.e_MapResult.A:
				m_CUI.ActiveUI( m_CUI.SbString( "image_star01", iMapSlot ), true );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star02", iMapSlot ), true );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star03", iMapSlot ), false );
				break;
			case CUserInfo.e_MapResult.B:
				m_CUI.ActiveUI( m_CUI.SbString( "image_star01", iMapSlot ), false );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star02", iMapSlot ), false );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star03", iMapSlot ), true );
				break;
			default:
				m_CUI.ActiveUI( m_CUI.SbString( "image_star01", iMapSlot ), false );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star02", iMapSlot ), false );
				m_CUI.ActiveUI( m_CUI.SbString( "image_star03", iMapSlot ), false );
				break;
			}
			
			// Both locked entries and entries cleared today reach this step, since both have
			// bButtonEnable false.
			if( bButtonEnable == false )
			{
				m_CUI.RevertOriginalColor( m_CUI.SbString( "image_back_star01", iMapSlot ), false );
				m_CUI.RevertOriginalColor( m_CUI.SbString( "image_back_star02", iMapSlot ), false );
				m_CUI.RevertOriginalColor( m_CUI.SbString( "image_back_star03", iMapSlot ), false );
			}
		}
		
		// Converts iSelectMapSlot from a map iIndex into that map's position in lstMapInfo, which
		// the scroll offset needs; with an empty list it stays 0.
		for( int iIndex = 0; iIndex < lstMapInfo.Count; iIndex++ )
		{
			stMapInfo sMapInfo = lstMapInfo[ iIndex ];
			
			if( sMapInfo.iIndex == iSelectMapSlot )
			{
				iSelectMapSlot = iIndex;
				break;
			}
		}
		
		m_CUI.SetUIGridRepositionNow( "select_dungeon_boss_grid", true );
		
		int iCellWidth = (int)m_CUI.GetUIGridCellWidth( "select_dungeon_boss_grid" );
		Vector3 v3LastPos = m_CUI.GetUIScrollViewLastPos("select_dungeon_boss_Panel");
		// Equals -(position + 0.25) × cell width. For example, position 2 with 200-wide cells
		// gives -(3×200 - 150) = -450.
		v3LastPos.x = -( (iSelectMapSlot+1) * iCellWidth - ( iCellWidth * 0.75f ) );
		m_CUI.SetUIScrollViewLastPos("select_dungeon_boss_Panel", v3LastPos );
		m_CUI.StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_boss_Panel", 0) );
	}
}
