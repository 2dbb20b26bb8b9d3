/*
 * Runs a two-stage missile skill that drags nearby enemies toward the missile. After Update sees
 * the Skill3 animation playing, its first action frame turns the unit toward a target and creates
 * a missile fAttackDistance ahead, timed by fMotionDelay, plus a follow-up missile that starts
 * when the first one ends. From then on each frame calls PullArea. Once the first missile has
 * started, PullArea keeps a ground marker on it and slides eligible units inside fMissileDistance
 * toward it over the nav mesh. The skill ends through OnDestroy after the first missile's end
 * time, once the animation has left Skill3.
 */
using UnityEngine;
using UnityEngine.AI;

public class CPlayerSkill_Shura3 : CPlayerSkill
{
    CAnimatorController.e_State m_eState;
    bool m_bMotion;
    bool m_bAttack;
    /// <summary>
    /// End time of the first missile; it stays 0 until that missile exists, and the end check
    /// treats 0 as unset.
    /// </summary>
    float m_fDestroyTime;
    /// <summary>
    /// Index of the first missile; while it is 0, PullArea does nothing.
    /// </summary>
    int m_iMissileIndex;

    /// <summary>
    /// m_bFirstAttack marks that the ground marker has been created; m_pEffectVisual holds that
    /// marker so later frames can move it.
    /// </summary>
    bool m_bFirstAttack;
    CVisual m_pEffectVisual;

    public CPlayerSkill_Shura3()
    {
        // Starts false and becomes true in Update when Skill3 is confirmed playing.
        m_bNoneBuffMotionEnd = false;
    }

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_eState = CAnimatorController.e_State.Skill3;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if (!m_bMotion)
        {
            // Waits until Skill3 is the current animation state, re-requesting it every frame
            // until then.
            CAnimatorController.e_State l_eState = m_pUnit.GetAnimState();
            if (l_eState == m_eState)
            {
                m_bNoneBuffMotionEnd = true;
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
                // otherwise at a point that far straight ahead.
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

                CMissileManager l_pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo l_sMissileInfo = l_pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                // An iIndex of 0 marks missing missile data. m_bAttack is already set, so the
                // launch is not retried and m_iMissileIndex stays 0.
                if (l_sMissileInfo.iIndex == 0)
                {
                    return;
                }

                // Both missiles spawn fAttackDistance in front of the unit, along the facing just
                // set.
                Vector3 l_vStart = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fAttackDistance;

                // The missile's start time is delayed by fMotionDelay divided by animation speed;
                // 0.5 at speed 2 gives 0.25 seconds.
                m_iMissileIndex = l_pMissileManager.CreateMissile(m_pUnit, null, l_vStart, l_sMissileInfo.iIndex, l_sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed);
                CMissile l_pMissile = l_pMissileManager.GetMissile(m_iMissileIndex);
                if (l_pMissile != null)
                {
                    m_fDestroyTime = l_pMissile.fEndTime;

                    stMissileInfo l_sAfterInfo = l_pMissileManager.GetMissileInfo(m_sSkillLevel.iAfterMissile);
                    if (l_sAfterInfo.iIndex == 0)
                    {
                        return;
                    }

                    // The follow-up missile starts at the first one's end time, so the two play
                    // back to back from the same point.
                    l_pMissileManager.CreateMissile(m_pUnit, null, l_vStart, l_sAfterInfo.iIndex, l_sAfterInfo.strLaunchSound, m_sSkillInfo.iIndex, m_fDestroyTime);
                }
            }

            // Called every frame of this phase, including the launch frame; PullArea itself waits
            // for the missile to start.
            PullArea();

            CAnimatorController.e_State l_state = m_pUnit.GetAnimState();
            // Requires the animation to have left Skill3 and the first missile's end time to have
            // passed; while m_fDestroyTime is 0 this never holds.
            if (m_bAttack && l_state != m_eState && m_fDestroyTime != 0f && m_fDestroyTime < Time.time)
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
    }

