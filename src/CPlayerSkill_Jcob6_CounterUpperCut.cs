using UnityEngine;

//==================================================
// CPlayerSkill_Jcob6_CounterUpperCut: 반격 자세. 자세 중에 맞으면 (피해는 막히고) Attack() 으로
// 때린 쪽에 어퍼컷을 날린다. fAttackDelay 동안 btAttackCount 번까지 반격한다.
//==================================================
public class CPlayerSkill_Jcob6_CounterUpperCut : CPlayerSkill
{
	private CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill6;
	private CAnimatorController.e_State m_eCounterState = CAnimatorController.e_State.S_Second6;
	private bool m_bMotion = false;
	private bool m_bCounter = false;
	private int m_iCounterCount = 0;
	private float m_fEndTime = 0f;

	public CPlayerSkill_Jcob6_CounterUpperCut() {}

	public override void Start()
	{
		m_bMotion = false;
		m_bCounter = false;
		m_iCounterCount = 0;
		m_fEndTime = Time.time + (0f < m_sSkillLevel.fAttackDelay ? m_sSkillLevel.fAttackDelay : 2f);
	}

	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bRoll == true)
		{
			OnDestroy();
			return;
		}

		CAnimatorController.e_State eState = m_pUnit.GetAnimState();
		CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
		if (m_bCounter)
		{
			// After the uppercut the stance resumes while counters and time remain.
			if (eState == m_eCounterState || eNextState == m_eCounterState)
				return;

			m_bCounter = false;
			m_bMotion = false;
			if (Mathf.Max(1, (int)m_sSkillLevel.btAttackCount) <= m_iCounterCount)
			{
				OnDestroy();
				return;
			}
		}

		if (m_fEndTime < Time.time)
		{
			OnDestroy();
			return;
		}

		if (m_bMotion == false)
		{
			if (eState == m_eState || eNextState == m_eState)
				m_bMotion = true;
			else
				m_pUnit.SetAnimState((int)m_eState, false);
		}
	}

	/// <summary>
	/// Called by the damage process when the stance takes a hit: turns to the attacker and throws
	/// the uppercut, which lands fMotionDelay later as a cone of the skill's damage.
	/// </summary>
	public void Attack()
	{
		if (m_bCounter || Mathf.Max(1, (int)m_sSkillLevel.btAttackCount) <= m_iCounterCount)
			return;

		m_bCounter = true;
		m_iCounterCount++;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pAttack = pUnitManager.GetUnit(m_pUnit.pUnitInfo.iAttackedUnitIndex);
		int iTargetIndex = 0;
		if (pAttack != null)
		{
			iTargetIndex = pAttack.iIndex;
			m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, pAttack.pMove.vPosition);
		}
		m_pUnit.SetAnimState((int)m_eCounterState, false);

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerDamageAreaAngle(Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed, 0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackAngle, iTargetIndex, 1f, true, m_sSkillLevel.fAttackAddDamage, 0.5f));
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
	}
}
