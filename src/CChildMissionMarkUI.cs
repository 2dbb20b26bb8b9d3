/*
 * Runs the quest popup. Start opens the popup panel, or reuses one that is already open, and wires
 * the close button and the three tab buttons. It then builds the quest list for the tab stored in
 * the shared CGlobalUI field m_btQuestType. Switching tabs writes that shared field, redraws the
 * tab highlights and reruns the InitScroll coroutine, which reloads lstQuest, sorts it with
 * SortByOrder and refills the reusable grid. Claiming one quest (RequestQuestItem) or every
 * claimable quest in lstQuest (EH_btn_reward_all) marks rewards as taken, queues character intros,
 * shows a received-items popup, refreshes the list and new marks, plays a sound and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildMissionMarkUI : CChildUI
{
	/// <summary>
	/// Holds the quests of the tab loaded by the last InitScroll run, in sorted order.
	/// EH_btn_reward_all claims from this list, so it matches the screen only after a rebuild has
	/// finished.
	/// </summary>
	List<stQuest>		lstQuest			= new List<stQuest>();	
	
	/// <summary>
	/// When this component is destroyed, the main mission mark stays visible only if
	/// ClearNewQuestCount over all quest types returns non-zero.
	/// </summary>
	void OnDestroy()
	{
		m_CUI.ActiveUI("new_mark_mission", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.all) != 0));
	}

	void Awake()
	{
	}

	// Use this for initialization
	public void Start ()
	{
		// The panel is instantiated only when no clone exists yet, so reopening reuses it. A new
		// panel goes under "Anchor" and is registered as a popup under the missionMark ID.
		if (m_CUI.GetUI("popup_hunter_mark_Panel(Clone)") == null)
		{
			GameObject Anchor = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_hunter_mark_Panel")) as GameObject;
			m_CUI.AddDynamicUI(Anchor.transform, "Anchor");
			m_CUI.AddPopupUI(Anchor.name, CChildUI.EChildID.missionMark);
		}
		
		// Close is handled by m_CUI's RemovePopupUI, while the three tab buttons call this
		// component's DispStory, DispDaily and DispAchieve.
		m_CUI.EditButtonLinkScript ("Btt_close", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction ("Btt_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript("Btt_Quest_tab_story", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_Quest_tab_story", "DispStory", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript("Btt_Quest_tab_Daily", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_Quest_tab_Daily", "DispDaily", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript("Btt_Quest_tab_Achieve", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_Quest_tab_Achieve", "DispAchieve", UIButtonMessage.Trigger.OnClick);

		// Each tab's new mark is shown when ClearNewQuestCount for that tab's type is non-zero.
		m_CUI.ActiveUI("new_mark_mission_story", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.main) != 0));
		m_CUI.ActiveUI("new_mark_mission_Daily", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.daily) != 0));
		m_CUI.ActiveUI("new_mark_mission_Achieve", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.achievement) != 0));

		// No tab is forced here. The highlight and the list follow whatever m_btQuestType already
		// holds in the CGlobalUI singleton, which outlives this component.
		ShowTab();
		StartCoroutine(InitScroll(0f));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Comparison for List.Sort that ranks quests by a score, highest first. A cleared but
	/// unrewarded quest scores 900000000 plus the other quest's index. A quest with progress scores
	/// 800000000 plus iProcess. A quest with no progress scores the other quest's index. Because
	/// each score borrows the other quest's index, ties within a tier sort by ascending index.
	/// Example: a=5 cleared and unrewarded, b=3 with iProcess 0 gives vA 900000003 and vB 5, a
	/// negative result, so a leads. Two untouched quests a=5 and b=3 give 5 - 3 = 2, so 3 comes
	/// first.
	/// </summary>
	public static int SortByOrder( stQuest a, stQuest b )
	{
		stQuestProcess ListA = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(a.iIndex);
		stQuestProcess ListB = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(b.iIndex);
			
		int vA = 0;
		if (ListA.bClear && (ListA.bReward == false))
			vA = 900000000 + b.iIndex;
		else
			vA = (ListA.iProcess == 0) ? b.iIndex : 800000000 + ListA.iProcess;

		int vB = 0;
		if (ListB.bClear && (ListB.bReward == false))
			vB = 900000000 + a.iIndex;
		else
			vB = (ListB.iProcess == 0) ? a.iIndex : 800000000 + ListB.iProcess;

		// A negative result puts a before b, so the quest with the higher score leads.
		return vB - vA;
	}

	// 스크롤 초기화
	IEnumerator InitScroll(float fDelay)
	{
		// Everything below runs only after this yield. A caller that starts this coroutine
		// therefore finishes its own body before the list is rebuilt.
		yield return new WaitForSeconds(fDelay);
		
		if (m_CUI.GetUI("select_quest_grid") == null) yield break;	// 시간이 오래 걸려서 UI가 UnLoad 되었을 경우 방지
		
		CQuestControl pQuestControl		= (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		// The list is read again for the current tab type on every run, replacing the previous
		// one, and is then ordered by SortByOrder.
		lstQuest	= pQuestControl.GetListQuestDisplay(CSingleton<CGlobalUI>.Instance.m_btQuestType);
		lstQuest.Sort( SortByOrder );

		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessDisplayUpdate(CSingleton<CGlobalUI>.Instance.m_btQuestType);

		bool bCheckReward = false;

		// The grid is emptied, then one CReuseCellData per quest is added, carrying the list
		// position and the quest.
		m_CUI.UIReuseGridClearItem("select_quest_grid", false);
		for( int i=0; i<lstQuest.Count; i++ )
		{
			m_CUI.UIReuseGridAddItem("select_quest_grid", new CReuseCellData(i, lstQuest[i]), false);
			// A physical cell is created only for the first six positions, and only if no clone
			// with that suffix exists yet. Rows past six get data entries but no new cell object
			// here.
			if (i < 6 && m_CUI.GetUI(m_CUI.SbString("quest_element(Clone)",i)) == null)
    		{
				UIReuseScrollViewCell uiCell = m_CUI.UIReuseGridGetScrollViewCell("select_quest_grid", i);
				m_CUI.AddDynamicUI(uiCell.transform, "select_quest_grid", i.ToString());
				uiCell.SetIndex(i.ToString());
    		}

			// 해당 퀘스트에 대한 보상 활성화 판단
			stQuestProcess ProcessInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(lstQuest[i].iIndex);
			// A quest with no process record is skipped only for the reward check; its row was
			// already added above.
			if (ProcessInfo == null) continue;
			if (ProcessInfo.bClear == true && ProcessInfo.bReward == false) bCheckReward = true;
		}

		// All Reward 조건
		m_CUI.EditButtonLinkScript("Btt_Quest_reward_all", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_Quest_reward_all", "EH_btn_reward_all", UIButtonMessage.Trigger.OnClick);
		// The claim-all button is rewired on every rebuild. It is enabled only if the loop found
		// at least one cleared, unrewarded quest, so an empty list leaves it disabled.
		m_CUI.SetUIButtonEnabled("Btt_Quest_reward_all", bCheckReward);
		
		// Pushes the newly added cell data to the cells once the grid is filled.
		m_CUI.UIReuseGridUpdateAllCellData("select_quest_grid");
	}

	/// <summary>
	/// Tab handler: clicking the tab already shown returns at once. Otherwise it switches the
	/// shared type, redraws the highlights and rebuilds the list.
	/// </summary>
	void DispStory()
	{
		if( CSingleton<CGlobalUI>.Instance.m_btQuestType == (byte)CQuestControl.e_QuestType.main )
			return;

		CSingleton<CGlobalUI>.Instance.m_btQuestType = (byte)CQuestControl.e_QuestType.main;
		ShowTab();
		StartCoroutine( InitScroll(0f) );
	}

	/// <summary>
	/// Same flow as DispStory, for the daily type.
	/// </summary>
	void DispDaily()
	{
		if( CSingleton<CGlobalUI>.Instance.m_btQuestType == (byte)CQuestControl.e_QuestType.daily )
			return;

		CSingleton<CGlobalUI>.Instance.m_btQuestType = (byte)CQuestControl.e_QuestType.daily;
		ShowTab();
		StartCoroutine( InitScroll(0f) );
	}

	/// <summary>
	/// Same flow as DispStory, for the achievement type.
	/// </summary>
	void DispAchieve()
	{
		if( CSingleton<CGlobalUI>.Instance.m_btQuestType == (byte)CQuestControl.e_QuestType.achievement )
			return;

		CSingleton<CGlobalUI>.Instance.m_btQuestType = (byte)CQuestControl.e_QuestType.achievement;
		ShowTab();
		StartCoroutine( InitScroll(0f) );
	}

	/// <summary>
	/// One highlight is on when m_btQuestType holds one of the three tab types; any other value
	/// leaves all three off.
	/// </summary>
	void ShowTab()
	{
		m_CUI.ActiveUI("seleted_tab_story", CSingleton<CGlobalUI>.Instance.m_btQuestType == (byte)CQuestControl.e_QuestType.main);
		m_CUI.ActiveUI("seleted_tab_Daily", CSingleton<CGlobalUI>.Instance.m_btQuestType == (byte)CQuestControl.e_QuestType.daily);
		m_CUI.ActiveUI("seleted_tab_Achieve", CSingleton<CGlobalUI>.Instance.m_btQuestType == (byte)CQuestControl.e_QuestType.achievement);
	}

	/// <summary>
	/// Claims one quest's reward from a clicked button. data is the button GameObject, and the
	/// stQuestProcess stored on it for OnClick identifies the quest.
	/// </summary>
	void RequestQuestItem(object data)
	{
		// A button with no data has nothing to claim.
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		stQuestProcess ProcessInfo = (stQuestProcess)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		// 보상 완료 체크
		if( ProcessInfo.iIndex == 0 )
			return;
		if( ProcessInfo.bClear == false )
			return;
		// All of these checks run before any state changes, so a rejected click leaves
		// reservations, rewards and UI as they were.
		if( ProcessInfo.bReward == true )
			return;
		
		// 기록
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		bool QuestTutorial = false;
		// The reserved reward is read before RemoveReservReward so it can still be compared with
		// this quest. On a match, its pending reward popup and questReward child UI are torn down.
		cReservReward Quest = pQuestControl.GetReservReward();
		pQuestControl.RemoveReservReward(ProcessInfo.iIndex);
		if (Quest != null && Quest.iIndex == ProcessInfo.iIndex) QuestTutorial = true;

		if (QuestTutorial == true) 
		{
			m_CUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)reservReward", true);
			m_CUI.DestroyChildUI(CChildUI.EChildID.questReward);
		}

		// 획득처리
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		stQuest		QuestInfo = pQuestControl.GetQuestInfo(ProcessInfo.iIndex);

		// Character rewards become intro entries. The second field records whether the user
		// already owns that character, checked before QuestProcessReward below grants anything.
		List<stNewCharacter> m_lstCharacter = new List<stNewCharacter>();
		for (int i = 0; i < QuestInfo.lstReward.Count; i++)
		{
			CItem.e_Type type = pItemControl.GetItemType(QuestInfo.lstReward[i].iRewardIndex);
			if (type == CItem.e_Type.character)
			{
				stItemChaInfo chaInfo = pItemControl.GetItemChaInfo(QuestInfo.lstReward[i].iRewardIndex);
				m_lstCharacter.Add(new stNewCharacter(chaInfo.iCharacterIndex, CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(chaInfo.iCharacterIndex) != null));
			}
		}

		if (m_lstCharacter.Count != 0)
		{
			CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			// Started on m_CUI rather than on this component, so the intro, delayed by 0.2
			// seconds, runs under m_CUI's lifetime.
			m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.2f, m_lstCharacter));
		}

		// Marks the quest rewarded. InitScroll, started next, rebuilds the list only after this
		// method returns, so the popup setup below completes first.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessReward(ProcessInfo.iIndex);

		// RewardUI Active
		StartCoroutine(InitScroll(0f));

		// InDate Result
		string strPrefix = "_quest";
		// The received-items popup uses the suffix _quest and is created only once; later claims
		// reuse the same panel and its rows.
		if (m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)", strPrefix)) == null)
		{
			GameObject popup_inventory_add_panel = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel")) as GameObject;
			m_CUI.AddDynamicUI(popup_inventory_add_panel.transform, "Anchor", strPrefix);
			m_CUI.AddPopupUI(popup_inventory_add_panel.name, CChildUI.EChildID.none);
		}

		CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		// Both the close and receive buttons only remove the popup; the grant has already happened
		// above.
		m_CUI.EditButtonLinkScript (m_CUI.SbString("Btt_close", strPrefix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction (m_CUI.SbString("Btt_close", strPrefix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript (m_CUI.SbString("Btt_receive_item", strPrefix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction (m_CUI.SbString("Btt_receive_item", strPrefix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// 아템 리스트 셋팅
		GameObject pPrefabs = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
		GameObject pItem	= null;
		// Builds one row per reward entry, with the row number equal to the entry's position. A
		// row already present under that number is reused, not recreated.
		for (int iKey = 0; iKey < QuestInfo.lstReward.Count; iKey++)
		{
			// 프리팹 없으면 생성
			if( m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", iKey)) == null )
			{
				pItem = (GameObject)GameObject.Instantiate (pPrefabs);
				m_CUI.AddDynamicUI(pItem.transform, m_CUI.SbString("item_receive_grid", strPrefix), iKey.ToString());
			}

			// 아템 표현
			CItem.e_Type ItemKind = pItemControl.GetItemType( QuestInfo.lstReward[iKey].iRewardIndex );
			// Only the image that matches the item type stays active, indexed by the byte value of
			// e_Type up to group.
			for (byte i = 0; i < (byte)CItem.e_Type.group; i++)
				m_CUI.ActiveUI(m_CUI.SbString("receive_image_", i, iKey), (i == (byte)ItemKind));
			
			// The grade frame is shown only for runes.
			m_CUI.ActiveUI(m_CUI.SbString("receive_grade", iKey), ItemKind == CItem.e_Type.rune);

			// Press and release both carry the reward item index, so m_CUI's press and release
			// detail handlers receive that index.
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iKey), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iKey), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iKey), QuestInfo.lstReward[iKey].iRewardIndex, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iKey), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iKey), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iKey), QuestInfo.lstReward[iKey].iRewardIndex, UIButtonMessage.Trigger.OnRelease);
			
			// 아티 타입별 정보 집어넣기
			switch( ItemKind )
			{
				// Each type writes its icon into a fixed receive_image_ slot, from 0 for rune to 5
				// for character, and takes its rarity color from GetMasteryColor with the item's
				// grade. A type with no case sets none of these fields.
				case CItem.e_Type.rune:
					stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(QuestInfo.lstReward[iKey].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", iKey), pRuneInfo.strIcon);
					m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iKey), pRuneInfo.iCodeName);
					// Runes also pick a rarity_ sprite from their grade's byte value.
					m_CUI.EditUISprite(m_CUI.SbString("receive_grade", iKey), m_CUI.SbString("rarity_", (byte)pRuneInfo.eGrade));
					m_CUI.SetColor(m_CUI.SbString("receive_rarity", iKey), pAdvControl.GetMasteryColor((byte)pRuneInfo.eGrade));
					break;

				case CItem.e_Type.material:
					stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(QuestInfo.lstReward[iKey].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", iKey), pMaterialInfo.strIcon);
					m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iKey), pMaterialInfo.iCodeName);
					m_CUI.SetColor(m_CUI.SbString("receive_rarity", iKey), pAdvControl.GetMasteryColor(pMaterialInfo.btGrade));
					break;

				case CItem.e_Type.etc:
					stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(QuestInfo.lstReward[iKey].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", iKey), pEtcInfo.strIcon);
					m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iKey), pEtcInfo.iCodeName);
					m_CUI.SetColor(m_CUI.SbString("receive_rarity", iKey), pAdvControl.GetMasteryColor(pEtcInfo.btGrade));
					break;

				case CItem.e_Type.part:
					stPartInfo pPartInfo = pItemControl.GetPartInfo(QuestInfo.lstReward[iKey].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", iKey), pPartInfo.strIcon);
					m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iKey), pPartInfo.iCodeName);
					m_CUI.SetColor(m_CUI.SbString("receive_rarity", iKey), pAdvControl.GetMasteryColor(pPartInfo.btGrade));
					break;

				case CItem.e_Type.relic:
					stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(QuestInfo.lstReward[iKey].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", iKey), pRelicInfo.strIcon);
					m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iKey), pRelicInfo.iCodeName);
					m_CUI.SetColor(m_CUI.SbString("receive_rarity", iKey), pAdvControl.GetMasteryColor(pRelicInfo.btGrade));
					break;

				case CItem.e_Type.character:
					stItemChaInfo pCharInfo = pItemControl.GetItemChaInfo(QuestInfo.lstReward[iKey].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", iKey), pCharInfo.strIcon);
					m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iKey), pCharInfo.iCodeName);
					m_CUI.SetColor(m_CUI.SbString("receive_rarity", iKey), pAdvControl.GetMasteryColor(pCharInfo.btGrade));
					break;
			}
			
			// The count label is "x" followed by the count formatted through InsertComma.
			m_CUI.EditUILabelText (m_CUI.SbString("receive_item_count", iKey), m_CUI.SbString("x", m_CUI.InsertComma(QuestInfo.lstReward[iKey].iRewardCount.ToString())));
		}
		
		// 바운도, 테이블 적용
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strPrefix), 0f));
		// Once every row is filled, the scroll panel is held within its bounds and the grid is
		// repositioned.
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strPrefix));
		
		// Only the claimed quest's tab mark is refreshed, again from ClearNewQuestCount for that
		// type.
		switch( QuestInfo.eQuestType )
		{
			case CQuestControl.e_QuestType.main:
				m_CUI.ActiveUI("new_mark_mission_story", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.main) != 0));
				break;

			case CQuestControl.e_QuestType.daily:
				m_CUI.ActiveUI("new_mark_mission_Daily", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.daily) != 0));
				break;

			case CQuestControl.e_QuestType.achievement:
				m_CUI.ActiveUI("new_mark_mission_Achieve", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.achievement) != 0));
				break;
		}
		
		// 4. 사운드처리
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		pSoundControl.Play("fx_Get_item");

		// After the sound plays, m_CUI is set as the main UI and the save file is written.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile (false, false);
	}

	/// <summary>
	/// Claims every cleared, unrewarded quest in lstQuest, which covers only the tab loaded by the
	/// last rebuild. Rewards that share an item index are merged into one row.
	/// </summary>
	void EH_btn_reward_all()
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CLanguageControl pLangControl =  (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		// InDate Result
		Dictionary<int, int> m_pReward = new Dictionary<int, int>();
		bool QuestTutorial = false;
		// Read once, before the loop below removes any reservations, so the tutorial match in the
		// second pass can still compare against it.
		cReservReward Quest = pQuestControl.GetReservReward();
		// Stays all if nothing is claimed, in which case the switch below refreshes no tab mark.
		CQuestControl.e_QuestType eQuestType = CQuestControl.e_QuestType.all;
		List<stNewCharacter> m_lstCharacter = new List<stNewCharacter>();
		// This first pass gathers character intros from every listed quest that has a process
		// record and is cleared but not yet rewarded.
		for (int i = 0; i < lstQuest.Count; i++)
		{
			// i번째 퀘스트에 대한 정보
			stQuestProcess ListInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(lstQuest[i].iIndex);
			if( ListInfo == null ) continue;
			if( ListInfo.bClear == false || ListInfo.bReward == true ) continue;
			stQuest		QuestInfo = pQuestControl.GetQuestInfo(ListInfo.iIndex);

			for (int loop = 0; loop < QuestInfo.lstReward.Count; loop++)
			{
				CItem.e_Type type = pItemControl.GetItemType(QuestInfo.lstReward[loop].iRewardIndex);

				if (type == CItem.e_Type.character)
				{
					stItemChaInfo chaInfo = pItemControl.GetItemChaInfo(QuestInfo.lstReward[loop].iRewardIndex);
					m_lstCharacter.Add(new stNewCharacter(chaInfo.iCharacterIndex, CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(chaInfo.iCharacterIndex) != null));
				}
			}
		}

		// The ownership flags were read before any grant in the second pass. The intro coroutine
		// runs on m_CUI with a 0.2 second delay.
		if (m_lstCharacter.Count != 0)
		{
			CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.2f, m_lstCharacter));
		}

		// Second pass: applies the same claimable test, but a quest with no record or not yet
		// cleared is skipped before its reward state is checked.
		for (int i = 0; i < lstQuest.Count; i++)
		{
			// i번째 퀘스트에 대한 정보
			stQuestProcess ListInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(lstQuest[i].iIndex);
			if( ListInfo == null ) continue;
			stQuest		QuestInfo = pQuestControl.GetQuestInfo(lstQuest[i].iIndex);

			// 클리어 판단
			if( ListInfo.bClear == false ) continue;

			if( ListInfo.bReward == false )
			{
				// Overwritten for each claimed quest, so the type of the last claimed quest
				// decides which mark is refreshed.
				eQuestType = QuestInfo.eQuestType;

				// 획득 중복처리
				for (int j = 0; j < QuestInfo.lstReward.Count; j++)
				{
					// Rewards are summed by item index. For example, quests giving item 101 x100
					// and item 101 x50 end up as one entry of 150.
					if( m_pReward.ContainsKey(QuestInfo.lstReward[j].iRewardIndex) )
						m_pReward[ QuestInfo.lstReward[j].iRewardIndex ] += QuestInfo.lstReward[j].iRewardCount;
					else
						m_pReward.Add( QuestInfo.lstReward[j].iRewardIndex, QuestInfo.lstReward[j].iRewardCount);
				}
				// Marked rewarded inside the loop, so running this again skips these quests.
				CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessReward( ListInfo.iIndex );
				
				// 기록
				pQuestControl.RemoveReservReward(ListInfo.iIndex);

				if (Quest != null && Quest.iIndex == ListInfo.iIndex) QuestTutorial = true;
			}
		}

		if (QuestTutorial == true)
		{
			m_CUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)reservReward", true);
			m_CUI.DestroyChildUI(CChildUI.EChildID.questReward);
		}

		// When nothing was claimed, the list is not rebuilt and no popup opens, but the sound and
		// the save below still run.
		if( m_pReward.Count > 0 )
		{
			// UI 갱신
			StartCoroutine( InitScroll(0f) );
			
			// InDate Result
			string strPrefix = "_quest";
			if( m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)", strPrefix)) == null )
			{
				GameObject popup_inventory_add_panel = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel")) as GameObject;
				m_CUI.AddDynamicUI(popup_inventory_add_panel.transform, "Anchor", strPrefix);
				m_CUI.AddPopupUI(popup_inventory_add_panel.name, CChildUI.EChildID.none);
			}
			
			m_CUI.EditButtonLinkScript (m_CUI.SbString("Btt_close", strPrefix), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction (m_CUI.SbString("Btt_close", strPrefix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkScript (m_CUI.SbString("Btt_receive_item", strPrefix), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction (m_CUI.SbString("Btt_receive_item", strPrefix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
			
			// 아템 리스트 셋팅
			GameObject pPrefabs = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
			GameObject pItem	= null;
			int			iCount	= 0;
			// Rows follow the Dictionary's key order, and iCount gives each distinct item its own
			// row number starting at 0.
			foreach( int iKey in m_pReward.Keys )
			{
				// 프리팹 없으면 생성
				if( m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", iCount)) == null )
				{
					pItem = (GameObject)Instantiate (pPrefabs);
					m_CUI.AddDynamicUI(pItem.transform, m_CUI.SbString("item_receive_grid", strPrefix), iCount.ToString());
				}
				
				// 아템 표현
				CItem.e_Type ItemKind = pItemControl.GetItemType( iKey );
				m_CUI.ActiveUI(m_CUI.SbString("receive_grade", iCount), ItemKind == CItem.e_Type.rune);

				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iCount), iKey, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
				m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iCount), iKey, UIButtonMessage.Trigger.OnRelease);

				for (byte i = 0; i < (byte)CItem.e_Type.group; i++)
					m_CUI.ActiveUI(m_CUI.SbString("receive_image_", i, iCount), (i == (byte)ItemKind));
				
				// 아티 타입별 정보 집어넣기
				switch( ItemKind )
				{
					case CItem.e_Type.rune:
						stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(iKey);
						m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", iCount), pRuneInfo.strIcon);
						m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), pRuneInfo.iCodeName);
						m_CUI.EditUISprite(m_CUI.SbString("receive_grade", iCount), m_CUI.SbString("rarity_", (byte)pRuneInfo.eGrade));
						m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvControl.GetMasteryColor((byte)pRuneInfo.eGrade));
						break;
						
					case CItem.e_Type.material:
						stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(iKey);
						m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", iCount), pMaterialInfo.strIcon);
						m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), pMaterialInfo.iCodeName);
						m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvControl.GetMasteryColor(pMaterialInfo.btGrade));
						break;
						
					case CItem.e_Type.etc:
						stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(iKey);
						m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", iCount), pEtcInfo.strIcon);
						m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), pEtcInfo.iCodeName);
						m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvControl.GetMasteryColor(pEtcInfo.btGrade));
						break;
						
					case CItem.e_Type.part:
						stPartInfo pPartInfo = pItemControl.GetPartInfo(iKey);
						m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", iCount), pPartInfo.strIcon);
						m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), pPartInfo.iCodeName);
						m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvControl.GetMasteryColor(pPartInfo.btGrade));
						break;
						
					case CItem.e_Type.relic:
						stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(iKey);
						m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", iCount), pRelicInfo.strIcon);
						m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), pRelicInfo.iCodeName);
						m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvControl.GetMasteryColor(pRelicInfo.btGrade));
						break;
						
					case CItem.e_Type.character:
						stItemChaInfo pCharInfo = pItemControl.GetItemChaInfo(iKey);
						m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", iCount), pCharInfo.strIcon);
						m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), pCharInfo.iCodeName);
						m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvControl.GetMasteryColor(pCharInfo.btGrade));
						break;
				}
				
				// Shows the summed count for this item across all claimed quests.
				m_CUI.EditUILabelText (m_CUI.SbString("receive_item_count", iCount), m_CUI.SbString("x", m_CUI.InsertComma(m_pReward[iKey].ToString())));
				
				iCount += 1;
			}
			
			// 바운도, 테이블 적용
			m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strPrefix), 0f));
			m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strPrefix));
		}

		// Refreshes only the mark of the tab whose quests were claimed, as recorded in eQuestType.
		switch( eQuestType )
		{
			case CQuestControl.e_QuestType.main:
				m_CUI.ActiveUI("new_mark_mission_story", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.main) != 0));
				break;

			case CQuestControl.e_QuestType.daily:
				m_CUI.ActiveUI("new_mark_mission_Daily", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.daily) != 0));
				break;

			case CQuestControl.e_QuestType.achievement:
				m_CUI.ActiveUI("new_mark_mission_Achieve", (CSingleton<CClient>.Instance.pUser.pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.achievement) != 0));
				break;
		}

		// 4. 사운드처리
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		pSoundControl.Play("fx_Get_item");
		
		// Runs whether or not anything was claimed: m_CUI becomes the main UI and the save file is
		// written.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile (false, false);
	}
}
