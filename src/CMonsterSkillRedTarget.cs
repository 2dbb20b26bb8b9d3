/*
 * Pulses a living monster's shader colors on a one-second cycle through ChangeShaderColor every
 * frame. The main color fades between red and white while the red rim light's alpha moves the
 * opposite way, and the skill never ends itself.
 */
using UnityEngine;

public class CMonsterSkillRedTarget : CMonsterSkill
{
	/// <summary>
	/// Position in the cycle, from 0 to about 1 s; it only advances on frames that reach the color
	/// update.
	/// </summary>
	float					m_fColorTime = 0;
	readonly	float		m_fChangeTime = 0.5f;

	public CMonsterSkillRedTarget()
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
		// Frames are skipped while another shader color trigger runs on the visual or the shader
		// is Outlined/Toon2, and the cycle pauses during that time.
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
		// Past two half-periods the timer restarts at 0 rather than wrapping, so any overshoot is
		// dropped.
		if (m_fChangeTime * 2 < m_fColorTime)
		{
			m_fColorTime = 0;
		}

		Color _c = Color.red;
		if (m_fColorTime < m_fChangeTime)
		{
			// Green and blue rise to 1 at 0.5 s and fall back. At 0.25 s both are 0.5, and at 0.75
			// s (0.5 - 0.25) / 0.5 is 0.5 again, so the color goes from red to white and back.
			_c.g = _c.b = m_fColorTime / m_fChangeTime;
		}
		else
		{
			_c.g = _c.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
		}

		{
			Color _RimColor = Color.red;
			if (m_fColorTime < m_fChangeTime)
			{
				_RimColor.a = m_fColorTime / m_fChangeTime;
				// The rim alpha is the complement of green and blue: at 0.1 s they are 0.2 and the
				// rim alpha is 0.8.
				_RimColor.a = 1f - _RimColor.a;
			}
			else
			{
				_RimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
				_RimColor.a = 1f - _RimColor.a;
			}

			_pVisualMgr.ChangeShaderColor(m_pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", _c, "_RimColor", _RimColor, string.Empty, 0);
		}
	}
}
