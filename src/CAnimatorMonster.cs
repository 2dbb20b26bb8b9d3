using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 몬스터(용병, 오브젝트 포함) 애니메이터. 걷기와 대기 요청, 상태에 들어올 때 모션 시간, 속도, 공격 판정을 정한다.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CAnimatorMonster : CAnimatorController
{
    public override void Start()
    {
        baseStart();

        if (m_pUnit == null)
            return;

        SetAnimState(e_State.Idle, false);

        if (m_pUnit.pMonsterInfo != null)
            SetNavMeshAgentSpeed(m_pUnit.sCardInfo.fSpeedMS + m_pUnit.pMonsterInfo.fAddedSpeed);
    }

    void Update()
    {
        if (pAnimator == null || m_pUnit == null)
            return;

        if (CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)
            return;

        baseUpdate();

        e_State eCurrentState = GetAnimState();

        // ON ENTER
        if (m_iOnEnterState != (int)eCurrentState)
        {
            m_iOnEnterState = (int)eCurrentState;

            SetMotionIndex(eCurrentState);

            m_pUnit.fDoMotionTime = 0f;
            // The end time is read from layer 0 before the motion speed is set below.
            m_pUnit.fEndMotionTime = pAnimator.GetCurrentAnimatorStateInfo(0).length;

            SetMonsterCurrentMotionSpeed(eCurrentState);

            // An attack plays once. EnterAttack clears the request and schedules the hit window or
            // the missile.
            if (AttackMeleeMotion(eCurrentState))
            {
                EnterAttack();
            }
            else if (HitDieMotion(eCurrentState) || eCurrentState == e_State.Win || eCurrentState == e_State.Lose)
            {
                // 한번 재생하는 모션은 요청을 지워, 끝나면 기본 상태로 돌아가게 한다.
                SetAnimState(e_State.None, true);
            }
        }

        // ON EXIT
        if (m_iPrevCurrentState != (int)eCurrentState)
        {
            e_State ePrevState = (e_State)m_iPrevCurrentState;

            // The hit flag is cleared only when leaving a hit or die motion while the unit is
            // alive. A dead unit keeps it.
            if (HitDieMotion(ePrevState) && m_pUnit.pUnitInfo.bDied == false)
            {
                m_pUnit.pUnitInfo.bHitted = false;
            }

            // Leaving an attack for a non-attack state drops any pending collision trigger and
            // turns the weapon off. Attack to attack keeps the window EnterAttack scheduled.
            if (AttackMeleeMotion(ePrevState) && !AttackMeleeMotion(eCurrentState))
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
            }

            // 스킬 모션이 끝나면 추가 모션 속도도 끝난다.
            if (m_pUnit.pMonsterInfo != null && m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.bProcess && m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.eState == ePrevState)
            {
                m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.Clear();
            }

            // Updated last so the exit checks above see the state being left.
            m_iPrevCurrentState = (int)eCurrentState;
        }
    }

    /// <summary>
    /// 공격 모션 시작 : 판정 시간 동안 무기 충돌을 켜고, 원거리 몬스터는 그 시작에 미사일을 쏜다.
    /// </summary>
    void EnterAttack()
    {
        SetAnimState(e_State.None, true);

        // A zero speed counts as 1 so the division cannot fail. Decision times 0.6 and 0.9 at
        // speed 1.5 become 0.4 and 0.6 seconds.
        float fSpeed = GetSpeed() != 0f ? GetSpeed() : 1f;
        float fStart = m_pUnit.sCardInfo.fAttackStartDecisionTime / fSpeed;
        float fEnd = m_pUnit.sCardInfo.fAttackEndDecisionTime / fSpeed;

        if (m_pUnit.sCardInfo.eAttackType == stCardInfo.e_AttackType.melee || m_pUnit.sCardInfo.eAttackType == stCardInfo.e_AttackType.none)
        {
            // 판정 시작이 0 이면 판정 없음.
            if (m_pUnit.sCardInfo.fAttackStartDecisionTime == 0f)
                return;

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // Drops a trigger left from an earlier attack so an old on or off cannot fire inside
            // the new window.
            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
            pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fStart, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, 0));
            // Max keeps the off trigger from coming before the on trigger when the end time is
            // below the start.
            pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + Mathf.Max(fStart, fEnd), 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0));
            return;
        }

        // Ranged attack: missile index 0 means no missile.
        if (m_pUnit.sCardInfo.iMissileIndex == 0)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        // The follow target comes first. Without one, the nearest enemy is used.
        CUnit pTarget = pUnitManager.GetUnit(m_pUnit.pMonsterInfo != null ? m_pUnit.pMonsterInfo.iFollowTargetIndex : 0, true);
        if (pTarget == null)
            pTarget = pUnitManager.SearchToNearestEnemy(m_pUnit, false);
        if (pTarget == null)
            return;

        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_pUnit.sCardInfo.iMissileIndex);
        // Index 0 in the returned info means the missile was not found.
        if (sMissileInfo.iIndex == 0)
            return;

        // Aimed at the target's position now. It launches after the scaled start time plus the
        // missile's first delay.
        pMissileManager.CreateMissile(m_pUnit, null, pTarget.pMove.vPosition, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, 0,
                                      Time.time + fStart + sMissileInfo.fFirstDelayTime, sMissileInfo.strStartBipPosition, sMissileInfo.v3StartPosition,
                                      Vector3.zero, CUnit.e_UnitType.monster);
    }

    /// <summary>
    /// 걷기 상태에 따라 걷기나 뛰기를 요청하고 에이전트 속도를 맞춘다.
    /// </summary>
    public void Walk(bool bSkillMotion = false)
    {
        CMonsterInfo pMonsterInfo = m_pUnit.pMonsterInfo;
        bool bRun = pMonsterInfo != null && pMonsterInfo.eWalkState == CMonsterInfo.e_WalkState.run;

        // A nonzero monster info speed replaces the card speed, then the added speed is summed.
        // Card walk 3, info 0, added 0.5 gives 3.5.
        float fSpeed = bRun ? m_pUnit.sCardInfo.fRunSpeedMS : m_pUnit.sCardInfo.fSpeedMS;
        if (pMonsterInfo != null)
        {
            if (bRun && pMonsterInfo.fRunSpeedMS != 0f)
                fSpeed = pMonsterInfo.fRunSpeedMS;
            else if (!bRun && pMonsterInfo.fSpeedMS != 0f)
                fSpeed = pMonsterInfo.fSpeedMS;
            fSpeed += bRun ? pMonsterInfo.fAddedRunSpeed : pMonsterInfo.fAddedSpeed;
        }

        SetNavMeshAgentSpeed(fSpeed);
        SetMoveSpeed(fSpeed);

        e_State eState = bRun ? e_State.Run : e_State.Walk;
        SetAnimState(eState, bSkillMotion);
        SetMonsterCurrentMotionSpeed(eState);
    }

    public void Idle(bool bSkillMotion = false)
    {
        SetMoveSpeed(0f);
        SetAnimState(e_State.Idle, bSkillMotion);

        // Setting the destination to its own position stops the agent in place.
        if (NavMeshAgentEnable() && m_pUnit.pMove != null)
            SetDestination(m_pUnit.pMove.vPosition);
    }

    /// <summary>
    /// 상태의 재생 속도. 스킬이 정한 속도가 먼저, 그 다음 애님 테이블 속도(공격은 공격 속도를 곱함), 없으면 1.
    /// </summary>
    public void SetMonsterCurrentMotionSpeed(e_State eNextState = e_State.None)
    {
        if (m_pUnit == null)
            return;

        // None means the state being played now.
        e_State eState = eNextState != e_State.None ? eNextState : GetAnimState();

        CMonsterInfo pMonsterInfo = m_pUnit.pMonsterInfo;
        if (pMonsterInfo != null && pMonsterInfo.sAddSkillMotionSpeed.bProcess && pMonsterInfo.sAddSkillMotionSpeed.eState == eState)
        {
            SetSpeed(pMonsterInfo.sAddSkillMotionSpeed.fSpeed);
            return;
        }

        float fSpeed = 1f;

        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        CAnimInfo pAnimInfo = pVisualControl.GetAnimInfo(m_pUnit.sCardInfo.iAniNo);
        if (pAnimInfo != null)
        {
            Dictionary<string, float> dicSpeed = pAnimInfo.GetAnimSpeed(eState);
            if (dicSpeed != null)
            {
                // Takes the first nonzero entry in the dictionary's enumeration order.
                foreach (float fValue in dicSpeed.Values)
                {
                    if (fValue != 0f)
                    {
                        fSpeed = fValue;
                        break;
                    }
                }
            }
        }

        // The attack speed multiplies the table speed: 1.2 × 1.5 plays at 1.8. This is never
        // reached while a skill speed applies.
        if (AttackMeleeMotion(eState) && m_pUnit.sCardInfo.fAttackSpeed != 0f)
            fSpeed *= m_pUnit.sCardInfo.fAttackSpeed;

        SetSpeed(fSpeed);
    }
}
