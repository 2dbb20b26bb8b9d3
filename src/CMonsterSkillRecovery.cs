/*
 * Runs once on start and then destroys itself. When fOptionValue is positive and the unit has no
 * linkImmune skill, it plays the optional animation and effect and creates an HP recovery trigger.
 */
using UnityEngine;

public class CMonsterSkillRecovery : CMonsterSkill {
	public override void Start()
	{
		stMonsterSkill s = sMonsterSkill;
		
		if(s.fOptionValue > 0 && m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.linkImmune) == null)
		{
			if (!string.IsNullOrEmpty(s.strAnimation))
			{
				CVisualControl control = (CVisualControl) CSingleton <CClient>.Instance.Control (CControl.EControlID.CI_VISUAL_CONTROL);
				CAnimatorController.e_State eState = control.GetAnimAtString(sMonsterSkill.strAnimation);
				
				m_pUnit.SetAnimState((int)eState,true);
			}
			
			if (!string.IsNullOrEmpty(s.strEffect))
			{
				CUIManager pUIManager = (CUIManager) Manager(CManager.EManagerID.MI_UI_MANAGER);
				pUIManager.AddDamageFX(s.strEffect,m_pUnit.pMove.vPosition,0,0,false, false);
			}
			
			CTriggerManager pTriggerManager = (CTriggerManager) Manager (CManager.EManagerID.MI_TRIGGER_MANAGER);
			// The heal amount is max HP times fOptionValue, rounded down; for example, fMaxHP 1000
			// with 0.15 gives 150.
			int iHp = Mathf.FloorToInt (m_pUnit.pMonsterInfo.fMaxHP * sMonsterSkill.fOptionValue);
			
			// fOptionTime is passed as the trigger's second time argument, after the current
			// Time.time.
			pTriggerManager.CreateTrigger (new CTriggerRecoverHp(Time.time, sMonsterSkill.fOptionTime,m_pUnit.iIndex, iHp));
		}
		
		OnDestroy ();
	}

	public override void Update()
	{
	}
}
