using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 유닛 애니메이터와 네비메쉬 에이전트 조작의 부모 (CAnimatorUser, CAnimatorMonster).
/// 상태는 애니메이터 정수 파라메터 "iState" 로 요청하고, 현재 상태는 애니메이터 상태의 태그(e_State 이름)로 읽는다.
/// </summary>
public class CAnimatorController : MonoBehaviour
{
    /// <summary>
    /// Values are sent as the animator integer "iState". Names must match animator state tags,
    /// because GetStateToHash hashes ToString(). Renaming a member, or adding one inside a range,
    /// changes the lookups and the SkillMotion and Attack ranges.
    /// </summary>
    public enum e_State
    {
        None = -1,

        Idle = 0,
        Walk,
        Run,
        Hit,
        HitByAttack,
        Die,
        Roll,
        DashStart,
        DashMid,
        DashEnd,

        Attack = 10,
        Attack2,
        Attack3,
        Attack4,
        Attack5,
        AttackReady,
        AttackIdle,
        AttackShoot,
        AttackReload,
        AttackPress,

        Skill1 = 20,
        Skill2,
        Skill3,
        Skill4,
        Skill5,
        Skill6,
        Skill7,
        Skill1_Ready,

        Bow = 28,
        Store,
        ResultWinLose,
        wait,
        Win = 32,
        Lose = 33,

        S_Second1 = 34,
        S_Second2,
        S_Second3,
        S_Second4,
        S_Second5,
        S_Second6,
        S_Second7,
        S_Third1 = 41,
        S_Third2,
        S_Third3,
        S_Third4,
        S_Third5,
        S_Third6,
        S_Third7,
        S_Fourth1 = 48,
        S_Fourth2,
        S_Fourth3,
        S_Fourth4,
        S_Fourth5,
        S_Fourth6,
        S_Fourth7,
        S_Fifth1 = 55,
        S_Fifth2,
        S_Fifth3,
        S_Fifth4,
        S_Fifth5,
        S_Fifth6,
        S_Fifth7,

        Groggy1 = 62,
        common_die,
        common_hit,
        mon_attackready,
        mon_bounce_105,
        mon_bounce_108,
        mon_crying,
        mon_defence_start,
        mon_defence_mid,
        mon_defence_end,
        mon_fall_start,
        mon_fall_mid,
        mon_fall_end,
        mon_fall_hit,
        mon_groggy,
        mon_jump_start,
        mon_jump_mid,
        mon_jump_end,
        mon_standing_108,
        mon_teleport_start,
        mon_teleport_end,
        state_0 = 83,
        state_1,
        state_2,
        state_5,

        Select = 120,

        /// <summary>
        /// Count is skipped when the hash map is built.
        /// </summary>
        Count,
    }

    // 모션 애니 타입 (애니메이터 상태 번호)
    public enum eMotionAniType_Dec
    {
        /// <summary>
        /// These values equal e_State numbers, so they share animator states with Hit and
        /// mon_groggy.
        /// </summary>
        SL_Stun         = e_State.Hit,
        MO_GroggyIdle   = e_State.mon_groggy,
    }

    protected CUnit             m_pUnit;
    protected Animator          m_pAnimator;
    public NavMeshAgent         pNavMeshAgent;

    protected int               m_iOnEnterState         = (int)e_State.None;    // 들어온 상태 (ON ENTER 검사)
    protected int               m_iPrevCurrentState     = (int)e_State.None;    // 이전 프레임 상태 (ON EXIT 검사)
    protected e_State           m_eInputState           = e_State.None;         // 마지막으로 요청한 상태
    protected bool              m_bSkillMotion          = false;
    protected bool              m_bDoDieMotion          = false;

    protected Vector3           m_v3NavStopPosition     = Vector3.zero;
    protected Quaternion        m_qNavStopRotation      = Quaternion.identity;

    private static Dictionary<int, e_State> s_dicStateHash;

    //------------------------------------------------------------------------------------------
    // 상태 분류
    //------------------------------------------------------------------------------------------
    public static bool SkillMotion(e_State eState)
    {
        // Covers Skill1 to Skill1_Ready and S_Second1 to S_Fifth7. Bow to Lose, which sit between
        // them, are excluded.
        return (eState >= e_State.Skill1 && eState <= e_State.Skill1_Ready) || (eState >= e_State.S_Second1 && eState <= e_State.S_Fifth7);
    }

    public static bool AttackMeleeMotion(e_State eState)
    {
        return eState >= e_State.Attack && eState <= e_State.Attack5;
    }

    public static bool AttackTotalMotion(e_State eState)
    {
        // Unlike AttackMeleeMotion, this also covers the ready, idle, shoot, reload and press
        // states.
        return eState >= e_State.Attack && eState <= e_State.AttackPress;
    }

