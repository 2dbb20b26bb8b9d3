/*
 * Holds the game's top-level state, the patch step, the in-play event state with its timestamps,
 * and per-step device-check flags, all as plain fields behind accessors. Event-state changes are
 * only staged here. ChangeEventState records the requested next state and the previous one,
 * ChangeEventStateDelay stores a pending state with an absolute due time, and within this class
 * EventState itself is written only by its setter and by InitGamePlayState. Device checks use two
 * parallel bool arrays, one for steps tried and one for steps received, indexed by e_deviceCheck.
 * Both setters can also drive a popup through a CUI.
 */
using UnityEngine;

public class CState
{
	/// <summary>
	/// The patch steps in order; max is a count, not a step.
	/// </summary>
	public enum E_PATCH_STATE
	{
		kakaoLogo=0,
		companyLogo,
		termsCheck,
		deviceCheck,
		versionCheck,
		xmlCheck,
		totalXmlCheck,
		fileCheck,
		kakao,
		complete,
		max
	};

	public enum GAME_STATE
	{
		GAME_STATE_NONE = 0,
		GAME_STATE_PATCH,
		GAME_STATE_INIT,
		GAME_STATE_SERVER_SELECT,
		GAME_STATE_LOGIN,
		GAME_STATE_LOGIN_RETRY,
		GAME_STATE_LOGIN_WAIT,
		GAME_STATS_TITLE,
		GAME_STATE_CREATE_PLAYER,
		GAME_STATE_CONTINUE,
		GAME_STATE_PRACTICE,
		GAME_STATE_LOADING,
		GAME_STATE_MAIN,
		GAME_STATE_CHARACTER,
		GAME_STATE_STATUE,
		GAME_STATE_OPTION,
		GAME_STATE_PLAY,
		GAME_STATE_RESULT,
		GAME_STATE_EXIT,
		GAME_STATE_MAX,
		GAME_STATS_TEST
	}
	/// <summary>
	/// max sizes both device-check arrays, and each step's integer value is its slot, so adding a
	/// step before max grows both arrays.
	/// </summary>
	public enum e_deviceCheck
	{
		checkVersion=0,
		checkNetworkState,
		defaultLanguage,
		initPaymentSystem,
		checkSign,
		checkLVL,
		max
	}
	public enum E_EVENT_STATES
	{
		ESTATE_NONE = 0,
		ESTATE_INIT,
		ESTATE_INTRO,
		ESTATE_BOSS_APPEAR,
		ESTATE_PLAYING,
		ESTATE_RESULT,
		ESTATE_END_GAME,
		ESTATE_CONTINUE,
		ESTATE_TOOL_MODE
	}

	/// <summary>
	/// Starts at GAME_STATE_PLAY, so a fresh instance is already in play without calling
	/// InitGamePlayState.
	/// </summary>
	private GAME_STATE		m_eGameState		= GAME_STATE.GAME_STATE_PLAY;
	private	E_EVENT_STATES	m_eEventState		= E_EVENT_STATES.ESTATE_INIT;
	private	E_EVENT_STATES	m_eNextEventState	= E_EVENT_STATES.ESTATE_INIT;
	private	E_EVENT_STATES	m_ePrevEventState	= E_EVENT_STATES.ESTATE_INIT;
	private	E_EVENT_STATES	m_eDelayEventState	= E_EVENT_STATES.ESTATE_INIT;
	/// <summary>
	/// These four timestamps are captured as Time.time when the object is built. InitGamePlayState
	/// resets them, and the Add and Delay methods move them.
	/// </summary>
	private	float			m_fEventStateChangeTime	= Time.time;
	private	float			m_fEventStateDramaTime	= Time.time;
	private	float			m_fEventStateDelayTime	= Time.time;
	private float			m_fEventStateEnterTime	= Time.time;

	/// <summary>
	/// Both patch-step fields start at deviceCheck and m_fPatchStateDelayTime starts at 0; nothing
	/// in this class reads or advances them.
	/// </summary>
	public E_PATCH_STATE	m_ePatchState		= E_PATCH_STATE.deviceCheck;
	public E_PATCH_STATE	m_eNextPatchState	= E_PATCH_STATE.deviceCheck;

	public float			m_fPatchStateDelayTime;

	/// <summary>
	/// Slot i says whether step i has been tried, and in the array below whether its reply has
	/// arrived.
	/// </summary>
	private bool[] m_bTryDeviceCheck = new bool[(byte)e_deviceCheck.max];
	private bool[] m_bReceiveDeviceCheck = new bool[(byte)e_deviceCheck.max];

