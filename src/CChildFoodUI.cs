/*
 * Shows a popup where the player picks an owned character and spends consumables on that
 * character's active skills: four food items raise a skill's btFirstCoolTime, and up to two luck
 * items raise a skill's btLuck. Start builds the popup once, preselects the user's high-power
 * character and runs InitScroll, which lays out the character grid and then calls disp_skill,
 * disp_food and disp_luck to draw the detail panels. Widgets are addressed by name through m_CUI
 * with m_strIndex appended, and each button carries its payload as UI data that the EH_btn
 * handlers read back. The two use handlers change the selected character's skill state, consume
 * one item, redraw, refresh the inventory window if it exists and save locally. Update repeats a
 * use while a consumable button is held down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildFoodUI : CChildUI
{
    /// <summary>
    /// Suffix passed as the last argument of every SbString call that builds a widget name, so each
    /// lookup resolves inside this popup's instance.
    /// </summary>
    private string m_strIndex = "foodUI";

    /// <summary>
    /// Index of the character whose skills and luck items are shown and changed; Start sets it,
    /// only EH_btn_team_select replaces it, and every disp and use method reads it again.
    /// </summary>
    private int m_iCharacter;

    /// <summary>
    /// Hold timer shared by all six consumable buttons in Update; it is reset only on a frame where
    /// none of them is pressed.
    /// </summary>
    private float m_fSelectSellPressTime = 0.0f;

    private void OnDestroy()
    {
    }

    private void Awake()
    {
    }

    private void Start()
    {
        // The popup is built only if its clone is not already registered, so running Start again
        // does not stack a second copy under Anchor.
        if(m_CUI.GetUI(m_CUI.SbString("demong3_food_setting_set(Clone)", m_strIndex)) == null)
        {
            GameObject go = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_food_setting_set")) as GameObject;
            m_CUI.AddDynamicUI(go.transform, "Anchor", m_strIndex);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.food);
        }

        // The close button is bound to m_CUI rather than to this component, so RemovePopupUI runs
        // on the shared UI manager.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_food_set", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_food_set", m_strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The selection must be set before InitScroll runs, because InitScroll marks the selected
        // item and the disp methods read this index.
        m_iCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetHighPowerCharacter();

        StartCoroutine(InitScroll(0.0f));
    }

    /// <summary>
    /// Returns false no matter what state the popup is in.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    private void Update()
    {
        // Holding a button starts repeat use: once the shared timer passes 0.3 s, the handler is
        // called again on every frame while the button stays down, so at 60 fps one item is spent
        // per frame from about the nineteenth frame on. Each call still runs all of the handler's
        // checks, so an empty stock or a reached cap stops further use with a message.
        string strIndex = "foodUI";
        bool bPress = false;

        // 음식 사용
        for (int i = 0; i < 4; i++)
        {
            // Button names end with the same index disp_food assigns, 0 to 3, so each pressed
            // button maps to the food slot drawn there.
            if (m_CUI.GetUIButtonPressed(m_CUI.SbString("Btt_food_element", i, strIndex) ) )
            {
                bPress = true;

                m_fSelectSellPressTime += Time.deltaTime;

                if (m_fSelectSellPressTime > 0.3f)
                {
                    // The handlers cast their argument to GameObject and read the item index from
                    // that button's OnClick data, so passing the button object here works the same
                    // as a click.
                    EH_btn_UseFood(m_CUI.GetUI(m_CUI.SbString("Btt_food_element", i, strIndex)).gameObject);
                }
            }
        }

        // 행운 소모품 사용
        for (int i = 0; i < 2; i++)
        {
            // Only slots 0 and 1 exist, matching the two luck slots; a slot that disp_luck left
            // without data makes EH_btn_UseLuck return at once.
            if (m_CUI.GetUIButtonPressed(m_CUI.SbString("Btt_food02_element", i, strIndex)))
            {
                bPress = true;

                m_fSelectSellPressTime += Time.deltaTime;

                if (m_fSelectSellPressTime > 0.3f)
                {
                    EH_btn_UseLuck(m_CUI.GetUI(m_CUI.SbString("Btt_food02_element", i, strIndex)).gameObject);
                }
            }
        }

        // The timer resets only when no consumable button is held this frame; holding two at once
        // adds deltaTime twice per frame.
        if (!bPress)
        {
            m_fSelectSellPressTime = 0.0f;
        }
    }

    #region CCharacterUI

    /// <summary>
    /// Lays out the active characters in rows of four, marks the selected one, then redraws the
    /// three detail panels. Running it again reuses rows and items that already exist for the same
    /// row and character indices, so a new selection only refreshes their states.
    /// </summary>
    private IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // 리스트가 있을 경우에만
        if (m_CUI.GetUI(m_CUI.SbString(m_CUI.SbString("select_food_grid", m_strIndex))) != null)
        {
            // The item prefab is loaded once and cloned below for each character that has no item
            // yet.
            GameObject goTeamItem = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_item");
            GameObject goTeamItemChild= null;

            CCharacterControl CSCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CAdvanceControl CSAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
            List<stCharacterInfo> lstChar = new List<stCharacterInfo>();

            // 보유중인 캐릭터만 표시
            foreach (int i in CSCharacterControl.dicCharacterInfo.Keys)
            {
                // Inactive entries are skipped, so they get no grid item.
                if(!CSCharacterControl.dicCharacterInfo[i].bActive) continue;

                lstChar.Add(CSCharacterControl.dicCharacterInfo[i]);
            }

            // The row and slot of each character follow its position after this sort.
            lstChar.Sort(CCharacterUI.SortByOrder);

            int iTotalCharacter = 0;
            int iParent = 0;
            int iChild = 0;

            for (int i = 0; i < lstChar.Count; i++)
            {
                // 슬롯생성
                if (iTotalCharacter % 4 == 0)
                {
                    // Every fourth character opens a new row; rows are numbered from 1 and iChild
                    // restarts. With six characters, the first four go to row 1, slots 0 to 3, and
                    // the fifth and sixth go to row 2, slots 0 and 1.
                    iParent++;
                    iChild = 0;

                    // The row is created only if missing, so a redraw after a selection change
                    // does not duplicate rows.
                    if(m_CUI.GetUI(m_CUI.SbString("demong3_select_cha_slot(Clone)", iParent, m_strIndex)) == null)
                    {
                        GameObject goTeamChild = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_cha_slot")) as GameObject;

                        m_CUI.AddDynamicUI(goTeamChild.transform, m_CUI.SbString("select_food_grid", m_strIndex), m_CUI.SbString(iParent, m_strIndex));
                    }
                }

                // iChild is incremented before use, so cha_slot below is addressed with iChild - 1
                // to get the 0-based slot.
                iTotalCharacter++;
                iChild++;

                stCharacterInfo CCCharacterInfo = lstChar[i];

                int iCharacterIndex = CCCharacterInfo.iIndex;

                // 캐릭터 UI
                if (m_CUI.GetUI(m_CUI.SbString("demong3_formation_item(Clone)", iCharacterIndex, m_strIndex)) == null)
                {
                    // Items are keyed by character index, not list position, so on a redraw an
                    // existing item is kept and only its widgets are updated.
                    goTeamItemChild = Object.Instantiate(goTeamItem) as GameObject;

                    m_CUI.AddDynamicUI(goTeamItemChild.transform, m_CUI.SbString("cha_slot", iChild - 1, iParent, m_strIndex), m_CUI.SbString(iCharacterIndex, m_strIndex));
                }

                // 캐릭터 이미지
                m_CUI.EditUISprite(m_CUI.SbString("team_item_image", iCharacterIndex, m_strIndex), CCCharacterInfo.strIcon);

                // 선택
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", iCharacterIndex, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
                // A click calls EH_btn_team_select on this component with the character index as
                // OnClick data.
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", iCharacterIndex, m_strIndex), "EH_btn_team_select", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString("Btt_Character", iCharacterIndex, m_strIndex), iCharacterIndex, UIButtonMessage.Trigger.OnClick);

                // Selection and check marks are cleared first; only the owned branch turns them
                // back on, and only for the selected character.
                m_CUI.ActiveUI(m_CUI.SbString("team_item_select", iCharacterIndex, m_strIndex), false, false);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iCharacterIndex, m_strIndex), false, false);

                m_CUI.ActiveUI(m_CUI.SbString("new_mark_team_item", iCharacterIndex, m_strIndex), false);

                // 보유중일 경우
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex))
                {
                    CCharacter CCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);

                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv", iCharacterIndex, m_strIndex), true);
                    m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", iCharacterIndex, m_strIndex), m_CUI.SbString("Lv.", CCharacter.sLevel));

                    // 성급
                    for (byte j = 1; j < 8; j++)
                    {
                        // Stars 1 to 7 are shown up to the character's grade; grade 3 shows stars
                        // 1 to 3 in white and hides 4 to 7.
                        m_CUI.ActiveUI(m_CUI.SbString("team_item_star", j, iCharacterIndex, m_strIndex), CCharacter.btGrade >= j, false);

                        if (CCharacter.btGrade >= j)
                        {
                            m_CUI.SetColor(m_CUI.SbString("team_item_star", j, iCharacterIndex, m_strIndex), Color.white, false);
                        }
                    }

                    // 선택 표시
                    bool bState = m_iCharacter == iCharacterIndex;

                    // bState is true only for the item of m_iCharacter, so the select and check
                    // marks appear on that item alone.
                    m_CUI.SetColor(m_CUI.SbString("team_item_image", iCharacterIndex, m_strIndex), Color.white);
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_select", iCharacterIndex, m_strIndex), bState, false);
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iCharacterIndex, m_strIndex), bState, false);

                    //뒷배경 색
                    m_CUI.SetColor(m_CUI.SbString("team_rarity_line", iCharacterIndex, m_strIndex), CSAdvanceControl.GetMasteryColor(CCharacter.btMastery));

                    // 돌파 레벨
                    if (CCharacter.btMasterRank > 0)
                    {
                        // The +rank label appears only when btMasterRank is above 0, tinted with
                        // the same mastery colour as the rarity line.
                        m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), true);
                        m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), m_CUI.SbString("+", CCharacter.btMasterRank));
                        m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), CSAdvanceControl.GetMasteryColor(CCharacter.btMastery));
                    }
                    else
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), false);
                    }
                }
                else
                {
                    // 비보유
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv", iCharacterIndex, m_strIndex), false);
                    m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), false);

                    // 성급
                    for (byte j = 1; j < 8; j++)
                    {
                        // A character that is not owned shows btMinimunRank stars in gray and a
                        // grayed portrait, with no level or rank label.
                        m_CUI.ActiveUI(m_CUI.SbString("team_item_star", j, iCharacterIndex, m_strIndex), CCCharacterInfo.btMinimunRank >= j, false);

                        if (CCCharacterInfo.btMinimunRank >= j)
                        {
                            m_CUI.SetColor(m_CUI.SbString("team_item_star", j, iCharacterIndex, m_strIndex), Color.gray, false);
                        }
                    }

                    m_CUI.SetColor(m_CUI.SbString("team_item_image", iCharacterIndex, m_strIndex), Color.gray);
                }
            }

            // These run after every item is placed, so the bound check and grid reposition see the
            // full set of rows.
            m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_food_Panel", m_strIndex), 0f));

            m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_food_grid", m_strIndex), true);

            // The panels are drawn last and all read m_iCharacter, so they match the selection
            // just marked.
            disp_skill();
            disp_food();
            disp_luck();
        }
    }

    /// <summary>
    /// Draws one panel group per active skill of the selected character, with widget names numbered
    /// from 1 (i + 1). Each group is reset first, with the lock shown and marks hidden, before the
    /// character's own skill state sets it again.
    /// </summary>
    void disp_skill()
    {
        CCharacter cs_char = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter);

        CSkillControl CSSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CAdvanceControl csAdvance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        for(int i = 0; i < cs_char.sCharacterInfo.lstSkillActive.Count; i++)
        {
            stSkillInfo sSkillInfo = CSSkillControl.GetSkillInfo(cs_char.sCharacterInfo.lstSkillActive[i]);

            m_CUI.EditUILabelText(m_CUI.SbString("txt_skill_name_num0", i + 1, m_strIndex), sSkillInfo.iNameCode);
            m_CUI.ActiveUI(m_CUI.SbString("new_mark_skill", i + 1, m_strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("active_skill0", i + 1, "_fx", m_strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("skill0", i + 1, "_select", m_strIndex), false, false);

            // The lock is shown by default and is hidden below only when the character has the
            // skill and its invoke type is not die.
            m_CUI.ActiveUI(m_CUI.SbString("Lock0", i + 1, m_strIndex), true, false);
            m_CUI.ActiveUI(m_CUI.SbString("Levelup0", i + 1, m_strIndex), false, false);

            m_CUI.EditUISprite(m_CUI.SbString("active_skill0", i + 1, m_strIndex), sSkillInfo.strIcon);

            CCharacter.cSkillInfo cskillinfo = cs_char.GetSkill(sSkillInfo.iIndex);
            
            m_CUI.EditUILabelText(m_CUI.SbString("txt_skill_lv0", i + 1, m_strIndex), m_CUI.SbString("Lv.", cskillinfo.iSkillPower.ToString()));

            // The effect is shown only at skill grade 7, and the grade frame takes its colour from
            // the same mastery colour table used for items and characters.
            m_CUI.ActiveUI(m_CUI.SbString( "active_skill0", i + 1,"_fx", m_strIndex) , cskillinfo.btGrade == 7, false);
            m_CUI.SetColor(m_CUI.SbString( "skill0", i + 1, "_grade", m_strIndex) , csAdvance.GetMasteryColor(cskillinfo.btGrade), false);

            // 보유중일 경우
            if (cs_char != null)
            {
                bool bHaveSkill = cs_char.HaveSkill(sSkillInfo.iIndex);

                if (bHaveSkill && sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.die)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("Lock0", i + 1, m_strIndex), false, false);
                }
            }

            // 쿨타임
            float fPercent = CDefine.CalPercent(100, cskillinfo.btFirstCoolTime);
            // fPercent sets the bar's fill amount, while the label shows fPercent times 100,
            // rounded with ToHalfAdjust to 0 digits, followed by a percent sign.
            m_CUI.EditUISpriteFillAmount(m_CUI.SbString("skill_uisprite_exp_bar0", i + 1, m_strIndex), fPercent);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_skill_exp_num0", i + 1, m_strIndex), m_CUI.SbString(CDefine.ToHalfAdjust(fPercent * 100, 0).ToString(), "%"));

            // 상세 보기
            m_CUI.EditButtonLinkScript(m_CUI.SbString("group_skill0", i + 1, m_strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            // Press and release go to m_CUI's detail handlers; the press carries the skill state
            // and the character as its two data values.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("group_skill0", i + 1, m_strIndex), "EH_btn_PressSkillDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("group_skill0", i + 1, m_strIndex), cskillinfo, UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData2(m_CUI.SbString("group_skill0", i + 1, m_strIndex), cs_char, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("group_skill0", i + 1, m_strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("group_skill0", i + 1, m_strIndex), "EH_btn_ReleaseSkillDetail", UIButtonMessage.Trigger.OnRelease);
        }
    }

    /// <summary>
    /// Draws four food slots from four consecutive item indices, in slots 0 to 3; each slot shows
    /// the icon, the grade colour and the user's count.
    /// </summary>
    void disp_food()
    {
        CItemControl csItem = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl csAdvance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CUserInfo csUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iCount = 0;
        // iCount rises with the item index, so the lowest index fills slot 0.
        for(int i = 400055; i <= 400058; i++)
        {
            stEtcInfo cs_etc = csItem.GetEtcInfo(i);

            m_CUI.EditUISprite(m_CUI.SbString("food_image_", iCount, m_strIndex), cs_etc.strIcon);
            m_CUI.SetColor(m_CUI.SbString("food_rarity_", iCount, m_strIndex), csAdvance.GetMasteryColor(cs_etc.btGrade), false);

            int iItemCount = 0;

            // An item the user does not hold returns null here, and its count shows as x0.
            CItem cs_item02 = csUserInfo.GetItem(i);
            if (cs_item02 != null)
            {
                iItemCount = cs_item02.iItemCount;
            }

            m_CUI.EditUILabelText(m_CUI.SbString("txt_food_num", iCount, m_strIndex), m_CUI.SbString("x", m_CUI.InsertComma(iItemCount.ToString())));

            // 선택
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
            // Each button carries three bindings: click uses the food on this component, and press
            // and release open and close item detail on m_CUI, all with the item index as data.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), "EH_btn_UseFood", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), cs_etc.iIndex, UIButtonMessage.Trigger.OnClick);

            // 상세 보기
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), cs_etc.iIndex, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_food_element", iCount, m_strIndex), cs_etc.iIndex, UIButtonMessage.Trigger.OnRelease);

            iCount++;
        }
    }

    void disp_luck()
    {
        CCharacterControl CSCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl CSAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl CSItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        CCharacter cs_char = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter);
        // Luck slots are tied to the first two active skills, so characters with fewer than two
        // show no luck items. A slot whose lucky item index is 0 or less keeps no usable item.
        for (int i = 0; i < 2; i++)
        {
            // OnClick data is cleared first, so a slot that is not redrawn below, for example
            // after switching to a character with one active skill, makes EH_btn_UseLuck return at
            // its first check instead of using the previous character's item.
            m_CUI.SetUIData(m_CUI.SbString("Btt_food02_element", i, m_strIndex), null, UIButtonMessage.Trigger.OnClick);
        }
        if (cs_char.sCharacterInfo.lstSkillActive.Count < 2) return;

        if(cs_char.sCharacterInfo.iLuckyItem1 > 0) disp_luck_elem(0, cs_char.sCharacterInfo.iLuckyItem1);
        if(cs_char.sCharacterInfo.iLuckyItem2 > 0) disp_luck_elem(1, cs_char.sCharacterInfo.iLuckyItem2);
    }

    /// <summary>
    /// Draws luck slot iIndex (0 or 1) for item iItemIndex and links it to the active skill at the
    /// same position in lstSkillActive.
    /// </summary>
    void disp_luck_elem(int iIndex, int iItemIndex)
    {
        CItemControl CSItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl CSAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CCharacter cs_char = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter);

        stEtcInfo cs_food = CSItemControl.GetEtcInfo(iItemIndex);

        m_CUI.EditUISprite(m_CUI.SbString("food02_image_", iIndex, m_strIndex), cs_food.strIcon);
        m_CUI.SetColor(m_CUI.SbString("food02_rarity_", iIndex, m_strIndex), CSAdvanceControl.GetMasteryColor(cs_food.btGrade), false);
        int iItemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(cs_food.iIndex);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_food02_num", iIndex, m_strIndex), m_CUI.SbString("x", iItemCount));

        float fPercent = 0.0f;
        float fLuck = 0.0f;
        // The bar and the value stay at 0 unless the character has the skill in this slot. fLuck
        // is btLuck times the item's fEtcValue; btLuck 10 with fEtcValue 0.5 shows "5 / 25".
        if (cs_char != null && cs_char.HaveSkill(cs_char.sCharacterInfo.lstSkillActive[iIndex]))
        {
            CCharacter.cSkillInfo CSSkillInfo = cs_char.GetSkill(cs_char.sCharacterInfo.lstSkillActive[iIndex]);
            fLuck = CSSkillInfo.btLuck * cs_food.fEtcValue;
            fPercent = CDefine.CalPercent(50 * cs_food.fEtcValue, fLuck);
        }

        // The bar and label use 1-based names (iIndex + 1), while the button uses the 0-based
        // slot.
        m_CUI.EditUISpriteFillAmount(m_CUI.SbString("skill_uisprite_exp02_bar0", iIndex + 1, m_strIndex), fPercent);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_skill_exp02_num0", iIndex + 1, m_strIndex), m_CUI.SbString(fLuck, " / 25"));

        // 상세 보기
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), cs_food.iIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), cs_food.iIndex, UIButtonMessage.Trigger.OnRelease);

        // 선택
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        // Click data holds the item index and data2 holds the slot, which EH_btn_UseLuck uses to
        // pick the skill.
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), "EH_btn_UseLuck", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), cs_food.iIndex, UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_food02_element", iIndex, m_strIndex), iIndex, UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// Uses one luck item on a skill of the selected character, taking the item index from the
    /// button's OnClick data and the slot from its data2. The checks run in order (slot, stock,
    /// grade, cap), and each failure ends with a message before any state changes.
    /// </summary>
    void EH_btn_UseLuck(object data)
    {
        // 버튼 오브젝트 체크
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        int iIndex2 = (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CCharacter cs_char = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter);
        if (cs_char == null) return;

        // The slot must lie within the active skill list; slot 1 needs at least two active skills.
        if (cs_char.sCharacterInfo.lstSkillActive.Count < iIndex2 + 1) return;

        int iSkillIndex = cs_char.sCharacterInfo.lstSkillActive[iIndex2];

        int itemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(iIndex);

        if (itemCount <= 0)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, CSLanguageControl.GetText(20001356));   // "보유량이 부족합니다!"
            return;
        }

        // Slot n requires a grade above n: slot 0 needs grade 1 or more, and slot 1 needs grade 2
        // or more. The message is prefixed with that required grade, iIndex2 + 1.
        bool bHave = (iIndex2 < cs_char.btGrade);

        if (!bHave)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, m_CUI.SbString(iIndex2 + 1, CSLanguageControl.GetText(20000791)));
            return;
        }

        CCharacter.cSkillInfo cs_skillInfo = cs_char.GetSkill(iSkillIndex);
        // Luck stops at 50; a skill already at 50 is refused without consuming an item.
        if (cs_skillInfo.btLuck >= 50)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, CSLanguageControl.GetText(20001610));   // "최고치에 도달하였습니다!"
            return;
        }

        // Each use adds exactly 1 to btLuck whatever the item's fEtcValue; fEtcValue only scales
        // the value disp_luck_elem displays.
        cs_skillInfo.btLuck++;

        m_CUI.AddImpactUI(m_CUI.SbString("group_skill0", iIndex2 + 1, m_strIndex), 0.0f, 0.2f);

        // The item is consumed only after every check has passed and the skill value has been
        // raised.
        CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(iIndex, 1);

        CSoundControl CSOundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        CSOundControl.Play("fx_ui_button3");

        CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);

        // All three panels are redrawn so the bars, counts and luck slots show the new values.
        disp_skill();
        disp_food();
        disp_luck();

        // The inventory window is refreshed only if an instance of it exists.
        if (CSingletonMono<CChildInventoryUI>.Instance)
        {
            CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
        }

        // 소모성 아이템이므로 로컬 저장
        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        CSingleton<CClient>.Instance.TrackEvent("Item", "Use", iIndex.ToString(), string.Empty, 1);
    }

    /// <summary>
    /// Uses one food item on the skill slot named by its btEtcType, which is 1-based. The checks
    /// run in order (stock, grade, invoke type, cap), and each failure shows a message and returns
    /// before anything changes.
    /// </summary>
    void EH_btn_UseFood(object data)
    {
        // 버튼 오브젝트 체크
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CSkillControl CSSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CItemControl CSItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CCharacterControl CSCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CUserInfo csUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CCharacter cs_char = csUserInfo.GetCharacter(m_iCharacter);

        int itemCount = csUserInfo.GetItemCount(iIndex);

        if (itemCount <= 0)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, CSLanguageControl.GetText(20001356));   // "보유량이 부족합니다!"
            return;
        }

        stEtcInfo cs_etc = CSItemControl.GetEtcInfo(iIndex);
        // btEtcType - 1 turns the 1-based type into the 0-based slot used by the character control
        // lookup.
        int iSkillIndex = CSCharacterControl.GetCharacterSkillIndexAtSlot(cs_char.iCharacterIndex, cs_etc.btEtcType - 1);

        // The character's grade must reach btEtcType; a type 3 food needs grade 3 or more.
        bool bHave = (cs_etc.btEtcType <= cs_char.btGrade);

        stSkillInfo cs_skill = CSSkillControl.GetSkillInfo(iSkillIndex);

        if (!bHave)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, m_CUI.SbString(cs_etc.btEtcType, CSLanguageControl.GetText(20000791)));
            return;
        }

        // 액티브 스킬이 아닐 경우
        if(cs_skill.eInvokeType == stSkillInfo.e_InvokeType.die)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, CSLanguageControl.GetText(20001360));   // "근력형 스킬은 사용할 수 없다!"
            return;
        }

        CCharacter.cSkillInfo cs_skillInfo = cs_char.GetSkill(cs_skill.iIndex);
        // The cap is tested before adding, so a value below 100 can end above it: 90 plus 30 gives
        // 120. The cast to byte drops any fraction of fEtcValue.
        if(cs_skillInfo.btFirstCoolTime >= 100)
        {
            CSystemMessageControl CSSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl CSLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, CSLanguageControl.GetText(20001357));   // "오버힐은 낭비일 뿐..."
            return;
        }

        cs_skillInfo.btFirstCoolTime += (byte)cs_etc.fEtcValue;
        // group_skill0 plus btEtcType matches the 1-based names disp_skill gives each skill group.
        m_CUI.AddImpactUI(m_CUI.SbString("group_skill0", cs_etc.btEtcType, m_strIndex), 0.0f, 0.2f);

        csUserInfo.UseItem(cs_etc.iIndex, 1);

        CSoundControl CSOundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        CSOundControl.Play("fx_ui_button3");

        CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);

        // Only the skill and food panels are redrawn, because food does not change the luck
        // values.
        disp_skill();
        disp_food();

        if(CSingletonMono<CChildInventoryUI>.Instance)
        {
            CSingletonMono<CChildInventoryUI>.Instance.ResetDisplay();
        }

        // 소모성 아이템이므로 로컬 저장
        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        CSingleton<CClient>.Instance.TrackEvent("Item", "Use", cs_etc.iIndex.ToString(), string.Empty, 1);
    }

    /// <summary>
    /// Selects another owned character from the grid, taking the character index from the button's
    /// OnClick data. Characters that are not owned and the current selection are ignored, so a
    /// redraw happens only on a real change.
    /// </summary>
    private void EH_btn_team_select(object data)
    {
        // 버튼 오브젝트 체크
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // 보유중인 캐릭터가 아님
        if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iIndex)) return;

        if (m_iCharacter == iIndex) return;

        m_iCharacter = iIndex;

        // Running InitScroll again reuses the existing rows and items and redraws the marks and
        // the three panels for the new m_iCharacter.
        StartCoroutine(InitScroll(0.0f));
    }

    #endregion
}
