/*
 * Wraps the Tapjoy Unity SDK for placement-based ads, the offer wall and in-game currency. Awake
 * builds one cTapjoyInfo per e_TapjoyMenu value, and Init connects once. RequestContentAll runs at
 * connect and on the Update timer, and preloads content for each placement that is still allowed
 * to request. ShowContent plays a placement and counts down its show limit, while SDK callbacks
 * update each placement's state and chain the Main placements one after another. After the offer
 * wall closes or a video completes, the currency balance is polled and spent from Tapjoy in full,
 * and the same amount is added to the user's cash with a popup and a save.
 */
using System.Collections.Generic;
using UnityEngine;
public class TapjoyManager : MonoBehaviour
{
    #region ## 변수 ##
    bool m_bInit;

    private int m_iRequestBalanceCount = 0;
    private bool m_bActive = false;
    private CUI m_CUI;

    /// <summary>
    /// Per-placement state, keyed by e_TapjoyMenu. The placement is created lazily from
    /// strPlacementName, iContentCount is the number of shows left, and bRequestContent is set
    /// after a show and cleared when a Main placement is dismissed.
    /// </summary>
    public class cTapjoyInfo
    {
        public e_TapjoyMenu eTapjoyMenu;
        public bool bActive;
        public float fDelayTime;
        public TapjoyUnity.TJPlacement placement;
        public string strPlacementName;
        public int iContentCount;
        public bool bRequestContent;
        /// <summary>
        /// Starts true so the first request is allowed. Request failures and empty responses clear
        /// it for every placement except OfferWall, and while it is false nothing here calls
        /// RequestContent for that placement.
        /// </summary>
        public bool bContentIsReadyForPlacement = true;
        public cTapjoyInfo(e_TapjoyMenu _eTapjoyMenu, string _strPlacementName)
        {
            eTapjoyMenu = _eTapjoyMenu;
            strPlacementName = _strPlacementName;
        }
    }

    /// <summary>
    /// Each value below Max gets one entry in Awake, and its ToString() text becomes the Tapjoy
    /// placement name, so renaming a value changes which placement is requested. Main1 through
    /// Main5 must stay consecutive because ShowContent and ReadyMainContent step through them with
    /// ++ and +1.
    /// </summary>
    public enum e_TapjoyMenu
    {
        OfferWall = 0,
        App_Launch,
        User_Pause,
        Achievement,
        Failure1,
        Failure2,
        Failure3,
        Failure4,
        Failure5,
        Failure6,
        Failure7,
        Store,
        Main1,
        Main2,
        Main3,
        Main4,
        Main5,
        Exit,
        AutoPlayVideo,
        Reward1,
        Max,
    }

    /// <summary>
    /// Filled once in Awake with every menu value, so lookups by menu never miss after Awake has
    /// run.
    /// </summary>
    private Dictionary<e_TapjoyMenu, cTapjoyInfo> m_dicTapjoyInfo = new Dictionary<e_TapjoyMenu, cTapjoyInfo>();

    /// <summary>
    /// Holds the Time.time at which Update next runs its periodic work. Starting at 0 makes the
    /// first Update run it at once.
    /// </summary>
    private float m_fUpdateTime;
    private string m_TapjoyOutput = string.Empty;
    /// <summary>
    /// Seconds between periodic runs. Dismissing the offer wall and finishing a video both set it
    /// back to 10.
    /// </summary>
    private float m_fDelayTime = 10f;
    /// <summary>
    /// Holds the amount plus CDefine.ANTI_CHEAT_I and is read and written only through
    /// iSpendCurrencyBalance. This starting value makes the property read 0.
    /// </summary>
    private int m_iSpendCurrencyBalance = CDefine.ANTI_CHEAT_I;
    #endregion

    #region ## 함수 ##
    //메뉴로 찾기
    private cTapjoyInfo GetTapjoyInfo(e_TapjoyMenu eTapjoyMenu)
    {
        // Uses the dictionary indexer, so a value not added in Awake throws instead of returning
        // null.
        return m_dicTapjoyInfo[eTapjoyMenu];
    }

