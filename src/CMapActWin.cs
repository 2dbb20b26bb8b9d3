using UnityEngine;

/// <summary>
/// 아무 조건 없이 승리함: 남은 생성 예약을 지우고 1초 뒤 결과로 넘어간다.
/// </summary>
public class CMapActWin : CMapAction
{
	public CMapActWin()
	{
		m_eAction = e_Action.win;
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

		// A loss already decided is not turned into a win.
		if (CSingleton<CClient>.Instance.pGameMode.bLose) { return; }

		CSingleton<CClient>.Instance.pGameMode.bWin = true;

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		pUnitManager.ClearReserveCreateMonster();

		CSingleton<CState>.Instance.ChangeEventStateDelay(CState.E_EVENT_STATES.ESTATE_RESULT, 1.0f);
		m_bComplete = true;
	}
}
