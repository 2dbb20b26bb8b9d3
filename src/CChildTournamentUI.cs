/*
 * Shows the tournament round-selection popup and lets the user start the match for the current
 * round. Start creates or reuses the popup, registers it with the shared CUI popup list under the
 * tournament child ID, wires its close button to CUI.RemovePopupUI, then starts InitScroll.
 * InitScroll builds one grid element per round of the first tournament dungeon map and enables
 * only the round equal to the user's win count. It stores each round's opponent user sequence on
 * that round's button, parks the character marker on the enabled round and scrolls the panel
 * toward it. EH_btn_play_pvp reads the stored sequence back, fills the game mode, and passes
 * control to CUI.EH_btn_GoPvpReady.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NetworkLibrary.NetworkLibrary.Http;

public class CChildTournamentUI : CChildUI {

    private void OnDestroy() {
    }

    private void Awake() {
    }

	/// <summary>
	/// 스테이지 선택 화면이 시작하는 시점입니다
	/// </summary>
    void Start()
    {
        // 유아이 로드가 안됬으면
        if (m_CUI.GetUI("demong_dungeon_week_set(Clone)") == null)
        {
			// The prefab is instantiated only when no "(Clone)" copy exists, so reopening the
			// popup reuses the object and only refreshes its popup child ID and depth.
			GameObject uiPrefab = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_week_set"));
			m_CUI.AddDynamicUI(uiPrefab.transform, "Anchor", string.Empty);

            m_CUI.AddPopupUI(uiPrefab.name, CChildUI.EChildID.tournament);
        } 
        // 열려있는 상태라면 popup list 에 addUI
        else
        {
            // Popup list 에 AddUI 를 하면서 Depth 갱신
            m_CUI.SetPopupChildID("demong_dungeon_week_set(Clone)", CChildUI.EChildID.tournament);    
        }

        // 스크립트 합성
        m_CUI.EditButtonLinkScript("Btt_close_dungeon_week_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        // 닫기
        m_CUI.EditButtonLinkFunction("Btt_close_dungeon_week_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// InitScroll runs as a coroutine on this component, so Unity stops it if this component is
		// destroyed before it finishes.
		StartCoroutine(InitScroll(0));

    }

	/// <summary>
	/// 열려있는 팝업들 중 가장 위에있는 팝업한테 이벤트를 내려주면서 적절한 반응을 시키기위한 함수
	/// </summary>
    public override bool Escape()
    {
		// 임의로 true 를 냈을때에 한해서, 그전에있는 Popup 이 팝업 종료처리가되버림
		return false;
    }
    // Update is called once per frame
    void Update()
    {

    }

    public IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // check ui
        // don't have ui
        if (m_CUI.GetUI("select_dungeon_week_grid") == null)
        {
            // Without the grid nothing is built, labelled or scrolled, and the popup stays as it
            // was.
            yield break;
        }

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        // Create goods
        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_dungeon_week");

        GameObject newColume = null;

        int iSelectMapSlot = 0;

        List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.tournament);
        // Only the first map of the sorted dungeon/tournament list is used, so the list must hold
        // at least one entry; its usRound sets how many round slots are built.
        stMapInfo sMapInfo = lstMapInfo[0];

        m_CUI.EditUILabelText(m_CUI.SbString("txt_dungeon_week"), pAdvanceControl.GetTournamentName(pUserInfo.sPvpInfo.iTournamentIndex));

        cTournament pTournament = pAdvanceControl.GetTournament(pUserInfo.sPvpInfo.iTournamentIndex);
        // The name label is filled even with no tournament, but the grade colour and gradient are
        // only applied when GetTournament returns one.
        if (pTournament != null)
        {
            m_CUI.SetColor(m_CUI.SbString("txt_dungeon_week"), pAdvanceControl.GetMasteryColor((byte)pTournament.eGrade));
            m_CUI.SetUILabelGradientBotton(m_CUI.SbString("txt_dungeon_week"), Color.gray);
        }

        m_CUI.EditUILabelText(m_CUI.SbString("Label_week_day"), 20001805);

        // This list is indexed by round below, so it needs at least usRound entries.
        List<cPvpRank> lstPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetTournamentList(pUserInfo.sPvpInfo.iTournamentIndex);
        for (int i = 0; i < sMapInfo.usRound; i++)
        {
            int j = i;

            // Elements are created only when missing and are named with the round as suffix, so a
            // second call reuses the existing slots instead of duplicating them.
            if ( m_CUI.GetUI(m_CUI.SbString("element_dungeon_week(Clone)", j)) == null )
            {
                newColume = Instantiate(go) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, "select_dungeon_week_grid", "" + j);
            }

            // Only the slot whose index equals the win count is enabled and chosen; with 5 rounds
            // and 2 wins, slot 2 is clickable and slots 0, 1, 3 and 4 are disabled. If the win
            // count is not below usRound, no slot matches and the marker stays on slot 0.
            bool bClearFlag = pUserInfo.sPvpInfo.iTournamentWinCount == j;
            if ( bClearFlag == true )
            {
                iSelectMapSlot = j;
            }

            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_dungeon_week", j), bClearFlag, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dungeon_week", j), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dungeon_week", j), "EH_btn_play_pvp", UIButtonMessage.Trigger.OnClick);
            // The opponent's user sequence is attached to the button here and read back by
            // EH_btn_play_pvp through the button's name.
            m_CUI.SetUIData(m_CUI.SbString("Btt_dungeon_week", j), lstPvpRank[i].lUserSeq);

            m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_week", j), 20001795 + j);

            // star
            m_CUI.ActiveUI(m_CUI.SbString("image_star01", j), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("image_star02", j), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("image_star03", j), false, false);

            m_CUI.ActiveUI(m_CUI.SbString("image_back_star01", j), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("image_back_star02", j), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("image_back_star03", j), false, false);
        }

        // CDefine.v3Temp is a shared scratch vector, reset here and raised 50 units to place the
        // marker above its slot.
        CDefine.v3Temp = Vector3.zero;
        CDefine.v3Temp.y += 50.0f;



        m_CUI.ActiveUI("demong_character", true, false);
        // Parenting the marker to the selected element makes the local position set next relative
        // to that slot, so the marker moves with the grid.
        m_CUI.GetUI("demong_character").transform.parent = m_CUI.GetUI(m_CUI.SbString("element_dungeon_week(Clone)", iSelectMapSlot)).transform;
        m_CUI.SetLocalPosition("demong_character", CDefine.v3Temp);


        cTeamInfo pTeamInfo = pUserInfo.GetTeam(e_TeamType.tournament);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pTeamInfo.GetLeaderCharacter());
        m_CUI.EditUISprite("character_sprite", sCharacterInfo.strIMapcon);


        // update grid
        m_CUI.SetUIGridRepositionNow("select_dungeon_week_grid", true);

        // last pos
        int iCellWidth = (int)m_CUI.GetUIGridCellWidth("select_dungeon_week_grid");
        Vector3 v3LastPos = m_CUI.GetUIScrollViewLastPos("select_dungeon_week_Panel");
        // Scroll x is minus (slot + 1) cell widths plus three quarters of one; with a 200 wide
        // cell and slot 2 it gives -(3 * 200) + 150 = -450.
        v3LastPos.x = -((iSelectMapSlot + 1) * iCellWidth) + ((float)iCellWidth * 0.75f);
        m_CUI.SetUIScrollViewLastPos("select_dungeon_week_Panel", v3LastPos);
        // The forced bounds restriction pulls the panel back inside its limits if that x
        // overshoots the grid's edge.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_week_Panel", 0f));
    }

    /// <summary>
    /// The data is the clicked button's GameObject, whose name is the key InitScroll used to store
    /// the opponent sequence.
    /// </summary>
    void EH_btn_play_pvp(object data)
    {
        // check ui
        // don't have ui
        if (m_CUI.GetUIData(((GameObject)data).name) == null)
        {
            return;
        }

        // The stored value was a long lUserSeq, so this unboxing cast matches it.
        CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = (long)m_CUI.GetUIData(((GameObject)data).name);

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.tournament);

        // Picks the same first tournament map InitScroll used, so the chosen round and the played
        // map agree.
        stMapInfo sMapInfo = lstMapInfo[0];
        CSingleton<CClient>.Instance.pGameMode.iSelectMap = sMapInfo.iIndex;

        m_CUI.EH_btn_GoPvpReady();
    }

}