    void PullArea()
    {
        if (0 == m_iMissileIndex)
        {
            return;
        }

        CMissileManager l_pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        CMissile l_pMissile = l_pMissileManager.GetMissile(m_iMissileIndex);

        if (null == l_pMissile)
        {
            return;
        }

        // Nothing happens before the missile's scheduled start time.
        if (Time.time < l_pMissile.fStartTime)
        {
            return;
        }

        CUIManager l_pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // The first active frame creates the area marker, sized to fMissileDistance and lasting
        // the missile's whole lifetime; later frames only move it.
        if (!m_bFirstAttack)
        {
            m_bFirstAttack = true;
            m_pEffectVisual = l_pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, l_pMissile.pMove.vPosition, m_sSkillLevel.fMissileDistance, l_pMissile.fEndTime - l_pMissile.fStartTime);
        }
        else
        {
            if (m_pEffectVisual != null)
            {
                CVisualManager l_pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                // Keeps the marker under the missile horizontally while taking its height from the
                // nav mesh, searched within 100 units.
                if (UnityEngine.AI.NavMesh.SamplePosition(l_pMissile.pMove.vPosition, out CDefine.pNavMeshHit, 100f, UnityEngine.AI.NavMesh.AllAreas))
                {
                    Vector3 l_vGroundPosition = l_pMissile.pMove.vPosition;
                    l_vGroundPosition.y = CDefine.pNavMeshHit.position.y;
                    l_pVisualManager.SetLocalPosition(m_pEffectVisual.sVisualIndex, l_vGroundPosition);
                }
            }
        }

        CUnitManager l_pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit l_pUnit = null;
        for (int i = 0; i < l_pUnitManager.lstUnit.Count; i++)
        {
            l_pUnit = l_pUnitManager.lstUnit[i];
            if (l_pUnitManager.AttackAble(m_pUnit, l_pUnit))
            {
                // Range is measured in 2D from the missile's current position, so the pull area
                // travels with it.
                float l_fDistance = CDefine.GetDistance2D(l_pMissile.pMove.vPosition, l_pUnit.pMove.vPosition);

                // 중앙에는 이펙트가 있어서 빼준다.
                if (l_fDistance < 0.5f)
                {
                    continue;
                }

                // Non-user units stay in place if they cannot move (fSpeedMS 0) or have an
                // impregnable, knuckbackImmune or teleport monster skill; user units are always
                // pulled.
                if (l_fDistance < m_sSkillLevel.fMissileDistance)
                {
                    bool l_bMove = true;
                    if (l_pUnit.eUnitType != CUnit.e_UnitType.user && l_pUnit.pMonsterInfo.fSpeedMS == 0f)
                    {
                        l_bMove = false;
                        // 인 다이 조각상은 넉백/텔레포트 에서 제외 한다.
                    }
                    else if (l_pUnit.eUnitType != CUnit.e_UnitType.user && l_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.impregnable) != null)
                    {
                        l_bMove = false;
                    }
                    else if (l_pUnit.eUnitType != CUnit.e_UnitType.user && (l_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null ||
                                                                            l_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.teleport) != null))
                    // 넉백면역 | 텔리포트 | 나무지팡이비틀기 | 인 다이가 있는 몬스터는 넉백/텔레포트 에서 제외 한다.
                    {
                        l_bMove = false;
                    }

                    if (l_bMove)
                    {
                        // Vector3.Slerp clamps t to 0..1, and t is deltaTime times the missile's
                        // fSpeedMS: 0.02 × 10 gives 0.2 per frame, and a product of 1 or more puts
                        // the unit on the missile.
                        l_pUnit.pMove.vPosition = Vector3.Slerp(l_pUnit.pMove.vPosition, l_pMissile.pMove.vPosition, Time.deltaTime * l_pMissile.sMissileInfo.fSpeedMS);
                        // The pulled position is snapped onto the nav mesh, written to both the
                        // move data and the transform, and set as the nav stop position. If no
                        // point is found within 100 units, only pMove keeps the interpolated
                        // position.
                        if (NavMesh.SamplePosition(l_pUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas))
                        {
                            CDefine.v3Temp = CDefine.pNavMeshHit.position;
                            l_pUnit.pVisual.pTransform.position = l_pUnit.pMove.vPosition = CDefine.v3Temp;
                            l_pUnit.SetNavStopPosition(l_pUnit.pVisual.pTransform.position);
                        }
                    }
                }
            }
        }
    }
}
