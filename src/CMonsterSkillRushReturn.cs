/*
 * Makes a living monster play a ready animation, charge to a regen point with weapon collision on,
 * then run back to where it started. Start records the start position and times and picks the
 * animation from strAnimation, using mon_attackready when the lookup gives None. It ends the skill
 * when the regen entry has an empty index. Update advances through phases kept in flags: wait for
 * the ready animation and face the regen point, wait for it to finish, charge until arrival or
 * fTime, then return to the start position. Separately, 10 seconds after Start the unit is stopped
 * in place and the skill ends.
 */
using UnityEngine;

public class CMonsterSkillRushReturn : CMonsterSkill
{
    private float m_fStartTime;

    private CAnimatorController.e_State m_eState;

    private bool m_bAttackReadyMotion;

    private bool m_bAttackReadyEndMotion;

    /// <summary>
    /// Set once weapon collision is found disabled after the charge enabled it.
    /// </summary>
    private bool bAttacked;

    private bool m_bWeapon;

    private bool m_bBounce;
    
    /// <summary>
    /// Position at Start; the destination of the return run.
    /// </summary>
    private Vector3 m_v3StartPosition;

    /// <summary>
    /// Time of Start, used for the 10-second limit on the whole skill.
    /// </summary>
    private float m_fStartActionTime;

    public CMonsterSkillRushReturn()
    {
    }

    public override void Start()
    {
        this.m_fStartActionTime = Time.time;
        this.m_v3StartPosition = this.m_pUnit.pMove.vPosition;

        CVisualControl cVisualControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL) as CVisualControl;
        this.m_eState = cVisualControl.GetAnimAtString(this.m_sMonsterSkill.strAnimation);
        if (this.m_eState == CAnimatorController.e_State.None)
        {
            this.m_eState = CAnimatorController.e_State.mon_attackready;
        }
        // Same moment as m_fStartActionTime, but used only for the fTime limit on the charge.
        this.m_fStartTime = Time.time;

        CMapManager cMapManager = this.Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;
        if (string.IsNullOrEmpty(cMapManager.GetMapRegen(this.m_sMonsterSkill.strRegenPoint, this.m_pUnit).strIndex) == true)
        {
            base.OnDestroy();
            return;
        }
    }

    public override void Update()
    {
        if (this.m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        // Both waiting phases return early, so the charge and the 10-second check do not run on
        // those frames.
        if (this.m_bAttackReadyMotion == false)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            if (animState == this.m_eState)
            {
                this.m_bAttackReadyMotion = true;

                CMapManager cMapManager = this.Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;
                stMapRegen mapRegen = cMapManager.GetMapRegen(this.m_sMonsterSkill.strRegenPoint, this.m_pUnit);
                
                this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, mapRegen.v3Position);
            }
            else
            {
                this.m_pUnit.SetAnimState((int)this.m_eState, true);
            }
            return;
        }
        else if (this.m_bAttackReadyEndMotion == false)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            CAnimatorController.e_State animState2 = this.m_pUnit.GetNextAnimState();
            // The next state is checked too, so a pending transition into the ready animation
            // still counts as not finished.
            if (animState != this.m_eState && animState2 != this.m_eState)
            {
                this.m_bAttackReadyEndMotion = true;
            }
            return;
        }
        else if (this.m_bBounce == false)
        {
            CMapManager cMapManager = this.Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;
            stMapRegen mapRegen = cMapManager.GetMapRegen(this.m_sMonsterSkill.strRegenPoint, this.m_pUnit);
            Vector3 v3Position = mapRegen.v3Position;
            this.m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;

            this.m_pUnit.SetDestination(v3Position);
            this.m_pUnit.Walk(true);
            // On the first charge frame, weapon collision is enabled and tagged with this skill's
            // index.
            if (this.m_bWeapon == false)
            {
                this.m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true, 0);
                this.m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, this.m_iIndex);
                this.m_bWeapon = true;
            }
            else if (this.bAttacked == false && this.m_pUnit.IsEnableCollision(CCollisionProcess.e_CollisionPart.WEAPON) == false)
            {
                this.bAttacked = true;
            }
            CAIManager cAIManager = this.Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
            this.m_pUnit.NavMeshAgentEnable(true);
            // An fTime of 0 removes the time limit, leaving only arrival; with m_fStartTime 5 and
            // fTime 2, the charge stops just after 7.
            if (cAIManager.ArrivalDestination(this.m_pUnit, Vector3.zero) == true
                || (this.m_sMonsterSkill.fTime != 0f && this.m_fStartTime + this.m_sMonsterSkill.fTime < Time.time))
            {
                this.m_bBounce = true;
                this.m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
                
            }
        }
        // Not an else branch, so the return run starts in the same frame the charge ends.
        if (this.m_bBounce == true)
        {
            Vector3 v3Position = this.m_v3StartPosition;
            this.m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;

            this.m_pUnit.SetDestination(v3Position);
            this.m_pUnit.Walk(true);

            CAIManager cAIManager = this.Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
            this.m_pUnit.NavMeshAgentEnable(true);

            if (cAIManager.ArrivalDestination(this.m_pUnit, Vector3.zero) == true)
            {
                base.OnDestroy();
            }
        }
        // Example: started at 20, from just after 30 the unit's destination becomes its own
        // position and the skill ends, whatever phase it is in.
        if (this.m_fStartActionTime + 10f < Time.time)
        {
            this.m_pUnit.SetDestination(this.m_pUnit.pMove.vPosition);
            base.OnDestroy();
        }
    }
}
