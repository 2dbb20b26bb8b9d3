/*
 * Performs a repeated jump attack, up to btMotionCount jumps and at least one. Each cycle begins
 * in Start, which aims at a nearby enemy or a point ahead, removes the unit's move trigger and
 * counts the cycle. Update then moves through three steps: wait for the Skill4 animation, move the
 * unit along a CJumpLine arc onto the navmesh, and on landing in S_Third4 shake the camera,
 * vibrate, play a sound and launch a missile. When the landing animation ends, Reset and Start
 * begin the next cycle; otherwise the skill is destroyed. From the third jump on, alternate
 * distance, timing and missile values apply, and the unit grows during the jump until RevertScale
 * restores it.
 */
using System.Security.Permissions;
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Cherry2 : CPlayerSkill {

    private Vector3     m_v3Direction = Vector3.zero;
    private bool        m_bEndScale;

    /// <summary>
    /// Counts completed Start calls. Reset does not clear it, so it accumulates across all jumps of
    /// one skill use.
    /// </summary>
    private int         m_iCount;
    private int         m_iMaxCount;

    /// <summary>
    /// Time.time when Skill4 was confirmed; 0 means the jump has not started and disables GoScale.
    /// </summary>
    private float       m_fStartTime;
    /// <summary>
    /// Time.time when the jump arc began; 0 means it has not yet begun, and Update relies on this.
    /// </summary>
    private float       m_fMidTime ;
    private bool        m_bStart;
    private bool        m_bEnd;
    private bool        m_bDoEndMotion;

    private Vector3     m_v3Target;

    List< stMapRegen> m_lstMapRegen = new List<stMapRegen>();

    CJumpLine   pJump = new CJumpLine();

    // MARK - PUBLIC

    public CPlayerSkill_Cherry2() {
    }

    public override void Start() {
        // A motion count of 0 still gives one jump.
        m_iMaxCount = m_sSkillLevel.btMotionCount;
        if( m_sSkillLevel.btMotionCount == 0) {
            m_iMaxCount = 1;
        }

        float fDistance = m_sSkillLevel.fMissileDistance;
        // m_iCount is incremented at the end of Start, so this sees 3 only in the fourth cycle,
        // while the checks in Update see 3 from the third cycle.
        if( m_iCount >= 3) {
            fDistance = m_sSkillLevel.fAttackDistance;
        }

        // 방향을 정함(주위 적이 있는지 찾음)
        CUnitManager pUnitManager = (CUnitManager) Manager( CManager.EManagerID.MI_UNIT_MANAGER);
        // 내 방향의 적을 찾는다.
        CUnit pTarget = pUnitManager.SearchToNearestEnemy( m_pUnit, false, true);
        Vector3 v3Target = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * fDistance);
        // 적이 있고 찾은 적이 사정거리 안에 있으면 바꾸어 준다.
        if( pTarget != null) {
            float fDistance2 = Vector3.Distance( m_pUnit.pMove.vPosition, pTarget.pMove.vPosition);

            // 미사일거리 안에 있으면
            if( fDistance2 < fDistance) {
                v3Target = pTarget.pMove.vPosition;
            }
        }

        m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3Target);
        m_pUnit.pMove.v2UIPosition = Vector2.zero;

        m_v3Target = v3Target;

        // 기본 유닛 이동 트리거는 지운다.
        CTriggerManager pTriggerManager = (CTriggerManager) Manager( CManager.EManagerID.MI_TRIGGER_MANAGER);
        // Removing the move trigger stops ordinary movement from fighting the jump's direct
        // position writes.
        pTriggerManager.RemoveTrigger( m_pUnit.iIndex, typeof( CTriggerMove));

        m_iCount++;
    }

    public override void OnDestroy() {
        CommonOnDestroy();
        RevertScale();
    }

    public override void Update() {
        if( m_pUnit.pUnitInfo.bRoll) {
            OnDestroy();
            return;
        }

        // A dead unit freezes the skill in place; nothing advances and OnDestroy is not called
        // here.
        if( m_pUnit.pUnitInfo.bDied) {
            return;
        }

        if( m_fMidTime == 0) {
            if( m_bStart == false) {
                CAnimatorController.e_State eState = m_pUnit.GetAnimState();
                if( eState == CAnimatorController.e_State.Skill4) {
                    // Nav rotation is locked toward the target before the jump, so the arc and the
                    // facing agree.
                    m_pUnit.SetNavStopRotation( m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, m_v3Target));
                    m_fStartTime = Time.time;
                    m_bStart = true;

                    // 점프 시작 소리
                    CSoundManager pSoundManager = (CSoundManager) Manager( CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager.PlayMotionSound( m_pUnit.sCardInfo.iAniNo, "점프시작", false);
                } else {
                    m_pUnit.SetAnimState( (int) CAnimatorController.e_State.Skill4, true);
                }
            } else {
                CAnimatorController.e_State eState = m_pUnit.GetAnimState();
                // Step one only ends in Skill4, so this usually passes on the next frame; the
                // 2-second timeout still starts the jump if the animator has moved to another
                // state.
                if( eState == CAnimatorController.e_State.Skill4 ||
                    eState == CAnimatorController.e_State.S_Second4 ||
                    m_fStartTime + 2.0f < Time.time) {

                    // A nonzero m_fMidTime blocks this block from running again and enables the
                    // arc movement below.
                    m_fMidTime = Time.time;
                    pJump.v3StartPos = m_pUnit.pMove.vPosition;
                    pJump.fStartTime = Time.time;
                    // 지속시간
                    float fDuration = m_sSkillLevel.fMissileDelay;
                    if( m_iCount >= 3) {
                        fDuration = m_sSkillLevel.fAttackDelay;
                    }
                    pJump.fDurationTime = fDuration;
                    pJump.fEndTime = pJump.fStartTime + pJump.fDurationTime;
                    // Straight 3D distance from the take-off point to the target, including
                    // height.
                    pJump.fDistance = Vector3.Distance( pJump.v3StartPos, m_v3Target);
                } else {
                    m_pUnit.SetAnimState( (int) CAnimatorController.e_State.Skill4, true);
                }
            }
        }

        if( m_bEnd == false && m_fMidTime != 0) {
            if( Time.time <= pJump.fEndTime) {
                // 시간 정규화 값
                pJump.fScaledTime = (pJump.fDurationTime > 0) ? (float) ((Time.time - pJump.fStartTime) / pJump.fDurationTime) : 0.0f;

                // 운동량
                float fMotionCount = m_sSkillLevel.fMotionDelay;
                if( m_iCount >= 3) {
                    fMotionCount = m_sSkillLevel.fAttackInterval;
                }
                pJump.Update( m_v3Target, fMotionCount);

                // y까지 해주면 y가 자꾸 올라가서 다른곳으로 가게 된다.
                if( UnityEngine.AI.NavMesh.SamplePosition( pJump.v3Position, out CDefine.pNavMeshHit, 100.0f, -1)) {
                    // Height is only raised to the navmesh, never lowered, so the arc can stay
                    // above the ground.
                    if( pJump.v3Position.y < CDefine.pNavMeshHit.position.y) {
                        pJump.v3Position.y = CDefine.pNavMeshHit.position.y;
                    }

                    // x and z snap to the sampled navmesh point, so the unit never lands off the
                    // mesh.
                    pJump.v3Position.x = CDefine.pNavMeshHit.position.x;
                    pJump.v3Position.z = CDefine.pNavMeshHit.position.z;
                }

                m_pUnit.pVisual.pTransform.position = pJump.v3Position;
                // The nav position is updated to match the transform, which keeps the agent from
                // pulling the unit back.
                m_pUnit.SetNavStopPosition( m_pUnit.pVisual.pTransform.position);
            }

            // After the arc ends, Skill5 is requested each frame until the animator reports
            // S_Third4. m_bDoEndMotion makes the landing effects and missile happen once per
            // cycle.
            if( pJump.fEndTime < Time.time && m_bDoEndMotion == false) {
                CAnimatorController.e_State eState = m_pUnit.GetAnimState();
                if( eState == CAnimatorController.e_State.S_Third4) {
                    m_bDoEndMotion = true;
                    m_bEnd = true;

                    // camera shake
                    CTriggerManager pTriggerManager = (CTriggerManager) Manager( CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger( new CTriggerShakeCamera( Time.time + 0.1f, 0.0f, 0.3f, 20.0f, 0.5f, CTriggerShakeCamera.e_ShakeDirection.upDown));
                    pTriggerManager.CreateTrigger( new CTriggerVibrate( Time.time + 0.1f, 0.0f, 50));

                    // 점프 끝 소리
                    CSoundManager pSoundManager = (CSoundManager) Manager( CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager.PlayMotionSound( m_pUnit.sCardInfo.iAniNo, "점프끝", false);

                    int iMissileIndex = m_sSkillLevel.iMissileIndex;
                    if( m_iCount >= 3) {
                        iMissileIndex = m_sSkillLevel.iMissileIndex2;
                    }
                    // The missile starts from the landing position rather than from m_v3Target.
                    BaseLaunchMissile( m_pUnit.pMove.vPosition, iMissileIndex);
                } else {
                    m_pUnit.SetAnimState( (int) CAnimatorController.e_State.Skill5, true);
                }
            }
        }

        // Runs every frame; GoScale itself decides whether the growth window is open.
        GoScale();

        if( m_bEnd) {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if( eState != CAnimatorController.e_State.S_Third4) {
                // Example: btMotionCount 3 gives three jumps, since m_iCount reaches 3 after the
                // third Start.
                if( m_iCount >= m_iMaxCount) {
                    OnDestroy();
                } else {
                    Reset();
                    Start();
                }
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

    // 리셋
    private void Reset() {
        // Clears only per-jump state; m_iCount, m_iMaxCount and m_bEndScale carry over into the
        // next cycle.
        m_fStartTime = 0;
        m_fMidTime = 0;
        m_bStart = false;
        m_bEnd = false;
        m_bDoEndMotion = false;

        m_v3Target = Vector3.zero;

        pJump = new CJumpLine();
    }

    // 시간에 따라서 커진다.
    private void GoScale() {
        if( m_sSkillLevel.fEffectScale == 0) {
            return;
        }

        if( m_bEndScale) {
            return;
        }

        // The growth window is always fMissileDelay long, even in cycles that use fAttackDelay for
        // the jump. After the window closes, the last scale set stays until RevertScale.
        if( m_fStartTime != 0 && Time.time <= m_fStartTime + m_sSkillLevel.fMissileDelay) {
            // Growth is linear at fEffectScale per second, capped at fEffectScale; example: 0.5
            // after 0.4 s gives 0.2, and after 1 s or more gives 0.5.
            float fTemp = ((Time.time - m_fStartTime) * m_sSkillLevel.fEffectScale);
            if( m_sSkillLevel.fEffectScale < fTemp) {
                fTemp = m_sSkillLevel.fEffectScale;
            }

            CVisualManager pVisualManager = (CVisualManager) Manager( CManager.EManagerID.MI_START_INIT);
            // The growth is added to the unit's stored base scale, while the shadow and mark grow
            // from 1.0.
            pVisualManager.SetScale( m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale.x + fTemp);

            // Shadow가 있으면. 커진 몹이 캐릭터의 그림자가 작아보이는걸 방지하기 위해.
            if( m_pUnit.pObjectShadowVisual != null) {
                pVisualManager.SetScale( m_pUnit.pObjectShadowVisual.sVisualIndex, 1.0f + fTemp);
            }

            // 3v3에서 적과 아군 서로 특정해주기 위해서 캐릭기준의 색상 마크가 하위 오브젝트로 붙었하는데
            // 얘도 커짐
            if( m_pUnit.pObject3v3MarkVisual != null) {
                pVisualManager.SetScale( m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1.0f + fTemp);
            }
        }
    }

    // 원래대로
    private void RevertScale() {
        if( m_sSkillLevel.fEffectScale == 0) {
            return;
        }

        // Once set, this blocks GoScale for the rest of this object's life.
        m_bEndScale = true;

        CVisualManager pVisualManager = (CVisualManager) Manager( CManager.EManagerID.MI_START_INIT);
        pVisualManager.SetScale( m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale);

        if( m_pUnit.pObjectShadowVisual != null) {
            pVisualManager.SetScale( m_pUnit.pObjectShadowVisual.sVisualIndex, 1.0f);
        }

        // 3v3에서 적과 아군 서로 특정해주기 위해서 캐릭기준의 색상 마크가 하위 오브젝트로 붙었하는데
        // 얘도 원래대로
        if( m_pUnit.pObject3v3MarkVisual != null) {
            pVisualManager.SetScale( m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1.0f);
        }
    }
}
