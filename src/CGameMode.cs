/// <summary>
/// The current play: the chosen stage and round, the opponent, auto play, and how the stage is going.
/// </summary>
public class CGameMode
{
    private int m_iSelectMap;
    /// <summary>
    /// Rounds start at 1.
    /// </summary>
    private int m_iSelectRound = 1;
    private long m_l3v3UserSeq;
    private bool m_bAutoFire;
    private int m_iAutoClearCount;
    private float m_fStartTime;
    private byte m_btContinue;

    private bool m_bWin;
    private bool m_bLose;
    private bool m_bDie;
    private bool m_bEnd;
    private bool m_bTimeOver;
    private bool m_bMonsterDieEvent;
    private bool m_bChallengeRememberWin;

    public CGameMode()
    {
    }

    public void Init()
    {
        // Only the stage outcome is cleared. The selection fields keep their values.
        ClearMode();
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// Clears the outcome of the last stage when a new one starts. The chosen stage, auto play and the
    /// remembered challenge win stay.
    /// </summary>
    public void ClearMode()
    {
        // The opponent, auto clear count, start time and continue count are also left as they are.
        m_bWin = false;
        m_bLose = false;
        m_bDie = false;
        m_bEnd = false;
        m_bTimeOver = false;
        m_bMonsterDieEvent = false;
    }

    public int iSelectMap
    {
        get { return m_iSelectMap; }
        set { m_iSelectMap = value; }
    }

    public int iSelectRound
    {
        get { return m_iSelectRound; }
        set { m_iSelectRound = value; }
    }

    public long l3v3UserSeq
    {
        get { return m_l3v3UserSeq; }
        set { m_l3v3UserSeq = value; }
    }

    public bool bAutoFire
    {
        get { return m_bAutoFire; }
        set { m_bAutoFire = value; }
    }

    public int iAutoClearCount
    {
        get { return m_iAutoClearCount; }
        set { m_iAutoClearCount = value; }
    }

    public float fStartTime
    {
        get { return m_fStartTime; }
        set { m_fStartTime = value; }
    }

    public byte btContinue
    {
        get { return m_btContinue; }
        set { m_btContinue = value; }
    }

    /// <summary>
    /// The setters do no checks. Win, lose, die and end can all be true at once until ClearMode.
    /// </summary>
    public bool bWin
    {
        get { return m_bWin; }
        set { m_bWin = value; }
    }

    public bool bLose
    {
        get { return m_bLose; }
        set { m_bLose = value; }
    }

    public bool bDie
    {
        get { return m_bDie; }
        set { m_bDie = value; }
    }

    public bool bEnd
    {
        get { return m_bEnd; }
        set { m_bEnd = value; }
    }

    public bool bTimeOver
    {
        get { return m_bTimeOver; }
        set { m_bTimeOver = value; }
    }

    public bool bMonsterDieEvent
    {
        get { return m_bMonsterDieEvent; }
        set { m_bMonsterDieEvent = value; }
    }

    public bool bChallengeRememberWin
    {
        get { return m_bChallengeRememberWin; }
        set { m_bChallengeRememberWin = value; }
    }
}
