/*
 * On start, re-creates through the AI manager every passive skill recorded as removed from the
 * unit, then empties the recorded index and time lists. Without an animation the skill then ends
 * at once. Otherwise Update re-requests the animation until the unit enters its state and ends the
 * skill once the unit leaves it.
 */
using UnityEngine;

public class CMonsterSkillRevertRemovedPassive : CMonsterSkill {
	// Animation
	CAnimatorController.e_State m_eStartState;
	bool m_bAnimStart;
	
	public override void Start()
	{
		CAIManager pAIManager = (CAIManager)Manager (CManager.EManagerID.MI_AI_MANAGER);
		
		for (int i = 0; i < m_pUnit.pMonsterInfo.lstRemovedPassiveIndex.Count; i++)
		{
			// Each recorded index is handed to CreateMonsterSkill for this unit, with the same
			// flag values every time.
			pAIManager.CreateMonsterSkill (m_pUnit, m_pUnit.pMonsterInfo.lstRemovedPassiveIndex[i], false, true, true, false);
		}
		
		// Both lists are cleared together, so they stay the same length and a later revert
		// re-creates nothing.
		m_pUnit.pMonsterInfo.lstRemovedPassiveIndex.Clear ();
		m_pUnit.pMonsterInfo.lstRemovedPassiveTime.Clear ();
			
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
		// 여기서 유닛이 파괴되면 Crash 발생
		if( m_pUnit.pUnitInfo.bDied ) return;
		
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
