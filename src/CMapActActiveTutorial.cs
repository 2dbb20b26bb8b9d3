using UnityEngine;

/// <summary>
/// 튜토리얼 시작: 진행 중인 다른 튜토리얼이 없을 때까지 기다렸다가 대상 튜토리얼을 연다.
/// </summary>
public class CMapActActiveTutorial : CMapAction
{
	private int m_iTutorial;

	public CMapActActiveTutorial(int iTutorial)
	{
		m_eAction = e_Action.activeTutorial;
		m_iTutorial = iTutorial;
	}

	public override void Clear()
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
	}

	public override void Action(CGameMain pGameMain)
	{
		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }
		if (!m_bProcess)
		{
			m_bProcess = true;
			m_bKeepAction = true;
		}

		// A tutorial unknown or already done is not shown.
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		if (pTutorialControl.GetTutorial(m_iTutorial).iIndex == 0 || pTutorialControl.CheckDoneTutorial(m_iTutorial) || pTutorialControl.ActiveTutorialEvent(m_iTutorial))
			m_bComplete = true;
	}
}
