/*
 * Stops a wave once a delay has passed. On the first call past the delay, it runs each listed
 * action whose kind is waveStop a single time. On that call and every later one, it tells the map
 * manager to stop its own wave.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapActWaveStop : CMapAction
{
	private int m_iWaveIndex = -1;
	public List<int>	m_lstWaveIndex = new List<int>();

	public CMapActWaveStop(int iWaveIndex)
	{
		m_eAction = e_Action.waveStop;
		m_iWaveIndex = iWaveIndex;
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
		CMapManager	pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);

		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		// The delay counts from the first call. For example, started at 10.0 with a 2.0 delay,
		// each call returns early until game time 12.0.
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }
		if (!m_bProcess)
		{
			m_bProcess = true;

			for (int i = 0; i < m_lstWaveIndex.Count; i++)
			{
				CMapAction pMapAction = pMapManager.GetMapAction(m_lstWaveIndex[i]);
				if (pMapAction.eAction == CMapAction.e_Action.waveStop)
				{
					pMapAction.Action(pGameMain);
				}
			}
		}

		pMapManager.WaveStop(m_iWaveIndex);
	}
}
