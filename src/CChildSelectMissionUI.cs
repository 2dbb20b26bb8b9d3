/*
 * Builds a horizontally scrolling mission-select screen with one panel per zone, for the normal or
 * hard map type held in m_eSelectType, and handles the per-zone star rewards. Start calls
 * InitClearMapList, which picks the type and calls InitNormal or InitHard; these remove the select
 * popup and rebuild it through InitScroll. InitScroll ends by forcing MapSlotUpdate,
 * RefreshNewMark and SetSelectMapPosition. Update keeps calling the first two, each limited to one
 * pass per 0.1 s. EH_btn_reward_area builds a reward index from the m_iSelectMapSlot that
 * MapSlotUpdate stores, and EH_btn_reward_area_ok grants and saves that reward.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class CChildSelectMissionUI : CChildUI
{
	/// <summary>
	/// Unscaled time before which RefreshNewMark skips its work unless forced; each run pushes it
	/// 0.1 s ahead.
	/// </summary>
	float						m_fNewMarkUpdateTime;
	/// <summary>
	/// Time.time before which MapSlotUpdate skips its work unless forced. This is scaled time,
	/// unlike m_fNewMarkUpdateTime.
	/// </summary>
	float						m_fMapSlotUpdateTime;
	/// <summary>
	/// Zone to scroll back to after a difficulty switch, 1-based, 0 meaning none. InitNormal writes
	/// slot 0 from the hard list it is leaving, and InitHard writes slot 1 from the normal list.
	/// SetSelectMapPosition reads slot 0 when hard is shown and slot 1 when normal is shown, then
	/// resets the slot it used.
	/// </summary>
	int[]						m_iChangeDifficultZone	= new int[2];
	/// <summary>
	/// CheckHiddenStage scans only while this is true and sets it false when it opens a stage. A
	/// scan already under way still runs over the remaining keys.
	/// </summary>
	bool						m_bOpenStage;
	/// <summary>
	/// Zero-based zone index that the prev and next handlers derive from the scroll position before
	/// stepping it.
	/// </summary>
	int							m_iZoneSelect;
	/// <summary>
	/// Number of zone panels instantiated by the last InitScroll, counted once per zone prefab.
	/// EH_btn_MapSelectNext uses it as the upper bound.
	/// </summary>
	int							m_iZoneCount;
	GameObject					goPlayer;
	/// <summary>
	/// Current map type that drives every list, reward index and label. InitClearMapList overwrites
	/// it before anything is built.
	/// </summary>
	stMapInfo.e_Type 			m_eSelectType	= stMapInfo.e_Type.normal;
	/// <summary>
	/// Zero-based slot of the zone nearest the view, as computed by MapSlotUpdate. Zone number is
	/// this plus one, and reward indices use the same offset.
	/// </summary>
	int							m_iSelectMapSlot;

	void OnDestroy()
	{
	}
	
	void Awake()
	{
	}
	
	void Start()
	{
		// Builds the whole screen once, choosing normal or hard from saved and global state.
		InitClearMapList();
	}
	
	override public bool Escape()
	{
		return false;
	}
	
	void Update()
	{
		// Both calls limit themselves to one pass every 0.1 s, so calling them each frame is
		// cheap. Forced calls elsewhere skip that limit.
		MapSlotUpdate(false);
		RefreshNewMark(false);
	}

	/// <summary>
	/// Updates the "new" marks on the difficulty tabs, the zone panels and individual maps. It
	/// compares each map index with the last cleared map index of each type from
	/// GetLastClearMapInfo, where 0 means none. A mark is changed only when GetParentActiveUI
	/// reports true for its name, so marks under inactive parents keep their old state.
	/// </summary>
	public void RefreshNewMark( bool bForce = false )
	{
		if(m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
		{
			// Unscaled time keeps this refresh running when Time.timeScale is 0.
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
			
			int iNormalIndex = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
			int iHardIndex = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.hard);
			
			// The normal tab's mark shows only while hard is selected and a last cleared normal
			// map exists, and the hard tab's mark is the reverse. A mark is never shown on the tab
			// already selected.
			if( m_CUI.GetParentActiveUI("new_mark_normal_map") )
				m_CUI.ActiveUI( "new_mark_normal_map", m_eSelectType == stMapInfo.e_Type.hard && iNormalIndex != 0, false  );
			if( m_CUI.GetParentActiveUI("new_mark_hard_map") )
				m_CUI.ActiveUI( "new_mark_hard_map", m_eSelectType == stMapInfo.e_Type.normal && iHardIndex != 0, false  );

			// Zones are visited with the same stop rule as InitScroll. iSelectZone moves to the
			// zone of each open stage, and the loop breaks at the first entry whose zone differs
			// from it. Example: if zone 1 is open but the first listed stage of zone 2 is closed,
			// iSelectZone stays 1 and the walk stops at that entry. Only zones reached through an
			// open stage get marks.
			ushort iSelectZone = 1;

			List<stMapInfo> dicSortMap = pMapControl.GetSortFirstHuntMapInfo(m_eSelectType);
			if(dicSortMap != null)
			{
				for(int i = 0; i < dicSortMap.Count; i++)
				{
					stMapInfo  mapData = dicSortMap[ i ];

					if( mapData.iIndex == 0 )
						continue;
					if( m_eSelectType != mapData.eType )
						continue;
					
					// A stage counts as open when CheckOpenStage says so, or when its prerequisite
					// map iOpenMap is non-zero and cleared.
					bool bOpenStage = pMapControl.CheckOpenStage( mapData.iIndex );
					if( !bOpenStage && mapData.iOpenMap != 0 )
						bOpenStage = pMapControl.CheckStageClear( mapData.iOpenMap );

					if(bOpenStage)
					{
						iSelectZone = mapData.usZoneNo;
					}
					if(iSelectZone != mapData.usZoneNo)
					{
						break;
					}

					// The zone mark is set once for every map in the zone, so the last map visited
					// in that zone decides it: shown if its index is below the last cleared index.
					// The per-map mark is shown only on the map whose index equals the last
					// cleared one. Hard mode updates only the zone marks.
					if( m_eSelectType == stMapInfo.e_Type.normal )
					{
						if( m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_",mapData.usZoneNo)) )
							m_CUI.ActiveUI( m_CUI.SbString("new_mark_",mapData.usZoneNo), iNormalIndex != 0 && mapData.iIndex < iNormalIndex  );
						if( m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_",mapData.usZoneNo,"_",mapData.usMapNo)) )
							m_CUI.ActiveUI( m_CUI.SbString("new_mark_",mapData.usZoneNo,"_",mapData.usMapNo), iNormalIndex != 0 && mapData.iIndex == iNormalIndex  );
					}
					else if( m_eSelectType == stMapInfo.e_Type.hard )
					{
						if( m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_",mapData.usZoneNo)) )
							m_CUI.ActiveUI( m_CUI.SbString("new_mark_",mapData.usZoneNo), iHardIndex != 0 && mapData.iIndex < iHardIndex  );
					}
				}
			}
		}
	}

	/// <summary>
	/// Works out which zone slot is centred, then shows that zone's reward state: the claimed
	/// ticks, the "new" marks and the progress fills for the current type. The reward widgets and
	/// progress lines of the other type are hidden.
	/// </summary>
	void MapSlotUpdate( bool bForce )
	{
		if(!bForce && Time.time < m_fMapSlotUpdateTime)
			return;
		
		m_fMapSlotUpdateTime = Time.time + 0.1f;

		// The panel's local x is negated so that scrolling further right in the list gives a
		// larger positive vec.x.
		Vector3 vec = m_CUI.GetLocalPosition("map_select_list_Panel", false ) * -1 ;
		int iChildCount = m_CUI.GetUIGridChildCount("map_select_list_grid");
		int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");

		// Rounds vec.x / width to the nearest slot, with an exact half going down. Example with
		// width 1000 and 5 children: x = 500 gives 5 - (5000 - 0) / 1000 = 0, and x = 501 gives 5
		// - (5000 - 1) / 1000 = 1. The cell width must be non-zero, since integer division by zero
		// throws.
		m_iSelectMapSlot = iChildCount - ( (iSlotWidth * iChildCount) - (int)( vec.x - ( iSlotWidth * 0.5f ) ) ) / iSlotWidth;

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The reward index is 12000000, plus 1000 for hard, plus (slot + 1) * 10, plus the reward
		// number 1 to 3. For example, hard slot 2 reward 1 gives 12001031. EH_btn_reward_area
		// builds the same index, so the two must stay in step.
		int iRewardSplit = 0;
		if( m_eSelectType == stMapInfo.e_Type.hard )
		{
			iRewardSplit = 1000;
		}
		
		int iRewardIndex = 12000000 + iRewardSplit + ( m_iSelectMapSlot + 1 ) * 10 + 1;	
		bool bReward1 = pUserInfo.GetAreaReward( iRewardIndex );
		iRewardIndex = 12000000 + iRewardSplit + ( m_iSelectMapSlot + 1 ) * 10 + 2;	
		bool bReward2 = pUserInfo.GetAreaReward( iRewardIndex );
		iRewardIndex = 12000000 + iRewardSplit + ( m_iSelectMapSlot + 1 ) * 10 + 3;	
		bool bReward3 = pUserInfo.GetAreaReward( iRewardIndex );

		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		// The zone number passed here is slot + 1 and is cast to ushort.
		int iZoneStarCount = pMapControl.GetZoneStarCount( (ushort)( m_iSelectMapSlot + 1 ), m_eSelectType );

		m_CUI.ActiveUI("area_normal_reward_1", m_eSelectType == stMapInfo.e_Type.normal, false );
		m_CUI.ActiveUI("area_normal_reward_2", m_eSelectType == stMapInfo.e_Type.normal, false );
		m_CUI.ActiveUI("area_normal_reward_3", m_eSelectType == stMapInfo.e_Type.normal, false );
		m_CUI.ActiveUI("area_hard_reward_1", m_eSelectType == stMapInfo.e_Type.hard, false );
		m_CUI.ActiveUI("reward_normal_line_set", m_eSelectType == stMapInfo.e_Type.normal  , false );
		m_CUI.ActiveUI("reward_hard_line_set", m_eSelectType == stMapInfo.e_Type.hard   , false );

		if( m_eSelectType == stMapInfo.e_Type.normal )
		{
			m_CUI.ActiveUI("reward_normal_clear_1", bReward1 , false );
			m_CUI.ActiveUI("reward_normal_clear_2", bReward2 , false );
			m_CUI.ActiveUI("reward_normal_clear_3", bReward3 , false );
			// A reward's "new" mark appears when it is unclaimed and the zone has at least 9, 18
			// or 24 stars for rewards 1, 2 and 3. These thresholds match the ones checked in
			// EH_btn_reward_area.
			if( m_CUI.GetParentActiveUI("new_mark_normal_reward_1") )
				m_CUI.ActiveUI( "new_mark_normal_reward_1", !bReward1 && 9 <= iZoneStarCount , false );
			if( m_CUI.GetParentActiveUI("new_mark_normal_reward_2") )
				m_CUI.ActiveUI( "new_mark_normal_reward_2", !bReward2 && 18 <= iZoneStarCount , false );
			if( m_CUI.GetParentActiveUI("new_mark_normal_reward_3"))
				m_CUI.ActiveUI( "new_mark_normal_reward_3", !bReward3 && 24 <= iZoneStarCount , false );

			// Two bars split the normal progress: the first covers stars 9 to 18 and the second
			// covers 18 to 24. With 9 or fewer stars both bars are empty. With 14 stars the first
			// bar gets CalPercent(9, 5). Above 18, the first bar is full and the second gets
			// CalPercent(6, stars - 18).
			if( iZoneStarCount <= 9 )
			{
				m_CUI.EditUISpriteFillAmount("fill_reward_normal_line_1", 0f );
				m_CUI.EditUISpriteFillAmount("fill_reward_normal_line_2", 0f );
			}
			else if( iZoneStarCount <= 18 )
			{
				float fPercent = CDefine.CalPercent(9,iZoneStarCount - 9);
				m_CUI.EditUISpriteFillAmount("fill_reward_normal_line_1", fPercent );
				m_CUI.EditUISpriteFillAmount("fill_reward_normal_line_2", 0f );
			}
			else
			{
				float fPercent = CDefine.CalPercent(6,iZoneStarCount - 18);
				m_CUI.EditUISpriteFillAmount("fill_reward_normal_line_1", 1f );
				m_CUI.EditUISpriteFillAmount("fill_reward_normal_line_2", fPercent );
			}
		}
		else
		{
			m_CUI.ActiveUI("reward_hard_clear_1", bReward1 , false );
			if( m_CUI.GetParentActiveUI("new_mark_hard_reward_1") )
				m_CUI.ActiveUI( "new_mark_hard_reward_1", !bReward1 && 15 <= iZoneStarCount, false );
			
			// Hard has one reward and one bar, and CalPercent gets the raw star count against 15.
			// No clamp is applied here.
			float fPercent = CDefine.CalPercent(15,iZoneStarCount);
			m_CUI.EditUISpriteFillAmount("fill_reward_hard_line", fPercent );
		}
	}

	/// <summary>
	/// Opens the preview popup for a zone reward. It reads the map type from the button's UIData
	/// and the reward number from UIData2, both set in InitScroll. It then builds the reward index
	/// for the zone in m_iSelectMapSlot and enables the claim button only when the reward is
	/// unclaimed and the star threshold is met. The index uses the type on the button, while the
	/// star count and threshold branch use m_eSelectType.
	/// </summary>
	void EH_btn_reward_area( object data )
	{
		// This stays true, so the claim condition reduces to the reward being unclaimed with bStar
		// true.
		bool bPossibleClear = true;
		
		// A button with no OnClick data is ignored. Unboxing a null into the enum would throw.
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;
		
		stMapInfo.e_Type eType = (stMapInfo.e_Type)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		int iReward = (int)m_CUI.GetUIData2( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		
		GameObject goPopup = null;
		// The popup is created only if no instance exists. The "(Clone)" suffix is the name
		// Unity's Instantiate gives a copy. The button wiring below runs on every call, whether
		// the popup is new or reused.
		if( m_CUI.GetUI("demong_area_reward_set(Clone)") == null )
		{
			goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_area_reward_set"));
			m_CUI.AddDynamicUI(goPopup.transform, "Anchor", "");
			m_CUI.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
		}
		
		m_CUI.EditButtonLinkScript("Btt_close_area", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_area", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript("Btt_area_reward", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_area_reward", "EH_btn_reward_area_ok", UIButtonMessage.Trigger.OnClick);
		
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );

		int iRewardSplit = 0;
		if( eType == stMapInfo.e_Type.hard )
		{
			iRewardSplit = 1000;
		}
		// The same index formula as MapSlotUpdate, with iReward 1 to 3. The popup therefore
		// describes whichever zone MapSlotUpdate last found centred.
		int iRewardIndex = 12000000 + iRewardSplit + ( m_iSelectMapSlot + 1 ) * 10 + iReward;	

		Dictionary<int, int> dicDrop = pItemControl.GetStageItem( iRewardIndex );
			
		// The item slots are refilled by a coroutine with no delay, started on this component.
		StartCoroutine(InitScrollRewardItem(0,dicDrop));

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		bool bReward = pUserInfo.GetAreaReward( iRewardIndex );
		
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		int iZoneStarCount = pMapControl.GetZoneStarCount( (ushort)( m_iSelectMapSlot + 1 ), m_eSelectType );

		bool bStar = false;
		if(m_eSelectType == stMapInfo.e_Type.normal )
		{
			// Normal rewards need 9, 18 or 24 stars, and the label shows "stars/threshold", for
			// example "12/18". Any other reward number leaves bStar false and the label untouched.
			// For hard, only reward 1 is handled, against 15 stars.
			switch( iReward )
			{
				case 1:
					bStar = 9 <= iZoneStarCount;
					m_CUI.EditUILabelText("txt_area_reward_number",m_CUI.SbString(iZoneStarCount,"/",9));
					break;
				case 2:
					bStar = 18 <= iZoneStarCount;
					m_CUI.EditUILabelText("txt_area_reward_number",m_CUI.SbString(iZoneStarCount,"/",18));
					break;
				case 3:
					bStar = 24 <= iZoneStarCount;
					m_CUI.EditUILabelText("txt_area_reward_number",m_CUI.SbString(iZoneStarCount,"/",24));
					break;
			}
		}
		else if( iReward == 1 )
		{
			bStar = 15 <= iZoneStarCount;
			m_CUI.EditUILabelText("txt_area_reward_number",m_CUI.SbString(iZoneStarCount,"/",15));
		}
		
		// The count label stays in its original colour when the threshold is met and turns red
		// otherwise.
		if(bStar)
		{
			m_CUI.RevertOriginalColor("txt_area_reward_number");
		}
		else
		{
			m_CUI.SetColor("txt_area_reward_number", Color.red);
		}
		
		m_CUI.ActiveUI("area_reward_clear", bReward , false );
		m_CUI.SetUIButtonEnabled("Btt_area_reward", !bReward && bStar == bPossibleClear, false);
		// The reward index travels on the claim button, and EH_btn_reward_area_ok reads it back as
		// its only input.
		m_CUI.SetUIData("Btt_area_reward", iRewardIndex, UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Fills the reward preview grid with one slot per item in dicItem, after an optional delay. It
	/// clears old slots, creates any missing ones, shows the sprite that matches the item type, and
	/// wires press and release to the item-detail handlers on m_CUI. dicItem must be non-null. Slot
	/// order follows the dictionary's enumeration order.
	/// </summary>
	IEnumerator InitScrollRewardItem( float fDelay, Dictionary<int, int> dicItem )
	{
		yield return new WaitForSeconds(fDelay);
		
		// Old slots are named with the "_area" suffix and their index. Every index below the
		// grid's current child count is removed before refilling, so stale entries from a previous
		// zone don't remain.
		int iChildCount = m_CUI.GetUIGridChildCount(m_CUI.SbString("area_reward_item_grid")); 
		string strIndex = "_area";
		for(int i = 0 ; i < iChildCount; i++)
		{
			m_CUI.RemoveDynamicUI(m_CUI.SbString("demong_reward_item_slot(Clone)",strIndex,i), true);
		}
		
		// Without the grid there is nothing to fill, and the coroutine ends after clearing.
		if( m_CUI.GetUI(m_CUI.SbString("area_reward_item_grid")) == null)
			yield break;

		GameObject goItemSlot = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_reward_item_slot");
		GameObject newColume = null;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );

		int iCount = 0;
		foreach(int iItemIndex in dicItem.Keys)
		{
			// A slot is created only when none exists under this index name; otherwise the
			// existing one is reused.
			if( m_CUI.GetUI(m_CUI.SbString("demong_reward_item_slot(Clone)",strIndex,iCount)) == null)
			{
				newColume = Instantiate(goItemSlot) as GameObject;
				m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("area_reward_item_grid"), m_CUI.SbString(strIndex,iCount));
			}
			
			CItem.e_Type eItemType = pItemControl.GetItemType( iItemIndex );
			// The grade sprite is shown only for runes, and only runes get a grade sprite name in
			// the switch below.
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_grade",strIndex,iCount), eItemType == CItem.e_Type.rune ,false );
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_rune",strIndex,iCount), eItemType == CItem.e_Type.rune ,false );
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_material",strIndex,iCount), eItemType == CItem.e_Type.material ,false );
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_etc",strIndex,iCount), eItemType == CItem.e_Type.etc ,false );
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_part",strIndex,iCount), eItemType == CItem.e_Type.part ,false );
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_relic",strIndex,iCount), eItemType == CItem.e_Type.relic ,false );
			m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_char",strIndex,iCount), eItemType == CItem.e_Type.character ,false );
			
			// The count label is "x " followed by the quantity run through InsertComma.
			m_CUI.EditUILabelText( m_CUI.SbString("txt_reward_item_slot",strIndex,iCount), m_CUI.SbString("x ",m_CUI.InsertComma(dicItem[iItemIndex].ToString())) );

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item",strIndex,iCount), m_CUI, UIButtonMessage.Trigger.OnPress );
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item",strIndex,iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item",strIndex,iCount), iItemIndex, UIButtonMessage.Trigger.OnPress ); 
		
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item",strIndex,iCount), m_CUI, UIButtonMessage.Trigger.OnRelease );
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item",strIndex,iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item",strIndex,iCount), iItemIndex, UIButtonMessage.Trigger.OnRelease );

			// Each type reads its own info record for the icon and the rarity colour. Group items
			// show none of the type sprites at first.
			switch( eItemType )
			{
			case CItem.e_Type.rune:
				stRuneInfo pRune = pItemControl.GetRuneInfo( iItemIndex );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_rune",strIndex,iCount), pRune.strIcon );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor((byte)pRune.eGrade) );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_grade",strIndex,iCount), m_CUI.SbString("rarity_",(byte)pRune.eGrade) );
				break;
			case CItem.e_Type.material:
				stMaterialInfo pMaterial = pItemControl.GetMaterialInfo( iItemIndex );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_material",strIndex,iCount), pMaterial.strIcon );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor(pMaterial.btGrade) );
				break;
			case CItem.e_Type.etc:
				stEtcInfo pEtc = pItemControl.GetEtcInfo( iItemIndex );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_etc",strIndex,iCount), pEtc.strIcon );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor(pEtc.btGrade) );
				break;
			case CItem.e_Type.part:
				stPartInfo pPart = pItemControl.GetPartInfo( iItemIndex );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_part",strIndex,iCount), pPart.strIcon );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor(pPart.btGrade) );
				break;
			case CItem.e_Type.relic:
				stRelicInfo pRelic = pItemControl.GetRelicInfo( iItemIndex );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_relic",strIndex,iCount), pRelic.strIcon );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor(pRelic.btGrade) );
				break;
			case CItem.e_Type.character:
				stItemChaInfo pChInfo = pItemControl.GetItemChaInfo( iItemIndex );
				m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_char",strIndex,iCount), pChInfo.strIcon );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor(pChInfo.btGrade) );
				break;
			case CItem.e_Type.group:
				stGroupInfo pGroupInfo = pItemControl.GetGroupInfo( iItemIndex );
				m_CUI.SetColor( m_CUI.SbString("reward_item_slot_sprite_rarity",strIndex,iCount), pAdvanceControl.GetMasteryColor(pGroupInfo.btGrade) );

				// A group item's icon is tried against each type sprite's atlas in order: rune,
				// material, etc, part, relic, then character. The first atlas holding the icon is
				// activated and given it. If no atlas holds it, the slot shows no type sprite.
				if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("reward_item_slot_sprite_rune",strIndex,iCount), pGroupInfo.strIcon ) != null )
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_rune",strIndex,iCount), true ,false );
					m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_rune",strIndex,iCount), pGroupInfo.strIcon );
				}
				else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("reward_item_slot_sprite_material",strIndex,iCount), pGroupInfo.strIcon ) != null )
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_material",strIndex,iCount), true ,false );
					m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_material",strIndex,iCount), pGroupInfo.strIcon );
				}	
				else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("reward_item_slot_sprite_etc",strIndex,iCount), pGroupInfo.strIcon ) != null )
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_etc",strIndex,iCount), true ,false );
					m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_etc",strIndex,iCount), pGroupInfo.strIcon );
				}
				else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("reward_item_slot_sprite_part",strIndex,iCount), pGroupInfo.strIcon ) != null )
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_part",strIndex,iCount), true ,false );
					m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_part",strIndex,iCount), pGroupInfo.strIcon );
				}
				else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("reward_item_slot_sprite_relic",strIndex,iCount), pGroupInfo.strIcon ) != null )
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_relic",strIndex,iCount), true ,false );
					m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_relic",strIndex,iCount), pGroupInfo.strIcon );
				}
				else if( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString("reward_item_slot_sprite_char",strIndex,iCount), pGroupInfo.strIcon ) != null )
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward_item_slot_sprite_char",strIndex,iCount), true ,false );
					m_CUI.EditUISprite( m_CUI.SbString("reward_item_slot_sprite_char",strIndex,iCount), pGroupInfo.strIcon );
				}
				break;
			}

			iCount++;
		}

		// After the slots are filled, the scroll view is clamped to its bounds and the grid is
		// repositioned immediately.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("area_reward_item_Panel"), 0));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("area_reward_item_grid"),true);
	}

	/// <summary>
	/// Claims a zone reward. It takes the reward index from the claim button, opens or reuses the
	/// receive popup with the "_areareward" suffix, and closes the preview popup. It then grants
	/// the items, records the reward as taken and saves, before building the list of received
	/// items. Both the close and receive buttons only remove the popup.
	/// </summary>
	void EH_btn_reward_area_ok( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		int iReward = (int)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

		string strIndex = "_areareward";
		GameObject goPopup = null;
		if( m_CUI.GetUI("popup_mail_receive_panel(Clone)"+strIndex) == null )
		{
			goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));
			m_CUI.AddDynamicUI(goPopup.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
		}

		m_CUI.RemovePopupUI("demong_area_reward_set(Clone)", true);
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_close",strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_close",strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_receive_item",strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_receive_item",strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		GameObject goRewardElement = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
		GameObject newColume = null;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CAdvanceControl pACon = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		
		// The items come from the same GetStageItem lookup the preview used, keyed by the reward
		// index. dicDrop must be non-null.
		Dictionary<int, int> dicDrop = pItemControl.GetStageItem( iReward );

		if( dicDrop.Count > 0 )
		{
			foreach(int key in dicDrop.Keys)
			{
				pUserInfo.AddItem(key, dicDrop[key]);
			}
		}

		// The claimed flag is stored after the items are added and before SaveFile. The saved file
		// then holds the items and the flag together.
		pUserInfo.SaveAreaReward( iReward );
		CSingleton<CFileControl>.Instance.SaveFile(false);
		CSingleton<CClient>.Instance.TrackEvent("Item","AreaItem", iReward.ToString(), string.Empty );

		// The flag is read back to update the claimed tick and disable the claim button.
		bool bReward = pUserInfo.GetAreaReward( iReward );
		m_CUI.ActiveUI("area_reward_clear", bReward , false );
		m_CUI.SetUIButtonEnabled("Btt_area_reward", !bReward, false);

		int iElement = 0;
		foreach(int key in dicDrop.Keys)
		{
			// The existence check uses iElement, the same index new elements are registered under.
			if(null == m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)",iElement)))
			{
				newColume = Instantiate(goRewardElement) as GameObject;
				m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("item_receive_grid",strIndex), iElement.ToString());
			}

			CItem.e_Type eItemType = pItemControl.GetItemType( key );

			m_CUI.ActiveUI( m_CUI.SbString("receive_grade",iElement), eItemType == CItem.e_Type.rune,false );

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element",iElement), m_CUI, UIButtonMessage.Trigger.OnPress );
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element",iElement), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element",iElement), key, UIButtonMessage.Trigger.OnPress );

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element",iElement), m_CUI, UIButtonMessage.Trigger.OnRelease );
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element",iElement), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
			m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element",iElement), key, UIButtonMessage.Trigger.OnRelease );

			// Six image slots are toggled so only receive_image_N stays visible, where N is the
			// type's byte value. The switch below writes runes into image 0 through characters
			// into image 5. For the written icon to be the visible one, those types must have the
			// values 0 to 5 in that order.
			for(byte i = 0; i < 6; i++)
			{
				m_CUI.ActiveUI( m_CUI.SbString("receive_image_",i,iElement), i == (byte)eItemType ,false );
			}

			switch( eItemType )
			{
			case CItem.e_Type.rune:
				stRuneInfo pRune = pItemControl.GetRuneInfo( key );
				m_CUI.EditUISprite( m_CUI.SbString("receive_image_0",iElement), pRune.strIcon );
				m_CUI.EditUILabelText( m_CUI.SbString("receive_item_name",iElement), pRune.iCodeName );
				m_CUI.EditUISprite( m_CUI.SbString("receive_grade",iElement), m_CUI.SbString("rarity_",(byte)pRune.eGrade) );
				m_CUI.SetColor( m_CUI.SbString("receive_rarity",iElement), pACon.GetMasteryColor((byte)pRune.eGrade) );
				break;
			case CItem.e_Type.material:
				stMaterialInfo pMaterial = pItemControl.GetMaterialInfo( key );
				m_CUI.EditUISprite( m_CUI.SbString("receive_image_1",iElement), pMaterial.strIcon );
				m_CUI.EditUILabelText( m_CUI.SbString("receive_item_name",iElement), pMaterial.iCodeName );
				m_CUI.SetColor( m_CUI.SbString("receive_rarity",iElement), pACon.GetMasteryColor(pMaterial.btGrade) );
				break;
			case CItem.e_Type.etc:
				stEtcInfo pEtc = pItemControl.GetEtcInfo( key );
				m_CUI.EditUISprite( m_CUI.SbString("receive_image_2",iElement), pEtc.strIcon );
				m_CUI.EditUILabelText( m_CUI.SbString("receive_item_name",iElement), pEtc.iCodeName );
				m_CUI.SetColor( m_CUI.SbString("receive_rarity",iElement), pACon.GetMasteryColor(pEtc.btGrade) );
				break;
			case CItem.e_Type.part:
				stPartInfo pPart = pItemControl.GetPartInfo( key );
				m_CUI.EditUISprite( m_CUI.SbString("receive_image_3",iElement), pPart.strIcon );
				m_CUI.EditUILabelText( m_CUI.SbString("receive_item_name",iElement), pPart.iCodeName );
				m_CUI.SetColor( m_CUI.SbString("receive_rarity",iElement), pACon.GetMasteryColor(pPart.btGrade) );
				break;
			case CItem.e_Type.relic:
				stRelicInfo pRelic = pItemControl.GetRelicInfo( key );
				m_CUI.EditUISprite( m_CUI.SbString("receive_image_4",iElement), pRelic.strIcon );
				m_CUI.EditUILabelText( m_CUI.SbString("receive_item_name",iElement), pRelic.iCodeName );
				m_CUI.SetColor( m_CUI.SbString("receive_rarity",iElement), pACon.GetMasteryColor(pRelic.btGrade) );
				break;
			case CItem.e_Type.character:
				stItemChaInfo pChInfo = pItemControl.GetItemChaInfo( key );
				m_CUI.EditUISprite( m_CUI.SbString("receive_image_5",iElement), pChInfo.strIcon );
				m_CUI.EditUILabelText( m_CUI.SbString("receive_item_name",iElement), pChInfo.iCodeName );
				m_CUI.SetColor( m_CUI.SbString("receive_rarity",iElement), pACon.GetMasteryColor(pChInfo.btGrade) );
				break;
			}
			
			// Quantity label "x" plus the comma-formatted count, with no space, unlike the preview
			// slots.
			m_CUI.EditUILabelText( m_CUI.SbString("receive_item_count",iElement), m_CUI.SbString("x",m_CUI.InsertComma(dicDrop[key].ToString())) );
			iElement++;
		}
		
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel",strIndex), 0));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid",strIndex),true );		

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		pSoundControl.Play("fx_Get_item");

		// After the popups change, this screen's UI is set as the main UI again.
		CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );
	}

	/// <summary>
	/// Chooses the starting map type, then builds the screen for it. The type of the last selected
	/// map is used when that index is positive, otherwise normal. A non-zero
	/// CGlobalUI.m_btMapDisplay then overrides it, 1 for normal and 2 for hard. That value is reset
	/// to 0, so the override applies once. A type that is neither normal nor hard builds nothing.
	/// </summary>
	void InitClearMapList()
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		int iLastSelectCompare = pUserInfo.GetLastSelectCompare();
		if( iLastSelectCompare > 0 )
		{
			stMapInfo stLastPlayMap = pMapControl.GetMapInfo(iLastSelectCompare);
			m_eSelectType = stLastPlayMap.eType;
		}
		else
		{
			m_eSelectType = stMapInfo.e_Type.normal;
		}

		if( CSingleton<CGlobalUI>.Instance.m_btMapDisplay == 1 )
		{
			m_eSelectType = stMapInfo.e_Type.normal;
		}
		else if( CSingleton<CGlobalUI>.Instance.m_btMapDisplay == 2 )
		{
			m_eSelectType = stMapInfo.e_Type.hard;
		}		
		CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 0;

		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL );
		int iRemainStage = pTutorialControl.GetNotClearRemainStage();
		
		if( m_eSelectType == stMapInfo.e_Type.normal )
		{
			m_eSelectType = stMapInfo.e_Type.normal;
			InitNormal();
		}
		else if( m_eSelectType == stMapInfo.e_Type.hard )
		{
			InitHard();
		}
	}
	
	/// <summary>
	/// Copies the map index stored on a mission button in InitScroll into the game mode, then hands
	/// off to m_CUI's play-ready handler. A button without data is ignored.
	/// </summary>
	void EH_btn_PopPlayReady( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		int iSelectMap = (int)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = iSelectMap;

		m_CUI.EH_btn_GoPlayReady();
	}

	/// <summary>
	/// Creates the map-select popup if absent and fills it with zone panels for m_eSelectType. A
	/// zone panel prefab is chosen by the "_hard" suffix and the zone number. Each map gets stars,
	/// labels, a try count and button wiring. The loop stops at the first zone not reached through
	/// an open stage, with the same rule as RefreshNewMark. The tabs, reward buttons and
	/// quick-clear button are wired after the loop.
	/// </summary>
	void InitScroll()
	{
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_DAILY_CONTROL );
		bool bEvent = pDailyControl.CheckSpecialEvent(e_EventSpecial.mapclearcount);

		GameObject goPopup = null;
		if( m_CUI.GetUI("demong_map_select_set(Clone)") == null )
		{
			goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_map_select_set"));
			m_CUI.AddDynamicUI(goPopup.transform, "Anchor", "");
			m_CUI.AddPopupUI(goPopup.name, CChildUI.EChildID.selectMission);
		}

		ushort iSelectZone = 1;
		List<stMapInfo> dicSortMap = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.hunt, m_eSelectType);
		// The zone count is reset before the walk, so it only counts panels instantiated during
		// this call. Zones whose panel already exists are not counted.
		m_iZoneCount = 0;
		string strNormalOrHard = string.Empty;
		if( m_eSelectType == stMapInfo.e_Type.hard )
		{
			strNormalOrHard = "_hard";
		}
		
		if(dicSortMap != null)
		{
			for(int i = 0; i < dicSortMap.Count; i++)
			{
				stMapInfo  mapData = dicSortMap[ i ];
				if( mapData.iIndex == 0 )
					continue;
				if( m_eSelectType != mapData.eType )
					continue;

				bool bOpenStage = pMapControl.CheckOpenStage( mapData.iIndex );
				if( !bOpenStage && mapData.iOpenMap != 0 )
					bOpenStage = pMapControl.CheckStageClear( mapData.iOpenMap );

				if(bOpenStage)
				{
					iSelectZone = mapData.usZoneNo;
				}
				if(iSelectZone != mapData.usZoneNo)
				{
					break;
				}
				
				bool bClearStage = pMapControl.CheckStageClear( mapData.iIndex );
				
				// A zone prefab is instantiated the first time one of its maps is seen, then
				// placed at the grid origin before the grid is repositioned.
				if(m_CUI.GetUI(m_CUI.SbString("demong_stage",strNormalOrHard,mapData.usZoneNo,"_set(Clone)")) == null)
				{
					GameObject goStage = (GameObject)ResourceSwitcher.Load(m_CUI.SbString("Prefabs/demong_ui/demong_stage",strNormalOrHard,mapData.usZoneNo,"_set"));
					GameObject newColume = Instantiate(goStage) as GameObject;
					m_CUI.AddDynamicUI(newColume.transform, "map_select_list_grid","");
				
					m_CUI.SetLocalPosition(m_CUI.SbString("demong_stage",strNormalOrHard,mapData.usZoneNo,"_set"), Vector3.zero, null);
					m_iZoneCount++;
				}

				m_CUI.EditUILabelText( m_CUI.SbString("txt_stage_continent",mapData.usZoneNo), mapData.iCodeContinent);
				m_CUI.EditUILabelText( m_CUI.SbString("txt_stage_area",mapData.usZoneNo), mapData.iCodeArea);

				// Maps with no clear record count as F.
				stClearMapInfo pClearMapInfo = pMapControl.GetClearMap( mapData.iIndex );
				CUserInfo.e_MapResult eStar = CUserInfo.e_MapResult.F;
				if( pClearMapInfo != null)
				{
					eStar = pClearMapInfo.eMapResult;
				}
				
				// S turns on all three star images and A the first two. B turns on only the third.
				// Any other result, including F, turns on none.
				switch( eStar )
				{
				case CUserInfo.e_MapResult.S:
					m_CUI.ActiveUI( m_CUI.SbString("image_star01_",mapData.usZoneNo,"_",mapData.usMapNo), 		true ,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star02_",mapData.usZoneNo,"_",mapData.usMapNo), 		true ,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star03_",mapData.usZoneNo,"_",mapData.usMapNo), 		true ,			false );
					break;
				case CUserInfo.e_MapResult.A:
					m_CUI.ActiveUI( m_CUI.SbString("image_star01_",mapData.usZoneNo,"_",mapData.usMapNo), 		true ,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star02_",mapData.usZoneNo,"_",mapData.usMapNo), 		true ,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star03_",mapData.usZoneNo,"_",mapData.usMapNo), 		false,			false );
					break;
				case CUserInfo.e_MapResult.B:
					m_CUI.ActiveUI( m_CUI.SbString("image_star01_",mapData.usZoneNo,"_",mapData.usMapNo), 		false,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star02_",mapData.usZoneNo,"_",mapData.usMapNo), 		false,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star03_",mapData.usZoneNo,"_",mapData.usMapNo), 		true,			false );
					break;
				default:
					m_CUI.ActiveUI( m_CUI.SbString("image_star01_",mapData.usZoneNo,"_",mapData.usMapNo), 		false,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star02_",mapData.usZoneNo,"_",mapData.usMapNo), 		false,			false );
					m_CUI.ActiveUI( m_CUI.SbString("image_star03_",mapData.usZoneNo,"_",mapData.usMapNo), 		false,			false );
					break;
				}

				// The mission button is enabled only for open stages. The clear text follows the
				// clear check, and the try count is shown only when the stage is open.
				m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_mission",mapData.usZoneNo,"_",mapData.usMapNo), 	bOpenStage);
				m_CUI.EditUILabelText( m_CUI.SbString("txt_mission",mapData.usZoneNo,"_",mapData.usMapNo), 		mapData.iCodeName);
				m_CUI.ActiveUI( m_CUI.SbString("txt_clear",mapData.usZoneNo,"_",mapData.usMapNo), 				bClearStage, 	 false  );
				m_CUI.ActiveUI( m_CUI.SbString("txt_count",mapData.usZoneNo,"_",mapData.usMapNo), 				bOpenStage, 	 false  );

				if(bOpenStage)
				{
					// The label reads "remaining/total", with total = btTryCount + iPlusCount and
					// remaining = total - today's tries. For example, btTryCount 5, an event bonus
					// of 2.7 floored to 2, and 3 tries give "4/7".
					int iPlusCount = (int)Mathf.FloorToInt( pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapData.eType ));
					m_CUI.EditUILabelText(m_CUI.SbString("txt_count",mapData.usZoneNo,"_",mapData.usMapNo), m_CUI.SbString(iPlusCount + mapData.btTryCount - pMapControl.GetDayTryCount(mapData.iIndex),"/",mapData.btTryCount + iPlusCount));
					m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mission",mapData.usZoneNo,"_",mapData.usMapNo), this, UIButtonMessage.Trigger.OnClick);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mission",mapData.usZoneNo,"_",mapData.usMapNo), 	"EH_btn_PopPlayReady", UIButtonMessage.Trigger.OnClick );
					// The map index stored here is what EH_btn_PopPlayReady reads back.
					m_CUI.SetUIData(m_CUI.SbString("Btt_mission",mapData.usZoneNo,"_",mapData.usMapNo),mapData.iIndex, UIButtonMessage.Trigger.OnClick);

					Component tweenCom = m_CUI.GetUI( m_CUI.SbString("mission_mark",mapData.usZoneNo,"_",mapData.usMapNo) );
					if( tweenCom != null ) m_CUI.SetUIButtonTweenTarget( m_CUI.SbString("Btt_mission",mapData.usZoneNo,"_",mapData.usMapNo), tweenCom.gameObject );
				}

				m_CUI.EditButtonLinkScript(m_CUI.SbString( "Btt_prev",mapData.usZoneNo), 								this, 			UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString( "Btt_prev",mapData.usZoneNo), 							"EH_btn_MapSelectPrev", 		UIButtonMessage.Trigger.OnClick );

				m_CUI.EditButtonLinkScript(m_CUI.SbString( "Btt_next",mapData.usZoneNo), 								this, 			UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString( "Btt_next",mapData.usZoneNo), 							"EH_btn_MapSelectNext", 		UIButtonMessage.Trigger.OnClick );
				
				// Hard maps show the item at position 1 of the view drop set. This needs
				// dicDropStage to contain the map index and the list to hold at least two entries.
				// Press and release detail handlers are wired only when that item is a part, but
				// the icon is always taken from GetPartInfo.
				if( mapData.eType == stMapInfo.e_Type.hard )
				{
					List<int> listViewDrop = pItemControl.dicDropStage[ mapData.iIndex ].GetViewDropSet();
					CItem.e_Type eBossItemType = pItemControl.GetItemType( listViewDrop[1] );
					if( eBossItemType == CItem.e_Type.part )
					{
						m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_cha_",mapData.usZoneNo,"_",mapData.usMapNo), m_CUI, UIButtonMessage.Trigger.OnPress );
						m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_cha_",mapData.usZoneNo,"_",mapData.usMapNo), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
						m_CUI.SetUIData(m_CUI.SbString("Btt_cha_",mapData.usZoneNo,"_",mapData.usMapNo), listViewDrop[1], UIButtonMessage.Trigger.OnPress );

						m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_cha_",mapData.usZoneNo,"_",mapData.usMapNo), m_CUI, UIButtonMessage.Trigger.OnRelease );
						m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_cha_",mapData.usZoneNo,"_",mapData.usMapNo), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
						m_CUI.SetUIData(m_CUI.SbString("Btt_cha_",mapData.usZoneNo,"_",mapData.usMapNo), listViewDrop[1], UIButtonMessage.Trigger.OnRelease );
					}

					stPartInfo pBossPart = pItemControl.GetPartInfo( listViewDrop[1] );
					m_CUI.EditUISprite( m_CUI.SbString("mission_cha_",mapData.usZoneNo,"_",mapData.usMapNo), pBossPart.strIcon );
				}
			}

			// Once all zone panels are added, the scroll is clamped and the grid repositioned
			// immediately.
			m_CUI.UIScrollViewRestrictWithinBoundsForce("map_select_list_Panel");
			m_CUI.SetUIGridRepositionNow("map_select_list_grid", true);
		}

		m_CUI.EditButtonLinkScript("Btt_map_select_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_map_select_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_map_work", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_map_work", "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_select_normal", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_select_normal", "EH_btn_Normal", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_select_hard", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_select_hard", "EH_btn_Hard", UIButtonMessage.Trigger.OnClick);
		
		// The hard tab button appears only when map index 1080 has a clear record with bMapClear
		// set.
		stClearMapInfo pHardLastInfo = pMapControl.GetClearMap(1080);
		m_CUI.ActiveUI("Btt_select_hard", pHardLastInfo != null && pHardLastInfo.bMapClear, false );
		m_CUI.ActiveUI("sprite_select_normal_map", m_eSelectType == stMapInfo.e_Type.normal, false  );
		m_CUI.ActiveUI("sprite_select_hard_map", m_eSelectType == stMapInfo.e_Type.hard, false  );

		// Quick clear is shown only on hard, and only when iSelectZone is 4 or more. iSelectZone
		// holds the last zone the loop reached through an open stage.
		m_CUI.ActiveUI("Btt_quick_clear_set", m_eSelectType == stMapInfo.e_Type.hard && iSelectZone >= 4  , false );
		m_CUI.EditButtonLinkScript("Btt_quick_clear_set", m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction("Btt_quick_clear_set", "EH_btn_GoQuickClear", UIButtonMessage.Trigger.OnClick );

		// Each reward button carries its map type as UIData and its reward number as UIData2,
		// which EH_btn_reward_area reads back. Hard has a single reward button.
		m_CUI.EditButtonLinkScript("Btt_normal_reward_1", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction("Btt_normal_reward_1", "EH_btn_reward_area", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( "Btt_normal_reward_1", stMapInfo.e_Type.normal, UIButtonMessage.Trigger.OnClick ); 
		m_CUI.SetUIData2( "Btt_normal_reward_1", 1, UIButtonMessage.Trigger.OnClick ); 

		m_CUI.EditButtonLinkScript("Btt_normal_reward_2", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction("Btt_normal_reward_2", "EH_btn_reward_area", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( "Btt_normal_reward_2", stMapInfo.e_Type.normal, UIButtonMessage.Trigger.OnClick ); 
		m_CUI.SetUIData2( "Btt_normal_reward_2", 2, UIButtonMessage.Trigger.OnClick ); 
		
		m_CUI.EditButtonLinkScript("Btt_normal_reward_3", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction("Btt_normal_reward_3", "EH_btn_reward_area", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( "Btt_normal_reward_3", stMapInfo.e_Type.normal, UIButtonMessage.Trigger.OnClick ); 
		m_CUI.SetUIData2( "Btt_normal_reward_3", 3, UIButtonMessage.Trigger.OnClick ); 

		m_CUI.EditButtonLinkScript("Btt_hard_reward_1", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction("Btt_hard_reward_1", "EH_btn_reward_area", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( "Btt_hard_reward_1", stMapInfo.e_Type.hard, UIButtonMessage.Trigger.OnClick ); 
		m_CUI.SetUIData2( "Btt_hard_reward_1", 1, UIButtonMessage.Trigger.OnClick ); 

		CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );

		// The forced refreshes run before SetSelectMapPosition scrolls the list. m_iSelectMapSlot
		// therefore reflects the old scroll position until the next Update pass, at most 0.1 s
		// later.
		MapSlotUpdate(true);
		RefreshNewMark(true);
		SetSelectMapPosition();
	}

	/// <summary>
	/// Does nothing if normal is already shown. Otherwise it sets the type before InitNormal, so
	/// the rebuild and the stored scroll zone use the new type.
	/// </summary>
	void EH_btn_Normal( object data )
	{
		if( m_eSelectType == stMapInfo.e_Type.normal )
			return;
		
		m_eSelectType = stMapInfo.e_Type.normal;

		InitNormal();
	}

	/// <summary>
	/// The hard counterpart of EH_btn_Normal, with the same order: the type is set first, then the
	/// screen is rebuilt.
	/// </summary>
	void EH_btn_Hard( object data )
	{
		if( m_eSelectType == stMapInfo.e_Type.hard )
			return;

		m_eSelectType = stMapInfo.e_Type.hard;

		InitHard();
	}

	/// <summary>
	/// Rebuilds the screen for normal. If the popup exists and has zones, it first stores the hard
	/// list's current zone in m_iChangeDifficultZone[0]. The zone comes from the scroll x as
	/// (rounded |x| + width/2 - 1) / width + 1. For example, with width 1000 and a rounded |x| of
	/// 1600, that gives (1600 + 499) / 1000 + 1 = 3.
	/// </summary>
	void InitNormal()
	{
		bool bChange = false;
		if( m_CUI.GetUI("demong_map_select_set(Clone)") != null )
		{
			if( m_CUI.GetUIGridChildCount("map_select_list_grid") != 0 )
			{
				int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");
				Vector3 vec = m_CUI.GetUIScrollViewLastPos("map_select_list_Panel" );
				m_iChangeDifficultZone[0] = ( (int)CDefine.ToRoundUp(Math.Abs(vec.x), 0) + ( iSlotWidth / 2 - 1 ) ) / iSlotWidth;
				m_iChangeDifficultZone[0] += 1;
				bChange = true;
			}
		}
		
		// The popup is removed before InitScroll, so InitScroll's existence check fails and a
		// fresh popup is created for the new type.
		m_CUI.RemovePopupUI("demong_map_select_set(Clone)",false);
		
		InitScroll();

		m_CUI.ActiveUI( "map_condition_back_normal", m_eSelectType == stMapInfo.e_Type.normal,false);
		m_CUI.ActiveUI( "map_condition_back_hard", m_eSelectType == stMapInfo.e_Type.hard,false);

		m_CUI.EditUILabelText("map_select_condition_title", "Normal");

		// Only after such a rebuild is the panel's tweener disabled and its scale forced to 1.
		if( bChange )
		{
			m_CUI.SetTweenerEnable("demong_map_select_Panel",false);
			m_CUI.SetLocalScale("demong_map_select_Panel",1);
		}
	}

	/// <summary>
	/// The hard counterpart of InitNormal. It stores the normal list's zone in
	/// m_iChangeDifficultZone[1] with the same formula, then rebuilds and titles the screen "Hard".
	/// </summary>
	void InitHard()
	{
		bool bChange = false;
		if( m_CUI.GetUI("demong_map_select_set(Clone)") != null )
		{
			if( m_CUI.GetUIGridChildCount("map_select_list_grid") != 0 )
			{
				int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");

				Vector3 vec = m_CUI.GetUIScrollViewLastPos("map_select_list_Panel" );
				m_iChangeDifficultZone[1] = ( (int)CDefine.ToRoundUp(Math.Abs(vec.x), 0) + ( iSlotWidth / 2 - 1 ) ) / iSlotWidth;
				m_iChangeDifficultZone[1] += 1;
				bChange = true;
			}
		}
		
		m_CUI.RemovePopupUI("demong_map_select_set(Clone)",false);
		
		InitScroll();

		m_CUI.ActiveUI( "map_condition_back_normal", m_eSelectType == stMapInfo.e_Type.normal,false);
		m_CUI.ActiveUI( "map_condition_back_hard", m_eSelectType == stMapInfo.e_Type.hard,false);

		m_CUI.EditUILabelText("map_select_condition_title", "Hard");

		if( bChange )
		{
			m_CUI.SetTweenerEnable("demong_map_select_Panel",false);
			m_CUI.SetLocalScale("demong_map_select_Panel",1);
		}
	}

	void EH_btn_MapSelectZone( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		// The button's data must be a boxed ushort. Unboxing a different numeric type throws
		// InvalidCastException.
		ushort iZone = (ushort)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

		CheckHiddenStage(iZone);
		SetSelectedButton(iZone);
	}
	
	/// <summary>
	/// While m_bOpenStage is true, this scans every map in the zone that has a positive iCondition,
	/// is not yet cleared, and whose condition map is cleared. For each one it shows the effect,
	/// fades in the background, mark and name, and saves the stage as open. These UI names use map
	/// number, sub number and then zone, unlike the zone_map names in InitScroll.
	/// </summary>
	void CheckHiddenStage(ushort usZone)
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );

		if(m_bOpenStage)
		{
			foreach(int key in pMapControl.dicMapInfo.Keys)
			{
				if(pMapControl.dicMapInfo[key].iCondition > 0 && pMapControl.dicMapInfo[key].usZoneNo == usZone )
				{
					if(!pMapControl.dicClearMapInfo.ContainsKey(key) && pMapControl.dicClearMapInfo.ContainsKey(pMapControl.dicMapInfo[key].iCondition))
					{
						stMapInfo pMapInfo = pMapControl.dicMapInfo[key];
						
						m_CUI.ActiveUI(m_CUI.SbString("eff_mission",pMapInfo.usMapNo,"_",pMapInfo.usSubNo,usZone),true,false);
						m_CUI.AddFadeUI(m_CUI.SbString("mission_bg",pMapInfo.usMapNo,"_",pMapInfo.usSubNo,usZone), 0.5f, 1, true);
						m_CUI.AddFadeUI(m_CUI.SbString("mission_mark",pMapInfo.usMapNo,"_",pMapInfo.usSubNo,usZone), 0.5f, 1, true);
						m_CUI.AddFadeUI(m_CUI.SbString("txt_mission",pMapInfo.usMapNo,"_",pMapInfo.usSubNo,usZone), 0.5f, 1, true);
						
						pMapControl.SaveOpenStage(pMapInfo.iIndex); //stage open Save
						m_bOpenStage = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Zones 1, 2 and 3 each show exactly one of the three selected-tab sprites. Any other value
	/// leaves them unchanged.
	/// </summary>
	void SetSelectedButton(ushort usZone)
	{
		switch(usZone)
		{
		case 1:
			m_CUI.ActiveUI("seleted_tab_normal",true);
			m_CUI.ActiveUI("seleted_tab_hard",false);
			m_CUI.ActiveUI("seleted_tab_hell",false);
			break;
		case 2:
			m_CUI.ActiveUI("seleted_tab_normal",false);
			m_CUI.ActiveUI("seleted_tab_hard",true);
			m_CUI.ActiveUI("seleted_tab_hell",false);
			break;
		case 3:
			m_CUI.ActiveUI("seleted_tab_normal",false);
			m_CUI.ActiveUI("seleted_tab_hard",false);
			m_CUI.ActiveUI("seleted_tab_hell",true);
			break;
		}
	}

	/// <summary>
	/// Scrolls one zone left. The current zero-based zone comes from the same rounding formula as
	/// InitNormal, without the +1. At zone 0 it returns early, which also skips the joypad refresh.
	/// Otherwise x becomes -(zone * width), and an x of exactly 0 is replaced by 0.1 before it is
	/// applied and clamped.
	/// </summary>
	void EH_btn_MapSelectPrev()
	{
		int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");
		Vector3 vec = m_CUI.GetUIScrollViewLastPos("map_select_list_Panel" );
		m_iZoneSelect = ( (int)CDefine.ToRoundUp(Math.Abs(vec.x), 0) + ( iSlotWidth / 2 - 1 ) ) / iSlotWidth;
		
		if(m_iZoneSelect - 1 < 0)
		{
			return;
		}
		else
		{
			m_iZoneSelect -= 1;

			vec.x = -(m_iZoneSelect * iSlotWidth);
			if( vec.x == 0 )
				vec.x = 0.1f;
			m_CUI.SetUIScrollViewLastPos("map_select_list_Panel", vec);

			m_CUI.UIScrollViewRestrictWithinBoundsForce("map_select_list_Panel");
		}
		
		StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init, string.Empty));
	}
	
	/// <summary>
	/// Scrolls one zone right, bounded by m_iZoneCount from the last InitScroll. On the last zone
	/// it returns early without the joypad refresh.
	/// </summary>
	void EH_btn_MapSelectNext()
	{
		int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");
		Vector3 vec = m_CUI.GetUIScrollViewLastPos("map_select_list_Panel" );
		m_iZoneSelect = ( (int)CDefine.ToRoundUp(Math.Abs(vec.x), 0) + ( iSlotWidth / 2 - 1 ) ) / iSlotWidth;

		if(m_iZoneSelect + 1 >= m_iZoneCount)
		{
			return;
		}
		else
		{
			m_iZoneSelect += 1;
			vec.x = -(m_iZoneSelect * iSlotWidth);
			m_CUI.SetUIScrollViewLastPos("map_select_list_Panel", vec);

			m_CUI.UIScrollViewRestrictWithinBoundsForce("map_select_list_Panel");
		}

		StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init, string.Empty));
	}

	/// <summary>
	/// Waits fDelay seconds, then performs the same step as the next button.
	/// </summary>
	public IEnumerator EH_btn_MapSelectNextIEnumerator(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		
		EH_btn_MapSelectNext();
	}

	/// <summary>
	/// Parks the character marker on a mission button and scrolls the list. The target starts as
	/// the zone start stage of CGlobalUI.usSelectZone. It is replaced by the last selected map of
	/// this type when that index is positive, and again by the one-shot global map index, which is
	/// cleared after use. If the button exists, the marker is moved under it, given the character's
	/// map icon, and selected for the joypad.
	/// </summary>
	void SetSelectMapPosition()
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		ushort usZone = CSingleton<CGlobalUI>.Instance.usSelectZone;
		stMapInfo stLastPlayMap = pMapControl.GetZoneStartStage(usZone);

		string strPosition = m_CUI.SbString("Btt_mission",stLastPlayMap.usZoneNo,"_",stLastPlayMap.usMapNo);
		stMapInfo stTryLastPlayMap = new stMapInfo();
		int iTryLastPlayMap = CSingleton<CClient>.Instance.pUser.pUserInfo.GetLastSelectMap(m_eSelectType);
		if( iTryLastPlayMap > 0 )
		{
			stTryLastPlayMap = pMapControl.GetMapInfo( iTryLastPlayMap );
			usZone = stTryLastPlayMap.usZoneNo;
			strPosition = m_CUI.SbString("Btt_mission",stTryLastPlayMap.usZoneNo,"_",stTryLastPlayMap.usMapNo);
		}

		if( CSingleton<CGlobalUI>.Instance.iSelectMissionLoadNextCharacterPositionMapIndex != 0 )
		{
			stTryLastPlayMap = pMapControl.GetMapInfo( CSingleton<CGlobalUI>.Instance.iSelectMissionLoadNextCharacterPositionMapIndex );
			usZone = stTryLastPlayMap.usZoneNo;
			CSingleton<CGlobalUI>.Instance.iSelectMissionLoadNextCharacterPositionMapIndex = 0;
			strPosition = m_CUI.SbString("Btt_mission",stTryLastPlayMap.usZoneNo,"_",stTryLastPlayMap.usMapNo);
		}
		
		if( m_CUI.GetUI(strPosition) != null )
		{
			// CDefine.v3Temp is static scratch storage. It is reset to zero before the offset of
			// 50 up and 10 back is applied.
			CDefine.v3Temp = Vector3.zero;
			CDefine.v3Temp.y += 50;
			CDefine.v3Temp.z -= 10;
			
			m_CUI.ActiveUI( "demong_character" ,true, false);
			m_CUI.GetUI("demong_character").transform.parent = m_CUI.GetUI(strPosition).transform ;
			m_CUI.SetLocalPosition( "demong_character", CDefine.v3Temp, null );

			// Character Sprite
			CCharacterControl pChControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
			
			stCharacterInfo stMyInfo = pChControl.GetCharacterInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex);
			m_CUI.EditUISprite("character_sprite", stMyInfo.strIMapcon );

			// StopAllCoroutines stops every coroutine running on this component before the joypad
			// selection starts. That includes a pending reward-slot fill or a delayed next step.
			StopAllCoroutines();
			StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadSelectForce(0.1f, strPosition));
		}
		else
		{
			m_CUI.ActiveUI( "demong_character" ,false, false);
		}

		// Slot 0 is read when hard is shown and slot 1 when normal is shown, matching where
		// InitNormal and InitHard store the zone of the list being left.
		int iDifficulty = m_eSelectType != stMapInfo.e_Type.normal ? 0 : 1;
		if(m_iChangeDifficultZone[iDifficulty] > 1)
		{
			int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");
			Vector3 vec = m_CUI.GetUIScrollViewLastPos("map_select_list_Panel" );
			// A 1-based zone z scrolls to x = -(z - 1) * width. For example, zone 3 with width
			// 1000 gives -2000. Zone 1 needs no scroll, which is why both branches require a value
			// above 1.
			vec.x = -(m_iChangeDifficultZone[iDifficulty] * iSlotWidth - iSlotWidth);
			m_CUI.SetUIScrollViewLastPos("map_select_list_Panel", vec);
			m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("map_select_list_Panel", 0));
		}
		else if(usZone > 1)
		{
			int iSlotWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");
			Vector3 vec = m_CUI.GetUIScrollViewLastPos("map_select_list_Panel" );
			vec.x = -(usZone * iSlotWidth - iSlotWidth);
			m_CUI.SetUIScrollViewLastPos("map_select_list_Panel", vec);
			m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("map_select_list_Panel", 0));
		}

		// The stored zone is used once, and other scrolling moves are not overridden by it later.
		m_iChangeDifficultZone[iDifficulty] = 0;
	}

	/// <summary>
	/// Rewrites only the try-count labels of the built zones, with the same walk and stop rule as
	/// InitScroll. Nothing is created or rewired.
	/// </summary>
	public void ResetTryCount()
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_DAILY_CONTROL );
		
		ushort  iSelectZone = 1;
		List<stMapInfo> dicSortMap = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.hunt, m_eSelectType);

		if(dicSortMap != null)
		{
			for(int i = 0; i < dicSortMap.Count; i++)
			{
				stMapInfo  mapData = dicSortMap[ i ];
				if( mapData.iIndex == 0 )
					continue;
				if( m_eSelectType != mapData.eType )
					continue;

				bool bOpenStage = pMapControl.CheckOpenStage( mapData.iIndex );
				if( !bOpenStage && mapData.iOpenMap != 0 )
					bOpenStage = pMapControl.CheckStageClear( mapData.iOpenMap );
				
				if(bOpenStage)
				{
					iSelectZone = mapData.usZoneNo;
				}
				if(iSelectZone != mapData.usZoneNo)
				{
					break;
				}

				m_CUI.ActiveUI( m_CUI.SbString("txt_count",mapData.usZoneNo,"_",mapData.usMapNo), 	bOpenStage, 	 false  );
				if(bOpenStage)
				{
					int iPlusCount = (int)Mathf.FloorToInt( pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapData.eType ));
					m_CUI.EditUILabelText(m_CUI.SbString("txt_count",mapData.usZoneNo,"_",mapData.usMapNo), m_CUI.SbString(iPlusCount + mapData.btTryCount - pMapControl.GetDayTryCount(mapData.iIndex),"/",mapData.btTryCount + iPlusCount));
				}		
			}
		}
	}
}
