/*
 * Removes a monster's normal attack immunity. Start ends its normalAttackImmune skill if it has
 * one, then ends this skill at once.
 */
using UnityEngine;

public class CMonsterSkillNormalAttackImmuneOff : CMonsterSkill
{
    public CMonsterSkillNormalAttackImmuneOff()
    {

    }

    public override void Start()
    {
        CMonsterSkill skill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.normalAttackImmune);
        if (skill != null)
        {
            skill.OnDestroy();
        }

        OnDestroy();
    }

    public override void Update()
    {
    
    }
}
