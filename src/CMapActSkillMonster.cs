using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 몬스터 스킬 사용: 리젠 선딜레이 뒤 대상 몬스터들에게 스킬들을 쓰게 하고, 리젠 시간이 있으면
/// 그 간격으로 되풀이한다.
/// </summary>
public class CMapActSkillMonster : CMapAction
{
	private List<int> m_lstMonsterIndex;
	private List<int> m_lstSkillIndex;
	private float m_fRegenDelayTime;
	private float m_fRegenTime;
	private float m_fNextTime = 0.0f;

	public CMapActSkillMonster(List<int> lstMonsterIndex, List<int> lstSkillIndex, float fRegenDelayTime, float fRegenTime)
	{
		m_eAction = e_Action.skillMonster;
		m_lstMonsterIndex = lstMonsterIndex;
		m_lstSkillIndex = lstSkillIndex;
		m_fRegenDelayTime = fRegenDelayTime;
		m_fRegenTime = fRegenTime;
	}

	public override void Clear()
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
		m_fNextTime = 0.0f;
	}

	public override void Action(CGameMain pGameMain)
	{
		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }
		if (!m_bProcess)
		{
			m_bProcess = true;
			// The first pass only schedules the first firing, after the extra regen delay;
			// bKeepAction keeps the action running across frames.
			m_bKeepAction = true;
			m_fNextTime = pGameMain.GameTime() + m_fRegenDelayTime;
		}

		if (pGameMain.GameTime() < m_fNextTime) { return; }

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CAIManager pAIManager = (CAIManager)pGameMain.Manager(CManager.EManagerID.MI_AI_MANAGER);
		List<CUnit> lstUnit = new List<CUnit>();
		// Targets are looked up again on every firing, so monsters spawned since the last firing
		// are included.
		for (int i = 0; i < m_lstMonsterIndex.Count; i++)
		{
			pUnitManager.GetCardUnit(m_lstMonsterIndex[i], ref lstUnit, true);
		}

		for (int i = 0; i < lstUnit.Count; i++)
		{
			for (int j = 0; j < m_lstSkillIndex.Count; j++)
			{
				pAIManager.CreateMonsterSkill(lstUnit[i], m_lstSkillIndex[j], true);
			}
		}

		// With regen delay 2 and regen time 5, skills fire 2, 7 and 12 seconds after the action's
		// own delay has passed, with no end. Zero or less fires once and completes.
		if (0.0f < m_fRegenTime)
			m_fNextTime = pGameMain.GameTime() + m_fRegenTime;
		else
			m_bComplete = true;
	}
}
