using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 웨이브 발동: 웨이브 테이블(stWaveInfo)대로 첫 지연 뒤 btMonsterCount 마리씩, regen 지연마다
/// usWaveCount 번 몬스터를 예약 생성한다. 모든 웨이브가 나오고 그 몬스터가 모두 죽으면 완료된다.
/// </summary>
public class CMapActWaveInvoke : CMapAction
{
	private int m_iWaveIndex = -1;
	public List<int>	m_lstWaveIndex = new List<int>();
	public bool bSpawnMonster = false;
	public string strDivideRegenIndex = string.Empty;

	private int m_iWaveCount = 0;
	private int m_iReserveCount = 0;
	private float m_fNextWaveTime = 0.0f;
	private List<int> m_lstSaveUnit = new List<int>();

	public CMapActWaveInvoke(int iWaveIndex)
	{
		m_eAction = e_Action.waveInvoke;
		m_iWaveIndex = iWaveIndex;
	}

	public int iWaveIndex { get { return m_iWaveIndex; } }

	public override void Clear()
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
		m_iWaveCount = 0;
		m_iReserveCount = 0;
		m_fNextWaveTime = 0.0f;
		m_lstSaveUnit.Clear();
	}

	public override void Action(CGameMain pGameMain)
	{
		CMapManager	pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);

		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }
		if (!pMapManager.dicWaveInfo.ContainsKey(m_iWaveIndex)) { m_bComplete = true; return; }

		stWaveInfo sWaveInfo = pMapManager.dicWaveInfo[m_iWaveIndex];
		if (!m_bProcess)
		{
			m_bProcess = true;
			// Kept: the map manager calls this every frame until the wave is complete or stopped.
			m_bKeepAction = true;
			m_fNextWaveTime = pGameMain.GameTime() + sWaveInfo.fFirstDelay;

			// The other waves of the same script line run with this one.
			for (int i = 0; i < m_lstWaveIndex.Count; i++)
			{
				CMapAction pMapAction = pMapManager.GetMapAction(m_lstWaveIndex[i]);
				if (pMapAction != null && pMapAction.eAction == CMapAction.e_Action.waveInvoke)
				{
					pMapAction.fDelayTime = m_fDelayTime;
					pMapAction.Action(pGameMain);
				}
			}
		}

		// A wave count of 0 means a single wave.
		int iMaxWave = Mathf.Max(1, (int)sWaveInfo.usWaveCount);
		if (m_iWaveCount < iMaxWave)
		{
			if (pGameMain.GameTime() < m_fNextWaveTime) { return; }

			SpawnWave(pGameMain, sWaveInfo);
			m_iWaveCount += 1;
			m_fNextWaveTime = pGameMain.GameTime() + sWaveInfo.fRegenDelay;
			return;
		}

		int iNowCount = 0;
		if (CheckMonsterAllDead(pGameMain, ref iNowCount))
			m_bComplete = true;
	}

	void SpawnWave(CGameMain pGameMain, stWaveInfo sWaveInfo)
	{
		if (sWaveInfo.lstMonsterIndex == null || sWaveInfo.lstMonsterIndex.Count == 0) { return; }
		if (sWaveInfo.lstRegenPoint == null || sWaveInfo.lstRegenPoint.Count == 0) { return; }

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		// locked: monster i takes regen point i in turn; random: each monster a random point;
		// random_place: one random point for the whole wave.
		int iPlace = Random.Range(0, sWaveInfo.lstRegenPoint.Count);
		int iCount = Mathf.Max(1, (int)sWaveInfo.btMonsterCount);
		for (int i = 0; i < iCount; i++)
		{
			string strRegenIndex = strDivideRegenIndex;
			if (string.IsNullOrEmpty(strRegenIndex))
			{
				switch (sWaveInfo.eRandomPlace)
				{
				case stWaveInfo.e_RandomPlace.locked:		strRegenIndex = sWaveInfo.lstRegenPoint[i % sWaveInfo.lstRegenPoint.Count]; break;
				case stWaveInfo.e_RandomPlace.random:		strRegenIndex = sWaveInfo.lstRegenPoint[Random.Range(0, sWaveInfo.lstRegenPoint.Count)]; break;
				default:									strRegenIndex = sWaveInfo.lstRegenPoint[iPlace]; break;
				}
			}

			// A spinning wave pushes each monster out in a random direction as it appears.
			float fDegree = sWaveInfo.btSpin != 0 ? Random.Range(1.0f, 360.0f) : 0.0f;
			pUnitManager.ReserveCreateMonster(m_iIndex, (byte)m_iWaveCount, sWaveInfo.lstMonsterIndex[i % sWaveInfo.lstMonsterIndex.Count], strRegenIndex, fDegree, string.Empty, bSpawnMonster);
			m_iReserveCount += 1;
		}
	}

	/// <summary>
	/// Called by the unit manager for every monster this wave made.
	/// </summary>
	public void SetSaveUnit(int iUnitIndex, byte btSection)
	{
		m_lstSaveUnit.Add(iUnitIndex);
	}

	/// <summary>
	/// True once every wave has come out and every monster made is dead or gone; each such wave
	/// adds 1 to iNowCount.
	/// </summary>
	public bool CheckMonsterAllDead(CGameMain pGameMain, ref int iNowCount)
	{
		CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (!pMapManager.dicWaveInfo.ContainsKey(m_iWaveIndex)) { return false; }

		int iMaxWave = Mathf.Max(1, (int)pMapManager.dicWaveInfo[m_iWaveIndex].usWaveCount);
		if (m_iWaveCount < iMaxWave || m_lstSaveUnit.Count < m_iReserveCount) { return false; }

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		for (int i = 0; i < m_lstSaveUnit.Count; i++)
		{
			CUnit pUnit = pUnitManager.GetUnit(m_lstSaveUnit[i]);
			if (pUnit != null && !pUnit.pUnitInfo.bDied) { return false; }
		}

		iNowCount += 1;
		return true;
	}
}
