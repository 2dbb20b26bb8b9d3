/*
 * Tracks one quest's progress, date key and clear count, each offset by CDefine.ANTI_CHEAT_I,
 * alongside plain cleared and rewarded flags.
 */
using UnityEngine;

public class stQuestProcess
{
    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iProcess = CDefine.ANTI_CHEAT_I;
    public int iProcess
    {
        get { return m_iProcess - CDefine.ANTI_CHEAT_I; }
        set { m_iProcess = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iDateKey = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// This date key is an int, unlike the long date keys elsewhere, so its value must fit the int
    /// range.
    /// </summary>
    public int iDateKey
    {
        get { return m_iDateKey - CDefine.ANTI_CHEAT_I; }
        set { m_iDateKey = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iClearCount = CDefine.ANTI_CHEAT_I;
    public int iClearCount
    {
        get { return m_iClearCount - CDefine.ANTI_CHEAT_I; }
        set { m_iClearCount = CDefine.ANTI_CHEAT_I + value; }
    }
    public bool bClear;
    public bool bReward;
}