    public static bool HitDieMotion(e_State eState)
    {
        switch (eState)
        {
            case e_State.Hit:
            case e_State.HitByAttack:
            case e_State.Die:
            case e_State.common_die:
            case e_State.common_hit:
            case e_State.mon_fall_hit:
                return true;
        }
        return false;
    }

    /// <summary>
    /// 애니메이터 상태 태그의 해쉬를 e_State 로 바꾼다. 모르는 태그는 None.
    /// </summary>
    public static e_State GetStateToHash(int iTagHash)
    {
        if (s_dicStateHash == null)
        {
            // Built once and shared. An unknown tag, or an untagged state, maps to None.
            s_dicStateHash = new Dictionary<int, e_State>();
            foreach (e_State eState in System.Enum.GetValues(typeof(e_State)))
            {
                if (eState == e_State.None || eState == e_State.Count)
                    continue;
                s_dicStateHash[Animator.StringToHash(eState.ToString())] = eState;
            }
        }

        e_State eResult;
        if (s_dicStateHash.TryGetValue(iTagHash, out eResult))
            return eResult;

        return e_State.None;
    }

    //------------------------------------------------------------------------------------------
    // 시작, 갱신
    //------------------------------------------------------------------------------------------
    public virtual void Start()
    {
        baseStart();
    }

    protected void baseStart()
    {
        // The component is looked for on this object first, then in its children.
        if (m_pAnimator == null)
            m_pAnimator = GetComponent<Animator>();
        if (m_pAnimator == null)
            m_pAnimator = GetComponentInChildren<Animator>();
        if (pNavMeshAgent == null)
            pNavMeshAgent = GetComponentInChildren<NavMeshAgent>();

        m_iOnEnterState = (int)e_State.None;
        m_iPrevCurrentState = (int)e_State.None;
    }

    /// <summary>
    /// 미뤄둔 사망 모션(SetDoDieMotion)은 부활이 끝났는데 여전히 죽어 있으면 재생한다.
    /// 상태 기계(컨트롤러)가 없는 애니메이터는 요청한 상태로 바로 넘어가고, 머물지 않는 상태는
    /// 한번 다 재생되면 Idle 로 돌아간다 (영웅의 Idle/Run 은 이동 속도를 따른다).
    /// </summary>
    protected void baseUpdate()
    {
        // The death motion is deferred while revival runs. It is played as a skill motion so that
        // a running skill cannot block it.
        if (m_pUnit != null && m_bDoDieMotion && m_pUnit.pUnitInfo != null && m_pUnit.pUnitInfo.bDied && m_pUnit.pUnitInfo.bRevivalIng == false)
        {
            m_bDoDieMotion = false;
            SetAnimState(e_State.common_die, true);
        }

        // Manual driving only happens without a runtime controller. With one, the "iState"
        // parameter drives the transitions.
        if (pAnimator == null || pAnimator.runtimeAnimatorController != null)
            return;

        AnimatorStateInfo sInfo = pAnimator.GetCurrentAnimatorStateInfo(0);
        e_State eCurrent = GetStateToHash(sInfo.tagHash);

        if (m_pUnit != null && m_pUnit.eUnitType == CUnit.e_UnitType.user && (eCurrent == e_State.Idle || eCurrent == e_State.Run) &&
            (m_eInputState == e_State.None || m_eInputState == e_State.Idle || m_eInputState == e_State.Run))
        {
            // 영웅은 "fMoveSpeed" 로 Idle 과 Run 을 오가고, Run 의 루트 모션으로 바라보는 쪽으로 에이전트 속도에 재생 속도(이동 속도)를 곱한 만큼 나아간다.
            float fMove = pAnimator.GetFloat("fMoveSpeed");
            // The state switches only when the speed sign and the current state disagree.
            if ((fMove > 0f) != (eCurrent == e_State.Run))
                pAnimator.Play((fMove > 0f ? e_State.Run : e_State.Idle).ToString());
            if (fMove > 0f && pNavMeshAgent != null)
                transform.position += transform.forward * (fMove * pNavMeshAgent.speed * pAnimator.speed * Time.deltaTime);
        }
        else if (m_eInputState != e_State.None)
        {
            // Play is called only on a change, because calling it every frame would restart the
            // state.
            if (m_eInputState != eCurrent)
                pAnimator.Play(m_eInputState.ToString());
            else if (sInfo.normalizedTime >= 1f && HoldState(eCurrent) == false)
            {
                // 한번 다 재생된 요청 상태는 종료 시간 전이처럼 Idle 로 돌아가고 요청은 지워진다 (준비 상태는 그 스킬 상태로 넘어간다).
                m_eInputState = eCurrent == e_State.Skill1_Ready ? e_State.Skill1 : e_State.None;
                pAnimator.Play((m_eInputState == e_State.None ? e_State.Idle : m_eInputState).ToString());
            }
        }
        else if (eCurrent == e_State.None || (eCurrent != e_State.Idle && sInfo.normalizedTime >= 1f && eCurrent != e_State.Die && eCurrent != e_State.common_die))
        {
            pAnimator.Play(e_State.Idle.ToString());
        }
    }

