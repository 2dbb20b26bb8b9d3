/*
 * Schedules an instant rotation for a unit, timed from when its current move ends. When updated
 * and the unit exists, it queues a CTriggerImmediateRotation carrying the stored rotation and
 * animation name.
 */
using UnityEngine;

public class CTriggerDelayEndTimeImmediateRotation : CTrigger
{
	float		m_fDelay;
	Vector3		m_v3Rotation = Vector3.zero;
	string		m_strAniName = string.Empty;

	/// <summary>
	/// Without a delay argument m_fDelay keeps its default of 0, so the rotation starts exactly at
	/// the move's end time.
	/// </summary>
	public CTriggerDelayEndTimeImmediateRotation(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation, string strAniName) : base(fStartTime, fDurationTime, iIndex)
	{ 
		m_v3Rotation = v3Rotation;
		m_strAniName = strAniName;
	}

	public CTriggerDelayEndTimeImmediateRotation(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation, string strAniName, float fDelay) : base(fStartTime, fDurationTime, iIndex)
	{ 
		m_v3Rotation = v3Rotation;
		m_strAniName = strAniName;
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
		if(null!= pUnit)
		{
			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
			// Example: fEndTime 4 and delay 0.5 start the rotation at 4.5, with 0 passed as the
			// second time argument.
			pTriggerManager.CreateTrigger(new CTriggerImmediateRotation(pUnit.pMove.fEndTime+m_fDelay,0.0f,pUnit.iIndex,m_v3Rotation,m_strAniName));
		}
	}
}
