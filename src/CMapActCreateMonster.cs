using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 몬스터 생성: 리젠 선딜레이 뒤 대상 몬스터들을 위치(리젠 포인트)에 하나씩 예약 생성한다.
/// reSpawn 은 죽은 몬스터를 리젠 시간 뒤 다시, spawn 은 리젠 시간마다 새로 만들고, once 는 한 번만.
/// 만든 몬스터가 죽으면 획득확률로 아이템을 떨군다.
/// </summary>
public class CMapActCreateMonster : CMapAction
{
	private List<int> m_lstMonsterIndex;
	private List<string> m_lstPos;
	private List<int> m_lstItem;
	private float m_fAcqPercent;
	private stMapRegen.e_RegenType m_eRegenType;
	private float m_fRegenDelayTime;
	private float m_fRegenTime;

	private float m_fNextTime = 0.0f;
	private int m_iReserveCount = 0;
	private int m_iDeadCount = 0;
	private List<int> m_lstSaveUnit = new List<int>();
	private List<float> m_lstRespawnTime = new List<float>();

	public CMapActCreateMonster(List<int> lstMonsterIndex, List<string> lstPos, List<int> lstItem, float fAcqPercent, stMapRegen.e_RegenType eRegenType, float fRegenDelayTime, float fRegenTime)
	{
		m_eAction = e_Action.createMonster;
		m_lstMonsterIndex = lstMonsterIndex;
		m_lstPos = lstPos;
		m_lstItem = lstItem;
		m_fAcqPercent = fAcqPercent;
		m_eRegenType = eRegenType;
		m_fRegenDelayTime = fRegenDelayTime;
		m_fRegenTime = fRegenTime;
	}

	public List<int> lstMonsterIndex { get { return m_lstMonsterIndex; } }

	public override void Clear()
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
		m_fNextTime = 0.0f;
		m_iReserveCount = 0;
		m_iDeadCount = 0;
		m_lstSaveUnit.Clear();
		m_lstRespawnTime.Clear();
	}

	public override void Action(CGameMain pGameMain)
	{
		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }

		if (!m_bProcess)
		{
			m_bProcess = true;
			m_bKeepAction = true;
			m_fNextTime = pGameMain.GameTime() + m_fRegenDelayTime;
		}

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		// Dead monsters drop their items once and, for reSpawn, come back after the regen time.
		for (int i = 0; i < m_lstSaveUnit.Count; )
		{
			CUnit pUnit = pUnitManager.GetUnit(m_lstSaveUnit[i]);
			if (pUnit != null && !pUnit.pUnitInfo.bDied) { ++i; continue; }

			m_iDeadCount += 1;
			if (pUnit != null)
				DropItem(pGameMain, pUnit);
			if (m_eRegenType == stMapRegen.e_RegenType.reSpawn && pUnit != null)
				m_lstRespawnTime.Add(pGameMain.GameTime() + m_fRegenTime);
			m_lstSaveUnit.RemoveAt(i);
		}

		for (int i = 0; i < m_lstRespawnTime.Count; )
		{
			if (m_lstRespawnTime[i] <= pGameMain.GameTime())
			{
				Reserve(pUnitManager);
				m_lstRespawnTime.RemoveAt(i);
			}
			else
				++i;
		}

		// A one-time spawn is complete when everything it made is dead.
		if (m_eRegenType == stMapRegen.e_RegenType.once && 0 < m_iReserveCount && m_iReserveCount <= m_iDeadCount)
			m_bComplete = true;

		if (m_fNextTime == 0.0f || pGameMain.GameTime() < m_fNextTime) { return; }

		Reserve(pUnitManager);

		if (m_eRegenType == stMapRegen.e_RegenType.spawn && 0.0f < m_fRegenTime)
			m_fNextTime = pGameMain.GameTime() + m_fRegenTime;
		else
			m_fNextTime = 0.0f;
	}

	void Reserve(CUnitManager pUnitManager)
	{
		if (m_lstPos == null || m_lstPos.Count == 0) { return; }

		for (int i = 0; i < m_lstMonsterIndex.Count; i++)
		{
			pUnitManager.ReserveCreateMonster(m_iIndex, 0, m_lstMonsterIndex[i], m_lstPos[i % m_lstPos.Count]);
			m_iReserveCount += 1;
		}
	}

	void DropItem(CGameMain pGameMain, CUnit pUnit)
	{
		if (m_lstItem == null || m_lstItem.Count == 0) { return; }
		if (m_fAcqPercent < Random.Range(0.0f, 100.0f)) { return; }

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItemManager pItemManager = (CItemManager)pGameMain.Manager(CManager.EManagerID.MI_ITEM_MANAGER);
		for (int i = 0; i < m_lstItem.Count; i++)
		{
			stDropItem sDropItem = pItemControl.GetDropItemIndex(m_lstItem[i]);
			if (sDropItem.eType == stDropItem.e_ItemType.none) { continue; }

			pItemManager.CreateDropItem(i * 0.1f, 0, pUnit.pVisual.pTransform.localPosition, pUnit.pVisual.pTransform.position, sDropItem);
		}
	}

	/// <summary>
	/// Called by the unit manager for every monster this action made.
	/// </summary>
	public void SetSaveUnit(int iUnitIndex)
	{
		m_lstSaveUnit.Add(iUnitIndex);
	}
}
