/*
 * Ends the monster's onlyWeakpointDamageOn skill if it holds one, then ends itself within Start;
 * Update does nothing.
 */
using UnityEngine;

public class CMonsterSkillOnlyWeakPointDamageOFF : CMonsterSkill
{
	public CMonsterSkillOnlyWeakPointDamageOFF()
	{
	}

	public override void Start()
	{
		CMonsterSkill _pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.onlyWeakpointDamageOn);
		if (_pSkill != null)
		{
			_pSkill.OnDestroy();
		}

		OnDestroy();
	}

	public override void Update()
	{
	}
}
