/*
 * Sets the indexed unit's pMove.bArrival to the flag given at construction when Update runs, and
 * does nothing if GetUnit finds no unit.
 */
using UnityEngine;

public class CTriggerArrival : CTrigger
{
	private bool m_bArrival;

	//--------------------------------------------------------------------------------------------------------
	public CTriggerArrival (float fStartTime, float fDurationTime, int iIndex, bool bArrival) : base( fStartTime, fDurationTime, iIndex )
	{
		m_bArrival = bArrival;
	}
	//--------------------------------------------------------------------------------------------------------
	override public void Start ()
	{
		
	}
	//--------------------------------------------------------------------------------------------------------	
	override public void OnDestroy ()
	{
		
	}
	//--------------------------------------------------------------------------------------------------------
	override public void Update ()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager (CManager.EManagerID.MI_UNIT_MANAGER);
		
		CUnit pUnit = pUnitManager.GetUnit (iIndex);
		if (pUnit == null)
		{
			return;
		}

		// Only the flag is written; position, end time and current movement are left as they are.
		pUnit.pMove.bArrival = m_bArrival;
	}
}
