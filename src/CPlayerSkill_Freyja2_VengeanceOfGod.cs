/*
 * Plays Skill2 and aims once at the nearest enemy within search range, or straight ahead. It then
 * fires btMissileCount missiles one at a time, cycling each shot between a center lane and lanes
 * offset half a unit to either side of the aim ray. The first missile waits the motion delay and
 * each later one the missile delay, both divided by animation speed. Entering Roll drops the
 * remaining count, and the skill ends once no missiles remain and the animation has left Skill2.
 */
using UnityEngine;

public class CPlayerSkill_Freyja2_VengeanceOfGod : CPlayerSkill
{
    bool m_bMotion;
    bool m_bAttack;

    Ray m_ray;
    float m_fFireTime;
    /// <summary>
    /// Missiles still to fire; it is loaded from btMissileCount when aiming, counted down per shot,
    /// and exposed through GetMissileCount.
    /// </summary>
    byte m_btMissileCount;

    
    public CPlayerSkill_Freyja2_VengeanceOfGod()
    {
    }

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_fFireTime = 0.0f;
        m_btMissileCount = 0;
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
        if(m_bMotion == false)
        {
            if(eState == CAnimatorController.e_State.Skill2)
            {
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill2);
                return;
            }
        }
        else if(m_bAttack == false)
        {
            m_bAttack = true;

            CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
            if (sMissileInfo.iIndex == 0)
                return;

            m_btMissileCount = m_sSkillLevel.btMissileCount;

            m_fFireTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;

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
            if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }

            Vector3 v3Pos = m_pUnit.pMove.vPosition;
            v3Pos.y += 0.5f;

            Vector3 vDir = (v3TargetPos - v3Pos).normalized;
            m_ray = new Ray(v3Pos, vDir);
        }

        if (m_bAttack == true && m_fFireTime < Time.time && m_btMissileCount != 0)
        {
            CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
            if (sMissileInfo.iIndex == 0)
                return;

            // Index of the shot being fired: 0 for the first, counting up.
            int iCurrCount = m_sSkillLevel.btMissileCount - m_btMissileCount;

            float fSkillRotation = 0.0f;
            float fSkillRadius = 0.0f;

            // Shot i uses lane i % 3; with 5 missiles the lanes run center, right, left, center,
            // right.
            int iShotType = Mathf.FloorToInt(iCurrCount % 3);  //0 Center, 1 RIGHT, 2 LEFT

            if (iShotType == 0)
            {
                fSkillRotation = 0.0f;

            }
            if (iShotType == 1)
            {
                fSkillRotation = 90.0f;
                fSkillRadius = 0.5f;
            }
            if (iShotType == 2)
            {
                fSkillRotation = 270.0f;
                fSkillRadius = 0.5f;
            }

            Vector3 v3FireStart = m_ray.origin;
            Vector3 v3Target = m_ray.origin + (m_ray.direction * m_sSkillLevel.fMissileDistance);

            // The center lane has radius 0, so its start point is unchanged even when this block
            // runs.
            if (fSkillRotation != 0.0f || m_ray.origin != Vector3.zero)
            {
                // The ray's heading in the XZ plane plus the lane rotation gives the offset
                // direction. The start point moves fSkillRadius along it while the target stays on
                // the ray, so the side shots angle in toward the same end point.
                CDefine.fTemp = 360.0f - CDefine.CalDegree(v3FireStart.x, v3FireStart.z, v3Target.x, v3Target.z) + fSkillRotation;
                v3FireStart.x = (-fSkillRadius * Mathf.Cos((CDefine.fTemp) * CDefine.DegreeToRadian)) + v3FireStart.x;
                v3FireStart.z = (fSkillRadius * Mathf.Sin((CDefine.fTemp) * CDefine.DegreeToRadian)) + v3FireStart.z;
            }


            pMissileManager.CreateMissile(m_pUnit, null, v3Target,
                                            sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time, string.Empty
                                            , Vector3.zero, v3FireStart, CUnit.e_UnitType.user);

            m_fFireTime = Time.time + m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;
            m_btMissileCount--;

        }




        // Zeroing the count stops further shots and lets the skill end once the animation is no
        // longer Skill2.
        if (eState == CAnimatorController.e_State.Roll)
            m_btMissileCount = 0;

        // Both conditions must hold: firing continues if the volley outlasts the animation, and
        // the skill stays alive if the animation outlasts the volley.
        if (m_bAttack == true && m_btMissileCount == 0 && eState != CAnimatorController.e_State.Skill2)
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
        if(m_pOtherUnit == null)
            return;
    }
    public byte GetMissileCount()
    {
        return m_btMissileCount;
    }
}
