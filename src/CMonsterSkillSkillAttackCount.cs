/*
 * Counts remaining skill-attack hits. Start truncates fTime into both the current and max count.
 * MinusCount decrements the count and destroys the skill when it reaches zero.
 */
using UnityEngine;

public class CMonsterSkillSkillAttackCount : CMonsterSkill
{
    int m_iCount;
    int m_iMaxCount;

    public CMonsterSkillSkillAttackCount()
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
    /// True only when strValue parses to 1. An empty value gives false, and non-numeric text
    /// throws.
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
