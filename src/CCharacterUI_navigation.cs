/*
 * Drives three popups on the character screen: a grade-up preview, a part-swap popup and a
 * potential popup. Each handler re-reads the selected character (iCharacter) and its part, rank
 * and potential data from the client's controls instead of caching them, so every redraw reflects
 * the current inventory. The part-swap handlers share m_iSelectSwapItemCount:
 * Popup_special_part_swap resets it, the min, plus and max buttons change it, EH_swap_all_count
 * redraws from it, and EH_btn_item_swap spends it. Widget names carry a suffix such as "_partswap"
 * or "_potential", which must match the suffix given to AddDynamicUI when the popup is created.
 */
using UnityEngine;

public partial class CCharacterUI : CUI
{
    #region Grade up button

    /// <summary>
    /// Handles a press on the grade-up max button. It reads the next rank stored on the button,
    /// sets the pending count to the grade parts left before 10, and redraws the preview. With
    /// btGradePart 3 the count becomes 7. With btGradePart already 10 the count is 0, so no sound
    /// plays and nothing is redrawn.
    /// </summary>
    void EH_btn_grade_up_max(object data)
    {
        // Button data is looked up by the pressed GameObject's name and trigger; null means
        // nothing was stored for this button and press.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        stRank sRankNext = (stRank)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        // m_iGradeUpCount is a field, and grade_up_display reads it instead of taking it as a
        // parameter, so it must be set before that call.
        m_iGradeUpCount = 10 - pChar.btGradePart;

        if(m_iGradeUpCount == 0)
            return;

        // The click sound plays only after the zero-count check has passed.
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");
        grade_up_display(sRankNext);
    }
    /// <summary>
    /// Clears the grade press timer when the button is released.
    /// </summary>
    void EH_btn_grade_up_release()
    {
        m_fGradePressTime = 0;
    }
    /// <summary>
    /// Fills the grade-up preview for m_iGradeUpCount steps toward sRankNext: required part and
    /// material counts, gold, progress bar, percent label, button state and stat panel. Example
    /// with iPartCountPart 10, m_iGradeUpCount 7 and 50 parts owned: the label reads "50/70", it
    /// turns red, and the confirm button is disabled.
    /// </summary>
    void grade_up_display(stRank sRankNext)                 
    {
        bool ck = true;
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
        CCharacterControl control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        stCharacterInfo sCharacterInfo = control.GetCharacterInfo(iCharacter);
        stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);

