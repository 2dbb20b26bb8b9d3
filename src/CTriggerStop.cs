/*
 * Stops the indexed unit's movement through pMove.Stop when Update runs, and does nothing if no
 * unit is found.
 */
using UnityEngine;

public class CTriggerStop : CTrigger
{
	//--------------------------------------------------------------------------------------------------------
	public	CTriggerStop( float fStartTime, float fDurationTime, int iIndex) :base( fStartTime, fDurationTime, iIndex )
	{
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
		
		// What stopping resets is left to pMove.Stop; this trigger adds no delay or condition.
		pUnit.pMove.Stop();

	}
}
