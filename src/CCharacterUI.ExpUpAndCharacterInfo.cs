/*
 * Spends experience potions on the character shown by this UI and holds some character-screen
 * helpers. The level-up handler walks potion items 400001 to 400005 until the next level is
 * reached. The click, press and release handlers spend a chosen count of one potion type and share
 * m_iSelectUsePotionCount: click sets it to 1, press spends what it holds, and release zeroes it
 * and saves. Every spend is held under a level-100 cap and under the user's hunter rank, then
 * resets stat points, plays the level-up effects and quest hook when the level rose, and redraws
 * through disp_upgrade_level. The other helpers track owned characters, drive the lobby animation,
 * toggle the buy and select buttons, and open the equipment detail popup.
 */
using System.Linq;
using UnityEngine;
using MELTEBEX;

public partial class CCharacterUI : CUI
{
    #region command
    /// <summary>
    /// Uses as many potions as needed, cheapest index first, to carry the current character to its
    /// next level. Inventory counts change as each potion type is used.
    /// </summary>
    void EH_btn_ExpUpToLevel()
    {
        CCharacterControl CCC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CUnitControl pCUC = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        CItemControl pCIC = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pCUI = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CCharacter CC = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);

        // At level 100 or above nothing is spent, and message 20000440 is shown.
        if (100 <= CC.sLevel)
        {
            var SMC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            var LC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            SMC.Add(E_SYS_MESSAGE.centerItem, 2f, LC.GetText(20000440));
            return;
        }

        // Checks whether a single further experience point would give a level above the hunter
        // rank. If so, the character is already at its rank cap, and message 20000441 is shown.
        int exp = CC.iExperience + 1;
        short level = pCUC.ExpToLevel(exp);

        if (pCUI.sHunterRank < level)
        {
            var SMC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            var LC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            SMC.Add(E_SYS_MESSAGE.centerItem, 2f, LC.GetText(20000441));
            return;
        }

        // The experience still missing is LevelNeedExp of the current level minus LevelToGainExp
        // of the current experience.
        int iUpExp = pCUC.LevelNeedExp(CC.sLevel) - pCUC.LevelToGainExp(CC.iExperience);
        int ItemIndex = 400001;//포션 시작 인덱스
        int iHaveCount = 0;
        int iUseCount = 0;
        int iRealUpValue = 0;
        int iGap = 0;

        // iGap holds the experience gathered so far from earlier potion types. Each later type
        // only has to cover iUpExp minus iGap.
        for (int i = 0; i < 5; i++)
        {
            iHaveCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(ItemIndex + i);

            if (iHaveCount == 0)
                continue;

            stEtcInfo stEI = pCIC.GetEtcInfo(ItemIndex + i);
            int iPotionType = stEI.iIndex - 400001 + 1;
            // The count is floor(remaining / value) plus one, which rounds up. For example, with
            // 250 missing and a value of 100, floor(2.5) is 2 and the count is 3, giving 300
            // experience.
            iUseCount = Mathf.FloorToInt((iUpExp - iGap) / stEI.fEtcValue);
            ++iUseCount;//소수점올림처리

            // Spends the smaller of the needed count and the owned count. The inventory is written
            // at once, before the rank cap below is checked.
            if (iHaveCount >= iUseCount)
            {
                iRealUpValue = iUseCount;
                CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(ItemIndex + i, iHaveCount - iUseCount);
            }
            else
            {
                iRealUpValue = iHaveCount;
                CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(ItemIndex + i, 0);
            }

            // Each potion type's gain is floored separately before it is added to iGap.
            iGap += Mathf.FloorToInt(iRealUpValue * stEI.fEtcValue);

            // Once enough is gathered, the gain is trimmed so the level cannot pass the hunter
            // rank. For example, with rank 10 and LevelToExp(11) = 5000, the cap is 4999, so a
            // total of 5200 cuts iGap by 201. The potions are still counted as spent.
            if (iGap >= iUpExp)
            {
                exp = CC.iExperience + iGap;
                level = pCUC.ExpToLevel(exp);

                if (pCUI.sHunterRank < level)
                {
                    int iChangeValue = pCUC.LevelToExp((short)(pCUI.sHunterRank + 1)) - 1;

                    if (iChangeValue <= exp)
                    {
                        iGap -= (exp - iChangeValue);
                        if (iGap < 0)
                            iGap = 0;
                    }
                }
                // Stops at the first type that completes the level. If every type runs out first,
                // the partial iGap is still applied below.
                break;
            }
        }

