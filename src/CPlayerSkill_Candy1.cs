/*
 * Runs one missile skill as a per-frame state machine. Update first forces the skill animation
 * state that Start chose, then waits a delay scaled by animation speed. It then faces the nearest
 * enemy within search range, or a point straight ahead, and launches one missile. The skill ends
 * once the animation leaves that state after firing, or at once if the unit is rolling.
 */
using System.Security.Permissions;
using UnityEngine;

public class CPlayerSkill_Candy1 : CPlayerSkill {

    /// <summary>
    /// Absolute Time.time at which the missile fires; set only when the animation state is first
    /// confirmed.
    /// </summary>
    private float                       m_fStartTime;
    /// <summary>
    /// Phase flags: m_bMotion turns true when the animator reports m_eState, and m_bAttack turns
    /// true once the missile has been launched.
    /// </summary>
    private bool                        m_bMotion;
    private bool                        m_bAttack;
    private CAnimatorController.e_State m_eState;

    // MARK - PUBLIC

    public CPlayerSkill_Candy1() {
    }

    public override void Start() {
        m_bMotion = false;
        m_bAttack = false;
        // The candy2 type plays Skill2; every other type plays Skill1.
        m_eState = CAnimatorController.e_State.Skill1;
        if( m_sSkillInfo.eType == stSkillInfo.e_Type.candy2) {
            m_eState = CAnimatorController.e_State.Skill2;
        }
    }

    public override void OnDestroy() {
        CommonOnDestroy();
    }

    public override void Update() {
        // Rolling cancels the skill in any phase, even before the missile is launched.
        if( m_pUnit.pUnitInfo.bRoll) {
            OnDestroy();
            return;
        }

        // 모션이 없다.
        if( m_bMotion == false) {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if( eState == m_eState) {
                m_bMotion = true;
                // Example: fMotionDelay 0.5 and fAnimSpeed 2 fire 0.25 s after the motion is
                // confirmed.
                m_fStartTime = Time.time + (m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed);
            } else {
                // Re-requested every frame until the animator reports the state, so the fire delay
                // counts from the real start of the motion.
                m_pUnit.SetAnimState( (int)m_eState, false);
            }
        } else {
            // Once the motion is confirmed, the state is no longer re-requested, so the missile
            // still fires on time if the animation changes early.
            if( m_bAttack == false && m_fStartTime < Time.time) {
                m_bAttack = true;

                // 방향을 정함(주위 적이 있는지 찾음)
                CUnitManager pUnitManager = (CUnitManager) Manager( CManager.EManagerID.MI_UNIT_MANAGER);
                // 내 방향의 적을 찾는다.
                CUnit pTarget = pUnitManager.SearchToNearestEnemy( m_pUnit, false, true);
                // The default aim is a point straight ahead at the full search distance.
                Vector3 v3Target = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * (m_sSkillLevel.fSearchDistance));
                // 적이 있고 찾은 적이 사정거리 안에 있으면 바꾸어 준다.
                if( pTarget != null) {
                    float fDistance = Vector3.Distance( m_pUnit.pMove.vPosition, pTarget.pMove.vPosition);

                    // 사정거리 안에 있으면
                    if( fDistance < m_sSkillLevel.fSearchDistance) {
                        v3Target = pTarget.pMove.vPosition;
                    }
                }

                m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3Target);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                /*
                 * 젤리빈,루팅가이스트 나선패턴쏘기
                 * 위치 바꿉니다
                 */
                if( m_sSkillInfo.eType == stSkillInfo.e_Type.candy2 || m_sSkillInfo.eType == stSkillInfo.e_Type.ginger1) {
                    // For these two types the unit still turns toward the chosen point, but the
                    // missile target is recomputed along the transform's forward vector as it
                    // stands here.
                    v3Target = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * (m_sSkillLevel.fSearchDistance));
                }

                BaseLaunchMissile( v3Target, m_sSkillLevel.iMissileIndex);
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // Both conditions are needed; checking the state alone would end the skill before it
            // fires.
            if( m_bAttack && eState != m_eState) {
                OnDestroy();
            }
        }
    }

    public override bool Shoot( Ray ray) {
        return false;
    }

    public override void DamageAfterProcess() {
        if( m_pOtherUnit == null) {
            return;
        }
    }

    public override void HitAfterProcess( Vector3 v3Point, float SLOW_PERCENT = 0.0f) {
        if( m_pOtherUnit == null) {
            return;
        }
    }

    // MARK - PRIVATE

}
