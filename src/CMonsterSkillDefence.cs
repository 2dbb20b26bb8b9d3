/*
 * Runs a monster's defence stance as a per-frame sequence on a living unit. It first requests
 * mon_defence_start; once that animation plays, it turns the unit toward the nearest living enemy.
 * It then moves to mon_defence_mid and records the time the mid animation began. After the skill's
 * fTime seconds it requests mon_defence_end, and it destroys the skill once the animator has left
 * that animation. m_bStart, m_bEnd and m_fStartTime carry the progress between Update calls, with
 * a zero time meaning the hold has not begun.
 */
using UnityEngine;

public class CMonsterSkillDefence : CMonsterSkill
{
    /// <summary>
    /// Time.time when mon_defence_mid was first reported; zero while the stance is still being
    /// entered.
    /// </summary>
    private float m_fStartTime;

    private bool m_bStart;

    private bool m_bEnd;

    public CMonsterSkillDefence()
    {
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        // A dead unit gets no processing at all, including no cleanup, for as long as it stays
        // dead.
        if (this.m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        // Applies only during the hold: start reached, timer running and end not yet begun.
        if (this.m_bStart == true && this.m_fStartTime != 0f && this.m_bEnd == false)
        {
            //피격 중이면 그걸로 바꿔준다.
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            // The timer is not reset here, so the stance restarts from mon_defence_start while the
            // fTime countdown keeps running.
            if (CAnimatorController.HitDieMotion(animState) == true && this.m_pUnit.fDoMotionTime == 0)
            {
                this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_defence_start), true);
            }
        }
        if (this.m_fStartTime == 0f)
        {
            if (this.m_bStart == false)
            {
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                if (animState == CAnimatorController.e_State.mon_defence_start)
                {
                    // Fallback facing target one unit toward negative z, kept when no nearest
                    // enemy is found or that enemy is dead.
                    Vector3 v3Position = this.m_pUnit.pMove.vPosition;
                    v3Position.z -= 1f;
                    CUnitManager cUnitManager = this.Manager(CManager.EManagerID.MI_UNIT_MANAGER) as CUnitManager;
                    CUnit cUnitNearestEnemy = cUnitManager.SearchToNearestEnemy(this.m_pUnit, false, true);
                    if (cUnitNearestEnemy != null)
                    {
                        if (cUnitNearestEnemy.pUnitInfo != null)
                        {
                            if (cUnitNearestEnemy.pUnitInfo.bDied == false)
                            {
                                v3Position = cUnitNearestEnemy.pMove.vPosition;
                            }
                        }
                    }
                    // The rotation toward the chosen point is computed from the current position
                    // and then handed to SetNavStopRotation.
                    this.m_pUnit.SetNavStopRotation(this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, v3Position));

                    this.m_bStart = true;
                }
                else
                {
                    // The start animation is requested every frame until the animator reports it,
                    // and only then does the turn happen.
                    this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_defence_start), true);
                }
            }
            else
            {
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                if (animState == CAnimatorController.e_State.mon_defence_mid)
                {
                    // The countdown starts only once the mid animation is actually playing, so
                    // fTime measures the held pose.
                    this.m_fStartTime = Time.time;
                }
                else
                {
                    this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_defence_mid), true);
                }
            }
        }
        // Example: with m_fStartTime 12 and fTime 3, from just after Time.time 15 the end
        // animation is requested each frame until it is reported.
        if (this.m_bEnd == false && this.m_fStartTime != 0f && this.m_fStartTime + this.m_sMonsterSkill.fTime < Time.time)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            if (animState == CAnimatorController.e_State.mon_defence_end)
            {
                this.m_bEnd = true;
            }
            else
            {
                this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_defence_end), true);
            }
        }
        // Destruction waits until the animator has moved off mon_defence_end, so the end motion
        // plays out first.
        if (this.m_bEnd == true)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            if (animState != CAnimatorController.e_State.mon_defence_end)
            {
                base.OnDestroy();
            }
        }
    }
}