    //이름으로 찾기
    private cTapjoyInfo GetTapjoyInfo(string strName)
    {
        // Maps SDK callbacks, which carry only the placement, back to their entry by linear
        // search. The first match wins, and null is returned when no entry has that name.
        cTapjoyInfo TapjoyInfo = null;
        foreach (e_TapjoyMenu en in m_dicTapjoyInfo.Keys)
        {
            TapjoyInfo = m_dicTapjoyInfo[en];
            if (TapjoyInfo.strPlacementName == strName)
            {
                return TapjoyInfo;
            }
        }

        return null;
    }

    // 파괴
    void OnDestroy()
    {
    }

    // 상속
    void Awake()
    {
        // Keeps this manager alive across scene loads so its SDK event subscriptions and placement
        // state persist.
        DontDestroyOnLoad(this);

        // Main1 to Main5 and App_Launch may be shown once per run, and every other placement
        // effectively without limit; ShowContent decrements the count on each show. Example: after
        // Main3 is shown once its count is 0, so it is no longer requested, and if it has no ready
        // content ShowContent passes on to Main4.
        for (e_TapjoyMenu i = e_TapjoyMenu.OfferWall; i < e_TapjoyMenu.Max; ++i)
        {
            m_dicTapjoyInfo.Add(i, new cTapjoyInfo(i, i.ToString()));

            //메인 광고 제한
            if (i == e_TapjoyMenu.Main1 ||
                i == e_TapjoyMenu.Main2 ||
                i == e_TapjoyMenu.Main3 ||
                i == e_TapjoyMenu.Main4 ||
                i == e_TapjoyMenu.Main5 ||
                i == e_TapjoyMenu.App_Launch)
            {
                m_dicTapjoyInfo[i].iContentCount = 1;
            }
            else
            {
                m_dicTapjoyInfo[i].iContentCount = int.MaxValue;
            }
        }
    }

    void Start()
    {

    }


    public void Init()
    {
        // Makes Init run only once; a second call returns without reconnecting or adding the
        // connect handlers again.
        if (m_bInit) { return; }

        m_bInit = true;

        // Turns on the currency balance polling in Update.
        m_bActive = true;

        TapjoyUnity.Tapjoy.Connect();
        // Passes Tapjoy the device ID encrypted with the key "UserID" rather than the raw ID.
        TapjoyUnity.Tapjoy.SetUserID(CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "UserID"));
        TapjoyUnity.Tapjoy.SetAppDataVersion(ResourceSwitcher.GetCurrentVersionName());


        TapjoyUnity.Tapjoy.OnConnectSuccess += HandleConnectSuccess;
        TapjoyUnity.Tapjoy.OnConnectFailure += HandleConnectFailure;

