/*
 * Runs the character screen's per-frame loop and fills its skill detail panel. Each frame the
 * client ticks, the UI refreshes, and the character's skin models spin from drag, axis or arrow
 * input with damping. Rotation only starts once the selected skin's Select animation is playing.
 * Held buttons repeat their handlers after 0.3 s and step by 10 after 2 s, and the auto count
 * label is rebuilt from elapsed whole hours. A skill click stores the chosen slot, then
 * ShowSkillInfo fills the labels, colours and button bindings for the level-up and rank-up panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NetworkLibrary.NetworkLibrary.Http;
using LitJson;

public partial class CCharacterUI : CUI
{

    /// <summary>
    /// Called once per frame; the client update runs before UpdateUI, so the UI refresh sees this
    /// frame's client state.
    /// </summary>
    void Update()
	{
		CSingleton<CClient>.Instance.Update();
		
		UpdateUI();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EscProcess();
        }

        // While m_bLayerUpdate is false, the block at the end of this method waits for the Select
        // animation, and no rotation or lobby motion is applied.
        if (m_bLayerUpdate)
        {
            // When RestPopupUI returns true, all rotation input is skipped, but the damping and
            // Rotate below still run, so a spin already under way keeps slowing down.
            if (RestPopupUI())
            {
                
            }
            else
            {
                if (CSingleton<CInput>.Instance.IsCanScreen())
                {
                    Vector2 v2LastPos = CSingleton<CInput>.Instance.GetStartPosition();

                    // The raycast runs only when the start position differs from last frame's, so
                    // one hit test decides m_bDragCharacter for the whole drag.
                    if (m_v2DragCharacter != v2LastPos)
                    {
                        RaycastHit rayHit;
                        Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(v2LastPos.x, v2LastPos.y)), out rayHit);

                        // A drag counts only if the ray hit an object whose name contains
                        // "Btt_comment"; a miss leaves rayHit.transform null, which gives false.
                        m_bDragCharacter = rayHit.transform != null && rayHit.transform.name.Contains("Btt_comment");
                    }

                    if (m_bDragCharacter)
                    {
                        // x works as an angular velocity: horizontal mouse movement during a valid
                        // drag adds to it, scaled by speed.x.
                        x += Input.GetAxis("Mouse X") * speed.x;
                    }

                    m_v2DragCharacter = v2LastPos;
                }

                // The "3rd axis" input adds every frame whether or not a drag is active; the arrow
                // keys below add a tenth of speed.x per frame, and right takes priority over left.
                x += Input.GetAxis("3rd axis") * speed.x;

                if (Input.GetKey(KeyCode.RightArrow))
                {
                    x += (speed.x * 0.1f);
                }
                else if (Input.GetKey(KeyCode.LeftArrow))
                {
                    x -= (speed.x * 0.1f);
                }
            }

            // Damping: dividing by 1.2 each frame makes the spin fade once input stops, e.g. x = 6
            // becomes 5, then about 4.17, then about 3.47.
            x /= 1.2f;


            // Every skin unit loaded for the current character turns by -x degrees about the up
            // axis, so all skins stay at the same angle.
            if (m_DicUnit.ContainsKey(iCharacter))
            {
                foreach (var iter in m_DicUnit[iCharacter].Keys)
                {
                    m_DicUnit[iCharacter][iter].pVisual.pGameObject.transform.Rotate(Vector3.up * -x);
                }
            }

            UpdateLobbyMotion();

        }

        if (false == m_bLayerUpdate)
        {
            bool bSkinCheck = false;
            // All three lookups must succeed (character units, selected skin, unit for that skin);
            // if any is missing, nothing changes this frame.
            if (m_DicUnit.ContainsKey(iCharacter) && m_dicSelectSkin.ContainsKey(iCharacter) && m_DicUnit[iCharacter].ContainsKey(m_dicSelectSkin[iCharacter]))
            {
                // Rotation is enabled only once the Select state is already reported. Otherwise
                // Select is requested with sub-state 0 and the check repeats next frame.
                if (m_DicUnit[iCharacter][m_dicSelectSkin[iCharacter]].GetAnimState() == CAnimatorController.e_State.Select)
                {
                    bSkinCheck = true;
                }
                else
                {
                    m_DicUnit[iCharacter][m_dicSelectSkin[iCharacter]].SetAnimState((int)CAnimatorController.e_State.Select, true);
                    m_DicUnit[iCharacter][m_dicSelectSkin[iCharacter]].SetAnimSubState(0f);
                }
            }

            if (bSkinCheck)
            {
                m_bLayerUpdate = true;
            }
        }

        // Buttons Btt_use_exp_Slot01 to Btt_use_exp_Slot05 are scanned; the break stops at the
        // first one held, so only one slot is handled per frame.
        for (int i = 0; i < 5; ++i)
        {
            if(GetUIButtonPressed("Btt_use_exp_Slot0" + (i + 1) ) == true)
            {
                // The same timer decides both when repeating starts (after 0.3 s) and the batch
                // size (1 before 2 s, 10 after). The handler then fires every frame while the
                // button is held.
                m_fSelectSellPressTime +=Time.deltaTime;

                if (m_fSelectSellPressTime > 0.3f)
                {
                    if (m_fSelectSellPressTime < 2.0f)
                        m_iSelectUsePotionCount = 1;
                    else
                        m_iSelectUsePotionCount = 10;

                    EH_btn_ExpUpPress(GetUI("Btt_use_exp_Slot0" + (i + 1)).gameObject);
                }
                break;
            }
        }


        // The buy and swap counters change here before their handler is called, by 1 per frame
        // after 0.3 s and by 10 per frame after 2 s. The minus and plus buttons of each pair share
        // one timer.
        if(m_eDisplayUI == e_DisplayUI.characterinfo)
        {
            if (GetUIButtonPressed("Btt_min_buy") == true)
            {
                m_fSelectBuyPressTime += Time.deltaTime;

                if (m_fSelectBuyPressTime > 0.3f)
                {
                    if (m_fSelectBuyPressTime < 2.0f)
                        m_iSelectBuyItemCount--;
                    else
                        m_iSelectBuyItemCount -= 10;

                    EH_btn_item_detail_min(GetUI("Btt_min_buy").gameObject);

                }
            }

            if (GetUIButtonPressed("Btt_plus_buy") == true)
            {
                m_fSelectBuyPressTime += Time.deltaTime;

                if (m_fSelectBuyPressTime > 0.3f)
                {
                    if (m_fSelectBuyPressTime < 2.0f)
                        m_iSelectBuyItemCount++;
                    else
                        m_iSelectBuyItemCount += 10;

                    EH_btn_item_detail_plus(GetUI("Btt_plus_buy").gameObject);

                }
            }

            if (GetUIButtonPressed("Btt_change_chip_min_partswap") == true)
            {
                m_fSelectSwapPressTime += Time.deltaTime;

                if (m_fSelectSwapPressTime > 0.3f)
                {
                    if (m_fSelectSwapPressTime < 2.0f)
                        m_iSelectSwapItemCount--;
                    else
                        m_iSelectSwapItemCount -= 10;

                    EH_btn_item_swap_min(GetUI("Btt_change_chip_min_partswap").gameObject);

                }
            }

            if (GetUIButtonPressed("Btt_change_chip_plus_partswap") == true)
            {
                m_fSelectSwapPressTime += Time.deltaTime;

                if (m_fSelectSwapPressTime > 0.3f)
                {
                    if (m_fSelectSwapPressTime < 2.0f)
                        m_iSelectSwapItemCount++;
                    else
                        m_iSelectSwapItemCount += 10;

                    EH_btn_item_swap_plus(GetUI("Btt_change_chip_plus_partswap").gameObject);

                }
            }


            // The grade buttons only fire their handler after the 0.3 s hold and change no counter
            // here.
            if (GetUIButtonPressed("Btt_change_star_rank_up_min") == true)
            {
                m_fGradePressTime += Time.deltaTime;

                if (m_fGradePressTime > 0.3f)
                {
                    EH_btn_grade_up_min(GetUI("Btt_change_star_rank_up_min").gameObject);
                }
            }

            if (GetUIButtonPressed("Btt_change_star_rank_up_plus") == true)
            {
                m_fGradePressTime += Time.deltaTime;

                if (m_fGradePressTime > 0.3f)
                {
                    EH_btn_grade_up_plus(GetUI("Btt_change_star_rank_up_plus").gameObject);
                }
            }
        }
    
        if (m_eDisplayUI == e_DisplayUI.characterinfo && CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacter))
        {
            CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
            // A local copy, so the count shown below is derived for display and
            // pUserInfo.iAutoCount itself is never changed here.
            int iAutoCount = CSingleton<CClient>.Instance.pUser.pUserInfo.iAutoCount;

            if (iAutoCount < 10)
            {
                // Each full hour since m_dtAutoDate adds one, and iMin is the minutes into the
                // current hour. E.g. 1 h 15 min elapsed with a stored count of 7 gives 8 and 45
                // minutes left.
                TimeSpan AdjustDate = DateTime.Now - CSingleton<CClient>.Instance.pUser.pUserInfo.m_dtAutoDate;

                int iHour = Mathf.FloorToInt((float)(AdjustDate.TotalSeconds / 60.0f / 60.0f));
                int iMin = Mathf.FloorToInt((float)(AdjustDate.TotalSeconds / 60.0f) % 60);

                iAutoCount += iHour;
                if (iAutoCount < 10)
                {
                    // Minutes until the next hourly point, shown as "0:MM": iMin 15 gives "0:45",
                    // iMin 53 gives "0:07", and iMin 0 gives 60, shown as "1:00".
                    int iMin_Sec = 60 - iMin;
                    string strTime = string.Empty; ;

                    if (iMin_Sec == 60)
                    {
                        strTime = "1:00";
                    }
                    else if (iMin_Sec < 10)
                    {
                        strTime = "0:0" + iMin_Sec;
                    }
                    else
                    {
                        strTime = "0:" + iMin_Sec;
                    }

                    ActiveUI("auto_time", true);
                    EditUILabelText("auto_time", strTime);
                }
                else
                {
                    // If the elapsed hours push the count to 10 or more, it is capped at 10 and
                    // the countdown is hidden.
                    iAutoCount = 10;
                    ActiveUI("auto_time", false);
                }
            }
            else
            {
                ActiveUI("auto_time", false);
            }

            EditUILabelText("auto_count", iAutoCount.ToString());
        }

        // These hooks run every frame, after the input and label work above.
        CSingleton<CGlobalUI>.Instance.UseItemUpdate(this);
        UpdateSkillPointTime();
        RefreshNewMark();

        // On a redraw request, the visuals are reset and m_DicUnit is rebuilt with an empty skin
        // dictionary per active character. Only the current character's selected skin is then
        // reloaded by coroutine, and the flag is cleared so this happens once per request.
        if (CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition == true)
        {
            CVisualManager mgr = CSingleton<CVisualManager>.Instance;
            mgr.OffSetUseVisual();

            m_DicUnit.Clear();

            CCharacterControl chr_ctrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            for (int f = 0; f < chr_ctrl.GetCharacterCount(); ++f)
            {
                stCharacterInfo info = chr_ctrl.GetCharacterInfo(f);

                // Inactive characters get no entry; a repeated iIndex would make Dictionary.Add
                // throw.
                if (info.bActive == false) continue;

                Dictionary<int, CUnit> DicUnit = new Dictionary<int, CUnit>();

                m_DicUnit.Add(info.iIndex, DicUnit);
            }

            StartCoroutine(LoadCharacter(0, iCharacter, m_dicSelectSkin[iCharacter]));
            CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition = false;
        }
    }

    /// <summary>
    /// Click handler for a skill icon: the character index comes from the button's data and the
    /// skill index from its second data, and it returns silently if either is unset.
    /// </summary>
    void EH_btn_skillinfo_active(object data)
    {
        if (null == GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick)) return;
        if (null == GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick)) return;

        int iCharIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        int iSkillIndex = (int)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CCharacterControl chr_ctrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        int iSlot = chr_ctrl.GetCharacterSkillSlot(iCharIndex, iSkillIndex);

        // Stored one-based, e.g. slot 0 is kept as 1.
        m_iSelectSkillSlot = iSlot + 1;

        ShowSkillInfo(iCharIndex, iSkillIndex);
    }

    /// <summary>
    /// Fills the skill detail panel. The slot, grade cost and button data use the iCharIndex
    /// parameter, while the CCharacter, skill record and gold price use the iCharacter field.
    /// </summary>
    void ShowSkillInfo(int iCharIndex, int iSkillIndex)
    {
        CLanguageControl lang_ctrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CCharacterControl chr_ctrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CSkillControl skill_ctrl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

        stSkillInfo skill_info = skill_ctrl.GetSkillInfo(iSkillIndex);

        int slot = chr_ctrl.GetCharacterSkillSlot(iCharIndex, iSkillIndex);

        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        CCharacter.cSkillInfo skill = pCharacter.GetSkill(iSkillIndex);

        // A slot is unlocked when its index is below the character's grade, e.g. grade 3 unlocks
        // slots 0, 1 and 2.
        bool bActive = slot < pCharacter.btGrade; 

        ActiveUI("txt_first_attack_num", bActive);

        // The label shows the CalPercent result times 100, rounded to 0 decimals, with a "%"
        // suffix; it is visible only for unlocked slots.
        float fCoolPer = CDefine.CalPercent(100.0f, skill.btFirstCoolTime);
        EditUILabelText("txt_first_attack_num", lang_ctrl.GetText(20001358) + " " + CDefine.ToHalfAdjust(fCoolPer * 100, 0) + "%");

        // A slot outside the six listed types leaves the type label unchanged.
        switch (slot)
        {
            case (int)CSkillControl.e_SkillType.Attack1:
                EditUILabelText("txt_skill_detail_type", 10008530);
                break;
            case (int)CSkillControl.e_SkillType.Attack2:
                EditUILabelText("txt_skill_detail_type", 20001556);
                break;
            case (int)CSkillControl.e_SkillType.Attack3:
                EditUILabelText("txt_skill_detail_type", 20001557);
                break;
            case (int)CSkillControl.e_SkillType.Passive1:
                EditUILabelText("txt_skill_detail_type", 10008530);
                break;
            case (int)CSkillControl.e_SkillType.Passive2:
                EditUILabelText("txt_skill_detail_type", 20001558);
                break;
            case (int)CSkillControl.e_SkillType.Passive3:
                EditUILabelText("txt_skill_detail_type", 20001557);
                break;
		}

        ActiveUI("skill_select_passive", false);
        // Exactly one select marker is shown, the one whose i makes Attack1 + i equal slot + 1.
        // When Attack1 is 0, that is skill0{slot+1}_select.
        for (int i = (int)CSkillControl.e_SkillType.Attack1 + 1; i <= (int)CSkillControl.e_SkillType.Passive3 + 1; ++i)
        {
            ActiveUI("skill0" + i + "_select", (int)CSkillControl.e_SkillType.Attack1 + i == slot + 1);
        }

        CAdvanceControl adv_ctrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        EditUILabelText("txt_skill_detail_name", skill_info.iNameCode);
        // Grade 0 draws the name in white; any higher grade uses that grade's mastery colour.
        if (skill.btGrade == 0)
            SetColor("txt_skill_detail_name", Color.white);
        else
            SetColor("txt_skill_detail_name", adv_ctrl.GetMasteryColor(skill.btGrade));
        EditUILabelText("txt_skill_detail_num", skill_info.iSkillCode);
        // The Passive2 slot always shows a price of 0. Other slots show GetSkillPrice for the
        // current power, in red when the user's gold is below it.
        if (slot == (int)CSkillControl.e_SkillType.Passive2)
        {
            EditUILabelText("txt_use_gold_num", "0");
            RevertOriginalColor("txt_use_gold_num");
        }
        else
        {
            EditUILabelText("txt_use_gold_num", InsertComma(skill_ctrl.GetSkillPrice(iCharacter, iSkillIndex, skill.iSkillPower).ToString()));
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < skill_ctrl.GetSkillPrice(iCharacter, iSkillIndex, skill.iSkillPower))
                SetColor("txt_use_gold_num", Color.red);
            else
                RevertOriginalColor("txt_use_gold_num");
        }

        // Called with true here, unlike the argument-less per-frame call in Update.
        UpdateSkillPointTime(true);
        // Power 1 gives the base value, e.g. base 2, increase 0.5 and power 5 give 2 + 4 × 0.5 =
        // 4. At grade 2 with a grade value of 1.5 the bonus is 3, so the labels read "+7%" and
        // "(+3%)".
        if (skill_info.iIndex == 9001 || skill_info.iIndex == 9011)
        {
            float fStatus = skill_info.fBaseValue + (skill.iSkillPower - 1) * skill_info.fIncreaseValue;

            if (skill.btGrade > 0)
            {
                ActiveUI("txt_skill_detail_base_Status", false);
                ActiveUI("txt_skill_detail_grade_Status1", true);
                ActiveUI("txt_skill_detail_grade_Status2", true);

                float fGradeBonus = skill.btGrade * skill_info.fGradeValue;
                EditUILabelText("txt_skill_detail_grade_Status1", lang_ctrl.GetText(20000242) + " " + "+" + InsertComma(CDefine.ToHalfAdjust(fStatus + fGradeBonus, 2).ToString()) + "%");
                EditUILabelText("txt_skill_detail_grade_Status2", "(+" + InsertComma(CDefine.ToHalfAdjust(fGradeBonus, 1).ToString()) + "%)");
            }
            else
            {
                ActiveUI("txt_skill_detail_base_Status", true);
                ActiveUI("txt_skill_detail_grade_Status1", false);
                ActiveUI("txt_skill_detail_grade_Status2", false);

                EditUILabelText("txt_skill_detail_base_Status", lang_ctrl.GetText(20000242) + " " + "+" + InsertComma(CDefine.ToHalfAdjust(fStatus, 2).ToString()) + "%");
            }
        }
        else if (skill_info.iIndex == 9002 || skill_info.iIndex == 9012)
        {
            // Same formula and layout as the branch above, but under text 20000243.
            float fStatus = skill_info.fBaseValue + (skill.iSkillPower - 1) * skill_info.fIncreaseValue;

            if (skill.btGrade > 0)
            {
                ActiveUI("txt_skill_detail_base_Status", false);
                ActiveUI("txt_skill_detail_grade_Status1", true);
                ActiveUI("txt_skill_detail_grade_Status2", true);

                float fGradeBonus = skill.btGrade * skill_info.fGradeValue;
                EditUILabelText("txt_skill_detail_grade_Status1", lang_ctrl.GetText(20000243) + " " + "+" + InsertComma(CDefine.ToHalfAdjust(fStatus + fGradeBonus, 2).ToString()) + "%");
                EditUILabelText("txt_skill_detail_grade_Status2", "(+" + InsertComma(CDefine.ToHalfAdjust(fGradeBonus, 1).ToString()) + "%)");
            }
            else
            {
                ActiveUI("txt_skill_detail_base_Status", true);
                ActiveUI("txt_skill_detail_grade_Status1", false);
                ActiveUI("txt_skill_detail_grade_Status2", false);

                EditUILabelText("txt_skill_detail_base_Status", lang_ctrl.GetText(20000243) + " " + "+" + InsertComma(CDefine.ToHalfAdjust(fStatus, 2).ToString()) + "%");
            }
        }
        else if (skill_info.iIndex == 9003)
        {
            stSkillLevel level = pCharacter.GetSkillLevel(iSkillIndex);
            // The first line shows the power-based value. The second line adds the grade bonus to
            // a fixed 5, e.g. a bonus of 1.5 shows 6.5%, and at grade 0 it shows a plain 5%.
            float fStatus = skill_info.fBaseValue + (skill.iSkillPower - 1) * skill_info.fIncreaseValue;

            if (skill.btGrade > 0)
            {
                ActiveUI("txt_skill_detail_base_Status", false);
                ActiveUI("txt_skill_detail_grade_Status1", true);
                ActiveUI("txt_skill_detail_grade_Status2", true);

                float fGradeBonus = skill.btGrade * skill_info.fGradeValue;
                EditUILabelText("txt_skill_detail_grade_Status1", lang_ctrl.GetText(20000406)
                    + " " + "+" + InsertComma(CDefine.ToHalfAdjust(fStatus, 1).ToString())
                    + lang_ctrl.GetText(20000417)
                    + "\n"
                    + lang_ctrl.GetText(20001005)
                    + " " + InsertComma(CDefine.ToHalfAdjust(5f + fGradeBonus, 1).ToString())
                    + "%"
                );
                EditUILabelText("txt_skill_detail_grade_Status2", "\n" + "(+" + InsertComma(CDefine.ToHalfAdjust(fGradeBonus, 1).ToString()) + "%)");
            }
            else
            {
                ActiveUI("txt_skill_detail_base_Status", true);
                ActiveUI("txt_skill_detail_grade_Status1", false);
                ActiveUI("txt_skill_detail_grade_Status2", false);

                EditUILabelText("txt_skill_detail_base_Status", lang_ctrl.GetText(20000406) + " " + "+" + InsertComma(CDefine.ToHalfAdjust(fStatus, 1).ToString()) + lang_ctrl.GetText(20000417) + "\n"
                                                                                            + lang_ctrl.GetText(20001005) + " " + InsertComma(5.ToString()) + "%");
            }
        }
        else if (slot == (int)CSkillControl.e_SkillType.Passive2)
        {
            // For the Passive2 slot, TextAttribute builds the whole status text from the skill
            // level record.
            ActiveUI("txt_skill_detail_base_Status", true);
            ActiveUI("txt_skill_detail_grade_Status1", false);
            ActiveUI("txt_skill_detail_grade_Status2", false);

            stSkillLevel info = pCharacter.GetSkillLevel(iSkillIndex);

            EditUILabelText("txt_skill_detail_base_Status", TextAttribute(iSkillIndex, info));
        }
        else if (iSkillIndex == 191)
        {
            // Attack is the main player's attack times fWeaponPer, and the grade bonus is that
            // total times grade × grade value. E.g. 1000 × 1.2 = 1200, and grade 2 at 0.05 adds
            // 120, giving 1320 and "(+120)". Unlike the branches above, this status uses power ×
            // increase with no minus one.
            if (skill.btGrade > 0)
            {
                ActiveUI("txt_skill_detail_base_Status", false);
                ActiveUI("txt_skill_detail_grade_Status1", true);
                ActiveUI("txt_skill_detail_grade_Status2", true);
                float fTotalAttack = pCharacter.GetMainPlayer().fAttack * skill_info.fWeaponPer;
                float fGrade = fTotalAttack * (skill.btGrade * skill_info.fGradeValue);
                float fStatus = skill_info.fBaseValue + skill.iSkillPower * skill_info.fIncreaseValue;

                EditUILabelText("txt_skill_detail_grade_Status1", lang_ctrl.GetText(10006033)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fTotalAttack + fGrade, 0).ToString())
                    + "\n" + lang_ctrl.GetText(20000411)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fStatus, 0).ToString())
                );
                EditUILabelText("txt_skill_detail_grade_Status2", "(+" + InsertComma(CDefine.ToHalfAdjust(fGrade, 0).ToString()) + ")" + "\n");
            }
            else
            {
                ActiveUI("txt_skill_detail_base_Status", true);
                ActiveUI("txt_skill_detail_grade_Status1", false);
                ActiveUI("txt_skill_detail_grade_Status2", false);

                float fTotalAttack = pCharacter.GetMainPlayer().fAttack * skill_info.fWeaponPer;
                float fStatus = skill_info.fBaseValue + skill.iSkillPower * skill_info.fIncreaseValue;

                EditUILabelText("txt_skill_detail_base_Status", lang_ctrl.GetText(10006033)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fTotalAttack, 0).ToString())
                    + "\n" + lang_ctrl.GetText(20000411)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fStatus, 0).ToString())
                );
            }
        }
        else if (iSkillIndex == 192)
        {
            // Here the grade bonus scales the power-based status itself, e.g. status 200 at grade
            // 2 with 0.1 adds 40, showing 240 and "(+40)".
            if (skill.btGrade > 0)
            {
                ActiveUI("txt_skill_detail_base_Status", false);
                ActiveUI("txt_skill_detail_grade_Status1", true);
                ActiveUI("txt_skill_detail_grade_Status2", true);

                float fStatus = skill_info.fBaseValue + skill.iSkillPower * skill_info.fIncreaseValue;
                float fGrade = fStatus * (skill.btGrade * skill_info.fGradeValue);

                EditUILabelText("txt_skill_detail_grade_Status1", lang_ctrl.GetText(20000411)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fStatus + fGrade, 0).ToString())
                );
                EditUILabelText("txt_skill_detail_grade_Status2",  "(+" + InsertComma(CDefine.ToHalfAdjust(fGrade, 0).ToString()) + ")");
            }
            else
            {
                ActiveUI("txt_skill_detail_base_Status", true);
                ActiveUI("txt_skill_detail_grade_Status1", false);
                ActiveUI("txt_skill_detail_grade_Status2", false);

                float fStatus = skill_info.fBaseValue + skill.iSkillPower * skill_info.fIncreaseValue;

                EditUILabelText("txt_skill_detail_base_Status", lang_ctrl.GetText(20000411)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fStatus, 0).ToString())
                );
            }
        }
        else
        {
            // Default case: weapon-scaled attack plus power × increase. A grade bonus multiplies
            // this whole sum, and all values are rounded to whole numbers.
            float fTotalAttack = pCharacter.GetMainPlayer().fAttack * skill_info.fWeaponPer + skill.iSkillPower * skill_info.fIncreaseValue;

            if (skill.btGrade > 0)
            {
                ActiveUI("txt_skill_detail_base_Status", false);
                ActiveUI("txt_skill_detail_grade_Status1", true);
                ActiveUI("txt_skill_detail_grade_Status2", true);

                float fGrade = fTotalAttack * (skill.btGrade * skill_info.fGradeValue);

                EditUILabelText("txt_skill_detail_grade_Status1", lang_ctrl.GetText(10006033)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fTotalAttack + fGrade, 0).ToString())
                );
                EditUILabelText("txt_skill_detail_grade_Status2", "(+" + InsertComma(CDefine.ToHalfAdjust(fGrade, 0).ToString()) + ")");
            }
            else
            {
                ActiveUI("txt_skill_detail_base_Status", true);
                ActiveUI("txt_skill_detail_grade_Status1", false);
                ActiveUI("txt_skill_detail_grade_Status2", false);

                EditUILabelText("txt_skill_detail_base_Status", lang_ctrl.GetText(10006033)
                    + " " + InsertComma(CDefine.ToHalfAdjust(fTotalAttack, 0).ToString())
                );
            }
        }

        // The lock overlay and its text show only for locked slots. The text is slot + 1 followed
        // by one of two strings, chosen by whether the skill is fury-invoked.
        ActiveUI("Lock", !bActive);
        ActiveUI("txt_skill_lock_num", !bActive);

        if (skill_info.eInvokeType == stSkillInfo.e_InvokeType.fury)
        {
            EditUILabelText("txt_skill_lock_num", (slot + 1) + lang_ctrl.GetText(20000791));
        }
        else
        {
            EditUILabelText("txt_skill_lock_num", (slot + 1) + lang_ctrl.GetText(20000244));
        }

        // Rebinds the level-up button to this screen with both indices. It is disabled for locked
        // slots and for the Passive2 slot.
        EditButtonLinkScript("Btt_upgrade_skill", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_upgrade_skill", "EH_btn_UpgradeSkill", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_upgrade_skill", iCharIndex, UIButtonMessage.Trigger.OnClick);
        SetUIData2("Btt_upgrade_skill", iSkillIndex, UIButtonMessage.Trigger.OnClick);

        SetUIButtonEnabled("Btt_upgrade_skill", bActive && !(slot == (int)CSkillControl.e_SkillType.Passive2));

        //SkillPoint Buy
        EditButtonLinkScript("Btt_buy_skill_point", this, UIButtonMessage.Trigger.OnClick);
        // The skill point purchase button passes the constant 707 as its click data.
        EditButtonLinkFunction("Btt_buy_skill_point", "EH_btn_skill_point_check", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_buy_skill_point", 707, UIButtonMessage.Trigger.OnClick);

        //GradeUP
        stSkillGrade stGrade = skill_ctrl.GetSkillGrade(iCharIndex, iSkillIndex, skill.btGrade);

        // The rank-up cost comes from the skill's current grade: the required material, its count
        // and gold. The owned count turns red when it is below the required count.
        CItemControl item_ctrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stMaterialInfo material = item_ctrl.GetMaterialInfo(stGrade.iItem);

        int iCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(material.iIndex);

        EditUISprite("skill_detail_resource_image01", material.strIcon);
        EditUILabelText("skill_detail_resource_add_num", iCount + "/" + stGrade.iCount);
        SetColor("skill_detail_resource_rarity", adv_ctrl.GetMasteryColor(material.btGrade));
        SetUIData("skill_detail_resource_slot01", material.iIndex, UIButtonMessage.Trigger.OnClick);
        if (iCount < stGrade.iCount)
        {
            SetColor("skill_detail_resource_add_num", Color.red);
        }
        else
        {
            RevertOriginalColor("skill_detail_resource_add_num");
        }

        // The rank-up gold price turns red when the user's gold is below it.
        EditUILabelText("txt_use_skill_rank_gold_num", InsertComma(stGrade.iPrice.ToString()));
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < stGrade.iPrice)
        {
            SetColor("txt_use_skill_rank_gold_num", Color.red);
        }
        else
        {
            RevertOriginalColor("txt_use_skill_rank_gold_num");
        }

        // The rank-up button is enabled for any unlocked slot, including Passive2, unlike the
        // level-up button.
        EditButtonLinkScript("Btt_skill_detail_upgrade_item", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_skill_detail_upgrade_item", "EH_btn_GradeSkill", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_skill_detail_upgrade_item", iCharIndex, UIButtonMessage.Trigger.OnClick);
        SetUIData2("Btt_skill_detail_upgrade_item", iSkillIndex, UIButtonMessage.Trigger.OnClick);

        SetUIButtonEnabled("Btt_skill_detail_upgrade_item", bActive);

        //Max
        ActiveUI("skill_levelup_max_set", false);
        ActiveUI("skill_rankup_max_set", false);
        // Both max sets are hidden first. The level-up menu then shows its max set at power 100 or
        // more, and the rank-up menu shows its max set at grade 7 or more.
        if (m_eSkillMenu == e_SkillMenu.levelup)
        {
            if (100 <= skill.iSkillPower)
            {
                ActiveUI("skill_levelup_set", false);
                ActiveUI("skill_levelup_max_set", true);
            }
            else
            {
                ActiveUI("skill_levelup_set", true);
                ActiveUI("skill_levelup_max_set", false);
            }
        }
        else
        {
            if (7 <= skill.btGrade)
            {
                ActiveUI("skill_rankup_set", false);
                ActiveUI("skill_rankup_max_set", true);
            }
            else
            {
                ActiveUI("skill_rankup_set", true);
                ActiveUI("skill_rankup_max_set", false);
            }
        }

        if (m_eSkillMenu == e_SkillMenu.levelup)
        {
            ActiveUI("txt_skill_mastery_lock_num", false);
            ActiveUI("skill_mastery_Lock", false);
        }
        else
        {
            // The mastery lock text is chosen by grade offset from 20000292. The lock shows when
            // character mastery is at or below the skill grade and the grade is under 6. E.g.
            // grade 3 with mastery 3 shows it, mastery 4 hides it, and grade 6 never shows it.
            // Both lock parts use the next grade's colour.
            EditUILabelText("txt_skill_mastery_lock_num", lang_ctrl.GetText(20000292 + skill.btGrade));

            ActiveUI("txt_skill_mastery_lock_num", pCharacter.btMastery <= skill.btGrade && skill.btGrade < 6);
            ActiveUI("skill_mastery_Lock", pCharacter.btMastery <= skill.btGrade && skill.btGrade < 6);
            
            SetColor("txt_skill_mastery_lock_num", adv_ctrl.GetMasteryColor((byte)(skill.btGrade + 1)));
            SetColor("skill_mastery_Lock", adv_ctrl.GetMasteryColor((byte)(skill.btGrade + 1)));
        }

        // Called with true here, unlike the argument-less per-frame call in Update.
        RefreshNewMark(true);
    }
}
