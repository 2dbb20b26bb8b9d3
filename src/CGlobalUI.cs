/*
 * Holds client-wide UI state and builds shared UI pieces for whichever CUI screen is passed in.
 * The popup helpers instantiate a prefab under the screen's Anchor, append a numeric suffix to its
 * child names, and fill its labels and buttons through those suffixed names. They register the
 * popup only when no copy with that name is already open. SetMainUI, UseItemPanel and AdTimeUpdate
 * copy values from the singleton client's user info into named labels, sprites and buttons;
 * AdTimeUpdate throttles itself with a stored timestamp. Static builders create NPC and user
 * preview units, and RenderPart and DeleteMakeUserUnit hide or remove their parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGlobalUI
{
    /// <summary>
    /// Backing field for strPrevScene; it starts as an empty string, so reads before any assignment
    /// never see null.
    /// </summary>
    private string m_strPrevScene = string.Empty;

    /// <summary>
    /// Running counter used as the name suffix for each card-select effect; AddSelectCardEffect
    /// increments it after every spawn, so successive effects get distinct child names.
    /// </summary>
    private int m_iAddSelectCardEffect;

    /// <summary>
    /// Earliest Time.time at which AdTimeUpdate refreshes again without bForce; each refresh moves
    /// it one second ahead.
    /// </summary>
    private float m_fAdUpdateTime;

    private float m_fUseItemUpdateTime;

    public bool bLoginWeekComment = true;

    public bool bLoginComment;

    public bool bLoginDayRefreshAchieve;

    public float fRotationComment;

    public bool bShowAttentionPanelToday;

    public bool bShowCloudMigratePanelToday;

    public string strLoadingBG = string.Empty;

    public string strLoadingText = string.Empty;

    private ushort m_usSelectZone;

    private int m_iSelectMap;

    /// <summary>
    /// Number of live items recorded at the end of UseItemPanel, taken from LiveItemCount(false).
    /// </summary>
    private int iUseItemCount;

    public bool bSelectMissionLoad;

    public int iSelectMissionLoadNextCharacterPositionMapIndex;

    public int iLoadingCode;

    public bool bReDrawCharacter = true;

    public bool bReDrawCharacterPosition;

    public string strMainCharacterModelFile = string.Empty;

    public int iFindItemDropStage;

    public int iFindInfoDropStage;

    public float fLoadingStartTime;

    public string m_strThisScene = string.Empty;

    public bool m_bIOSBugFixFlag;

    public bool m_bIPad;

    public byte m_btMapDisplay;

    public CGlobalUI.e_ShopTab eShopTab;

    public CGlobalUI.e_BuyTab eBuyTab;

    public string m_strGoSubMenu = string.Empty;

    /// <summary>
    /// Reachable only through the read-only dicHuntMonster property, so callers can change its
    /// entries but cannot replace the dictionary itself.
    /// </summary>
    private Dictionary<int, int> m_dicHuntMonster = new Dictionary<int, int>();

    public long lHunterFriendUserSeq;

    public bool bDissconnectionApp;

    public double dPlayTime;

    public bool bTitleInitPlugin;

    public bool bKitkat_ArtRuntime;

    private int m_iSelectMainUICharacter;

    public List<string> lstAlarmMessage = new List<string>();

    /// <summary>
    /// Stores the logger value with CDefine.ANTI_CHEAT_L added, so read and write it only through
    /// lLogger, which removes and adds that offset. With this initial value, lLogger reads 0.
    /// </summary>
    private long m_lLogger = CDefine.ANTI_CHEAT_L;

    public string m_strCountry = "KR";

    public string m_strDeviceID = string.Empty;

    public byte m_btQuestType = 1;

    public string strBirthDay = "00000000";

    public string strGender = "M";

    public Dictionary<int, bool> dicSpecialAlarm = new Dictionary<int, bool>();

    public string TDP_URL = "http://m.game-portal.example/billing/purchase/item";

    public string FINISH_URL = "http://m.game-portal.example";

    public cRankPoint.e_PointType eRankPointMenu = cRankPoint.e_PointType.ability;

    /// <summary>
    /// Static, so every CGlobalUI instance shares it and it counts across all MakeUserUnit calls;
    /// it is pre-incremented there, so the first user unit gets index 1.
    /// </summary>
    private static int m_iIndexCount;

    public int m_iInvenSelectItem;

    public Vector3 m_v3InvenSelectItem;

    public CChildInventoryUI.e_InvenMenu m_eInvenMenuInvenSelectItem;

    public int iSummonCharacterIndex;

    public int iCoreUpgradeItemIndex;

    public int iCoreMixItemIndex;

    public int iCoreMixCharacterIndex;

    public bool bOnAlarmGoogle;

    public bool bOnAlarmAchieve;

    public bool bOnAlarmLeaderBoard;

    public bool bOnAlarmComunity;

    public bool bOnAlarmNewCharacter;

    public bool bOnAlarmNewHunterRank;

    public bool bOnAlarmDungeonDayOfWeek;

    public bool bOnAlarmDungeonChallenge;

    public bool bOnAlarmDungeonBoss;

    public bool bOnAlarmDungeonMirror;

    public bool bOnAlarmDungeonPVP;

    public bool bOnAlarmDungeonIllusion;

    public bool bOnAlarmDungeonGold;

    public bool bOnAlarmDungeonEXP;

    public bool bOnAlarmDungeonTournament;

    public bool bOnAlarmNewTeamBuff;

    public bool bFirstLoginGoogle;

    public int iSpecialAlarmKey;

    public bool bBillingThird;

    public bool m_bLoggerInfo;

    public int m_iLoggerResultCode;

    public int iRequestMailCount;

    /// <summary>
    /// Values run from easy = 0 to andromeda = 4; max is 5, one past the last difficulty.
    /// </summary>
    public enum E_DIFFICULT
    {
        easy,
        normal,
        hard,
        hell,
        andromeda,
        max
    }

    public enum e_ShopTab
    {
        gacha,
        cash,
        gold,
        honor,
        winner,
        challenge
    }

    public enum e_BuyTab
    {
        cash,
        gold,
        point
    }

    public string strPrevScene
    {
        get
        {
            return this.m_strPrevScene;
        }
        set
        {
            this.m_strPrevScene = value;
        }
    }

    public ushort usSelectZone
    {
        get
        {
            return this.m_usSelectZone;
        }
        set
        {
            this.m_usSelectZone = value;
        }
    }

    public int iSelectMap
    {
        get
        {
            return this.m_iSelectMap;
        }
        set
        {
            this.m_iSelectMap = value;
        }
    }

    public Dictionary<int, int> dicHuntMonster
    {
        get
        {
            return this.m_dicHuntMonster;
        }
    }

    /// <summary>
    /// Example: setting 7 stores ANTI_CHEAT_L + 7, and the getter subtracts the same constant to
    /// return 7.
    /// </summary>
    public long lLogger
    {
        get
        {
            return this.m_lLogger - CDefine.ANTI_CHEAT_L;
        }
        set
        {
            this.m_lLogger = CDefine.ANTI_CHEAT_L + value;
        }
    }

    public int iSelectMainUICharacter
    {
        get
        {
            return this.m_iSelectMainUICharacter;
        }
        set
        {
            this.m_iSelectMainUICharacter = value;
        }
    }

    /// <summary>
    /// Shows a message-only popup and wires no buttons. The fixed suffix 9999 goes to AddDynamicUI
    /// and is appended to each lookup name, so the label filled here is
    /// txt_popup_set_empty_contents9999. If popup_set_empty(Clone)9999 is already open, nothing is
    /// created and its text stays as it was. A null pUI returns at once.
    /// </summary>
    public void NGUIPopupSetEmpty(string strMessage, CUI pUI)
    {
        if (pUI == null)
        {
            return;
        }
        int iSuffix = 9999;
        // The child name is the prefab's clone name plus the suffix, the form the existence check
        // below looks for.
        string strChildName = "popup_set_empty(Clone)" + iSuffix;
        if (pUI.GetUI(strChildName) == null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_empty"));
            pUI.AddDynamicUI(gameObject.transform, "Anchor", iSuffix.ToString());
            pUI.EditUILabelText("txt_popup_set_empty_contents" + iSuffix, strMessage);
            // Registered last, after its text is set, with no child id.
            pUI.AddPopupUI(strChildName, CChildUI.EChildID.none);
        }
    }

    /// <summary>
    /// Same flow as NGUIPopupSetEmpty but uses the popup_set_empty_cha prefab. Its content label
    /// also resolves to txt_popup_set_empty_contents9999.
    /// </summary>
    public void NGUIPopupSetEmptyCha(string strMessage, CUI pUI)
    {
        if (pUI == null)
        {
            return;
        }
        int iSuffix = 9999;
        string strChildName = "popup_set_empty_cha(Clone)" + iSuffix;
        if (pUI.GetUI(strChildName) == null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_empty_cha"));
            pUI.AddDynamicUI(gameObject.transform, "Anchor", iSuffix.ToString());
            pUI.EditUILabelText("txt_popup_set_empty_contents" + iSuffix, strMessage);
            pUI.AddPopupUI(strChildName, CChildUI.EChildID.none);
        }
    }

    /// <summary>
    /// Builds a single-button popup whose OK button, on click, calls the method named strFunc on
    /// pUI with ob attached as the button's data. Returns the popup's child name so callers can
    /// find it later. The name is returned even when an open copy caused creation to be skipped.
    /// Only a null pUI returns string.Empty.
    /// </summary>
    public string NGUIPopupSetOk(string strMessage, object ob, string strFunc, CUI pUI)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iSuffix = 9999;
        string strChildName = "popup_set_ok(Clone)" + iSuffix;
        if (pUI.GetUI(strChildName) == null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok"));
            pUI.AddDynamicUI(gameObject.transform, "Anchor", iSuffix.ToString());
            pUI.EditUILabelText("txt_popup_set_ok_contents" + iSuffix, strMessage);
            // These three calls bind the OnClick trigger of the same button: ob as its data, pUI
            // as the receiving script, and strFunc as the method name.
            pUI.SetUIData("Btt_popup_set_ok" + iSuffix, ob, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok" + iSuffix, pUI, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok" + iSuffix, strFunc, UIButtonMessage.Trigger.OnClick);
            pUI.AddPopupUI(strChildName, CChildUI.EChildID.none);
        }
        return strChildName;
    }

    /// <summary>
    /// Resolves iMessage to text through the language control, then delegates to the string
    /// overload, so both return the same child name.
    /// </summary>
    public string NGUIPopupSetOk(int iMessage, object ob, string strFunc, CUI pUI)
    {
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        return this.NGUIPopupSetOk(cLanguageControl.GetText(iMessage), ob, strFunc, pUI);
    }

    /// <summary>
    /// Shows a popup from popup_serverset with a title and a message and wires no buttons. Its
    /// suffix 99995556 differs from the 9999 used by NGUIPopupSetOk. So the shared label name
    /// txt_popup_set_ok_contents resolves to this popup's copy even when an OK popup is open too.
    /// Returns the child name, or string.Empty for a null pUI.
    /// </summary>
    public string NGUIPopupSetNotice(string strTitle, string strMessage, CUI pUI)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iSuffix = 99995556;
        string strChildName = "popup_serverset(Clone)" + iSuffix;
        if (pUI.GetUI(strChildName) == null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_serverset"));
            pUI.AddDynamicUI(gameObject.transform, "Anchor", iSuffix.ToString());
            pUI.EditUILabelText("txt_popup_set_ok_contents" + iSuffix, strMessage);
            pUI.EditUILabelText("txt_popup_set_ok_title" + iSuffix, strTitle);
            pUI.AddPopupUI(strChildName, CChildUI.EChildID.none);
        }
        return strChildName;
    }

    /// <summary>
    /// Error variant of the OK popup with its own suffix 99995555. This lets it exist beside a
    /// normal OK popup without their Btt_popup_set_ok buttons or content labels sharing a name. The
    /// optional link sends the click to another MonoBehaviour instead of pUI.
    /// </summary>
    public string NGUIPopupSetOkError(string strMessage, object ob, string strFunc, CUI pUI, MonoBehaviour link = null)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iSuffix = 99995555;
        string strChildName = "popup_set_ok_error(Clone)" + iSuffix;
        if (pUI.GetUI(strChildName) == null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok_error"));
            pUI.AddDynamicUI(gameObject.transform, "Anchor", iSuffix.ToString());
            pUI.EditUILabelText("txt_popup_set_ok_contents" + iSuffix, strMessage);
            pUI.SetUIData("Btt_popup_set_ok" + iSuffix, ob, UIButtonMessage.Trigger.OnClick);
            // When link is null, the click goes to pUI, the same target NGUIPopupSetOk uses.
            if (link != null)
            {
                pUI.EditButtonLinkScript("Btt_popup_set_ok" + iSuffix, link, UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                pUI.EditButtonLinkScript("Btt_popup_set_ok" + iSuffix, pUI, UIButtonMessage.Trigger.OnClick);
            }
            pUI.EditButtonLinkFunction("Btt_popup_set_ok" + iSuffix, strFunc, UIButtonMessage.Trigger.OnClick);
            pUI.AddPopupUI(strChildName, CChildUI.EChildID.none);
        }
        return strChildName;
    }

    /// <summary>
    /// Looks up the localized text for iMessage and forwards link unchanged to the string overload.
    /// </summary>
    public string NGUIPopupSetOkError(int iMessage, object ob, string strFunc, CUI pUI, MonoBehaviour link = null)
    {
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        return this.NGUIPopupSetOkError(cLanguageControl.GetText(iMessage), ob, strFunc, pUI, link);
    }

    /// <summary>
    /// Two-button popup: the OK button calls strFunc on linkOK, and the No button calls
    /// strFuncCancel on linkNO. Both buttons carry the same ob as data and ob2 as second data.
    /// Returns the child name, or string.Empty when pUI is null. As with the other helpers, an
    /// already open copy is left untouched.
    /// </summary>
    public string NGUIPopupSetOkNo(string strMessage, object ob, string strFunc, string strFuncCancel, MonoBehaviour linkOK, MonoBehaviour linkNO, CUI pUI, object ob2 = null)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iSuffix = 9999;
        string strChildName = "popup_set_ok_no(Clone)" + iSuffix;
        if (pUI.GetUI(strChildName) == null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok_no"));
            pUI.AddDynamicUI(gameObject.transform, "Anchor", iSuffix.ToString());
            pUI.EditUILabelText("txt_popup_set_ok_no_contents" + iSuffix, strMessage);
            pUI.SetUIData("Btt_popup_set_ok_no_ok" + iSuffix, ob, UIButtonMessage.Trigger.OnClick);
            // ob2 is written even when it is null, which is what the int overload always passes.
            pUI.SetUIData2("Btt_popup_set_ok_no_ok" + iSuffix, ob2, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok_no_ok" + iSuffix, linkOK, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok_no_ok" + iSuffix, strFunc, UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData("Btt_popup_set_ok_no_no" + iSuffix, ob, UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData2("Btt_popup_set_ok_no_no" + iSuffix, ob2, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok_no_no" + iSuffix, linkNO, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok_no_no" + iSuffix, strFuncCancel, UIButtonMessage.Trigger.OnClick);
            pUI.AddPopupUI(strChildName, CChildUI.EChildID.none);
        }
        return strChildName;
    }

    /// <summary>
    /// Localized form; it has no ob2 parameter and passes null for it.
    /// </summary>
    public string NGUIPopupSetOkNo(int iMessage, object ob, string strFunc, string strFuncCancel, MonoBehaviour linkOK, MonoBehaviour linkNO, CUI pUI)
    {
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        return this.NGUIPopupSetOkNo(cLanguageControl.GetText(iMessage), ob, strFunc, strFuncCancel, linkOK, linkNO, pUI, null);
    }

    /// <summary>
    /// The body is empty, so calls have no effect.
    /// </summary>
    public void LoadingNumber(CUI pUI)
    {
    }

    /// <summary>
    /// Pushes the user's life, gold, cash, name, rank, main character stats and shop currencies
    /// into a fixed list of label names used by several screens. Life is written as current over
    /// the cap for the hunter rank. For example, with iLife 3 and GetLifeCount returning 10, the
    /// label reads 3/10.
    /// </summary>
    public void SetMainUI(CUI pUI)
    {
        CUnitControl cUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The same life text goes to five labels, and each one recomputes GetLifeCount for the
        // current hunter rank.
        pUI.EditUILabelText("life_count", pUI.SbString(new object[]
        {
            userInfo.iLife,
            "/",
            cUnitControl.GetLifeCount(userInfo.sHunterRank)
        }));
        pUI.EditUILabelText("txt_action_image001", pUI.SbString(new object[]
        {
            userInfo.iLife,
            "/",
            cUnitControl.GetLifeCount(userInfo.sHunterRank)
        }));
        pUI.EditUILabelText("txt_action_image003", pUI.SbString(new object[]
        {
            userInfo.iLife,
            "/",
            cUnitControl.GetLifeCount(userInfo.sHunterRank)
        }));
        pUI.EditUILabelText("map_work_life_count", pUI.SbString(new object[]
        {
            userInfo.iLife,
            "/",
            cUnitControl.GetLifeCount(userInfo.sHunterRank)
        }));
        pUI.EditUILabelText("txt_result_reward_life_numauto", pUI.SbString(new object[]
        {
            userInfo.iLife,
            "/",
            cUnitControl.GetLifeCount(userInfo.sHunterRank)
        }));
        // Gold and cash are converted with plain ToString, then passed to InsertComma, which adds
        // the separators before the text is written.
        pUI.EditUILabelText("txt_gold_image001", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iGold.ToString())
        }));
        pUI.EditUILabelText("txt_gold_image009", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iGold.ToString())
        }));
        pUI.EditUILabelText("txt_core_gacha_gold_image001", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iGold.ToString())
        }));
        pUI.EditUILabelText("txt_ruby_image001", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iCash.ToString())
        }));
        pUI.EditUILabelText("txt_ruby_image003", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iCash.ToString())
        }));
        pUI.EditUILabelText("txt_ruby_image005", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iCash.ToString())
        }));
        pUI.EditUILabelText("txt_ruby_image005pvp_ready", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iCash.ToString())
        }));
        pUI.EditUILabelText("txt_core_gacha_ruby_image001", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iCash.ToString())
        }));
        pUI.EditUILabelText("txt_cash_image001_reset", pUI.SbString(new object[]
        {
            pUI.InsertComma(userInfo.iCash.ToString())
        }));
        // These labels take the comma-formatted string directly, without passing through SbString.
        pUI.EditUILabelText("shop_gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("characterui_costume_gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("characterui_upgrade_gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("characterui_inven_gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("characterui_overdrive_gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("characterui_charbuy_gold_count", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("txt_gold_image001_upgrade", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("txt_gold_image002", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("txt_gold_image003", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("txt_gold_image004", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("txt_gold_image001_detail", pUI.InsertComma(userInfo.iGold.ToString()));
        pUI.EditUILabelText("shop_ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("characterui_costume_ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("characterui_upgrade_ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("characterui_inven_ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("characterui_overdrive_ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("characterui_charbuy_ruby_count", pUI.InsertComma(userInfo.iCash.ToString()));
        pUI.EditUILabelText("txt_player_name", userInfo.strName);
        pUI.EditUILabelText("Nickname_label", userInfo.strName);
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The rank caption comes from language text 10000004, and the rank value from sHunterRank,
        // in two separate labels.
        pUI.EditUILabelText("txt_Rank", pUI.SbString(new object[]
        {
            cLanguageControl.GetText(10000004)
        }));
        pUI.EditUILabelText("Rank_label", pUI.SbString(new object[]
        {
            userInfo.sHunterRank
        }));
        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        // The character name label takes iCodeName from the static info for the user's selected
        // character index.
        stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(userInfo.iCharacterIndex);
        pUI.EditUILabelText("cha_name_label", characterInfo.iCodeName);
        pUI.EditUILabelText("Level_label", pUI.SbString(new object[]
        {
            "Lv.",
            userInfo.pMainCharacter.sLevel
        }));
        // HP, attack and defence are rounded with ToHalfAdjust to zero decimals before the commas
        // are inserted.
        pUI.EditUILabelText("txt_player_HP_num", pUI.InsertComma(CDefine.ToHalfAdjust((double)userInfo.GetMainPlayer().fMaxHP, 0.0).ToString()));
        pUI.EditUILabelText("txt_player_ATT_num", pUI.InsertComma(CDefine.ToHalfAdjust((double)userInfo.GetMainPlayer().fAttack, 0.0).ToString()));
        pUI.EditUILabelText("txt_player_DEF_num", pUI.InsertComma(CDefine.ToHalfAdjust((double)userInfo.GetMainPlayer().fDeffence, 0.0).ToString()));
        // Shop currency counts are the user's item counts for three fixed item indexes.
        int iHonorCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
        int iWinnerCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
        int iChallengeCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);
        pUI.EditUILabelText("txt_gold_shop", pUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
        pUI.EditUILabelText("txt_ruby_shop", pUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
        pUI.EditUILabelText("txt_honer_shop", pUI.InsertComma(iHonorCount.ToString()));
        pUI.EditUILabelText("txt_winner_shop", pUI.InsertComma(iWinnerCount.ToString()));
        pUI.EditUILabelText("txt_challenge_shop", pUI.InsertComma(iChallengeCount.ToString()));
        // Outside GAME_STATE_PLAY, the user's stat points are reset after all labels are written;
        // during play they are left as they are.
        if (CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)
        {
            userInfo.ResetStatsPoint();
        }
    }

    /// <summary>
    /// Spawns the card-select effect prefab at either the named UI element or the GameObject passed
    /// as data, then adds CDelayDestroy to the effect. When strName is null, data must be a
    /// GameObject, because it is cast directly. The counter suffix keeps the names of overlapping
    /// effects apart.
    /// </summary>
    public void AddSelectCardEffect(CUI pUI, object data, string strName = null)
    {
        GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/FX/Fx_card_select", typeof(GameObject)));
        COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // With effect sounds off, every AudioSource in the effect, including inactive ones, is
        // muted before the effect is placed.
        if (!cOptionControl.GetFXSoundOn())
        {
            Component[] componentsInChildren = gameObject.GetComponentsInChildren(typeof(AudioSource), true);
            if (componentsInChildren.Length > 0)
            {
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    AudioSource audioSource = (AudioSource)componentsInChildren[i];
                    audioSource.mute = true;
                }
            }
        }
        // Parenting happens first, so the world position set below is converted into local
        // coordinates under Anchor.
        pUI.AddDynamicUI(gameObject.transform, "Anchor", this.m_iAddSelectCardEffect.ToString());
        if (strName != null)
        {
            // The target's world position is copied, then the local z is forced to -400. Only
            // depth changes: x and y stay on the target, and z is fixed in the parent's space.
            Vector3 globalPosition = pUI.GetGlobalPosition(strName);
            gameObject.transform.position = globalPosition;
            globalPosition = gameObject.transform.localPosition;
            globalPosition.z = -400f;
            gameObject.transform.localPosition = globalPosition;
        }
        else
        {
            Vector3 position = ((GameObject)data).transform.position;
            gameObject.transform.position = position;
            position = gameObject.transform.localPosition;
            position.z = -400f;
            gameObject.transform.localPosition = position;
        }
        // Added after placement; the counter then advances, so the next call uses the following
        // suffix.
        gameObject.AddComponent(typeof(CDelayDestroy));
        this.m_iAddSelectCardEffect++;
    }

    /// <summary>
    /// Builds a monster CUnit around a fresh instance of the card's model. Stats come from FillCard
    /// into a new CMonsterInfo. Textures cached by the visual are restored, then overridden from
    /// the card data. A shadow is parented under the model, and the animator and NavMeshAgent start
    /// at v3Position. The unit index and lUserSeq both take the card index.
    /// </summary>
    public static CUnit MakeNpcUnit(CUI pUI, stCardInfo sCardInfo, Vector3 v3Position, float fScale = 1f, bool bLayer = true, bool bForce = false)
    {
        GameObject pModel = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load(sCardInfo.strModelFile, typeof(GameObject)), Vector3.zero, Quaternion.identity);
        // Turns the model to -170 degrees around y before any other setup.
        pUI.SetLocalRotation(pModel.name, new Vector3(0f, -170f, 0f), pModel);
        CCardControl cCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CMonsterInfo cMonsterInfo = new CMonsterInfo();
        cCardControl.FillCard(0, sCardInfo, cMonsterInfo);
        GameObject pShadow = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/FX/FX_blackshadow"));
        CUnit cUnit = new CUnit();
        cUnit.iIndex = sCardInfo.iIndex;
        cUnit.lUserSeq = (long)cUnit.iIndex;
        cUnit.eUnitType = CUnit.e_UnitType.monster;
        cUnit.pUnitInfo = cMonsterInfo;
        cUnit.InitUnit(true);
        cUnit.pVisual = new CVisual();
        cUnit.pVisual.pGameObject = pModel;
        cUnit.pVisual.Init(sCardInfo.strModelFile, true, false);
        // First pass: any textures that CVisual.Init cached per renderer name are written back
        // into _MainTex slot by slot. The cache is then cleared so the second pass can refill it.
        // Renderers whose names are not keys are left alone.
        if (cUnit.pVisual.dicTexturePart != null)
        {
            if (cUnit.pVisual.lstRenderer != null)
            {
                Renderer renderer = null;
                for (int i = 0; i < cUnit.pVisual.lstRenderer.Count; i++)
                {
                    renderer = cUnit.pVisual.lstRenderer[i];
                    if (renderer != null)
                    {
                        if (cUnit.pVisual.dicTexturePart.ContainsKey(renderer.name))
                        {
                            string name = renderer.name;
                            if (renderer.materials != null)
                            {
                                Texture texture = null;
                                for (int j = 0; j < renderer.materials.Length; j++)
                                {
                                    // Index j is checked against the cached list's length before
                                    // the list is read.
                                    if (j < cUnit.pVisual.dicTexturePart[name].Count)
                                    {
                                        texture = cUnit.pVisual.dicTexturePart[name][j];
                                    }
                                    if (texture != null)
                                    {
                                        renderer.materials[j].SetTexture("_MainTex", texture);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            cUnit.pVisual.dicTexturePart.Clear();
        }
        // Second pass: for each renderer named in the card's texture map, load the path for each
        // material slot and assign it, skipping the FX_blackshadow and goldcoin renderers. The
        // current _MainTex is saved into a new dicTexturePart before replacement, so the visual
        // keeps what it replaced. Example: paths [a, b] for a renderer with three materials load a
        // into slot 0 and b into slot 1; slot 2 has no path and is untouched.
        if (cUnit.pVisual.lstRenderer != null && cUnit.sCardInfo.dicTexturePart != null)
        {
            cUnit.pVisual.dicTexturePart = new Dictionary<string, List<Texture>>();
            Renderer renderer = null;
            for (int k = 0; k < cUnit.pVisual.lstRenderer.Count; k++)
            {
                renderer = cUnit.pVisual.lstRenderer[k];
                if (renderer != null)
                {
                    if (!(renderer.name == "FX_blackshadow"))
                    {
                        if (!(renderer.name == "goldcoin"))
                        {
                            if (cUnit.sCardInfo.dicTexturePart.ContainsKey(renderer.name))
                            {
                                string name = renderer.name;
                                for (int l = 0; l < renderer.materials.Length; l++)
                                {
                                    string strTexturePath = string.Empty;
                                    if (l < cUnit.sCardInfo.dicTexturePart[name].Count)
                                    {
                                        strTexturePath = cUnit.sCardInfo.dicTexturePart[name][l];
                                    }
                                    // Empty paths, including slots beyond the card's list, are
                                    // skipped.
                                    if (!(strTexturePath == string.Empty))
                                    {
                                        Texture2D texture2D = (Texture2D)ResourceSwitcher.Load(strTexturePath, typeof(Texture2D));
                                        // A path that fails to load as Texture2D leaves both the
                                        // slot and the saved list unchanged.
                                        if (texture2D != null)
                                        {
                                            if (!cUnit.pVisual.dicTexturePart.ContainsKey(name))
                                            {
                                                cUnit.pVisual.dicTexturePart.Add(name, new List<Texture>());
                                            }
                                            // The current texture is appended only while the saved
                                            // list is not longer than l.
                                            if (cUnit.pVisual.dicTexturePart[name].Count <= l)
                                            {
                                                cUnit.pVisual.dicTexturePart[name].Add(renderer.materials[l].GetTexture("_MainTex"));
                                            }
                                            renderer.materials[l].SetTexture("_MainTex", texture2D);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        cUnit.pObjectShadowVisual = new CVisual();
        cUnit.pObjectShadowVisual.pGameObject = pShadow;
        cUnit.pObjectShadowVisual.pTransform = pShadow.transform;
        // The shadow is parented under the model and zeroed locally, so it follows the model.
        // Scale is applied to the model afterwards, so the shadow scales with it.
        pShadow.transform.parent = pModel.transform;
        pUI.SetLocalPosition(pShadow.name, Vector3.zero, pShadow);
        pUI.SetLocalScale(pModel.name, new Vector3(fScale, fScale, fScale), pModel);
        cUnit.pAnimatorController = pModel.GetComponentInChildren<CAnimatorMonster>();
        cUnit.GetAnimatorMonster().SetUnit(cUnit);
        Quaternion identity = Quaternion.identity;
        // The spawn position and identity rotation are stored on the monster info before
        // AnimatorMonsterStart is called.
        cUnit.pMonsterInfo.bCreatePosition = true;
        cUnit.pMonsterInfo.v3CreatePosition = v3Position;
        cUnit.pMonsterInfo.v3CreateRotation = identity.eulerAngles;
        cUnit.AnimatorMonsterStart();
        cUnit.pAnimatorController.pNavMeshAgent = pModel.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
        // The prefab must contain a NavMeshAgent in its children, since it is used without a null
        // check. Here it is enabled, while MakeUserUnit disables its own.
        cUnit.pAnimatorController.pNavMeshAgent.enabled = true;
        cUnit.bAnimatorLoaded = true;
        return cUnit;
    }

    /// <summary>
    /// Builds a user-type CUnit for character iCharacter of pUser with a visual from
    /// CVisualManager, then places, scales, rotates and animates it. Stats come from that
    /// character's main player when the user owns it, otherwise from a fresh CPlayerInfo; FillCard
    /// then writes the static character info into it. The result has collision set up, its
    /// NavMeshAgent off, weapon parts hidden and charge effects deactivated.
    /// </summary>
    public static CUnit MakeUserUnit(CUI pUI, CUser pUser, Vector3 v3Position, string strModel, int iCharacter, float fScale = 1f)
    {
        CUnit cUnit = new CUnit();
        // Each call takes the next shared index (1, 2, 3 and so on) across all instances.
        cUnit.iIndex = ++CGlobalUI.m_iIndexCount;
        cUnit.eUnitType = CUnit.e_UnitType.user;
        CCharacter character = pUser.pUserInfo.GetCharacter(iCharacter);
        if (character != null)
        {
            cUnit.pUnitInfo = character.GetMainPlayer();
        }
        else
        {
            cUnit.pUnitInfo = new CPlayerInfo();
        }
        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(iCharacter);
        cCharacterControl.FillCard(0, characterInfo, cUnit.pPlayerInfo);
        cUnit.lUserSeq = pUser.lUserSeq;
        cUnit.iCharacterIndex = characterInfo.iIndex;
        cUnit.pPlayerInfo.sCharacterInfo = characterInfo;
        cUnit.InitUnit(true);
        CVisualManager cVisualManager = CSingleton<CVisualManager>.Instance;
        // The visual's GameObject is marked DontDestroyOnLoad, so it survives scene changes until
        // something destroys it, such as DeleteMakeUserUnit.
        cUnit.pVisual = cVisualManager.AddNotUseVisual(strModel, true, Vector3.zero, Quaternion.identity, false);
        cVisualManager.RestoreShader(cUnit.pVisual.sVisualIndex);
        UnityEngine.Object.DontDestroyOnLoad(cUnit.pVisual.pGameObject);
        // An existing CLockPosition is reused, or one is added, and it is Reset either way before
        // the position is set.
        CLockPosition cLockPosition = (CLockPosition)cUnit.pVisual.pGameObject.GetComponent(typeof(CLockPosition));
        if (cLockPosition == null)
        {
            cLockPosition = (CLockPosition)cUnit.pVisual.pGameObject.AddComponent(typeof(CLockPosition));
        }
        cLockPosition.Reset();
        cVisualManager.SetLocalPosition(cUnit.pVisual.sVisualIndex, v3Position);
        // Scale is the caller's factor times the character's own; for example, 1.5 × 0.8 = 1.2.
        cVisualManager.SetScale(cUnit.pVisual.sVisualIndex, fScale * characterInfo.fScale);
        cVisualManager.SetLocalRotation(cUnit.pVisual.sVisualIndex, new Vector3(0f, 160f, 0f));
        // The prefab must hold a CAnimatorUser and a NavMeshAgent in its children, since both are
        // used without null checks.
        cUnit.pAnimatorController = cUnit.pVisual.pGameObject.GetComponentInChildren<CAnimatorUser>();
        cUnit.GetAnimatorUser().SetUnit(cUnit);
        cUnit.InitCollision();
        cUnit.pAnimatorController.pNavMeshAgent = cUnit.pVisual.pGameObject.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
        cUnit.pAnimatorController.pNavMeshAgent.enabled = false;
        cUnit.bAnimatorLoaded = true;
        // RenderPart runs after animator and collision setup; it re-enables the renderers before
        // hiding weapon parts.
        CGlobalUI.RenderPart(pUI, cUnit);
        // The search includes inactive children, so every CCharge found is set inactive, even one
        // that already was.
        CCharge[] componentsInChildren = cUnit.pVisual.pGameObject.GetComponentsInChildren<CCharge>(true);
        if (componentsInChildren != null)
        {
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                if (!(componentsInChildren[i] == null))
                {
                    componentsInChildren[i].gameObject.SetActive(false);
                }
            }
        }
        return cUnit;
    }

    /// <summary>
    /// Enables every renderer under the unit's root through RendererEnableUI. It then hides weapon
    /// meshes by renderer name: arrow for every character, sword and weapon for huma, sword02 for
    /// boltz and weapon01 for jin. Returns right after the enable step when the renderer list is
    /// null or empty.
    /// </summary>
    public static void RenderPart(CUI pUI, CUnit pUnit)
    {
        pUI.RendererEnableUI(string.Empty, true, pUnit.pVisual.pGameObject);
        if (pUnit.pVisual.lstRenderer == null)
        {
            return;
        }
        if (pUnit.pVisual.lstRenderer.Count == 0)
        {
            return;
        }
        for (int i = 0; i < pUnit.pVisual.lstRenderer.Count; i++)
        {
            // Null entries are skipped; Unity's == also treats destroyed renderers as null.
            if (!(pUnit.pVisual.lstRenderer[i] == null))
            {
                if (pUnit.pVisual.lstRenderer[i].name == "arrow" || (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && pUnit.pVisual.lstRenderer[i].name == "sword") || (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && pUnit.pVisual.lstRenderer[i].name == "weapon") || (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.boltz && pUnit.pVisual.lstRenderer[i].name == "sword02") || (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin && pUnit.pVisual.lstRenderer[i].name == "weapon01"))
                {
                    pUI.RendererEnableUI(string.Empty, false, pUnit.pVisual.lstRenderer[i].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Destroys scene objects whose names match any skin model of any active character, which
    /// covers visuals that MakeUserUnit made persistent. GameObject.Find returns at most one active
    /// object per name, so each skin name removes at most one object per call. Destroy takes effect
    /// at the end of the frame.
    /// </summary>
    public static void DeleteMakeUserUnit(CUI pUI)
    {
        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        for (int i = 0; i < cCharacterControl.GetCharacterCount(); i++)
        {
            stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(i);
            if (characterInfo.bActive)
            {
                foreach (int current in characterInfo.dicSkin.Keys)
                {
                    GameObject gameObject = GameObject.Find(characterInfo.dicSkin[current].strModel);
                    if (gameObject != null)
                    {
                        UnityEngine.Object.Destroy(gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// After a failed stage, picks one of four advice popups from the main player's hit and
    /// critical rates, the map and the time-out state. It shows the popup if it is not already open
    /// and returns true. It returns false when no case applies or there is no main player. The No
    /// button always runs strLaterSceneFunc on pUI; the OK button calls a handler chosen by case.
    /// </summary>
    public bool TryPopupFailYesOrNo(CUI pUI, string strLaterSceneFunc)
    {
        CPlayerInfo mainPlayer = CSingleton<CClient>.Instance.pUser.pUserInfo.GetMainPlayer();
        if (mainPlayer == null)
        {
            return false;
        }
        CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo mapInfo = cMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        byte b = 0;
        // Rates are percentages of shots fired: 30 hits from 50 shots gives 60, and 10 criticals
        // from 50 gives 20.
        float fHitRate = (float)mainPlayer.iHitCount / (float)mainPlayer.iShootCount * 100f;
        float fCriticalRate = (float)mainPlayer.iHitCriticalCount / (float)mainPlayer.iShootCount * 100f;
        // Order decides the case. Dying with a hit rate from 50 up to below 80 is case 1, and it
        // is checked before the map rules, so dying at 60% on a case 2 map still gives case 1.
        if (mainPlayer.bDied && 50f <= fHitRate && fHitRate < 80f)
        {
            b = 1;
        }
        else if (mainPlayer.bDied && fHitRate < 50f || mapInfo.iIndex == 10015 || mapInfo.iIndex == 20015 || mapInfo.iIndex == 30015 || mapInfo.iIndex == 30002 || (!CSingleton<CClient>.Instance.pGameMode.bTimeOver && mapInfo.iIndex == 30006))
        {
            // && binds tighter than ||, so case 2 is a death below 50% hit rate, any of four fixed
            // maps regardless of outcome, or map 30006 when the run did not time out.
            b = 2;
        }
        else if (mainPlayer.bDied && 80f <= fHitRate && fCriticalRate < 50f)
        {
            // Case 3 needs a death with at least 80% hits but under 50% criticals; case 4 is any
            // remaining time-out.
            b = 3;
        }
        else if (CSingleton<CClient>.Instance.pGameMode.bTimeOver)
        {
            b = 4;
        }
        if (b != 0)
        {
            // This name has no suffix, and the popup is not passed to AddPopupUI. An already open
            // copy is left as it is, but the method still returns true.
            string strChildName = "popup_Fail_yes_no(Clone)";
            if (pUI.GetUI(strChildName) == null)
            {
                GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Fail_yes_no"));
                pUI.AddDynamicUI(gameObject.transform, "Anchor", string.Empty);
                // Each case rebinds both buttons to pUI and sets the OK label to a fixed string;
                // only the OK function and its label text differ between cases.
                switch (b)
                {
                    case 1:
                        pUI.EditButtonLinkScript("Btt_popup_fail_ok", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_ok", "EH_btn_GoInvenBow", UIButtonMessage.Trigger.OnClick);
                        pUI.EditUILabelText("txt_ok_popup_ok", "상점으로 가기");
                        pUI.EditButtonLinkScript("Btt_popup_fail_no", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_no", strLaterSceneFunc, UIButtonMessage.Trigger.OnClick);
                        break;
                    case 2:
                        pUI.EditButtonLinkScript("Btt_popup_fail_ok", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_ok", "EH_btn_GoInvenArmor", UIButtonMessage.Trigger.OnClick);
                        pUI.EditUILabelText("txt_ok_popup_ok", "상점으로 가기");
                        pUI.EditButtonLinkScript("Btt_popup_fail_no", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_no", strLaterSceneFunc, UIButtonMessage.Trigger.OnClick);
                        break;
                    case 3:
                        pUI.EditButtonLinkScript("Btt_popup_fail_ok", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_ok", "EH_btn_GoShopGacha", UIButtonMessage.Trigger.OnClick);
                        pUI.EditUILabelText("txt_ok_popup_ok", "장비 구입");
                        pUI.EditButtonLinkScript("Btt_popup_fail_no", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_no", strLaterSceneFunc, UIButtonMessage.Trigger.OnClick);
                        break;
                    case 4:
                        pUI.EditButtonLinkScript("Btt_popup_fail_ok", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_ok", "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);
                        pUI.EditUILabelText("txt_ok_popup_ok", "장신구 구입");
                        pUI.EditButtonLinkScript("Btt_popup_fail_no", pUI, UIButtonMessage.Trigger.OnClick);
                        pUI.EditButtonLinkFunction("Btt_popup_fail_no", strLaterSceneFunc, UIButtonMessage.Trigger.OnClick);
                        break;
                }
                // Exactly one of the four content labels is shown, the one matching b.
                pUI.ActiveUI("txt_popup_fail_contents01", b == 1, false);
                pUI.ActiveUI("txt_popup_fail_contents02", b == 2, false);
                pUI.ActiveUI("txt_popup_fail_contents03", b == 3, false);
                pUI.ActiveUI("txt_popup_fail_contents04", b == 4, false);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// When the user has live items, ensures the live-item panel for the current scene exists. It
    /// then fills up to ten slots, use_item_set1 to use_item_set10, from lstLiveItem. Slots for
    /// items with time left get the remaining time, an icon and press and release handlers; other
    /// slots are hidden. The character scene, the main scene and all other scenes use different
    /// prefabs, and the character one goes under main_Panel instead of Anchor.
    /// </summary>
    public void UseItemPanel(CUI pUI)
    {
        bool bLiveItem = CSingleton<CClient>.Instance.pUser.pUserInfo.IsLiveItem(false);
        if (bLiveItem)
        {
            if (pUI.strThisScene == CDefine.strSceneCharacter)
            {
                if (pUI.GetUI("use_item03_panel(Clone)") == null)
                {
                    GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/use_item03_panel"));
                    pUI.AddDynamicUI(gameObject.transform, "main_Panel", string.Empty);
                }
            }
            else if (pUI.strThisScene == CDefine.strSceneMain)
            {
                if (pUI.GetUI("use_item_panel(Clone)") == null)
                {
                    GameObject pMainPanel = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/use_item_panel"));
                    pUI.AddDynamicUI(pMainPanel.transform, "Anchor", string.Empty);
                }
            }
            else if (pUI.GetUI("use_item02_panel(Clone)") == null)
            {
                GameObject pOtherPanel = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/use_item02_panel"));
                pUI.AddDynamicUI(pOtherPanel.transform, "Anchor", string.Empty);
            }
        }
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // Slot names are 1-based, so list index b maps to use_item_set(b+1); list entries past the
        // tenth are not shown.
        for (byte b = 0; b < 10; b += 1)
        {
            // Slots beyond the list's length, or with zero or negative seconds, fall to the else
            // branch and are hidden if active.
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem.Count > (int)b && CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond > 0)
            {
                if (!pUI.GetActiveUI(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                })))
                {
                    pUI.ActiveUI(pUI.SbString(new object[]
                    {
                        "use_item_set",
                        b + 1
                    }), true, false);
                }
                string newText = CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond.ToString();
                // Remaining time is shown in the largest unit it exceeds, rounded down. For
                // example, 90000 s gives 1D and 7200 s gives 2H. Exactly 3600 s gives 60M because
                // the test is strict, and 45 s stays as the bare number 45.
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond > 86400)
                {
                    newText = pUI.SbString(new object[]
                    {
                        Mathf.FloorToInt((float)CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond / 86400f),
                        "D"
                    });
                }
                else if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond > 3600)
                {
                    newText = pUI.SbString(new object[]
                    {
                        Mathf.FloorToInt((float)CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond / 3600f),
                        "H"
                    });
                }
                else if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond > 60)
                {
                    newText = pUI.SbString(new object[]
                    {
                        Mathf.FloorToInt((float)CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iSecond / 60f),
                        "M"
                    });
                }
                pUI.EditUILabelText(pUI.SbString(new object[]
                {
                    "use_item_time",
                    b + 1
                }), newText);
                // Potions use the item's own icon from its etc info. Other live items use a buff
                // sprite picked by live type, or an empty sprite name for any type not listed.
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].eSection == stLiveItem.e_Section.potion)
                {
                    stEtcInfo etcInfo = cItemControl.GetEtcInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].iItemIndex);
                    pUI.EditUISprite(pUI.SbString(new object[]
                    {
                        "use_item_icon",
                        b + 1
                    }), etcInfo.strIcon);
                }
                else
                {
                    string sprite = string.Empty;
                    switch (CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b].eLiveType)
                    {
                        case stLiveItem.e_LiveType.defenceup:
                            sprite = "buff_armor";
                            break;
                        case stLiveItem.e_LiveType.attackup:
                            sprite = "buff_attack";
                            break;
                        case stLiveItem.e_LiveType.cooldown:
                            sprite = "buff_cooltime";
                            break;
                        case stLiveItem.e_LiveType.critical:
                            sprite = "buff_critical";
                            break;
                        case stLiveItem.e_LiveType.expup:
                            sprite = "buff_exp";
                            break;
                        case stLiveItem.e_LiveType.goldup:
                            sprite = "buff_gold";
                            break;
                        case stLiveItem.e_LiveType.hpmaxup:
                            sprite = "buff_HP";
                            break;
                    }
                    pUI.EditUISprite(pUI.SbString(new object[]
                    {
                        "use_item_icon",
                        b + 1
                    }), sprite);
                }
                // Press and release are bound separately, to EH_btn_press_liveitem and
                // EH_btn_release_liveitem, and the item itself is attached as the press data.
                pUI.EditButtonLinkScript(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                }), pUI, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkFunction(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                }), "EH_btn_press_liveitem", UIButtonMessage.Trigger.OnPress);
                pUI.SetUIData(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                }), CSingleton<CClient>.Instance.pUser.pUserInfo.lstLiveItem[(int)b], UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkScript(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                }), pUI, UIButtonMessage.Trigger.OnRelease);
                pUI.EditButtonLinkFunction(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                }), "EH_btn_release_liveitem", UIButtonMessage.Trigger.OnRelease);
            }
            else if (pUI.GetActiveUI(pUI.SbString(new object[]
            {
                "use_item_set",
                b + 1
            })))
            {
                pUI.ActiveUI(pUI.SbString(new object[]
                {
                    "use_item_set",
                    b + 1
                }), false, false);
            }
        }
        // Records the live-item count once the slot pass is done.
        this.iUseItemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.LiveItemCount(false);
    }

    /// <summary>
    /// Refreshes the ad countdown labels, the ad buttons and the life refill timer, at most once
    /// per second of Time.time unless bForce is set. Countdown labels for the cash, point and gold
    /// purchase popups are shown only while that popup is open and a wait remains. The side label
    /// shows whenever a wait remains.
    /// </summary>
    public void AdTimeUpdate(CUI pUI, bool bForce)
    {
        if (!bForce && Time.time < this.m_fAdUpdateTime)
        {
            return;
        }
        // The next allowed refresh is set one second ahead before the refresh body runs.
        this.m_fAdUpdateTime = Time.time + 1f;
        int iAdWaitSeconds = CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime();
        // Minutes and seconds are padded to two digits: 125 s gives 02 and 05, shown as 02:05.
        // Minutes above 99 keep all their digits.
        string strAdMinutes = (iAdWaitSeconds / 60).ToString();
        if (strAdMinutes.Length == 1)
        {
            strAdMinutes = "0" + strAdMinutes;
        }
        string strAdSeconds = (iAdWaitSeconds % 60).ToString();
        if (strAdSeconds.Length == 1)
        {
            strAdSeconds = "0" + strAdSeconds;
        }
        // Shows the ads left today out of a fixed 5; with iTodayAdsLifeCount at 2, the label reads
        // (3/5).
        pUI.EditUILabelText("txt_show_ADpop_num", pUI.SbString(new object[]
        {
            "(",
            5 - CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount,
            "/",
            5,
            ")"
        }));
        if (pUI.GetPopupUI(CChildUI.EChildID.buyCash) != null)
        {
            pUI.ActiveUI("txt_show_AD_time3", iAdWaitSeconds > 0, false);
        }
        else
        {
            pUI.ActiveUI("txt_show_AD_time3", false, false);
        }
        if (pUI.GetPopupUI(CChildUI.EChildID.buyPoint) != null)
        {
            pUI.ActiveUI("txt_show_AD_time4", iAdWaitSeconds > 0, false);
        }
        else
        {
            pUI.ActiveUI("txt_show_AD_time4", false, false);
        }
        if (pUI.GetPopupUI(CChildUI.EChildID.buyGold) != null)
        {
            pUI.ActiveUI("txt_show_AD_time5", iAdWaitSeconds > 0, false);
        }
        else
        {
            pUI.ActiveUI("txt_show_AD_time5", false, false);
        }
        // The side label's name is built by joining txt_show_AD_time3 and side.
        pUI.ActiveUI(pUI.SbString(new object[]
        {
            "txt_show_AD_time3",
            "side"
        }), iAdWaitSeconds > 0, false);
        if (iAdWaitSeconds > 0)
        {
            pUI.EditUILabelText("txt_show_AD_time3", pUI.SbString(new object[]
            {
                strAdMinutes,
                ":",
                strAdSeconds
            }));
            pUI.EditUILabelText("txt_show_AD_time4", pUI.SbString(new object[]
            {
                strAdMinutes,
                ":",
                strAdSeconds
            }));
            pUI.EditUILabelText("txt_show_AD_time5", pUI.SbString(new object[]
            {
                strAdMinutes,
                ":",
                strAdSeconds
            }));
            pUI.EditUILabelText(pUI.SbString(new object[]
            {
                "txt_show_AD_time3",
                "side"
            }), pUI.SbString(new object[]
            {
                strAdMinutes,
                ":",
                strAdSeconds
            }));
            // While a wait remains, the three ad buttons and the side button are disabled. Each
            // one is changed only when its state differs, so repeated refreshes make no extra
            // calls.
            if (pUI.GetUIButtonEnabled("Btt_show_ADpop_menu03"))
            {
                pUI.SetUIButtonEnabled("Btt_show_ADpop_menu03", false, false);
            }
            if (pUI.GetUIButtonEnabled("Btt_show_ADpop_menu04"))
            {
                pUI.SetUIButtonEnabled("Btt_show_ADpop_menu04", false, false);
            }
            if (pUI.GetUIButtonEnabled("Btt_show_ADpop_menu05"))
            {
                pUI.SetUIButtonEnabled("Btt_show_ADpop_menu05", false, false);
            }
            if (pUI.GetUIButtonEnabled(pUI.SbString(new object[]
            {
                "Btt_show_ADpop_menu03",
                "side"
            })))
            {
                pUI.SetUIButtonEnabled(pUI.SbString(new object[]
                {
                    "Btt_show_ADpop_menu03",
                    "side"
                }), false, false);
            }
        }
        else
        {
            // Once the wait is over, each button is re-enabled only if it is currently disabled.
            if (!pUI.GetUIButtonEnabled("Btt_show_ADpop_menu03"))
            {
                pUI.SetUIButtonEnabled("Btt_show_ADpop_menu03", true, false);
            }
            if (!pUI.GetUIButtonEnabled("Btt_show_ADpop_menu04"))
            {
                pUI.SetUIButtonEnabled("Btt_show_ADpop_menu04", true, false);
                // If today's count is already 5 or more when menu04 is re-enabled, it is tinted
                // gray while staying enabled. This happens only on the transition from disabled.
                if (5 <= CSingleton<CClient>.Instance.pUser.pUserInfo.iTodayAdsLifeCount)
                {
                    pUI.SetColor("Btt_show_ADpop_menu04", Color.gray, true);
                }
            }
            if (!pUI.GetUIButtonEnabled("Btt_show_ADpop_menu05"))
            {
                pUI.SetUIButtonEnabled("Btt_show_ADpop_menu05", true, false);
            }
            if (!pUI.GetUIButtonEnabled(pUI.SbString(new object[]
            {
                "Btt_show_ADpop_menu03",
                "side"
            })))
            {
                pUI.SetUIButtonEnabled(pUI.SbString(new object[]
                {
                    "Btt_show_ADpop_menu03",
                    "side"
                }), true, false);
            }
        }
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CUnitControl cUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        // The life timer is shown only while life is below the rank's cap.
        pUI.ActiveUI("txt_show_life_add_time3", userInfo.iLife < cUnitControl.GetLifeCount(userInfo.sHunterRank), false);
        // The digits of lLifeDateKey must match yyyyMMddHHmmss; otherwise ParseExact throws
        // FormatException.
        DateTime dateTime = DateTime.ParseExact(userInfo.lLifeDateKey.ToString(), "yyyyMMddHHmmss", null);
        DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        TimeSpan timeSpan = serverTime - dateTime;
        // Counts down a 300-second refill from that key to server time: 170 s elapsed leaves 130,
        // shown as [2:10] +1. Seconds under 10 get a leading zero; minutes do not.
        int iLifeMinutes = (300 - (int)timeSpan.TotalSeconds) / 60;
        int iLifeSeconds = (300 - (int)timeSpan.TotalSeconds) % 60;
        string strLifeSeconds = iLifeSeconds.ToString();
        if (iLifeSeconds < 10)
        {
            strLifeSeconds = "0" + iLifeSeconds.ToString();
        }
        pUI.EditUILabelText("txt_show_life_add_time3", pUI.SbString(new object[]
        {
            "[",
            iLifeMinutes.ToString() + ":" + strLifeSeconds,
            "] +1"
        }));
    }

    /// <summary>
    /// The body is empty, so calls have no effect, whatever bInGame is.
    /// </summary>
    public void UseItemUpdate(CUI pUI, bool bInGame = false)
    {
    }
}
