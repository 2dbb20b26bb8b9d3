/*
 * Loads an encrypted XML table of dialogue comments into a lookup by index and into per-type
 * lists, and then drives speech-bubble UI from that table. One main comment runs at a time through
 * m_pMessageProcessComment and is gated by m_iSelectComment. Per-unit or per-prefab bubbles live
 * in m_lstMessageProcessComment; they are reused when the unit index or prefab name matches, and
 * they are hidden once fEndTime passes. Update advances the text, makes unit bubbles follow their
 * unit on screen, and then polls the timed boss map ("hell gate") once a second through
 * CalcHellGateTime. Init must run before LoadFromFile, because loading appends to the per-type
 * lists that Init creates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System;
using UnityEngine;

/// <summary>
/// Control that owns the comment table and every speech-bubble text processor, plus the hourly
/// event-dungeon open/close check.
/// </summary>
public class CEventControl : CControl
{
    /// <summary>
    /// Because this starts true, a closed result on the very first check counts as an
    /// open-to-closed change and sends the dungeon reset request.
    /// </summary>
    bool m_bPrevHellGateOpen = true; // Hell Gate는 플레이스위치에 따라 한번만 호출됨. 그래서 값을 바꿔줌.
    /// <summary>
    /// Time.time value after which the next hell gate check may run; starting at zero makes the
    /// first eligible Update run it.
    /// </summary>
    float m_fUpdateHellGateTime;

    /// <summary>
    /// Processor for the single main comment started by SetSelectComment; it is cleared and reused,
    /// never replaced, until OnDestroy.
    /// </summary>
    CMessageProcess m_pMessageProcessComment = new CMessageProcess();
    /// <summary>
    /// Bubble processors created by AddSelectComment and AddSkillCommend; expired entries stay in
    /// the list hidden so later calls can find and reuse them.
    /// </summary>
    List<CMessageProcess> m_lstMessageProcessComment = new List<CMessageProcess>();
    /// <summary>
    /// Index of the main comment being typed, or -1 when none is running; both SetSelectComment and
    /// AddSelectComment refuse new work while it is set.
    /// </summary>
    int m_iSelectComment = -1;
    /// <summary>
    /// Last index passed to SetSelectComment; unlike m_iSelectComment it is not reset when the
    /// comment ends.
    /// </summary>
    int m_iLatelyComment = -1;
    /// <summary>
    /// Every loaded comment keyed by its "index" attribute; Dictionary.Add makes duplicate indices
    /// throw during loading.
    /// </summary>
    Dictionary<int, stCommentInfo> m_dicCommentInfo = new Dictionary<int, stCommentInfo>();
    /// <summary>
    /// The same entries grouped by eType, so CommentTypeToIndex can pick one at random; keys exist
    /// only for the values Init creates.
    /// </summary>
    Dictionary<stCommentInfo.e_Type, List<stCommentInfo>> m_dicSortTypeCommentInfo = new Dictionary<stCommentInfo.e_Type, List<stCommentInfo>>();

#region [Method: Constructor & Destructor]

	public CEventControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {}

    /// <summary>
    /// Tears down the main processor and every list processor, then drops the index lookup; after
    /// this both fields are null and the control cannot be used again.
    /// </summary>
    public override void OnDestroy()
    {
        m_pMessageProcessComment.OnDestroy();
        m_pMessageProcessComment = null;
        DestroyMessageProcessCommentList();

        m_dicCommentInfo.Clear();
        m_dicCommentInfo = null;
    }

    /// <summary>
    /// Calls OnDestroy on each processor and empties the list, so later bubbles must create fresh
    /// processors and UI objects.
    /// </summary>
    public void DestroyMessageProcessCommentList()
    {
        CMessageProcess pMessageProcess = null;
        
        for(int i=0; i<m_lstMessageProcessComment.Count; ++i)
        {
            pMessageProcess = m_lstMessageProcessComment[i];
            if(  pMessageProcess == null )
                continue;
            
            pMessageProcess.OnDestroy();
        }

        m_lstMessageProcessComment.Clear();
    }

    /// <summary>
    /// Unlike DestroyMessageProcessCommentList, this keeps the processors in the list and only
    /// clears and hides their prefabs, so they can be reused by matching name or unit.
    /// </summary>
    public void ClearMessageProcessCommentList()
    {
        CMessageProcess pMessageProcess = null;
        
        for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
        {
            pMessageProcess = m_lstMessageProcessComment[i];
            if ( pMessageProcess == null )
                continue;

            pMessageProcess.ClearMessage();
            pUI.ActiveUI(pMessageProcess.strPrefabName, false);
        }
    }

#endregion

#region [Method: CControl 추상함수 구현.]

    /// <summary>
    /// Creates an empty list for type values 0 through 13. LoadComment indexes
    /// m_dicSortTypeCommentInfo[eType] directly, so a "type" attribute outside that range throws
    /// KeyNotFoundException.
    /// </summary>
    public override void Init()
    {
        List<stCommentInfo> lstCommentInfo = null;
        for(int i=0; i<14;++i)
        {
            lstCommentInfo = new List<stCommentInfo>();
            m_dicSortTypeCommentInfo.Add((stCommentInfo.e_Type)i, lstCommentInfo);
        }
    }

    /// <summary>
    /// Coroutine that loads the table once; a second call ends at once if loading already
    /// completed. The result is marked complete even if no document was parsed.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        if( GetLoadFromFileComplete() == true )
            yield break;
        
        TryLoadFromFile();

        // The decryption key is a fixed prefix joined with the bare file name, taken without its
        // extension.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "comment.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        // Android in RESOURCES mode and the Windows Store players read the file through WWW, which
        // resolves the streaming-assets path, including a packed jar, for them; every other
        // platform decrypts straight from disk.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) ||
            Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {   //(스트리밍에셋패스로 WWW에 패쓰정보를 넘기면 자동으로 jar파일 경로를 초기화 시켜준다..)
            using (WWW wwwUrl = new WWW (strFilePath))
            {
                // 스레드가 아님 WWW 는 코루틴으로 돌아간다. 
                yield return wwwUrl;

                // An error is only logged; decryption still runs on whatever bytes the request
                // returned.
                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                MemoryStream MStream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_PREFIX_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader Xml = XmlReader.Create(MStream);
                Xmldoc = XElement.Load(Xml);
            }
        }
        else
        {
            MemoryStream MStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "KEY_PREFIX_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader Xml = XmlReader.Create(MStream);
            Xmldoc = XElement.Load(Xml);
        }

        if( Xmldoc != null )
            LoadComment(Xmldoc);

        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's children and reads only elements named "comment"; each child element
    /// becomes one stCommentInfo built from its attributes. Empty attributes are skipped and keep
    /// their default field values, and unknown attribute names are ignored. For example, a child
    /// with index="3" type="2" is stored under key 3 and appended to the type-2 list.
    /// </summary>
    private void LoadComment(XElement Xmldoc)
    {
        IEnumerable<XElement> node = Xmldoc.Elements();
    
        foreach( XElement el in node)
        {
            switch ( el.Name.ToString())
            {
                // Game Plot Comment
                case @"comment":
                    {
                        IEnumerable<XElement> comLst = el.Elements();
                        foreach (var com in comLst)
                        {
                            stCommentInfo sInfo = new stCommentInfo();
                            var Att = com.Attributes();
                            foreach (var arib in Att)
                            {
                                // Skipping empty values keeps int.Parse and float.Parse from
                                // throwing on blank attributes; a malformed non-empty number still
                                // throws FormatException.
                                if( string.IsNullOrEmpty(arib.Value) == true )
                                    continue;

                                switch ( arib.Name.ToString() ) 
                                {
                                    case "index":       { sInfo.iIndex = int.Parse(arib.Value); } break;
                                    case "prefab":      { sInfo.strPrefab = arib.Value.ToString(); } break;
                                    case "width":       { sInfo.fWidth = float.Parse(arib.Value); } break;
                                    case "height":      { sInfo.fHeight = float.Parse(arib.Value); } break;
                                    case "line":        { sInfo.btLine = byte.Parse(arib.Value); } break;
                                    case "time":        { sInfo.fTime = float.Parse(arib.Value); } break;
                                    // Parsed as a byte and then cast, so the value must also be
                                    // one of the keys Init created, or the list lookup below
                                    // throws.
                                    case "type":        { sInfo.eType = (stCommentInfo.e_Type)byte.Parse(arib.Value); } break;
                                    case "comment":     { sInfo.strComment = arib.Value.ToString(); } break;
                                    case "code_comment":{ sInfo.iCodeComment = int.Parse(arib.Value); } break;

                                    case "comment2":        { sInfo.strComment2 = arib.Value.ToString(); } break;
                                    case "code_comment2":   { sInfo.iCodeComment2 = int.Parse(arib.Value); } break;

                                    case "comment3":        { sInfo.strComment3 = arib.Value.ToString(); } break;
                                    case "code_comment3":   { sInfo.iCodeComment3 = int.Parse(arib.Value); } break;
                                }                        
                            }
                            // Added to the index lookup before the type list, so a duplicate index
                            // throws here and is never added to its type list.
                            m_dicCommentInfo.Add (sInfo.iIndex, sInfo);
                            
                            // eType에 모아둔다.
							m_dicSortTypeCommentInfo[sInfo.eType].Add(sInfo);
                        }
                    }
                    break;
            }
        }        

        // 데이터 초기화
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }
#endregion

#region // Quest & Communication

    /// <summary>
    /// On a touch frame only the main comment advances, and the method returns before the hell gate
    /// check unless a comment is running and UpdateMessage returns true. On other frames the main
    /// comment and every bubble advance on their own period ticks, and the hell gate check runs
    /// each time.
    /// </summary>
    public override void Update()
    {
        if( CSingleton<CInput>.Instance.eventTouch == true )
        {
            if( m_iSelectComment == -1 )
                return;

            if( m_pMessageProcessComment.UpdateMessage() == false )
                return;
        }
        else
        {
            // The period check comes first, so UpdateMessage is only called on a tick; once it
            // returns false the main comment is released and new comments may start.
            if( m_pMessageProcessComment.pPeriodUpdate.IsNowUpdateTime() == true && m_iSelectComment != -1 && m_pMessageProcessComment.UpdateMessage() == false )
                m_iSelectComment = -1;

            CMessageProcess pMessageProcess = null;

            for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if( pMessageProcess == null )
                    continue;

                // Each bubble has its own period, so bubbles on the same frame can type at
                // different speeds.
                if( pMessageProcess.pPeriodUpdate.IsNowUpdateTime() == false )
                    continue;

                pMessageProcess.UpdateMessage();

                // A bubble with nothing typed yet is neither repositioned nor expired on this
                // tick.
                if( pMessageProcess.iTextCount == 0 )
                    continue;

                // Unit Skill Comment
                if( pMessageProcess.pUnit != null && pMessageProcess.pUnit.pMove != null && pMessageProcess.pUnit.sCardInfo.iIndex == 0 )
                {
                    // CDefine.v3Temp is a shared scratch vector; if there is no game play or
                    // camera manager, the value left from the last call is used.
                    CGamePlay pGamePlay = CSingletonMono<CGamePlay>.Instance;
                    if( pGamePlay != null )
                    {
                        CCameraManager pCameraManager = pGamePlay.Manager(CManager.EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                        if (pCameraManager != null)
                            pCameraManager.Convert3Dto2D(pMessageProcess.pUnit.pMove.vPosition, ref CDefine.v3Temp);

                        // Places the bubble 65 units right of and 35 units below the unit's
                        // projected screen point.
                        CDefine.v3Temp.x += 65f;
                        CDefine.v3Temp.y -= 35f;
                    }

                    // A zero position means the bubble was never placed, so it snaps to the target
                    // instead of sliding in from the origin.
                    if( pMessageProcess.v3UIPosition == Vector3.zero )
                        pMessageProcess.v3UIPosition = CDefine.v3Temp;

                    // Eases toward the target with t = deltaTime * 5; at 60 fps t is about 0.083,
                    // so about 8% of the gap closes each frame.
                    pMessageProcess.v3UIPosition = Vector3.Slerp(pMessageProcess.v3UIPosition, CDefine.v3Temp, Time.deltaTime * 5f);
                    pUI.SetLocalPosition(pMessageProcess.strPrefabName, pMessageProcess.v3UIPosition);
                }

                // An expired bubble is cleared and hidden but stays in the list for reuse.
                if( pMessageProcess.fEndTime < Time.time )
                {
                    pMessageProcess.ClearMessage();
                    pUI.ActiveUI(pMessageProcess.strPrefabName, false);
                }
            }
        }
        
        UpdateHellGateTime();
    }

    /// <summary>
    /// Skipped in the patch, title, character-start and loading scenes. Elsewhere it runs at most
    /// once per second and compares the new open state with the previous one.
    /// </summary>
    void UpdateHellGateTime()
    {
        if ( pUI.strThisScene == CDefine.strScenePatch || 
             pUI.strThisScene == CDefine.strSceneTitle || 
             pUI.strThisScene == CDefine.strSceneCharacterStart ||
             pUI.strThisScene == CDefine.strSceneLoading )
             return;
             
        if ( m_fUpdateHellGateTime < Time.time )
        {
            m_fUpdateHellGateTime = Time.time + 1;
            
            bool bTrue = CalcHellGateTime(false, true);
            // Closed to open: shows a two-second centred system message announcing the event
            // dungeon.
            if (m_bPrevHellGateOpen == false && bTrue == true)
            {
				CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
				CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            	pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLanguageControl.GetText(20001327 /* 이벤트 던전이 열렸습니다! 통로로 X.X 던전을 선택해서 입장해보세요! */));
            }
            else if (m_bPrevHellGateOpen == true && bTrue == false)
            {
                // 딴파 던전이라 간주하고 RESET 패킷 날림.
                bool bSuccessRetry = CSingletonMono<CWebManager>.newInstance.SendDungeonTimeReward(true);
                if (bSuccessRetry == true)
                {
                    CSingleton<CFileControl>.Instance.SaveFile();
                    CSingleton<CGlobalUI>.Instance.SetMainUI(pUI);

                    if (CSingletonMono<CChildTimeDungeonUI>.Instance != null)
                    {
                        CSingletonMono<CChildTimeDungeonUI>.Instance.Start();
                    }

                    if (CSingletonMono<CChildChallengeReadyUI>.Instance != null)
                    {
                        CSingletonMono<CChildChallengeReadyUI>.Instance.StartCoroutine(CSingletonMono<CChildChallengeReadyUI>.Instance.InitScrollReward(0, false));
                    }

                    if (CSingletonMono<CChildMailUI>.Instance != null)
                        CSingletonMono<CChildMailUI>.Instance.Start();
                }
            }
            
            // Stored on every check, so each transition is handled once.
            m_bPrevHellGateOpen = bTrue;
        }
    }

    /// <summary>
    /// Decides whether the timed boss map is open right now. With bCalcOnly true no UI is touched
    /// and only the result is returned; otherwise the select button is shown or hidden and the
    /// countdown label is written.
    /// </summary>
    public bool CalcHellGateTime(bool bForce = false, bool bCalcOnly = false)
    {
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT ) as CMapControl;

        // The first map in the boss/time category is the reference for rank, try count and type,
        // so the list must contain at least one entry.
        List<stMapInfo> listHellGate = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.boss, stMapInfo.e_Type.time);
        
        stMapInfo sHellGateDefualt = listHellGate[0];
        
        // Rank 체크.
        if (sHellGateDefualt.sLimitRank > CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank)
        {
            if (!bCalcOnly)
                pUI.ActiveUI("Btt_select_hellgate", false);
            
            return false;
        }
        
        bool bRetry = false;
        
        CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
        int iDayCountMore = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)sHellGateDefualt.eType));
        // For maps other than hard, if the daily allowance (base try count plus the event bonus)
        // is non-zero and today's tries have reached it, the map stays closed. Otherwise the
        // result depends on the clock.
        if ( sHellGateDefualt.eType != stMapInfo.e_Type.hard && 
             iDayCountMore + sHellGateDefualt.btTryCount != 0 && 
             iDayCountMore + sHellGateDefualt.btTryCount <= pMapControl.GetDayTypeTryCount(sHellGateDefualt.eType) )
        {
            bRetry = false;
        }
        else
        {
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();

            // The server time as a yyyyMMddHHmmss number; multiplying by 0.01 and truncating drops
            // the seconds, so % 100 leaves the minute. For example, a time ending 14:12:45 gives
            // minute 12, which is under 30, so the map is open for the first half of every hour.
            long lTime = long.Parse(dtNow.ToString("yyyyMMddHHmmss"));
            lTime = (long)(lTime * 0.01);
            
            if ( (lTime % 100) < 30 )
            {
                bRetry = true;
                
                lTime = long.Parse(dtNow.ToString("yyyyMMddHHmmss"));
               
                // Multiplying by 0.0001, truncating and multiplying by 10000 zeroes the minutes
                // and seconds, giving the start of the current hour.
                lTime = (long)(lTime * 0.0001);
                lTime = (long)(lTime * 10000);
                
                DateTime dtstart = DateTime.ParseExact(lTime.ToString(), "yyyyMMddHHmmss", null );
                TimeSpan tsDifference = dtNow - dtstart;
                
                // Time left is 1800 seconds minus the seconds since the hour began. At 14:12:45,
                // 765 seconds have passed, leaving 1035, which shows as "[17:15]"; a single-digit
                // second such as 5 is padded to "05".
                string strMin = CDefine.FloorPoint((float)( (1800.0 - tsDifference.TotalSeconds) / 60.0 ), 0).ToString();
                string strSec = CDefine.FloorPoint((float)( (1800.0 - tsDifference.TotalSeconds) % 60.0 ), 0).ToString();
                if ( strSec.Length == 1 )
                    strSec = @"0" + strSec;
                    
                if (!bCalcOnly)
                    pUI.EditUILabelText("Label_time_hellgate", pUI.SbString("[", strMin, ":", strSec, "]"));
            }
        }
        
        // Unlock
        if (bRetry == true)
        {
            // Active
            if (!bCalcOnly && pUI.GetActiveUI("Btt_select_hellgate") == false)
                pUI.ActiveUI("Btt_select_hellgate", true);
        }
        else
        {   // Not Unlock
            if ( !bCalcOnly && pUI.GetActiveUI("Btt_select_hellgate") == true)
                pUI.ActiveUI("Btt_select_hellgate", false);
        }
        
        return bRetry;
    }

    #region [MessageProcessComment List Conteol]

    /// <summary>
    /// Affects only the main comment, not the bubble list; with bDestroy it also removes the
    /// "comment_set(Clone)" dynamic UI by that name.
    /// </summary>
    public void ClearMessageComment(bool bDestroy=false)
    {
        if( bDestroy == true )
            pUI.RemoveDynamicUI(@"comment_set(Clone)");

        m_pMessageProcessComment.ClearMessage(bDestroy);
        m_iSelectComment = -1;
    }

    /// <summary>
    /// Starts the main typed comment for a table index and returns false if one is already running
    /// or the index is unknown. Any previous clone of the same prefab is removed first, so only one
    /// instance exists.
    /// </summary>
    public bool SetSelectComment(int iIndex, int iAddString=0)
    {
        if( m_iSelectComment != -1 )
            return false;
        
        if( m_dicCommentInfo.ContainsKey(iIndex) == false )
            return false;

        stCommentInfo sInfo = m_dicCommentInfo[iIndex];

        pUI.RemoveDynamicUI(Path.GetFileName(sInfo.strPrefab) + @"(Clone)");

        GameObject goTextComment = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load(sInfo.strPrefab));
        pUI.AddDynamicUI(goTextComment.transform, @"Anchor", string.Empty);

        // 대기큐에 담아두고 업데이트로 돌린다.
        pUI.StopCoroutine("DeleteRemoveDynamicUIToString");
        pUI.StartCoroutine("DeleteRemoveDynamicUIToString", sInfo.fTime.ToString() + "~" + goTextComment.transform.name);

        CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        string strText = pLanguageControl.GetText(sInfo.iCodeComment);
        // A non-zero iAddString appends a second localized string to the comment text.
        if (iAddString != 0)
        {
            string strString = pLanguageControl.GetText(iAddString);
            strText = pUI.SbString(strText, strString);
        }
        
        m_iSelectComment = iIndex;
        m_iLatelyComment = iIndex;
        m_pMessageProcessComment.SetFontInterval(sInfo.fWidth, sInfo.fHeight, sInfo.btLine);

        m_pMessageProcessComment.pUILabel = (UILabel)goTextComment.GetComponentInChildren(typeof(UILabel));
        m_pMessageProcessComment.pUILabel.text = string.Empty;
        m_pMessageProcessComment.textParent = m_pMessageProcessComment.pUILabel.transform.parent;

        // In-game and skill bubbles scale their label to 14. A skill bubble drops the first two
        // characters of the text, sets it on the label only to measure its width, then sizes the
        // sprite and empties the label again so the typing starts blank.
        if( sInfo.eType == stCommentInfo.e_Type.ingame || sInfo.eType == stCommentInfo.e_Type.skill )
        {   // 인게임 말풍선.
            m_pMessageProcessComment.pUILabel.transform.localScale = new Vector3(14, 14);

            if( sInfo.eType == stCommentInfo.e_Type.skill )
            {
                m_pMessageProcessComment.pUILabel.text = strText.Substring(2, strText.Length-2);
                UISprite sprite = (UISprite)goTextComment.GetComponentInChildren(typeof(UISprite));
                // Width is the label width plus 41 padding. A 200-wide label gives a 241-wide,
                // 110-high sprite, placed at x = 150 - 120.5 = 29.5.
                float fWidth = m_pMessageProcessComment.pUILabel.width + 41;

                sprite.SetDimensions((int)fWidth, 110);
                pUI.SetLocalPosition(Path.GetFileName(sInfo.strPrefab) + @"(Clone)", new Vector3(150f - fWidth/2.0f, -35f));
                // Shifts the talk box down by 3 each time a skill comment is set.
                pUI.SetLocalPosition("Bg_main_talk_box", pUI.GetLocalPosition("Bg_main_talk_box") + new Vector3(0, (-5+2), 0));
                m_pMessageProcessComment.pUILabel.text = string.Empty;
            }
            else
                pUI.SetLocalPosition(Path.GetFileName(sInfo.strPrefab) + @"(Clone)", new Vector3(0, -15f));
        }

        // Resets the typing state (full text, zero characters shown, first line) so the next
        // update types from the start.
        m_pMessageProcessComment.strText = strText;
        m_pMessageProcessComment.iTextCount = 0;
        m_pMessageProcessComment.ResetMessageText(true);
        m_pMessageProcessComment.pMessageText = m_pMessageProcessComment.GetEmptyMessageText();
        m_pMessageProcessComment.btProgresLine = 1;
        m_pMessageProcessComment.btSystemProgresLine = 0;
        
        m_pMessageProcessComment.SetBackSpriteAutoScaleHeight(true);
        
        return true;
    }

    // Attack skill
    public void AddSkillCommend(stSkillInfo sSkillInfo, CUnit pUnit, string strColor)
    {
        stCommentInfo sInfo = new stCommentInfo();
        sInfo.iIndex = sSkillInfo.iIndex;
        sInfo.strPrefab = @"Prefabs/UI/comment_skill_set";
        sInfo.fWidth = 260;
        sInfo.fHeight = 23;
        sInfo.btLine = 4;
        sInfo.fTime = 4.0f;
        sInfo.eType = stCommentInfo.e_Type.skill;
        sInfo.iCodeComment = sSkillInfo.iNameCode;

        string strDynamicUIFormation = pUnit.iIndex.ToString();

        string strPrefabName = Path.GetFileName(sInfo.strPrefab) + @"(Clone)" + strDynamicUIFormation;

        // 해당 Unit이랑 매칭 시킴.
        bool bCheck = false;
        CMessageProcess pMessageProcess = null;
        
        // Reuses the processor already bound to this unit and clears it, so a unit shows only one
        // skill bubble at a time.
        if( pUnit != null )
        {
            strDynamicUIFormation = pUnit.iIndex.ToString();
            
            // Check
            for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if( pMessageProcess == null )
                    continue;
                    
                if( pMessageProcess.pUnit != null && pMessageProcess.pUnit.iIndex == pUnit.iIndex )
                {
                    bCheck = true;
                    pMessageProcess.ClearMessage();
                    break;
                }
            }
        }
        
        GameObject goTextComment = null;
        
        // Without a match a new processor and prefab instance are created and bound to the unit;
        // with a match the hidden existing instance is simply shown again.
        if( bCheck == false )
        {
            pMessageProcess = new CMessageProcess();
            m_lstMessageProcessComment.Add(pMessageProcess);

            goTextComment = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load(sInfo.strPrefab));
            pUI.AddDynamicUI(goTextComment.transform, @"Anchor", strDynamicUIFormation.ToString());
            
            pMessageProcess.pUnit = pUnit;
            pMessageProcess.strPrefabName = goTextComment.transform.name;
            pMessageProcess.pUILabel = (UILabel)goTextComment.GetComponentInChildren(typeof(UILabel));
            pMessageProcess.textParent = pMessageProcess.pUILabel.transform.parent;

            pUI.SetLocalPosition(@"Bg_main_talk_box" + strDynamicUIFormation, pUI.GetLocalPosition(@"Bg_main_talk_box" + strDynamicUIFormation) + new Vector3(0, (-5 + 2), 0));
        }
        else
        {
            pUI.ActiveUI(strPrefabName, true);
        }
        
        pMessageProcess.fEndTime = Time.time+sInfo.fTime;
        pMessageProcess.pUILabel.text = string.Empty;        
        pMessageProcess.SetFontInterval(sInfo.fWidth, sInfo.fHeight, sInfo.btLine);
        
        CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        
        string strText = pUI.SbString( strColor, pLanguageControl.GetText(sInfo.iCodeComment));
        
        // A negative x scale mirrors the label horizontally, unlike the positive scale used for
        // table comments.
        pMessageProcess.pUILabel.transform.localScale = new Vector3(-14, 14);
        // Drops the first two characters of the colour-prefixed string while the label width is
        // measured.
        pMessageProcess.pUILabel.text = strText.Substring(2, strText.Length-2);

        // A reused processor supplies its own sprite; only a newly created one falls back to
        // searching the new instance.
        UISprite sprite = pMessageProcess.uiSprite;
        if( sprite == null )
            sprite = (UISprite)goTextComment.GetComponentInChildren(typeof(UISprite));
        
        float fWidth = pMessageProcess.pUILabel.width + 41;

        sprite.SetDimensions((int)fWidth, 110);
        pUI.SetLocalPosition(strPrefabName, new Vector3(150f - fWidth/2.0f, -35f));
        
        pMessageProcess.pUILabel.text = string.Empty;

        // Unit Skill Comment
        if( pMessageProcess.pUnit != null && pMessageProcess.pUnit.sCardInfo.iIndex == 0 )
        {
            CGamePlay pGamePlay = CSingletonMono<CGamePlay>.Instance;
            if( pGamePlay != null )
            {
                CCameraManager pCameraManager = pGamePlay.Manager(CManager.EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                if (pCameraManager != null)
                    pCameraManager.Convert3Dto2D(pMessageProcess.pUnit.pMove.vPosition, ref CDefine.v3Temp);

                CDefine.v3Temp.x += 65;
                CDefine.v3Temp.y -= 35f;
            }
            
            pMessageProcess.v3UIPosition = CDefine.v3Temp;
            pUI.SetLocalPosition(pMessageProcess.strPrefabName, pMessageProcess.v3UIPosition);
        }
        
        pMessageProcess.strText = strText;
        pMessageProcess.iTextCount = 0;
        pMessageProcess.ResetMessageText();
        pMessageProcess.pMessageText = pMessageProcess.GetEmptyMessageText();
        pMessageProcess.btProgresLine = 1;
        pMessageProcess.btSystemProgresLine = 0;
        
        pMessageProcess.SetBackSpriteAutoScaleHeight(true);
        // After the height auto-scales, the measured width is applied again with the sprite's
        // current height, so the height change does not alter the width.
        sprite.SetDimensions((int)fWidth, sprite.height);
    }

    /// <summary>
    /// Shows a table comment as a bubble, optionally bound to a unit. Returns false while the main
    /// comment runs or for an unknown index. A processor is matched by unit index when a unit is
    /// given, otherwise by prefab name ending in "0", and the matching one is cleared and reused.
    /// </summary>
    public bool AddSelectComment(int iIndex, int iAddString=0, CUnit pUnit = null, int iCommentSlot=0, Vector3 v3Pos=default(Vector3))
    {
        if( m_iSelectComment != -1 )
            return false;
        
        if( m_dicCommentInfo.ContainsKey(iIndex) == false )
            return false;

        stCommentInfo sInfo = m_dicCommentInfo[iIndex];
        
        string strDynamicUIFormation = "0";

        // For unit bubbles this name ends in the unit index, the same slot the unit's element
        // uses.
        string strPrefabName = Path.GetFileName(sInfo.strPrefab) + @"(Clone)" + (pUnit != null ? pUnit.iIndex.ToString() : strDynamicUIFormation);
        
        // 해당 Unit이랑 매칭 시킴.
        bool bCheck = false;
        CMessageProcess pMessageProcess = null;
        
        if( pUnit != null )
        {
            strDynamicUIFormation = pUnit.iIndex.ToString();

            // Check
            for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if( pMessageProcess == null )
                    continue;
                    
                if( pMessageProcess.pUnit != null && pMessageProcess.pUnit.iIndex == pUnit.iIndex )
                {
                    bCheck = true;
                    pMessageProcess.ClearMessage();
                    break;
                }
            }
        }
        else
        {
            // Check
            for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if( pMessageProcess == null )
                    continue;
                    
                if( pMessageProcess.strPrefabName == strPrefabName )
                {
                    bCheck = true;
                    pMessageProcess.ClearMessage();
                    break;
                }
            }
        }
        
        GameObject goTextComment = null;
        
        if( bCheck == false )
        {
            pMessageProcess = new CMessageProcess();
            m_lstMessageProcessComment.Add(pMessageProcess);

            goTextComment = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load(sInfo.strPrefab));
            pUI.AddDynamicUI(goTextComment.transform, @"Anchor", strDynamicUIFormation.ToString());
            
            pMessageProcess.pUnit = pUnit;
            pMessageProcess.strPrefabName = goTextComment.transform.name;
            pMessageProcess.pUILabel = (UILabel)goTextComment.GetComponentInChildren(typeof(UILabel));
            pMessageProcess.textParent = pMessageProcess.pUILabel.transform.parent;
            
            pUI.SetLocalPosition(@"Bg_main_talk_box" + strDynamicUIFormation, pUI.GetLocalPosition(@"Bg_main_talk_box" + strDynamicUIFormation) + new Vector3(0, (-5 + 2), 0));
        }
        else
        {
            pUI.ActiveUI(strPrefabName, true);
        }
        
        pMessageProcess.fEndTime = Time.time+sInfo.fTime;
        pMessageProcess.pUILabel.text = string.Empty;
        pMessageProcess.SetFontInterval(sInfo.fWidth, sInfo.fHeight, sInfo.btLine);
        // A non-zero v3Pos sets the position first, but in-game, skill and unit-following
        // placement below override it.
        if( v3Pos != Vector3.zero )
        {
            pUI.SetLocalPosition(strPrefabName, v3Pos);
        }
        
        CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        string strText = pLanguageControl.GetText(sInfo.iCodeComment);
        // iCommentSlot 1 or 2 selects the second or third localized text; any other value keeps
        // the first.
        if( iCommentSlot != 0 )
        {
            if( iCommentSlot == 1 ) 
                strText = pLanguageControl.GetText(sInfo.iCodeComment2);
            if( iCommentSlot == 2 ) 
                strText = pLanguageControl.GetText(sInfo.iCodeComment3);
        }
        
        if (iAddString != 0)
        {
            string strString = pLanguageControl.GetText(iAddString);
            strText = pUI.SbString(strText, strString);
        }
        
        if( sInfo.eType == stCommentInfo.e_Type.ingame || sInfo.eType == stCommentInfo.e_Type.skill )
        {
            pMessageProcess.pUILabel.transform.localScale = new Vector3(14, 14);
            
            if( sInfo.eType == stCommentInfo.e_Type.skill )
            {
                pMessageProcess.pUILabel.text = strText.Substring(2, strText.Length-2);

                UISprite sprite = pMessageProcess.uiSprite;
                if( sprite == null )
                    sprite = (UISprite)goTextComment.GetComponentInChildren(typeof(UISprite));
                
                float fWidth = pMessageProcess.pUILabel.width + 41;

                sprite.SetDimensions((int)fWidth, 110);
                pUI.SetLocalPosition(strPrefabName, new Vector3(150f - fWidth/2.0f, -35f));
                
                pMessageProcess.pUILabel.text = string.Empty;
            }
            else
                pUI.SetLocalPosition(strPrefabName, new Vector3(0, -15f));
        }
        
        // Unit Skill Comment
        if( pMessageProcess.pUnit != null && pMessageProcess.pUnit.sCardInfo.iIndex == 0 )
        {
            CGamePlay pGamePlay = CSingletonMono<CGamePlay>.Instance;
            if( pGamePlay != null )
            {
                CCameraManager pCameraManager = pGamePlay.Manager(CManager.EManagerID.MI_CAMERA_MANAGER) as CCameraManager;
                if (pCameraManager != null)
                    pCameraManager.Convert3Dto2D(pMessageProcess.pUnit.pMove.vPosition, ref CDefine.v3Temp);

                CDefine.v3Temp.x += 65f;
                CDefine.v3Temp.y -= 35f;
            }
            
            pMessageProcess.v3UIPosition = CDefine.v3Temp;
            pUI.SetLocalPosition(pMessageProcess.strPrefabName, pMessageProcess.v3UIPosition);
        }

        // Monster Name 
        if( sInfo.eType == stCommentInfo.e_Type.boss )
        {
            string strMonsterName = pLanguageControl.GetText(pUnit.sCardInfo.iCodeName);

			pUI.EditUILabelText(@"txt_manager_boss" + strDynamicUIFormation, strMonsterName);

			// 지속시간동안 말풍선의 사이즈는 바뀌어서는 안된다.
			pMessageProcess.pUILabel.text = strMonsterName;
			UISprite bossTextSprite = pUI.GetUI(@"Bg_main_talk_boss" + strDynamicUIFormation) as UISprite;
			float fWidth = pMessageProcess.pUILabel.width + 41;
			bossTextSprite.SetDimensions((int)fWidth, bossTextSprite.height);
			pMessageProcess.pUILabel.text = string.Empty;
        }
        
        // Resets the typing state so Update types the chosen text from its first character.
        pMessageProcess.strText = strText;
        pMessageProcess.iTextCount = 0;
        pMessageProcess.ResetMessageText();
        pMessageProcess.pMessageText = pMessageProcess.GetEmptyMessageText();
        pMessageProcess.btProgresLine = 1;
        pMessageProcess.btSystemProgresLine = 0;
        
        pMessageProcess.SetBackSpriteAutoScaleHeight(true);
        
        return true;
	}

	#endregion

	#endregion




