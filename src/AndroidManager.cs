/*
 * Connects Unity C# code to the current Android activity over JNI. Each request method calls a
 * Java method by name on the cached activity object, and each public on... method passes a string
 * message to its matching Action field when that field is set. A stack of back-key handlers is run
 * from Update when Escape is pressed and the enable flag is on. Instance is found in the scene or
 * created on first use. Some results are passed to other game singletons, such as login, cloud
 * load and cloud save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AndroidManager : MonoBehaviour {
  /// <summary>
  /// Backing field for Instance. Awake does not set it, so it stays null until the first Instance
  /// access fills it.
  /// </summary>
  static AndroidManager _Instance;

  /// <summary>
  /// On first access, looks for an existing AndroidManager in the scene; if none is found, creates
  /// a GameObject named "AndroidManager" and adds the component to it. Later calls return the
  /// cached _Instance.
  /// </summary>
  public static AndroidManager Instance {
    get {
      if (_Instance == null) {
        _Instance = FindObjectOfType(typeof(AndroidManager)) as AndroidManager;

        if (_Instance == null) {
          GameObject clsGameObject = new GameObject("AndroidManager");
          _Instance = clsGameObject.AddComponent<AndroidManager>();
        }
      }

      return _Instance;
    }
  }

  /// <summary>
  /// Cached activity reference, filled lazily by the activity getter and reused by every request
  /// method.
  /// </summary>
  private AndroidJavaObject _activity = null;

  void Awake() {
    // Attaches the calling thread to the Java VM so JNI calls made later from this thread can
    // work. DontDestroyOnLoad keeps this object, and the cached activity, across scene loads.
    AndroidJNI.AttachCurrentThread();
    DontDestroyOnLoad(this);
  }

  /// <summary>
  /// Whether the System BACK key runs the top escape action.
  /// </summary>
  private bool m_escapeEnable = false;

  /// <summary>
  /// Actions for System BACK event for the player's customized scene to execute.
  /// </summary>
  private Stack<Action> m_escapeAction = new Stack<Action>();
  /// <summary>
  /// Holds the handler most recently removed by PopEscapeAction; ClearEscapeAction resets it to
  /// null.
  /// </summary>
  private Action m_prevAction = null;

  /// <summary>
  /// Gets the activity.
  /// </summary>
  public AndroidJavaObject activity {
    get {
      // Reads UnityPlayer's static currentActivity field only once. Every request method below
      // goes through this object, so the Java method names passed to Call must exist on that
      // activity.
      if (_activity == null) {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
      }

      return _activity;
    }
  }

  /// <summary>
  /// Update System BACK key press.
  /// </summary>
  void Update() {
    // On Android, Unity reports the system BACK key as KeyCode.Escape. A press is ignored unless
    // the enable flag is on.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (m_escapeEnable == true) {
        DoEscapeAction();
      }
    }
  }

  /// <summary>
  /// For the player's customized scene's Escape action handler to execute.
  /// </summary>
  /// <value><c>true</c> if escape enable; otherwise, <c>false</c>.</value>
  public bool EscapeEnable {
    set {
      m_escapeEnable = value;
    }

    get {
      return m_escapeEnable;
    }
  }

  /// <summary>
  /// Empties the handler stack and turns the flag off, so BACK does nothing until PushEscapeAction
  /// runs again.
  /// </summary>
  public void ClearEscapeAction() {
    m_escapeAction.Clear();

    m_escapeEnable = false;
    m_prevAction = null;
  }

  /// <summary>
  /// Add the player's customized action to execute when System BACK event occurs.
  /// </summary>
  /// <param name="callback"></param>
  public void PushEscapeAction(Action callback) {
    CDefine.DebugLog("PushEscapeAction " + m_escapeAction.Count);

    // The new handler becomes the top of the stack, which is the one DoEscapeAction runs, and
    // pushing turns BACK handling back on.
    m_escapeAction.Push(callback);
    m_escapeEnable = true;
  }

  public void PopEscapeAction() {
    CDefine.DebugLog("PopEscapeAction " + m_escapeAction.Count);

    // Stack.Pop throws InvalidOperationException on an empty stack. This does not change
    // m_escapeEnable.
    m_prevAction = m_escapeAction.Pop();
  }

  /// <summary>
  /// Do the action on System BACK event.
  /// </summary>
  public void DoEscapeAction() {
    CDefine.DebugLog("DoEscapeAction " + m_escapeAction.Count + ", " + ((m_escapeEnable == true) ? "do" : "ignore"));

    // The flag is cleared before the callback runs, so one press runs at most one handler.
    // Example: push A, push B; BACK runs B; a second BACK is ignored until CancelEscapeAction or
    // PushEscapeAction turns the flag on again.
    if (m_escapeEnable == true) {
      m_escapeEnable = false;

      // Peek leaves the handler on the stack. It throws InvalidOperationException when the stack
      // is empty, which can happen if the flag was turned on through EscapeEnable or
      // CancelEscapeAction after every handler was popped.
      Action clsCallback = m_escapeAction.Peek();
      clsCallback();
    }
  }

  /// <summary>
  /// Cancels the escape action.
  /// Turn the Escape action flag on.
  /// </summary>
  public void CancelEscapeAction() {
    CDefine.DebugLog("CancelEscapeAction " + m_escapeAction.Count);
    // Only turns the flag back on; the stack is left as it is, so the next BACK runs the same top
    // handler again.
    m_escapeEnable = true;
  }

  /// <summary>
  /// Quits the application.
  /// Kill the current process.
  /// </summary>
  public void QuitApplication() {
    // Killing the process ends it at once, without Unity's normal quit sequence, so
    // OnApplicationQuit and OnDestroy handlers are not reached.
    System.Diagnostics.Process.GetCurrentProcess().Kill();
  }

  /// <summary>
  /// Native에 FX Sound 설정 유무
  /// </summary>
  /// <param name="strValue">True / False</param>
  public void requestSetFX(string strValue) {
    // Calls go through Instance rather than this, so any AndroidManager uses the singleton's
    // cached activity. The value is passed to Java as a string.
    Instance.activity.Call("requestSetFX", strValue);
  }

  /// <summary>
  /// Native에 기기의 기본 언어 요청.
  /// </summary>
  public void requestDefaultLanguage() {
    Instance.activity.Call("requestDefaultLanguage");
  }

  /// <summary>
  /// Native에 네트워크 상태 체크 요청
  /// </summary>
  public void requestCheckNetworkState(string strOption) {
    Instance.activity.Call("requestCheckNetworkState", strOption);
  }

  /// <summary>
  /// Native에 Version 체크 요청
  /// </summary>
  public void requestCheckVersion() {
    Instance.activity.Call("requestCheckVersion");
  }

  public bool requestDirectCheckNetworkState() {
    // Call<bool> returns the Java method's boolean directly to the caller, unlike the void
    // requests, which return nothing here.
    return Instance.activity.Call<bool>("requestDirectCheckNetworkState");
  }

  public void requestCheckSign() {
    Instance.activity.Call("requestCheckSign");
  }

  public void requestCheckLicenseNaver() {
    // Passes a fixed license key string as the only argument.
    Instance.activity.Call("requestCheckLicenseNaver", "YOUR_NAVER_LICENSE_KEY");
  }

  public void requestCheckLVL() {
    // Passes CDefine.RSA_KEY as the only argument.
    Instance.activity.Call("requestCheckLVL", CDefine.RSA_KEY);
  }

  public void requestCheckApp() {
    Instance.activity.Call("requestCheckApp");
  }

  public void requestAlarm(string strPackge, string strTitle, string strMessage, bool bOnAlarm) {
  }

  public void requestAlarmCancel() {
  }

  public void requestAd() {
  }

  public void requestAd2() {
  }

  public void requestAd3() {
  }

  public void requestVibrate(long lTime) {
    // lTime is passed as a long, so the Java method must take a long parameter.
    Instance.activity.Call("requestVibrate", lTime);
  }

  public void requestCheckVerify_Naver(string publicKey, string Message, string Signature, string paymentSeq, string productCode) {
    // All five strings are passed positionally, so the Java method must take them in this same
    // order.
    Instance.activity.Call("requestCheckVerify_Naver", publicKey, Message, Signature, paymentSeq, productCode);
  }

#region CALLBACK METHOD
  /// <summary>
  /// Each Action&lt;string&gt; field below is null until a caller assigns it. Its on... method does
  /// nothing while the field is null and otherwise passes the message on unchanged.
  /// </summary>
  public Action<string> onDefaultLanguageEvent;

  /// <summary>
  /// Uses onCheckAppEvent, which is declared further down with the other event fields.
  /// </summary>
  public void onCheckApp(string message) {
    if (onCheckAppEvent != null) {
      onCheckAppEvent(message);
    }
  }

  /// <summary>
  /// The four network-state fields are separate, so a listener for one does not receive messages
  /// sent to the others.
  /// </summary>
  public Action<string> onCheckNetworkStatePatchEvent;
  public Action<string> onCheckNetworkStateMainEvent;
  public Action<string> onCheckNetworkStateFileEvent;
  public Action<string> onCheckNetworkStateLoadSceneEvent;
  public Action<string> onCheckVersionEvent;
  public Action<string> onCheckSignEvent;
  public Action<string> onCheckLVLEvent;
  public Action<string> onCheckLicenseNaverEvent;
  public Action<string> onGetRewardInfoEvent;
  public Action<string> onDidGiveRewardItemResultEvent;
  public Action<string> onLaunchForPackageEvent;
  public Action<string> onRequestScreenShotEvent;
  public Action<string> onCheckAppEvent;
  public Action<string> onTelephoneStateEvent;
  public Action<string> onCheckTimeEvent;
        public Action<string> onCheckEarphoneOnEvent;
  public Action<string> onCheckRingerModeOnEvent;
        public Action<string> onCheckPermissionAllEvent;
        public Action<string> onCheckPermissionMovieEvent;
        public Action<string> onCheckPermissionAccountEvent;
        public Action<string> onCheckPermissionCloudEvent;
        public Action<string> onCheckPermissionStorageEvent;

  public void onCheckEarphoneOn(string message) {
    if (onCheckEarphoneOnEvent != null) {
      onCheckEarphoneOnEvent(message);
    }
  }

  public void onCheckRingerModeOn(string message) {
    if (onCheckRingerModeOnEvent != null) {
      onCheckRingerModeOnEvent(message);
    }
  }

  public void onTelephoneState(string message) {
    if (onTelephoneStateEvent != null) {
      onTelephoneStateEvent(message);
    }
  }

  public void onCheckTime(string message) {
    if (onCheckTimeEvent != null) {
      onCheckTimeEvent(message);
    }
  }

  public void onDefaultLanguage(string message) {
    if (onDefaultLanguageEvent != null) {
      onDefaultLanguageEvent(message);
    }
  }

  public void onCheckNetworkStatePatch(string message) {
    if (onCheckNetworkStatePatchEvent != null) {
      onCheckNetworkStatePatchEvent(message);
    }
  }

  public void onCheckNetworkStateMain(string message) {
    if (onCheckNetworkStateMainEvent != null) {
      onCheckNetworkStateMainEvent(message);
    }
  }

  public void onCheckNetworkStateFile(string message) {
    if (onCheckNetworkStateFileEvent != null) {
      onCheckNetworkStateFileEvent(message);
    }
  }

  public void onCheckNetworkStateLoadScene(string message) {
    if (onCheckNetworkStateLoadSceneEvent != null) {
      onCheckNetworkStateLoadSceneEvent(message);
    }
  }

  public void onCheckVersion(string message) {
    if (onCheckVersionEvent != null) {
      onCheckVersionEvent(message);
    }
  }

  public void onCheckSign(string message) {
    if (onCheckSignEvent != null) {
      onCheckSignEvent(message);
    }
  }

  public void onCheckLVL(string message) {
    if (onCheckLVLEvent != null) {
      onCheckLVLEvent(message);
    }
  }

  public void onCheckLicenseNaver(string message) {
    if (onCheckLicenseNaverEvent != null) {
      onCheckLicenseNaverEvent(message);
    }
  }

  public void onGetRewardInfo(string message) {
    if (onGetRewardInfoEvent != null) {
      onGetRewardInfoEvent(message);
    }
  }

  public void onDidGiveRewardItemResult(string message) {
    if (onDidGiveRewardItemResultEvent != null) {
      onDidGiveRewardItemResultEvent(message);
    }
  }

  /// <summary>
  /// native 권한요청
  /// </summary>
  public void requestCheckPermission() {
    // The Java method is named checkPermission, not requestCheckPermission. The name strings must
    // match the Java side exactly, or the call fails at runtime.
    Instance.activity.Call("checkPermission");
  }

        public void onCheckPermissionAll(string message) {
            if (onCheckPermissionAllEvent != null) {
                onCheckPermissionAllEvent(message);
            }
        }
        public void requestCheckPermissionMovie() {
            Instance.activity.Call("checkPermissionMovie");
        }

        public void onCheckPermissionMovie(string message) {
          if (onCheckPermissionMovieEvent != null) {
            onCheckPermissionMovieEvent(message);
          }
        }
        
        public void requestCheckPermissionAccount() {
            Instance.activity.Call("checkPermissionAccount");
        }

        public void onCheckPermissionAccount(string message) {
          if (onCheckPermissionAccountEvent != null) {
            onCheckPermissionAccountEvent(message);
          }
        }
        public void requestCheckPermissionCloud() {
            Instance.activity.Call("checkPermissionCloud");
        }

        public void onCheckPermissionCloud(string message) {
          if (onCheckPermissionCloudEvent != null) {
            onCheckPermissionCloudEvent(message);
          }
        }
        public string IsPermissionStorage() {
            // Returns the Java method's string result directly.
            return Instance.activity.Call<string>("IsPermissionStorage");
        }
        public void requestGotoSetting() {
            Instance.activity.Call("requestGotoSetting");
        }
        public void requestCheckPermissionStorage() {
            Instance.activity.Call("checkPermissionStorage");
        }
        public void onCheckPermissionStorage(string message) {
            if (onCheckPermissionStorageEvent != null) {
                onCheckPermissionStorageEvent(message);
            }
	}
  /// <summary>
  /// Native에 공유 요청
  /// </summary>
  /// <param name="strSubject"></param>
  /// <param name="strTitle"></param>
  /// <param name="strText"></param>
  /// <param name="strFile"></param>
  /// <param name="strBarName"></param>
  public void requestShare(string strSubject, string strTitle, string strText, string strFile, string strBarName) {
    // The five strings are passed in this order: subject, title, text, file, bar name.
    Instance.activity.Call("requestShare", strSubject, strTitle, strText, strFile, strBarName);
  }

  /// <summary>
  /// Native SceenShot 요청
  /// </summary>
  /// <param name="strSubject">제목</param>
  /// <param name="strTitle">설명제목</param>
  /// <param name="strText">내용</param>
  /// <param name="strFile">화면캡쳐파일명</param>
  /// <param name="strPackage">동영상은 패키지명</param>
  public void requestScreenShot(string strSubject, string strTitle, string strText, string strFile, string strPackage) {
    // Arguments are forwarded in the order given in the doc comment; strPackage is the fifth
    // argument.
    Instance.activity.Call("requestScreenShot", strSubject, strTitle, strText, strFile, strPackage);
  }

  /// <summary>
  /// 다른앱으로 이동
  /// </summary>
  /// <param name="strPackage"></param>
  public void requestLaunchForPackage(string strPackage, string strRun) {
    // Both strings are forwarded in order; any result arrives through onLaunchForPackage if the
    // native side calls it.
    Instance.activity.Call("requestLaunchForPackage", strPackage, strRun);
  }

  public void onLaunchForPackage(string message) {
    if (onLaunchForPackageEvent != null) {
      onLaunchForPackageEvent(message);
    }
  }

  public void onRequestScreenShot(string message) {
    if (onRequestScreenShotEvent != null) {
      onRequestScreenShotEvent(message);
    }
  }

  public void onAndroidLog(string strLog) {
  }

  public string misafen_getKey() {
    // The misafen_ methods only forward to getKey, setKey, encrypt and decrypt on the activity. No
    // change is made to the strings on the C# side.
    return Instance.activity.Call<string>("getKey");
  }

  public void misafen_setKey(String key) {
    Instance.activity.Call("setKey", key);
  }

  public string misafen_encrypt(string input) {
    // Returns exactly the string the Java encrypt method gives back.
    string encrypted = Instance.activity.Call<string>("encrypt",input);
    return encrypted;
  }

  public string misafen_decrypt(string input) {
    string decrypted  = Instance.activity.Call<string>("decrypt",input);
    return decrypted;
  }

  public void requestCheckPermissionCulture() {
    Instance.activity.Call("checkPermissionCulture");
  }

  public void onCheckPermissionCulture(string message) {
    // A null or empty message is ignored. Only the exact, case-sensitive value "YES" starts
    // BillingManager.Instance.culturePayment(); any other value does nothing.
    if (string.IsNullOrEmpty(message) == true) return;

    if (message == "YES") {
      BillingManager.Instance.culturePayment();
    }
  }

  public void culturePayment(string strPayKey, string strAppID, string strInappID, string strSEQ) {
    // The four strings are passed positionally in this order.
    Instance.activity.Call("culturePayment", strPayKey, strAppID, strInappID, strSEQ);
  }

  public void cultureLogout() {
    Instance.activity.Call("cultureLogout");
  }

  public void cultureAuth(string strAppID) {
    Instance.activity.Call("cultureAuth", strAppID);
  }

  public void cultureGetProducts(string strAppID) {
    Instance.activity.Call("cultureGetProducts", strAppID);
  }

  public void cultureOnBackPress() {
    Instance.activity.Call("cultureOnBackPress");
  }

  public bool IsConnectedGoogleApiClient() {
    // Returns the Java boolean directly to the caller.
    return Instance.activity.Call<bool>("IsConnectedGoogleApiClient");
  }

  public void SetGoogleApiClientLogin() {
    Instance.activity.Call("SetGoogleApiClientLogin");
  }

  public void SetGoogleApiClientLogout() {
    Instance.activity.Call("SetGoogleApiClientLogout");
  }

  public void SetGoogleApiClientAchievements(string strAchievementsID) {
    Instance.activity.Call("SetGoogleApiClientAchievements", strAchievementsID);
  }

  public void SetGoogleApiClientLeaderboards(string strLeaderboardID, long lScore) {
    // lScore is passed as a long alongside the leaderboard ID.
    Instance.activity.Call("SetGoogleApiClientLeaderboards", strLeaderboardID, lScore);
  }

  public void SetGoogleApiClientShowAchievements() {
    Instance.activity.Call("SetGoogleApiClientShowAchievements");
  }

  public void SetGoogleApiClientShowLeaderboards() {
    Instance.activity.Call("SetGoogleApiClientShowLeaderboards");
  }

  public void ResultSetGoogleApiClientLogin(string strParam) {
    // "failed" is the only failure value. Any other string is stored as the account ID. Example:
    // "failed" leaves strAccountID unchanged and reports false.
    if (strParam != "failed")
      CSingleton<CFileControl>.Instance.strAccountID = strParam;

    // LoginManager is told success exactly when strParam is not "failed", and this happens in both
    // cases.
    CSingletonMono<LoginManager>.newInstance.onInitGooglePlayComplete(strParam != "failed");
  }

  public void SetGoogleApiClientLoad(int iSlot) {
    // The slot number is forwarded to the Java savedGamesLoad method; the result comes back
    // through the two ResultSetGoogleApiClientLoad methods.
    Instance.activity.Call("savedGamesLoad", iSlot);
  }

  public void ResultSetGoogleApiClientLoadSuccess(string strParam) {
    // The string payload is turned into bytes with Encoding.Default and passed as the loaded data;
    // the second argument is always 0.
    CSingleton<CFileControl>.Instance.OnStateLoaded(true, 0, Encoding.Default.GetBytes(strParam));
  }

  public void ResultSetGoogleApiClientLoadFailed(string strParam) {
    // On failure, null is passed as the data together with false.
    CSingleton<CFileControl>.Instance.OnStateLoaded(false, 0, null);
  }

  public void SetGoogleApiClientSave(int iSlot, string strData) {
    Instance.activity.Call("savedGamesUpdate", iSlot, strData);
  }

  public void ResultSetGoogleApiClientSave(string strParam) {
    // Any value other than "failed" must be the slot number written in decimal. Otherwise
    // Int32.Parse throws FormatException, and OnStateSaved is not reached.
    bool bValue = strParam != "failed";
    if (bValue) {
      int iSlot = Int32.Parse(strParam);
      // The server is contacted only when the slot changes. Example: result "3" with iCloudSlot 1
      // stores 3 and posts the form; result "3" with iCloudSlot already 3 sends nothing.
      if (CSingleton<CFileControl>.Instance.iCloudSlot != iSlot) {
        CSingleton<CFileControl>.Instance.iCloudSlot = iSlot;

        // The form carries the command, the stored cloud email, CDefine.iCloudType and the new
        // slot, and is posted to CDefine.ACCOUNT_URL through a CWebManager coroutine.
        WWWForm clsWWWForm = new WWWForm();
        clsWWWForm.AddField("cmd", "cloudsave");
        clsWWWForm.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail);
        clsWWWForm.AddField("type", CDefine.iCloudType);
        clsWWWForm.AddField("slot", iSlot);

        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, clsWWWForm.data,
          ResponseCloudSave, false, 90002));

      }
    }

    // Runs for both success and failure. On success it runs right after the coroutine starts, not
    // after the server replies.
    CSingleton<CFileControl>.Instance.OnStateSaved(bValue, 0);
  }

  private void ResponseCloudSave(string data) {
  }
#endregion CALLBACK METHOD
}
