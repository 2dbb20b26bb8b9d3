/*
 * Runs a cone-shaped pulling attack and, for jin5_FokFung, a follow-up lunge. Each Update adds to
 * a timer; whenever fAttackDelay of animation-scaled time has passed and fewer than btAttackCount
 * hits are counted, it queues a cone damage trigger and a pull trigger at the unit's position.
 * Alongside this, the animation logic waits for Skill5, then aims and deals one cone hit. For
 * jin5_FokFung it switches to S_Second5 after the repeating hits' duration and moves the unit
 * toward the stored target. A roll, or leaving both skill states once m_bAttack2 is set, ends the
 * skill through OnDestroy.
 */
using UnityEngine;

public class CPlayerSkill_Jin5_FokFung : CPlayerSkill
{
	// 상태
	private CAnimatorController.e_State m_eState;

	// 모션 시간
	private float m_fUpdateTime;

	// 추가 모션 시간
	private float m_fMotionTime2;

	// 모션 종료
	private bool m_bMotion;

	// 모션 종료2
	private bool m_bMotion2;

	// 공격
	private bool m_bAttack;

	// 공격2
	private bool m_bAttack2;

	// 공격 횟수
	private byte m_btAttackCount;

	// 타겟 포지션
	private Vector3 m_v3TargetPosition;
	
	//=========================================================================
	// 초기화
	//=========================================================================
	public override void Start()
	{
		// 데이터 초기화
		m_fUpdateTime = 0.0f;
		m_bMotion = false;
		m_bAttack = false;
		// jaina2 starts with m_bAttack2 already true, so the end check at the bottom of Update is
		// armed as soon as the first hit has run.
		m_eState = CAnimatorController.e_State.Skill5;

		// 예외 처리
		if( m_sSkillInfo.eType == stSkillInfo.e_Type.jaina2 )
			m_bAttack2 = true;
	}
	public override void OnDestroy()
	{
		CTriggerManager pTriggerManager =
			(CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );

		// 불필요 트리거 해제
		pTriggerManager.RemoveTrigger( m_pUnit.iIndex,
			typeof( CTriggerPullPositionAngle ) );
		// Every exit through here drops this unit's pending pull and cone triggers and then queues
		// a CTriggerPullEnd half a second ahead.
		pTriggerManager.RemoveTrigger( m_pUnit.iIndex,
			typeof( CTriggerDamageAreaAngle ) );

		// 트리거 생성
		pTriggerManager.CreateTrigger( new CTriggerPullEnd( Time.time + 0.5f,
			0.0f,
			m_pUnit.iIndex ) );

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
			// Rolling cancels through the full OnDestroy, so pending cones and pulls are dropped
			// and the pull-end trigger is still queued.
			OnDestroy();

			return;
		}

		// 시간 갱신
		m_fUpdateTime += Time.deltaTime;
		
		// 공격이 여러번 일 경우..
		if( m_sSkillLevel.fAttackDelay <= m_fUpdateTime * m_sSkillLevel.fAnimSpeed &&
			m_btAttackCount < m_sSkillLevel.btAttackCount )
		{
			// 시간 초기화
			m_fUpdateTime = 0.0f;

			// The timer is multiplied by fAnimSpeed, so fAttackDelay 0.5 at fAnimSpeed 2 fires
			// every 0.25 s of real time. Resetting to zero discards any overshoot. This block runs
			// from the very first frame, before the animation is confirmed. m_btAttackCount is
			// shared with the first hit and the lunge, which also use up the btAttackCount budget.
			CTriggerManager pTriggerManager =
				(CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );

			// 부채꼴 형태 공격 트리거 설정
			pTriggerManager.CreateTrigger( new CTriggerDamageAreaAngle( Time.time, 0.0f, m_pUnit.iIndex,
				m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance,
				m_sSkillLevel.fAttackAngle, 0, 1.0f, true, 0.0f, 0.5f ) );
			
			// 끌어당기기
			pTriggerManager.CreateTrigger( new CTriggerPullPositionAngle( Time.time, 0.0f,
				m_pUnit.iIndex, m_sSkillLevel.fSearchDistance, 0.2f,
				m_pUnit.pMove.vPosition, 1.0f,
				m_sSkillLevel.fAttackAngle ) );

			CSoundManager pSoundManager =
				(CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );
			
			// 모션 사운드 재생
			pSoundManager.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex,
				"공격1" );

