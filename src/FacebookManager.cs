/*
 * Keeps a persistent Unity component that drives the Facebook login button and caches the player's
 * Facebook friends. BranodorResponseCallGetFacebookFriendList handles a server reply. It sets the
 * in-game login flag and saves it, refreshes the button, sends the Facebook id to the account URL
 * and fills the friend cache. A second map from game user sequence to Facebook id lets lookups
 * reach a friend's picture. SetUI must be called before any method that uses m_CUI, and
 * SetInit(false) empties both caches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class FacebookManager : MonoBehaviour
{
    //==========================
    // Variable
    //==========================
    CUI m_CUI;
    /// <summary>
    /// Next Time.time at which Update does its work; each pass pushes it one second ahead, so the
    /// body runs at most once per second.
    /// </summary>
    float m_fUpdateTime = 0.0f;

    bool m_bInit;

    /// <summary>
    /// Friends keyed by Facebook id; the first entry for an id is kept and later duplicates are
    /// skipped.
    /// </summary>
    Dictionary<long, cFacebookFriend> m_dicFacebookFriend = new Dictionary<long, cFacebookFriend>();
    /// <summary>
    /// Maps a game user sequence to a Facebook id, which is the key into m_dicFacebookFriend.
    /// </summary>
    Dictionary<long, long> m_dicGameFacebookFriend = new Dictionary<long, long>();

    //==========================
    // Interface Function
    //==========================
    #region MonoBehavior

    void OnDestroy()
    {
        return;
    }

    void Awake()
    {
        // Keeps this component alive across scene loads, so the cached friends outlive a scene
        // change.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
    }

    void Update()
    {
        if (Time.time < m_fUpdateTime)
            return;
        m_fUpdateTime = Time.time + 1.0f;

    }


    #endregion


    #region 기본정보
    //기본정보
    void OnEnable()
    {
        return;

    }

    void OnDisable()
    {
        return;

    }

    #endregion


    //==========================
    // Function
    //==========================
    #region 페이스 북 리스트

    //페이스북 친구리스트에서 체크
    public bool GetGameFacebookFriend(long lUserSeq)
    {
        return m_dicGameFacebookFriend.ContainsKey(lUserSeq);
    }

    /// <summary>
    /// Two-step lookup from user sequence to Facebook id, then from id to friend; it returns an
    /// empty string when either step misses, for example when the user is mapped but that friend is
    /// not cached.
    /// </summary>
    public string GetGameFacebookFriendPicture(long lUserSeq)
    {
        if (m_dicGameFacebookFriend.ContainsKey(lUserSeq) == true)
        {
            if (m_dicFacebookFriend.ContainsKey(m_dicGameFacebookFriend[lUserSeq]))
            {
                return m_dicFacebookFriend[m_dicGameFacebookFriend[lUserSeq]].picture;
            }
        }

        return string.Empty;
    }

    #endregion

    #region 페이스북 관련 버튼 설정
    // 페이스북 관련 버튼 설정
    public void SetFaceBookUIButton()
    {
        // Routes the button's click to this component, so the function names set below resolve to
        // LogIn or LogOut here.
        m_CUI.EditButtonLinkScript("Btt_facebook_login", this, UIButtonMessage.Trigger.OnClick);

        // A first Facebook login hides the button; otherwise it switches between LogOut and LogIn
        // according to the in-game login flag.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.bFirstLoginFacebook == true)
        {
            m_CUI.ActiveUI("Btt_facebook_login", false, false);
        }
        else
        {
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.bInGameLoginFacebook == true)
            {
                m_CUI.EditButtonLinkFunction("Btt_facebook_login", "LogOut", UIButtonMessage.Trigger.OnClick);

                m_CUI.EditUILabelText("Label_login_facebook", 10000103);
            }
            else
            {
                m_CUI.EditButtonLinkFunction("Btt_facebook_login", "LogIn", UIButtonMessage.Trigger.OnClick);

                m_CUI.EditUILabelText("Label_login_facebook", 10000286);
            }
        }

    }
    #endregion

    /// <summary>
    /// Passing false also clears both caches, so friend lookups return false or empty until the
    /// list is loaded again.
    /// </summary>
    public void SetInit(bool bValue)
    {
        m_bInit = bValue;
        if (m_bInit == false)
        {
            m_dicFacebookFriend.Clear();
            m_dicGameFacebookFriend.Clear();
        }
    }

    public void Init()
    {
        if (m_bInit == false)
        {
            m_bInit = true;
        }
    }

    /// <summary>
    /// Shows an empty popup over m_CUI, then starts LoginGo with no delay.
    /// </summary>
    void LogIn()
    {
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty("", m_CUI);

        StartCoroutine(LoginGo(0f));
    }

    IEnumerator LoginGo(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        var pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // Guest logins close the empty popup and show an OK message instead of going on.
        if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.guest)
        {
            m_CUI.EH_btn_popup_empty();

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10010778),
                0, "RemovePopupUI", pLangControl.pUI);
            yield break;
        }

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty("", m_CUI);
    }

    /// <summary>
    /// Returns without effect when CODE is not 0 or the Facebook user id is missing or empty;
    /// int.Parse throws if CODE is not numeric.
    /// </summary>
    void BranodorResponseCallGetFacebookFriendList(string data)
    {
        var x1 = JSON.Parse(data);
        int code = int.Parse(x1["CODE"].Value);

        if (code == 0)
        {
            if (x1["PARAM_SOCIAL_FACEBOOK_USER_ID"] == null)
            {
                return;
            }

            if (x1["PARAM_SOCIAL_FACEBOOK_USER_ID"] == string.Empty)
            {
                return;
            }

            if (string.IsNullOrEmpty(x1["PARAM_SOCIAL_FACEBOOK_USER_ID"].Value))
            {
                return;
            }

            // The save runs only when the flag flips from false to true, so repeated replies do
            // not rewrite the file.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.bInGameLoginFacebook == false)
            {

                CSingleton<CClient>.Instance.pUser.pUserInfo.bInGameLoginFacebook = true;

                CSingleton<CFileControl>.Instance.SaveFile(false, false);

            }

            // Refreshes the button now that the flag is set, so it links to LogOut.
            SetFaceBookUIButton();
            long lFacebookPublicID = long.Parse(x1["PARAM_SOCIAL_FACEBOOK_USER_ID"].Value);
            string strFacebookDataList = x1["PARAM_SOCIAL_FACEBOOK_FRIEND_LIST"].Value;
            JSONNode oFacebookDataList = JSON.Parse(strFacebookDataList);

            WWWForm form = new WWWForm();
            form.AddField("cmd", "facebook");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            form.AddField("facebook", lFacebookPublicID.ToString());

            //페이스북으로 로그인 성공 시 BRANODOR 서버에서 LOGIN 아닐 경우 도박사와 소셜 친구 목록 업데이트 안됨
            form.AddField("login", 1);
            // Sends the user sequence and Facebook id to the account URL; Responsefacebook closes
            // the empty popup when the reply arrives.
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL,
            form.data, Responsefacebook, false, 10300));

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty("", m_CUI);

            // Each entry needs a numeric id and a true or false installed value, or the parse
            // throws and ends the loop; the picture comes from picture.data.url.
            for (int i = 0; i < oFacebookDataList.Count; ++i)
            {
                cFacebookFriend FacebookFriend = new cFacebookFriend();
                FacebookFriend.id = long.Parse(oFacebookDataList[i]["id"].Value);
                FacebookFriend.name = oFacebookDataList[i]["name"].Value;
                FacebookFriend.installed = bool.Parse(oFacebookDataList[i]["installed"].Value);
                FacebookFriend.gender = oFacebookDataList[i]["gender"].Value;
                FacebookFriend.picture = oFacebookDataList[i]["picture"]["data"]["url"].Value;

                if (m_dicFacebookFriend.ContainsKey(FacebookFriend.id) == false)
                {
                    m_dicFacebookFriend.Add(FacebookFriend.id, FacebookFriend);
                }
            }
        }
    }

    /// <summary>
    /// 웹 서버에 페이스북 인증 요청 시 응답
    /// </summary>
    /// <param name="data"></param>
    void Responsefacebook(string data)
    {
        // Closes the empty popup shown while the request was pending.
        m_CUI.EH_btn_popup_empty();
    }

    public void LogOut()
    {
        // Clears and saves the flag only if it was set, then refreshes the button so it links to
        // LogIn again.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.bInGameLoginFacebook == true)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.bInGameLoginFacebook = false;
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
            
        }

        SetFaceBookUIButton();
    }

    public void SetUI(CUI pUI)
    {
        m_CUI = pUI;
    }

}
