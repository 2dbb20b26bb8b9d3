using UnityEngine;

/// <summary>
/// Chaos on a monster: for fTime seconds it wanders to random spots near where it was hit instead
/// of following its AI; afterwards it stops where it is.
/// </summary>
public class CTriggerHitOptionChaos : CTrigger
{
	float	m_fTime;
	float	m_fNextTime		= 0f;
	Vector3	m_v3Center;

	public CTriggerHitOptionChaos(float fStartTime, float fDurationTime, int iIndex, float fTime) : base(fStartTime, fDurationTime, iIndex)
	{
		m_fTime = fTime;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		m_v3Center = pUnit.pMove.vPosition;
	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pUnitInfo.bDied || pUnit.eUnitType == CUnit.e_UnitType.user)
			return;

		pUnit.SetDestination(pUnit.pMove.vPosition);
		pUnit.Idle(true);
	}

	public override void Update()
	{
		if (Time.time < m_fNextTime || fStartTime + m_fTime < Time.time)
			return;
		m_fNextTime = Time.time + 0.5f;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pUnitInfo.bDied || pUnit.eUnitType == CUnit.e_UnitType.user)
			return;

		Vector3 v3Target = m_v3Center;
		v3Target.x += Random.Range(-3f, 3f);
		v3Target.z += Random.Range(-3f, 3f);
		pUnit.SetDestination(v3Target);
		pUnit.Walk(true);
	}
}
