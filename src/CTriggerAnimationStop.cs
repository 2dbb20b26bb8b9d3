using UnityEngine;

public class CTriggerAnimationStop : CTrigger
{
	string				m_strAniName = string.Empty;
	short				m_sVisualIndex = 0;

	/// <summary>
	/// sVisualIndex defaults to 0, which stops the animation on the unit found by iIndex. A nonzero
	/// value stops it on that visual directly.
	/// </summary>
	public CTriggerAnimationStop(float fStartTime, float fDurationTime, int iIndex, string strAniName, short sVisualIndex = 0)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_strAniName = strAniName;
		m_sVisualIndex = sVisualIndex;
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

		if (0 != m_sVisualIndex)
		{
			pVisualManager.AnimationStop(m_sVisualIndex, m_strAniName);
		}
		else
		{
			CUnit pUnit = pUnitManager.GetUnit(iIndex);
			if (null != pUnit)
			{
				pVisualManager.AnimationStop(pUnit.sVisualIndex, m_strAniName);
			}
		}
	}
}
