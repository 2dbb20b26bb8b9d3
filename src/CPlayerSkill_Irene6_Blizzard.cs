/*
 * Casts one missile. Update waits for the Skill6 animation, then once picks a target point and
 * schedules the shot after a delay scaled by animation speed. It fires the missile with an effect
 * and ends after the current time plus the missile's fSpeedS. Start plays the skill sound and
 * OnDestroy stops it. HitAfterProcess rolls to apply one of two configured after-hit options to
 * the struck unit.
 */
using UnityEngine;

public class CPlayerSkill_Irene6_Blizzard : CPlayerSkill
{
	private bool				m_bMotion;
	private bool				m_bAttack;
	private bool				m_bShoot;
	private float				m_fPercent;
	private CAnimatorController.e_State		m_eState;
	private float				m_fFireTime;
	private float				m_fEndTime;
	private Vector3				m_v3TargetPosition;

	public CPlayerSkill_Irene6_Blizzard()
	{
		// This flag starts cleared and is set true in Update once the cast animation is entered.
		m_bNoneBuffMotionEnd = false;
	}

	public override void Start()
	{
		m_bMotion				= false;
		m_bAttack				= false;
		m_bShoot				= false;
		m_fFireTime				= 0.0f;
		m_eState				= CAnimatorController.e_State.Skill6;

		CSoundManager pSoundMgr = ( CSoundManager )Manager( MI_SOUND_MANAGER );
		pSoundMgr.Play( m_sSkillLevel.strSound1, false );
	}

	public override void OnDestroy()
	{
		CSoundManager pSoundMgr = ( CSoundManager )Manager( MI_SOUND_MANAGER );
		pSoundMgr.Stop( m_sSkillLevel.strSound1 );

		CommonOnDestroy();
	}

	public override void Update()
	{
		CAnimatorController.e_State AnimState = m_pUnit.GetAnimState();

		if( !m_bMotion )
		{
			if( AnimState == m_eState )
			{
				m_bNoneBuffMotionEnd = true;
				m_bMotion = true;
			}
			else
			{
				m_pUnit.SetAnimState( (int)m_eState, false );
				// Nothing else runs until the animation is entered.
				return;
			}
		}
		else if( !m_bAttack )
		{
			// This is set before the missile check, so this block runs only once even if that
			// check returns early; on the next frame the fire block sees m_fFireTime 0 and ends
			// the skill through its own missile check.
			m_bAttack = true;

			CMissileManager pMissileMgr = ( CMissileManager )Manager( MI_MISSILE_MANAGER );
			stMissileInfo stInfo = pMissileMgr.GetMissileInfo( m_sSkillLevel.iMissileIndex );
			if( stInfo.iIndex == 0 )
				return;

			CUnitManager pUnitMgr = ( CUnitManager )Manager( MI_UNIT_MANAGER );
			CUnit pNearUnit = pUnitMgr.SearchToNearestEnemy( m_pUnit, false, true );

			Vector3 v3TargetPos = m_pUnit.pMove.vPosition + ( m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance );
			if( pNearUnit != null )
			{
				float fDistance = Vector3.Distance( m_pUnit.pMove.vPosition, pNearUnit.pMove.vPosition );
				if( fDistance < m_sSkillLevel.fSearchDistance )
					v3TargetPos = pNearUnit.pMove.vPosition;
			}

			CAnimatorController.e_State NextAnimState = m_pUnit.GetNextAnimState();
			// The unit's facing is not changed while it is rolling or has a roll queued next.
			if( ( AnimState != CAnimatorController.e_State.Roll ) && ( NextAnimState != CAnimatorController.e_State.Roll ) )
			{
            	m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3TargetPos );
				m_pUnit.pMove.v2UIPosition = Vector2.zero;
			}

			// For example, fMotionDelay 0.4 at fAnimSpeed 2 fires the missile 0.2 s from now.
			m_fFireTime				= Time.time + ( m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed );
			m_v3TargetPosition		= v3TargetPos;
		}
		if( m_bAttack && !m_bShoot && ( m_fFireTime < Time.time ) )
		{
			m_bShoot = true;

			CMissileManager pMissileMgr = ( CMissileManager )Manager( MI_MISSILE_MANAGER );
			stMissileInfo stInfo = pMissileMgr.GetMissileInfo( m_sSkillLevel.iMissileIndex );
			if( stInfo.iIndex == 0 )
			{
				OnDestroy();
				return;
			}

			int iMissile = pMissileMgr.CreateMissile( m_pUnit, null, m_v3TargetPosition, stInfo.iIndex, stInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time );
			CMissile pMissile = pMissileMgr.GetMissile( iMissile );

			CUIManager pUIMgr = ( CUIManager )Manager( MI_UI_MANAGER );
			pUIMgr.AddDamageFX( m_sSkillLevel.strEffect1, m_pUnit.pMove.vPosition, 0, 2 );

			// A nonzero m_fEndTime marks that the missile has been fired, which lets the end check
			// below run.
			m_fEndTime = Time.time + pMissile.sMissileInfo.fSpeedS;
		}

		if( ( m_fEndTime != 0.0f ) && ( m_fEndTime < Time.time ) )
			OnDestroy();
	}

	public override bool Shoot( Ray ray )
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		if( null == m_pOtherUnit )
			return;
	}

	public override void HitAfterProcess( Vector3 v3Point, float SLOW_PERCENT = 0.0f )
	{
		if( null == m_pOtherUnit )
			return;

		// The roll comes from CRandomTable within 0 to 100.
		m_fPercent = CSingleton< CRandomTable >.Instance.GetRandom( 48, 0, 100 );

		CUnitManager pUnitMgr = ( CUnitManager )Manager( MI_UNIT_MANAGER );

		float fConfig = m_sSkillLevel.lstOptionValue[ 0 ];

		// For example, with lstOptionValue[0] at 30, a roll of 25 applies lstOption[0] with value
		// 0, while a roll of 30 or more applies lstOption[1] with lstOptionValue[1].
		if( m_fPercent < fConfig )
			pUnitMgr.SkillHitAfterOption( m_pOtherUnit, 0, m_sSkillLevel.lstOption[ 0 ], m_sSkillLevel.lstOptionTime[ 0 ], v3Point, 0, m_sSkillInfo.iIndex );
		else
			pUnitMgr.SkillHitAfterOption( m_pOtherUnit, 0, m_sSkillLevel.lstOption[ 1 ], m_sSkillLevel.lstOptionTime[ 1 ], v3Point, m_sSkillLevel.lstOptionValue[ 1 ], m_sSkillInfo.iIndex );
	}
}
