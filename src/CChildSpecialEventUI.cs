/*
 * Drives a special-event popup with two parts: a scrollable list of event groups taken from the
 * daily control, and three fixed tabs for the limited, first-buy and donate packages, beside a
 * content panel for whatever is selected. Start builds or reuses the popup and wires the tabs,
 * then InitScroll sorts the groups, fills one row per group and calls DisplayEvent, which picks a
 * panel from iSelectGroup and iSelectSub. Those two fields are the shared selection state: the
 * three tab methods reset them, a row click sets iSelectGroup, and Update reads them each frame to
 * refresh countdown labels. Buy buttons lead to EH_btn_Buy and billing, while claim buttons lead
 * to EH_btn_event_reward, which records the claim, grants items, shows them in a receive popup and
 * redraws. RefreshNewMark recomputes the per-group new marks from saved progress, claims and alarm
 * flags after each change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Every widget is reached through m_CUI by object name. The names built here with SbString from a
/// prefix plus a key or slot number must therefore match the prefab object names exactly, or the
/// calls find nothing to change.
/// </summary>
public class CChildSpecialEventUI : CChildUI {
	
	/// <summary>
	/// These are the names of the group list's panel and grid. InitScroll adds one row per group to
	/// this grid, then clamps the panel's scroll view and repositions the grid by these names.
	/// </summary>
	string	m_strSelectGroupPanel		= "select_event_group_panel";
	string	m_strSelectGroupGrid		= "select_event_group_grid";
	string	m_strSelectGroupScrollBar	= "select_event_group_ScrollBar";

	/// <summary>
	/// Holds the distinct group end dates, sorted latest first by InitScroll just before the groups
	/// are sorted. SortByOrder reads it to turn an end date into a rank. The field is static, so
	/// all instances share one copy, and each InitScroll run clears and refills it.
	/// </summary>
	public static List<int>	m_lstSortDay	= new List<int>();
	/// <summary>
	/// This is the next Time.unscaledTime at which RefreshNewMark may run without bForce. Each run
	/// pushes it 0.1 seconds ahead, so calls made sooner return without doing anything.
	/// </summary>
	private float m_fNewMarkUpdateTime;
	/// <summary>
	/// Holds the group key picked in the list. A value of 0 means one of the three fixed tabs is
	/// shown instead, chosen by iSelectSub. DisplayEvent resets it to 0 when the key is no longer
	/// in the event dictionary.
	/// </summary>
	private int iSelectGroup;
	/// <summary>
	/// Chooses the fixed tab shown while iSelectGroup is 0: 0 is limited, 1 is first-buy and 2 is
	/// donate, as DisplayEvent dispatches them. Each tab method writes its own value here.
	/// </summary>
	private int iSelectSub;
	/// <summary>
	/// Holds the index of the limited event that DisplayEventLimit last filled in. Update compares
	/// it with the key it derives from the current week and calls DisplayEventLimit again whenever
	/// the two differ.
	/// </summary>
	private int iLimitKey;
	private int iSpecialKey;
	/// <summary>
	/// Pairs a group key with that group's entries so that List.Sort can order whole groups with
	/// SortByOrder. The key is also the suffix of the group's row names in the list.
	/// </summary>
	public struct stSortEvent {
		public int iKey;
		public List<stSpecialEventGroup> lstSpecialEventGroup;

		public stSortEvent(int _iKey, List<stSpecialEventGroup> _lstSpecialEventGroup) {
			iKey = _iKey;
			lstSpecialEventGroup = _lstSpecialEventGroup;
		}
	}

	#region system
	void OnDestroy() {
	}

	void Awake(){
	}

	/// <summary>
	/// Creates the popup from its prefab only when no clone is found, so opening it again reuses
	/// the existing objects. It registers the popup under EChildID.eventSpecial, wires the close
	/// button and the three tab buttons, then starts building the list.
	/// </summary>
	public void Start () {
		if ( m_CUI.GetUI ( "popup_event_panel(Clone)" ) == null )
		{
			// The instance is placed under Anchor and registered as a popup by its clone name,
			// which is the same name checked just above.
			GameObject pAnchor	= Instantiate ( ResourceSwitcher.Load ( "Prefabs/UI/popup_event_panel" ) ) as GameObject;
			m_CUI.AddDynamicUI ( pAnchor.transform, "Anchor", string.Empty );
			m_CUI.AddPopupUI ( pAnchor.name, EChildID.eventSpecial );
		}
		// The close button targets m_CUI rather than this child, so RemovePopupUI runs on the
		// parent UI.
		m_CUI.EditButtonLinkScript ( "Btt_close_event", m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( "Btt_close_event", "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

		// Each tab starts with its new mark hidden, its highlight off and a white arrow; the
		// Display methods later mark the active tab yellow. The handlers are linked by name as
		// strings, so renaming DisplayEventLimit, DisplayEventBuy or DisplayEventDonate breaks
		// these links without any compile error.
		m_CUI.ActiveUI("new_mark_limited_event", false);
		m_CUI.ActiveUI("limited_event_selected", false);
		m_CUI.SetColor("limited_event_arrow", Color.white);
		m_CUI.EditButtonLinkScript("limited_event_set", this , UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("limited_event_set", "DisplayEventLimit" , UIButtonMessage.Trigger.OnClick);

		m_CUI.ActiveUI("new_mark_first_event_", false);
		m_CUI.ActiveUI("first_event_selected", false);
		m_CUI.SetColor("first_event_arrow", Color.white);
		m_CUI.EditButtonLinkScript("first_event_set", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("first_event_set" , "DisplayEventBuy" , UIButtonMessage.Trigger.OnClick);

		m_CUI.ActiveUI("new_mark_donate_event", false);
		m_CUI.ActiveUI("donate_event_selected", false);
		m_CUI.SetColor("donate_event_arrow", Color.white);
		m_CUI.EditButtonLinkScript("donate_event_set", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("donate_event_set" , "DisplayEventDonate" , UIButtonMessage.Trigger.OnClick);

		// The list is built in a coroutine. Even with a zero delay, the yield inside suspends it
		// once before the event data is read.
		StartCoroutine(InitScroll(0f));
	}

	/// <summary>
	/// Refreshes countdown labels every frame, but only while a fixed tab is shown (iSelectGroup
	/// 0). The limited tab counts down to the next weekly reset. Any other iSelectSub value, which
	/// covers both the first-buy and the donate tab, writes a countdown to the next server midnight
	/// into every first-buy row.
	/// </summary>
	void Update(){
		if (iSelectGroup == 0) {
			CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL ) as CLanguageControl; 
		// Server time from the web manager drives both countdowns, so they follow the server
		// clock, not the device clock.
		System.DateTime dtServerTime	= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		if (iSelectSub == 0) {
				// Weeks are counted from a fixed anchor date. ts.Days / 7 is integer division done
				// before the float cast, so the floor changes nothing. Example: 10 days and 6
				// hours after the anchor gives 10 / 7 = 1, iDiff = (1 + 1) * 7 = 14, a reset at
				// anchor plus 14 days, and tsDiff = 3 days 18 hours.
				DateTime ddWeek			= new DateTime ( 2016, 6, 27 );
				TimeSpan ts				= dtServerTime - ddWeek;
				int iDiff				= (Mathf.FloorToInt((float)(ts.Days / 7)) + 1) * 7;
				DateTime ddReset		= ddWeek.AddDays(iDiff);
				TimeSpan tsDiff			= ddReset - dtServerTime;

				// The label shows days, hours and minutes, each followed by localized unit text;
				// this tab shows no seconds.
				m_CUI.EditUILabelText("limited_event_element_time", m_CUI.SbString(tsDiff.Days ,pLangControl.GetText(10010731) ," " ,tsDiff.Hours ,
																					pLangControl.GetText(10010732) ," " ,tsDiff.Minutes ,
																					pLangControl.GetText(10010733)));
				// The week number cycles through 19 codes, from 1 to 19, and the expected limited
				// key is 700 plus that code. Example: week 20 gives 20 % 19 + 1 = 2, so the key is
				// 702. Whenever this differs from iLimitKey, DisplayEventLimit is called again,
				// which also switches the panel to the limited tab.
				int iCode	= Mathf.FloorToInt((float)(ts.Days / 7)) % 19 + 1;
				int iSelectLimitKey = 700 + iCode;

				if (iLimitKey != iSelectLimitKey) {
					DisplayEventLimit();
				}

		} else {
				// The daily reset is midnight of the server's current date plus one day. Example:
				// at 21:30:15 server time tsDiff is 2 h 29 m 45 s, shown as hours, minutes and
				// seconds with localized units.
				CDailyControl pDailyControl      = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
				DateTime ddWeek			= new DateTime (dtServerTime.Year, dtServerTime.Month, dtServerTime.Day);
				DateTime ddReset		= ddWeek.AddDays(1);
				TimeSpan tsDiff			= ddReset - dtServerTime;

				// Each first-buy key has its own time label, named from first_event_element_time
				// and the key, and all of them get the same countdown.
				foreach ( int iIndex in pDailyControl.dicFirstBuyEvent.Keys )
				{
					m_CUI.EditUILabelText(m_CUI.SbString ( "first_event_element_time", iIndex ), m_CUI.SbString(tsDiff.Hours ,pLangControl.GetText(10010732) ," " ,tsDiff.Minutes ,
						pLangControl.GetText(10010733)," ",tsDiff.Seconds ,pLangControl.GetText(20000417)));
				}
			}
		}
	}

	/// <summary>
	/// This is the comparison for List.Sort, where a negative result puts a before b. It combines
	/// three weights: the group key as the base order, 100000000 for a group with any claimable
	/// unclaimed reward, and (j+1) * 10000000 for the end-date rank. Since m_lstSortDay is latest
	/// first, earlier end dates get larger ranks. So claimable groups come first, then groups
	/// ending sooner, then lower keys, while the list holds at most ten dates.
	/// </summary>
	public static int SortByOrder(stSortEvent a, stSortEvent b){
		int iAValue			= 0;
		int iBValue			= 0;

		int iADate			= 0;
		int iBDate			= 0;

		// Claim state comes from the saved shop info. dicSpecialEvent holds the progress count for
		// each group index, and dicSpecialReward holds the element indexes already claimed.
		CDailyControl pDailyControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		cShopSaveInfo pShopSaveInfo	= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		for (int i = 0; i < a.lstSpecialEventGroup.Count; i++) {
			// Only the first entry whose end-date lookup returns non-zero sets the date. That
			// value is then replaced by its 1-based position in m_lstSortDay times 10000000, and a
			// date missing from the list keeps its raw value. The lookup runs before the reward
			// check below, so entries without rewards still supply the date.
			if (iADate == 0) {
				iADate	= pDailyControl.GetEventEndDate(a.lstSpecialEventGroup[i].iGroupIndex);
				for(int j=0; j<m_lstSortDay.Count; j++){
					if(m_lstSortDay[j] == iADate){
						iADate	= (j+1) * 10000000;
						break;
					}
				}
			}
			// An entry without a first reward can never be claimed, so it adds nothing to the
			// claim weight.
			if(a.lstSpecialEventGroup[i].iRewardIndex1 == 0){ continue; }
			int iAlreadyEvent	= 0;
			int iEventCondition	= 0;

			if(pShopSaveInfo.dicSpecialEvent.ContainsKey(a.lstSpecialEventGroup[i].iGroupIndex)){
				iAlreadyEvent	= pShopSaveInfo.dicSpecialEvent[a.lstSpecialEventGroup[i].iGroupIndex];
			}

			// mapclearcount and buycashitem compare progress against iCondition2, and every other
			// type compares against iCondition1. RefreshNewMark and the one-event panel use the
			// same split.
			switch(a.lstSpecialEventGroup[i].eEvent){
			case e_EventSpecial.mapclearcount:
			case e_EventSpecial.buycashitem:
				iEventCondition	= a.lstSpecialEventGroup[i].iCondition2;
				break;
			default:
				iEventCondition = a.lstSpecialEventGroup[i].iCondition1;
				break;
			}

			// One entry whose progress meets its condition and whose element is not yet claimed is
			// enough to give the group the claim weight, so the scan stops at the first such
			// entry.
			if(iAlreadyEvent >= iEventCondition && !pShopSaveInfo.dicSpecialReward.ContainsKey(a.lstSpecialEventGroup[i].iElemIndex)){
				iAValue	= 100000000;
				break;
			}
		}
		// Runs the same procedure for b, filling iBDate and iBValue with the same rules for dates
		// and claims.
		for (int i = 0; i < b.lstSpecialEventGroup.Count; i++) {
			if (iBDate == 0) {
				iBDate	= pDailyControl.GetEventEndDate(b.lstSpecialEventGroup[i].iGroupIndex);
				for(int j=0; j<m_lstSortDay.Count; j++){
					if(m_lstSortDay[j] == iBDate){
						iBDate	= (j+1) * 10000000;
						break;
					}
				}
			}
			if(b.lstSpecialEventGroup[i].iRewardIndex1 == 0){ continue; }
			int iAlreadyEvent	= 0;
			int iEventCondition	= 0;
			
			if(pShopSaveInfo.dicSpecialEvent.ContainsKey(b.lstSpecialEventGroup[i].iGroupIndex)){
				iAlreadyEvent	= pShopSaveInfo.dicSpecialEvent[b.lstSpecialEventGroup[i].iGroupIndex];
			}
			
			switch(b.lstSpecialEventGroup[i].eEvent){
			case e_EventSpecial.mapclearcount:
			case e_EventSpecial.buycashitem:
				iEventCondition	= b.lstSpecialEventGroup[i].iCondition2;
				break;
			default:
				iEventCondition	= b.lstSpecialEventGroup[i].iCondition1;
				break;
			}
			
			if(iAlreadyEvent >= iEventCondition && !pShopSaveInfo.dicSpecialReward.ContainsKey(b.lstSpecialEventGroup[i].iElemIndex)){
				iBValue	= 100000000;
				break;
			}
		}

		// Example: m_lstSortDay holds three dates. Group a ends on the earliest one (rank 3, so
		// 30000000) and b on the latest (rank 1, so 10000000), with keys 5 and 3 and neither
		// claimable: 5 - 3 - 0 - 20000000 = -19999998, so a sorts first. If only b were claimable,
		// the result becomes 80000002 and b sorts first.
		return a.iKey - b.iKey - (iAValue - iBValue) - (iADate - iBDate);
	}

	/// <summary>
	/// A descending comparison: b - a is negative when a is larger, so later end dates move to the
	/// front.
	/// </summary>
	public static int SortByOrderDay(int a, int b){
		return b - a;
	}

	/// <summary>
	/// Rebuilds the group list. It gathers non-empty groups and their distinct end dates, sorts
	/// both, then creates or reuses one row per group, marks the selected row and wires its click.
	/// Last it shows the current selection and forces a new-mark refresh. EH_btn_select_group runs
	/// it again after each row click to move the highlight.
	/// </summary>
	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds ( fDelay );

		CDailyControl pDailyControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		Dictionary<int, List<stSpecialEventGroup>>	dicSpecialEvent	= pDailyControl.GetListEventGroup();

		List<stSortEvent> lstSortEvent	= new List<stSortEvent>();
		// With no groups at all the coroutine ends here. The existing rows, the content panel and
		// the new marks stay as they were, and DisplayEvent is not called.
		if (dicSpecialEvent.Count == 0)
			yield break;
		// m_lstSortDay has to be refilled before lstSortEvent.Sort runs, because SortByOrder ranks
		// end dates through it.
		m_lstSortDay.Clear();
		foreach (int iKey in dicSpecialEvent.Keys) {
			// A group with no entries gets neither a row nor an end date.
			if(dicSpecialEvent[iKey].Count == 0){ continue; }
			lstSortEvent.Add(new stSortEvent(iKey, dicSpecialEvent[iKey]));

			// Only the first entry's end date is collected, and each distinct value is added once.
			// Example: three groups ending on two different days leave two values in the list.
			if(dicSpecialEvent[iKey] != null && dicSpecialEvent[iKey].Count != 0){
				int iDay	= pDailyControl.GetEventEndDate(dicSpecialEvent[iKey][0].iGroupIndex);
				if(!m_lstSortDay.Exists(value => iDay == value)){
					m_lstSortDay.Add(iDay);
				}
			}
		}
		// The days are sorted first, since the group sort reads their positions.
		m_lstSortDay.Sort(SortByOrderDay);
		lstSortEvent.Sort(SortByOrder);

		System.DateTime dtServerTime		= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int iDateKey							= int.Parse(dtServerTime.ToString("yyyyMMdd"));

		GameObject go				= ResourceSwitcher.Load ( "Prefabs/UI/special_group_element" )as GameObject;
		GameObject newColume		= null;

		// When there are fewer groups than rows, rows named from special_group_element(Clone) and
		// an index are removed, for each index from dicSpecialEvent.Count up to the grid's child
		// count.
		int iChildCount				= m_CUI.GetUIGridChildCount ( m_strSelectGroupGrid );
		for ( int i = dicSpecialEvent.Count; i < iChildCount; i++ ) {
			m_CUI.RemoveDynamicUI(m_CUI.SbString("special_group_element(Clone)", i));
		}

		for ( int i = 0; i < lstSortEvent.Count; i++ ) {
			// A row is instantiated only when none exists with this group key as suffix. Later
			// runs reuse it and only refresh its title, highlight and button data.
			if ( m_CUI.GetUI(m_CUI.SbString("special_group_element(Clone)", lstSortEvent[i].iKey) ) == null )
			{
				newColume				= Instantiate( go ) as GameObject;
				m_CUI.AddDynamicUI		( newColume.transform, m_strSelectGroupGrid, lstSortEvent[i].iKey.ToString() );
			}
			// The row title is the first entry's iCodeName.
			m_CUI.EditUILabelText(m_CUI.SbString("txt_group", lstSortEvent[i].iKey) , lstSortEvent[i].lstSpecialEventGroup[0].iCodeName);
			
			// The selected row gets its highlight and a green arrow, and every other row gets its
			// highlight off and a white arrow.
			m_CUI.ActiveUI(m_CUI.SbString("group_selected", lstSortEvent[i].iKey), iSelectGroup == lstSortEvent[i].iKey);
			if(iSelectGroup == lstSortEvent[i].iKey){
				m_CUI.SetColor(m_CUI.SbString("group_arrow", lstSortEvent[i].iKey), Color.green);
			} else {
				m_CUI.SetColor(m_CUI.SbString("group_arrow", lstSortEvent[i].iKey), Color.white);
			}
			// Clicking a row calls EH_btn_select_group on this child, with the group key stored as
			// OnClick data.
			m_CUI.EditButtonLinkScript ( m_CUI.SbString("special_group_event", lstSortEvent[i].iKey), this, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString("special_group_event", lstSortEvent[i].iKey), "EH_btn_select_group", UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData ( m_CUI.SbString("special_group_event", lstSortEvent[i].iKey), lstSortEvent[i].iKey, UIButtonMessage.Trigger.OnClick );
		}

		// After the rows change, the scroll view is clamped back inside its bounds and the grid is
		// repositioned at once.
		m_CUI.StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce ( m_strSelectGroupPanel, 0f ) );
		m_CUI.SetUIGridRepositionNow ( m_strSelectGroupGrid, true );

		// DisplayEvent runs only after the rows exist, because the tab methods clear the selected
		// row's highlight by name. RefreshNewMark is forced past its 0.1 second throttle.
		DisplayEvent();
		RefreshNewMark(true);
	}

	/// <summary>
	/// Sets each group row's new mark. A mark is on when the group has an entry with a reward whose
	/// progress meets its condition and whose element is unclaimed, or when the group's alarm flag
	/// exists and is still false. Without bForce it runs at most once per 0.1 seconds of unscaled
	/// time.
	/// </summary>
	public void RefreshNewMark(bool bForce = false){
		if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
		{
			// The throttle window starts at this run, even when the run was forced.
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;
			CDailyControl pDailyControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
			CMapControl pMapControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_START_INIT )	as	CMapControl;

			cShopSaveInfo	pShopSaveInfo	= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

			Dictionary<int, List<stSpecialEventGroup>>	dicSpecialEvent	= pDailyControl.GetListEventGroup();
			foreach(int iKey in dicSpecialEvent.Keys){
				bool bEvent	= false;
				// Empty groups skip the scan, but the alarm check below can still turn their mark
				// on.
				if (dicSpecialEvent[iKey].Count > 0)
				{
					List<stSpecialEventGroup> lstSpecialEventGroup	= dicSpecialEvent[iKey];

					for(int i=0; i<lstSpecialEventGroup.Count; i++){
						// Entries without a first reward are skipped, as in SortByOrder.
						if(lstSpecialEventGroup[i].iRewardIndex1 == 0){
							continue;
						}

						int iAlreadyEvent	= 0;
						int iEventCondition	= 0;

						if(pShopSaveInfo.dicSpecialEvent.ContainsKey(lstSpecialEventGroup[i].iGroupIndex)){
							iAlreadyEvent	= pShopSaveInfo.dicSpecialEvent[lstSpecialEventGroup[i].iGroupIndex];
						}
						
						switch(lstSpecialEventGroup[i].eEvent){
						case e_EventSpecial.mapclearcount:
						case e_EventSpecial.buycashitem:
							iEventCondition	= lstSpecialEventGroup[i].iCondition2;
							break;
						default:
							iEventCondition	= lstSpecialEventGroup[i].iCondition1;
							break;
						}

						// bEvent is overwritten for each entry and the loop stops at the first
						// true, so it ends as "does any entry qualify". Example: progress 4
						// against iCondition1 5 fails; at 5 it passes unless the element index is
						// already in dicSpecialReward.
						bEvent	= iAlreadyEvent >= iEventCondition && !pShopSaveInfo.dicSpecialReward.ContainsKey(lstSpecialEventGroup[i].iElemIndex);
						if(bEvent){
							break;
						}
					}

				}
				// A false alarm flag turns the mark on regardless of rewards. DisplayEventOne and
				// DisplayEventGroup set it to true and save the account when that group is shown,
				// so the mark stays on until the group is opened.
				if(		CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.ContainsKey(iKey)
				   && !	CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[iKey] ){
					bEvent	= true;
				}
				
				// The mark is changed only while its parent is active, so a row that is hidden at
				// that moment keeps its earlier mark state.
				if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_special_group", iKey)))
				{
					m_CUI.ActiveUI(m_CUI.SbString("new_mark_special_group", iKey), bEvent);
				}
			}
		}
	}

	#endregion

	#region display event
	//그룹 선택되면
	public void DisplayEvent(){
		// Dispatches to the panel for the current selection. A group key missing from the
		// dictionary falls back to 0, and iSelectSub then picks the limited, first-buy or donate
		// tab. A group with more than one entry gets the list panel, and a single-entry group gets
		// the one-event panel.
		CDailyControl pDailyControl				= CSingleton<CClient>.Instance.Control (	CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		Dictionary<int, List<stSpecialEventGroup>>	dicSpecialEvent	= pDailyControl.GetListEventGroup();
		// This check runs before the dispatch, so the dictionary indexer below is reached only
		// with keys that exist.
		if (!dicSpecialEvent.ContainsKey(iSelectGroup)) {
			iSelectGroup = 0;
		}
		if (iSelectGroup == 0 && iSelectSub == 0) {
			DisplayEventLimit();
		} else if (iSelectGroup == 0 && iSelectSub == 1) {
			DisplayEventBuy();
		} else if (iSelectGroup == 0 && iSelectSub == 2) {
			DisplayEventDonate();
		} else if (dicSpecialEvent [iSelectGroup].Count > 1) {
			DisplayEventGroup( dicSpecialEvent [iSelectGroup] );
		} else {
			DisplayEventOne( dicSpecialEvent [iSelectGroup][0] );
		}
	}

	/// <summary>
	/// Shows the limited-package panel and makes it the selection (group 0, sub 0). It is reached
	/// from the tab button, from DisplayEvent, and from Update when the weekly key changes.
	/// </summary>
	void DisplayEventLimit(){
		CDailyControl pDailyControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL ) as CLanguageControl; 
		CItemControl pItemControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;
		CAdvanceControl pAdvanceControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ADVANCE_CONTROL )	as CAdvanceControl;
		CShopControl pShopControl       = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SHOP_CONTROL )  as CShopControl;

		// Exactly one of the five content panels stays active; every display method sets all five.
		m_CUI.ActiveUI("element_one", false);
		m_CUI.ActiveUI("element_multi", false);
		m_CUI.ActiveUI("element_buy", false);
		m_CUI.ActiveUI("element_limited", true);
		m_CUI.ActiveUI("element_donate", false);
		
		m_CUI.ActiveUI("first_event_selected", false);
		m_CUI.SetColor("first_event_arrow", Color.white);
		m_CUI.ActiveUI("limited_event_selected", true);
		m_CUI.SetColor("limited_event_arrow", Color.yellow);
		m_CUI.ActiveUI("donate_event_selected", false);
		m_CUI.SetColor("donate_event_arrow", Color.white);
		
		// The previously selected group row is cleared before iSelectGroup is reset, because the
		// row's name needs the old key.
		if (iSelectGroup > 0)
		{
			m_CUI.ActiveUI(m_CUI.SbString("group_selected", iSelectGroup), false);
			m_CUI.SetColor(m_CUI.SbString("group_arrow", iSelectGroup), Color.white);
		}

		iSelectGroup	= 0;
		iSelectSub		= 0;

		// An index of 0 means there is no limited event. The panel switch and tab state set above
		// still apply, but the content is left as it was.
		stFirstBuyEvent pFirstBuy	= pDailyControl.GetLimitedEvent();
		if (pFirstBuy.iIndex == 0)
			return;

		// The index is stored here; Update compares this value with its weekly key each frame.
		iLimitKey = pFirstBuy.iIndex;
		m_CUI.EditUILabelText("limited_event_element_txt002", m_CUI.InsertComma(pFirstBuy.iRubyCount.ToString()));
		
		// The price comes from the special price entry for key 700, the same key the buy button
		// passes on.
		m_CUI.ActiveUI(m_CUI.SbString("limited_event_element_bonus"), false);
		stShopPrice pShopPriceInfo		= pShopControl.GetSpecialPrice(700);
		string strCountry				= CSingleton<CGlobalUI>.Instance.m_strCountry;
		// Korean price strings are used when the country string contains ko or kr in all lower or
		// all upper case. Mixed case such as Kr falls through to the default price strings.
		if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR")) {
			m_CUI.EditUILabelText("limited_event_element_USD", pShopPriceInfo.strPriceCodeKor);
			m_CUI.EditUILabelText("limited_event_element_cash", pShopPriceInfo.strPriceMoneyKor);
		}
		else{
			m_CUI.EditUILabelText("limited_event_element_USD", pShopPriceInfo.strPriceCode);
			m_CUI.EditUILabelText("limited_event_element_cash", pShopPriceInfo.strPriceMoney);
		}

		
		cShopSaveInfo pShopSaveInfo	= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// The package counts as bought only when the saved value for 700 equals the current
		// limited key. A value saved under an earlier key leaves the button enabled.
		bool bDone = false;
		if (pShopSaveInfo.dicSpecialPackage.ContainsKey(700))
			bDone = pShopSaveInfo.dicSpecialPackage[700] == pDailyControl.GetLimitedKey();

		m_CUI.EditButtonLinkScript ( "btn_limited_event_element",	this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( "btn_limited_event_element",	"EH_btn_Buy", UIButtonMessage.Trigger.OnClick );
		// OnClick data is the shop key 700, which EH_btn_Buy reads; data2 carries the limited
		// event index.
		m_CUI.SetUIData ( "btn_limited_event_element", 700, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2 ( "btn_limited_event_element", pFirstBuy.iIndex, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI("btn_limited_event_txt_reward", false);
		m_CUI.ActiveUI("limited_event_element_buy_check", bDone);
		// Once bought, the check mark shows and the button is disabled.
		m_CUI.SetUIButtonEnabled("btn_limited_event_element", !bDone);
		
		// There are six reward slots, numbered 1 to 6, and slot i shows reward i - 1. Example:
		// with 4 rewards, slots 1 to 4 are filled and slots 5 and 6 are hidden; any reward past
		// the sixth is not shown.
		for ( int i = 1; i < 7; i++ )
		{
			if(pFirstBuy.lstReward.Count < i)
			{
				m_CUI.ActiveUI(m_CUI.SbString("limited_event_reward", i), false);
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("limited_event_reward", i), true);
				CItem pItem	= pFirstBuy.lstReward[i-1];
				
				// The item type decides which of the six slot sprites is active and which info
				// table supplies the icon and grade. The rarity tint is GetMasteryColor of that
				// grade, with the rune grade cast from its enum.
				CItem.e_Type eType = pItemControl.GetItemType ( pItem.iItemIndex );
				
				m_CUI.ActiveUI(m_CUI.SbString("limited_slot_sprite_rune", i), eType == CItem.e_Type.rune);
				m_CUI.ActiveUI(m_CUI.SbString("limited_slot_sprite_material", i), eType == CItem.e_Type.material);
				m_CUI.ActiveUI(m_CUI.SbString("limited_slot_sprite_etc", i), eType == CItem.e_Type.etc);
				m_CUI.ActiveUI(m_CUI.SbString("limited_slot_sprite_part", i), eType == CItem.e_Type.part);
				m_CUI.ActiveUI(m_CUI.SbString("limited_slot_sprite_relic", i), eType == CItem.e_Type.relic);
				m_CUI.ActiveUI(m_CUI.SbString("limited_slot_sprite_cha", i), eType == CItem.e_Type.character);

				switch ( eType )
				{
				case CItem.e_Type.rune:
					stRuneInfo rune			= pItemControl.GetRuneInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "limited_slot_sprite_rune", i) , rune.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("limited_event_reward_rarity", i), pAdvanceControl.GetMasteryColor((byte)rune.eGrade) );
					break;
				case CItem.e_Type.material:
					stMaterialInfo mineral	= pItemControl.GetMaterialInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "limited_slot_sprite_material", i) , mineral.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("limited_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(mineral.btGrade) );
					break;
				case CItem.e_Type.etc:
					stEtcInfo etc			= pItemControl.GetEtcInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "limited_slot_sprite_etc", i) , etc.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("limited_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(etc.btGrade) );
					break;
				case CItem.e_Type.part:
					stPartInfo part			= pItemControl.GetPartInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "limited_slot_sprite_part", i) , part.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("limited_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(part.btGrade) );
					break;
				case CItem.e_Type.relic:
					stRelicInfo relic		= pItemControl.GetRelicInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "limited_slot_sprite_relic", i) , relic.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("limited_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(relic.btGrade) );
					break;
				case CItem.e_Type.character:
					stItemChaInfo cha		= pItemControl.GetItemChaInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "limited_slot_sprite_cha", i) , cha.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("limited_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(cha.btGrade) );
					break;
				}
				
				// Counts above 1 get a comma-formatted label, and a single item shows no count.
				if(pItem.iItemCount > 1)
				{
					m_CUI.ActiveUI(m_CUI.SbString("limited_event_reward_count", i), true);
					m_CUI.EditUILabelText(m_CUI.SbString("limited_event_reward_count", i), m_CUI.InsertComma(pItem.iItemCount.ToString()));
				}
				else
				{
					m_CUI.ActiveUI(m_CUI.SbString("limited_event_reward_count", i), false);
				}
				// Pressing and releasing a slot call m_CUI's item-detail handlers, with the item
				// index as OnPress data.
				m_CUI.EditButtonLinkScript ( m_CUI.SbString("limited_event_reward", i), m_CUI, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkFunction ( m_CUI.SbString("limited_event_reward", i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
				m_CUI.SetUIData ( m_CUI.SbString("limited_event_reward", i), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);

				m_CUI.EditButtonLinkScript ( m_CUI.SbString("limited_event_reward", i), m_CUI, UIButtonMessage.Trigger.OnRelease);
				m_CUI.EditButtonLinkFunction ( m_CUI.SbString("limited_event_reward", i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
			}
		}
	}

	/// <summary>
	/// Shows the first-buy panel (group 0, sub 1) and fills one row for each key in
	/// dicFirstBuyEvent. Key 702 gets an ads pack row with its own prefab and enable rule. Every
	/// other key gets a regular package row, and both kinds are priced by GetSpecialPrice of their
	/// key.
	/// </summary>
	void DisplayEventBuy(){

		CLanguageControl pLangControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL )	as	CLanguageControl;
		CDailyControl pDailyControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		CItemControl pItemControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;
		CAdvanceControl pAdvanceControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ADVANCE_CONTROL )	as CAdvanceControl;
		CShopControl pShopControl       = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SHOP_CONTROL )  as CShopControl;

		m_CUI.ActiveUI("element_one", false);
		m_CUI.ActiveUI("element_multi", false);
		m_CUI.ActiveUI("element_buy", true);
		m_CUI.ActiveUI("element_limited", false);
		m_CUI.ActiveUI("element_donate", false);

		m_CUI.ActiveUI("first_event_selected", true);
		m_CUI.SetColor("first_event_arrow", Color.yellow);
		m_CUI.ActiveUI("limited_event_selected", false);
		m_CUI.SetColor("limited_event_arrow", Color.white);
		m_CUI.ActiveUI("donate_event_selected", false);
		m_CUI.SetColor("donate_event_arrow", Color.white);

		if (iSelectGroup > 0)
		{
			m_CUI.ActiveUI(m_CUI.SbString("group_selected", iSelectGroup), false);
			m_CUI.SetColor(m_CUI.SbString("group_arrow", iSelectGroup), Color.white);
		}

		iSelectGroup	= 0;
		iSelectSub		= 1;

		DateTime dtServerTime		= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// Today's server date as a yyyyMMdd integer. A package counts as bought only when its
		// saved value equals this number, so a purchase saved on an earlier server day no longer
		// counts.
		int iDateKey							= int.Parse(dtServerTime.ToString("yyyyMMdd"));

		GameObject first				= ResourceSwitcher.Load ( "Prefabs/UI/first_event_element" )as GameObject;
		GameObject firstColume			= null;

		// Rows are created only when missing and are named by key, so later visits reuse them;
		// this method removes no rows.
		foreach (int iFirstKey in pDailyControl.dicFirstBuyEvent.Keys) {

			if (iFirstKey != 702) {

				if (m_CUI.GetUI (m_CUI.SbString ("first_event_element(Clone)", iFirstKey)) == null) {
					firstColume = Instantiate (first) as GameObject;
					m_CUI.AddDynamicUI (firstColume.transform, "first_event_grid", iFirstKey.ToString ());
				}

				m_CUI.EditUILabelText (m_CUI.SbString ("first_event_element_title", iFirstKey), pDailyControl.dicFirstBuyEvent [iFirstKey].iCodeName);
				m_CUI.EditUILabelText (m_CUI.SbString ("first_event_element_txt002", iFirstKey), pDailyControl.dicFirstBuyEvent [iFirstKey].iRubyCount.ToString ());
				// The bonus object is hidden here, and its label text is still filled below.
				m_CUI.ActiveUI (m_CUI.SbString ("first_event_element_bonus", iFirstKey), false);

				stShopPrice pShopPriceInfo		= pShopControl.GetSpecialPrice(iFirstKey);
				string strCountry				= CSingleton<CGlobalUI>.Instance.m_strCountry;
				if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR")) {
					m_CUI.EditUILabelText(m_CUI.SbString("first_event_element_USD", iFirstKey), pShopPriceInfo.strPriceCodeKor);
					m_CUI.EditUILabelText(m_CUI.SbString("first_event_element_cash", iFirstKey), pShopPriceInfo.strPriceMoneyKor);
				}
				else{
					m_CUI.EditUILabelText(m_CUI.SbString("first_event_element_USD", iFirstKey), pShopPriceInfo.strPriceCode);
					m_CUI.EditUILabelText(m_CUI.SbString("first_event_element_cash", iFirstKey), pShopPriceInfo.strPriceMoney);
				}

				// The bonus label reads "+" followed by the comma-formatted bonus, then two
				// localized words.
				m_CUI.EditUILabelText(m_CUI.SbString("first_event_element_bonus", iFirstKey),
				                      m_CUI.SbString("+", m_CUI.InsertComma(pShopPriceInfo.iBonus.ToString()), " ",
				               pLangControl.GetText(10008566), " ", pLangControl.GetText(10000017)));

				// Uses the same 1-to-6 slot rule as the limited tab, with object names built from
				// the slot number and then the key, so each row's slots stay distinct.
				for (int i = 1; i < 7; i++) {
					if (pDailyControl.dicFirstBuyEvent [iFirstKey].lstReward.Count < i) {
						m_CUI.ActiveUI (m_CUI.SbString ("first_event_reward", i, iFirstKey), false);
					
					} else {
						m_CUI.ActiveUI (m_CUI.SbString ("first_event_reward", i, iFirstKey), true);
						CItem pItem = pDailyControl.dicFirstBuyEvent [iFirstKey].lstReward [i - 1];

						CItem.e_Type eType = pItemControl.GetItemType (pItem.iItemIndex);

						m_CUI.ActiveUI (m_CUI.SbString ("slot_sprite_rune", i, iFirstKey), eType == CItem.e_Type.rune);
						m_CUI.ActiveUI (m_CUI.SbString ("slot_sprite_material", i, iFirstKey), eType == CItem.e_Type.material);
						m_CUI.ActiveUI (m_CUI.SbString ("slot_sprite_etc", i, iFirstKey), eType == CItem.e_Type.etc);
						m_CUI.ActiveUI (m_CUI.SbString ("slot_sprite_part", i, iFirstKey), eType == CItem.e_Type.part);
						m_CUI.ActiveUI (m_CUI.SbString ("slot_sprite_relic", i, iFirstKey), eType == CItem.e_Type.relic);
						m_CUI.ActiveUI (m_CUI.SbString ("slot_sprite_cha", i, iFirstKey), eType == CItem.e_Type.character);
					
						switch (eType) {
						case CItem.e_Type.rune:
							stRuneInfo rune = pItemControl.GetRuneInfo (pItem.iItemIndex);
							m_CUI.EditUISprite (m_CUI.SbString ("slot_sprite_rune", i, iFirstKey), rune.strIcon);
							m_CUI.SetColor (m_CUI.SbString ("first_event_reward_rarity", i, iFirstKey), pAdvanceControl.GetMasteryColor ((byte)rune.eGrade));
							break;
						case CItem.e_Type.material:
							stMaterialInfo mineral = pItemControl.GetMaterialInfo (pItem.iItemIndex);
							m_CUI.EditUISprite (m_CUI.SbString ("slot_sprite_material", i, iFirstKey), mineral.strIcon);
							m_CUI.SetColor (m_CUI.SbString ("first_event_reward_rarity", i, iFirstKey), pAdvanceControl.GetMasteryColor (mineral.btGrade));
							break;
						case CItem.e_Type.etc:
							stEtcInfo etc = pItemControl.GetEtcInfo (pItem.iItemIndex);
							m_CUI.EditUISprite (m_CUI.SbString ("slot_sprite_etc", i, iFirstKey), etc.strIcon);
							m_CUI.SetColor (m_CUI.SbString ("first_event_reward_rarity", i, iFirstKey), pAdvanceControl.GetMasteryColor (etc.btGrade));
							break;
						case CItem.e_Type.part:
							stPartInfo part = pItemControl.GetPartInfo (pItem.iItemIndex);
							m_CUI.EditUISprite (m_CUI.SbString ("slot_sprite_part", i, iFirstKey), part.strIcon);
							m_CUI.SetColor (m_CUI.SbString ("first_event_reward_rarity", i, iFirstKey), pAdvanceControl.GetMasteryColor (part.btGrade));
							break;
						case CItem.e_Type.relic:
							stRelicInfo relic = pItemControl.GetRelicInfo (pItem.iItemIndex);
							m_CUI.EditUISprite (m_CUI.SbString ("slot_sprite_relic", i, iFirstKey), relic.strIcon);
							m_CUI.SetColor (m_CUI.SbString ("first_event_reward_rarity", i, iFirstKey), pAdvanceControl.GetMasteryColor (relic.btGrade));
							break;
						case CItem.e_Type.character:
							stItemChaInfo cha = pItemControl.GetItemChaInfo (pItem.iItemIndex);
							m_CUI.EditUISprite (m_CUI.SbString ("slot_sprite_cha", i, iFirstKey), cha.strIcon);
							m_CUI.SetColor (m_CUI.SbString ("first_event_reward_rarity", i, iFirstKey), pAdvanceControl.GetMasteryColor (cha.btGrade));
							break;
						}
					
						if (pItem.iItemCount > 1) {
							m_CUI.ActiveUI (m_CUI.SbString ("first_event_reward_count", i, iFirstKey), true);
							m_CUI.EditUILabelText (m_CUI.SbString ("first_event_reward_count", i, iFirstKey), m_CUI.InsertComma (pItem.iItemCount.ToString ()));
						} else {
							m_CUI.ActiveUI (m_CUI.SbString ("first_event_reward_count", i, iFirstKey), false);
						}
						m_CUI.EditButtonLinkScript (m_CUI.SbString ("first_event_reward", i, iFirstKey), m_CUI, UIButtonMessage.Trigger.OnPress);
						m_CUI.EditButtonLinkFunction (m_CUI.SbString ("first_event_reward", i, iFirstKey), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
						m_CUI.SetUIData (m_CUI.SbString ("first_event_reward", i, iFirstKey), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);

						m_CUI.EditButtonLinkScript (m_CUI.SbString ("first_event_reward", i, iFirstKey), m_CUI, UIButtonMessage.Trigger.OnRelease);
						m_CUI.EditButtonLinkFunction (m_CUI.SbString ("first_event_reward", i, iFirstKey), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
					}
				}

				cShopSaveInfo pShopSaveInfo	= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
				bool bDone = false;
				// A key with no saved entry is treated as not bought.
				if (pShopSaveInfo.dicSpecialPackage.ContainsKey (iFirstKey))
					bDone = pShopSaveInfo.dicSpecialPackage [iFirstKey] == iDateKey;

				m_CUI.ActiveUI (m_CUI.SbString ("first_event_element_buy_check", iFirstKey), bDone);
				m_CUI.ActiveUI (m_CUI.SbString ("btn_first_event_txt_reward", iFirstKey), false);
				// A bought row is disabled. OnClick data is the row's key, which EH_btn_Buy turns
				// into a price entry.
				m_CUI.SetUIButtonEnabled (m_CUI.SbString ("btn_first_event_element", iFirstKey), !bDone);
				m_CUI.EditButtonLinkScript (m_CUI.SbString ("btn_first_event_element", iFirstKey), 		this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction (m_CUI.SbString ("btn_first_event_element", iFirstKey), 	"EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
				m_CUI.SetUIData (m_CUI.SbString ("btn_first_event_element", iFirstKey), iFirstKey, UIButtonMessage.Trigger.OnClick);
			} else {
				// The ads pack row is created once, from its own prefab, in the same grid as the
				// package rows.
				if ( m_CUI.GetUI(m_CUI.SbString("first_ads_pack_element(Clone)", iFirstKey) ) == null )
				{
					GameObject goAdsPack			= ResourceSwitcher.Load ( "Prefabs/UI/first_ads_pack_element" )as GameObject;
					firstColume						= Instantiate( goAdsPack ) as GameObject;
					m_CUI.AddDynamicUI				( firstColume.transform, "first_event_grid", iFirstKey.ToString() );
				}

				m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_title", iFirstKey), pDailyControl.dicFirstBuyEvent[iFirstKey].iCodeName);
				// The amount label shows the first reward's count, so this key needs at least one
				// reward.
				m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_txt002", iFirstKey),
					pDailyControl.dicFirstBuyEvent[iFirstKey].lstReward[0].iItemCount.ToString() );

				stShopPrice pShopPriceInfo		= pShopControl.GetSpecialPrice(iFirstKey);
				string strCountry				= CSingleton<CGlobalUI>.Instance.m_strCountry;
				if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR")) {
					m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_USD", iFirstKey), pShopPriceInfo.strPriceCodeKor);
					m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_cash", iFirstKey), pShopPriceInfo.strPriceMoneyKor);
				}
				else{
					m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_USD", iFirstKey), pShopPriceInfo.strPriceCode);
					m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_cash", iFirstKey), pShopPriceInfo.strPriceMoney);
				}

				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				// Counts how many of item 440007 the player holds and shows that number after a
				// localized label.
				int nAdsCount = pUserInfo.GetItemCount(440007);

				m_CUI.EditUILabelText(m_CUI.SbString("first_ads_pack_element_restitem", iFirstKey), pLangControl.GetText(10000026) + " : " + nAdsCount.ToString() );

				// bCanBuy is true only above 200; it then shows the check mark and disables the
				// button. Example: 201 disables the button and 200 leaves it enabled.
				bool bCanBuy = nAdsCount > 200;

				m_CUI.ActiveUI (m_CUI.SbString ("first_ads_pack_element_buy_check", iFirstKey), bCanBuy);
				m_CUI.SetUIButtonEnabled (m_CUI.SbString ("btn_first_ads_pack_element", iFirstKey), !bCanBuy);
				m_CUI.EditButtonLinkScript (m_CUI.SbString ("btn_first_ads_pack_element", iFirstKey), 		this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction (m_CUI.SbString ("btn_first_ads_pack_element", iFirstKey), 	"EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
				m_CUI.SetUIData (m_CUI.SbString ("btn_first_ads_pack_element", iFirstKey), iFirstKey, UIButtonMessage.Trigger.OnClick);
			}


		}

		// After rows are added or refreshed, the scroll view is clamped and the grid repositioned.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce ( "first_event_panel", 0f ) );
		m_CUI.SetUIGridRepositionNow ( "first_event_grid", true );

	}
	/// <summary>
	/// Shows the donate panel (group 0, sub 2). It is filled from GetDonateEvent(701), priced with
	/// special key 701, and uses the same six-slot reward layout as the limited tab.
	/// </summary>
	void DisplayEventDonate(){

		bool bCheck					= true;
		CDailyControl pDailyControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL ) as CLanguageControl; 
		CItemControl pItemControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;
		CAdvanceControl pAdvanceControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ADVANCE_CONTROL )	as CAdvanceControl;
		CShopControl pShopControl       = CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SHOP_CONTROL )  as CShopControl;

		m_CUI.ActiveUI("element_one", false);
		m_CUI.ActiveUI("element_multi", false);
		m_CUI.ActiveUI("element_buy", false);
		m_CUI.ActiveUI("element_limited", false);
		m_CUI.ActiveUI("element_donate", true);

		m_CUI.ActiveUI("first_event_selected", false);
		m_CUI.SetColor("first_event_arrow", Color.white);
		m_CUI.ActiveUI("limited_event_selected", false);
		m_CUI.SetColor("limited_event_arrow", Color.white);
		m_CUI.ActiveUI("donate_event_selected", true);
		m_CUI.SetColor("donate_event_arrow", Color.yellow);

		if (iSelectGroup > 0)
		{
			m_CUI.ActiveUI(m_CUI.SbString("group_selected", iSelectGroup), false);
			m_CUI.SetColor(m_CUI.SbString("group_arrow", iSelectGroup), Color.white);
		}

		iSelectGroup	= 0;
		iSelectSub		= 2;

		stFirstBuyEvent pFirstBuy	= pDailyControl.GetDonateEvent(701);
		// As on the limited tab, an index of 0 returns after the panel and tab switch, leaving the
		// content unchanged.
		if (pFirstBuy.iIndex == 0)
			return;


		m_CUI.ActiveUI(m_CUI.SbString("donate_event_element_bonus"), false);
		stShopPrice pShopPriceInfo		= pShopControl.GetSpecialPrice(701);
		string strCountry				= CSingleton<CGlobalUI>.Instance.m_strCountry;
		if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR")) {
			m_CUI.EditUILabelText("donate_event_element_USD", pShopPriceInfo.strPriceCodeKor);
			m_CUI.EditUILabelText("donate_event_element_cash", pShopPriceInfo.strPriceMoneyKor);
		}
		else{
			m_CUI.EditUILabelText("donate_event_element_USD", pShopPriceInfo.strPriceCode);
			m_CUI.EditUILabelText("donate_event_element_cash", pShopPriceInfo.strPriceMoney);
		}
		
		cShopSaveInfo pShopSaveInfo	= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// Any saved entry for 701 counts as bought, whatever its value, so unlike the first-buy
		// rows this never reopens on a new date.
		bool bDone = pShopSaveInfo.dicSpecialPackage.ContainsKey(701) == bCheck;

		m_CUI.EditButtonLinkScript ( "btn_donate_event_element",	this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( "btn_donate_event_element",	"EH_btn_Buy", UIButtonMessage.Trigger.OnClick );
		// OnClick data is the shop key 701 for EH_btn_Buy; data2 carries the donate event index.
		m_CUI.SetUIData ( "btn_donate_event_element", 701, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2 ( "btn_donate_event_element", pFirstBuy.iIndex, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI("btn_donate_event_txt_reward", false);
		m_CUI.ActiveUI("donate_event_element_buy_check", bDone);
		m_CUI.SetUIButtonEnabled("btn_donate_event_element", !bDone);
		
		// Same slot rule as the limited tab: slot i is shown only when at least i rewards exist.
		for ( int i = 1; i < 7; i++ )
		{
			if(pFirstBuy.lstReward.Count < i)
			{
				m_CUI.ActiveUI(m_CUI.SbString("donate_event_reward", i), false);
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("donate_event_reward", i), true);
				CItem pItem	= pFirstBuy.lstReward[i-1];
				
				CItem.e_Type eType = pItemControl.GetItemType ( pItem.iItemIndex );

				m_CUI.ActiveUI(m_CUI.SbString("donate_slot_sprite_rune", i), eType == CItem.e_Type.rune);
				m_CUI.ActiveUI(m_CUI.SbString("donate_slot_sprite_material", i), eType == CItem.e_Type.material);
				m_CUI.ActiveUI(m_CUI.SbString("donate_slot_sprite_etc", i), eType == CItem.e_Type.etc);
				m_CUI.ActiveUI(m_CUI.SbString("donate_slot_sprite_part", i), eType == CItem.e_Type.part);
				m_CUI.ActiveUI(m_CUI.SbString("donate_slot_sprite_relic", i), eType == CItem.e_Type.relic);
				m_CUI.ActiveUI(m_CUI.SbString("donate_slot_sprite_cha", i), eType == CItem.e_Type.character);
				
				switch ( eType )
				{
				case CItem.e_Type.rune:
					stRuneInfo rune			= pItemControl.GetRuneInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "donate_slot_sprite_rune", i) , rune.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("donate_event_reward_rarity", i), pAdvanceControl.GetMasteryColor((byte)rune.eGrade) );
					break;
				case CItem.e_Type.material:
					stMaterialInfo mineral	= pItemControl.GetMaterialInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "donate_slot_sprite_material", i) , mineral.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("donate_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(mineral.btGrade) );
					break;
				case CItem.e_Type.etc:
					stEtcInfo etc			= pItemControl.GetEtcInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "donate_slot_sprite_etc", i) , etc.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("donate_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(etc.btGrade) );
					break;
				case CItem.e_Type.part:
					stPartInfo part			= pItemControl.GetPartInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "donate_slot_sprite_part", i) , part.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("donate_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(part.btGrade) );
					break;
				case CItem.e_Type.relic:
					stRelicInfo relic		= pItemControl.GetRelicInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "donate_slot_sprite_relic", i) , relic.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("donate_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(relic.btGrade) );
					break;
				case CItem.e_Type.character:
					stItemChaInfo cha		= pItemControl.GetItemChaInfo(pItem.iItemIndex);
					m_CUI.EditUISprite(m_CUI.SbString ( "donate_slot_sprite_cha", i) , cha.strIcon);
					m_CUI.SetColor ( m_CUI.SbString("donate_event_reward_rarity", i), pAdvanceControl.GetMasteryColor(cha.btGrade) );
					break;
				}
				
				if(pItem.iItemCount > 1)
				{
					m_CUI.ActiveUI(m_CUI.SbString("donate_event_reward_count", i), true);
					m_CUI.EditUILabelText(m_CUI.SbString("donate_event_reward_count", i), m_CUI.InsertComma(pItem.iItemCount.ToString()));
				}
				else
				{
					m_CUI.ActiveUI(m_CUI.SbString("donate_event_reward_count", i), false);
				}
				m_CUI.EditButtonLinkScript ( m_CUI.SbString("donate_event_reward", i), m_CUI, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkFunction ( m_CUI.SbString("donate_event_reward", i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
				m_CUI.SetUIData ( m_CUI.SbString("donate_event_reward", i), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);

				m_CUI.EditButtonLinkScript ( m_CUI.SbString("donate_event_reward", i), m_CUI, UIButtonMessage.Trigger.OnRelease);
				m_CUI.EditButtonLinkFunction ( m_CUI.SbString("donate_event_reward", i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
			}
		}
	}

	/// <summary>
	/// Click handler for every buy button. data is the clicked GameObject, and its OnClick data
	/// must be a special shop key. It returns without doing anything when that data is missing or
	/// the key has no price entry (iIndex 0).
	/// </summary>
	void EH_btn_Buy(object data){
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iSpecialKey				= (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl pShopControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SHOP_CONTROL )	as	CShopControl;

		stShopPrice sShopPrice		= pShopControl.GetSpecialPrice(iSpecialKey);
		if (sShopPrice.iIndex == 0)
		return;

		CDefine.DebugLog("sShopPrice.iIndex : " + sShopPrice.iIndex);
		CDefine.DebugLog("sShopPrice.strSkuCode : " + sShopPrice.strSkuCode);
		// When bBillingThird is set, payment goes through m_CUI.EH_btn_GoKCoin with the price
		// entry. Otherwise BillingManager.Purchase gets the price index, the SKU code and a new
		// Guid on each click.
		if(CSingleton<CGlobalUI>.Instance.bBillingThird){
			m_CUI.EH_btn_GoKCoin(sShopPrice);
		} else {
			BillingManager.Instance.Purchase(sShopPrice.iIndex, sShopPrice.strSkuCode, Guid.NewGuid(), false);
		}
		// The card effect is added on every click that got this far, whichever payment path was
		// taken.
		CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data);
	}

	//결제 후 진행사항
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		// Makes m_CUI the main UI again and refreshes the gold and ruby labels from user info. It
		// then closes the buy item popup and shows an OK popup with a localized message and the
		// item's localized name. That popup receives sShopPrice and the handler name
		// CheckBuySpecial on m_CUI.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		m_CUI.EditUILabelText ( "shop_gold_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString() ) );
		m_CUI.EditUILabelText ( "shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString() ) );
		
		m_CUI.RemovePopupUI("popup_buy_item_Panel(Clone)", true);
		
		CLanguageControl pLangControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL )	as	CLanguageControl;
		string strResult				= pLangControl.GetText(sShopPrice.iCodeName);
		
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( m_CUI.SbString(pLangControl.GetText(10006043), "\n\n", strResult), 
		                                              sShopPrice, "CheckBuySpecial", m_CUI);
		
	}

	/// <summary>
	/// Shows a first-buy event's rewards in the shared receive popup, then redraws the selection,
	/// plays the pickup sound and forces the new marks. OnClick data is the first-buy key, and an
	/// unknown key or an empty reward list returns before any UI change. The method lists the
	/// rewards and tracks the event; it makes no AddItem call.
	/// </summary>
	void EH_btn_first_buy_reward(object data){
	
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iGroupIndex	= (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CDailyControl pDailyControl					= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		CAdvanceControl pAdvanceControl				= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ADVANCE_CONTROL )	as CAdvanceControl;
		CItemControl pItemControl					= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;

		if (!pDailyControl.dicFirstBuyEvent.ContainsKey(iGroupIndex))
			return;
		stFirstBuyEvent pFirstEvent					= pDailyControl.dicFirstBuyEvent[iGroupIndex];

		if(pFirstEvent.lstReward.Count == 0){
			return;
		}

		// _event_reward is the name suffix for this popup's buttons, grid and panel.
		// EH_btn_event_reward uses the same suffix and the same popup.
		string strName								= "_event_reward";
		GameObject goPopUp							= null;
		
		// The popup prefab is instantiated only when no clone exists; otherwise the open one is
		// refilled.
		if ( m_CUI.GetUI ( "popup_mail_receive_panel(Clone)" ) == null )
		{
			goPopUp									= Instantiate ( ResourceSwitcher.Load ( "Prefabs/UI/popup_mail_receive_panel" ) ) as GameObject;
			m_CUI.AddDynamicUI ( goPopUp.transform, "Anchor", strName );
			m_CUI.AddPopupUI ( goPopUp.name, EChildID.none );
		}
		// Both the close and the receive button just remove the popup through m_CUI.
		m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_close",strName), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_close",strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_receive_item",strName), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_receive_item",strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

		//아이템 표시.

		GameObject go								= ResourceSwitcher.Load ( "Prefabs/UI/receive_element" )as GameObject;
		GameObject newColume						= null;


		// Receive rows are reused by index, and a row is created only when no row with that index
		// exists yet.
		for ( int i = 0; i < pDailyControl.dicFirstBuyEvent[iGroupIndex].lstReward.Count; ++i )
		{
			if ( m_CUI.GetUI ( m_CUI.SbString("receive_element(Clone)", i ) ) == null )
			{
				newColume							= Instantiate ( go ) as GameObject;
				m_CUI.AddDynamicUI					( newColume.transform,  m_CUI.SbString("item_receive_grid",strName), i.ToString() );
			}
			
			CItem pItem								= pFirstEvent.lstReward[i];
			CItem.e_Type eType						= pItemControl.GetItemType ( pItem.iItemIndex );
			
			m_CUI.ActiveUI				( m_CUI.SbString("receive_grade", i), eType == CItem.e_Type.rune );
			
			m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_receive_element", i), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_receive_element", i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData ( m_CUI.SbString("Btt_receive_element", i), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);

			m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_receive_element", i), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_receive_element", i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );

			// receive_image_0 to receive_image_5 are toggled by comparing with (byte)eType. The
			// enum's numeric values must therefore match the image order used in the switch: rune
			// 0, material 1, etc 2, part 3, relic 4, character 5.
			for (byte j = 0; j < 6; j++) {
				m_CUI.ActiveUI (m_CUI.SbString ("receive_image_", j, i), j == (byte)eType);
			}
			
			switch ( eType )
			{
			case CItem.e_Type.rune:
				stRuneInfo sInfo					= pItemControl.GetRuneInfo(pItem.iItemIndex);
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_0", i), sInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", i), sInfo.iCodeName );
				// Only runes also get a grade sprite, named rarity_ plus the grade number.
				m_CUI.EditUISprite				( m_CUI.SbString("receive_grade", i), m_CUI.SbString("rarity_", (byte)sInfo.eGrade) );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor((byte)sInfo.eGrade) );
				break;
			case CItem.e_Type.material:
				stMaterialInfo sMaterialInfo		= pItemControl.GetMaterialInfo(pItem.iItemIndex);	
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_1", i), sMaterialInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", i), sMaterialInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade) );
				break;
			case CItem.e_Type.etc:
				stEtcInfo sEtcInfo					= pItemControl.GetEtcInfo(pItem.iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_2", i), sEtcInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", i), sEtcInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade) );
				break;
			case CItem.e_Type.part:
				stPartInfo sPartInfo				= pItemControl.GetPartInfo(pItem.iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_3", i), sPartInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", i), sPartInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade) );
				break;
			case CItem.e_Type.relic:
				stRelicInfo sRelicInfo				= pItemControl.GetRelicInfo(pItem.iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_4", i), sRelicInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", i), sRelicInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade) );
				break;
			case CItem.e_Type.character:
				stItemChaInfo sItemChaInfo			= pItemControl.GetItemChaInfo(pItem.iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_5", i), sItemChaInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", i), sItemChaInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(sItemChaInfo.btGrade) );
				break;
			}				
			// The count is shown as "x" plus the comma-formatted number.
			m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_count", i), m_CUI.SbString("x",m_CUI.InsertComma(pItem.iItemCount.ToString())) );
		}
		
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce ( m_CUI.SbString("item_receive_panel", strName), 0f ) );
		m_CUI.SetUIGridRepositionNow ( m_CUI.SbString("item_receive_grid", strName), true );

		// DisplayEvent redraws the current selection under the popup.
		DisplayEvent();

		{
			// The pickup sound, main UI reset, forced new marks and analytics event run after the
			// popup is filled.
			CSoundControl pSoundControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SOUND_CONTROL ) as CSoundControl;
			pSoundControl.Play("fx_Get_item");
			CSingleton<CGlobalUI>.Instance.SetMainUI ( m_CUI );
			RefreshNewMark(true);
			CSingleton<CClient>.Instance.TrackEvent ( "Shop", "FirstBuyItem", iGroupIndex.ToString(), string.Empty, 1 ); 
		}
	}

	/// <summary>
	/// Fills the single-event panel from one entry: title, description, date range, and one of
	/// three layouts. The layout is an item swap, a claimable reward, or a prompt with only a go
	/// button when the first reward index is 0 or less. It clears the three tab highlights but
	/// leaves iSelectGroup as the caller set it.
	/// </summary>
	void DisplayEventOne(stSpecialEventGroup sEvent){
		bool bCheck					= true;
		CLanguageControl pLangControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL )	as	CLanguageControl;
		CDailyControl pDailyControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		m_CUI.ActiveUI("element_one", true);
		m_CUI.ActiveUI("element_multi", false);
		m_CUI.ActiveUI("element_buy", false);
		m_CUI.ActiveUI("element_limited", false);
		m_CUI.ActiveUI("element_donate", false);
		
		m_CUI.ActiveUI("first_event_selected", false);
		m_CUI.SetColor("first_event_arrow", Color.white);
		m_CUI.ActiveUI("limited_event_selected", false);
		m_CUI.SetColor("limited_event_arrow", Color.white);
		m_CUI.ActiveUI("donate_event_selected", false);
		m_CUI.SetColor("donate_event_arrow", Color.white);
		m_CUI.EditUILabelText ( "txt_group_one", sEvent.iCodeName );
		// For buycashitem, the description is localized iCodeContent. [rubycount] becomes the shop
		// count of item iCondition1, and [rewardcount1] becomes the first reward's count.
		if (sEvent.eEvent == e_EventSpecial.buycashitem) {
			CShopControl pShopCotrol	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SHOP_CONTROL )	as	CShopControl;
			stShopPrice pShopInfo		= pShopCotrol.GetShopInfo(sEvent.iCondition1);
			string strComment			= pLangControl.GetText ( sEvent.iCodeContent );
			strComment					= strComment.Replace("[rubycount]", pShopInfo.iCount.ToString());
			strComment					= strComment.Replace("[rewardcount1]", sEvent.iRewardCount1.ToString());
			m_CUI.EditUILabelText("txt_comment_one", strComment);
		} else {
			m_CUI.EditUILabelText ( "txt_comment_one", sEvent.iCodeName );
		}
		// Schedule keys are yyyyMMdd integers. Appending 000000 and 235959 makes the range run
		// from the start of the first day to the last second of the last day. ParseExact throws a
		// FormatException unless each key is exactly eight digits forming a valid date.
		stScheduleEvnet pSchedule	= pDailyControl.GetEventSchedule(sEvent.iGroupIndex);
		string str_start				= pSchedule.iDateKeyStart.ToString() + "000000";
		string str_end					= pSchedule.iDateKeyEnd.ToString()	+ "235959";
		
		DateTime time_start				= DateTime.ParseExact(str_start, "yyyyMMddHHmmss" , null );
		DateTime time_end				= DateTime.ParseExact(str_end, "yyyyMMddHHmmss" , null );
		
		// Shown as start ~ end in yyyy.MM.dd format, followed by a localized suffix.
		m_CUI.EditUILabelText ( "txt_date_one", m_CUI.SbString(time_start.ToString("yyyy.MM.dd"), " ~ ", time_end.ToString("yyyy.MM.dd"), pLangControl.GetText(20001634) ) );

		// itemswap shows only the swap layout and hides the other two.
		if (sEvent.eEvent == e_EventSpecial.itemswap) {
			m_CUI.ActiveUI("event_type_reward", false);
			m_CUI.ActiveUI("event_type_active", false);
			m_CUI.ActiveUI("event_type_swap", true);
			string strComment			= pLangControl.GetText(sEvent.iCodeSub);
			CItemControl pItemControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;
			// iCondition1 is the item to hand in, and its type picks the info table whose
			// localized name replaces [condition1]. A type not in the switch leaves the
			// placeholder in the text.
			CItem.e_Type eType = pItemControl.GetItemType((int)sEvent.iCondition1);

			switch(eType)
			{
			case CItem.e_Type.rune:
				stRuneInfo rune			= pItemControl.GetRuneInfo(sEvent.iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(rune.iCodeName));
				break;
			case CItem.e_Type.material:
				stMaterialInfo mineral	= pItemControl.GetMaterialInfo(sEvent.iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(mineral.iCodeName));
				break;
			case CItem.e_Type.etc:
				stEtcInfo etc			= pItemControl.GetEtcInfo(sEvent.iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(etc.iCodeName));
				break;
			case CItem.e_Type.part:
				stPartInfo part			= pItemControl.GetPartInfo(sEvent.iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(part.iCodeName));
				break;
			case CItem.e_Type.relic:
				stRelicInfo relic		= pItemControl.GetRelicInfo(sEvent.iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(relic.iCodeName));
				break;
			case CItem.e_Type.character:
				stItemChaInfo cha		= pItemControl.GetItemChaInfo(sEvent.iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(cha.iCodeName));
				break;
			}

			// [condition2] becomes the required count of that item.
			strComment					= strComment.Replace("[condition2]", sEvent.iCondition2.ToString());

			m_CUI.EditUILabelText ( "txt_count_swap", strComment );
			
			// target shows the item and count asked for, and swap1 to swap3 show up to three
			// rewards, each hidden when its index is 0 or less.
			DispRewardItem ( "target", string.Empty, sEvent.iCondition1, sEvent.iCondition2 );
			DispRewardItem ( "swap1", string.Empty, sEvent.iRewardIndex1, sEvent.iRewardCount1 );
			DispRewardItem ( "swap2", string.Empty, sEvent.iRewardIndex2, sEvent.iRewardCount2 );
			DispRewardItem ( "swap3", string.Empty, sEvent.iRewardIndex3, sEvent.iRewardCount3 );

			// For swaps, progress is the owned count of the item itself, not the saved event
			// progress.
			int iItemCount						= CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount((int)sEvent.iCondition1);
			cShopSaveInfo pShopSaveInfo			= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

			m_CUI.EditButtonLinkScript ( "Btt_item_swap", this, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction ( "Btt_item_swap", "EH_btn_event_reward",UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData ( "Btt_item_swap", sEvent.iGroupIndex, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2 ( "Btt_item_swap", sEvent.iElemIndex, UIButtonMessage.Trigger.OnClick);
			// The swap button is enabled only when enough items are owned and the element is
			// unclaimed. Example: owning 3 of 5 disables it.
			m_CUI.SetUIButtonEnabled("Btt_item_swap", iItemCount >= sEvent.iCondition2 && !pShopSaveInfo.dicSpecialReward.ContainsKey(sEvent.iElemIndex));
			// The done mark shows exactly when the element index is in dicSpecialReward.
			m_CUI.ActiveUI(m_CUI.SbString("item_reward_ok_one"), pShopSaveInfo.dicSpecialReward.ContainsKey(sEvent.iElemIndex) == bCheck);

		} else {
			// Outside swaps, the description's placeholders are filled directly from the entry's
			// value, conditions and first reward count.
			string strComment = pLangControl.GetText(sEvent.iCodeSub);
			strComment = strComment.Replace("[value]", sEvent.fValue.ToString() );
			strComment = strComment.Replace("[condition1]", sEvent.iCondition1.ToString() );
			strComment = strComment.Replace("[condition2]", sEvent.iCondition2.ToString() );
			strComment = strComment.Replace("[rewardcount1]", sEvent.iRewardCount1.ToString() );


			// An entry with a first reward shows the reward layout with up to three rewards, a go
			// button and a claim button.
			if(sEvent.iRewardIndex1 > 0){
				m_CUI.ActiveUI("event_type_reward", true);
				m_CUI.ActiveUI("event_type_active", false);
				m_CUI.ActiveUI("event_type_swap", false);
				m_CUI.EditUILabelText ( "txt_count_one", strComment );
				
				DispRewardItem ( "reward1", string.Empty, sEvent.iRewardIndex1, sEvent.iRewardCount1 );
				DispRewardItem ( "reward2", string.Empty, sEvent.iRewardIndex2, sEvent.iRewardCount2 );
				DispRewardItem ( "reward3", string.Empty, sEvent.iRewardIndex3, sEvent.iRewardCount3 );
				m_CUI.EditButtonLinkScript ( "Btt_go_reward", m_CUI, UIButtonMessage.Trigger.OnClick );
				m_CUI.EditButtonLinkFunction ( "Btt_go_reward", "EH_btn_GoEventPage",UIButtonMessage.Trigger.OnClick );
				// The go button hands the whole entry struct to m_CUI's EH_btn_GoEventPage.
				m_CUI.SetUIData ( "Btt_go_reward", sEvent, UIButtonMessage.Trigger.OnClick);
				
				// With no saved progress for the group, progress counts as 0.
				int iAlreadyEvent					= 0;
				
				cShopSaveInfo pShopSaveInfo			= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
				if(pShopSaveInfo.dicSpecialEvent.ContainsKey(sEvent.iGroupIndex)){
					iAlreadyEvent					= pShopSaveInfo.dicSpecialEvent[sEvent.iGroupIndex];
				}
				
				// The claim button calls EH_btn_event_reward, with the group index as OnClick data
				// and the element index as data2.
				m_CUI.EditButtonLinkScript ( "Btt_item_get", this, UIButtonMessage.Trigger.OnClick );
				m_CUI.EditButtonLinkFunction ( "Btt_item_get", "EH_btn_event_reward",UIButtonMessage.Trigger.OnClick );
				m_CUI.SetUIData ( "Btt_item_get", sEvent.iGroupIndex, UIButtonMessage.Trigger.OnClick);
				m_CUI.SetUIData2 ( "Btt_item_get", sEvent.iElemIndex, UIButtonMessage.Trigger.OnClick);
				
				// mapclearcount and buycashitem are compared against iCondition2. Every other event in this branch is
				// compared against iCondition1, the same split as the sort and the new mark.
				if(sEvent.eEvent == e_EventSpecial.mapclearcount || sEvent.eEvent == e_EventSpecial.buycashitem){
					m_CUI.SetUIButtonEnabled("Btt_item_get", iAlreadyEvent >= sEvent.iCondition2 && !pShopSaveInfo.dicSpecialReward.ContainsKey(sEvent.iElemIndex));
				} else {
					m_CUI.SetUIButtonEnabled("Btt_item_get", iAlreadyEvent >= sEvent.iCondition1 && !pShopSaveInfo.dicSpecialReward.ContainsKey(sEvent.iElemIndex));
				}
				m_CUI.ActiveUI(m_CUI.SbString("item_reward_ok_one"), pShopSaveInfo.dicSpecialReward.ContainsKey(sEvent.iElemIndex) == bCheck);
			} else {
				// Without a reward, only the description and a go button are shown.
				m_CUI.ActiveUI("event_type_reward", false);
				m_CUI.ActiveUI("event_type_active", true);
				m_CUI.ActiveUI("event_type_swap", false);
				m_CUI.EditUILabelText ( "txt_active", strComment );
				m_CUI.EditButtonLinkScript ( "Btt_go_active", m_CUI, UIButtonMessage.Trigger.OnClick );
				m_CUI.EditButtonLinkFunction ( "Btt_go_active", "EH_btn_GoEventPage",UIButtonMessage.Trigger.OnClick );
				m_CUI.SetUIData ( "Btt_go_active", sEvent, UIButtonMessage.Trigger.OnClick);
			}
		}

		// The first time a group with a false alarm flag is shown, the flag becomes true and the
		// account is saved, which clears that group's alarm-based new mark. Later views skip the
		// save.
		if(		CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.ContainsKey(iSelectGroup)
		   && !	CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[iSelectGroup] ){
		   	CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[iSelectGroup]	= true;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}
	}

	/// <summary>
	/// Fills the list panel for a group with several entries. The header and date range come from
	/// the first entry, and each entry gets one row with a progress text, a claim button and up to
	/// three rewards.
	/// </summary>
	void DisplayEventGroup(List<stSpecialEventGroup> lstEvent){

		m_CUI.ActiveUI("element_one", false);
		m_CUI.ActiveUI("element_multi", true);
		m_CUI.ActiveUI("element_buy", false);
		m_CUI.ActiveUI("element_limited", false);
		m_CUI.ActiveUI("element_donate", false);
		m_CUI.ActiveUI("first_event_selected", false);
		m_CUI.SetColor("first_event_arrow", Color.white);
		m_CUI.ActiveUI("limited_event_selected", false);
		m_CUI.SetColor("limited_event_arrow", Color.white);
		m_CUI.ActiveUI("donate_event_selected", false);
		m_CUI.SetColor("donate_event_arrow", Color.white);
		m_CUI.EditUILabelText ( "txt_group_multi", lstEvent[0].iCodeName );
		// The multi panel shows iCodeContent as its comment, while the one-event panel uses
		// iCodeSub texts.
		m_CUI.EditUILabelText ( "txt_comment_multi", lstEvent[0].iCodeContent );
		
		CLanguageControl	pLangControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_LANG_CONTROL )	as	CLanguageControl;
		CDailyControl pDailyControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		stScheduleEvnet pSchedule	= pDailyControl.GetEventSchedule(lstEvent[0].iGroupIndex);
		string str_start				= pSchedule.iDateKeyStart.ToString() + "000000";
		string str_end					= pSchedule.iDateKeyEnd.ToString()	+ "235959";

		DateTime time_start				= DateTime.ParseExact(str_start, "yyyyMMddHHmmss" , null );
		DateTime time_end				= DateTime.ParseExact(str_end, "yyyyMMddHHmmss" , null );

		m_CUI.EditUILabelText ( "txt_date_multi", m_CUI.SbString(time_start.ToString("yyyy.MM.dd"), " ~ ", time_end.ToString("yyyy.MM.dd"), pLangControl.GetText(20001634) ) );

		cShopSaveInfo pShopSaveInfo			= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		GameObject go						= ResourceSwitcher.Load ( "Prefabs/UI/special_event_element" )as GameObject;
		GameObject newColume				= null;

		// Surplus rows left from a longer group are removed by index, and rows are created by
		// index, so row i always shows lstEvent[i].
		int iChildCount						= m_CUI.GetUIGridChildCount ( "select_elem_grid" );
		
		for ( int i = lstEvent.Count; i < iChildCount; i++ ) {
			m_CUI.RemoveDynamicUI(m_CUI.SbString("special_event_element(Clone)", i));
		}

		for ( int i = 0; i < lstEvent.Count; i++ ) {
			if ( m_CUI.GetUI(m_CUI.SbString("special_event_element(Clone)", i) ) == null )
			{
				newColume				= Instantiate( go ) as GameObject;
				m_CUI.AddDynamicUI		( newColume.transform, "select_elem_grid", i.ToString() );
			}

			// Each row's text is localized iCodeSub with [value] filled from fValue.
			string strComment			= pLangControl.GetText(lstEvent[i].iCodeSub);
			strComment					= strComment.Replace("[value]", lstEvent[i].fValue.ToString());

			int iAlreadyEvent			= 0;
			int	iEventCountMax			= 0;
			if(pShopSaveInfo.dicSpecialEvent.ContainsKey(lstEvent[i].iGroupIndex) ){
				iAlreadyEvent			= pShopSaveInfo.dicSpecialEvent[lstEvent[i].iGroupIndex];
			}
			// The entry type decides the [condition1] text, the progress maximum and the count
			// label.
			switch(lstEvent[i].eEvent){
			case e_EventSpecial.mapclearcount:
				// For mapclearcount, iCondition1 is a map index whose localized name fills
				// [condition1], and the goal is iCondition2. Example: 3 of 5 shows "3/5", and 5 or
				// more shows CLEAR.
				CMapControl pMapControl	= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_START_INIT )	as	CMapControl;
				stMapInfo pMapInfo = pMapControl.GetMapInfo(lstEvent[i].iCondition1);
				strComment				= strComment.Replace("[condition1]", pLangControl.GetText(pMapInfo.iCodeName));
				strComment				= strComment.Replace("[condition2]", lstEvent[i].iCondition2.ToString());
				iEventCountMax			= lstEvent[i].iCondition2;

				if(iAlreadyEvent < iEventCountMax){
					m_CUI.EditUILabelText ( m_CUI.SbString("txt_list_count", i), m_CUI.SbString(iAlreadyEvent, "/", iEventCountMax) );
				} else {
					m_CUI.EditUILabelText ( m_CUI.SbString("txt_list_count", i), "CLEAR" );
				}
				break;
			// buycashitem rows show no count label, but their goal is still iCondition2.
			case e_EventSpecial.buycashitem:
				strComment				= strComment.Replace("[condition1]", lstEvent[i].iCondition1.ToString());
				iEventCountMax			= lstEvent[i].iCondition2;
				m_CUI.EditUILabelText ( m_CUI.SbString("txt_list_count", i), string.Empty );
				break;
			// Every other type uses iCondition1 as both the text and the goal.
			default:
				strComment				= strComment.Replace("[condition1]", lstEvent[i].iCondition1.ToString());
				iEventCountMax			= lstEvent[i].iCondition1;
				if(iAlreadyEvent < iEventCountMax){
					m_CUI.EditUILabelText ( m_CUI.SbString("txt_list_count", i), m_CUI.SbString(iAlreadyEvent, "/", iEventCountMax) );
				} else {
					m_CUI.EditUILabelText ( m_CUI.SbString("txt_list_count", i), "CLEAR" );
				}
				break;
			}

			m_CUI.EditUILabelText ( m_CUI.SbString("txt_list_title", i), strComment );

			m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_item_get", i), this, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_item_get", i), "EH_btn_event_reward",UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData ( m_CUI.SbString("Btt_item_get", i), lstEvent[i].iGroupIndex, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2 ( m_CUI.SbString("Btt_item_get", i), lstEvent[i].iElemIndex, UIButtonMessage.Trigger.OnClick);
			// Claim is enabled when progress reaches the row's goal and the element is unclaimed.
			// The same goal drives the count label, so CLEAR and an enabled button appear together
			// until the claim, except on buycashitem rows, which show no count.
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_item_get", i), iAlreadyEvent >= iEventCountMax && !pShopSaveInfo.dicSpecialReward.ContainsKey(lstEvent[i].iElemIndex));
			m_CUI.ActiveUI(m_CUI.SbString("item_reward_ok", i), pShopSaveInfo.dicSpecialReward.ContainsKey(lstEvent[i].iElemIndex));

			// The row index is passed as the name suffix, so each row's reward widgets are
			// addressed separately.
			DispRewardItem ( "reward1", i.ToString(), lstEvent[i].iRewardIndex1, lstEvent[i].iRewardCount1 );
			DispRewardItem ( "reward2", i.ToString(), lstEvent[i].iRewardIndex2, lstEvent[i].iRewardCount2 );
			DispRewardItem ( "reward3", i.ToString(), lstEvent[i].iRewardIndex3, lstEvent[i].iRewardCount3 );
		}

		m_CUI.StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce ( "select_elem_panel", 0f ) );
		m_CUI.SetUIGridRepositionNow ( "select_elem_grid", true );

		// Marks a false alarm flag as seen and saves, as the one-event panel does.
		if(		CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.ContainsKey(iSelectGroup)
		   && !	CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[iSelectGroup] ){
			CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[iSelectGroup]	= true;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}
	}

	/// <summary>
	/// Takes the group key from the clicked row's OnClick data and runs InitScroll again, which
	/// re-sorts the rows, moves the highlight and calls DisplayEvent for the new group. iSelectSub
	/// is left unchanged, so if the key has vanished, DisplayEvent falls back to the last fixed
	/// tab.
	/// </summary>
	void EH_btn_select_group(object data){
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		iSelectGroup			= (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		StartCoroutine(InitScroll(0f));
	}

	/// <summary>
	/// Fills one reward widget whose object names combine strHead, a part suffix and strEnd. strEnd
	/// is empty on the one-event panel and the row index on the list panel. An item index of 0 or
	/// less hides the widget.
	/// </summary>
	void DispRewardItem(string strHead, string strEnd, int iItemIndex, int iItemCount){
		if (iItemIndex > 0) {
			m_CUI.ActiveUI (m_CUI.SbString (strHead, "_element", strEnd), true);
			CAdvanceControl pAdvanceControl					= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ADVANCE_CONTROL )	as CAdvanceControl;
			CItemControl pItemControl						= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;
			
			CItem.e_Type eType								= pItemControl.GetItemType(iItemIndex);
			
			// The six image objects are toggled against (byte)eType, using the same type order as
			// the receive rows.
			for ( byte i = 0; i < 6; ++i )
			{
				m_CUI.ActiveUI				( m_CUI.SbString(strHead, "_image_", i, strEnd), i == (byte)eType );
			}
			
			m_CUI.ActiveUI				( m_CUI.SbString(strHead, "_grade", strEnd), eType == CItem.e_Type.rune );
			// The count is shown as "x" plus the raw number, without comma grouping.
			m_CUI.EditUILabelText		( m_CUI.SbString(strHead, "_count", strEnd), m_CUI.SbString("x",iItemCount) );
			
			switch ( eType )
			{
			case CItem.e_Type.rune:
				stRuneInfo sInfo				= pItemControl.GetRuneInfo(iItemIndex);
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_image_0", strEnd), sInfo.strIcon );
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_grade", strEnd), m_CUI.SbString("rarity_", (byte)sInfo.eGrade) );
				m_CUI.SetColor ( m_CUI.SbString(strHead, "_rarity", strEnd), pAdvanceControl.GetMasteryColor((byte)sInfo.eGrade) );
				break;
			case CItem.e_Type.material:
				stMaterialInfo sMaterialInfo	= pItemControl.GetMaterialInfo(iItemIndex);	
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_image_1", strEnd), sMaterialInfo.strIcon );
				m_CUI.SetColor ( m_CUI.SbString(strHead, "_rarity", strEnd), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade) );
				break;
			case CItem.e_Type.etc:
				stEtcInfo sEtcInfo				= pItemControl.GetEtcInfo(iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_image_2", strEnd), sEtcInfo.strIcon );
				m_CUI.SetColor ( m_CUI.SbString(strHead, "_rarity", strEnd), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade) );
				break;
			case CItem.e_Type.part:
				stPartInfo sPartInfo			= pItemControl.GetPartInfo(iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_image_3", strEnd), sPartInfo.strIcon );
				m_CUI.SetColor ( m_CUI.SbString(strHead, "_rarity", strEnd), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade) );
				break;
			case CItem.e_Type.relic:
				stRelicInfo sRelicInfo			= pItemControl.GetRelicInfo(iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_image_4", strEnd), sRelicInfo.strIcon );
				m_CUI.SetColor ( m_CUI.SbString(strHead, "_rarity", strEnd), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade) );
				break;
			case CItem.e_Type.character:
				stItemChaInfo sItemChaInfo		= pItemControl.GetItemChaInfo(iItemIndex);			
				m_CUI.EditUISprite				( m_CUI.SbString(strHead, "_image_5", strEnd), sItemChaInfo.strIcon );
				m_CUI.SetColor ( m_CUI.SbString(strHead, "_rarity", strEnd), pAdvanceControl.GetMasteryColor(sItemChaInfo.btGrade) );
				break;
			}
			
			// Press and release call m_CUI's item-detail handlers, with the item index as OnPress
			// data.
			m_CUI.EditButtonLinkScript ( m_CUI.SbString(strHead, "_element", strEnd), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString(strHead, "_element", strEnd), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData ( m_CUI.SbString(strHead, "_element", strEnd), iItemIndex, UIButtonMessage.Trigger.OnPress);

			m_CUI.EditButtonLinkScript ( m_CUI.SbString(strHead, "_element", strEnd), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString(strHead, "_element", strEnd), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
			
		} else {
			m_CUI.ActiveUI (m_CUI.SbString (strHead, "_element", strEnd), false);
		}
	}

	/// <summary>
	/// Claims one event element, with OnClick data as the group index and data2 as the element
	/// index. It checks progress and claim state again and records the claim. It then takes away
	/// the items for a swap, grants the rewards, lists them in the receive popup, redraws, and
	/// saves.
	/// </summary>
	void EH_btn_event_reward(object data){
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		int iGroupIndex			= (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		int iElemIndex			= (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CDailyControl pDailyControl			= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_DAILY_CONTROL )	as	CDailyControl;
		Dictionary<int, List<stSpecialEventGroup>>	dicSpecialEvent	= pDailyControl.GetListEventGroup();
		// A group with no entries returns before any change.
		if(dicSpecialEvent[iGroupIndex].Count == 0){ return; }
		stSpecialEventGroup sEvent = new stSpecialEventGroup();

		// Finds the element by iElemIndex. If none matches, sEvent stays a default struct whose
		// iGroupIndex is 0, and the check below returns.
		for(int i=0; i<dicSpecialEvent[iGroupIndex].Count; i++){
			if(dicSpecialEvent[iGroupIndex][i].iElemIndex == iElemIndex){
				sEvent		= dicSpecialEvent[iGroupIndex][i];
				break;
			}
		}
		if (sEvent.iGroupIndex == 0)
			return;

		cShopSaveInfo pShopSaveInfo			= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		int iEventNow						= 0;
		// Swaps measure the owned count of the item iCondition1; every other type uses saved
		// progress, or 0 when there is none.
		if (sEvent.eEvent == e_EventSpecial.itemswap) {
			iEventNow						= CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount((int)sEvent.iCondition1);
		} else {
			if(pShopSaveInfo.dicSpecialEvent.ContainsKey(iGroupIndex)){
				iEventNow						= pShopSaveInfo.dicSpecialEvent[iGroupIndex];
			}
		}
		int iEventCondition					= 0;
		// mapclearcount, itemswap and buycashitem use iCondition2 as the goal, and every other
		// type uses iCondition1.
		if(		sEvent.eEvent == e_EventSpecial.mapclearcount
		  ||	sEvent.eEvent == e_EventSpecial.itemswap
		  ||	sEvent.eEvent == e_EventSpecial.buycashitem){
			iEventCondition					= sEvent.iCondition2;
		} else {
			iEventCondition					= sEvent.iCondition1;
		}
		
		// These checks repeat the button's enable rule here, so a button left enabled still cannot
		// claim short progress or claim an element twice.
		if(iEventNow < iEventCondition){
			return;
		}
		if(pShopSaveInfo.dicSpecialReward.ContainsKey(iElemIndex)){
			return;
		}
		// The claim is recorded with the event end date before any item is granted, so a second
		// call returns at the check above.
		int iEventEndDate					= pDailyControl.GetEventEndDate(sEvent.iGroupIndex);
		pShopSaveInfo.dicSpecialReward.Add(iElemIndex, iEventEndDate);

		//===아이템 지급
		string strName								= "_event_reward";
		GameObject goPopUp							= null;
		
		if ( m_CUI.GetUI ( "popup_mail_receive_panel(Clone)" ) == null )
		{
			goPopUp									= Instantiate ( ResourceSwitcher.Load ( "Prefabs/UI/popup_mail_receive_panel" ) ) as GameObject;
			m_CUI.AddDynamicUI ( goPopUp.transform, "Anchor", strName );
			m_CUI.AddPopupUI ( goPopUp.name, EChildID.none );
		}
		m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_close",strName), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_close",strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_receive_item",strName), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_receive_item",strName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		
		// A reward slot counts only when both its index and its count are above 0.
		List<cGachaRewardItem> lstRewardItem				= new List<cGachaRewardItem>();
		if(sEvent.iRewardIndex1 > 0 && sEvent.iRewardCount1 > 0){
			lstRewardItem.Add(new cGachaRewardItem(sEvent.iRewardIndex1, sEvent.iRewardCount1));
		}
		if(sEvent.iRewardIndex2 > 0 && sEvent.iRewardCount2 > 0){
			lstRewardItem.Add(new cGachaRewardItem(sEvent.iRewardIndex2, sEvent.iRewardCount2));
		}
		if(sEvent.iRewardIndex3 > 0 && sEvent.iRewardCount3 > 0){
			lstRewardItem.Add(new cGachaRewardItem(sEvent.iRewardIndex3, sEvent.iRewardCount3));
		}

		// A swap removes iCondition2 of item iCondition1 before the rewards are added.
		if (sEvent.eEvent == e_EventSpecial.itemswap) {
			CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(sEvent.iCondition1, (int)sEvent.iCondition2);
		}

		CCharacterControl pCharacterControl			= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_CHARACTER_CONTROL )	as	CCharacterControl;
		CAdvanceControl pAdvanceControl				= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ADVANCE_CONTROL )	as CAdvanceControl;
		CItemControl pItemControl					= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_ITEM_CONTROL )	as CItemControl;

		List<stNewCharacter> lstNewCharacter		= new List<stNewCharacter>();
		for ( int i = 0; i < lstRewardItem.Count; ++i )
		{
			CItem.e_Type eType = pItemControl.GetItemType(lstRewardItem[i].iItemIndex);
			
			if(eType == CItem.e_Type.character){
				stItemChaInfo	pItemCharacter	= pItemControl.GetItemChaInfo(lstRewardItem[i].iItemIndex);
				// If the player already owns the character, the reward becomes the character's
				// part, with the count from the rank info of the character's minimum rank. Either
				// way the character is queued for the new-character sequence together with that
				// owned flag.
				bool bMine	= CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pItemCharacter.iCharacterIndex) != null;
				if(bMine){
					stCharacterInfo pCharacter	= pCharacterControl.GetCharacterInfo(pItemCharacter.iCharacterIndex);
					stRank pRankInfo				= pAdvanceControl.GetRankInfo(pCharacter.btMinimunRank);
					lstRewardItem[i].ModifyItem(pItemCharacter.iCharacterPart, pRankInfo.iMinimumCount);
				}
				lstNewCharacter.Add(new stNewCharacter(pItemCharacter.iCharacterIndex, bMine));
			}
		}
		// The new-character coroutine starts on m_CUI after a 0.5 second delay, only when a
		// character reward was found.
		if(lstNewCharacter.Count > 0){
			CTutorialControl pTutorialControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL ) as CTutorialControl;
			m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.5f, lstNewCharacter));
		}

		// Rewards of the same item are summed for display, while AddItem runs once per entry.
		// Example: two entries of one item with 100 and 50 give a single row showing x150.
		Dictionary<int, int> dicReward	= new Dictionary<int, int>();
		for ( int i = 0; i < lstRewardItem.Count; ++i )
		{
			if(dicReward.ContainsKey(lstRewardItem[i].iItemIndex)){
				dicReward[lstRewardItem[i].iItemIndex]	+= lstRewardItem[i].iItemCount;
			} else {
				dicReward.Add(lstRewardItem[i].iItemIndex, lstRewardItem[i].iItemCount);
			}
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(lstRewardItem[i].iItemIndex, lstRewardItem[i].iItemCount);
		}

		GameObject go								= ResourceSwitcher.Load ( "Prefabs/UI/receive_element" )as GameObject;
		GameObject newColume						= null;
		int iCount									= 0;

		// Receive rows are numbered by iCount in dictionary order and reused when a row of that
		// number exists.
		foreach(int iItemKey in dicReward.Keys){
			if ( m_CUI.GetUI ( m_CUI.SbString("receive_element(Clone)", iCount ) ) == null )
			{
				newColume							= Instantiate ( go ) as GameObject;
				m_CUI.AddDynamicUI					( newColume.transform,  m_CUI.SbString("item_receive_grid",strName), iCount.ToString() );
			}
			
			CItem.e_Type eType						= pItemControl.GetItemType ( iItemKey );
			
			m_CUI.ActiveUI				( m_CUI.SbString("receive_grade", iCount), eType == CItem.e_Type.rune );
			
			m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData ( m_CUI.SbString("Btt_receive_element", iCount), iItemKey, UIButtonMessage.Trigger.OnPress);

			m_CUI.EditButtonLinkScript ( m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction ( m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease );
			m_CUI.SetUIData ( m_CUI.SbString("Btt_receive_element", iCount), iItemKey, UIButtonMessage.Trigger.OnRelease);
			
			for (byte j = 0; j < 6; j++) {
				m_CUI.ActiveUI (m_CUI.SbString ("receive_image_", j, iCount), j == (byte)eType);
			}
			
			switch ( eType )
			{
			case CItem.e_Type.rune:
				stRuneInfo sInfo					= pItemControl.GetRuneInfo(iItemKey);
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_0", iCount), sInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", iCount), sInfo.iCodeName );
				m_CUI.EditUISprite				( m_CUI.SbString("receive_grade", iCount), m_CUI.SbString("rarity_", (byte)sInfo.eGrade) );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)sInfo.eGrade) );
				break;
			case CItem.e_Type.material:
				stMaterialInfo sMaterialInfo		= pItemControl.GetMaterialInfo(iItemKey);	
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_1", iCount), sMaterialInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", iCount), sMaterialInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade) );
				break;
			case CItem.e_Type.etc:
				stEtcInfo sEtcInfo					= pItemControl.GetEtcInfo(iItemKey);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_2", iCount), sEtcInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", iCount), sEtcInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade) );
				break;
			case CItem.e_Type.part:
				stPartInfo sPartInfo				= pItemControl.GetPartInfo(iItemKey);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_3", iCount), sPartInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", iCount), sPartInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade) );
				break;
			case CItem.e_Type.relic:
				stRelicInfo sRelicInfo				= pItemControl.GetRelicInfo(iItemKey);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_4", iCount), sRelicInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", iCount), sRelicInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade) );
				break;
			case CItem.e_Type.character:
				stItemChaInfo sItemChaInfo			= pItemControl.GetItemChaInfo(iItemKey);			
				m_CUI.EditUISprite				( m_CUI.SbString("receive_image_5", iCount), sItemChaInfo.strIcon );
				m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_name", iCount), sItemChaInfo.iCodeName );
				m_CUI.SetColor ( m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor(sItemChaInfo.btGrade) );
				break;
			}				
			m_CUI.EditUILabelText			( m_CUI.SbString("receive_item_count", iCount), m_CUI.SbString("x",m_CUI.InsertComma(dicReward[iItemKey].ToString())) );

			iCount++;
		}

		// Clamps the popup's scroll view and repositions its grid after the rows are filled.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce ( m_CUI.SbString("item_receive_panel", strName), 0f ) );
		m_CUI.SetUIGridRepositionNow ( m_CUI.SbString("item_receive_grid", strName), true );

		DisplayEvent();

		{
			CSoundControl pSoundControl		= CSingleton<CClient>.Instance.Control ( CControl.EControlID.CI_SOUND_CONTROL ) as CSoundControl;
			pSoundControl.Play("fx_Get_item");
			CSingleton<CGlobalUI>.Instance.SetMainUI ( m_CUI );
			// The file is saved after dicSpecialReward and the inventory have been updated above.
			CSingleton<CFileControl>.Instance.SaveFile();
			RefreshNewMark(true);
			// Tracks the claim under EventReward, with the group and element indexes as its
			// fields.
			CSingleton<CClient>.Instance.TrackEvent ( "EventReward", iGroupIndex.ToString(), iElemIndex.ToString(), string.Empty, 1 ); 
		}
	}
	#endregion
}
