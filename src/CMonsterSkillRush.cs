/*
 * Drives a monster's charge attack as a per-frame state machine. Start picks the nearest living
 * enemy and computes a rush point. Update then plays the ready animation, waits for it to end, and
 * runs the unit to that point with its weapon collider live. Finally it stuns or stops the unit
 * before ending the skill. Progress is carried by the flags m_bAttackReadyMotion,
 * m_bAttackReadyEndMotion, m_bBounce and m_bLie, which are checked in that order. The rush point
 * math writes the shared CDefine scratch fields fTemp, v3Temp and pNavMeshHit, so their values
 * hold only right after they are set.
 */
using UnityEngine;
using UnityEngine.AI;

public class CMonsterSkillRush : CMonsterSkill
{
    /// <summary>
    /// Time.time when Start ran; Update compares it with fTime to cut the rush short.
    /// </summary>
    private float               m_fStartTime;
    /// <summary>
    /// Animation state the ready phase waits for, resolved from strAnimation in Start.
    /// </summary>
    private CAnimatorController.e_State m_eState;
    private bool                m_bWeapon;
    /// <summary>
    /// Set once the rush ends (arrival, timeout or a stun); from then on the rush block no longer
    /// runs and Update only waits out the lie delay and the recovery animation.
    /// </summary>
    private bool                m_bBounce;
    private bool                m_bAttackReadyMotion;
    private bool                m_bAttackReadyEndMotion;

    /// <summary>
    /// While true, the unit is held until fDelayTime2 passes; then its NavMeshAgent is switched
    /// off.
    /// </summary>
    private bool m_bLie;
    private float fDelayTime2;

    private Vector3             m_v3Target;// 네비로 구한 타겟 노드
    /// <summary>
    /// Kept unsampled so Update can tell whether NavMesh.SamplePosition moved the point.
    /// </summary>
    private Vector3             m_v3CalcTarget; // 타겟에서 야심차게 돌진거리만큼 긴 노드

    // 돌진 판별 미여서 현재 원점을 넣어둬야해
    private Vector3             m_v3StartPosition;


    //--------------------------------------------------------------------------------------------------
    /// <summary> 스킬 시작 </summary>
    public override void Start()
    {
        // Stored so a rush with btRushLead 0 keeps aiming from where it began rather than from the
        // moving unit.
        m_v3StartPosition = m_pUnit.pMove.vPosition;

        CVisualControl Cvisual = (CVisualControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_VISUAL_CONTROL );

        m_eState = Cvisual.GetAnimAtString( m_sMonsterSkill.strAnimation );

        // 애니메이션이 없다면 기본 공격 준비 모션
        if ( m_eState == CAnimatorController.e_State.None )
        {
            m_eState = CAnimatorController.e_State.mon_attackready;
        }
        m_fStartTime = Time.time;

        // 적을 구하고~
        CUnitManager cUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
        // If no living enemy is found, Start returns here and m_v3Target keeps whatever value it
        // held; the ready phase then turns toward that point.
        CUnit cTargetUnit = cUnitManager.SearchToNearestEnemy( m_pUnit, false, true );

        if ( cTargetUnit == null )
            return;

        if ( cTargetUnit.pUnitInfo == null )
            return;

        if ( cTargetUnit.pUnitInfo.bDied )
            return;

        m_pUnit.pMonsterInfo.iFollowTargetIndex = cTargetUnit.iIndex;

        // Angle between unit and target, taken as 360 minus CalDegree; the next lines place a
        // point fRushDistance from the target along it.
        CDefine.fTemp = 360.0f - CDefine.CalDegree( m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, cTargetUnit.pMove.vPosition.x, cTargetUnit.pMove.vPosition.z );

        CDefine.v3Temp = Vector3.zero;
        // Example: with fRushDistance 5 and fTemp 0, cos is 1 and sin is 0, so the point is
        // (target.x - 5, target.z); with fTemp 90 it is (target.x, target.z + 5). The y stays 0,
        // and m_v3Target takes its height from the NavMesh sample.
        CDefine.v3Temp.x = 0.0f - sMonsterSkill.fRushDistance * Mathf.Cos( CDefine.fTemp * Mathf.Deg2Rad ) + cTargetUnit.pMove.vPosition.x;
        CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin( CDefine.fTemp * Mathf.Deg2Rad ) + cTargetUnit.pMove.vPosition.z;

        m_v3CalcTarget = CDefine.v3Temp;
        // Snaps the point to the nearest NavMesh position within 100 units; if none is found,
        // m_v3Target keeps its old value while m_v3CalcTarget is still updated.
        if ( NavMesh.SamplePosition( CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas ) )
        {
            m_v3Target = CDefine.pNavMeshHit.position;
        }
    }

