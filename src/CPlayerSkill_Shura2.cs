/*
 * Runs a one-shot area skill for a player unit, driven frame by frame through Update. Update first
 * keeps requesting the Skill2 animation until the animator reports it as the next state. On the
 * following frame it turns the unit toward a target, schedules the hit time and shows a damage
 * area marker. When that time passes it picks up to btAttackCount attackable units in range and
 * calls Attack for each, which queues damage and launches a trail effect toward the target. The
 * skill ends through CommonOnDestroy once Skill2 is neither the current nor the next state, or
 * through OnDestroy if the unit rolls.
 */
using UnityEngine;

public class CPlayerSkill_Shura2 : CPlayerSkill
{
    /// <summary>
    /// Phase flags: m_bMotion turns true once the animator has accepted Skill2, and m_bAttack once
    /// the aiming and scheduling step has run, so each step happens only once per cast.
    /// </summary>
    bool m_bMotion;
    bool m_bAttack;
    CAnimatorController.e_State m_eState;
    /// <summary>
    /// Time at which the hit lands, or 0 once it has been dealt; 0 is the marker that keeps the hit
    /// from repeating.
    /// </summary>
    float m_fAttackDelay;

    public CPlayerSkill_Shura2()
    {
    }

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_eState = CAnimatorController.e_State.Skill2;
    }

    public override void OnDestroy()
    {
        // Removes any camera-shake and vibration triggers by type before the shared cleanup.
        CTriggerManager l_pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        l_pTriggerManager.RemoveTrigger(typeof(CTriggerShakeCamera));
        l_pTriggerManager.RemoveTrigger(typeof(CTriggerVibrate));

        CommonOnDestroy();
    }

    public override void Update()
    {
        // A roll cancels the skill in either phase and goes through the fuller cleanup in
        // OnDestroy.
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();
            return;
        }

        if (!m_bMotion)
        {
            // Checks the next state rather than the current one, so the skill moves on as soon as
            // the transition into Skill2 has begun; until then the request is repeated every
            // frame.
            CAnimatorController.e_State l_eState = m_pUnit.GetNextAnimState();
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
                // The default aim point is fSearchDistance straight ahead; the nearest enemy
                // replaces it only if strictly closer than that. With fSearchDistance 5, an enemy
                // 5 away is ignored and one 4.9 away is faced.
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

                // The delay is divided by animation speed: fAttackDelay 0.6 and fAnimSpeed 1.5 put
                // the hit 0.4 seconds from now. The marker below uses the same duration, with
                // fAttackDistance as its radius.
                m_fAttackDelay = Time.time + (m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed);

                CUIManager l_pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                l_pUIManager.AddDamageFX(m_sSkillLevel.strSound1, m_pUnit.pMove.vPosition, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed, false, true);
            }

            // Fires once: the time is reset to 0 before damage is dealt, and the 0 test keeps
            // later frames out.
            if (m_fAttackDelay != 0f && m_fAttackDelay < Time.time)
            {
                m_fAttackDelay = 0f;

                int l_iSkillCount = 0;
                CUnit l_pUnit = null;
                CUnitManager l_pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                // Units are taken in list order, not by distance, and the cap is checked before
                // each unit, so at most btAttackCount units are hit and a count of 0 hits none.
                // Range is measured in 2D.
                for (int i = 0; i < l_pUnitManager.lstUnit.Count; i++)
                {
                    if (m_sSkillLevel.btAttackCount <= l_iSkillCount)
                    {
                        break;
                    }

                    l_pUnit = l_pUnitManager.lstUnit[i];
                    if (CDefine.GetDistance2D(m_pUnit.pMove.vPosition, l_pUnit.pMove.vPosition) <= m_sSkillLevel.fAttackDistance && true == l_pUnitManager.AttackAble(m_pUnit, l_pUnit))
                    {
                        ++l_iSkillCount;
                        Attack(l_pUnit);
                    }
                }
            }

            CAnimatorController.e_State l_eAnimState = m_pUnit.GetAnimState();
            CAnimatorController.e_State l_eNextAnimState = m_pUnit.GetNextAnimState();
            // Runs every frame of this phase, independent of the hit timer. It calls
            // CommonOnDestroy rather than OnDestroy, so the trigger removal there is not done on
            // this path.
            if (l_eAnimState != CAnimatorController.e_State.Skill2 && l_eNextAnimState != CAnimatorController.e_State.Skill2)
            {
                CommonOnDestroy();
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
    }

    void Attack(CUnit pOtherUnit)
    {
        CTriggerManager l_pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        // Damage is queued as a trigger starting now rather than applied directly.
        l_pTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time, 0f, m_pUnit.iIndex, pOtherUnit.iIndex, m_sSkillInfo.iIndex, 0.5f));

        CVisualManager l_pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        // Start and end points use the Bip01 socket when the visual has one, otherwise the ground
        // position raised by the unit height; both are then lowered by 0.5.
        Vector3 l_vStart = m_pUnit.pMove.vPosition + new Vector3(0f, m_pUnit.GetHeight(), 0f);
        if (null != m_pUnit.pVisual.dicBipSocket && m_pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
        {
            l_vStart = l_pVisualManager.GetPositionBip(m_pUnit.sVisualIndex, "Bip01");
        }
        l_vStart.y -= 0.5f;

        Vector3 l_vEnd = pOtherUnit.pMove.vPosition + new Vector3(0f, pOtherUnit.GetHeight(), 0f);
        if (null != pOtherUnit.pVisual.dicBipSocket && pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
        {
            l_vEnd = l_pVisualManager.GetPositionBip(pOtherUnit.sVisualIndex, "Bip01");
        }
        l_vEnd.y -= 0.5f;

        CVisual l_pEffect = l_pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect2, false, l_vStart, Quaternion.LookRotation(l_vEnd - l_vStart), false);
        if (l_pEffect != null)
        {
            l_pVisualManager.TrailRendererEnable(l_pEffect.sVisualIndex, true);

            // The destination lies at 1.5 times the full 3D start-to-end distance from the start,
            // in the XZ plane, along the angle derived from CalDegree, at the start height; a
            // 4-unit gap gives 6 units of travel. CDefine.fTemp and v3Temp are shared static
            // scratch values, and Vector3 is passed by value into the trigger.
            CDefine.fTemp = 360f - CDefine.CalDegree(l_vStart.x, l_vStart.z, l_vEnd.x, l_vEnd.z);
            CDefine.v3Temp = l_vStart;
            CDefine.v3Temp.x = -(Vector3.Distance(l_vStart, l_vEnd) * 1.5f) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + l_vStart.x;
            CDefine.v3Temp.z = (Vector3.Distance(l_vStart, l_vEnd) * 1.5f) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + l_vStart.z;

            l_pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.05f, l_pEffect.sVisualIndex, CDefine.v3Temp));
            // The trail effect is released one second after launch.
            l_pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 1f, 0f, l_pEffect.sVisualIndex, false));

            CUnitManager l_pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            l_pEffect.pTransform.parent = l_pUnitManager.goModelPlayer.transform;
        }
    }
}
