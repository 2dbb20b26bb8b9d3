using UnityEngine;

/// <summary>
/// 몬스터 그룹 제거: 그 그룹의 살아 있는 몬스터를 1초 동안 흐려지게 하며 죽음 상태로 두고 없앤다.
/// 처치로 세지 않는다.
/// </summary>
public class CMapActDestroyGroup : CMapAction
{
	private string m_strGroup;

	public CMapActDestroyGroup(string strGroup)
	{
		m_eAction = e_Action.destroyGroup;
		m_strGroup = strGroup;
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
		for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
		{
			CUnit pUnit = pUnitManager.lstUnit[i];
			if (pUnit == null || pUnit.eUnitType == CUnit.e_UnitType.user || pUnit.pUnitInfo.bDied) { continue; }
			if (pUnit.pMonsterInfo.strGroup != m_strGroup) { continue; }

			// Same fade, die and remove steps as the monsters cleared at a round's end.
			pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 1.0f, pUnit.sVisualIndex, "_Color"));
			pTriggerManager.CreateTrigger(new CTriggerUnitStateDie(Time.time + 0.5f, 0, pUnit.iIndex));
			pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0, pUnit.iIndex));
		}

		m_bComplete = true;
	}
}
