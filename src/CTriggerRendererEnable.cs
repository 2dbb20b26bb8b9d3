using UnityEngine;

public class CTriggerRendererEnable : CTrigger
{
	bool			m_bRender = true;
	string			m_strBip = string.Empty;

	/// <summary>
	/// The default empty strBip toggles the whole visual; a name toggles only that named part of
	/// it.
	/// </summary>
	public CTriggerRendererEnable(float fStartTime, float fDurationTime, short sVisualIndex, bool bRender, string strBip = "") : base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_bRender = bRender;
		m_strBip = strBip;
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

		// Null and empty both take the whole-visual path.
		if (string.IsNullOrEmpty(m_strBip))
		{
			pVisualManager.RendererEnable(sVisualIndex, m_bRender);
		}
		else
		{
			pVisualManager.RendererEnable(sVisualIndex, m_strBip, m_bRender);
		}
	}
}
