/*
 * Counts down the hits a monster can take. Start truncates the skill's fTime to an int and uses it
 * for both current and max count. Each MinusCount lowers the count and ends the skill with
 * OnDestroy when it reaches zero.
 */
using UnityEngine;

public class CMonsterSkillAllAttackCount : CMonsterSkill
{
    int m_iCount;
    int m_iMaxCount;

    public CMonsterSkillAllAttackCount()
    {

    }
    

    public override void Start()
    {
        m_iMaxCount = m_iCount = (int)(m_sMonsterSkill.fTime);
    }
    
    public override void Update()
    {
    }

    public void MinusCount()
    {
        --m_iCount;
        if(m_iCount == 0)
        {
            OnDestroy();
        }
    }

    public int GetCount()
    {
        return m_iCount;
    }

    public int GetMaxCount()
    {
        return m_iMaxCount;
    }

    /// <summary>
    /// True only when strValue parses to 1. Empty text gives false; non-numeric text makes
    /// int.Parse throw.
    /// </summary>
    public bool NoneHPBar()
    {
        if (string.IsNullOrEmpty(m_sMonsterSkill.strValue))
        {
            return false;
        }
        return int.Parse(m_sMonsterSkill.strValue) == 1;
    }
}
