/*
 * Drives the in-battle overlay. It handles floating damage numbers, HP bars and texts, the boss
 * and reward-dungeon progress bars, quest condition counters, the combo counter, skill gauges,
 * per-unit buff icons, and short-lived effect visuals whose release is scheduled through
 * CTriggerManager. Init must run before anything else, because it caches the CGamePlayUI and the
 * scene parent objects that the other methods dereference. Each tick, Update refreshes the tracked
 * floating widgets, the condition counters and the buff icons. Combo and skill gauges refresh only
 * while the event state is PLAYING and not changing. Pooled visuals from
 * CVisualManager.AddNotUseVisual get a "|N" name suffix the first time they are registered, and
 * child widgets are then addressed by base name plus that suffix. Floating widgets live in
 * m_lstDamageUI and UpdataDamageUI retires them 1.4 seconds after their recorded time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Other managers and controls are fetched on demand through Manager(EManagerID) and
/// CSingleton&lt;CClient&gt;.Instance.Control rather than cached. The exceptions are the gameplay
/// UI and three scene parents, which Init caches.
/// </summary>
public class CUIManager : CManager
{
    /// <summary>
    /// One tracked floating widget. UpdataDamageUI reads eType to decide how to move it and fTime
    /// to decide when to retire it.
    /// </summary>
    public class cGameText
    {
        public CVisual pVisual = null;
        /// <summary>
        /// Time.time when the entry was created or last refreshed. The entry is retired once fTime
        /// + 1.4 is in the past. Setting 0 expires it on the next update, and Time.time - 5 (the
        /// bPostProcess path) does the same.
        /// </summary>
        public float fTime = 0f;
        public e_Type eType = e_Type.none;
        public CUnit pUnit = null;
        public Vector3 v3Position = Vector3.zero;
        public int iDamage = 0;
        /// <summary>
        /// False until UpdataDamageUI first touches the entry. At that point it activates the
        /// widget and, for damage entries, writes the number and starts its upward motion.
        /// </summary>
        public bool bActive = false;
        /// <summary>
        /// Everything from the first '|' in the pooled object's name, for example "|12". Appending
        /// it to child names such as "UISprite_num" targets this instance's parts and not those of
        /// another copy of the same prefab.
        /// </summary>
        public string strIndex;
        /// <summary>
        /// Read only for hpbar entries, where UpdataDamageUI turns fHP/fMaxHP into the fill amount
        /// each tick. AddText2DUI overwrites both values when it refreshes an existing bar.
        /// </summary>
        public float fHP = 0f;
        public float fMaxHP = 0f;
        /// <summary>
        /// Set once FadeOutDamageUI has queued a fade, so a repeated call does not queue a second
        /// fade on the same widget.
        /// </summary>
        public bool bFade = false;
        /// <summary>
        /// A damage entry with this flag gets its UISprite_num label tinted red on its first
        /// update.
        /// </summary>
        public bool bFury = false;

        /// <summary>
        /// Selects the per-tick positioning in UpdataDamageUI. hpbar follows the unit's head
        /// socket, damage re-projects a fixed world point, and text eases toward the unit's Bip01
        /// socket. An entry left at none is only aged out, never moved.
        /// </summary>
        public enum e_Type
        {
            none = 0,
            hpbar,
            damage,
            text,
        }
    }
    /// <summary>
    /// Every widget added by AddDamage2DUI, AddItem2DUI, AddText2DUI, Count3DText, Add3DText and
    /// AddDamageText. Entries leave only through UpdataDamageUI (aged or broken entries) or
    /// ClearDamageUI.
    /// </summary>
    private List<cGameText> m_lstDamageUI = new List<cGameText>();
    /// <summary>
    /// Stage step reached by the last UpdateGoldHP table scan, starting at 1. GetGoldProgress
    /// returns it, and it is written to the user's best-round records.
    /// </summary>
    private int m_iGoldProgress = 1;
    /// <summary>
    /// Highest step whose rewards have already been granted. UpdateGoldHP pays out the steps from
    /// here up to m_iGoldProgress - 1, then sets this equal to m_iGoldProgress so no step pays
    /// twice.
    /// </summary>
    private int m_iPrevGoldProgress = 1;
    private int m_iBossCount = 0;
    private int m_iBossHPIndex = 0;
    /// <summary>
    /// Remaining HP drawn by the previous UpdateGoldHP call. It is compared with the new value so
    /// the back bar animates only when HP actually dropped.
    /// </summary>
    private int m_iGoldPrevHP = 0;
    private int m_iDangerMarkCount = 0;
    /// <summary>
    /// Grows by one on every registration into m_lstDamageUI. It only becomes a name suffix when
    /// the pooled object has no '|' yet, so suffixes assigned this way are unique for the manager's
    /// lifetime.
    /// </summary>
    private int m_iDamageUICount = 0;
    /// <summary>
    /// Condition list fetched from CMapManager by SetBattleTargetTextList or
    /// ClearBattleTargetTextList. It starts empty, so UpdateConditionProgress draws nothing until
    /// one of those coroutines has run.
    /// </summary>
    private List<CMapCondition> m_lstMapConditionProgress = new List<CMapCondition>();
    /// <summary>
    /// Found in Init. Almost every method calls into it without a null check, so they throw if Init
    /// has not run or the scene has no CGamePlayUI.
    /// </summary>
    private CGamePlayUI m_pGamePlayUI = null;
    /// <summary>
    /// Parent for effect visuals such as damage FX, head FX, stun stars, get-item FX and shoot FX.
    /// Only the warning effect uses m_goDynamicWarning instead.
    /// </summary>
    private GameObject m_goModelMissile = null;
    /// <summary>
    /// Parent for every shadow made by CreateAttachShadow. It is also exposed through
    /// goDynamicShadow.
    /// </summary>
    private GameObject m_goDynamicShadow = null;
    private GameObject m_goDynamicWarning = null;
    /// <summary>
    /// Set during the intro to Time.time + 3, the moment the two-second ready banner and the
    /// one-second fight banner have both finished.
    /// </summary>
    private float m_fFightUIStartTime = 0f;
    /// <summary>
    /// Combo value currently drawn. UpdateComboUI compares it with the player's live iComboCount to
    /// detect a rise, and 0 means the panel should slide out.
    /// </summary>
    private int iComboCount = 0;
    /// <summary>
    /// Per-tick slide step of the combo panel. It grows by 3 while sliding in, shrinks by 1.5 while
    /// sliding out, and resets to 0 when the panel is at rest.
    /// </summary>
    private float fAccel = 0f;
    // 버프 2D UI
    public class cGameBuff
    {
        /// <summary>
        /// Values are cast straight from the byte passed to AddBuffUnit, so this order must match
        /// the caller's numbering. A byte outside 0-6 matches no switch case and leaves strBuff
        /// null.
        /// </summary>
        public enum e_Type
        {
            damagedown = 0,
            damageup,
            recovery,   // 회복량 증가
            criticalup,     // 치명타 공격력 증가
            evade,      // 회피율 증가
            cooldown,   // 스킬 쿨타입 감소
            attackspeed,    // 공격 속도 증가
        }
        /// <summary>
        /// One timed icon. fTime is compared directly with Time.time in UpdateBuffUI, so callers
        /// must pass an absolute end time, not a duration.
        /// </summary>
        public struct stBuff
        {
            public float fTime;
            public e_Type eType;
            public string strBuff;
        }
        /// <summary>
        /// The skill_buff_set widget created for this unit. UpdateBuffUI positions it by its
        /// GameObject name every tick while the unit lives.
        /// </summary>
        public CVisual pVisual = null;
        public CUnit pUnit = null;
        public Vector3 v3Position = Vector3.zero;
        /// <summary>
        /// AddBuffUnit only appends here. Expired buffs are skipped by time in UpdateBuffUI rather
        /// than removed.
        /// </summary>
        public List<stBuff> lstBuff = new List<stBuff>();

        /// <summary>
        /// Copies the head socket position only when every link from unit to socket exists.
        /// Otherwise the previous value is kept, and that value starts at Vector3.zero, which
        /// UpdateBuffUI would then project.
        /// </summary>
        public void UpdatePosition()
        {
            if (pUnit == null)
            {
                return;
            }
            if (pUnit.pVisual == null)
            {
                return;
            }
            if (pUnit.pVisual.dicBipSocket == null)
            {
                return;
            }
            if (pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head") == false)
            {
                return;
            }
            v3Position = pUnit.pVisual.dicBipSocket["Bip01 Head"].position;
        }
    }
    /// <summary>
    /// One cGameBuff per character index. AddBuffUnit looks entries up by pUnit.iCharacterIndex,
    /// and this manager never removes them.
    /// </summary>
    private List<cGameBuff> m_lstBuffUI = new List<cGameBuff>();
    ///////////////////////////////////////////////////////////////////////////////////
    public CUIManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
        
    }
    public override void OnDestroy()
    {

    }
    /// <summary>
    /// Also guarantees a container named "dynamicUIPanel" under "Anchor" on layer 8. The floating
    /// widgets and buff panels are attached to it by name, so it must exist before any Add*2DUI
    /// call.
    /// </summary>
    public override void Init()
    {
        m_pGamePlayUI = Object.FindObjectOfType(typeof(CGamePlayUI)) as CGamePlayUI;
        m_goModelMissile = GameObject.Find("ModelMissile");
        m_goDynamicShadow = GameObject.Find("dynamicUIShadow");
        m_goDynamicWarning = GameObject.Find("dynamicUIWarning");
        if (m_pGamePlayUI.GetUI("dynamicUIPanel") == null)
        {
            GameObject go = new GameObject("dynamicUIPanel");
            go.AddComponent(typeof(UIPanel));
            m_pGamePlayUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
            m_pGamePlayUI.SetLayer(go.name, 8);
        }
    }
    /// <summary>
    /// Waits one frame, then reports to CGameMain so the loading sequence can count this manager as
    /// finished.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        yield return null;
        CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
        pGameMain.AddManagerLoadComplete();
    }
    /// <summary>
    /// The widget list, condition counters and buff icons update every tick regardless of state.
    /// Event-specific work runs only when the state machine's current and next states are equal.
    /// </summary>
    public override void Update()
    {
        UpdataDamageUI();
        UpdateConditionProgress();
        UpdateBuffUI();
        if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
        {
            UpdateEventState();
        }
    }
    /// <summary>
    /// Dispatches per event state. Only INTRO and PLAYING do any work here.
    /// </summary>
    private void UpdateEventState()
    {
        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_INIT:
                break;
            case CState.E_EVENT_STATES.ESTATE_INTRO:
                {
                    CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
                    // Intro timeline: the ready banner shows at once for 2 s, then after 2 s the
                    // fight banner shows for 1 s. Add2DInGameUI reuses the existing clone by name,
                    // so repeated intro passes do not stack copies.
                    Add2DInGameUI("play_base_panel", "Prefabs/FX/pvp_ready_set", UITweener.Style.Once, 2f, false);
                    // The coroutines are hosted on the CGamePlayUI MonoBehaviour. Disabling or
                    // destroying that object stops any of them still waiting.
                    m_pGamePlayUI.StartCoroutine(Add2DInGameUI(2f, "play_base_panel", "Prefabs/FX/pvp_fight_set", UITweener.Style.Once, 1f, false));
                    m_fFightUIStartTime = Time.time + 3f;

                    // After 3 s the configured game speed is applied, matching the end of the
                    // fight banner.
                    m_pGamePlayUI.StartCoroutine(StartGameSpeed(3f));
                    // The condition rows appear at 2 s, together with the fight banner. Until then
                    // m_lstMapConditionProgress keeps its previous contents.
                    m_pGamePlayUI.StartCoroutine(SetBattleTargetTextList(2f));
                    m_pGamePlayUI.StartCoroutine(SetCenterRoundSet(2f, 1));
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
                // Combo digits and skill buttons refresh every tick only while playing.
                UpdateComboUI();
                UpdateSkillGageUI();
                break;
            case CState.E_EVENT_STATES.ESTATE_RESULT:
                break;
            case CState.E_EVENT_STATES.ESTATE_END_GAME:
                break;
        }
    }
    /// <summary>
    /// After the delay, builds the objective rows. Infinity maps get a single row, other maps get
    /// one row per condition of the current round and sort, and PVP maps get none. The same call
    /// refreshes m_lstMapConditionProgress, which UpdateConditionProgress needs, so it must run
    /// before the counters can update.
    /// </summary>
    public IEnumerator SetBattleTargetTextList(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        if (pMapManager.sMapInfo.IsPVP())
        {
            yield break;
        }
        GameObject go = null;
        // 1-based row number. It is both the widget suffix ("Time_limit_set(Clone)1",
        // "txt_time_limit1") and the multiplier for vertical stacking.
        int iCount = 1;
        m_lstMapConditionProgress = pMapManager.GetProgress();
        if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.infinity)
        {
            // On infinity maps the round label is moved to x = 350, keeping its y and z. v3Temp4
            // is a shared scratch vector and is only valid between these three calls.
            CDefine.v3Temp4 = m_pGamePlayUI.GetLocalPosition("txt_round_now");
            CDefine.v3Temp4.x = 350;
            m_pGamePlayUI.SetLocalPosition("txt_round_now", CDefine.v3Temp4);

            // A row that already exists from an earlier pass is reused and only reactivated, so
            // calling this again per round does not duplicate rows.
            if (m_pGamePlayUI.GetUI(string.Format("Time_limit_set(Clone){0}", iCount)) == null)
            {
                go = Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/Time_limit_set")) as GameObject;
                m_pGamePlayUI.AddDynamicUI(go.transform, "Anchor", iCount.ToString());
                // Row offset is the row number times (label height + 3), measured downward. For
                // example, a 20-pixel label puts row 1 at y = -23.
                float fHeight = m_pGamePlayUI.GetUILabelHeight(m_pGamePlayUI.SbString("txt_time_limit", iCount)) + 3f;
                m_pGamePlayUI.SetLocalPosition(go.name, new Vector3(0, iCount * -fHeight, 0));
            }
            m_pGamePlayUI.ActiveUI(string.Format("Time_limit_set(Clone){0}", iCount), true);
            // The row text id depends only on whether the map has any action BGM entries.
            if (pMapManager.GetActionBGM() != null && pMapManager.GetActionBGM().Count > 0)
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_time_limit", iCount), 10000254);
            else
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_time_limit", iCount), 10005001);
        }
        else
        {
            // Conditions of other rounds or sorts are skipped without consuming a row number.
            // UpdateConditionProgress applies the same filter, so its slot numbers match these
            // rows.
            foreach (CMapCondition con in m_lstMapConditionProgress)
            {
                if (con.iRound != pMapManager.GetRound())
                    continue;

                if (con.iSort != pMapManager.GetSort())
                    continue;

                // lose check
                CMapAction.e_Action _eAction = CMapAction.e_Action.none;
                // Looks for a lose action among the condition's play actions and stops at the
                // first one found. Missing actions are ignored.
                for (int i = 0; i < con.lstPlayAction.Count; ++i)
                {
                    CMapAction pMapAction = pMapManager.GetMapAction(con.lstPlayAction[i]);
                    if (pMapAction == null)
                        continue;
                    if (pMapAction.eAction == CMapAction.e_Action.lose)
                    {
                        _eAction = pMapAction.eAction;
                        break;
                    }
                }

                // Same find-or-create as the infinity branch. Each additional row stacks one
                // height lower: with a 20-pixel label, rows 1, 2 and 3 sit at -23, -46 and -69.
                if (m_pGamePlayUI.GetUI(string.Format("Time_limit_set(Clone){0}", iCount)) == null)
                {
                    go = Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/Time_limit_set")) as GameObject;
                    m_pGamePlayUI.AddDynamicUI(go.transform, "Anchor", iCount.ToString());
                    float fHeight = m_pGamePlayUI.GetUILabelHeight(m_pGamePlayUI.SbString("txt_time_limit", iCount)) + 3f;
                    m_pGamePlayUI.SetLocalPosition(go.name, new Vector3(0, iCount * -fHeight, 0));
                }
                m_pGamePlayUI.ActiveUI(string.Format("Time_limit_set(Clone){0}", iCount), true);
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_time_limit", iCount), con.iCodeProgress);

                // A condition tied to a lose action is drawn in red. Nothing here resets the
                // color, so a reused row keeps red until something else recolors it.
                if (_eAction == CMapAction.e_Action.lose)
                    m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("txt_time_limit", iCount), Color.red);

                // Place and action-complete conditions have no numeric counter, so their
                // time_limit widget is hidden. UpdateConditionProgress later turns their label
                // green when done.
                switch (con.eCondition)
                {
                    case CMapCondition.e_Condition.place:
                    case CMapCondition.e_Condition.actionComplete:
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("time_limit", iCount), false);
                        break;
                }
                ++iCount;
            }
        }
    }
    /// <summary>
    /// After the delay, hides one row for each entry of a freshly fetched condition list, plus the
    /// round_limit_set clone. Rows are deactivated rather than destroyed, so
    /// SetBattleTargetTextList can reuse them.
    /// </summary>
    public IEnumerator ClearBattleTargetTextList(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        int iCount = 1;
        m_lstMapConditionProgress = pMapManager.GetProgress();
        foreach (CMapCondition con in m_lstMapConditionProgress)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("Time_limit_set(Clone)", iCount), false);
            ++iCount;
        }
        m_pGamePlayUI.ActiveUI("round_limit_set(Clone)", false);
    }
    /// <summary>
    /// Only one boss bar exists, under the suffix "boss". The first call creates it with the unit's
    /// name and a full fill, and each call also increments m_iBossCount.
    /// </summary>
    public void AddBossHP(CUnit pUnit)
    {
        // BOSS 하나뿐인걸로 수정
        string strIndex = "boss";

        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString("play_bossHP(Clone)", strIndex)) == null)
        {
            // UILabel_name | boss
            int iName = pUnit.sCardInfo.iCodeName;
            GameObject goPlayBossHP = Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/play_bossHP")) as GameObject;
            m_pGamePlayUI.AddDynamicUI(goPlayBossHP.transform, "Anchor", strIndex);
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), iName);
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), 1f);
  
        }
        ++m_iBossCount;
    }
    /// <summary>
    /// Refreshes the shared boss bar for whichever unit was hit. It returns early during damage
    /// preloading and on gold, exp and illusion maps. Each call shows the bar, writes the name and
    /// fill, optionally animates the back bar, and restarts the bar's fade timer.
    /// </summary>
    public void UpdateBossHP(CUnit pUnit, float fOriginHP = 0f)
    {
        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;
        if (pUnitManager.m_bPreLoadDamageProcess)
            return;
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold || pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp || pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
            return;
        AddBossHP(pUnit);
        string strIndex = "boss";
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("play_bossHP(Clone)", strIndex), true, true);

        // User units show their card name if the card index is non-zero and the player's name
        // otherwise. All other units show their card name.
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
        {
            if (pUnit.sCardInfo.iIndex != 0)
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), pUnit.sCardInfo.iCodeName);
            else
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), pUnit.pUser.pUserInfo.strName);
        }
        else
        {
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), pUnit.sCardInfo.iCodeName);
        }
        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), CDefine.CalPercent(pUnit.pUnitInfo.fMaxHP, pUnit.pUnitInfo.fHP));

        // When the HP before the hit is known, the back fill animates from the old percentage down
        // to the new one, leaving a trailing band of lost HP behind the front fill.
        if (fOriginHP != 0f)
        {
            m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill_back", strIndex), 0f, 1f, CDefine.CalPercent(pUnit.pUnitInfo.fMaxHP, fOriginHP), CDefine.CalPercent(pUnit.pUnitInfo.fMaxHP, pUnit.pUnitInfo.fHP));
        }
        // Deleting the pending fade before adding a new one restarts the countdown. The bar stays
        // visible while hits keep arriving and fades after they stop.
        m_pGamePlayUI.DeleteFadeUI(m_pGamePlayUI.SbString("play_bossHP(Clone)", "boss"));
        m_pGamePlayUI.AddFadeUI(m_pGamePlayUI.SbString("play_bossHP(Clone)", "boss"), 3f, 1f);

        // Remembers which unit the bar shows, so a delayed HideBossHP issued for an earlier unit
        // does nothing once another unit has taken the bar.
        m_iBossHPIndex = pUnit.iIndex;
    }
    public IEnumerator HideBossHP(float fDelay, int iIndex)
    {
        yield return new WaitForSeconds(fDelay);
        // Hides only if no other unit has updated the bar during the delay.
        if (m_iBossHPIndex == iIndex)
        {
            string strIndex = "boss";
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("play_bossHP(Clone)", strIndex), false);
        }
    }
    /// <summary>
    /// Creates the single reward-dungeon progress bar under the suffix "gold". Its name label
    /// starts empty and is filled by UpdateGoldHP with the current step's reward.
    /// </summary>
    public void AddGoldHP(CUnit pUnit)
    {
        // BOSS 하나뿐인걸로 수정
        string strIndex = "gold";

        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString("play_bossGold(Clone)", strIndex)) == null)
        {
            // UILabel_name | gold
            GameObject goPlayBossGold = Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/play_bossGold")) as GameObject;
            m_pGamePlayUI.AddDynamicUI(goPlayBossGold.transform, "Anchor", strIndex);
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), string.Empty);
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), 1f);
        }
    }
    public int GetGoldProgress()
    {
        return m_iGoldProgress;
    }
    /// <summary>
    /// Turns the team's total damage into reward-dungeon progress. It sums the drop-stage
    /// thresholds from step 1 until the sum exceeds the damage, pays out newly passed steps, draws
    /// the current step's remaining HP, and may spawn drop visuals near the attacker. For example,
    /// with thresholds 100, 200, 300 and 450 total damage, the sums run 100, 300, 600. Since 450
    /// &lt; 600 the scan stops at step 3, giving iPrevHP 300 and remaining HP 150.
    /// </summary>
    public void UpdateGoldHP(CUnit pUnit, CUnit pAttack = null, float fOriginHP = 0f)
    {
        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;
        if (pUnitManager.m_bPreLoadDamageProcess)
            return;
        AddGoldHP(pUnit);
        string strIndex = "gold";

        if (!m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("play_bossGold(Clone)", strIndex)))
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("play_bossGold(Clone)", strIndex), true);
        }
        // Damage is summed over the local team's first roster only. Slots whose unit cannot be
        // found contribute nothing.
        double dUnitDamage = 0d;
        cTeamInfo tTeam = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        CUnit targetUnit = null;
        foreach (byte btGroupIndex in tTeam.dicTeamCharacter.Keys)
        {
            targetUnit = pUnitManager.GetUnit(tTeam.GetUnitIndex(btGroupIndex));
            if (targetUnit != null)
                {
                dUnitDamage += targetUnit.pPlayerInfo.dTotalAttackDamage;
            }
        }

        int iProgress = 0;
        int iPrevHP = 0;
        int iDropItem = 0;
        int iDropItemCount = 0;
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        // Drop-stage keys are this base plus the step number. Gold, exp and illusion maps choose
        // their own base, and any other type keeps the initial value.
        int iTarget = 10000000;
        // 퀘스트 2010의 골드 또는, 2011의 경험치 타겟 10000001, 11000001
        // 환각 9000001 ~
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold)
            iTarget = 10000000;
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp)
            iTarget = 11000000;
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
            iTarget = 9000000;
        // 범위 확인 종류
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        // Illusion maps pick their drop set by how far their index is from the first map in this
        // category and type list. The list must therefore be non-empty, and every step's
        // lstDropItemSet must be long enough for that offset.
        List<stMapInfo> lMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, pMapManager.sMapInfo.eType);
        bool bActive = false;
        // Scans up to 1000 steps and leaves m_iGoldProgress at the step where it stopped. A
        // missing key means the table ran out: bActive is set and m_iGoldProgress points one past
        // the last defined step.
        for (int i = 1; i <= 1000; i++)
        {
            m_iGoldProgress = i;
            if (pItemControl.dicDropStage.ContainsKey(iTarget + i))
            {
                stDropSet drop = pItemControl.dicDropStage[iTarget + i];
                // iProgress is the cumulative threshold and iPrevHP is the threshold of the step
                // just read, which becomes the size of the current bar.
                iProgress += drop.iCondition;
                iPrevHP = drop.iCondition;
                // 새로 스테이지 들어오면 
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
                {
                    iDropItem = drop.lstDropItemSet[pMapManager.sMapInfo.iIndex - lMapInfo[0].iIndex].iDropItem;
                    iDropItemCount = drop.lstDropItemSet[pMapManager.sMapInfo.iIndex - lMapInfo[0].iIndex].iDropMin;
                }
                else
                {
                    iDropItem = drop.lstDropItemSet[0].iDropItem;
                    iDropItemCount = drop.lstDropItemSet[0].iDropMin;
                }

                // Damage is rounded to an integer before comparing. The first step whose
                // cumulative threshold is still above it is the step in progress, and its reward
                // is what the label shows.
                if ((int)CDefine.ToHalfAdjust(dUnitDamage, 0) < iProgress)
                    break;
            }
            else
            {
                bActive = true;
                break;
            }
        }
        CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        // Resolves the reward's display name by item type. Unlisted types leave iCodeItem at 0.
        CItem.e_Type eType = pItemControl.GetItemType(iDropItem);
        int iCodeItem = 0;
        switch (eType)
        {
            case CItem.e_Type.rune:
                stRuneInfo sRune = pItemControl.GetRuneInfo(iDropItem);
                iCodeItem = sRune.iCodeName;
                break;
            case CItem.e_Type.material:
                stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(iDropItem);
                iCodeItem = sMaterial.iCodeName;
                break;
            case CItem.e_Type.etc:
                stEtcInfo sEtc = pItemControl.GetEtcInfo(iDropItem);
                iCodeItem = sEtc.iCodeName;
                break;
            case CItem.e_Type.part:
                stPartInfo sPart = pItemControl.GetPartInfo(iDropItem);
                iCodeItem = sPart.iCodeName;
                break;
            case CItem.e_Type.relic:
                stRelicInfo sRelic = pItemControl.GetRelicInfo(iDropItem);
                iCodeItem = sRelic.iCodeName;
                break;
            case CItem.e_Type.group:
                stGroupInfo sGroup = pItemControl.GetGroupInfo(iDropItem);
                iCodeItem = sGroup.iCodeName;
                break;
        }
        // Label reads as "name xN" with thousands separators, for example "Rune x1,500".
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), m_pGamePlayUI.SbString(pLanguageControl.GetText(iCodeItem),
            " x", m_pGamePlayUI.InsertComma(iDropItemCount.ToString())));
        bool bCheckActive = false;
        // Pays each step from the last rewarded one up to, but not including, the current step,
        // exactly once. bCheckActive records that at least one step was paid on this call.
        if (m_iPrevGoldProgress < m_iGoldProgress)
        {
            for (int i = m_iPrevGoldProgress; i < m_iGoldProgress; i++)
            {
                if (pItemControl.dicDropStage.ContainsKey(iTarget + i))
                {
                    bCheckActive = true;
                    stDropSet drop = pItemControl.dicDropStage[iTarget + i];
                    iProgress += drop.iCondition;
                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
                    {
                        iDropItem = drop.lstDropItemSet[pMapManager.sMapInfo.iIndex - lMapInfo[0].iIndex].iDropItem;
                        iDropItemCount = drop.lstDropItemSet[pMapManager.sMapInfo.iIndex - lMapInfo[0].iIndex].iDropMin;
                    }
                    else
                    {
                        iDropItem = drop.lstDropItemSet[0].iDropItem;
                        iDropItemCount = drop.lstDropItemSet[0].iDropMin;
                    }
                    
                    // This one item index is credited with AddHunterGold and animates the txt_gold
                    // counter. Any other item goes to AddGetItem.
                    if (iDropItem == 899998)
                    {
                        CSingleton<CClient>.Instance.pUser.pUserInfo.AddHunterGold(iDropItemCount);
                        m_pGamePlayUI.AddEditUILabelTextNumber("txt_gold", 0f, 1f, CSingleton<CClient>.Instance.pUser.pUserInfo.GetPrevHunterGold(), CSingleton<CClient>.Instance.pUser.pUserInfo.GetHunterGold());
                    }
                    else
                    {
                        eType = pItemControl.GetItemType(iDropItem);
                        // A group reward is replaced by one random member of the group.
                        // Random.Range with ints excludes the upper bound, so every member index
                        // is reachable.
                        if (eType == CItem.e_Type.group)
                        {
                            stGroupInfo sGroup = pItemControl.GetGroupInfo(iDropItem);
                            iDropItem = sGroup.lstItem[Random.Range(0, sGroup.lstItem.Count)];
                        }
                        CSingleton<CClient>.Instance.pUser.pUserInfo.AddGetItem(iDropItem, iDropItemCount);
                    }
                }
            }
            m_iPrevGoldProgress = m_iGoldProgress;

            // Raises the user's best-round record for the matching dungeon type, never lowering
            // it.
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold)
            {
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxGoldDungeonRound < m_iGoldProgress)
                    CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxGoldDungeonRound = m_iGoldProgress;
            }
            else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp)
            {
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxExpDungeonRound < m_iGoldProgress)
                    CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxExpDungeonRound = m_iGoldProgress;
            }
            else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
            {
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxIllusionDungeonRound < m_iGoldProgress)
                    CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxIllusionDungeonRound = m_iGoldProgress;
            }
        }

        // Remaining HP is the cumulative threshold minus the rounded damage. If it exceeds the
        // step's own threshold, it is capped at that threshold when the table ran out, and set to
        // 0 otherwise, so the bar never overfills.
        int iHP = (iProgress - (int)CDefine.ToHalfAdjust(dUnitDamage, 0));
        // 마지막 보스몹 남았을 경우, 수치를 표시하기 위함
        if (bActive)
        {
            if (iPrevHP < iHP)
                iHP = iPrevHP;
        }
        else
        {
            // 끝일 경우, 수치가 변하면 안됨.
            if (iPrevHP < iHP)
                iHP = 0;
        }

        // Fill is remaining over threshold. txt_target shows the threshold and txt_point shows the
        // damage dealt into this step. In the 450-damage example these are 300 and 150.
        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), CDefine.CalPercent(iPrevHP, iHP));
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_target", strIndex), m_pGamePlayUI.SbString(m_pGamePlayUI.InsertComma(iPrevHP.ToString())));
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_point", strIndex), m_pGamePlayUI.SbString(m_pGamePlayUI.InsertComma((iPrevHP - iHP).ToString())));

        // The back fill animates only when remaining HP fell since the previous call. A rise, such
        // as moving to a new step, just snaps the front fill.
        if (iHP < m_iGoldPrevHP)
            m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill_back", strIndex), 0f, 1f, CDefine.CalPercent(iPrevHP, m_iGoldPrevHP), CDefine.CalPercent(iPrevHP, iHP));

        m_iGoldPrevHP = iHP;

        // 꽥하기 표시
        // 골드 또는, 경험치에서 확률 계산
        if (pAttack != null)
        {
            // Drops spawn only when an attacker is given. On gold maps Random.Range(0, 1000)
            // yields 0-999, and values up to 200 pass, which is 201 in 1000 or 20.1 percent. On
            // exp maps drops spawn only on calls that paid out a step.
            if ((pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold && Random.Range(0, 1000) <= 200) ||
                (pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp && bCheckActive != false))
            {
                int iDropItemCheckCount = 0;

                // Integer Random.Range(3, 5) gives 3 or 4 drop visuals on gold maps. On exp maps
                // the count is the last reward amount read.
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold)
                    iDropItemCheckCount = Random.Range(3, 5);
                else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp)
                    iDropItemCheckCount = iDropItemCount;

                List<Vector3> lstRandomPosition = new List<Vector3>();
                // Offsets cycle around the unit by drop number, each 0.1-0.3 units away. Multiples
                // of 4 go to +x, else multiples of 3 to +z, else even numbers to -x, and the rest
                // to -z. For four drops the order is -z, -x, +z, +x.
                for (int i = 1; i <= iDropItemCheckCount; ++i)
                {
                    if (i % 4 == 0)
                        lstRandomPosition.Add(new Vector3(Random.Range(0.1f, 0.3f), 0f, 0f));
                    else if (i % 3 == 0)
                        lstRandomPosition.Add(new Vector3(0f, 0f, Random.Range(0.1f, 0.3f)));
                    else if (i % 2 == 0)
                        lstRandomPosition.Add(new Vector3(-Random.Range(0.1f, 0.3f), 0f, 0f));
                    else if (i % 1 == 0)
                        lstRandomPosition.Add(new Vector3(0f, 0f, -Random.Range(0.1f, 0.3f)));
                }

                CItemManager pItemManager = Manager(EManagerID.MI_ITEM_MANAGER) as CItemManager;
                stDropItem stItem = pItemControl.GetDropItemIndex(iDropItem);
                // Drop i starts i × 0.1 seconds later, from the attacker's position toward its
                // offset, using the reward item's drop data.
                for (int i = 0; i < iDropItemCheckCount; ++i)
                    pItemManager.CreateDropItem((i * 0.1f), pUnit.iIndex, lstRandomPosition[i], pAttack.pVisual.pTransform.position, stItem);
            }
        }
    }
    public void OffAllParticle()
    {
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("FX_set"), false);
    }
    /// <summary>
    /// Keeps one ammo widget per player, with the user sequence number as suffix. It shows
    /// btChargeCount as the sprite "num_N" and enables the "on" sprite only for a non-zero count.
    /// </summary>
    public void UpdatePicaBullet(CUnit pUnit)
    {
        string strIndex = pUnit.pUser.lUserSeq.ToString();

        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString("pica_bullet(Clone)", strIndex)) == null)
        {
            GameObject goPicaBullet = Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/pica_bullet")) as GameObject;
            m_pGamePlayUI.AddDynamicUI(goPicaBullet.transform, "Anchor", strIndex);
        }
        m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("pica_number", strIndex), m_pGamePlayUI.SbString(m_pGamePlayUI.SbString("num_", pUnit.pPlayerInfo.btChargeCount)));
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("pica_sprite_on", strIndex), pUnit.pPlayerInfo.btChargeCount != 0);

        // Placement falls back through three options: the head socket, then the move position
        // raised by the unit height, then the raw move position.
        Vector3 v3Position = pUnit.pMove.vPosition;

        if (pUnit != null && pUnit.pUnitInfo != null)
        {
            if (pUnit.pVisual != null && pUnit.pVisual.dicBipSocket != null && pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
                v3Position = pUnit.pVisual.dicBipSocket["Bip01 Head"].position;
            else if (pUnit.pMove != null)
                v3Position = pUnit.pMove.vPosition + new Vector3(0, pUnit.GetHeight(), 0);
        }

        CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
        // Convert3Dto2D writes into the shared CDefine.v3Temp, so the value is read back
        // immediately. The widget sits 45 left of and 50 above the projected head point.
        pCameraManager.Convert3Dto2D(v3Position, ref CDefine.v3Temp);
        CDefine.v3Temp.x -= 45;
        CDefine.v3Temp.y += 50;
        m_pGamePlayUI.SetLocalPosition(m_pGamePlayUI.SbString("pica_bullet(Clone)", strIndex), CDefine.v3Temp);
    }

    /// <summary>
    /// Creates a flat shadow from a pooled visual: x and z are scaled by fShadowScale, y stays 1,
    /// and it is parented under dynamicUIShadow. A scale of exactly 0 means no shadow and returns
    /// null.
    /// </summary>
    public CVisual CreateAttachShadow(CUnit pUnit, CMissile pMissile, string strPrefab, float fShadowScale = 1f)
    {
        if (fShadowScale == 0f)
            return null;
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        CVisual pShadow = pVisualManager.AddNotUseVisual(strPrefab);
        CDefine.v3Temp.x = CDefine.v3Temp.z = fShadowScale;
        CDefine.v3Temp.y = 1f;
        pVisualManager.SetScale(pShadow.sVisualIndex, CDefine.v3Temp);
        pShadow.pTransform.parent = m_goDynamicShadow.transform;
        // For the known prefabs, the child UISprite is stored in the unit's slot if a unit is
        // given, otherwise in the missile's slot, with full alpha (0.785 for the 3v3 mark). Other
        // prefab paths still get a shadow but store no sprite.
        switch(strPrefab)
        {
            case "Prefabs/FX/FX_blackshadow":
                if (pUnit != null)
                {
                    pUnit.pVisual.uiSpriteShadow = pShadow.pGameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
                    pUnit.pVisual.uiSpriteShadow.alpha = 1f;
                }
                else if (pMissile != null)
                {
                    pMissile.pVisual.uiSpriteShadow = pShadow.pGameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
                    pMissile.pVisual.uiSpriteShadow.alpha = 1f;
                }
                break;
            case "Prefabs/FX/FX_arrowshadow":
            case "Prefabs/FX/FX_goblin_shadow":
            case "Prefabs/FX/FX_boss_shadow":
                if (pUnit != null)
                {
                    pUnit.pVisual.uiSpriteArrow = pShadow.pGameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
                    pUnit.pVisual.uiSpriteArrow.alpha = 1f;
                }
                else if (pMissile != null)
                {
                    pMissile.pVisual.uiSpriteArrow = pShadow.pGameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
                    pMissile.pVisual.uiSpriteArrow.alpha = 1f;
                }
                break;
            case "Prefabs/FX/FX_3v3shadow":
                if (pUnit != null)
                {
                    pUnit.pVisual.uiSprite3v3Mark = pShadow.pGameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
                    pUnit.pVisual.uiSprite3v3Mark.alpha = 0.785f;
                }
                else if (pMissile != null)
                {
                    pMissile.pVisual.uiSprite3v3Mark = pShadow.pGameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
                    pMissile.pVisual.uiSprite3v3Mark.alpha = 0.785f;
                }
                break;
        }
        return pShadow;
    }

    /// <summary>
    /// Grounds a shadow under an explicit point: x and z are kept, and y comes from the closest
    /// NavMesh point within 100 units. If sampling fails, the point's own y is used.
    /// </summary>
    public void UpdatePositionToShadow(CVisual pShadow, CVisual pParentVisual, Vector3 v3Position)
    {
        if (pShadow == null)
            return;
        if (pParentVisual == null)
            return;

        Vector3 v3Pos = v3Position;
        if (NavMesh.SamplePosition(v3Pos, out CDefine.pNavMeshHit, 100, NavMesh.AllAreas))
        {
            v3Pos.y = CDefine.pNavMeshHit.position.y;
        }
        pShadow.pTransform.position = v3Pos;
    }
    /// <summary>
    /// Same grounding, using the parent visual's current position as the point.
    /// </summary>
    public void UpdatePositionToShadow(CVisual pShadow, CVisual pParentVisual)
    {
        if (pShadow == null)
            return;
        if (pParentVisual == null)
            return;

        Vector3 v3Position = pParentVisual.pTransform.position;
        if (NavMesh.SamplePosition(v3Position, out CDefine.pNavMeshHit, 100, NavMesh.AllAreas))
        {
            v3Position.y = CDefine.pNavMeshHit.position.y;
        }
        pShadow.pTransform.position = v3Position;
    }

    public CVisual CreateAttachDangerMark(CUnit pUnit, CMissile pMissile)
    {
        return null;
    }
    public void UpdatePositionToDangerMark(CVisual pDangerMark, CMove pMove, CVisual pParentVisual, CUnit pUnit = null, CMissile pMissile = null)
    {
    }

    /// <summary>
    /// Registers a floating number at a fixed world point. The widget is hidden and any pending
    /// fade is cancelled here. UpdataDamageUI shows it and writes iDamage on the next tick. With
    /// bPostProcess the entry is back-dated 5 s, so that first update retires it instead.
    /// </summary>
    public void AddDamage2DUI(string strUI, CUnit pUnit, Vector3 v3Pos, int iDamage, cGameText.e_Type eType = cGameText.e_Type.none, bool bFury = false, bool bPostProcess = false)
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

        CVisual pUIText = pVisualManager.AddNotUseVisual(strUI);
        GameObject goUIText = pUIText.pGameObject;
        string strIndex = string.Empty;
        // A pooled object keeps its "|N" name after its first registration, so only a fresh one is
        // attached to dynamicUIPanel with a new suffix. Either way the suffix is read back from
        // the name.
        if (goUIText.name.Contains("|") == false)
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUIPanel", strIndex);
        }
        // Takes the name from the first '|' to the end. For example, "UISprite_damage|12" yields
        // "|12".
        int iIndex = goUIText.name.IndexOf("|");
        strIndex = goUIText.name.Substring(iIndex, goUIText.name.Length - iIndex);

        m_pGamePlayUI.ActiveUI(goUIText.name, false);
        m_pGamePlayUI.DeleteFadeUI(goUIText.name);

        cGameText ui = new cGameText();
        ui.fTime = Time.time;
        ui.pVisual = pUIText;
        ui.pUnit = pUnit;
        ui.v3Position = v3Pos;
        ui.iDamage = iDamage;
        ui.eType = eType;
        ui.strIndex = strIndex;
        ui.bFury = bFury;

        m_lstDamageUI.Add(ui);
        ++m_iDamageUICount;

        // Applied after the entry is already in the list. The back-dated fTime makes fTime + 1.4
        // already past when UpdataDamageUI next runs.
        if (bPostProcess)
            ui.fTime = Time.time - 5f;
    }
    /// <summary>
    /// Expires only the first entry in list order that belongs to this unit, whatever its type, by
    /// zeroing its time. UpdataDamageUI retires it on the next tick.
    /// </summary>
    public void TimeOverHpBar2DUI(CUnit pUnit)
    {
        if (m_lstDamageUI.Count > 0f && pUnit != null)
        {
            for(int i=0;i<m_lstDamageUI.Count;i++)
            {
                if (m_lstDamageUI[i].pUnit == null)
                    continue;

                if (m_lstDamageUI[i].pUnit.iIndex == pUnit.iIndex)
                {
                    m_lstDamageUI[i].fTime = 0f;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Shows an item pickup tag. Every label gets strSprite, the widget is placed from the
    /// projected point 1.5 above Bip01 and moved 70 lower on screen, and only the slot sprite
    /// matching the item's type is enabled and set to its icon. Group items enable no slot sprite.
    /// </summary>
    public void AddItem2DUI(string strUI, CUnit pUnit = null,int iItemIndex =0, string strSprite = "")
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

        CVisual pUIText = pVisualManager.AddNotUseVisual(strUI);
        GameObject goUIText = pUIText.pGameObject;
        string strIndex = string.Empty;
        if (goUIText.name.Contains("|") == false)
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUIPanel", strIndex);
        }
        int iIndex = goUIText.name.IndexOf("|");
        strIndex = goUIText.name.Substring(iIndex, goUIText.name.Length - iIndex);

        cGameText ui = new cGameText();
        ui.fTime = Time.time;
        ui.pVisual = pUIText;
        ui.pUnit = pUnit;
        // Registered as a damage entry, so UpdataDamageUI re-projects v3Position each tick without
        // the 70-pixel offset, and writes the default iDamage of 0 into UISprite_num on its first
        // update.
        ui.eType = cGameText.e_Type.damage;
        ui.fHP = 0f;
        ui.fMaxHP = 0f;
        UILabel uiLabel = null;
        for (int i = 0; i < pUIText.lstUILabel.Count; ++i)
        {
            uiLabel = pUIText.lstUILabel[i];
            if (uiLabel == null)
                continue;
            uiLabel.text = strSprite;
        }
        // Without a Bip01 socket the widget keeps its pooled position and v3Position stays zero.
        if (pUnit.pVisual.dicBipSocket != null && pUnit.pVisual != null && pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
        {
            ui.v3Position = pUnit.pVisual.dicBipSocket["Bip01"].position;
            ui.v3Position.y += 1.5f;
            CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
            pCameraManager.Convert3Dto2D(ui.v3Position, ref CDefine.v3Temp);
            CDefine.v3Temp.y -= 70;
            m_pGamePlayUI.SetLocalPosition(ui.pVisual.pGameObject.name, CDefine.v3Temp);
        }

        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CItem.e_Type eType = pItemControl.GetItemType(iItemIndex);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_rune", strIndex), eType == CItem.e_Type.rune);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_material", strIndex), eType == CItem.e_Type.material);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_etc", strIndex), eType == CItem.e_Type.etc);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_part", strIndex), eType == CItem.e_Type.part);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_relic", strIndex), eType == CItem.e_Type.relic);

        switch (eType)
        {
            case CItem.e_Type.rune:
                stRuneInfo sRune = pItemControl.GetRuneInfo(iItemIndex);
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_rune", strIndex), sRune.strIcon);
                break;

            case CItem.e_Type.material:
                stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(iItemIndex);
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_material", strIndex), sMaterial.strIcon);
                break;

            case CItem.e_Type.etc:
                stEtcInfo sEtc = pItemControl.GetEtcInfo(iItemIndex);
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_etc", strIndex), sEtc.strIcon);
                break;

            case CItem.e_Type.part:
                stPartInfo sPart = pItemControl.GetPartInfo(iItemIndex);
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_part", strIndex), sPart.strIcon);
                break;

            case CItem.e_Type.relic:
                stRelicInfo sRelic = pItemControl.GetRelicInfo(iItemIndex);
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_relic", strIndex), sRelic.strIcon);
                break;
        }
        ui.strIndex = strIndex;
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt2D", strIndex), strSprite);
        m_lstDamageUI.Add(ui);
        ++m_iDamageUICount;

    }
    /// <summary>
    /// Creates or refreshes a unit-bound widget. For hpbar it first returns for non-user units
    /// having the nonetargetOn monster skill. If the same unit already has a bar from the same
    /// prefab, it only resets that bar's age and HP values, so one bar per unit stays alive as long
    /// as hits come within 1.4 s of each other.
    /// </summary>
    public void AddText2DUI(string strUI, CUnit pUnit = null, CUIManager.cGameText.e_Type eType = CUIManager.cGameText.e_Type.none, string strSprite = "game_over", bool bPostProcess = false, float fHP = 0f, float fMaxHP = 0f)
    {
        if(eType == cGameText.e_Type.hpbar)
        {
            if (pUnit != null && pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null)
                return;

            if (m_lstDamageUI.Count > 0f && pUnit != null)
            {
                for (int i=0;i<m_lstDamageUI.Count;++i)
                {
                    if (m_lstDamageUI[i].pUnit == null)
                        continue;

                    if (m_lstDamageUI[i].pUnit.iIndex == pUnit.iIndex && m_lstDamageUI[i].pVisual.strPath == strUI)
                    {
                        cGameText uiFound = m_lstDamageUI[i];
                        uiFound.fTime = Time.time;
                        uiFound.fHP = fHP;
                        uiFound.fMaxHP = fMaxHP;
                        return;
                    }
                }
            }
        }

        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

        CVisual pUIText = pVisualManager.AddNotUseVisual(strUI);
        GameObject goUIText = pUIText.pGameObject;
        string strIndex = string.Empty;
        if (goUIText.name.Contains("|") == false)
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUIPanel", strIndex);
        }
        int iIndex = goUIText.name.IndexOf("|");
        strIndex = goUIText.name.Substring(iIndex, goUIText.name.Length - iIndex);

        cGameText ui = new cGameText();
        ui.fTime = Time.time;
        ui.pVisual = pUIText;
        ui.pUnit = pUnit;
        ui.eType = eType;
        ui.fHP = fHP;
        ui.fMaxHP = fMaxHP;
        // A new hpbar starts hidden and UpdataDamageUI shows it with its first fill. A text widget
        // gets strSprite in every label and is placed 70 below the projected Bip01 point.
        if (eType == cGameText.e_Type.hpbar)
        {
            m_pGamePlayUI.ActiveUI(goUIText.name, false);
        }
        else if (eType == cGameText.e_Type.text)
        {
            UILabel uiLabel = null;
            for (int i=0;i<pUIText.lstUILabel.Count;++i)
            {
                uiLabel = pUIText.lstUILabel[i];
                if (uiLabel == null)
                    continue;
                uiLabel.text = strSprite;
            }
            if (pUnit.pVisual.dicBipSocket != null && pUnit.pVisual != null && pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
            {
                ui.v3Position = pUnit.pVisual.dicBipSocket["Bip01"].position;
                CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                pCameraManager.Convert3Dto2D(ui.v3Position, ref CDefine.v3Temp);
                CDefine.v3Temp.y -= 70;
                m_pGamePlayUI.SetLocalPosition(ui.pVisual.pGameObject.name, CDefine.v3Temp);
            }
        }

        ui.strIndex = strIndex;
        // The UISprite_txt2D label receives strSprite for every type, including hpbar entries.
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt2D", strIndex), strSprite);
        m_lstDamageUI.Add(ui);
        ++m_iDamageUICount;

        // As in AddDamage2DUI, bPostProcess back-dates the entry so it is retired on the next
        // update.
        if (bPostProcess)
            ui.fTime = Time.time - 5f;
    }

    /// <summary>
    /// Spawns a pooled effect at a world point and schedules its release. Returns null for an empty
    /// path, and otherwise returns whatever AddNotUseVisual gave.
    /// </summary>
    public CVisual AddDamageFX(string strFX, Vector3 v3Position, float fScale = 0f, float _fDurationTime = 0f, bool bReplay = false, bool bNoCameraRotation = false)
    {
        if(string.IsNullOrEmpty(strFX))
            return null;
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        CVisual pDamageFX = pVisualManager.AddNotUseVisual(strFX, false, v3Position);
        if (pDamageFX != null)
        {
            pVisualManager.SetPosition(pDamageFX.sVisualIndex, v3Position);
            CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;

            // Release delay is the explicit duration, else the particle system's own duration,
            // else 2 seconds.
            float fDurationTime = _fDurationTime;
            if (fDurationTime == 0f)
                fDurationTime = pVisualManager.GetParticleDurationTime(pDamageFX.sVisualIndex);
            if (fDurationTime == 0f)
                fDurationTime = 2f;
            // A scale of 0 means leave the transform at 1. Any other value scales both the
            // transform and the particles.
            if (fScale == 0f)
                pVisualManager.SetScale(pDamageFX.sVisualIndex, 1f);
            else
                pVisualManager.SetScale(pDamageFX.sVisualIndex, fScale);
            pVisualManager.SetParticleScale(pDamageFX.sVisualIndex, fScale);
        
            COptionControl pOptionControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
            // On the low graphics option the effect is switched to its reduced particle setup.
            if (pOptionControl.eGraphic == COptionControl.E_GRAPHIC.GRAPHIC_LOW)
            {
                pVisualManager.SetLowGraphicParticle(pDamageFX.sVisualIndex);
            }
            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fDurationTime, 0f, pDamageFX.sVisualIndex, false));
            // Only the exact warning path is parented to dynamicUIWarning. Every other effect goes
            // under ModelMissile.
            if (strFX == "Prefabs/FX/Fx_warning")
                pDamageFX.pTransform.parent = m_goDynamicWarning.transform;
            else
                pDamageFX.pTransform.parent = m_goModelMissile.transform;
            // A camera-facing component is added once per pooled object and then reused, unless
            // the caller asked for no camera rotation.
            if (!bNoCameraRotation && pDamageFX.pRotationToCamera == null)
            {
                pDamageFX.pRotationToCamera = pDamageFX.pGameObject.AddComponent(typeof(CRotationToCamera)) as CRotationToCamera;
                CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                pDamageFX.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
            }

            // The coin effect plays its animation and stops it 0.9 s later, independent of the
            // release time.
            if (strFX == "Prefabs/FX/obj_Coin_02")
            {
                pVisualManager.AnimationPlay(pDamageFX.sVisualIndex, "obj_Coin_02");
                pTriggerManager.CreateTrigger(new CTriggerAnimationStop(Time.time + 0.9f, 0f, 0, "obj_Coin_02", pDamageFX.sVisualIndex));
            }

            // For warning, net and cyclone effects, a non-zero scale is re-applied to x and z
            // only, with y at 1, so these ground decals stay flat.
            if(fScale != 0f)
            {
                if(strFX.Contains("Prefabs/FX/Fx_warning")|| strFX.Contains("Prefabs/Missile/net_02") || strFX.Contains("Prefabs/Missile/Cyclone_red1"))
                {
                    CDefine.v3Temp.x = CDefine.v3Temp.z = fScale;
                    CDefine.v3Temp.y = 1f;
                    pVisualManager.SetScale(pDamageFX.sVisualIndex, CDefine.v3Temp);
                }
            }
        }
        return pDamageFX;
    }
    /// <summary>
    /// Pops a short world-space label 0.5 above the unit's height on layer 0. It is shown,
    /// scheduled off after 0.4 s, tweened and turned to face the main camera. Its list entry has
    /// type none, so UpdataDamageUI only ages it out.
    /// </summary>
    public void Count3DText(string strUI, CUnit pUnit, string strUISprite)
    {
        Vector3 v3Position = pUnit.pMove.vPosition;
        v3Position.y += pUnit.GetHeight() + 0.5f;
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

        CVisual pUIText = pVisualManager.AddNotUseVisual(strUI);
        GameObject goUIText = pUIText.pGameObject;
        string strIndex = string.Empty;
        if (goUIText.name.Contains("|") == false)
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUISprite", strIndex);
        }

        int iIndex = goUIText.name.IndexOf("|");
        strIndex = goUIText.name.Substring(iIndex, goUIText.name.Length - iIndex);

        m_pGamePlayUI.SetLayer(goUIText.name, 0);
        m_pGamePlayUI.SetLayer(m_pGamePlayUI.SbString("UISprite_txt", strIndex), 0);

        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt", strIndex), strUISprite);
        m_pGamePlayUI.SetLocalPosition(goUIText.name, v3Position);
        m_pGamePlayUI.ActiveUI(goUIText.name, true, false);
        m_pGamePlayUI.ActiveUI(goUIText.name, false, false, 0.4f);
        m_pGamePlayUI.SetTweenerEnable(goUIText.name, true, false);

        if (pUIText.pRotationToCamera == null)
        {
            pUIText.pRotationToCamera = pUIText.pGameObject.AddComponent(typeof(CRotationToCamera)) as CRotationToCamera;
            CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
            pUIText.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        }

        cGameText ui = new cGameText();
        ui.fTime = Time.time;
        ui.pVisual = pUIText;
        ui.strIndex = strIndex;
        m_lstDamageUI.Add(ui);
        ++m_iDamageUICount;
    }

    /// <summary>
    /// Same as Count3DText but at a given point, tinted, rising toward the top center over 1 s with
    /// a 0.5 offset, and hidden after 1 s.
    /// </summary>
    public void Add3DText(string strUI, Vector3 v3Position, string strUISprite, Color color, bool bReplay = false)
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

        CVisual pUIText = pVisualManager.AddNotUseVisual(strUI);
        GameObject goUIText = pUIText.pGameObject;
        string strIndex = string.Empty;
        if (goUIText.name.Contains("|") == false)
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUISprite", strIndex);
        }

        int iIndex = goUIText.name.IndexOf("|");
        strIndex = goUIText.name.Substring(iIndex, goUIText.name.Length - iIndex);

        m_pGamePlayUI.SetLayer(goUIText.name, 0);
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt", strIndex), strUISprite);
        m_pGamePlayUI.SetLocalPosition(goUIText.name, v3Position);
        m_pGamePlayUI.AddMovingUI(goUIText.name, 0f, 1f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, 0.5f, false, true, true);
        m_pGamePlayUI.ActiveUI(goUIText.name, true, false);
        m_pGamePlayUI.ActiveUI(goUIText.name, false, false, 1f);
        m_pGamePlayUI.SetTweenerEnable(goUIText.name, true, false);
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("UISprite_txt", strIndex), color);


        if (pUIText.pRotationToCamera == null)
        {
            pUIText.pRotationToCamera = pUIText.pGameObject.AddComponent(typeof(CRotationToCamera)) as CRotationToCamera;
            CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
            pUIText.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        }

        cGameText ui = new cGameText();
        ui.fTime = Time.time;
        ui.pVisual = pUIText;
        ui.strIndex = strIndex;
        m_lstDamageUI.Add(ui);
        ++m_iDamageUICount;
    }

    /// <summary>
    /// Places a damage-set prefab at a world point with an upward motion but leaves it hidden. Its
    /// type-none entry is activated by UpdataDamageUI on the next tick, which writes no number for
    /// that type.
    /// </summary>
    public void AddDamageText(Vector3 v3Position, int iDamage)
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

        CVisual pUIText = pVisualManager.AddNotUseVisual("Prefabs/UI/UISprite_damage_set");
        GameObject goUIText = pUIText.pGameObject;
        string strIndex = string.Empty;
        if (goUIText.name.Contains("|") == false)
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUISprite", strIndex);
        }

        int iIndex = goUIText.name.IndexOf("|");
        strIndex = goUIText.name.Substring(iIndex, goUIText.name.Length - iIndex);

        m_pGamePlayUI.SetLayer(goUIText.name, 0);
        m_pGamePlayUI.SetLocalPosition(goUIText.name, v3Position);
        m_pGamePlayUI.AddMovingUI(goUIText.name, 0f, 1f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, 0.5f, false, true, true);
        m_pGamePlayUI.ActiveUI(goUIText.name, false);

        if (pUIText.pRotationToCamera == null)
        {
            pUIText.pRotationToCamera = pUIText.pGameObject.AddComponent(typeof(CRotationToCamera)) as CRotationToCamera;
            CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
            pUIText.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        }

        cGameText ui = new cGameText();
        ui.fTime = Time.time;
        ui.pVisual = pUIText;
        ui.strIndex = strIndex;
        m_lstDamageUI.Add(ui);
        ++m_iDamageUICount;
    }
    /// <summary>
    /// Shows a get-item effect under ModelMissile and returns it to the pool fTime seconds later.
    /// </summary>
    public void AddGetItemFx(string strUI, Vector3 v3Position, float fTime)
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        CVisual pGetFX = pVisualManager.AddNotUseVisual(strUI);
        if (pGetFX != null)
        {
            pGetFX.pTransform.parent = m_goModelMissile.transform;
            pVisualManager.SetPosition(pGetFX.sVisualIndex, v3Position);
            CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, pGetFX.sVisualIndex, false));
        }
    }
    /// <summary>
    /// Keeps one head effect per unit and prefab. If the unit already has a child from strUI, only
    /// its release timer is replaced when fRemoveTime is non-zero. Otherwise a new visual follows
    /// the unit's strBip socket (always the head for user units) and its index is returned. Returns
    /// 0 whenever no new visual was made, including reuse.
    /// </summary>
    public short AddHeadFx(CUnit pUnit, string strUI, string strBip = "", float fScale = 1f, bool bCalPos = true, bool bAnim = true, float fRemoveTime = 0f)
    {
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            strBip = "Bip01 Head";

        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        short sVisual = pVisualManager.GetChildIndex(pUnit.sVisualIndex, strUI);

        if (sVisual != 0)
        {
            if (fRemoveTime != 0f)
            {
                CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                // The old release trigger is removed before the new one is created, so only the
                // latest timer applies.
                pTriggerManager.RemoveTrigger(sVisual, typeof(CTriggerSetUseVisual));
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fRemoveTime, 0f, sVisual, false));
            }
        }
        else
        {
            CVisual pHeadFX = pVisualManager.AddNotUseVisual(strUI);
            if (pHeadFX != null)
            {
                // The follower component is added once per pooled object and then reused.
                if (pHeadFX.pStunStartPosition == null)
                    pHeadFX.pStunStartPosition = pHeadFX.pGameObject.AddComponent(typeof(CStunStartPosition)) as CStunStartPosition;

                pVisualManager.SetScale(pHeadFX.sVisualIndex, fScale);
                pVisualManager.SetParticleScale(pHeadFX.sVisualIndex, fScale);

                pHeadFX.pStunStartPosition.SetParentUnit(pUnit, strBip, bCalPos);

                pVisualManager.AddChild(pUnit.sVisualIndex, pHeadFX.sVisualIndex);
                pHeadFX.pTransform.parent = m_goModelMissile.transform;
                pHeadFX.pTransform.localRotation = Quaternion.identity;

                // The spinning "Turn" animation runs at speed 1 when bAnim is set. A zero
                // fRemoveTime schedules no release, so the effect stays until removed elsewhere.
                if (bAnim)
                    pVisualManager.AnimationSpeed(pHeadFX.sVisualIndex, "Turn", 1f);
                if (fRemoveTime != 0f)
                {
                    CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                    pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fRemoveTime, 0f, pHeadFX.sVisualIndex, false));
                }
                return pHeadFX.sVisualIndex;
            }
        }
        return 0;
    }
    /// <summary>
    /// Same one-per-unit rule as AddHeadFx, for stun stars, but a new star always gets a release
    /// timer. Tall units scale it up by height / 3; for example, a height of 4.5 gives 1.5×, while
    /// heights up to 3 keep the base scale.
    /// </summary>
    public void AddStunStar(CUnit pUnit, string strUI, Vector3 v3Position, float fTime, string strBip = "", float fSpeed = 1f)
    {
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            strBip = "Bip01 Head";

        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        short sVisual = pVisualManager.GetChildIndex(pUnit.sVisualIndex, strUI);
        if (sVisual != 0)
        {
            if (fTime != 0f)
            {
                CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                pTriggerManager.RemoveTrigger(sVisual, typeof(CTriggerSetUseVisual));
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, sVisual, false));
            }
        }
        else
        {
            CVisual pStunFX = pVisualManager.AddNotUseVisual(strUI);
            if (pStunFX != null)
            {
                pStunFX.pTransform.localScale = pStunFX.v3Scale;
                if (pUnit.GetHeight()/3f > 1f)
                    pStunFX.pTransform.localScale *= (pUnit.GetHeight() / 3f);

                if (pStunFX.pStunStartPosition == null)
                    pStunFX.pStunStartPosition = pStunFX.pGameObject.AddComponent(typeof(CStunStartPosition)) as CStunStartPosition;

                pStunFX.pStunStartPosition.SetParentUnit(pUnit, strBip);

                pVisualManager.AddChild(pUnit.sVisualIndex, pStunFX.sVisualIndex);
                pStunFX.pTransform.parent = m_goModelMissile.transform;
                pVisualManager.AnimationSpeed(pStunFX.sVisualIndex, "Turn", fSpeed);
                CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, pStunFX.sVisualIndex, false));
            }
        }
    }
    /// <summary>
    /// Same one-per-unit rule for a tentacle, sized by the unit height and placed at its feet.
    /// </summary>
    public void AddTentacle(string strUI, CUnit pUnit, float fTime)
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        short sVisual = pVisualManager.GetChildIndex(pUnit.sVisualIndex, strUI);
        if (sVisual != 0)
        {
            if (fTime != 0f)
            {
                CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                pTriggerManager.RemoveTrigger(sVisual, typeof(CTriggerSetUseVisual));
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, sVisual, false));
            }
        }
        else
        {
            CVisual pTentacle = pVisualManager.AddNotUseVisual(strUI);
            if (pTentacle != null)
            {
                float fScale = pUnit.GetHeight();
                pVisualManager.SetPosition(pTentacle.sVisualIndex, pUnit.pMove.vPosition);
                pVisualManager.SetScale(pTentacle.sVisualIndex, fScale);

                pVisualManager.AnimationPlay(pTentacle.sVisualIndex, "Tentacle_up");
                // Queues one idle loop per 0.2 seconds of duration after the rise animation. fTime
                // 2 queues 10 idles, and fTime 1.3 queues 7 because the loop runs while i < 6.5.
                for (int i = 0; i < (fTime * 5f); ++i)
                    pVisualManager.AnimationPlayQueued(pTentacle.sVisualIndex, "Tentacle_idle");

                pVisualManager.AddChild(pUnit.sVisualIndex, pTentacle.sVisualIndex);
                CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, pTentacle.sVisualIndex, false));
            }
        }
    }
    /// <summary>
    /// Delayed form of Add2DInGameUI, run as a coroutine.
    /// </summary>
    public IEnumerator Add2DInGameUI(float fDelay, string strParent, string strUI, UITweener.Style uiStyle, float fActiveTime = 0f, bool bPostProcess = false)
    {
        yield return new WaitForSeconds(fDelay);
        Add2DInGameUI(strParent, strUI, uiStyle, fActiveTime, bPostProcess);
    }
    /// <summary>
    /// Shows a prefab as a single named clone. "Prefabs/FX/pvp_ready_set" becomes
    /// "pvp_ready_set(Clone)", so only one instance per prefab file name exists.
    /// </summary>
    public void Add2DInGameUI(string strParent, string strUI, UITweener.Style uiStyle, float fActiveTime = 0f, bool bPostProcess = false)
    {
        string[] strArray = strUI.Split('/');
        string strName = strArray[strArray.Length - 1];

        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString(strName ,"(Clone)")) == null)
        {
            GameObject goUI = Object.Instantiate(ResourceSwitcher.Load(strUI)) as GameObject;
            m_pGamePlayUI.AddDynamicUI(goUI.transform, strParent, string.Empty);
            // With bPostProcess, a freshly created clone is only preloaded hidden, and the tween
            // is not started.
            if (bPostProcess)
            {
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strName, "(Clone)"), false);
                return;
            }
        }
        // Toggling off and then on restarts the widget's tweens. A positive fActiveTime schedules
        // it off again after that many seconds.
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strName, "(Clone)"), false);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strName, "(Clone)"), true);
        m_pGamePlayUI.SetTweenerStyle(m_pGamePlayUI.SbString(strName, "(Clone)"), uiStyle);
        if (fActiveTime > 0f)
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strName, "(Clone)"), false, false, fActiveTime);
        m_pGamePlayUI.SetTweenerEnable(m_pGamePlayUI.SbString(strName, "(Clone)"), true, false);
    }
    /// <summary>
    /// Removes the clone only while it is active. An inactive one stays registered.
    /// </summary>
    public void Remove2DInGameUI(string strUI)
    {
        if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString(strUI, "(Clone)")))
        {
            m_pGamePlayUI.RemoveDynamicUI(m_pGamePlayUI.SbString(strUI, "(Clone)"));
        }
    }
    /// <summary>
    /// Removes every tracked widget from the UI and destroys its GameObject. The timed path in
    /// UpdataDamageUI instead returns visuals to the pool with SetUseVisual(false).
    /// </summary>
    public void ClearDamageUI()
    {
        while (m_lstDamageUI.Count > 0)
        {
            cGameText ui = m_lstDamageUI[0];
            m_pGamePlayUI.RemoveDynamicUI(ui.pVisual.pGameObject.name);
            Object.Destroy(ui.pVisual.pGameObject);
            m_lstDamageUI.RemoveAt(0);
        }
        m_lstDamageUI.Clear();
    }
    /// <summary>
    /// Animates txt_gold from the previous to the current hunter gold value.
    /// </summary>
    public void UpdateGold()
    {
        m_pGamePlayUI.AddEditUILabelTextNumber("txt_gold", 0f, 1f, CSingleton<CClient>.Instance.pUser.pUserInfo.GetPrevHunterGold(), CSingleton<CClient>.Instance.pUser.pUserInfo.GetHunterGold());
    }
    /// <summary>
    /// Queues a fade on each entry that is not already fading, whose type equals eType, whose
    /// prefab path equals strUI (or strUI is empty), and whose unit matches. A null unit on either
    /// side counts as a match. Faded entries stay listed until their 1.4-second age retires them.
    /// </summary>
    public void FadeOutDamageUI(string strUI, CUnit pUnit = null, cGameText.e_Type eType = CUIManager.cGameText.e_Type.none, float fDelay = 0f, float fFadeTime = 1f)
    {
        cGameText tText;
        for (int i = 0; i < m_lstDamageUI.Count; ++i)
        {
            tText = m_lstDamageUI[i];
            if (tText == null)
                continue;
            if (tText.pVisual == null)
                continue;
            if (tText.pVisual.pGameObject == null)
                continue;

            bool bSameUnit = true;
            if (tText.pUnit != null && pUnit != null)
            {
                if (tText.pUnit.iIndex != pUnit.iIndex)
                    bSameUnit = false;
            }
            if (bSameUnit)
            {
                if (tText.eType == eType && !tText.bFade)
                {
                    if ((string.IsNullOrEmpty(strUI) == false && tText.pVisual.strPath == strUI) ||
                        string.IsNullOrEmpty(strUI) == true)
                    {
                        tText.bFade = true;
                        m_pGamePlayUI.AddFadeUI(tText.pVisual.pGameObject.name, fDelay, fFadeTime);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks the list by index so RemoveAt can be used mid-walk; i advances only when the entry is
    /// kept. Entries with no visual or GameObject are dropped. Entries older than 1.4 s are
    /// returned to the pool, hidden and dropped. All others are shown once and then moved according
    /// to their type.
    /// </summary>
    private void UpdataDamageUI()
    {
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        cGameText tText;
        int i = 0;
        while (i < m_lstDamageUI.Count)
        {
            tText = m_lstDamageUI[i];
            if (tText == null)
            {
                m_lstDamageUI.RemoveAt(i);
                continue;
            }
            if (tText.pVisual == null)
            {
                m_lstDamageUI.RemoveAt(i);
                continue;
            }
            if ( tText.pVisual.pGameObject == null)
            {
                m_lstDamageUI.RemoveAt(i);
                continue;
            }
            // For example, an entry made at t = 10.0 survives through t = 11.4 and is retired on
            // the first update after that.
            if (tText.fTime + 1.4f < Time.time)
            {
                CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
                pVisualManager.SetUseVisual(tText.pVisual.sVisualIndex, false);

                if (m_pGamePlayUI.GetActiveUI(tText.pVisual.pGameObject.name))
                    m_pGamePlayUI.ActiveUI(tText.pVisual.pGameObject.name, false);
                m_lstDamageUI.RemoveAt(i);
            }
            else
            {
                if (tText.bActive == false)
                {
                    tText.bActive = true;
                    // Activation happens on the first update rather than at creation. A fury
                    // damage entry turns its number red only if the widget was inactive at that
                    // moment.
                    if (m_pGamePlayUI.GetActiveUI(tText.pVisual.pGameObject.name) == false)
                    {
                        m_pGamePlayUI.ActiveUI(tText.pVisual.pGameObject.name, true, true);
                        if (tText.bFury && tText.eType == cGameText.e_Type.damage)
                            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("UISprite_num", tText.strIndex), Color.red);
                    }

                    // Damage entries write their number, reset the inner update_damage child to
                    // the origin, start it rising 30 units toward the top center, and enable the
                    // root's tween.
                    if (tText.eType == cGameText.e_Type.damage)
                    {
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_num", tText.strIndex), tText.iDamage.ToString());
                        m_pGamePlayUI.SetLocalPosition(m_pGamePlayUI.SbString("update_damage", tText.strIndex), Vector3.zero);
                        m_pGamePlayUI.AddMovingUI(m_pGamePlayUI.SbString("update_damage", tText.strIndex), 0.2f, 0.5f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, 30f, false, true, true);
                              m_pGamePlayUI.SetTweenerEnable(tText.pVisual.pGameObject.name);  
                    }
                }
                // HP bars follow the head socket, or the move position raised by the unit height.
                // The fill comes from the stored fHP/fMaxHP, not from the unit, so it changes only
                // when AddText2DUI refreshes them.
                if(tText.eType == cGameText.e_Type.hpbar)
                {
                    if (tText.pUnit != null && tText.pUnit.pUnitInfo != null)
                    {
                        if (tText.pUnit.pVisual != null && tText.pUnit.pVisual.dicBipSocket != null && tText.pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
                            tText.v3Position = tText.pUnit.pVisual.dicBipSocket["Bip01 Head"].position;
                        else if (tText.pUnit.pMove != null)
                            tText.v3Position = tText.pUnit.pMove.vPosition + new Vector3(0, tText.pUnit.GetHeight(), 0);
                        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("sprite_play_monsterHP", tText.strIndex), CDefine.CalPercent(tText.fMaxHP, tText.fHP));
                        // The level label shows "?" on challenge, illusion, mirror, boss and time
                        // maps, and the card level elsewhere.
                        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.challenge ||
                            pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion ||
                            pMapManager.sMapInfo.eType == stMapInfo.e_Type.mirror ||
                            pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss ||
                            pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
                            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_mon_lv", tText.strIndex), "?");
                        else
                            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_mon_lv", tText.strIndex), tText.pUnit.sCardInfo.sLevel.ToString());
                    }
                    CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                    pCameraManager.Convert3Dto2D(tText.v3Position, ref CDefine.v3Temp);
                    // The bar sits 63 right of and 70 above the projected head point.
                    CDefine.v3Temp.x += 63;
                    CDefine.v3Temp.y += 64 + 6; // 6 = HP bar position offset
                    m_pGamePlayUI.SetLocalPosition(tText.pVisual.pGameObject.name, CDefine.v3Temp);
                }
                else if(tText.eType == cGameText.e_Type.damage)
                {
                    // 출력 되는 곳이 다름 위치를 바로 갱신
                    CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                    // Damage entries keep the world point given at creation and re-project it each
                    // tick, so the number stays pinned in the world while the camera moves.
                    pCameraManager.Convert3Dto2D(tText.v3Position, ref CDefine.v3Temp);
                    m_pGamePlayUI.SetLocalPosition(tText.pVisual.pGameObject.name, CDefine.v3Temp);
                }
                else if (tText.eType == cGameText.e_Type.text)
                {
                    // Text entries track Bip01 when the socket table exists, and otherwise track
                    // the move position raised by the unit height.
                    if (tText.pUnit != null && tText.pUnit.pUnitInfo != null)
                    {
                        if (tText.pUnit.pVisual != null && tText.pUnit.pVisual.dicBipSocket != null)
                        {
                            if (tText.pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
                                tText.v3Position = tText.pUnit.pVisual.dicBipSocket["Bip01"].position;
                        }
                        else if (tText.pUnit.pMove != null)
                            tText.v3Position = tText.pUnit.pMove.vPosition + new Vector3(0, tText.pUnit.GetHeight(), 0);
                    }
                   
                    CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                    pCameraManager.Convert3Dto2D(tText.v3Position, ref CDefine.v3Temp);
                    CDefine.v3Temp.y -= 56;
                    CDefine.v3Temp.z = 0f;
                    // Eases toward the target 56 below the projected point with t = deltaTime × 3,
                    // about 0.05 per frame at 60 fps, so the text trails the unit smoothly.
                    Vector3 v3Delay = Vector3.Slerp(tText.pVisual.pTransform.localPosition, CDefine.v3Temp, Time.deltaTime * 3f);
                    m_pGamePlayUI.SetLocalPosition(tText.pVisual.pGameObject.name, v3Delay);
                }
                ++i;
            }
        }
    }
    /// <summary>
    /// Rewrites the counter only when its text changed. It pulses the counter only after the first
    /// second of game time, so values already reached when the UI first appears do not pulse.
    /// </summary>
    private void SetKillCountUI(CMapAction.e_Action eAction, int iUIIndex, string strCount)
    {
        if (eAction == CMapAction.e_Action.lose)
        {
            if (m_pGamePlayUI.GetUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex)) != strCount)
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex), strCount);
                CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                if (1f < pGameMain.GameTime())
                    m_pGamePlayUI.AddImpactUI(m_pGamePlayUI.SbString("time_limit", iUIIndex), 0f, 0.5f);
            }
        }
        else
        {
            if (m_pGamePlayUI.GetUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex)) != strCount)
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex), strCount);
                CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                if (1f < pGameMain.GameTime())
                    m_pGamePlayUI.AddImpactUI(m_pGamePlayUI.SbString("time_limit", iUIIndex), 0f, 0.5f);
            }
        }
    }
    /// <summary>
    /// Redraws the objective counters each tick from m_lstMapConditionProgress. Infinity maps show
    /// only the first infinity condition, in slot 1. Other maps use the same round and sort filter
    /// as SetBattleTargetTextList so slot numbers match its rows. Counters are clamped to their
    /// target; for example, 12 kills of 10 shows "10 / 10".
    /// </summary>
    private void UpdateConditionProgress()
    {
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        int iUIIndex = 1;

        foreach (CMapCondition con in m_lstMapConditionProgress)
        {
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.infinity)
            {
                // The current wave count is clamped to the maximum, written to slot 1, and the
                // loop stops.
                if (con.eCondition == CMapCondition.e_Condition.infinity)
                {
                    CMapConInfinityDestroy conInfiinity = (CMapConInfinityDestroy)con;
                    int iProgressCount = conInfiinity.GetNowInfinityMonsterCount();

                    if(conInfiinity.GetMaxInfinityMonsterCount() < iProgressCount)
                        iProgressCount = conInfiinity.GetMaxInfinityMonsterCount();

                    string strCount = m_pGamePlayUI.SbString(iProgressCount, " / ", conInfiinity.GetMaxInfinityMonsterCount());
                    SetKillCountUI(CMapAction.e_Action.infinityWaveInvoke, iUIIndex, strCount);
                    break;
                }
            }
            else
            {
                if (con.iRound != pMapManager.GetRound())
                    continue;

                if (con.iSort != pMapManager.GetSort())
                    continue;

                // lose check
                CMapAction.e_Action _eAction = CMapAction.e_Action.none;
                // The same lose-action search as the row builder. Its result is passed to
                // SetKillCountUI for each counter type.
                for (int i = 0; i < con.lstPlayAction.Count; ++i)
                {
                    CMapAction pMapAction = pMapManager.GetMapAction(con.lstPlayAction[i]);
                    if (pMapAction == null)
                        continue;
                    if (pMapAction.eAction == CMapAction.e_Action.lose)
                    {
                        _eAction = pMapAction.eAction;
                        break;
                    }
                }

                switch (con.eCondition)
                {
                    case CMapCondition.e_Condition.destroy:
                        {
                            CMapConDestroy conDestroy = (CMapConDestroy)con;
                            CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                            int iProgressCount = conDestroy.KillCount(pGameMain);
                            if (conDestroy.iCount < iProgressCount)
                                iProgressCount = conDestroy.iCount;
                            string strCount = m_pGamePlayUI.SbString(iProgressCount, " / ", conDestroy.iCount);
                            SetKillCountUI(_eAction, iUIIndex, strCount);
                        }
                        break;
                    case CMapCondition.e_Condition.survival:
                        {
                            CMapConSurvival conSurvival = (CMapConSurvival)con;
                            CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                            int iProgressCount = conSurvival.KillCount(pGameMain);
                            if (conSurvival.iCount < iProgressCount)
                                iProgressCount = conSurvival.iCount;
                            string strCount = m_pGamePlayUI.SbString(iProgressCount, " / ", conSurvival.iCount);
                            SetKillCountUI(_eAction, iUIIndex, strCount);
                        }
                        break;
                    case CMapCondition.e_Condition.gatherItem:
                        {
                            CMapConGatherItem conGatherItem = (CMapConGatherItem)con;
                            CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                            int iProgressCount = conGatherItem.GatherCount(pGameMain);
                            if (conGatherItem.iCount < iProgressCount)
                                iProgressCount = conGatherItem.iCount;
                            string strCount = m_pGamePlayUI.SbString(iProgressCount, " / ", conGatherItem.iCount);
                            SetKillCountUI(_eAction, iUIIndex, strCount);
                        }
                        break;
                    // A zero time limit draws nothing. Otherwise the remaining time is formatted
                    // mm:ss with zero padding; 75.6 s gives minute 1 and second 15, shown as
                    // "01:15".
                    case CMapCondition.e_Condition.time:
                        {
                            CMapConTime conTime = (CMapConTime)con;
                            if (conTime.fTime != 0f)
                            {
                                CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                                float fTime = conTime.fTime - pGameMain.GameTime();
                                StringBuilder sb = new StringBuilder(256);
                                sb.Remove(0, sb.Length);
                                int iMinute = (int)(fTime / 60f);
                                int iSecond = (int)fTime % 60;
                                // From one second past the limit, iSecond is negative and the
                                // whole method returns, so conditions after this one are not
                                // redrawn on that tick.
                                if (iMinute == 0 && iSecond < 0)
                                    return;
                                if (10 <= iMinute)
                                    sb.Append(iMinute);
                                else
                                    sb.AppendFormat("0{0}", iMinute);
                                sb.Append(":");
                                if (10 <= iSecond)
                                    sb.Append(iSecond);
                                else
                                    sb.AppendFormat("0{0}", iSecond);

                                if (m_pGamePlayUI.GetUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex)) != sb.ToString())
                                {
                                    m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex), sb.ToString());
                                    // In the last ten seconds each change pulses the counter and
                                    // tints it: yellow from 00:10 down to 00:06, red from 00:05.
                                    if (iMinute == 0 && iSecond < 11)
                                    {
                                        m_pGamePlayUI.AddImpactUI(m_pGamePlayUI.SbString("time_limit", iUIIndex), 0f, 0.2f);
                                        Color newColor = Color.yellow;
                                        if (iSecond < 6)
                                            newColor = Color.red;
                                        m_pGamePlayUI.SetUISpriteColor(m_pGamePlayUI.SbString("time_limit", iUIIndex), newColor);
                                    }
                                }
                            }
                        }
                        break;
                    case CMapCondition.e_Condition.place:
                    case CMapCondition.e_Condition.actionComplete:
                        // Place and action-complete rows turn green once the condition has
                        // processed. Checking the current color avoids resetting it every tick.
                        if (con.bProcess && m_pGamePlayUI.GetColor(m_pGamePlayUI.SbString("txt_time_limit", iUIIndex)) != Color.green)
                        {
                            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("txt_time_limit", iUIIndex), Color.green);
                        }
                        break;
                     case CMapCondition.e_Condition.remove:
                        {
                            CMapConRemove conRemove = (CMapConRemove)con;
                            CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                            int iProgressCount = conRemove.RemoveCount(pGameMain);
                            if (conRemove.iCount < iProgressCount)
                                iProgressCount = conRemove.iCount;
                            string strCount = m_pGamePlayUI.SbString(iProgressCount, " / ", conRemove.iCount);
                            SetKillCountUI(_eAction, iUIIndex, strCount);
                        }
                        break;
                    case CMapCondition.e_Condition.point:
                        {
                            CMapConPoint conPoint = (CMapConPoint)con;
                            CGameMain pGameMain = Manager(EManagerID.MI_GAME_MAIN) as CGameMain;
                            int iProgressCount = conPoint.KillPoint(pGameMain);
                            if (conPoint.iPoint < iProgressCount)
                                iProgressCount = conPoint.iPoint;
                            string strCount = m_pGamePlayUI.SbString(iProgressCount, " / ", conPoint.iPoint);
                            SetKillCountUI(_eAction, iUIIndex, strCount);
                        }
                        break;
                }
                ++iUIIndex;
            }
        }
    }

    /// <summary>
    /// Updates one roster slot's HP label, bar, icon and mastery line. Units of the local user use
    /// the "team_" prefix. Division units use "team_" or "enemy_" by PVP team and read their roster
    /// and HP from their parent unit. Everyone else uses "enemy_". Illusion friends are ignored.
    /// </summary>
    public void UpdateHPBarLabel(CUnit pUnit, float fOriginHP = 0f)
    {
        if (pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.pUser.eFriendType == CUser.e_FriendType.illusion)
            return;

        string strPrefix = "team_";
        byte btIndex = 0;

        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;

        cTeamInfo pTeam = null;
        if (pUnit.pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
        {
            strPrefix = "team_";
            pTeam = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        }
        else if (pUnit.pUser.eFriendType == CUser.e_FriendType.division)
        {
            if (pUnit.pUser.pUserInfo.btPVPTeam == CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
            {
                strPrefix = "team_";
            }
            else
            {
                strPrefix = "enemy_";
            }
            CUnit pParentUnit = pUnitManager.GetUnit(pUnit.iParentIndex);
            pTeam = pParentUnit.pUser.pUserInfo.GetTeam(0);
        }
        else
        {
            strPrefix = "enemy_";
            pTeam = pUnit.pUser.pUserInfo.GetTeam(0);
        }
        // The slot is the group index whose character matches this unit. If none matches, slot 0
        // is used.
        foreach (byte btGroupIndex in pTeam.dicTeamCharacter.Keys)
        {
            if (pUnit.sCharacterInfo.iIndex == pTeam.dicTeamCharacter[btGroupIndex].iCharacterIndex)
            {
                btIndex = btGroupIndex;
                break;
            }
        }

        // Division units take HP from the parent's slime attribute skill and stay at 0/0 if the
        // parent or skill is missing. Any value strictly between 0 and 1 is raised to 1 before
        // display, so a living unit never reads 0.
        float fHP = 0f;
        float fMaxHP = 0f;
        if (pUnit.pUser.eFriendType == CUser.e_FriendType.division)
        {
            CUnit pParentUnit = pUnitManager.GetUnit(pUnit.iParentIndex);
            if (pParentUnit != null)
            {
                CPlayerSkill pSkill = pParentUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
                if (pSkill != null)
                {
                    CPlayerSkill_Slime7_Attribute pSkillSlime7 = pSkill as CPlayerSkill_Slime7_Attribute;
                    pSkillSlime7.GetHP(ref fHP, ref fMaxHP);
                }
            }
        }
        else
        {
            fHP = pUnit.pPlayerInfo.fHP;
            fMaxHP = pUnit.pPlayerInfo.fMaxHP;
        }
        // 소수점 1 이하면 1로 처리, 0이면 부활했을때다
        if (0f < fHP && fHP < 1f)
            fHP = 1f;
        float fCalHPPercent = CDefine.CalPercent(fMaxHP, fHP);
        // The label shows rounded values such as "123/500".
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString(strPrefix, "uilabel_hp", btIndex), m_pGamePlayUI.SbString(CDefine.ToHalfAdjust(fHP, 0), "/" , CDefine.ToHalfAdjust(fMaxHP, 0)));
        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString(strPrefix, "hp_bar_fill", btIndex), fCalHPPercent);

        UpdatePotion(pUnit, fCalHPPercent);
        // At 0 HP the back fill animation is dropped and the fill zeroed, and the portrait is
        // grayed. Any positive HP restores it to white.
        if (fHP <= 0f)
        {
            m_pGamePlayUI.DeleteUISpriteFillAmount(m_pGamePlayUI.SbString(strPrefix, "hp_bar_fill_back", btIndex));
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString(strPrefix, "hp_bar_fill_back", btIndex), 0f);
            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString(strPrefix, "hp_bar_sprite", btIndex), Color.gray);
        }
        else
            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString(strPrefix, "hp_bar_sprite", btIndex), Color.white);

        // A known pre-hit HP animates the back fill down to the new percentage.
        if (fOriginHP != 0f)
        {
            m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString(strPrefix, "hp_bar_fill_back", btIndex), 0f, 1f, CDefine.CalPercent(fMaxHP, fOriginHP), CDefine.CalPercent(fMaxHP, fHP));
        }
        m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString(strPrefix, "hp_bar_sprite", btIndex), pUnit.sCharacterInfo.strIcon);

        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString(strPrefix, "hp_cha_line", btIndex), pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));
    }

    /// <summary>
    /// Enables the potion button below full HP, for characters with a skin and no potion used yet.
    /// In every other case the button is left unchanged.
    /// </summary>
    public void UpdatePotion(CUnit pUnit, float fPercent)
    {
        // 코스튬 보유중이고, 사용가능 할때만 사용
        if (pUnit.pCharacter.iSkin > 0 && pUnit.pPlayerInfo.btUsePotionCount == 0)
        {
            m_pGamePlayUI.SetUIButtonEnabled("btt_potion", (fPercent < 1f));
        }
    }

    // 체력 특정 밑이면 효과주기
    public void UpdateFXBlood(CUnit pOther)
    {
        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;
        if (pOther.eUnitType == CUnit.e_UnitType.user && pOther.iIndex == pUnitManager.GetUserUnit().iIndex)
        {
            // 전투중
            if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING ||
            CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_CONTINUE)
            {
                if (CSingleton<CState>.Instance.NextEventState != CState.E_EVENT_STATES.ESTATE_RESULT)
                {
                    CSoundManager pSoundManager = Manager(EManagerID.MI_SOUND_MANAGER) as CSoundManager;

                    if (pOther.pUnitInfo.fHP <= 0f)
                    {
                        Remove2DInGameUI("Fx_blood");

                        pSoundManager.StopMotionSound(pOther.sCharacterInfo.iIndex, "사망직전");
                    }
                    else if (pOther.pUnitInfo.fHP / pOther.pUnitInfo.fMaxHP * 100f <= 30f)
                    {
                        pSoundManager.PlayMotionSound(pOther.sCharacterInfo.iIndex, "사망직전", true);

                        Add2DInGameUI("dynamicUIPanel", "Prefabs/UI/Fx_blood", UITweener.Style.Loop);

                        CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                        CDefine.v2Temp.x = 810f;
                        CDefine.v2Temp.y = 460f;
                        // Comparing width/16 with height/9 tells whether the screen is wider or
                        // taller than 16:9. For 2400×1080, 150 > 120, so the 810-wide overlay is
                        // widened by 2.5 times the camera's screen rate. An exact 16:9 screen
                        // keeps 810×460.
                        float fAttrib = Screen.width / 16f;
                        float fHeight = Screen.height / 9f;
                        if (fAttrib > fHeight)
                        {
                            CDefine.v2Temp.x = 810f + (pCameraManager.GetCalcScreenRate() * 2.5f);
                        }
                        else if (fAttrib < fHeight)
                        {
                            CDefine.v2Temp.y = 460f + (pCameraManager.GetCalcScreenRate() * 2.5f);
                        }
                        
                        pGamePlayUI.SetUIWidgetSize("Fx_blood", CDefine.v2Temp);
                    }
                    else
                    {
                        pSoundManager.StopMotionSound(pOther.sCharacterInfo.iIndex, "사망직전");

                        Add2DInGameUI("dynamicUIPanel", "Prefabs/UI/Fx_blood", UITweener.Style.PingPong, 1f);

                        CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                        CDefine.v2Temp.x = 810f;
                        CDefine.v2Temp.y = 460f;
                        float fAttrib = Screen.width / 16f;
                        float fHeight = Screen.height / 9f;
                        if (fAttrib > fHeight)
                        {
                            CDefine.v2Temp.x = 810f + (pCameraManager.GetCalcScreenRate() * 2.5f);
                        }
                        else if (fAttrib < fHeight)
                        {
                            CDefine.v2Temp.y = 460f + (pCameraManager.GetCalcScreenRate() * 2.5f);
                        }

                        pGamePlayUI.SetUIWidgetSize("Fx_blood", CDefine.v2Temp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each slot of the local roster, drives the button skill gauge and the fury gauge. The
    /// pUnit argument is overwritten per slot. A skill counts as ready when the unit is alive and
    /// its gauge is full or it has charges. Buttons change only when their btt_skill_set is active.
    /// </summary>
    public void UpdateSkillGageUI(CUnit pUnit = null)
    {
        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;
        CTutorialControl pTutorialControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL) as CTutorialControl;
        CMapManager pMapManager = Manager(EManagerID.MI_MAP_MANAGER) as CMapManager;
        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        int iSkillCount = 0;
        cTeamInfo pTeam = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        foreach (byte btGroupIndex in pTeam.dicTeamCharacter.Keys)
        {
            iSkillCount++;
            stCharacterInfo sCharacter = pCharacterControl.GetCharacterInfo(pTeam.dicTeamCharacter[btGroupIndex].iCharacterIndex);
            pUnit = pUnitManager.GetUnit(pTeam.GetUnitIndex(btGroupIndex));
            if (pUnit == null)
                continue;
            CPlayerInfo.cEquipSkill equipSkill = pUnit.pPlayerInfo.GetEquipSkillInfoByIndex(pUnit.sCharacterInfo.iButtonSkill);
            if (equipSkill != null && m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("btt_skill_set", btGroupIndex)))
            {
                m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("skill_bar_fill", btGroupIndex), CDefine.CalPercent(equipSkill.fMaxSkillGage, equipSkill.fSkillGage));

                // Ready state shows the selection toggle when the skill is not reserved, shows the
                // attribute art, and hides the plain icon after resetting its color.
                if (pUnit.pUnitInfo.bDied == false && (equipSkill.fMaxSkillGage <= equipSkill.fSkillGage || equipSkill.btChargeCount > 0))
                {
                    if (equipSkill.bReserve == false)
                    {
                        if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btGroupIndex)) == false)
                            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btGroupIndex), true);
                    }

                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_attribute", btGroupIndex)) == false)
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_attribute", btGroupIndex), true);

                    // Color off
                    m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex), Color.white);
                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex)))
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex), false);

                    // The new-skill mark appears only on the map whose index is 1010, and only
                    // while the skill is not reserved.
                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("new_mark_skill_", btGroupIndex)) == false &&
                        equipSkill.bReserve == false && pMapManager.sMapInfo.iIndex == 1010)
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("new_mark_skill_", btGroupIndex), true);
                }
                else
                {
                    // Not-ready state hides the toggle and attribute art, grays the icon if the
                    // unit died, and restores the character's icon sprite.
                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btGroupIndex)))
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btGroupIndex), false);

                    if (pUnit.pUnitInfo.bDied)
                        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex), Color.gray);

                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex)) == false)
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex), true);

                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_attribute", btGroupIndex)))
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("ui_btt_skill_attribute", btGroupIndex), false);

                    m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("ui_btt_skill_icon", btGroupIndex), sCharacter.strIMapcon);
                    
                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("new_mark_skill_", btGroupIndex)))
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("new_mark_skill_", btGroupIndex), false);
                }
            }

            // The fury panel is opened once when it becomes ready, with its result texts and touch
            // effects cleared. It is closed again when the gauge is no longer ready.
            equipSkill = pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
            if (equipSkill != null && m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("btt_skill_set", btGroupIndex)))
            {
                m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("team_super_bar_fill", btGroupIndex), CDefine.CalPercent(equipSkill.fMaxSkillGage, equipSkill.fSkillGage));

                if (pUnit.pUnitInfo.bDied == false && (equipSkill.fMaxSkillGage <= equipSkill.fSkillGage || equipSkill.btChargeCount > 0))
                {
                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("btt_skill_super_set", btGroupIndex)) == false)
                    {
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("btt_skill_super_set", btGroupIndex), true);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("select_toggle_super_set", btGroupIndex), true);

                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("txt_super_good_", btGroupIndex), false);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("txt_super_good_num_", btGroupIndex), false);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("txt_super_lucky_", btGroupIndex), false);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("txt_super_lucky_num_", btGroupIndex), false);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("fx_touch_normal_super_", btGroupIndex), false);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("fx_touch_critical_super_", btGroupIndex), false);
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("new_mark_super_", btGroupIndex), false);

                        if (pMapManager.sMapInfo.iIndex == 1010 && equipSkill.bReserve == false)
                            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("new_mark_super_", btGroupIndex), true);
                    }
                    continue;
                }
                else
                {
                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("btt_skill_super_set", btGroupIndex)))
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("btt_skill_super_set", btGroupIndex), false);
                }
            }
        }
    }

    /// <summary>
    /// Plays the wind hit effect at a local position under ModelMissile and releases it after its
    /// particle duration.
    /// </summary>
    public void ShootEffect(Vector3 v3Position)
    {
        CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;
        CVisual pShootFX = pVisualManager.AddNotUseVisual("Prefabs/FX/Hit_wind_001");
        pShootFX.pTransform.parent = m_goModelMissile.transform;
        pVisualManager.SetLocalPosition(pShootFX.sVisualIndex, v3Position);
        CTriggerManager pTriggerManager = Manager(EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + pVisualManager.GetParticleDurationTime(pShootFX.sVisualIndex), 0f, pShootFX.sVisualIndex, false));
    }
    /// <summary>
    /// Draws the local player's combo as up to three digit sprites. For 123, all three are shown at
    /// -32, -6 and 20. For 45, two digits are shifted to -32 and -6. For 7, one digit is shown at
    /// -32. bReset zeroes the digits and this manager's count but not the player's.
    /// </summary>
    public void UpdateComboUI(bool bReset = false)
    {
        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;
        CUnit pUnit = pUnitManager.GetUserUnit();
        if (pUnit == null)
            return;

        if (m_pGamePlayUI.GetUI("update_combo") == null)
            return;

        if (bReset)
        {
            for (int i = 1; i < 4; ++i)
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("combo_num", i), "num_0");
            iComboCount = 0;
            return;
        }
        Vector3 v3Position = m_pGamePlayUI.GetUI("update_combo").transform.localPosition;
        // A rise in the player's combo is drawn at once and raises the user's best combo if
        // exceeded.
        if (iComboCount < pUnit.pPlayerInfo.iComboCount)
        {
            iComboCount = pUnit.pPlayerInfo.iComboCount;
            if (pUnit.pUser.pUserInfo.iComboMax < pUnit.pPlayerInfo.iComboCount)
                pUnit.pUser.pUserInfo.iComboMax = pUnit.pPlayerInfo.iComboCount;

            int iFirst = Mathf.Abs(iComboCount / 100);
            int iSecond = Mathf.Abs(((iComboCount - (iFirst * 100)) / 10));
            int iThird = iComboCount % 10;
            // Each rise snaps the panel back to x = 30, and the slide-in then resumes from there.
            m_pGamePlayUI.GetUI("update_combo").transform.localPosition = new Vector3(30, v3Position.y);
            if (iFirst > 0)
            {
                m_pGamePlayUI.ActiveUI("combo_num1", true);
                m_pGamePlayUI.EditUISprite("combo_num1", m_pGamePlayUI.SbString("num_", iFirst));
                m_pGamePlayUI.ActiveUI("combo_num2", true);
                m_pGamePlayUI.EditUISprite("combo_num2", m_pGamePlayUI.SbString("num_", iSecond));
                m_pGamePlayUI.EditUISprite("combo_num3", m_pGamePlayUI.SbString("num_", iThird));
                m_pGamePlayUI.GetUI("combo_num1").transform.localPosition = new Vector3(-32, 0.5f, 0);
                m_pGamePlayUI.GetUI("combo_num2").transform.localPosition = new Vector3(-6, 0.5f, 0);
                m_pGamePlayUI.GetUI("combo_num3").transform.localPosition = new Vector3(20, 0.5f, 0);
            }
            else if (iSecond > 0)
            {
                m_pGamePlayUI.ActiveUI("combo_num1", false);
                m_pGamePlayUI.ActiveUI("combo_num2", true);
                m_pGamePlayUI.EditUISprite("combo_num2", m_pGamePlayUI.SbString("num_", iSecond));
                m_pGamePlayUI.EditUISprite("combo_num3", m_pGamePlayUI.SbString("num_", iThird));
                m_pGamePlayUI.GetUI("combo_num2").transform.localPosition = new Vector3(-32, 0.5f, 0);
                m_pGamePlayUI.GetUI("combo_num3").transform.localPosition = new Vector3(-6, 0.5f, 0);
            }
            else
            {
                m_pGamePlayUI.ActiveUI("combo_num2", false);
                m_pGamePlayUI.ActiveUI("combo_num1", false);
                m_pGamePlayUI.EditUISprite("combo_num3", m_pGamePlayUI.SbString("num_", iThird));
                m_pGamePlayUI.GetUI("combo_num3").transform.localPosition = new Vector3(-32, 0.5f, 0);
            }
        }
        else if (pUnit.pPlayerInfo.fComboFireTime < Time.time)
        {
            for (int i = 1; i < 4; ++i)
                m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("combo_num", i), "num_0");
            iComboCount = 0;
            pUnit.pPlayerInfo.iComboCount = 0;
        }

        // Starting from rest, the panel moves 3, 6, 9 and so on per tick. From x = 30 it reaches
        // the 240 stop after 12 ticks, since 3 + 6 + ... + 36 = 234 falls short only after 11.
        // Sliding out uses steps of -1.5, -3 and so on until x = -15.
        if (iComboCount > 0 && v3Position.x < 240)
        {
            fAccel += 3f;
            v3Position.x += fAccel;
            if (v3Position.x > 240)
                v3Position.x = 240;
            m_pGamePlayUI.GetUI("update_combo").transform.localPosition = v3Position;
        }
        else if (iComboCount == 0 && v3Position.x > -15)
        {
            fAccel -= 1.5f;
            v3Position.x += fAccel;
            if (v3Position.x < -15)
                v3Position.x = -15;
            m_pGamePlayUI.GetUI("update_combo").transform.localPosition = v3Position;
        }
        else
        {
            fAccel = 0f;
        }
        // The player's kill-combo count is cleared once 3 seconds have passed since the last kill.
        if(pUnit.pPlayerInfo.fMonsterKillTime != 0f && 
            pUnit.pPlayerInfo.fMonsterKillTime + 3f < Time.time &&
            pUnit.pPlayerInfo.btMonsterKillComboCount != 0)
        {
            pUnit.pPlayerInfo.btMonsterKillComboCount = 0;
        }
    }
    /// <summary>
    /// After the delay, fills the finish banner for a unit owned by the local user. It sets the
    /// icon, level, grade stars, mastery color and "+rank" (shown only when the rank is above 0).
    /// It then hides the banner after its tween time. bSkill chooses between the finish set and the
    /// skill-power set.
    /// </summary>
    public IEnumerator FinishAttack(float fDelay, int iIndex, string strText, bool bSkill)
    {
        yield return new WaitForSeconds(fDelay);

        CUnitManager pUnitManager = Manager(EManagerID.MI_UNIT_MANAGER) as CUnitManager;
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        if (pUnit == null)
            yield break;

        if (pUnit.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq)
            yield break;

        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;

        m_pGamePlayUI.RemoveActiveUI("finish_attack");
        m_pGamePlayUI.ActiveUI("finish_attack", true, false);
        m_pGamePlayUI.SetTweenerEnable("finish_attack_set");
        m_pGamePlayUI.EditUISprite("finish_image01", pUnit.sCharacterInfo.strIcon);
        m_pGamePlayUI.EditUILabelText("txt_finish_Lv01", m_pGamePlayUI.SbString("Lv.", pUnit.pCharacter.sLevel));
        // Star k of 7 is shown while grade ≥ k, so grade 4 lights the first four stars.
        for (byte i = 1; i < 8; ++i)
        {

            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("finish_star01_0", i), pUnit.pCharacter.btGrade >= i);
        }
        m_pGamePlayUI.SetColor("finish_rarity_line_01", pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));
        if (pUnit.pCharacter.btMasterRank > 0)
        {
            m_pGamePlayUI.ActiveUI("finish_txt_rarity01", true);
            m_pGamePlayUI.EditUILabelText("finish_txt_rarity01", m_pGamePlayUI.SbString("+", pUnit.pCharacter.btMasterRank));
            m_pGamePlayUI.SetColor("finish_txt_rarity01", pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));
        }
        else
        {
            m_pGamePlayUI.ActiveUI("finish_txt_rarity01", false);
        }

        m_pGamePlayUI.EditUILabelText("text_box_bonus_num", strText);

        if (bSkill)
            m_pGamePlayUI.EditUILabelText("text_SPower", strText);
        else
            m_pGamePlayUI.EditUILabelText("text_box_bonus_num", strText);
        
        m_pGamePlayUI.ActiveUI("finish_attack", false, false, m_pGamePlayUI.GetTweenTime("finish_attack"));

        m_pGamePlayUI.ActiveUI("finish_set", !bSkill);
        m_pGamePlayUI.ActiveUI("Spower_set", bSkill);
    }
    /// <summary>
    /// Creates center_text_set once, then shows it with a short impact, sets its text, and
    /// schedules it off after 1 s.
    /// </summary>
    public IEnumerator SetCenterTextSet(float fDelay, string strText)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_pGamePlayUI.GetUI("center_text_set(Clone)") == null)
        {
            GameObject go = Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/center_text_set")) as GameObject;
            m_pGamePlayUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
        }
        m_pGamePlayUI.ActiveUI("center_text_set(Clone)", true, false);
        m_pGamePlayUI.AddImpactUI("center_text_set(Clone)", 0f, 0.1f, 0.3f);
        m_pGamePlayUI.EditUILabelText("text_center", strText);
        m_pGamePlayUI.ActiveUI("center_text_set(Clone)", false, false, 1f);
    }
    public IEnumerator SetCenterRoundSet(float fDelay, int iRound)
    {
        yield return new WaitForSeconds(fDelay);
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so the delay elapses at the current time scale before
    /// the configured game speed replaces it.
    /// </summary>
    public IEnumerator StartGameSpeed(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        COptionControl pOptionControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
        Time.timeScale = pOptionControl.GetGameSpeed();
    }

    /// <summary>
    /// Adds a timed icon to the unit's buff list. A unit without an entry gets a new one with a
    /// skill_buff_set widget under dynamicUIPanel. Each buff type maps to a fixed sprite name,
    /// which UpdateBuffUI writes into the icon slots.
    /// </summary>
    public void AddBuffUnit(CUnit pUnit, byte btBuff, float fTime)
    {
        cGameBuff.stBuff stGameBuff = new cGameBuff.stBuff();
        stGameBuff.eType = (cGameBuff.e_Type)btBuff;
        stGameBuff.fTime = fTime;
        switch (stGameBuff.eType)
        {
            //buff_gold
            case cGameBuff.e_Type.damagedown:
                stGameBuff.strBuff = "buff_gold";
                break;
            //buff_attack
            case cGameBuff.e_Type.damageup:
                stGameBuff.strBuff = "buff_attack";
                break;
            //buff_exp
            case cGameBuff.e_Type.recovery:
                stGameBuff.strBuff = "buff_exp";
                break;
            //buff_critical
            case cGameBuff.e_Type.criticalup:
                stGameBuff.strBuff = "buff_critical";
                break;
            //buff_armor
            case cGameBuff.e_Type.evade:
                stGameBuff.strBuff = "buff_armor";
                break;
            //buff_cooltime
            case cGameBuff.e_Type.cooldown:
                stGameBuff.strBuff = "buff_cooltime";
                break;
            // buff_HP
            case cGameBuff.e_Type.attackspeed:
                stGameBuff.strBuff = "buff_HP";
                break;
        }

        bool bAdd = false;
        // Units are matched by character index, so two units sharing a character index share one
        // buff entry and panel.
        for (int i = 0; i < m_lstBuffUI.Count; ++i)
        {
            if (m_lstBuffUI[i].pUnit.iCharacterIndex == pUnit.iCharacterIndex)
            {
                m_lstBuffUI[i].lstBuff.Add(stGameBuff);
                bAdd = true;
                break;
            }
        }

        if (bAdd == false)
        {
            cGameBuff tGameBuff = new cGameBuff();
            tGameBuff.pUnit = pUnit;
            tGameBuff.lstBuff.Add(stGameBuff);
            m_lstBuffUI.Add(tGameBuff);

            string strUI = "Prefabs/UI/skill_buff_set";
            CVisualManager pVisualManager = Manager(EManagerID.MI_START_INIT) as CVisualManager;

            CVisual pUIText = pVisualManager.AddNotUseVisual(strUI);
            GameObject goUIText = pUIText.pGameObject;
            string strIndex = string.Empty;
            if (goUIText.name.Contains("|") == false)
            {
                // The suffix is "|" plus the character index, not the widget counter. This lets
                // UpdateBuffUI address "buff_Panel|" and "buff1|" to "buff5|" by character index
                // alone.
                strIndex = m_pGamePlayUI.SbString("|", pUnit.iCharacterIndex);
                m_pGamePlayUI.AddDynamicUI(goUIText.transform, "dynamicUIPanel", strIndex);
            }

            tGameBuff.pVisual = pUIText;
        }
    }

    /// <summary>
    /// Dead units' panels are hidden. Living ones follow the head projection 60 higher and fill
    /// slots buff1 to buff5 with unexpired icons in the order they were added. For example, seven
    /// active buffs fill all five slots and drop the last two, and two active buffs show slots 1-2
    /// and hide slots 3-5.
    /// </summary>
    void UpdateBuffUI()
    {
        if (m_lstBuffUI.Count == 0)
            return;

        for (int i = 0; i < m_lstBuffUI.Count; ++i)
        {
            if (m_lstBuffUI[i].pUnit.pUnitInfo.bDied)
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff_Panel|", m_lstBuffUI[i].pUnit.iCharacterIndex), false);
            else
            {
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff_Panel|", m_lstBuffUI[i].pUnit.iCharacterIndex), true);

                m_lstBuffUI[i].UpdatePosition();
                CCameraManager pCameraManager = Manager(EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                pCameraManager.Convert3Dto2D(m_lstBuffUI[i].v3Position, ref CDefine.v3Temp);
                CDefine.v3Temp.y += 60;
                m_pGamePlayUI.SetLocalPosition(m_lstBuffUI[i].pVisual.pGameObject.name, CDefine.v3Temp);
                if (m_lstBuffUI[i].lstBuff.Count == 0)
                    continue;

                int iCount = 0;
                for (int j = 0; j < m_lstBuffUI[i].lstBuff.Count; ++j)
                {
                    cGameBuff.stBuff tBuff = m_lstBuffUI[i].lstBuff[j];
                    if (tBuff.fTime > Time.time)
                    {
                        ++iCount;
                        if (iCount > 5)
                            continue;
                        m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("buff", iCount, "|", m_lstBuffUI[i].pUnit.iCharacterIndex), m_lstBuffUI[i].lstBuff[j].strBuff);
                    }
                }
                for (byte j = 1; j < 6; ++j)
                {
                    m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff", j, "|", m_lstBuffUI[i].pUnit.iCharacterIndex), j <= iCount);
                }
            }
        }
    }
    /// <summary>
    /// Also settable, so another owner can replace the UI reference that Init found.
    /// </summary>
    public CGamePlayUI pGamePlayUI { get { return m_pGamePlayUI; } set { m_pGamePlayUI = value; } }
    public GameObject goDynamicShadow { get { return m_goDynamicShadow; } }
    /// <summary>
    /// Writable so other code can move the fight start time that the intro set.
    /// </summary>
    public float fFightUIStartTime { get { return m_fFightUIStartTime; } set { m_fFightUIStartTime = value; } }
}
