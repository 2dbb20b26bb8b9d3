/*
 * Plays Skill7, then once turns toward the nearest enemy in range, shows a warning effect of
 * radius fAttackDistance at the unit's position, and schedules a damage circle there after
 * fAttackDelay. Update waits for GetAnimState to report Skill7 and fires on the next pass. The
 * skill ends once the animation has left Skill7 and fAttackDelay + 1 s have passed.
 */
using UnityEngine;

//=================================================================
public class CPlayerSkill_Merak7_Unconscious : CPlayerSkill
{
	private float	m_fDestroyTime		= 0.0f;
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
			// Without an enemy strictly closer than fSearchDistance, the unit turns toward a point
			// fSearchDistance ahead.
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

			m_pUnit.pMove.v2UIPosition							= Vector2.zero;

			// Must run before the damage circle is made, because Attack records m_v3Position,
			// which the circle uses as its centre.
			Attack();

			m_fDestroyTime										= Time.time + m_sSkillLevel.fAttackDelay + 1.0f;

			CTriggerManager			pTriggerManager				= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
			CTriggerDamageAreaCircle pTriggerDamageArea			= new CTriggerDamageAreaCircle(Time.time + m_sSkillLevel.fAttackDelay, 0.0f, m_pUnit.iIndex, m_v3Position, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f, false);

			pTriggerManager.CreateTrigger(pTriggerDamageArea);
		}

		CAnimatorController.e_State					eNextState					= m_pUnit.GetAnimState();
		// Both conditions are needed: the animation may end before the delayed hit lands. Also,
		// m_fDestroyTime is 0 until the attack pass, so the skill cannot end before firing.
		if(eNextState != m_eState && m_fDestroyTime != 0.0f && m_fDestroyTime < Time.time)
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

	//-------------------------------------------------------------
	void Attack()
	{
		m_v3Position												= m_pUnit.pMove.vPosition;

		CUIManager				pUIManager						= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

		// The warning effect is given fAttackDelay, the same delay after which the damage circle
		// at this position is due.
		pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, m_pUnit.pMove.vPosition, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackDelay, false, true);
	}
}
