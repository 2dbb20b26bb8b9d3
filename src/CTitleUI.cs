/*
 * Drives the title scene: it starts the ad and tracking SDKs, waits each frame until the client,
 * tables and web layer report loaded, holds on Android storage permission, then logs the device in
 * and fetches user info before showing the play, language, cloud and more buttons. Update is the
 * hub: it keeps everything behind the load checks and the permission flags, and moves m_eState
 * from LOADWAIT through MAINENTERWAIT to COMPLETE once save data exists. RequestLogin and
 * RequestUserInfo post forms to the account URL and continue in ResponseLogin and
 * ResponseUserInfo, which install the user on the client singleton and call load_main_enter. Play
 * leads either to the rename flow ending in change_nickname_ok or straight to NextScene, which
 * picks the main or character-start scene. The language popup funnels through EH_btn_option_lang
 * into EH_btn_option_value, which stores the choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using NetworkLibrary.NetworkLibrary.http;
using LitJson;
using Ionic.Zip;
using U3DXT;
using U3DXT.Utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

using Table;
using IgaworksUnityAOS;
using SimpleJSON;
using UnityEngine.Advertisements;

public class CTitleUI : CUI
{
    /// <summary>
    /// Steps of the title flow held in m_eState. Update starts a login only from LOADWAIT and
    /// leaves that state on the same frame, so the login block there runs once per scene instance.
    /// </summary>
    enum E_TITLE_STATE
    {
        LOADWAIT,
        RENAMEWAIT,
        DISACCOUNTWAIT,
        MAINENTERWAIT,
        COMPLETE
    }

    E_TITLE_STATE m_eState = E_TITLE_STATE.LOADWAIT;
    /// <summary>
    /// Guards the one-time PvpRankManager Init in Update, which happens on the first frame after
    /// the storage permission gate opens.
    /// </summary>
    bool m_bTapjoyAppLaunch = false;
    /// <summary>
    /// Set only by change_nickname_ok, and only when the user had not yet seen the opening. While
    /// it is true and m_bEndOpening is false, Update watches the opening text and handles touches.
    /// </summary>
    bool m_bOpening = false;
    /// <summary>
    /// Latches when the opening ends, so the fade and NextScene in Update are started a single
    /// time.
    /// </summary>
    bool m_bEndOpening = false;
    /// <summary>
    /// Target local y for the opening text; Update ends the opening once the text's localPosition.y
    /// is at or above this value.
    /// </summary>
    float m_fOpeningEndPos = 0.0f;

    /// <summary>
    /// Hands teardown to the CUI base through baseOnDestroy.
    /// </summary>
    void OnDestroy()
    {
        baseOnDestroy();
    }

    /// <summary>
    /// Runs before Start: starts the ad SDKs, records launch events, registers the package-launch
    /// callback, then builds the UI and hides the opening text and the title buttons behind an
    /// empty popup until Update finds loading complete.
    /// </summary>
    void Awake()
    {
        // Unity Ads is initialised with test mode off, and AdColony is configured with the current
        // version name and the zone from CDefine.
        var appId = "YOUR_UNITY_ADS_GAME_ID";
        Advertisement.Initialize(appId, false);
		AdColony.Configure(ResourceSwitcher.GetCurrentVersionName(), "YOUR_ADCOLONY_APP_ID", CDefine.ADCOLONY_ZONE_ID);

        // The AppLovin key must be set before InitializeSdk, and the interstitial preload follows
        // initialisation.
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial(null);

        // GameExcute is tracked on every Awake, so each load of the title scene sends it once.
        CSingleton<CClient>.Instance.TrackEvent("ETC", "GameExcute", string.Empty, string.Empty, 1L);

        // The flag sits on the CGlobalUI singleton rather than on this object, so LoginComplete
        // with the login type is tracked on the first title load only and later loads skip this
        // block.
        if (CSingleton<CGlobalUI>.Instance.bTitleInitPlugin == false)
        {
            CSingleton<CGlobalUI>.Instance.bTitleInitPlugin = true;

            CSingleton<CClient>.Instance.TrackEvent("ETC", "LoginComplete", CSingleton<CFileControl>.Instance.eLoginType.ToString(), string.Empty, 1L);
        }

        // The callback is attached before the request is made, so the reply for this package can
        // reach onLaunchForPackage.
        AndroidManager.Instance.onLaunchForPackageEvent = onLaunchForPackage;
        AndroidManager.Instance.requestLaunchForPackage(CDefine.DEMONG_HUNTER_1_PAY_PACKAGE_NAME, "Reward");

        m_strThisScene = CDefine.strSceneTitle;

        // The game state and client are set up before InitUI and Init3DUI build the widgets that
        // the ActiveUI calls below act on.
        CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATS_TITLE;
        CSingleton<CClient>.Instance.Init();
        InitUI();
        Init3DUI();

        ActiveUI("opening_text", false, false);

        // The title buttons start hidden; load_main_enter shows them once login or user info has
        // been handled.
        ActiveUI("Btt_play", false, false);
        ActiveUI("Btt_langage", false, false);
        ActiveUI("Btt_cloud", false, false);
        ActiveUI("Btt_more", false, false);
        // An empty popup is opened on the first frame. Update reissues it while loading, and the
        // web responses close it through EH_btn_popup_empty.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
    }

    // Use this for initialization
    void Start()
    {
        // -1 is SleepTimeout.NeverSleep, which keeps the screen on while the title is shown.
        Screen.sleepTimeout = -1;

        // Only iOS gets an explicit 60 fps target; other platforms keep their default frame rate.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.targetFrameRate = 60;
        }

        EditUILabelText("txt_Version", SbString("Ver. ", ResourceSwitcher.GetCurrentVersionName()));

        // Each button is wired in two steps: first the object whose method is called, then the
        // method name UIButtonMessage invokes on click. The language button calls
        // EH_btn_GoSelectLanguage on this title UI.
        EditButtonLinkScript("Btt_langage", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_langage", "EH_btn_GoSelectLanguage", UIButtonMessage.Trigger.OnClick);
        // Brings the flag sprite in line with the stored language before the buttons appear.
        ResetLanguageLabel();

        CSingletonMono<FacebookManager>.newInstance.Init();

        // The cloud button targets the LoginManager instance, not this class, so a click runs its
        // EH_btn_Cloud handler.
        EditButtonLinkScript("Btt_cloud", CSingletonMono<LoginManager>.newInstance, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_cloud", "EH_btn_Cloud", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_more", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_more", "EH_btn_more", UIButtonMessage.Trigger.OnClick);

        ActiveUI("button_set", false, false);


    }

    /// <summary>
    /// Reads the current language from the option control and shows the matching sprite on
    /// image_flag; for example LANG_ESP selects "spain". A value that matches none of the twelve
    /// cases leaves the sprite as it was.
    /// </summary>
    public void ResetLanguageLabel()
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        switch (pOptionControl.eLang)
        {
            case COptionControl.E_LANG.LANG_ENG:
                EditUISprite("image_flag", "English");
                break;
            case COptionControl.E_LANG.LANG_KOR:
                EditUISprite("image_flag", "korea");
                break;
            case COptionControl.E_LANG.LANG_JAP:
                EditUISprite("image_flag", "japan");
                break;
            case COptionControl.E_LANG.LANG_CHI:
                EditUISprite("image_flag", "china");
                break;
            case COptionControl.E_LANG.LANG_THA:
                EditUISprite("image_flag", "thailand");
                break;
            case COptionControl.E_LANG.LANG_FRA:
                EditUISprite("image_flag", "flag_fra");
                break;
            case COptionControl.E_LANG.LANG_RUS:
                EditUISprite("image_flag", "comment_box");
                break;
            case COptionControl.E_LANG.LANG_GER:
                EditUISprite("image_flag", "flag_ger");
                break;
            case COptionControl.E_LANG.LANG_IND:
                EditUISprite("image_flag", "inni");
                break;
            case COptionControl.E_LANG.LANG_TAI:
                EditUISprite("image_flag", "taiwan");
                break;
            case COptionControl.E_LANG.LANG_ESP:
                EditUISprite("image_flag", "spain");
                break;
            case COptionControl.E_LANG.LANG_POR:
                EditUISprite("image_flag", "portugal");
                break;
        }
    }




    /// <summary>
    /// When the app resumes, the storage permission is queried again, because the player may have
    /// granted it while away in the system settings or a permission dialog. Only a "YES" answer
    /// changes anything: the permission popup is removed and m_bCheckPermissionStorage is set,
    /// which opens the permission gate in Update. The base handler runs first either way.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);

        if (false == pauseStatus)
        {
            string strResult = AndroidManager.Instance.IsPermissionStorage();
            if (strResult == "YES")
            {
                // The file path and storage checks run only when the rationale popup was on
                // screen, which is the case where Update sent the player to the settings.
                if (GetUI("popup_set_permission(Clone)") != null)
                {
                    CSingleton<CFileControl>.Instance.CheckFilePath();
                    CSingleton<CFileControl>.Instance.CheckPermissionStorage();
                }

                RemoveDynamicUI("popup_set_permission(Clone)", true);
                m_bCheckPermissionStorage = true;
            }
        }
    }

    void EH_btn_more()
    {
        // Opens a store search through the market: scheme, which Android hands to the store app.
        Application.OpenURL("market://search?q=calmetro");
    }

    /// <summary>
    /// Handles a package-launch reply of the form "package|message|status"; empty input or fewer
    /// than three fields is ignored. When status is "valid", the package is added to the user's
    /// install-app rewards once. For example, "com.example.app|ok|valid" calls
    /// AddInstallAppReward("com.example.app") unless ExistAddInstallAppReward already reports it.
    /// Any other status does nothing.
    /// </summary>
    void onLaunchForPackage(string strMessage)
    {
        if (string.IsNullOrEmpty(strMessage) == true)
        {
            return;
        }

        string[] strArray = strMessage.Split('|');
        if (strArray == null)
        {
            return;
        }

        if (strArray.Length < 3)
        {
            return;
        }

        string strPackage = strArray[0];
        string strInstallMessage = strArray[1];
        string strValidInstallApp = strArray[2];
        if (strValidInstallApp == "valid")
        {
            bool bExist = CSingleton<CClient>.Instance.pUser.pUserInfo.ExistAddInstallAppReward(strPackage);
            if (bExist == false)
            {
                CSingleton<CClient>.Instance.pUser.pUserInfo.AddInstallAppReward(strPackage);
            }
        }
    }

    void EH_btn_GoUpdate()
    {
        // Opens this app's own store page, built from its package name.
        Application.OpenURL(string.Concat("market://details?id=", CDefine.APP_PACKAGE_NAME));
    }

    /// <summary>
    /// Back key: if the quit popup is open it is closed and nothing else happens. Otherwise the
    /// quit popup opens only when ExistProcessEscape returns false.
    /// </summary>
    public void EscProcess()
    {
        if (true == IsExistPopUIName("popup_quit_Panel(Clone)"))
        {
            RemoveQuitPanel();
            return;
        }

        if (false == ExistProcessEscape())
        {
            OpenQuit();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Client and UI updates run every frame, even while loading, so the loaders can make
        // progress.
        CSingleton<CClient>.Instance.Update();

        UpdateUI();

        // All six loaders must report complete. Until then the empty popup is reissued every frame
        // and nothing below runs, including the back key.
        if (CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete() == false ||
            CSingleton<CClient>.Instance.IsControlLoadComplete() == false ||
            CSingleton<CClient>.Instance.IsFileLoadComplete() == false ||
            CSingleton<CRandomTable>.Instance.CompleteLoad() == false ||
            CSingleton<CTableForbiddenNames>.Instance.CompleteLoad() == false ||
            CSingletonMono<CWebManager>.Instance.CompleteLoad() == false)
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
            return;
        }

        //애플리케이션 권한 처리
        if (false == m_bRequestPermissionStorage)
        {
            // The flag is set before asking, so the permission query runs once per scene instance.
            // After that, only OnApplicationPause can set m_bCheckPermissionStorage for an answer
            // other than "YES". An answer other than the three strings handled here leaves Update
            // waiting at the next gate.
            m_bRequestPermissionStorage = true;
            string strResult = AndroidManager.Instance.IsPermissionStorage();
            if (strResult == "YES")
            {
                m_bCheckPermissionStorage = true;
            }
            else if (strResult == "NO")
            {
                CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                // Shows text 31900061 as a centred message for 3 seconds, then asks the OS for the
                // permission after a 1-second delay.
                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 3.0f, pLangControl.GetText(31900061));
                StartCoroutine(requestCheckPermissionStorage(1.0f));
            }
            else if(strResult == "NO_RATIONALE")
            {
                //서술어가 필요한 부분, 퍼미션을 해 주지 않으면 플레이에 제약
                //퍼미션 서술 팝업 출력, 버튼 누르면 퍼미션 셋팅으로 옮겨 줌
                if (GetUI("popup_set_permission(Clone)") == null)
                {
                    GameObject pGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_permission"));
                    AddDynamicUI(pGameObject.transform, "Anchor", string.Empty);
                }

                EditButtonLinkScript("Btt_popup_set_permission_ok", this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("Btt_popup_set_permission_ok", "requestGotoSetting", UIButtonMessage.Trigger.OnClick);

                EditButtonLinkScript("Btt_popup_set_permission_no", this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("Btt_popup_set_permission_no", "ApplicationQuit", UIButtonMessage.Trigger.OnClick);
            }
        }

        //퍼미션 체크를 했다면, 외부 저장소 데이터에서 추출
        if (false == m_bCheckPermissionStorage)
        {
            // Without the permission flag the frame stops here, so login, back-key handling and
            // the opening all wait for storage access.
            return;
        }

        if (false == m_bTapjoyAppLaunch)
        {
            m_bTapjoyAppLaunch = true;
            CSingletonMono<PvpRankManager>.newInstance.Init();
        }

        // Needs both LOADWAIT and existing save data. m_eState moves to MAINENTERWAIT on the same
        // frame, so no second login starts while replies are still pending.
        if (E_TITLE_STATE.LOADWAIT == m_eState && true == CSingleton<CFileControl>.Instance.bExistSaveData)
        {
            m_eState = E_TITLE_STATE.MAINENTERWAIT;

            // A sequence of 0 means no server account is known yet, so a login is requested.
            // Otherwise the saved sequence is used as it is and user info is requested directly.
            if (0 == CSingleton<CClient>.Instance.pUser.lUserSeq)
            {
                RequestLogin();
            }
            else
            {
                CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
                // EditUserSeq is given 0 as the old key and the saved sequence as the new one
                // before GetUser looks up that sequence. ResponseLogin uses the same pair of calls
                // with the previous sequence.
                pUserControl.EditUserSeq(0, CSingleton<CClient>.Instance.pUser.lUserSeq);

                CUser temp = pUserControl.GetUser(CSingleton<CClient>.Instance.pUser.lUserSeq);
                CSingleton<CClient>.Instance.pUser = temp;
                CUser pUser = temp;

                pUser.lUserSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
                CSingleton<CClient>.Instance.SetMyUser(pUser);

                // The analytics plugin's user id is set to the user sequence as a string.
                IgaworksUnityPluginAOS.Common.setUserId(CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

                // RequestLogger gets 0 on this path and 1 after a fresh login in ResponseLogin.
                CSingletonMono<LoginManager>.newInstance.RequestLogger(0);
                RequestUserInfo();
            }
            // load_main_enter runs now, before any reply arrives, so the buttons appear and
            // m_eState becomes COMPLETE at once. ResponseLogin and ResponseUserInfo may call it
            // again later.
            load_main_enter();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EscProcess();
        }

        //opening-move&시간 단축
        if (m_bOpening && !m_bEndOpening)
        {
            if (GetUI("opening_text") != null)
            {
                Vector3 vecOpeningText = GetUI("opening_text").transform.localPosition;

                // The opening ends once the text reaches the end position. Time scale goes back to
                // 1 first, so the 3.5-second fade and the NextScene delay of 5.5 are not sped up
                // by a previous touch.
                if (vecOpeningText.y >= m_fOpeningEndPos)
                {
                    m_bEndOpening = true;

                    Time.timeScale = 1;
                    DeleteMovingUI("opening_text");

                    AddFadeUI("opening_text", 3.5f, 1.0f, false);
                    NextScene(5.5f);
                }
            }

            //스킵 버튼을 눌렀을때도 FadeOut,NextScene 해준다.
            if (GetUI("opening_text") != null && CSingleton<CInput>.Instance.Touch && !m_bEndOpening)
            {
                // A touch while the text is still below the end position toggles the playback
                // speed. Time scale 1 becomes 4, and a later touch brings 4 back to 1.
                if (GetUI("opening_text").transform.localPosition.y < m_fOpeningEndPos)
                {
                    if (Time.timeScale < 4)
                        Time.timeScale = 4;
                    else
                        Time.timeScale = 1;
                }
                else
                {
                    m_bEndOpening = true;

                    Time.timeScale = 1;
                    DeleteMovingUI("opening_text");

                    AddFadeUI("opening_text", 3.5f, 1.0f, false);
                    NextScene(5.5f);
                }
            }
        }
    }

    /// <summary>
    /// Posts a login form with the device id, store type as a byte, country and language string to
    /// the account URL, with ResponseLogin as the callback. The empty popup stays up until
    /// ResponseLogin closes it.
    /// </summary>
    void RequestLogin()
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", "login");
        wwwForm.AddField("id", CSingleton<CGlobalUI>.Instance.m_strDeviceID.ToString());
        wwwForm.AddField("storetype", (byte)CDefine.STORETYPE);
        wwwForm.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
        wwwForm.AddField("language", pLangControl.GetLanguageString());
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wwwForm.data, this.ResponseLogin, false, 10700));
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
    }

   

    /// <summary>
    /// Reads the login reply, installs the account on the client, and then always continues to
    /// RequestUserInfo unless the account is blocked.
    /// </summary>
    void ResponseLogin(string data)
    {
        EH_btn_popup_empty();

        int iResultCode = 0;
        long lUserSeq = 0;
        bool bBlock = false;
        bool bNew = false;
        bool bAdmin = false;

        // The reply is read as a list of lists of objects. Every object whose strSection is
        // ACCOUNT is read, and a later one overwrites the values from an earlier one.
        JSONNode N0 = JSON.Parse(data);
        for (int i = 0; i < N0.Count; ++i)
        {
            for (int j = 0; j < N0[i].Count; ++j)
            {
                switch ((string)N0[i][j]["strSection"])
                {
                    case "ACCOUNT":
                        iResultCode = int.Parse((string)N0[i][j]["iResultCode"]);
                        if (iResultCode == 1)
                        {
                            lUserSeq = long.Parse((string)N0[i][j]["lUserSeq"]);
                            // Each flag is true only for the value 1. The block and new-account
                            // flags parse as byte and the admin flag as int, so a non-numeric
                            // value throws.
                            bBlock = (1 == (byte.Parse((string)N0[i][j]["bUserBlock"]))) ? true : false;
                            bNew = (1 == (byte.Parse((string)N0[i][j]["bNewAccount"]))) ? true : false;
                            bAdmin = (1 == (int.Parse((string)N0[i][j]["iAdmin"]))) ? true : false;
                        }
                        break;
                }
            }
        }

        Debug.Log("lUserSeq : " + lUserSeq + ", " + iResultCode + ", " + bBlock + " : " + bNew);
        // bBlock can only be true when iResultCode was 1, because the flags are read inside that
        // check. For example, result "1" with bUserBlock "1" skips this branch and takes the
        // blocked one.
        if (iResultCode == 1 && bBlock == false)
        {
            CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            // The entry stored under the client's current sequence, which is 0 when coming from
            // Update, is given the new sequence before GetUser looks it up.
            pUserControl.EditUserSeq(CSingleton<CClient>.Instance.pUser.lUserSeq, lUserSeq);

            CUser temp = pUserControl.GetUser(lUserSeq);
            CSingleton<CClient>.Instance.pUser = temp;
            CUser pUser = temp;

            pUser.lUserSeq = lUserSeq;
            pUser.bUserBlock = bBlock;
            pUser.bNewAccount = bNew;
            pUser.bAdmin = bAdmin;
            CSingleton<CClient>.Instance.SetMyUser(pUser);

            IgaworksUnityPluginAOS.Common.setUserId(CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

            CSingletonMono<LoginManager>.newInstance.RequestLogger(1);
            RequestUserInfo();
        }
        else if (bBlock == true)
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // A blocked account gets an OK popup with text 10010919 whose handler is
            // ApplicationQuit, so the only way on is to quit.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10010919), null, "ApplicationQuit", this);
        }
        else
        {
            // A failed login still requests user info, using whatever sequence the client user
            // currently holds.
            RequestUserInfo();
        }

    }

    /// <summary>
    /// Posts a userinfo form with the sequence, country, device id, version code, store type and
    /// logger count, with ResponseUserInfo as the callback. It is called from Update and from
    /// ResponseLogin, and the empty popup stays up until the reply arrives.
    /// </summary>
    public void RequestUserInfo()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", "userinfo");
        wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        wwwForm.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
        wwwForm.AddField("deviceid", CSingleton<CGlobalUI>.Instance.m_strDeviceID.ToString());
        wwwForm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
        wwwForm.AddField("storetype", (byte)CDefine.STORETYPE);
        wwwForm.AddField("count", CSingleton<CGlobalUI>.Instance.lLogger.ToString());
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wwwForm.data, this.ResponseUserInfo, false, 23500));

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
    }

    /// <summary>
    /// Reads the user-info reply, brings the server nickname and country in line with local data,
    /// and shows the title buttons unless the account is blocked.
    /// </summary>
    void ResponseUserInfo(string data)
    {
        EH_btn_popup_empty();

        int iResult = 0;
        string strNick = string.Empty;
        // The country defaults to the current global value, so a reply without USER_INFO leaves it
        // unchanged.
        string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
        bool bBlock = false;

        JSONNode N0 = JSON.Parse(data);

        for (int i = 0; i < N0.Count; ++i)
        {
            for (int j = 0; j < N0[i].Count; ++j)
            {
                // Any object carrying iResultCode sets the result. Other objects are read only
                // when their section is USER_INFO. Unlike ResponseLogin, the block flag here is
                // read whatever the result code is.
                if (N0[i][j]["iResultCode"] != null)
                {
                    iResult = int.Parse((string)N0[i][j]["iResultCode"]);
                }
                else
                {
                    switch ((string)N0[i][j]["strSection"])
                    {
                        case "USER_INFO":
                            strNick = (string)N0[i][j]["strNick"];
                            strCountry = (string)N0[i][j]["strCountry"];
                            bBlock = (1 == (byte.Parse((string)N0[i][j]["bUserBlock"]))) ? true : false;
                            break;
                    }
                }
            }
        }

        // Any result other than 1 with no block does not retry the request and leaves the title
        // buttons usable.
        if (iResult == 1 && bBlock == false)
        {
            // When the server nickname differs and the local user already has the rename flag, the
            // local name is sent to the server with no callback. The local name therefore wins.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.strName != strNick && CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagRename == true)
            {
                WWWForm wwwForm = new WWWForm();
                 wwwForm.AddField("cmd", "nickname");
                 wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                 wwwForm.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
                 CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wwwForm.data, null, false, 32002));
            }


            // An empty country from the server keeps the current global country.
            if (string.IsNullOrEmpty(strCountry) == false)
            {
                CSingleton<CGlobalUI>.Instance.m_strCountry = strCountry;
            }

            requestCheckApp();

            load_main_enter();
        }
        else if (bBlock == true)
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10010919), null, "ApplicationQuit", this);
        }
        else
        {
            load_main_enter();
        }
    }

    /// <summary>
    /// Waits fDelay seconds of scaled game time, then asks the OS for storage permission.
    /// </summary>
    IEnumerator requestCheckPermissionStorage(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        AndroidManager.Instance.requestCheckPermissionStorage();
    }

    //퍼미션 셋팅으로 넘어 가주기
    void requestGotoSetting()
    {
        AndroidManager.Instance.requestGotoSetting();
    }

    /// <summary>
    /// Play handler. The zone is always set to 1. A user without the rename flag is sent into the
    /// rename flow: m_eState becomes RENAMEWAIT and Nickname_Change receives the string
    /// "change_nickname_ok".
    /// </summary>
    void EH_btn_Login(object data)
    {
        GameObject pGameObject = (GameObject)data;
        object data2 = (GetUIData(pGameObject.name, UIButtonMessage.Trigger.OnClick));

        CSingleton<CGlobalUI>.Instance.usSelectZone = 1;

        if (false == CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagRename)
        {
            m_eState = E_TITLE_STATE.RENAMEWAIT;
            Nickname_Change("change_nickname_ok");
            return;
        }

        // Every title button is disabled before the scene change, so repeated taps cannot start a
        // second transition.
        SetUIButtonEnabled("Btt_langage", false, false);
        SetUIButtonEnabled("Btt_play", false, false);
        SetUIButtonEnabled("Btt_hard", false, false);
        SetUIButtonEnabled("Btt_normal", false, false);
        SetUIButtonEnabled("Btt_hell", false, false);
        SetUIButtonEnabled("Btt_cloud", false, false);
        SetUIButtonEnabled("Btt_more", false, false);

        NextScene(0.0f);
    }

    /// <summary>
    /// Runs after a rename is confirmed. It closes the popups, takes CDefine.strTemp3 as the new
    /// name, sets the rename flag, sends the name to the server with no callback, and saves the
    /// account and the file.
    /// </summary>
    public void change_nickname_ok()
    {
        EH_btn_popup_set_ok_no_OK();

        RemoveDynamicUI("popup_nickname_Panel(Clone)", true);

        CSingleton<CClient>.Instance.pUser.pUserInfo.strName = CDefine.strTemp3;
        CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagRename = true;

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", "nickname");
        wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        wwwForm.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wwwForm.data, null, false, 32002));

        CSingleton<CFileControl>.Instance.SaveAccount();
        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        // On the first rename the opening is marked as seen and m_bOpening is set, which enables
        // the opening handling in Update.
        if (false == CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagOpening)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagOpening = true;
            m_bOpening = true;
        }

        // From here on the flow matches the play path in EH_btn_Login: m_eState returns to
        // MAINENTERWAIT, the buttons are disabled and NextScene runs with no delay.
        m_eState = E_TITLE_STATE.MAINENTERWAIT;

        SetUIButtonEnabled("Btt_langage", false, false);
        SetUIButtonEnabled("Btt_play", false, false);
        SetUIButtonEnabled("Btt_hard", false, false);
        SetUIButtonEnabled("Btt_normal", false, false);
        SetUIButtonEnabled("Btt_hell", false, false);
        SetUIButtonEnabled("Btt_cloud", false, false);
        SetUIButtonEnabled("Btt_more", false, false);

        NextScene(0.0f);
    }

    /// <summary>
    /// Closes the waiting popup, shows the title buttons and sets m_eState to COMPLETE. Play
    /// carries normal difficulty as its click data. The method may run twice, from Update and from
    /// a response, but the account save below happens only the first time, because bFlagOpening is
    /// set before it.
    /// </summary>
    public void load_main_enter()
    {
        EH_btn_popup_empty();

        ActiveUI("Btt_play", true, false);
        SetUIData("Btt_play", CGlobalUI.E_DIFFICULT.normal, UIButtonMessage.Trigger.OnClick);
        ActiveUI("Btt_langage", true, false);
        ActiveUI("Btt_more", true, false);
        ActiveUI("Btt_cloud", true, false);
        ActiveUI("txt_state", false, false);
        m_eState = E_TITLE_STATE.COMPLETE;
    

        if (false == CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagOpening)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagOpening = true;
            CSingleton<CFileControl>.Instance.SaveAccount();
        }
    }

    /// <summary>
    /// Resets the current and next patch states to companyLogo with zero delay, then loads the
    /// patch scene at once, which restarts the patch flow from its beginning.
    /// </summary>
    void Block_Out()
    {
        CSingleton<CState>.Instance.m_ePatchState = CState.E_PATCH_STATE.companyLogo;
        CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.companyLogo;
        CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f;

        StartCoroutine(LoadScene(CDefine.strScenePatch, 0.0f));
    }

    /// <summary>
    /// Does nothing without a client user. With bFlagSelect it goes to main through EH_btn_GoMain,
    /// and fDelay is not used. Otherwise the character-start scene loads after fDelay; for example,
    /// NextScene(5.5) from the opening waits 5.5 seconds only on that path.
    /// </summary>
    void NextScene(float fDelay)
    {
        if(null == CSingleton<CClient>.Instance)
            return;

        if(null == CSingleton<CClient>.Instance.pUser)
            return;

        if (true == CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagSelect)
        {
            EH_btn_GoMain();
        }
        else
        {
            StartCoroutine(LoadScene(CDefine.strSceneCharacterStart, fDelay));
        }
    }

    void EH_btn_popup_lang()
    {
        // Creates the language popup. The "_lang" suffix is added to its child names, so the
        // buttons become names such as "Btt_langage_kor_lang". The popup itself is registered as
        // "demong_Flag_set(Clone)_lang", the name EH_btn_option_lang removes.
        GameObject pGameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_Flag_set"));
        string strPostFix = "_lang";
        AddDynamicUI(pGameObject.transform, "Anchor", strPostFix);
        AddPopupUI(SbString("demong_Flag_set(Clone)", strPostFix), CChildUI.EChildID.none);

        // Each of the twelve language buttons calls EH_btn_option_lang and carries its E_LANG
        // value as click data. The close button calls RemovePopupUI.
        EditButtonLinkScript(SbString("Btt_langage_kor", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_kor", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_kor", strPostFix), COptionControl.E_LANG.LANG_KOR, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_jpn", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_jpn", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_jpn", strPostFix), COptionControl.E_LANG.LANG_JAP, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_eng", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_eng", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_eng", strPostFix), COptionControl.E_LANG.LANG_ENG, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_chi", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_chi", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_chi", strPostFix), COptionControl.E_LANG.LANG_CHI, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_tha", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_tha", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_tha", strPostFix), COptionControl.E_LANG.LANG_THA, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_fra", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_fra", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_fra", strPostFix), COptionControl.E_LANG.LANG_FRA, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_rus", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_rus", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_rus", strPostFix), COptionControl.E_LANG.LANG_RUS, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_ger", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_ger", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_ger", strPostFix), COptionControl.E_LANG.LANG_GER, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_inni", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_inni", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_inni", strPostFix), COptionControl.E_LANG.LANG_IND, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_tai", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_tai", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_tai", strPostFix), COptionControl.E_LANG.LANG_TAI, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_langage_esp", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_langage_esp", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
        SetUIData(SbString("Btt_langage_esp", strPostFix), COptionControl.E_LANG.LANG_ESP, global::UIButtonMessage.Trigger.OnClick);

         EditButtonLinkScript(SbString("Btt_langage_por", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
         EditButtonLinkFunction(SbString("Btt_langage_por", strPostFix), "EH_btn_option_lang", global::UIButtonMessage.Trigger.OnClick);
         SetUIData(SbString("Btt_langage_por", strPostFix), COptionControl.E_LANG.LANG_POR, global::UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_close", strPostFix), this, global::UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_close", strPostFix), "RemovePopupUI", global::UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// Maps the clicked button's stored E_LANG to a checkbox name and passes it on to
    /// EH_btn_option_value. For example, LANG_FRA becomes "Lang_Checkbox06", which is index 5. If
    /// the button has no data, the method returns and the popup stays open.
    /// </summary>
    void EH_btn_option_lang(object data)
    {
        GameObject PSender = (GameObject)data;

        if (GetUIData(PSender.name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        switch ((COptionControl.E_LANG)GetUIData(PSender.name, UIButtonMessage.Trigger.OnClick))
        {
            case COptionControl.E_LANG.LANG_KOR:
                EH_btn_option_value("Lang_Checkbox01");
                break;
            case COptionControl.E_LANG.LANG_ENG:
                EH_btn_option_value("Lang_Checkbox02");
                break;
            case COptionControl.E_LANG.LANG_JAP:
                EH_btn_option_value("Lang_Checkbox03");
                break;
            case COptionControl.E_LANG.LANG_CHI:
                EH_btn_option_value("Lang_Checkbox04");
                break;
            case COptionControl.E_LANG.LANG_THA:
                EH_btn_option_value("Lang_Checkbox05");
                break;
            case COptionControl.E_LANG.LANG_FRA:
                EH_btn_option_value("Lang_Checkbox06");
                break;
            case COptionControl.E_LANG.LANG_RUS:
                EH_btn_option_value("Lang_Checkbox07");
                break;
            case COptionControl.E_LANG.LANG_GER:
                EH_btn_option_value("Lang_Checkbox08");
                break;
            case COptionControl.E_LANG.LANG_IND:
                EH_btn_option_value("Lang_Checkbox09");
                break;
            case COptionControl.E_LANG.LANG_TAI:
                EH_btn_option_value("Lang_Checkbox10");
                break;
            case COptionControl.E_LANG.LANG_ESP:
                EH_btn_option_value("Lang_Checkbox11");
                break;
            case COptionControl.E_LANG.LANG_POR:
                EH_btn_option_value("Lang_Checkbox12");
                break;
        }

        RemovePopupUI("demong_Flag_set(Clone)_lang", true);
    }

    /// <summary>
    /// Built lazily on first use and shared by all instances. It maps the twelve checkbox names to
    /// indexes 0 to 11.
    /// </summary>
    static Dictionary<string, int> s_dicLangCheckbox;
    /// <summary>
    /// A null or unknown name changes nothing. For a known name, the language is changed only if it
    /// differs from the current one: eLang is set, the "flag" sprite is swapped, and SetLang
    /// applies the new language.
    /// </summary>
    void EH_btn_option_value(string objectName)
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        if (null != objectName)
        {
            int num;
            if (s_dicLangCheckbox == null)
            {
                Dictionary<string, int> strs = new Dictionary<string, int>(12)
				{
					{ "Lang_Checkbox01", 0 },
					{ "Lang_Checkbox02", 1 },
					{ "Lang_Checkbox03", 2 },
					{ "Lang_Checkbox04", 3 },
					{ "Lang_Checkbox05", 4 },
					{ "Lang_Checkbox06", 5 },
					{ "Lang_Checkbox07", 6 },
					{ "Lang_Checkbox08", 7 },
					{ "Lang_Checkbox09", 8 },
					{ "Lang_Checkbox10", 9 },
					{ "Lang_Checkbox11", 10 },
					{ "Lang_Checkbox12", 11 }
				};
                s_dicLangCheckbox = strs;
            }
            if (s_dicLangCheckbox.TryGetValue(objectName, out num))
            {
                switch (num)
                {
                    case 0:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_KOR)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_KOR;
                                EditUISprite("flag", "flag_kor");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 1:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_ENG)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_ENG;
                                EditUISprite("flag", "flag_USA");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 2:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_JAP)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_JAP;
                                EditUISprite("flag", "flag_jpn");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 3:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_CHI)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_CHI;
                                EditUISprite("flag", "flag_CHN");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 4:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_THA)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_THA;
                                EditUISprite("flag", "flag_tha");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 5:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_FRA)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_FRA;
                                EditUISprite("flag", "flag_fra");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 6:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_RUS)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_RUS;
                                EditUISprite("flag", "comment_box");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 7:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_GER)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_GER;
                                EditUISprite("flag", "flag_ger");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 8:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_IND)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_IND;
                                EditUISprite("flag", "flag_indonesia");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 9:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_TAI)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_TAI;
                                EditUISprite("flag", "flag_TWN");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 10:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_ESP)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_ESP;
                                EditUISprite("flag", "flag_esp");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                    case 11:
                        {
                            if (pOptionControl.eLang != COptionControl.E_LANG.LANG_POR)
                            {
                                pOptionControl.eLang = COptionControl.E_LANG.LANG_POR;
                                EditUISprite("flag", "flag_por");
                                pOptionControl.SetLang();
                            }
                            break;
                        }
                }
            }
        }
        // The account is saved on every call, even when the language did not change.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }
}