        // Despite their names, iNeedPart and iNeedMaterial hold the owned counts of the part item
        // and the material, not the required amounts.
        int iNeedPart = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sPartInfo.iIndex);
        int iNeedMaterial = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sRankNext.iMaterial);

        EditUILabelText("star_rank_up_num01", SbString(iNeedPart, "/", sRankNext.iPartCountPart * m_iGradeUpCount));
        EditUILabelText("star_rank_up_num02", SbString(iNeedMaterial, "/", sRankNext.iMaterialCountPart * m_iGradeUpCount));
        bool btRet = true;
        // Each requirement turns its label red and clears btRet when the owned amount falls short
        // of either the full multi-step cost or a single step's cost.
        if(m_iGradeUpCount * sRankNext.iPartCountPart > iNeedPart ||
            sRankNext.iPartCountPart > iNeedPart)
        {
            SetColor("star_rank_up_num01", Color.red);
            btRet = false;
        }
        else
        {
            SetColor("star_rank_up_num01", Color.white);
        }

        if (m_iGradeUpCount * sRankNext.iMaterialCountPart > iNeedMaterial ||
            sRankNext.iMaterialCountPart > iNeedMaterial)
        {
            SetColor("star_rank_up_num02", Color.red);
            btRet = false;
        }
        else
        {
            SetColor("star_rank_up_num02", Color.white);
        }

        // Gold scales linearly with the step count, e.g. 7 steps at iGold 1000 needs 7000.
        int iNeedGold = m_iGradeUpCount * sRankNext.iGold;
        // The bar shows tenths of a grade: btGradePart 3 plus 7 pending steps gives (7+3)*0.1 =
        // 1.0, a full bar.
        EditUISpriteFillAmount("uisprite_star_rank_up_exp_bar02", (m_iGradeUpCount + pChar.btGradePart) * 0.1f);
        EditUILabelText("txt_star_rank_up_need_gold_num", InsertComma(iNeedGold.ToString()));
        // Each step is shown as ten percent, so 7 steps reads "+70%".
        EditUILabelText("popup_change_star_rank_up_txt_num", SbString("+", m_iGradeUpCount * 10, "%"));

        // A gold shortage only recolours the gold label.
        if (iNeedGold > CSingleton<CClient>.Instance.pUser.pUserInfo.iGold)
        {
            SetColor("txt_star_rank_up_need_gold_num", Color.red);
        }
        else
        {
            SetColor("txt_star_rank_up_need_gold_num", Color.white);
        }

        // The confirm button needs at least one step and both item requirements met; the gold
        // check above does not feed into this.
        SetUIButtonEnabled("Btt_star_rank_up", m_iGradeUpCount > 0 && btRet == ck);

        #region 오른쪽 상태창

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        stRank sRank = pAdvanceControl.GetRankInfo(pChar.btGrade);
        // A fresh CStateDisplay seeded with the user and the character computes the stats after
        // the pending steps without changing the character itself.
        CStateDisplay DisplayState = new CStateDisplay();
        DisplayState.SetUserInfo(CSingleton<CClient>.Instance.pUser.pUserInfo);
        DisplayState.SetState(pChar);
        // Reaching ten parts rolls over into the next whole grade with zero parts; anything short
        // stays in the current grade with the summed part count.
        if (pChar.btGradePart + m_iGradeUpCount == 10)
        {
            DisplayState.GradeToState((byte)(pChar.btGrade + 1), 0);
        }
        else
        {
            DisplayState.GradeToState(pChar.btGrade, (byte)(m_iGradeUpCount + pChar.btGradePart));
        }
        // The increase fractions are multiplied by 10000 and floored before formatting, e.g.
        // 0.0125 becomes 125.
        EditUILabelText("cha_star_rank_playHP_per_num"  , InsertComma(Mathf.FloorToInt(DisplayState.fGradeIncHp        * 10000).ToString()));
        EditUILabelText("cha_star_rank_playAtt_per_num" , InsertComma(Mathf.FloorToInt(DisplayState.fGradeIncAttack    * 10000).ToString()));
        EditUILabelText("cha_star_rank_playDef_per_num" , InsertComma(Mathf.FloorToInt(DisplayState.fGradeIncDeffenc   * 10000).ToString()));
                                                        
        EditUILabelText("cha_star_rank_playHP_num"      , SbString("+ ", InsertComma(DisplayState.iGradePlusHp.ToString())));
        EditUILabelText("cha_star_rank_playAtt_num"     , SbString("+ ", InsertComma(DisplayState.iGradePlusAttack.ToString())));
        EditUILabelText("cha_star_rank_playDef_num"     , SbString("+ ", InsertComma(DisplayState.iGradePlusDeffence.ToString())));
                                                        
        EditUILabelText("cha_rank_playHP_add"           , InsertComma(DisplayState.iHpMax.ToString()));
        EditUILabelText("cha_rank_playAtt_add"          , InsertComma(DisplayState.iAttack.ToString()));
        EditUILabelText("cha_rank_playDef_add"          , InsertComma(DisplayState.iDeffence.ToString()));
        #endregion
    }
    #endregion

    #region part item swap
    /// <summary>
    /// Opens the popup that converts item 500000 into the character's part item. The prefab is
    /// instantiated only when no panel with this suffix exists, so reopening reuses it. Every call
    /// still resets the selection to zero and rewires every button.
    /// </summary>
    void Popup_special_part_swap()          
    {
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if (pChar == null)
            return;

        string chiguon = "_partswap";

        GameObject goPopup;
        // The lookup name is the Unity clone name plus the same suffix that AddDynamicUI receives
        // below, so the two strings must stay in step.
        if (GetUI("popup_change_chip_Panel(Clone)" + chiguon) == null)
        {
            goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_change_chip_Panel"));
            AddDynamicUI(goPopup.transform, "Anchor", chiguon);
            AddPopupUI(goPopup.name, CChildUI.EChildID.none);           
        }
               
        // Each opening starts with nothing selected, which matches the "0 / n" label and the
        // disabled swap button set below.
        m_iSelectSwapItemCount = 0;

        int iPartyStoneCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(500000);
        CItem itemPartyStone = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(500000);

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stCharacterInfo sCharacterInfo = control.GetCharacterInfo(iCharacter);
        stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);
        int iPartCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sPartInfo.iIndex);
        // The requirement for the next grade is the next rank's full part cost minus what the
        // collected grade parts already cover. With iPartCount 100, iPartCountPart 10 and
        // btGradePart 3, the need is 70.
        stRank pRank = pAdvanceControl.GetRankInfo((byte)(pChar.btGrade + 1));
        stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(pRank.iMaterial);
        int iNeedPart = pRank.iPartCount - pRank.iPartCountPart * pChar.btGradePart;

        // At the top grade (btGrade equal to the rank count), the need comes from the next
        // potential level instead of the rank table.
        if (pChar.btGrade == pAdvanceControl.GetRankCount())
        {
            cPotential pPotential = pAdvanceControl.GetPotential(pChar.iPotential + 1);
            iNeedPart = pPotential.iNeedPart;
        }

        #region Swap Button
        // Close and cancel both route to RemovePopupUI, so dismissing the popup spends nothing.
        EditButtonLinkScript(SbString("Btt_change_chip_close", chiguon)				, this,  UIButtonMessage.Trigger.OnClick );
        EditButtonLinkFunction(SbString("Btt_change_chip_close", chiguon)           , "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
        EditButtonLinkScript(SbString("Btt_change_chip_cancel", chiguon)			, this,  UIButtonMessage.Trigger.OnClick );
        EditButtonLinkFunction(SbString("Btt_change_chip_cancel", chiguon)          , "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
        EditUILabelText(SbString("txt_change_chip_item_num01", chiguon)             , InsertComma(iPartyStoneCount.ToString()));
        string sStr = SbString("txt_change_chip_item_name02", chiguon);
        EditUILabelText(sStr, sPartInfo.iCodeName);

        EditUILabelText(SbString("txt_change_chip_item_num02", chiguon)             , InsertComma(iPartCount.ToString()));
        EditUISprite(SbString("sprite_change_chip_part_slot02", chiguon)            , sPartInfo.strIcon);
        EditUILabelText(SbString("popup_change_chip_txt_num", chiguon)              , SbString("0 / ", iPartyStoneCount));
        EditUILabelText(SbString("change_chip_count", chiguon)                      , SbString(iPartCount, " / ", iNeedPart));

        // CalPercent takes the requirement first and the owned amount second, the same order
        // EH_swap_all_count uses.
        float fProgress = CDefine.CalPercent(iNeedPart, iPartCount);
        EditUISliderValue(SbString("change_chip_Prog", chiguon)                     , fProgress);   
        // The min, plus and max buttons carry the CItem for item 500000, so their handlers can
        // read its iItemCount as an upper limit.
        EditButtonLinkScript(SbString("Btt_change_chip_min", chiguon), this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction(SbString("Btt_change_chip_min", chiguon), "EH_btn_item_swap_min", UIButtonMessage.Trigger.OnPress);
        SetUIData(SbString("Btt_change_chip_min", chiguon), itemPartyStone, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkScript(SbString("Btt_change_chip_plus", chiguon), this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction(SbString("Btt_change_chip_plus", chiguon), "EH_btn_item_swap_plus", UIButtonMessage.Trigger.OnPress);
        SetUIData(SbString("Btt_change_chip_plus", chiguon), itemPartyStone, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkScript(SbString("Btt_change_chip_max", chiguon), this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction(SbString("Btt_change_chip_max", chiguon), "EH_btn_item_swap_max", UIButtonMessage.Trigger.OnPress);
        SetUIData(SbString("Btt_change_chip_max", chiguon), itemPartyStone, UIButtonMessage.Trigger.OnPress);

        // The release handlers on min and plus only clear the swap press timer.
        EditButtonLinkScript(SbString("Btt_change_chip_min", chiguon), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("Btt_change_chip_min", chiguon), "EH_btn_item_swap_release", UIButtonMessage.Trigger.OnRelease);
        SetUIData(SbString("Btt_change_chip_min", chiguon), itemPartyStone, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkScript(SbString("Btt_change_chip_plus", chiguon), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("Btt_change_chip_plus", chiguon), "EH_btn_item_swap_release", UIButtonMessage.Trigger.OnRelease);
        SetUIData(SbString("Btt_change_chip_plus", chiguon), itemPartyStone, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkScript(SbString("Btt_change_chip", chiguon)					, this,  UIButtonMessage.Trigger.OnClick );
        EditButtonLinkFunction(SbString("Btt_change_chip", chiguon), "EH_btn_item_swap", UIButtonMessage.Trigger.OnClick);
        // The swap button carries the part info so EH_btn_item_swap knows which item to add. It
        // starts disabled until a count above zero is chosen.
        SetUIData(SbString("Btt_change_chip", chiguon), sPartInfo, UIButtonMessage.Trigger.OnClick);
        SetUIButtonEnabled(SbString("Btt_change_chip", chiguon),false);
        EditButtonLinkScript(SbString("Btt_change_chip_element01", chiguon), this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction(SbString("Btt_change_chip_element01", chiguon), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        // The two element slots pass item indexes to the shared detail handlers: 500000 for the
        // first slot and the part item for the second.
        SetUIData(SbString("Btt_change_chip_element01", chiguon), 500000, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkScript(SbString("Btt_change_chip_element01", chiguon), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("Btt_change_chip_element01", chiguon), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkScript(SbString("Btt_change_chip_element02", chiguon), this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction(SbString("Btt_change_chip_element02", chiguon), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        SetUIData(SbString("Btt_change_chip_element02", chiguon), sPartInfo.iIndex, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkScript(SbString("Btt_change_chip_element02", chiguon), this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction(SbString("Btt_change_chip_element02", chiguon), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        #endregion
    }   

    /// <summary>
    /// Performs the swap. It closes the popup, then, if a count above zero is selected, removes
    /// that many of item 500000 and adds the same number of part items, one for one. It queues the
    /// result for the gacha effect, clears the selection and press timer, saves, and redraws the
    /// screen.
    /// </summary>
    void EH_btn_item_swap(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stPartInfo sPartInfo = (stPartInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // The popup is removed before the count check, so confirming with zero selected still
        // closes it.
        RemovePopupUI();

        // A count of zero or less leaves the inventory, the save file and the display untouched.
        if (m_iSelectSwapItemCount <= 0)
            return;

        CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(500000, m_iSelectSwapItemCount);
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(sPartInfo.iIndex, m_iSelectSwapItemCount);

        // Index and count are appended as a pair at matching positions, and GachaEffectInvoke
        // reads these lists.
        m_lstGachaIndex.Add(sPartInfo.iIndex);
        m_lstGachaCount.Add(m_iSelectSwapItemCount);
        GachaEffectInvoke();

        m_iSelectSwapItemCount = 0;
        m_fSelectSwapPressTime = 0;

        // Saving comes after the inventory change, so the stored file includes the swap.
        CSingleton<CFileControl>.Instance.SaveFile(false,false);
        ResetDisplay();
    }   

    void EH_btn_item_swap_release()
    {
        m_fSelectSwapPressTime = 0;
    }
    
    /// <summary>
    /// Sets the selection to the largest useful amount: the smaller of the parts still missing and
    /// the stones owned. With a need of 70, 50 parts owned and 30 stones, the result is min(20, 30)
    /// = 20.
    /// </summary>
    void EH_btn_item_swap_max(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);        
        stCharacterInfo sCharacterInfo = control.GetCharacterInfo(iCharacter);
        stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);
        stRank pRank = pAdvanceControl.GetRankInfo((byte)(pChar.btGrade + 1));
        int iPartCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sPartInfo.iIndex);
        int iNeedPart = pRank.iPartCount - pRank.iPartCountPart * pChar.btGradePart;
        if(pChar.btGrade == pAdvanceControl.GetRankCount())
        {
            cPotential pPotential = pAdvanceControl.GetPotential(pChar.iPotential + 1);
            iNeedPart = pPotential.iNeedPart;
        }

        // If the owned parts already cover the need, the selection is cleared and the labels are
        // not redrawn.
        if(iNeedPart <= iPartCount)
        {
            m_iSelectSwapItemCount = 0;
            return;
        }

        int iMaxSwapCount = 0;
        // The cap takes the smaller of the two values; when they are equal, the stone count is
        // used, which is the same number.
        if(iNeedPart - iPartCount < pItem.iItemCount)
        {
            iMaxSwapCount = iNeedPart - iPartCount;
        }
        else
        {
            iMaxSwapCount = pItem.iItemCount;
        }

        // Pressing max while already at max returns early, so the click sound is not repeated.
        if(iMaxSwapCount == m_iSelectSwapItemCount)
            return;

        m_iSelectSwapItemCount = iMaxSwapCount; 
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");
        EH_swap_all_count();
    }   

    /// <summary>
    /// Lowers the selection by one and redraws. At zero it stays at zero and redraws without a
    /// sound.
    /// </summary>
    void EH_btn_item_swap_min(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        // This branch also clamps a negative count back to zero.
        if (m_iSelectSwapItemCount <= 0)
        {
            m_iSelectSwapItemCount = 0;
            EH_swap_all_count();
            return;
        }

        m_iSelectSwapItemCount--;
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");
        EH_swap_all_count();
    }

    /// <summary>
    /// Raises the selection by one, capped by the same limit EH_btn_item_swap_max computes. The
    /// requirement here uses the same formula as the max handler, so both caps agree.
    /// </summary>
    void EH_btn_item_swap_plus(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stCharacterInfo sCharacterInfo = control.GetCharacterInfo(iCharacter);
        stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);
        int iPartCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sPartInfo.iIndex);
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        stRank pRank = pAdvanceControl.GetRankInfo((byte)(pChar.btGrade + 1));
        int iNeedPart = pRank.iPartCount - pRank.iPartCountPart * pChar.btGradePart;

        if(pChar.btGrade == pAdvanceControl.GetRankCount())
        {
            cPotential pPotential = pAdvanceControl.GetPotential(pChar.iPotential + 1);
            iNeedPart = pPotential.iNeedPart;
        }

        if(iNeedPart <= iPartCount)
        {
            m_iSelectSwapItemCount = 0;
            return;
        }

        int iMaxSwapCount = 0;
        if(iNeedPart - iPartCount < pItem.iItemCount)
        {
            iMaxSwapCount = iNeedPart - iPartCount;
        }
        else
        {
            iMaxSwapCount = pItem.iItemCount;
        }

        // At or above the cap, the count is set to the cap, which also lowers it if the need has
        // shrunk, and redrawn without a sound. With a cap of 20 and 20 selected, pressing plus
        // leaves 20.
        if(iMaxSwapCount <= m_iSelectSwapItemCount)
        {
            m_iSelectSwapItemCount = iMaxSwapCount;
            EH_swap_all_count();
            return;
        }

        m_iSelectSwapItemCount++;
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");
        EH_swap_all_count();
    }

    /// <summary>
    /// Redraws the swap popup from m_iSelectSwapItemCount: stones chosen out of stones owned, the
    /// projected part total against the need, the progress slider, and whether the swap button is
    /// enabled.
    /// </summary>
    void EH_swap_all_count()
    {
        string chiguon = "_partswap";
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if (pChar == null)
            return;
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stCharacterInfo sCharacterInfo = control.GetCharacterInfo(iCharacter);
        stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);
        int iPartCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sPartInfo.iIndex);
        int iPartyStoneCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(500000);
        stRank pRank = pAdvanceControl.GetRankInfo((byte)(pChar.btGrade + 1));
        int iNeedPart = pRank.iPartCount - pRank.iPartCountPart * pChar.btGradePart;
        if(pChar.btGrade == pAdvanceControl.GetRankCount())
        {
            cPotential pPotential = pAdvanceControl.GetPotential(pChar.iPotential + 1);
            iNeedPart = pPotential.iNeedPart;
        }

        EditUILabelText(SbString("popup_change_chip_txt_num", chiguon), SbString(m_iSelectSwapItemCount," / ", iPartyStoneCount));
        // The count label shows owned plus selected; 50 owned and 20 selected against a need of 70
        // reads "70 / 70".
        EditUILabelText(SbString("change_chip_count", chiguon), SbString((iPartCount + m_iSelectSwapItemCount)," / ", iNeedPart));
        float fProgress = CDefine.CalPercent(iNeedPart, (iPartCount + m_iSelectSwapItemCount));
        EditUISliderValue(SbString("change_chip_Prog", chiguon), fProgress);       
        SetUIButtonEnabled(SbString("Btt_change_chip", chiguon), m_iSelectSwapItemCount > 0);
    }
    #endregion

    #region potential
    /// <summary>
    /// Opens the potential popup for the selected character. It shows the costs of the next
    /// potential level (iPotential + 1), the current experience toward it, and the bonus stats of
    /// the current level. The prefab is created only when no panel with this suffix is present.
    /// </summary>
    void EH_btn_popup_potential()
    {
        bool ck = true;
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if(pChar == null)		return;

        string chiguon = "_potential";

        GameObject goPopup;
        if (GetUI("popup_potential_Panel(Clone)" + chiguon) == null)
        {
            goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_potential_Panel"));
            AddDynamicUI(goPopup.transform, "Anchor", chiguon);
            AddPopupUI(goPopup.name, CChildUI.EChildID.none);			
        }

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        cPotential sPotential = pAdvanceControl.GetPotential(pChar.iPotential + 1);
		CCharacterControl control = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stCharacterInfo sCharacterInfo = control.GetCharacterInfo(iCharacter);
		stPartInfo sPartInfo = pItemControl.GetPartInfo(sCharacterInfo.iCharacterPart);
		int iPartCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sPartInfo.iIndex);

        // Each slot helper draws one requirement at the given slot position and returns a bool.
        // All three results, together with the gold check, decide whether the confirm button
        // works. Items 600001 and 600030 are fixed indexes for the second and third slots.
        bool bPart = disp_part_slot(sPartInfo.iIndex, sPotential.iNeedPart, 1, chiguon);
        bool bStar = disp_mastery_slot(600001, sPotential.iNeedStar, 2, chiguon);
		bool bstone = disp_mastery_slot(600030, sPotential.iNeedMaterial, 3, chiguon);
		// Gold is enough when the cost does not exceed the user's gold. On success the label
		// reverts to its original colour instead of being set to white.
		bool btGold = sPotential.iNeedGold <= CSingleton<CClient>.Instance.pUser.pUserInfo.iGold;
		if (btGold)
		{
			RevertOriginalColor(SbString("txt_use_potential_gold_num", chiguon));
		}
		else
		{
			SetColor(SbString("txt_use_potential_gold_num", chiguon), Color.red);
		}

        #region Button
        EditButtonLinkScript(SbString("Btt_potential_close", chiguon)	, this,  UIButtonMessage.Trigger.OnClick );
        EditButtonLinkFunction(SbString("Btt_potential_close", chiguon) , "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
        EditButtonLinkScript(SbString("Btt_potential_cancel", chiguon)	, this,  UIButtonMessage.Trigger.OnClick );
        EditButtonLinkFunction(SbString("Btt_potential_cancel", chiguon), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
        EditUILabelText(SbString("txt_use_potential_gold_num", chiguon) , InsertComma(sPotential.iNeedGold.ToString()));

        float fNowExp = pChar.iPotentialExp;
        // The bar fraction compares the current potential experience with the next level's
        // iNeedExp; the label shows it times 100, rounded to a whole number.
        float fExp = CDefine.CalPercent(sPotential.iNeedExp, fNowExp);
        EditUISpriteFillAmount(SbString("uisprite_potential_bar", chiguon), fExp);
        EditUILabelText(SbString("potential_count", chiguon)			, SbString((CDefine.ToHalfAdjust(fExp * 100, 0)), @" / 100%"));

        // The confirm handler and its data are linked only when every requirement passes.
        // Otherwise the button keeps whatever link it had and is disabled below.
        if (bPart && bStar && bstone && btGold)
        {
            EditButtonLinkScript(SbString("Btt_potential_item", chiguon), this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction(SbString("Btt_potential_item", chiguon), "EH_btn_potential_ok", UIButtonMessage.Trigger.OnClick);
            // The current iPotential is attached as the button's click data.
            SetUIData(SbString("Btt_potential_item", chiguon), (object)pChar.iPotential, UIButtonMessage.Trigger.OnClick);
        }

        // The same condition drives both the enabled state and the new-mark indicator.
        SetUIButtonEnabled(SbString("Btt_potential_item", chiguon), bPart && bStar != false && bstone != false && btGold == ck);
        ActiveUI(SbString("new_mark_button_potentialup", chiguon), bPart && bStar != false && bstone != false && btGold == ck);

		#region update state

		float fHp		= 0;
		float fAtt		= 0;
		float fDef		= 0;
		float fCri		= 0;
		float fDodge	= 0;
		// CalcPotentialPower fills the five ref values for the current potential level. They start
		// at zero, so a stat it leaves untouched shows "+ 0".
		pAdvanceControl.CalcPotentialPower(pChar.iPotential, ref fHp, ref fAtt, ref fDef, ref fCri, ref fDodge);
		// HP, attack and defence round to whole numbers with thousands separators; critical and
		// dodge keep two decimals and a percent sign.
		EditUILabelText(SbString("playHP", chiguon), SbString("+ ", InsertComma(CDefine.ToHalfAdjust(fHp,0).ToString())));
		EditUILabelText(SbString("playAtt", chiguon), SbString("+ ", InsertComma(CDefine.ToHalfAdjust(fAtt, 0).ToString())));
		EditUILabelText(SbString("playDef", chiguon), SbString("+ ", InsertComma(CDefine.ToHalfAdjust(fDef, 0).ToString())));
		EditUILabelText(SbString("playCri", chiguon), SbString("+ ", CDefine.ToHalfAdjust(fCri, 2), "%"));
		EditUILabelText(SbString("playparry", chiguon), SbString("+ ", CDefine.ToHalfAdjust(fDodge, 2), "%"));

		// Only positive bonuses are tinted green here; zero values are not recoloured.
		if (fHp > 0)
		{
			SetColor(SbString("playHP", chiguon), Color.green);
		}
		if (fAtt > 0)
		{
			SetColor(SbString("playAtt", chiguon), Color.green);
		}
		if (fDef > 0)
		{
			SetColor(SbString("playDef", chiguon), Color.green);
		}
		if (fCri > 0)
		{
			SetColor(SbString("playCri", chiguon), Color.green);
		}
		if (fDodge > 0)
		{
			SetColor(SbString("playparry", chiguon), Color.green);
		}
		#endregion

		#endregion
	}

	/// <summary>
	/// Resolves a potential attempt. A stored random index, keyed by 600030 plus the character
	/// index, becomes a number through the random table and is reduced to a percent from 1 to 100.
	/// The next potential level maps that percent to a result stored in m_btGachaCount. The result
	/// picks an experience value, which is passed with 1.0f to the PopupPotentialResult coroutine
	/// after the gacha effect starts.
	/// </summary>
	void EH_btn_potential_ok(object data)
	{
		CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
		if (pChar == null)		return;
			
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        cPotential sPotential = pAdvanceControl.GetPotential(pChar.iPotential + 1);

        cShopSaveInfo sSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        int iNumber = sSaveInfo.GetRandom(600030 + pChar.iCharacterIndex);
		int iRandom = CSingleton<CRandomTable>.Instance.GetRandomNumber(iNumber);
        // The modulo keeps the roll between 1 and 100: a random number of 237 gives 237 % 100 + 1
        // = 38.
        int iPercent = (iRandom % 100) + 1;

        // m_btGachaType 4 and the result in m_btGachaCount are set before GachaEffectStart runs
        // below.
        m_btGachaType = 4;
        m_btGachaCount = sPotential.GetPercent(iPercent);

		// A result at or past the end of fPotentialExp falls back to the first entry, so the index
		// stays within the array.
		float fExp = CDefine.fPotentialExp.Length <= m_btGachaCount ? CDefine.fPotentialExp[0]	 : CDefine.fPotentialExp[m_btGachaCount];

		GachaEffectStart();

		StartCoroutine(PopupPotentialResult(1.0f, fExp));
    }
    #endregion
}
