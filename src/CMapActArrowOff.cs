using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 길 안내 화살표 끄기: 대상은 끌 화살표 켜기 액션의 번호다.
/// </summary>
public class CMapActArrowOff : CMapAction
{
	private List<int> m_lstActionIndex;

	public CMapActArrowOff(List<int> lstActionIndex)
	{
		m_eAction = e_Action.arrowOff;
		m_lstActionIndex = lstActionIndex;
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
		for (int i = 0; i < m_lstActionIndex.Count; i++)
		{
			// Indexes that are not arrow-on actions are skipped by the cast.
			CMapActArrowOn pMapActArrowOn = pMapManager.GetMapAction(m_lstActionIndex[i]) as CMapActArrowOn;
			if (pMapActArrowOn != null) { pMapActArrowOn.Off(pGameMain); }
		}
	}
}
