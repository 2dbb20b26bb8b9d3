/*
 * Tracks how many normal-attack hits remain. Start sets the current and max count from fTime cast
 * to an int. Each MinusCount lowers the count and calls OnDestroy once it hits exactly zero.
 */
using UnityEngine;

public class CMonsterSkillNormalAttackCount : CMonsterSkill
{
    int m_iCount;
    int m_iMaxCount;

    public CMonsterSkillNormalAttackCount()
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
    /// Returns true only if strValue parses to 1. Empty text means false, and non-numeric text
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
