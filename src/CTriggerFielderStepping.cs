using UnityEngine;

/// <summary>
/// Moves a fielder at one steady speed from start to end, with no acceleration or deceleration.
/// </summary>
public class CTriggerFielderStepping : CTrigger
{
	float		m_fSpeed;

	Vector3		m_vStartLocation = Vector3.zero;
	Vector3		m_vFinalLocation = Vector3.zero;

	public CTriggerFielderStepping(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition) : base(fStartTime, fDurationTime, iIndex)
	{
		m_vStartLocation = v3StartPosition;
		m_vFinalLocation = v3EndPosition;

		float fDistance = CDefine.GetDistance2D(m_vStartLocation, m_vFinalLocation);

		//스태핑의 경우에는 가감속을 하지 않는다.
		m_fSpeed = fDistance / (fEndTime - fStartTime);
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
			//이동 방향 벡터
			Vector3 v3DirVector = m_vFinalLocation - m_vStartLocation;
			v3DirVector.Normalize();

			// Position is linear in the time elapsed since fStartTime, e.g. distance 2 over 1 s
			// puts the unit halfway at 0.5 s.
			pUnit.pMove.vPosition = m_vStartLocation + ((v3DirVector * m_fSpeed) * (Time.time - fStartTime));
			// Facing is computed from the end position and the origin, not from the direction of
			// the step.
			pUnit.pMove.vRotation = CDefine.GetRotation2D(m_vFinalLocation, Vector3.zero);

			if (pUnit.pPlayerInfo != null && pUnit.pAnimatorController != null)
			{
				pUnit.pAnimatorController.SetMoveSpeed(m_fSpeed);
			}
		}
	}

}
