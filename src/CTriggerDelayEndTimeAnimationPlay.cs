/*
 * Defers an animation until a unit's movement ends. When Update runs, it reads the unit's
 * pMove.fEndTime and registers a new zero-duration CTriggerAnimationPlay through the trigger
 * manager, timed at that end time plus an optional delay.
 */
using UnityEngine;

public class CTriggerDelayEndTimeAnimationPlay : CTrigger
{
	private float m_fDelay;
	private string m_strAniName = string.Empty;

	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayEndTimeAnimationPlay (float fStartTime, float fDurationTime, int iIndex, string strAniName) : base( fStartTime, fDurationTime, iIndex )
	{
		m_strAniName = strAniName;
	}
	//--------------------------------------------------------------------------------------------------------
	public CTriggerDelayEndTimeAnimationPlay (float fStartTime, float fDurationTime, int iIndex, string strAniName, float fDelay) : base( fStartTime, fDurationTime, iIndex )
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
		// The end time is read now, so a later change to it does not move this animation. With
		// fEndTime 8.0 and m_fDelay 0.5 the new trigger starts at 8.5, and the four-argument
		// constructor leaves the delay at 0. A sum of exactly 0 would be taken by the base
		// constructor as the current time.
		CTriggerAnimationPlay createTrigger = new CTriggerAnimationPlay(pUnit.pMove.fEndTime + m_fDelay, 0.0f, pUnit.iIndex, m_strAniName);
		pTriggerManager.CreateTrigger(createTrigger);
	}
}
