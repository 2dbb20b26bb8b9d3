/*
 * On start, has the map manager destroy the configured group at the unit's position. Without an
 * animation the skill ends at once; otherwise Update plays that animation and ends the skill once
 * the unit leaves its state.
 */
using UnityEngine;

public class CMonsterSkillDestroyGroup : CMonsterSkill {
	// Animation
	CAnimatorController.e_State m_eStartState;
	/// <summary>
	/// Stays false until the unit is first seen in m_eStartState; until then, Update only
	/// re-requests the skill animation.
	/// </summary>
	bool m_bAnimStart;
	
	public override void Start()
	{
		CMapManager pMapManager = (CMapManager) Manager (CManager.EManagerID.MI_MAP_MANAGER);
		
		pMapManager.ImmediatelyDestroyGroup (m_sMonsterSkill.strGroup,m_pUnit,m_pUnit.pMove.vPosition);
		
		if (string.IsNullOrEmpty(m_sMonsterSkill.strAnimation))
		{
			OnDestroy();
			return;
		}
		
		CVisualControl control = (CVisualControl) CSingleton <CClient>.Instance.Control (CControl.EControlID.CI_VISUAL_CONTROL);
		m_eStartState = control.GetAnimAtString(sMonsterSkill.strAnimation);
	}
	
	public override void Update()
	{
		if (m_bAnimStart == false)
		{
			CAnimatorController.e_State eState = m_pUnit.GetAnimState();
			
			if (eState == m_eStartState)
			{
				m_bAnimStart = true;
			}
			else
				SetSkillAnimation();
			
			return;
		}
		
		CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();
		
		// Once the start state has been seen, any other state ends the skill.
		if (eState2 != m_eStartState)
		{
			OnDestroy ();
		}
	}
}
