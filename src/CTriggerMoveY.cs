using UnityEngine;

public class CTriggerMoveY : CTrigger
{
	Vector3		m_vStartLocation = Vector3.zero;
	Vector3		m_vFinalLocation = Vector3.zero;

	public CTriggerMoveY(float fStartTime,float fDurationTime,int iIndex,Vector3 v3EndPosition) : base(fStartTime,fDurationTime,iIndex)
	{
		m_vFinalLocation = v3EndPosition;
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
		if(null!= pUnit )
		{
			// The start location is taken from the unit on the first update. A zero vector counts
			// as unset, so a unit standing at the origin is read again on every update.
			if (m_vStartLocation.Equals(Vector3.zero))
				m_vStartLocation = pUnit.pMove.vPosition;

			// fTemp is the share of the duration already elapsed.
			CDefine.fTemp = CDefine.CalPercent(fEndTime - fStartTime, Time.time - fStartTime);
			CDefine.v3Temp = m_vStartLocation + ((m_vFinalLocation - m_vStartLocation) * CDefine.fTemp);
			// Only monster units have their transform moved.
			if (pUnit.eUnitType == CUnit.e_UnitType.monster)
			{
				pUnit.pVisual.pTransform.position = CDefine.v3Temp;
			}
		}
	}
}
