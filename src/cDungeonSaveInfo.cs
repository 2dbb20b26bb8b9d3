/*
 * Keeps saved dungeon state: yesterday's and today's date keys and rounds, plus per-character HP
 * and per-monster stats and positions. Reset zeroes every number and empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class cDungeonSaveInfo
{
    public long lYesterDateKey;
    public long lTodayDateKey;
    public long lTodayHourKey;
    public int iYesterRound;
    public int iTodayRound;
    public List<cChar> lstChar = new List<cChar>();
    public List<cMon> lstMon = new List<cMon>();

    public void Reset()
    {
        lYesterDateKey = 0;
        lTodayDateKey = 0;
        lTodayHourKey = 0;
        iYesterRound = 0;
        iTodayRound = 0;
        lstChar.Clear();
        lstMon.Clear();
    }

    /// <summary>
    /// Linear search of lstChar by iIndex. It returns the first match, so with duplicate indexes
    /// the earlier entry wins. It returns null when nothing matches or the list is empty.
    /// </summary>
    public cChar GetChar(int iIndex)
    {
        cChar pDupChar = null;
        for (int i = 0; i < lstChar.Count; ++i)
        {
            pDupChar = lstChar[i];
            if (pDupChar.iIndex == iIndex)
            {
                return pDupChar;
            }
        }
        return null;
    }

    public class cChar
    {
        public int iIndex;
        public float fHP;
        public bool bDied;
    }

    public class cMon
    {
        public int iIndex;
        public float fAttack;
        public float fDeffence;
        public float fHP;
        public float fMaxHP;
        public bool bDied;
        public Vector3 v3Pos;
    }
}
