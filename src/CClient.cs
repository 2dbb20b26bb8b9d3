/*
 * Owns every game control in one dictionary keyed by control ID and drives them from the game
 * loop. Init wires each control to the shared dictionary and to the scene's CUI. Update then
 * starts control file loads one at a time on that UI's coroutines and updates controls whose time
 * is due. When default settings, all controls and the other tables report loaded, Update loads
 * save data once, sets the main UI once save data exists, and updates the network client once the
 * SendBird SDK is initialized. It also fronts user creation and the Android achievement,
 * leaderboard and event reporting.
 */
using System.Collections.Generic;
using UnityEngine;
using Table;
using GameTable;

public class CClient
{   
    private bool m_bInitialize;
    /// <summary>
    /// Raised through AddTryControlLoad and AddControlLoadComplete. Update starts a new load only
    /// while the two are equal, and IsControlLoadComplete compares the second with the number of
    /// controls.
    /// </summary>
    private int m_iTryControlLoadCount;
    private int m_iControlLoadCount;
    private bool m_bFileLoadComplete;
    /// <summary>
    /// Set once the main UI has been handed to CGlobalUI; Init clears it so that the next Update
    /// sets it again.
    /// </summary>
    private bool m_bLoadUI;
    private Dictionary<CControl.EControlID, CControl> m_dicControl;
    private CUser m_pUser;
    private CGameMode m_pGameMode;

