/*
 * Plays the Skill6 animation, waits for the motion delay scaled by animation speed, then turns
 * toward the nearest enemy in range and fires one missile straight ahead along the character's
 * facing. When that missile damages a unit, DamageAfterProcess deals area damage to other
 * attackable units around the struck one and plays explosion effects for each successful hit. The
 * skill ends when the animation leaves Skill6 after firing, when it enters Roll, or when the unit
 * is flagged as rolling.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Crow6_CastNet : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;
    /// <summary>
    /// Seconds since the animator confirmed Skill6; frames spent waiting for the state are
    /// discarded by resetting it to zero at confirmation.
    /// </summary>
    float m_fUpdateTime;

    public CPlayerSkill_Crow6_CastNet()
    {
    }

    public override void Start()
    {
        m_fUpdateTime = 0.0f;
        m_bMotion = false;
        m_bAttack = false;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        if(m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        m_fUpdateTime += Time.deltaTime;

        if(m_bMotion == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if(eState == CAnimatorController.e_State.Skill6)
            {
                m_fUpdateTime = 0.0f;
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill6);
            }

        }
        else
        {
            // The wait is in animation time: fMotionDelay 0.6 with fAnimSpeed 1.5 fires after 0.4
            // real seconds.
            if(m_bAttack == false && m_sSkillLevel.fMotionDelay <= m_fUpdateTime * m_sSkillLevel.fAnimSpeed)
            {
                //주변 적 찾고
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

                CUnit pUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false,true);

                // The default aim point is fSearchDistance straight ahead; a found enemy replaces
                // it only when it is closer than that distance, measured in 3D here.
                Vector3 v3TargetPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
                if(pUnit != null)
                {
                    float fDistanceTemp = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                    if (fDistanceTemp < m_sSkillLevel.fSearchDistance)
                        v3TargetPos = pUnit.pMove.vPosition;
                }

                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                // Clears the stored input direction after turning toward the target.
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                // Set before the missile lookup, so an invalid missile index (0) still ends the
                // attack phase with no missile fired and no retry.
                m_bAttack = true;

                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                if (sMissileInfo.iIndex == 0)
                    return;

                //조준은 정면을 향한다.(라인을 고정하여 미사일을 슛)
                Vector3 v3FireStart = m_pUnit.pVisual.dicBipSocket["ArrowSocket"].position;
                Vector3 v3TargetTemp = m_pUnit.pVisual.pTransform.position + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fMissileDistance);
                Vector3 vDirTemp = v3TargetTemp - v3FireStart;
                Vector3 vDir = vDirTemp.normalized;
                Ray ray = new Ray(v3FireStart, vDir);

                // The missile starts at the socket and ends fMissileDistance along the ray;
                // ray.origin is passed explicitly as the start point.
                pMissileManager.CreateMissile(m_pUnit, null, ray.origin + (ray.direction * m_sSkillLevel.fMissileDistance),
                                              m_sSkillLevel.iMissileIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time
                                            , "ArrowSocket", Vector3.zero, ray.origin, CUnit.e_UnitType.user);
            }
            CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();

            // Roll ends the skill even if the missile has not fired yet.
            if ((eState2 != CAnimatorController.e_State.Skill6 && m_bAttack) || eState2 == CAnimatorController.e_State.Roll)
                OnDestroy();
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if(m_pOtherUnit == null)
            return;

        //데미지(폭발)

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = null;
        List<CUnit> lstHit = new List<CUnit>();
        
        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pUnit = pUnitManager.lstUnit[i];

            // The unit the missile struck is skipped, so the splash only reaches other units.
            if(m_pOtherUnit.iIndex == pUnit.iIndex)
                continue;

            if (pUnitManager.AttackAble(m_pUnit, pUnit) == false)
                continue;

            // The splash radius is fAttackDistance, measured in 2D from the struck unit's
            // position.
            float fDistanceTemp = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pUnit.pMove.vPosition);
            if (fDistanceTemp < m_sSkillLevel.fAttackDistance)
                lstHit.Add(pUnit);
        }

        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
        for (int i = 0; i < lstHit.Count; ++i)
        {
            CUnitManager.e_DamageResult rst = pUnitManager.DamageProcess(m_pUnit, lstHit[i], lstHit[i].GetHitPos(), 0.0f,false, CCollisionProcess.e_CollisionPart.BODY, 0.0f, 0.0f, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1.0f, CSingleton<CInput>.Instance.eAutoFire);

            // Only ok and autoRoll results get explosion FX and sound; the damage itself has
            // already been applied by DamageProcess.
            if (rst == CUnitManager.e_DamageResult.ok || rst == CUnitManager.e_DamageResult.autoRoll)
            {
                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                // A missing missile entry skips the effects for this unit, but the remaining hits
                // are still processed.
                if (sMissileInfo.iIndex == 0)
                    continue;

                pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, lstHit[i].GetHitPos(), sMissileInfo.fExplosionScale);
                pSoundManager.AddPlay(sMissileInfo.strExplosionSound);
            }
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
    }
}
