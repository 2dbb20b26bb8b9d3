/*
 * Runs the inventory popup. It builds a grid of the user's items for the chosen tab and shows one
 * selected item in a detail panel. It also runs the sell, gacha-opening and star-exchange popups,
 * which change the user's items. Start loads the prefab, wires the tab buttons and calls
 * disp_inventory. disp_inventory fetches, filters and sorts the item list, fills slots through
 * display_element, and then calls display_item_Info, which ends in update_item_select to highlight
 * the chosen slot. Buttons are bound by name through m_CUI and carry their payload as UI data,
 * which each handler reads back, and each action that changes items saves and redraws with a
 * forced disp_inventory.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// All widget access goes through m_CUI by widget name, and handlers are linked by method name
/// strings. Renaming a handler here therefore means changing every string that names it.
/// </summary>
public class CChildInventoryUI : CChildUI
{
    /// <summary>
    /// Tab identifiers. A tab's value is stored as button data, kept by CGlobalUI as a pending tab,
    /// and cast to byte inside the use button's data string, so the numeric values reach beyond
    /// this class.
    /// </summary>
    public enum e_InvenMenu
    {
        none,
        alls,
        parts,
        rune,
        material,
        relic,
        etc,
    }

    /// <summary>
    /// The tab currently drawn. disp_inventory compares against it to skip redundant non-forced
    /// redraws, and update_item_select and the use-button data read it.
    /// </summary>
    e_InvenMenu m_eInvenMenu = e_InvenMenu.none;

    /// <summary>
    /// Number of target items chosen in the star exchange popup. Each one costs ten of the source
    /// item, so the valid range is 0 to iItemCount / 10.
    /// </summary>
    int m_iSelectSwapItemCount = 0;
    /// <summary>
    /// Seconds the exchange plus or minus button has been held. Update accumulates it and
    /// EH_btn_item_swap_release sets it back to zero.
    /// </summary>
    float m_fSelectSwapPressTime = 0f;

    /// <summary>
    /// Item index last highlighted by update_item_select. ResetDisplay looks the item up again with
    /// it, and it stays -1 until the first selection.
    /// </summary>
    int m_iSelectItemIndex = -1;

    /// <summary>
    /// Quantity chosen in the sell or gacha popup. The detail handlers keep it between 1 and the
    /// item's count, and EH_btn_popup_sell resets it to 1 on each opening.
    /// </summary>
    int m_iSelectSellItemCount = 1;
    float m_fSelectSellPressTime = 0f;

    /// <summary>
    /// Item shown in the detail panel. When this is null, disp_inventory falls back to the first
    /// listed item. The confirm handlers clear it once the stack is used up, so the panel moves on
    /// instead of showing a consumed item.
    /// </summary>
    CItem m_pSelectItem = null;

    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    /// <summary>
    /// Creates the inventory set only if no clone exists yet, then wires the close and tab buttons.
    /// If CGlobalUI holds a pending item index, that item becomes the selection and its stored tab
    /// is drawn. The forced draw keeps that selection, and disp_inventory clears the pending values
    /// afterwards, which is why they must be read here first.
    /// </summary>
    void Start()
    {
        if (m_CUI.GetUI("demong_ui_inven_set(Clone)") == null)
        {
            GameObject newShop = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_ui_inven_set"));
            m_CUI.AddDynamicUI(newShop.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(newShop.name, EChildID.inventory);
        }

        // The close button calls RemovePopupUI on m_CUI, not on this class.
        m_CUI.EditButtonLinkScript("Btt_inven_close", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // Each tab button stores its e_InvenMenu as OnClick data, and EH_btn_Inventory reads it
        // back from the pressed button. The six bindings differ only in widget name and value.
        m_CUI.EditButtonLinkScript("Btt_inven_all", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_all", "EH_btn_Inventory", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_all", e_InvenMenu.alls, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_inven_rune", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_rune", "EH_btn_Inventory", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_rune", e_InvenMenu.rune, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_inven_material", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_material", "EH_btn_Inventory", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_material", e_InvenMenu.material, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_inven_etc", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_etc", "EH_btn_Inventory", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_etc", e_InvenMenu.etc, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_inven_parts", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_parts", "EH_btn_Inventory", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_parts", e_InvenMenu.parts, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_inven_relic", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_relic", "EH_btn_Inventory", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_relic", e_InvenMenu.relic, UIButtonMessage.Trigger.OnClick);

        if (CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem != 0)
        {
            m_pSelectItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem);
            disp_inventory(CSingleton<CGlobalUI>.Instance.m_eInvenMenuInvenSelectItem, true);
        }
        else
            disp_inventory(e_InvenMenu.alls, true);
    }

    //뒤로가기
    public override bool Escape()
    {
        // Both popup checks lead to empty branches, so the method returns false whatever popup is
        // open.
        if (m_CUI.IsExistPopUIName("demong_ui_buy_point_set(Clone)") != false)
        {
        }
        else if (m_CUI.IsExistPopUIName("popup_need_gold_Panel(Clone)") != false)
        {
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // Hold-to-repeat for the sell quantity. After 0.3 s of holding, every frame changes the
        // count by 1, and after 2 s by 10; a 2.5 s hold steps by one for about 1.7 s of frames and
        // by ten for the last 0.5 s. Both sell buttons share m_fSelectSellPressTime, which only
        // EH_btn_item_detail_release resets. EH_btn_item_detail_view then clamps the count into 1
        // to the owned count and redraws the labels.
        if (m_CUI.GetUIButtonPressed("Btt_min_sell") != false)
        {
            m_fSelectSellPressTime += Time.deltaTime;
            if (0.3f < m_fSelectSellPressTime)
            {
                if (m_fSelectSellPressTime < 2f)
                {
                    m_iSelectSellItemCount--;
                }
                else
                {
                    m_iSelectSellItemCount -= 10;
                }
                EH_btn_item_detail_view(m_CUI.GetUI("Btt_min_sell").gameObject);
            }
        }
        if (m_CUI.GetUIButtonPressed("Btt_plus_sell") != false)
        {
            m_fSelectSellPressTime += Time.deltaTime;
            if (0.3f < m_fSelectSellPressTime)
            {
                if (m_fSelectSellPressTime < 2f)
                {
                    m_iSelectSellItemCount++;
                }
                else
                {
                    m_iSelectSellItemCount += 10;
                }
                EH_btn_item_detail_view(m_CUI.GetUI("Btt_plus_sell").gameObject);
            }
        }

        // The same hold acceleration for the exchange count, with plus and minus sharing
        // m_fSelectSwapPressTime. The changed count is then passed to the exchange press handlers,
        // which apply their own step of one and clamp through EH_swap_star_count.
        if (m_CUI.GetUIButtonPressed("Btt_change_star_plus_swap") != false)
        {
            m_fSelectSwapPressTime += Time.deltaTime;
            if (0.3f < m_fSelectSwapPressTime)
            {
                if (m_fSelectSwapPressTime < 2f)
                {
                    m_iSelectSwapItemCount++;
                }
                else
                {
                    m_iSelectSwapItemCount += 10;
                }
                EH_btn_item_swap_plus(m_CUI.GetUI("Btt_change_star_plus_swap").gameObject);
            }
        }
        if (m_CUI.GetUIButtonPressed("Btt_change_star_min_swap") != false)
        {
            m_fSelectSwapPressTime += Time.deltaTime;
            if (0.3f < m_fSelectSwapPressTime)
            {
                if (m_fSelectSwapPressTime < 2f)
                {
                    m_iSelectSwapItemCount--;
                }
                else
                {
                    m_iSelectSwapItemCount -= 10;
                }
                EH_btn_item_swap_min(m_CUI.GetUI("Btt_change_star_min_swap").gameObject);
            }
        }
    }

    /// <summary>
    /// Comparison for List.Sort, used by both disp_inventory and update_item_select; the two must
    /// sort alike for slot positions to line up. Each item gets a weighted key: the CItem.GetSort
    /// rank of its type times 100,000,000, plus grade times 10,000,000, plus rune level times
    /// 1,000,000 for runes. The result adds the key difference and the info index difference. A
    /// smaller key therefore sorts first, and equal keys fall back to the lower info index.
    /// </summary>
    public static int SortByOrder(CItem a, CItem b)
    {
        int iSortTypeA = CItem.GetSort(a.eItemType) * 100000000;
        int iSortTypeB = CItem.GetSort(b.eItemType) * 100000000;

        int iSortGradeA = ((int)a.eGrade) * 10000000;
        int iSortGradeB = ((int)b.eGrade) * 10000000;

        int iSortLevelA = 0;
        int iSortLevelB = 0;

        // Example: two runes of equal type rank, where A has grade 2, level 3 and info 100, and B
        // has grade 1, level 5 and info 200. A adds 20,000,000 + 3,000,000 and B adds 10,000,000 +
        // 5,000,000. The result is -100 + 10,000,000 - 2,000,000 = 7,999,900, which is positive,
        // so B with the lower grade comes first despite its higher level.
        if (a.eItemType == CItem.e_Type.rune)
        {
            iSortLevelA = a.btRuneLevel * 1000000;
        }

        if (b.eItemType == CItem.e_Type.rune)
        {
            iSortLevelB = b.btRuneLevel * 1000000;
        }

        // For etc items the weights trade places: subtype counts 10,000,000 and grade only
        // 1,000,000. Etc items therefore group by subtype before grade.
        if (a.eItemType == CItem.e_Type.etc)
        {
            iSortGradeA = ((int)a.eGrade) * 1000000;
            iSortLevelA = ((int)a.sEtcInfo.eSubType) * 10000000;
        }

        if (b.eItemType == CItem.e_Type.etc)
        {
            iSortGradeB = ((int)b.eGrade) * 1000000;
            iSortLevelB = ((int)b.sEtcInfo.eSubType) * 10000000;
        }

        // Material groups 6 to 9 get the same exchange of weights, ordering them by group first
        // and then by grade.
        if (a.eItemType == CItem.e_Type.material)
        {
            if (a.sMaterialInfo.btGroup == 6 ||
                a.sMaterialInfo.btGroup == 7 ||
                a.sMaterialInfo.btGroup == 8 ||
                a.sMaterialInfo.btGroup == 9)
            {
                iSortGradeA = ((int)a.eGrade) * 1000000;
                iSortLevelA = a.sMaterialInfo.btGroup * 10000000;
            }
        }

        if (b.eItemType == CItem.e_Type.material)
        {
            if (b.sMaterialInfo.btGroup == 6 ||
                b.sMaterialInfo.btGroup == 7 ||
                b.sMaterialInfo.btGroup == 8 ||
                b.sMaterialInfo.btGroup == 9)
            {
                iSortGradeB = ((int)b.eGrade) * 1000000;
                iSortLevelB = b.sMaterialInfo.btGroup * 10000000;
            }
        }

        // Group 1 materials replace the type rank computed at the top with the rank of parts, so
        // they sort among the parts. Within that rank they are ordered by the group weight and
        // then grade, like groups 6 to 9.
        if (a.eItemType == CItem.e_Type.material)
        {
            if (a.sMaterialInfo.btGroup == 1)
            {
                iSortTypeA = CItem.GetSort(CItem.e_Type.part) * 100000000;
                iSortGradeA = ((int)a.eGrade) * 1000000;
                iSortLevelA = a.sMaterialInfo.btGroup * 10000000;
            }
        }

        if (b.eItemType == CItem.e_Type.material)
        {
            if (b.sMaterialInfo.btGroup == 1)
            {
                iSortTypeB = CItem.GetSort(CItem.e_Type.part) * 100000000;
                iSortGradeB = ((int)b.eGrade) * 1000000;
                iSortLevelB = b.sMaterialInfo.btGroup * 10000000;
            }
        }

        return (a.iInfoIndex - b.iInfoIndex) - (iSortTypeB - iSortTypeA) - (iSortGradeB - iSortGradeA) - (iSortLevelB - iSortLevelA);
    }

    /// <summary>
    /// Redraws the grid for a tab. Without bForce, choosing the tab already shown does nothing, and
    /// choosing another tab drops the current selection. With bForce the tab is redrawn even when
    /// unchanged and m_pSelectItem is kept, which is how Start, the confirm handlers and
    /// ResetDisplay refresh.
    /// </summary>
    void disp_inventory(e_InvenMenu eInvenMenu, bool bForce = false)
    {
        if (bForce == false)
        {
            if (m_eInvenMenu == eInvenMenu)
            {
                return;
            }
            else
            {
                m_pSelectItem = null;
            }
        }

        m_eInvenMenu = eInvenMenu;

        // The all, rune, material and relic tab marks are always hidden. Only the parts and etc
        // tabs can show a mark, computed below.
        m_CUI.ActiveUI("new_mark_inven_all", false);
        m_CUI.ActiveUI("new_mark_inven_rune", false);
        m_CUI.ActiveUI("new_mark_inven_material", false);
        m_CUI.ActiveUI("new_mark_inven_relic", false);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        bool bPossibleRankUp = false;
        bool bPossibleSummon = false;

        // Scans the parts until one whose character can be summoned or ranked up, and stops on
        // that item, so both flags hold its result. If none qualifies, or the list is empty, both
        // flags end false.
        List<CItem> lstParts = pUserInfo.GetItemList(CItem.e_Type.part);

        for (int i = 0; i < lstParts.Count; i++)
        {
            CItem pCheckItem = lstParts[i];

            if (pCheckItem == null)
            {
                continue;
            }

            bPossibleSummon = pItemControl.PossibleSummon(pCheckItem.sPartInfo.iCharacterIndex);
            bPossibleRankUp = pItemControl.PossibleRankUp(pCheckItem.sPartInfo.iCharacterIndex);

            if (bPossibleSummon == false &&
                bPossibleRankUp == false)
            {
                continue;
            }

            break;
        }

        bool bPossibleGacha = false;

        // In the same way, looks for any etc item of the inven_gacha subtype.
        List<CItem> lstEtcs = pUserInfo.GetItemList(CItem.e_Type.etc);

        for (int i = 0; i < lstEtcs.Count; i++)
        {
            CItem pCheckItem = lstEtcs[i];

            if (pCheckItem == null)
            {
                continue;
            }

            bPossibleGacha = (pCheckItem.sEtcInfo.eSubType == stEtcInfo.e_SubType.inven_gacha);

            if (bPossibleGacha == false)
            {
                continue;
            }

            break;
        }

        // A tab mark changes only when its parent is active, and it never shows on the tab
        // currently being drawn.
        if (m_CUI.GetParentActiveUI("new_mark_inven_parts"))
            m_CUI.ActiveUI("new_mark_inven_parts", (bPossibleSummon || bPossibleRankUp) && m_eInvenMenu != e_InvenMenu.parts);

        if (m_CUI.GetParentActiveUI("new_mark_inven_etc"))
            m_CUI.ActiveUI("new_mark_inven_etc", bPossibleGacha && m_eInvenMenu != e_InvenMenu.etc);

        m_CUI.ActiveUI("sprite_select_rune", false);
        m_CUI.ActiveUI("sprite_select_material", false);
        m_CUI.ActiveUI("sprite_select_etc", false);
        m_CUI.ActiveUI("sprite_select_parts", false);
        m_CUI.ActiveUI("sprite_select_all", false);
        m_CUI.ActiveUI("sprite_select_relic", false);

        // Prefab for one slot. A slot is instantiated only when its clone does not exist yet, so
        // slot widgets are reused between redraws.
        GameObject newElement = (GameObject)ResourceSwitcher.Load("Prefabs/UI/inven_element_all");
        GameObject newColume = null;

        // slotCount starts at 24, grows to the list size and is then rounded up to a multiple of
        // six, the number of slots per slot set. iColume numbers the sets from 1, and iCount is
        // the position inside the current set.
        int slotCount = 24;
        int iCount = 0;
        int iColume = 0;
        int iColumeCount = 0;

        List<CItem> lstItem = new List<CItem>();

        Debug.Log("click : " + eInvenMenu);

        switch (eInvenMenu)
        {
            case e_InvenMenu.alls:
                {
                    m_CUI.ActiveUI("sprite_select_all", true);
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.max);

                    // The all tab excludes runes. Stepping i back after RemoveAt keeps the element
                    // that shifted into position i from being skipped.
                    for (int i = 0; i < lstItem.Count; i++)
                    {
                        if (lstItem[i].eItemType == CItem.e_Type.rune)
                        {
                            lstItem.RemoveAt(i);
                            i--;
                        }
                    }
                }
                break;
            case e_InvenMenu.rune:
                {
                    m_CUI.ActiveUI("sprite_select_rune", true);
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.rune);
                }
                break;
            case e_InvenMenu.material:
                {
                    m_CUI.ActiveUI("sprite_select_material", true);
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.material);
                }
                break;
            case e_InvenMenu.etc:
                {
                    m_CUI.ActiveUI("sprite_select_etc", true);
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.etc);
                }
                break;
            case e_InvenMenu.parts:
                {
                    m_CUI.ActiveUI("sprite_select_parts", true);
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.part);
                }
                break;
            case e_InvenMenu.relic:
                {
                    m_CUI.ActiveUI("sprite_select_relic", true);
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.relic);
                }
                break;
        }

        // Sorted with SortByOrder, so slot i here corresponds to position i in the list that
        // update_item_select builds.
        lstItem.Sort(SortByOrder);

        int iCurItemCount = lstItem.Count;

        // Examples: 0 items give 24 slots, 30 items give 30, and 31 items are rounded up to 36,
        // which is six sets.
        if (slotCount < iCurItemCount)
            slotCount = iCurItemCount;

        if (slotCount % 6 != 0)
            slotCount += (6 - slotCount % 6);

        // Removes slot sets left over from an earlier, longer draw. With 7 sets in the grid and 30
        // slots needed, i runs over 5 and 6, and the sets numbered 6 and 7 are removed, because
        // sets are numbered from 1 when they are added.
        for (int j = m_CUI.GetUIGridChildCount(m_CUI.SbString("scrollview_grid_alls")), i = slotCount / 6; i < j; i++)
        {
            m_CUI.RemoveDynamicUI(m_CUI.SbString("demong3_inven_slot_set(Clone)", i + 1), true);
        }

        if (slotCount > 0)
        {
            for (int i = 0; i < slotCount; i++)
            {
                // A new set begins at every sixth slot and is created only if no set with that
                // number exists. Trace: slot i = 7 is the second slot of set 2. It is attached
                // under item_slot position 1 of set 2, while its own clone name uses the grid-wide
                // index 7.
                if (iColumeCount % 6 == 0)
                {
                    iColume += 1;
                    iCount = 0;
                    if (m_CUI.GetUI(m_CUI.SbString("demong3_inven_slot_set(Clone)", iColume)) == null)
                    {
                        newColume = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_inven_slot_set"));
                        m_CUI.AddDynamicUI(newColume.transform, "scrollview_grid_alls", iColume.ToString());
                    }
                }

                iColumeCount += 1;
                iCount += 1;

                if (m_CUI.GetUI(m_CUI.SbString("inven_element_all(Clone)", i)) == null)
                {
                    var go = GameObject.Instantiate(newElement);
                    m_CUI.AddDynamicUI(go.transform, m_CUI.SbString("item_slot", iCount - 1, iColume), i.ToString());
                }

                // Filled slots draw their item. The first filled slot becomes the selection when
                // none is held, so the detail panel has an item unless the list is empty.
                if (iCurItemCount > i)
                {
                    if (m_pSelectItem == null)
                    {
                        m_pSelectItem = lstItem[i];
                    }

                    display_element(lstItem[i], iCurItemCount, i);
                }
                else
                {
                    // Empty slots get null click data, so EH_btn_popup_item_detail_Panel returns
                    // at once when one is tapped. Every overlay left from an earlier draw is also
                    // hidden.
                    m_CUI.SetUIData(m_CUI.SbString("inven_element_all(Clone)", i), null, UIButtonMessage.Trigger.OnClick);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_rune", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_material", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_etc", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_part", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_relic", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("txt_item_count", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("txt_upgrade", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("grade_sprite", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_select", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("slot_rarity", i), false);
                    m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", i), false);
                }
            }
        }

        // Repositioned after slots and sets were added or removed, so the grid layout matches the
        // new slot count.
        m_CUI.SetUIGridRepositionNow("scrollview_grid_alls");

        // 스크롤 포지션
        if (bForce == false)
        {
            // A tab change scrolls back to the zero position, while forced redraws keep the
            // current scroll.
            m_CUI.SetUIScrollViewLastPos("scrollview_all_Set", Vector3.zero);
        }

        // A pending selection from CGlobalUI restores its saved scroll position if the item still
        // exists. It is cleared either way, and the UI_Inventory tweener is switched off, so this
        // applies to one draw only.
        if (CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem != 0)
        {
            CItem pCheckItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem);

            if (pCheckItem != null)
            {
                m_CUI.SetUIScrollViewLastPos("scrollview_all_Set", CSingleton<CGlobalUI>.Instance.m_v3InvenSelectItem);
            }

            CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem = 0;
            CSingleton<CGlobalUI>.Instance.m_v3InvenSelectItem = Vector3.zero;
            CSingleton<CGlobalUI>.Instance.m_eInvenMenuInvenSelectItem = e_InvenMenu.none;

            m_CUI.SetTweenerEnable("UI_Inventory", false);
        }

        // Clamps the scroll view back inside its bounds after the position changes above.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("scrollview_all_Set", 0f));

        // Owned counts of three item indexes, shown in the header next to gold and cash.
        int iHone = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400007);
        int iWin = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400006);
        int iChall = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(400008);

        m_CUI.EditUILabelText("txt_gold_image001", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));
        m_CUI.EditUILabelText("txt_ruby_image001", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
        m_CUI.EditUILabelText("txt_honer_image001", m_CUI.InsertComma(iHone.ToString()));
        m_CUI.EditUILabelText("txt_winner_image001", m_CUI.InsertComma(iWin.ToString()));
        m_CUI.EditUILabelText("txt_challenge_image001", m_CUI.InsertComma(iChall.ToString()));

        // Each header icon is bound to EH_btn_PressItemDetail on press, with an index as data, and
        // to EH_btn_ReleaseItemDetail on release, without data.
        m_CUI.EditButtonLinkScript("gold_image001", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("gold_image001", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("gold_image001", 899998, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("gold_image001", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("gold_image001", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("ruby_image001", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("ruby_image001", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("ruby_image001", 899999, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("ruby_image001", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("ruby_image001", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("honer_image001", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("honer_image001", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("honer_image001", 400007, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("honer_image001", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("honer_image001", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("winner_image001", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("winner_image001", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("winner_image001", 400006, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("winner_image001", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("winner_image001", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript("challenge_image001", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("challenge_image001", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("challenge_image001", 400008, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("challenge_image001", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("challenge_image001", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        // Runs last so the panel reflects the selection settled above; with nothing selected the
        // panel hides.
        display_item_Info(m_pSelectItem);
    }

    /// <summary>
    /// Draws one slot. Exactly one type icon is visible, and runes show a grade and a +level where
    /// other types show a count. The slot's click data is the item itself, which
    /// EH_btn_popup_item_detail_Panel reads back.
    /// </summary>
    void display_element(CItem pItem, int iSlotCount, int iIndex)
    {
        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_rune", iIndex), pItem.eItemType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_material", iIndex), pItem.eItemType == CItem.e_Type.material);
        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_etc", iIndex), pItem.eItemType == CItem.e_Type.etc);
        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_part", iIndex), pItem.eItemType == CItem.e_Type.part);
        m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_relic", iIndex), pItem.eItemType == CItem.e_Type.relic);
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_count", iIndex), pItem.eItemType != CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("txt_upgrade", iIndex), pItem.eItemType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("grade_sprite", iIndex), pItem.eItemType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("slot_rarity", iIndex), true);
        m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", iIndex), false);

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CItem.e_Type eItemType = pItem.eItemType;

        switch (eItemType)
        {
            case CItem.e_Type.rune:
                {
                    // Runes at level 0 hide the upgrade label that was just switched on above.
                    if (pItem.btRuneLevel > 0)
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_upgrade", iIndex), m_CUI.SbString("+", pItem.btRuneLevel));
                    else
                        m_CUI.ActiveUI(m_CUI.SbString("txt_upgrade", iIndex), false);

                    m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_rune", iIndex), pItem.sRuneInfo.strIcon);
                    m_CUI.EditUISprite(m_CUI.SbString("grade_sprite", iIndex), m_CUI.SbString("rarity_", (byte)pItem.sRuneInfo.eGrade));
                    m_CUI.SetColor(m_CUI.SbString("slot_rarity", iIndex), pAdvControl.GetMasteryColor((byte)pItem.sRuneInfo.eGrade));
                }
                break;
            case CItem.e_Type.material:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_material", iIndex), pItem.sMaterialInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_count", iIndex), m_CUI.SbString("x", m_CUI.InsertComma(pItem.iItemCount.ToString())));
                    m_CUI.SetColor(m_CUI.SbString("slot_rarity", iIndex), pAdvControl.GetMasteryColor((byte)pItem.sMaterialInfo.btGrade));
                }
                break;
            case CItem.e_Type.etc:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_etc", iIndex), pItem.sEtcInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_count", iIndex), m_CUI.SbString("x", m_CUI.InsertComma(pItem.iItemCount.ToString())));
                    m_CUI.SetColor(m_CUI.SbString("slot_rarity", iIndex), pAdvControl.GetMasteryColor((byte)pItem.sEtcInfo.btGrade));

                    // Gacha boxes, and in the part branch parts whose character can be summoned or
                    // ranked up, get the new mark, but only while the mark's parent is active.
                    bool bPossibleGacha = (pItem.sEtcInfo.eSubType == stEtcInfo.e_SubType.inven_gacha);

                    if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_item", iIndex)))
                        m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", iIndex), bPossibleGacha);
                }

                break;
            case CItem.e_Type.part:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_part", iIndex), pItem.sPartInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_count", iIndex), m_CUI.SbString("x", m_CUI.InsertComma(pItem.iItemCount.ToString())));
                    m_CUI.SetColor(m_CUI.SbString("slot_rarity", iIndex), pAdvControl.GetMasteryColor((byte)pItem.sPartInfo.btGrade));

                    bool bPossibleSummon = (pItemControl.PossibleSummon(pItem.sPartInfo.iCharacterIndex) || pItemControl.PossibleRankUp(pItem.sPartInfo.iCharacterIndex));

                    if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_item", iIndex)))
                        m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", iIndex), bPossibleSummon);
                }
                break;
            case CItem.e_Type.relic:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_relic", iIndex), pItem.sRelicInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_count", iIndex), m_CUI.SbString("x", m_CUI.InsertComma(pItem.iItemCount.ToString())));
                    m_CUI.SetColor(m_CUI.SbString("slot_rarity", iIndex), pAdvControl.GetMasteryColor((byte)pItem.sRelicInfo.btGrade));
                }
                break;
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("inven_element_all(Clone)", iIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("inven_element_all(Clone)", iIndex), "EH_btn_popup_item_detail_Panel", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("inven_element_all(Clone)", iIndex), pItem, UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// Tab click handler. data is the clicked GameObject, and its name looks up the e_InvenMenu
    /// stored in Start. The redraw is not forced, so tapping the open tab is ignored.
    /// </summary>
    void EH_btn_Inventory(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        e_InvenMenu eInvenMenu = (e_InvenMenu)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        disp_inventory(eInvenMenu);
    }

    /// <summary>
    /// Slot click handler. Empty slots carry null and are ignored; other slots show their item in
    /// the detail panel.
    /// </summary>
    void EH_btn_popup_item_detail_Panel(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        display_item_Info(pItem);
    }

    /// <summary>
    /// Fills the detail panel for one item and rewires its find, info, use, mix, upgrade, summon
    /// and sell buttons. A null item hides the panel and returns without touching m_pSelectItem;
    /// any other item becomes the selection. The branch is chosen by GetItemType on the info index,
    /// not by the item's own eItemType.
    /// </summary>
    void display_item_Info(CItem pItem)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_CUI.ActiveUI("inven_item_info", pItem != null);

        if (pItem == null)
        {
            m_CUI.EditUILabelText("txt_Inven_item_info_num", 20001586);
            return;
        }

        m_pSelectItem = pItem;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        CItem.e_Type eItemType = pItemControl.GetItemType(pItem.iInfoIndex);

        m_CUI.ActiveUI("group_rune", eItemType == CItem.e_Type.rune);
        m_CUI.ActiveUI("group_material", eItemType == CItem.e_Type.material);
        m_CUI.ActiveUI("group_etc", eItemType == CItem.e_Type.etc);
        m_CUI.ActiveUI("group_part", eItemType == CItem.e_Type.part);
        m_CUI.ActiveUI("group_relic", eItemType == CItem.e_Type.relic);

        // Every optional action button is reset to hidden here, so each branch only switches on
        // the one it uses. The use button is hidden but left enabled, and the part branch may
        // disable it later.
        m_CUI.ActiveUI("Btt_inven_item_info_mix", false);
        m_CUI.ActiveUI("Btt_inven_item_info_upgrade", false);
        m_CUI.ActiveUI("Inven_item_info_upgrade", false);

        m_CUI.ActiveUI("Btt_inven_item_info_sumon", false);

        m_CUI.ActiveUI("Inven_item_info_slot_rarity", true);

        // The find button always shows. Runes also carry their own item index as second data, next
        // to the info index.
        m_CUI.ActiveUI("Btt_inven_item_info_find", true);
        m_CUI.ActiveUI("txt_Inven_item_info_num", eItemType == CItem.e_Type.rune || eItemType == CItem.e_Type.relic);
        m_CUI.EditButtonLinkScript("Btt_inven_item_info_find", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_item_info_find", "EH_btn_GoItemStage", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_item_info_find", pItem.iInfoIndex, UIButtonMessage.Trigger.OnClick);

        if (eItemType == CItem.e_Type.rune)
            m_CUI.SetUIData2("Btt_inven_item_info_find", pItem.iItemIndex, UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI("Btt_inven_item_info_use", false);
        m_CUI.SetUIButtonEnabled("Btt_inven_item_info_use", true);

        m_CUI.EditButtonLinkScript("Btt_inven_item_info", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("Btt_inven_item_info", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("Btt_inven_item_info", pItem.iInfoIndex, UIButtonMessage.Trigger.OnPress);

        if (eItemType == CItem.e_Type.rune)
            m_CUI.SetUIData2("Btt_inven_item_info", pItem.iItemIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("Btt_inven_item_info", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("Btt_inven_item_info", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData("Btt_inven_item_info", pItem.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

        // Code that picks the generic use action after the switch; 0 means the generic block is
        // skipped.
        byte btUseType = 0;

        switch (eItemType)
        {
            case CItem.e_Type.rune:
                {
                    m_CUI.EditUISprite("Inven_item_image_rune", pItem.sRuneInfo.strIcon);
                    m_CUI.EditUISprite("Inven_item_info_grade", m_CUI.SbString("rarity_", (byte)pItem.sRuneInfo.eGrade));
                    m_CUI.EditUILabelText("txt_Inven_item_name", pItem.sRuneInfo.iCodeName);
                    m_CUI.EditUILabelText("txt_Inven_item_info", pItem.sRuneInfo.iCodeExplain);
                    m_CUI.EditUILabelText("txt_Inven_item_info_gold_num", m_CUI.InsertComma(pItem.sRuneInfo.iSellPrice.ToString()));
                    // Sell is enabled only for a nonzero price, and the gold text shows exactly
                    // when the price is zero. Every branch repeats this rule with its own price
                    // field.
                    m_CUI.SetUIButtonEnabled("Btt_inven_item_info_sell", pItem.sRuneInfo.iSellPrice != 0);
                    m_CUI.ActiveUI("txt_Inven_item_info_gold_txt", pItem.sRuneInfo.iSellPrice == 0);
                    m_CUI.SetColor("Inven_item_info_slot_rarity", pAdvControl.GetMasteryColor((byte)pItem.sRuneInfo.eGrade));

                    if (pItem.btRuneLevel > 0)
                    {
                        m_CUI.ActiveUI("Inven_item_info_upgrade", true);
                        m_CUI.EditUILabelText("Inven_item_info_upgrade", m_CUI.SbString("+", pItem.btRuneLevel));
                    }

                    m_CUI.EditUILabelText(m_CUI.SbString("txt_Inven_item_info_num"), m_CUI.strRuneOption(pItem, pItem.sRuneInfo));

                    // A rune at level 5 offers mix instead of upgrade, but only if GetMixRuneItem,
                    // given the same info index twice, returns an entry with a nonzero index.
                    // Below level 5 the rune offers upgrade. Both handlers receive the item as
                    // data.
                    if (pItem.btRuneLevel == 5)
                    {
                        stRuneInfo pInfo = pItemControl.GetMixRuneItem(pItem.iInfoIndex, pItem.iInfoIndex);
                        if (pInfo.iIndex == 0) // 합성하여 나온 결과가 없으면.. 레어도가 높아서 합성이 불가능 함
                        {
                            m_CUI.ActiveUI("Btt_inven_item_info_mix", false);
                            m_CUI.ActiveUI("Btt_inven_item_info_upgrade", false);
                        }
                        else
                        {
                            m_CUI.ActiveUI("Btt_inven_item_info_mix", true);
                            m_CUI.ActiveUI("Btt_inven_item_info_upgrade", false);
                            m_CUI.EditButtonLinkScript("Btt_inven_item_info_mix", this, UIButtonMessage.Trigger.OnClick);
                            m_CUI.EditButtonLinkFunction("Btt_inven_item_info_mix", "EH_btn_rune_mix", UIButtonMessage.Trigger.OnClick);
                            m_CUI.SetUIData("Btt_inven_item_info_mix", pItem, UIButtonMessage.Trigger.OnClick);
                        }
                    }
                    else
                    {
                        m_CUI.ActiveUI("Btt_inven_item_info_mix", false);
                        m_CUI.ActiveUI("Btt_inven_item_info_upgrade", true);
                        m_CUI.EditButtonLinkScript("Btt_inven_item_info_upgrade", this, UIButtonMessage.Trigger.OnClick);
                        m_CUI.EditButtonLinkFunction("Btt_inven_item_info_upgrade", "EH_btn_rune_upgrade", UIButtonMessage.Trigger.OnClick);
                        m_CUI.SetUIData("Btt_inven_item_info_upgrade", pItem, UIButtonMessage.Trigger.OnClick);
                    }
                }
                break;
            case CItem.e_Type.material:
                {
                    m_CUI.EditUISprite("Inven_item_image_material", pItem.sMaterialInfo.strIcon);
                    m_CUI.EditUILabelText("txt_Inven_item_name", pItem.sMaterialInfo.iCodeName);
                    m_CUI.EditUILabelText("txt_Inven_item_info", pItem.sMaterialInfo.iCodeExplain);
                    m_CUI.EditUILabelText("txt_Inven_item_info_gold_num", m_CUI.InsertComma(pItem.sMaterialInfo.iSellPrice.ToString()));
                    m_CUI.SetUIButtonEnabled("Btt_inven_item_info_sell", pItem.sMaterialInfo.iSellPrice != 0);
                    m_CUI.ActiveUI("txt_Inven_item_info_gold_txt", pItem.sMaterialInfo.iSellPrice == 0);
                    m_CUI.SetColor("Inven_item_info_slot_rarity", pAdvControl.GetMasteryColor((byte)pItem.sMaterialInfo.btGrade));

                    // Material 600001 opens the star exchange popup on this class. Other materials
                    // bind EH_btn_GoItemUse on m_CUI and pass their group as the use code, and the
                    // button becomes visible only through the block after the switch.
                    if (pItem.iInfoIndex == 600001)
                    {
                        m_CUI.ActiveUI("Btt_inven_item_info_use", true);
                        m_CUI.EditButtonLinkScript("Btt_inven_item_info_use", this, UIButtonMessage.Trigger.OnClick);
                        m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "popup_star_swap", UIButtonMessage.Trigger.OnClick);
                        m_CUI.SetUIData("Btt_inven_item_info_use", pItem, UIButtonMessage.Trigger.OnClick);
                    }
                    else
                    {
                        m_CUI.EditButtonLinkScript("Btt_inven_item_info_use", m_CUI, UIButtonMessage.Trigger.OnClick);
                        m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);

                        btUseType = pItem.sMaterialInfo.btGroup;
                    }
                }
                break;
            case CItem.e_Type.etc:
                {
                    m_CUI.EditUISprite("Inven_item_image_etc", pItem.sEtcInfo.strIcon);
                    m_CUI.EditUILabelText("txt_Inven_item_name", pItem.sEtcInfo.iCodeName);
                    m_CUI.EditUILabelText("txt_Inven_item_info", pItem.sEtcInfo.iCodeExplain);
                    m_CUI.EditUILabelText("txt_Inven_item_info_gold_num", m_CUI.InsertComma(pItem.sEtcInfo.iSellPrice.ToString()));
                    m_CUI.SetUIButtonEnabled("Btt_inven_item_info_sell", pItem.sEtcInfo.iSellPrice != 0);
                    m_CUI.ActiveUI("txt_Inven_item_info_gold_txt", pItem.sEtcInfo.iSellPrice == 0);
                    m_CUI.SetColor("Inven_item_info_slot_rarity", pAdvControl.GetMasteryColor((byte)pItem.sEtcInfo.btGrade));

                    // Etc items always pass their group as the use code. A gacha box reuses the
                    // sell popup in gacha mode, and food binds EH_btn_GoFood.
                    btUseType = pItem.sEtcInfo.btGroup;

                    switch (pItem.sEtcInfo.eSubType)
                    {
                        case stEtcInfo.e_SubType.inven_gacha:
                            {
                                m_CUI.ActiveUI("Btt_inven_item_info_use", true);
                                m_CUI.EditButtonLinkScript("Btt_inven_item_info_use", this, UIButtonMessage.Trigger.OnClick);
                                m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_popup_sell", UIButtonMessage.Trigger.OnClick);
                                m_CUI.SetUIData("Btt_inven_item_info_use", pItem, UIButtonMessage.Trigger.OnClick);
                                m_CUI.SetUIData2("Btt_inven_item_info_use", "gacha", UIButtonMessage.Trigger.OnClick);
                            }
                            break;
                        case stEtcInfo.e_SubType.food:
                            {
                                m_CUI.ActiveUI("Btt_inven_item_info_use", true);
                                m_CUI.EditButtonLinkScript("Btt_inven_item_info_use", m_CUI, UIButtonMessage.Trigger.OnClick);
                                m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoFood", UIButtonMessage.Trigger.OnClick);
                                m_CUI.SetUIData("Btt_inven_item_info_use", pItem, UIButtonMessage.Trigger.OnClick);
                            }
                            break;
                    }
                }
                break;
            case CItem.e_Type.relic:
                {
                    m_CUI.EditUISprite("Inven_item_image_relic", pItem.sRelicInfo.strIcon);
                    m_CUI.EditUILabelText("txt_Inven_item_name", pItem.sRelicInfo.iCodeName);
                    m_CUI.EditUILabelText("txt_Inven_item_info_gold_num", m_CUI.InsertComma(pItem.sRelicInfo.iSellPrice.ToString()));
                    m_CUI.SetUIButtonEnabled("Btt_inven_item_info_sell", pItem.sRelicInfo.iSellPrice != 0);
                    m_CUI.ActiveUI("txt_Inven_item_info_gold_txt", pItem.sRelicInfo.iSellPrice == 0);
                    m_CUI.SetColor("Inven_item_info_slot_rarity", pAdvControl.GetMasteryColor((byte)pItem.sRelicInfo.btGrade));
                    m_CUI.EditUILabelText("txt_Inven_item_info_num", m_CUI.strRelricOption(pItem.sRelicInfo));
                    m_CUI.EditUILabelText("txt_Inven_item_info", pItem.sRelicInfo.iCodeExplain);
                    // Relics always get code 11, which the switch below maps to use_relic.
                    btUseType = 11;
                }
                break;
            case CItem.e_Type.part:
                {
                    m_CUI.EditUISprite("Inven_item_image_part", pItem.sPartInfo.strIcon);
                    m_CUI.EditUILabelText("txt_Inven_item_name", pItem.sPartInfo.iCodeName);
                    m_CUI.EditUILabelText("txt_Inven_item_info", pItem.sPartInfo.iCodeExplain);
                    m_CUI.EditUILabelText("txt_Inven_item_info_gold_num", m_CUI.InsertComma(pItem.sPartInfo.iSellPrice.ToString()));
                    m_CUI.SetUIButtonEnabled("Btt_inven_item_info_sell", pItem.sPartInfo.iSellPrice != 0);
                    m_CUI.ActiveUI("txt_Inven_item_info_gold_txt", pItem.sPartInfo.iSellPrice == 0);
                    m_CUI.SetColor("Inven_item_info_slot_rarity", pAdvControl.GetMasteryColor((byte)pItem.sPartInfo.btGrade));

                    // A part with character index -2 always gets code 1. Otherwise an owned
                    // character gets code 1 when it can rank up, or a visible but disabled use
                    // button when it cannot. A character that is not owned, with an index other
                    // than -1, gets the summon button, enabled only when PossibleSummon allows it.
                    if (pItem.sPartInfo.iCharacterIndex == -2)
                    {
                        btUseType = 1;
                    }
                    else if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pItem.sPartInfo.iCharacterIndex) != null)
                    {
                        if (pItemControl.PossibleRankUp(pItem.sPartInfo.iCharacterIndex))
                        {
                            btUseType = 1;
                        }
                        else
                        {
                            m_CUI.ActiveUI("Btt_inven_item_info_use", true);
                            m_CUI.SetUIButtonEnabled("Btt_inven_item_info_use", false);
                        }
                    }
                    else if (pItem.sPartInfo.iCharacterIndex != -1 && CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pItem.sPartInfo.iCharacterIndex) == null)
                    {
                        m_CUI.ActiveUI("Btt_inven_item_info_sumon", true);
                        m_CUI.EditButtonLinkScript("Btt_inven_item_info_sumon", m_CUI, UIButtonMessage.Trigger.OnClick);
                        m_CUI.EditButtonLinkFunction("Btt_inven_item_info_sumon", "EH_btn_GoSummon", UIButtonMessage.Trigger.OnClick);
                        m_CUI.SetUIData("Btt_inven_item_info_sumon", pItem.sPartInfo.iCharacterIndex, UIButtonMessage.Trigger.OnClick);

                        m_CUI.SetUIButtonEnabled("Btt_inven_item_info_sumon", pItemControl.PossibleSummon(pItem.sPartInfo.iCharacterIndex));
                    }
                }
                break;
        }

        // The use button is forced on and enabled here whenever btUseType is above 0.
        if (btUseType > 0)
        {
            m_CUI.ActiveUI("Btt_inven_item_info_use", true);
            m_CUI.SetUIButtonEnabled("Btt_inven_item_info_use", true);
            m_CUI.EditButtonLinkScript("Btt_inven_item_info_use", m_CUI, UIButtonMessage.Trigger.OnClick);

            // This block runs after the switch, so a nonzero code rebinds the use button's target
            // to m_CUI. For the codes listed here it also replaces the function a branch had
            // bound. Codes not listed keep whatever function their branch bound.
            switch (btUseType)
            {
                case 1:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_star", UIButtonMessage.Trigger.OnClick);
                    break;
                case 2:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_part_weapon", UIButtonMessage.Trigger.OnClick);
                    break;
                case 3:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_part_armor", UIButtonMessage.Trigger.OnClick);
                    break;
                case 4:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_part_glove", UIButtonMessage.Trigger.OnClick);
                    break;
                case 5:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_part_shose", UIButtonMessage.Trigger.OnClick);
                    break;
                case 6:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_jewel", UIButtonMessage.Trigger.OnClick);
                    break;
                case 7:
                case 8:
                case 9:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_book", UIButtonMessage.Trigger.OnClick);
                    break;
                case 11:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_relic", UIButtonMessage.Trigger.OnClick);
                    break;
                case 12:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData("Btt_inven_item_info_use", "use_potion", UIButtonMessage.Trigger.OnClick);
                    break;
                // Codes 13 to 15 open shop handlers and carry no data.
                case 13:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoShopWinner", UIButtonMessage.Trigger.OnClick);
                    break;
                case 14:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);
                    break;
                case 15:
                    m_CUI.EditButtonLinkFunction("Btt_inven_item_info_use", "EH_btn_GoShopChallenge", UIButtonMessage.Trigger.OnClick);
                    break;
            }

            // The bound function name is read back instead of the code being checked. This also
            // covers a material whose group is not listed but whose branch bound EH_btn_GoItemUse.
            // The second data joins, with |, the item index, scroll x, y and z, the tab as a byte,
            // and a character index. Parts send their own character; other items send
            // GetHighPowerCharacter.
            if (m_CUI.GetButtonLinkFunction("Btt_inven_item_info_use", UIButtonMessage.Trigger.OnClick) == "EH_btn_GoItemUse")
            {
                Vector3 v3Pos = m_CUI.GetUIScrollViewLastPos("scrollview_all_Set");

                if (pItem.eItemType == CItem.e_Type.part)
                    m_CUI.SetUIData2("Btt_inven_item_info_use", m_CUI.SbString(pItem.iItemIndex, "|", v3Pos.x, "|", v3Pos.y, "|", v3Pos.z, "|", ((byte)m_eInvenMenu).ToString(), "|", pItem.sPartInfo.iCharacterIndex), UIButtonMessage.Trigger.OnClick);
                else
                    m_CUI.SetUIData2("Btt_inven_item_info_use", m_CUI.SbString(pItem.iItemIndex, "|", v3Pos.x, "|", v3Pos.y, "|", v3Pos.z, "|", ((byte)m_eInvenMenu).ToString(), "|", CSingleton<CClient>.Instance.pUser.pUserInfo.GetHighPowerCharacter()), UIButtonMessage.Trigger.OnClick);
            }
        }

        // Runes have no count label; other items show x followed by the owned count.
        if (eItemType == CItem.e_Type.rune)
        {
            m_CUI.ActiveUI("Inven_item_info_count", false);
        }
        else
        {
            m_CUI.ActiveUI("Inven_item_info_count", true);
            m_CUI.EditUILabelText("Inven_item_info_count", m_CUI.SbString("x", pItem.iItemCount));
        }

        // The sell button opens EH_btn_popup_sell with "sell" as second data, the flag that
        // selects selling over opening.
        m_CUI.EditButtonLinkScript("Btt_inven_item_info_sell", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_inven_item_info_sell", "EH_btn_popup_sell", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_inven_item_info_sell", pItem, UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2("Btt_inven_item_info_sell", "sell", UIButtonMessage.Trigger.OnClick);

        // Highlights the matching slot and refreshes the marks; this is also where
        // m_iSelectItemIndex is recorded.
        update_item_select(pItem.iItemIndex);
    }

    /// <summary>
    /// Opens the exchange popup for material 600001, where ten of it buy one of item 400054 in
    /// EH_btn_item_swap. The popup is created once, and its widgets carry the "_swap" suffix. Both
    /// amount labels start at "0", and the confirm button stays disabled until EH_swap_star_count
    /// sees a positive count.
    /// </summary>
    void popup_star_swap(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_swap";

        if (m_CUI.GetUI("popup_change_star_Panel(Clone)") == null)
        {
            GameObject newEvent = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_change_star_Panel"));
            m_CUI.AddDynamicUI(newEvent.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(newEvent.name, EChildID.none);
        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // The exchange target is fixed. num02 shows its owned count and num01 shows the count of
        // the source stack.
        stEtcInfo stStarInfo = pItemControl.GetEtcInfo(400054);

        int iCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(stStarInfo.iIndex);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_cancel", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_cancel", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_change_star_item_num02", strIndex), m_CUI.InsertComma(iCount.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_change_star_item_num01", strIndex), m_CUI.InsertComma(pItem.iItemCount.ToString()));

        m_CUI.EditUILabelText(m_CUI.SbString("popup_change_box_txt_num", strIndex), "0");
        m_CUI.EditUILabelText(m_CUI.SbString("popup_change_star_txt_num", strIndex), "0");

        // Min, plus and max act on press. Min and plus also reset the hold timer on release, which
        // Update needs to restart its 0.3 s delay.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_min", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_min", strIndex), "EH_btn_item_swap_min", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_min", strIndex), pItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_plus", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_plus", strIndex), "EH_btn_item_swap_plus", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_plus", strIndex), pItem, UIButtonMessage.Trigger.OnPress);


        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_max", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_max", strIndex), "EH_btn_item_swap_max", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_max", strIndex), pItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_min", strIndex), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_min", strIndex), "EH_btn_item_swap_release", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_min", strIndex), pItem, UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_plus", strIndex), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_plus", strIndex), "EH_btn_item_swap_release", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_plus", strIndex), pItem, UIButtonMessage.Trigger.OnRelease);

        // Both item icons in the popup show detail while pressed, each carrying its fixed item
        // index for press and release.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_element01", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_element01", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_element01", strIndex), 600001, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_element01", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_element01", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_element01", strIndex), 600001, UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_element02", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_element02", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_element02", strIndex), 400054, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star_element02", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star_element02", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star_element02", strIndex), 400054, UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_change_star", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_change_star", strIndex), "EH_btn_item_swap", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_change_star", strIndex), pItem, UIButtonMessage.Trigger.OnClick);

        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_change_star", strIndex), false);
    }

    /// <summary>
    /// Runs the exchange. With 35 owned and 3 chosen it uses 30 and adds 3. The reward goes to
    /// m_lstGachaIndex and m_lstGachaCount for GachaEffectInvoke, the counters reset, the file is
    /// saved, and ResetDisplay redraws and drops the selection if the stack is now empty.
    /// </summary>
    void EH_btn_item_swap(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pData = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (pData == null)
            return;

        // Refused when the stack holds fewer than ten per chosen unit, so no item count can go
        // negative here.
        if (pData.iItemCount < m_iSelectSwapItemCount * 10)
            return;

        m_CUI.RemovePopupUI();

        CSingleton<CClient>.Instance.pUser.pUserInfo.UseItem(pData.iItemIndex, m_iSelectSwapItemCount * 10);
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(400054, m_iSelectSwapItemCount);

        // Index and count lists are filled in step, one entry each, for the effect that follows.
        m_CUI.m_lstGachaIndex.Add(400054);
        m_CUI.m_lstGachaCount.Add(m_iSelectSwapItemCount);

        m_CUI.GachaEffectInvoke();

        m_iSelectSwapItemCount = 0;
        m_fSelectSwapPressTime = 0;

        CSingleton<CFileControl>.Instance.SaveFile();

        ResetDisplay();
    }

    /// <summary>
    /// Release handler for min and plus. Zeroing the timer makes the next hold wait 0.3 s again
    /// before Update repeats.
    /// </summary>
    void EH_btn_item_swap_release()
    {
        m_fSelectSwapPressTime = 0;
    }

    /// <summary>
    /// Sets the count to the most the stack allows. iItemCount / 10 is already integer division, so
    /// 35 owned gives 3.
    /// </summary>
    void EH_btn_item_swap_max(object data)
    {

        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        m_iSelectSwapItemCount = Mathf.FloorToInt(pItem.iItemCount / 10);

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");

        EH_swap_star_count(pItem);
    }

    /// <summary>
    /// Steps down by one and stops at 0 without the click sound.
    /// </summary>
    void EH_btn_item_swap_min(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        if (m_iSelectSwapItemCount <= 0)
        {
            m_iSelectSwapItemCount = 0;
            EH_swap_star_count(pItem);
            return;
        }

        m_iSelectSwapItemCount--;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");

        EH_swap_star_count(pItem);
    }

    /// <summary>
    /// Steps up by one unless the stack is already used up. With 35 owned and 3 chosen, 35 is more
    /// than 30, so the count goes to 4, and EH_swap_star_count pulls it back to 3 because 35 ≤ 40.
    /// With 30 owned and 3 chosen, the first check clamps at once.
    /// </summary>
    void EH_btn_item_swap_plus(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        if (pItem.iItemCount <= m_iSelectSwapItemCount * 10)
        {
            m_iSelectSwapItemCount = Mathf.FloorToInt(pItem.iItemCount / 10);
            EH_swap_star_count(pItem);
            return;
        }

        m_iSelectSwapItemCount++;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");

        EH_swap_star_count(pItem);
    }

    /// <summary>
    /// Clamps the count to iItemCount / 10 whenever it would need the whole stack or more. It then
    /// shows +count and -count×10, such as +3 and -30, or "0" and "0". The confirm button is
    /// enabled only for a positive count.
    /// </summary>
    void EH_swap_star_count(CItem pItem)
    {
        string strIndex = "_swap";

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        if (pItem.iItemCount <= m_iSelectSwapItemCount * 10)
            m_iSelectSwapItemCount = Mathf.FloorToInt(pItem.iItemCount / 10);

        if (m_iSelectSwapItemCount > 0)
        {
            m_CUI.EditUILabelText(m_CUI.SbString("popup_change_box_txt_num", strIndex), m_CUI.SbString("+", m_CUI.InsertComma(m_iSelectSwapItemCount.ToString())));
            m_CUI.EditUILabelText(m_CUI.SbString("popup_change_star_txt_num", strIndex), m_CUI.SbString("-", m_CUI.InsertComma((m_iSelectSwapItemCount * 10).ToString())));
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("popup_change_box_txt_num", strIndex), "0");
            m_CUI.EditUILabelText(m_CUI.SbString("popup_change_star_txt_num", strIndex), "0");
        }

        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_change_star", strIndex), m_iSelectSwapItemCount > 0);
    }

    /// <summary>
    /// Highlights the slot of iItemIndex. The list is rebuilt with the same tab filter and
    /// SortByOrder as disp_inventory, because slot names are numbered by list position; a change to
    /// one list must be made to the other. The selected slot drops its new mark and drives the
    /// marks on the detail panel's use and summon buttons, and the marks on other part and etc
    /// slots are recomputed.
    /// </summary>
    void update_item_select(int iItemIndex)
    {
        List<CItem> lstItem = new List<CItem>();

        switch (m_eInvenMenu)
        {
            case e_InvenMenu.alls:
                {
                    lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.max);

                    for (int i = 0; i < lstItem.Count; i++)
                    {
                        if (lstItem[i].eItemType == CItem.e_Type.rune)
                        {
                            lstItem.RemoveAt(i);
                            i--;
                        }
                    }
                }
                break;
            case e_InvenMenu.rune:
                lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.rune);
                break;
            case e_InvenMenu.material:
                lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.material);
                break;
            case e_InvenMenu.etc:
                lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.etc);
                break;
            case e_InvenMenu.parts:
                lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.part);
                break;
            case e_InvenMenu.relic:
                lstItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemList(CItem.e_Type.relic);
                break;
        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        lstItem.Sort(SortByOrder);

        for (int i = 0; i < lstItem.Count; i++)
        {
            m_CUI.ActiveUI(m_CUI.SbString("slot_select", i), lstItem[i].iItemIndex == iItemIndex);

            CItem pItem = lstItem[i];

            if (pItem.iItemIndex == iItemIndex)
            {
                m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", i), false);

                bool bRankUp = false;
                bool bSummon = false;
                bool bGacha = false;

                if (pItem.eItemType == CItem.e_Type.part)
                {
                    bRankUp = pItemControl.PossibleRankUp(pItem.sPartInfo.iCharacterIndex);
                    bSummon = pItemControl.PossibleSummon(pItem.sPartInfo.iCharacterIndex);
                }
                else if (pItem.eItemType == CItem.e_Type.etc)
                {
                    bGacha = (pItem.sEtcInfo.eSubType == stEtcInfo.e_SubType.inven_gacha);
                }

                // The use mark reflects rank up or gacha and the summon mark reflects summon, each
                // only while its parent is active.
                if (m_CUI.GetParentActiveUI("new_mark_inven_item_info_use"))
                    m_CUI.ActiveUI("new_mark_inven_item_info_use", bRankUp || bGacha);

                if (m_CUI.GetParentActiveUI("new_mark_inven_item_info_sumon"))
                    m_CUI.ActiveUI("new_mark_inven_item_info_sumon", bSummon);
            }
            else
            {
                    if (pItem.eItemType == CItem.e_Type.part)
                    {
                        bool bPossibleSummon = (pItemControl.PossibleSummon(pItem.sPartInfo.iCharacterIndex) || pItemControl.PossibleRankUp(pItem.sPartInfo.iCharacterIndex));

                        if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_item", i)))
                            m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", i), bPossibleSummon);
                    }
                    else if (pItem.eItemType == CItem.e_Type.etc)
                    {
                        bool bGacha = (pItem.sEtcInfo.eSubType == stEtcInfo.e_SubType.inven_gacha);

                        if (m_CUI.GetParentActiveUI(m_CUI.SbString("new_mark_item", i)))
                            m_CUI.ActiveUI(m_CUI.SbString("new_mark_item", i), bGacha);
                    }
            }
        }

        m_iSelectItemIndex = iItemIndex;
    }

    /// <summary>
    /// Opens the quantity popup for selling or for opening gacha boxes, chosen by the second data
    /// string. Exactly "sell" binds EH_btn_SellOK. Any other value hides the gold info, swaps in
    /// other title and button texts, and binds EH_btn_InvenGachaOK. The popup is created once with
    /// the "_sell" suffix, and the item is stored on the confirm button for the confirm handler.
    /// </summary>
    void EH_btn_popup_sell(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strInfo = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_sell";

        if (m_CUI.GetUI("popup_sell_item_Panel(Clone)") == null)
        {
            GameObject newEvent = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_sell_item_Panel"));
            m_CUI.AddDynamicUI(newEvent.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(newEvent.name, EChildID.none);
        }

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        CItem.e_Type eItemType = pItemControl.GetItemType(pItem.iInfoIndex);

        // Only the icon of the item's type is shown, the grade only for runes, and the status text
        // for runes and relics.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strIndex), eItemType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strIndex), eItemType == CItem.e_Type.material);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strIndex), eItemType == CItem.e_Type.etc);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strIndex), eItemType == CItem.e_Type.part);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strIndex), eItemType == CItem.e_Type.relic);

        m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strIndex), eItemType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strIndex), eItemType == CItem.e_Type.rune || eItemType == CItem.e_Type.relic);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_sell_item_element", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_sell_item_element", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_sell_item_element", strIndex), pItem.iInfoIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_sell_item_element", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_sell_item_element", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_sell_item_element", strIndex), pItem.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

        switch (eItemType)
        {
            case CItem.e_Type.rune:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strIndex), pItem.sRuneInfo.strIcon);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strIndex), m_CUI.SbString("rarity_", (byte)pItem.sRuneInfo.eGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), pItem.sRuneInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), pItem.sRuneInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), pItem.sRuneInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_num", strIndex), m_CUI.InsertComma(pItem.sRuneInfo.iSellPrice.ToString()));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvControl.GetMasteryColor((byte)pItem.sRuneInfo.eGrade));

                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.strRuneOption(pItem, pItem.sRuneInfo));
                }
                break;
            case CItem.e_Type.material:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strIndex), pItem.sMaterialInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), pItem.sMaterialInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), pItem.sMaterialInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), pItem.sMaterialInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_num", strIndex), m_CUI.InsertComma(pItem.sMaterialInfo.iSellPrice.ToString()));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvControl.GetMasteryColor((byte)pItem.sMaterialInfo.btGrade));
                }
                break;
            case CItem.e_Type.etc:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strIndex), pItem.sEtcInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), pItem.sEtcInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), pItem.sEtcInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), pItem.sEtcInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_num", strIndex), m_CUI.InsertComma(pItem.sEtcInfo.iSellPrice.ToString()));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvControl.GetMasteryColor((byte)pItem.sEtcInfo.btGrade));
                }
                break;
            case CItem.e_Type.relic:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strIndex), pItem.sRelicInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), pItem.sRelicInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), pItem.sRelicInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), pItem.sRelicInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_num", strIndex), m_CUI.InsertComma(pItem.sRelicInfo.iSellPrice.ToString()));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvControl.GetMasteryColor((byte)pItem.sRelicInfo.btGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.strRelricOption(pItem.sRelicInfo));
                }
                break;
            case CItem.e_Type.part:
                {
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strIndex), pItem.sPartInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), pItem.sPartInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), pItem.sPartInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), pItem.sPartInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_num", strIndex), m_CUI.InsertComma(pItem.sPartInfo.iSellPrice.ToString()));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvControl.GetMasteryColor((byte)pItem.sPartInfo.btGrade));
                }
                break;
        }

        // Min, plus and max act on press with the item as data, and all three reset the hold timer
        // on release.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_min", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_min", strIndex), "EH_btn_item_detail_min", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_min", strIndex), pItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_plus", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_plus", strIndex), "EH_btn_item_detail_plus", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_plus", strIndex), pItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_max", strIndex), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_max", strIndex), "EH_btn_item_detail_max", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_max", strIndex), pItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_min", strIndex), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_min", strIndex), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_min", strIndex), pItem, UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_plus", strIndex), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_plus", strIndex), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_plus", strIndex), pItem, UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_max", strIndex), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_max", strIndex), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_max", strIndex), pItem, UIButtonMessage.Trigger.OnRelease);

        m_CUI.ActiveUI(m_CUI.SbString("popup_txt_USD", strIndex), false);

        // Each opening starts at quantity 1, shown as 1 / owned count.
        m_iSelectSellItemCount = 1;

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_num", strIndex), m_CUI.SbString(m_iSelectSellItemCount, " / ", pItem.iItemCount));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_sell_item", strIndex), this, UIButtonMessage.Trigger.OnClick);

        if (strInfo == "sell")
        {
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_sell_item", strIndex), "EH_btn_SellOK", UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            m_CUI.ActiveUI(m_CUI.SbString("set_goldinfo", strIndex), false);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_name", strIndex), 10000547);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_shop_sell_item", strIndex), 10000576);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_sell_item", strIndex), "EH_btn_InvenGachaOK", UIButtonMessage.Trigger.OnClick);
        }

        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_sell_item", strIndex), pItem, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// Lowers the quantity by one, never below 1. At 1 it returns without sound or redraw.
    /// </summary>
    void EH_btn_item_detail_min(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        if (m_iSelectSellItemCount <= 1)
        {
            return;
        }

        m_iSelectSellItemCount--;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");

        set_item_detail_sell_count(pItem);
    }

    /// <summary>
    /// Raises the quantity by one, never above the owned count.
    /// </summary>
    void EH_btn_item_detail_plus(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        if (pItem.iItemCount <= m_iSelectSellItemCount)
        {
            return;
        }

        m_iSelectSellItemCount++;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");

        set_item_detail_sell_count(pItem);
    }

    /// <summary>
    /// Jumps to the whole stack, and does nothing when the quantity is already there.
    /// </summary>
    void EH_btn_item_detail_max(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        if (pItem.iItemCount == m_iSelectSellItemCount)
        {
            return;
        }

        m_iSelectSellItemCount = pItem.iItemCount;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button");

        set_item_detail_sell_count(pItem);
    }

    /// <summary>
    /// Used by Update while a button is held, after Update has already changed the count. It clamps
    /// the count into 1 to the owned count, plays the click sound only when no clamping was needed,
    /// and redraws. A count pushed to -9 becomes 1, and 14 with 12 owned becomes 12.
    /// </summary>
    void EH_btn_item_detail_view(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        CItem pItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pItem == null)
            return;

        if (m_iSelectSellItemCount < 1)
        {
            m_iSelectSellItemCount = 1;
        }
        else if (pItem.iItemCount < m_iSelectSellItemCount)
        {
            m_iSelectSellItemCount = pItem.iItemCount;
        }
        else
        {
            CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            pSoundControl.Play("fx_ui_button");
        }

        set_item_detail_sell_count(pItem);
    }

    void EH_btn_item_detail_release()
    {
        m_fSelectSellPressTime = 0;
    }

    /// <summary>
    /// Shows the chosen quantity against the owned count, and the total price: the unit price of
    /// the item's type times the quantity. A price of 150 and a quantity of 4 show 600, and types
    /// outside the switch show 0.
    /// </summary>
    void set_item_detail_sell_count(CItem pItem)
    {
        string strIndex = "_sell";

        int iGold = 0;

        switch (pItem.eItemType)
        {
            case CItem.e_Type.rune:
                iGold = pItem.sRuneInfo.iSellPrice;
                break;
            case CItem.e_Type.material:
                iGold = pItem.sMaterialInfo.iSellPrice;
                break;
            case CItem.e_Type.etc:
                iGold = pItem.sEtcInfo.iSellPrice;
                break;
            case CItem.e_Type.relic:
                iGold = pItem.sRelicInfo.iSellPrice;
                break;
            case CItem.e_Type.part:
                iGold = pItem.sPartInfo.iSellPrice;
                break;
        }

        iGold = m_iSelectSellItemCount * iGold;

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_num", strIndex), m_CUI.SbString(m_iSelectSellItemCount, " / ", pItem.iItemCount));
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_num", strIndex), m_CUI.InsertComma(iGold.ToString()));
    }

    /// <summary>
    /// Sells m_iSelectSellItemCount of the item. The gold is computed from the unit price before
    /// the items are removed. Then the sale is tracked, the items are removed, the gold is added,
    /// the header label is updated and the popup closes. If none remain, the selection is dropped
    /// so the forced redraw picks the first listed item, and the file is saved last.
    /// </summary>
    void EH_btn_SellOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pCheckItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (pCheckItem == null)
            return;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        int iGold = 0;

        switch (pCheckItem.eItemType)
        {
            case CItem.e_Type.rune:
                iGold = pCheckItem.sRuneInfo.iSellPrice * m_iSelectSellItemCount;
                break;
            case CItem.e_Type.material:
                iGold = pCheckItem.sMaterialInfo.iSellPrice * m_iSelectSellItemCount;
                break;
            case CItem.e_Type.etc:
                iGold = pCheckItem.sEtcInfo.iSellPrice * m_iSelectSellItemCount;
                break;
            case CItem.e_Type.relic:
                iGold = pCheckItem.sRelicInfo.iSellPrice * m_iSelectSellItemCount;
                break;
            case CItem.e_Type.part:
                iGold = pCheckItem.sPartInfo.iSellPrice * m_iSelectSellItemCount;
                break;
        }

        // 비콘 전송
        {
            CSingleton<CClient>.Instance.TrackEvent("Item", "Sell", pCheckItem.iInfoIndex.ToString());
        }

        m_CUI.EH_btn_popup_empty();

        CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(pCheckItem.iItemIndex, m_iSelectSellItemCount);

        CSingleton<CClient>.Instance.pUser.pUserInfo.iGold += iGold;

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        m_CUI.EditUILabelText("txt_Gold", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iGold.ToString()));

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        m_CUI.RemovePopupUI("popup_sell_item_Panel(Clone)", true);

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(pCheckItem.iItemIndex) == 0)
            m_pSelectItem = null;

        disp_inventory(m_eInvenMenu, true);

        CSingleton<CFileControl>.Instance.SaveFile();
    }

    /// <summary>
    /// Opens m_iSelectSellItemCount gacha boxes. It removes them, starts the effect, draws one
    /// reward per box, applies the daily character counter and converts characters already owned.
    /// It then grants the rewards, schedules the summary popup, redraws, saves and tracks the use.
    /// </summary>
    void EH_btn_InvenGachaOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem pCheckItem = (CItem)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (pCheckItem == null)
            return;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_CUI.EH_btn_popup_empty();

        CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveItem(pCheckItem.iItemIndex, m_iSelectSellItemCount);

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        m_CUI.RemovePopupUI("popup_sell_item_Panel(Clone)", true);

        m_CUI.m_lstGachaIndex.Add(pCheckItem.iItemIndex);
        m_CUI.m_lstGachaCount.Add(1);

        m_CUI.GachaEffectInvoke();

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        List<stGachaItem> lstRandom = new List<stGachaItem>();

        // Each draw asks pShopSaveInfo for a random number keyed by the box's info index and maps
        // it through GetEtcPercentItem. A result with item index 0 stops the drawing, so fewer
        // rewards than boxes can come out.
        for (int i = 0; i < m_iSelectSellItemCount; i++)
        {
            int iSelect = pShopSaveInfo.GetRandom(pCheckItem.iInfoIndex);
            stGachaItem stGachaData = pItemControl.GetEtcPercentItem(pCheckItem.iItemIndex, iSelect);

            if (stGachaData.iItemIndex == 0)
                break;

            lstRandom.Add(stGachaData);
        }

        CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        DateTime cur_time = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        // lCurTime holds the server time as the digits yyyyMMddHHmmss. Multiplying by 0.000001 and
        // truncating drops the last six digits and leaves yyyyMMdd, so the check below compares
        // days.
        long lCurTime = long.Parse(cur_time.ToString("yyyyMMddHHmmss"));

        List<cGachaRewardItem> lstReward = new List<cGachaRewardItem>();
        List<stNewCharacter> lstUpdateCharacter = new List<stNewCharacter>();

        for (int i = 0; i < lstRandom.Count; i++)
        {
            lstReward.Add(new cGachaRewardItem(lstRandom[i].iItemIndex, lstRandom[i].iItemCount));

            // For boxes of etc type 1, each reward advances the character counter, but only on a
            // day later than the one in lGachaCharacterDateKey. When the counter reaches the
            // CDefine.iGachaCharacterLimit entry for the current reward count, or 1000 past the
            // table's end, the key is set to now. The counter then resets, the reward count rises,
            // and this reward becomes GetGachaItem(11, grade), with the grade from GetRandom(2).
            // Because the key then holds today, at most one replacement happens per day.
            if (pCheckItem.sEtcInfo.btEtcType == 1)
            {
                if ((long)(pShopSaveInfo.lGachaCharacterDateKey * 0.000001) < (long)(lCurTime * 0.000001))
                {
                    pShopSaveInfo.iGachaCharacterCount++;

                    int iMaxCount = 1000;

                    if (pShopSaveInfo.iGachaCharacterRewardCount < CDefine.iGachaCharacterLimit.Length)
                        iMaxCount = CDefine.iGachaCharacterLimit[pShopSaveInfo.iGachaCharacterRewardCount];

                    if (iMaxCount <= pShopSaveInfo.iGachaCharacterCount)
                    {
                        pShopSaveInfo.lGachaCharacterDateKey = lCurTime;
                        pShopSaveInfo.iGachaCharacterCount = 0;
                        pShopSaveInfo.iGachaCharacterRewardCount++;

                        int iRandomGrade = pShopSaveInfo.GetRandom(2);

                        stGachaItem stGachaData = pShopControl.GetGachaItem(11, iRandomGrade);

                        lstReward[i].ModifyItem(stGachaData.iItemIndex, stGachaData.iItemCount);
                    }
                }
            }

            CItem.e_Type eCheckType = pItemControl.GetItemType(lstReward[i].iItemIndex);

            // A character reward already owned is turned into its character part item, in the
            // amount the character's minimum rank requires. Either way the character is queued for
            // GetNewCharacter, with bSummon telling it which case applied.
            if (eCheckType == CItem.e_Type.character)
            {
                stItemChaInfo stChaItemInfo = pItemControl.GetItemChaInfo(lstReward[i].iItemIndex);

                bool bSummon = (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(stChaItemInfo.iCharacterIndex) != null);

                if (bSummon)
                {
                    stCharacterInfo stInfo = pCharControl.GetCharacterInfo(stChaItemInfo.iCharacterIndex);
                    stRank pRankInfo = pAdvControl.GetRankInfo(stInfo.btMinimunRank);

                    lstReward[i].ModifyItem(stChaItemInfo.iCharacterPart, pRankInfo.iMinimumCount);
                }

                lstUpdateCharacter.Add(new stNewCharacter(stChaItemInfo.iCharacterIndex, bSummon));
            }
        }

        // The new-character sequence starts after 1.1 s, only when at least one character came
        // out.
        if (lstUpdateCharacter.Count != 0)
        {
            CTutorialControl pTutoControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            m_CUI.StartCoroutine(pTutoControl.GetNewCharacter(1.1f, lstUpdateCharacter));
        }

        // dicItem merges rewards by item index for the summary, so draws of 5 and 3 of one item
        // show once as x8. AddItem is still called once per reward.
        Dictionary<int, int> dicItem = new Dictionary<int, int>();

        for (int i = 0; i < lstReward.Count; i++)
        {
            //중복 검사
            if (dicItem.ContainsKey(lstReward[i].iItemIndex))
            {
                dicItem[lstReward[i].iItemIndex] = dicItem[lstReward[i].iItemIndex] + lstReward[i].iItemCount;
            }
            else
            {
                dicItem.Add(lstReward[i].iItemIndex, lstReward[i].iItemCount);
            }

            CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(lstReward[i].iItemIndex, lstReward[i].iItemCount);
        }

        // The summary popup is built by the coroutine after one second; the redraw and save below
        // run at once, before it.
        m_CUI.StartCoroutine(InitScrollinvenGacha(1f, dicItem));

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(pCheckItem.iItemIndex) == 0)
            m_pSelectItem = null;

        disp_inventory(m_eInvenMenu, true);

        CSingleton<CFileControl>.Instance.SaveFile();

        // 비콘 전송
        {
            CSingleton<CClient>.Instance.TrackEvent("Item", "Use", pCheckItem.iInfoIndex.ToString());
        }
    }

    /// <summary>
    /// Builds the reward summary after fDelay seconds. It creates the popup once with the
    /// "_invenGacha" suffix and fills one element per dicItem entry, in key order. Both the close
    /// and the receive buttons simply close the popup.
    /// </summary>
    IEnumerator InitScrollinvenGacha(float fDelay, Dictionary<int, int> dicItem)
    {
        yield return new WaitForSeconds(fDelay);
        string strIndex = "_invenGacha";

        if (m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)", strIndex)) == null)
        {
            GameObject newEvent = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));
            m_CUI.AddDynamicUI(newEvent.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(newEvent.name, EChildID.none);
        }

        // 이면복드랍 캔슬
        m_CUI.RemovePopupUI("demong_area_reward_set(Clone)", true);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        GameObject newElement = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
        GameObject newColume = null;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        int iCount = 0;

        foreach (int iItemIndex in dicItem.Keys)
        {
            // The element is looked up and attached under the running position iCount. The widgets
            // inside are then addressed by iCount.
            if (m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", iCount)) == null)
            {
                newColume = Instantiate(newElement);
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("item_receive_grid", strIndex), iCount.ToString());
            }

            CItem.e_Type eItemType = pItemControl.GetItemType(iItemIndex);

            m_CUI.ActiveUI(m_CUI.SbString("receive_grade", iCount), eItemType == CItem.e_Type.rune);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iCount), iItemIndex, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", iCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", iCount), iItemIndex, UIButtonMessage.Trigger.OnRelease);

            // Shows the image whose number equals the type's byte value. The switch below fills
            // receive_image_0 to _5 for rune, material, etc, part, relic and character, so these
            // numbers must stay in step with CItem.e_Type.
            for (byte i = 0; i < 6; ++i)
            {
                m_CUI.ActiveUI(m_CUI.SbString("receive_image_", i, iCount), i == (byte)eItemType);
            }

            switch (eItemType)
            {
                case CItem.e_Type.rune:
                    {
                        stRuneInfo infoRune = pItemControl.GetRuneInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", iCount), infoRune.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), infoRune.iCodeName);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_grade", iCount), m_CUI.SbString("rarity_", (byte)infoRune.eGrade));

                        m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)infoRune.eGrade));
                    }
                    break;
                case CItem.e_Type.material:
                    {
                        stMaterialInfo infoMaterial = pItemControl.GetMaterialInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", iCount), infoMaterial.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), infoMaterial.iCodeName);

                        m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)infoMaterial.btGrade));
                    }
                    break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo infoEtc = pItemControl.GetEtcInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", iCount), infoEtc.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), infoEtc.iCodeName);

                        m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)infoEtc.btGrade));
                    }
                    break;
                case CItem.e_Type.part:
                    {
                        stPartInfo infoPart = pItemControl.GetPartInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", iCount), infoPart.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), infoPart.iCodeName);

                        m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)infoPart.btGrade));
                    }
                    break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo infoRelic = pItemControl.GetRelicInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", iCount), infoRelic.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), infoRelic.iCodeName);

                        m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)infoRelic.btGrade));
                    }
                    break;
                case CItem.e_Type.character:
                    {
                        stItemChaInfo infoPart = pItemControl.GetItemChaInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", iCount), infoPart.strIcon);
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", iCount), infoPart.iCodeName);

                        m_CUI.SetColor(m_CUI.SbString("receive_rarity", iCount), pAdvanceControl.GetMasteryColor((byte)infoPart.btGrade));
                    }
                    break;
            }

            // The count shown is the merged total from dicItem.
            m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", iCount), m_CUI.SbString("x", m_CUI.InsertComma(dicItem[iItemIndex].ToString())));

            iCount++;
        }

        // Bounds are restored and the grid repositioned only after every element is filled.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strIndex), 0f));

        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strIndex));

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
    }

    /// <summary>
    /// Public refresh after items change. It re-reads the last highlighted item through
    /// m_iSelectItemIndex and drops the selection when that item is gone or empty. It then forces a
    /// redraw of the current tab, which keeps the scroll position.
    /// </summary>
    public void ResetDisplay()
    {
        CItem pImInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);

        if (pImInfo == null || pImInfo.iItemCount == 0)
        {
            m_pSelectItem = null;
        }

        disp_inventory(m_eInvenMenu, true);
    }
}
