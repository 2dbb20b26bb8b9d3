using System.Collections.Generic;

/// <summary>
/// 주어진 몬스터가 주어진 횟수 이상 사망하면 완료된다. 몬스터 목록이 없으면 모든 몬스터를 센다.
/// </summary>
public class CMapConDestroy : CMapCondition
{
    List<int> m_lstMonsterIndex;
    int m_iCount;

    public CMapConDestroy(List<int> lstMonsterIndex, int iCount)
    {
        m_eCondition = e_Condition.destroy;
        m_lstMonsterIndex = lstMonsterIndex;
        m_iCount = iCount;
    }

    public override bool Condition(CGameMain pGameMain)
    {
        return m_iCount <= KillCount(pGameMain);
    }

    public int KillCount(CGameMain pGameMain)
    {
        CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Kill count 0 is the total over every monster.
        if (m_lstMonsterIndex == null)
            return pMapManager.GetKillCount(0);

        int iKillCount = 0;
        for (int i = 0; i < m_lstMonsterIndex.Count; ++i)
        {
            iKillCount += pMapManager.GetKillCount(m_lstMonsterIndex[i]);
        }

        return iKillCount;
    }

    /// <summary>
    /// True when killing this monster completes the condition: it is one of the counted monsters
    /// and only this kill is missing. It is asked before the kill is counted.
    /// </summary>
    public bool IsLastMonster(CGameMain pGameMain, int iMonsterIndex)
    {
        if (m_lstMonsterIndex != null && !m_lstMonsterIndex.Contains(iMonsterIndex))
            return false;

        return m_iCount <= KillCount(pGameMain) + 1;
    }

    public void SetCount(int iCount)
    {
        m_iCount = iCount;
    }

    public List<int> lstMonsterIndex
    {
        get { return m_lstMonsterIndex; }
    }

    public int iCount
    {
        get { return m_iCount; }
    }
}
