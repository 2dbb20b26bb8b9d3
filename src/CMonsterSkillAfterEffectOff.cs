/*
 * On start, destroys the unit's afterEffectOn skill if it has one, then destroys itself; Update
 * does nothing.
 */
using UnityEngine;

public class CMonsterSkillAfterEffectOff : CMonsterSkill {
	public override void Start()
	{
		CMonsterSkill pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill (stMonsterSkill.e_Type.afterEffectOn);

		if (pSkill != null)
			pSkill.OnDestroy ();

		OnDestroy ();
	}
	
	public override void Update()
	{
	}
}
