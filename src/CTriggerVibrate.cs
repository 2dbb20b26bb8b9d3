using UnityEngine;

public class CTriggerVibrate : CTrigger {

    private long m_lTime;

    public CTriggerVibrate (float fStartTime, float fDurationTime, long lTime) : base (fStartTime, fDurationTime)
    {
        m_lTime = lTime;
    }

    // 초기화
    public override void		Start ()
    {
        COptionControl pControl = (COptionControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_OPTION_CONTROL);
        if (pControl.eVibrate == COptionControl.E_VIBRATE.VIBRATE_OFF)
        {
            return;
        }
            
        #if UNITY_ANDROID

        AndroidManager.Instance.requestVibrate (m_lTime);

        #endif
    }

    // 종료 시 호출.
    public override void	OnDestroy ()
	{

    }

    // Update에서의 연산.
    public override void	Update ()
	{
	}
}
