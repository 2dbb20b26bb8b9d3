/*
 * Queues a follow-up CTriggerMove for a unit, timed from the end of the unit's current move. Each
 * constructor stores one way of describing the move: direction and speed, start and end positions,
 * or end position only. Update checks the stored fields to decide which CTriggerMove constructor
 * to call, passing the same timing and the fixed trailing arguments true, 0 and false.
 */
using UnityEngine;

public class CTriggerDelayEndTimeMove : CTrigger
{
	float		m_fDirection;
	float		m_fSpeed;
	float		m_fDelay;
	float		m_fLength;
	Vector3		m_v3StartPosition = Vector3.zero;
	Vector3		m_v3EndPosition = Vector3.zero;
	
	public CTriggerDelayEndTimeMove(float fStartTime, float fDurationTime, int iIndex, float fDirection, float fSpeed, float fDelay, float fLength) : base(fStartTime, fDurationTime, iIndex)
	{ 
		m_fDirection = fDirection;
		m_fSpeed = fSpeed;
		m_fDelay = fDelay;
		m_fLength = fLength;
	}

	public CTriggerDelayEndTimeMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition, float fDelay, float fLength) : base(fStartTime, fDurationTime, iIndex)
	{ 
		m_v3StartPosition = v3StartPosition;
		m_v3EndPosition = v3EndPosition;
		m_fDelay = fDelay;
		m_fLength = fLength;
	}

	public CTriggerDelayEndTimeMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3EndPosition, float fDelay, float fLength) : base(fStartTime, fDurationTime, iIndex)
	{ 
		m_v3EndPosition = v3EndPosition;
		m_fDelay = fDelay;
		m_fLength = fLength;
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
			
			// The branches are checked in this order: direction first, then start position, then
			// end position only. A field still at its default counts as unset, so a start position
			// given as exactly zero falls through to the end-only move.
			if (m_fDirection != 0.0f)
			{
				// The two times are fEndTime plus the delay, and that sum plus m_fLength; with
				// fEndTime 4, delay 0.5 and length 2 they are 4.5 and 6.5.
				pTriggerManager.CreateTrigger(new CTriggerMove(pUnit.pMove.fEndTime+m_fDelay,pUnit.pMove.fEndTime+m_fDelay+m_fLength,pUnit.iIndex,m_fDirection,m_fSpeed,true,0.0f,false));
			}
			else if (m_v3StartPosition != Vector3.zero)
			{
				pTriggerManager.CreateTrigger(new CTriggerMove(pUnit.pMove.fEndTime+m_fDelay,pUnit.pMove.fEndTime+m_fDelay+m_fLength,pUnit.iIndex,m_v3StartPosition,m_v3EndPosition,true,0.0f,false));
			}
			else
			{
				pTriggerManager.CreateTrigger(new CTriggerMove(pUnit.pMove.fEndTime+m_fDelay,pUnit.pMove.fEndTime+m_fDelay+m_fLength,pUnit.iIndex,m_v3EndPosition,true,0.0f,false));
			}
		}
	}
}
