using UnityEngine;

/// <summary>
/// Queues the animation after the one already playing on the unit's visual. Skipped when no unit
/// exists for iIndex.
/// </summary>
public class CTriggerAnimationPlayQueued : CTrigger
{
	string				m_strAniName = string.Empty;

	public CTriggerAnimationPlayQueued(float fStartTime, float fDurationTime, int iIndex, string strAniName)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_strAniName = strAniName;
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
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		if (null != pUnit)
		{
			pVisualManager.AnimationPlayQueued(pUnit.sVisualIndex, m_strAniName);
		}
	}
}
