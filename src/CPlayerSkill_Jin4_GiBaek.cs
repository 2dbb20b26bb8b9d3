/*
 * Runs a skill as a per-frame state machine. Start picks the animation state: Skill4, or S_Second4
 * for mizar2. Update first requests that animation until the unit reports it. On a later pass it
 * aims the unit at the nearest enemy within fSearchDistance, or at a point straight ahead, and
 * queues delayed missile-creation triggers at a point fMissileDistance from the unit. When the
 * animation leaves both skill states, CommonOnDestroy ends the skill. A roll goes through
 * OnDestroy instead, which also removes this unit's pending damage, move and missile triggers.
 */
using UnityEngine;

public class CPlayerSkill_Jin4_GiBaek : CPlayerSkill
{
	// 상태
	private CAnimatorController.e_State m_eState;

	// 모션 종료
	private bool m_bMotion;

	// 공격
	private bool m_bAttack;

	// 타겟 포지션
	private Vector3 m_v3TargetPosition;
	
	//=========================================================================
	// 초기화
	//=========================================================================
	public override void Start()
	{
		// 데이터 초기화
		m_bMotion = false;
		m_bAttack = false;
		// Skill4 is the default; mizar2 skills play S_Second4 instead, and the switch at the end
		// of Update treats either state as still running.
		m_eState = CAnimatorController.e_State.Skill4;

		// 예외 처리
		if( m_sSkillInfo.eType == stSkillInfo.e_Type.mizar2 )
			m_eState = CAnimatorController.e_State.S_Second4;
	}
	public override void OnDestroy()
	{
		CTriggerManager pTriggerManager =
			(CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );

		// 불필요 트리거 해제
		pTriggerManager.RemoveTrigger( m_pUnit.iIndex,
			typeof( CTriggerDamageAreaCircle ) );
		// Shake-camera and vibrate triggers are removed by type with no unit index argument,
		// unlike the unit-filtered removals around them.
		pTriggerManager.RemoveTrigger( typeof( CTriggerShakeCamera ) );
		pTriggerManager.RemoveTrigger( typeof( CTriggerVibrate ) );
		pTriggerManager.RemoveTrigger( m_pUnit.iIndex,
			typeof( CTriggerMove ) );
		pTriggerManager.RemoveTrigger( m_pUnit.iIndex, 
			typeof( CTriggerCreateMissile ) );
		
		CommonOnDestroy();
	}
	
