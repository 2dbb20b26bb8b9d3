/*
 * Works like the non-queued delay trigger, but what it hands to the trigger manager is a
 * CTriggerAnimationPlayQueued, timed from the unit's pMove.fEndTime as read when Update runs.
 */
using UnityEngine;

public class CTriggerDelayEndTimeAnimationPlayQueued : CTrigger
{
	private float m_fDelay;
	private string m_strAniName = string.Empty;
	
	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayEndTimeAnimationPlayQueued (float fStartTime, float fDurationTime, int iIndex, string strAniName) : base( fStartTime, fDurationTime, iIndex )
	{
		m_strAniName = strAniName;
	}
	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayEndTimeAnimationPlayQueued (float fStartTime, float fDurationTime, int iIndex, string strAniName, float fDelay) : base( fStartTime, fDurationTime, iIndex )
	{
		m_strAniName = strAniName;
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
		// A unit whose movement ends at 12.0 with m_fDelay 0.25 gets the queued trigger at 12.25,
		// or at 12.0 without a delay argument. Each Update that finds the unit creates one new
		// trigger, so how often this trigger runs decides how many are queued.
		CTriggerAnimationPlayQueued createTrigger = new CTriggerAnimationPlayQueued(pUnit.pMove.fEndTime + m_fDelay, 0.0f, pUnit.iIndex, m_strAniName);
		pTriggerManager.CreateTrigger(createTrigger);
	}
}
