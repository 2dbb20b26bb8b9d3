/*
 * Fires a missile at the unit's own position over and over while the unit lives, after an optional
 * start delay, and never ends itself.
 */
using UnityEngine;

public class CMonsterSkillMovePoisonOn : CMonsterSkill
{
	float					m_fPosionTime = 0;

	float					m_fStartDelayTime = 0;
	bool					m_bStartDelay;

	float					m_fDiffDelayTime = 0.3f;

	public CMonsterSkillMovePoisonOn()
	{

	}

	public override void Start()
	{
		// The interval and delay come from the first missile and the skill time only when a
		// missile is listed; otherwise the interval is 0.3 s with no delay.
		if (m_sMonsterSkill.lstMissileIndex.Count > 0)
		{
			CMissileManager _pMissileMgr = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
			stMissileInfo _stInfo = _pMissileMgr.GetMissileInfo(m_sMonsterSkill.lstMissileIndex[0]);
			m_fDiffDelayTime = _stInfo.fDiffDelayTime;
			m_fStartDelayTime = m_sMonsterSkill.fTime;
			m_bStartDelay = (m_fStartDelayTime > 0);

			if (m_fDiffDelayTime == 0)
			{
				m_fDiffDelayTime = 0.3f;
			}
		}
	}

	public override void Update()
	{
		if (m_pUnit.pUnitInfo.bDied)
		{
			return;
		}

		m_fPosionTime += Time.deltaTime;

		if (m_bStartDelay)
		{
			// The timer is not cleared when the delay ends, so the first missile follows on the
			// next frame. A delay of 1.0 with an interval of 0.3 fires just after 1.0 s, then
			// about every 0.3 s.
			m_bStartDelay = (m_fStartDelayTime > m_fPosionTime);
			return;
		}

		if (m_fDiffDelayTime < m_fPosionTime)
		{
			m_fPosionTime = 0;

			LaunchMissile(m_pUnit.pMove.vPosition);
		}
	}
}
