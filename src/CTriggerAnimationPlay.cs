using UnityEngine;

public class CTriggerAnimationPlay : CTrigger
{
	string				m_strAniName = string.Empty;

	public CTriggerAnimationPlay(float fStartTime,float fDurationTime,int iIndex,string strAniName) : base(fStartTime,fDurationTime,iIndex)
	{
		m_strAniName = strAniName;
	}

	/// <summary>
	/// Uses the short overload of the base constructor, so the trigger addresses a visual directly
	/// instead of a unit.
	/// </summary>
	public CTriggerAnimationPlay(float fStartTime, float fDurationTime, short sVisualIndex, string strAniName) : base(fStartTime, fDurationTime, sVisualIndex)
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

		// A nonzero visual index takes priority; zero means the animation plays on the unit found
		// by iIndex.
		if(0 != sVisualIndex)
		{
			pVisualManager.AnimationPlay(sVisualIndex, m_strAniName);
		}
		else
		{
			CUnit pUnit = pUnitManager.GetUnit(iIndex);
			if (null != pUnit)
			{
				pVisualManager.AnimationPlay(pUnit.sVisualIndex, m_strAniName);
				// Records where the unit stood when the animation started; only the unit path does
				// this.
				pUnit.pMove.v3PreAnimationPosition = pUnit.pMove.vPosition;
			}
		}
	}
}
