/*
 * On start, asks the simulation manager to create an after effect on the unit and creates an
 * after-effect trigger that starts at Time.time with float.MaxValue as its second time argument.
 */
using UnityEngine;

public class CMonsterSkillAfterEffectOn : CMonsterSkill {
	public override void Start()
	{
		CSimulationManager pSimulationManager = (CSimulationManager) Manager (CManager.EManagerID.MI_SIMULATION_MANAGER);
		pSimulationManager.CreateAfterEffect(m_pUnit, 5);

		CTriggerManager pTriggerManager = (CTriggerManager) Manager (CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger (new CTriggerAfterEffect(Time.time,float.MaxValue,m_pUnit.iIndex, 0.1f, 0.5f));
	}
	
	public override void Update()
	{
		
	}
}
