using UnityEngine;

/// <summary>
/// Turns the particles of the visual at sVisualIndex on or off; true enables them.
/// </summary>
public class CTriggerParticleEnable : CTrigger
{
	bool			m_bRender = true;

	public CTriggerParticleEnable(float fStartTime, float fDurationTime, short sVisualIndex, bool bRender) : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_bRender = bRender;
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
		pVisualManager.SetParticleEnable(sVisualIndex, m_bRender);
	}
}