#region [For UI] 외부에서 접근하기 쉽도록.

    /// <summary>
    /// Returns the index of a random entry of the given type. Random.Range with int arguments
    /// excludes the upper bound, so an empty list gives Range(0, 0) = 0, the Count check fails, and
    /// -1 is returned.
    /// </summary>
    public int CommentTypeToIndex(stCommentInfo.e_Type eType)
    {
        int iRand = UnityEngine.Random.Range(0, m_dicSortTypeCommentInfo[eType].Count);

        if( m_dicSortTypeCommentInfo.ContainsKey(eType) == true && m_dicSortTypeCommentInfo[eType].Count > iRand )
            return m_dicSortTypeCommentInfo[eType][iRand].iIndex;

        return -1;
    }
    
    /// <summary>
    /// An unknown index returns a freshly constructed stCommentInfo rather than throwing.
    /// </summary>
    public stCommentInfo GetCommentInfo(int iIndex)
    {
        if( m_dicCommentInfo.ContainsKey(iIndex) == true )
            return m_dicCommentInfo[iIndex];
        
        return new stCommentInfo();
    }
    
    /// <summary>
    /// While no main comment runs, this returns a freshly constructed stCommentInfo.
    /// </summary>
    public stCommentInfo GetNowComment()
    {
        if( IsProgresComment() == true )
            return GetCommentInfo(m_iSelectComment);
        
        return new stCommentInfo();
    }
    
    /// <summary>
    /// True while the main comment started by SetSelectComment has not yet been released in Update
    /// or ClearMessageComment.
    /// </summary>
    public bool IsProgresComment()
    {
        return ((m_iSelectComment == -1) ? false : true);
    }

    /// <summary>
    /// Exposes the live dictionary; replacing it does not rebuild the per-type lists used by
    /// CommentTypeToIndex.
    /// </summary>
    public Dictionary<int, stCommentInfo> dicCommentInfo
    {
        get { return m_dicCommentInfo; }
        set { m_dicCommentInfo = value; }
    }

    /// <summary>
    /// Last main comment index; callers may overwrite it, and SetSelectComment overwrites it again.
    /// </summary>
    public int iLatelyComment
    {
        get { return m_iLatelyComment; }
        set { m_iLatelyComment = value; }
    }
	#endregion
}
