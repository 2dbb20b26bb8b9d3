using UnityEngine;

/// <summary>
/// Switches one collision part of the unit on or off when the trigger starts.
/// </summary>
public class CTriggerEnableCollision : CTrigger
{
	CCollisionProcess.e_CollisionPart	m_ePart;
	bool								m_bValue;
	int									m_iSwitchCondition;

	public CTriggerEnableCollision(float fStartTime, float fDurationTime, int iIndex, CCollisionProcess.e_CollisionPart ePart, bool bValue, int iSwitchCondition) : base(fStartTime, fDurationTime, iIndex)
	{
		m_ePart = ePart;
		m_bValue = bValue;
		m_iSwitchCondition = iSwitchCondition;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		// Unlike most triggers, dead units are not skipped here.
		if (pUnit == null)
			return;

		// The change stays after the trigger ends, because OnDestroy does not switch it back.
		pUnit.EnableCollision(m_ePart, m_bValue, m_iSwitchCondition);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
