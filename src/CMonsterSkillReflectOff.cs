/*
 * On start, destroys the unit's reflectOn skill if it has one, then destroys itself.
 */
using UnityEngine;

public class CMonsterSkillReflectOff : CMonsterSkill {
	public override void Start()
	{
		CMonsterSkill pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill (stMonsterSkill.e_Type.reflectOn);

		if (pSkill != null)
			pSkill.OnDestroy ();

		OnDestroy ();
	}
	
	public override void Update()
	{
	}
}
