using UnityEngine;

/// <summary>
/// On start, destroys the unit's vampiricOn skill if it has one, then destroys itself; Update does
/// nothing.
/// </summary>
public class CMonsterSkillVampiricOff : CMonsterSkill {
	public override void Start()
	{
		CMonsterSkill pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill (stMonsterSkill.e_Type.vampiricOn);
		
		if (pSkill != null)
			pSkill.OnDestroy ();
	
		OnDestroy ();
	}
	
	public override void Update()
	{
	
	}

}
