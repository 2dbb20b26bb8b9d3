/*
 * Runs the PvP match screen: it opens the settings popup, lists opponent teams from PvpRankManager
 * in a horizontally scrolled grid with 3D character previews, and shows energy, the reset
 * countdown, and the charge and refresh prices. Start binds the buttons to handlers on this
 * component or on m_CUI, fills an empty PvP team, then starts InitScroll; Update polls touches and
 * refreshes the timers once per second. The ruby purchases and reward claims all change the shared
 * CUserInfo, save through CFileControl, and then redraw through SetMainUI and SetPVPButtonMenu.
 * Claims are recorded per drop-set index, which lets RefreshNewMark and InitScrollReward tell
 * claimed sets from open ones. UpdateCoolTime computes m_dtResetDate and the rank popup reuses it,
 * so UpdateCoolTime must run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Child screen that works through its m_CUI host; every widget is looked up by its name string, so
/// a renamed prefab child no longer matches the strings used here.
/// </summary>
public class CChildPvpMatchUI : CChildUI
{
    /// <summary>
    /// Time.time after which the next timed label refresh may run; each run of UpdateCoolTime moves
    /// it forward by m_fDelayCoolTime.
    /// </summary>
    float m_fUpdateCoolTime = 0f;
    /// <summary>
    /// Seconds between label refreshes; at 1, the countdowns update once per second even though
    /// Update runs every frame.
    /// </summary>
    float m_fDelayCoolTime = 1f;
    /// <summary>
    /// Preview units created by LoadCharacter and cleared at the start of each InitScroll;
    /// EventTouchScreen matches raycast hits against the names of their visual objects.
    /// </summary>
    List<CUnit> m_lstUnit = new List<CUnit>();
    /// <summary>
    /// Grid cell index of the opponent last picked in EH_btn_play_pvp; RequestPvpStart copies it
    /// into sPvpInfo.iSelectSlot, and InitScroll later scrolls to that cell.
    /// </summary>
    int m_iSelectSlot = 0;
    /// <summary>
    /// Guards the one-time empty-popup call at the end of InitScrollRank.
    /// </summary>
    bool m_bDataLoad = false;
    /// <summary>
    /// End of the ranking period, which is the player's lResetDateKey plus one day. UpdateCoolTime
    /// sets it and EH_btn_rank_pvp reads it.
    /// </summary>
    DateTime m_dtResetDate;

    /// <summary>
    /// Scroll position saved by EH_btn_RefreshPVP so the rebuilt list keeps its place; Vector3.zero
    /// means nothing is saved, and InitScroll sets it back to zero after using it.
    /// </summary>
    Vector3 m_v3ScrollLastPos = Vector3.zero;
    /// <summary>
    /// Cell index nearest the current scroll offset, recomputed on each prev or next click.
    /// </summary>
    int m_iZoneSelect;
    /// <summary>
    /// Number of opponent cells built by the last InitScroll; EH_btn_next uses it as its upper
    /// bound.
    /// </summary>
    int m_iZoneCount;

    /// <summary>
    /// Marks the preview visuals as free again and sets the CGlobalUI flag that asks for character
    /// positions to be redrawn.
    /// </summary>
    void OnDestroy()
    {
        CVisualManager visual_mgr = CSingleton<CVisualManager>.Instance;
        visual_mgr.OffSetUseVisual(); // 꺼짐

        CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition = true;
    }

    void Awake()
    {
    }

    void Start()
    {
        // Control(CI_START_INIT) is cast to CMapControl. The first pvp dungeon map becomes the
        // selected map, so pGameMode.iSelectMap already points at PvP before the reward sorting
        // reads it. An empty map list makes lstMapInfo[0] throw ArgumentOutOfRangeException.
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.pvp);
        stMapInfo sMapInfo = lstMapInfo[0];
        CSingleton<CClient>.Instance.pGameMode.iSelectMap = sMapInfo.iIndex;

        // The settings popup is created only when no clone with that name exists, so running Start
        // again does not stack copies; the button bindings below run every time.
        if (m_CUI.GetUI("demong_PvP_setting_set(Clone)") == null)
        {
            GameObject newObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_PvP_setting_set")) as GameObject;

            // The new popup is parented under the Anchor widget and registered as a popup owned by
            // the pvpmatch child id.
            m_CUI.AddDynamicUI(newObject.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(newObject.name, CChildUI.EChildID.pvpmatch);
        }

        // Each button is bound in two steps: first the target object, then the method name called
        // on it. Close and shop target m_CUI; the other buttons target this component, so their
        // handler names must match methods in this class.
        m_CUI.EditButtonLinkScript("Btt_close_PvP_setting_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_PvP_setting_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_rank_pvp", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_rank_pvp", "EH_btn_rank_pvp", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_charge_pvp", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_charge_pvp", "EH_btn_ChargePVP", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_refresh_pvp", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_refresh_pvp", "EH_btn_RefreshPVP", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_cooltime_pvp", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_cooltime_pvp", "EH_btn_CoolTimePVP", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_shop_pvp", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_pvp", "EH_btn_GoShopWinner", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_prev", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_prev", "EH_btn_prev", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_next", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_next", "EH_btn_next", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_reward_pvp", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_reward_pvp", "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// This block runs only while the pvp team has no members, so a player's later edits to the
		// team are kept.
		if (pUserInfo.GetTeamCharacterCount(e_TeamType.pvp) == 0)
		{// 첫 입장시 덱이 비었으면 에이스덱 추가하기
			cTeamInfo pTeamInfo = pUserInfo.GetTeam(e_TeamType.pvp);
			// Starts from a copy of the PvE team; the pvp team object is changed in place and
			// written out by SaveFile below.
			pTeamInfo.Copy(pUserInfo.GetTeam(e_TeamType.pve));
			if (pTeamInfo.CharacterCount() < 5)
			{// 에이스덱이 5명이 안되는 경우가 있음으로 가능한 스토리 순으로 추가하기
				// Fills the team up to five by walking lstCharacter in list order and skipping
				// characters already in it. Example: a 3-member team and characters A, B, C, D
				// with A already present adds B and C, then stops at five.
				for (int iCharacter = 0; iCharacter < CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count; iCharacter++)
				{
					// The count is checked before each add, so the team never grows past five.
					if (pTeamInfo.CharacterCount() == 5) break;
					CCharacter pNewCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter[iCharacter];

					if (pTeamInfo.GetTeamCharacter(pNewCharacter.iCharacterIndex) == null)
					{
						// New members are added with the fixed second argument 0.
						pTeamInfo.AddTeamCharacter(pNewCharacter.iCharacterIndex, 0);
					}
				}
			}

			// The file is saved only when the team was filled here.
			CSingleton<CFileControl>.Instance.SaveFile();
		}

        // Forcing the refresh fills the labels on the first frame instead of after the one-second
        // throttle. It also sets m_dtResetDate before any rank popup can read it.
        UpdateCoolTime(true);
        SetPVPButtonMenu();

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        // Press and release are bound to separate detail handlers on m_CUI. The fixed item value
        // is attached to the press trigger only.
        m_CUI.EditButtonLinkScript("ruby_image007", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("ruby_image007", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("ruby_image007", 899999, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("ruby_image007", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("ruby_image007", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        // Initialises the rank manager before InitScroll, which reads GetPVPList from it.
        CSingletonMono<PvpRankManager>.newInstance.Init();

        // Stops any earlier InitScroll or delayed LoadCharacter started on this component, so the
        // new build starts from a clean state. Coroutines started on m_CUI keep running.
        StopAllCoroutines();
        StartCoroutine(InitScroll(0f));

        RefreshNewMark();
    }

    public override bool Escape()
    {
        // Returns false on every escape request and does nothing else.
        return false;
    }

    void Update()
    {
        // Touch polling runs every frame; UpdateCoolTime throttles itself.
        EventTouchScreen();
        UpdateCoolTime();
    }

    private void RefreshNewMark()
    {//비어있는 보상 체크
        bool bCheckReward = false;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        List<stDropSet> lstDropSet = pItemControl.GetDungeonDropSet(stMapInfo.e_Type.pvp.ToString());
        // Sorting by condition in ascending order is what makes the early break below correct:
        // once one condition is above the player's points, every later one is too. Example:
        // conditions 100, 300 and 600 with 350 points; 100 and 300 are checked and 600 ends the
        // loop.
        lstDropSet.Sort(SortByOrderDescReward);

        for (int iIndex = 0; iIndex < lstDropSet.Count; ++iIndex)
        {
            stDropSet sDropSet = lstDropSet[iIndex];

            if (sDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint)
            {
                // One reachable, unclaimed set is enough to show the badge, so the loop stops
                // there.
                if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.pvp.ToString(), sDropSet.iIndex) == false)
                {
                    bCheckReward = true;
                    break;
                }
            }
            else // 조건이 완료되지 않았으면 다음 공략은 체크할 필요Xx
            {
                break;
            }
        }

        // The badge is toggled only while its parent is active.
        if (m_CUI.GetParentActiveUI("new_mark_reward_pvp"))
        {
            m_CUI.ActiveUI("new_mark_reward_pvp", bCheckReward, false);
        }
    }

    /// <summary>
    /// Refreshes the reset countdown, the energy regen timer and the energy count labels at most
    /// once per m_fDelayCoolTime; bForce skips the wait.
    /// </summary>
    void UpdateCoolTime(bool bForce = false)
    {
        if (m_fUpdateCoolTime < Time.time || bForce)
        {
            // The next allowed time is set before the work, so a throw later in this block still
            // waits a full delay before the next try.
            m_fUpdateCoolTime = Time.time + m_fDelayCoolTime;
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            CLanguageControl pConvert = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

            // All countdowns here are measured from the web manager's server time.
            DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            {
                // lResetDateKey is a yyyyMMddHHmmss number read as text, and ParseExact throws
                // FormatException when the text does not match that pattern. The ranking period
                // ends one day after the key.
                m_dtResetDate = DateTime.ParseExact(pUserInfo.sPvpInfo.lResetDateKey.ToString(), "yyyyMMddHHmmss", null).AddDays(1);

                TimeSpan sSpan = m_dtResetDate - dtNow;
                // Whole days are folded into the hours: a span of 1 day, 3 hours and 20 minutes
                // shows as 27 hours and 20 minutes. The same text goes to both the main label and
                // the reward-popup label.
                m_CUI.EditUILabelText("date_count", m_CUI.SbString(sSpan.Days * 24 + sSpan.Hours, pConvert.GetText((int)e_Message.USER_TIME_HOUR), " ", sSpan.Minutes, pConvert.GetText((int)e_Message.USER_TIME_MINUTE)));
                m_CUI.EditUILabelText("reward_date_count", m_CUI.SbString(sSpan.Days * 24 + sSpan.Hours, pConvert.GetText((int)e_Message.USER_TIME_HOUR), " ", sSpan.Minutes, pConvert.GetText((int)e_Message.USER_TIME_MINUTE)));
            }
            // Below five remaining fights, the label shows the time left until the next +1. At
            // five or more, including counts pushed above five by charging, it shows (FULL).
            if (pUserInfo.sPvpInfo.iRemineCount < 5)
            {
                // Start of the current regen interval, stored in the same 14-digit format.
                DateTime dtOldRemineDateTime = DateTime.ParseExact(pUserInfo.sPvpInfo.lRemineTimeDateKey.ToString(), "yyyyMMddHHmmss", null);

                TimeSpan sSpan = dtNow - dtOldRemineDateTime;
                // The regen interval is 30 minutes. Time left is 30 minutes' worth of seconds
                // minus the elapsed seconds; the minutes are that value divided by the
                // seconds-per-minute constant, and the seconds are the remainder. Taking a minute
                // as 60 seconds, 125 s elapsed leaves 1675 s, which is about 27.9 minutes with 55
                // seconds left over, shown as [27:55] +1.
                string strMinTime = CDefine.FloorPoint((float)((30 * CDefine._DEF_SECONDS_IN_A_MINUTE - sSpan.TotalSeconds) / CDefine._DEF_SECONDS_IN_A_MINUTE), 0).ToString();
                string strSecTime = CDefine.FloorPoint((float)((30 * CDefine._DEF_SECONDS_IN_A_MINUTE - sSpan.TotalSeconds) % CDefine._DEF_SECONDS_IN_A_MINUTE), 0).ToString();

                // Pads one-digit seconds, so 5 shows as 05.
                if (strSecTime.Length == 1) strSecTime = "0" + strSecTime;
                m_CUI.EditUILabelText("txt_energy_time", m_CUI.SbString("[", strMinTime, ":", strSecTime, "] +1"));
            }
            else m_CUI.EditUILabelText("txt_energy_time", "(FULL)");

			CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
			{
				// The pvp event bonus from the daily control is floored to an int and raises both
				// the current and the maximum count: 3 remaining with a bonus of 2 shows 5/7.
				int nEventValue = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (int)stMapInfo.e_Type.pvp));
				m_CUI.EditUILabelText("energy_count", m_CUI.SbString(nEventValue + pUserInfo.sPvpInfo.iRemineCount, "/", 5 + nEventValue));
			}
        }
    }

    /// <summary>
    /// Comparer for ascending iRank; it returns a negative value when a ranks ahead of b.
    /// </summary>
    public static int SortByOrder(cPvpRank a, cPvpRank b)
    {
        return a.iRank - b.iRank;
    }

    /// <summary>
    /// Rebuilds the opponent grid from PvpRankManager: one element_pvp per entry, a preview of the
    /// entry's first character, the play-button data and the labels, then the scroll position. It
    /// exits early if the grid widget is gone, for example when the popup closed during the delay.
    /// </summary>
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        if (m_CUI.GetUI("select_pvp_cha_grid") == null) yield break;

		GameObject go = ResourceSwitcher.Load("Prefabs/UI/element_pvp") as GameObject;
		GameObject newColume = null;

		CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;

		List<cPvpRank> lstPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPVPList();
		// The list is sorted in place by rank, and each entry's index becomes the cell index i
		// used in every widget name below.
		lstPvpRank.Sort(SortByOrder);
        // Saved for EH_btn_next, which uses it as its upper bound.
        m_iZoneCount = lstPvpRank.Count;

        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
        // Frees the visuals used before, so GetNotUseVisual below can hand them out again.
        pVisualManager.OffSetUseVisual();

		// Only the list is cleared here. The preview objects of earlier builds are not touched by
		// this line.
		m_lstUnit.Clear();
        int iLoadCount = 0;

		for (int i = 0; i < lstPvpRank.Count; i++)
		{
            cPvpRank sPvpRank = lstPvpRank[i];
            // Only the first character of each opponent team is previewed; an entry with an empty
            // lstCharacter throws here.
            stCharacterInfo sInfo = pCharacterControl.GetCharacterInfo(sPvpRank.lstCharacter[0].iCharacterIndex);

			int iSibling = i;

			// Element widgets are named by clone name plus index and created only once. Later
			// rebuilds reuse them and only rewrite their data.
			if (m_CUI.GetUI("element_pvp(Clone)" + iSibling) == null)
			{
				newColume = GameObject.Instantiate(go) as GameObject;
				m_CUI.AddDynamicUI(newColume.transform, "select_pvp_cha_grid", iSibling.ToString());
			}

            // When a free cached visual exists for the model, the preview is built right away.
            // Otherwise loads are spread 0.15 s apart, counting only the uncached ones: 0, 0.15,
            // 0.30 s and so on.
            CVisual pFindVisaul = pVisualManager.GetNotUseVisual(sInfo.dicSkin[0].strModel);
            if(pFindVisaul != null)
            {
                LoadCharacter("shadow_pvp" + iSibling, sInfo.iIndex);
            }
            else
            {
                StartCoroutine(LoadCharacter(iLoadCount * 0.15f, "shadow_pvp" + iSibling, sInfo.iIndex));
                ++iLoadCount;
            }

			m_CUI.EditButtonLinkScript("Btt_play_pvp" + iSibling, this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_play_pvp" + iSibling, "EH_btn_play_pvp", UIButtonMessage.Trigger.OnClick);
			// The play button carries the opponent's user sequence as data and the cell index as
			// data2; EH_btn_play_pvp reads both back by the button's name.
			m_CUI.SetUIData("Btt_play_pvp" + iSibling, sPvpRank.lUserSeq, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2("Btt_play_pvp" + iSibling, iSibling, UIButtonMessage.Trigger.OnClick);

			m_CUI.EditUILabelText("rank_pvp" + iSibling, m_CUI.SbString(new object[]{ m_CUI.InsertComma(sPvpRank.iPoint.ToString()) }));
			m_CUI.EditUILabelText("name_pvp" + iSibling, sPvpRank.strName);
			m_CUI.EditUILabelText("power_pvp_num" + iSibling,  m_CUI.InsertComma(sPvpRank.iPower.ToString()));
		}

		// The grid is repositioned after all cells are filled, so the cell width read next matches
		// the laid-out grid.
		m_CUI.SetUIGridRepositionNow("select_pvp_cha_grid",true);

		// scroll position 설정
		int iCellWidth = (int)m_CUI.GetUIGridCellWidth("select_pvp_cha_grid");
		Vector3 v3LastPos = m_CUI.GetUIScrollViewLastPos("select_pvp_cha_Panel");
		// The default offset puts the stored slot's cell at the start of the view: slot 2 with
		// 200-wide cells gives x = -400. Vector3 is a struct, so this changes a local copy until
		// the copy is set back.
		v3LastPos.x = CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iSelectSlot * iCellWidth * -1;

        // A position saved by EH_btn_RefreshPVP takes priority over the slot-based one, and is
        // cleared so the next rebuild uses the slot again.
        if (m_v3ScrollLastPos != Vector3.zero)
        {
            m_CUI.SetUIScrollViewLastPos("select_pvp_cha_Panel", m_v3ScrollLastPos);
            m_v3ScrollLastPos = Vector3.zero;
        }
        else
        {
		    m_CUI.SetUIScrollViewLastPos("select_pvp_cha_Panel", v3LastPos);
        }

        // Runs on m_CUI, so StopAllCoroutines on this component does not cancel it.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_pvp_cha_Panel", 0f));
	}

	/// <summary>
	/// Coroutine overload: waits fDelay, then builds the same preview as the direct overload.
	/// </summary>
	public IEnumerator LoadCharacter(float fDelay, string strParent, int _CharacterIndex)
	{
		yield return new WaitForSeconds(fDelay);
		LoadCharacter(strParent, _CharacterIndex);
	}

	/// <summary>
	/// Creates a display unit for the character, adds it to m_lstUnit for touch hits, puts it on
	/// the fixed layer value, parents it under the slot widget strParent, scales it by 140 times
	/// the character's fScale, and starts its animations.
	/// </summary>
	void LoadCharacter(string strParent, int _CharacterIndex)
	{
        // Skips the build if the grid is gone, which can happen when a delayed load fires after
        // the popup has closed.
        if (m_CUI.GetUI("select_pvp_cha_grid") == null) return;
        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        stCharacterInfo sInfo = pCharacterControl.GetCharacterInfo(_CharacterIndex);

        CUnit pLookUnit = CGlobalUI.MakeUserUnit(m_CUI, CSingleton<CClient>.Instance.pUser, Vector3.zero, sInfo.dicSkin[0].strModel, sInfo.iIndex, 140f);
		m_lstUnit.Add(pLookUnit);

        m_CUI.SetLayer(string.Empty, 8, true, pLookUnit.pVisual.pGameObject);

        CGlobalUI.RenderPart(m_CUI, pLookUnit);

		// Parenting happens before the scale and position are set, so both are relative to the
		// slot widget.
		pLookUnit.pVisual.pTransform.parent = m_CUI.GetUI(strParent).transform;
        m_CUI.SetLocalScale(pLookUnit.pVisual.pGameObject.name, 140f * sInfo.fScale, pLookUnit.pVisual.pGameObject);

        // CDefine.v3Temp is a shared scratch vector. Because Vector3 is a struct, assigning it to
        // localPosition copies the value, and the preview sits at (0, 0, -100) inside the slot.
        CDefine.v3Temp.x = CDefine.v3Temp.y = 0;
		CDefine.v3Temp.z = -100;
		pLookUnit.pVisual.pTransform.localPosition = CDefine.v3Temp;

        m_CUI.RestoreShader(pLookUnit.pVisual);

        m_CUI.EH_btn_popup_empty_cha();
		// Two animation states are set one after the other: the fixed value first, then Idle last.
		pLookUnit.SetAnimState(120, false);
		pLookUnit.SetAnimState((int)CAnimatorController.e_State.Idle, false);
	}

    /// <summary>
    /// Scrolls the opponent grid back by one cell.
    /// </summary>
    void EH_btn_prev(object data)
    {
        int iDivideCount = (int)m_CUI.GetUIGridCellWidth("select_pvp_cha_grid");
        Vector3 vecScroll = m_CUI.GetUIScrollViewLastPos("select_pvp_cha_Panel");

        // The current cell is the scroll offset rounded to the nearest cell by adding half a cell
        // minus one before the integer division. With 200-wide cells, x = -350 gives (350 + 99) /
        // 200 = 2.
        m_iZoneSelect = (int)(CDefine.ToRoundUp(Math.Abs(vecScroll.x), 0) + (iDivideCount / 2 - 1)) / iDivideCount;
        // From cell 3 or higher the view moves back one cell. At cell 2 or lower the click does
        // nothing, so this button never takes the view below cell 2.
        if (m_iZoneSelect - 3 < 0)
        {
            return;
        }

        --m_iZoneSelect;
        // The target offset is the negative cell position: cell 2 at width 200 gives -400.
        vecScroll.x = -(m_iZoneSelect * iDivideCount);
        if (vecScroll.x == 0) vecScroll.x = 0.1f;
        m_CUI.SetUIScrollViewLastPos("select_pvp_cha_Panel", vecScroll);
        m_CUI.UIScrollViewRestrictWithinBoundsForce("select_pvp_cha_Panel");

        // Asks JoypadManager to retry its init after 0.1 s, once the scroll has moved.
        StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init));
    }

    /// <summary>
    /// Scrolls the opponent grid forward by one cell, using the same nearest-cell rounding as
    /// EH_btn_prev.
    /// </summary>
    void EH_btn_next(object data)
    {
        int iDivideCount = (int)m_CUI.GetUIGridCellWidth("select_pvp_cha_grid");
        Vector3 vecScroll = m_CUI.GetUIScrollViewLastPos("select_pvp_cha_Panel");

        m_iZoneSelect = (int)(CDefine.ToRoundUp(Math.Abs(vecScroll.x), 0) + (iDivideCount / 2 - 1)) / iDivideCount;
        // Stops when only three cells remain from the current one: with 10 cells, cell 6 moves to
        // 7, and at cell 7 (7 + 3 = 10) the click does nothing.
        if (m_iZoneSelect + 3 >= m_iZoneCount)
        {
            return;
        }

        ++m_iZoneSelect;
        vecScroll.x = -(m_iZoneSelect * iDivideCount);
        m_CUI.SetUIScrollViewLastPos("select_pvp_cha_Panel", vecScroll);
        m_CUI.UIScrollViewRestrictWithinBoundsForce("select_pvp_cha_Panel");
        StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init));
    }

    /// <summary>
    /// Opens the pvp reward popup once, binds its close and claim-all buttons, shows the player's
    /// points, and fills the list through InitScrollReward.
    /// </summary>
    void EH_btn_Reward(object data)
    {
        if (m_CUI.GetUI("popup_pvp_reward_Panel(Clone)") == null)
        {
            GameObject newObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_pvp_reward_Panel")) as GameObject;

            m_CUI.AddDynamicUI(newObject.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(newObject.name);
        }

        m_CUI.EditButtonLinkScript("Btt_close_pvp_reward", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_pvp_reward", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_pvp_reward_all", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_pvp_reward_all", "EH_btn_reward_all", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUILabelText("txt_my_point_num", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iPoint.ToString()));

        // Forced so the reward popup's countdown label is filled right away.
        UpdateCoolTime(true);

        StartCoroutine(InitScrollReward(0f));
    }

    /// <summary>
    /// Orders drop sets in three bands, each ascending by condition: reached but unclaimed first,
    /// then not yet reached, then already claimed. A reached, unclaimed set is pulled forward by
    /// 10,000,000 and a claimed one pushed back by 100,000,000. iBReward and iBRewardOrder hold a's
    /// flags, and iAReward and iARewardOrder hold b's.
    /// </summary>
    public static int SortByOrderTopReward(stDropSet a, stDropSet b)
    {
        int iBReward = 0;
        int iAReward = 0;
        int iBRewardOrder = 0;
        int iARewardOrder = 0;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        // The selected map is read again on every comparison, so pGameMode.iSelectMap must already
        // point at the pvp map (Start sets it).
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        string strMapType = sMapInfo.eType.ToString();
        // Time maps are keyed by type name plus map number; other types use the type name alone.
        if (sMapInfo.eType == stMapInfo.e_Type.time)
        {
            strMapType += sMapInfo.usMapNo.ToString();
        }

        if(   (sMapInfo.eType == stMapInfo.e_Type.challenge && a.iCondition <= pUserInfo.iTotalPointChallenge)
            || (sMapInfo.eType == stMapInfo.e_Type.illusion && a.iCondition <= pUserInfo.iTotalPointIllusion)
            || (sMapInfo.eType == stMapInfo.e_Type.boss && a.iCondition <= pUserInfo.iTotalPointBoss)
            || (sMapInfo.eType == stMapInfo.e_Type.pvp && a.iCondition <= pUserInfo.sPvpInfo.iPoint))
        {
            if (pUserInfo.GetDungeonReward(strMapType, a.iIndex) == false)
            {
                iBReward = 10000000;
            }
            else
            {
                iBRewardOrder = 100000000;
            }
        }
        if ((sMapInfo.eType == stMapInfo.e_Type.challenge && b.iCondition <= pUserInfo.iTotalPointChallenge)
            || (sMapInfo.eType == stMapInfo.e_Type.illusion && b.iCondition <= pUserInfo.iTotalPointIllusion)
            || (sMapInfo.eType == stMapInfo.e_Type.boss && b.iCondition <= pUserInfo.iTotalPointBoss)
            || (sMapInfo.eType == stMapInfo.e_Type.pvp && b.iCondition <= pUserInfo.sPvpInfo.iPoint))
        {
            if (pUserInfo.GetDungeonReward(strMapType, b.iIndex) == false)
            {
                iAReward = 10000000;
            }
            else
            {
                iARewardOrder = 100000000;
            }
        }

        // Example with 400 points: condition 100 claimed, 300 reached and unclaimed, 600 not
        // reached. Comparing 100 with 600 gives -500 + 100,000,000, which is positive, so 100
        // sorts after 600. Comparing 300 with 600 gives -300 - 10,000,000, so 300 comes first. The
        // final order is 300, 600, 100.
        return a.iCondition - b.iCondition - (iBReward - iAReward) - (iARewardOrder - iBRewardOrder);
    }

    /// <summary>
    /// Plain ascending order by condition; the early breaks in RefreshNewMark and EH_btn_reward_all
    /// depend on it.
    /// </summary>
    public static int SortByOrderDescReward(stDropSet a, stDropSet b)
    {
        return a.iCondition - b.iCondition;
    }

    /// <summary>
    /// Fills the reuse grid with every drop set of the selected map, sorted by
    /// SortByOrderTopReward, and enables claim-all only when some reached set is unclaimed.
    /// </summary>
    public IEnumerator InitScrollReward(float fDelay, bool bForce = false)
    {
        yield return new WaitForSeconds(fDelay);
        if (m_CUI.GetUI("pvp_reward_grid") == null) yield break;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        string strMapType = sMapInfo.eType.ToString();
        if (sMapInfo.eType == stMapInfo.e_Type.time)
        {
            strMapType += sMapInfo.usMapNo.ToString();
        }

        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        List<stDropSet> lstDropSet = pItemControl.GetDungeonDropSet(strMapType);
        lstDropSet.Sort(SortByOrderTopReward);

        bool bCheckReward = false;
        // The grid's items are cleared before they are added again, so calling this after a claim
        // does not duplicate rows.
        m_CUI.UIReuseGridClearItem("pvp_reward_grid");

        for (int i=0; i< lstDropSet.Count; ++i)
        {
            stDropSet sDropSet = lstDropSet[i];

            m_CUI.UIReuseGridAddItem("pvp_reward_grid", new CReuseCellData(i, sDropSet));

            // Only the first five cells are registered as dynamic UI widgets; every further drop
            // set is added to the grid as data only.
            if(i < 5 && m_CUI.GetUI("element_pvp_reward(Clone)" + i) == null)
            {
                UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell("pvp_reward_grid", i);
                m_CUI.AddDynamicUI(pCell.transform, "pvp_reward_grid", i.ToString());
                pCell.SetIndex(i.ToString());
            }

            if( (sMapInfo.eType == stMapInfo.e_Type.challenge && sDropSet.iCondition <= pUserInfo.iTotalPointChallenge)
                || (sMapInfo.eType == stMapInfo.e_Type.illusion && sDropSet.iCondition <= pUserInfo.iTotalPointIllusion)
                || (sMapInfo.eType == stMapInfo.e_Type.boss && sDropSet.iCondition <= pUserInfo.iTotalPointBoss)
                || (sMapInfo.eType == stMapInfo.e_Type.pvp && sDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint))
            {
                if (pUserInfo.GetDungeonReward(sMapInfo.eType.ToString(), sDropSet.iIndex) == false)
                {
                    bCheckReward = true;
                }
            }
        }

        // 보상 버튼 활성화
        m_CUI.SetUIButtonEnabled("Btt_pvp_reward_all", bCheckReward);
        // Pushes the data to the cells after the claim-all button state is set.
        m_CUI.UIReuseGridUpdateAllCellData("pvp_reward_grid");
    }

    /// <summary>
    /// Claims one drop set, taking the stage index from the clicked object's OnClick data. If no
    /// data is set, the click is ignored.
    /// </summary>
    void EH_btn_reward_one(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        int iStageIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        // Suffix added to every widget name in this receive popup, which keeps its names apart
        // from those without the suffix.
        string strIndex = "_pvp";

        if (m_CUI.GetUI("popup_mail_receive_panel(Clone)" + strIndex) == null)
        {
            GameObject newObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel")) as GameObject;

            m_CUI.AddDynamicUI(newObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(newObject.name);
        }

        m_CUI.EditButtonLinkScript("Btt_close" + strIndex, m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_receive_item" + strIndex, m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_receive_item" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        GameObject goElement = ResourceSwitcher.Load("Prefabs/UI/receive_element") as GameObject;
        GameObject newObjectElement = null;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        // Every item of the stage is granted with its count, the claim is recorded under the pvp
        // key, and the file is saved once after both steps.
        Dictionary<int, int> dicReward = pItemControl.GetStageItem(iStageIndex);
        if(dicReward.Count > 0)
        {
            foreach (int iKey in dicReward.Keys)
            {
                pUserInfo.AddItem(iKey, dicReward[iKey]);
            }
        }

        pUserInfo.SaveDungeonReward(stMapInfo.e_Type.pvp.ToString(), iStageIndex);
        CSingleton<CFileControl>.Instance.SaveFile();

        // Rebuilds the reward list so the claimed row moves into the claimed band of the sort.
        StartCoroutine(InitScrollReward(0f, true));

        // Row counter; each row's widget names end in this index.
        int iCellCount = 0;

        foreach (int iKey in dicReward.Keys)
        {
            if (m_CUI.GetUI("receive_element(Clone)" + iCellCount) == null)
            {
                newObjectElement = GameObject.Instantiate(goElement) as GameObject;
                m_CUI.AddDynamicUI(newObjectElement.transform, "item_receive_grid" + strIndex, iCellCount.ToString());
            }

            CItem.e_Type eType = pItemControl.GetItemType(iKey);

            // The grade sprite is shown only for runes, and only the rune case below sets it.
            m_CUI.ActiveUI("receive_grade" + iCellCount, (eType == CItem.e_Type.rune));

            m_CUI.EditButtonLinkScript("Btt_receive_element" + iCellCount, m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction("Btt_receive_element" + iCellCount, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData("Btt_receive_element" + iCellCount, iKey, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript("Btt_receive_element" + iCellCount, m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction("Btt_receive_element" + iCellCount, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData("Btt_receive_element" + iCellCount, iKey, UIButtonMessage.Trigger.OnRelease);

            // Shows only the image whose digit equals the item type's byte value. Each case of the
            // switch writes its icon into the image with a fixed digit, so those digits must match
            // the type values. Names are built as text: type 2 in row 3 gives receive_image_23.
            for (byte iSibling = 0; iSibling < 6; ++iSibling)
            {
                m_CUI.ActiveUI("receive_image_" + iSibling + iCellCount, (iSibling == (byte)eType));
            }

            switch (eType)
            {
                case CItem.e_Type.rune:
                    stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(iKey);
                    
                    m_CUI.EditUISprite("receive_image_0" + iCellCount, sRuneInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sRuneInfo.iCodeName);
                    m_CUI.EditUISprite("receive_grade" + iCellCount, "rarity_" + (byte)sRuneInfo.eGrade);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));

                    break;
                case CItem.e_Type.material:
                    stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(iKey);

                    m_CUI.EditUISprite("receive_image_1" + iCellCount, sMaterialInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sMaterialInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade));

                    break;
                case CItem.e_Type.etc:
                    stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(iKey);

                    m_CUI.EditUISprite("receive_image_2" + iCellCount, sEtcInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sEtcInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));

                    break;
                case CItem.e_Type.part:
                    stPartInfo sPartInfo = pItemControl.GetPartInfo(iKey);

                    m_CUI.EditUISprite("receive_image_3" + iCellCount, sPartInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sPartInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));

                    break;
                case CItem.e_Type.relic:
                    stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(iKey);

                    m_CUI.EditUISprite("receive_image_4" + iCellCount, sRelicInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sRelicInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));

                    break;
                case CItem.e_Type.character:
                    stItemChaInfo sChaInfo = pItemControl.GetItemChaInfo(iKey);

                    m_CUI.EditUISprite("receive_image_5" + iCellCount, sChaInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sChaInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sChaInfo.btGrade));

                    break;
            }

            // Count label, prefixed with x and passed through InsertComma.
            m_CUI.EditUILabelText("receive_item_count" + iCellCount, m_CUI.SbString("x", m_CUI.InsertComma(dicReward[iKey].ToString())));
            ++iCellCount;

        }

        // The bounds correction and grid reposition run after all rows exist.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("item_receive_panel" + strIndex, 0f));
        m_CUI.SetUIGridRepositionNow("item_receive_grid" + strIndex, true);

        CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        // Re-runs Start on an existing CChildDungeonUI instance after the items change.
        if (CSingletonMono<CChildDungeonUI>.Instance != null)
        {
            CSingletonMono<CChildDungeonUI>.Instance.Start();
        }
        // Updates the badge after the claim.
        RefreshNewMark();
    }

    /// <summary>
    /// Claims every reached, unclaimed pvp drop set at once and shows the merged items in the same
    /// receive popup.
    /// </summary>
    void EH_btn_reward_all(object data)
    {
        string strIndex = "_pvp";
        if (m_CUI.GetUI("popup_mail_receive_panel(Clone)" + strIndex) == null)
        {
            GameObject newObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel")) as GameObject;

            m_CUI.AddDynamicUI(newObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(newObject.name);
        }

        m_CUI.EditButtonLinkScript("Btt_close" + strIndex, m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_receive_item" + strIndex, m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_receive_item" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        GameObject goElement = ResourceSwitcher.Load("Prefabs/UI/receive_element") as GameObject;
        GameObject newObjectElement = null;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CItemControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        List<stDropSet> lstDropSet = pMapControl.GetDungeonDropSet(stMapInfo.e_Type.pvp.ToString());
        // Sorting by condition in ascending order lets the loop break at the first set that is not
        // reached.
        lstDropSet.Sort(SortByOrderDescReward);

        Dictionary<int, int> dicReward = new Dictionary<int, int>();
        for (int iIndex = 0; iIndex < lstDropSet.Count; ++iIndex)
        {
            stDropSet sDropSet = lstDropSet[iIndex];

            if (sDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint)
            {
                if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.pvp.ToString(), sDropSet.iIndex) == false)
                {
                    // Each set is marked as claimed when it is collected, so a second call finds
                    // nothing left to claim.
                    pUserInfo.SaveDungeonReward(stMapInfo.e_Type.pvp.ToString(), sDropSet.iIndex);

                    Dictionary<int, int> dicStageReward = pItemControl.GetStageItem(sDropSet.iIndex);
                    foreach (int iKey in dicStageReward.Keys)
                    {
                        // Counts are merged by item id: item 5 x2 from one set and x3 from another
                        // becomes a single row for item 5 with count 5.
                        if (dicReward.ContainsKey(iKey)) dicReward[iKey] += dicStageReward[iKey];
                        else dicReward.Add(iKey, dicStageReward[iKey]);
                    }
                }
            }
            else // 조건이 완료되지 않았으면 다음 공략은 체크할 필요Xx
            {
                break;
            }
        }


        // 보상이 존재할 경우
        if (dicReward.Count > 0)
        {
            // Items are added only after all sets are merged. When nothing is claimable, no items
            // are added, but the file is still saved and the popup still opens.
            foreach (int iKey in dicReward.Keys) pUserInfo.AddItem(iKey, dicReward[iKey]);

        }

        CSingleton<CFileControl>.Instance.SaveFile();
        // Rebuilds the reward list so it reflects the new claims.
        StartCoroutine(InitScrollReward(0f, true));

        int iCellCount = 0;

        foreach (int iKey in dicReward.Keys)
        {
            if (m_CUI.GetUI("receive_element(Clone)" + iCellCount) == null)
            {
                newObjectElement = GameObject.Instantiate(goElement) as GameObject;
                m_CUI.AddDynamicUI(newObjectElement.transform, "item_receive_grid" + strIndex, iCellCount.ToString());
            }

            CItem.e_Type eType = pItemControl.GetItemType(iKey);

            m_CUI.ActiveUI("receive_grade" + iCellCount, (eType == CItem.e_Type.rune));

            m_CUI.EditButtonLinkScript("Btt_receive_element" + iCellCount, m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction("Btt_receive_element" + iCellCount, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData("Btt_receive_element" + iCellCount, iKey, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript("Btt_receive_element" + iCellCount, m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction("Btt_receive_element" + iCellCount, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData("Btt_receive_element" + iCellCount, iKey, UIButtonMessage.Trigger.OnRelease);

            for (byte iSibling = 0; iSibling < 6; ++iSibling)
            {
                m_CUI.ActiveUI("receive_image_" + iSibling + iCellCount, (iSibling == (byte)eType));
            }

            switch (eType)
            {
                case CItem.e_Type.rune:
                    stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(iKey);

                    m_CUI.EditUISprite("receive_image_0" + iCellCount, sRuneInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sRuneInfo.iCodeName);
                    m_CUI.EditUISprite("receive_grade" + iCellCount, "rarity_" + (byte)sRuneInfo.eGrade);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));

                    break;
                case CItem.e_Type.material:
                    stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(iKey);

                    m_CUI.EditUISprite("receive_image_1" + iCellCount, sMaterialInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sMaterialInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade));

                    break;
                case CItem.e_Type.etc:
                    stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(iKey);

                    m_CUI.EditUISprite("receive_image_2" + iCellCount, sEtcInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sEtcInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));

                    break;
                case CItem.e_Type.part:
                    stPartInfo sPartInfo = pItemControl.GetPartInfo(iKey);

                    m_CUI.EditUISprite("receive_image_3" + iCellCount, sPartInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sPartInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));

                    break;
                case CItem.e_Type.relic:
                    stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(iKey);

                    m_CUI.EditUISprite("receive_image_4" + iCellCount, sRelicInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sRelicInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));

                    break;
                case CItem.e_Type.character:
                    stItemChaInfo sChaInfo = pItemControl.GetItemChaInfo(iKey);

                    m_CUI.EditUISprite("receive_image_5" + iCellCount, sChaInfo.strIcon);
                    m_CUI.EditUILabelText("receive_item_name" + iCellCount, sChaInfo.iCodeName);
                    m_CUI.SetColor("receive_rarity" + iCellCount, pAdvanceControl.GetMasteryColor(sChaInfo.btGrade));

                    break;
            }

            m_CUI.EditUILabelText("receive_item_count" + iCellCount, m_CUI.SbString("x", m_CUI.InsertComma(dicReward[iKey].ToString())));
            ++iCellCount;

        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("item_receive_panel" + strIndex, 0f));
        m_CUI.SetUIGridRepositionNow("item_receive_grid" + strIndex, true);

        CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        if (CSingletonMono<CChildDungeonUI>.Instance != null)
        {
            CSingletonMono<CChildDungeonUI>.Instance.Start();
        }
        RefreshNewMark();
    }

	/// <summary>
	/// Starts a match against the clicked opponent. It stores the opponent's user sequence in
	/// pGameMode and the cell index in m_iSelectSlot, then checks energy.
	/// </summary>
	void EH_btn_play_pvp(object data)
	{
        // Buttons without data are ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = (long)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		m_iSelectSlot = (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
        int nEventValue = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (int)stMapInfo.e_Type.pvp));

        // The event bonus counts as extra energy: 0 remaining with a bonus of 1 still allows a
        // match. With both at 0, a centre message shows for 2 seconds and nothing else happens.
        if (pUserInfo.sPvpInfo.iRemineCount + nEventValue <= 0)
        {
            CSystemMessageControl pSystemMessage = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
            CLanguageControl pConvert = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            pSystemMessage.Add(E_SYS_MESSAGE.centerItem, 2f, pConvert.GetText(20001035));
            return;
        }

        // Selects the pvp map again before handing over to the ready screen.
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.pvp);
        stMapInfo sMapInfo = lstMapInfo[0];
        CSingleton<CClient>.Instance.pGameMode.iSelectMap = sMapInfo.iIndex;

        m_CUI.EH_btn_GoPvpReady();
	}

    /// <summary>
    /// Buys one extra fight. The price is 5 × (2 + charges bought so far): 10, then 15, then 20,
    /// and so on.
    /// </summary>
    void EH_btn_ChargePVP(object data)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iChargeRuby = 5 * (2 + pUserInfo.sPvpInfo.iChargeCount);

        // With too few rubies, the cash popup opens and nothing is changed.
        if (pUserInfo.iCash < iChargeRuby)
        {// 루비 부족
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // 루비 차감
        pUserInfo.iCash -= iChargeRuby;

        // 루비 사용 체크
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iChargeRuby);

        // The remaining count can go above five here; UpdateCoolTime then shows (FULL).
        pUserInfo.sPvpInfo.iRemineCount += 1;
        // The higher charge count raises the next price that SetPVPButtonMenu shows.
        pUserInfo.sPvpInfo.iChargeCount += 1;

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
        pSoundControl.Play("fx_Get_item");
        CSingleton<CFileControl>.Instance.SaveFile();

        UpdateCoolTime(true);
        SetPVPButtonMenu();

        // Sends an analytics event with the price paid.
        CSingleton<CClient>.Instance.TrackEvent("PVP", "Charge", iChargeRuby.ToString());
    }

    /// <summary>
    /// Pays for a new opponent list and rebuilds the grid at the same scroll position.
    /// </summary>
    void EH_btn_RefreshPVP(object data)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The integer division happens before ToRoundUp sees the value. For refresh counts 0, 1,
        // 2, 3 and 4 the quotient is 1, 1, 2, 2, 3, so with whole numbers kept as they are the
        // price is 0, 0, 1, 1, 2.
        int iRefreshRuby = (int)CDefine.ToRoundUp((pUserInfo.sPvpInfo.iRefreshCount + 2) / 2, 1) - 1;

        // Clamps the price so it is never negative.
        if (iRefreshRuby < 0) iRefreshRuby = 0;

        if (pUserInfo.iCash < iRefreshRuby)
        {// 루비 부족
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // 루비 차감
        pUserInfo.iCash -= iRefreshRuby;

        // 루비 사용 체크
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iRefreshRuby);

        pUserInfo.sPvpInfo.iCalcTeamPower = 0;
        pUserInfo.sPvpInfo.iCalcPoint = 0;
        pUserInfo.sPvpInfo.iRefreshCount += 1;
        SetPVPButtonMenu();

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
        pSoundControl.Play("fx_Get_item");
        CSingleton<CFileControl>.Instance.SaveFile();

        // Saved before InitScroll, so the rebuild restores this offset instead of jumping to the
        // stored slot.
        m_v3ScrollLastPos = m_CUI.GetUIScrollViewLastPos("select_pvp_cha_Panel");
        StartCoroutine(InitScroll(0f));

        CSingleton<CClient>.Instance.TrackEvent("PVP", "Refresh", iRefreshRuby.ToString());
    }

    /// <summary>
    /// Spends a flat 10 rubies to set the cooldown date key to 0, using the same shortage check as
    /// the other purchases.
    /// </summary>
    void EH_btn_CoolTimePVP(object data)
    {
        // 루비 차감
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iRedceRuby = 10;

        if (pUserInfo.iCash < iRedceRuby)
        {// 루비 부족
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // 루비 차감
        pUserInfo.iCash -= iRedceRuby;

        // 루비 사용 체크
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iRedceRuby);

        pUserInfo.sPvpInfo.lCoolTimeDateKey = 0;
        SetPVPButtonMenu();

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
        pSoundControl.Play("fx_Get_item");
        CSingleton<CFileControl>.Instance.SaveFile();

        CSingleton<CClient>.Instance.TrackEvent("PVP", "CoolTime", iRedceRuby.ToString());
    }

    /// <summary>
    /// Redraws the ruby-priced buttons and the totals from sPvpInfo; callers run it after any
    /// change to the charge, refresh or remaining counts.
    /// </summary>
    public void SetPVPButtonMenu()
    {
        m_CUI.ActiveUI("Btt_charge_pvp", true);

        m_CUI.ActiveUI("Btt_refresh_pvp", true);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // The cooldown button and the charge texts are always hidden by this method.
        m_CUI.ActiveUI("Btt_cooltime_pvp", false);

        m_CUI.ActiveUI("charge_txt", false);
        m_CUI.ActiveUI("charge_count", false);

		CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
		int nEventValue = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (int)stMapInfo.e_Type.pvp));

        // Same price formula as EH_btn_RefreshPVP; a price of 0 shows the free label instead of
        // the ruby background and count.
        int iRefreshRuby = (int)CDefine.ToRoundUp((pUserInfo.sPvpInfo.iRefreshCount + 2) / 2, 1) - 1;
        if (iRefreshRuby < 0) iRefreshRuby = 0;

        m_CUI.ActiveUI("label_refresh_pvp_free", iRefreshRuby == 0);
        m_CUI.ActiveUI("Background_refresh_ruby_pvp", iRefreshRuby != 0);
        m_CUI.ActiveUI("label_refresh_count_pvp", iRefreshRuby != 0);
        m_CUI.EditUILabelText("label_refresh_count_pvp", m_CUI.InsertComma(m_CUI.SbString(iRefreshRuby)));

        m_CUI.EditUILabelText("energy_count", m_CUI.SbString(nEventValue + pUserInfo.sPvpInfo.iRemineCount, "/", 5 + nEventValue));

		// Shows the next charge price, the same 5 × (2 + count) as EH_btn_ChargePVP.
		m_CUI.EditUILabelText("label_charge_count_pvp", m_CUI.InsertComma(m_CUI.SbString(5 * (2 + pUserInfo.sPvpInfo.iChargeCount))));

        m_CUI.EditUILabelText("fight_total_num_count", m_CUI.InsertComma(pUserInfo.sPvpInfo.iPoint.ToString()));
        // Team power is computed fresh from the pvp team each time.
        m_CUI.EditUILabelText("power_total_num", m_CUI.InsertComma(pUserInfo.GetTeam(e_TeamType.pvp).CalcTeamPower(pUserInfo).ToString()));
    }

    /// <summary>
    /// Opens the ranking popup with the player's rank, the reset date and remaining time, the
    /// player's name and points, and the first three team icons, then builds the ranker list.
    /// </summary>
    void EH_btn_rank_pvp()
    {
        string strIndex = "_rank";

        if (m_CUI.GetUI("demong_pvp_rank_set(Clone)" + strIndex) == null)
        {
            GameObject newObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_rank_set")) as GameObject;

            m_CUI.AddDynamicUI(newObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(newObject.name);
        }

        m_CUI.EditButtonLinkScript("Btt_close" + strIndex, m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        CLanguageControl pConvert = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        string strLevel = string.Empty;
        // Rank 0 means no rank and shows the none text. Ranks 1, 2 and 3 each get their own suffix
        // text, and every other rank uses the fourth.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iRank == 0)
        {
            strLevel = pConvert.GetText((int)e_Message.HTTP_WINNER_NONE);
        }
        else
        {
            int iUnit = (int)e_Message.TEXT_PVP_R1;
            switch (CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iRank)
            {
                case 1:
                    iUnit = (int)e_Message.TEXT_PVP_R1;
                    break;
                case 2:
                    iUnit = (int)e_Message.TEXT_PVP_R2;
                    break;
                case 3:
                    iUnit = (int)e_Message.TEXT_PVP_R3;
                    break;
                default:
                    iUnit = (int)e_Message.TEXT_PVP_R4;
                    break;
            }
            strLevel = m_CUI.SbString(m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iRank.ToString()) + pConvert.GetText(iUnit));
        }

        // Uses m_dtResetDate as left by the last UpdateCoolTime.
        TimeSpan sSpan = m_dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();

        m_CUI.EditUILabelText("txt_title_pvp_rank" + strIndex, (int)e_Message.TEXT_PVP_D9);
        // Shows the reset date as yyyy-MM-dd, then the remaining time in hours (with days folded
        // in) and minutes.
        m_CUI.EditUILabelText("txt_pvp_rank_limit_count" + strIndex, m_CUI.SbString(m_dtResetDate.ToString("yyyy-MM-dd"), " (", pConvert.GetText((int)e_Message.TEXT_PVP_ONEMORE), " ", sSpan.Days * 24 + sSpan.Hours, pConvert.GetText((int)e_Message.USER_TIME_HOUR), " ", sSpan.Minutes, pConvert.GetText((int)e_Message.USER_TIME_MINUTE) + ")"));
        m_CUI.EditUILabelText("rank_pvp_player" + strIndex, strLevel);
        m_CUI.EditUILabelText("name_pvp_player" + strIndex, CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        m_CUI.EditUILabelText("point_pvp_player" + strIndex, m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iPoint.ToString()));

        // 나의 팀 정보 가져오기
        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp);
        // Reads team slots 0 to 2 by key from dicTeamCharacter, so the team needs entries for
        // those three slots.
        for (byte iSlot = 0; iSlot < 3; ++iSlot)
        {
            stCharacterInfo pInfo = pCharacterControl.GetCharacterInfo(pTeamInfo.dicTeamCharacter[iSlot].iCharacterIndex);
            m_CUI.EditUISprite("slot" + (iSlot + 1) + "_pvp_player" + strIndex, pInfo.strIMapcon);
        }

        StartCoroutine(InitScrollRank(0f));
    }

    /// <summary>
    /// Builds the ranker list from PvpRankManager.lstPvpRank in its current order. Widget names are
    /// 1-based, so list entry 0 fills the widgets ending in 1.
    /// </summary>
    public IEnumerator InitScrollRank(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        CUnitControl pUnitControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL) as CUnitControl;

        string strIndex = "_rank";
        List<cPvpRank> lstPvpRank = CSingletonMono<PvpRankManager>.newInstance.lstPvpRank;
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        bool bDataLoad = true;

		// Exits if the rank popup's grid is not present.
		if (m_CUI.GetUI("select_pvp_rank_grid" + strIndex) == null) yield break;

		// With an empty list, the no_ranker widget is left as it is and no elements are built.
		if (lstPvpRank.Count > 0)
		{
			m_CUI.ActiveUI("no_ranker" + strIndex, false);

			GameObject templete = ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_rank_element") as GameObject;
			GameObject newObject = null;

			for (int iIndex = 1; iIndex <= lstPvpRank.Count; iIndex++)
			{
				// Rank elements are created once per index and reused by later calls.
				if (m_CUI.GetUI("demong_pvp_rank_element(Clone)" + iIndex) == null)
				{
					newObject = GameObject.Instantiate(templete) as GameObject;
					m_CUI.AddDynamicUI(newObject.transform, "select_pvp_rank_grid" + strIndex, iIndex.ToString());
				}

				m_CUI.EditUILabelText("point_pvp_ranker" + iIndex, m_CUI.InsertComma(lstPvpRank[iIndex - 1].iPoint.ToString()));
				m_CUI.EditUILabelText("name_pvp_ranker" + iIndex, lstPvpRank[iIndex - 1].strName);

				int iUnit = (int)e_Message.TEXT_PVP_R1;
				switch (iIndex)
				{
					case 1:
						iUnit = (int)e_Message.TEXT_PVP_R1;
						break;
					case 2:
						iUnit = (int)e_Message.TEXT_PVP_R2;
						break;
					case 3:
						iUnit = (int)e_Message.TEXT_PVP_R3;
						break;
					default:
						iUnit = (int)e_Message.TEXT_PVP_R4;
						break;
				}

				// The rank text comes from the list position, not from a rank field of the entry.
				m_CUI.EditUILabelText("rank_pvp_ranker" + iIndex, m_CUI.SbString(m_CUI.InsertComma(iIndex.ToString()), pLangControl.GetText(iUnit)));
			}

			m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_pvp_rank_Panel" + strIndex, 0f));
			m_CUI.SetUIGridRepositionNow("select_pvp_rank_grid" + strIndex, true);
		}

        if (bDataLoad == false && m_bDataLoad == false)
        {
            m_bDataLoad = true;

            StartCoroutine(m_CUI.DelayEH_btn_popup_empty());
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
        }
    }

    /// <summary>
    /// On a screen tap, casts a ray from the UI camera and finds the first preview unit whose
    /// object name is contained in the hit transform's name, keeping the hit flag and that unit's
    /// character index in locals.
    /// </summary>
    void EventTouchScreen()
    {
        bool bClickUnit = false;
        int iCharacterIndex = 0;

        if (CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen))
        {
            Vector3 v3Position = CSingleton<CInput>.Instance.GetTouchMovePosition(CInput.e_Touch.screen);
            RaycastHit hit;

            // The Raycast return value is not checked. On a miss, hit keeps its default value with
            // a null transform, which the next test handles.
            Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(v3Position), out hit);
            if (hit.transform != null)
            {
                for (int i = 0; i < m_lstUnit.Count; ++i)
                {
                    // Uses Contains rather than equality, so a hit name that includes the unit's
                    // object name also matches.
                    if (hit.transform.name.Contains(m_lstUnit[i].pVisual.pGameObject.name))
                    {
                        bClickUnit = true;
                        iCharacterIndex = m_lstUnit[i].iCharacterIndex;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the chosen cell in sPvpInfo.iSelectSlot so the next InitScroll opens at that
    /// opponent. This method does not save the file.
    /// </summary>
    public void RequestPvpStart()
	{
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        pUserInfo.sPvpInfo.iSelectSlot = m_iSelectSlot;
    }
}
