/*
 * Ends the monster's unbeatableOn skill if it holds one, then ends itself within Start; Update
 * does nothing.
 */
using UnityEngine;

public class CMonsterSkillUnbeatAbleOFF : CMonsterSkill
{
	public CMonsterSkillUnbeatAbleOFF()
	{
	}

	public override void Start()
	{
		CMonsterSkill _pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn);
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
