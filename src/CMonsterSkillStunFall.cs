/*
 * Plays a fall-stun sequence on a living monster. It requests mon_fall_start and faces negative z
 * once that animation plays, then waits for mon_fall_mid, where it starts the timer and disables
 * the nav agent. While waiting, it samples the navmesh under the visual and may record that point
 * as the create position. After fOptionTime seconds it requests mon_fall_end. Once that animation
 * has played and been left, it re-enables the agent, sends units with move AI none back to the
 * position saved at Start, resumes walking and destroys the skill.
 */
using UnityEngine;
using UnityEngine.AI;

public class CMonsterSkillStunFall : CMonsterSkill
{
    /// <summary>
    /// Set when mon_fall_end is reported; destruction waits until the animator then leaves it.
    /// </summary>
    private bool m_bEndMotion;

    private float m_fStartTime;

    private bool m_bStart;

    private bool m_bEnd;

    /// <summary>
    /// Position at Start, used as the destination afterwards for units whose move AI is none.
    /// </summary>
    private Vector3 m_v3Position;

    /// <summary>
    /// Latch: once set, the create position stops being snapped to the navmesh for the rest of the
    /// skill.
    /// </summary>
    private bool m_bNavMeshPosition;

    public CMonsterSkillStunFall()
    {
    }

    public override void Start()
    {
        this.m_v3Position = this.m_pUnit.pMove.vPosition;
    }

    public override void Update()
    {
        if (this.m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        if (this.m_fStartTime == 0f)
        {
            if (this.m_bStart == false)
            {
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                if (animState == CAnimatorController.e_State.mon_fall_start)
                {
                    Vector3 v3Position = this.m_pUnit.pMove.vPosition;
                    // Target one unit toward negative z, so the unit turns to face that direction.
                    v3Position.z -= 1f;
                    this.m_pUnit.SetNavStopRotation(this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, v3Position));

                    this.m_bStart = true;
                }
                else
                {
                    this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_fall_start), true);
                    // If the animator is already in mon_fall_mid, the timer starts here with
                    // m_bStart still false, so navmesh sampling and disabling the agent are
                    // skipped.
                    if (animState == CAnimatorController.e_State.mon_fall_mid)
                    {
                        this.m_fStartTime = Time.time;
                    }
                }
            }
            else
            {
                // Samples within 100 units across all areas (mask -1) from the visual transform,
                // not the move position.
                if (NavMesh.SamplePosition(this.m_pUnit.pVisual.pTransform.position, out CDefine.pNavMeshHit, 100f, -1) == true)
                {
                    // Example: a point 0.05 away horizontally is recorded, while 0.3 away sets the
                    // latch instead.
                    if (CDefine.GetDistance2D(this.m_pUnit.pVisual.pTransform.position, CDefine.pNavMeshHit.position) < 0.1f)
                    {
                        if (this.m_bNavMeshPosition == false)
                        {
                            this.m_pUnit.pMonsterInfo.bCreatePosition = true;
                            this.m_pUnit.pMonsterInfo.v3CreatePosition = CDefine.pNavMeshHit.position;
                        }
                    }
                    else
                    {
                        this.m_bNavMeshPosition = true;
                    }
                }
                else
                {
                    this.m_bNavMeshPosition = true;
                }
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                if (animState == CAnimatorController.e_State.mon_fall_mid)
                {
                    // The nav agent is disabled only on this path, once the mid animation is
                    // reached.
                    this.m_fStartTime = Time.time;
                    this.m_pUnit.NavMeshAgentEnable(false);
                }
            }
        }
        // This stun lasts fOptionTime, not fTime, counted from when mon_fall_mid was reached.
        if (this.m_bEnd == false && this.m_fStartTime != 0f && this.m_fStartTime + this.m_sMonsterSkill.fOptionTime < Time.time)
        {
            this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_fall_end), true);
            this.m_bEnd = true;
        }
        if (this.m_bEnd == true)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            if (animState == CAnimatorController.e_State.mon_fall_end)
            {
                this.m_bEndMotion = true;
            }
            else
            {
                this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_fall_end), true);
            }

            // animState is the value read before this frame's request, so the end is detected only
            // after the end animation was seen and then left.
            if (this.m_bEndMotion == true && animState != CAnimatorController.e_State.mon_fall_end)
            {
                this.m_pUnit.NavMeshAgentEnable(true);
                // Units with any other move AI keep their current destination.
                if (this.m_pUnit.pMonsterInfo.eMoveAI == stMapRegen.e_MoveAI.none)
                {
                    this.m_pUnit.SetDestination(this.m_v3Position);
                }
                this.m_pUnit.Walk(true);
                base.OnDestroy();

            }
        }
    }
}
