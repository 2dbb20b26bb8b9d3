/*
 * Recomputes when the indexed unit will reach its current target at the given speed, and marks it
 * as not arrived.
 */
using UnityEngine;

public class CTriggerEndTime : CTrigger
{
	private float m_fSpeed;
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerEndTime( float fStartTime, float fDurationTime, int iIndex, float fSpeed) : base( fStartTime, fDurationTime, iIndex )
	{
		m_fSpeed = fSpeed;
	}
	//--------------------------------------------------------------------------------------------------------
	override public void Start()
	{
		
	}
	//--------------------------------------------------------------------------------------------------------
	override public void OnDestroy()
	{
		
	}
	//--------------------------------------------------------------------------------------------------------
	override public void Update()
	{
		CUnitManager	pUnitManager	= (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		
		CUnit	pUnit	= pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
		{
			return;
		}

		// The end time comes from CalcMoveEndTime on the current position, target position and
		// m_fSpeed. The cleared bArrival means the arrival test in CTriggerTargetRotation mode 0
		// no longer passes on that flag alone.
		pUnit.pMove.fEndTime = pUnitManager.CalcMoveEndTime( pUnit.pMove.vPosition, pUnit.pMove.v3TargetPosition, m_fSpeed );
		pUnit.pMove.bArrival = false;
	}
}
