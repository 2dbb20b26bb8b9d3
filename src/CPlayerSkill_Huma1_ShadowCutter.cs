/*
 * Runs a chained dash strike. Update waits until the animator queues the strike state. It then
 * dashes toward a target with the weapon collider on and plays hit feedback near the end. Start
 * switches between two animation states, so back-to-back strikes use different motions. When
 * IsPossibleNextAttack allows, Update calls StartEffect and Start again; Start never resets
 * m_btAttackCount, so the count caps the whole chain.
 */
using UnityEngine;

public class CPlayerSkill_Huma1_ShadowCutter : CPlayerSkill
{
	private float				m_fUpdateTime;

	private float				m_fDuration;
	private float				m_fStartTime;
	private bool				m_bMotion;
	private bool				m_bAttack;
	private bool				m_bDamage; 
	private CAnimatorController.e_State		m_eState;
	private byte				m_btAttackCount;

	public CPlayerSkill_Huma1_ShadowCutter()
	{
	}

	public override void Start()
	{
		m_fUpdateTime			= 0.0f;
		// This is the base time before hit feedback, and the dash time is added to it later; at
		// fAnimSpeed 2 it is 0.1 s.
		m_fDuration				= 0.2f / m_sSkillLevel.fAnimSpeed;

		m_bMotion				= false;
		m_bAttack				= false;
		m_fStartTime			= Time.time;

		// The weapon collider stays off until the animator confirms the motion, so nothing is hit
		// during the wind-up.
		m_pUnit.EnableCollision( CCollisionProcess.e_CollisionPart.WEAPON, false, 0 );

		if( m_eState == CAnimatorController.e_State.Skill1 )
            m_eState			= CAnimatorController.e_State.S_Second1;
		else
			m_eState			= CAnimatorController.e_State.Skill1;
	}

	public override void OnDestroy()
	{
		CTriggerManager pTriggerMgr = ( CTriggerManager )Manager( MI_TRIGGER_MANAGER );
		pTriggerMgr.RemoveTrigger( m_pUnit.iIndex, typeof( CTriggerMove ) );
		// These triggers are removed by type alone, not by this unit's index.
		pTriggerMgr.RemoveTrigger( typeof( CTriggerShakeCamera ) );
		pTriggerMgr.RemoveTrigger( typeof( CTriggerVibrate ) );

		CommonOnDestroy();
	}

	public override void Update()
	{
		if( m_pUnit.pUnitInfo.bRoll )
		{
			OnDestroy();
			return;
		}

		m_fUpdateTime += Time.deltaTime;

		CUnitManager pUnitMgr = ( CUnitManager )Manager( MI_UNIT_MANAGER );

		if( !m_bMotion )
		{
			CAnimatorController.e_State NextAnimState = m_pUnit.GetNextAnimState();
			// The state is requested again each frame until the animator reports it as the next
			// state.
			if( NextAnimState == m_eState )
			{
            	m_bMotion			= true;
			}
			else
			{
				m_pUnit.SetAnimState( (int)m_eState, false );
			}
		}
		else
		{
			if( !m_bAttack )
			{
				m_bAttack				= true;

				++m_btAttackCount;
	        	m_pUnit.EnableCollision( CCollisionProcess.e_CollisionPart.WEAPON, true, 0 );
	        	m_pUnit.SetCollisionSkillIndex( CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex );

		        CUnit pNearUnit			= pUnitMgr.SearchToNearestEnemy( m_pUnit, false, true );

	    		// The default target is a point fSearchDistance ahead of the unit's facing; the
	    		// nearest enemy replaces it only if it is strictly closer than that distance.
	    		Vector3 v3TargetPos		= m_pUnit.pMove.vPosition + ( m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance );
		        if( pNearUnit != null )
	    	    {
		            float fDistance		= Vector3.Distance( m_pUnit.pMove.vPosition, pNearUnit.pMove.vPosition );
	    	        if( fDistance < m_sSkillLevel.fSearchDistance )
	        	        v3TargetPos		= pNearUnit.pMove.vPosition;
		        }

		        m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3TargetPos );
				m_pUnit.pMove.v2UIPosition = Vector2.zero;

				float fMoveDistance		= m_sSkillLevel.fAttackDistance;
				float fMoveTime			= m_sSkillLevel.fAttackInterval / m_sSkillLevel.fAnimSpeed;

				m_fDuration				+= fMoveTime;

				// The dash endpoint lies fAttackDistance from the current position at angle fTemp;
				// for example, fTemp 180 gives cos -1, so x grows by the full distance and z stays
				// the same.
				CDefine.fTemp			= 360 - CDefine.CalDegree( m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPos.x, v3TargetPos.z );
				CDefine.v3Temp			= Vector3.zero;
				CDefine.v3Temp.x		= ( fMoveDistance * -Mathf.Cos( CDefine.fTemp * CDefine.DegreeToRadian ) ) + m_pUnit.pMove.vPosition.x;
	            CDefine.v3Temp.z		= ( fMoveDistance * Mathf.Sin( CDefine.fTemp * CDefine.DegreeToRadian ) ) + m_pUnit.pMove.vPosition.z;

				CTriggerManager pTriggerMgr = ( CTriggerManager )Manager( MI_TRIGGER_MANAGER );
				pTriggerMgr.CreateTrigger( new CTriggerMove( Time.time, fMoveTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true, 0.0f, false ) );
			}

			// Feedback fires 0.1 s before start plus duration; with fAnimSpeed 1 and
			// fAttackInterval 0.5 the duration is 0.7, so it fires once Time.time reaches start +
			// 0.6.
			if( !m_bDamage && ( m_fStartTime + m_fDuration <= Time.time + 0.1f ) )
			{
				m_bDamage				= true;

				// 공격시 진동효과
				CTriggerManager pTriggerMgr = ( CTriggerManager )Manager( MI_TRIGGER_MANAGER );
				pTriggerMgr.CreateTrigger( new CTriggerShakeCamera( Time.time, 0.0f, 0.3f, 20.0f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight ) );
				// Vibration is added only when this unit belongs to the local user.
				if( m_pUnit.lUserSeq == CSingleton< CClient >.Instance.pUser.lUserSeq )
					pTriggerMgr.CreateTrigger( new CTriggerVibrate( Time.time, 0.0f, 50 ) );
			}

			CAnimatorController.e_State AnimState		= m_pUnit.GetAnimState();
			CAnimatorController.e_State NextAnimState	= m_pUnit.GetNextAnimState();
			// The skill ends once the animator has left the strike state and does not have it
			// queued next.
			if( (AnimState != m_eState) && (NextAnimState != m_eState) )
				CommonOnDestroy();
		}

		if( IsPossibleNextAttack() )
		{
			StartEffect();
			Start();
		}
	}

	public bool IsPossibleNextAttack()
	{
		// For example, btAttackCount 3 allows three strikes, and after the third no further strike
		// is chained.
		if( m_sSkillLevel.btAttackCount <= m_btAttackCount )
			return false;

		if( m_bAttack )
		{
			// The delay scales with animation speed: fAttackDelay 0.6 at fAnimSpeed 1.2 needs more
			// than 0.5 s since Start reset m_fUpdateTime.
			if( ( m_sSkillLevel.fAttackDelay / m_sSkillLevel.fAnimSpeed ) < m_fUpdateTime )
				return true;
		}

		return false;
	}

	public override bool Shoot( Ray ray )
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
	}

	public override void HitAfterProcess( Vector3 v3Point, float SLOW_PERCENT = 0.0f )
	{
	}

	public byte GetAttackCount()
	{
		return m_btAttackCount;
	}
}
