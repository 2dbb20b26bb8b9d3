using UnityEngine;

/// <summary>
/// Keeps the unit from acting (bMotionStop) for the trigger's span. Unless bKeepMotion is set, the
/// unit goes back to idle when it is released (the end of a stun pose).
/// </summary>
public class CTriggerMotionStop : CTrigger
{
	bool	m_bKeepMotion;

	public CTriggerMotionStop(float fStartTime, float fDurationTime, int iIndex, bool bKeepMotion) : base(fStartTime, fDurationTime, iIndex)
	{
		m_bKeepMotion = bKeepMotion;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		pUnit.pUnitInfo.bMotionStop = true;
		pUnit.SetNavStopPosition(pUnit.pMove.vPosition);
	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pUnitInfo.bDied)
			return;

		// This trigger is already out of the list here, so another stop still running keeps the unit.
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		if (pTriggerManager.IsExistTrigger(iIndex, typeof(CTriggerMotionStop)))
			return;

		pUnit.pUnitInfo.bMotionStop = false;

		if (m_bKeepMotion)
			return;

		if (pUnit.eUnitType == CUnit.e_UnitType.user)
			pUnit.SetAnimState((int)CAnimatorController.e_State.Idle);
		else
			pUnit.Idle(true);
	}

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		pUnit.pUnitInfo.bMotionStop = true;
	}
}
