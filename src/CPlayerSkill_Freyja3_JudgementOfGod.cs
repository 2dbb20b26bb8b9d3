/*
 * Plays Skill3 and aims once at the nearest enemy in range, or straight ahead. After the motion
 * delay it launches a fan of missiles spread across lanes, with launch times staggered by the
 * missile delay. At levels above zero, an extra fan of two fewer missiles leaves as soon as aiming
 * is done. The skill ends as soon as the animator leaves Skill3 or the unit rolls, and
 * AddHitMonster with IsHitMonster give callers a per-volley record of unit indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Freyja3_JudgementOfGod : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;
    bool m_bShoot;
    bool m_bPreShoot;

    /// <summary>
    /// Unit indices recorded through AddHitMonster; cleared in Start and again just before the main
    /// volley, so indices recorded during the earlier fan do not carry into it.
    /// </summary>
    List<int> m_lstHitMonster = new List<int>();

    Ray m_ray;
    float m_fFireTime;


    public CPlayerSkill_Freyja3_JudgementOfGod()
    {
    }

    public override void Start()
    {
        m_lstHitMonster.Clear();

        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;
        m_bPreShoot = false;
        m_fFireTime = 0.0f;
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
			if (eState == CAnimatorController.e_State.Skill3)
			{
				m_bMotion = true;
			}
			else
			{
				m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill3);
				// Returning here keeps the end check below from destroying the skill before Skill3
				// starts.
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
            if(eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }

            Vector3 v3Pos = m_pUnit.pMove.vPosition;
            v3Pos.y += 0.5f;

            Vector3 vDir = (v3TargetPos - v3Pos).normalized;
            m_ray = new Ray(v3Pos, vDir);
            m_fFireTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
        }

        // True in the aiming frame because m_fFireTime is still ahead, so the smaller fan leaves
        // at once and the main one follows after the motion delay.
        if (0 < m_sSkillLevel.btLevel && m_bAttack == true && m_bPreShoot == false && m_fFireTime >= Time.time)
        {
            m_bPreShoot = true;
            LauncherMissile((byte)(m_sSkillLevel.btMissileCount - 2));
        }

        if (m_bAttack == true && m_bShoot == false && m_fFireTime < Time.time)
        {
            m_bShoot = true;
            m_lstHitMonster.Clear();
            LauncherMissile(m_sSkillLevel.btMissileCount);
        }

        if(eState != CAnimatorController.e_State.Skill3)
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
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null)
            return;

        if (m_bShoot == false)
            return;
    }

    public void AddHitMonster(int iIndex)
    {
        m_lstHitMonster.Add(iIndex);
    }

    public bool IsHitMonster(int iIndex)
    {
        for (int i = 0; i < m_lstHitMonster.Count; ++i)
            if (m_lstHitMonster[i] == iIndex)
                return true;

        return false;
    }

    void LauncherMissile(byte btMissileCount)
    {
        CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
        stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
        if (sMissileInfo.iIndex == 0)
            return;
        string strSoundTemp = sMissileInfo.strLaunchSound;

        // Fans are centered in a row of five slots: 5 missiles use slots 0-4, and 3 missiles use
        // slots 1-3, because integer division gives 1.
        int iCalc = (5 - btMissileCount) / 2;
        for (int i = iCalc; i < btMissileCount + iCalc; ++i)
        {
            // For example, fAttackInterval 5 gives iDir = 2 - i, so slots 0-4 map to lane
            // multipliers 2, 1, 0, -1, -2 of fAttackDistance along X.
            int iDir = (int)m_sSkillLevel.fAttackInterval - ((i + 1) + ((int)m_sSkillLevel.fAttackInterval / 2));
            Vector3 v3Lane = new Vector3(m_sSkillLevel.fAttackDistance, 0, 0);
            v3Lane = v3Lane * iDir;


            pMissileManager.CreateMissile(m_pUnit, null, m_ray.origin + (m_ray.direction * m_sSkillLevel.fMissileDistance),
                                            sMissileInfo.iIndex, strSoundTemp, m_sSkillInfo.iIndex, Time.time + (i * (m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed)), "ArrowSocket", Vector3.zero, m_ray.origin
                                          , CUnit.e_UnitType.user, v3Lane);
            // Only the first missile of a fan carries the launch sound.
            strSoundTemp = string.Empty;
        }

    }

}
