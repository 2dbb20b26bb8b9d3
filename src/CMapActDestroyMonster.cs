using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 몬스터 제거: 대상 카드의 살아 있는 몬스터를 1초 동안 흐려지게 하며 죽음 상태로 두고 없앤다.
/// 처치로 세지 않는다.
/// </summary>
public class CMapActDestroyMonster : CMapAction
{
	private List<int> m_lstMonsterIndex;

	public CMapActDestroyMonster(List<int> lstMonsterIndex)
	{
		m_eAction = e_Action.destroyMonster;
		m_lstMonsterIndex = lstMonsterIndex;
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
		CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		List<CUnit> lstUnit = new List<CUnit>();
		for (int i = 0; i < m_lstMonsterIndex.Count; i++)
		{
			// GetCardUnit appends, so lstUnit collects the units of every listed card.
			pUnitManager.GetCardUnit(m_lstMonsterIndex[i], ref lstUnit, true);
		}

		for (int i = 0; i < lstUnit.Count; i++)
		{
			// Fades over 1 second, enters the die state at 0.5 seconds, and is removed at 1
			// second. These are timed on Time.time, not on the game time used for the delay.
			pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 1.0f, lstUnit[i].sVisualIndex, "_Color"));
			pTriggerManager.CreateTrigger(new CTriggerUnitStateDie(Time.time + 0.5f, 0, lstUnit[i].iIndex));
			pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0, lstUnit[i].iIndex));
		}

		// Complete as soon as the triggers exist. The units remain until the triggers fire.
		m_bComplete = true;
	}
}
