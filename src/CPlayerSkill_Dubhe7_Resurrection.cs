/*
 * On its first Update, schedules a resurrection trigger for this unit that fires fAttackDelay
 * seconds later, carrying fAttackAddDamage as its value, then ends itself one second after that
 * moment. Start does no setup, and the hit callbacks only check for a target.
 */
using UnityEngine;

//=================================================================
public class CPlayerSkill_Dubhe7_Resurrection : CPlayerSkill
{
	private bool m_bMotion			= false;
	private float m_fEndTime		= 0.0f;

	//-------------------------------------------------------------
	public override void Start()
	{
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
			m_bMotion = true;
			
			CTriggerManager		pTriggerManager			= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

			CTriggerResurrectionPlayer pTriggerReturn	= new CTriggerResurrectionPlayer(Time.time + m_sSkillLevel.fAttackDelay, 0.0f, m_pUnit.iIndex, m_sSkillLevel.fAttackAddDamage);
			pTriggerManager.CreateTrigger(pTriggerReturn);
			// The extra second keeps the skill alive past the trigger's fire time. m_fEndTime
			// stays 0 until this first pass, and the end check below relies on that to avoid
			// ending early.
			m_fEndTime								= Time.time + m_sSkillLevel.fAttackDelay + 1.0f;
		}

		if(m_fEndTime != 0.0f && m_fEndTime < Time.time)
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
