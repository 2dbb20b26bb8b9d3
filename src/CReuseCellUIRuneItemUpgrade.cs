/*
 * Draws one rune item into a recycled list cell on the core upgrade screen. Each widget name is
 * built from a base name plus a per-cell suffix. Optional widgets are hidden first. A real item
 * then gets its icon, grade image, rarity colour, level label and click, press and release
 * handlers. An empty slot has its icons hidden and its handler data cleared.
 */
using UnityEngine;
using System.Collections.Generic;

// Class
public class CReuseCellUIRuneItemUpgrade : UIReuseScrollViewCell
{
    private List<int> m_lstItem = new List<int>();

    public CReuseCellUIRuneItemUpgrade() { }

    // Functions
    //------------------------------------------------------------------------------------------------
    public override void UpdateData(IReuseCellData CellData)
    {
        // 데이타 결정.
        CReuseCellData Data = CellData as CReuseCellData;

        // If the data is not a CReuseCellData, the cell is left as it was and m_CellData keeps its
        // previous value.
        if (Data == null)
        {
            return;
        }
        m_CellData = Data;

        // The explicit cast throws InvalidCastException if the payload is not a CItem.
        CItem item = (CItem)Data.data;

        CItemControl control = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI PC = control.pUI;

        // This suffix is built from the cell index and "_list". It is the second part of every
        // widget name below, so each cell targets only its own widgets.
        string strListIndex = PC.SbString(GetIndex(), "_list");

        // Cells are reused, so these widgets are switched off up front. Otherwise a rune without a
        // level could keep the previous occupant's "+N" label or selection mark.
        PC.ActiveUI(PC.SbString("rune_grade_num", strListIndex), false);
        PC.ActiveUI(PC.SbString("rune_add", strListIndex), false);
        PC.ActiveUI(PC.SbString("slot_sprite_lock", strListIndex), false);

        PC.ActiveUI(PC.SbString("slot_select", strListIndex), false);

        // An info index of zero or below is treated as an empty slot.
        if (item.iInfoIndex > 0)
        {
            CAdvanceControl advance_control = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

            PC.ActiveUI(PC.SbString("slot_rarity", strListIndex), true);
            PC.ActiveUI(PC.SbString("slot_sprite", strListIndex), true);
            PC.ActiveUI(PC.SbString("grade_image", strListIndex), true);

            PC.EditUISprite(PC.SbString("slot_sprite", strListIndex), item.sRuneInfo.strIcon);
            // The grade enum is cast to byte for both the sprite name and the mastery colour, so
            // both depend on the same numeric grade.
            PC.EditUISprite(PC.SbString("grade_image", strListIndex), PC.SbString("rarity_", (byte)item.sRuneInfo.eGrade));
            PC.SetColor(PC.SbString("slot_rarity", strListIndex), advance_control.GetMasteryColor((byte)item.sRuneInfo.eGrade));

            // A level of 0 keeps the label hidden; a level of 3 shows "+3".
            if (item.btRuneLevel > 0)
            {
                PC.ActiveUI(PC.SbString("rune_grade_num", strListIndex), true);
                PC.EditUILabelText(PC.SbString("rune_grade_num", strListIndex), PC.SbString("+", item.btRuneLevel));
            }

            // A click is routed to the core upgrade UI singleton, with the item itself attached as
            // the click data.
            PC.EditButtonLinkScript(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), CSingletonMono<CChildCoreUpgradeUI>.Instance, UIButtonMessage.Trigger.OnClick);
            PC.EditButtonLinkFunction(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), "EH_btn_inven_rune_slot", UIButtonMessage.Trigger.OnClick);
            PC.SetUIData(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), item, UIButtonMessage.Trigger.OnClick);

            // 아이템 정보 보기
            PC.EditButtonLinkScript(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), PC, UIButtonMessage.Trigger.OnPress);
            // Press and release go to the shared UI object. Press carries both the info index and
            // the item index, while release carries only the info index.
            PC.EditButtonLinkFunction(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            PC.SetUIData(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), item.iInfoIndex, UIButtonMessage.Trigger.OnPress);
            PC.SetUIData2(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), item.iItemIndex, UIButtonMessage.Trigger.OnPress);

            PC.EditButtonLinkScript(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), PC, UIButtonMessage.Trigger.OnRelease);
            PC.EditButtonLinkFunction(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            PC.SetUIData(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), item.iInfoIndex, UIButtonMessage.Trigger.OnRelease);

            // The selection mark follows the upgrade UI's current choice, looked up by item index.
            PC.ActiveUI(PC.SbString("slot_select", strListIndex), CSingletonMono<CChildCoreUpgradeUI>.Instance.bSelectedCore(item.iItemIndex));
        }
        else
        {
            PC.ActiveUI(PC.SbString("slot_rarity", strListIndex), false);
            PC.ActiveUI(PC.SbString("slot_sprite", strListIndex), false);
            PC.ActiveUI(PC.SbString("grade_image", strListIndex), false);

            // An empty slot nulls the data on all three triggers, but the script and function
            // links set while it held an item stay in place.
            PC.SetUIData(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), null, UIButtonMessage.Trigger.OnClick);

            // 아이템 정보 보기
            PC.SetUIData(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), null, UIButtonMessage.Trigger.OnPress);
            PC.SetUIData2(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), null, UIButtonMessage.Trigger.OnPress);
            PC.SetUIData(PC.SbString("demong3_rune_item_reuse_upgrade(Clone)", strListIndex), null, UIButtonMessage.Trigger.OnRelease);
        }
    }
};
