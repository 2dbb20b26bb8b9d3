/*
 * Clears a monster's attack-count skills all at once. Start ends whichever of the normal, skill
 * and all attack-count skills the monster has, skipping any it lacks. It then ends itself
 * immediately, so Update has no work.
 */
using UnityEngine;

public class CMonsterSkillDestroyAttackCount : CMonsterSkill
{
    public CMonsterSkillDestroyAttackCount()
    {

    }

    public override void Start()
    {
        CMonsterSkill monsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.normalAttackCount);
        if (monsterSkill != null)
        {
            monsterSkill.OnDestroy();
        }

        monsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillAttackCount);
        if (monsterSkill != null)
        {
            monsterSkill.OnDestroy();
        }

        monsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.allAttackCount);
        if (monsterSkill != null)
        {
            monsterSkill.OnDestroy();
        }

        OnDestroy();
    }
    
    public override void Update()
    {
        
    }
}
