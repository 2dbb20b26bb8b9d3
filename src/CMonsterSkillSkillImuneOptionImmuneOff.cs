/*
 * Lifts the skillImuneOptionImmune skill. Start ends that skill on the monster if it is present,
 * then destroys itself immediately, so Update stays empty.
 */
using UnityEngine;

public class CMonsterSkillSkillImuneOptionImmuneOff : CMonsterSkill
{
    public CMonsterSkillSkillImuneOptionImmuneOff()
    {

    }

    public override void Start()
    {
        CMonsterSkill skill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillImuneOptionImmune);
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