        // The old experience is kept so the level before and after can be compared.
        int iUnitExp = CC.iExperience;
        CC.iExperience += iGap;
        CC.ResetStatsPoint();

        CSoundControl SC = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        SC.Play("fx_ui_button");

        // The level-up animation, sound and quest progress run only when ExpToLevel actually
        // increased.
        if (pCUC.ExpToLevel(iUnitExp) < pCUC.ExpToLevel(CC.iExperience))
        {
            // Removes the label, then enables its tweener and shows it, then schedules its hiding
            // after the tween time. This restarts the animation even if it is already playing.
            RemoveActiveUI("label_char_Levelup");
            SetTweenerEnable("label_char_Levelup", true);
            ActiveUI("label_char_Levelup", true);
            SetTweenerEnable("label_char_Levelup", true);
            ActiveUI("label_char_Levelup", false, false, GetTweenTime("label_char_Levelup"));
            AddImpactUI("label_cha_txt_level", 0f, GetTweenTime("label_char_Levelup"));
            AddImpactUI("txt_levelup_baselevel", 0f, GetTweenTime("label_char_Levelup"));
            AddImpactUI("txt_character_Lv", 0f, GetTweenTime("label_char_Levelup"));
            SC.Play("fx_ui_button3");

            // 20160628 추가 - 퀘스트 처리
            pCUI.QuestProcess(CQuestControl.e_Action.levelupCharacter, 1, 0, CC.iCharacterIndex);
        }

        // Saves before redrawing. The analytics event below records the character index.
        CSingleton<CFileControl>.Instance.SaveFile();
        disp_upgrade_level(CCC.GetCharacterInfo(CC.iCharacterIndex), CC);

