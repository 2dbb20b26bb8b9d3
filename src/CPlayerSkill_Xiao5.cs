/*
 * Runs a two-phase animated skill that damages in a circle around the caster while it slides
 * forward. Update first waits for the opening animation and a delay, then switches to the second
 * animation and starts repeating area damage and a looping sound. CheckButton moves the caster
 * along the NavMesh each frame in the second phase and turns it toward the stick direction. The
 * skill ends when none of the four skill-5 animation states is current or next.
 */
using UnityEngine;

/// <summary>
/// 소환사 스킬 5
/// </summary>
public class CPlayerSkill_Xiao5 : CPlayerSkill
{
    private bool m_bMotion;
    private bool m_bMotion2;
    private float m_fMotionTime2;
    private float m_fMotionStartTime2;
    private bool m_bAttack;
    private Ray m_ray;
    private float m_fFireTime = 0.0f;
    private Vector3 m_v3TargetPosition;

    /// <summary>
    /// Animation state currently requested; level above 0 uses the S_Third5/S_Fourth5 variants
    /// instead of Skill5/S_Second5.
    /// </summary>
    CAnimatorController.e_State m_eState;

    /// <summary>
    /// Next time the skill sound may play; 0 means the sound has not started.
    /// </summary>
    private float m_fPlaySound = 0.0f;

    /// <summary>
    /// 생성자
    /// </summary>
    public CPlayerSkill_Xiao5()
    {
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_fFireTime = 0.0f;

        m_eState = CAnimatorController.e_State.Skill5;

        if (0 < m_sSkillLevel.btLevel)
        {
            m_eState = CAnimatorController.e_State.S_Third5;
        }
    }

    /// <summary>
    /// 소멸자
    /// </summary>
    public override void OnDestroy()
    {
        CommonOnDestroy();
    }
    
    /// <summary>
    /// 프레임마다 체크해서 스킬의 State Update 
    /// </summary>
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();
            return;
        }
        CAnimatorController.e_State eState = m_pUnit.GetAnimState();
        CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();

        if (m_bMotion == false)
        {
            // Phase one begins when the animator is transitioning into the requested state.
            // m_fMotionTime2 is then set to fMotionDelay scaled by animation speed, for example
            // 1.0 / 2 = 0.5 s later.
            if (eNextState == m_eState)
            {
                m_bMotion = true;

                m_fMotionTime2 = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                // Keeps requesting the state and skips the rest of the frame until the transition
                // starts.
                m_pUnit.SetAnimState((int)m_eState);
                return;
            }
        }
        else
        {
            if (m_fMotionTime2 < Time.time)
            {
                if (m_bMotion2 == false)
                {
                    m_eState = CAnimatorController.e_State.S_Second5;
                    if (0 < m_sSkillLevel.btLevel)
                    {
                        m_eState = CAnimatorController.e_State.S_Fourth5;
                    }
                    
                    // Phase two starts the same way once the second state is the next animation;
                    // its start time bounds the sound loop.
                    if (eNextState == m_eState)
                    {
                        m_bMotion2 = true;

                        m_fMotionStartTime2 = Time.time;
                    }
                    else
                    {
                        m_pUnit.SetAnimState((int)m_eState);
                        return;
                    }
                }
                else
                {
                    // Runs once: the first damage waits fMissileDelay scaled by animation speed,
                    // and the sound loop starts immediately.
                    if (m_bAttack == false)
                    {
                        m_bAttack = true;

                        m_fFireTime = Time.time + m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;

                        m_fPlaySound = Time.time;
                    }
                }
            }

            CheckButton();
        }

        // Damage repeats every fAttackDelay divided by fAnimSpeed. For example, 0.5 / 1.25 gives a
        // hit every 0.4 s, centred on the caster with radius fAttackDistance.
        if (m_bAttack == true && m_fFireTime < Time.time)
        {
            m_fFireTime = Time.time + m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed;

            CTriggerManager pTM = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

            pTM.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f));
        }

        // The sound replays every 0.5 s scaled by animation speed, but only until 1 s before the
        // second motion's scaled end time.
        if (m_fPlaySound != 0 && m_fPlaySound < Time.time && Time.time < m_fMotionStartTime2 + (m_pUnit.fEndMotionTime / m_sSkillLevel.fAnimSpeed - 1.0f))
        {
            m_fPlaySound = Time.time + 0.5f / m_sSkillLevel.fAnimSpeed;
            CSoundManager pSM = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
            pSM.Play(m_sSkillLevel.strSound1, false);
        }
                
        // Until m_bAttack is set, the skill cannot end this way, so the opening phases are not cut
        // short.
        if (m_bAttack == true && eState != CAnimatorController.e_State.Skill5 && eNextState != CAnimatorController.e_State.Skill5
             && eState != CAnimatorController.e_State.S_Second5 && eNextState != CAnimatorController.e_State.S_Second5
            && eState != CAnimatorController.e_State.S_Third5 && eNextState != CAnimatorController.e_State.S_Third5
            && eState != CAnimatorController.e_State.S_Fourth5 && eNextState != CAnimatorController.e_State.S_Fourth5)
        {
            OnDestroy();
        }
    }

    /// <summary>
    /// 스킬을 쏠 때의 처리
    /// </summary>
    /// <returns></returns>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    /// <summary>
    /// 맞은 후 처리
    /// </summary>
    public override void DamageAfterProcess()
    { 
    }

    /// <summary>
    /// 충돌 후 처리
    /// </summary>
    /// <param name="v3Point">충돌 위치</param>
    /// <param name="SLOW_PERCENT">슬로우 퍼센트</param>
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null)
        {
            return;
        }
    }

    /// <summary> 스킬 버튼 체크  </summary> 
    private void CheckButton()
    {
        if (m_bMotion2 == false)
        {
            return;
        }

        // Only the visual transform is moved here, at fAttackInterval units per second scaled by
        // animation speed, along the caster's facing.
        Vector3 v3Pos = m_pUnit.pVisual.pTransform.position;
        float fMoomentum = m_sSkillLevel.fAttackInterval;

        v3Pos += m_pUnit.pVisual.pTransform.forward * Time.deltaTime * m_sSkillLevel.fAnimSpeed * fMoomentum;

        // Snaps the new point to the nearest NavMesh position within 100 units on any area; if
        // none is found, the unclamped point is used.
        if (UnityEngine.AI.NavMesh.SamplePosition(v3Pos, out CDefine.pNavMeshHit, 100.0f, -1))
        {
            v3Pos = CDefine.pNavMeshHit.position;
        }
        
        m_pUnit.pVisual.pTransform.position = v3Pos;

        // A zero stick input leaves the facing unchanged; otherwise the yaw is derived from the
        // stick vector and applied after a rotation reset.
        if (m_pUnit.pMove.v2UIPosition != Vector2.zero)
        {
            CDefine.fTemp3 = 360.0f - CDefine.CalDegree(0, 0, -m_pUnit.pMove.v2UIPosition.y, m_pUnit.pMove.v2UIPosition.x);
            CVisualManager pVM = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            pVM.ResetRotation(m_pUnit.sVisualIndex);
            pVM.SetRotation(m_pUnit.sVisualIndex, new Vector3(0, CDefine.fTemp3, 0));
        }
    }
}
