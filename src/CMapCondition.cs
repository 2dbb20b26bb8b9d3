/*
 * Defines map conditions that each report, through Condition, whether a goal on the map has been
 * met. The base class carries shared setup data such as round, sort, start position, scene, regen
 * points and progress text, and each subclass adds its own goal and check. Most checks query the
 * map manager for counts of kills, gathered items, removed monsters or finished actions, and
 * compare them with a stored threshold. The place condition instead reads unit positions from the
 * unit manager and tests them against a regen point's area. The time condition also writes a
 * time-over flag on the client's game mode each time it is checked.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CMapCondition
{
    public enum e_Condition {
        none = 0,
        destroy,
        survival,
        time,
        place,  // 해당 포인트에 주어진 몬스터가 하나라도 있거나(isExist true) 없거나 (isExist false) 해야  통과할 수 있음
        gatherItem,
        actionComplete,
        remove,  // 추가 몬스터가 떠난후  완료해야하는 경우  
        point,
        infinity // 무한 공방
    }

    public int iIndex;
    public int iRound;
    public int iSort;

    public Vector3 v3StartPosition;

    public string strScene = string.Empty;

    public List<string> lstRegenIndex = new List<string>();
    public string strRegenCenterIndex = string.Empty;

    public bool bProcess;

    public List<int> lstPlayAction = new List<int>();
    public string strProgress = string.Empty;
    public List<int> lstFirstCondition;
    public int iCodeProgress;

    protected e_Condition m_eCondition;

    public e_Condition eCondition
    {
        get { return m_eCondition; }
        set { m_eCondition = value; }
    }

    /// <summary>
    /// Returns true when the goal is met, evaluated against the current state of the given game.
    /// </summary>
    public abstract bool Condition(CGameMain pGameMain);
}

/// <summary>
/// 아무조건 없음...
/// </summary>
public class CMapConNone : CMapCondition
{
    public CMapConNone()
    {
        m_eCondition = e_Condition.none;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        return true;
    }
}

/// <summary>
/// 주어진 몬스터가 주어진 횟수 이상 사망하지 않으면 완료된다..  gold mine 같은 종류의 조건
/// </summary>
public class CMapConSurvival : CMapCondition
{
    List<int> m_lstMonsterIndex;
    int m_iCount;    

    public CMapConSurvival(List<int> lstMonsterIndex, int iCount)
    {
        m_eCondition = e_Condition.survival;
        m_lstMonsterIndex = lstMonsterIndex;
        m_iCount = iCount;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        // Passes while kills stay at or under the limit: with m_iCount 2, totals of 0 to 2 pass
        // and 3 fails.
        return KillCount(pGameMain) <= m_iCount;
    }

    public int KillCount(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        int iKillCount = 0;
        // A null monster list counts as zero kills, so the condition passes.
        if (m_lstMonsterIndex != null)
        {
            for (int i = 0; i < m_lstMonsterIndex.Count; ++i)
            {
                iKillCount += pMapManager.GetKillCount(m_lstMonsterIndex[i]);
            }
        }

        return iKillCount;
    }

    public int iCount
    {
        get { return m_iCount; }
    }
}

/// <summary>
/// 어떤 몬스터의 종류든 주어진 시간이 지나면 완료된다..  boss 종류의 조건
/// </summary>
public class CMapConTime : CMapCondition
{
    float m_fTime;

    public CMapConTime(float fTime)
    {
        m_eCondition = e_Condition.time;
        m_fTime = fTime;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        // Writes the time-over flag as a side effect on every check, so the game mode sees it even
        // when the result is ignored.
        CSingleton<CClient>.Instance.pGameMode.bTimeOver = m_fTime < pGameMain.GameTime();
        return m_fTime < pGameMain.GameTime();
    }

    /// <summary>
    /// Turns a relative limit into an absolute one: a limit of 30 added at game time 100 becomes
    /// 130. Each further call adds the current time again.
    /// </summary>
    public void AddGameTime(CGameMain pGameMain)
    {
        m_fTime += pGameMain.GameTime();
    }

    public float fTime
    {
        get { return m_fTime; }
    }
}

/// <summary>
/// 주어진 몬스터가 리젠 포인트 범위 안에 있으면 (isExist true), 또는 하나도 없으면 (isExist false) 완료된다
/// </summary>
public class CMapConPlace : CMapCondition
{
    List<string> m_lstMonsterIndex;
    string m_strRegenPoint;
    bool m_bExist;

    public CMapConPlace(List<string> lstMonsterIndex, string strRegenPoint, bool bExist)
    {
        m_eCondition = e_Condition.place;
        m_lstMonsterIndex = lstMonsterIndex;
        m_strRegenPoint = strRegenPoint;
        m_bExist = bExist;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        List<CUnit> lstUnit = new List<CUnit>();
        // Without a monster list the condition never passes, even in the "none present" mode.
        if (m_lstMonsterIndex == null)
        {
            return false;
        }

        for (int i = 0; i < m_lstMonsterIndex.Count; ++i)
        {
            // The entry "player" stands for the user's unit; any other entry must parse as an
            // integer card index, or int.Parse throws FormatException.
            if (m_lstMonsterIndex[i] == "player")
            {
                lstUnit.Add(pUnitManager.GetUserUnit());
            }
            else
            {
                pUnitManager.GetCardUnit(int.Parse(m_lstMonsterIndex[i]), ref lstUnit, false);
            }
        }

        // If no matching units exist at all, the result is false in both modes.
        if (lstUnit.Count == 0)
        {
            return false;
        }

        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        stMapRegen stRegen = pMapManager.GetMapRegen(m_strRegenPoint);

        // An unknown regen point, returned with an empty index, also makes the result false.
        if (stRegen.strIndex == null || stRegen.strIndex == string.Empty)
        {
            return false;
        }

        CUnit pUnit = null;
        bool bExsit = false;

        for (int i = 0; i < lstUnit.Count; ++i)
        {
            pUnit = lstUnit[i];

            if (pUnit == null)
            {
                continue;
            }

            if (pUnit.pMove == null)
            {
                continue;
            }

            if (m_bExist)
            {
                // The area is a square on x and z with y ignored, and its edges count as inside:
                // center (10, y, 20) with range 5 covers x 5 to 15 and z 15 to 25.
                if ((pUnit.pMove.vPosition.x >= (stRegen.v3Position.x - stRegen.fRange)) &&
                    (pUnit.pMove.vPosition.x <= (stRegen.v3Position.x + stRegen.fRange)) &&
                    (pUnit.pMove.vPosition.z >= (stRegen.v3Position.z - stRegen.fRange)) &&
                    (pUnit.pMove.vPosition.z <= (stRegen.v3Position.z + stRegen.fRange)))
                {
                    // In "exist" mode one unit inside the area is enough.
                    return true;
                }
            }
            else
            {
                if ((pUnit.pMove.vPosition.x >= (stRegen.v3Position.x - stRegen.fRange)) &&
                (pUnit.pMove.vPosition.x <= (stRegen.v3Position.x + stRegen.fRange)) &&
                (pUnit.pMove.vPosition.z >= (stRegen.v3Position.z - stRegen.fRange)) &&
                (pUnit.pMove.vPosition.z <= (stRegen.v3Position.z + stRegen.fRange)))
                {
                    // In "absent" mode the scan goes on, and any unit inside the area blocks
                    // completion.
                    bExsit = true;
                }
            }
        }

        // Reached in "exist" mode only when no unit was inside, which gives false.
        if (!m_bExist && !bExsit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gives a target position only in "exist" mode when the first listed unit is "player" and the
    /// regen point is known; otherwise it returns Vector3.zero.
    /// </summary>
    public Vector3 GetNextPlace(CGameMain pGameMain)
    {
        if (!m_bExist)
        {
            return Vector3.zero;
        }

        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);

        if (m_lstMonsterIndex.Count > 0 && m_lstMonsterIndex[0] == "player")
        {
            stMapRegen stRegen = pMapManager.GetMapRegen(m_strRegenPoint);

            if (stRegen.strIndex == null || stRegen.strIndex == string.Empty)
            {
                return Vector3.zero;
            }

            return stRegen.v3Position;
        }

        return Vector3.zero;
    }
}

/// <summary>
/// 어떤 몬스터 종류가 아닌 수집물 아이템을 먹으면 카운트 해서 주어진 횟수가 되면 완료된다
/// </summary>
public class CMapConGatherItem : CMapCondition
{
    int m_iItemIndex;
    int m_iCount;

    public CMapConGatherItem(int iItemIndex, int iCount)
    {
        m_eCondition = e_Condition.gatherItem;
        m_iItemIndex = iItemIndex;
        m_iCount = iCount;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        // Passes once the gathered count reaches the target, so a target of 0 or less passes at
        // once.
        return m_iCount <= GatherCount(pGameMain);
    }

    public int GatherCount(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        int iGatherCount = 0;
        iGatherCount += pMapManager.GetGatherCount(m_iItemIndex);

        return iGatherCount;
    }

    public int iCount
    {
        get { return m_iCount; }
    }
}

/// <summary>
/// 주어진 액션이 완료되면 완료된다.
/// </summary>
public class CMapConActionComplete : CMapCondition
{
    int m_iActionIndex;

    public CMapConActionComplete(int iActionIndex)
    {
        m_eCondition = e_Condition.actionComplete;
        m_iActionIndex = iActionIndex;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Gives the map manager's completion state for the stored action index.
        return pMapManager.GetActionComplete(m_iActionIndex);
    }
}

/// <summary>
/// 주어진 몬스터가 주어진 횟수 이상 떠나면 완료된다.
/// </summary>
public class CMapConRemove : CMapCondition
{
    List<int> m_lstMonsterIndex;
    int m_iCount;

    public CMapConRemove(List<int> lstMonsterIndex, int iCount)
    {
        m_eCondition = e_Condition.remove;
        m_lstMonsterIndex = lstMonsterIndex;
        m_iCount = iCount;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        // Passes once the summed leave count reaches m_iCount; with a null list the sum is 0, so
        // the condition then passes only when m_iCount is 0 or less.
        return m_iCount <= RemoveCount(pGameMain);
    }

    public int RemoveCount(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        int iRemoveCount = 0;
        if (m_lstMonsterIndex != null)
        {
            for (int i = 0; i < m_lstMonsterIndex.Count; ++i)
            {
                iRemoveCount += pMapManager.GetRemoveCount(m_lstMonsterIndex[i]);
            }
        }

        return iRemoveCount;
    }

    /// <summary>
    /// Returns the stored list reference, not a copy.
    /// </summary>
    public List<int> lstMonsterIndex
    {
        get { return m_lstMonsterIndex; }
    }

    public int iCount
    {
        get { return m_iCount; }
    }
}