        CSingleton<CClient>.Instance.TrackEvent("Item", "LevelUP", CC.iCharacterIndex.ToString(), string.Empty, 1L);
    }

    /// <summary>
    /// Spends m_iSelectUsePotionCount potions of the type stored as the button's OnClick data,
    /// using the same caps as the click handler. It does not save the file; the release handler
    /// does that.
    /// </summary>
    void EH_btn_ExpUpPress(object data)
    {
        // Buttons without attached data are ignored.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stEtcInfo stEI = (stEtcInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        int iPotionType = stEI.iIndex - 400001 + 1;
        int Usecount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(stEI.iIndex);
        // The selected count is capped at the owned count, so when the count would use up every
        // owned potion, all of them are used. With no potions owned, the count becomes 0 and the
        // method returns.
        if (Usecount - m_iSelectUsePotionCount <= 0)
        {
            m_iSelectUsePotionCount = Usecount;
        }
        if (m_iSelectUsePotionCount <= 0)
            return;

        CCharacterControl CCC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        CCharacter CC = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);

        CUnitControl pCUC = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        CUserInfo pCUI = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Experience gained is the count times the potion value, rounded down.
        int iPotionChangeExp = Mathf.FloorToInt(m_iSelectUsePotionCount * stEI.fEtcValue);
        int exp = CC.iExperience + iPotionChangeExp;
        // LevelToExp(100) is the experience ceiling for the level-100 cap.
        int iChangeValue = pCUC.LevelToExp(100);


        // Excess over the ceiling is turned back into whole potions by truncation and removed from
        // the count. For example, with a value of 100 and an overshoot of 350, 3 potions are
        // removed and the gain is lowered by the full 350, so experience lands exactly on the
        // ceiling.
        if (iChangeValue <= exp)
        {
            int iChangeChangeValue = (int)((exp - iChangeValue) / stEI.fEtcValue);
            m_iSelectUsePotionCount -= iChangeChangeValue;

            // If the excess removes every selected potion, nothing is spent and message 20000440
            // is shown.
            if (m_iSelectUsePotionCount <= 0)
            {
                m_iSelectUsePotionCount = 0;
                //예외처리
                var SMC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                var LC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                SMC.Add(E_SYS_MESSAGE.centerItem, 2f, LC.GetText(20000440));
                return;
            }
            iPotionChangeExp -= (exp - iChangeValue);
            if (iPotionChangeExp < 0)
                iPotionChangeExp = 0;
        }

        // Recomputed after the level-100 clamp, so the rank check sees the trimmed gain.
        exp = CC.iExperience + iPotionChangeExp;
        short level = pCUC.ExpToLevel(exp);

        // Same trimming against the hunter rank. The ceiling is one experience point below the
        // start of level rank+1.
        if (pCUI.sHunterRank < level)
        {
            iChangeValue = pCUC.LevelToExp((short)(pCUI.sHunterRank+1)) - 1;

            if (iChangeValue <= exp)
            {
                int iChangeChangeValue = (int)((exp - iChangeValue) / stEI.fEtcValue);
                m_iSelectUsePotionCount -= iChangeChangeValue;

                // If no potions remain after the rank trim, the count is zeroed and message
                // 20000441 is shown, with nothing spent.
                if (m_iSelectUsePotionCount <= 0)
                {
                    m_iSelectUsePotionCount = 0;
                    //예외처리
                    var SMC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                    var LC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    SMC.Add(E_SYS_MESSAGE.centerItem, 2f, LC.GetText(20000441));
                    return;
                }
                    
                iPotionChangeExp -= (exp - iChangeValue);
                if (iPotionChangeExp < 0)
                    iPotionChangeExp = 0;
            }
        }

        // The inventory changes only after both caps have passed, so the early returns above leave
        // items untouched.
        CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(stEI.iIndex, Usecount - m_iSelectUsePotionCount);

        int iUnitExp = CC.iExperience;
        CC.iExperience += iPotionChangeExp;
        CC.ResetStatsPoint();

        CSoundControl SC = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        SC.Play("fx_ui_button");

        if (pCUC.ExpToLevel(iUnitExp) < pCUC.ExpToLevel(CC.iExperience))
        {
            RemoveActiveUI("label_char_Levelup");
            SetTweenerEnable("label_char_Levelup", true);
            ActiveUI("label_char_Levelup", true);
            SetTweenerEnable("label_char_Levelup", true);
            ActiveUI("label_char_Levelup", false, false, GetTweenTime("label_char_Levelup"));
            AddImpactUI("label_cha_txt_level", 0f, GetTweenTime("label_char_Levelup"));
            AddImpactUI("txt_levelup_baselevel", 0f, GetTweenTime("label_char_Levelup"));
            AddImpactUI("txt_character_Lv", 0f, GetTweenTime("label_char_Levelup"));
            SC.Play("fx_ui_button3");
            // 20160628 추가 - 퀘스트 처리
            pCUI.QuestProcess(CQuestControl.e_Action.levelupCharacter, 1, 0, CC.iCharacterIndex);
        }

        // The count is left as it is so repeated presses keep spending. Saving happens on release.
        disp_upgrade_level(CCC.GetCharacterInfo(CC.iCharacterIndex), CC);
    }

    /// <summary>
    /// Single tap: spends one potion of the button's type with the same caps, saves, redraws,
    /// clears the count and records an item-use event.
    /// </summary>
    void EH_btn_ExpUpClick(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // Each tap starts from a count of 1. A zero owned count drops it to 0 and returns below.
        m_iSelectUsePotionCount = 1;

        CCharacterControl CCC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        stEtcInfo stEI = (stEtcInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CCharacter CC = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(this.iCharacter);
        int Usecount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(stEI.iIndex);
        if (Usecount - m_iSelectUsePotionCount <= 0)
        {
            m_iSelectUsePotionCount = Usecount;
        }
        if (m_iSelectUsePotionCount <= 0)
            return;

        CUnitControl pCUC = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        CUserInfo pCUI = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iPotionChangeExp = Mathf.FloorToInt(m_iSelectUsePotionCount * stEI.fEtcValue);
        int exp = CC.iExperience + iPotionChangeExp;
        int iChangeValue = pCUC.LevelToExp(100);


        if (iChangeValue <= exp)
        {
            int iChangeChangeValue = (int)((exp - iChangeValue) / stEI.fEtcValue);
            m_iSelectUsePotionCount -= iChangeChangeValue;

            if (m_iSelectUsePotionCount <= 0)
            {
                m_iSelectUsePotionCount = 0;
                //예외처리
                var SMC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                var LC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                SMC.Add(E_SYS_MESSAGE.centerItem, 2f, LC.GetText(20000440));
                return;
            }
            iPotionChangeExp -= (exp - iChangeValue);
            if (iPotionChangeExp < 0)
                iPotionChangeExp = 0;
        }

        exp = CC.iExperience + iPotionChangeExp;
        short level = pCUC.ExpToLevel(exp);

        if (pCUI.sHunterRank < level)
        {
            //예외처리
            iChangeValue = pCUC.LevelToExp((short)(pCUI.sHunterRank+1)) - 1;

            if (iChangeValue <= exp)
            {
                int iChangeChangeValue = (int)((exp - iChangeValue) / stEI.fEtcValue);
                m_iSelectUsePotionCount -= iChangeChangeValue;

                if (m_iSelectUsePotionCount <= 0)
                {
                    m_iSelectUsePotionCount = 0;
                    //예외처리
                    var SMC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                    var LC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    SMC.Add(E_SYS_MESSAGE.centerItem, 2f, LC.GetText(20000441));
                    return;
                }
                iPotionChangeExp -= (exp - iChangeValue);
                if (iPotionChangeExp < 0)
                    iPotionChangeExp = 0;
            }
        }

        CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(stEI.iIndex, Usecount - m_iSelectUsePotionCount);

        int iUnitExp = CC.iExperience;
        CC.iExperience += iPotionChangeExp;
        CC.ResetStatsPoint();

        CSoundControl SC = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        SC.Play("fx_ui_button");

        if (pCUC.ExpToLevel(iUnitExp) < pCUC.ExpToLevel(CC.iExperience))
        {
            RemoveActiveUI("label_char_Levelup");
            SetTweenerEnable("label_char_Levelup", true);
            ActiveUI("label_char_Levelup", true);
            SetTweenerEnable("label_char_Levelup", true);
            ActiveUI("label_char_Levelup", false, false, GetTweenTime("label_char_Levelup"));
            AddImpactUI("label_cha_txt_level", 0f, GetTweenTime("label_char_Levelup"));
            AddImpactUI("txt_levelup_baselevel", 0f, GetTweenTime("label_char_Levelup"));
            AddImpactUI("txt_character_Lv", 0f, GetTweenTime("label_char_Levelup"));
            SC.Play("fx_ui_button3");
            // 20160628 추가 - 퀘스트 처리
            pCUI.QuestProcess(CQuestControl.e_Action.levelupCharacter, 1, 0, CC.iCharacterIndex);
        }

        CSingleton<CFileControl>.Instance.SaveFile();
        disp_upgrade_level(CCC.GetCharacterInfo(CC.iCharacterIndex), CC);
        // Cleared after the tap so a later press does not reuse this count.
        m_iSelectUsePotionCount = 0;

        CSingleton<CClient>.Instance.TrackEvent("Item", "Use", stEI.iIndex.ToString(), string.Empty, 1L);
    }

    /// <summary>
    /// Ends a press: clears the selected count and the press timer, then saves the experience and
    /// items spent during the press.
    /// </summary>
    void EH_btn_ExpUpRelease(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        m_iSelectUsePotionCount = 0;
        m_fSelectSellPressTime = 0;
        CSingleton<CFileControl>.Instance.SaveFile();
    }
    #endregion
    #region method




    /// <summary>
    /// Appends the index of each owned character to lstHaveIndex. The list is not cleared first, so
    /// each call adds entries again.
    /// </summary>
    void SetInfoCharacter()
    {
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count > 0)
        {
            foreach (CCharacter character in CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter)
            {
                lstHaveIndex.Add(character.iCharacterIndex);
            }
        }
    }

    /// <summary>
    /// Linear search of lstHaveIndex. It returns false until SetInfoCharacter has filled the list.
    /// </summary>
    bool CheckHaveCharacter(int _iCharacter)
    {
        for (int i = 0; i < lstHaveIndex.Count; i++)
        {
            if (lstHaveIndex[i] == _iCharacter)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only the selected skin of the current character receives the lobby motion. Every other skin
    /// unit is forced to Idle with sub state 0.
    /// </summary>
    void UpdateLobbyMotion()
    {
        if (m_DicUnit.Count == 0)
            return;

        CVisualControl CVC = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

        CAnimatorController.e_State eAnimState = CAnimatorController.e_State.Select;
        int animSLCH = -1;
        float fAnimSLCS = 0f;
        // The visual control fills animSLCH and fAnimSLCS. A value of -1 in animSLCH means there
        // is no new state to apply.
        CVC.UpdateLobbyMotion(ref animSLCH, ref fAnimSLCS);

        foreach (int iIndex in m_DicUnit[iCharacter].Keys)
        {
            if (m_dicSelectSkin[iCharacter] == iIndex)
            {
                if (animSLCH != -1)
                {
                    m_DicUnit[iCharacter][iIndex].SetAnimState(animSLCH, true);
                    m_DicUnit[iCharacter][iIndex].SetAnimSubState(fAnimSLCS);
                }
                // While the selected unit has a nonzero sub state, its state is read. When that
                // state changes back into Select from another state, the sub state is reset to 0.
                if (m_DicUnit[iCharacter][iIndex].GetAnimSubState() != 0f)
                {
                    eAnimState = m_DicUnit[iCharacter][iIndex].GetAnimState();

                    if (m_ePrevState != eAnimState && eAnimState == CAnimatorController.e_State.Select)
                        m_DicUnit[iCharacter][iIndex].SetAnimSubState(0f);
                }
            }
            else
            {
                m_DicUnit[iCharacter][iIndex].SetAnimState((int)CAnimatorController.e_State.Idle, true);
                m_DicUnit[iCharacter][iIndex].SetAnimSubState(0f);
            }
        }
        // Stored for the next call's transition check. It stays Select when the selected unit's
        // sub state is 0.
        m_ePrevState = eAnimState;
    }

    /// <summary>
    /// Every buy button is hidden in both branches. For skin 0, the select button shows if the
    /// character is owned. For any other skin, it shows only if the skin is listed in dicSkin and
    /// the user owns it.
    /// </summary>
    void BuyButtonProcess(int _iCharacter)
    {
        CCharacterControl CCC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        stCharacterInfo stCI = CCC.GetCharacterInfo(_iCharacter);

        bool bHave = CheckHaveCharacter(_iCharacter);

        ActiveUI("label_message", false);
        ActiveUI("label_nogold", false);
        ActiveUI("label_noruby", false);


        if (m_dicSelectSkin[_iCharacter] == 0)
        {
            ActiveUI("Btt_buy_cha_cash", false);
            ActiveUI("Btt_buy_cha_gold", false);
            ActiveUI("Btt_buy_cha_ruby", false);
            ActiveUI("Btt_select_cha", bHave);
        }
        else
        {
            // The skin message shows when the character itself is not owned.
            ActiveUI("label_skin_message", !bHave);
            bool havesKin = false;
            var shopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

            if (stCI.dicSkin.ContainsKey(m_dicSelectSkin[_iCharacter]))
            {
                havesKin = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckHaveSkin(_iCharacter, m_dicSelectSkin[_iCharacter]);
            }

            ActiveUI("Btt_buy_cha_cash", false);
            ActiveUI("Btt_buy_cha_ruby", false);
            ActiveUI("Btt_buy_cha_gold", false);
            ActiveUI("Btt_select_cha", havesKin);
        }
    }
    #endregion
    #region equip
    /// <summary>
    /// Ignored while bUpgradeAuto is set. Choosing a different part clears the selected core slot
    /// (-1) and the chosen core indices, so a selection from one part does not carry over to
    /// another.
    /// </summary>
    void EH_btn_popup_detail(object data)
    {
        if (bUpgradeAuto)
            return;

        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem.e_ItemPart eSelectPart = (CItem.e_ItemPart)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (m_eSelectPart != eSelectPart)
        {
            m_iSelectCoreSlot = -1;
            m_lstSelectUseCoreIndex.Clear();

        }
        m_eSelectPart = eSelectPart;


        // Closes an open artifact inventory popup before the detail popup opens.
        if (GetUI("popup_artifact_inven_panel(Clone)_arti") != null)
        {
            // 20160628 추가 - ui_popup1 때문에 연출 끝난 후 뺌
            RemovePopupUI("popup_artifact_inven_panel(Clone)_arti", true);
        }
        PopupEquipDetail();
    }

    /// <summary>
    /// Opens the detail popup for a given part directly. It neither checks bUpgradeAuto nor clears
    /// the core selection.
    /// </summary>
    void EH_btn_popup_detail(CItem.e_ItemPart eSelectPart)
    {
        m_eSelectPart = eSelectPart;

        PopupEquipDetail();
    }
    #endregion
}
