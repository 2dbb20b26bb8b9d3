/*
 * Shows and applies the results of an automatic multi-run clear of the selected map. Start works
 * out the gold, hunter experience and item drops for each requested run. It writes them into the
 * user's info and the map control's clear records, and fills one row of a scrolling reward grid
 * per run, stopping early once energy or daily tries run out. Coroutines then animate the
 * experience bars, percentages and level labels, and Update scrolls the grid once InitScrollValue
 * raises m_bInitScroll. The Again button runs Start again on the same popup, reusing the rows
 * already created and resetting the scroll position that Update captured.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Network;
using Network.RecvPacket;
using Network.SendPacket;

public class CChildAutoResultUI : CChildUI
{
    private bool m_bStartMovieAd;
    private bool m_bActiveButton;
    private bool m_bButtonActive = true;
    private bool m_bTouch;
    private bool m_bEnding;
    private bool m_bGoEnding;
    private bool m_bSkillUp;
    private bool m_bThisRemovePopupUI;
    private bool m_bResponsResult;
    private bool m_bResultAutoPopup;
    /// <summary>
    /// Set to true by InitScrollValue 0.1 s after Start finishes; Update does nothing until it is
    /// set, and Start clears it so a rerun waits again.
    /// </summary>
    private bool m_bInitScroll;
    /// <summary>
    /// Once true, Update returns at once, so the auto-scroll runs only once per Start.
    /// </summary>
    private bool m_bScrollEnd;
    /// <summary>
    /// Holds the Time.time at which the auto-scroll began, not a flag; zero means the scroll has
    /// not started yet, and Update uses that to run its one-time setup.
    /// </summary>
    private float m_bScrollStartTime;
    /// <summary>
    /// Seconds the auto-scroll takes to cross all rows: 0.1 s per run below 10 runs, otherwise 1 s.
    /// </summary>
    private float m_fScrollTotalTime;
    /// <summary>
    /// Number of runs actually applied. Start first copies the requested count and lowers it to i +
    /// 1 when it stops early; Update and the special-event counters read it.
    /// </summary>
    private int m_iAutoClearCount;

    private DateTime m_dtStartMovieAd = DateTime.Now;
    /// <summary>
    /// Suffix passed to every SbString name lookup, so this popup's widgets and its per-run rows
    /// are addressed under one shared key.
    /// </summary>
    string m_strIndex = "auto";
    /// <summary>
    /// Scroll panel position read by Update when the scroll starts; Start writes it back into the
    /// panel on a rerun so the grid begins from the same place.
    /// </summary>
    private Vector3 m_v3ScrollStartPos = Vector3.zero;
    void OnDestroy()
    {

    }

    void Awake()
    {

    }

    /// <summary>
    /// Runs both when Unity starts the component and again from EH_btn_Again, so every step must
    /// cope with the popup and rows already existing.
    /// </summary>
    void Start()
    {
        // Reset the scroll state so the auto-scroll in Update can run again after an Again press.
        m_bInitScroll = false;
        m_bScrollEnd = false;
        m_bScrollStartTime = 0f;
        m_fScrollTotalTime = 0f;

        GameObject main;

        // The popup prefab is instantiated only the first time; on a rerun the existing one is
        // given back its child id and its scroll panel is returned to the stored start position.
        if (m_CUI.GetUI(m_CUI.SbString("demong_result_reward_set(Clone)", m_strIndex)) == null)
        {
            main = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_result_reward_set"));
            m_CUI.AddDynamicUI(main.transform, "Anchor", m_strIndex);
            m_CUI.AddPopupUI(main.name, EChildID.autoResult);
        }
        else
        {
            m_CUI.SetPopupChildID(m_CUI.SbString("demong_result_reward_set(Clone)", m_strIndex), EChildID.autoResult);
            m_CUI.SetUIScrollViewLastPos(m_CUI.SbString("result_reward_clear_Panel", m_strIndex), m_v3ScrollStartPos);
        }

        CItemControl cCItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUnitControl cCUnitControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL) as CUnitControl;
        CSoundControl cCSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
        cCSoundControl.Play("fx_Get_item");
        CMapControl cCMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        CLanguageControl cLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);


        int iIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
        int iAutoClearCount = CSingleton<CClient>.Instance.pGameMode.iAutoClearCount;

        CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
        stMapInfo cMapInfo = cCMapControl.GetMapInfo(iIndex);
        // Adds the dungeon round drops and hunter gold to the user's info once, before the per-run
        // loop; it returns without effect for map types other than gold, exp and illusion.
        CalcDungeonRound(iIndex);

        // The OK button is routed to m_CUI's RemovePopupUI, while Again is routed to this
        // component's EH_btn_Again.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_result_reward_ok", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_result_reward_ok", m_strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_result_reward_again", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_result_reward_again", m_strIndex), "EH_btn_Again", UIButtonMessage.Trigger.OnClick);

        CSingleton<CClient>.Instance.pGameMode.bLose = !CSingleton<CClient>.Instance.pGameMode.bWin;

        stClearMapInfo cInfo = cCMapControl.GetClearMap(iIndex);
        // Rank widgets shown per grade: S shows all three, A shows the first two, B shows only the
        // third, and any other grade hides all three.
        switch (cInfo.eMapResult)
        {
            case CUserInfo.e_MapResult.S:
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), true);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), true);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), true);
                break;
            case CUserInfo.e_MapResult.A:
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), true);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), true);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), false);
                break;
            case CUserInfo.e_MapResult.B:
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), false);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), false);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), true);
                break;
            default:
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), false);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), false);
                m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), false);
                break;
        }

        float fPer = 1f;
        // Gold multiplier by grade, applied later to the stage gold: S keeps it all, A 80 %, B 60
        // %, and any other grade 0.
        switch (cInfo.eMapResult)
        {
            case CUserInfo.e_MapResult.S:
                fPer = 1f;
                break;
            case CUserInfo.e_MapResult.A:
                fPer = 0.8f;
                break;
            case CUserInfo.e_MapResult.B:
                fPer = 0.6f;
                break;
            default:
                fPer = 0f;
                break;
        }

        bool bGoldUp = user.CheckGoldUp();
        bool bExpUP = user.CheckExpUp();

        float fEvnetGold = 0f;
        float fEventExp = 0f;
        float fItemIncrease = 0f;
        float fEventHunterExp = 0f;

        // Only normal and hard maps look up the reward event; every other type keeps all four
        // bonuses at 0, so their event icons stay hidden and no bonus is added.
        e_EventSpecial eEvent = e_EventSpecial.none;
        if(cMapInfo.eType == stMapInfo.e_Type.normal)
            eEvent = e_EventSpecial.mapnormalreward;
        else if (cMapInfo.eType == stMapInfo.e_Type.hard)
            eEvent = e_EventSpecial.maphardreward;

        if (eEvent != e_EventSpecial.none)
        {
            // Event value slots as used below: 1 is the exp bonus, 2 gold, 3 item count and 4
            // hunter exp, each a fraction added on top of the base value.
            fEventExp = cDailyControl.GetSpecialEventValue(eEvent, 1);
            fEvnetGold = cDailyControl.GetSpecialEventValue(eEvent, 2);
            fItemIncrease = cDailyControl.GetSpecialEventValue(eEvent, 3);
            fEventHunterExp = cDailyControl.GetSpecialEventValue(eEvent, 4);
        }

        m_iAutoClearCount = iAutoClearCount;

        GameObject objGrid = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_result_reward_set");

        GameObject panel;

        // One pass per requested run; each pass builds or reuses the grid row suffixed with i and
        // applies that run's rewards to the user immediately, so later rows start from the totals
        // that earlier rows left.
        for (int i = 0; i < iAutoClearCount; ++i)
        {
            // Rows are created only when missing, so a rerun with the same or a smaller count
            // reuses the existing rows.
            if (m_CUI.GetUI(m_CUI.SbString("element_result_reward_set(Clone)", m_strIndex, i)) == null)
            {
                panel = GameObject.Instantiate(objGrid) as GameObject;
                m_CUI.AddDynamicUI(panel.transform, m_CUI.SbString("result_reward_clear_grid", m_strIndex), m_CUI.SbString(m_strIndex, i));
            }            

            int iGold = cMapInfo.iStageGold;
            int iExp = cMapInfo.iStageExp;
            int iExHunterExp = cMapInfo.iHunterExp;

            m_CUI.ActiveUI(m_CUI.SbString("txt_rank_multiple1", m_strIndex, i), bGoldUp);

            // Wires the three event icons event_image02 to event_image04 to m_CUI's press and
            // release detail handlers, passing the event kind and the slot number j as data.
            for (byte j = 2; j <= 4; ++j)
            {
                m_CUI.EditButtonLinkScript(m_CUI.SbString("event_image0", j, m_strIndex, i), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("event_image0", j, m_strIndex, i), "EH_btn_PressEventDetail", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString("event_image0", j, m_strIndex, i), eEvent, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2(m_CUI.SbString("event_image0", j, m_strIndex, i), j, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript(m_CUI.SbString("event_image0", j, m_strIndex, i), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("event_image0", j, m_strIndex, i), "EH_btn_ReleaseEventDetail", UIButtonMessage.Trigger.OnRelease);
            }

            m_CUI.ActiveUI(m_CUI.SbString("event_image02", m_strIndex, i), (fEvnetGold > 0f));
            m_CUI.ActiveUI(m_CUI.SbString("event_image03", m_strIndex, i), (fItemIncrease > 0f));
            m_CUI.ActiveUI(m_CUI.SbString("event_image04", m_strIndex, i), (fEventHunterExp > 0f));

            // Gold trace: stage gold 1000, an item bonus of 0.5 gives 1500; grade A (0.8) gives
            // 1200; hunter gold 50 makes 1250; an event bonus of 0.1 adds 125 for 1375. The event
            // bonus therefore also applies to the hunter gold.
            if (bGoldUp)
            {
                float fPercent = user.GoldUpItem(true);
                iGold = Mathf.FloorToInt(iGold * (1f + fPercent));
            }
            if (bExpUP)
            {
                float fPercent = user.ExpUpItem(true);
                iExp = Mathf.FloorToInt(iExp * (1f + fPercent));
            }

            // The double cast followed by the int cast truncates, so 1500 at 0.6 gives 900 and
            // 1001 at 0.6 gives 600.
            iGold = (int)((double)iGold * fPer);
            iGold += user.GetHunterGold();

            iGold += Mathf.FloorToInt(iGold * fEvnetGold);
            iExp += Mathf.FloorToInt(iExp * fEventExp);

            iExHunterExp += Mathf.FloorToInt(iExHunterExp * fEventHunterExp);

            user.iGold += iGold;

            m_CUI.ActiveUI(m_CUI.SbString("hunter_rank_lv_image", m_strIndex, i), false);
            // Caps the hunter exp gain at the total needed for level 100: with a cap of 1000,
            // current exp 950 and a gain of 100, the sum 1050 is 50 over, so the gain becomes 50.
            // A negative result is clamped to 0.
            int iHunterNowExp = user.iHunterExp + iExHunterExp;
            int iHunterMaxExp = cCUnitControl.LevelToExpHunter(100);

            if (iHunterMaxExp <= iHunterNowExp)
            {
                iExHunterExp -= iHunterNowExp - iHunterMaxExp;
                if (iExHunterExp < 0) iExHunterExp = 0;
            }

            // The "before" bar uses the user's exp before this run's gain is added, and the
            // "after" bar uses the capped gain; iDisplayExpIndex is the number of levels crossed.
            int iTotalUserExp = user.iHunterExp;

            short iExpLevel = cCUnitControl.ExpToLevelHunter(iTotalUserExp);
            int iLevelGainExp = cCUnitControl.LevelToGainExpHunter(iTotalUserExp);
            int iLevelNeedExp = cCUnitControl.LevelNeedExpHunter(iExpLevel);
            float fPercentBefore = CDefine.CalPercent((float)iLevelNeedExp, (float)iLevelGainExp);

            int iNewTotalExp = user.iHunterExp + iExHunterExp;
            short iNewExpLevel = cCUnitControl.ExpToLevelHunter(iNewTotalExp);
            int iNewLevelGainExp = cCUnitControl.LevelToGainExpHunter(iNewTotalExp);
            int iNewLevelNeedExp = cCUnitControl.LevelNeedExpHunter(iNewExpLevel);
            float fPercentAfter = CDefine.CalPercent((float)iNewLevelNeedExp, (float)iNewLevelGainExp);

            // The next-exp bar is set straight to the final fill, and the main bar starts at the
            // old fill for FillAmountExp to animate.
            m_CUI.EditUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_next_exp_bar", m_strIndex, i), fPercentAfter);
            m_CUI.EditUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex, i), fPercentBefore);

            m_CUI.EditUILabelText(m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex, i), m_CUI.SbString(CDefine.ToHalfAdjust(fPercentBefore * 100f, 1d), "%"));

            int iDisplayExpIndex = iNewExpLevel - iExpLevel;
            // Both coroutines receive the same level count, so the bar and the percentage label
            // pass through the same number of full fills.
            StartCoroutine(FillAmountExp(0.1f, m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex, i), fPercentBefore, fPercentAfter, iDisplayExpIndex));

            StartCoroutine(EditUILabelTextNumber(0.1f, m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex, i), fPercentBefore * 100f, fPercentAfter * 100f, iDisplayExpIndex));

            if (iDisplayExpIndex > 0)
            {
                StartCoroutine(ActiveLevelUp(0.3f, m_CUI.SbString("hunter_rank_lv_image", m_strIndex, i)));
                StartCoroutine(EditLevelUpText(0.1f, m_CUI.SbString("txt_hunter_rank_num", m_strIndex, i), iExpLevel, iDisplayExpIndex));
            }

            // The gain is committed only after the bars are computed, so the next row's "before"
            // values include this run.
            user.AddHunterRankExp(iExHunterExp);

            // The label first shows the new rank; EditLevelUpText then overwrites it with the old
            // level and steps it up, ending on the old level plus the levels gained.
            m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_rank_num", m_strIndex, i), m_CUI.SbString("Lv.", user.sHunterRank));
            m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_rank_exp_num", m_strIndex, i), m_CUI.SbString("+ ", m_CUI.InsertComma(iExHunterExp.ToString())));

            m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_get_exp_num", m_strIndex, i), m_CUI.SbString("+ ", m_CUI.InsertComma(iExHunterExp.ToString())));
            m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_get_gold_num", m_strIndex, i), m_CUI.SbString("+ ", m_CUI.InsertComma(iGold.ToString())));
            m_CUI.EditUILabelText(m_CUI.SbString("txt_playTime", m_strIndex, i), m_CUI.SbString(cLanguage.GetText(10000168), " : [", GetPlayTime(), "]"));

            m_CUI.EditUILabelText(m_CUI.SbString("txt_get_gold_num", m_strIndex, i), m_CUI.SbString("+ ", m_CUI.InsertComma(iGold.ToString())));
            m_CUI.EditUILabelText(m_CUI.SbString("result_reward_count_num", m_strIndex, i), m_CUI.InsertComma((i + 1).ToString()));

            int iRound = 0;
            long lFastTime = 0;
            bool bPart = false;
            // Extra daily tries from the map-plus-count event for this map type, floored to whole
            // tries; it is also used for the early stop below and in RefreshTryCountUI.
            int iAddCount = Mathf.FloorToInt(cDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)cMapInfo.eType));

            // Drops, energy use and quests are applied only on a win; a loss still records a clear
            // entry, with a zero clear time and round.
            if (CSingleton<CClient>.Instance.pGameMode.bWin)
            {
                // The elapsed time is cast to whole seconds before being multiplied by 1000, so
                // the stored clear time is always a multiple of 1000.
                lFastTime = (long)(Time.time - CSingleton<CClient>.Instance.pGameMode.fStartTime) * 1000L;

                iRound = user.iRoundNow;

                int iInfinityRound = 0;
                if (cMapInfo.eType == stMapInfo.e_Type.infinity)
                {
                    // For infinity maps the round is the larger of the map control's infinity
                    // round and the user's current round.
                    iRound = iInfinityRound = cCMapControl.GetInfinityRound();
                    if (iInfinityRound < user.iRoundNow)
                    {
                        iRound = user.iRoundNow;
                    }
                }

                int iMapIndex = iIndex;
                // Merges the monster drops into the stage item table: counts add for ids present
                // in both, and new ids are inserted.
                Dictionary<int, int> dicItem = cCItemControl.GetStageItem(iMapIndex);
                Dictionary<int, int> dicMonster = user.GetDropItem();
                foreach (int iKey in dicMonster.Keys)
                {
                    if (dicItem.ContainsKey(iKey))
                    {
                        dicItem[iKey] += dicMonster[iKey];
                    }
                    else
                        dicItem.Add(iKey, dicMonster[iKey]);
                }

                // On hard maps a part item is guaranteed when none dropped, the allowed tries are
                // at most one more than those used (with 3 allowed and 2 used, 3 <= 3), and the
                // stored part-reward count for the map is zero.
                if (cMapInfo.eType == stMapInfo.e_Type.hard)
                {
                    foreach (int iKey in dicItem.Keys)
                    {
                        CItem.e_Type eItem = cCItemControl.GetItemType(iKey);
                        if (eItem == CItem.e_Type.part)
                        {
                            bPart = true;
                            break;
                        }
                    }
                    // bPart is true here only if a part dropped; it also becomes true when a part
                    // is added below, and either way the day's part-reward count rises in the
                    // clear record.
                    if (!bPart)
                    {
                        if (iAddCount + cMapInfo.btTryCount <= cCMapControl.GetDayTryCount(cMapInfo.iIndex) + 1)
                        {
                            if (cCMapControl.dicClearMapInfo.ContainsKey(iIndex))
                            {
                                if (cCMapControl.dicClearMapInfo[iIndex].iDayRewardPartCount == 0)
                                {
                                    int iPart = cCItemControl.GetHardModePartItem(iIndex);

                                    if (iPart != 0)
                                    {
                                        if (!dicItem.ContainsKey(iPart))
                                            dicItem.Add(iPart, 1);
                                        else
                                            dicItem[iPart] += 1;

                                        bPart = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (cMapInfo.eType == stMapInfo.e_Type.mirror)
                {
                    bool bRemovePart = false;
                    // On mirror maps, when any part item is present, item 600001 is taken out of
                    // the rewards.
                    foreach (int iKey in dicItem.Keys)
                    {
                        CItem.e_Type eItem = cCItemControl.GetItemType(iKey);
                        if (eItem == CItem.e_Type.part)
                        {
                            bRemovePart = true;
                            break;
                        }
                    }

                    if (bRemovePart) dicItem.Remove(600001);
                }

                Dictionary<int, int> dicReward = new Dictionary<int, int>();
                if (dicItem.Count > 0)
                {
                    
                    foreach (int iKey in dicItem.Keys)
                    {
                        // Item event bonus per id: 3 items at 0.5 adds floor(1.5) = 1 for 4, and 1
                        // item at 0.5 adds nothing.
                        dicReward.Add(iKey, dicItem[iKey] + Mathf.FloorToInt(dicItem[iKey] * fItemIncrease));
                    }
                    foreach (int iKey in dicReward.Keys)
                    {
                        user.AddItem(iKey, dicReward[iKey]);
                    }
                   
                }
                // Fills this run's seven reward slots; an empty dictionary hides all of them.
                InitScrollRewardItem(dicReward, i);

                m_CUI.ActiveUI(m_CUI.SbString("txt_result_reward_nothing", m_strIndex, i), dicItem.Count == 0);


                // btLife is the larger of the lose and win energy costs and is used only for the
                // timestamp check; the subtraction below uses the win cost.
                byte btLife = cMapInfo.btLoseEnergy;
                if (cMapInfo.btLoseEnergy < cMapInfo.btWinEnergy)
                {
                    btLife = cMapInfo.btWinEnergy;
                }

                int iHunterLevelLife = cCUnitControl.GetLifeCount(user.sHunterRank);

                // Stamps the life time key when this run takes the user from at or above the
                // level's life cap to below it. With a cap of 50, life 52 and a cost of 5, 47 is
                // below 50, so the server time is stored as a yyyyMMddHHmmss number.
                if (iHunterLevelLife <= user.iLife && iHunterLevelLife > user.iLife - btLife)
                {
                    System.DateTime timeTmp = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                    user.lLifeDateKey = long.Parse(timeTmp.ToString("yyyyMMddHHmmss"));
                }

                user.iLife -= cMapInfo.btWinEnergy;

                user.QuestProcess(CQuestControl.e_Action.missionClear, 1, 0, cMapInfo.iIndex, (byte)cMapInfo.eType);
                user.QuestProcess(CQuestControl.e_Action.areaClear, 1, cMapInfo.usZoneNo, (int)cMapInfo.eType, 0);
                user.QuestProcess(CQuestControl.e_Action.missionSpecial, 1, (byte)cMapInfo.eType, 0, 0, 0, 0, 0, 0, 0, false);
                user.QuestProcess(CQuestControl.e_Action.useLife, cMapInfo.btWinEnergy, 0, 0, 0, 0, 0, 0, 0, 0, false);
            }

            // Builds a fresh clear record carrying over the stored clear, daily try and part
            // counts, then bumps them and hands it to SetClearMap, so the next pass sees this
            // run's counts.
            stClearMapInfo cMapInfoOut = new stClearMapInfo();
            cMapInfoOut.iMapIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
            cMapInfoOut.bMapClear = CSingleton<CClient>.Instance.pGameMode.bWin;
            cMapInfoOut.lClearTime = lFastTime;
            cMapInfoOut.dateTime = DateTime.Now;

            cMapInfoOut.eMapResult = cInfo.eMapResult;

            if (cCMapControl.dicClearMapInfo.ContainsKey(iIndex))
            {
                cMapInfoOut.iClearCount = cCMapControl.dicClearMapInfo[iIndex].iClearCount;
                cMapInfoOut.iDayTryCount = cCMapControl.dicClearMapInfo[iIndex].iDayTryCount;
                cMapInfoOut.iDayRewardPartCount = cCMapControl.dicClearMapInfo[iIndex].iDayRewardPartCount;
            }

            // Gold, exp and illusion dungeons count as a clear even when lost; daily try and part
            // counts rise only on maps that have a try limit.
            if (CSingleton<CClient>.Instance.pGameMode.bWin || cMapInfo.eType == stMapInfo.e_Type.gold || cMapInfo.eType == stMapInfo.e_Type.exp || cMapInfo.eType == stMapInfo.e_Type.illusion)
            {
                cMapInfoOut.iClearCount += 1;

                if (cMapInfo.btTryCount != 0)
                {
                    cMapInfoOut.iDayTryCount += 1;
                    if (bPart)
                    {
                        cMapInfoOut.iDayRewardPartCount += 1;
                    }
                }

            }
            // Mirror maps keep the stored max round unless this run was won; other types always
            // write the round, which is 0 after a loss.
            if (cMapInfo.eType == stMapInfo.e_Type.mirror)
            {
                if (CSingleton<CClient>.Instance.pGameMode.bWin)
                {
                    cMapInfoOut.iMaxRound = iRound;
                }
            }
            else
            {
                cMapInfoOut.iMaxRound = iRound;
            }

            cCMapControl.SetClearMap(cMapInfoOut);

            // Stops early when the remaining energy cannot pay another win, or when a hard map has
            // used all its allowed tries; m_iAutoClearCount then becomes the number of runs done.
            if (user.iLife - cMapInfo.btWinEnergy < 0)
            {
                m_iAutoClearCount = i + 1;
                break;
            }
            else if (cMapInfo.eType == stMapInfo.e_Type.hard && (iAddCount + cMapInfo.btTryCount) <= cCMapControl.GetDayTryCount(cMapInfo.iIndex))
            {
                m_iAutoClearCount = i + 1;
                break;
            }
        }

        // Repositions the grid and clamps the scroll view once all rows exist, before the
        // auto-scroll starts.
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("result_reward_clear_grid", m_strIndex), true);
        m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("result_reward_clear_Panel", m_strIndex));

        m_CUI.ActiveUI(m_CUI.SbString("txt_result_reward_life_num", m_strIndex), cMapInfo.btWinEnergy != 0);
        m_CUI.ActiveUI(m_CUI.SbString("result_reward_life_image", m_strIndex), cMapInfo.btWinEnergy != 0);
        // Energy label as current/limit, where the limit comes from the hunter rank.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_life_num", m_strIndex), m_CUI.SbString(user.iLife, "/", cCUnitControl.GetLifeCount(user.sHunterRank)));

        // The 0.1 s delay means Update starts scrolling only after Start has returned.
        StartCoroutine(InitScrollValue(0.1f, true));
        m_bButtonActive = true;

        bool bClear = cDailyControl.CheckSpecialEventMap(e_EventSpecial.mapclearcount, iIndex);

        if (bClear)
        {
            cShopSaveInfo cShopSave = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

            List<int> lstIndex = cDailyControl.GetSpecialEventList(e_EventSpecial.mapclearcount, (byte)cMapInfo.eType);

            // Each map-clear-count event for this map type gets the number of runs actually
            // applied, not the number requested, and is then saved.
            for (int i = 0; i < lstIndex.Count; ++i)
            {
                if (!cShopSave.dicSpecialEvent.ContainsKey(lstIndex[i]))
                    cShopSave.dicSpecialEvent.Add(lstIndex[i], 0);

                cShopSave.dicSpecialEvent[lstIndex[i]] += m_iAutoClearCount;
                cDailyControl.SaveSpecialEvent(lstIndex[i]);
            }
        }

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        // Saves only after every run's gold, items, exp and clear records have been applied.
        CSingleton<CFileControl>.Instance.SaveFile();

        // Clears the per-play experience and hunted-monster data so that a following run does not
        // count it again.
        user.ResetExperience();
        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
        RefreshTryCountUI(cMapInfo.iIndex);

        // Refreshes any open screens whose try counts, items or character data depend on the
        // values changed above; each call is skipped when that UI has no instance.
        if (CSingletonMono<CChildPlayReadyUI>.Instance != null) CSingletonMono<CChildPlayReadyUI>.Instance.Start();
        if (CSingletonMono<CChildSelectMissionUI>.Instance != null) CSingletonMono<CChildSelectMissionUI>.Instance.ResetTryCount();
        if (CSingletonMono<CChildChallengeReadyUI>.Instance != null) CSingletonMono<CChildChallengeReadyUI>.Instance.Start();
        if (CSingletonMono<CChildQuickClearUI>.Instance != null) CSingletonMono<CChildQuickClearUI>.Instance.RefreshTryCountUI(cMapInfo.iIndex);
        if (CSingletonMono<CChildDungeonUI>.Instance != null) CSingletonMono<CChildDungeonUI>.Instance.Start();
        if (CSingletonMono<CChildItemStageUI>.Instance != null) CSingletonMono<CChildItemStageUI>.Instance.Start();
        if (CSingletonMono<CChildInventoryUI>.Instance != null) CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
        if (CSingletonMono<CCharacterUI>.Instance != null) CSingletonMono<CCharacterUI>.Instance.ResetDisplay();

        // The tracked label uses the requested run count from the game mode, which may be larger
        // than the runs actually applied.
        CSingleton<CClient>.Instance.TrackEvent("Stage", "AutoResult" + CSingleton<CClient>.Instance.pGameMode.iAutoClearCount, cMapInfo.iIndex.ToString(), string.Empty, 1L);
    }

    /// <summary>
    /// Adds the drops of every round up to the user's best round for gold, exp and illusion
    /// dungeons. Each round r is looked up in the drop stage table at a per-type base key plus r,
    /// and rounds with no entry are skipped.
    /// </summary>
    private void CalcDungeonRound(int iIndex)
    {
        CMapControl cMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        stMapInfo cMapInfo = cMapControl.GetMapInfo(iIndex);

        if (cMapInfo.eType != stMapInfo.e_Type.gold && cMapInfo.eType != stMapInfo.e_Type.exp && cMapInfo.eType != stMapInfo.e_Type.illusion)
        {
            return;
        }

        int iMaxRound = 0;
        int iDropCount = 0;
        int iDropItem = 0;

        CItemControl cItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        int iStartIndex = 10000000;
        if (cMapInfo.eType == stMapInfo.e_Type.gold)
        {
            iStartIndex = 10000000;
            iMaxRound = CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxGoldDungeonRound;
        }
        else if (cMapInfo.eType == stMapInfo.e_Type.exp)
        {
            iStartIndex = 11000000;
            iMaxRound = CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxExpDungeonRound;
        }
        else if (cMapInfo.eType == stMapInfo.e_Type.illusion)
        {
            iStartIndex = 9000000;
            iMaxRound = CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxIllusionDungeonRound;
        }

        List<stMapInfo> lstIllusionCategory = cMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, cMapInfo.eType);

        CItem.e_Type eItem = cItemControl.GetItemType(iDropItem);

        // With a best round of 3 the keys base, base+1 and base+2 are read; a best round of 0 adds
        // nothing.
        for (int i = 0; i < iMaxRound; ++i)
        {
            if (cItemControl.dicDropStage.ContainsKey(iStartIndex + i))
            {
                stDropSet tmpDrop = cItemControl.dicDropStage[iStartIndex + i];
                if (cMapInfo.eType == stMapInfo.e_Type.illusion)
                {
                    // Illusion maps pick the drop entry by the map's offset from the first map in
                    // its sorted dungeon category; other types always use entry 0. The minimum
                    // drop count is used as the amount.
                    iDropItem = tmpDrop.lstDropItemSet[cMapInfo.iIndex - lstIllusionCategory[0].iIndex].iDropItem;
                    iDropCount = tmpDrop.lstDropItemSet[cMapInfo.iIndex - lstIllusionCategory[0].iIndex].iDropMin;
                }
                else
                {
                    iDropItem = tmpDrop.lstDropItemSet[0].iDropItem;
                    iDropCount = tmpDrop.lstDropItemSet[0].iDropMin;
                }
                
                // Item id 899998 is added as hunter gold instead of as an item.
                if (iDropItem == 899998)
                {
                    CSingleton<CClient>.Instance.pUser.pUserInfo.AddHunterGold(iDropCount);
                }
                else
                {
                    eItem = cItemControl.GetItemType(iDropItem);
                    if (eItem == CItem.e_Type.group)
                    {
                        stGroupInfo stGroup = cItemControl.GetGroupInfo(iDropItem);
                        // A group item is replaced by one of its members chosen at random;
                        // Random.Range with int bounds excludes the upper bound, so every index is
                        // valid.
                        iDropItem = stGroup.lstItem[UnityEngine.Random.Range(0, stGroup.lstItem.Count)];
                    }
                    CSingleton<CClient>.Instance.pUser.pUserInfo.AddGetItem(iDropItem, iDropCount);
                }
            }
        }
    }

    /// <summary>
    /// Shows remaining/total daily tries for the map. With 3 base tries, 2 from the event and 4
    /// used, it shows "1/5". Hard maps count tries per map, other types per map type.
    /// </summary>
    public void RefreshTryCountUI(int iKey)
    {
        CLanguageControl cLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CMapControl cMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        stMapInfo cMapInfo = cMapControl.GetMapInfo(iKey);

        CDailyControl cCDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;

        int iAddCount = Mathf.FloorToInt(cCDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)cMapInfo.eType));

        // Both try labels are hidden for maps with no try limit.
        m_CUI.ActiveUI(m_CUI.SbString("txt_limit_num", m_strIndex), cMapInfo.btTryCount != 0);
        m_CUI.ActiveUI(m_CUI.SbString("txt_Clear_nm", m_strIndex), cMapInfo.btTryCount != 0);

        if (cMapInfo.eType == stMapInfo.e_Type.hard)
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_Clear_nm", m_strIndex), m_CUI.SbString(iAddCount + cMapInfo.btTryCount - cMapControl.GetDayTryCount(cMapInfo.iIndex), "/", (cMapInfo.btTryCount + iAddCount)));
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_Clear_nm", m_strIndex), m_CUI.SbString(iAddCount + cMapInfo.btTryCount - cMapControl.GetDayTypeTryCount(cMapInfo.eType), "/", (cMapInfo.btTryCount + iAddCount)));
        }

        m_CUI.EditUILabelText(m_CUI.SbString("result_reward_Label_again", m_strIndex), 20000216);

        // On a hard map with all tries used, the Again label switches to a different text id.
        if (cMapInfo.eType == stMapInfo.e_Type.hard && (iAddCount + cMapInfo.btTryCount) <= cMapControl.GetDayTryCount(cMapInfo.iIndex))
        {
            m_CUI.EditUILabelText(m_CUI.SbString("result_reward_Label_again", m_strIndex), 20000698);
        }
    }

    /// <summary>
    /// Lays out one run's rewards in the row's seven slots, keeping them centred. The first slot
    /// used is 3 for one to three items, 2 for four or five, and 1 otherwise. For example, two
    /// items fill slots 3 and 4, and five items fill slots 2 to 6.
    /// </summary>
    private void InitScrollRewardItem(Dictionary<int, int> dicItem, int iClearCount)
    {
        CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CLanguageControl cLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl cCItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CAdvanceControl cAdvance = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;

        List<int> lstDropItem = new List<int>();

        foreach (int iItem in dicItem.Keys)
        {
            lstDropItem.Add(iItem);
        }

        int iLoopCount = 1;

        // Both this check and the next one give 3 for a single item.
        if (lstDropItem.Count == 1.0f) iLoopCount = 3;

        if (lstDropItem.Count == 2 || lstDropItem.Count == 3) iLoopCount = 3;
        if (lstDropItem.Count == 4 || lstDropItem.Count == 5) iLoopCount = 2;

        int iItemCounter = 0;

        // Slots outside the chosen range are hidden. With zero items every slot is hidden, and
        // beyond seven items only the first seven are shown.
        for (int i = 1; i <= 7; ++i)
        {
            if (i < iLoopCount || iLoopCount + lstDropItem.Count <= i)
            {
                m_CUI.ActiveUI(m_CUI.SbString("demong_reward_item_slot", i, m_strIndex, iClearCount), false);
            }

            if (iLoopCount <= i && i < iLoopCount + lstDropItem.Count && lstDropItem.Count != 0)
            {
                m_CUI.ActiveUI(m_CUI.SbString("demong_reward_item_slot", i, m_strIndex, iClearCount), true);
                ++iItemCounter;

                // iItemCounter counts the slots used so far, so the item index follows dictionary
                // order from the starting slot.
                int iItemIndex = lstDropItem[iItemCounter - 1];

                CItem.e_Type eItem = cCItemControl.GetItemType(iItemIndex);
                // Only the sprite matching the item type stays visible; the grade sprite is shown
                // only for runes.
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_grade", i, m_strIndex, iClearCount), eItem == CItem.e_Type.rune);
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", i, m_strIndex, iClearCount), eItem == CItem.e_Type.rune);
                
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", i, m_strIndex, iClearCount), eItem == CItem.e_Type.material);
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", i, m_strIndex, iClearCount), eItem == CItem.e_Type.etc);
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", i, m_strIndex, iClearCount), eItem == CItem.e_Type.part);
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", i, m_strIndex, iClearCount), eItem == CItem.e_Type.relic);
                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", i, m_strIndex, iClearCount), eItem == CItem.e_Type.character);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_item_slot", i, m_strIndex, iClearCount), m_CUI.SbString("x ", m_CUI.InsertComma(dicItem[iItemIndex].ToString())));

                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", i, m_strIndex, iClearCount), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", i, m_strIndex, iClearCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                // The item id is attached to both press and release so m_CUI's detail handlers
                // know which item to show or hide.
                m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", i, m_strIndex, iClearCount), iItemIndex, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", i, m_strIndex, iClearCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", i, m_strIndex, iClearCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", i, m_strIndex, iClearCount), iItemIndex, UIButtonMessage.Trigger.OnRelease);

                switch (eItem)
                {
                    case CItem.e_Type.rune:
                        {
                            stRuneInfo runeinfo = cCItemControl.GetRuneInfo(iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", i, m_strIndex, iClearCount), runeinfo.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor((byte)runeinfo.eGrade));
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_grade", i, m_strIndex, iClearCount), m_CUI.SbString("rarity_", (byte)runeinfo.eGrade));
                            break;
                        }
                    case CItem.e_Type.material:
                        {
                            stMaterialInfo info = cCItemControl.GetMaterialInfo(iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", i, m_strIndex, iClearCount), info.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor(info.btGrade));
                            break;
                        }
                    case CItem.e_Type.etc:
                        {
                            stEtcInfo info = cCItemControl.GetEtcInfo(iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", i, m_strIndex, iClearCount), info.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor(info.btGrade));
                            break;
                        }
                    case CItem.e_Type.part:
                        {
                            stPartInfo info = cCItemControl.GetPartInfo(iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", i, m_strIndex, iClearCount), info.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor(info.btGrade));
                            break;
                        }
                    case CItem.e_Type.relic:
                        {
                            stRelicInfo info = cCItemControl.GetRelicInfo(iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", i, m_strIndex, iClearCount), info.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor(info.btGrade));
                            break;
                        }
                    case CItem.e_Type.character:
                        {
                            stItemChaInfo info = cCItemControl.GetItemChaInfo(iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", i, m_strIndex, iClearCount), info.strIcon);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor(info.btGrade));
                            break;
                        }
                    // Group items have no type sprite of their own, so the icon goes into the
                    // first type sprite whose atlas contains it, in the order rune, material, etc,
                    // part, relic, character. If none match, no icon is shown.
                    case CItem.e_Type.group:
                        {
                            stGroupInfo stGroup = cCItemControl.GetGroupInfo(iItemIndex);
                            m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", i, m_strIndex, iClearCount), cAdvance.GetMasteryColor(stGroup.btGrade));
                            if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_rune", i, m_strIndex, iClearCount), stGroup.strIcon) != null)
                            {
                                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", i, m_strIndex, iClearCount), true);
                                m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", i, m_strIndex, iClearCount), stGroup.strIcon);
                            }
                            else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_material", i, m_strIndex, iClearCount), stGroup.strIcon) != null)
                            {
                                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", i, m_strIndex, iClearCount), true);
                                m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", i, m_strIndex, iClearCount), stGroup.strIcon);
                            }
                            else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_etc", i, m_strIndex, iClearCount), stGroup.strIcon) != null)
                            {
                                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", i, m_strIndex, iClearCount), true);
                                m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", i, m_strIndex, iClearCount), stGroup.strIcon);
                            }
                            else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_part", i, m_strIndex, iClearCount), stGroup.strIcon) != null)
                            {
                                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", i, m_strIndex, iClearCount), true);
                                m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", i, m_strIndex, iClearCount), stGroup.strIcon);
                            }
                            else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_relic", i, m_strIndex, iClearCount), stGroup.strIcon) != null)
                            {
                                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", i, m_strIndex, iClearCount), true);
                                m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", i, m_strIndex, iClearCount), stGroup.strIcon);
                            }
                            else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_char", i, m_strIndex, iClearCount), stGroup.strIcon) != null)
                            {
                                m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", i, m_strIndex, iClearCount), true);
                                m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", i, m_strIndex, iClearCount), stGroup.strIcon);
                            }
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Sets a one-shot flag; calls after the first return at once.
    /// </summary>
    void ThisRemovePopupUI()
    {
        if (m_bThisRemovePopupUI == true)
            return;

        m_bThisRemovePopupUI = true;
    }

    void Update()
    {
        if (CSingleton<CInput>.Instance.Touch)
        {
        }

        // The scroll runs once per Start: it waits for m_bInitScroll and stops for good once
        // m_bScrollEnd is set.
        if (m_bScrollEnd)
            return;

        if (m_bInitScroll)
        {
            // With a single run there is nothing to scroll, so the scroll ends immediately.
            if (m_iAutoClearCount == 1)
            {
                m_bScrollEnd = true;
                return;
            }
            // One-time setup on the first scrolling frame: choose the duration, record the start
            // time and position, and play the progress sound.
            if (m_bScrollStartTime == 0)
            {
                if (m_iAutoClearCount < 10)
                {
                    m_fScrollTotalTime = m_iAutoClearCount * 0.1f;
                }
                else
                {
                    m_fScrollTotalTime = 1f;
                }
                m_bScrollStartTime = Time.time;
                m_v3ScrollStartPos = m_CUI.GetUIScrollViewLastPos(m_CUI.SbString("result_reward_clear_Panel", m_strIndex));
                CSoundControl cCSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
                cCSoundControl.Play("fx_UI_progress");
            }

            int iCellHeight = (int)m_CUI.GetUIGridCellHeight(m_CUI.SbString("result_reward_clear_grid", m_strIndex));
            // Target position: with 5 runs and 100-high cells the end height is 500 - 75 = 425,
            // covered at 425 / 0.5 = 850 units per second from the start position.
            float fEndHeight = m_iAutoClearCount * iCellHeight - iCellHeight * 0.75f;
            float fnewPosY = m_v3ScrollStartPos.y + fEndHeight / m_fScrollTotalTime * (Time.time - m_bScrollStartTime);
            Vector3 v3 = m_CUI.GetUIScrollViewLastPos(m_CUI.SbString("result_reward_clear_Panel", m_strIndex));
            v3.y = fnewPosY;
            // When the target is passed, the view is parked one cell short of the end (325 in the
            // example above), clamped back within bounds, and the scroll stops.
            if (v3.y > fEndHeight)
            {
                m_bScrollEnd = true;
                v3.y = fEndHeight - iCellHeight;
                m_CUI.SetUIScrollViewLastPos(m_CUI.SbString("result_reward_clear_Panel", m_strIndex), v3);
                m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("result_reward_clear_Panel", m_strIndex), 0f));
                return;
            }
            m_CUI.SetUIScrollViewLastPos(m_CUI.SbString("result_reward_clear_Panel", m_strIndex), v3);
        }
    }

    /// <summary>
    /// Formats the time since the map started as mm:ss, padding single digits with a zero; 125 s
    /// gives "02:05". Minutes above 99 keep all their digits.
    /// </summary>
    private string GetPlayTime()
    {
        long lPlayTime = (long)(Time.time - CSingleton<CClient>.Instance.pGameMode.fStartTime);

        string iPlayMinute;
        long lPlayMinute = (long)(lPlayTime / 60);
        iPlayMinute = lPlayMinute.ToString();

        if (iPlayMinute.Length == 1)
            iPlayMinute = "0" + iPlayMinute;

        string iPlaySecond = ((long)(lPlayTime % 60)).ToString();

        if (iPlaySecond.Length == 1)
            iPlaySecond = "0" + iPlaySecond;

        return m_CUI.SbString(iPlayMinute, ":", iPlaySecond);
    }

    /// <summary>
    /// Animates the exp bar across level-ups. Each gained level first fills from the start value to
    /// full, with 0.3 passed where the final step passes 1, then schedules the next step 0.31 s
    /// later starting from 0. With two levels gained the steps run at 0.1 s, 0.41 s and 0.72 s, and
    /// the last one ends at fPerEnd.
    /// </summary>
    private IEnumerator FillAmountExp(float fDelay, string strUI, float fPerStart, float fPerEnd, int iLoop = 0)
    {
        yield return new WaitForSeconds(fDelay);

        if (iLoop == 0)
        {
            m_CUI.AddUISpriteFillAmount(strUI, 0, 1f, fPerStart, fPerEnd);
        }
        else
        {
            m_CUI.AddUISpriteFillAmount(strUI, 0, 0.3f, fPerStart, 1f);
            StartCoroutine(FillAmountExp(0.31f, strUI, 0f, fPerEnd, iLoop - 1));
        }
    }

    /// <summary>
    /// Same stepping as FillAmountExp, applied to the percentage label: it counts up to 100 % once
    /// per gained level and then to the final value, with one decimal and a "%" suffix.
    /// </summary>
    private IEnumerator EditUILabelTextNumber(float fDelay, string strUI, float fPerStart, float fPerEnd, int iLoop = 0)
    {
        yield return new WaitForSeconds(fDelay);

        if (iLoop == 0)
        {
            m_CUI.AddEditUILabelTextNumber(strUI, 0, 1f, fPerStart, fPerEnd, 1, string.Empty, "%");
        }
        else
        {
            m_CUI.AddEditUILabelTextNumber(strUI, 0, 0.3f, fPerStart, 1f, 1, string.Empty, "%");
            StartCoroutine(EditUILabelTextNumber(0.31f, strUI, 0f, fPerEnd, iLoop - 1));
        }
    }

    /// <summary>
    /// Shows "Lv." followed by the old level after the delay, then adds one level every 0.31 s
    /// until iLoop more levels have been shown, in step with the bar's refills.
    /// </summary>
    private IEnumerator EditLevelUpText(float fDelay, string strUI, int iLevel, int iLoop = 0)
    {
        yield return new WaitForSeconds(fDelay);

        m_CUI.EditUILabelText(strUI, m_CUI.SbString("Lv.", iLevel));

        if (iLoop > 0)
        {
            StartCoroutine(EditLevelUpText(0.31f, strUI, iLevel + 1, iLoop - 1));
        }
    }

    private IEnumerator ActiveLevelUp(float fDelay, string strUI)
    {
        yield return new WaitForSeconds(fDelay);

        m_CUI.ActiveUI(strUI, true);
    }

    /// <summary>
    /// Decides what Again does. When daily tries are used up, a hard map first offers a daily reset
    /// while resets are under the shop limit plus those exchanged, then the exchange purchase while
    /// under its limit, and otherwise a message. Too little energy opens the auto popup. Otherwise
    /// the panel tween is enabled and Start runs again.
    /// </summary>
    void EH_btn_Again(object data)
    {
        CMapControl cCMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        int iIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;

        stMapInfo cMapInfo = cCMapControl.GetMapInfo(iIndex);

        CDailyControl cCDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;

        int iAddCount = Mathf.FloorToInt(cCDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)cMapInfo.eType));

        // Hard maps compare against the per-map try count. Other types compare against the
        // per-type count, and only when a limit exists (base plus event tries not zero).
        if ((cMapInfo.eType == stMapInfo.e_Type.hard && (iAddCount + cMapInfo.btTryCount) <= cCMapControl.GetDayTryCount(cMapInfo.iIndex)) ||
            (cMapInfo.eType != stMapInfo.e_Type.hard && (iAddCount + cMapInfo.btTryCount) != 0 && (iAddCount + cMapInfo.btTryCount) <= cCMapControl.GetDayTypeTryCount(cMapInfo.eType)))
        {
            CShopControl cShop = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;

            stShopItem stTryItem = cShop.GetShopItemInfo(706);
            stShopItem stExChange = cShop.GetShopItemInfo(2001);

            if (cMapInfo.eType == stMapInfo.e_Type.hard && cCMapControl.GetDayResetCount(cMapInfo.iIndex) < (stTryItem.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount))
            {
                m_CUI.EH_btn_day_reset_check(cMapInfo.iIndex);
                return;
            }
            else if (cMapInfo.eType == stMapInfo.e_Type.hard && CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount < stExChange.btDailyLimit)
            {
                m_CUI.EH_btn_BuyExChangeHardResetCount();
                return;
            }
            else
            {
                CSystemMessageControl cCSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl cLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                // Reached when tries are exhausted and no reset or exchange applies, which
                // includes every non-hard map.
                cCSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, cLanguage.GetText(20000812));
            }
        }
        else if (cMapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
        {
            m_CUI.OpenNeedAutoPopup();
        }
        else
        {
            m_CUI.SetTweenerEnable(m_CUI.SbString("demong_result_reward_Panel", m_strIndex), true);
            Start();
        }
    }

    /// <summary>
    /// Raises m_bInitScroll after the delay, which is what allows Update to begin the auto-scroll.
    /// </summary>
    private IEnumerator InitScrollValue(float fDelay, bool bValue)
    {
        yield return new WaitForSeconds(fDelay);

        m_bInitScroll = bValue;
    }
}