			// 공격 횟수 증감
			m_btAttackCount++;
		}

		// 상태
		CAnimatorController.e_State eState = m_pUnit.GetAnimState();
		
		// 움직임
		if( m_bMotion == false )
		{
			// 상태가 일치하면..
			if( eState == m_eState )
			{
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
				// Runs once, on the first Update after Skill5 is confirmed.
				m_bAttack = true;

				CSoundManager pSoundManager =
					(CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );
			
				// 모션 사운드 재생
				pSoundManager.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex,
					"공격1" );

				CUnitManager pUnitManger =
				(CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
				
				CUnit pNearUnit =
					pUnitManger.SearchToNearestEnemy( m_pUnit, false );

				Vector3 v3Position = m_pUnit.pMove.vPosition + 
					m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;

				// A nearest enemy replaces the forward point only when strictly closer than
				// fSearchDistance.
				if( pNearUnit != null )
				{
					// 거리 조사
					float fDistance =
						Vector3.Distance( m_pUnit.pMove.vPosition, pNearUnit.pMove.vPosition );
			
					// 타겟이 있으면..
					if( fDistance < m_sSkillLevel.fSearchDistance )
					{
						v3Position = pNearUnit.pMove.vPosition;
					}
				}

				m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3Position );
				m_pUnit.pMove.v2UIPosition = Vector2.zero;
				// Stored so the second stage, on a later frame, uses this position even if the
				// enemy has moved since.
				m_v3TargetPosition = v3Position;

				CTriggerManager pTriggerManager =
					(CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
				
				// 피해 트리거 설정
				pTriggerManager.CreateTrigger( new CTriggerDamageAreaAngle( Time.time, 0.0f, m_pUnit.iIndex,
					m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance,
					m_sSkillLevel.fAttackAngle, 0, 1.0f, true, 0.0f, 0.5f ) );

				// 공격 횟수 증감
				m_btAttackCount++;
				
				// 예외 처리
				if( m_sSkillInfo.eType == stSkillInfo.e_Type.jin5_FokFung )
				{
					// The switch time is the full repeating-hit duration from now. fAttackDelay
					// 0.5, btAttackCount 4 and fAnimSpeed 2 give Time.time + 1.0 s.
					m_fMotionTime2 = Time.time +
						m_sSkillLevel.fAttackDelay * m_sSkillLevel.btAttackCount / m_sSkillLevel.fAnimSpeed;
				}
			}
		
			// 추가 모션 시간이 지나면..
			if( m_sSkillInfo.eType == stSkillInfo.e_Type.jin5_FokFung &&
				m_fMotionTime2 < Time.time )
			{
				if( m_bMotion2 == false )
				{
					// m_eState is overwritten, so S_Second5 is requested every frame until the
					// animator reports it, and Skill5 is no longer requested.
					m_eState = CAnimatorController.e_State.S_Second5;

					// 상태가 일치하면..
					if( eState == m_eState )
					{
						m_bMotion2 = true;
					}
					else
					{
						// 모션 재생
						m_pUnit.SetAnimState( (int)m_eState );
					}
				}
				else if( m_bAttack2 == false )
				{
					// Set first so the lunge is queued only once; it also arms the end check
					// below.
					m_bAttack2 = true;

					CSoundManager pSoundManager =
					(CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );
				
					// 모션 사운드 재생
					pSoundManager.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex,
						"공격1" );

					// 각도 설정
					CDefine.fTemp = 360.0f - CDefine.CalDegree( m_pUnit.pMove.vPosition.x,
						m_pUnit.pMove.vPosition.z,
						m_v3TargetPosition.x,
						m_v3TargetPosition.z );
					
					// The destination is fAttackInterval from the unit at the CalDegree angle
					// toward the stored target. fAttackInterval 3 with fTemp 90 gives x = unit x
					// and z = unit z + 3. y keeps the unit's height.
					Vector3 v3Position = Vector3.zero;
					
					// 공격 범위 설정
					v3Position.x = -m_sSkillLevel.fAttackInterval *
						Mathf.Cos( CDefine.fTemp * Mathf.Deg2Rad ) + m_pUnit.pMove.vPosition.x;
					
					v3Position.z = m_sSkillLevel.fAttackInterval *
						Mathf.Sin( CDefine.fTemp * Mathf.Deg2Rad ) + m_pUnit.pMove.vPosition.z;

					// 높이는 캐릭터 위치
					v3Position.y = m_pUnit.pMove.vPosition.y;

					// The cone is delayed by fMissileDelay, the same value passed to the move
					// trigger. Its origin is the position before the move, so its radius adds
					// fAttackInterval, the length of the move.
					CTriggerManager pTriggerManager =
						(CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
						
					// 이동 트리거 설정
					pTriggerManager.CreateTrigger( new CTriggerMove( Time.time,
						m_sSkillLevel.fMissileDelay, m_pUnit.iIndex,
						m_pUnit.pMove.vPosition, v3Position ) );
					
					// 부채꼴 형태 공격 트리거 설정
					pTriggerManager.CreateTrigger( new CTriggerDamageAreaAngle( Time.time +
						m_sSkillLevel.fMissileDelay, 0.0f,
						m_pUnit.iIndex,
						m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex,
						m_sSkillLevel.fAttackDistance +
						m_sSkillLevel.fAttackInterval,
						m_sSkillLevel.fAttackAngle, 0, 1.0f, true, 0.0f, 0.5f ) );
					
					// 즉발
					m_pUnit.GetAnimatorUser().PlayRaise();

					// 공격 횟수 증감
					m_btAttackCount++;
				}
			}
			
			// 예외 처리
			if( m_bAttack2 == true &&
				eState != CAnimatorController.e_State.Skill5 &&
				eState != CAnimatorController.e_State.S_Second5 )
			{
				// 스킬 종료
				OnDestroy();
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
		// 유닛 체크
		if( m_pOtherUnit == null )
			return;
	}

}
