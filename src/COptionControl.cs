/*
 * Holds the player's option settings (sound, effects, graphics quality, language, messages, game
 * speed and video ad provider) and applies them to the engine and to other controls. Fields start
 * at fixed defaults and are read or written through plain properties. The Set methods then push
 * the current values outward: SetGraphic to Unity's QualitySettings and RenderSettings, SetSound
 * and SetFX to the sound control, SetLang to the language control, and label and mute changes to
 * pUI whenever it is not null. SetEarphone and SetRingerMode take a string reply, record that it
 * arrived and reapply the mutes. The video ad methods poll four ad networks and remember the
 * chosen provider, saving the account only when that choice changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class COptionControl : CControl
{
    /// <summary>
    /// Enum fields with no initializer start at their first member, so sound, earphone, ringer
    /// mode, effects, message and alarm all begin in their ON state.
    /// </summary>
    private COptionControl.E_SOUND m_eSound;
    private COptionControl.E_SOUND m_eEarphone;
    private COptionControl.E_SOUND m_eRingerMode;
    private COptionControl.E_LANG m_eLang = COptionControl.E_LANG.LANG_KOR;
    private COptionControl.E_GRAPHIC m_eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_NORMAL;
    private COptionControl.E_CONTROL m_eControl = COptionControl.E_CONTROL.CONTROL_FREE;
    private COptionControl.E_FX m_eFx;
    private COptionControl.E_VIBRATE m_eVibrate = COptionControl.E_VIBRATE.VIBRATE_OFF;
    private COptionControl.E_MESSAGE m_eMessage;
    private COptionControl.E_ALARM m_eAlarm;
    private COptionControl.E_GCM m_eGcmReceive = COptionControl.E_GCM.GCM_OFF;
    private string m_strLanguageCode = "en";
    private float m_fBGMVolume = 0.5f;
    private float m_fFXVolume = 1f;
    private float m_fENVVolume = 0.5f;
    private float m_fBroadCastVolume = 0.5f;
    private bool m_bGameSpeed;
    private bool m_bCheckAutoSkill = true;
    /// <summary>
    /// These two flags are set by SetEarphone and SetRingerMode even when the reply is empty, and
    /// GetResponseEarphoneANDRingerMode reads them together.
    /// </summary>
    private bool m_bResponseEarphone;
    private bool m_bResponseRingerMode;
    private bool m_bAccountTerm;
    private bool m_bDefaultLanguage;
    private bool m_bRefreshHunterRank;
    private bool m_bShowAttentionPanel;
    private bool m_bCloudAutoSave;
    /// <summary>
    /// Last provider chosen by GetSelectVideoAds; it is compared with each new choice so that the
    /// account is saved only on a change.
    /// </summary>
    private COptionControl.e_SelectVideoAds m_eSelectVideoAds = COptionControl.e_SelectVideoAds.none;

    public COptionControl.E_SOUND eSound
    {
        get
        {
            return this.m_eSound;
        }
        set
        {
            this.m_eSound = value;
        }
    }

    public COptionControl.E_SOUND eEarphone
    {
        get
        {
            return this.m_eEarphone;
        }
        set
        {
            this.m_eEarphone = value;
        }
    }

    public COptionControl.E_SOUND eRingerMode
    {
        get
        {
            return this.m_eRingerMode;
        }
        set
        {
            this.m_eRingerMode = value;
        }
    }

    public COptionControl.E_FX eFx
    {
        get
        {
            return this.m_eFx;
        }
        set
        {
            this.m_eFx = value;
        }
    }

    public COptionControl.E_MESSAGE eMessage
    {
        get
        {
            return this.m_eMessage;
        }
        set
        {
            this.m_eMessage = value;
        }
    }

    public COptionControl.E_GRAPHIC eGraphic
    {
        get
        {
            return this.m_eGraphic;
        }
        set
        {
            this.m_eGraphic = value;
        }
    }

    public COptionControl.E_CONTROL eControl
    {
        get
        {
            return this.m_eControl;
        }
        set
        {
            this.m_eControl = value;
        }
    }

    public COptionControl.E_VIBRATE eVibrate
    {
        get
        {
            return this.m_eVibrate;
        }
        set
        {
            this.m_eVibrate = value;
        }
    }

    public COptionControl.E_GCM eGcmReceive
    {
        get
        {
            return this.m_eGcmReceive;
        }
        set
        {
            this.m_eGcmReceive = value;
        }
    }

    public float fBGMVolume
    {
        get
        {
            return this.m_fBGMVolume;
        }
        set
        {
            this.m_fBGMVolume = value;
        }
    }

    public float fFXVolume
    {
        get
        {
            return this.m_fFXVolume;
        }
        set
        {
            this.m_fFXVolume = value;
        }
    }

    public float fENVVolume
    {
        get
        {
            return this.m_fENVVolume;
        }
        set
        {
            this.m_fENVVolume = value;
        }
    }

    public float fBroadCastVolume
    {
        get
        {
            return this.m_fBroadCastVolume;
        }
        set
        {
            this.m_fBroadCastVolume = value;
        }
    }

    /// <summary>
    /// Backs m_eAlarm; the property name is spelled differently from the field.
    /// </summary>
    public COptionControl.E_ALARM eAlaram
    {
        get
        {
            return this.m_eAlarm;
        }
        set
        {
            this.m_eAlarm = value;
        }
    }

    public COptionControl.E_LANG eLang
    {
        get
        {
            return this.m_eLang;
        }
        set
        {
            this.m_eLang = value;
        }
    }

    public string strLanguageCode
    {
        get
        {
            return this.m_strLanguageCode;
        }
        set
        {
            this.m_strLanguageCode = value;
        }
    }

    public bool bGameSpeed
    {
        get
        {
            return this.m_bGameSpeed;
        }
        set
        {
            this.m_bGameSpeed = value;
        }
    }

    public bool bAccountTerm
    {
        get
        {
            return this.m_bAccountTerm;
        }
        set
        {
            this.m_bAccountTerm = value;
        }
    }

    public bool bDefaultLanguage
    {
        get
        {
            return this.m_bDefaultLanguage;
        }
        set
        {
            this.m_bDefaultLanguage = value;
        }
    }

    public bool bRefreshHunterRank
    {
        get
        {
            return this.m_bRefreshHunterRank;
        }
        set
        {
            this.m_bRefreshHunterRank = value;
        }
    }

    public bool bShowAttentionPanel
    {
        get
        {
            return this.m_bShowAttentionPanel;
        }
        set
        {
            this.m_bShowAttentionPanel = value;
        }
    }

    public bool bCloudAutoSave
    {
        get
        {
            return this.m_bCloudAutoSave;
        }
        set
        {
            this.m_bCloudAutoSave = value;
        }
    }

    public bool bCheckAutoSkill
    {
        get
        {
            return this.m_bCheckAutoSkill;
        }
        set
        {
            this.m_bCheckAutoSkill = value;
        }
    }

    public COptionControl.e_SelectVideoAds eSelectVideoAds
    {
        get
        {
            return this.m_eSelectVideoAds;
        }
        set
        {
            this.m_eSelectVideoAds = value;
        }
    }

    public COptionControl(CControl.EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Runs at most once: the completion flag is checked first and set right after TryLoadFromFile,
    /// so a later call skips the load. The coroutine finishes in its first step without waiting any
    /// frames.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override IEnumerator LoadFromFile()
    {
        if (!this.GetLoadFromFileComplete())
        {
            this.TryLoadFromFile();
            this.LoadFromFileComplete();
        }
        yield break;
    }

    public override void Update()
    {
    }

    public void InitVolume()
    {
    }

    /// <summary>
    /// Writes only the sound and message labels on pUI; the enum values are not changed here.
    /// MAX_SOUND and MAX_MESSAGE match no case, so a field left at MAX leaves its label as it was.
    /// Every case checks pUI for null, so calling this with no UI does nothing.
    /// </summary>
    public void SetOption()
    {
        switch (this.m_eSound)
        {
            case COptionControl.E_SOUND.SOUND_ON:
                if ((UnityEngine.Object)this.pUI != (UnityEngine.Object)null)
                {
                    // Label text used for the on state; the OFF case below writes the other text
                    // to the same label.
                    this.pUI.EditUILabelText("txt_sound", "켜짐");
                    break;
                }
                else
                    break;
            case COptionControl.E_SOUND.SOUND_OFF:
                if ((UnityEngine.Object)this.pUI != (UnityEngine.Object)null)
                {
                    this.pUI.EditUILabelText("txt_sound", "꺼짐");
                    break;
                }
                else
                    break;
        }
        switch (this.m_eMessage)
        {
            case COptionControl.E_MESSAGE.MESSAGE_ON:
                if ((UnityEngine.Object)this.pUI != (UnityEngine.Object)null)
                {
                    this.pUI.EditUILabelText("txt_message", "켜짐");
                    break;
                }
                else
                    break;
            case COptionControl.E_MESSAGE.MESSAGE_OFF:
                if ((UnityEngine.Object)this.pUI != (UnityEngine.Object)null)
                {
                    this.pUI.EditUILabelText("txt_message", "꺼짐");
                    break;
                }
                else
                    break;
        }
    }

    /// <summary>
    /// Each case first calls SetQualityLevel and then overwrites single settings. The order
    /// matters, because applying a quality level resets those settings to the preset's values and
    /// would undo any assignment made before it.
    /// </summary>
    public void SetGraphic()
    {
        switch (this.m_eGraphic)
        {
            // HIGH and NORMAL set the same level 3 values; the only difference is that HIGH turns
            // fog on.
            case COptionControl.E_GRAPHIC.GRAPHIC_HIGH:
                QualitySettings.SetQualityLevel(3);
                QualitySettings.pixelLightCount = 1;
                QualitySettings.masterTextureLimit = 0;
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                QualitySettings.antiAliasing = 0;
                QualitySettings.softVegetation = false;
                QualitySettings.shadowProjection = ShadowProjection.StableFit;
                QualitySettings.shadowCascades = 0;
                QualitySettings.shadowDistance = 0.0f;
                QualitySettings.blendWeights = BlendWeights.FourBones;
                QualitySettings.vSyncCount = 0;
                QualitySettings.lodBias = 1f;
                QualitySettings.maximumLODLevel = 0;
                QualitySettings.particleRaycastBudget = 256;
                RenderSettings.fog = true;
                break;
            case COptionControl.E_GRAPHIC.GRAPHIC_NORMAL:
                QualitySettings.SetQualityLevel(3);
                QualitySettings.pixelLightCount = 1;
                QualitySettings.masterTextureLimit = 0;
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                QualitySettings.antiAliasing = 0;
                QualitySettings.softVegetation = false;
                QualitySettings.shadowProjection = ShadowProjection.StableFit;
                QualitySettings.shadowCascades = 0;
                QualitySettings.shadowDistance = 0.0f;
                QualitySettings.blendWeights = BlendWeights.FourBones;
                QualitySettings.vSyncCount = 0;
                QualitySettings.lodBias = 1f;
                QualitySettings.maximumLODLevel = 0;
                QualitySettings.particleRaycastBudget = 256;
                RenderSettings.fog = false;
                break;
            // LOW drops to quality level 0 and sets masterTextureLimit to 1, which makes Unity use
            // half-resolution textures. It also disables anisotropic filtering, switches shadow
            // projection to CloseFit and halves the particle raycast budget from 256 to 128.
            case COptionControl.E_GRAPHIC.GRAPHIC_LOW:
                QualitySettings.SetQualityLevel(0);
                QualitySettings.pixelLightCount = 1;
                QualitySettings.masterTextureLimit = 1;
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
                QualitySettings.antiAliasing = 0;
                QualitySettings.softVegetation = false;
                QualitySettings.shadowProjection = ShadowProjection.CloseFit;
                QualitySettings.shadowCascades = 0;
                QualitySettings.shadowDistance = 0.0f;
                QualitySettings.blendWeights = BlendWeights.FourBones;
                QualitySettings.vSyncCount = 0;
                QualitySettings.lodBias = 1f;
                QualitySettings.maximumLODLevel = 0;
                QualitySettings.particleRaycastBudget = 128;
                RenderSettings.fog = false;
                break;
        }
    }

    /// <summary>
    /// Mutes background music whenever m_eSound is anything other than SOUND_ON. The control
    /// fetched by ID is cast to CSoundControl, so an object of another type at that ID throws
    /// InvalidCastException.
    /// </summary>
    public void SetSound()
    {
        ((CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL)).BGMMute(!this.GetBGMSoundOn());
    }

    /// <summary>
    /// Mutes effects on the sound control and, when pUI exists, on every audio source it manages,
    /// so both places follow m_eFx.
    /// </summary>
    public void SetFX()
    {
        ((CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL)).FXMute(!this.GetFXSoundOn());
        if (!((UnityEngine.Object)this.pUI != (UnityEngine.Object)null))
            return;
        this.pUI.SetAllAudioSourceMute(!this.GetFXSoundOn());
    }

    /// <summary>
    /// Only the exact, case-sensitive string "YES" selects SOUND_ON; any other non-empty text
    /// selects SOUND_OFF. The response flag is set before the empty check, so an empty reply still
    /// counts as answered but changes nothing else.
    /// </summary>
    public void SetEarphone(string strMessage)
    {
        this.m_bResponseEarphone = true;
        if (string.IsNullOrEmpty(strMessage))
            return;
        this.m_eEarphone = !(strMessage == "YES") ? COptionControl.E_SOUND.SOUND_OFF : COptionControl.E_SOUND.SOUND_ON;
        // SetSound and SetFX read m_eSound and m_eFx, not m_eEarphone, so this step reapplies the
        // existing mutes.
        this.SetSound();
        this.SetFX();
    }

    /// <summary>
    /// Works the same way as SetEarphone, but for the ringer mode field and its response flag.
    /// </summary>
    public void SetRingerMode(string strMessage)
    {
        this.m_bResponseRingerMode = true;
        if (string.IsNullOrEmpty(strMessage))
            return;
        this.m_eRingerMode = !(strMessage == "YES") ? COptionControl.E_SOUND.SOUND_OFF : COptionControl.E_SOUND.SOUND_ON;
        this.SetSound();
        this.SetFX();
    }

    /// <summary>
    /// The language control receives the enum and the code string together. When pUI exists, its
    /// text is refreshed, it is registered again as the main UI, and a character redraw is flagged.
    /// </summary>
    public void SetLang()
    {
        ((CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)).SetDefaultLang(this.m_eLang, this.m_strLanguageCode);
        if (!((UnityEngine.Object)this.pUI != (UnityEngine.Object)null))
            return;
        this.pUI.EditLanguageText();
        CSingleton<CGlobalUI>.Instance.SetMainUI(this.pUI);
        CSingleton<CGlobalUI>.Instance.bReDrawCharacter = true;
    }

    /// <summary>
    /// Cycles the message setting by one step and wraps at the sentinel. For example, MESSAGE_ON
    /// (0) becomes MESSAGE_OFF (1) and returns; MESSAGE_OFF (1) becomes MAX_MESSAGE (2), which is
    /// then reset to MESSAGE_ON.
    /// </summary>
    public void SetMessage()
    {
        ++this.m_eMessage;
        if (this.m_eMessage != COptionControl.E_MESSAGE.MAX_MESSAGE)
            return;
        this.m_eMessage = COptionControl.E_MESSAGE.MESSAGE_ON;
    }

    /// <summary>
    /// Stores the volume as given, with no range check, before InitVolume is called.
    /// </summary>
    public void SetBGMVolume(float fVolume)
    {
        this.m_fBGMVolume = fVolume;
        this.InitVolume();
    }

    public void SetFXVolume(float fVolume)
    {
        this.m_fFXVolume = fVolume;
        this.InitVolume();
    }

    public void SetAlarm()
    {
    }

    public void requestAd()
    {
        AndroidManager.Instance.requestAd();
    }

    public void requestAd2()
    {
        AndroidManager.Instance.requestAd2();
    }

    public void requestAd3()
    {
        AndroidManager.Instance.requestAd3();
    }

    /// <summary>
    /// True only for SOUND_ON; SOUND_OFF and MAX_SOUND both count as off.
    /// </summary>
    public bool GetBGMSoundOn()
    {
        if (this.m_eSound == COptionControl.E_SOUND.SOUND_ON)
            return true;
        else
            return false;
    }

    public bool GetFXSoundOn()
    {
        if (this.m_eFx == COptionControl.E_FX.FX_ON)
            return true;
        else
            return false;
    }

    /// <summary>
    /// True only after both SetEarphone and SetRingerMode have been called, even if either one
    /// received an empty string.
    /// </summary>
    public bool GetResponseEarphoneANDRingerMode()
    {
        if (this.m_bResponseEarphone)
            return this.m_bResponseRingerMode;
        else
            return false;
    }

    /// <summary>
    /// Returns false when the stored country is null or empty. Otherwise it tests membership with
    /// string.Contains on the whole comma-joined list rather than splitting it, so the result is
    /// true for any value that appears as a substring of that list, such as "DE".
    /// </summary>
    public bool isEuropeanUnion()
    {
        if (string.IsNullOrEmpty(CSingleton<CGlobalUI>.Instance.m_strCountry))
            return false;
        string strEuCountries = "GR,NL,DK,DE,LV,RO,LU,LT,MT,BE,BG,SE,ES,SK,SI,IE,EE,GB,AT,IT,CZ,HR,CY,PT,PL,FR,FI,HU";
        if (strEuCountries.Contains(CSingleton<CGlobalUI>.Instance.m_strCountry))
            return true;
        return false;
    }

    /// <summary>
    /// Returns 1.5 only when all of these hold: the state is GAME_STATE_PLAY, no popup with the
    /// result UI name is open, the current time has reached the fight UI start time, and
    /// m_bGameSpeed is set. For example, with m_bGameSpeed true but Time.time still below
    /// fFightUIStartTime, the result is 1.
    /// </summary>
    public float GetGameSpeed()
    {
        if (CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY)
        {
            if ((UnityEngine.Object)this.pUI != (UnityEngine.Object)null && this.pUI.IsExistPopUIName("demong_result_set(Clone)"))
                return 1f;
            CUIManager cuiManager = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
            // A null UI manager (see Manager below) skips the start-time check instead of failing.
            if (cuiManager != null && (double)Time.time < (double)cuiManager.fFightUIStartTime)
                return 1f;
            if (this.m_bGameSpeed)
                return 1.5f;
        }
        return 1f;
    }

    /// <summary>
    /// Returns null when the gameplay singleton is absent, for instance outside a game scene, so
    /// callers must check the result.
    /// </summary>
    protected CManager Manager(CManager.EManagerID eManagerID)
    {
        if ((UnityEngine.Object)CSingletonMono<CGamePlay>.Instance == (UnityEngine.Object)null)
            return (CManager)null;
        else
            return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    /// <summary>
    /// True when any of the four networks reports a ready ad. It checks Unity Ads first, but any
    /// single ready network gives the same result.
    /// </summary>
    public bool CanSelectVideoAds()
    {
        if (Advertisement.IsReady("rewardedVideoZone"))
            return true;
        if (CSingletonMono<AdMobManager>.newInstance.IsReadyVideo())
            return true;
        if (AdColony.IsVideoAvailable(CDefine.ADCOLONY_ZONE_ID))
            return true;
        if (AppLovin.HasPreloadedInterstitial(null))
            return true;
        return false;
    }

    /// <summary>
    /// Each call starts again from none, so providers are tried in enum order: AdMob, Unity Ads,
    /// AdColony, then AppLovin, and the first ready one wins. That means AdMob is picked whenever
    /// it is ready.
    /// </summary>
    public COptionControl.e_SelectVideoAds GetSelectVideoAds()
    {
        COptionControl.e_SelectVideoAds eSelectVideoAds = COptionControl.e_SelectVideoAds.none;
        int iTry = 0;
        bool bReady = false;
        // With five passes and increments from none, the counter reaches admob, unityAds,
        // adColony, appLovin and finally total. The total value matches no branch, so the loop
        // ends with bReady still false.
        for (; iTry < 5; ++iTry)
        {
            ++eSelectVideoAds;
            if (eSelectVideoAds == COptionControl.e_SelectVideoAds.none || eSelectVideoAds > COptionControl.e_SelectVideoAds.total)
                eSelectVideoAds = COptionControl.e_SelectVideoAds.admob;
            if (eSelectVideoAds == COptionControl.e_SelectVideoAds.unityAds)
            {
                if (!Advertisement.IsReady("rewardedVideoZone"))
                    continue;
                bReady = true;
                break;
            }
            else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.admob)
            {
                if (!CSingletonMono<AdMobManager>.newInstance.IsReadyVideo())
                    continue;
                bReady = true;
                break;
            }
            else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.adColony)
            {
                if (!AdColony.IsVideoAvailable(CDefine.ADCOLONY_ZONE_ID))
                    continue;
                bReady = true;
                break;
            }
            else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.appLovin)
            {
                if (!AppLovin.HasPreloadedInterstitial(null))
                    continue;
                bReady = true;
                break;
            }
        }
        // When no provider was ready, the result becomes none, and that value is also stored and
        // saved if it differs from the previous choice.
        if (!bReady)
            eSelectVideoAds = COptionControl.e_SelectVideoAds.none;
        if (this.m_eSelectVideoAds != eSelectVideoAds)
        {
            this.m_eSelectVideoAds = eSelectVideoAds;
            // Saving only on a change avoids writing the account every time an ad is requested
            // while the same provider stays ready.
            CSingleton<CFileControl>.Instance.SaveAccount();
        }
        return this.m_eSelectVideoAds;
    }

    /// <summary>
    /// The MAX members act as sentinels; for E_MESSAGE, SetMessage relies on MAX_MESSAGE to know
    /// when to wrap.
    /// </summary>
    public enum E_SOUND
    {
        SOUND_ON,
        SOUND_OFF,
        MAX_SOUND,
    }

    public enum E_GRAPHIC
    {
        GRAPHIC_HIGH,
        GRAPHIC_NORMAL,
        GRAPHIC_LOW,
    }

    public enum E_CONTROL
    {
        CONTROL_FIX,
        CONTROL_FREE,
    }

    public enum E_FX
    {
        FX_ON,
        FX_OFF,
        MAX_FX,
    }

    public enum E_VIBRATE
    {
        VIBRATE_ON,
        VIBRATE_OFF,
    }

    public enum E_MESSAGE
    {
        MESSAGE_ON,
        MESSAGE_OFF,
        MAX_MESSAGE,
    }

    public enum E_ALARM
    {
        ALARM_ON,
        ALARM_OFF,
        MAX_ALARM,
    }

    public enum E_GCM
    {
        GCM_ON,
        GCM_OFF,
    }

    public enum E_LANG
    {
        LANG_ENG,
        LANG_KOR,
        LANG_JAP,
        LANG_CHI,
        LANG_THA,
        LANG_FRA,
        LANG_RUS,
        LANG_GER,
        LANG_IND,
        LANG_TAI,
        LANG_ESP,
        LANG_POR,
    }

    /// <summary>
    /// The member order sets the order in which GetSelectVideoAds tries providers; none and total
    /// bound that range.
    /// </summary>
    public enum e_SelectVideoAds
    {
        none,
        admob,
        unityAds,
        adColony,
        appLovin,
        total,
    }
}
