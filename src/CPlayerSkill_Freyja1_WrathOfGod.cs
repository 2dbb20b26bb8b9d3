/*
 * Plays the first skill animation and aims once at the nearest enemy in range, or straight ahead.
 * It then fires normal missiles along one stored ray: the first after the motion delay, each later
 * one after the missile delay, both divided by animation speed. A roll, or any change away from
 * the chosen animation state, ends the skill. On a hit, HitAfterProcess applies one of two
 * configured options depending on a value drawn once per cast, and DamageAfterProcess deals splash
 * damage around the struck unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Freyja1_WrathOfGod : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;
    bool m_bShoot;
    /// <summary>
    /// Number of times the shot has been re-armed; it stops growing after the last missile, ending
    /// at btMissileCount - 1.
    /// </summary>
    byte m_btMissileCount;

    /// <summary>
    /// Drawn once in Start from CRandomTable, so every hit from this cast falls on the same side of
    /// the option-0 threshold in HitAfterProcess.
    /// </summary>
    float m_fPercent;

    /// <summary>
    /// Animation for this cast: Skill1 at level 0, S_Second1 at any higher level; the skill ends as
    /// soon as the animator leaves it.
    /// </summary>
    CAnimatorController.e_State m_eState;

    Ray m_ray;
    /// <summary>
    /// Time.time after which the next missile fires.
    /// </summary>
    float m_fFireTime;

    public CPlayerSkill_Freyja1_WrathOfGod()
    {
    }

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;
        m_btMissileCount = 0;
        m_fFireTime = 0.0f;

        m_fPercent = CSingleton<CRandomTable>.Instance.GetRandom(50,0, 100);

        m_eState = CAnimatorController.e_State.Skill1;
        if (0 < m_sSkillLevel.btLevel)
            m_eState = CAnimatorController.e_State.S_Second1;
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

        CAnimatorController.e_State eState = m_pUnit.GetAnimState();
        if (m_bMotion == false)
        {
			if (eState == m_eState)
			{
				m_bMotion = true;
			}
			else
			{
				m_pUnit.SetAnimState((int)m_eState);
				// Returning here keeps the end check below from destroying the skill before the
				// animation has started.
				return;
			}
		}
		else if (m_bAttack == false)
        {
            m_bAttack = true;

            CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
            if (sMissileInfo.iIndex == 0)
                return;

            CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

            CUnit pUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
            Vector3 v3TargetPos = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);


            if (pUnit != null)
            {
                float fDistanceTemp = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                if (m_sSkillLevel.fSearchDistance > fDistanceTemp)
                    v3TargetPos = pUnit.pMove.vPosition;
            }

            CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
            // Turning is skipped while the unit is in or entering Roll, but the aim ray is still
            // built toward the chosen target.
            if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }

            Vector3 v3Pos = m_pUnit.pMove.vPosition;
            // The ray origin is the unit position raised by 0.5 units.
            v3Pos.y += 0.5f;

            Vector3 vDir = (v3TargetPos - v3Pos).normalized;
            m_ray = new Ray(v3Pos, vDir);
            // For example, fMotionDelay 0.5 and fAnimSpeed 2 fire the first missile 0.25 s after
            // aiming.
            m_fFireTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
        }

        if (m_bAttack == true && m_bShoot == false && m_fFireTime < Time.time)
        {
            m_bShoot = true;
			ShootNormalMissile(m_ray);

			// Re-arms the shot every fMissileDelay/fAnimSpeed until btMissileCount missiles
			// have been fired.
			if (m_sSkillLevel.btMissileCount > m_btMissileCount + 1)
            {
                // Trace with btMissileCount 3: first shot, count 0 to 1, re-armed; second shot, 1
                // to 2, re-armed; third shot, 3 > 3 fails, so m_bShoot stays true and no more
                // missiles fire.
                m_fFireTime = Time.time + m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;
                m_bShoot = false;
                ++m_btMissileCount;
            }
        }

        // Ends the skill when the animator leaves the chosen state, even if missiles remain.
        if (eState != m_eState)
        {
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

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = null;
        List<CUnit> lstHit = new List<CUnit>();

        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pUnit = pUnitManager.lstUnit[i];

            // The struck unit is excluded, so the splash only reaches other attackable units
            // within fAttackDistance in 2D.
            if (m_pOtherUnit.iIndex == pUnit.iIndex)
                continue;

            if (pUnitManager.AttackAble(m_pUnit, pUnit) == false)
                continue;

            float fDistanceTemp = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pUnit.pMove.vPosition);
            if (fDistanceTemp < m_sSkillLevel.fAttackDistance)
                lstHit.Add(pUnit);
        }

        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
        for (int i = 0; i < lstHit.Count; ++i)
        {
            CUnitManager.e_DamageResult rst = pUnitManager.DamageProcess(m_pUnit, lstHit[i], lstHit[i].GetHitPos(), 0.0f, false, CCollisionProcess.e_CollisionPart.BODY, 0.0f, 0.0f, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1.0f, CSingleton<CInput>.Instance.eAutoFire);

            if (rst == CUnitManager.e_DamageResult.ok || rst == CUnitManager.e_DamageResult.autoRoll)
            {
                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                if (sMissileInfo.iIndex == 0)
                    continue;

                pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, lstHit[i].GetHitPos(), sMissileInfo.fExplosionScale);
                pSoundManager.AddPlay(sMissileInfo.strExplosionSound);
            }
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        float fPercent = 0.0f;            // 일정 확률로 도트뎀주기
        float fOptionPercent = m_sSkillLevel.lstOptionValue[0];
        // Only levels above zero add the delayed damage, with 0.5 passed as CalcDamage's percent
        // argument.
        if (0 < m_sSkillLevel.btLevel)
            fPercent = 0.5f;

        // Option 0 applies when the cast's value is below lstOptionValue[0], option 1 otherwise;
        // for example, 30 against 40 picks option 0.
        if (m_fPercent < fOptionPercent)
        {
            pUnitManager.SkillHitAfterOption(
                m_pOtherUnit,
                0,
                m_sSkillLevel.lstOption[0],
                m_sSkillLevel.lstOptionTime[0],
                v3Point,
                m_sSkillLevel.lstOptionValue[0],
                m_sSkillInfo.iIndex,
                0.0f);

            if(0 < fPercent)
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                float fDamage = pUnitManager.CalcDamage(m_pUnit, m_pOtherUnit, 0.0f, CUnitManager.e_CriticalType.none, fPercent, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1.0f);
                // The trigger fires once option 0's duration lstOptionTime[0] has elapsed, and it
                // carries damage computed at hit time.
                pTriggerManager.CreateTrigger(new CTriggerAfterDamage(Time.time + m_sSkillLevel.lstOptionTime[0], 0.0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, m_sSkillLevel.iMissileIndex, fDamage));
            }
        }
        else
        {
            pUnitManager.SkillHitAfterOption(
               m_pOtherUnit,
               0,
               m_sSkillLevel.lstOption[1],
               m_sSkillLevel.lstOptionTime[1],
               v3Point,
               m_sSkillLevel.lstOptionValue[1],
               m_sSkillInfo.iIndex,
               0.0f);
        }
    }

}
