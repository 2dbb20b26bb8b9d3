/*
 * Connects an ad-reward plugin to the game's user data and UI. Awake initialises the plugin,
 * enables its listeners and registers callbacks for reward info, confirmation results, offerwall
 * closing and coupon success, and the object survives scene loads. A reward is recorded in the
 * user's lstAdpopcornInfo list, keyed by strRTID, and confirmed back to the plugin. A successful
 * confirmation marks an entry received and adds its quantity to a pending total, which a delayed
 * coroutine shows in one popup, adds to iCash and then resets. SetUI must run before any popup or
 * coupon result arrives, and Init opens the session and sets the user ID once.
 */
using UnityEngine;
using System;
using System.Collections;
using IgaworksUnityAOS;
public class IgaworksManager : MonoBehaviour
{
    /// <summary>
    /// Guards Init so the session start and user ID are applied only on the first call.
    /// </summary>
    bool m_bInit = false;
    /// <summary>
    /// UI owner for every popup, label and button edit here; it is dereferenced without checks, so
    /// SetUI must assign it before a reward popup or coupon result arrives.
    /// </summary>
    CUI m_CUI = null;
    /// <summary>
    /// Backing store for iRewardQuantity, kept shifted by CDefine.ANTI_CHEAT_I; starting at the
    /// offset makes the property read 0.
    /// </summary>
    int m_iRewardQuantity = CDefine.ANTI_CHEAT_I;

