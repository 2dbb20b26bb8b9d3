using UnityEngine;

/// <summary>
/// Skill damage from one unit to another: at start and then every fInterval seconds while the
/// trigger lasts, so a span of n intervals gives n hits.
/// </summary>
public class CTriggerSkillDamage : CTrigger
{
	int		m_iTargetIndex;
	int		m_iSkillIndex;
	float	m_fInterval;
	float	m_fNextTime		= 0f;
	bool	m_bHit			= false;

	public CTriggerSkillDamage(float fStartTime, float fDurationTime, int iIndex, int iTargetIndex, int iSkillIndex, float fInterval) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iTargetIndex = iTargetIndex;
		m_iSkillIndex = iSkillIndex;
		m_fInterval = fInterval;
	}

	public override void Start()
	{
		m_fNextTime = Time.time;
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		if (Time.time < m_fNextTime)
			return;
		// After the first hit, hits stop at the end time.
		if (m_bHit && fEndTime <= Time.time)
			return;
		m_bHit = true;
		m_fNextTime = Time.time + m_fInterval;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pAttack = pUnitManager.GetUnit(iIndex);
		CUnit pTarget = pUnitManager.GetUnit(m_iTargetIndex);
		if (pAttack == null || pTarget == null || pTarget.pUnitInfo.bDied)
			return;

		int iMissileIndex = 0;
		if (pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.pCharacter != null && m_iSkillIndex != 0)
			iMissileIndex = pAttack.pCharacter.GetSkillLevel(m_iSkillIndex).iMissileIndex;

		pUnitManager.DamageProcess(pAttack, pTarget, pTarget.GetHitPos(), 0f, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, iMissileIndex, m_iSkillIndex, 1f, CSingleton<CInput>.Instance.eAutoFire);
	}
}
