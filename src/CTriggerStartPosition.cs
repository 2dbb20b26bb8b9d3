using UnityEngine;

/// <summary>
/// Overwrites the start position held by the unit's move. Nothing happens when no unit exists for
/// iIndex.
/// </summary>
public class CTriggerStartPosition : CTrigger
{
	Vector3 m_v3StartPosition = Vector3.zero;

	public CTriggerStartPosition(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition) : base(fStartTime, fDurationTime, iIndex) 
	{ 
		m_v3StartPosition = v3StartPosition;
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
			pUnit.pMove.v3StartPosition = m_v3StartPosition;
		}
	}
}
