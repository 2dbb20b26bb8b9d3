/*
 * Ends the monster's movePoisonOn skill if it holds one, then ends itself within Start; Update
 * does nothing.
 */
using UnityEngine;

public class CMonsterSkillMovePoisonOff : CMonsterSkill
{
	public CMonsterSkillMovePoisonOff()
	{
	}

	public override void Start()
	{
		CMonsterSkill _pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.movePoisonOn);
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