    /// <summary>
    /// 다 재생되어도 머무는 상태 (서기, 걷기, 뛰기, 조준, 사망, 결과).
    /// </summary>
    static bool HoldState(e_State eState)
    {
        switch (eState)
        {
            case e_State.Idle: case e_State.Walk: case e_State.Run: case e_State.AttackReady: case e_State.AttackIdle:
            case e_State.Die: case e_State.common_die: case e_State.Win: case e_State.Lose: case e_State.ResultWinLose: case e_State.Store: case e_State.wait:
                return true;
        }
        return false;
    }

    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (CSingletonMono<CGamePlay>.Instance == null)
            return null;

        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    public void SetUnit(CUnit pUnit)
    {
        m_pUnit = pUnit;

        if (m_pAnimator == null)
            m_pAnimator = GetComponentInChildren<Animator>();
    }

    public CUnit GetUnit()
    {
        return m_pUnit;
    }

    public Animator pAnimator
    {
        get
        {
            if (m_pAnimator == null)
                m_pAnimator = GetComponentInChildren<Animator>();
            return m_pAnimator;
        }
        set { m_pAnimator = value; }
    }

    public Animator GetAnimator()
    {
        return pAnimator;
    }

    //------------------------------------------------------------------------------------------
    // 상태
    //------------------------------------------------------------------------------------------
    public void SetAnimState(e_State eState, bool bSkillMotion = false)
    {
        SetAnimState((int)eState, bSkillMotion);
    }

    /// <summary>
    /// 상태를 요청한다. 스킬 모션이 진행중이면 피격, 사망이 아닌 일반 요청은 무시한다.
    /// </summary>
    public void SetAnimState(int iState, bool bSkillMotion = false)
    {
        // All conditions must hold for the request to be dropped. A None request, a hit or die
        // request, or another skill request always goes through.
        if (bSkillMotion == false && m_bSkillMotion && m_eInputState != e_State.None && GetAnimState() == m_eInputState &&
            (e_State)iState != e_State.None && HitDieMotion((e_State)iState) == false)
        {
            return;
        }

        m_eInputState = (e_State)iState;
        // A None request clears the skill flag.
        m_bSkillMotion = bSkillMotion && iState != (int)e_State.None;

        if (pAnimator != null)
            pAnimator.SetInteger("iState", iState);
    }

    /// <summary>
    /// 마지막으로 요청한 상태.
    /// </summary>
    public e_State GetInputState()
    {
        return m_eInputState;
    }

    /// <summary>
    /// 지금 재생중인 상태 (애니메이터 상태의 태그). 애니메이터가 없으면 요청한 상태, 요청이 없으면 Idle.
    /// </summary>
    public e_State GetAnimState()
    {
        if (pAnimator == null)
            return m_eInputState == e_State.None ? e_State.Idle : m_eInputState;

        return GetStateToHash(pAnimator.GetCurrentAnimatorStateInfo(0).tagHash);
    }

    /// <summary>
    /// 전이중일 때 넘어갈 상태. 전이중이 아니면 None.
    /// </summary>
    public e_State GetNextAnimState()
    {
        if (pAnimator == null || pAnimator.runtimeAnimatorController == null)
            return e_State.None;

        if (pAnimator.IsInTransition(0) == false)
            return e_State.None;

        return GetStateToHash(pAnimator.GetNextAnimatorStateInfo(0).tagHash);
    }

    public void SetAnimSubState(float fState)
    {
        if (pAnimator != null)
            pAnimator.SetFloat("fSubState", fState);
    }

    public float GetAnimSubState()
    {
        if (pAnimator == null)
            return 0f;
        return pAnimator.GetFloat("fSubState");
    }

    /// <summary>
    /// 상태에 들어올 때 애님 테이블에 있는 그 상태의 모션 중 하나를 골라 "fMotionIndex" 로 넘긴다.
    /// </summary>
    protected void SetMotionIndex(e_State eState)
    {
        if (pAnimator == null || m_pUnit == null || m_pUnit.sCardInfo == null)
            return;

        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        CAnimInfo pAnimInfo = pVisualControl.GetAnimInfo(m_pUnit.sCardInfo.iAniNo);
        if (pAnimInfo == null)
            return;

        Dictionary<string, int> dicIndex = pAnimInfo.GetAnimIndex(eState);
        if (dicIndex == null || dicIndex.Count == 0)
            return;

        // The pick is uniform over the dictionary's entries, in enumeration order.
        int iPick = UnityEngine.Random.Range(0, dicIndex.Count);
        foreach (int iMotion in dicIndex.Values)
        {
            if (iPick-- == 0)
            {
                pAnimator.SetFloat("fMotionIndex", iMotion);
                break;
            }
        }
    }

