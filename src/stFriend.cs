/*
 * Describes a friend entry: user sequence, nickname, offset-backed level and experience, character
 * index, response flag and two dates.
 */
using UnityEngine;
using System;

public class stFriend
{
    public long lUserSeq;
    public string strNick;
    
    short m_sLevel = CDefine.ANTI_CHEAT_S;
    /// <summary>
    /// Casting back to short makes the stored sum wrap, yet the getter still returns the level set.
    /// </summary>
    public short sLevel
    {
        get { return (short)(m_sLevel - CDefine.ANTI_CHEAT_S); }
        set { m_sLevel = (short)(CDefine.ANTI_CHEAT_S + value); }
    }
    int m_iExperience = CDefine.ANTI_CHEAT_I;
    public int iExperience
    {
        get { return m_iExperience - CDefine.ANTI_CHEAT_I; }
        set { m_iExperience = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iHunterExp;
    public int iCharacterIndex;
    public bool bResponse;
    public DateTime dtRequest;
    public DateTime dtAccess;
}
