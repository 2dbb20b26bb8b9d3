/*
 * Checks map clear conditions by asking the map manager for live state. Each class fetches that
 * manager from the game's indexed manager list inside Condition(CGameMain). The point condition
 * passes once the slot-0 kill total reaches its threshold. The infinity condition passes its two
 * monster counters by reference, so its count getters show what the last check wrote.
 */
using System.Collections.Generic;

/// <summary>
/// 포인트 
/// </summary>
public class CMapConPoint : CMapCondition
{
    int m_iPoint;
    public int iPoint
    {
        get { return m_iPoint; }
    }

    public CMapConPoint(int iPoint)
    {
        m_eCondition = CMapCondition.e_Condition.point;

        m_iPoint = iPoint;
    }

    //============================================
    //체크
    //============================================
    public override bool Condition(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);

        // Passes when the threshold is at most the current total: with m_iPoint 50, a total of 50
        // or more returns true and 49 returns false.
        if (m_iPoint <= pMapManager.GetKillPoint(0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 현재 킬포인트 얻기
    /// </summary>
    public int KillPoint(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Returns the same slot-0 total that Condition compares against, without applying the
        // threshold.
        return pMapManager.GetKillPoint(0);
    }
}

/// <summary>
/// 무한 모두 제거
/// </summary>
public class CMapConInfinityDestroy : CMapCondition
{
    /// <summary>
    /// 현재 무한 모드 몬스터수
    /// </summary>
    int m_iNowInfinityMonsterCount;

    /// <summary>
    /// 최대 무한 모드 몬스터수
    /// </summary>
    int	m_iMaxInfinityMonsterCount;

    /// <summary>
    /// 몹인덱스
    /// </summary>
    List<int> m_lstMonsterIndex;
    public List<int> lstMonsterIndex
    {
        get { return m_lstMonsterIndex; }
    }

    /// <summary>
    /// 몹 마리수
    /// </summary>
    int m_iCount;
    public int iCount
    {
        get { return m_iCount; }
    }

    public CMapConInfinityDestroy()
    {
        m_eCondition = CMapCondition.e_Condition.infinity;
    }

    /// <summary>
    /// Holds whatever the map manager wrote during the latest Condition call; before any call it is
    /// 0.
    /// </summary>
    public int GetNowInfinityMonsterCount()
    {
        return m_iNowInfinityMonsterCount;
    }

    public int GetMaxInfinityMonsterCount()
    {
        return m_iMaxInfinityMonsterCount;
    }

    //============================================
    //체크
    //============================================
    public override bool Condition(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);

        // Both counters go by reference, so every check may overwrite them; the result is exactly
        // what PossibleInfinityNextRound returns.
        return pMapManager.PossibleInfinityNextRound(ref m_iNowInfinityMonsterCount, ref m_iMaxInfinityMonsterCount);
    }
}
