using UnityEngine;

/// <summary>
/// Passes the use flag for the visual at sVisualIndex to the visual manager.
/// </summary>
public class CTriggerSetUseVisual : CTrigger
{
	bool m_bUse = true;

	public CTriggerSetUseVisual(float fStartTime, float fDurationTime, short sVisualIndex, bool bUse) : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_bUse = bUse;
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
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		pVisualManager.SetUseVisual(sVisualIndex, m_bUse);
	}
}
