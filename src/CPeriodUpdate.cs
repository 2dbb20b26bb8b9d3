/*
 * Answers whether a periodic task is due, either every fixed span of seconds or every Nth call.
 * The float constructor selects time mode and stores the period with a catch-up limit; the int
 * constructor selects count mode. Callers poll IsNowUpdateTime and do their work when it returns
 * true. Each true result in time mode moves the stored reference time, and in count mode resets
 * the call counter.
 */
using UnityEngine;

/// <summary>
/// 주기적으로 처리하기 위한 관리용 클래스 
///
/// 예) 1초에 한번씩 작업해주고 싶으면 fUpdatePeriod 을 1.0f 로 세팅해주면 됨
///      0.5초에 한번씩 작업해주고 싶으면 fUpdatePeriod 을 0.5f 로 세팅해주면 됨
///      
/// </summary>
public class CPeriodUpdate
{
    public enum E_UPDATE_TYPE
    {
        UPDATE_TYPE_TIME,       // 시간 처리
        UPDATE_TYPE_COUNT,      // 카운트 처리
    };
    #region 멤버변수
    /// <summary>
    /// Gap above which a late tick resyncs to the current time instead of advancing by one period.
    /// It is set to 1.2 × the period, capped at 20 seconds.
    /// </summary>
    private float m_fMaxForAdjust = 0;

    private float m_fUpdatePeriod = 0;
    private float m_fPrevUpdateTime = 0;

    private int m_iUpdatePeriod = 0;
    private int m_iUpdateCount = 0;

    private E_UPDATE_TYPE m_eUpdateType;
    #endregion

    #region 프로퍼티
    public float fUpdatePeriod
    {
        get { return m_fUpdatePeriod; }
        set { m_fUpdatePeriod = value; }
    }

    public int iUpdatePeriod
    {
        get { return m_iUpdatePeriod; }
        set { m_iUpdatePeriod = value; }
    }
    #endregion

    #region 생성자
    public CPeriodUpdate(float fUpdatePeriod)
    {
        UpdatePeriod(fUpdatePeriod);
        // With a reference of 0, the first poll at any time at least one period in is due at once.
        m_fPrevUpdateTime = 0.0f;

        m_eUpdateType = E_UPDATE_TYPE.UPDATE_TYPE_TIME;
    }

    public CPeriodUpdate(int iUpdatePeriod)
    {
        m_iUpdatePeriod = iUpdatePeriod;
        m_eUpdateType = E_UPDATE_TYPE.UPDATE_TYPE_COUNT;
    }
    #endregion

    #region 함수
    // 대체로 이 만을 쓰면 됨
    public bool IsNowUpdateTime()
    {
        // Time.time is scaled game time, so slowing or pausing it through timeScale also delays
        // the schedule.
        return IsNowUpdateTime(Time.time);
    }

    public bool IsNowUpdateTime(float fCurrTime)
    {
        switch (m_eUpdateType)
        {
            case E_UPDATE_TYPE.UPDATE_TYPE_TIME:
                {
                    // A zero period makes every poll due.
                    if (m_fUpdatePeriod == 0.0f)
                    {
                        return true;
                    }

                    if ((fCurrTime - m_fPrevUpdateTime) >= m_fUpdatePeriod)
                    {
                        // With a period of 1.0 and a limit of 1.2: after a reference of 0, a poll
                        // at 1.1 advances the reference to 1.0, keeping ticks on the 1-second
                        // grid. A poll at 3.0 instead exceeds 1.2, so the reference jumps to 3.0
                        // and the missed ticks are not replayed.
                        if ((fCurrTime - m_fPrevUpdateTime) > m_fMaxForAdjust)
                        {
                            m_fPrevUpdateTime = fCurrTime;
                        }
                        else
                        {
                            m_fPrevUpdateTime += m_fUpdatePeriod;
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            case E_UPDATE_TYPE.UPDATE_TYPE_COUNT:
                {
                    // The counter rises on every poll and resets to 0 on each true result, so a
                    // period of 3 is due on every third call. A period of 0 is due on every call,
                    // and the left-hand test short-circuits before the modulo, avoiding division
                    // by zero.
                    ++m_iUpdateCount;
                    if (m_iUpdatePeriod == 0 ||
                        (m_iUpdatePeriod != 0 && m_iUpdateCount % m_iUpdatePeriod == 0))
                    {
                        m_iUpdateCount = 0;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
        }
        return true;
    }

    #region UpdatePeriod
    private void UpdatePeriod(float val)
    {
        m_fUpdatePeriod = val;
        m_fMaxForAdjust = (m_fUpdatePeriod * 1.2f);
        if (m_fMaxForAdjust > 20.0f)
        {
            m_fMaxForAdjust = 20.0f;
        }
    }
    #endregion
    #region PrevUpdateTime
    private float PrevUpdateTime()
    {
        return m_fPrevUpdateTime;
    }
    private void PrevUpdateTime(float val)
    {
        m_fPrevUpdateTime = val;
    }
    #endregion
    private void ResetUpdate(float fCurrTime)
    {
        m_fPrevUpdateTime = fCurrTime;
    }
    #endregion
}