    public IgaworksManager()
    {
    }
    public void SetUI(CUI pUI)
    {
        m_CUI = pUI;
    }
    void OnDestroy()
    {

    }
    void Awake()
    {
        // Keeps this component alive across scene loads, so the callbacks registered below keep a
        // live target.
        DontDestroyOnLoad(this);

        // The plugin is initialised before any of the Common or Adpopcorn calls that follow.
        IgaworksUnityPluginAOS.InitPlugin();
        IgaworksUnityPluginAOS.Common.startApplication();

        // Enables plugin-side listeners whose results reach the delegates assigned below.
        IgaworksUnityPluginAOS.Adpopcorn.setClientRewardEventListener();
        IgaworksUnityPluginAOS.Adpopcorn.setAdpopcornOfferwallEventListener();
        IgaworksUnityPluginAOS.Adpopcorn.setSensorLandscapeEnable(true);

        // Reward info is recorded and confirmed through mOnGetRewardInfo, and the plugin's answer
        // to that confirmation is credited through mOnDidGiveRewardItemRequestResult.
        IgaworksUnityPluginAOS.OnGetRewardInfo = mOnGetRewardInfo;
        IgaworksUnityPluginAOS.OnDidGiveRewardItemRequestResult = mOnDidGiveRewardItemRequestResult;
        // When the offerwall page closes, the plugin is asked for reward items still pending.
        IgaworksUnityPluginAOS.OnClosedOfferwallPage = mOnClosedOfferwallPage;

        IgaworksUnityPluginAOS.OnSendCouponSucceed = mOnSendCouponSucceed;
    }
    void OnDisable()
    {

    }
    public void Init()
    {
        // Second and later calls return here.
        if (m_bInit == true)
            return;

        m_bInit = true;

        IgaworksUnityPluginAOS.Common.startSession();
        // The user ID sent is the device ID encrypted by CEncryptor with "UserID" as its second
        // argument, not the raw device ID.
        IgaworksUnityPluginAOS.Common.setUserId(CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "UserID"));
    }
    #region "Adpopcorn 오퍼월 오픈 호출"
    public void OpenOfferWall()
    {
        IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
    }
    #endregion

    #region "어플리케이션 일시정지/재시작 호출"
    void OnApplicationPause(bool pauseStatus)
    {
        // Pausing ends the session and resuming starts one, pairing with startSession in Init;
        // resuming starts a session whether or not Init has run.
        if (pauseStatus)
            IgaworksUnityPluginAOS.Common.endSession();
        else
            IgaworksUnityPluginAOS.Common.startSession();
    }
    #endregion

    #region "이벤트 리스너 호출"
    public void HandleOnRewardRequestResult(string rewardRequestResult)
    {
        // Expects '&'-separated key=value pairs and reads them by position, not by key: segment 2
        // is cv, 4 the campaign key, 5 the campaign name, 6 the quantity and 7 the reward key.
        // Fewer than eight segments, or a used segment with no '=', throws
        // IndexOutOfRangeException.
        string[] arrRewardRequestResult = rewardRequestResult.Split('&');

        string[] quantity = arrRewardRequestResult[6].Split('=');
        // Takes the text after the first '=' and before any second one; for example "quantity=50"
        // gives "50".
        string strQuantity = quantity[1];

        string[] campaignname = arrRewardRequestResult[5].Split('=');
        string strCampaignname = campaignname[1];

        string[] campaignkey = arrRewardRequestResult[4].Split('=');
        string strCampaignkey = campaignkey[1];

        string[] rewardkey = arrRewardRequestResult[7].Split('=');
        string strRewardkey = rewardkey[1];

        string[] strCV = arrRewardRequestResult[2].Split('=');
        string sCV = strCV[1];

        // Quantity is still a string here; mOnGetRewardInfo parses it with int.Parse, which throws
        // on non-numeric text.
        mOnGetRewardInfo(strCampaignkey, strCampaignname, strQuantity, sCV, strRewardkey);
    }
    public void HandleOnRewardCompleteResult(string rewardCompleteResult)
    {
        // Segment 0 holds the success flag and segment 3 the reward key; the other segments are
        // not read.
        string[] arrRewardCompleteResult = rewardCompleteResult.Split('&');

        string[] issuccess = arrRewardCompleteResult[0].Split('=');
        string strIssuccess = issuccess[1];

        string[] rewardkey = arrRewardCompleteResult[3].Split('=');
        string strRewardkey = rewardkey[1];

        // Only the exact text "1" counts as success; anything else is passed as false and no
        // credit happens.
        mOnDidGiveRewardItemRequestResult(strIssuccess == "1" ? true : false, strRewardkey);
    }
    public void HandleDidSaveConversionKey(string conversionInfo)
    {
        string[] arrConversionInfo = conversionInfo.Split(',');
    }
    public void HandleDidReceiveDeeplink(string deepLink)
    {
    }
    public void HandleOfferWallWillOpen()
    {
    }
    public void HandleOfferWallOpened()
    {
    }
    public void HandleOfferWallWillClose()
    {
    }
    public void HandleOfferWallClosed()
    {
    }
    public void HandlePromotionEventWillOpen()
    {
    }
    public void HandlePromotionEventOpened()
    {
    }
    public void HandlePromotionEventWillClose()
    {
    }
    public void HandlePromotionEventClosed()
    {
    }
    public void HandleGetNanooFanPageDidComplete(string nanooFanPageurl)
    {
    }
    public void HandleGetNanooFanPageFailedWithError(string error)
    {
    }
    public void HandleWillOpenNanooFanPage()
    {
    }
    public void HandleDidOpenNanooFanPage()
    {
    }
    public void HandleWillCloseNanooFanPage()
    {
    }
    public void HandleDidCloseNanooFanPage()
    {
    }
    public void HandleDABannerViewDidFailToReceiveAdWithError(string error)
    {
    }
    public void HandleDABannerViewDidLoadAd()
    {
    }
    public void HandleDABannerViewWillLeaveApplication()
    {
    }
    public void HandleDAInterstitialAdDidFailToReceiveAdWithError(string error)
    {
    }
    public void HandleDAInterstitialAdDidLoad()
    {
    }
    public void HandleDAInterstitialAdWillLeaveApplication()
    {
    }
    public void HandleDAPopupAdDidFailToReceiveAdWithError(string error)
    {
    }
    public void HandleDAPopupAdDidLoad()
    {
    }
    public void HandleDAPopupAdWillLeaveApplication()
    {
    }
    public void HandleDANativeAdDidFailWithError(string error)
    {
    }
    public void HandleDANativeAdDidFinishLoading(string nativeAdvertisingResultJson)
    {
    }
    public void HandleDAInterstitialAdWillOpen()
    {
    }
    public void HandleDAInterstitialAdDidOpen()
    {
    }
    public void HandleDAInterstitialAdWillClose()
    {
    }
    public void HandleDAInterstitialAdDidClose()
    {
    }
    public void HandleDAPopupAdWillOpen()
    {
    }
    public void HandleDAPopupAdDidOpen()
    {
    }
    public void HandleDAPopupAdWillClose()
    {
    }
    public void HandleDAPopupAdDidClose()
    {
    }
    public void HandleLiveOpsPopupGetPopupsResponded()
    {
    }
    public void HandleLiveOpsPopupSetPopupLinkListenerCalled(string popupLinkListenerResult)
    {
        string[] arrPopupLinkListenerResult = popupLinkListenerResult.Split(',');
    }
    public void HandleLiveOpsPopupSetPopupCloseListenerCalled(string popupCloseListenerResult)
    {
        string[] arrPopupCloseListenerResult = popupCloseListenerResult.Split(',');
    }
    public void HandleIgaworksCouponValidationDidComplete(string result)
    {
        // The result is comma-separated: field 0 is "1" on success, and field 1 carries the
        // message shown on failure.
        string[] arrResult = result.Split(',');
        bool isSuccess = (arrResult[0] == "1");

        if (isSuccess == true)
        {
            // Success passes empty strings and zeros, so on this path CouponSuccessProcess looks
            // up the coupon with quantity 0.
            mOnSendCouponSucceed(string.Empty, 0, string.Empty, 0);
        }
        else
        {
            // Shows the returned message in an OK popup whose button calls RemovePopupUI on m_CUI;
            // a failure result with no comma throws here because field 1 is absent.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(arrResult[1], null, "RemovePopupUI", m_CUI);
        }
    }
    #endregion

    #region "광고 서버로 부터 받은 info 데이터 처리"
    /// <summary>
    /// 아답팝콘 보상 리스트에 있는지 체크한다.
    /// </summary>
    private void mOnGetRewardInfo(string campaignkey, string campaignname, string quantity, string cv, string rewardkey)
    {
        // Deduplicates by strRTID, so a reward reported twice is stored once; the confirmation at
        // the end still runs for duplicates.
        bool bExist = false;
        for (int iCount = 0; iCount < CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count; ++iCount)
        {
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[iCount].strRTID == rewardkey)
            {
                bExist = true;
                break;
            }
        }
        if (bExist == false)
        {
            // New entries start unreceived; bReceived is set only when a successful confirmation
            // result selects the entry.
            cAdpopcornInfo pAdpopcornInfo = new cAdpopcornInfo();
            pAdpopcornInfo.bIsSuccess = true;
            pAdpopcornInfo.strMessage = string.Empty;
            pAdpopcornInfo.strItemKey = string.Empty;
            pAdpopcornInfo.strItemName = string.Empty;
            // int.Parse throws FormatException on non-numeric text, in which case nothing is added
            // and no confirmation is sent.
            pAdpopcornInfo.iRewardQuantity = int.Parse(quantity);
            pAdpopcornInfo.strCampaignTitle = campaignname;
            pAdpopcornInfo.strCampaignKey = campaignkey;
            pAdpopcornInfo.strCV = cv;
            pAdpopcornInfo.strRTID = rewardkey;
            pAdpopcornInfo.bReceived = false;
            CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Add(pAdpopcornInfo);
        }

        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("onGetRewardInfo");
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("onGetRewardInfo");

        // Confirms the reward to the plugin with cv and the reward key; the plugin's answer
        // arrives through OnDidGiveRewardItemRequestResult.
        IgaworksUnityPluginAOS.Adpopcorn.didGiveRewardItem(cv, rewardkey);
    }

    private void mOnDidGiveRewardItemRequestResult(bool isSuccess, string rewardkey)
    {
        // An empty key, a failed result or an empty list each leave all state untouched.
        if (string.IsNullOrEmpty(rewardkey) == true)
            return;
        if (isSuccess == false)
            return;
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count == 0)
            return;

        bool bExist = false;
        cAdpopcornInfo pAdpopcornInfo = null;
        // 보상에 대해서 최근에 받은 보상부터 체크한다.
        for (int iCount = (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count - 1); iCount >= 0; --iCount)
        {
            // Picks the newest unreceived entry, not the entry whose key equals rewardkey; for
            // entries [A received, B unreceived, C unreceived], C is marked.
            pAdpopcornInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[iCount];
            if (pAdpopcornInfo.bReceived == false)
            {
                bExist = true;
                break;
            }
        }
        if (bExist == false)
            return;

        // Marking the entry before crediting keeps a later result from counting the same entry
        // again.
        pAdpopcornInfo.bReceived = true;
        // Adds to the pending total rather than to cash; the popup coroutine moves that total into
        // iCash.
        iRewardQuantity += pAdpopcornInfo.iRewardQuantity;

        // Restarting the delayed popup merges results that arrive within half a second: rewards of
        // 10 and 20 arriving 0.2 s apart leave the total at 30, the first coroutine is stopped,
        // and one popup credits 30. The string forms of StopCoroutine and StartCoroutine are
        // paired because stopping by name only affects coroutines started by name.
        StopCoroutine("onDidGiveRewardItemResultPopUp");
        StartCoroutine("onDidGiveRewardItemResultPopUp", "0.5");

        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("onDidGiveRewardItemResult");
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("onDidGiveRewardItemResult");
    }

    private void mOnClosedOfferwallPage()
    {
        // Asks the plugin for reward items that have not yet been delivered.
        IgaworksUnityPluginAOS.Adpopcorn.getClientPendingRewardItems();
    }

    private void mOnSendCouponSucceed(string msg, int itemKey, string itemName, long quantity)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // An empty popup with localized text stays up while the coupon is processed;
        // CouponSuccessProcess closes it.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(pLangControl.GetText(10006045), pLangControl.pUI);

        // Zero delay, with the quantity received here passed on as the coupon lookup key.
        StartCoroutine(CouponSuccessProcess(0, quantity));
    }

    /// <summary>
    /// 쿠폰 보상을 우편으로 지급한다
    /// </summary>
    /// <param name="fDelay"></param>
    /// <returns></returns>
    public IEnumerator CouponSuccessProcess(float fDelay, long quantity)
    {
        // Even a zero wait suspends the coroutine, so the empty popup opened just before it is
        // closed on a later frame.
        yield return new WaitForSeconds(fDelay);
        m_CUI.EH_btn_popup_empty();
        //--------------------------------------------//
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CShopControl pCShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        // The coupon is looked up by quantity cast to int; an iIndex of 0 is treated as no coupon,
        // and then nothing is granted or logged.
        stIgaworksCoupon pCoupon = pCShopControl.GetIgaworksCouponAtQuantity((int)quantity);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        if (pCoupon.iIndex != 0)
        {
            // Every mail sent below expires three days after the current server time.
            DateTime endtime = CSingletonMono<CWebManager>.newInstance.GetServerTime().AddDays(3);

            string stritemname = pCoupon.strName;

            // A nonzero iNameCode replaces strName with its localized text.
            if (pCoupon.iNameCode != 0)
                stritemname = pLanguageControl.GetText(pCoupon.iNameCode);

            // Below index 7000 the name is rebuilt from the first item only: its count passed
            // through InsertComma, a space, then the localized name of that item's info for its
            // type. Types outside the six cases keep the earlier name. This needs at least one
            // entry in both lstItem and lstCount.
            if (pCoupon.iIndex < 7000)
            {
                CItem.e_Type iItemType = pItemControl.GetItemType(pCoupon.lstItem[0]);
                switch (iItemType)
                {
                    case CItem.e_Type.rune:
                        {
                            stRuneInfo sRune = pItemControl.GetRuneInfo(pCoupon.lstItem[0]);
                            stritemname = m_CUI.SbString(m_CUI.InsertComma(pCoupon.lstCount[0].ToString()), " ", pLanguageControl.GetText(sRune.iCodeName));
                        }
                        break;
                    case CItem.e_Type.material:
                        {
                            stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(pCoupon.lstItem[0]);
                            stritemname = m_CUI.SbString(m_CUI.InsertComma(pCoupon.lstCount[0].ToString()), " ", pLanguageControl.GetText(sMaterial.iCodeName));
                        }
                        break;
                    case CItem.e_Type.etc:
                        {
                            stEtcInfo sEtc = pItemControl.GetEtcInfo(pCoupon.lstItem[0]);
                            stritemname = m_CUI.SbString(m_CUI.InsertComma(pCoupon.lstCount[0].ToString()), " ", pLanguageControl.GetText(sEtc.iCodeName));
                        }
                        break;
                    case CItem.e_Type.part:
                        {
                            stPartInfo sPart = pItemControl.GetPartInfo(pCoupon.lstItem[0]);
                            stritemname = m_CUI.SbString(m_CUI.InsertComma(pCoupon.lstCount[0].ToString()), " ", pLanguageControl.GetText(sPart.iCodeName));
                        }
                        break;
                    case CItem.e_Type.relic:
                        {
                            stRelicInfo sRelic = pItemControl.GetRelicInfo(pCoupon.lstItem[0]);
                            stritemname = m_CUI.SbString(m_CUI.InsertComma(pCoupon.lstCount[0].ToString()), " ", pLanguageControl.GetText(sRelic.iCodeName));
                        }
                        break;
                    case CItem.e_Type.character:
                        {
                            stItemChaInfo sChar = pItemControl.GetItemChaInfo(pCoupon.lstItem[0]);
                            stritemname = m_CUI.SbString(m_CUI.InsertComma(pCoupon.lstCount[0].ToString()), " ", pLanguageControl.GetText(sChar.iCodeName));
                        }
                        break;
                }
            }

            // Sends one mail per item, paired by index with lstCount; items without a matching
            // count are skipped, and every mail carries the same title stritemname.
            for (int i = 0; i < pCoupon.lstItem.Count; i++)
            {
                if (i < pCoupon.lstCount.Count)
                {
                    CSingleton<CClient>.Instance.pUser.pUserInfo.SendMail(0L, stritemname, pCoupon.lstItem[i], pCoupon.lstCount[i], endtime, 0);
                }
            }

            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            // The centre message shows the name followed by two localized lines.
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, m_CUI.SbString(stritemname, "\n", pLanguageControl.GetText(20001628), "\n", pLanguageControl.GetText(20001629)));
            CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            pSoundControl.Play("fx_Get_item");
            // Saves after mailing so the granted items persist.
            CSingleton<CFileControl>.Instance.SaveFile(false, false);

            //쿠폰코드 적용시 로그 남겨줌
            CSingleton<CClient>.Instance.TrackEvent("Shop", "Coupon", pCoupon.iIndex.ToString(), string.Empty, 1);
        }
    }

    /// <summary>
    /// 보상 정보를 아답팝콘 보상 리스트에 추가한다
    /// </summary>
    /// <param name="strReward"></param>
    private void onGetRewardInfo(string strReward)
    {
        if (string.IsNullOrEmpty(strReward) == true)
            return;
        /// 0번째 인덱스가 isSuccesss. 메시지 처리를 하지 않아 체크하지 않는다.
        string[] strReplace = strReward.Split('|');
        if (strReplace == null)
            return;
        // Requires exactly nine '|' fields: 0 success, 1 message, 2 item key, 3 item name, 4
        // quantity, 5 title, 6 campaign key, 7 cv and 8 reward key; any other count is ignored.
        if (strReplace.Length != 9)
            return;

        // Deduplicates by field 8, the reward key, as mOnGetRewardInfo does.
        bool bExist = false;
        for (int iCount = 0; iCount < CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count; ++iCount)
        {
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[iCount].strRTID == strReplace[8])
            {
                bExist = true;
                break;
            }
        }
        if (bExist == false)
        {
            cAdpopcornInfo pAdpopcornInfo = new cAdpopcornInfo();
            // bool.Parse accepts only "True" or "False", ignoring case, and throws on anything
            // else, as int.Parse does on a non-numeric quantity.
            pAdpopcornInfo.bIsSuccess = bool.Parse(strReplace[0]);
            pAdpopcornInfo.strMessage = strReplace[1];
            pAdpopcornInfo.strItemKey = strReplace[2];
            pAdpopcornInfo.strItemName = strReplace[3];
            pAdpopcornInfo.iRewardQuantity = int.Parse(strReplace[4]);
            pAdpopcornInfo.strCampaignTitle = strReplace[5];
            pAdpopcornInfo.strCampaignKey = strReplace[6];
            pAdpopcornInfo.strCV = strReplace[7];
            pAdpopcornInfo.strRTID = strReplace[8];
            pAdpopcornInfo.bReceived = false;

            CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Add(pAdpopcornInfo);
        }


        // Unlike mOnGetRewardInfo, this path sends no didGiveRewardItem confirmation.
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("onGetRewardInfo");
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("onGetRewardInfo");
    }
    #endregion

    #region "유니티 플러그인으로 부터 받은 info 데이터 처리"
    /// <summary>
    /// 유니티 플러그인으로 부터 받은 info 데이터 처리 함수
    /// </summary>
    /// <param name="strResult"></param>
    private void onDidGiveRewardItemResult(string strResult)
    {
        if (string.IsNullOrEmpty(strResult) == true)
            return;
        string[] strReplace = strResult.Split('|');
        if (strReplace == null)
            return;
        // Four '|' fields are expected: field 0 is the success flag, parsed with bool.Parse, and
        // field 3 is the reward key.
        if (strReplace.Length != 4)
            return;
        if (bool.Parse(strReplace[0]) == false)
            return;
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count == 0)
            return;

        bool bExist = false;
        cAdpopcornInfo pAdpopcornInfo = null;
        // Searches oldest first and needs an unreceived entry whose key matches field 3, whereas
        // mOnDidGiveRewardItemRequestResult takes the newest unreceived entry regardless of key.
        for (int iCount = 0; iCount < CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count; ++iCount)
        {
            pAdpopcornInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[iCount];
            if (pAdpopcornInfo.strRTID == strReplace[3] && pAdpopcornInfo.bReceived == false)
            {
                bExist = true;
                break;
            }
        }
        if (bExist == false)
            return;

        // From here it follows the same marking, accumulation and popup path as
        // mOnDidGiveRewardItemRequestResult.
        pAdpopcornInfo.bReceived = true;
        iRewardQuantity += pAdpopcornInfo.iRewardQuantity;

        StopCoroutine("onDidGiveRewardItemResultPopUp");
        StartCoroutine("onDidGiveRewardItemResultPopUp", "0.5");

        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("onDidGiveRewardItemResult");
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("onDidGiveRewardItemResult");
    }
    #endregion

    /// <summary>
    /// Pending reward total awaiting the popup, stored shifted by CDefine.ANTI_CHEAT_I: with offset
    /// K, setting 30 stores K+30 and reading returns 30.
    /// </summary>
    public int iRewardQuantity
    {
        get
        {
            return m_iRewardQuantity - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iRewardQuantity = CDefine.ANTI_CHEAT_I + value;
        }
    }

    #region "아답팝콘 보상 지급 팝업을 띄워준다."

    /// <summary>
    /// 보상 지급 팝업을 띄우고 보상을 지급한다
    /// </summary>
    /// <param name="data">지연 시간(초) 문자열</param>
    /// <returns></returns>
    private IEnumerator onDidGiveRewardItemResultPopUp(object data)
    {
        string strValue = (string)data;
        // The delay arrives as a string because starting by name passes a single object argument;
        // callers here pass "0.5".
        float fDelay = float.Parse(strValue);
        yield return new WaitForSeconds(fDelay);

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        string strIndex = "adpop";
        // The popup is instantiated once under the "adpop" suffix and reused, with its button
        // linked to RemovePopupUI on m_CUI; later calls only refresh its labels.
        if (m_CUI.GetUI(m_CUI.SbString("popup_Adpop(Clone)", strIndex)) == null)
        {
            GameObject objAdpopcorn = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
            m_CUI.AddDynamicUI(objAdpopcorn.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objAdpopcorn.name);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_popup_Adpop", strIndex)
                , m_CUI, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_popup_Adpop", strIndex)
                , "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        }

        m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_title_Adpop", strIndex), pLangControl.GetText(10008564));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_Adpop_contents", strIndex), pLangControl.GetText(10008565));
        // Shows the accumulated total, so several merged rewards appear as one amount.
        m_CUI.EditUILabelText(m_CUI.SbString("ruby_num", strIndex), m_CUI.SbString(m_CUI.InsertComma(iRewardQuantity.ToString()), " ", pLangControl.GetText(10008566)));

        m_CUI.ActiveUI(m_CUI.SbString("life_image", strIndex), false);
        m_CUI.ActiveUI(m_CUI.SbString("gold_image", strIndex), false);

        // Cash is credited here, after the delay, rather than when each result arrives.
        CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += iRewardQuantity;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        // Clearing the total after crediting keeps the same amount from being added again by the
        // next popup.
        iRewardQuantity = 0;
    }
    #endregion

    #region "이벤트 트래킹"
    /// <summary>
    /// Sends the same event name both as a first-time-experience event and as a retention event.
    /// </summary>
    public void TrackEvent(string strTrack)
    {
        string _eventName = strTrack;

        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(_eventName);
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention(_eventName);
    }
    #endregion
}//public class IgaworksManager : MonoBehaviour
