/*
 * Applies the skill's single value to every stat listed on the skill through the unit's
 * ChangeStatsMonster, then ends itself within Start.
 */
using UnityEngine;

public class CMonsterSkillChangeStats : CMonsterSkill
{
	public CMonsterSkillChangeStats()
	{
	}

	public override void Start()
	{
		for (int i = 0; i < m_sMonsterSkill.lstStats.Count; i++)
		{
			// strValue is parsed again for each stat, and an empty stat list never parses it at
			// all.
			m_pUnit.ChangeStatsMonster(m_sMonsterSkill.lstStats[i], float.Parse(m_sMonsterSkill.strValue));
		}

		OnDestroy();
	}

	public override void Update()
	{

	}
}
