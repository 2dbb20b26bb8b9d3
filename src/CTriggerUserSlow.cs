using UnityEngine;

/// <summary>
/// Slows a user unit's whole animation to fSpeed for the trigger's span, then gives it back the
/// speed of its current motion.
/// </summary>
public class CTriggerUserSlow : CTrigger
{
	float	m_fSpeed;

	public CTriggerUserSlow(float fStartTime, float fDurationTime, int iIndex, float fSpeed) : base(fStartTime, fDurationTime, iIndex)
	{
		m_fSpeed = fSpeed;
	}

	public override void Start()
	{
		Update();
	}

	public override void OnDestroy()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		pUnit.SetUserCurrentMotionSpeed();
	}

	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		// Motions set their own speed, so the slow is written again every frame.
		pUnit.SetAnimSpeed(m_fSpeed);
	}
}