        // Content is requested here and again in HandleConnectSuccess. While IsConnected is still
        // false, this call may only create the placement objects.
        RequestContentAll();
    }

    /// <summary>
    /// Gives every entry a placement and requests content for those that are not ready, are
    /// connected, are not marked unavailable and still have shows left. Ready placements are left
    /// alone so their content is not requested twice.
    /// </summary>
    private void RequestContentAll()
    {
        cTapjoyInfo TapjoyInfo = null;


        foreach (e_TapjoyMenu eTapjoyMenu in m_dicTapjoyInfo.Keys)
        {
            TapjoyInfo = m_dicTapjoyInfo[eTapjoyMenu];

            if (TapjoyInfo.placement == null)
            {
                TapjoyInfo.placement = TapjoyUnity.TJPlacement.CreatePlacement(TapjoyInfo.strPlacementName);
            }

            if (!TapjoyInfo.placement.IsContentReady())
            {
                if (TapjoyUnity.Tapjoy.IsConnected && TapjoyInfo.bContentIsReadyForPlacement && TapjoyInfo.iContentCount > 0)
                {
                    TapjoyInfo.placement.RequestContent();
                }
            }
        }
    }

    public void ConfigureGDPR(bool bGDPR)
    {
        // GDPR applicability comes from the option control's European Union check, while bGDPR
        // only picks the consent string sent: "1" for consent and "0" for none.
        COptionControl OptionControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;

        TapjoyUnity.Tapjoy.SubjectToGDPR(OptionControl.isEuropeanUnion());
        if (bGDPR)
        {
            TapjoyUnity.Tapjoy.SetUserConsent("1");
        }
        else
        {
            TapjoyUnity.Tapjoy.SetUserConsent("0");
        }
    }


    /// <summary>
    /// Returns true if any Main placement could still be requested and shown, or was shown and not
    /// yet dismissed. Example: with Main1 shown and Main2 to Main5 marked unavailable, Main1 has
    /// count 0 but bRequestContent true, so this returns true until Main1 is dismissed.
    /// </summary>
    public bool ReadyMainContent()
    {
        bool bReady = false;
        for (e_TapjoyMenu TapjoyMenu = e_TapjoyMenu.Main1; TapjoyMenu <= e_TapjoyMenu.Main5; ++TapjoyMenu)
        {
            cTapjoyInfo TapjoyInfo = GetTapjoyInfo(TapjoyMenu);
            if (TapjoyInfo == null) continue;
            if (TapjoyInfo.bContentIsReadyForPlacement && TapjoyInfo.iContentCount > 0)
            {
                bReady = true;
                break;
            }
            if(TapjoyInfo.bRequestContent)
            {
                bReady = true;
                break;
            }
        }

        return bReady;
    }

    public bool IsContentReady(e_TapjoyMenu eTapjoyMenu)
    {
        cTapjoyInfo TapjoyInfo = GetTapjoyInfo(eTapjoyMenu);
        if (TapjoyInfo == null) { return false; }

        // Reads placement directly, and it is only set by RequestContentAll or ShowContent, so one
        // of those must have run for this entry first.
        return TapjoyInfo.placement.IsContentReady();
    }

    /// <summary>
    /// Returns true only when content was ready and shows remained. Otherwise it requests content
    /// for a later call or, when requesting is not allowed, hands off along the Main chain.
    /// </summary>
    public bool ShowContent(e_TapjoyMenu eTapjoyMenu)
    {
        cTapjoyInfo TapjoyInfo = GetTapjoyInfo(eTapjoyMenu);
        if (TapjoyInfo == null) { return false; }

        if (TapjoyInfo.placement == null)
        {
            TapjoyInfo.placement = TapjoyUnity.TJPlacement.CreatePlacement(TapjoyInfo.strPlacementName);
        }

        if (!TapjoyInfo.placement.IsContentReady())
        {
            // A fresh request is made and false returned; the content can be shown on a later call
            // once the SDK reports it ready.
            if (TapjoyUnity.Tapjoy.IsConnected && TapjoyInfo.bContentIsReadyForPlacement && TapjoyInfo.iContentCount > 0)
            {
                TapjoyInfo.placement.RequestContent();
            }

            //연결 상태이지만 광고 없음
            else if (eTapjoyMenu == e_TapjoyMenu.Main1 ||
                        eTapjoyMenu == e_TapjoyMenu.Main2 ||
                        eTapjoyMenu == e_TapjoyMenu.Main3 ||
                        eTapjoyMenu == e_TapjoyMenu.Main4)
            {
                ShowContent(eTapjoyMenu + 1);
            }
            else if (eTapjoyMenu == e_TapjoyMenu.Main5)
            {
                // Main5 ends the chain, so EndProcessTutorial is called on the main UI if it
                // exists.
                if(CSingletonMono<CMainUI>.Instance != null)
                    CSingletonMono<CMainUI>.Instance.EndProcessTutorial();   
            }
        }
        else
        {
            // A ready placement with no shows left is not shown, and false is returned.
            if (TapjoyInfo.iContentCount > 0)
            {
                TapjoyInfo.placement.ShowContent();
                TapjoyInfo.iContentCount--;
                // Marks the placement as shown but not yet dismissed. ReadyMainContent treats this
                // as ready, and HandlePlacementContentDismiss clears it for Main placements.
                TapjoyInfo.bRequestContent = true;
                return true;
            }
        }

        return false;
    }
    public void SetUI(CUI pUI)
    {
        // Sets the UI used for popups and for the scene check in the balance handler; that handler
        // takes no balance until this is set.
        m_CUI = pUI;
    }
    /// <summary>
    /// The TrackEvent and TrackPurchase overloads forward their arguments unchanged to the Tapjoy
    /// SDK.
    /// </summary>
    public void TrackEvent(string name, long value = 0)
    {
        TapjoyUnity.Tapjoy.TrackEvent(name, value);
    }

    public void TrackEvent(string category, string name, long value)
    {
        TapjoyUnity.Tapjoy.TrackEvent(category, name, value);
    }

    public void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0)
    {
        TapjoyUnity.Tapjoy.TrackEvent(category, name, parameter1, parameter2, value);
    }

    public void TrackEvent(string category, string name, string parameter1, string parameter2,
                          string value1Name, long value1,
                          string value2Name = null, long value2 = 0,
                          string value3Name = null, long value3 = 0)
    {
        TapjoyUnity.Tapjoy.TrackEvent(category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3);
    }

    public void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null)
    {
        TapjoyUnity.Tapjoy.TrackPurchase(productId, currencyCode, productPrice, campaignId);
    }

    void Update()
    {
        // Runs once every m_fDelayTime seconds; at the default 10 that is one content refresh and
        // one balance request every 10 seconds.
        if (m_fUpdateTime < Time.time)
        {
            m_fUpdateTime = Time.time + m_fDelayTime;

            if (m_bInit)
            {
                RequestContentAll();
            }

            if(m_bActive)
            {
                // Stops balance polling after 10 requests, about 100 seconds at the default delay,
                // until the offer wall dismiss or video complete handler resets the counter.
                if (m_iRequestBalanceCount < 10)
                {

                    m_iRequestBalanceCount++;
                    TapjoyUnity.Tapjoy.GetCurrencyBalance();
                }
                    
            }

        }
    }

    // 이벤트(활성화 될 때만 받도록 설정)
    void OnEnable()
    {
        // Each subscription here is removed in OnDisable, so a disabled manager gets no SDK
        // callbacks and re-enabling does not add duplicate handlers. The connect handlers are
        // added in Init instead and are not removed here.
        TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady;
        TapjoyUnity.TJPlacement.OnContentShow += HandlePlacementContentShow;
        TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
        TapjoyUnity.TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
        TapjoyUnity.TJPlacement.OnRewardRequest += HandleOnRewardRequest;

        TapjoyUnity.Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
        TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;

        TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;

        TapjoyUnity.Tapjoy.OnVideoStart += HandleVideoStart;
        TapjoyUnity.Tapjoy.OnVideoError += HandleVideoError;
        TapjoyUnity.Tapjoy.OnVideoComplete += HandleVideoComplete;



    }

    void OnDisable()
    {
        TapjoyUnity.TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
        TapjoyUnity.TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
        TapjoyUnity.TJPlacement.OnContentReady -= HandlePlacementContentReady;
        TapjoyUnity.TJPlacement.OnContentShow -= HandlePlacementContentShow;
        TapjoyUnity.TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
        TapjoyUnity.TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
        TapjoyUnity.TJPlacement.OnRewardRequest -= HandleOnRewardRequest;




        TapjoyUnity.Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
        TapjoyUnity.Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure;
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
        TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;

        TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;





        TapjoyUnity.Tapjoy.OnVideoStart -= HandleVideoStart;
        TapjoyUnity.Tapjoy.OnVideoError -= HandleVideoError;
        TapjoyUnity.Tapjoy.OnVideoComplete -= HandleVideoComplete;


    }



    /// <summary>
    /// Requests content once the SDK connects, since earlier requests are skipped while IsConnected
    /// is false.
    /// </summary>
    public void HandleConnectSuccess()
    {
        // 콘텐츠 미리 요청
        RequestContentAll();
    }

    public void HandleConnectFailure()
    {

    }

    public void HandleViewWillOpen(int viewType)
    {

    }

    public void HandleViewDidOpen(int viewType)
    {

    }

    public void HandleViewWillClose(int viewType)
    {

    }

    public void HandleViewDidClose(int viewType)
    {

    }



    public void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement)
    {
        cTapjoyInfo TapjoyInfo = GetTapjoyInfo(placement.GetName());
        if (TapjoyInfo == null) return;

        // A successful request with no content marks the placement unavailable, except the offer
        // wall, which keeps requesting.
        if (placement.IsContentAvailable())
        {
            TapjoyInfo.bContentIsReadyForPlacement = true;
        }else
        {
            // 오퍼월은 제외
            if(TapjoyInfo.eTapjoyMenu != e_TapjoyMenu.OfferWall)
            {
                TapjoyInfo.bContentIsReadyForPlacement = false;
            }

        }
    }


    public void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error)
    {
        cTapjoyInfo TapjoyInfo = GetTapjoyInfo(placement.GetName());
        if (TapjoyInfo == null) return;

        // 오퍼월은 제외
        if (TapjoyInfo.eTapjoyMenu != e_TapjoyMenu.OfferWall)
        {
            TapjoyInfo.bContentIsReadyForPlacement = false;
        }
    }


    public void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement)
    {
        cTapjoyInfo TapjoyInfo = GetTapjoyInfo(placement.GetName());
        if (TapjoyInfo == null) return;

        if (placement.IsContentAvailable())
        {
        }
    }

    public void HandlePlacementContentShow(TapjoyUnity.TJPlacement placement)
    {
    }

    //오퍼월 컨텐츠가 닫히면 리퀘스트
    public void HandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
    {
        cTapjoyInfo TapjoyInfo = GetTapjoyInfo(placement.GetName());
        if (TapjoyInfo == null) return;

        // Dismissal uses up the shown content, so a new request is made here under the same
        // conditions as RequestContentAll.
        if (!TapjoyInfo.placement.IsContentReady())
        {
            if (TapjoyUnity.Tapjoy.IsConnected && TapjoyInfo.bContentIsReadyForPlacement && TapjoyInfo.iContentCount > 0)
            {
                TapjoyInfo.placement.RequestContent();
            }
        }


        // Main placements form a chain: dismissing one clears its shown flag, ends the main UI
        // tutorial if present and shows the next Main placement, while Main5 calls ShowContent for
        // Main5 again.
        switch (TapjoyInfo.eTapjoyMenu)
        {
            #region 메인15초광고
            case e_TapjoyMenu.Main1:
                TapjoyInfo.bRequestContent = false;

                if (CSingletonMono<CMainUI>.Instance != null)
                    CSingletonMono<CMainUI>.Instance.EndProcessTutorial();

                CSingletonMono<TapjoyManager>.newInstance.ShowContent(e_TapjoyMenu.Main2);
                break;
            case e_TapjoyMenu.Main2:
                TapjoyInfo.bRequestContent = false;

                if (CSingletonMono<CMainUI>.Instance != null)
                    CSingletonMono<CMainUI>.Instance.EndProcessTutorial();

                CSingletonMono<TapjoyManager>.newInstance.ShowContent(e_TapjoyMenu.Main3);
                break;
            case e_TapjoyMenu.Main3:
                TapjoyInfo.bRequestContent = false;

                if (CSingletonMono<CMainUI>.Instance != null)
                    CSingletonMono<CMainUI>.Instance.EndProcessTutorial();

                CSingletonMono<TapjoyManager>.newInstance.ShowContent(e_TapjoyMenu.Main4);
                break;
            case e_TapjoyMenu.Main4:
                TapjoyInfo.bRequestContent = false;

                if (CSingletonMono<CMainUI>.Instance != null)
                    CSingletonMono<CMainUI>.Instance.EndProcessTutorial();

                CSingletonMono<TapjoyManager>.newInstance.ShowContent(e_TapjoyMenu.Main5);
                break;
            case e_TapjoyMenu.Main5:
                TapjoyInfo.bRequestContent = false;

                if (CSingletonMono<CMainUI>.Instance != null)
                    CSingletonMono<CMainUI>.Instance.EndProcessTutorial();

                CSingletonMono<TapjoyManager>.newInstance.ShowContent(e_TapjoyMenu.Main5);
                break;
            #endregion
            #region 오퍼월
            // After the offer wall closes, a popup is shown and balance polling restarts with a
            // fresh 10-request budget. One balance request goes out now, and the 10-second timer
            // restarts so Update's next poll comes after it.
            case e_TapjoyMenu.OfferWall:
                CLanguageControl LangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangControl.GetText(10008573), null, "RemovePopupUI", m_CUI);
                m_iRequestBalanceCount = 0;
                m_bActive = true;
                TapjoyUnity.Tapjoy.GetCurrencyBalance();
                m_fDelayTime = 10;
                m_fUpdateTime = Time.time + m_fDelayTime;
                break;
                #endregion
        }


    }

    private void HandleOnPurchaseRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string productId)
    {
        // Purchase and reward requests from placements are marked completed without granting
        // anything here.
        request.Completed();
    }

    private void HandleOnRewardRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string itemId, int quantity)
    {
        request.Completed();
    }

    public void HandleAwardCurrencyResponse(string currencyName, int balance)
    {
    }

    public void HandleAwardCurrencyResponseFailure(string error)
    {

    }

    // gets the in game currency balance
    public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        // A zero balance is ignored. A nonzero balance is taken only while the current UI is the
        // main or character scene, and otherwise stays on Tapjoy for a later poll to pick up.
        if(balance != 0)
        {
            if(m_CUI == null)
            {
                return;
            }

            if(m_CUI.strThisScene != CDefine.strSceneMain &&
               m_CUI.strThisScene != CDefine.strSceneCharacter)
            {
                return;
            }

            // The amount must be stored before SpendCurrency, because HandleSpendCurrencyResponse
            // credits this stored value rather than the balance it receives.
            iSpendCurrencyBalance = balance;
            TapjoyUnity.Tapjoy.SpendCurrency(balance);
        }

    }
    /// <summary>
    /// Stores the value offset by CDefine.ANTI_CHEAT_I and removes the offset on read. Example:
    /// setting 50 stores ANTI_CHEAT_I + 50, and reading returns 50.
    /// </summary>
    public int iSpendCurrencyBalance
    {
        get
        {
            return m_iSpendCurrencyBalance - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iSpendCurrencyBalance = CDefine.ANTI_CHEAT_I + value;
        }
    }

    public void HandleGetCurrencyBalanceResponseFailure(string error)
    {
    }

    public void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        // Credits only when the balance handler started a spend; the balance argument here is not
        // used.
        if (iSpendCurrencyBalance > 0)
        {
            CLanguageControl LangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            string strBonusKey = "adpop";
            // Builds the ad popup and wires it to RemovePopupUI only when it is not already
            // present, so repeated rewards reuse one popup.
            if(m_CUI.GetUI(m_CUI.SbString("popup_Adpop(Clone)", strBonusKey)) == null)
            { 
                GameObject ADPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
                m_CUI.AddDynamicUI(ADPopup.transform, "Anchor", strBonusKey);
                m_CUI.AddPopupUI(ADPopup.name);
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_popup_Adpop", strBonusKey), m_CUI, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_popup_Adpop", strBonusKey), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
            
            }
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_title_Adpop", strBonusKey), LangControl.GetText(10008564));
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_Adpop_contents", strBonusKey), LangControl.GetText(10008565));
            // Shows the amount with thousands separators, followed by the localized currency
            // label.
            m_CUI.EditUILabelText(m_CUI.SbString("ruby_num", strBonusKey), m_CUI.SbString(m_CUI.InsertComma(iSpendCurrencyBalance.ToString()), " ", LangControl.GetText(10008566)));
            m_CUI.ActiveUI(m_CUI.SbString("life_image", strBonusKey), false);
            m_CUI.ActiveUI(m_CUI.SbString("gold_image", strBonusKey), false);

            // Adds the spent amount to the user's cash, then refreshes the main UI and saves the
            // file so the credit persists.
            CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += iSpendCurrencyBalance;
            CSoundControl SoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
            SoundControl.Play("fx_Get_item");
            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
            CSingleton<CFileControl>.Instance.SaveFile();
            CSingleton<CClient>.Instance.TrackEvent("ETC", "OfferWall", "TapjoyOfferWall", string.Empty, 1);
            // Reset so that a repeated spend response cannot credit the same amount twice.
            iSpendCurrencyBalance = 0;
            }
    }

    public void HandleSpendCurrencyResponseFailure(string error)
    {

    }

    public void HandleEarnedCurrency(string currencyName, int amount)
    {
    }
    
    public void HandleVideoStart()
    {
    }

    public void HandleVideoError(string status)
    {
    }

    public void HandleVideoComplete()
    {
        CLanguageControl LangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        // A completed video starts the same balance check as closing the offer wall: a popup, a
        // counter reset, one request now and a restarted timer.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangControl.GetText(10008573), null, "RemovePopupUI", m_CUI);
        m_iRequestBalanceCount = 0;
        m_bActive = true;
        TapjoyUnity.Tapjoy.GetCurrencyBalance();
        m_fDelayTime = 10;
        m_fUpdateTime = Time.time + m_fDelayTime;
    }

    #endregion
}
