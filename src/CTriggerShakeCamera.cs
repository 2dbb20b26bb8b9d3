/// <summary>
/// Starts a camera shake with a given amplitude, frequency and length in the chosen direction. All
/// of the work is in Update, which first sets the shake options and then starts an up-down or
/// left-right shake. Each call to Update starts the shake again with the same settings. Start and
/// OnDestroy are empty, so nothing is cleared when the trigger ends.
/// </summary>
public class CTriggerShakeCamera : CTrigger
{
    private float m_fAmp = 0.0f;            // 진폭 
    private float m_fFreq = 0.0f;           // 주파수
    private float m_fTime = 0.0f;           // 시간
    private e_ShakeDirection m_eShakeDirection = e_ShakeDirection.leftRight;

    /// <summary>
    /// The explicit int values keep upDown at 0 and leftRight at 1.
    /// </summary>
    public enum e_ShakeDirection : int
    {
        upDown = 0,
        leftRight,
    };

    /** @brief 생성자
     */
    public CTriggerShakeCamera(float fStartTime, float fDurationTime, float fAmp, float fFreq, float fTime, e_ShakeDirection eShakeDirection)
        : base(fStartTime, fDurationTime)
    {
        m_fAmp = fAmp;
        m_fFreq = fFreq;
        m_fTime = fTime;
        m_eShakeDirection = eShakeDirection;
    }

    /** @brief 시작
     */
    public override void Start()
    {
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
    }

    /** @brief 갱신
     */
    public override void Update()
    {
        CCameraManager cCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
        // The options are set before the shake starts, so the new amplitude and frequency apply to
        // the shake started just below.
        cCameraManager.SetShakeOption(m_fAmp, m_fFreq);
        switch (m_eShakeDirection)
        {
            case e_ShakeDirection.upDown:
                cCameraManager.StartUpDownShake(m_fTime);
                break;
            case e_ShakeDirection.leftRight:
                cCameraManager.StartLeftRightShake(m_fTime);
                break;
        }
    }
};
