/*
 * Runs a volley skill. After forcing the Skill5 animation, Update aims once and stores an arc: a
 * raised apex halfway toward the target, and a landing point snapped to the navmesh. Every
 * fMissileDelay it launches one rising missile to the apex, then a ring of follow-up missiles that
 * start at the apex and spread around the landing point. Each volley also schedules a delayed
 * circular damage trigger at the landing point. m_btMissileCount counts the remaining volleys down
 * to zero, and a Roll animation zeroes it. Once a missile id is returned, a single warning marker
 * is placed at the landing point.
 */
using UnityEngine;
using UnityEngine.AI;

public class CPlayerSkill_Freyja5_ArrowShower : CPlayerSkill
{
    private bool m_bMotion;
    private bool m_bAttack;

    private Ray m_ray;
    private float m_fFireTime;
    private byte m_btMissileCount;

    /// <summary>
    /// The apex lies along the facing direction at half the 2D caster-to-target distance, raised by
    /// the missile's fOffSet.
    /// </summary>
    private Vector3 m_v3UpEnd;
    private Vector3 m_v3DownStart;
    private Vector3 m_v3DownEnd;

    /// <summary>
    /// Set once the warning trigger exists, so each instance creates at most one.
    /// </summary>
    private bool m_bWarning;
    private int m_iMissileWarning;

    /// <summary>
    /// Indexed by volley number to turn each volley's follow-up ring by value × 360/btMissileCount.
    /// It has ten entries, so btMissileCount must not exceed ten.
    /// </summary>
    private int[] m_arrayRandomPos = new int[] { 0, 5, 3, 7, 1, 6, 4, 7, 2, 9 };

