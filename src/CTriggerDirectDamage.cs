using UnityEngine;

/// <summary>
/// One hit of a fixed damage from one unit to another at the trigger's start (an extra, delayed
/// blow of a normal attack).
/// </summary>
public class CTriggerDirectDamage : CTrigger
{
	int		m_iTargetIndex;
	float	m_fDamage;
	Vector3	m_v3Point;

	public CTriggerDirectDamage(float fStartTime, float fDurationTime, int iIndex, int iTargetIndex, float fDamage, Vector3 v3Point) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iTargetIndex = iTargetIndex;
		m_fDamage = fDamage;
		m_v3Point = v3Point;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pAttack = pUnitManager.GetUnit(iIndex);
		CUnit pTarget = pUnitManager.GetUnit(m_iTargetIndex);
		if (pAttack == null || pTarget == null || pTarget.pUnitInfo.bDied)
			return;

		// Not a first attack, so the extra blow does not chain into further extra blows.
		pUnitManager.DamageProcess(pAttack, pTarget, m_v3Point, m_fDamage, false);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
