using UnityEngine;

/// <summary>
/// Pushes back the end time of the unit's current move by the delay.
/// </summary>
public class CTriggerDelayEndTimeAddTime : CTrigger
{
	float		m_fDelay;

	public CTriggerDelayEndTimeAddTime(float fStartTime, float fDurationTime, int iIndex, float fDelay) : base(fStartTime, fDurationTime, iIndex) 
	{ 
		m_fDelay = fDelay;
	}

	/// <summary>
	/// 매 프레임 갱신에서 시작시에 1번 호출
	/// </summary>
	public override void Start()
	{
	}

	/// <summary>
	/// 트리거 파괴시 한번 호출
	/// </summary>
	public override void OnDestroy()
	{
	}

	/// <summary>
	/// 매 프레임 갱신되며 OnUpdate는 다른 함수들보다 먼저 실행되어진다.
	/// </summary>
	public override void Update()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (null != pUnit)
		{
			// Each Update call adds the delay again; a negative delay brings the end time forward.
			pUnit.pMove.fEndTime += m_fDelay;
		}
	}
}
