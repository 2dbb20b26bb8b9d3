/*
 * Sends HTTP requests, keeps a clock synced to a time server, and applies daily and periodic
 * resets to the saved user state. Send is a coroutine that posts through WWW with the shared
 * header dictionary, gunzips the body and passes the text to a callback. Network errors, server
 * error headers and empty row sets go to FailProcess, which either retries a time request on
 * another URL or shows a popup whose button re-enters Send through EH_btn_SendFail. TimeServer or
 * ReTimeServer fetch a DATE header, and ResponseTimeServer anchors it to Time.unscaledTime so
 * GetServerTime can count forward from it. Once the clock is anchored, Update calls
 * RefreshResetDayTime about once a second to roll over day keys, regenerate counters, mail rewards
 * and save when anything changed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs as a MonoBehaviour so it can start coroutines and get Update ticks; the request and time
/// methods below need an instance in the scene.
/// </summary>
public class CWebManager : MonoBehaviour
{
    /// <summary>
    /// Counts consecutive failures for each process number. A successful Send resets the count to
    /// 0; FailProcess uses it to limit time-server retries.
    /// </summary>
    private Dictionary<int, int> m_dicRetryCount = new Dictionary<int, int>();
    /// <summary>
    /// Headers sent with every WWW request made by Send. Awake sets the defaults, and SetHeader can
    /// overwrite or extend them for all later requests.
    /// </summary>
    private Dictionary<string, string> m_dicHeader = new Dictionary<string, string>();
    /// <summary>
    /// Local clock reading taken just before a time request, so the response handler can add the
    /// elapsed round trip to the server's reported time.
    /// </summary>
    private DateTime m_dtBefore;
    /// <summary>
    /// Server time at the moment of the last sync. Together with fClientTime it forms the anchor
    /// pair that GetServerTime counts forward from.
    /// </summary>
    private DateTime dtServerTime;
    /// <summary>
    /// Time.unscaledTime at the same moment dtServerTime was set. Using unscaled time keeps the
    /// extrapolated clock independent of Time.timeScale.
    /// </summary>
    private float fClientTime;
    public bool bServerNoticeReady;
    /// <summary>
    /// Set by ResponseTimeServer. Until it is true, Update never runs the reset logic and
    /// CompleteLoad reports false.
    /// </summary>
    private bool bReadyServerTime;
    /// <summary>
    /// Next unscaledTime at which Update may run the refresh. This throttles the heavy
    /// RefreshResetDayTime call to at most once per m_fDelayTime.
    /// </summary>
    private float m_fUpdateTime;
    private float m_fDelayTime = 1f;

    private void Awake()
	{
        // Keeps this manager alive across scene loads, so coroutines in flight and the synced
        // clock survive scene changes.
        DontDestroyOnLoad(this);

        // Default request headers. Gzip is requested because Send always decompresses the body
        // with GZipStream before decoding it.
        m_dicHeader.Add("Accept", "application/json;q=0.9;*/*;q=0.8;");
        m_dicHeader.Add("Accept-Encoding", "gzip");		//컴프레스 데이터 타입 지정
		m_dicHeader.Add("Accept-Charset", "utf-8");
		m_dicHeader.Add("Connection", "Keep-Alive");    //Up stream 생성시 체크
	}
    /// <summary>
    /// Replaces the value if the header already exists, otherwise adds it, so repeated calls never
    /// throw on a duplicate key.
    /// </summary>
    public void SetHeader(string column, string value)
    {
        if (m_dicHeader.ContainsKey(column)) m_dicHeader[column] = value;
        else m_dicHeader.Add(column, value);
    }

    private void Update()
    {
        // Throttle: runs at most once per m_fDelayTime (1 s) of unscaled time, and only after the
        // server time has been anchored.
        if (m_fUpdateTime < Time.unscaledTime)
        {
            m_fUpdateTime = Time.unscaledTime + m_fDelayTime;
            if (bReadyServerTime) RefreshResetDayTime();
        }
    }

    #region [네트워크 프로세스]

    /// <summary>
    /// Click handler for the retry popup built in FailProcess. Data is the clicked GameObject; its
    /// name together with the OnClick trigger looks up the cSendFailInfo stored with the popup.
    /// </summary>
    private void EH_btn_SendFail(object data)
    {
        CLanguageControl _pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        
        if (_pLangControl.pUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        cSendFailInfo _sInfo = (cSendFailInfo)_pLangControl.pUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (_sInfo == null) return;
        // Closes the error popup by its clone name plus a numeric suffix before resending, so a
        // new failure can open a fresh popup.
        _pLangControl.pUI.RemovePopupUI("popup_set_ok_error(Clone)" + 99995555, true);
        
        if (_sInfo == null) return;
        // Replays the original request with the stored copy of its data, callback, decode flag and
        // process number.
        StartCoroutine(Send(_sInfo.url, _sInfo.data, _sInfo.callback, _sInfo.bDecode, _sInfo.iProcessNum));
    }
    /// <summary>
    /// Failure path shared by every Send error. It waits fDelay seconds, then bumps the failure
    /// count for iProcessNum and picks one of three outcomes: another time-server URL, a silent
    /// drop, or a retry popup.
    /// </summary>
    IEnumerator FailProcess(float fDelay, string url, byte[] data, Action<string> callback, bool bDecode = false, int iProcessNum = 0)
    {
        yield return new WaitForSeconds(fDelay);
        
        CLanguageControl _pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // Popup text is the localized error message followed by the process number in brackets on
        // a new line.
        string strError = _pLangControl.pUI.SbString(_pLangControl.GetText(10006028), "\n[", iProcessNum, "]");
        if (!m_dicRetryCount.ContainsKey(iProcessNum)) m_dicRetryCount.Add(iProcessNum, 0);
        m_dicRetryCount[iProcessNum]++;
        // Time syncs (50000) get up to two automatic retries on other URLs. On the third failure
        // the count is back to 0 and the user sees the popup.
        if (iProcessNum == 50000 && m_dicRetryCount[iProcessNum] < 3)
        {
            // URL rotation: TIME_URL goes to TIME_URL2, TIME_URL2 goes to TIME_URL3, and any other
            // URL, including TIME_URL3, goes back to TIME_URL.
            string _adr = CDefine.TIME_URL;
            if (url == CDefine.TIME_URL) _adr = CDefine.TIME_URL2;
            else if (url == CDefine.TIME_URL2) _adr = CDefine.TIME_URL3;
            StartCoroutine(Send(_adr, null, ResponseTimeServer, false, 50000));
        }
        else
        {
            // Resets the time-server counter after it runs out, so the next sync attempt again
            // gets two automatic retries.
            if (iProcessNum == 50000) m_dicRetryCount[iProcessNum] = 0;
            // These process numbers fail silently: the count is reset and no popup is shown. 60000
            // is the ReTimeServer sync.
            if (iProcessNum == 60000 || iProcessNum == 30000 || iProcessNum == 30001 || iProcessNum == 30004 || iProcessNum == 30009
            || iProcessNum == 10601 || iProcessNum == 10602 || iProcessNum == 10603 || iProcessNum == 10604 || iProcessNum == 10605)
            {
                m_dicRetryCount[iProcessNum] = 0;
                // 시간 보정 처리가 실패보다 느릴때를 방지함
                yield break;
            }
            // Shows an OK/error popup whose button calls EH_btn_SendFail on this component. The
            // cSendFailInfo carries everything needed to resend.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkError(strError, new cSendFailInfo(url, data, callback, bDecode, iProcessNum), "EH_btn_SendFail", _pLangControl.pUI, this);
        }
    }
    /// <summary>
    /// Coroutine that performs one request. It fails fast when the network check reports no
    /// connection, otherwise it polls WWW each frame. On success the callback gets either the DATE
    /// header (time syncs) or the gunzipped body text.
    /// </summary>
    public IEnumerator Send(string url, byte[] data, Action<string> callback, bool bDecode = false, int iProcessNum = 0)
    {
        // A missing connection skips the request and goes straight to FailProcess with no delay.
        // Every other failure below waits 2 s.
        if (!AndroidManager.Instance.requestDirectCheckNetworkState())
        {
            StartCoroutine(FailProcess(0.0f, url, data, callback, bDecode, iProcessNum));
            yield break;
    	}
    	
        // When data is null, WWW issues a GET; otherwise it POSTs the bytes. The using block
        // disposes the request on every exit path, including the yield breaks.
        using(var www = new WWW(url, data, m_dicHeader))
        {
            while (!www.isDone) yield return null;

            if (!string.IsNullOrEmpty(www.error))
            {
                StartCoroutine(FailProcess(2f, url, data, callback, bDecode, iProcessNum));
                yield break;
            }

            // A server error code or zero rows is handled like a failed request, with the same
            // delay and retry counting.
            if (www.responseHeaders.ContainsKey("PDO-ERRORCODE") && www.responseHeaders["PDO-ERRORCODE"] != "00000")
            {
                StartCoroutine(FailProcess(2f, url, data, callback, bDecode, iProcessNum));
                yield break;
            }
            // A PDO-DATAROWS value of "0" counts as a failure, so a query that returns no rows
            // triggers the retry path.
            if (www.responseHeaders.ContainsKey("PDO-DATAROWS") && www.responseHeaders["PDO-DATAROWS"] == "0")
            {
                StartCoroutine(FailProcess(2f, url, data, callback, bDecode, iProcessNum));
                yield break;
            }

            // An empty body ends the coroutine without calling the callback and without touching
            // the retry count.
            if (www == null || www.bytes == null || www.bytes.Length == 0) yield break;

            // Time requests return early with the raw DATE header text. The body is never
            // decompressed, and the retry count is not reset on this path.
            if (iProcessNum == 50000 || iProcessNum == 60000)
            {
                if (www.responseHeaders.ContainsKey("DATE") && callback != null)
                {
                    callback(www.responseHeaders["DATE"]);
                    yield break;
                }
			}

            // Uncompress 수행 압축 해제
            byte[] decompressed = Ionic.Zlib.GZipStream.UncompressBuffer(www.bytes);
            // The body is decoded as ASCII by default. When bDecode is true it is decoded again as
            // UTF-8, which keeps non-ASCII characters intact.
            string response = System.Text.Encoding.ASCII.GetString(decompressed);
            if (bDecode) response = System.Text.Encoding.UTF8.GetString(decompressed);

            if (callback != null) callback(response);
            // A successful response clears the failure count for this process number, creating the
            // entry if it does not exist yet.
            if (!m_dicRetryCount.ContainsKey(iProcessNum)) m_dicRetryCount.Add(iProcessNum, 0);
            m_dicRetryCount[iProcessNum] = 0;
		}
	}
    #endregion

    #region [네트워크 시간]
    /// <summary>
    /// Starts a time sync on the first URL under process 50000, which FailProcess retries across
    /// the other URLs. m_dtBefore records the send moment used for the latency correction.
    /// </summary>
    public void TimeServer()
    {
		m_dtBefore = System.DateTime.Now;
        StartCoroutine(Send(CDefine.TIME_URL, null, ResponseTimeServer, false, 50000));
    }
    /// <summary>
    /// Resync through TIME_URL3 under process 60000. FailProcess drops failures of this process
    /// silently, with no popup and no URL rotation.
    /// </summary>
    public void ReTimeServer()
    {
        m_dtBefore = System.DateTime.Now;
        StartCoroutine(Send(CDefine.TIME_URL3, null, ResponseTimeServer, false, 60000));
    }
	/// <summary>
	/// Callback for both time syncs. It parses the DATE text, adds the local time that passed since
	/// the request started, anchors the result to unscaledTime, marks the clock ready and runs the
	/// reset logic at once.
	/// </summary>
	private void ResponseTimeServer(string data)
	{
        // Text longer than 40 characters is cut to its first half before parsing, so a header
        // value that arrives repeated still parses as one date.
        if (data.Length > 40) data = data.Substring(0, data.Length / 2);
        System.DateTime dtCurrent = System.DateTime.Now;
        System.DateTime regTime = System.DateTime.Parse(data);
        // Adds the elapsed local ticks between send and receive. The stored time therefore leans
        // toward the moment the response arrived, not the moment the server stamped it.
        regTime = regTime.AddTicks(dtCurrent.Ticks - m_dtBefore.Ticks);
        dtServerTime = regTime;
        fClientTime = Time.unscaledTime;
        bReadyServerTime = true;
        RefreshResetDayTime();
	}

    /// <summary>
    /// 네트워크 시간 정보를 반환함
    /// </summary>
    public DateTime GetServerTime()
	{
        // Seconds of unscaled time since the last sync. These are added to the anchored server
        // time, so the result keeps moving between syncs without further requests.
        float fSkip = Time.unscaledTime - fClientTime;
        return dtServerTime.AddSeconds(fSkip);
	}
    /// <summary>
    /// Reports whether at least one time sync has succeeded. Callers can use it to wait before
    /// calling GetServerTime.
    /// </summary>
    public bool CompleteLoad()
    {
        return bReadyServerTime;
    }

    /// <summary>
    /// Periodic reset and reward pass, run from Update every second and after each sync. All date
    /// keys are longs in yyyyMMddHHmmss form. Multiplying by 0.000001 and casting to long keeps
    /// only yyyyMMdd, so a block fires only when the stored day is earlier than the server day. The
    /// method sets isSave whenever it changes state and saves once at the end.
    /// </summary>
    public void RefreshResetDayTime()
    {
        // Nothing runs without save data or before the user flag is set, and nothing runs during
        // gameplay unless the result UI exists.
        if (!CSingleton<CFileControl>.Instance.bExistSaveData) return;
        CUserInfo _pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (!_pUserInfo.bFlagSelect) return;
        bool isSave = false;

        CUnitControl _pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        // Result UI 체크
        if (_pUnitControl.pUI.strThisScene == CDefine.strSceneGamePlay && CSingletonMono<CChildResultUI>.Instance == null) return;

        CMapControl _pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        bool bReward = false;

        DateTime dt = GetServerTime();
        // Current server time as a yyyyMMddHHmmss number, the format every stored date key is
        // compared against.
        long lTime = long.Parse(dt.ToString("yyyyMMddHHmmss"));
        // 00시 갱신
        if ((long)(_pUserInfo.lGlobalDateKey * 0.000001) < (long)(lTime * 0.000001))
        {
            _pUserInfo.lGlobalDateKey = lTime;
            _pMapControl.ResetDayTryCount();
            _pMapControl.ResetDayResetCount();
            _pUserInfo.iTodayAdsLifeCount = 0;

            isSave = true;
        }

        cDungeonSaveInfo _pDungeonChallengeInfo = _pUserInfo.pDungeonChallengeInfo;
        if ((long)(_pDungeonChallengeInfo.lTodayDateKey * 0.000001) < (long)(lTime * 0.000001))
        {
            // An odd round on the day that is ending earns a reward. That reward is read from
            // stage item 5000000 + round + 1; for example, round 3 reads stage 5000004.
            if (_pDungeonChallengeInfo.iTodayRound % 2 == 1)
            {
                DateTime dtKey = System.DateTime.Now;
                // The mail title shows the day the challenge was played. If no key was ever stored
                // (0), the local date is used instead.
                if (_pDungeonChallengeInfo.lTodayDateKey != 0) dtKey = System.DateTime.ParseExact(_pDungeonChallengeInfo.lTodayDateKey.ToString(), "yyyyMMddHHmmss", null);
                
                CItemControl _pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
                Dictionary<int, int> _dicMission = _pItemControl.GetStageItem(5000000 + _pDungeonChallengeInfo.iTodayRound + 1);
                if (_dicMission != null && _dicMission.Count > 0)
                {
                    CLanguageControl _pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    foreach (int nKey in _dicMission.Keys)
                    {
                        stMailInfo _sMail = new stMailInfo();
                        _sMail.strTitle = _pLangControl.pUI.SbString(dtKey.Month, _pLangControl.GetText(20001233), " ", dtKey.Day, _pLangControl.GetText(20001234), " - ", 
                            _pLangControl.GetText(20000501), " ", _pLangControl.GetText(10010872));
                        // Reward mails expire three days after the last synced server time.
                        _sMail.dtEndDate = dtServerTime.AddDays(3);
                        _sMail.iItemIndex = nKey;
                        _sMail.iItemCount = _dicMission[nKey];
                        _sMail.bCheck = false;
                        _sMail.bReceive = false;
                        _pUserInfo.AddMail(_sMail);
                    }
                    bReward = true;
                    if (CSingletonMono<CChildChallengeListUI>.Instance != null) CSingletonMono<CChildChallengeListUI>.Instance.StartCoroutine(CSingletonMono<CChildChallengeListUI>.Instance.InitScroll(0f));
                }
            }
            // Moves today's progress into the "yesterday" fields, then starts a new day with round
            // 0 and empty character and monster lists.
            _pDungeonChallengeInfo.lYesterDateKey = _pDungeonChallengeInfo.lTodayDateKey;
            _pDungeonChallengeInfo.iYesterRound = _pDungeonChallengeInfo.iTodayRound;
            _pDungeonChallengeInfo.lTodayDateKey = lTime;
            _pDungeonChallengeInfo.iTodayRound = 0;
            _pDungeonChallengeInfo.lstChar.Clear();
            _pDungeonChallengeInfo.lstMon.Clear();
            isSave = true;
        }

        // The same variable is reused for the boss dungeon, which rolls over the same way and also
        // resets the boss clear state on the map.
        _pDungeonChallengeInfo = _pUserInfo.pDungeonBossInfo;
        if ((long)(_pDungeonChallengeInfo.lTodayDateKey * 0.000001) < (long)(lTime * 0.000001))
        {
            _pDungeonChallengeInfo.lYesterDateKey = _pDungeonChallengeInfo.lTodayDateKey;
            _pDungeonChallengeInfo.iYesterRound = _pDungeonChallengeInfo.iTodayRound;
            _pDungeonChallengeInfo.lTodayDateKey = lTime;
            _pDungeonChallengeInfo.iTodayRound = 0;
            _pDungeonChallengeInfo.lstChar.Clear();
            _pDungeonChallengeInfo.lstMon.Clear();
            _pMapControl.ResetDungeonTypeClearMapInfo(stMapInfo.e_Type.boss);
            isSave = true;
        }

        #region [시간 던전]
        // Hourly time-dungeon rewards are sent before the daily reset below, which clears those
        // dungeons' reward records and monster lists.
        if (SendDungeonTimeReward()) // 던전 보상 체크 및 우편 발송
        {
            isSave = true;
            bReward = true;
        }
        // 초기화 시간 체크
        for (int i = 0; i < _pUserInfo.lstDungeonTimeInfo.Count; i++)
        {
            // Reward dictionary key for time dungeon i, formed from the enum name and a 1-based
            // index. The indexer below expects that key to exist.
            string strDailyDoungeon = stMapInfo.e_Type.time.ToString() + (i + 1).ToString();
            _pDungeonChallengeInfo = _pUserInfo.lstDungeonTimeInfo[i];
            if ((long)(_pDungeonChallengeInfo.lTodayDateKey * 0.000001) < (long)(lTime * 0.000001))
            {
                _pDungeonChallengeInfo.lYesterDateKey = _pDungeonChallengeInfo.lTodayDateKey;
                _pDungeonChallengeInfo.iYesterRound = _pDungeonChallengeInfo.iTodayRound;
                _pDungeonChallengeInfo.lTodayDateKey = lTime;
                _pDungeonChallengeInfo.iTodayRound = 0;
                _pDungeonChallengeInfo.lstChar.Clear();
                _pDungeonChallengeInfo.lstMon.Clear();
                _pUserInfo.dicDungeonReward[strDailyDoungeon].Clear();
                _pMapControl.ResetDungeonTypeClearMapInfo(stMapInfo.e_Type.time);
                isSave = true;
            }
        }
        #endregion

        // 체력 회복 체크
        int nRankLimitLife = _pUnitControl.GetLifeCount(_pUserInfo.sHunterRank);
        if (_pUserInfo.iLife < nRankLimitLife)
        {
            // Stamina regenerates one point per 300 s since lLifeDateKey, up to the rank limit.
            DateTime _pLifeKey = System.DateTime.ParseExact(_pUserInfo.lLifeDateKey.ToString(), "yyyyMMddHHmmss", null);
            TimeSpan _sTime = dt - _pLifeKey;
            // 시간이 이상하게 변경되면 '최종 갱신시간' 보정
            if (300 - (int)_sTime.TotalSeconds > 300 || _sTime.TotalSeconds < 0.0) _pUserInfo.lLifeDateKey = long.Parse(dt.ToString("yyyyMMddHHmmss"));

            // Whole 300 s periods are added as points, and the remainder carries over. For
            // example, 730 s gives fCount 2.43 (2 points) and fRemine 130, so the key becomes now
            // minus 130 s.
            double fCount = _sTime.TotalSeconds / 300.0;
            double fRemine = _sTime.TotalSeconds % 300.0;
            if ((int)fCount > 0)
            {
                _pUserInfo.lLifeDateKey = long.Parse(dt.AddSeconds(-fRemine).ToString("yyyyMMddHHmmss"));
                _pUserInfo.iLife += (int)fCount;
                if (nRankLimitLife < _pUserInfo.iLife) _pUserInfo.iLife = nRankLimitLife;
                isSave = true;
            }
        }

        // 스킬 회복 체크
        int nRankSkill = (int)_pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_point,
            0, stCharacterInfo.e_Gender.none, stCardInfo.e_AttackType.none);
        // Skill points work like stamina: one point per 300 s, capped at 20 plus the rank bonus
        // from GetRankPointStats.
        if (_pUserInfo.iSkillPoint < 20 + nRankSkill)
        {
            DateTime _pSkillKey = System.DateTime.ParseExact(_pUserInfo.lSkillPointDateKey.ToString(), "yyyyMMddHHmmss", null);
            TimeSpan _sTime = dt - _pSkillKey;
            // 시간이 이상하게 변경되면 '최종 갱신시간' 보정
            if (300 - (int)_sTime.TotalSeconds > 300 || _sTime.TotalSeconds < 0.0) _pUserInfo.lSkillPointDateKey = long.Parse(dt.ToString("yyyyMMddHHmmss"));

            double fCount = _sTime.TotalSeconds / 300.0;
            double fRemine = _sTime.TotalSeconds % 300.0;
            if ((int)fCount > 0)
            {
                _pUserInfo.lSkillPointDateKey = long.Parse(dt.AddSeconds(-fRemine).ToString("yyyyMMddHHmmss"));
                _pUserInfo.iSkillPoint += (int)fCount;
                if (20 + nRankSkill < _pUserInfo.iSkillPoint) _pUserInfo.iSkillPoint = 20 + nRankSkill;
                isSave = true;
            }
        }

        #region [PVP 반복 정보 시간 보정]
        // 00시 리셋
        if ((long)(_pUserInfo.sPvpInfo.lResetDateKey * 0.000001) < (long)(lTime * 0.000001))
        {
            // The mail title uses the stored reset day, or the local date if no reset key was ever
            // stored (0).
            DateTime dtKey = System.DateTime.Now;
            if (_pUserInfo.sPvpInfo.lResetDateKey != 0)
            {
                long key = _pUserInfo.sPvpInfo.lResetDateKey;
                dtKey = System.DateTime.ParseExact(key.ToString(), "yyyyMMddHHmmss", null);
            }

            CItemControl _pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            // 내 포인트에 맞게 모든 보상 지급(이전 데이터
            List<stDropSet> lstDrop = _pItemControl.GetDungeonDropSet(stMapInfo.e_Type.pvp.ToString());
            lstDrop.Sort(CChildPvpMatchUI.SortByOrderDescReward);
            Dictionary<int, int> dicAcquisition = new Dictionary<int, int>();
            // Walks the drop sets in the order set by SortByOrderDescReward and stops at the first
            // one whose condition is above the point total. Each drop is granted only once, using
            // the dungeon reward record, and item counts are summed across drops.
            for (int i = 0; i < lstDrop.Count; i++)
            {
                stDropSet _sDrop = lstDrop[i];
                if (_sDrop.iCondition <= _pUserInfo.sPvpInfo.iPoint)
                {
                    if (!_pUserInfo.GetDungeonReward(stMapInfo.e_Type.pvp.ToString(), _sDrop.iIndex))
                    {
                        _pUserInfo.SaveDungeonReward(stMapInfo.e_Type.pvp.ToString(), _sDrop.iIndex);
                        Dictionary<int, int> _dicMission = _pItemControl.GetStageItem(_sDrop.iIndex);
                        foreach (int nKey in _dicMission.Keys)
                        {
                            if (dicAcquisition.ContainsKey(nKey)) dicAcquisition[nKey] += _dicMission[nKey];
                            else dicAcquisition.Add(nKey, _dicMission[nKey]);
                        }
                    }
                }
                else break;
            }

            // One mail is sent per distinct item, with the counts merged, instead of one mail per
            // drop set.
            if (dicAcquisition.Count > 0)
            {
                CLanguageControl _pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                foreach (int nKey in dicAcquisition.Keys)
                {
                    stMailInfo _sMail = new stMailInfo();
                    _sMail.strTitle = _pLangControl.pUI.SbString(dtKey.Month, _pLangControl.GetText(20001233), " ", dtKey.Day, _pLangControl.GetText(20001234), " - ", _pLangControl.GetText(20001235));
                    _sMail.dtEndDate = dtServerTime.AddDays(3);
                    _sMail.iItemIndex = nKey;
                    _sMail.iItemCount = dicAcquisition[nKey];
                    _sMail.bCheck = false;
                    _sMail.bReceive = false;
                    _pUserInfo.AddMail(_sMail);
                }
                bReward = true;
                if (CSingletonMono<CChildPvpMatchUI>.Instance != null) CSingletonMono<CChildPvpMatchUI>.Instance.StartCoroutine(CSingletonMono<CChildPvpMatchUI>.Instance.InitScrollReward(0f, false));
            }
            // 초기화 처리
            _pUserInfo.sPvpInfo.lResetDateKey = lTime - lTime % 1000000;
            _pUserInfo.sPvpInfo.lRemineTimeDateKey = 0;
            _pUserInfo.sPvpInfo.lCoolTimeDateKey = 0;
            _pUserInfo.sPvpInfo.lEnemySeq = 0;
            _pUserInfo.sPvpInfo.iPoint = 1000;
            _pUserInfo.sPvpInfo.iRank = 0;
            _pUserInfo.sPvpInfo.iPvpKey = 0;
            _pUserInfo.sPvpInfo.iChargeCount = 0;
            _pUserInfo.sPvpInfo.iRefreshCount = 0;
            // Remaining PVP entries are raised to at least 5. Counts already above 5 are kept.
            if (_pUserInfo.sPvpInfo.iRemineCount < 5) _pUserInfo.sPvpInfo.iRemineCount = 5;
            _pUserInfo.sPvpInfo.iPlayCount = 0;
            _pUserInfo.sPvpInfo.iWinCount = 0;
            _pUserInfo.sPvpInfo.iLoseCount = 0;
            _pUserInfo.sPvpInfo.iSteakCount = 0;
            _pUserInfo.sPvpInfo.iCalcTeamPower = 0;
            _pUserInfo.sPvpInfo.iCalcPoint = 0;
            _pUserInfo.dicDungeonReward[stMapInfo.e_Type.pvp.ToString()].Clear();

            _pUserInfo.sPvpInfo.iTournamentRefreshCount = 0;
            _pUserInfo.sPvpInfo.iTournamentReward = 0;
            isSave = true;
        }
        else
        {
            // 리마인 증가 체크
            if (_pUserInfo.sPvpInfo.iRemineCount < 5)
            {
                // Outside the day reset, PVP entries regenerate one per 1800 s up to 5, using the
                // same negative-time guard and remainder carry as stamina.
                DateTime _pRemineKey = System.DateTime.ParseExact(_pUserInfo.sPvpInfo.lRemineTimeDateKey.ToString(), "yyyyMMddHHmmss", null);
                TimeSpan _sTime = dt - _pRemineKey;
                // 시간이 이상하게 변경되면 '최종 갱신시간' 보정
                if (1800 - (int)_sTime.TotalSeconds > 1800 || _sTime.TotalSeconds < 0.0)
                    _pUserInfo.sPvpInfo.lRemineTimeDateKey = long.Parse(dt.ToString("yyyyMMddHHmmss"));

                double fCount = _sTime.TotalSeconds / 1800.0;
                double fRemine = _sTime.TotalSeconds % 1800.0;
                if ((int)fCount > 0)
                {
                    _pUserInfo.sPvpInfo.lRemineTimeDateKey = long.Parse(dt.AddSeconds(-fRemine).ToString("yyyyMMddHHmmss"));
                    _pUserInfo.sPvpInfo.iRemineCount += (int)fCount;
                    if (5 < _pUserInfo.sPvpInfo.iRemineCount)
                        _pUserInfo.sPvpInfo.iRemineCount = 5;
                    isSave = true;
                }
            }
            // 쿨타임 감소 체크
            if (_pUserInfo.sPvpInfo.lCoolTimeDateKey != 0)
            {
                // A cooldown key is cleared to 0 once at least 300 s have passed since it was set.
                DateTime _pRemineKey = System.DateTime.ParseExact(_pUserInfo.sPvpInfo.lCoolTimeDateKey.ToString(), "yyyyMMddHHmmss", null);
                TimeSpan _sTime = dt - _pRemineKey;
                double fCount = _sTime.TotalSeconds / 300.0;
                double fRemine = _sTime.TotalSeconds % 300.0;
                if ((int)fCount > 0)
                {
                    _pUserInfo.sPvpInfo.lCoolTimeDateKey = 0;
                    isSave = true;
                }
            }
        }
        #endregion

        #region [상점 체크, 이벤트 체크]
        // Today as a yyyyMMdd int. The shop keys below store the last day they were reset, so the
        // "stored < today" checks fire once per day.
        int nDate = int.Parse(dt.ToString("yyyyMMdd"));
        CShopControl _pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        cShopSaveInfo _pShopSaveInfo = _pUserInfo.pShopSaveInfo;
        // 1번씩 초기화 체크
        if (_pShopSaveInfo.iTodayRubyToGold < nDate)
        {
            _pShopSaveInfo.iTodayRubyToGold = nDate;
            _pShopSaveInfo.btRubyToGoldCount = 0;
            isSave = true;
        }
        if (_pShopSaveInfo.iTodayRubyToLife < nDate)
        {
            _pShopSaveInfo.iTodayRubyToLife = nDate;
            _pShopSaveInfo.btRubyToLifeCount = 0;
            isSave = true;
        }
        // 무료 뽑기 체크
        if (_pShopSaveInfo.iFreeGachaGoldKey < nDate)
        {
            _pShopSaveInfo.iFreeGachaGoldKey = nDate;
            // Daily free draws: gold gets 5 per day, and the ruby and core ones get 1 each.
            _pShopSaveInfo.btFreeGachaGold = 5;
            isSave = true;
        }
        if (_pShopSaveInfo.iFreeGachaRubyKey < nDate)
        {
            _pShopSaveInfo.iFreeGachaRubyKey = nDate;
            _pShopSaveInfo.btFreeGachaRuby = 1;
            isSave = true;
        }
        if (_pShopSaveInfo.iFreeCoreGoldKey < nDate)
        {
            _pShopSaveInfo.iFreeCoreGoldKey = nDate;
            _pShopSaveInfo.btFreeCoreGold = 1;
            isSave = true;
        }
        if (_pShopSaveInfo.iFreeCoreRubyKey < nDate)
        {
            _pShopSaveInfo.iFreeCoreRubyKey = nDate;
            _pShopSaveInfo.btFreeCoreRuby = 1;
            isSave = true;
        }
        // 초기화 시간 체크
        long lTabKey = _pShopControl.GetShopTabKey();
        // Tabs 0 to 4 map onto e_PriceType. A tab whose saved reset time is older than
        // GetShopTabKey gets its reset count zeroed, and its UI list is rebuilt if that screen is
        // open.
        for (byte btIndex = 0; btIndex < 5; btIndex++)
        {
            if (_pShopSaveInfo.dicShopResetTime.ContainsKey(btIndex) && _pShopSaveInfo.dicShopResetTime[btIndex] < lTabKey)
            {
                if (_pShopSaveInfo.dicShopResetcount.ContainsKey(btIndex)) _pShopSaveInfo.dicShopResetcount[btIndex] = 0;
                switch ((e_PriceType)btIndex)
                {
                    case e_PriceType.gold:
                        if (CSingletonMono<CChildShopGoldUI>.Instance != null) CSingletonMono<CChildShopGoldUI>.Instance.InitScroll();
                        break;
                    case e_PriceType.cash:
                        if (CSingletonMono<CChildShopCashUI>.Instance != null) CSingletonMono<CChildShopCashUI>.Instance.InitScroll();
                        break;
                    case e_PriceType.honer:
                        if (CSingletonMono<CChildShopHonerUI>.Instance != null) CSingletonMono<CChildShopHonerUI>.Instance.InitScroll();
                        break;
                    case e_PriceType.challenge:
                        if (CSingletonMono<CChildShopChallengeUI>.Instance != null) CSingletonMono<CChildShopChallengeUI>.Instance.InitScroll();
                        break;
                    case e_PriceType.winner:
                        if (CSingletonMono<CChildShopWinnerUI>.Instance != null) CSingletonMono<CChildShopWinnerUI>.Instance.InitScroll();
                        break;
                }
            }
        }
        // 이벤트 시간 체크
        CDailyControl _pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // Each active daily event is mailed at most once per day, tracked by storing today's date
        // under the event index.
        List<stDailyEvent> lstDaily = _pDailyControl.GetDailyEvent(dt);
        if (lstDaily != null && lstDaily.Count > 0)
        {
            for (int nIndex = 0; nIndex < lstDaily.Count; nIndex++)
            {
                if (_pShopSaveInfo.dicDailyEvent.ContainsKey(lstDaily[nIndex].iIndex))
                {
                    if (_pShopSaveInfo.dicDailyEvent[lstDaily[nIndex].iIndex] == nDate) continue;
                    else _pShopSaveInfo.dicDailyEvent[lstDaily[nIndex].iIndex] = nDate;
                }
                else
                {
                    _pShopSaveInfo.dicDailyEvent.Add(lstDaily[nIndex].iIndex, nDate);
                }

                DateTime dtEnd = new DateTime();
                // Expiry options: start hour plus btLiveTime hours; 23:59:59 today when the end
                // hour is 24 or more; or start hour plus (end minus start) hours. For example,
                // start 9 and end 18 parse as "...09" and end at 18:00.
                if (lstDaily[nIndex].btLiveTime > 0)
                {
                    // Appending two hour digits to yyyyMMdd gives a yyyyMMddHH value; multiplying
                    // by 100 pads single-digit hours with the needed leading zero.
                    dtEnd = System.DateTime.ParseExact((nDate * 100 + lstDaily[nIndex].btStartTime).ToString(), "yyyyMMddHH", null);
                    dtEnd = dtEnd.AddHours(lstDaily[nIndex].btLiveTime);
                }
                else if (lstDaily[nIndex].btEndTime >= 24)
                {
                    string strEnd = nDate.ToString() + "235959";
                    dtEnd = System.DateTime.ParseExact(strEnd, "yyyyMMddHHmmss", null);
                }
                else
                {
                    string strEnd = string.Empty;
                    if (lstDaily[nIndex].btStartTime < 10) strEnd = nDate.ToString() + "0" + lstDaily[nIndex].btStartTime;
                    else strEnd = nDate.ToString() + lstDaily[nIndex].btStartTime;
                    dtEnd = System.DateTime.ParseExact(strEnd, "yyyyMMddHH", null);
                    dtEnd = dtEnd.AddHours(lstDaily[nIndex].btEndTime - lstDaily[nIndex].btStartTime);
                }
                foreach (int nItem in lstDaily[nIndex].dicReward.Keys)
                {
                    stMailInfo _sMail = new stMailInfo();
                    _sMail.strTitle = "Daily Event";
                    _sMail.iTitle = lstDaily[nIndex].iCommentCode;
                    _sMail.dtEndDate = dtEnd;
                    _sMail.iItemIndex = nItem;
                    _sMail.iItemCount = lstDaily[nIndex].dicReward[nItem];
                    _sMail.bCheck = false;
                    _sMail.bReceive = false;
                    _pUserInfo.AddMail(_sMail);
                    bReward = true;
                }
                isSave = true;
            }
        }
        // Settles special events whose date has passed. Each event listed under a past date pays
        // every unclaimed reward row whose threshold the saved progress meets. The event and date
        // keys are removed only after the loops, because a Dictionary cannot be changed while it
        // is being enumerated.
        if (_pShopSaveInfo.dicSpecialDate != null && _pShopSaveInfo.dicSpecialEvent != null)
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // 남은 데이터 체크하여 보상
            List<int> lstDelKey = new List<int>();
            List<int> lstRemoveKey = new List<int>();
            foreach (int nKey in _pShopSaveInfo.dicSpecialDate.Keys)
            {
                if (nKey < nDate)
                {
                    for (int nDateIdx = 0; nDateIdx < _pShopSaveInfo.dicSpecialDate[nKey].Count; nDateIdx++)
                    {
                        int nEventKey = _pShopSaveInfo.dicSpecialDate[nKey][nDateIdx];
                        // Events missing from the saved progress or from the event table are
                        // skipped here. Because of that they are never added to lstDelKey and stay
                        // in dicSpecialEvent.
                        if (!_pShopSaveInfo.dicSpecialEvent.ContainsKey(nEventKey)) continue;
                        if (!_pDailyControl.dicSpecialEvent.ContainsKey(nEventKey)) continue;
                        if (_pDailyControl.dicSpecialEvent[nEventKey].Count == 0) continue;

                        // The saved progress count for the event, compared against each reward
                        // row's threshold.
                        int nTargetCount = _pShopSaveInfo.dicSpecialEvent[nEventKey];
                        int nLimitCount = 0;
                        for (int nRewardIdx = 0; nRewardIdx < _pDailyControl.dicSpecialEvent[nEventKey].Count; nRewardIdx++)
                        {
                            // Rows already recorded in dicSpecialReward were claimed earlier and
                            // are not paid again.
                            if (_pShopSaveInfo.dicSpecialReward.ContainsKey(_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iElemIndex))
                                continue;
                            // mapclearcount and buycashitem are compared against iCondition2, as on the event screen.
                            if (_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iCondition1 > 0
                                && _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].eEvent != e_EventSpecial.mapclearcount
                                && _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].eEvent != e_EventSpecial.buycashitem)
                            {
                                nLimitCount = _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iCondition1;
                            }
                            else if (_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iCondition2 > 0)
                            {
                                nLimitCount = _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iCondition2;
                            }
                            else continue;

                            if (nTargetCount >= nLimitCount)
                            {
                                DateTime dtEnd = dtServerTime.AddDays(3);
                                string strTitle = pLangControl.pUI.SbString("[", pLangControl.GetText(10010547), "] ", pLangControl.GetText(_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iCodeSub), " ", pLangControl.GetText(10010872));
                                // A row can carry up to three rewards. Each one is mailed only
                                // when both its item index and its count are positive.
                                if (_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardIndex1 > 0 &&
                                    _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardCount1 > 0)
                                    _pUserInfo.SendMail(0, strTitle, _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardIndex1,
                                        _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardCount1, dtEnd);
                                if (_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardIndex2 > 0 &&
                                    _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardCount2 > 0)
                                    _pUserInfo.SendMail(0, strTitle, _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardIndex2,
                                        _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardCount2, dtEnd);
                                if (_pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardIndex3 > 0 &&
                                    _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardCount3 > 0)
                                    _pUserInfo.SendMail(0, strTitle, _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardIndex3,
                                        _pDailyControl.dicSpecialEvent[nEventKey][nRewardIdx].iRewardCount3, dtEnd);
                                bReward = true;
                            }
                        }
                        lstDelKey.Add(nEventKey);
                    }
                    lstRemoveKey.Add(nKey);
                    isSave = true;
                }
            }
            if (lstDelKey.Count > 0)
            {
                for (int i = 0; i < lstDelKey.Count; i++) _pShopSaveInfo.dicSpecialEvent.Remove(lstDelKey[i]);
            }
            if (lstRemoveKey.Count > 0)
            {
                for (int i = 0; i < lstRemoveKey.Count; i++) _pShopSaveInfo.dicSpecialDate.Remove(lstRemoveKey[i]);
            }
        }
        // 보상 정보 체크
        if (_pShopSaveInfo.dicSpecialReward != null)
        {
            List<int> lstDelKey = new List<int>();
            // Claimed-reward records dated before today are pruned.
            foreach (int iKey in _pShopSaveInfo.dicSpecialReward.Keys)
            {
                if (_pShopSaveInfo.dicSpecialReward[iKey] < nDate) lstDelKey.Add(iKey);
            }
            if (lstDelKey.Count > 0)
            {
                for (int i = 0; i < lstDelKey.Count; i++) _pShopSaveInfo.dicSpecialReward.Remove(lstDelKey[i]);
            }
        }
        // 알림 체크
        if (CSingleton<CGlobalUI>.Instance.iSpecialAlarmKey < nDate)
        {
            CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Clear();
            List<int> lstEvent = _pDailyControl.GetDayOpenEvent();
            for (int nIndex = 0; nIndex < lstEvent.Count; nIndex++)
            {
                if (!CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.ContainsKey(lstEvent[nIndex]))
                    CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Add(lstEvent[nIndex], false);
            }
            CSingleton<CGlobalUI>.Instance.iSpecialAlarmKey = nDate;
            CSingleton<CFileControl>.Instance.SaveAccount();
        }
        #endregion
        // Saves once and refreshes the main UI only if some block above changed state; if the mail
        // UI is open, it is restarted when new mail was added.
        if (isSave)
        {
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
            CSingleton<CGlobalUI>.Instance.SetMainUI(_pMapControl.pUI);
        }
        if (bReward && CSingletonMono<CChildMailUI>.Instance != null) CSingletonMono<CChildMailUI>.Instance.Start();
    }
    /// <summary>
    /// Mails the hourly time-dungeon rewards. For each dungeon this runs when its hour key (scaled
    /// by 0.0001, keeping yyyyMMddHH) is earlier than the current hour, or always when bForce is
    /// set. A forced run does not advance the hour key. Returns whether any mail was sent.
    /// </summary>
    public bool SendDungeonTimeReward(bool bForce = false)
    {
        CUserInfo _pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        DateTime dt = GetServerTime();
        long lTime = long.Parse(dt.ToString("yyyyMMddHHmmss"));
        bool isReward = false;
        CCardControl _pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        for (int i = 0; i < _pUserInfo.lstDungeonTimeInfo.Count; i++)
        {
            string strDailyDoungeon = stMapInfo.e_Type.time.ToString() + (i + 1).ToString();
            cDungeonSaveInfo _pDungeonChallengeInfo = _pUserInfo.lstDungeonTimeInfo[i];
            if (bForce || (long)(_pDungeonChallengeInfo.lTodayHourKey * 0.0001) < (long)(lTime * 0.0001))
            {
                DateTime dtKey = System.DateTime.Now;
                // The mail title shows the time of the previous hourly check, or the local time if
                // none was stored.
                if (_pDungeonChallengeInfo.lTodayHourKey != 0) dtKey = System.DateTime.ParseExact(_pDungeonChallengeInfo.lTodayHourKey.ToString(), "yyyyMMddHHmmss", null);

                CItemControl _pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
                // 내 포인트에 맞게 모든 보상 지급(이전 데이터
                List<stDropSet> lstDrop = _pItemControl.GetDungeonDropSet(strDailyDoungeon);
                lstDrop.Sort(CChildPvpMatchUI.SortByOrderDescReward);
                // 보스 체력 체크
                int nBossPercent = 0;
                bool isBossDied = false;
                // Takes the first monster with boss grade. It derives nBossPercent from CalPercent
                // of the card's fHP and the saved monster's fHP, subtracted from 1, scaled by 100
                // and rounded with ToHalfAdjust, and it records whether the boss died.
                if (_pDungeonChallengeInfo.lstMon.Count > 0)
                {
                    for (int j = 0; j < _pDungeonChallengeInfo.lstMon.Count; j++)
                    {
                        stCardInfo _sCard = _pCardControl.GetCardInfo(_pDungeonChallengeInfo.lstMon[j].iIndex);
                        if (_sCard.eGrade == stCardInfo.e_Grade.boss)
                        {
                            nBossPercent = (int)(CDefine.ToHalfAdjust((1 - CDefine.CalPercent(_sCard.fHP, _pDungeonChallengeInfo.lstMon[j].fHP)) * 100, 0));
                            isBossDied = _pDungeonChallengeInfo.lstMon[j].bDied;
                            break;
                        }
                    }
                }
                Dictionary<int, int> dicAcquisition = new Dictionary<int, int>();
                for (int i2 = 0; i2 < lstDrop.Count; i2++)
                {
                    stDropSet _sDrop = lstDrop[i2];
                    // Drop sets with condition 100 require the boss to have died. Any other
                    // condition must be at or below nBossPercent. The loop stops at the first
                    // unmet entry.
                    if ((_sDrop.iCondition != 100 && _sDrop.iCondition <= nBossPercent) || 
                        (_sDrop.iCondition == 100 && isBossDied != false))
                    {
                        if (!_pUserInfo.GetDungeonReward(strDailyDoungeon, _sDrop.iIndex))
                        {
                            _pUserInfo.SaveDungeonReward(strDailyDoungeon, _sDrop.iIndex);
                            Dictionary<int, int> _dicMission = _pItemControl.GetStageItem(_sDrop.iIndex);
                            foreach (int nKey in _dicMission.Keys)
                            {
                                if (dicAcquisition.ContainsKey(nKey)) dicAcquisition[nKey] += _dicMission[nKey];
                                else dicAcquisition.Add(nKey, _dicMission[nKey]);
                            }
                        }
                    }
                    else break;
                }

                if (dicAcquisition.Count > 0)
                {
                    isReward = true;
                    CLanguageControl _pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    foreach (int nKey in dicAcquisition.Keys)
                    {
                        stMailInfo _sMail = new stMailInfo();
                        // Each time dungeon has its own title text: id 20001074 plus the
                        // zero-based dungeon index.
                        _sMail.strTitle = _pLangControl.pUI.SbString(dtKey.Month, _pLangControl.GetText(20001233), " ", dtKey.Day, _pLangControl.GetText(20001234), " - ", _pLangControl.GetText(20001074 + i));
                        _sMail.dtEndDate = dtServerTime.AddDays(3);
                        _sMail.iItemIndex = nKey;
                        _sMail.iItemCount = dicAcquisition[nKey];
                        _sMail.bCheck = false;
                        _sMail.bReceive = false;
                        _pUserInfo.AddMail(_sMail);
                    }
                }
                // 보스 체력 0% 터치시 초기화
                if (isBossDied)
                {
                    _pUserInfo.dicDungeonReward[strDailyDoungeon].Clear();
                    _pDungeonChallengeInfo.lstMon.Clear();
                }

                if (!bForce) _pDungeonChallengeInfo.lTodayHourKey = lTime;
            }
        }
        return isReward;
    }

    /// <summary>
    /// Returns the last six hex digits of a new GUID as an int, so the value lies between 0 and
    /// 0xFFFFFF.
    /// </summary>
    public int guidToInt() {
        string ret = System.Guid.NewGuid().ToString("N");
        return int.Parse(ret.Substring(ret.Length - 6, 6), System.Globalization.NumberStyles.HexNumber);
    }
    #endregion

    /// <summary>
    /// Holds everything needed to resend one failed request. The retry popup stores it and
    /// EH_btn_SendFail reads it back.
    /// </summary>
    private class cSendFailInfo
    {
        public string url;
        public byte[] data;
        public Action<string> callback;
        public bool bDecode;
        public int iProcessNum;

        public cSendFailInfo(string _url, byte[] _data, Action<string> _callback, bool _bDecode, int _iProcessNum)
        {
            url = _url;
            // Array.Resize on the still-null field creates a new array of the source length, so
            // the copy holds its own bytes. Null data stays null, which makes the resend a GET
            // again.
            if (_data != null)
            {
                Array.Resize(ref data, _data.Length);
                Buffer.BlockCopy(_data, 0, data, 0, _data.Length);
            }
            callback = _callback;
            bDecode = _bDecode;
            iProcessNum = _iProcessNum;
        }
    }
}
