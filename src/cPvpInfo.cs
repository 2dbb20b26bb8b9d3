/*
 * Holds a player's PvP state: reset, rematch and cool-down date keys, opponent sequence, points
 * and rank, per-period and lifetime counters, the selected slot, a computed power and point, and
 * tournament progress. Every value sits behind a property whose backing field stores it plus a
 * CDefine offset constant: ANTI_CHEAT_L for longs and ANTI_CHEAT_I for ints. Each getter subtracts
 * that constant. A fresh instance therefore reads 0 everywhere, except iTournamentIndex, which the
 * constructor sets to 1. The class holds no logic of its own; callers keep the counters consistent
 * with each other.
 */
using UnityEngine;

public class cPvpInfo
{
    // 초기화 시간.
    long m_lResetDateKey = CDefine.ANTI_CHEAT_L;
    /// <summary>
    /// Setting 0 stores exactly CDefine.ANTI_CHEAT_L, and reading returns 0. Long addition wraps in
    /// the default unchecked context, so any key round-trips unchanged.
    /// </summary>
    public long lResetDateKey
    {
        get { return m_lResetDateKey - CDefine.ANTI_CHEAT_L; }
        set { m_lResetDateKey = CDefine.ANTI_CHEAT_L + value; }
    }
    // 재대결 쿨타임 시간.
    long m_lRemineTimeDateKey = CDefine.ANTI_CHEAT_L;
    public long lRemineTimeDateKey
    {
        get { return m_lRemineTimeDateKey - CDefine.ANTI_CHEAT_L; }
        set { m_lRemineTimeDateKey = CDefine.ANTI_CHEAT_L + value; }
    }
    // PvP 쿨타임 시간.
    long m_lCoolTimeDateKey = CDefine.ANTI_CHEAT_L;
    public long lCoolTimeDateKey
    {
        get { return m_lCoolTimeDateKey - CDefine.ANTI_CHEAT_L; }
        set { m_lCoolTimeDateKey = CDefine.ANTI_CHEAT_L + value; }
    }

    // 상대 Seq.
    long m_lEnemySeq = CDefine.ANTI_CHEAT_L;
    /// <summary>
    /// Kept offset like the date keys, and reads 0 when no opponent has been set.
    /// </summary>
    public long lEnemySeq
    {
        get { return m_lEnemySeq - CDefine.ANTI_CHEAT_L; }
        set { m_lEnemySeq = CDefine.ANTI_CHEAT_L + value; }
    }

