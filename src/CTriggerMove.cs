using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Moves a unit (or a visual) in a straight line from a start to an end point over the trigger's
/// span. A start equal to the end pins the unit in place (a stop move, see IsStop).
/// </summary>
public class CTriggerMove : CTrigger
{
	Vector3		m_v3StartPosition	= Vector3.zero;
	Vector3		m_v3EndPosition		= Vector3.zero;
	float		m_fDirection;
	float		m_fSpeed;
	bool		m_bDirection		= false;
	bool		m_bStartPosition	= false;
	bool		m_bNavMesh			= true;		// 도착 높이를 네비메쉬에 붙인다
	float		m_fHeight			= 0f;		// 중간에 뛰어오르는 높이
	bool		m_bLockRotation		= false;	// 이동 중 방향 고정
	Quaternion	m_qRotation			= Quaternion.identity;

	public CTriggerMove(float fStartTime, float fDurationTime, int iIndex, float fDirection, float fSpeed, bool bNavMesh = true, float fHeight = 0f, bool bLockRotation = false) : base(fStartTime, fDurationTime, iIndex)
	{
		m_fDirection = fDirection;
		m_fSpeed = fSpeed;
		m_bDirection = true;
		SetOption(bNavMesh, fHeight, bLockRotation);
	}

	public CTriggerMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition, bool bNavMesh = true, float fHeight = 0f, bool bLockRotation = false) : base(fStartTime, fDurationTime, iIndex)
	{
		m_v3StartPosition = v3StartPosition;
		m_v3EndPosition = v3EndPosition;
		m_bStartPosition = true;
		SetOption(bNavMesh, fHeight, bLockRotation);
	}

	public CTriggerMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3EndPosition, bool bNavMesh = true, float fHeight = 0f, bool bLockRotation = false) : base(fStartTime, fDurationTime, iIndex)
	{
		m_v3EndPosition = v3EndPosition;
		SetOption(bNavMesh, fHeight, bLockRotation);
	}

	public CTriggerMove(float fStartTime, float fDurationTime, short sVisualIndex, Vector3 v3EndPosition, bool bNavMesh = true) : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_v3EndPosition = v3EndPosition;
		m_bNavMesh = bNavMesh;
	}

	void SetOption(bool bNavMesh, float fHeight, bool bLockRotation)
	{
		m_bNavMesh = bNavMesh;
		m_fHeight = fHeight;
		m_bLockRotation = bLockRotation;
	}

	/// <summary>
	/// 시작 위치가 주어지지 않은 이동은 시작 순간의 위치에서 출발한다.
	/// </summary>
	public override void Start()
	{
		if (sVisualIndex != 0)
		{
			CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			CVisual pVisual = pVisualManager.GetVisual(sVisualIndex);
			if (pVisual != null)
				m_v3StartPosition = pVisual.pTransform.position;
			return;
		}

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null)
			return;

		if (!m_bStartPosition)
			m_v3StartPosition = pUnit.pMove.vPosition;

		// The direction form uses the same angle convention as the pull triggers: degrees, x goes
		// by -cos and z by sin.
		if (m_bDirection)
		{
			float fLength = m_fSpeed * (fEndTime - fStartTime);
			m_v3EndPosition = m_v3StartPosition;
			m_v3EndPosition.x -= fLength * Mathf.Cos(m_fDirection * Mathf.Deg2Rad);
			m_v3EndPosition.z += fLength * Mathf.Sin(m_fDirection * Mathf.Deg2Rad);
		}

		if (pUnit.pVisual != null)
			m_qRotation = pUnit.pVisual.pTransform.rotation;
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		float fRate = 1f;
		if (fStartTime < fEndTime)
			fRate = Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));

		Vector3 v3Position = m_v3StartPosition + (m_v3EndPosition - m_v3StartPosition) * fRate;
		if (m_bNavMesh && NavMesh.SamplePosition(v3Position, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas))
			v3Position.y = CDefine.pNavMeshHit.position.y;

		// The hop rises and falls as a parabola: full height at the middle, none at the ends.
		v3Position.y += m_fHeight * 4f * fRate * (1f - fRate);

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		if (sVisualIndex != 0)
		{
			pVisualManager.SetPosition(sVisualIndex, v3Position);
			return;
		}

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (pUnit == null || pUnit.pVisual == null)
			return;

		pUnit.pMove.vPosition = v3Position;
		pUnit.pVisual.pTransform.position = v3Position;
		pUnit.SetNavStopPosition(v3Position);
		// A monster's agent is held at the moved point so it does not walk it back.
		if (pUnit.eUnitType != CUnit.e_UnitType.user)
			pUnit.SetDestination(v3Position);

		if (m_bLockRotation)
		{
			pUnit.pVisual.pTransform.rotation = m_qRotation;
			pUnit.pMove.vRotation = m_qRotation.eulerAngles;
		}
	}

	/// <summary>
	/// A stop move holds the unit where it is: start and end are the same point.
	/// </summary>
	public bool IsStop()
	{
		return !m_bDirection && m_v3StartPosition == m_v3EndPosition;
	}

	public void UpdateStopPosition(Vector3 v3Position)
	{
		m_v3StartPosition = m_v3EndPosition = v3Position;
	}
}