    public CPlayerSkill_Freyja5_ArrowShower()
    : base()
    { }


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
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();
            return;
        }


        CAnimatorController.e_State eState = m_pUnit.GetAnimState();

        if (m_bMotion == false)
        {
            // Requests Skill5 each frame until it plays. The first matching frame does not aim
            // yet.
            if (eState == CAnimatorController.e_State.Skill5)
            {
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill5);

                return;
            }
        }
        else if (m_bAttack == false)
        {
            m_bAttack = true;

            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

            stMissileInfo pMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

            if (pMissile.iIndex == 0)
                return;



            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            CUnit pTargetUnit = pUnitManager.SearchToNearestEnemy(m_pUnit);

            Vector3 v3TargetPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;

            if (pTargetUnit != null)
            {
                float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pTargetUnit.pMove.vPosition);

                if (fDistance < m_sSkillLevel.fSearchDistance)
                {
                    v3TargetPos = pTargetUnit.pMove.vPosition;
                }
            }

            CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();

            if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }

            // The volley counter starts full and counts down; the volley number is later derived
            // from it.
            m_btMissileCount = m_sSkillLevel.btMissileCount;
            m_fFireTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;


            
            Vector3 v3Start = m_pUnit.pMove.vPosition;
            v3Start.y += 0.5f;
            Vector3 v3Direction = (v3TargetPos - v3Start).normalized;

            m_ray = new Ray(v3Start, v3Direction);


            // Example: a target 8 units away in 2D with fOffSet 3 gives an apex 4 units ahead of
            // the caster's position and 3 units up.
            m_v3UpEnd = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * CDefine.GetDistance2D(v3Start, v3TargetPos) * 0.5f;
            m_v3UpEnd.y += pMissile.fOffSet;            

            m_v3DownStart = m_v3UpEnd;
            m_v3DownEnd = v3TargetPos;

            // SamplePosition searches 100 units across all areas. If it finds nothing, the landing
            // point keeps the target's own height.
            if (NavMesh.SamplePosition(m_v3DownEnd, out CDefine.pNavMeshHit, 100.0f, -1) == true)
                m_v3DownEnd.y = CDefine.pNavMeshHit.position.y;
        }



        // Volleys stop once the counter reaches zero, whether it ran out or was zeroed by a roll.
        if (m_bAttack == true && m_fFireTime < Time.time && m_btMissileCount != 0)
        {
            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

            stMissileInfo pMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

            if (pMissile.iIndex == 0)
                return;


            // Zero-based volley number: with btMissileCount 5 and 3 volleys left, it is 2.
            int iProcess = m_sSkillLevel.btMissileCount - m_btMissileCount;

            float fRotation = 0.0f;
            float fOffset = 0.0f;

            // Volleys cycle through three launch points: 0 uses the ray origin, while 1 and 2 are
            // shifted 0.5 units at +90 and +270 degrees from the CalDegree-based bearing toward
            // the apex.
            int iTemp = Mathf.FloorToInt(iProcess % 3);

            if (iTemp == 0)
            {
                fRotation = 0.0f;
            }
            else if (iTemp == 1)
            {
                fRotation = 90.0f;
                fOffset = 0.5f;
            }
            else if (iTemp == 2)
            {
                fRotation = 270.0f;
                fOffset = 0.5f;
            }


            Vector3 v3Pos = m_ray.origin;
            Vector3 v3Target = m_v3UpEnd;


            // With fOffset 0 the shift is zero, so every third volley leaves from the ray origin
            // itself.
            if (fRotation != 0.0f || m_ray.origin != Vector3.zero)
            {
                CDefine.fTemp = 360.0f - CDefine.CalDegree(v3Pos.x, v3Pos.z, v3Target.x, v3Target.z) + fRotation;
                v3Pos.x = -fOffset * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3Pos.x;
                v3Pos.z = fOffset * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3Pos.z;
            }


            // Creates the rising missile from the launch point to the apex. Its returned id feeds
            // the warning trigger.
            m_iMissileWarning = pMissileManager.CreateMissile(m_pUnit, null, v3Target, pMissile.iIndex, pMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time, string.Empty, Vector3.zero, v3Pos);

            m_fFireTime = Time.time + m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;

            m_btMissileCount -= 1;



            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);



            // Each volley's damage lands 0.3 s later than the previous one. With fAttackInterval
            // 1.0, volley 2 gets fAddDelay 1.6 and its damage comes 1.9 s after this frame.
            float fAddDelay = (float)iProcess * 0.3f + m_sSkillLevel.fAttackInterval;


            pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + fAddDelay + m_sSkillLevel.fAttackInterval * 0.3f, 0.0f, m_pUnit.iIndex, m_v3DownEnd, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));


            // Keeps the rising missile's launch sound for the first follow-up arrow; from here on,
            // pMissile describes iAfterMissile.
            string strSound = pMissile.strLaunchSound;


            pMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iAfterMissile);

            for (byte i = 0; i < pMissile.btCount; ++i)
            {
                float fAddDelay2 = (float)i * pMissile.fDiffDelayTime;

                // iPlus alternates around zero: i = 0, 1, 2, 3, 4 gives 0, 1, -1, 2, -2. This
                // scales v3Interval into a per-arrow offset for CreateMissile.
                int iPlus = i;

                if (i % 2 == 0)
                {
                    iPlus = (iPlus / 2) * -1;
                }
                else
                {
                    iPlus = iPlus / 2 + 1;
                }

                Vector3 v3Offset = pMissile.v3Interval;
                v3Offset *= iPlus;


                // This uses integer division. btCount 8 spaces the arrows 45 degrees apart, and
                // btMissileCount 5 turns the ring by 72 × the table value. The radius grows by
                // fAttackDistance/btCount per arrow, so with 4 and 8 the arrows land 0, 0.5, 1.0 …
                // units out, in a spiral.
                fRotation = 360 / pMissile.btCount * i + 360 / m_sSkillLevel.btMissileCount * m_arrayRandomPos[iProcess];
                fOffset = m_sSkillLevel.fAttackDistance / pMissile.btCount * i;
                Vector3 v3Pos2 = m_v3DownEnd;

                CDefine.fTemp = 360.0f - CDefine.CalDegree(v3Pos.x, v3Pos.z, v3Target.x, v3Target.z) + fRotation;
                v3Pos2.x = -fOffset * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3Pos2.x;
                v3Pos2.z = fOffset * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3Pos2.z;

                // Each landing point is snapped to navmesh height when one is found, then raised
                // by one unit.
                if (NavMesh.SamplePosition(v3Pos2, out CDefine.pNavMeshHit, 100.0f, -1) == true)
                {
                    Vector3 v3Temp = CDefine.pNavMeshHit.position;
                    v3Pos2.y = v3Temp.y;
                }
                v3Pos2.y += 1.0f;



                // All follow-up arrows start at the apex and are staggered by fDiffDelayTime after
                // the volley delay. Clearing strSound leaves the launch sound on the first arrow
                // only.
                pMissileManager.CreateMissile(m_pUnit, null, v3Pos2, pMissile.iIndex, strSound, m_sSkillInfo.iIndex, Time.time + fAddDelay + fAddDelay2, string.Empty, Vector3.zero, m_v3DownStart, CUnit.e_UnitType.user, v3Offset);
                
                strSound = string.Empty;
            }


            
        }


        // m_iMissileWarning becomes nonzero only after a rising missile has been created.
        if (!m_bWarning && m_iMissileWarning != 0)
        {
            m_bWarning = true;
            CDefine.v3Temp = m_v3DownEnd;

            if (NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0f, -1) == true)
                CDefine.v3Temp.y = CDefine.pNavMeshHit.position.y;

            CTriggerManager pTriggerManager =
                (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // Places the warning prefab at the snapped landing point, passing the first missile's
            // id, fAttackDistance and fAttackInterval.
            pTriggerManager.CreateTrigger(
                new CTriggerWarningTime(m_pUnit.iIndex, m_iMissileWarning, Time.time, 0.0f, "Prefabs/FX/Fx_warning", CDefine.v3Temp, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackInterval));
        }


        if (eState == CAnimatorController.e_State.Roll)
        {
            // A Roll state cancels the remaining volleys; missiles and triggers already created
            // are left as they are.
            m_btMissileCount = 0;
        }



        // Leaving Skill5 ends the skill.
        if (eState != CAnimatorController.e_State.Skill5)
        {
            OnDestroy();
        }
    }

    

    /// <summary>
    /// Returns false without firing; missiles are created directly in Update.
    /// </summary>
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
    }
}
