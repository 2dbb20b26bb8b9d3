/*
 * Pulses a living monster's rim light on a one-second cycle by driving _RimPower between 1 and 5,
 * with white main and rim colors. It skips frames while another shader color trigger runs or the
 * shader is Outlined/Toon2, and never ends itself.
 */
using UnityEngine;

public class CMonsterSkillWhiteTarget : CMonsterSkill
{
	float					m_fColorTime = 0;
	readonly float			m_fChangeTime = 0.5f;

	public CMonsterSkillWhiteTarget()
	{

	}

	public override void Start()
	{
		return;
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bDied)
		{
			return;
		}

		CTriggerManager _pTriggerMgr = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		if (_pTriggerMgr.IsExistTrigger(m_pUnit.pVisual.sVisualIndex, typeof(CTriggerChangeShaderColor)))
		{
			return;
		}

		CVisualManager _pVisualMgr = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		if (_pVisualMgr.GetShaderName(m_pUnit.sVisualIndex) == "Outlined/Toon2")
		{
			return;
		}

		m_fColorTime += Time.deltaTime;
		// The timer restarts at 0 once it passes 1 s, dropping any overshoot.
		if (m_fChangeTime * 2 < m_fColorTime)
		{
			m_fColorTime = 0;
		}

		float fValue = 1;
		if (m_fColorTime < m_fChangeTime)
		{
			// Rim power climbs from 1 to 5 over the first half and falls back over the second:
			// 0.25 s gives 1 + 0.5 * 4 = 3.
			fValue += (m_fColorTime / m_fChangeTime) * 4;
		}
		else
		{
			fValue += ((m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime) * 4;
		}

		_pVisualMgr.ChangeShaderColor(m_pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", Color.white, "_RimColor", Color.white, "_RimPower", fValue);
	}
}
