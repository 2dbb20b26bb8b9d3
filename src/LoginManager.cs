/*
 * Keeps one persistent component that runs periodic background requests and drives the Google
 * login and cloud save/load flow. Once a client user exists, Update checks three timers on
 * unscaled time: it refreshes the auto-save countdown label every second, sends a logger request
 * every 60 seconds and polls the mail endpoint every 60 seconds. A login request stores its
 * purpose in m_eGoogleLogin, and onInitGooglePlayComplete reads it later to resume the action that
 * started the login. The cloud path is a chain of asynchronous web requests: a permission callback
 * supplies an email, a check request then either fills the popup from server data or fetches a
 * slot, and a load can pull XML save data and then a nickname. Every request goes through
 * CWebManager.Send to CDefine.ACCOUNT_URL, and each reply arrives in a matching Response method.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using SimpleJSON;

public class LoginManager : MonoBehaviour 
{
	/// <summary>
	/// UI wrapper assigned by SetUI. Every label, popup and button binding in this class goes
	/// through it, so SetUI must run before Update reaches UpdateAutoCloudTime or before any popup
	/// handler runs.
	/// </summary>
	private CUI	m_CUI;

	private bool m_bIOSBugFixFlag = false;

	//	Update Count
	private float m_fUpdateAutoCloudTime = 0f;
	/// <summary>
	/// These fields, together with the auto-save field above, hold the unscaled time after which
	/// each timer may fire again. Because they start at 0, the first Update that finds a user fires
	/// the report and mail timers at once.
	/// </summary>
	private float m_fUpdateReportTime = 0f;
	private float m_fUpdateMailTime = 0f;

	// 구글 로그인 할때 처리할 인터페이스
	public enum e_GoogleLogin
	{
		patch,
		showGoogleMenu,
		showAchievement,
		showLeaderboard,
		showCloudMenu,
		showCloudSave,
		showCloudLoad,
		option,
		cloudMigrate,
	};
	/// <summary>
	/// Set by EH_btn_Login_GooglePlay before any check. onInitGooglePlayComplete switches on it
	/// once the asynchronous login ends, so only the most recent request is resumed.
	/// </summary>
	private e_GoogleLogin	m_eGoogleLogin;

	// Cloud 처리
	int	m_iCloudSelectSlot = 0;
	/// <summary>
	/// Set to true by EH_btn_cloud_load_ok and by ResponseDataCloudLoad when the result is 1.
	/// Nothing in this class sets it back to false.
	/// </summary>
	public bool m_bCloudLoadOK = false;	// 로그인할때 클라우드 가져왔는지 검사

	void OnDestroy()
	{
	}
	
	void Awake()
	{
		// Keeps this component alive across scene loads, so its timers keep running and the
		// response callbacks aimed at it still have a target after a scene change.
		UnityEngine.Object.DontDestroyOnLoad(this);
		// Registers the handler here, before any cloud request. The result of
		// requestCheckPermissionCloud, called in EH_btn_Cloud, is delivered through this delegate.
		AndroidManager.Instance.onCheckPermissionCloudEvent = onCheckPermissionCloud;

	}
	
	void Start()
	{
	}
	
	public void Init()
	{
	}
	
	public void SetUI( CUI pUI )
	{
		m_CUI = pUI;
	}
	
	void Update()
	{
		// The logger and mail requests read pUser.lUserSeq, so all three timers wait until both
		// the client and its user exist.
		if( CSingleton<CClient>.Instance == null ){ return; }
		if( CSingleton<CClient>.Instance.pUser == null ){ return; }
		
		//	Cloud Save 남은 시간
		UpdateAutoCloudTime();
		//	로거 전송
		UpdateReportTime();
		//	메일 정보
		UpdatePlayTime();
	}

	//	Cloud Save 남은 시간
	void UpdateAutoCloudTime( bool bForce = false )
	{
		// Fires at most once per second of unscaled time, so Time.timeScale = 0 does not stop it.
		// bForce refreshes immediately and still pushes the next tick one second ahead.
		if( m_fUpdateAutoCloudTime < Time.unscaledTime || bForce )
		{
			m_fUpdateAutoCloudTime = Time.unscaledTime + 1f;
			
			// The value is computed only while the label is active, that is, while the cloud popup
			// is showing.
			if( m_CUI.GetActiveUI("txt_auto_save_time") == true )
			{
				int iLimitTime = CSingleton<CFileControl>.Instance.LimitAutoCloudTime();
				
				// A negative remaining value shows a fixed text entry instead of a clock.
				if( iLimitTime < 0 )
				{
					m_CUI.EditUILabelText( "txt_auto_save_time", 32100055 );
				}
				else
				{
					string strHH = "";
					
					// The value is split by 60 into a leading and a trailing part. For example,
					// 125 gives "2" and "5", and the trailing part is padded to "05", so the label
					// reads "2:05". The leading part is never padded.
					int	iHH = iLimitTime / 60;
					strHH = iHH.ToString();
					
					string strMM = (iLimitTime - (iHH * 60)).ToString();
					if( strMM.Length == 1 ){ strMM = "0" + strMM; }
					
					m_CUI.EditUILabelText( "txt_auto_save_time", m_CUI.SbString(strHH, ":", strMM) );
				}
			}
		}
	}

	//	로거 전송
	public void UpdateReportTime()
	{
		// Sends a logger request of type 3 every 60 seconds of unscaled time. RequestLogger itself
		// does nothing while the patch scene is showing.
		if( m_fUpdateReportTime < Time.unscaledTime )
		{
			m_fUpdateReportTime = Time.unscaledTime + 60f;
			
			RequestLogger( 3 );
		}
	}
	
	//	메일 정보
	public void UpdatePlayTime(bool bForce = false)
	{
		if( m_fUpdateMailTime < Time.unscaledTime || bForce)
		{
			// The timer moves forward before the user check. A user whose sequence is 0 therefore
			// waits another full minute instead of retrying every frame.
			m_fUpdateMailTime = Time.unscaledTime + 60f;
			
			if( CSingleton<CClient>.Instance.pUser.lUserSeq == 0 ){ return; }
			
			RequestMailInfo();
		}
	}

	//	메일 서버로 부터 요청해서 처리
	public void RequestMailInfo()
	{
		// Sends the user sequence, version, device ID and a rotating count to the mail endpoint.
		// The reply is handled later in ResponseMailInfo.
		WWWForm	wwwForm = new WWWForm();
		wwwForm.AddField("cmd", "mailinfo");
		wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		wwwForm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
		wwwForm.AddField("deviceid", CSingleton<CGlobalUI>.Instance.m_strDeviceID.ToString());
		wwwForm.AddField("count", CSingleton<CGlobalUI>.Instance.iRequestMailCount);
		
		// The count is sent before it is incremented, and after it passes 10 it wraps to 1. Once
		// it reaches 1, requests carry 1 through 10 in a repeating cycle.
		CSingleton<CGlobalUI>.Instance.iRequestMailCount++;
		if( CSingleton<CGlobalUI>.Instance.iRequestMailCount > 10 )
		{
			CSingleton<CGlobalUI>.Instance.iRequestMailCount = 1;
		}

		CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseMailInfo, false, 30000 ) );
	}
	
	void ResponseMailInfo(string data)
	{
		// The reply is a two-level array of objects, each tagged by strSection, and the loop
		// handles them in the order they appear.
		JSONNode	jSONNodeAll = JSON.Parse(data);
		int iResultCode = 0;
		
		// The MAIL case reads bBlock, so order matters. A USER_INFO section that comes before the
		// mail entries stops them from being handled, while one that comes after does not undo
		// mails already handled.
		bool bBlock = false;

		CUserInfo	pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		for( int iLoopCount = 0; iLoopCount < jSONNodeAll.Count; ++iLoopCount )
		{
			for( int iLoop = 0; iLoop < jSONNodeAll[iLoopCount].Count; ++iLoop )
			{
				string	strSection = (string)jSONNodeAll[iLoopCount][iLoop]["strSection"];
				switch( strSection )
				{
				case "RESULT":
					{
						iResultCode = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iResultCode"] );
					}
					break;
				case "MAIL":
					//	게임중일때만 메일을 받아서 정리해야한다.
					if( CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_MAIN && bBlock == false )
					{
						//	루프에서 조각들 추가하는 문제로 인해 메일을 자동으로 주는것은 여기서만 처리한다.
						//	보상 받은 정보를 반영하는곳도 여기서만 해야함.
						long	lMailSeq = long.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["lMailSeq"] );
						string	strMessage = (string)jSONNodeAll[iLoopCount][iLoop]["strMessage"];
						DateTime	dtLimitDate = DateTime.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["dtLimitDate"] );
						int		iItemIndex = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iItemIndex"] );
						int		iItemCount = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iItemCount"] );
						int		iCodeMessage = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iCodeMessage"] );
						byte	btItemType = byte.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["btItemType"] );

						// SendMail decides whether a mail is taken into the user info. Only when
						// it returns true is a mailitemreceive request sent for that mail
						// sequence, and ResponseMailItemReceive ignores the reply.
						bool	bSend = pUserInfo.SendMail( lMailSeq, strMessage, iItemIndex, iItemCount, dtLimitDate, iCodeMessage, btItemType );
						if( bSend == true )
						{
							//	Receive Mail Item
							WWWForm	wwwForm = new WWWForm();
							wwwForm.AddField("cmd", "mailitemreceive");
							wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
							wwwForm.AddField("mailseq", lMailSeq.ToString() );

							CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseMailItemReceive, false, 30001 ) );
						}
					}
					break;
				case "USER_INFO":
					// Any value other than 1 clears the flag, so a later USER_INFO section
					// overrides an earlier one.
					bBlock = ( byte.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["bUserBlock"] ) == 1 );
					break;
				}
			}
		}
		
		//	Mail List Ui Refresh
		if( iResultCode == 1 )
		{
			// A result of 1 restarts the mail child UI, if it exists, so it redraws from the
			// updated user info.
			CChildUI	childUI = m_CUI.GetChildUI( CChildUI.EChildID.mail );
			if( childUI != null )
			{
				CChildMailUI	pMail = (CChildMailUI)childUI;
				pMail.Start();
			}
		}
		
		if( bBlock == true )
		{
			// For a blocked user, the code marks the app as disconnected and shows a popup whose
			// OK calls ApplicationQuit on m_CUI. It then freezes scaled time. The timers here use
			// unscaled time, so polling continues.
			CSingleton<CGlobalUI>.Instance.bDissconnectionApp = true;
			
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLang.GetText(10010919), null, "ApplicationQuit", m_CUI );

			Time.timeScale = 0f;
		}
	}

	void ResponseMailItemReceive(string data)
	{
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	//	구글 로그인 한다.
	public bool EH_btn_Login_GooglePlay( e_GoogleLogin eGoogleLogin )
	{
		m_eGoogleLogin = eGoogleLogin;

		// With no network, shows an error popup tagged [100] and returns false. Every caller in
		// this class stops on false.
		if( !AndroidManager.Instance.requestDirectCheckNetworkState() )
		{
			CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( pLang.pUI.SbString( pLang.GetText(10006028), "[100]" ), null, "RemovePopupUI", pLang.pUI );
			return false;
		}

		// When the user is not authenticated, shows an empty popup, starts the platform login and
		// records a first-time analytics event. The outcome arrives later through
		// onInitGooglePlayComplete.
		if( CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() == false )
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, m_CUI );
			AndroidManager.Instance.SetGoogleApiClientLogin();

			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience ("EH_btn_Login_GooglePlay");
		}

		// The return below reflects authentication at this moment. On a first login, callers get
		// false, and their action resumes from onInitGooglePlayComplete using m_eGoogleLogin.
		m_CUI.EH_btn_popup_empty();

		//	로그인이 이미 되어 있을때도 여기로 온다.
		return CSingleton<CClient>.Instance.IsSociallocalUserauthenticated();
	}

	/// <summary>
	/// Called when the login attempt ends. On success with an authenticated user, it saves the
	/// google login type through SaveAccount before resuming the stored intent.
	/// </summary>
	public void onInitGooglePlayComplete( bool bResult )
	{
		//	로딩 이미지 제거
		m_CUI.EH_btn_popup_empty();
		
		if( bResult )
		{
			// A success report without an authenticated user leaves without saving or resuming
			// anything.
			if( CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() == false ){ return; }

			//	로그인 되었으니 처리를 해줘야함.
			CSingleton<CFileControl>.Instance.eLoginType = CFileControl.e_LoginType.google;
			CSingleton<CFileControl>.Instance.SaveAccount();
			
			switch( m_eGoogleLogin )
			{
			case e_GoogleLogin.patch:
				// The patch intent has no follow-up action.
				break;
			case e_GoogleLogin.showGoogleMenu:
				if( CSingletonMono<CMainUI>.Instance != null )
				{
					CSingletonMono<CMainUI>.Instance.EH_btn_ShowGoogleMenu();
				}
				break;
			case e_GoogleLogin.showAchievement:
				if( CSingletonMono<CMainUI>.Instance != null )
				{
					CSingletonMono<CMainUI>.Instance.EH_btn_ShowAchievementsUI();
				}
				break;
			case e_GoogleLogin.showLeaderboard:
				if( CSingletonMono<CMainUI>.Instance != null )
				{
					CSingletonMono<CMainUI>.Instance.EH_btn_ShowLeaderboardUI();
				}
				break;
			case e_GoogleLogin.showCloudMenu:
				// The resumed handlers call EH_btn_Login_GooglePlay again. Now that the user is
				// authenticated it returns true, and the action continues.
				EH_btn_Cloud(null);
				break;
			case e_GoogleLogin.showCloudSave:
				EH_btn_cloud_save_ui();
				break;
			case e_GoogleLogin.showCloudLoad:
				EH_btn_cloud_load_ui();
				break;
			case e_GoogleLogin.option:
				if( CSingletonMono<CChildOptionUI>.Instance != null )
				{
					CSingletonMono<CChildOptionUI>.Instance.SetTextGoogleLogin();
				}
				break;
			case e_GoogleLogin.cloudMigrate:
				if( CSingletonMono<CMainUI>.Instance != null )
				{
					CSingletonMono<CMainUI>.Instance.EH_btn_CloudMigrate_OK();
				}
				break;
			}
		}
		else
		{
			// A failed login shows an error popup for every intent except patch.
			if( m_eGoogleLogin != e_GoogleLogin.patch )
			{
				CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( pLang.pUI.SbString( pLang.GetText(10000085) ), null, "RemovePopupUI", pLang.pUI );
			}
		}
	}

	public void EH_btn_Cloud( object data )
	{
		//	먼저 로그인 체크
		if( CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay( e_GoogleLogin.showCloudMenu ) == false ){ return; }
		
		// Reached only after login succeeds. The permission answer comes back asynchronously
		// through onCheckPermissionCloud.
		AndroidManager.Instance.requestCheckPermissionCloud();
	}

	//	퍼미션 확인시 호출됨
	private void onCheckPermissionCloud(string strValue)
	{
		// An empty value or "NO" means no permission was given, and nothing happens. Any other
		// value is treated as the cloud email.
		if( string.IsNullOrEmpty( strValue ) ){ return; }
		if( strValue == "NO" ){ return; }

		if( CSingleton<CFileControl>.Instance.strCloudEmail != strValue )
		{
			CSingleton<CFileControl>.Instance.strCloudEmail = strValue;
		}
		
		// Asks the server whether cloud data exists for this nickname, email and data type. The
		// empty popup stays open until ResponseCheckCloudLoad closes it.
		WWWForm	wwwForm = new WWWForm();
		wwwForm.AddField("cmd", "checkcloudload");
		wwwForm.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName );
		wwwForm.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail );
		wwwForm.AddField("type", CDefine.iCloudDataType );

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, m_CUI );
		CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseCheckCloudLoad, false, 90001 ) );
	}
	void ResponseCheckCloudLoad(string data)
	{
		m_CUI.EH_btn_popup_empty();
		
		int		iResultCode = 0;
		string	strDateTime = string.Empty;
		
		JSONNode	jSONNodeAll = JSON.Parse(data);

		for( int iLoopCount = 0; iLoopCount < jSONNodeAll.Count; ++iLoopCount )
		{
			for( int iLoop = 0; iLoop < jSONNodeAll[iLoopCount].Count; ++iLoop )
			{
				// Any object carrying iResultCode sets the result. Other objects are searched only
				// for a DATA_INFO section holding strSaveTime.
				if( jSONNodeAll[iLoopCount][iLoop]["iResultCode"] != null )
				{
					iResultCode = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iResultCode"] );
				}
				else
				{
					string	strSection = (string)jSONNodeAll[iLoopCount][iLoop]["strSection"];
					switch( strSection )
					{
					case "DATA_INFO":
						strDateTime = (string)jSONNodeAll[iLoopCount][iLoop]["strSaveTime"];
						break;
					}
				}
			}
		}
		
		// A result of 1 means the server holds the data. The first cloud entry is updated, or
		// created in slot 1, with the server's save time and tagged with the fixed user ID that
		// EH_btn_cloud_load_ok checks to choose the server download path.
		if( iResultCode == 1 )
		{
			CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			
			List<CFileControl.cCloudData>	pListCloudData = CSingleton<CFileControl>.Instance.GetCloudData();
			if( 0 < pListCloudData.Count )
			{
				try
				{
					// The format needs twelve digits, two each for year, month, day, hour, minute
					// and second. An empty or malformed string throws, and the current time is
					// used instead.
					pListCloudData[0].dateTime = System.DateTime.ParseExact( strDateTime, "yyMMddHHmmss", null );
				}
				catch
				{
					pListCloudData[0].dateTime = System.DateTime.Now;
				}

				pListCloudData[0].strUserID = "calmetro";
			}
			else
			{
				CFileControl.cCloudData	sCloudData = new CFileControl.cCloudData();
				
				sCloudData.iSlot = 1;
				try
				{
					sCloudData.dateTime = System.DateTime.ParseExact( strDateTime, "yyMMddHHmmss", null );
				}
				catch
				{
					sCloudData.dateTime = System.DateTime.Now;
				}
				sCloudData.strUserID = "calmetro";

				pListCloudData.Add( sCloudData );
			}

			// Passing true shows the popup, which repeats the login check first.
			PopupCloudMenu( true );
		}
		else
		{
			// For any other result, requests the slot through cloudload. The empty popup stays
			// open until ResponseCloudLoad closes it.
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, m_CUI );
			
			WWWForm	wwwForm = new WWWForm();
			wwwForm.AddField("cmd", "cloudload");
			wwwForm.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail );
			wwwForm.AddField("type", CDefine.iCloudType );

			CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseCloudLoad, false, 90002 ) );
		}
	}
	void ResponseCloudLoad(string data)
	{
		m_CUI.EH_btn_popup_empty();
		
		JSONNode	jSONNodeAll = JSON.Parse(data);
		
		for( int iLoopCount = 0; iLoopCount < jSONNodeAll.Count; ++iLoopCount )
		{
			for( int iLoop = 0; iLoop < jSONNodeAll[iLoopCount].Count; ++iLoop )
			{
				// Each entry overwrites iCloudSlot, so the last entry wins. An empty reply leaves
				// the previous value in place.
				CSingleton<CFileControl>.Instance.iCloudSlot = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iSlot"] );
			}
		}

		// A positive slot marks the slot as received and continues to InitCloud. Otherwise an
		// error popup tagged [101] is shown.
		if( 0 < CSingleton<CFileControl>.Instance.iCloudSlot )
		{
			CSingleton<CFileControl>.Instance.bRecvCloudSlot = true;
			
			InitCloud();
		}
		else
		{
			CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( m_CUI.SbString( pLang.GetText(10006028), "[101]" ), null, "RemovePopupUI", pLang.pUI );
		}
	}


	void InitCloud()
	{
		//	클라우드 파일 읽어 오는 것을 시도 해본다.
		if( CSingleton<CFileControl>.Instance.bLoadCompleteCloud == false )
		{
			// While the cloud file is not yet loaded, this starts the preview load and returns
			// without opening the popup.
			CSingleton<CFileControl>.Instance.StartPreShowCloudData( CFileControl.e_PreShowDataUI.save );
			return;
		}
		
		//	Cloud 파일 처리
		PopupCloudMenu();
	}

	public void PopupCloudMenu( bool bLoadUI = true )
	{
		//	Show Cloud Popup
		if( bLoadUI == true )
		{
			if( CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay( e_GoogleLogin.showCloudMenu ) == false ){ return; }
			// Unity appends "(Clone)" to instantiated objects, so this lookup creates the prefab
			// only once. It is then attached under "Anchor" and registered as a popup.
			if( m_CUI.GetUI( "demong_cloud_set(Clone)" ) == null )
			{
				GameObject	objPrefab = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/demong_ui/demong_cloud_set") );
				m_CUI.AddDynamicUI( objPrefab.transform, "Anchor", string.Empty );
				m_CUI.AddPopupUI( objPrefab.name, CChildUI.EChildID.none );
			}
		}

		// The rest of the method runs on every call. It swaps the images and rebinds the buttons
		// even when bLoadUI is false.
		m_CUI.ActiveUI( "image_none_cloud_save", false, false );
		m_CUI.ActiveUI( "image_none_cloud_load", false, false );
		m_CUI.ActiveUI( "image_google_cloud_save", true, false );
		m_CUI.ActiveUI( "image_google_cloud_load", true, false );
		
		// Buttons find their handlers by method name. Close calls RemovePopupUI on m_CUI, while
		// save, load and auto-save call methods on this object, so renaming any of these methods
		// breaks its button.
		m_CUI.EditButtonLinkScript( "Btt_cloud_close", m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "Btt_cloud_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
			
		m_CUI.EditButtonLinkScript( "Btt_cloud_save", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "Btt_cloud_save", "EH_btn_cloud_save_ui", UIButtonMessage.Trigger.OnClick );
			
		m_CUI.EditButtonLinkScript( "Btt_cloud_load", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "Btt_cloud_load", "EH_btn_cloud_load_ui", UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( "checkbox_auto_save01", this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( "checkbox_auto_save01", "EH_btn_cloud_auto_save", UIButtonMessage.Trigger.OnClick );

		//	Cloud Auto Save
		COptionControl	pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// The checkbox shows the stored option, and EH_btn_cloud_auto_save reads it back after a
		// click.
		m_CUI.SetUICheckbox( "checkbox_auto_save01", pOption.bCloudAutoSave );

		CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		List<CFileControl.cCloudData>	pListCloudData = CSingleton<CFileControl>.Instance.GetCloudData();
		
		//	Cloud Data
		if( 0 < pListCloudData.Count )
		{
			// Only the entry at index 0 is ever shown here.
			m_CUI.EditUILabelText( "txt_date01", pListCloudData[0].dateTime.ToString() );
		}
		else
		{
			m_CUI.EditUILabelText( "txt_date01", pLang.GetText(10000278) );
		}
		
		//	Cloud Save Button
		m_CUI.SetUIButtonEnabled( "Btt_cloud_save", CSingletonMono<CTitleUI>.Instance == null, false );
		//	Cloud Load Button
		m_CUI.SetUIButtonEnabled( "Btt_cloud_load", (0 < pListCloudData.Count), false );
		
		//	Auto Save 초기 시간 설정
		UpdateAutoCloudTime(true);
	}
	
	public void EH_btn_cloud_save_ui()
	{
		//	먼저 로그인 체크
		if( CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay( e_GoogleLogin.showCloudSave ) == false ){ return; }

		// Always uses slot 0. One of two confirmation texts is chosen depending on whether an
		// entry already exists at that index, and OK calls EH_btn_cloud_save_ok.
		m_iCloudSelectSlot = 0;
		
		CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		List<CFileControl.cCloudData>	pListCloudData = CSingleton<CFileControl>.Instance.GetCloudData();
		if( m_iCloudSelectSlot < pListCloudData.Count )
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo( pLang.GetText(10000281), null, "EH_btn_cloud_save_ok", "RemovePopupUI", this, m_CUI, m_CUI );
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo( pLang.GetText(10000280), null, "EH_btn_cloud_save_ok", "RemovePopupUI", this, m_CUI, m_CUI );
		}
	}

	public void EH_btn_cloud_load_ui()
	{
		//	먼저 로그인 체크
		if( CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay( e_GoogleLogin.showCloudLoad ) == false ){ return; }

		// Always uses slot 0, and OK on the confirmation calls EH_btn_cloud_load_ok.
		m_iCloudSelectSlot = 0;

		CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo( pLang.GetText(10000282), null, "EH_btn_cloud_load_ok", "RemovePopupUI", this, m_CUI, m_CUI );
	}
	
	public void EH_btn_cloud_auto_save()
	{
		//	Cloud Auto Save
		COptionControl	pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// Reads the checkbox state after the click, resets the auto-cloud timer in CFileControl
		// and refreshes the label at once.
		pOption.bCloudAutoSave = m_CUI.GetUICheckbox("checkbox_auto_save01");
		
		CSingleton<CFileControl>.Instance.ResetProcessAutoCloudTime();
		UpdateAutoCloudTime(true);
		
		if( pOption.bCloudAutoSave == true )
		{
			CSystemMessageControl	pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			// The [value] placeholder in the message text is replaced with iAutoCloudTime.
			pSystemMessageControl.Add( E_SYS_MESSAGE.centerItem, 2.0f, pLang.GetText(32100054).Replace( "[value]", CSingleton<CFileControl>.Instance.iAutoCloudTime.ToString() ) );
		}
		
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

	void EH_btn_cloud_save_ok()
	{
		// Closes the confirmation, selects the slot and saves with SaveFile(true), then records an
		// analytics event.
		m_CUI.EH_btn_popup_set_ok_no_OK();

		CSingleton<CFileControl>.Instance.SetCloudSelectSlot( m_iCloudSelectSlot );
		CSingleton<CFileControl>.Instance.SaveFile( true );

		CSingleton<CClient>.Instance.TrackEvent("ETC", "CloudSave", "", "", 1);
	}
	
	void EH_btn_cloud_load_ok()
	{
		m_CUI.EH_btn_popup_set_ok_no_OK();

		CSingleton<CFileControl>.Instance.SetCloudSelectSlot( m_iCloudSelectSlot );
		
		// An entry carrying the fixed user ID set in ResponseCheckCloudLoad loads through a server
		// request. Any other entry loads through LoadFile(true).
		List<CFileControl.cCloudData>	pListCloudData = CSingleton<CFileControl>.Instance.GetCloudData();
		//	구글 초단위로 저장시 10초이상 저장 속도가 느려진다고 저장 시간을 2초마다 하도록 변경하였음.
		//	그래서 초단위를 표시하기 위해 구글 Cloud Save를 처리하려고 했는데..
		//	닉네임을 구글 Cloud Save에 닉네임을 저장해 둬야하는데 문제가 Cloud 받는시간 때문에 닉네임 저장이 비동기식으로 되어 버림
		//	그래서 귀찮더라도 구글 Cloud 체크와 로딩과 닉네임 체크 등으로 해야함.
		if( pListCloudData[0].strUserID == "calmetro" )
		{
			WWWForm	wwwForm = new WWWForm();
			wwwForm.AddField("cmd", "datacloudload");
			wwwForm.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName );
			wwwForm.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail );
			wwwForm.AddField("type", CDefine.iCloudDataType );

			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, m_CUI );
			CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseDataCloudLoad, false, 90004 ) );
		}
		else
		{
			CSingleton<CFileControl>.Instance.LoadFile( true );
		}

		// Set right away, before the server request below has answered.
		m_bCloudLoadOK = true;

		CSingleton<CClient>.Instance.TrackEvent("ETC", "CloudLoad", "", "", 1);
	}
	void ResponseDataCloudLoad(string data)
	{
		m_CUI.EH_btn_popup_empty();

		// Backslashes are removed first, so escaped characters inside the embedded XML no longer
		// carry escapes.
		data = data.Replace( "\\", string.Empty );
		// Reads the character two positions before the first "}]". For a reply containing
		// ..."iResultCode":"1"}], that character is 1.
		int iValue = int.Parse( data.Substring(data.IndexOf( "}]" ) - 2, 1) );
		
		if( iValue == 1 )
		{
			m_bCloudLoadOK = true;

			int	iPos = data.IndexOf( "<?xml" );
			// The +7 is the length of "</root>", so the cut runs from "<?xml" through the closing
			// tag. For example, if "<?xml" is at 10 and "</root>" starts at 90, the length is 87,
			// covering positions 10 to 96.
			string	strXML = data.Substring( iPos, data.IndexOf( "</root>" ) + 7 - iPos );
			
			XmlDocument	xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(strXML);
			
			// The name and email are captured before LoadFile runs, so the nickname request sends
			// the values held before the cloud data is applied.
			string	strName = CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			string	strEMail = CSingleton<CFileControl>.Instance.strCloudEmail;

			CSingleton<CFileControl>.Instance.LoadFile( true, null, xmlDoc );
			CSingleton<CFileControl>.Instance.CompleteCloudLoad();
			
			//	Cloud 닉네임을 처리한다.
			WWWForm	wwwForm = new WWWForm();
			wwwForm.AddField("cmd", "datacloudloadnick");
			wwwForm.AddField("nick", strName );
			wwwForm.AddField("email", strEMail );
			wwwForm.AddField("type", CDefine.iCloudDataType );

			// The reply is handled in ResponseDataCloudLoadNick, which closes the popup and, on
			// result 1, applies the nickname from DATA_INFO.
			CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseDataCloudLoadNick, false, 90005 ) );
		}
		else
		{
			CLanguageControl	pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( m_CUI.SbString( pLang.GetText(10006028), "[104]" ), null, "RemovePopupUI", pLang.pUI );
		}
	}
	void ResponseDataCloudLoadNick(string data)
	{
		m_CUI.EH_btn_popup_empty();
		
		int		iResultCode = 0;
		string	strNick = string.Empty;
		
		JSONNode	jSONNodeAll = JSON.Parse(data);
		
		for( int iLoopCount = 0; iLoopCount < jSONNodeAll.Count; ++iLoopCount )
		{
			for( int iLoop = 0; iLoop < jSONNodeAll[iLoopCount].Count; ++iLoop )
			{
				if( jSONNodeAll[iLoopCount][iLoop]["iResultCode"] != null )
				{
					iResultCode = int.Parse( (string)jSONNodeAll[iLoopCount][iLoop]["iResultCode"] );
				}
				else
				{
					string	strSection = (string)jSONNodeAll[iLoopCount][iLoop]["strSection"];
					switch( strSection )
					{
					case "DATA_INFO":
						strNick = (string)jSONNodeAll[iLoopCount][iLoop]["strNick"];
						break;
					}
				}
			}
		}
		
		if( iResultCode == 1 )
		{
			//	Nick Change
			CSingleton<CClient>.Instance.pUser.pUserInfo.strName = strNick;
		}
	}

	/// <summary>
	/// Returns early in the patch scene. The type is sent as a form field and also added to 10601
	/// to form the request number passed to Send.
	/// </summary>
	public void RequestLogger(byte btType)
	{
		//	Patch 처음에도 오니까 확인
		if( m_CUI.strThisScene == CDefine.strScenePatch ){ return; }

		WWWForm	wwwForm = new WWWForm();

		wwwForm.AddField("cmd", "logger2");
		wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		wwwForm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
		wwwForm.AddField("count", CSingleton<CGlobalUI>.Instance.lLogger.ToString());
		wwwForm.AddField("storetype", (int)(byte)CDefine.STORETYPE);
		wwwForm.AddField("type", btType.ToString() );

		CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, wwwForm.data, ResponseLogger, false, 10601 + btType ) );
	}
	
	public void ResponseLogger(string data)
	{			
		JSONNode	jsonNode = JSON.Parse(data);

		// Once a result code of 2 is stored, later replies no longer overwrite it. The info flag
		// is set on every reply, and the code is read from the first object of the first array.
		if( CSingleton<CGlobalUI>.Instance.m_iLoggerResultCode != 2 ){ CSingleton<CGlobalUI>.Instance.m_iLoggerResultCode = int.Parse( (string)jsonNode[0][0]["iResultCode"] ); }
		CSingleton<CGlobalUI>.Instance.m_bLoggerInfo = true;
	}
}
