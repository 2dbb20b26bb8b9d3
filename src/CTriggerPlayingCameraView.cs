/// <summary>
/// Forces the camera manager's playing view mode for as long as the trigger runs; the view is set
/// only in Update, so nothing happens until the first Update, and OnDestroy does not restore the
/// previous view.
/// </summary>
public class CTriggerPlayingCameraView : CTrigger
{
    private CCameraManager.e_PlayingCameraView m_ePlayingCameraView;
    private bool m_bResetTime;

    /** @brief 생성자
     */
    public CTriggerPlayingCameraView(float fStartTime, float fDurationTime, CCameraManager.e_PlayingCameraView ePlayingCameraView, bool bResetTime)
        : base(fStartTime, fDurationTime)
    {
        m_ePlayingCameraView = ePlayingCameraView;
        m_bResetTime = bResetTime;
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

        cCameraManager.SetPlayingCameraView(m_ePlayingCameraView);

        if (m_bResetTime)
        {
            // With the flag set, the view start time is set to 0 on every Update, not only the
            // first one.
            cCameraManager.fCameraViewStartTime = 0.0f;
        }
    }
};
