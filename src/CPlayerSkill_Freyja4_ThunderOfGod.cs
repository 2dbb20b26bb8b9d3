/*
 * Runs a skill as a per-frame state machine. Update first forces the Skill4 animation, then on a
 * later frame aims once and stores a ray. It fires one or more shots along that ray after delays
 * scaled by animation speed, and ends the skill when the animator leaves Skill4 or the unit rolls.
 * DamageAfterProcess, given a struck unit in m_pOtherUnit, deals splash damage to every other
 * attackable unit near it and records that unit in m_pFirstOtherUnit. HitAfterProcess does nothing
 * until that record exists; after that it sends a trailing effect from the recorded unit toward
 * the current m_pOtherUnit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class CPlayerSkill_Freyja4_ThunderOfGod : CPlayerSkill
{
    private bool m_bMotion;
    private bool m_bAttack;
    private bool m_bShoot;
    /// <summary>
    /// Counts re-arms after the first shot. With btMissileCount 3 it goes 0, 1, 2, and the third
    /// shot is the last.
    /// </summary>
    private byte m_btMissileCount;
    /// <summary>
    /// Hides the base field. Start sets it to Skill4, and Update compares the animator state
    /// against it both to begin the skill and to end it.
    /// </summary>
    private new CAnimatorController.e_State m_eState;

    /// <summary>
    /// Built once on the aim frame and reused for every shot, so later shots do not follow a moving
    /// target.
    /// </summary>
    private Ray m_ray;
    private float m_fFireTime;

    /// <summary>
    /// Set by DamageAfterProcess; HitAfterProcess returns early while it is null.
    /// </summary>
    private CUnit m_pFirstOtherUnit;

    public CPlayerSkill_Freyja4_ThunderOfGod()
        : base()
    { }


    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;
        m_btMissileCount = 0;
        m_fFireTime = 0.0f;

        m_eState = CAnimatorController.e_State.Skill4;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }


    public override void Update()
    {
        // Rolling cancels the skill before any animation or firing work.
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();
            return;
        }


        CAnimatorController.e_State eState = m_pUnit.GetAnimState();

        // Until the animator reports Skill4, SetAnimState is requested again each frame and
        // nothing else runs. The frame where the state first matches does not aim yet, because
        // aiming is in the else branch.
        if (m_bMotion == false)
        {
            if (eState == m_eState)
            {
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState);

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

            // The default aim point is fSearchDistance ahead along the unit's facing. The nearest
            // enemy replaces it only if it is strictly closer than that distance; with
            // fSearchDistance 10, an enemy 12 away is ignored and the shot aims 10 units forward.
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

            // Turning toward the aim point and clearing v2UIPosition are both skipped while Roll
            // is the current or the next animation state.
            if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }


            Vector3 v3Start = m_pUnit.pMove.vPosition;
            // The ray starts half a unit above the unit's position and is normalized toward the
            // aim point, so it keeps the aim point's height.
            v3Start.y += 0.5f;
            Vector3 v3Direction = (v3TargetPos - v3Start).normalized;

            m_ray = new Ray(v3Start, v3Direction);


            // The delay is divided by fAnimSpeed so it tracks playback speed: fMotionDelay 0.6 at
            // fAnimSpeed 1.5 fires 0.4 s later.
            m_fFireTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
        }



        // This can run in the same frame as aiming only if the fire time has already passed. After
        // the last shot m_bShoot stays true, so nothing more fires.
        if (m_bAttack == true && m_bShoot == false && m_fFireTime < Time.time)
        {
            m_bShoot = true;
            ShootNormalMissile(m_ray);

            // Re-arms until btMissileCount shots have been fired; with 1 it fires once.
            if (m_sSkillLevel.btMissileCount > m_btMissileCount + 1)
            {
                // The gap between shots is scaled by fAnimSpeed in the same way as the first
                // delay.
                m_fFireTime = Time.time + m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;

                m_btMissileCount++;
                m_bShoot = false;
            }
        }



        // Leaving Skill4 for any reason ends the skill, even if re-armed shots are still waiting.
        if (eState != m_eState)
        {
            OnDestroy();
        }
    }

    /// <summary>
    /// Returns false without firing; shots go through ShootNormalMissile in Update instead.
    /// </summary>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
            return;

        // Replaced on every call, so this holds the unit from the most recent call.
        m_pFirstOtherUnit = m_pOtherUnit;


        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = null;

        List<CUnit> lstOtherUnits = new List<CUnit>();

        // Candidates are units in lstUnit other than the struck unit (matched by iIndex) that
        // AttackAble accepts and whose 2D distance from the struck unit is under fAttackDistance.
        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pUnit = pUnitManager.lstUnit[i];

            if (m_pOtherUnit.iIndex == pUnit.iIndex)
                continue;

            if (pUnitManager.AttackAble(m_pUnit, pUnit, true) == false)
                continue;

            float fDistance = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pUnit.pMove.vPosition);

            if (fDistance < m_sSkillLevel.fAttackDistance)
            {
                lstOtherUnits.Add(pUnit);
            }
        }


        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);



        for (int i = 0; i < lstOtherUnits.Count; ++i)
        {
            // Each splash target is damaged at its own hit position using this skill's missile and
            // skill indices, with the current auto-fire setting passed through.
            CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(m_pUnit, lstOtherUnits[i], lstOtherUnits[i].GetHitPos(), 0.0f, false, CCollisionProcess.e_CollisionPart.BODY, 0.0f, 0.0f, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1.0f, CSingleton<CInput>.Instance.eAutoFire);

            // The explosion effect and sound play only for ok or autoRoll results, and only when
            // the missile data exists.
            if (eResult == CUnitManager.e_DamageResult.autoRoll || eResult == CUnitManager.e_DamageResult.ok)
            {
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo pMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                if (pMissile.iIndex != 0)
                {
                    pUIManager.AddDamageFX(pMissile.strExplosionFile, lstOtherUnits[i].GetHitPos(), pMissile.fExplosionScale, 0.0f, false, false);
                    pSoundManager.AddPlay(pMissile.strExplosionSound);
                }
            }
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null)
            return;

        // Both units are needed, because the effect runs from m_pFirstOtherUnit to m_pOtherUnit.
        if (m_pFirstOtherUnit == null)
            return;


        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);


        // Each endpoint defaults to the unit's position raised by its height, and switches to the
        // "Bip01 Head" bone position when that socket exists.
        Vector3 v3FirstStart = m_pFirstOtherUnit.pMove.vPosition + new Vector3(0.0f, m_pFirstOtherUnit.GetHeight(), 0.0f);

        if (m_pFirstOtherUnit.pVisual.dicBipSocket != null && m_pFirstOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head") == true)
        {
            v3FirstStart = pVisualManager.GetPositionBip(m_pFirstOtherUnit.sVisualIndex, "Bip01 Head");
        }

        Vector3 v3Target = m_pOtherUnit.pMove.vPosition + new Vector3(0.0f, m_pOtherUnit.GetHeight(), 0.0f);

        if (m_pOtherUnit.pVisual.dicBipSocket != null && m_pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head") == true)
        {
            v3Target = pVisualManager.GetPositionBip(m_pOtherUnit.sVisualIndex, "Bip01 Head");
        }

        
        // The strEffect2 visual is placed at the start point and turned to face the target.
        CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect2, false, v3FirstStart, Quaternion.LookRotation(v3Target - v3FirstStart));

        if (pVisual != null)
        {
            pVisualManager.TrailRendererEnable(pVisual.sVisualIndex, true);

            // CDefine.fTemp and v3Temp are shared scratch values and are used at once. The
            // destination keeps the start's height and lies 1.5 times the start-to-target distance
            // away horizontally, at the angle derived from CalDegree; a distance of 4 gives a
            // point 6 units out.
            CDefine.fTemp = 360.0f - CDefine.CalDegree(v3FirstStart.x, v3FirstStart.z, v3Target.x, v3Target.z);
            CDefine.v3Temp = v3FirstStart;
            CDefine.v3Temp.x = -(Vector3.Distance(v3FirstStart, v3Target) * 1.5f) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + v3FirstStart.x;
            CDefine.v3Temp.z = (Vector3.Distance(v3FirstStart, v3Target) * 1.5f) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + v3FirstStart.z;

            // One trigger moves the visual toward that point starting now. A second trigger calls
            // CTriggerSetUseVisual with false after lstOptionTime[0] seconds, so lstOptionTime
            // needs at least one entry.
            pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.05f, pVisual.sVisualIndex, CDefine.v3Temp, false));

            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_sSkillLevel.lstOptionTime[0], 0.0f, pVisual.sVisualIndex, false));

            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            // The spawned effect is parented under the player model object.
            pVisual.pTransform.parent = pUnitManager.goModelPlayer.transform;
        }        
    }
}
