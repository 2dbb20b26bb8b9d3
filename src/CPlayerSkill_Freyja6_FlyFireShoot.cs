/*
 * Runs a multi-shot skill. Update forces the Skill6 animation, then aims once at the nearest enemy
 * within range, or at a point ahead of the unit. After fMotionDelay it launches missiles from the
 * unit's "ArrowSocket" toward that stored point at fMissileDelay intervals. The skill ends when
 * the animation leaves Skill6 or the unit rolls. DamageAfterProcess, given a struck unit in
 * m_pOtherUnit, damages every other attackable unit within fAttackDistance of it in 2D and plays
 * the explosion effect and sound on each one damaged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CPlayerSkill_Freyja6_FlyFireShoot : CPlayerSkill
{
    private bool m_bMotion;
    private bool m_bAttack;
    private bool m_bShoot;
    /// <summary>
    /// Missiles launched so far. The final increment leaves m_bShoot true, so a btMissileCount of 0
    /// or 1 still fires exactly one missile.
    /// </summary>
    private byte m_btMissileCount;
    private new CAnimatorController.e_State m_eState;

    private float m_fFireTime;
    /// <summary>
    /// The aim point is captured once; every missile flies to it even if the target moves.
    /// </summary>
    private Vector3 m_v3Target;


    public CPlayerSkill_Freyja6_FlyFireShoot()
    : base()
    { }


    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;
        m_btMissileCount = 0;
        m_fFireTime = 0.0f;

        m_eState = CAnimatorController.e_State.Skill6;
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
            // Requests Skill6 each frame until it plays. The first matching frame does not aim
            // yet.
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

            // Falls back to fSearchDistance ahead along the facing. An enemy replaces that point
            // only when it is strictly closer than that distance.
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

            // Turning toward the aim point and clearing v2UIPosition are skipped while Roll is the
            // current or next animation state.
            if (eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll)
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3TargetPos);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }
            
            // Example: fMotionDelay 0.5 at fAnimSpeed 2 makes the first missile leave 0.25 s
            // later.
            m_fFireTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            m_v3Target = v3TargetPos;
        }



        // The fire gate reopens only when m_bShoot is cleared after a launch that still leaves
        // missiles to fire.
        if (m_bAttack == true && m_bShoot == false && m_fFireTime < Time.time)
        {
            m_bShoot = true;

            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

            stMissileInfo pMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

            if (pMissile.iIndex == 0)
                return;
            
            // Launches from the "ArrowSocket" socket toward the stored point, with this skill's
            // index and the missile's launch sound.
            pMissileManager.CreateMissile(m_pUnit, null, m_v3Target, pMissile.iIndex, pMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time, "ArrowSocket", Vector3.zero, Vector3.zero, CUnit.e_UnitType.user);

            // Fires again every fMissileDelay until btMissileCount missiles have been launched.
            ++m_btMissileCount;
            if (m_sSkillLevel.btMissileCount > m_btMissileCount)
            {
                m_fFireTime = Time.time + m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;

                m_bShoot = false;
            }
        }



        // Leaving Skill6 ends the skill, even if more missiles were due.
        if (eState != m_eState)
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
        if (m_pOtherUnit == null)
            return;


        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = null;

        List<CUnit> lstOtherUnits = new List<CUnit>();

        // Collects units other than the struck one that AttackAble accepts and whose 2D distance
        // from it is under fAttackDistance.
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
            // Each splash target is damaged at its own hit position, with the current auto-fire
            // setting passed through.
            CUnitManager.e_DamageResult eResult = pUnitManager.DamageProcess(m_pUnit, lstOtherUnits[i], lstOtherUnits[i].GetHitPos(), 0.0f, false, CCollisionProcess.e_CollisionPart.BODY, 0.0f, 0.0f, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex, 1.0f, CSingleton<CInput>.Instance.eAutoFire);

            // Effects play only for ok or autoRoll results and only when the missile data exists.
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
    }
}
