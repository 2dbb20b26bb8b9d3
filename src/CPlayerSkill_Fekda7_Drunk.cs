/*
 * Plays the Skill7 animation, then once fires a fan of btAttackCount missiles toward the nearest
 * enemy in range, or straight ahead. The skill ends when the animation leaves Skill7. Update
 * requests the state each frame until GetAnimState reports it, aims and launches on the next pass,
 * and on every pass after that checks the state to decide when to finish.
 */
using UnityEngine;

//=================================================================
public class CPlayerSkill_Fekda7_Drunk : CPlayerSkill
{
	private bool	m_bMotion			= false;
	private bool	m_bAttack			= false;
	private CAnimatorController.e_State	m_eState;
	private Vector3	m_v3Position		= Vector3.zero;

	//-------------------------------------------------------------
	public override void Start()
	{
		m_bMotion									= false;
		m_bAttack									= false;
		m_eState									= CAnimatorController.e_State.Skill7;
	}

	//-------------------------------------------------------------
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	//-------------------------------------------------------------
	public override void Update()
	{
		if(m_bMotion == false)
		{
			CAnimatorController.e_State eState					= m_pUnit.GetAnimState();
			if(eState == m_eState)
			{
				m_bMotion										= true;
				return;
			}

			m_pUnit.SetAnimState((int)m_eState, false);
			return;
		}

		if(m_bAttack == false)
		{
			m_bAttack											= true;
			CUnitManager			pUnitManager				= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			CUnit					pTargetChar	= pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
			// The default aim is fSearchDistance straight ahead. It is replaced by the nearest
			// enemy's position only if that enemy is strictly closer than fSearchDistance.
			Vector3					v3Target	= m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
			if(null != pTargetChar)
			{
				float				fDist		= Vector3.Distance(m_pUnit.pMove.vPosition, pTargetChar.pMove.vPosition);
				if(fDist < m_sSkillLevel.fSearchDistance)
				{
					v3Target												= pTargetChar.pMove.vPosition;
				}
			}
			m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Target);

			m_pUnit.pMove.v2UIPosition				= Vector2.zero;

			CMissileManager			pMissileManager		= (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
			stMissileInfo			pMissileInfo		= pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

			string					strStartBipName		= pMissileInfo.strStartBipPosition;
			float					fTime				= pMissileInfo.fFirstDelayTime;
			Vector3					vStartPosition		= pMissileInfo.v3StartPosition;
			string					strLaunchSound		= pMissileInfo.strLaunchSound;

			// Missile i launches after fFirstDelayTime + i * fDiffDelayTime. It is offset by
			// v3Interval times a side factor that alternates around the centre: i = 0, 1, 2, 3, 4
			// give 0, 1, -1, 2, -2.
			for(byte i = 0; i < m_sSkillLevel.btAttackCount; i++)
			{
				float	fDelayTime			= fTime + i * pMissileInfo.fDiffDelayTime;
				int		iValue				= i;
				if(i % 2 == 0)
				{
					iValue				= (iValue / 2) * -1;
				}
				else
				{
					iValue				= (iValue / 2) + 1;
				}
			
				Vector3		vInterval		= pMissileInfo.v3Interval;
				vInterval					*= iValue;
				pMissileManager.CreateMissile(m_pUnit, null, m_pUnit.pMove.vPosition, m_sSkillLevel.iMissileIndex, strLaunchSound, m_sSkillInfo.iIndex, Time.time + fDelayTime, strStartBipName, vStartPosition, Vector3.zero, CUnit.e_UnitType.user, vInterval, false, 0);
				// Clearing the sound after the first launch means only the first missile of the
				// fan plays it.
				strLaunchSound				= string.Empty;
			}
		}

		// Also runs on the firing pass, so if the animation has already left Skill7 the skill ends
		// right after launching.
		CAnimatorController.e_State					eNextState					= m_pUnit.GetAnimState();
		if(eNextState != m_eState)
		{
			OnDestroy();
		}
	}

	//-------------------------------------------------------------
	public override bool Shoot(Ray ray)
	{
		return false;
	}

	//-------------------------------------------------------------
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
		{
			return;
		}
	}

	//-------------------------------------------------------------
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{
		if(m_pOtherUnit == null)
		{
			return;
		}
	}
}
