/*
 * On start, removes every passive skill recorded as added to the unit and empties that list.
 * Without an animation the skill then ends at once. Otherwise Update re-requests the animation
 * until the unit enters its state and ends the skill once the unit leaves it.
 */
using UnityEngine;

public class CMonsterSkillRevertAddedPassive : CMonsterSkill {
	// Animation
	CAnimatorController.e_State m_eStartState;
	bool m_bAnimStart;
	
	public override void Start()
	{
		// Each stored index is passed to RemoveMonsterSkill in list order.
		for (int i = 0; i < m_pUnit.pMonsterInfo.lstAddedPassiveIndex.Count; i++)
		{
			m_pUnit.pMonsterInfo.RemoveMonsterSkill (m_pUnit.pMonsterInfo.lstAddedPassiveIndex [i]);
		}
			
		// Clearing the list means a later revert finds nothing left to remove.
		m_pUnit.pMonsterInfo.lstAddedPassiveIndex.Clear ();
		m_pUnit.pMonsterInfo.lstAddedPassiveIndex.Clear ();
		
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
