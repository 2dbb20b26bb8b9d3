using UnityEngine;

/// <summary>
/// Applies every hit option of the attacker's skill level (stun, slow, knockback...) to the target,
/// each with its own time and value.
/// </summary>
public class CTriggerSkillAfterProcess : CTrigger
{
	int				m_iTargetIndex;
	Vector3			m_v3Point;
	stSkillInfo		m_sSkillInfo;
	stSkillLevel	m_sSkillLevel;
	float			m_fSlowPercent;

	public CTriggerSkillAfterProcess(float fStartTime, float fDurationTime, int iIndex, int iTargetIndex, Vector3 v3Point, stSkillInfo sSkillInfo, stSkillLevel sSkillLevel, float SLOW_PERCENT = 0f) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iTargetIndex = iTargetIndex;
		m_v3Point = v3Point;
		m_sSkillInfo = sSkillInfo;
		m_sSkillLevel = sSkillLevel;
		m_fSlowPercent = SLOW_PERCENT;
	}

	public override void Start()
	{
		// Without a skill level or options there is nothing to apply.
		if (m_sSkillLevel == null || m_sSkillLevel.lstOption == null)
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pTarget = pUnitManager.GetUnit(m_iTargetIndex);
		if (pTarget == null || pTarget.pUnitInfo.bDied)
			return;

		for (int i = 0; i < m_sSkillLevel.lstOption.Count; ++i)
		{
			// The time and value lists may be shorter than the option list, and missing entries
			// count as 0.
			float fTime = (m_sSkillLevel.lstOptionTime != null && i < m_sSkillLevel.lstOptionTime.Count) ? m_sSkillLevel.lstOptionTime[i] : 0f;
			float fValue = (m_sSkillLevel.lstOptionValue != null && i < m_sSkillLevel.lstOptionValue.Count) ? m_sSkillLevel.lstOptionValue[i] : 0f;
			// The attacker is passed only by index and is not looked up, so options still apply
			// when the attacker is gone.
			pUnitManager.SkillHitAfterOption(pTarget, iIndex, m_sSkillLevel.lstOption[i], fTime, m_v3Point, fValue, m_sSkillInfo.iIndex, m_fSlowPercent);
		}
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
