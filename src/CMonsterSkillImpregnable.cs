/*
 * Defines a monster skill whose constructor, Start and Update are all empty, so it never acts or
 * ends itself.
 */
using UnityEngine;

public class CMonsterSkillImpregnable : CMonsterSkill
{
	public CMonsterSkillImpregnable()
	{

	}

	public override void Start()
	{
	}

	public override void Update()
	{
	}
}
