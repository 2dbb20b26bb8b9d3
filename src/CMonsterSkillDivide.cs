/*
 * Summons the skill's waves at the unit's position in Start. On the following Update it removes
 * the unit through a remove-count trigger unless the unit is already destroyed, and then ends
 * itself.
 */
using UnityEngine;

public class CMonsterSkillDivide : CMonsterSkill
{
	public CMonsterSkillDivide()
	{

	}

	public override void Start()
	{
		CMapManager _pMapMgr = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		_pMapMgr.ImmediatelySummonWaveInvoke(m_sMonsterSkill.lstWaveIndex, m_pUnit, m_pUnit.pMove.vPosition);
	}

	public override void Update()
	{
		CTriggerManager _pTriggerMgr = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		// For a unit that is already dead, the death motion and the pending removal and fade-out
		// triggers are cancelled, so the trigger below takes the place of the normal death
		// sequence.
		if (m_pUnit.pUnitInfo.bDied)
		{
			m_pUnit.pAnimatorController.SetDoDieMotion(false);
			_pTriggerMgr.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerRemoveUnit));
			_pTriggerMgr.RemoveTrigger(m_pUnit.sVisualIndex, typeof(CTriggerSetSkinnedMeshTextureAlphaFadeOut));
		}

		if (!m_pUnit.bDestroy)
		{
			_pTriggerMgr.CreateTrigger(new CTriggerRemoveUnitAddRemoveCount(Time.time, 0, m_pUnit.iIndex));
		}

		OnDestroy();
	}
}
