/*
 * Drives a rank point screen with three parts: a tab panel listing the entries of one point type,
 * a detail popup for a single entry, and a reset popup. Start builds or reuses the panel, binds
 * its buttons to handlers in this class by method name, and draws the red-dot marks and the
 * current tab. Update then re-checks the marks at most every 0.1 seconds. The chosen tab is kept
 * in CGlobalUI.eRankPointMenu, and the open detail entry is kept in m_iTempIndex. The upgrade and
 * reset handlers change CUserInfo fields directly, save through CFileControl, and then redraw, so
 * the labels show the new values.
 */
using System.Collections.Generic;
using UnityEngine;

public class CChildRankPointUI : CChildUI
{
#region RankPointMenu
    /// <summary>
    /// Next unscaled time at which RefreshNewMark may run again. Unscaled time keeps the throttle
    /// running even when Time.timeScale is zero.
    /// </summary>
    private float m_fNewMarkUpdateTime = 0.0f;
    void OnDestroy()
    {
    }
    void Awake()
    {
    }
	// Use this for initialization
	public void Start()
    {
        // Every widget of the tab panel is looked up by its base name plus this postfix.
        // RefreshNewMark and RefreshRankPointUI must use the same "_rank" string to find them.
        string strPostfix = "_rank";
        // The panel is created only when no registered copy exists, so calling Start again reuses
        // the open panel and only re-binds its buttons. The lookup name pairs Unity's "(Clone)"
        // suffix from Instantiate with the postfix given to AddDynamicUI.
        if (m_CUI.GetUI("popup_Rank_point_panel(Clone)"+strPostfix) == null)
        {
            GameObject go = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Rank_point_panel"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", strPostfix);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.rankPoint);
        }
        // The close button is bound to m_CUI rather than this, so RemovePopupUI runs on the parent
        // UI object.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strPostfix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strPostfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // Each tab button carries its point type as click data. EH_btn_select_menu reads that type
        // back from the button's name to choose which set to show.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_ability", strPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_ability", strPostfix), "EH_btn_select_menu", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_Rank_point_ability", strPostfix), cRankPoint.e_PointType.ability, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_gender", strPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_gender", strPostfix), "EH_btn_select_menu", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_Rank_point_gender", strPostfix), cRankPoint.e_PointType.gender, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_special", strPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_special", strPostfix), "EH_btn_select_menu", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_Rank_point_special", strPostfix), cRankPoint.e_PointType.special, UIButtonMessage.Trigger.OnClick);

        // 전체 초기화
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_reset", strPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_reset", strPostfix), "EH_btn_reset_rank_point", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_help", strPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_help", strPostfix), "EH_btn_rank_point_help", UIButtonMessage.Trigger.OnClick);

        // bForce skips the 0.1 second throttle, so the marks are right on the first frame rather
        // than after the first Update.
        RefreshNewMark(true);
        RefreshRankPointUI();
	}
    void Update()
    {
        RefreshNewMark();
    }
    /// <summary>
    /// Turns on a tab's red dot when at least one entry of that type can be upgraded right now. An
    /// entry counts only if the hunter rank is high enough, the type gate is not failed, any
    /// required entry has its level, a cost row for the next level exists, and both rank points and
    /// gold cover that cost. With bForce false, the method does nothing until 0.1 seconds have
    /// passed since the last run.
    /// </summary>
    public void RefreshNewMark(bool bForce = false)
    {
        if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
        {
            m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

            CMapControl pMap = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            System.DateTime pNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cShopSaveInfo pSaveInfo = pUserInfo.pShopSaveInfo;

            string strPostfix = "_rank";

            // If the last cleared normal map index equals 1010, all three marks are hidden and the
            // per-type check is skipped entirely. The marks are only toggled when their parent
            // object is active.
            int iMapIndex = pMap.GetLastClearMapInfo(stMapInfo.e_Type.normal);
            if (iMapIndex == 1010)
            {
                if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_Rank_point_ability", strPostfix)))
                    m_CUI.ActiveUI(m_CUI.SbString("new_mark_Rank_point_ability", strPostfix), false);
                if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_Rank_point_gender", strPostfix)))
                    m_CUI.ActiveUI(m_CUI.SbString("new_mark_Rank_point_gender", strPostfix), false);
                if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_Rank_point_special", strPostfix)))
                    m_CUI.ActiveUI(m_CUI.SbString("new_mark_Rank_point_special", strPostfix), false);
                return;
            }

            CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
            cRankPointValue pValue = null;
            // Steps through every type value from ability up to, but not including, 4. Only
            // ability, gender and special have a case in the switch below, so any other value in
            // that range computes bAble without showing it anywhere.
            for (int iType = (int)cRankPoint.e_PointType.ability; iType < 4; ++iType)
            {
                // bCheck, bLimit and bAble restart for each type. bCheck makes sure the type gate
                // is evaluated only once, using the first non-null entry in the list.
                bool bCheck = false;
                bool bLimit = false;
                bool bAble = false;
                List<cRankPointValue> pValueList = pAdvanceControl.GetRankPointValueByType((cRankPoint.e_PointType)iType);
                for (int i = 0; i < pValueList.Count; ++i)
                {
                    pValue = pValueList[i];

                    if (pValue == null)
                        continue;

                    bool bRed = true;
                    if (pUserInfo.sHunterRank < pValue.sConditionHunterRank)
                        bRed = false;

                    // The type gate compares the player's total points in the referenced type
                    // against iConditionPoint. Once bLimit is set, it stays set for every later
                    // entry of this type, so no entry of the type can light the mark.
                    if (bCheck == false)
                    {
                        bCheck = true;
                        if (0 != pValue.iConditionType)
                        {
                            cRankPointValue pLimitValue = pAdvanceControl.GetRankPointValue(pValue.iConditionType);
                            if (pLimitValue != null)
                            {
                                if (pUserInfo.GetTotalRankPoint(pLimitValue.ePointType) < pValue.iConditionPoint)
                                {
                                    bLimit = true;
                                }
                            }
                        }
                    }

                    if (bLimit)
                        bRed = false;

                    if (!bLimit)
                    {
                        // A required entry, when the lookup finds it, must already be at
                        // btConditionLevel or above. For example, a required level of 3 with a
                        // current level of 2 blocks this entry.
                        cRankPointValue pConditionValue = pAdvanceControl.GetRankPointValue(pValue.iConditionIndex);
                        if (pConditionValue != null)
                        {
                            byte btLevel = pUserInfo.GetRankPointLevel(pValue.iConditionIndex);
                            if (btLevel < pValue.btConditionLevel)
                            {
                                bRed = false;
                            }
                        }
                    }

                    if (bRed)
                    {
                        // Looks up the cost of the next level, which is the current level + 1. A
                        // null row leaves the entry unmarked, and this is also how a level with no
                        // further row stops counting as upgradeable.
                        cRankPoint pPoint = pAdvanceControl.GetRankPoint(pValue.ePointType, (byte)(pUserInfo.GetRankPointLevel(pValue.iIndex) + 1));
                        if (pPoint != null)
                        {
                            if (pPoint.btPoint > pUserInfo.iRankPoint || pPoint.iGold > pUserInfo.iGold)
                                bRed = false;
                            else
                            {
                                bAble = true;
                                bRed = true;
                                // One affordable entry is enough to show the mark, so the rest of
                                // this type's list is skipped.
                                break;
                            }
                        }
                        else
                            bRed = false;
                    }
                }

                // The mark is shown or hidden only when its parent object is active, so this loop
                // never forces a hidden tab's dot into view.
                switch (iType)
                {
                    case (int)cRankPoint.e_PointType.ability:
                        {
                            if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_Rank_point_ability", strPostfix)))
                                m_CUI.ActiveUI(m_CUI.SbString("new_mark_Rank_point_ability", strPostfix), bAble);
                        }
                        break;
                    case (int)cRankPoint.e_PointType.gender:
                        {
                            if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_Rank_point_gender", strPostfix)))
                                m_CUI.ActiveUI(m_CUI.SbString("new_mark_Rank_point_gender", strPostfix), bAble);
                        }
                        break;
                    case (int)cRankPoint.e_PointType.special:
                        {
                            if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_Rank_point_special", strPostfix)))
                                m_CUI.ActiveUI(m_CUI.SbString("new_mark_Rank_point_special", strPostfix), bAble);
                        }
                        break;
                }
            }
        }
    }
    /// <summary>
    /// The clicked button's GameObject arrives as data, and its name is the key for the point type
    /// stored by SetUIData in Start. A button with no data is ignored.
    /// </summary>
    void EH_btn_select_menu(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        cRankPoint.e_PointType iIndex = (cRankPoint.e_PointType)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // Clicking the tab that is already active returns here, so the list is not rebuilt for
        // nothing.
        if (CSingleton<CGlobalUI>.Instance.eRankPointMenu == iIndex)
            return;

        CSingleton<CGlobalUI>.Instance.eRankPointMenu = iIndex;
        RefreshRankPointUI();
    }
    /// <summary>
    /// Draws the current tab from CGlobalUI.eRankPointMenu. It switches the three sets and their
    /// highlight sprites, shows the spendable rank points, and fills one slot per entry with its
    /// lock, its level text and a button that opens the detail popup. The slot widgets are named as
    /// prefix + btSlot + postfix, so each entry's btSlot must match a slot in the panel.
    /// </summary>
    void RefreshRankPointUI()
    {
        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strPostfix = "_rank";

        m_CUI.ActiveUI(m_CUI.SbString("Ability_set", strPostfix), (CSingleton<CGlobalUI>.Instance.eRankPointMenu == cRankPoint.e_PointType.ability));
        m_CUI.ActiveUI(m_CUI.SbString("Gender_set", strPostfix), (CSingleton<CGlobalUI>.Instance.eRankPointMenu == cRankPoint.e_PointType.gender));
        m_CUI.ActiveUI(m_CUI.SbString("Special_set", strPostfix), (CSingleton<CGlobalUI>.Instance.eRankPointMenu == cRankPoint.e_PointType.special));

        m_CUI.ActiveUI(m_CUI.SbString("sprite_Rank_point_ability", strPostfix), (CSingleton<CGlobalUI>.Instance.eRankPointMenu == cRankPoint.e_PointType.ability));
        m_CUI.ActiveUI(m_CUI.SbString("sprite_Rank_point_gender", strPostfix), (CSingleton<CGlobalUI>.Instance.eRankPointMenu == cRankPoint.e_PointType.gender));
        m_CUI.ActiveUI(m_CUI.SbString("sprite_Rank_point_special", strPostfix), (CSingleton<CGlobalUI>.Instance.eRankPointMenu == cRankPoint.e_PointType.special));

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        m_CUI.EditUILabelText(m_CUI.SbString("txt_Rank_point", strPostfix), m_CUI.SbString(pLang.GetText(20001879), " : ", m_CUI.InsertComma(pUserInfo.iRankPoint.ToString())));

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        List<cRankPointValue> pValueList = pAdvanceControl.GetRankPointValueByType(CSingleton<CGlobalUI>.Instance.eRankPointMenu);
        // These start on the ability names and are changed only for gender and special. Any other
        // menu value would therefore draw with the ability widget names.
        string strPrefix = "Ability";
        string strText = "txt_Ability_num";
        string strLock = "Ability_lock";
        switch (CSingleton<CGlobalUI>.Instance.eRankPointMenu)
        {
            case cRankPoint.e_PointType.gender: strPrefix = "Gender"; strText = "txt_Gender_num"; strLock = "Gender_lock"; break;
            case cRankPoint.e_PointType.special: strPrefix = "Special"; strText = "txt_Special_num"; strLock = "Special_lock"; break;
        }
        // Here bLimit only marks that the lock-text block has already run. That block runs once,
        // for the first non-null entry. bWarning records whether that entry's type gate failed,
        // and it then blocks every later entry.
        bool bLimit = false;
        bool bWarning = false;
        cRankPointValue pValue = null;
        for (int i = 0; i < pValueList.Count; ++i)
        {
            pValue = pValueList[i];

            if (pValue == null)
                continue;

            bool bRed = true;
            if (pUserInfo.sHunterRank < pValue.sConditionHunterRank)
                bRed = false;

            if (bLimit == false)
            {
                bLimit = true;
                // A failed type gate writes the shared lock label in red, naming the required type
                // and the needed total. It takes priority over the hunter rank message below.
                if (0 != pValue.iConditionType)
                {
                    cRankPointValue pLimitValue = pAdvanceControl.GetRankPointValue(pValue.iConditionType);
                    if (pLimitValue != null)
                    {
                        if (pUserInfo.GetTotalRankPoint(pLimitValue.ePointType) < pValue.iConditionPoint)
                        {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_lock_Rank_point", strPostfix), m_CUI.SbString(pLang.GetText(20001887), " : ", pLang.GetText(20001889).Replace("[value1]", pLang.GetText(pLimitValue.iCodeName2)).Replace("[value2]", m_CUI.InsertComma(pValue.iConditionPoint.ToString()))));
                            m_CUI.SetColor(m_CUI.SbString("txt_lock_Rank_point", strPostfix), Color.red);
                            bWarning = true;
                        }
                    }
                }
                if (bWarning == false && pUserInfo.sHunterRank < pValue.sConditionHunterRank)
                {
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_lock_Rank_point", strPostfix), m_CUI.SbString(pLang.GetText(20001887), " : ", pLang.GetText(20001888).Replace("[value]", m_CUI.InsertComma(pValue.sConditionHunterRank.ToString()))));
                    m_CUI.SetColor(m_CUI.SbString("txt_lock_Rank_point", strPostfix), Color.red);
                }
                else if (bWarning == false)
                {
                    // When neither gate fails, the label shows the first entry's type name
                    // together with the player's current total in that type, in its original
                    // color.
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_lock_Rank_point", strPostfix), pLang.GetText(20001889).Replace("[value1]", pLang.GetText(pValue.iCodeName2)).Replace("[value2]", m_CUI.InsertComma(pUserInfo.GetTotalRankPoint(pValue.ePointType).ToString())));
                    m_CUI.RevertOriginalColor(m_CUI.SbString("txt_lock_Rank_point", strPostfix));
                }
            }

            if (bWarning)
                bRed = false;

            if (!bWarning)
            {
                cRankPointValue pConditionValue = pAdvanceControl.GetRankPointValue(pValue.iConditionIndex);
                if (pConditionValue != null)
                {
                    byte btLevel = pUserInfo.GetRankPointLevel(pValue.iConditionIndex);
                    if (btLevel < pValue.btConditionLevel)
                    {
                        bRed = false;
                    }
                }
            }

            // The lock overlay of a slot shows whenever the entry fails a hunter rank, type or
            // required-level condition. Affordability is not part of this check, unlike in
            // RefreshNewMark.
            m_CUI.ActiveUI(m_CUI.SbString(strLock, pValue.btSlot, strPostfix), bRed == false);
            {
                byte btLevel = pUserInfo.GetRankPointLevel(pValue.iIndex);
                // Shows the level as current/max, for example "2/5".
                m_CUI.EditUILabelText(m_CUI.SbString(strText, pValue.btSlot, strPostfix), m_CUI.SbString(btLevel, "/", pValue.btMaxLevel));

                // Each slot button stores its entry's iIndex as click data, which
                // EH_btn_select_detail passes on to RefreshDetailUI.
                m_CUI.EditButtonLinkScript(m_CUI.SbString(strPrefix, pValue.btSlot, strPostfix), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString(strPrefix, pValue.btSlot, strPostfix), "EH_btn_select_detail", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString(strPrefix, pValue.btSlot, strPostfix), pValue.iIndex, UIButtonMessage.Trigger.OnClick);

                // The tab help label is set again on every pass, so it ends up showing the
                // iCodeExplain2 of the last non-null entry.
                m_CUI.EditUILabelText(m_CUI.SbString("txt_tab_help", strPostfix), pValue.iCodeExplain2);
            }
        }
    }
    /// <summary>
    /// Reads the entry index stored on the clicked slot button and opens or refreshes the detail
    /// popup for it. A button with no data is ignored.
    /// </summary>
    void EH_btn_select_detail(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        RefreshDetailUI(iIndex);
    }
    /// <summary>
    /// Fills the detail popup for one entry: its icon and texts, the condition lines with their
    /// colors, the current and next bonus values, the next level's costs, and the upgrade button.
    /// It returns before doing anything if the index has no entry, so m_iTempIndex keeps the last
    /// valid index. The popup is created once and reused, like the main panel.
    /// </summary>
    void RefreshDetailUI(int iIndex)
    {
        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        cRankPointValue pValue = pAdvanceControl.GetRankPointValue(iIndex);
        if (pValue == null)
            return;

        // Saved before any drawing so that ResetDisplay can redraw this same entry later.
        m_iTempIndex = iIndex;

        string strPostfix = "_detail";
        if (m_CUI.GetUI("popup_Rank_point_detail_panel(Clone)"+strPostfix) == null)
        {
            GameObject go = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Rank_point_detail_panel"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", strPostfix);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.none);
        }
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_detail_close", strPostfix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_detail_close", strPostfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUISprite(m_CUI.SbString("Rank_point_detail_image", strPostfix), pValue.strIcon);
        if (pValue.bColor)
            m_CUI.SetColor(m_CUI.SbString("Rank_point_detail_image", strPostfix), new Color(1, (float)152 / (float)255, (float)152 / (float)255));
        
        m_CUI.EditUILabelText(m_CUI.SbString("popup_Rank_point_detail_Title", strPostfix), pValue.iCodeName);
        m_CUI.EditUILabelText(m_CUI.SbString("popup_Rank_point_detail_help", strPostfix), pValue.iCodeExplain);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        m_CUI.EditUILabelText(m_CUI.SbString("txt_gold_rank_point", strPostfix), m_CUI.InsertComma(pUserInfo.iGold.ToString()));

        bool bAble = true;
        // The hunter rank condition line is always written. It turns green when met and keeps its
        // original color when not, and in that case the upgrade is blocked.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_rank_point_limit_2", strPostfix), pLang.GetText(20001888).Replace("[value]", m_CUI.InsertComma(pValue.sConditionHunterRank.ToString())));
        if (pUserInfo.sHunterRank < pValue.sConditionHunterRank)
        {
            bAble = false;
            m_CUI.RevertOriginalColor(m_CUI.SbString("txt_rank_point_limit_2", strPostfix));
        }
        else
        {
            m_CUI.SetColor(m_CUI.SbString("txt_rank_point_limit_2", strPostfix), Color.green);
        }

        bool bWarning = false;
        // The type gate and the required-entry condition share the txt_rank_point_limit_3 label.
        // When the type gate passes, a required entry found below overwrites this text, so the
        // label shows the last condition that was checked.
        if (0 != pValue.iConditionType)
        {
            cRankPointValue pPointValue = pAdvanceControl.GetRankPointValue(pValue.iConditionType);
            if (pPointValue != null)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_rank_point_limit_3", strPostfix), m_CUI.SbString(pLang.GetText(20001889).Replace("[value1]", pLang.GetText(pPointValue.iCodeName2)).Replace("[value2]", m_CUI.InsertComma(pValue.iConditionPoint.ToString()))));
                if (pUserInfo.GetTotalRankPoint(pPointValue.ePointType) < pValue.iConditionPoint)
                {
                    bAble = false;
                    bWarning = true;
                }
            }
        }

        // The required-entry check is skipped once the type gate has failed, so the label keeps
        // the type gate text and its warning.
        if (!bWarning)
        {
            cRankPointValue pConditionValue = pAdvanceControl.GetRankPointValue(pValue.iConditionIndex);
            if (pConditionValue != null)
            {
                byte btLevel = pUserInfo.GetRankPointLevel(pValue.iConditionIndex);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_rank_point_limit_3", strPostfix), m_CUI.SbString(pLang.GetText(20001890).Replace("[value1]", pLang.GetText(pConditionValue.iCodeName)).Replace("[value2]", m_CUI.InsertComma(pValue.btConditionLevel.ToString()))));
                if (btLevel < pValue.btConditionLevel)
                {
                    bAble = false;
                    bWarning = true;
                }
            }
        }

        // The shared condition line is visible only if the entry has a type gate or a required
        // entry, meaning either field is nonzero.
        m_CUI.ActiveUI(m_CUI.SbString("txt_rank_point_limit_3", strPostfix), (pValue.iConditionType != 0 || pValue.iConditionIndex != 0));
        if (bWarning)
        {
            m_CUI.RevertOriginalColor(m_CUI.SbString("txt_rank_point_limit_3", strPostfix));
        }
        else
        {
            m_CUI.SetColor(m_CUI.SbString("txt_rank_point_limit_3", strPostfix), Color.green);
        }

        m_CUI.ActiveUI(m_CUI.SbString("rank_point_lock", strPostfix), (bAble == false));
        m_CUI.ActiveUI(m_CUI.SbString("rank_point_limit_set", strPostfix), (bAble == false));

        // btState is the current level. The upgrade set needs both all conditions met and a level
        // below max. The max set and the centre info label appear only when the level equals
        // btMaxLevel.
        byte btState = pUserInfo.GetRankPointLevel(pValue.iIndex);
        m_CUI.ActiveUI(m_CUI.SbString("rank_point_upgrade_set", strPostfix), (bAble == true && btState < pValue.btMaxLevel));
        m_CUI.ActiveUI(m_CUI.SbString("rank_point_upgrade_state_set", strPostfix), (btState < pValue.btMaxLevel));
        m_CUI.ActiveUI(m_CUI.SbString("rank_point_max_set", strPostfix), (btState == pValue.btMaxLevel));
        m_CUI.ActiveUI(m_CUI.SbString("popup_Rank_point_info_center", strPostfix), (btState == pValue.btMaxLevel));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_Rank_point_detail_num", strPostfix), m_CUI.SbString(pLang.GetText(10000183), " : ", btState, "/", pValue.btMaxLevel));

        string strValue = string.Empty;
        // The shown bonus is level times the per-level value. For example, a value of 0.5 at level
        // 3 gives 1.5.
        float fCurFinalValue = btState * pValue.fBuffValue;
        switch (pValue.eBuffType)
        {
            // Flat stats are rounded to a whole number and given thousands separators.
            case cRankPointValue.e_BuffType.skill_point:
            case cRankPointValue.e_BuffType.attack_factor:
            case cRankPointValue.e_BuffType.deffence_factor:
            case cRankPointValue.e_BuffType.hp_factor:
            case cRankPointValue.e_BuffType.attack:
            case cRankPointValue.e_BuffType.deffence:
            case cRankPointValue.e_BuffType.hp:
                {
                    strValue = CDefine.ToHalfAdjust(fCurFinalValue, 0).ToString();
                    strValue = m_CUI.InsertComma(strValue);
                }
                break;
            // Percent stats keep one decimal place only when the per-level value has a "." in its
            // default ToString form. Then "%" is added. For example, 0.5 at level 3 gives 1.5 with
            // one decimal, while 2 at level 3 gives 6 with none.
            case cRankPointValue.e_BuffType.skill_luck:
            case cRankPointValue.e_BuffType.skill_cooltime:
            case cRankPointValue.e_BuffType.skill_attack:
            case cRankPointValue.e_BuffType.damage_reduce:
            case cRankPointValue.e_BuffType.damage_inc:
            case cRankPointValue.e_BuffType.avoid_damage_reduce:
            case cRankPointValue.e_BuffType.critical:
            case cRankPointValue.e_BuffType.critical_damage:
                {
                    if (pValue.fBuffValue.ToString().Contains("."))
                        strValue = CDefine.ToHalfAdjust(fCurFinalValue, 1).ToString();
                    else
                        strValue = CDefine.ToHalfAdjust(fCurFinalValue, 0).ToString();
                    strValue = m_CUI.InsertComma(strValue);
                    strValue += "%";
                }
                break;
        }

        string strRightValue = string.Empty;
        // The next-level bonus uses the same formula with level + 1. With 0.5 per level at level 3
        // this gives 2, formatted by the same rules as above.
        float fNextFinalValue = (btState + 1) * pValue.fBuffValue;
        switch (pValue.eBuffType)
        {
            case cRankPointValue.e_BuffType.skill_point:
            case cRankPointValue.e_BuffType.attack_factor:
            case cRankPointValue.e_BuffType.deffence_factor:
            case cRankPointValue.e_BuffType.hp_factor:
            case cRankPointValue.e_BuffType.attack:
            case cRankPointValue.e_BuffType.deffence:
            case cRankPointValue.e_BuffType.hp:
                {
                    strRightValue = CDefine.ToHalfAdjust(fNextFinalValue, 0).ToString();
                    strRightValue = m_CUI.InsertComma(strRightValue);
                }
                break;
            case cRankPointValue.e_BuffType.skill_luck:
            case cRankPointValue.e_BuffType.skill_cooltime:
            case cRankPointValue.e_BuffType.skill_attack:
            case cRankPointValue.e_BuffType.damage_reduce:
            case cRankPointValue.e_BuffType.damage_inc:
            case cRankPointValue.e_BuffType.avoid_damage_reduce:
            case cRankPointValue.e_BuffType.critical:
            case cRankPointValue.e_BuffType.critical_damage:
                {
                    if (pValue.fBuffValue.ToString().Contains("."))
                        strRightValue = CDefine.ToHalfAdjust(fNextFinalValue, 1).ToString();
                    else
                        strRightValue = CDefine.ToHalfAdjust(fNextFinalValue, 0).ToString();
                    strRightValue = m_CUI.InsertComma(strRightValue);
                    strRightValue += "%";
                }
                break;
        }

        // A cost row for the next level means a further upgrade is possible. Each cost turns red
        // when the player cannot pay it, and the OK button is bound with the entry's index.
        cRankPoint pNextPoint = pAdvanceControl.GetRankPoint(pValue.ePointType, (byte)(pUserInfo.GetRankPointLevel(pValue.iIndex) + 1));
        if (pNextPoint != null)
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_Rank_point_detail_gold_num", strPostfix), m_CUI.InsertComma(pNextPoint.iGold.ToString()));
            if (pNextPoint.iGold > pUserInfo.iGold)
                m_CUI.SetColor(m_CUI.SbString("txt_Rank_point_detail_gold_num", strPostfix), Color.red);
            else
                m_CUI.RevertOriginalColor(m_CUI.SbString("txt_Rank_point_detail_gold_num", strPostfix));
            m_CUI.EditUILabelText(m_CUI.SbString("txt_Rank_point_use_num", strPostfix), m_CUI.InsertComma(pNextPoint.btPoint.ToString()));
            if (pNextPoint.btPoint > pUserInfo.iRankPoint)
                m_CUI.SetColor(m_CUI.SbString("txt_Rank_point_use_num", strPostfix), Color.red);
            else
                m_CUI.RevertOriginalColor(m_CUI.SbString("txt_Rank_point_use_num", strPostfix));

            m_CUI.EditUILabelText(m_CUI.SbString("popup_Rank_point_info_left", strPostfix), m_CUI.SbString(pLang.GetText(pValue.iCodeName), " ", strValue));
            m_CUI.EditUILabelText(m_CUI.SbString("popup_Rank_point_info_right", strPostfix), m_CUI.SbString(pLang.GetText(pValue.iCodeName), " ", strRightValue));

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_detail_ok", strPostfix), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_detail_ok", strPostfix), "EH_btn_upgrade_ok", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_Rank_point_detail_ok", strPostfix), iIndex, UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            // With no next-level row, only the centre label is filled with the current bonus, and
            // the OK button is not re-bound.
            m_CUI.EditUILabelText(m_CUI.SbString("popup_Rank_point_info_center", strPostfix), m_CUI.SbString(pLang.GetText(pValue.iCodeName), " ", strValue));
        }
    }
    /// <summary>
    /// Performs one level upgrade for the entry stored on the OK button. It first checks the
    /// next-level cost row, the hunter rank, the required-entry level, the rank points and the
    /// gold, in that order. Only after all of these pass does it change the user data, save, and
    /// redraw both the list and the detail popup.
    /// </summary>
    void EH_btn_upgrade_ok(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        cRankPointValue pValue = pAdvanceControl.GetRankPointValue(iIndex);
        if (pValue == null)
            return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cRankPoint pPoint = pAdvanceControl.GetRankPoint(pValue.ePointType, (byte)(pUserInfo.GetRankPointLevel(pValue.iIndex) + 1));
        if (pPoint == null)
            return;

        // A hunter rank requirement of 0 is treated as none. The required-entry check below
        // likewise skips when iConditionIndex is 0.
        if (pValue.sConditionHunterRank != 0 && pUserInfo.sHunterRank < pValue.sConditionHunterRank)
            return;

        byte btState = pUserInfo.GetRankPointLevel(pValue.iConditionIndex);
        if (pValue.iConditionIndex != 0 && pValue.btConditionLevel > btState)
            return;

        // Missing rank points shows a center system message. Missing gold opens the need-gold
        // popup instead.
        if (pPoint.btPoint > pUserInfo.iRankPoint)
        {
            CSystemMessageControl pSystem = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystem.Add(E_SYS_MESSAGE.centerItem, 2, pLang.GetText(20001886));
            return;
        }

        if (pPoint.iGold > CSingleton<CClient>.Instance.pUser.pUserInfo.iGold)
        {
            m_CUI.OpenNeedGoldPopup();
            return;
        }

        // The level rises before the costs are taken. The skill point limit further down reads the
        // stats after this upgrade, so it already includes the new level.
        pUserInfo.UpgradeRankPointLevel(iIndex);

        string strPostfix = "_detail";
        // Makes the bonus and level labels pulse for 0.5 seconds.
        m_CUI.AddImpactUI(m_CUI.SbString("popup_Rank_point_info_left", strPostfix), 0, 0.5f);
        m_CUI.AddImpactUI(m_CUI.SbString("popup_Rank_point_info_right", strPostfix), 0, 0.5f);
        m_CUI.AddImpactUI(m_CUI.SbString("popup_Rank_point_info_center", strPostfix), 0, 0.5f);
        m_CUI.AddImpactUI(m_CUI.SbString("txt_Rank_point_detail_num", strPostfix), 0, 0.5f);

        pUserInfo.iRankPoint -= pPoint.btPoint;
        pUserInfo.iGold -= pPoint.iGold;

        // A skill point entry also grants one skill point right away, capped at 20 plus the skill
        // point stat. For example, with a stat of 3 the cap is 23, so 24 points become 23.
        if (pValue.eBuffType == cRankPointValue.e_BuffType.skill_point)
        {
            pUserInfo.iSkillPoint += 1;
            int iLimit = 20 + (int)pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_point);
            if (pUserInfo.iSkillPoint > iLimit)
                pUserInfo.iSkillPoint = iLimit;
        }
        pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, pPoint.iGold);

		CSoundControl pSound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSound.Play("fx_Get_item");

        // Main UI values are refreshed and the save is written before the screen is redrawn.
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSingleton<CFileControl>.Instance.SaveFile();

        RefreshRankPointUI();
        RefreshDetailUI(iIndex);
    }
    /// <summary>
    /// Opens the reset popup. It shows the fixed 500 cash price and the player's cash, and shows
    /// what a reset would return: all spent rank points and half of the spent gold.
    /// </summary>
    void EH_btn_reset_rank_point(object data)
    {
        string strPostfix = "_reset";
        if (m_CUI.GetUI("popup_reset_rank_point_panel(Clone)"+strPostfix) == null)
        {
            GameObject go = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_reset_rank_point_panel"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", strPostfix);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.none);
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        m_CUI.EditUILabelText(m_CUI.SbString("energy_count", strPostfix), m_CUI.InsertComma(500.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_cash_image001", strPostfix), m_CUI.InsertComma(pUserInfo.iCash.ToString()));

        int iPoint = 0;
        int iGold = 0;
        // Both totals come back through the ref parameters, which is why they are set to 0 first.
        pUserInfo.CalcTotalRankPointGold(ref iPoint, ref iGold);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_Rank_point_reset_num", strPostfix), m_CUI.InsertComma(iPoint.ToString()));
        // Integer division rounds down, so 1001 spent gold returns 500.
        iGold /= 2;
        m_CUI.EditUILabelText(m_CUI.SbString("txt_Rank_point_reset_gold_num", strPostfix), m_CUI.InsertComma(iGold.ToString()));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rank_point_reset_ok", strPostfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rank_point_reset_ok", strPostfix), "EH_btn_reset_rank_point_ok", UIButtonMessage.Trigger.OnClick);

        // The OK button is disabled when either refund is zero. For example, spent points with a
        // gold total of 1 halve to 0 gold and also disable it. Nothing in this method turns the
        // button back on.
        if (iPoint == 0 || iGold == 0)
        {
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_Rank_point_reset_ok", strPostfix), false);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_reset_rank_point", strPostfix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_reset_rank_point", strPostfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
    }
    /// <summary>
    /// Resets all rank point levels for 500 cash. It needs at least 500 cash and opens the
    /// need-cash popup otherwise. It refunds the points and half the gold, clamps skill points,
    /// records quest progress, saves, closes the popup and redraws the tab.
    /// </summary>
    void EH_btn_reset_rank_point_ok(object data)
    {
        if (500 > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
        {
            m_CUI.OpenNeedCashPopup(0);
            return;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iPoint = 0;
        int iGold = 0;
        // Totals must be computed before ClearRankPoint. Computing them afterwards would see
        // cleared levels, so the refund would be lost.
        pUserInfo.CalcTotalRankPointGold(ref iPoint, ref iGold);
        iGold /= 2;
        pUserInfo.ClearRankPoint();
        pUserInfo.iRankPoint += iPoint;
        pUserInfo.iGold += iGold;
        pUserInfo.iCash -= 500;
        // With the rank point bonus gone, skill points are clamped to the base of 20 again, which
        // matches the 20 used in the upgrade limit.
        if (pUserInfo.iSkillPoint > 20)
            pUserInfo.iSkillPoint = 20;
        pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, 500);

        CSoundControl pSound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSound.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        CSingleton<CFileControl>.Instance.SaveFile();

        m_CUI.RemovePopupUI("popup_reset_rank_point_panel");
        RefreshRankPointUI();

        CSystemMessageControl pSystem = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pSystem.Add(E_SYS_MESSAGE.centerItem, 2, pLang.GetText(20001893));
        // Updates the main screen's team power label, since clearing the bonuses changes the PvE
        // power.
        m_CUI.EditUILabelText("Team_power_label_num", m_CUI.InsertComma(pUserInfo.CalcTeamPower(e_TeamType.pve).ToString()));
    }
    /// <summary>
    /// Shows a single-button popup with the help text. The button calls RemovePopupUI on the UI
    /// object taken from pLang.pUI.
    /// </summary>
    void EH_btn_rank_point_help(object data)
    {
        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLang.GetText(20001944), 0, "RemovePopupUI", pLang.pUI);
    }

    /// <summary>
    /// Index of the entry last drawn by RefreshDetailUI. Until a detail popup has been drawn it is
    /// 0, and ResetDisplay then passes 0 to the entry lookup.
    /// </summary>
    int m_iTempIndex = 0;
    /// <summary>
    /// Redraws the detail popup for the remembered entry, for use by code outside this class when
    /// the shown values change.
    /// </summary>
    public void ResetDisplay()
    {
        RefreshDetailUI(m_iTempIndex);
    }
    #endregion
}