    //--------------------------------------------------------------------------------------------------
    /// <summary> 스킬 업데이트 </summary>
    public override void Update()
    {
        // 팅겨이나?
        const  bool bHit = true;
        if ( m_pUnit.pUnitInfo.bDied )
        {
            return;
        }

        // 준비상태인지 체크
        if ( m_bAttackReadyMotion == false )
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // Phase one: keep requesting the ready animation each frame until the animator reports
            // it, then face the rush point once.
            if ( eState == m_eState  )
            {
                m_bAttackReadyMotion = true;
                m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, m_v3Target );
            }
            else
            {
                m_pUnit.SetAnimState( (int)m_eState );
            }
            return;
        }
        // 준비모션이 끝이났는지 체크
        if ( m_bAttackReadyEndMotion == false )
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
            // Phase two: the ready motion counts as finished only when neither the current nor the
            // queued state is it, so a transition still heading into it does not end the wait.
            if ( eState != m_eState && eNextState != m_eState )
            {
                m_bAttackReadyEndMotion = true;
            }
            return;
        }

        // 돌진
        if ( m_bBounce == false  )
        {
            CUnitManager cUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
            // The target is searched again every frame; with no living enemy, Update returns
            // before the lie and recovery checks, so the skill stalls until one appears.
            CUnit cTargetUnit = cUnitManager.SearchToNearestEnemy( m_pUnit, false, true );
            
            if ( cTargetUnit == null )
                return;

            if ( cTargetUnit.pUnitInfo == null )
                return;

            if ( cTargetUnit.pUnitInfo.bDied )
                return;

            m_pUnit.pMonsterInfo.iFollowTargetIndex = cTargetUnit.iIndex;
            // 리드거리 있는 녀석들은 내려온다 캐붕..
            if ( sMonsterSkill.btRushLead == 0 )
            {
                CDefine.fTemp = 360.0f - CDefine.CalDegree( m_v3StartPosition.x, m_v3StartPosition.z, cTargetUnit.pMove.vPosition.x, cTargetUnit.pMove.vPosition.z );

                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.x = 0.0f - sMonsterSkill.fRushDistance * Mathf.Cos( CDefine.fTemp * Mathf.Deg2Rad ) + cTargetUnit.pMove.vPosition.x;
                CDefine.v3Temp.z = sMonsterSkill.fRushDistance * Mathf.Sin( CDefine.fTemp * Mathf.Deg2Rad ) + cTargetUnit.pMove.vPosition.z;

                m_v3CalcTarget = CDefine.v3Temp;
                if ( NavMesh.SamplePosition( CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas ) )
                {
                    m_v3Target = CDefine.pNavMeshHit.position;
                }
            }

            m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.run;
            m_pUnit.SetDestination( m_v3Target );
            m_pUnit.Walk( true );

            if ( m_bWeapon == false )
            {
                CAnimatorController.e_State eState = m_pUnit.GetAnimState();
                // Weapon collision is armed only once Run is actually playing, tagged with this
                // skill's m_iIndex; m_bWeapon stops it being redone.
                if ( eState == CAnimatorController.e_State.Run )
                {
                    m_pUnit.EnableCollision( CCollisionProcess.e_CollisionPart.WEAPON, true );
                    m_pUnit.SetCollisionSkillIndex( CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex );
                    m_bWeapon = true;
                }
            }

            bool bRay = false;
            // 목적지에 도착했는지 체크
            CAIManager cAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
            m_pUnit.NavMeshAgentEnable( true );
            // Ends the rush on arrival, or once a non-zero fTime has elapsed since Start: with
            // Start at 10 s and fTime 3, it stops after 13 s. An fTime of 0 disables the timeout.
            if ( cAIManager.ArrivalDestination( m_pUnit ) || ( m_sMonsterSkill.fTime != 0.0f && m_fStartTime + m_sMonsterSkill.fTime < Time.time ) )
            {
                m_bBounce = true;
                m_pUnit.EnableCollision( CCollisionProcess.e_CollisionPart.WEAPON, false );
                m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
                m_pUnit.Walk( true );
                m_bLie = true;
                // The lie check below needs fDelayTime2 strictly below Time.time, so this delay
                // clears on a later frame, not this one.
                fDelayTime2 = Time.time;

                // If the unit's own position snaps to a different NavMesh point, bRay makes the
                // stun below fire.
                if ( NavMesh.SamplePosition( m_pUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas ) )
                {
                    Vector3 v3Hit = CDefine.pNavMeshHit.position;
                    if ( !CDefine.IsSame2D( m_pUnit.pMove.vPosition, v3Hit ) )
                    {
                        bRay = true;
                    }
                }
            }

            // 부딪히는 놈이 있나?
            CCollisionProcess cHitWeapon = m_pUnit.GetCCollisionProcess( CCollisionProcess.e_CollisionPart.WEAPON );
            // A unit hit from the weapon collider counts even before arrival, so striking
            // something mid-rush can end it.
            bool bWeapon = cHitWeapon != null && cHitWeapon.IsHit( CCollisionProcess.cHitInfo.e_Type.unit, 0, "" ) == bHit;
            // True only on the frame the rush ended, and only when the NavMesh sample had moved
            // the rush point away from the computed one.
            bool bHitTarget = !CDefine.IsSame2D( m_v3Target, m_v3CalcTarget ) && m_bBounce == bHit;

            // Only btRushType 0 stuns; other types end without a stun on arrival or timeout, and
            // weapon hits do not stop them.
            if ( sMonsterSkill.btRushType == 0 )
            {
                if ( bWeapon || bHitTarget || bRay )
                {
                    m_bBounce = true;
                    m_pUnit.EnableCollision( CCollisionProcess.e_CollisionPart.WEAPON, false );
                    // Stun: Groggy1 plays, a stun star effect is attached, and a trigger one
                    // second later changes the animation to state 106.
                    m_pUnit.SetAnimState( (int)( CAnimatorController.e_State.Groggy1 ) );

                    CTriggerManager cTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
                    cTriggerManager.CreateTrigger( new CTriggerAddStunStar( Time.time, 0.0f, m_pUnit.iIndex, "Prefabs/FX/FX_Star" ) );
                    cTriggerManager.CreateTrigger( new CTriggerAnimStateChange( Time.time + 1.0f, 0.0f, m_pUnit.iIndex, 106, true ) );

                    m_bLie = true;
                    // The agent is switched off 0.8 s from now, just before the one-second
                    // animation change.
                    fDelayTime2 = Time.time + 0.8f;
            
                    CCameraManager cCameraManager = (CCameraManager)Manager( CManager.EManagerID.MI_CAMERA_MANAGER );
                    cCameraManager.SetShakeOption( 0.3f, 20.0f );
                    cCameraManager.StartLeftRightShake( 0.3f );

                    // 날아가는 파편~
                    LaunchMissile( cTargetUnit.pMove.vPosition );
                }
            }
        }

        if ( m_bLie == true && fDelayTime2 < Time.time )
        {
            m_bLie = false;

            m_pUnit.NavMeshAgentEnable( false );
        }

        if ( m_bLie == false && m_bBounce == true )
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // Recovery waits until the groggy or other animation gives way to None, Walk or Run.
            // The agent is then re-enabled and aimed at the unit's own spot so it stops, and the
            // skill ends.
            if ( eState == CAnimatorController.e_State.None || eState == CAnimatorController.e_State.Walk || eState == CAnimatorController.e_State.Run )
            {
                m_pUnit.NavMeshAgentEnable( true );

                m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
                m_pUnit.SetDestination( m_pUnit.pMove.vPosition );
                CAIManager cAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
                cAIManager.UpdatePath( m_pUnit );
                m_pUnit.Walk( true );
                OnDestroy();
            }
        }
    }
}