    public void SetDoDieMotion(bool bValue)
    {
        m_bDoDieMotion = bValue;
    }

    public float GetSpeed()
    {
        if (pAnimator == null)
            return 1f;
        return pAnimator.speed;
    }

    public void SetSpeed(float fSpeed)
    {
        if (pAnimator != null)
            pAnimator.speed = fSpeed;
    }

    public void SetMoveSpeed(float fValue)
    {
        if (pAnimator != null)
            pAnimator.SetFloat("fMoveSpeed", fValue);
    }

    public void SetMoveX(float fValue)
    {
        if (pAnimator != null)
            pAnimator.SetFloat("fMoveX", fValue);
    }

    public void SetMoveZ(float fValue)
    {
        if (pAnimator != null)
            pAnimator.SetFloat("fMoveZ", fValue);
    }

    public void SetLayerWeight(int iLayer, float fWeight)
    {
        // A layer index at or past layerCount is ignored.
        if (pAnimator != null && iLayer < pAnimator.layerCount)
            pAnimator.SetLayerWeight(iLayer, fWeight);
    }

    //------------------------------------------------------------------------------------------
    // 네비메쉬 에이전트
    //------------------------------------------------------------------------------------------
    public Vector3 GetDestination()
    {
        if (pNavMeshAgent == null)
            return Vector3.zero;
        return pNavMeshAgent.destination;
    }

    public void SetDestination(Vector3 v3Point)
    {
        // A disabled agent ignores the call, which is why MoveTo enables it first.
        if (pNavMeshAgent == null || pNavMeshAgent.enabled == false)
            return;
        pNavMeshAgent.SetDestination(v3Point);
    }

    public float GetStoppingDistance()
    {
        return pNavMeshAgent == null ? 0f : pNavMeshAgent.stoppingDistance;
    }

    public void SetStoppingDistance(float fDist)
    {
        if (pNavMeshAgent != null)
            pNavMeshAgent.stoppingDistance = fDist;
    }

    public float GetAcceleration()
    {
        return pNavMeshAgent == null ? 0f : pNavMeshAgent.acceleration;
    }

    public void SetAcceleration(float fAccel)
    {
        if (pNavMeshAgent != null)
            pNavMeshAgent.acceleration = fAccel;
    }

    public float GetAngularSpeed()
    {
        return pNavMeshAgent == null ? 0f : pNavMeshAgent.angularSpeed;
    }

    public void SetAngularSpeed(float fSpeed)
    {
        if (pNavMeshAgent != null)
            pNavMeshAgent.angularSpeed = fSpeed;
    }

    public float GetNavMeshAgentHeight()
    {
        return pNavMeshAgent == null ? 0f : pNavMeshAgent.height;
    }

    public float GetNavMeshAgentRadius()
    {
        return pNavMeshAgent == null ? 0f : pNavMeshAgent.radius;
    }

    public float GetNavMeshAgentSpeed()
    {
        return pNavMeshAgent == null ? 0f : pNavMeshAgent.speed;
    }

    public void SetNavMeshAgentSpeed(float fSpeed)
    {
        if (pNavMeshAgent != null)
            pNavMeshAgent.speed = fSpeed;
    }

    public bool NavMeshAgentEnable()
    {
        return pNavMeshAgent != null && pNavMeshAgent.enabled;
    }

    /// <summary>
    /// 에이전트를 끄고 켤 때 멈춘 위치를 기록하고, 다시 켜면 그 위치에서 출발한다.
    /// </summary>
    public void NavMeshAgentEnable(bool bEnable)
    {
        // Nothing happens when the state is unchanged. The stop position is recorded only on
        // disable.
        if (pNavMeshAgent == null || pNavMeshAgent.enabled == bEnable)
            return;

        if (bEnable == false)
            m_v3NavStopPosition = transform.position;

        pNavMeshAgent.enabled = bEnable;
    }

    public void NavMeshAgentAvoidancePriority(int iAvoidancePriority)
    {
        if (pNavMeshAgent != null)
            pNavMeshAgent.avoidancePriority = iAvoidancePriority;
    }

    public void SetNavStopPosition(Vector3 v3Position)
    {
        m_v3NavStopPosition = v3Position;
    }

    public void SetNavStopRotation(Quaternion qRotation)
    {
        m_qNavStopRotation = qRotation;
    }

    public void SetNavObstacleAvoidanceType(ObstacleAvoidanceType eType)
    {
        if (pNavMeshAgent != null)
            pNavMeshAgent.obstacleAvoidanceType = eType;
    }
}
