/*
 * Shows the challenge-dungeon round list as a popup and converts an earlier day's progress into
 * today's rewards. Odd rounds open the play-ready step and even rounds grant their rewards. Start
 * builds or reuses the popup, checks the saved day keys to decide whether a carry-over reward is
 * due, and starts InitScroll, which lays out one grid cell per round and places the character
 * marker. When a carry-over is due, Update scrolls the list frame by frame once InitScroll has
 * finished, then calls RewardAll, which grants and lists the items and runs InitScroll again.
 * Claiming an even round goes through EH_btn_RewardChallenge, and the two CheckChallengeAutoPlay
 * coroutines press the next round's button when auto-fire mode is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildChallengeListUI : CChildUI
{
    /// <summary>
    /// Set by the first run of CheckChallengeAutoPlay and never cleared in this class, so the
    /// automatic press after the list opens happens at most once per component instance.
    /// </summary>
    private bool m_bCheckChallengeAutoPlay;
    /// <summary>
    /// Same one-shot guard for CheckChallengeAutoPlay2, which runs after a reward round is claimed.
    /// Because the flag is separate, that path can still fire after the first check has already
    /// run.
    /// </summary>
    private bool m_bCheckChallengeAutoPlay2;

    /// <summary>
    /// Set at the end of EH_btn_RewardChallenge. InitScroll reads it and clears it, then draws the
    /// character marker on the claimed cell and slides it forward into the next round.
    /// </summary>
    private bool m_bRewardBox;
    /// <summary>
    /// True when Start finds a carry-over reward from an earlier day. While it is set, InitScroll
    /// skips marker placement and auto-play, and Update drives the scroll animation; Update clears
    /// it when the animation reaches its target.
    /// </summary>
    private bool m_bYesterDayReward;
    /// <summary>
    /// Set only at the end of InitScroll. Update waits on it so that the grid cells and their
    /// widths exist before the animation reads them.
    /// </summary>
    private bool m_bInitScroll;
    /// <summary>
    /// Once the carry-over animation ends this stays true, and Update does nothing more for the
    /// life of the component.
    /// </summary>
    private bool m_bScrollEnd;

    /// <summary>
    /// Time.time at the first animated frame. Zero means the animation has not started yet, which
    /// is how Update knows to run its one-time setup.
    /// </summary>
    private float m_bScrollStartTime = 0f;
    /// <summary>
    /// Animation length in seconds, at 0.05 per carried-over round.
    /// </summary>
    private float m_fScrollTotalTime = 0f;
    /// <summary>
    /// Scroll view position captured when the animation starts. Each frame's position is computed
    /// from it, not from the previous frame.
    /// </summary>
    private Vector3 m_v3ScrollStartPos = Vector3.zero;

    /// <summary>
    /// Scratch map from item index to summed count, cleared and refilled by both reward paths.
    /// Repeated entries of one item therefore show as a single slot.
    /// </summary>
    private Dictionary<int, int> m_dicItem = new Dictionary<int, int>();
    /// <summary>
    /// Character items from the latest reward, each with a flag for whether the user already owned
    /// it. The list is passed to the tutorial control's new-character coroutine.
    /// </summary>
    private List<stNewCharacter> m_lstNewCharacter = new List<stNewCharacter>();

    /// <summary>
    /// Looks up a manager through the game-play singleton and returns null, instead of throwing,
    /// when no CGamePlay instance exists.
    /// </summary>
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        return CSingletonMono<CGamePlay>.Instance != null ? CSingletonMono<CGamePlay>.Instance.Manager(eManagerID) : null;
    }

    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    /// <summary>
    /// The order of steps matters. The popup and its close button are set up first, then the
    /// carry-over check runs because it sets m_bYesterDayReward, and InitScroll starts last so that
    /// it sees that flag.
    /// </summary>
    void Start()
    {

        // A popup left from an earlier open is reused and only re-tagged with this child ID, so
        // the prefab is instantiated at most once while it exists.
        if (m_CUI.GetUI("demong_dungeon_challenge_set(Clone)") == null)
        {
            
            GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_challenge_set"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(go.name, EChildID.challengeList);
        }
        else
        {
            m_CUI.SetPopupChildID("demong_dungeon_challenge_set(Clone)", EChildID.challengeList);
        }
        
        // The close button calls RemovePopupUI on the shared UI object, not on this component.
        m_CUI.EditButtonLinkScript("Btt_close_dungeon_challenge_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_dungeon_challenge_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;       
        
        cDungeonSaveInfo saveDungeon = pUserInfo.pDungeonChallengeInfo;

        DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        // Read as a number, a yyyyMMddHHmmss key orders chronologically, so plain numeric
        // comparisons between keys work.
        long iTimeKey = long.Parse(dt.ToString("yyyyMMddHHmmss"));
        
        // Multiplying by 1e-6 and truncating drops the six HHmmss digits and leaves the yyyyMMdd
        // day. The test passes only when the saved day is before the server's current day and some
        // rounds were recorded then; a key saved earlier today does not pass.
        if ((long)(saveDungeon.lYesterDateKey * 1e-6) < (long)(iTimeKey * 1e-6) && saveDungeon.iYesterRound != 0){
            // Two rounds are granted for every three finished. For example, 7 yesterday rounds
            // give 7 / 3 = 2, times 2 = 4, while 1 or 2 rounds give 0 and the auto panel is
            // hidden.
            int giveReward = (saveDungeon.iYesterRound / 3) * 2;
            
            if(giveReward > 0) {
                m_bYesterDayReward = true;
                m_CUI.ActiveUI("challenge_auto_set", true);

                CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                string strTextKey = pLangControl.GetText(20000999);
                
                // Each '#' and the character after it are replaced by giveReward / 2, the number
                // of round pairs; with giveReward 4 the placeholder becomes "2". The inserted
                // digits contain no '#', so the scan does not match them again.
                for (int i = 0; i < strTextKey.Length; i++){
                    if(strTextKey[i] == '#') {
                            strTextKey = strTextKey.Remove(i, 2);
                        strTextKey = strTextKey.Insert(i, (giveReward / 2).ToString());
                    }
                }

                m_CUI.EditUILabelText("txt_dungeon_challenge_auto", strTextKey);
                // Re-running CChildDungeonUI.Start is how this class makes that screen rebuild,
                // and the same call follows each reward grant below.
                if(CSingletonMono<CChildDungeonUI>.Instance != null) CSingletonMono<CChildDungeonUI>.Instance.Start();
            }
            else
                m_CUI.ActiveUI("challenge_auto_set", false);
        }
        else{
            m_CUI.ActiveUI("challenge_auto_set", false);
        }

        
        // Even with a zero delay the layout runs on a later frame, because the coroutine yields
        // before doing any work.
        StartCoroutine(InitScroll(0f));
    }

    /// <summary>
    /// Returns false in every case; this child adds no escape handling of its own.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    /// <summary>
    /// Runs only the carry-over animation. Nothing happens until Start has set m_bYesterDayReward
    /// and InitScroll has set m_bInitScroll, and nothing happens after m_bScrollEnd is set.
    /// </summary>
    void Update()
    {
        if (m_bScrollEnd)
            return;

        if (m_bYesterDayReward && m_bInitScroll)
        {
            // Uses the same formula as Start and re-reads it each frame. RewardAll zeroes
            // iYesterRound only after m_bScrollEnd is set, so the value stays fixed for the whole
            // animation.
            int iOpenRound = CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonChallengeInfo.iYesterRound / 3 * 2;

            // On the first animated frame, fixes the duration, start time and start position and
            // plays the progress sound once.
            if (m_bScrollStartTime == 0)
            {
                // For 4 rounds the scroll lasts 4 * 0.05 = 0.2 seconds.
                m_fScrollTotalTime = iOpenRound * 0.05f;
                m_bScrollStartTime = Time.time;
                m_v3ScrollStartPos = m_CUI.GetUIScrollViewLastPos("select_dungeon_challenge_Panel");
                
                CSoundControl m_pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                m_pSoundControl.Play("fx_UI_progress");
            }

            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            // The cell width is truncated to a whole number before use.
            float fRoundGird = (int)m_CUI.GetUIGridCellWidth("select_dungeon_challenge_grid");
            // The target x is -(iOpenRound - 1) cells, which leaves the reached round one cell
            // from the left edge. With cell width 200 and 4 rounds: -(5 * 200 - 400) = -600. Here
            // iOpenRound is at least 2, so the target is negative.
            float fTargetPosX = -((iOpenRound + 1) * fRoundGird - (fRoundGird * 2));

			// The speed is target / duration, not (target - start) / duration, so the list moves a
			// distance equal to the target whatever its starting x. Starting at 0 with target -600
			// over 0.2 s, x is -300 after 0.1 s.
			float fCurX = m_v3ScrollStartPos.x + (fTargetPosX / m_fScrollTotalTime) * (Time.time - m_bScrollStartTime);
			Vector3 v3CurPos = m_CUI.GetUIScrollViewLastPos("select_dungeon_challenge_Panel");
			v3CurPos.x = fCurX;

            m_CUI.ActiveUI("demong_character", true);
			
			// The list moves left, so the end is detected when x passes below the target. A
			// per-frame step would rarely land exactly on it.
			if (v3CurPos.x < fTargetPosX)
			{
				m_bScrollEnd = true;
				m_bYesterDayReward = false;
				// The final position is one cell further left than the target (-800 in the
				// example), and the forced bounds restriction then runs on it.
				v3CurPos.x = fTargetPosX - fRoundGird;
				m_CUI.SetUIScrollViewLastPos("select_dungeon_challenge_Panel", v3CurPos);
				m_CUI.StartCoroutine(
					m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_challenge_Panel", 0f));

                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.y += 50;
                // The marker is parented to cell iOpenRound + 1, which becomes the next round to
                // play once RewardAll sets iTodayRound to iOpenRound.
                m_CUI.GetUI("demong_character").transform.parent =
                    m_CUI.GetUI(m_CUI.SbString("element_dungeon_challenge(Clone)", iOpenRound + 1)).transform;
                m_CUI.SetLocalPosition("demong_character", CDefine.v3Temp);

                m_CUI.ActiveUI("challenge_auto_set", false);
                // Grants the carry-over and reruns InitScroll. m_bYesterDayReward was cleared just
                // above, so that rerun takes the normal placement and auto-play branch.
                RewardAll();
			}
			else
			{
				m_CUI.SetUIScrollViewLastPos("select_dungeon_challenge_Panel", v3CurPos);
			}
        }
    }

    /// <summary>
    /// Builds or refreshes the round grid from the first challenge map entry, marks the next
    /// playable round, and positions the character marker and scroll view. It runs from Start and
    /// again after each reward grant, so each step must also work on cells that already exist.
    /// </summary>
    public IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // Quits when the list grid is not in the UI. m_bInitScroll then stays false, so Update
        // never animates.
        if (m_CUI.GetUI("select_dungeon_challenge_grid") == null)
            yield break;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CLanguageControl pLangControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CMapControl pMapControl = (CMapControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_dungeon_challenge");
        GameObject newColume = null;

        List<stMapInfo> lstMapInfo =
            pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.challenge);

        // Only the first map returned for the dungeon category and challenge type is used, and its
        // usRound sets how many cells are built.
        stMapInfo sMapInfo = lstMapInfo[0];

        // Rounds are numbered from 1. Each cell is registered with its round number as a suffix,
        // which the SbString lookups here and in the other methods rely on.
        for (int i = 1; i <= sMapInfo.usRound; i++)
        {
            int iTemp = i;
            // Cells that already exist are reused, so a rerun only updates their state.
            if (m_CUI.GetUI(m_CUI.SbString("element_dungeon_challenge(Clone)", iTemp)) == null)
            {
                // create new colume
                newColume = GameObject.Instantiate(go) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, "select_dungeon_challenge_grid", iTemp.ToString());
            }
            // Odd rounds show the battle button and even rounds the reward button, so round 1 is a
            // battle and round 2 a reward.
            m_CUI.ActiveUI(m_CUI.SbString("Btt_dungeon_challenge", iTemp), i % 2 == 1);
            m_CUI.ActiveUI(m_CUI.SbString("Btt_dungeon_challenge_reward", iTemp), i % 2 == 0);

            // True only for iTodayRound + 1, the next unplayed round. With iTodayRound 3, only
            // round 4's highlight and button are enabled, and the buttons of all other rounds are
            // disabled.
            bool bClearRound = pUserInfo.pDungeonChallengeInfo.iTodayRound + 1 == iTemp;
            m_CUI.ActiveUI(m_CUI.SbString("select_challenge", iTemp), bClearRound);

            if (i % 2 == 1)
            {
                // append battle button
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dungeon_challenge", iTemp), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dungeon_challenge", iTemp), "EH_btn_PopPlayReady", UIButtonMessage.Trigger.OnClick);
                // The round number is stored on the button so that the handler can read it back by
                // the button's name.
                m_CUI.SetUIData(m_CUI.SbString("Btt_dungeon_challenge", iTemp), iTemp, UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_dungeon_challenge", iTemp), bClearRound, false);
                // i / 2 is integer division, so rounds 1, 3 and 5 pass 0, 1 and 2 to ToRoundUp
                // before one is added.
                m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_challenge", iTemp), m_CUI.SbString(pLangControl.GetText(20000501), " ",
                    (CDefine.ToRoundUp(i / 2, 1) + 1)));
            }
            else
            {
                // append boss reward button
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dungeon_challenge_reward", iTemp), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dungeon_challenge_reward", iTemp), "EH_btn_RewardChallenge", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString("Btt_dungeon_challenge_reward", iTemp), iTemp, UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_dungeon_challenge_reward", iTemp), bClearRound, false);
                m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_challenge", iTemp), pLangControl.GetText(20000503));
            }

            // The final cell hides both connector lines, since no round follows it.
            if(i == sMapInfo.usRound)
            {
                m_CUI.ActiveUI(m_CUI.SbString("Line_challenge01", iTemp), false);
                m_CUI.ActiveUI(m_CUI.SbString("Line_challenge02", iTemp), false);
            }
        }

        m_CUI.ActiveUI("demong_character", true);

        // set character sprite
        cTeamInfo pTeamInfo = pUserInfo.GetTeam(e_TeamType.challenge);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        // The marker shows the leader of the challenge team.
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pTeamInfo.GetLeaderCharacter());
        m_CUI.EditUISprite("character_sprite", sCharacterInfo.strIMapcon);

        // During a carry-over, Update places the marker and scrolls the list itself, so this
        // branch runs only when there is no carry-over.
        if (!m_bYesterDayReward)
        {
            // set character animation and position
            CDefine.v3Temp = Vector3.zero;
            CDefine.v3Temp.y += 50;
            
            // Clamped to 100, so with iTodayRound 100 the marker stays on cell 100 instead of
            // looking up cell 101.
            int iOpenRound = pUserInfo.pDungeonChallengeInfo.iTodayRound + 1;
            if (iOpenRound > 100)
                iOpenRound = 100;
            
            m_CUI.GetUI("demong_character").transform.parent = m_CUI.GetUI(m_CUI.SbString("element_dungeon_challenge(Clone)", iOpenRound)).transform;
            m_CUI.SetLocalPosition("demong_character", CDefine.v3Temp);
            m_CUI.DeleteMovingUI("demong_character");
            
            // Because && binds tighter than ||, this reads: not yet at round 100, and either back
            // in the game-play scene with the remembered-win flag set, or right after a reward
            // claim. In both cases the marker starts on the cleared cell and slides one cell right
            // into the next.
            if (pUserInfo.pDungeonChallengeInfo.iTodayRound != 100 &&
                m_CUI.strThisScene == CDefine.strSceneGamePlay && CSingleton<CClient>.Instance.pGameMode.bChallengeRememberWin
                || 
                pUserInfo.pDungeonChallengeInfo.iTodayRound != 100 && m_bRewardBox)
            {
                // Both triggers are cleared, so the slide plays once per win or claim.
                CSingleton<CClient>.Instance.pGameMode.bChallengeRememberWin = false;
                m_bRewardBox = false;
                
                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.y += 50;
                	
                m_CUI.GetUI("demong_character").transform.parent = m_CUI.GetUI(m_CUI.SbString("element_dungeon_challenge(Clone)", pUserInfo.pDungeonChallengeInfo.iTodayRound)).transform;
                m_CUI.SetLocalPosition("demong_character", CDefine.v3Temp);
                
                // Moves the marker right by one grid cell width over one second.
                m_CUI.AddMovingUI("demong_character", 0f, 1f, CUI.E_MOVING_UI_POSITION.E_MID_RIGHT, m_CUI.GetUIGridCellWidth("select_dungeon_challenge_grid"));
            }
            
            m_CUI.SetUIGridRepositionNow("select_dungeon_challenge_grid", true);
            int iRoundGird = (int)m_CUI.GetUIGridCellWidth("select_dungeon_challenge_grid");

            Vector3 v3CurPos = m_CUI.GetUIScrollViewLastPos("select_dungeon_challenge_Panel");
            // Same placement formula as in Update. With cell width 200 and iTodayRound 3, x = -(4
            // * 200 - 400) = -400, which keeps the next round one cell from the left.
            v3CurPos.x = -((pUserInfo.pDungeonChallengeInfo.iTodayRound + 1) * iRoundGird - (iRoundGird * 2f));
            m_CUI.SetUIScrollViewLastPos("select_dungeon_challenge_Panel", v3CurPos);
            m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_challenge_Panel", 0f));
        }
        else
        {
            m_CUI.SetUIGridRepositionNow("select_dungeon_challenge_grid", true);
            m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_challenge_Panel");
        }
        
        // Opens the gate for Update's carry-over animation.
        m_bInitScroll = true;
        
        // While a carry-over is pending, auto-play waits; the rerun of this coroutine from
        // RewardAll starts it instead.
        if (!m_bYesterDayReward)
            StartCoroutine(CheckChallengeAutoPlay(1f));
    }

    /// <summary>
    /// After the delay, and only if auto-fire mode is on, presses the next round's button once per
    /// component. The round's parity decides whether the battle or the reward handler runs, and
    /// nothing happens when that button is not in the UI.
    /// </summary>
    private IEnumerator CheckChallengeAutoPlay(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_bCheckChallengeAutoPlay == true)
            yield break;

        m_bCheckChallengeAutoPlay = true;

        if (CSingleton<CClient>.Instance.pGameMode.bAutoFire)
        {
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            int iCurRound = pUserInfo.pDungeonChallengeInfo.iTodayRound + 1;
            // The parity matches InitScroll's layout: odd rounds hold Btt_dungeon_challenge and
            // even rounds hold Btt_dungeon_challenge_reward.
            if (iCurRound % 2 == 1)
            {
                if (m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge", iCurRound)) != null)
                    EH_btn_PopPlayReady(m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge", iCurRound)).gameObject);
            }
            else
            {
                if (m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge_reward", iCurRound)) != null)
                    EH_btn_RewardChallenge(m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge_reward", iCurRound)).gameObject);
            }
        }
    }

    /// <summary>
    /// Variant used after a reward claim. It first closes the reward popup, then presses the next
    /// round's button in the same way as CheckChallengeAutoPlay.
    /// </summary>
    private IEnumerator CheckChallengeAutoPlay2(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_bCheckChallengeAutoPlay2 == true)
            yield break;

        m_bCheckChallengeAutoPlay2 = true;

        if (CSingleton<CClient>.Instance.pGameMode.bAutoFire)
        {
            // Closes the popup that EH_btn_RewardChallenge opened before moving on.
            m_CUI.RemovePopupUI("demong_dungeon_challenge_reward_set(Clone)", true);

            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            int iCurRound = pUserInfo.pDungeonChallengeInfo.iTodayRound + 1;
            if (iCurRound % 2 == 1)
            {
                if (m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge", iCurRound)) != null)
                    EH_btn_PopPlayReady(m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge", iCurRound)).gameObject);
            }
            else
            {
                if (m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge_reward", iCurRound)) != null)
                    EH_btn_RewardChallenge(m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_challenge_reward", iCurRound)).gameObject);
            }
        }
    }

    /// <summary>
    /// Button handler for odd rounds. data is the pressed button's GameObject, and its name is the
    /// key for the round that InitScroll stored; if no data is stored, the call ends without
    /// changes.
    /// </summary>
    private void EH_btn_PopPlayReady(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        int iRound = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CMapControl pMapControl = (CMapControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        List<stMapInfo> lstMapInfo =
            pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.challenge);

        // Records the first challenge map and the chosen round in game mode before handing off to
        // the shared UI's ready step.
        CSingleton<CClient>.Instance.pGameMode.iSelectMap =  lstMapInfo[0].iIndex;
        CSingleton<CClient>.Instance.pGameMode.iSelectRound = iRound;
        
        m_CUI.EH_btn_GoChallengeReady();
    }

    /// <summary>
    /// Claims the reward of an even round. It marks the round cleared, grants the round's stage
    /// items plus a possible bonus character draw, saves, fills the reward popup and refreshes the
    /// list.
    /// </summary>
    private void EH_btn_RewardChallenge(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iRound = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // An existing reward popup is reused. The OK button is rewired each time and only closes
        // the popup.
        if (m_CUI.GetUI("demong_dungeon_challenge_reward_set(Clone)") == null)
        {
            GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_challenge_reward_set"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(go.name, EChildID.none);
        }
        m_CUI.EditButtonLinkScript("Btt_popup_challenge_reward_ok", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_popup_challenge_reward_ok", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        GameObject go2 = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_reward_item_slot");
        GameObject newColume = null;

        // Returns before any progress or items change when the reward grid is missing, though the
        // popup may already have been created above.
        if (m_CUI.GetUI("dungeon_challenge_reward_item_grid") == null)
            return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Marks this round cleared, which makes iRound + 1 the next playable round.
        pUserInfo.pDungeonChallengeInfo.iTodayRound = iRound;

        CCharacterControl pCharacterControl =
            (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl pAdvanceControl =
            (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CItemControl pItemControl =
            (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CShopControl pShopControl =
            (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        cShopSaveInfo saveShop = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        

        List<cGachaRewardItem> lstItem = new List<cGachaRewardItem>();
        // Reward ids are 5000000 plus the round, so round 4 reads stage item 5000004. Each entry
        // becomes its own list item so that it can be converted individually below.
        Dictionary<int, int> dicItem2 = pItemControl.GetStageItem(5000000 + iRound);
        foreach (int key in dicItem2.Keys)
        {
            lstItem.Add(new cGachaRewardItem(key, dicItem2[key]));
        }

        DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        long iTimeKey = long.Parse(dt.ToString("yyyyMMddHHmmss"));
        
        // At most one count is added per claim, and only while the last draw's day is before
        // today. After a draw, lGachaCharacterDateKey holds today's key, so counting stops until a
        // later day.
        if ((long)(saveShop.lGachaCharacterDateKey * 1e-6) < (long)(iTimeKey * 1e-6))
        {
            saveShop.iGachaCharacterCount++;

            int iCurCharGachaLimit = 1000;

            // The limit comes from CDefine.iGachaCharacterLimit, indexed by how many draws have
            // already been given; past the end of that table it stays 1000.
            if (saveShop.iGachaCharacterRewardCount < CDefine.iGachaCharacterLimit.Length)
                iCurCharGachaLimit = CDefine.iGachaCharacterLimit[saveShop.iGachaCharacterRewardCount];

            // With a limit of 3, the third counted claim triggers the draw, resets the counter to
            // 0 and moves on to the next limit.
            if (iCurCharGachaLimit <= saveShop.iGachaCharacterCount)
            {
                saveShop.lGachaCharacterDateKey = iTimeKey;
                saveShop.iGachaCharacterCount = 0;
                saveShop.iGachaCharacterRewardCount++;

                int iFreeRandom = saveShop.GetRandom(2);
                stGachaItem freeCharItem = pShopControl.GetGachaItem(11, iFreeRandom);
                // The draw replaces the first stage reward entry rather than adding to it.
                lstItem[0].ModifyItem(freeCharItem.iItemIndex, freeCharItem.iItemCount);
            }
        }

        m_dicItem.Clear();
        m_lstNewCharacter.Clear();

        for (int i = 0; i < lstItem.Count; i++)
        {
            CItem.e_Type eItemType = pItemControl.GetItemType(lstItem[i].iItemIndex);

            // A character the user already owns is turned into parts of that character, with the
            // count set to the minimum count of its base rank. The new-character list records
            // ownership either way.
            if (eItemType == CItem.e_Type.character)
            {
                stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo(lstItem[i].iItemIndex);
                bool bHasCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(sItemChaInfo.iCharacterIndex) != null;
                if (bHasCharacter)
                {
                    stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(sItemChaInfo.iCharacterIndex);
                    stRank sRankInfo = pAdvanceControl.GetRankInfo(sCharacterInfo.btMinimunRank);
                    lstItem[i].ModifyItem(sItemChaInfo.iCharacterPart, sRankInfo.iMinimumCount);
                }

                m_lstNewCharacter.Add(new stNewCharacter(sItemChaInfo.iCharacterIndex, bHasCharacter));
            }
            
            // Summing by item index after the conversion merges duplicates: two entries of one
            // item with counts 5 and 3 become one entry of 8.
            if (m_dicItem.ContainsKey(lstItem[i].iItemIndex))
                m_dicItem[lstItem[i].iItemIndex] += lstItem[i].iItemCount;
            else
                m_dicItem.Add(lstItem[i].iItemIndex, lstItem[i].iItemCount);
        }

        foreach (int key in m_dicItem.Keys)
        {
            // Items are added to the user before the save below, so the save includes them.
            pUserInfo.AddItem(key, m_dicItem[key]);
        }

        // sound
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSingleton<CFileControl>.Instance.SaveFile();
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // One slot per distinct item, named by the item index.
        foreach (int key in m_dicItem.Keys)
        {
            if (m_CUI.GetUI(m_CUI.SbString("demong_reward_item_slot(Clone)", key)) == null)
            {
                // create new colume
                newColume = GameObject.Instantiate(go2) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, "dungeon_challenge_reward_item_grid", key.ToString());
            }

            CItem.e_Type eItemType = pItemControl.GetItemType(key);
            // The grade badge shows only for runes. Each type's holder is visible only for its own
            // type, so a group item starts with every holder hidden.
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_grade", key), eItemType == CItem.e_Type.rune);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", key), eItemType == CItem.e_Type.rune);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", key), eItemType == CItem.e_Type.material);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", key), eItemType == CItem.e_Type.etc);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", key), eItemType == CItem.e_Type.part);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", key), eItemType == CItem.e_Type.relic);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", key), eItemType == CItem.e_Type.character);

            m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_item_slot", key), m_CUI.SbString("x ", m_CUI.InsertComma(m_dicItem[key].ToString())));

            // Press and release are wired to the shared UI's item-detail handlers, and each
            // carries the item index as its data.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", key), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", key), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", key), key, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", key), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", key), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", key), key, UIButtonMessage.Trigger.OnRelease);

            switch (eItemType)
            {
                case CItem.e_Type.rune:
                    {
                        stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", key), sRuneInfo.strIcon);
                        // The rarity colour comes from the grade through the mastery colour
                        // lookup.
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_grade", key), m_CUI.SbString("rarity_", (byte)sRuneInfo.eGrade));
                    }
                    break;
                case CItem.e_Type.material:
                    {
                        stMaterialInfo sMatInfo = pItemControl.GetMaterialInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", key), sMatInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor(sMatInfo.btGrade));
                    }
                    break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", key), sEtcInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));
                    }
                    break;
                case CItem.e_Type.part:
                    {
                        stPartInfo sPartInfo = pItemControl.GetPartInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", key), sPartInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));
                    }
                    break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", key), sRelicInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));
                    }
                    break;
                case CItem.e_Type.character:
                    {
                        stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", key), sItemChaInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor(sItemChaInfo.btGrade));
                    }
                    break;
                // A group item has no holder of its own. Each sprite holder's atlas is checked in
                // a fixed order, and the first one that contains the icon is shown and given the
                // icon; if none contains it, no icon appears.
                case CItem.e_Type.group:
                    {
                        stGroupInfo sGroupInfo = pItemControl.GetGroupInfo(key);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", key), pAdvanceControl.GetMasteryColor(sGroupInfo.btGrade));

                        if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_rune", key), sGroupInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", key), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", key), sGroupInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_material", key), sGroupInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", key), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", key), sGroupInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_etc", key), sGroupInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", key), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", key), sGroupInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_part", key), sGroupInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", key), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", key), sGroupInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_relic", key), sGroupInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", key), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", key), sGroupInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_char", key), sGroupInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", key), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", key), sGroupInfo.strIcon);
                        }
                    }
                    break;
            }
        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("dungeon_challenge_reward_item_Panel", 0f));
        m_CUI.SetUIGridRepositionNow("dungeon_challenge_reward_item_grid", true);

        // Tells the InitScroll run below to slide the marker from the claimed cell into the next
        // one.
        m_bRewardBox = true;
        
        // Rebuilds the list so that the next round's button becomes the enabled one.
        StartCoroutine(InitScroll(0f));

        if (CSingletonMono<CChildDungeonUI>.Instance != null)
            CSingletonMono<CChildDungeonUI>.Instance.Start();

        // Any new characters are announced through the tutorial control after half a second.
        if (m_lstNewCharacter.Count != 0)
        {
            CTutorialControl pTutorialControl =
                (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);

            m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.5f, m_lstNewCharacter));
        }
        
        // Auto-fire continuation, which runs once per component because of
        // m_bCheckChallengeAutoPlay2.
        StartCoroutine(CheckChallengeAutoPlay2(1f));
    }


    /// <summary>
    /// Grants the carry-over. It turns yesterday's rounds into today's cleared rounds, collects
    /// each round's items, saves, lists the items in a mail-style popup and rebuilds the round
    /// list. Update calls it once its scroll animation ends.
    /// </summary>
    void RewardAll()
    {
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cDungeonSaveInfo saveDungeon = pUserInfo.pDungeonChallengeInfo;

        // Overwrites today's progress: 7 yesterday rounds give iTodayRound 4. iYesterRound is
        // zeroed so that Start does not grant the same carry-over again.
        saveDungeon.iTodayRound = (saveDungeon.iYesterRound / 3) * 2;
        saveDungeon.iYesterRound = 0;

        // With zero rounds no items are granted, but the save, the popup and the rebuild below
        // still run.
        if(saveDungeon.iTodayRound > 0)
        {

            CCharacterControl pCharacterControl =
                (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CAdvanceControl pAdvanceControl =
                (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
            
            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            List<stMapInfo> lstMapInfo =
                pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.challenge);
            stMapInfo sMapInfo = lstMapInfo[0];
            
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            cShopSaveInfo saveShop = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
            
            List<cGachaRewardItem> lstItem = new List<cGachaRewardItem>();
            // Odd rounds draw the challenge map's own stage items and add 15 challenge points;
            // even rounds draw 5000000 plus the round. For 4 rounds that gives two map draws, 30
            // points, and ids 5000002 and 5000004.
            for (int i = 1; i <= saveDungeon.iTodayRound; i++)
            {
                Dictionary<int, int> dicItem;
                if (i % 2 == 1)
                {
                    dicItem = pItemControl.GetStageItem(sMapInfo.iIndex);
                    pUserInfo.iTotalPointChallenge += 15;
                }
                else
                {
                    dicItem = pItemControl.GetStageItem(5000000 + i);
                }
                foreach (int key in dicItem.Keys)
                {
                    lstItem.Add(new cGachaRewardItem(key, dicItem[key]));
                }
            }

            m_dicItem.Clear();
            m_lstNewCharacter.Clear();

            // Same ownership conversion and merge as in EH_btn_RewardChallenge.
            for (int i = 0; i < lstItem.Count; i++)
            {
                CItem.e_Type eItemType = pItemControl.GetItemType(lstItem[i].iItemIndex);

                if (eItemType == CItem.e_Type.character)
                {
                    stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo(lstItem[i].iItemIndex);
                    bool bHasCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(sItemChaInfo.iCharacterIndex) != null;
                    if (bHasCharacter)
                    {
                        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(sItemChaInfo.iCharacterIndex);
                        stRank sRankInfo = pAdvanceControl.GetRankInfo(sCharacterInfo.btMinimunRank);
                        lstItem[i].ModifyItem(sItemChaInfo.iCharacterPart, sRankInfo.iMinimumCount);
                    }

                    m_lstNewCharacter.Add(new stNewCharacter(sItemChaInfo.iCharacterIndex, bHasCharacter));
                }
                
                if (m_dicItem.ContainsKey(lstItem[i].iItemIndex))
                    m_dicItem[lstItem[i].iItemIndex] += lstItem[i].iItemCount;
                else
                    m_dicItem.Add(lstItem[i].iItemIndex, lstItem[i].iItemCount);
            }
            
            foreach (int key in m_dicItem.Keys)
            {
                pUserInfo.AddItem(key, m_dicItem[key]);
            }

            if (CSingletonMono<CChildDungeonUI>.Instance != null)
                CSingletonMono<CChildDungeonUI>.Instance.Start();
        }

        // Saves the progress change whether or not any items were granted.
        CSingleton<CFileControl>.Instance.SaveFile();

        // The suffix gives this popup's element names their own set, and each name below is built
        // with it.
        string strPopupPrefabsName = "_quest";
        if (m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)", strPopupPrefabsName)) == null)
        {
            GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", strPopupPrefabsName);
            m_CUI.AddPopupUI(go.name, EChildID.none);
        }

        // Both the close button and the receive button only remove the popup; the items were
        // already added above.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strPopupPrefabsName), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strPopupPrefabsName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", strPopupPrefabsName), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", strPopupPrefabsName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);


        GameObject receivePrefabs = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
        GameObject newColume = null;
        // Slots here are named by position rather than by item index, so the n-th merged item uses
        // slot n.
        int count = 0;
        foreach (int key in m_dicItem.Keys)
        {
            // check exist mail receive slot
            if (m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", count)) == null)
            {
                // create new colume
                newColume = GameObject.Instantiate(receivePrefabs) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("item_receive_grid", strPopupPrefabsName), count.ToString());
            }

            CItem.e_Type eItemType = pItemControl.GetItemType(key);

            // The grade badge is shown only for runes.
            m_CUI.ActiveUI(m_CUI.SbString("receive_grade", count), eItemType == CItem.e_Type.rune);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", count), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", count), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", count), key, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", count), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", count), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", count), key, UIButtonMessage.Trigger.OnRelease);

            // Shows only the receive_image_N whose N equals the item type's numeric value. The
            // switch below writes the icon into receive_image_0 to receive_image_5 according to
            // the type.
            for (byte i = 0; i < 6; i++)
                m_CUI.ActiveUI(m_CUI.SbString("receive_image_", i, count), i == (byte)eItemType);
            switch (eItemType)
            {
                case CItem.e_Type.rune:
                    {
                        stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", count), pRuneInfo.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", count), pRuneInfo.iCodeName);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_grade", count), m_CUI.SbString("rarity_", (byte)pRuneInfo.eGrade));
                    }
                    break;
                case CItem.e_Type.material:
                    {
                        stMaterialInfo pMatInfo = pItemControl.GetMaterialInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", count), pMatInfo.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", count), pMatInfo.iCodeName);
                    }
                    break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", count), pEtcInfo.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", count), pEtcInfo.iCodeName);
                    }
                    break;
                case CItem.e_Type.part:
                    {
                        stPartInfo pPartInfo = pItemControl.GetPartInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", count), pPartInfo.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", count), pPartInfo.iCodeName);
                    }
                    break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", count), pRelicInfo.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", count), pRelicInfo.iCodeName);
                    }
                    break;
                case CItem.e_Type.character:
                    {
                        stItemChaInfo pItemChaInfo = pItemControl.GetItemChaInfo(key);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", count), pItemChaInfo.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", count), pItemChaInfo.iCodeName);
                    }
                    break;
            }
          
            // item count
            m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", count), m_CUI.SbString("x", m_CUI.InsertComma(m_dicItem[key].ToString())));
            count++;
        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strPopupPrefabsName), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strPopupPrefabsName), true);
        
        // Cleared once displayed. m_lstNewCharacter is kept for the tutorial call below.
        m_dicItem.Clear();

        // sound
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        //new character
        if (m_lstNewCharacter.Count != 0)
        {
            CTutorialControl pTutorialControl =
                (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);

            // Announces the characters collected across all carried-over rounds after half a
            // second.
            m_CUI.StartCoroutine(pTutorialControl.GetNewCharacter(0.5f, m_lstNewCharacter));
        }
        
        

        // init scroll
        StartCoroutine(InitScroll(0f));
    }
}
