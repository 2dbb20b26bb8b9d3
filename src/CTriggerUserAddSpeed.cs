using UnityEngine;

/// <summary>
/// Scales a user unit's move speed by fRate for the trigger's span (only moving, not attacking),
/// through the move speed bonus the run motion reads.
/// </summary>
public class CTriggerUserAddSpeed : CTrigger
{
	float	m_fRate;

	public CTriggerUserAddSpeed(float fStartTime, float fDurationTime, int iIndex, float fRate) : base(fStartTime, fDurationTime, iIndex)
	{
		m_fRate = fRate;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		float fMoveSpeed = pUnit.pPlayerInfo.fMoveSpeed == 0f ? 1f : pUnit.pPlayerInfo.fMoveSpeed;
		pUnit.pPlayerInfo.fAddMoveSpeed = fMoveSpeed * m_fRate;
		pUnit.SetUserCurrentMotionSpeed();
	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		pUnit.pPlayerInfo.fAddMoveSpeed = 0f;
		pUnit.SetUserCurrentMotionSpeed();
	}

	public override void Update()
	{
	}
}
