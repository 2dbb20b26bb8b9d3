/*
 * Start and Update are both empty overrides of the monster skill hooks.
 */
using UnityEngine;

public class CMonsterSkillSuperArmorRange : CMonsterSkill {
	public override void Start()
	{
		
	}
	
	public override void Update()
	{
	
	}
}