	//=========================================================================
	// 갱신
	//=========================================================================
	public override void Update()
	{
		// 구르기 상태
		if( m_pUnit.pUnitInfo.bRoll == true )
		{
			// Rolling cancels the skill at any phase, including missile-creation triggers already
			// queued for this unit.
			OnDestroy();

			return;
		}

		// 상태
		CAnimatorController.e_State eState = m_pUnit.GetAnimState();
		
		// 움직임
		if( m_bMotion == false )
		{
			// 상태가 일치하면..
			if( eState == m_eState )
			{
				// The attack does not fire on the frame the animation is confirmed; it starts on
				// the next Update.
				m_bMotion = true;
			}
			else
			{
				// 모션 재생
				m_pUnit.SetAnimState( (int)m_eState );
			}
		}
		// 원거리
		else
		{
			// 스킬 공격 모션
			if( m_bAttack == false )
			{
				// Set before anything else so that aiming and queuing happen once per skill, even
				// when the early return on missing missile data is taken.
				m_bAttack = true;
				
				CSoundManager pSoundManager =
					(CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );

				// 모션 사운드 재생
				pSoundManager.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex,
					"공격1" );

				CUnitManager pUnitManger =
				(CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );

				// The fallback target is fSearchDistance ahead along the visual's forward. A
				// nearest enemy replaces it only when strictly closer; with fSearchDistance 10, an
				// enemy at exactly 10 keeps the forward point.
				CUnit pNearUnit =
					pUnitManger.SearchToNearestEnemy( m_pUnit, false );

				// 거리 조사
				m_v3TargetPosition = m_pUnit.pMove.vPosition + 
					m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;

				if( pNearUnit != null )
				{
					// 거리 조사
					float fDistance =
						Vector3.Distance( m_pUnit.pMove.vPosition, pNearUnit.pMove.vPosition );
			
					// 타겟이 있으면..
					if( fDistance < m_sSkillLevel.fSearchDistance )
					{
						m_v3TargetPosition = pNearUnit.pMove.vPosition;
					}
				}

				m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, m_v3TargetPosition );
				m_pUnit.pMove.v2UIPosition = Vector2.zero;

				// 미사일 매니저
				CMissileManager pMissileManger =
					(CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );
				
				// 미사일 정보
				stMissileInfo sMissileInfo =
					pMissileManger.GetMissileInfo( m_sSkillLevel.iMissileIndex );
				
				// 데이터가 없으면 종료
				if( sMissileInfo.iIndex == 0 )
					return;
				
				// 미사일 목표 위치 설정
				CDefine.fTemp = 360.0f - CDefine.CalDegree( m_pUnit.pMove.vPosition.x,
					m_pUnit.pMove.vPosition.z,
					m_v3TargetPosition.x,
					m_v3TargetPosition.z );

				// Only y is kept from the target. x and z are replaced by a point exactly
				// fMissileDistance from the unit on the xz plane, at the angle derived from
				// CalDegree toward the target, however far the target actually is.
				Vector3 v3MissilePosition = m_v3TargetPosition;

				// 공격 범위 설정
				v3MissilePosition.x = -m_sSkillLevel.fMissileDistance *
					Mathf.Cos( CDefine.fTemp * Mathf.Deg2Rad ) + m_pUnit.pMove.vPosition.x;

				// Example: fMissileDistance 5 with fTemp 180 gives cos -1 and sin 0, so x = unit x
				// + 5 and z = unit z.
				v3MissilePosition.z = m_sSkillLevel.fMissileDistance *
					Mathf.Sin( CDefine.fTemp * Mathf.Deg2Rad ) + m_pUnit.pMove.vPosition.z;

				// The missile delay is divided by animation speed, so fMissileDelay 0.6 at
				// fAnimSpeed 1.5 gives t = 0.4 s. mizar2 queues two more missiles at 2t and 3.5t,
				// which is 0.8 s and 1.4 s here.
				CTriggerManager pTriggerManager = 
					(CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
				
				// 미사일 트리거 시간 설정
				float fMissileTime = m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed;
			
				// 미사일 생성
				pTriggerManager.CreateTrigger( new CTriggerCreateMissile( Time.time + fMissileTime, 
					0.0f,
					m_pUnit.iIndex,
					0,
					v3MissilePosition,
					sMissileInfo.iIndex,
					sMissileInfo.strLaunchSound,
					m_sSkillInfo.iIndex) );
				
				// 예외 처리 
				if( m_sSkillInfo.eType == stSkillInfo.e_Type.mizar2 )
				{
					// 미사일 생성
					pTriggerManager.CreateTrigger( new CTriggerCreateMissile( Time.time + fMissileTime +
						fMissileTime, 
						0.0f,
						m_pUnit.iIndex,
						0,
						v3MissilePosition,
						sMissileInfo.iIndex,
						sMissileInfo.strLaunchSound,
						m_sSkillInfo.iIndex) );
					
					// 미사일 생성
					pTriggerManager.CreateTrigger( new CTriggerCreateMissile( Time.time + fMissileTime +
						fMissileTime + fMissileTime + fMissileTime * 0.5f, 
						0.0f,
						m_pUnit.iIndex,
						0,
						v3MissilePosition,
						sMissileInfo.iIndex,
						sMissileInfo.strLaunchSound,
						m_sSkillInfo.iIndex) );
				}
			}
			
			// 상태
			switch( eState )
			{
			// Any other state means the skill animation has ended or been interrupted. This path
			// calls CommonOnDestroy without removing triggers, so queued missiles still fire.
			case CAnimatorController.e_State.Skill4:
			case CAnimatorController.e_State.S_Second4:
				break;
			default:
				CommonOnDestroy();
				break;
			}
		}
	}
	/// <summary>
	/// Ignores the ray and returns false.
	/// </summary>
	public override bool Shoot( Ray ray )
	{
		return false;
	}

	//=========================================================================
	// 이펙트 후 처리	
	//=========================================================================	
	public override void DamageAfterProcess()
	{
		// 비었으면..
		if( m_pOtherUnit == null )
			return;
	}
	public override void HitAfterProcess( Vector3 v3Point, float SLOW_PERCENT = 0.0f )
	{
	}


}
