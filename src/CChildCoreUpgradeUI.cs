/*
 * Drives the core upgrade popup: the player picks up to eight other runes from a grid as material,
 * and the panel previews the level, experience bar, stat bonus and gold cost that feeding them
 * into the target rune would give. Start builds the popup for the rune whose index CGlobalUI
 * holds, then DispUpgradeInfo and InitCoreListScroll draw it. Each click on a list or slot cell
 * goes through EH_btn_inven_rune_slot, which toggles the rune in m_lstSelectUpgrade, keeps the old
 * selection in m_lstPrevSelectUpgrade so the bar can animate from it, and updates
 * m_bSelectUpgradeFullLevel through CheckRuneLevelMax. EH_btn_upgrade_core commits the choice: it
 * charges gold, raises level and experience, removes the consumed runes, saves and redraws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildCoreUpgradeUI : CChildUI
{
    /// <summary>
    /// Item index of the rune being upgraded, taken in Start; the handlers look the rune up again
    /// by this index rather than holding the object.
    /// </summary>
    private int m_iSelectItemIndex;
    /// <summary>
    /// Item indices of the runes chosen as material, in click order and without duplicates; the
    /// handlers refuse to grow it past eight entries.
    /// </summary>
    private List<int> m_lstSelectUpgrade = new List<int>();
    /// <summary>
    /// The selection as it was before the latest toggle; DispUpgradeInfo starts the bar animation
    /// from the level and experience this list gives, so it must be copied before
    /// m_lstSelectUpgrade changes.
    /// </summary>
    private List<int> m_lstPrevSelectUpgrade = new List<int>();
    /// <summary>
    /// True when the material last checked by CheckRuneLevelMax already lifts the target to level 5
    /// or more; blocks further picks and the auto-select button.
    /// </summary>
    private bool m_bSelectUpgradeFullLevel = false;

    public CChildCoreUpgradeUI()
    {

    }

    private void OnDestroy()
    {
    }

    private void Awake()
    {
    }

	/// <summary>
	/// Resets the selection state and, if the popup panel isn't already in the UI, instantiates it
	/// and registers it under the "_upgrade" suffix before any label or button is looked up by
	/// suffixed name; returns without building anything when the stored item index no longer
	/// resolves to an item.
	/// </summary>
	private void Start ()
    {
        //스탯 초기화
        CItem pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(CSingleton<CGlobalUI>.Instance.iCoreUpgradeItemIndex);
        if(pItem == null)
        {
            return;
        }

        // The selection is cleared on every open, so no material from an earlier popup carries
        // over.
        m_bSelectUpgradeFullLevel = false;

        m_lstSelectUpgrade.Clear();
        m_lstPrevSelectUpgrade.Clear();

        m_iSelectItemIndex = pItem.iItemIndex;

        string strSuffix = "_upgrade";

        //팝업이 열려 있는 상태가 아니어야 함
        Component objPopup = m_CUI.GetUI("popup_core_upgrade_Panel(Clone)");
        if (objPopup == null)
        {
            //창 부착 및 정보파일 등록 ( Main에 추가/ 정보파일등록)
            GameObject objWindow = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_core_upgrade_Panel"));

            m_CUI.AddDynamicUI(objWindow.transform, "Anchor", strSuffix);

            //ScriptUI에서 찾을 수 있도록 링크
            m_CUI.AddPopupUI(objWindow.name, EChildID.coreUpgrade);
        }

        //닫기 버튼 스크립트 연결  (공통)
        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_core_upgrade_close", strSuffix), m_CUI, UIButtonMessage.Trigger.OnClick);
        //닫기 버튼 함수 연결 (개별적으로 수정 할 수 있다.)
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_core_upgrade_close", strSuffix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The panel must be drawn before the grid, since DispUpgradeInfo also builds the
        // selected-slot row.
        DispUpgradeInfo(pItem);

        InitCoreListScroll();
    }

    /// <summary>
    /// Returns false for every escape request; the popup closes only through its close button.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

	private void Update ()
    {
	}
		   
    /// <summary>
    /// Redraws the whole upgrade panel for pItem from the two selection lists: the level and
    /// experience the previous and the current selections would give, the stat of the rune's first
    /// option at the present and the previewed level, the gold cost, an animated experience bar,
    /// and the button states. Called after every selection change and after an upgrade.
    /// </summary>
    private void DispUpgradeInfo(CItem pItem)
    {
        string strSuffix = "_upgrade";

        CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pControl2 = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // The material group stays visible only while the rune is below level 5, the highest level
        // this code allows.
        m_CUI.ActiveUI(m_CUI.SbString("group_upgrade", strSuffix), pItem.btRuneLevel < 5, false);

        m_CUI.EditUISprite(m_CUI.SbString("popup_core_upgrade_item_rune", strSuffix), pItem.sRuneInfo.strIcon);
        m_CUI.EditUISprite(m_CUI.SbString("popup_core_upgrade_rank", strSuffix), m_CUI.SbString("rarity_", (byte)pItem.sRuneInfo.eGrade));

        m_CUI.EditUILabelText(m_CUI.SbString("popup_core_upgrade_item_name", strSuffix), pItem.sRuneInfo.iCodeName);
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat01_pre_num", strSuffix), pItem.btRuneLevel.ToString());

        m_CUI.SetColor(m_CUI.SbString("popup_core_upgrade_slot_rarity", strSuffix), pControl.GetMasteryColor((byte)pItem.sRuneInfo.eGrade), false);

        //아이템 버튼에 기능 부여
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), pItem.iInfoIndex, UIButtonMessage.Trigger.OnPress);
        if (pItem.eItemType == CItem.e_Type.rune)
        {
            m_CUI.SetUIData2(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_core_upgrade_item", strSuffix), pItem.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

        int iPrevCurExp = 0;
        int iCurExp = 0;
        // Cost grows per picked rune, not per experience; e.g. three picks at an upgrade price of
        // 500 cost 1500.
        int iNeedGold = m_lstSelectUpgrade.Count * pItem.sRuneInfo.iUpgradePrice;

        // Both sums assume every stored index still resolves to an item; the lists are cleared
        // before the consumed runes are removed so this loop never reaches them.
        for (int i = 0; i < m_lstPrevSelectUpgrade.Count; ++i)
        {
            CItem pUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstPrevSelectUpgrade[i]);
            iPrevCurExp += pUpgrade.sRuneInfo.iUseExp;
        }

        for (int i = 0; i < m_lstSelectUpgrade.Count; ++i)
        {
            CItem pUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUpgrade[i]);
            iCurExp += pUpgrade.sRuneInfo.iUseExp;
        }

        //이전값
        int iPrevLevel = Mathf.FloorToInt((iPrevCurExp + pItem.iRuneExp) / pItem.sRuneInfo.iLevelExp);
        int iPrevUseExp = Mathf.FloorToInt((iPrevCurExp + pItem.iRuneExp) % pItem.sRuneInfo.iLevelExp);
        if (iPrevLevel > 5) iPrevLevel = 5;
        if (iPrevLevel == 5) iPrevUseExp = 0;
        if (iPrevLevel < pItem.btRuneLevel) iPrevLevel = pItem.btRuneLevel;

        //다음값
        int iLevel = Mathf.FloorToInt((iCurExp + pItem.iRuneExp) / pItem.sRuneInfo.iLevelExp);
        int iUseExp = Mathf.FloorToInt((iCurExp + pItem.iRuneExp) % pItem.sRuneInfo.iLevelExp);
        if (iLevel > 5) iLevel = 5;
        if (iLevel == 5) iUseExp = 0;
        if (iLevel < pItem.btRuneLevel) iLevel = pItem.btRuneLevel;

        //옵션 처리
        stRuneOption pRuneOption = pItem.sRuneInfo.lstRuneOption[0];
        // Both factors are rounded to three decimals before use so float noise doesn't show in the
        // labels. The stat is base value plus per-level bonus times level; e.g. base 10 and bonus
        // 2.5 give 12.5 at level 1 and 17.5 at level 3.
        float fRound = Mathf.Round(pItem.sRuneInfo.fUpgradeState * 1000.0f) / 1000.0f;
        float fRound2 = Mathf.Round(pRuneOption.fValue * 1000.0f) / 1000.0f;
        float fPerPreValue = pItem.btRuneLevel * fRound + fRound2;
        float fPerNextValue = iLevel * fRound + fRound2;

        switch (pRuneOption.eType)
        {
            // Flat stats (attack, defence, hp) are floored and comma-grouped, so 12.5 shows as
            // "+12"; the percent stats below print the float as is. Any other option type leaves
            // the stat labels unchanged.
            case CItem.e_OptionType.attackUp:
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02", strSuffix), 10000006);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_pre_num", strSuffix), m_CUI.SbString("+", m_CUI.InsertComma(Mathf.FloorToInt(fPerPreValue).ToString())));
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_next_num", strSuffix), m_CUI.SbString("+", m_CUI.InsertComma(Mathf.FloorToInt(fPerNextValue).ToString())));
                break;
            case CItem.e_OptionType.criticalPercentIncrease:
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02", strSuffix), 10000010);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_pre_num", strSuffix), m_CUI.SbString("+", fPerPreValue));
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_next_num", strSuffix), m_CUI.SbString("+", fPerNextValue));
                break;
            case CItem.e_OptionType.defenceUp:
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02", strSuffix), 10000007);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_pre_num", strSuffix), m_CUI.SbString("+", m_CUI.InsertComma(Mathf.FloorToInt(fPerPreValue).ToString())));
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_next_num", strSuffix), m_CUI.SbString("+", m_CUI.InsertComma(Mathf.FloorToInt(fPerNextValue).ToString())));
                break;
            case CItem.e_OptionType.hpUp:
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02", strSuffix), 10000005);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_pre_num", strSuffix), m_CUI.SbString("+", m_CUI.InsertComma(Mathf.FloorToInt(fPerPreValue).ToString())));
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_next_num", strSuffix), m_CUI.SbString("+", m_CUI.InsertComma(Mathf.FloorToInt(fPerNextValue).ToString())));
                break;

            case CItem.e_OptionType.avoidPercent:
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02", strSuffix), 20000238);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_pre_num", strSuffix), m_CUI.SbString("+", fPerPreValue));
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat02_next_num", strSuffix), m_CUI.SbString("+", fPerNextValue));
                break;
        }

        int iCurRuneExp = Mathf.FloorToInt(pItem.iRuneExp % pItem.sRuneInfo.iLevelExp);
        // The "+N" level badge is hidden at level 0, matching how the slots show levels.
        if (iLevel > 0)
        {
            m_CUI.ActiveUI(m_CUI.SbString("popup_txt_core_upgrade_lv", strSuffix), true, false);
            m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_lv", strSuffix), m_CUI.SbString("+", iLevel));
        }
        else
        {
            m_CUI.ActiveUI(m_CUI.SbString("popup_txt_core_upgrade_lv", strSuffix), false, false);
        }

        //유저 보유 골드가 부족한지
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iNeedGold)
        {
            m_CUI.SetColor(m_CUI.SbString("txt_use_core_upgrade_gold_num", strSuffix), Color.red, false);
        }
        else
        {
            m_CUI.RevertOriginalColor(m_CUI.SbString("txt_use_core_upgrade_gold_num", strSuffix), false);
        }

        m_CUI.EditUILabelText(m_CUI.SbString("txt_use_core_upgrade_gold_num", strSuffix), m_CUI.InsertComma(iNeedGold.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_gold_image001", strSuffix), m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_core_upgrade_stat01_next_num", strSuffix), iLevel.ToString());

        //경험치 UI 다르게 계산
        float fBarPrev = (float)iPrevUseExp / (float)pItem.sRuneInfo.iLevelExp;
        float fBarNext = (float)iUseExp / (float)pItem.sRuneInfo.iLevelExp;
        int iDifLevel = System.Math.Abs(iLevel - (int)iPrevLevel);

        // The label starts at the previous value; the animated counters below then count it toward
        // the new one.
        m_CUI.EditUILabelText(m_CUI.SbString("exp_core_upgrade_count", strSuffix), m_CUI.SbString(iPrevUseExp, "/", pItem.sRuneInfo.iLevelExp));

        // Stops coroutines started by this component so delayed bar and counter steps scheduled by
        // an earlier call don't keep running over the new animation.
        StopAllCoroutines();

        // Each whole bar takes fDelay seconds; partial fills take that share of it, e.g. a fill
        // from 0.4 to 0.7 lasts 0.03 s.
        float fDelay = 0.1f;
        float fAbleTime = 0.0f;
        // Same level: one tween from the old fraction straight to the new one.
        if (iDifLevel == 0)
        {
            m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), fAbleTime, System.Math.Abs(fBarNext - fBarPrev) * fDelay, fBarPrev, fBarNext);
            m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("exp_core_upgrade_count", strSuffix), fAbleTime, System.Math.Abs(fBarNext - fBarPrev) * fDelay, iPrevUseExp, iUseExp, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp));
        }
        else
        {
            // iLevelIndex is the number of full bars between the first and last partial fill. E.g.
            // prev 0.4, next 0.1, two levels up: fill to full over 0.06 s, one full bar starting
            // at 0.06 s, then 0 to 0.1 starting at 0.16 s.
            int iLevelIndex = iDifLevel - 1;
            // The direction is chosen by comparing list sizes, not levels: a larger new selection
            // means a pick was added, so the bar runs forward.
            if (m_lstPrevSelectUpgrade.Count < m_lstSelectUpgrade.Count)
            {
                //레벨이 증가하는 형태라면
                m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), fAbleTime, (1.0f - fBarPrev) * fDelay, fBarPrev, 1.0f);
                for (int i = 0; i < iLevelIndex; ++i)
                {
                    StartCoroutine(m_CUI.AddUISpriteFillAmount(fAbleTime + ((1.0f - fBarPrev) * fDelay) + (i * fDelay), m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), 0.0f, 1.0f * fDelay, 0.0f, 1.0f));
                }
                // At the cap the last step just shows a full bar and the counter shows "MAX" 0.1 s
                // later instead of counting up.
                if (iLevel < 5)
                {
                    StartCoroutine(m_CUI.AddUISpriteFillAmount(fAbleTime + ((1.0f - fBarPrev) * fDelay) + (iLevelIndex * fDelay), m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), 0.0f, fBarNext * fDelay, 0.0f, fBarNext));
                }//max상태라면 그냥 넘어가기
                else
                {
                    StartCoroutine(m_CUI.EditUISpriteFillAmount(fAbleTime + ((1.0f - fBarPrev) * fDelay) + (iLevelIndex * fDelay), m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), 1.0f));
                }

                //숫자 표현
                m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("exp_core_upgrade_count", strSuffix), fAbleTime, (1.0f - fBarPrev) * fDelay, iPrevUseExp, pItem.sRuneInfo.iLevelExp, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp));
                for (int i = 0; i < iLevelIndex; ++i)
                {
                    StartCoroutine(m_CUI.AddEditUILabelTextNumber(fAbleTime + ((1.0f - fBarPrev) * fDelay) + (i * fDelay), m_CUI.SbString("exp_core_upgrade_count", strSuffix), 0.0f, 1.0f * fDelay, 0, pItem.sRuneInfo.iLevelExp, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp)));
                }
                if (iLevel < 5)
                {
                    StartCoroutine(m_CUI.AddEditUILabelTextNumber(fAbleTime + ((1.0f - fBarPrev) * fDelay) + (iLevelIndex * fDelay), m_CUI.SbString("exp_core_upgrade_count", strSuffix), 0.0f, fBarNext * fDelay, 0, iUseExp, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp)));
                }
                else
                {
                    StartCoroutine(m_CUI.EditUILabelText(fAbleTime + ((1.0f - fBarPrev) * fDelay) + (iLevelIndex * fDelay) + 0.1f, m_CUI.SbString("exp_core_upgrade_count", strSuffix), "MAX"));
                }
            }
            else
            {

                //레벨이 감소하는 형태라면
                m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), fAbleTime, fBarPrev * fDelay, fBarPrev, 0.0f);
                for (int i = 0; i < iLevelIndex; ++i)
                {
                    StartCoroutine(m_CUI.AddUISpriteFillAmount(fAbleTime + ((fBarPrev + i) * fDelay), m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), 0.0f, 1.0f * fDelay, 1.0f, 0.0f));
                }
                StartCoroutine(m_CUI.AddUISpriteFillAmount(fAbleTime + ((fBarPrev + iLevelIndex) * fDelay), m_CUI.SbString("uisprite_exp_core_upgrade_bar", strSuffix), 0.0f, (1.0f - fBarNext) * fDelay, 1.0f, fBarNext));

                //숫자 표현
                m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("exp_core_upgrade_count", strSuffix), fAbleTime, fBarPrev * fDelay, iPrevUseExp, 0, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp));
                for (int i = 0; i < iLevelIndex; ++i)
                {
                    StartCoroutine(m_CUI.AddEditUILabelTextNumber(fAbleTime + ((fBarPrev + i) * fDelay), m_CUI.SbString("exp_core_upgrade_count", strSuffix), 0.0f, 1.0f * fDelay, pItem.sRuneInfo.iLevelExp, 0, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp)));
                }
                StartCoroutine(m_CUI.AddEditUILabelTextNumber(fAbleTime + ((fBarPrev + iLevelIndex) * fDelay), m_CUI.SbString("exp_core_upgrade_count", strSuffix), 0.0f, (1.0f - fBarNext) * fDelay, pItem.sRuneInfo.iLevelExp, iUseExp, 0, "", m_CUI.SbString(" / ", pItem.sRuneInfo.iLevelExp)));
            }
        }

        // Upgrading is possible only below level 5 with at least one pick; the button then carries
        // the target item as its click data for EH_btn_upgrade_core.
        if (pItem.btRuneLevel < 5 && m_lstSelectUpgrade.Count > 0)
        {
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_core_upgrade", strSuffix), true, false);
            //강화 버튼, 자동장착
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_core_upgrade", strSuffix), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_core_upgrade", strSuffix), "EH_btn_upgrade_core", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_core_upgrade", strSuffix), pItem, UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_core_upgrade", strSuffix), false, false);
        }

        // Auto-select stays enabled; its handler does the limit checks itself.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_core_auto_set", strSuffix), true, false);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_core_auto_set", strSuffix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_core_auto_set", strSuffix), "EH_btn_auto_set_core", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_core_inven_close_list"), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_core_inven_close_list"), "EH_btn_remove_upgrade", UIButtonMessage.Trigger.OnClick);
        // Rebuilds the row of selected material slots so it matches m_lstSelectUpgrade.
        InitSelectCoreScroll();
    }
    //강화 핵 전체선택 강화의 경우 현 레벨에서 최대 경험치까지 강화 하도록 자동 장장
    private void EH_btn_auto_set_core(object data)
    {
        // Eight is the material limit used throughout this class.
        if(8 <= m_lstSelectUpgrade.Count)
        {
            //최대치를 달성 : 더이상 선택할 수 없음
            CSystemMessageControl control;
            control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl;
            langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            control.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(20001315/*더 이상 선택할 수 없습니다*/));

            return;
        }

        if(m_bSelectUpgradeFullLevel)
        {
            //최대치를 달성 : 더이상 선택할 수 없음
            CSystemMessageControl control;
            control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl;
            langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            control.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(20000440/*이미 강화 할 수 없는 레벨입니다.*/));

            return;
        }

        // The grid cells are named with the "_list" suffix, unlike the panel's "_upgrade" suffix.
        string strSuffix = "_list";

        //모든 룬 선택
        for (int i = 0; i < 8; ++i)
        {
            if(m_CUI.GetActiveUI(m_CUI.SbString("slot_select", i, strSuffix)) == false)
            {
                EH_btn_inven_rune_slot(m_CUI.GetUI(m_CUI.SbString("demong3_rune_item_reuse_upgrade(Clone)", i, strSuffix)).gameObject);
            }
        }
    }

    /// <summary>
    /// Coroutine that animates a bar over several levels: after fDelay it either tweens start to
    /// end over one second when iLoop is 0, or fills to full over 0.2 s and calls itself 0.21 s
    /// later from 0 with one loop fewer. E.g. iLoop 2 gives two full fills and then 0 to fPerEnd.
    /// </summary>
    private IEnumerator FillAmountExp(float fDelay, string strUI, float fPerStart, float fPerEnd, int iLoop = 0)
    {
        yield return new WaitForSeconds(fDelay);

        if(0 == iLoop)
        {
            m_CUI.AddUISpriteFillAmount(strUI, 0.0f, 1.0f, fPerStart, fPerEnd);
        }
        //max 라면 가운데 밀어버리고
        else
        {
            m_CUI.AddUISpriteFillAmount(strUI, 0.0f, 0.2f, fPerStart, 1.0f);

            StartCoroutine(FillAmountExp(0.21f, strUI, 0.0f, fPerEnd, iLoop - 1));
        }
    }

    /// <summary>
    /// Commits the upgrade for the item stored on the button: recomputes the total experience from
    /// the current picks, checks the gold, then charges it, sets the new level and experience,
    /// removes every consumed rune, saves, and redraws the panel and grid.
    /// </summary>
    private void EH_btn_upgrade_core(object data)
    {
        // The button carries no data when it was never enabled for an item, so a missing value
        // ends the handler.
        if(null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick))
        {
            return;
        }

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (pItem == null)
        {
            return;
        }
        // These guards repeat the button-enable conditions, so a stale click can't upgrade a
        // capped rune or spend nothing.
        if (pItem.btRuneLevel >= 5)
        {
            return;
        }

        if(m_lstSelectUpgrade.Count == 0)
        {
            return;
        }

        int iCurExp = pItem.iRuneExp;
        int iNeedGold = m_lstSelectUpgrade.Count * pItem.sRuneInfo.iUpgradePrice;

        for (int i = 0; i < m_lstSelectUpgrade.Count; ++i)
        {
            CItem pUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUpgrade[i]);
            iCurExp += pUpgrade.sRuneInfo.iUseExp;
        }

        //골드 없으면 경고 창 출력
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iNeedGold)
        {
            // Short on gold: only the shared need-gold popup is shown and nothing changes.
            m_CUI.OpenNeedGoldPopup();
            return;
        }

        // Unlike the preview, only a level above 5 is clamped; then the stored experience becomes
        // exactly five levels' worth. E.g. 100 per level and total 650: level 6, so level 5 and
        // experience 500.
        int iLevel = Mathf.FloorToInt(iCurExp / pItem.sRuneInfo.iLevelExp);
        int iUseExp = Mathf.FloorToInt(iCurExp % pItem.sRuneInfo.iLevelExp);
        int iResultExp = iCurExp;

        if(iLevel > 5)
        {
            iLevel = 5;
            iUseExp = 0;
            iResultExp = pItem.sRuneInfo.iLevelExp * 5;
        }

        // Gold is deducted and reported to quest progress before the item changes; the level-up
        // quest counts the number of runes consumed, not levels gained.
        CSingleton<CClient>.Instance.pUser.pUserInfo.iGold -= iNeedGold;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess (CQuestControl.e_Action.useGold, iNeedGold);

		pItem.btRuneLevel = (byte)iLevel;
        pItem.iRuneExp = iResultExp;
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess (CQuestControl.e_Action.levelupCore, m_lstSelectUpgrade.Count);
		
		// Consumed runes are removed by item index; the lists are cleared right after so the
		// redraw below no longer looks them up.
		for (int i = 0; i < m_lstSelectUpgrade.Count; ++i)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(m_lstSelectUpgrade[i]);
        }

        m_bSelectUpgradeFullLevel = false;

        m_lstSelectUpgrade.Clear();
        m_lstPrevSelectUpgrade.Clear();

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");
        pSoundControl.Play("fx_ui_button3");

        //Control_Stage에서 다시 UI 인덱스값을 확인하여 동적으로 생성하도록
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        //저장
        CSingleton<CFileControl>.Instance.SaveFile();

        DispUpgradeInfo(pItem);
        InitCoreListScroll();

        // The character screen is refreshed only if it exists, since the popup can be open without
        // it.
        if (null != CSingletonMono<CCharacterUI>.Instance)
        {
            CSingletonMono<CCharacterUI>.Instance.ResetDisplay();
        }

        CSingleton<CClient>.Instance.TrackEvent("Item", "CoreUpgrade", pItem.sRuneInfo.ePart.ToString());
    }

    /// <summary>
    /// Fills the reusable material grid from GetListCore, always with at least 35 entries; missing
    /// ones are blank CItem objects so the grid stays full. E.g. 12 runes give 35 entries with 23
    /// blank, while 50 runes give 50 entries.
    /// </summary>
    private void InitCoreListScroll()
    {
        string strSuffix = "_list";

        List<CItem> lstItem = GetListCore();

        // The grid data is reset and cleared first so entries from an earlier rebuild don't stay
        // behind.
        m_CUI.UIReuseGridInitData("scrollview_core_inven_grid_upgrade");
        m_CUI.UIReuseGridClearItem("scrollview_core_inven_grid_upgrade", false);
        int iMaxCnt = 35;
        if (iMaxCnt < lstItem.Count)
        {
            iMaxCnt = lstItem.Count;
        }
        for (int i = 0; i < iMaxCnt; ++i)
        {
            CItem pItem = new CItem();
            if (i < lstItem.Count)
            {
                pItem = lstItem[i];
            }

            m_CUI.UIReuseGridAddItem("scrollview_core_inven_grid_upgrade", new CReuseCellData(i, pItem), false);

            // Only the first 35 cells get their UI attached here; later entries are added as data
            // only for the reusable grid to show.
            if (i >= 35)
            {
                continue;
            }

            // A cell's UI is attached only when no clone with that index exists yet, so repeated
            // rebuilds reuse the cells.
            Component objUI = m_CUI.GetUI(m_CUI.SbString("demong3_rune_item_reuse_upgrade(Clone)", i, strSuffix));
            if (null == objUI)
            {
                UIReuseScrollViewCell pUICell = m_CUI.UIReuseGridGetScrollViewCell("scrollview_core_inven_grid_upgrade", i);
                m_CUI.AddDynamicUI(pUICell.transform, "scrollview_core_inven_grid_upgrade", m_CUI.SbString(i, strSuffix));
                // The cell index is its position in the grid, which is also its position in
                // GetListCore's sorted list.
                pUICell.SetIndex(i.ToString());
            }
        }
        // Pushes the new data to every visible cell after all entries are added.
        m_CUI.UIReuseGridUpdateAllCellData("scrollview_core_inven_grid_upgrade");
    }

    /// <summary>
    /// Toggles one rune in the material selection, from a grid cell or a filled slot. Removing
    /// always succeeds; adding is refused at eight picks or when the current picks already reach
    /// level 5. Every change copies the old selection into m_lstPrevSelectUpgrade first and redraws
    /// the panel.
    /// </summary>
    private void EH_btn_inven_rune_slot(object data)
    {
        //1 선택한곳에 넣는다 옆으로
        if (null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick))
        {
            return;
        }

        CItem pRuneList = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (pRuneList == null)
        {
            return;
        }

        // The target is looked up again by index; if it is gone or has no rune info the click is
        // refused with the max-level message.
        CItem pTargetItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);

        if(null == pTargetItem || null == pTargetItem.sRuneInfo)
        {
            CSystemMessageControl control;
            control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langControl;
            langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            control.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(20000440/*이미 강화 할 수 없는 레벨입니다.*/));
            return;
        }

        // One pass both finds the clicked rune and builds the selection without it, so
        // lstTempSelectUpgrade is the new list when deselecting and a copy of the old one
        // otherwise.
        bool bAlreadySelected = false;
        List<int> lstTempSelectUpgrade = new List<int>();

        for (int i = 0; i < m_lstSelectUpgrade.Count; ++i)
        {
            if(m_lstSelectUpgrade[i] == pRuneList.iItemIndex)
            {
                bAlreadySelected = true;
            }
            else
            {
                lstTempSelectUpgrade.Add(m_lstSelectUpgrade[i]);
            }
        }

        if(bAlreadySelected)
        {
            // Deselect path: old list to previous, reduced list to current, then the flag is
            // recomputed so a rune dropped below level 5 can take picks again.
            m_lstPrevSelectUpgrade.Clear();
            m_lstPrevSelectUpgrade.AddRange(m_lstSelectUpgrade);

            m_lstSelectUpgrade.Clear();
            m_lstSelectUpgrade.AddRange(lstTempSelectUpgrade);

            //레벨체크만
            CheckRuneLevelMax(pTargetItem, m_lstSelectUpgrade);

            string strSuffix = "_list";

            List<CItem> lstItem = GetListCore();

            //리스트 전체 검사
            for (int i = 0; i < lstItem.Count; ++i)
            {
                m_CUI.ActiveUI(m_CUI.SbString("slot_select", i, strSuffix), bSelectedCore(lstItem[i].iItemIndex), false);
            }

            DispUpgradeInfo(pTargetItem);
        }
        else
        {
            // The limit is checked against the list before adding, so eight existing picks block a
            // ninth.
            if(lstTempSelectUpgrade.Count >= 8)
            {
                //더이상 선택할 수 없습니다.
                CSystemMessageControl control;
                control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl langControl;
                langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                control.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(20001315/*더 이상 선택할 수 없습니다*/));

                return;
            }

            m_lstPrevSelectUpgrade.Clear();
            m_lstPrevSelectUpgrade.AddRange(m_lstSelectUpgrade);

            m_lstSelectUpgrade.Clear();
            m_lstSelectUpgrade.AddRange(lstTempSelectUpgrade);

            // The level is checked on the selection before adding the new rune: if those picks
            // already give level 5, more material is refused. CheckRuneLevelMax sets the flag as
            // it checks, so both conditions hold together.
            int iLevel = CheckRuneLevelMax(pTargetItem, m_lstPrevSelectUpgrade);
            if(iLevel >= 5 && m_bSelectUpgradeFullLevel)
            {
                CSystemMessageControl control;
                control = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl langControl;
                langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                control.Add(E_SYS_MESSAGE.centerItem, 2.0f, langControl.GetText(20000440/*이미 강화 할 수 없는 레벨입니다.*/));

                return;
            }
            else
            {
                m_lstSelectUpgrade.Add(pRuneList.iItemIndex);

                //레벨체크만
                CheckRuneLevelMax(pTargetItem, m_lstSelectUpgrade);
            }

            //장착 정보 처리
            if (!bAlreadySelected)
            {
                DispUpgradeInfo(pTargetItem);
            }

            // The grid is rebuilt on add rather than updating the marks cell by cell as the
            // removal path does.
            InitCoreListScroll();
        }
    }

    /// <summary>
    /// Returns the unclamped level the target would reach with the given picks and sets
    /// m_bSelectUpgradeFullLevel when that is 5 or more. E.g. 100 per level, own experience 150,
    /// two picks of 200 each: 550 gives 5 and sets the flag.
    /// </summary>
    private int CheckRuneLevelMax(CItem pSelect, List<int> lstItem)
    {
        //먼저 레벨 체크
        int iCurExp = 0;

        for (int i = 0; i < lstItem.Count; ++i)
        {
            CItem pUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(lstItem[i]);
            iCurExp += pUpgrade.sRuneInfo.iUseExp;
        }

        //이전값
        int iPrevLevel = Mathf.FloorToInt((iCurExp + pSelect.iRuneExp) / pSelect.sRuneInfo.iLevelExp);

        if (iPrevLevel >= 5)
        {
            m_bSelectUpgradeFullLevel = true;
        }
        else
        {
            m_bSelectUpgradeFullLevel = false;
        }

        return iPrevLevel;
    }

    /// <summary>
    /// Builds the row of selected material slots in sets of four: at least eight slots, rounded up
    /// to whole sets for the number of picks, with extra sets removed. Filled slots show the picked
    /// rune and deselect it when clicked; the rest are cleared.
    /// </summary>
    private void InitSelectCoreScroll()
    {
        string strSuffix = "_upgrade";

        // Without the select grid there is nothing to build, so the method ends quietly.
        Component objSlotSet = m_CUI.GetUI(m_CUI.SbString("scrollview_core_select_grid", strSuffix));
        if (null == objSlotSet)
        {
            return;
        }

        CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pControl2 = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);


        GameObject objSlotM = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_rune_item");
        GameObject objSlot;

        int iAllSlotCnt = 8;

        int iCalSlotCnt = iAllSlotCnt;
        // Slots are counted in whole sets of four; e.g. five picks give 8 and zero picks give 0,
        // and iAllSlotCnt never goes below eight.
        int iCalSlotSize = Mathf.FloorToInt(m_lstSelectUpgrade.Count / 4);
        if (m_lstSelectUpgrade.Count % 4 > 0)
        {
            iCalSlotCnt = (iCalSlotSize + 1) * 4;
        }
        else
        {
            iCalSlotCnt = (iCalSlotSize * 4);
        }

        if (iAllSlotCnt < iCalSlotCnt)
        {
            iAllSlotCnt = iCalSlotCnt;
        }

        //남는 슬롯 세트 UI 삭제
        for (int i = iAllSlotCnt / 4, j = m_CUI.GetUIGridChildCount(m_CUI.SbString("scrollview_core_select_grid", strSuffix)); i < j; ++i)
        {
            m_CUI.RemoveDynamicUI(m_CUI.SbString("demong3_select_rune_slot(Clone)", i + 1, strSuffix), true);
        }

        if (iAllSlotCnt > 0)
        {
            int iSlotCnt = 0;
            int iSlotSetCnt = 0;
            int iSlotIndex = 0;
            for (int i = 0; i < iAllSlotCnt; ++i)
            {
                // Every fourth slot starts a new set; iSlotSetCnt is 1-based and iSlotIndex
                // restarts, so the slot goes under rune_slot0 to rune_slot3 of that set.
                if (iSlotCnt % 4 == 0)
                {
                    ++iSlotSetCnt;
                    iSlotIndex = 0;
                    GameObject objSlotSetM;
                    if (null == m_CUI.GetUI(m_CUI.SbString("demong3_select_rune_slot(Clone)", iSlotSetCnt, strSuffix)))
                    {
                        objSlotSetM = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_rune_slot"));
                        m_CUI.AddDynamicUI(objSlotSetM.transform, m_CUI.SbString("scrollview_core_select_grid", strSuffix), m_CUI.SbString(iSlotSetCnt, strSuffix));
                    }
                }
                ++iSlotCnt;
                ++iSlotIndex;

                //기존에 생성된 UI 있는지 확인
                if (null == m_CUI.GetUI(m_CUI.SbString("demong3_rune_item(Clone)", i, strSuffix)))
                {
                    objSlot = Instantiate(objSlotM);
                    m_CUI.AddDynamicUI(objSlot.transform, m_CUI.SbString("rune_slot", iSlotIndex - 1, iSlotSetCnt, strSuffix), m_CUI.SbString(i, strSuffix));
                }

                m_CUI.ActiveUI(m_CUI.SbString("rune_grade_num", i, strSuffix), false, false);
                m_CUI.ActiveUI(m_CUI.SbString("rune_add", i, strSuffix), false, false);

                //강화 룬들 진급 상태 표시 판때기 끌거임
                if (iCalSlotCnt > i)
                {
                    if (m_lstSelectUpgrade.Count <= i)
                    {
                        // Clearing the button data makes a click on an empty slot end early in the
                        // toggle handler.
                        m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), null, UIButtonMessage.Trigger.OnClick);
                        m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), null, UIButtonMessage.Trigger.OnPress);

                        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite", i, strSuffix), false, false);
                        m_CUI.ActiveUI(m_CUI.SbString("grade_image", i, strSuffix), false, false);
                        m_CUI.SetColor(m_CUI.SbString("slot_rarity", i, strSuffix), Color.white, false);
                    }
                    else
                    {
                        CItem pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_lstSelectUpgrade[i]);

                        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite", i, strSuffix), true, false);
                        m_CUI.ActiveUI(m_CUI.SbString("grade_image", i, strSuffix), true, false);

                        m_CUI.EditUISprite(m_CUI.SbString("slot_sprite", i, strSuffix), pItem.sRuneInfo.strIcon);
                        m_CUI.EditUISprite(m_CUI.SbString("grade_image", i, strSuffix), m_CUI.SbString("rarity_", (byte)pItem.sRuneInfo.eGrade));

                        // The "+N" badge is shown only for runes already upgraded at least once.
                        if (pItem.btRuneLevel > 0)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("rune_grade_num", i, strSuffix), true, false);
                            m_CUI.EditUILabelText(m_CUI.SbString("rune_grade_num", i, strSuffix), m_CUI.SbString("+", pItem.btRuneLevel));
                        }

                        //룬 장착해제 부여
                        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rune", i, strSuffix), this, UIButtonMessage.Trigger.OnClick);
                        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rune", i, strSuffix), "EH_btn_inven_rune_slot", UIButtonMessage.Trigger.OnClick);
                        m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), pItem, UIButtonMessage.Trigger.OnClick);

                        //룬 슬롯 등급별 컬러 부여 해줌
                        m_CUI.SetColor(m_CUI.SbString("slot_rarity", i, strSuffix), pControl.GetMasteryColor((byte)pItem.sRuneInfo.eGrade), false);

                        //룬 버튼에 상세보기 기능 부여
                        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rune", i, strSuffix), m_CUI, UIButtonMessage.Trigger.OnPress);
                        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rune", i, strSuffix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                        m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), pItem.iInfoIndex, UIButtonMessage.Trigger.OnPress);
                        if (pItem.eItemType == CItem.e_Type.rune)
                        {
                            m_CUI.SetUIData2(m_CUI.SbString("Btt_Rune", i, strSuffix), pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
                        }

                        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Rune", i, strSuffix), m_CUI, UIButtonMessage.Trigger.OnRelease);
                        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Rune", i, strSuffix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                        m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), pItem.iInfoIndex, UIButtonMessage.Trigger.OnRelease);
                    }
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_lock", i, strSuffix), false, false);
                }
                else
                {
                    m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), null, UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData(m_CUI.SbString("Btt_Rune", i, strSuffix), null, UIButtonMessage.Trigger.OnPress);

                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_lock", i, strSuffix), false, false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite", i, strSuffix), false, false);
                    m_CUI.ActiveUI(m_CUI.SbString("grade_image", i, strSuffix), false, false);
                    m_CUI.ActiveUI(m_CUI.SbString("rune_add", i, strSuffix), false, false);
                    m_CUI.SetColor(m_CUI.SbString("slot_rarity", i, strSuffix), Color.white, false);
                }

                m_CUI.ActiveUI(m_CUI.SbString("txt_slot", i, strSuffix), false, false);
                // Selection marks are hidden in the slot row; they are shown only in the material
                // grid.
                m_CUI.ActiveUI(m_CUI.SbString("slot_select", i, strSuffix), false, false);
            }
        }

        // The scroll view is pulled back into bounds and the grid repositioned after slots are
        // added or removed.
        StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("scrollview_core_select_slot_Set", strSuffix), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("scrollview_core_select_grid", strSuffix));
    }

    /// <summary>
    /// Linear search of the current picks; used to set the selection mark on grid cells.
    /// </summary>
    public bool bSelectedCore(int iItemIndex)
    {
        //업그레이드 리스트에 포함 됐는지
        bool bSelectedUpgradeCore = false;

        for(int i=0; i < m_lstSelectUpgrade.Count; ++i)
        {
            if(m_lstSelectUpgrade[i] == iItemIndex)
            {
                bSelectedUpgradeCore = true;
                break;
            }
        }
        return bSelectedUpgradeCore;
    }

    /// <summary>
    /// Lists every rune the user owns except the target itself, so a rune can't be fed into itself,
    /// sorted with the inventory screen's order so grid positions match between refreshes.
    /// </summary>
    private List<CItem> GetListCore()
    {
        List<CItem> pItemList = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.rune);

        CItem pTargetItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);
        pItemList.Remove(pTargetItem);

        //순서대로 정렬
        pItemList.Sort(CChildInventoryUI.SortByOrder);

        return pItemList;
    }

	/// <summary>
	/// Refreshes only the gold labels for the current picks, e.g. after the player's gold changes
	/// elsewhere, using the same cost and red-colour check as DispUpgradeInfo; does nothing if the
	/// target rune no longer exists.
	/// </summary>
	public void ResetDisplay ()
	{
		CItem pItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(CSingleton<CGlobalUI>.Instance.iCoreUpgradeItemIndex);
		if(pItem == null)
		{
			return;
		}
		string strSuffix = "_upgrade";
		int iNeedGold = m_lstSelectUpgrade.Count * pItem.sRuneInfo.iUpgradePrice;

		//유저 보유 골드가 부족한지
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iNeedGold)
		{
			m_CUI.SetColor(m_CUI.SbString("txt_use_core_upgrade_gold_num", strSuffix), Color.red, false);
		}
		else
		{
			m_CUI.RevertOriginalColor(m_CUI.SbString("txt_use_core_upgrade_gold_num", strSuffix), false);
		}
		
		m_CUI.EditUILabelText(m_CUI.SbString("txt_use_core_upgrade_gold_num", strSuffix), m_CUI.InsertComma(iNeedGold.ToString()));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_gold_image001", strSuffix), m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
	}
}