    public CClient()
    {
        // Every ID from CI_START_INIT up to CI_MAX must be added here. OnDestroy indexes each one
        // directly, and IsControlLoadComplete waits for as many finished loads as there are
        // entries.
        m_dicControl = new Dictionary<CControl.EControlID, CControl>();

        m_dicControl.Add(CControl.EControlID.CI_START_INIT, new CMapControl(CControl.EControlID.CI_START_INIT, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_UNIT_CONTROL, new CUnitControl(CControl.EControlID.CI_UNIT_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_SHOP_CONTROL, new CShopControl(CControl.EControlID.CI_SHOP_CONTROL, float.MaxValue));

        m_dicControl.Add(CControl.EControlID.CI_VISUAL_CONTROL, new CVisualControl(CControl.EControlID.CI_VISUAL_CONTROL, 0));
        m_dicControl.Add(CControl.EControlID.CI_SOUND_CONTROL, new CSoundControl(CControl.EControlID.CI_SOUND_CONTROL, 0));

        m_dicControl.Add(CControl.EControlID.CI_LANG_CONTROL, new CLanguageControl(CControl.EControlID.CI_LANG_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_EVENT_CONTROL, new CEventControl(CControl.EControlID.CI_EVENT_CONTROL, 0));
        m_dicControl.Add(CControl.EControlID.CI_OPTION_CONTROL, new COptionControl(CControl.EControlID.CI_OPTION_CONTROL, float.MaxValue));

        m_dicControl.Add(CControl.EControlID.CI_SKILL_CONTROL, new CSkillControl(CControl.EControlID.CI_SKILL_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_CARD_CONTROL, new CCardControl(CControl.EControlID.CI_CARD_CONTROL, float.MaxValue));
    
        m_dicControl.Add(CControl.EControlID.CI_USER_CONTROL, new CUserControl(CControl.EControlID.CI_USER_CONTROL, float.MaxValue));

        m_dicControl.Add(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL, new CSystemMessageControl(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL, 0));
        m_dicControl.Add(CControl.EControlID.CI_LOADING_CONTROL, new CLoadingControl(CControl.EControlID.CI_LOADING_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_NOTICE_CONTROL, new CNoticeControl(CControl.EControlID.CI_NOTICE_CONTROL, float.MaxValue));

        m_dicControl.Add(CControl.EControlID.CI_CHARACTER_CONTROL, new CCharacterControl(CControl.EControlID.CI_CHARACTER_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_ACHIEVE_CONTROL, new CAchieveControl(CControl.EControlID.CI_ACHIEVE_CONTROL, 0));
        m_dicControl.Add(CControl.EControlID.CI_ITEM_CONTROL, new CItemControl(CControl.EControlID.CI_ITEM_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_TUTORIAL_CONTROL, new CTutorialControl(CControl.EControlID.CI_TUTORIAL_CONTROL, 0));
        m_dicControl.Add(CControl.EControlID.CI_QUEST_CONTROL, new CQuestControl(CControl.EControlID.CI_QUEST_CONTROL, 0));
        m_dicControl.Add(CControl.EControlID.CI_GACHA_CONTROL, new CGachaControl(CControl.EControlID.CI_GACHA_CONTROL, float.MaxValue));

        m_dicControl.Add(CControl.EControlID.CI_ADVANCE_CONTROL, new CAdvanceControl(CControl.EControlID.CI_ADVANCE_CONTROL, float.MaxValue));
        m_dicControl.Add(CControl.EControlID.CI_DAILY_CONTROL, new CDailyControl(CControl.EControlID.CI_DAILY_CONTROL, float.MaxValue));
    }

    public void OnDestroy()
    {        
        // The network client is torn down before the controls.
        CSingleton<CNetClient>.Instance.OnDestroy();

        // Loops by ID rather than over the dictionary, so setting entries to null does not modify
        // a collection under enumeration.
        for (CControl.EControlID eControlID = CControl.EControlID.CI_START_INIT; eControlID < CControl.EControlID.CI_MAX; ++eControlID)
        {
            m_dicControl[eControlID].OnDestroy();
            m_dicControl[eControlID] = null;
        }

        m_dicControl.Clear();
        m_dicControl = null;

        if (m_pGameMode != null)
        {
            m_pGameMode.OnDestroy();
        }
        m_pGameMode = null;

        System.GC.Collect();
    }

    /// <summary>
    /// Only the first call does the one-time setup; every call rebinds the UI and reinitializes the
    /// net client, system messages and volume.
    /// </summary>
    public void Init()
    {
        // A CUI must exist in the scene, because the first call invokes LoadFromFileControl on it
        // and every control is given it as pUI.
        CUI pUI = (CUI)Object.FindObjectOfType(typeof(CUI));

        if (!m_bInitialize)
        {
            ResourceSwitcher.Init();
        
            foreach (var key in m_dicControl.Keys)
            {
                // Each control gets the shared dictionary before its own Init, so the dictionary
                // is already in place when Init runs.
                m_dicControl[key].dicControl = m_dicControl;
                m_dicControl[key].Init();
            }

            pUI.LoadFromFileControl();
            CreateGameMode();

            m_bInitialize = true;
            CDefine.DebugLog("InitClient()");

        }
        
        foreach (var key in m_dicControl.Keys)
        {
            m_dicControl[key].pUI = pUI;
        }
        
        // CNetClient.Init returns at once after its first run, so repeated client Inits build the
        // chat client only once.
        CSingleton<CNetClient>.Instance.Init();

        CSystemMessageControl pSystemMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        pSystemMessage.Clear();

        COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        
        pOption.InitVolume();

        m_bLoadUI = false;
    }

    /// <summary>
    /// Starts at once every control that has a UI and has not tried to load, whereas Update starts
    /// them one per frame.
    /// </summary>
    public void LoadFromFile()
    {
        foreach (var kvp in m_dicControl)
        {
            if (m_dicControl[kvp.Key].pUI != null && !m_dicControl[kvp.Key].GetTryLoadFromFile())
            {
                m_dicControl[kvp.Key].pUI.StartCoroutine(m_dicControl[kvp.Key].LoadFromFile());
            }
        }
    }

    public void Update()
    {
        // Play time accumulates unscaled time, so changes to timeScale do not affect it.
        CSingleton<CGlobalUI>.Instance.dPlayTime += Time.unscaledDeltaTime;

        // FPS 업데이트
        CSingleton<CFPS>.Instance.Update();

        // 인풋 업데이트
        CSingleton<CInput>.Instance.Update();

        foreach (var kvp in m_dicControl)
        {
            // A load is started only while the try and completion counters are equal. The return
            // after it skips the remaining controls' updates and all checks below for this frame.
            if (m_iTryControlLoadCount == m_iControlLoadCount && !m_dicControl[kvp.Key].GetTryLoadFromFile())
            {
                if (m_dicControl[kvp.Key] == null)
                {
                    continue;
                }

                if (m_dicControl[kvp.Key].pUI == null)
                {
                    continue;
                }
                
                m_dicControl[kvp.Key].pUI.StartCoroutine(m_dicControl[kvp.Key].LoadFromFile());
                return;
            }

            // Controls whose loads are not started this frame are updated when IsNowUpdateTime
            // accepts the current time.
            if (m_dicControl[kvp.Key].IsNowUpdateTime(Time.time))
            {

                m_dicControl[kvp.Key].Update();
            }
        }

        // Save data loads only after default settings, every control, the random and
        // forbidden-name tables, and the web manager are ready. The flag keeps LoadFile to a
        // single call.
        if (IsLoadDefaultSettingComplete() && IsControlLoadComplete() && CSingleton<CRandomTable>.Instance.CompleteLoad() && CSingleton<CTableForbiddenNames>.Instance.CompleteLoad() && CSingletonMono<CWebManager>.Instance.CompleteLoad())
        {
            if (m_bFileLoadComplete == false)
            {
                CSingleton<CFileControl>.Instance.LoadFile();

                m_bFileLoadComplete = true;
            }
        }

        // Uses the sound control's UI as the main UI; m_bLoadUI limits this to once per Init.
        if (CSingleton<CFileControl>.Instance.bExistSaveData && m_bFileLoadComplete && m_bLoadUI == false)
        {
            CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            CSingleton<CGlobalUI>.Instance.SetMainUI(pSoundControl.pUI);
            m_bLoadUI = true;
        }

        // Network updates, including chat reconnect attempts, wait until the SendBird SDK is
        // initialized.
        if( CSingletonMono<SendBirdManager>.newInstance.GetInitSDK())
        {
            CSingleton<CNetClient>.Instance.Update();
        }

    }

    /// <summary>
    /// Does nothing if the user control already holds a user. Otherwise it creates a local user
    /// with sequence 0 and marks the sequence as set.
    /// </summary>
    public void CreateMyUser()
    {
        CUserControl pUserControl = (CUserControl)Control(CControl.EControlID.CI_USER_CONTROL);

        if( pUserControl.dicUser.Count > 0)
        {
            return;
        }

        m_pUser = new CUser();
        m_pUser.lUserSeq = 0;
        m_pUser.bSetUserSeq = true;
        pUserControl.AddUser(m_pUser);

        // A fixed default name replaces an empty one; a null name is left as it is, since only
        // string.Empty is compared.
        if (m_pUser.pUserInfo.strName == string.Empty)
        {
            m_pUser.pUserInfo.strName = "이름 없음";
        }
    }

    /// <summary>
    /// Same guard and default name as CreateMyUser, but registers the given user instead of a new
    /// one.
    /// </summary>
    public void SetMyUser( CUser pUser )
    {
        CUserControl pUserControl = (CUserControl)Control(CControl.EControlID.CI_USER_CONTROL);

        if (pUserControl.dicUser.Count > 0)
        {
            return;
        }

        m_pUser = pUser;
        pUserControl.AddUser(m_pUser);

        if (m_pUser.pUserInfo.strName == string.Empty)
        {
            m_pUser.pUserInfo.strName = "이름 없음";
        }
    }

    public void CreateGameMode()
    {
        m_pGameMode = new CGameMode();
        m_pGameMode.Init();     
    }

    public CUser pUser
    {
        get { return m_pUser; }
        set { m_pUser = value; }
    }

    public CGameMode pGameMode
    {
        get { return m_pGameMode; }
        set { m_pGameMode = value; }
    }

    public Dictionary<CControl.EControlID, CControl> dicControl
    {
        get { return m_dicControl; }
        set { m_dicControl = value; }
    }

    /// <summary>
    /// Null when the dictionary has been destroyed or the ID has no control; callers cast the
    /// result to the concrete control type.
    /// </summary>
    public CControl Control(CControl.EControlID eControlID)
    {
        if (m_dicControl != null)
        {
            if (m_dicControl.ContainsKey(eControlID))
            {
                return m_dicControl[eControlID];
            }
        }

        return null;
    }

    public bool IsLoadDefaultSettingComplete()
    {
        bool bReturn = true;

        return ResourceSwitcher.m_bLoadDefaultSetting == bReturn;
    }

    /// <summary>
    /// Uses equality, so it holds only while the completion count exactly matches the number of
    /// controls.
    /// </summary>
    public bool IsControlLoadComplete()
    {
        return m_dicControl.Count == m_iControlLoadCount;
    }

    public void AddTryControlLoad()
    {
        m_iTryControlLoadCount++;
    }

    public void AddControlLoadComplete()
    {
        m_iControlLoadCount++;
    }

    private int requestID = 1;
    public bool IsFileLoadComplete()
    {
        return m_bFileLoadComplete;
    }

    /// <summary>
    /// Counts as authenticated only when the Android Google API client is connected.
    /// </summary>
    public bool IsSociallocalUserauthenticated()
    {
        
            return AndroidManager.Instance.IsConnectedGoogleApiClient();  
        
    }

    /// <summary>
    /// Unlocks the achievement ID through AndroidManager; nothing is sent while the client is not
    /// connected.
    /// </summary>
    public void SocialReportProgress(string achievementID, double progress)
    {
        if (IsSociallocalUserauthenticated() == false)
            return;

        AndroidManager.Instance.SetGoogleApiClientAchievements(achievementID);
     
    }

    /// <summary>
    /// Submits the score to the named leaderboard through AndroidManager, only while the client is
    /// connected.
    /// </summary>
    public void ReportScore(long score, string board)
    {
        if (IsSociallocalUserauthenticated() == false)
            return;

        AndroidManager.Instance.SetGoogleApiClientLeaderboards(board, score);
    }

    /// <summary>
    /// Sends all arguments to TapjoyManager. IgaworksManager and Partytrack get only category and
    /// name joined by an underscore, so category shop and name buy become shop_buy.
    /// </summary>
    public void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0)
    {
        CSingletonMono<TapjoyManager>.newInstance.TrackEvent(category, name, parameter1, parameter2, value);
        CSingletonMono<IgaworksManager>.newInstance.TrackEvent(category +"_"+ name);

        Partytrack.sendEvent(category + "_" + name);
    }
}
