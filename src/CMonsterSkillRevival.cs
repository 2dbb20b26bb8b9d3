/*
 * Each Update watches for the unit's HP reaching zero or below. On the first such frame it marks
 * revival as used and in progress, removes the teleport skill and creates a revival trigger.
 */
using UnityEngine;

public class CMonsterSkillRevival : CMonsterSkill {
	public override void Start()
	{
		
	}
	
	public override void Update()
	{
		if( m_pUnit.pUnitInfo.fHP <= 0 && m_pUnit.pUnitInfo.bRevival == false )
		{
			// Setting bRevival keeps this block from running again while that flag stays true.
			m_pUnit.pUnitInfo.bRevival = true;
			m_pUnit.pUnitInfo.bRevivalIng = true;
			m_pUnit.pMonsterInfo.RemoveMonsterSkill (stMonsterSkill.e_Type.teleport);
			
			CTriggerManager pTriggerManager = (CTriggerManager) Manager (CManager.EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.CreateTrigger (new CTriggerRevival(Time.time,sMonsterSkill.fOptionTime, m_pUnit.iIndex, sMonsterSkill.fOptionValue, sMonsterSkill.strAnimation));
		}
	}
}
