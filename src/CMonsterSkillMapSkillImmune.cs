/*
 * Start and Update are both empty, so this skill does nothing by itself while it lasts.
 */
using UnityEngine;

public class CMonsterSkillMapSkillImmune : CMonsterSkill
{
    public CMonsterSkillMapSkillImmune()
    {

    }

    public override void Start()
    {
        
    }

    public override void Update()
    {
        
    }
}
