/*
 * Runs a cone attack that records the units it hits and then keeps dragging them toward the
 * caster. Update waits for the Skill4 animation. On its first action frame it turns the unit
 * toward a target, schedules a cone damage trigger at the fMotionDelay time and sets the pull
 * start at the fAttackDelay time. HitAfterProcess stores each hit unit once in m_dicTargetUnit and
 * applies the level's first hit option. From the pull time on, every frame calls PullArea, whose
 * first call adds one or two damage triggers per recorded unit and whose every call pulls them
 * toward the caster. A roll cancels the skill at any point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CPlayerSkill_Shura4 : CPlayerSkill
{
    CAnimatorController.e_State m_eState;
    bool m_bMotion;
    bool m_bAttack;

    float m_fSaveSize;
    /// <summary>
    /// Times, derived at launch from Time.time, when the cone damage fires and when pulling begins.
    /// </summary>
    float m_fCreateMissileTime;
    float m_fPullAreaTime;
    float m_fDestroyTime;
    int m_iMissileIndex;
    bool m_bResetCollision;

    /// <summary>
    /// Set by the first PullArea call so its damage triggers are queued only once.
    /// </summary>
    bool m_bFirstAttack;

    /// <summary>
    /// Units hit by this cast, keyed by iIndex so each is recorded once; PullArea acts only on
    /// these.
    /// </summary>
    Dictionary<int, CUnit> m_dicTargetUnit = new Dictionary<int, CUnit>();

    public CPlayerSkill_Shura4()
    {
    }

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_eState = CAnimatorController.e_State.Skill4;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();
            return;
        }

        if (!m_bMotion)
        {
            // Waits for Skill4 as the current animation state, re-requesting it every frame until
            // then.
            CAnimatorController.e_State l_eState = m_pUnit.GetAnimState();
            if (l_eState == m_eState)
            {
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            if (!m_bAttack)
            {
                m_bAttack = true;
                CUnitManager l_pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit l_pSearchUnit = l_pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                // Aims at the nearest enemy only if strictly nearer than fSearchDistance,
                // otherwise at a point that far ahead.
                Vector3 l_vTarget = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
                if (l_pSearchUnit != null)
                {
                    float l_fGetDistance = Vector3.Distance(m_pUnit.pMove.vPosition, l_pSearchUnit.pMove.vPosition);
                    if (l_fGetDistance < m_sSkillLevel.fSearchDistance)
                    {
                        l_vTarget = l_pSearchUnit.pMove.vPosition;
                    }
                }
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, l_vTarget);
                m_pUnit.pMove.v2UIPosition = new Vector2(0f, 0f);

                // Both delays are divided by fAnimSpeed: fMotionDelay 0.3 and fAttackDelay 0.6 at
                // speed 1.5 put the damage 0.2 and the pull 0.4 seconds ahead.
                m_fCreateMissileTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
                m_fPullAreaTime = Time.time + m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;

                CTriggerManager l_pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                // The cone is centred on the caster's position at this frame and uses
                // fAttackDistance and fAttackAngle; it starts at the scheduled time, not now.
                l_pTriggerManager.CreateTrigger(new CTriggerDamageAreaAngle(m_fCreateMissileTime, 0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackAngle, 0, 0f, true, 0f, 0.5f));
            }
            else
            {
                // Pulling never runs on the launch frame because this is the else branch; after
                // the pull time it runs every frame until the skill ends.
                if (m_fPullAreaTime < Time.time)
                {
                    PullArea();
                }
            }

            CMissileManager l_pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
            CMissile l_pMissile = l_pMissileManager.GetMissile(m_iMissileIndex);

            CAnimatorController.e_State l_state = m_pUnit.GetAnimState();
            // Ends once the animation has left Skill4 and GetMissile returns null for
            // m_iMissileIndex.
            if (m_bAttack && l_state != m_eState && l_pMissile == null)
            {
                OnDestroy();
            }
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null) return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        if (m_pOtherUnit == null) return;

        // Later hits on a recorded unit add nothing, so the option is applied once per unit. The
        // level's lstOption, lstOptionTime and lstOptionValue each need at least one entry.
        if (!m_dicTargetUnit.ContainsKey(m_pOtherUnit.iIndex))
        {
            m_dicTargetUnit.Add(m_pOtherUnit.iIndex, m_pOtherUnit);
            CTriggerManager l_pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            l_pTriggerManager.CreateTrigger(new CTriggerSkillHitAfterOption(Time.time, 0f, m_pOtherUnit.iIndex, m_pUnit.iIndex, m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], m_pOtherUnit.pMove.vPosition, m_sSkillLevel.lstOptionValue[0], m_sSkillInfo.iIndex));
        }
    }

    void PullArea()
    {
        CUnitManager l_pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUIManager l_pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CTriggerManager l_pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        CVisualManager l_pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        CUnit l_pHitUnit = null;
        if (!m_bFirstAttack)
        {
            // Only units recorded before this first call receive these damage triggers, and only
            // while still attackable. A btLevel above 0 adds a second hit delayed by
            // fAttackInterval.
            foreach (int i in m_dicTargetUnit.Keys)
            {
                l_pHitUnit = m_dicTargetUnit[i];
                if (l_pUnitManager.AttackAble(m_pUnit, l_pHitUnit))
                {
                    l_pTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time, 0f, m_pUnit.iIndex, l_pHitUnit.iIndex, m_sSkillInfo.iIndex, 0.5f));
                    if (0 < m_sSkillLevel.btLevel)
                    {
                        l_pTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time + m_sSkillLevel.fAttackInterval, 0f, m_pUnit.iIndex, l_pHitUnit.iIndex, m_sSkillInfo.iIndex, 0.5f));
                    }
                }
            }

            m_bFirstAttack = true;
        }

        // Every recorded unit is considered, without the AttackAble check used above, and distance
        // is 2D from the caster.
        foreach (int i in m_dicTargetUnit.Keys)
        {
            l_pHitUnit = m_dicTargetUnit[i];

            float l_fDist = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, l_pHitUnit.pMove.vPosition);
            // 중앙에는 이펙트가 있어서 빼준다.
            if (l_fDist < 0.5f)
            {
                continue;
            }

            bool l_bMove = true;
            // Non-user units stay in place if they cannot move (fSpeedMS 0) or have an
            // impregnable, knuckbackImmune or teleport monster skill; user units are always
            // pulled.
            if (l_pHitUnit.eUnitType != CUnit.e_UnitType.user && l_pHitUnit.pMonsterInfo.fSpeedMS == 0f)
            {
                l_bMove = false;
                // 인 다이 조각상은 넉백/텔레포트 에서 제외 한다.
            }
            else if (l_pHitUnit.eUnitType != CUnit.e_UnitType.user && l_pHitUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.impregnable) != null)
            {
                l_bMove = false;
            }
            else if (l_pHitUnit.eUnitType != CUnit.e_UnitType.user && (l_pHitUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null ||
                                                                         l_pHitUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.teleport) != null))
            // 넉백면역 | 텔리포트 | 나무지팡이비틀기 | 인 다이가 있는 몬스터는 넉백/텔레포트 에서 제외 한다.
            {
                l_bMove = false;
            }

            if (l_bMove)
            {
                // Fixed rate: t is deltaTime times 5, clamped to 1 by Slerp, which gives 0.1 at 50
                // frames per second.
                l_pHitUnit.pMove.vPosition = Vector3.Slerp(l_pHitUnit.pMove.vPosition, m_pUnit.pMove.vPosition, Time.deltaTime * 5f);
                if (NavMesh.SamplePosition(l_pHitUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas))
                {
                    CDefine.v3Temp = CDefine.pNavMeshHit.position;
                    l_pHitUnit.pVisual.pTransform.position = l_pHitUnit.pMove.vPosition = CDefine.v3Temp;
                    l_pHitUnit.SetNavStopPosition(l_pHitUnit.pVisual.pTransform.position);
                }
                // Pending stop-move triggers for the unit are updated to the new position and the
                // networked visual is moved to match; both run even when the nav mesh sample
                // fails.
                l_pTriggerManager.UpdateExistTriggerStopMove(l_pHitUnit.iIndex, l_pHitUnit.pMove.vPosition);
                l_pVisualManager.SetPosition(l_pHitUnit.sNetVisualIndex, l_pHitUnit.pMove.vPosition);
            }
        }
    }
}
