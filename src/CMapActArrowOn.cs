using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 길 안내 화살표 켜기: 위치(리젠 포인트)마다 화살표를 놓고 플레이어 쪽에서 그 곳을 가리키게 둔다.
/// 화살표 끄기 액션이 이 액션 번호로 끈다.
/// </summary>
public class CMapActArrowOn : CMapAction
{
	private List<string> m_lstPos;
	private List<short> m_lstVisualIndex = new List<short>();

	public CMapActArrowOn(List<string> lstPos)
	{
		m_eAction = e_Action.arrowOn;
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
		// A time of 0 means not started. The first call stamps the start, the delay is waited out,
		// and the body runs once until Clear.
		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }
		if (m_bProcess) { return; }
		m_bProcess = true;
		m_bComplete = true;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)pGameMain.Manager(CManager.EManagerID.MI_START_INIT);
		CUnit pUserUnit = pUnitManager.GetUserUnit();
		for (int i = 0; i < m_lstPos.Count; i++)
		{
			stMapRegen sMapRegen = pMapManager.GetMapRegen(m_lstPos[i]);
			// An unknown regen name yields an empty index, and that point is skipped.
			if (string.IsNullOrEmpty(sMapRegen.strIndex)) { continue; }

			Quaternion qRotation = Quaternion.identity;
			// The arrow faces from the player toward the point on the flat plane. It stays
			// unrotated without a player or on the same spot.
			if (pUserUnit != null && pUserUnit.pMove.vPosition != sMapRegen.v3Position)
			{
				Vector3 v3Dir = sMapRegen.v3Position - pUserUnit.pMove.vPosition;
				v3Dir.y = 0.0f;
				if (v3Dir != Vector3.zero) { qRotation = Quaternion.LookRotation(v3Dir); }
			}

			CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_arrowshadow", false, sMapRegen.v3Position, qRotation);
			// The visual indexes are kept so Off can hide exactly these arrows.
			if (pVisual != null) { m_lstVisualIndex.Add(pVisual.sVisualIndex); }
		}
	}

	/// <summary>
	/// 화살표를 모두 치운다.
	/// </summary>
	public void Off(CGameMain pGameMain)
	{
		CVisualManager pVisualManager = (CVisualManager)pGameMain.Manager(CManager.EManagerID.MI_START_INIT);
		for (int i = 0; i < m_lstVisualIndex.Count; i++)
		{
			pVisualManager.SetUseVisual(m_lstVisualIndex[i], false);
		}
		// Emptied so a second Off does nothing.
		m_lstVisualIndex.Clear();
	}
}
