/*
 * Draws one rune slot of a scrollable rune list from a CItem payload. Widget names share a suffix
 * of the cell index plus "_coreList". The optional widgets are hidden first. An item with a
 * positive iInfoIndex then gets its icon, grade, rarity color, level badge, click, press and
 * release bindings, and selection mark. Otherwise the slot images are hidden and the binding data
 * is set to null.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class CReuseCellUIRuneItem : UIReuseScrollViewCell
{
    private List< int > m_lstItem = new List<int>();

    //////////////////////////////////////////////////////////////////////////
    // SetData
    //////////////////////////////////////////////////////////////////////////
    public override void UpdateData( IReuseCellData CellData )
    {
        CReuseCellData usingData = CellData as CReuseCellData;
        if(usingData == null) return;

        m_CellData = usingData;

        // The payload must be a CItem, or this cast throws.
        CItem item = (CItem)usingData.data;

        CItemControl pItemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI pUI = pItemCtrl.pUI;

        string sIdx = pUI.SbString(GetIndex(), "_coreList");

        // These widgets are hidden before drawing so a recycled cell never shows the previous
        // rune's level, add sign, lock or selection.
        pUI.ActiveUI(pUI.SbString("rune_grade_num", sIdx), false, false);
        pUI.ActiveUI(pUI.SbString("rune_add", sIdx), false, false);
        pUI.ActiveUI(pUI.SbString("slot_sprite_lock", sIdx), false, false);
        pUI.ActiveUI(pUI.SbString("slot_select", sIdx), false, false);

        // A positive info index means the slot holds a rune; 0 or below draws it empty.
        if (item.iInfoIndex > 0)
        {
            CAdvanceControl pAVCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
            pUI.ActiveUI(pUI.SbString("slot_rarity", sIdx), true, false);
            pUI.ActiveUI(pUI.SbString("slot_sprite", sIdx), true, false);
            pUI.ActiveUI(pUI.SbString("grade_image", sIdx), true, false);

            pUI.EditUISprite(pUI.SbString("slot_sprite", sIdx), item.sRuneInfo.strIcon);
            pUI.EditUISprite(pUI.SbString("grade_image", sIdx), pUI.SbString("rarity_", (byte)item.sRuneInfo.eGrade));
            pUI.SetColor(pUI.SbString("slot_rarity", sIdx), pAVCtrl.GetMasteryColor((byte)item.sRuneInfo.eGrade));

            // The level badge appears only above level 0, so level 3 reads "+3".
            if (item.btRuneLevel > 0)
            {
                pUI.ActiveUI(pUI.SbString("rune_grade_num", sIdx), true, false);
                pUI.EditUILabelText(pUI.SbString("rune_grade_num", sIdx), pUI.SbString("+", item.btRuneLevel));
            }

            // A click sends the whole CItem to the character screen's EH_btn_inven_rune_slot.
            pUI.EditButtonLinkScript(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx),
                                     CSingletonMono<CCharacterUI>.Instance, UIButtonMessage.Trigger.OnClick);

            pUI.EditButtonLinkFunction(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx),
                                       "EH_btn_inven_rune_slot", UIButtonMessage.Trigger.OnClick);

            pUI.SetUIData(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), item, UIButtonMessage.Trigger.OnClick);

            pUI.EditButtonLinkScript(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx),
                                                   pUI, UIButtonMessage.Trigger.OnPress);
            pUI.EditButtonLinkFunction(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx),
                                                     "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            // Press carries the info index and, through SetUIData2, the item index. Release below
            // carries only the info index.
            pUI.SetUIData(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), item.iInfoIndex, UIButtonMessage.Trigger.OnPress);
			pUI.SetUIData2(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), item.iItemIndex, UIButtonMessage.Trigger.OnPress);

            pUI.EditButtonLinkScript(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx),
                                           pUI, UIButtonMessage.Trigger.OnRelease);
            pUI.EditButtonLinkFunction(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx),
                                             "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            pUI.SetUIData(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), item.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

            // The slot shows as selected when its item index appears in the character screen's
            // m_lstSelectUseCoreIndex, found by a linear search.
            pUI.ActiveUI(pUI.SbString("slot_select", sIdx),
                         CSingletonMono<CCharacterUI>.Instance.m_lstSelectUseCoreIndex.Exists(value =>
                         {
                             return item.iItemIndex == value;
                         }) == true);
        }
        else
        {
            pUI.ActiveUI(pUI.SbString("slot_rarity", sIdx), false, false);
            pUI.ActiveUI(pUI.SbString("slot_sprite", sIdx), false, false);
            pUI.ActiveUI(pUI.SbString("grade_image", sIdx), false, false);
            // On an empty slot only the data of each binding is set to null. The script and
            // function links stay as an earlier row set them.
            pUI.SetUIData(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), null, UIButtonMessage.Trigger.OnClick);

            pUI.SetUIData(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), null, UIButtonMessage.Trigger.OnPress);
			pUI.SetUIData2(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), null, UIButtonMessage.Trigger.OnPress);

            pUI.SetUIData(pUI.SbString("demong3_rune_item_reuse(Clone)", sIdx), null, UIButtonMessage.Trigger.OnRelease);
        }
    }	    //	function : SetData().
}
