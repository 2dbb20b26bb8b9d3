using UnityEngine;
using System;

/// <summary>
/// The end time, remaining seconds, value and index are kept with offsets added. Each getter
/// subtracts the offset, so an unset item reads 0.
/// </summary>
public class stLiveItem
{
    int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    float m_fItemValue = CDefine.ANTI_CHEAT_F;
    public float fItemValue
    {
        get { return m_fItemValue - CDefine.ANTI_CHEAT_F; }
        set { m_fItemValue = CDefine.ANTI_CHEAT_F + value; }
    }
    int m_iSecond = CDefine.ANTI_CHEAT_I;
    public int iSecond
    {
        get { return m_iSecond - CDefine.ANTI_CHEAT_I; }
        set { m_iSecond = CDefine.ANTI_CHEAT_I + value; }
    }
    double m_dEndTime = CDefine.ANTI_CHEAT_D;
    public double dEndTime
    {
        get { return m_dEndTime - CDefine.ANTI_CHEAT_D; }
        set { m_dEndTime = CDefine.ANTI_CHEAT_D + value; }
    }
    public enum e_LiveType
    {
        recovery = 0,   // 스테미너 회복.
        speed = 1,      // 등반 타이밍 4배.
        fever = 2,      // 전투속도 4배.
        coolreset = 3,  // 공격 쿨타임 초기화.
        cooldown = 4,   // 캐릭터 사망시 공격 쿨타임 즉시 충전.
        critical = 5,   // 30% 확률로 600 데미지.
        defenceup = 6,  // 방어력 1.5배.
        attackup = 7,   // 공격력 1.5배.
        slowrecovery = 8,   // 캐릭터 사망시 공격 쿨타임 반만큼 충전.
        hpmaxup = 9,      // 체력 증가 1.5배
        expup = 10,        // 경험치 획득 2배.
        goldup = 11,       // 골드 획득 2배.
        dropup = 12,       // 장비 드랍률 10% 증가.
        auto = 13,         // 등반 자동 진행
        mapopen = 99,       // 맵 오픈.
    }
    public e_LiveType eLiveType;

    public enum e_Section
    {
        potion,
        boost,
    }
    public e_Section eSection;
    
    public DateTime dtUseDate;
    public DateTime dtEndDate;
    public DateTime dtServerDate;

    public int iCodeName;
    
    public string strComment;

    /// <summary>
    /// Turns the server's remaining time into an end point on Unity's Time.time clock, so later
    /// checks never need server time again. Example: end minus server time is 90 s at Time.time 10,
    /// so dEndTime is 100. Set dtEndDate and dtServerDate first.
    /// </summary>
    public void Init()
    {
        TimeSpan times = dtEndDate - dtServerDate;
        dEndTime = UnityEngine.Time.time + times.TotalSeconds;
        CalcTime();
    }
    // 남은 시간 돌려줌.
    public int LimitTime(bool bInGame = false)
    {
        CalcTime(bInGame);
        return iSecond;
    }
    // 남은 시간 계산.
    void CalcTime(bool bInGame = false)
    {
        // The cast to int drops the fraction. 4.9 s left reads as 4.
        iSecond = (int)(dEndTime - UnityEngine.Time.time);
        if (bInGame == true && iSecond < 0)
        {
            iSecond = 0;
        }
    }
}
