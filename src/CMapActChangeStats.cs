using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 몬스터 능력치 변경: 대상 몬스터의 스탯들을 카드 값의 수치 배로 바꾼다. 발동 뒤에 생기는 대상
/// 몬스터도 생성 때 같은 변경을 받는다 (CMapManager.ActiveChangeStats).
/// </summary>
public class CMapActChangeStats : CMapAction
{
	private List<int> m_lstMonsterIndex;
	private List<stMonsterSkill.e_Stats> m_lstStats;
	private float m_fData;

	public CMapActChangeStats(List<int> lstMonsterIndex, List<stMonsterSkill.e_Stats> lstStats, float fData)
	{
		m_eAction = e_Action.changeStats;
		m_lstMonsterIndex = lstMonsterIndex;
		m_lstStats = lstStats;
		m_fData = fData;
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

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
		{
			Action(pUnitManager.lstUnit[i]);
		}

		m_bComplete = true;
	}

	/// <summary>
	/// Applies the change to one unit when it is a live target monster; an empty target list means
	/// every monster.
	/// </summary>
	public void Action(CUnit pUnit)
	{
		if (pUnit == null || pUnit.eUnitType == CUnit.e_UnitType.user || pUnit.pUnitInfo.bDied) { return; }
		if (m_lstMonsterIndex.Count != 0 && !m_lstMonsterIndex.Contains(pUnit.sCardInfo.iIndex)) { return; }

		for (int i = 0; i < m_lstStats.Count; i++)
		{
			pUnit.ChangeStatsMonster(m_lstStats[i], m_fData);
		}
	}
}
