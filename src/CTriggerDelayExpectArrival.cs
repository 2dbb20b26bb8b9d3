/*
 * Schedules a CTriggerArrival for the unit at its movement end time plus an optional delay, so
 * bArrival is set to the stored flag only once that time comes, not when this trigger runs.
 */
using UnityEngine;

public class CTriggerDelayExpectArrival : CTrigger
{
	private bool m_bArrival;
	private float m_fDelay;

	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayExpectArrival (float fStartTime, float fDurationTime, int iIndex, bool bArrival) : base( fStartTime, fDurationTime, iIndex )
	{
		m_bArrival = bArrival;
	}
	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayExpectArrival (float fStartTime, float fDurationTime, int iIndex, bool bArrival, float fDelay) : base( fStartTime, fDurationTime, iIndex )
	{
		m_bArrival = bArrival;
		m_fDelay = fDelay;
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

		CTriggerManager	pTriggerManager	= (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
		// The flag is passed through unchanged. With fEndTime 4.0 and m_fDelay 0.5, the unit's
		// bArrival becomes m_bArrival when the new trigger runs at 4.5.
		CTriggerArrival createTrigger = new CTriggerArrival(pUnit.pMove.fEndTime + m_fDelay, 0.0f, pUnit.iIndex, m_bArrival);
		pTriggerManager.CreateTrigger(createTrigger);
	}
}
