/*
 * On Start, switches the global CState event state to the stored one and registers the stored
 * delay through AddEventStateChangeTime.
 */
using UnityEngine;

public class CTriggerChangeEventState : CTrigger {

	private CState.E_EVENT_STATES m_EventStates;
	private float m_fDelay;

	public CTriggerChangeEventState(float fStartTime, float fDurationTime, CState.E_EVENT_STATES eventStates, float fDelay) 
		: base(fStartTime, fDurationTime)
	{
		m_EventStates = eventStates;
		m_fDelay = fDelay;
	}

	public override void Start()
	{
		// If the state already matches, nothing changes and no delay is registered.
		if (CSingleton<CState>.Instance.EventState == m_EventStates)
			return;

		CSingleton<CState>.Instance.ChangeEventState(m_EventStates);
		CSingleton<CState>.Instance.AddEventStateChangeTime (m_fDelay, true);
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{

	}
}
