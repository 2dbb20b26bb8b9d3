using UnityEngine;

/// <summary>
/// 아무 조건 없이 패배함: 1초 뒤 결과로 넘어간다.
/// </summary>
public class CMapActLose : CMapAction
{
	public CMapActLose()
	{
		m_eAction = e_Action.lose;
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
		if (m_bProcess) { return; }
		m_bProcess = true;

		// A win already decided stands.
		if (CSingleton<CClient>.Instance.pGameMode.bWin) { return; }

		CSingleton<CClient>.Instance.pGameMode.bLose = true;

		CSingleton<CState>.Instance.ChangeEventStateDelay(CState.E_EVENT_STATES.ESTATE_RESULT, 1.0f);
		m_bComplete = true;
	}
}
