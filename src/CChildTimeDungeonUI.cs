/*
 * Builds a popup listing the boss maps of time type, one row per map with boss image, names, HP
 * bar, clear mark, lock mark and a mark for unclaimed rewards. Start creates the popup once, binds
 * close and a help button carrying stMapInfo.e_Type.time, then starts InitScroll. InitScroll reads
 * each map's saved time-dungeon monster state to get the boss HP fraction and damage percent. It
 * then walks that map's drop set to decide whether any reached reward is still unclaimed. Each
 * row's button sends its map index to m_CUI's EH_btn_PopChallengeReady, and EH_btn_popup_help
 * picks the help text id by map type.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CChildTimeDungeonUI : CChildUI
{
	void OnDestroy()
	{
	}

	void Awake()
	{
	}
	
	// Use this for initialization
	public void Start () 
	{
		if( m_CUI.GetUI("demong_dungeon_hellgate_set(Clone)") == null )
		{
			GameObject newGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_hellgate_set"));
			m_CUI.AddDynamicUI( newGameObject.transform, "Anchor", string.Empty );
			m_CUI.AddPopupUI( newGameObject.name, EChildID.timeDungeon );
		}

		m_CUI.EditButtonLinkScript("Btt_close_dungeon_hellgate_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_dungeon_hellgate_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript( "hellgate_help_set", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "hellgate_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick );
		// EH_btn_popup_help reads this value back as an e_Type to choose its text.
		m_CUI.SetUIData( "hellgate_help_set", stMapInfo.e_Type.time, UIButtonMessage.Trigger.OnClick );

		StartCoroutine( InitScroll(0f) );
	}

	public override bool Escape()
	{
		return false;
	}

	// Update is called once per frame
	void Update () 
	{

	}

	System.Collections.IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds( fDelay );

		// Stops without building anything if the grid is not present.
		if( m_CUI.GetUI("select_dungeon_hellgate_grid") == null )
		{
			yield break;
		}

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		
		GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_dungeon_hellgate");
		GameObject newColume = null;

		DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		long lDateKey = long.Parse( dtServerTime.ToString("yyyyMMddHHmmss") );

		List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo( stMapInfo.e_Category.boss, stMapInfo.e_Type.time );
		int iSelectMapSlot = 0;
		// iSelectMapSlot becomes the list position of the last selected map, staying 0 if that map
		// is not in the list.
		int iSelectMap = CSingleton<CClient>.Instance.pUser.pUserInfo.GetLastSelectMap( stMapInfo.e_Type.time ); // 기존에 선택한 맵
		
		for(int i = 0; i < lstMapInfo.Count; i++)
		{
			stMapInfo pMapInfo = lstMapInfo[i];
			int iMap = pMapInfo.iIndex;

			// Rows are keyed by map index rather than loop position, so each map reuses its own
			// row on later runs.
			if( m_CUI.GetUI( m_CUI.SbString("element_dungeon_hellgate(Clone)", iMap) ) == null )
			{
				newColume = (GameObject)Instantiate(go);
				m_CUI.AddDynamicUI( newColume.transform, "select_dungeon_hellgate_grid", iMap.ToString() );
			}

			bool bEnable = true;

			if( pMapInfo.iIndex == iSelectMap )
			{
				iSelectMapSlot = i;
			}

			m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_dungeon_hellgate", iMap), bEnable );
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dungeon_hellgate", iMap), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dungeon_hellgate", iMap), "EH_btn_PopChallengeReady", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("Btt_dungeon_hellgate", iMap), iMap, UIButtonMessage.Trigger.OnClick);
			
			// The first entry of lstMonsterBoss supplies the row's image.
			m_CUI.EditUISprite(m_CUI.SbString("image_select_Boss_cha", iMap), pMapInfo.lstMonsterBoss[0] );
			m_CUI.EditUILabelText(m_CUI.SbString("Label_bass_name", iMap), pMapInfo.iCodeName );
			m_CUI.EditUILabelText(m_CUI.SbString("Label_hellgate_day", iMap), pMapInfo.iCodeContinent );

			// Defaults mean a full HP bar, not cleared and 0 percent when there is no saved
			// monster or no boss-grade one.
			float fBossHP = 1f;
			bool bEndBattle = false;
			int iPercent = 0;

			// The drop set key is the type name plus map number, e.g. "time" with usMapNo 3 gives
			// "time3".
			string strType = stMapInfo.e_Type.time.ToString()+pMapInfo.usMapNo;
			List<stDropSet> lstDropSet = pItemControl.GetDungeonDropSet( strType );
			// Sorted with CChildPvpMatchUI's comparer before the scan, since the scan below stops
			// at the first unmet condition.
			lstDropSet.Sort( CChildPvpMatchUI.SortByOrderDescReward );
			// lstDungeonTimeInfo is indexed by usMapNo-1, so map number 1 uses entry 0.
			if( pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo-1].lstMon.Count != 0 )
			{
				for( int j = 0; j < pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo-1].lstMon.Count; ++j )
				{
					stCardInfo pMon = pCardControl.GetCardInfo( pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo-1].lstMon[j].iIndex );
					if( pMon.eGrade == stCardInfo.e_Grade.boss )
					{
						fBossHP = CDefine.CalPercent( pMon.fHP, pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo-1].lstMon[j].fHP );
						bEndBattle = pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo-1].lstMon[j].bDied;
						// The percent is 1 minus the CalPercent result, times 100, rounded: a
						// CalPercent of 0.35 gives 65.
						iPercent = (int)CDefine.ToHalfAdjust((1f - CDefine.CalPercent( pMon.fHP, pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo-1].lstMon[j].fHP ))*100f, 0);
						// Only the first boss-grade monster found is used.
						break;
					}
				}
			}

			bool bHaveReward = false;


			for( int j = 0; j < lstDropSet.Count; ++j )
			{
				stDropSet pDropSet = lstDropSet[j];
				// && binds tighter than ||, so each map type is paired only with its own points
				// check.
				if( pMapInfo.eType == stMapInfo.e_Type.challenge && pDropSet.iCondition <= pUserInfo.iTotalPointChallenge
				|| pMapInfo.eType == stMapInfo.e_Type.illusion && pDropSet.iCondition <= pUserInfo.iTotalPointIllusion
				|| pMapInfo.eType == stMapInfo.e_Type.boss && pDropSet.iCondition <= pUserInfo.iTotalPointBoss
				|| pMapInfo.eType == stMapInfo.e_Type.pvp && pDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint )
				{
					if( pUserInfo.GetDungeonReward(strType, pDropSet.iIndex ) == false )
					{
						bHaveReward = true;
					}
				}
				else if( pMapInfo.eType == stMapInfo.e_Type.time )
				{
					// For time maps, a condition of 100 counts only once the boss has died; any
					// other condition counts when iPercent reaches it. With iPercent 65 and
					// conditions 30, 60, 90, the first two are checked and the scan stops at 90.
					if( pDropSet.iCondition == 100 )
					{
						if( bEndBattle )
						{
							if( pUserInfo.GetDungeonReward(strType, pDropSet.iIndex ) == false )
							{
								bHaveReward = true;
							}
						}
						else
						{
							break;
						}
					}
					else
					{
						if( pDropSet.iCondition <= iPercent )
						{
							if( pUserInfo.GetDungeonReward(strType, pDropSet.iIndex ) == false )
							{
								bHaveReward = true;
							}
						}
						else
						{
							break;
						}
					}
				}
				else
				{
					// A non-time map whose condition is not met ends the scan.
					break;
				}
			}

			m_CUI.ActiveUI( m_CUI.SbString("new_mark_boss_cha", iMap), bHaveReward );

			m_CUI.ActiveUI( m_CUI.SbString("image_clear_Boss_cha", iMap), bEndBattle );
			bool bLock = false;
			// Locked when a nonzero rank limit is above the user's hunter rank, or when the user
			// owns fewer characters than btLimitPlayer.
			if( ( pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ) ||
				( pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer ) )
			{
				bLock = true;
			}
			m_CUI.ActiveUI( m_CUI.SbString("bass_level_lock", iMap), bLock);
			m_CUI.EditUISpriteFillAmount( m_CUI.SbString("uisprite_boss_hp_bar", iMap), fBossHP );
			StartCoroutine( m_CUI.SetParticleRenderQ( 0.1f, m_CUI.SbString("sprite_hellgate", iMap), m_CUI.SbString("fireaura", iMap) ) );
		}

		// The grid is repositioned before the scroll bounds are forced.
		m_CUI.SetUIGridRepositionNow( "select_dungeon_hellgate_grid", true );
		m_CUI.StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce( "select_dungeon_hellgate_Panel", 0f ) );
	}

	// 보상 설명
	void EH_btn_popup_help(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{	return;	}
		stMapInfo.e_Type eType = (stMapInfo.e_Type)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		string strIndex = "_help";
		// The help popup uses the "_help" suffix and is registered under EChildID.none.
		if( m_CUI.GetUI( m_CUI.SbString("demong_challenge_help_set(Clone)",strIndex) ) == null )
		{
			GameObject newGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_challenge_help_set"));
			m_CUI.AddDynamicUI( newGameObject.transform, "Anchor", strIndex );
			m_CUI.AddPopupUI( newGameObject.name, EChildID.none );
		}

		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_challenge_help_ok", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_challenge_help_ok", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

		int iText = 0;
		// Types not listed leave the text id at 0.
		switch( eType )
		{
		case stMapInfo.e_Type.gold: iText = 20001729; break;
		case stMapInfo.e_Type.exp: iText = 20001730; break;
		case stMapInfo.e_Type.day_of_week: iText = 20001731; break;
		case stMapInfo.e_Type.pvp: iText = 20001732; break;
		case stMapInfo.e_Type.mirror: iText = 20001733; break;
		case stMapInfo.e_Type.challenge: iText = 20001734; break;
		case stMapInfo.e_Type.boss: iText = 20001735; break;
		case stMapInfo.e_Type.illusion: iText = 20001736; break;
		case stMapInfo.e_Type.time: iText = 20001737; break;
		default: break;
		}

		m_CUI.EditUILabelText( m_CUI.SbString("txt_item_challenge_help", strIndex), iText );
	}
}
