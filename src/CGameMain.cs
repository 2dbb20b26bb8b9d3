/*
 * Owns the game's list of managers, drives them each frame, and keeps a play clock that freezes
 * while the player's team is all down. The constructor builds the list with itself at index 0
 * followed by thirteen managers, and shares that list through lstManager. Init, Update and
 * ClearManager walk the list from index 1 so they never re-enter this object. Update first
 * advances the play clock, then ticks the random table, then updates each manager whose
 * IsNowUpdateTime says it is due. Loading is counted through AddManagerLoadComplete until the
 * count reaches the list length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGameMain : CManager {

    /// <summary>
    /// Incremented by AddManagerLoadComplete. Loading counts as done only when this equals
    /// m_lstManager.Count, which is 14 with the list built below.
    /// </summary>
    private int                 m_iManagerLoadCount;
    
    // 게임 시작시간
    private float               m_fStartGameTime;
    
    // 게임 시작 시간 보관
    private float               m_fResetGameTime;
    
    // 게임다이 정지된 시간
    private float               m_fStopTime;

    /// <summary>
    /// Index 0 holds this object, which is why the loops below start at 1. The same list instance
    /// is handed to the other managers in Init, so they all share one registry.
    /// </summary>
    private List<CManager>      m_lstManager;

    // 실제시간
    private float               m_fGameTime = 0.01f;

    /// <summary>
    /// The order of the Add calls fixes the update order, because Update walks the list front to
    /// back.
    /// </summary>
    public CGameMain(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime) {
        m_lstManager = new List<CManager>();

        // Added first so the list contains the main object itself; LoadFromFile looks it up by
        // MI_GAME_MAIN.
        m_lstManager.Add(this);

        m_lstManager.Add(new CVisualManager(EManagerID.MI_START_INIT, 0f));
        m_lstManager.Add(new CMapManager(EManagerID.MI_MAP_MANAGER, 0f));
        m_lstManager.Add(new CInputManager(EManagerID.MI_INPUT_MANAGER, 0f));
        m_lstManager.Add(new CTriggerManager(EManagerID.MI_TRIGGER_MANAGER, 0f));
        m_lstManager.Add(new CAIManager(EManagerID.MI_AI_MANAGER, 0f));
        m_lstManager.Add(new CUnitManager(EManagerID.MI_UNIT_MANAGER, 0f));
        m_lstManager.Add(new CMissileManager(EManagerID.MI_MISSILE_MANAGER, 0f));
        m_lstManager.Add(new CUIManager(EManagerID.MI_UI_MANAGER, 0f));
        m_lstManager.Add(new CCameraManager(EManagerID.MI_CAMERA_MANAGER, 0f));
        m_lstManager.Add(new CSoundManager(EManagerID.MI_SOUND_MANAGER, 0f));
        m_lstManager.Add(new CSimulationManager(EManagerID.MI_SIMULATION_MANAGER, 0f));
        m_lstManager.Add(new CItemManager(EManagerID.MI_ITEM_MANAGER, 0f));
        m_lstManager.Add(new CEventStateManager(EManagerID.MI_EVENT_STATE_MANAGER, 0f));

        // Stores the list in the inherited lstManager. Init later copies the same reference into
        // every other manager.
        lstManager = m_lstManager;
    }

    public override void OnDestroy() {
        // Managers are torn down before the list reference is dropped. Once m_lstManager is null,
        // Init, Update and IsManagerLoadComplete can no longer be used on this object.
        ClearManager();
        m_lstManager = null;
    }

    void ClearManager() {
        // Starts at 1 to skip index 0, which is this object. Calling its OnDestroy from here would
        // recurse back into ClearManager.
        for(int i = 1; i < m_lstManager.Count; ++i) {
            m_lstManager[i].OnDestroy();
            m_lstManager[i] = null;
        }
        m_lstManager.Clear();
    }

    public override void Init() {
        // Skips index 0, because calling Init on this object would recurse endlessly. Each manager
        // receives the shared list before its own Init runs, so an Init can look up the other
        // managers.
        for(int i = 1; i < m_lstManager.Count; ++i) {
            m_lstManager[i].lstManager = m_lstManager;
            m_lstManager[i].Init();
        }
    }

    public override IEnumerator LoadFromFile() {
        // Waits one frame, so the count rises on the frame after the coroutine starts.
        yield return null;
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        // This adds only this object's own share. Each other entry needs its own increment before
        // IsManagerLoadComplete can turn true.
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update() {
        // The three clock steps run in this order: capture the start, recompute elapsed time, then
        // shift the start while the team is down. A shift made by StopTime therefore shows in
        // GameTime from the next frame.
        InitGameTime();
        UpdateGameTime();
        StopTime();

        CSingleton<CRandomTable>.Instance.Update();

        for(int i = 1; i < m_lstManager.Count; ++i) {
            // Each manager is gated by its own interval against Time.time.
            if(m_lstManager[i].IsNowUpdateTime(Time.time) == true) {
                m_lstManager[i].Update();
            }
        }
    }

    private void InitGameTime() {
        // The start is captured once, and only when all of these hold: play is running, no switch
        // to the result state is pending, and CGamePlay's overlay alpha has dropped below zero.
        // The m_fStartGameTime == 0 test keeps later frames from moving it.
        if(CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING && CSingleton<CState>.Instance.NextEventState != CState.E_EVENT_STATES.ESTATE_RESULT && CSingletonMono<CGamePlay>.Instance.fAlpha < 0f && m_fStartGameTime == 0f) {
            m_fStartGameTime = Time.time;
            m_fResetGameTime = m_fStartGameTime;
        }
    }

    private void UpdateGameTime() {
        // 게임이 시작된 상태일 경우
        if(CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING && CSingleton<CState>.Instance.NextEventState != CState.E_EVENT_STATES.ESTATE_RESULT) { // 첫번째 조건식은 사운드 매니저가 OnDestroy될때 처리하는것이지만 이미 게임의 State는 결과창으로 넘어가있으므로 두번쨰 조건이 하나더 필요합니다
            // Elapsed play time is measured from m_fStartGameTime, which StopTime pushes forward
            // while the team is down.
            m_fGameTime = Time.time - m_fStartGameTime;
        }
    }

    private void StopTime() {

        // 게임 객체가 하나라도 있다면.
        bool    bCheck              = false;

        // Starts true and is cleared as soon as a unit is found that still counts as alive.
        bool    bCheckAllTeamDied   = true;

        // 게임 객체 얻기.
        CUnitManager    pUnitManager    = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // Only team 0 of the local user is examined.
        cTeamInfo       pTeamInfo       = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);

        var keys = pTeamInfo.dicTeamCharacter.Keys;
        foreach(byte v in keys) {
            int     iUnitIndex          = pTeamInfo.GetUnitIndex(v);
            CUnit   pUnit               = pUnitManager.GetUnit(iUnitIndex, false);

            // Entries the unit manager does not return are ignored. If none are returned, bCheck
            // stays false and the clock is never paused.
            if(pUnit != null) {
                bCheck = true;

                // 팀의 캐릭터가 살아 있으면.

                if(pUnit.pUnitInfo.bDied == false && pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.dubhe7_Resurrection) == null) {
                    // A living unit ends the check only when it lacks the dubhe7_Resurrection
                    // skill. A unit holding that skill falls through to the checks below even
                    // while alive.
                    bCheckAllTeamDied = false;
                    break;
                }
                
                // For a unit with the slimemong7_Attribute skill, the verdict comes from IsAllDie
                // instead, overwriting the current value of bCheckAllTeamDied.
                CPlayerSkill    pPlayerSkill    = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
                if(pPlayerSkill != null) {
                    CPlayerSkill_Slime7_Attribute    pPlayerSlimong7    = (CPlayerSkill_Slime7_Attribute)pPlayerSkill;
                    bCheckAllTeamDied = pPlayerSlimong7.IsAllDie(pUnit);

                    if(bCheckAllTeamDied == false) {
                        break;
                    }
                }
            }
        }

        if(bCheck == true) {
            // 멈춤 시간 체크
            if(bCheckAllTeamDied == true) {
                // The stop point and the start to restore are captured on the first paused frame
                // only.
                if(m_fStopTime == 0.0f) {
                    m_fStopTime = Time.time;
                    m_fResetGameTime = m_fStartGameTime;
                }
                // Pushes the start forward by the paused duration so elapsed time stays frozen.
                // Example: start 10, pause at 50, now 53: the start becomes 10 + 3 = 13, and 53 −
                // 13 = 40, the same as at the pause. Until ResetStopTime runs, the first stop
                // point is kept.
                m_fStartGameTime = m_fResetGameTime + (Time.time - m_fStopTime);
            }
        }
    }

    // 동기화 시간 반환. 전체적으로 와이로 끌고 다니기 너무 힘들다.
    public float GameTime() {
        return m_fGameTime;
    }
    /// <summary>
    /// Overwrites the elapsed time directly. UpdateGameTime recomputes it from the start on every
    /// playing frame, so the value holds only while play is not running.
    /// </summary>
    public void GameTime(float fTime) {
        m_fGameTime = fTime;
    }
    /// <summary>
    /// Clears the stop point so the next all-down period records a fresh one.
    /// </summary>
    public void ResetStopTime() {
        m_fStopTime = 0f;
    }

    /// <summary>
    /// Direct access to the counter that AddManagerLoadComplete increments and
    /// IsManagerLoadComplete compares.
    /// </summary>
    public int     iControlLoadCount {
        get        { return m_iManagerLoadCount; }
        set        { m_iManagerLoadCount = value; }
    }

    public bool IsManagerLoadComplete() {
        // Uses exact equality, so a counter that goes past the list length never reports complete.
        return m_lstManager.Count == m_iManagerLoadCount;
    }

    public void AddManagerLoadComplete() {
        ++m_iManagerLoadCount;
    }

    /// <summary>
    /// Zeroing the start lets InitGameTime capture a new one the next time its conditions hold.
    /// </summary>
    private void ResetStartGameTime() {
        m_fStartGameTime = 0.0f;
    }
}
