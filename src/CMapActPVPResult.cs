using UnityEngine;

/// <summary>
/// PVP 시간 종료 판정: 남은 체력 비율의 합이 상대보다 많으면(같아도) 승리, 적으면 패배.
/// </summary>
public class CMapActPVPResult : CMapAction
{
	public CMapActPVPResult()
	{
		m_eAction = e_Action.pvpResult;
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

		CGameMode pGameMode = CSingleton<CClient>.Instance.pGameMode;
		// A result already decided elsewhere is kept; this step only settles a timeout.
		if (pGameMode.bWin || pGameMode.bLose) { return; }

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		long lMySeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
		float fMyHP = 0.0f;
		float fEnemyHP = 0.0f;
		for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
		{
			CUnit pUnit = pUnitManager.lstUnit[i];
			// Units with zero or negative max HP are skipped so the ratio below never divides by
			// zero.
			if (pUnit == null || pUnit.eUnitType != CUnit.e_UnitType.user || pUnit.pUnitInfo.bDied || pUnit.pUnitInfo.fMaxHP <= 0.0f)
				continue;

			// Each unit adds its HP fraction, not raw HP. Own units at 50/100 and 100/100 give
			// 1.5; one enemy at 80/100 gives 0.8, a win.
			if (pUnit.lUserSeq == lMySeq)
				fMyHP += pUnit.pUnitInfo.fHP / pUnit.pUnitInfo.fMaxHP;
			else
				fEnemyHP += pUnit.pUnitInfo.fHP / pUnit.pUnitInfo.fMaxHP;
		}

		if (fEnemyHP <= fMyHP)
			pGameMode.bWin = true;
		else
			pGameMode.bLose = true;

		CSingleton<CState>.Instance.ChangeEventStateDelay(CState.E_EVENT_STATES.ESTATE_RESULT, 1.0f);
		m_bComplete = true;
	}
}
