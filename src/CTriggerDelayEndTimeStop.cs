/*
 * Schedules a CTriggerStop for the unit at the moment its movement is due to end, optionally
 * pushed later by a delay. The end time is read when Update runs.
 */
using UnityEngine;

public class CTriggerDelayEndTimeStop : CTrigger
{
	private float m_fDelay;

	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayEndTimeStop (float fStartTime, float fDurationTime, int iIndex) : base( fStartTime, fDurationTime, iIndex )
	{
	}
	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayEndTimeStop (float fStartTime, float fDurationTime, int iIndex, float fDelay) : base( fStartTime, fDurationTime, iIndex )
	{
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
		// With fEndTime 6.0 and m_fDelay 1.0 the stop fires at 7.0. The created trigger targets
		// pUnit.iIndex, the unit's own index, and has zero duration.
		CTriggerStop createTrigger = new CTriggerStop(pUnit.pMove.fEndTime + m_fDelay, 0.0f, pUnit.iIndex);
		pTriggerManager.CreateTrigger(createTrigger);
	}
}