	/// <summary>
	/// The step currently being worked on, set by SetDeviceCheck and returned to checkVersion by
	/// ClearDeviceCheck.
	/// </summary>
	private e_deviceCheck m_eDeviceCheck;

	void Start () {
	
	}
	
	void Update () {
		switch (m_eGameState)
		{
			case GAME_STATE.GAME_STATE_NONE:
				break;
			case GAME_STATE.GAME_STATE_INIT:
				break;
			case GAME_STATE.GAME_STATE_SERVER_SELECT:
				break;
			case GAME_STATE.GAME_STATE_LOGIN:
				break;
			case GAME_STATE.GAME_STATE_LOGIN_RETRY:
				break;
			case GAME_STATE.GAME_STATE_LOGIN_WAIT:
				break;
			case GAME_STATE.GAME_STATE_CREATE_PLAYER:
				break;
			case GAME_STATE.GAME_STATE_CONTINUE:
				break;
			case GAME_STATE.GAME_STATE_PRACTICE:
				break;
			case GAME_STATE.GAME_STATE_LOADING:
				break;
			case GAME_STATE.GAME_STATE_MAIN:
				break;
			case GAME_STATE.GAME_STATE_OPTION:
				break;
			case GAME_STATE.GAME_STATE_RESULT:
				break;
			case GAME_STATE.GAME_STATE_EXIT:
				break;
			case GAME_STATE.GAME_STATE_MAX:
				break;
		}
	}
	//--------------------------------------------------------------------------------------------------------
	public void InitGamePlayState()
	{
		// Sets the same values as the field initializers: play state, every event-state slot at
		// ESTATE_INIT and every timestamp at the current Time.time.
		m_eGameState		= GAME_STATE.GAME_STATE_PLAY;
		m_eEventState		= E_EVENT_STATES.ESTATE_INIT;
		m_eNextEventState	= E_EVENT_STATES.ESTATE_INIT;
		m_ePrevEventState	= E_EVENT_STATES.ESTATE_INIT;
		m_eDelayEventState	= E_EVENT_STATES.ESTATE_INIT;
		m_fEventStateChangeTime	= Time.time;
		m_fEventStateDramaTime	= Time.time;
		m_fEventStateDelayTime	= Time.time;
		m_fEventStateEnterTime	= Time.time;
	}
	//--------------------------------------------------------------------------------------------------------
	public void		ChangeEventStateDelay (E_EVENT_STATES eEventStates, float fDelayTime)
	{
		// Stores an absolute due time rather than a countdown: at Time.time 12.0 a delay of 1.5
		// gives 13.5. Neither EventState nor NextEventState changes here.
		m_eDelayEventState		= eEventStates;
		m_fEventStateDelayTime	= fDelayTime + Time.time;
	}
	//--------------------------------------------------------------------------------------------------------
	public void		ChangeEventState (E_EVENT_STATES eEventStates)
	{
		CDefine.DebugLog (" ============================= ChangeEventState : " + eEventStates);

		// NextEventState gets the request, and PrevEventState is copied from the EventState of the
		// shared CSingleton<CState> instance, not necessarily from this object. EventState stays
		// as it was until something sets it.
		m_eNextEventState	= eEventStates;
		m_ePrevEventState	= CSingleton<CState>.Instance.EventState;
	}
	//--------------------------------------------------------------------------------------------------------
	public void		AddEventStateChangeTime (float fDelay)
	{
		AddEventStateChangeTime (fDelay, false);
	}
	//--------------------------------------------------------------------------------------------------------
	public void		AddEventStateChangeTime (float fDelay, bool bReset)
	{	
		// With bReset the delay counts from now, otherwise it extends the stored time. If the
		// stored time is 8 and Time.time is 10, adding 2 gives 10 without reset and 12 with it. A
		// negative fDelay moves the time earlier.
		if (bReset)
		{
			m_fEventStateChangeTime = Time.time;
		}
		m_fEventStateChangeTime += fDelay;
	}
	//--------------------------------------------------------------------------------------------------------
	public void		AddEventStateDramaTime (float fDelay)
	{
		AddEventStateDramaTime (fDelay, false);
	}
	//--------------------------------------------------------------------------------------------------------
	public void		AddEventStateDramaTime (float fDelay, bool bReset)
	{	
		// Same rule as the change time, applied to the drama timestamp; the one-argument overload
		// never resets.
		if (bReset)
		{
			m_fEventStateDramaTime = Time.time;
		}
		m_fEventStateDramaTime += fDelay;
	}
	//--------------------------------------------------------------------------------------------------------
	public GAME_STATE 	GameState
	{
		get { return m_eGameState; }
		set 
		{ 
			m_eGameState = value;

			if (m_eGameState == GAME_STATE.GAME_STATE_CONTINUE)
			{
			}
			else if (m_eGameState == GAME_STATE.GAME_STATE_PRACTICE)
			{
			}
		}
	}
	//--------------------------------------------------------------------------------------------------------
	public E_EVENT_STATES EventState
	{
		get { return m_eEventState; }
		set { m_eEventState = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public E_EVENT_STATES NextEventState
	{
		get { return m_eNextEventState; }
		set { m_eNextEventState = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public E_EVENT_STATES PrevEventState
	{
		get { return m_ePrevEventState; }
		set { m_ePrevEventState = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public E_EVENT_STATES DelayEventState
	{
		get { return m_eDelayEventState; }
		set { m_eDelayEventState = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public float fEventStateChangeTime
	{
		get { return m_fEventStateChangeTime; }
		set { m_fEventStateChangeTime = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public float fEventStateDramaTime
	{
		get { return m_fEventStateDramaTime; }
		set { m_fEventStateDramaTime = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public float fEventStateDelayTime
	{
		get { return m_fEventStateDelayTime; }
		set { m_fEventStateDelayTime = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public float fEventStateEnterTime
	{
		get { return m_fEventStateEnterTime; }
		set { m_fEventStateEnterTime = value; }
	}
	//--------------------------------------------------------------------------------------------------------
	public void SetTryDeviceCheck(e_deviceCheck eDeviceCheck, bool bValue, CUI pUI )
	{
		// Steps at or past e_deviceCheck.max have no slot and are ignored, leaving both the flag
		// and the UI untouched.
		if( m_bTryDeviceCheck.Length <= (byte)eDeviceCheck )
			return;

		m_bTryDeviceCheck[(byte)eDeviceCheck] = bValue;

		// The flag is written before the UI is touched, and with a null pUI only the flag changes.
		// Otherwise the global popup is emptied and the UI's delayed device-check popup is
		// started.
		if(pUI != null)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, pUI );
			pUI.PopupDelayDeviceCheck();
		}
	}
	//--------------------------------------------------------------------------------------------------------
	public bool GetTryDeviceCheck(e_deviceCheck eDeviceCheck)
	{
		// An out-of-range step reads as false, the same as a step never tried.
		if( m_bTryDeviceCheck.Length <= (byte)eDeviceCheck )
			return false;
		
		return m_bTryDeviceCheck[(byte)eDeviceCheck];
	}
	//--------------------------------------------------------------------------------------------------------
	public void SetReceiveDeviceCheck(e_deviceCheck eDeviceCheck, bool bValue, CUI pUI)
	{
		if( m_bReceiveDeviceCheck.Length <= (byte)eDeviceCheck )
			return;

		m_bReceiveDeviceCheck[(byte)eDeviceCheck] = bValue;

		// Counterpart to the popup in SetTryDeviceCheck: the UI empties its popup through its own
		// handler and stops the delayed device-check popup.
		if(pUI != null)
		{
			pUI.EH_btn_popup_empty();
			pUI.PopupDelayDeviceCheckStop();
		}
	}
	//--------------------------------------------------------------------------------------------------------
	public bool GetReceiveDeviceCheck(e_deviceCheck eDeviceCheck)
	{
		if( m_bReceiveDeviceCheck.Length <= (byte)eDeviceCheck )
			return false;
		
		return m_bReceiveDeviceCheck[(byte)eDeviceCheck];
	}
	//--------------------------------------------------------------------------------------------------------
	public void SetDeviceCheck(e_deviceCheck eDeviceCheck)
	{
		m_eDeviceCheck = eDeviceCheck;
	}
	//--------------------------------------------------------------------------------------------------------
	public e_deviceCheck GetDeviceCheck()
	{
		return m_eDeviceCheck;
	}
	//--------------------------------------------------------------------------------------------------------
	public void ClearDeviceCheck( CUI pUI )
	{
		// Returns every step to not tried and not received and the current step to checkVersion.
		// It then empties the popup through CGlobalUI with whatever pUI was passed, null included.
		for(byte i = 0;i<m_bTryDeviceCheck.Length; ++i)
			m_bTryDeviceCheck[i] = false;

		for(byte i = 0;i<m_bReceiveDeviceCheck.Length; ++i)
			m_bReceiveDeviceCheck[i] = false;
		
		m_eDeviceCheck = e_deviceCheck.checkVersion;
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, pUI );
	}
}