    // PvP 포인트.
    int m_iPoint = CDefine.ANTI_CHEAT_I;
    public int iPoint
    {
        get { return m_iPoint - CDefine.ANTI_CHEAT_I; }
        set { m_iPoint = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 순위 세팅.
    int m_iRank = CDefine.ANTI_CHEAT_I;
    public int iRank
    {
        get { return m_iRank - CDefine.ANTI_CHEAT_I; }
        set { m_iRank = CDefine.ANTI_CHEAT_I + value; }
    }

    // PvP 상대 리스트 KEY.
    int m_iPvpKey = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Offset-backed like the counters. Nothing in this class ties it to iRefreshCount; callers
    /// change them together when needed.
    /// </summary>
    public int iPvpKey
    {
        get { return m_iPvpKey - CDefine.ANTI_CHEAT_I; }
        set { m_iPvpKey = CDefine.ANTI_CHEAT_I + value; }
    }
    // 충전 횟수.
    int m_iChargeCount = CDefine.ANTI_CHEAT_I;
    public int iChargeCount
    {
        get { return m_iChargeCount - CDefine.ANTI_CHEAT_I; }
        set { m_iChargeCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // 리스트 갱신횟수.
    int m_iRefreshCount = CDefine.ANTI_CHEAT_I;
    public int iRefreshCount
    {
        get { return m_iRefreshCount - CDefine.ANTI_CHEAT_I; }
        set { m_iRefreshCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // 재대결횟수.
    int m_iRemineCount = CDefine.ANTI_CHEAT_I;
    public int iRemineCount
    {
        get { return m_iRemineCount - CDefine.ANTI_CHEAT_I; }
        set { m_iRemineCount = CDefine.ANTI_CHEAT_I + value; }
    }

    // PvP 참여횟수.
    int m_iPlayCount = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// These per-period counters are separate from the lifetime totals below. No code here keeps
    /// iPlayCount equal to wins plus losses, so callers must update each one.
    /// </summary>
    public int iPlayCount
    {
        get { return m_iPlayCount - CDefine.ANTI_CHEAT_I; }
        set { m_iPlayCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 승리횟수.
    int m_iWinCount = CDefine.ANTI_CHEAT_I;
    public int iWinCount
    {
        get { return m_iWinCount - CDefine.ANTI_CHEAT_I; }
        set { m_iWinCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 패배횟수.
    int m_iLoseCount = CDefine.ANTI_CHEAT_I;
    public int iLoseCount
    {
        get { return m_iLoseCount - CDefine.ANTI_CHEAT_I; }
        set { m_iLoseCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 연승횟수.
    int m_iSteakCount = CDefine.ANTI_CHEAT_I;
    public int iSteakCount
    {
        get { return m_iSteakCount - CDefine.ANTI_CHEAT_I; }
        set { m_iSteakCount = CDefine.ANTI_CHEAT_I + value; }
    }
    
    // PvP 전체참여횟수.
    int m_iTotalPlayCount = CDefine.ANTI_CHEAT_I;
    public int iTotalPlayCount
    {
        get { return m_iTotalPlayCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTotalPlayCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 전체승리횟수.
    int m_iTotalWinCount = CDefine.ANTI_CHEAT_I;
    public int iTotalWinCount
    {
        get { return m_iTotalWinCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTotalWinCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 전체패배횟수.
    int m_iTotalLoseCount = CDefine.ANTI_CHEAT_I;
    public int iTotalLoseCount
    {
        get { return m_iTotalLoseCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTotalLoseCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // PvP 최고연승횟수.
    int m_iTotalSteakCount = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Nothing here compares this with iSteakCount. The caller decides when to raise it.
    /// </summary>
    public int iTotalSteakCount
    {
        get { return m_iTotalSteakCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTotalSteakCount = CDefine.ANTI_CHEAT_I + value; }
    }

    // 선택된 슬롯.
    int m_iSelectSlot = CDefine.ANTI_CHEAT_I;
    public int iSelectSlot
    {
        get { return m_iSelectSlot - CDefine.ANTI_CHEAT_I; }
        set { m_iSelectSlot = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCalcTeamPower = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Holds a stored number, for example a sum such as cTeamInfo.CalcTeamPower returns. It is not
    /// recomputed here when the team changes.
    /// </summary>
    public int iCalcTeamPower
    {
        get { return m_iCalcTeamPower - CDefine.ANTI_CHEAT_I; }
        set { m_iCalcTeamPower = CDefine.ANTI_CHEAT_I + value; }
    }
    int m_iCalcPoint = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Stored computed point value, offset like the others. Nothing in this class derives it.
    /// </summary>
    public int iCalcPoint
    {
        get { return m_iCalcPoint - CDefine.ANTI_CHEAT_I; }
        set { m_iCalcPoint = CDefine.ANTI_CHEAT_I + value; }
    }
    
    // 16강.
    int m_iTournamentIndex = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// The constructor sets this to 1, so unlike every other field a new instance reads 1 here
    /// rather than 0.
    /// </summary>
    public int iTournamentIndex
    {
        get { return m_iTournamentIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    // 저장된 오늘의 승리수.
    int m_iTournamentSaveWinCount = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Separate from iTournamentWinCount. The class never copies one into the other.
    /// </summary>
    public int iTournamentSaveWinCount
    {
        get { return m_iTournamentSaveWinCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentSaveWinCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // 16강 승리횟수.
    int m_iTournamentWinCount = CDefine.ANTI_CHEAT_I;
    public int iTournamentWinCount
    {
        get { return m_iTournamentWinCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentWinCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // 연패수.
    int m_iTournamentLoseCount = CDefine.ANTI_CHEAT_I;
    public int iTournamentLoseCount
    {
        get { return m_iTournamentLoseCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentLoseCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // 갱신횟수.
    int m_iTournamentRefreshCount = CDefine.ANTI_CHEAT_I;
    public int iTournamentRefreshCount
    {
        get { return m_iTournamentRefreshCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentRefreshCount = CDefine.ANTI_CHEAT_I + value; }
    }
    // 보상 상태.
    int m_iTournamentReward = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// An integer state with no named values in this class. It reads 0 on a new instance.
    /// </summary>
    public int iTournamentReward
    {
        get { return m_iTournamentReward - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentReward = CDefine.ANTI_CHEAT_I + value; }
    }
    int m_iTournamentLeagueDown = CDefine.ANTI_CHEAT_I;
    public int iTournamentLeagueDown
    {
        get { return m_iTournamentLeagueDown - CDefine.ANTI_CHEAT_I; }
        set { m_iTournamentLeagueDown = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Sets iTournamentIndex to 1. Writing 0 to the three date keys leaves the same stored value
    /// the field initializers already gave: the offset constant plus 0.
    /// </summary>
    public cPvpInfo()
    {
        iTournamentIndex = 1;
        lResetDateKey = 0;
        lRemineTimeDateKey = 0;
        lCoolTimeDateKey = 0;
    }
}
