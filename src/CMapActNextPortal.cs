using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 다음 지역 포탈: 플레이어 유닛들을 위치(리젠 포인트)로 순간 이동시킨다.
/// </summary>
public class CMapActNextPortal : CMapAction
{
	private List<string> m_lstPos;

	public CMapActNextPortal(List<string> lstPos)
	{
		m_eAction = e_Action.nextPortal;
		m_lstPos = lstPos;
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
		// Marked complete before the checks below, so an empty position list or an unknown regen
		// point still ends the action instead of retrying every frame.
		m_bComplete = true;

		if (m_lstPos.Count == 0) { return; }

		CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		// Only the first listed position is used; the others are ignored.
		stMapRegen sMapRegen = pMapManager.GetMapRegen(m_lstPos[0]);
		if (string.IsNullOrEmpty(sMapRegen.strIndex)) { return; }

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUIManager pUIManager = (CUIManager)pGameMain.Manager(CManager.EManagerID.MI_UI_MANAGER);
		for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
		{
			CUnit pUnit = pUnitManager.lstUnit[i];
			// Only living player units are moved; monsters and dead units stay where they are.
			if (pUnit == null || pUnit.eUnitType != CUnit.e_UnitType.user || pUnit.pUnitInfo.bDied) { continue; }

			pUIManager.AddDamageFX("Prefabs/FX/FX_teleport2", pUnit.pMove.vPosition, 0, 2.0f, false, false);
			pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.1f, pUnit.iIndex, sMapRegen.v3Position, sMapRegen.v3Position, true));
		}
	}
}
