/*
 * Builds the equipment upgrade view for the selected character part, and handles buying missing
 * upgrade material with cash. PopupEquipDetail reads each part's upgrade record and fills the five
 * part tabs. For the selected part it computes base stats as level times a per-level value, adds
 * bonuses from equipped runes, then shows either the upgrade cost area or the max-level state.
 * When the material is short, the expansion button routes to EH_btn_cash_upgrade, which opens or
 * reuses a popup priced at missing count times per-unit cash. That popup's OK button runs
 * EH_btn_buy_upgrade, which rechecks the limits, grants the material, charges cash and calls
 * equip_upgrade. All three methods read iCharacter and m_eSelectPart, so both must be set before
 * any of them is called.
 */
using UnityEngine;
using NetworkLibrary.NetworkLibrary.Http;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksums;
using System.Security.Cryptography;
using System.Security;
using LitJson;
using System;


public partial class CCharacterUI : CUI
{
    /// <summary>
    /// Rebuilds the whole upgrade view on each call. It is also bound as the click target of the
    /// basic-detail button, so calling it again refreshes the view for whatever part m_eSelectPart
    /// now holds.
    /// </summary>
    private void PopupEquipDetail()
    {
        // The mode is set before the null check, so even an early return leaves m_eEquipDetail in
        // upgrade mode.
        m_eEquipDetail = e_EquipDetail.upgrade;

        CCharacter.cItemUpgrade sUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);
        if (sUpgrade == null)
            return;

        // Every widget name below gets strAdd appended. Here it is empty, so the base names are
        // addressed; EH_btn_cash_upgrade uses "_need" instead so its instantiated popup's widgets
        // get distinct names.
        string strAdd = string.Empty;

        CAdvanceControl sAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemCotrol = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // The selected part's equip info supplies the icon, name, part kind and max level used
        // further down.
        stEquipInfo pSelectInfo = pItemCotrol.GetEquipInfo(iCharacter, m_eSelectPart);

        bool bPossibleCoreGacha = false;
        // Walks the parts from weapon until the enum's int value reaches 5. Each tab's widgets are
        // named with the part's byte value, e.g. "image_equip_detail_0" for weapon.
        for (CItem.e_ItemPart part = CItem.e_ItemPart.weapon; (int)part < 5; part++)
        {
            // Only the selected part's tab shows its highlight and selection sprites.
            ActiveUI("sprite_equip_detail_" + strAdd + (byte)part, (part == m_eSelectPart), false);
            ActiveUI("select_equip_detail_" + strAdd + (byte)part, (part == m_eSelectPart), false);

            stEquipInfo pEquipInfo = pItemCotrol.GetEquipInfo(iCharacter, part);
            EditUISprite("image_equip_detail_" + strAdd + (byte)part, pEquipInfo.strIcon);
            EditButtonLinkScript("Tab_equip_detail_" + strAdd + (byte)part, this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Tab_equip_detail_" + strAdd + (byte)part, "EH_btn_popup_detail", UIButtonMessage.Trigger.OnClick);
            // The part itself is stored as click data, so EH_btn_popup_detail receives which tab
            // was pressed.
            SetUIData("Tab_equip_detail_" + strAdd + (byte)part, part, UIButtonMessage.Trigger.OnClick);
            // Each part's own upgrade record drives its level label, core count and grade colour.
            CCharacter.cItemUpgrade sPartItemUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, part);
            EditUILabelText("txt_equip_detail_" + strAdd + (byte)part, "Lv." + sPartItemUpgrade.sLevel);
            // Shows "+N" where N is the number of entries in dicEquipRune. That count includes
            // entries whose value is 0, which the stat loops below skip.
            ActiveUI("txt_equip_core_" + strAdd + (byte)part, sPartItemUpgrade.dicEquipRune.Count != 0, false);
            EditUILabelText("txt_equip_core_" + strAdd + (byte)part, "+" + sPartItemUpgrade.dicEquipRune.Count);
            SetColor("txt_equip_core_" + strAdd + (byte)part, sAdvControl.GetMasteryColor(2), false);
            // The grade comes from GetEquipGrade(level, part) and is then mapped to a colour by
            // GetMasteryColor.
            SetColor("sprite_equip_detail2_" + strAdd + (byte)part, sAdvControl.GetMasteryColor(pItemCotrol.GetEquipGrade(sPartItemUpgrade.sLevel, part)), false);

            // Any part at level 6 or higher enables the core gacha button. For levels 3, 5, 6, 2,
            // 1 the flag becomes true at the third part, and PossibleCoreGacha is then not called.
            if (sPartItemUpgrade.sLevel >= 6)
                bPossibleCoreGacha = true;
        }

        // Only when no part reached level 6 does the item control decide whether gacha is
        // possible.
        if (!bPossibleCoreGacha)
            bPossibleCoreGacha = pItemCotrol.PossibleCoreGacha();

        CSingleton<CGlobalUI>.Instance.SetMainUI(this);

        // Both detail tabs are rewired on each call: basic back to this method, core to
        // PopupCoreDetail.
        EditButtonLinkScript("Btt_equip_detail_basic" + strAdd, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_equip_detail_basic" + strAdd, "PopupEquipDetail", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_equip_detail_core" + strAdd, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_equip_detail_core" + strAdd, "PopupCoreDetail", UIButtonMessage.Trigger.OnClick);
        ActiveUI("group_equip_upgrade" + strAdd, true, false);
        ActiveUI("group_equip_core_setting" + strAdd, true, false);
        ActiveUI("Btt_core_gacha" + strAdd, bPossibleCoreGacha, false);
        // These level, slot-colour, upgrade and grade widgets are hidden on every call.
        ActiveUI("hunter_rank_lv_image" + strAdd, false, false);
        ActiveUI("item_info_slot_color01" + strAdd, false, false);
        ActiveUI("item_info_upgrade01" + strAdd, false, false);
        ActiveUI("item_info_grade" + strAdd, false, false);

        EditUISprite("item_info_image01" + strAdd, pSelectInfo.strIcon);
        EditUILabelText("txt_item_name" + strAdd, pSelectInfo.iCodeEquipName);
        EditUILabelText("item_info_Lv01" + strAdd, "Lv." + sUpgrade.sLevel);
        ActiveUI("txt_item_base_Status" + strAdd, true, false);

        // Which accumulators are filled depends on the part kind. The int ones hold rounded flat
        // values; the two floats hold percentages kept to three decimals.
        int attack = 0;
        int defence = 0;
        int jumpDefence = 0;
        int jumpAttack = 0;
        int guardStartDefence = 0;
        int fireStart = 0;
        int runeAttack = 0;
        int runeDefence = 0;
        int skillAttack = 0;
        float criticalPercent = 0.000f;
        float avoidSkill = 0.000f;

        // The first switch computes values and sets m_strSelectMenu; the second switch below
        // displays them. A part kind outside these four cases leaves m_strSelectMenu and the
        // status labels as they were.
        switch (pSelectInfo.eItemPart)
        {
            case CItem.e_ItemPart.weapon:
                m_strSelectMenu = "use_part_weapon";
                // Base stat = level × fValue1. For example, level 7 with fValue1 12.5 gives 87.5
                // before ToHalfAdjust, and the cast then takes its result to int.
                attack = (int)CDefine.ToHalfAdjust((float)sUpgrade.sLevel * sUpgrade.sEquipInfo.fValue1);
                // Entries whose dicEquipRune value is 0 are skipped before GetRuneSlotItem is
                // called.
                foreach (int equipRune in sUpgrade.dicEquipRune.Keys)
                {
                    if (sUpgrade.dicEquipRune[equipRune] == 0)
                        continue;

                    CItem item = sUpgrade.GetRuneSlotItem(equipRune);
                    // A missing item, or one with iInfoIndex 0, adds nothing.
                    if (item != null && item.iInfoIndex != 0)
                    {
                        // Only the first rune option counts; a rune with no options is skipped.
                        if (item.sRuneInfo.lstRuneOption.Count <= 0)
                            continue;

                        // Option types not listed in this part's switch add nothing to any total.
                        CItem.e_OptionType type = item.sRuneInfo.lstRuneOption[0].eType;
                        switch (type)
                        {
                            case CItem.e_OptionType.attackUp:
                                // Rune bonus = rune level × fUpgradeState + the option's base
                                // value. For example, level 3, fUpgradeState 2 and fValue 5 add
                                // 11, rounded by ToHalfAdjust and cast to int.
                                runeAttack += (int)CDefine.ToHalfAdjust((float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue);
                                break;
                            case CItem.e_OptionType.criticalPercentIncrease:
                                criticalPercent += (float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue;
                                // Keeps three decimals: 1.23456 becomes 1234.56, RoundToInt gives
                                // 1235, and the result is 1.235. Unity's RoundToInt sends an exact
                                // .5 to the even integer.
                                criticalPercent = Mathf.RoundToInt(criticalPercent * 1000) / 1000f;
                                break;
                        }
                    }
                }
                break;
            case CItem.e_ItemPart.armor:
                m_strSelectMenu = "use_part_armor";
                // Armour's single base stat is level × fValue1.
                defence = (int)CDefine.ToHalfAdjust((float)sUpgrade.sLevel * sUpgrade.sEquipInfo.fValue1);
                foreach (int equipRune in sUpgrade.dicEquipRune.Keys)
                {
                    if (sUpgrade.dicEquipRune[equipRune] == 0)
                        continue;

                    CItem item = sUpgrade.GetRuneSlotItem(equipRune);
                    if (item != null && item.iInfoIndex != 0)
                    {
                        if (item.sRuneInfo.lstRuneOption.Count <= 0)
                            continue;

                        CItem.e_OptionType type = item.sRuneInfo.lstRuneOption[0].eType;
                        switch (type)
                        {
                            // On armour, hpUp runes add to the skillAttack counter, which the
                            // display shows as the armour's core total.
                            case CItem.e_OptionType.hpUp:
                                skillAttack += (int)CDefine.ToHalfAdjust((float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue);
                                break;
                            case CItem.e_OptionType.avoidPercent:
                                // Avoid percent is summed and rounded to three decimals, the same
                                // way as critical percent on weapons.
                                avoidSkill += (float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue;
                                avoidSkill = Mathf.RoundToInt(avoidSkill * 1000) / 1000f;
                                break;
                        }
                    }
                }
                break;
            case CItem.e_ItemPart.glove:
                m_strSelectMenu = "use_part_glove";
                // Gloves have two base stats, from fValue1 and fValue2, each scaled by the same
                // level.
                jumpDefence = (int)CDefine.ToHalfAdjust((float)sUpgrade.sLevel * sUpgrade.sEquipInfo.fValue1);
                jumpAttack = (int)CDefine.ToHalfAdjust((float)sUpgrade.sLevel * sUpgrade.sEquipInfo.fValue2);
                foreach (int equipRune in sUpgrade.dicEquipRune.Keys)
                {
                    if (sUpgrade.dicEquipRune[equipRune] == 0)
                        continue;

                    CItem item = sUpgrade.GetRuneSlotItem(equipRune);
                    if (item != null && item.iInfoIndex != 0)
                    {
                        if (item.sRuneInfo.lstRuneOption.Count <= 0)
                            continue;

                        CItem.e_OptionType type = item.sRuneInfo.lstRuneOption[0].eType;
                        switch (type)
                        {
                            // On gloves, defenceUp feeds the main core total and attackUp feeds
                            // the optional third row.
                            case CItem.e_OptionType.defenceUp:
                                runeDefence += (int)CDefine.ToHalfAdjust((float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue);
                                break;
                            case CItem.e_OptionType.attackUp:
                                runeAttack += (int)CDefine.ToHalfAdjust((float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue);
                                break;
                        }
                    }
                }
                break;
            case CItem.e_ItemPart.shoes:
                m_strSelectMenu = "use_part_shose";
                // Shoes also scale two base values by level. On this part, rune defence and hpUp
                // runes feed the two core totals.
                guardStartDefence = (int)CDefine.ToHalfAdjust((float)sUpgrade.sLevel * sUpgrade.sEquipInfo.fValue1);
                fireStart = (int)CDefine.ToHalfAdjust((float)sUpgrade.sLevel * sUpgrade.sEquipInfo.fValue2);
                foreach (int equipRune in sUpgrade.dicEquipRune.Keys)
                {
                    if (sUpgrade.dicEquipRune[equipRune] == 0)
                        continue;

                    CItem item = sUpgrade.GetRuneSlotItem(equipRune);
                    if (item != null && item.iInfoIndex != 0)
                    {
                        if (item.sRuneInfo.lstRuneOption.Count <= 0)
                            continue;

                        CItem.e_OptionType type = item.sRuneInfo.lstRuneOption[0].eType;
                        switch (type)
                        {
                            case CItem.e_OptionType.defenceUp:
                                runeDefence += (int)CDefine.ToHalfAdjust((float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue);
                                break;
                            case CItem.e_OptionType.hpUp:
                                skillAttack += (int)CDefine.ToHalfAdjust((float)item.btRuneLevel * item.sRuneInfo.fUpgradeState + item.sRuneInfo.lstRuneOption[0].fValue);
                                break;
                        }
                    }
                }
                break;
        }

        // Equip Upgrade
        switch (pSelectInfo.eItemPart)
        {
            case CItem.e_ItemPart.weapon:
                // The base row is localized text plus the comma-formatted value. The core total
                // shows the summed flat rune bonus.
                EditUILabelText("txt_item_base_Status" + strAdd, pLangControl.GetText(10000006) + " " + InsertComma(attack.ToString()));
                EditUILabelText("txt_set_core_total_num" + strAdd, "+ " + runeAttack);
                // The percent row appears only when a positive critical bonus was found. Otherwise
                // both its label and its total are hidden.
                if (criticalPercent > 0)
                {
                    ActiveUI("txt_item_sub_Status" + strAdd, true, false);
                    ActiveUI("txt_set_core_total_num02" + strAdd, true, false);
                    EditUILabelText("txt_item_sub_Status" + strAdd, 10000010);
                    EditUILabelText("txt_set_core_total_num02" + strAdd, "+ " + criticalPercent + "%");
                }
                else
                {
                    ActiveUI("txt_item_sub_Status" + strAdd, false, false);
                    ActiveUI("txt_set_core_total_num02" + strAdd, false, false);
                }

                // Weapons never use the third row, so it is always hidden here.
                ActiveUI("txt_item_sub2_Status" + strAdd, false, false);
                ActiveUI("txt_set_core_total_num03" + strAdd, false, false);
                break;
            case CItem.e_ItemPart.armor:
                EditUILabelText("txt_item_base_Status" + strAdd, pLangControl.GetText(10000005) + " " + InsertComma(defence.ToString()));
                EditUILabelText("txt_set_core_total_num" + strAdd, "+ " + skillAttack);
                // The armour sub row appears only for a positive avoid percent.
                if (avoidSkill > 0)
                {
                    ActiveUI("txt_item_sub_Status" + strAdd, true, false);
                    ActiveUI("txt_set_core_total_num02" + strAdd, true, false);
                    EditUILabelText("txt_item_sub_Status" + strAdd, 20000238);
                    EditUILabelText("txt_set_core_total_num02" + strAdd, "+ " + avoidSkill + "%");
                }
                else
                {
                    ActiveUI("txt_item_sub_Status" + strAdd, false, false);
                    ActiveUI("txt_set_core_total_num02" + strAdd, false, false);
                }

                ActiveUI("txt_item_sub2_Status" + strAdd, false, false);
                ActiveUI("txt_set_core_total_num03" + strAdd, false, false);
                break;
            case CItem.e_ItemPart.glove:
                EditUILabelText("txt_item_base_Status" + strAdd, pLangControl.GetText(10000007) + " " + InsertComma(jumpDefence.ToString()));
                EditUILabelText("txt_set_core_total_num" + strAdd, "+ " + runeDefence);
                // Gloves always show the second row with the second base stat and the skillAttack
                // total.
                ActiveUI("txt_item_sub_Status" + strAdd, true, false);
                ActiveUI("txt_set_core_total_num02" + strAdd, true, false);
                EditUILabelText("txt_item_sub_Status" + strAdd, pLangControl.GetText(10000005) + " " + InsertComma(jumpAttack.ToString()));
                EditUILabelText("txt_set_core_total_num02" + strAdd, "+ " + skillAttack);
                // The third row appears only when attackUp runes on the glove gave a positive
                // total.
                if (runeAttack > 0)
                {
                    ActiveUI("txt_item_sub2_Status" + strAdd, true, false);
                    ActiveUI("txt_set_core_total_num03" + strAdd, true, false);
                    EditUILabelText("txt_item_sub2_Status" + strAdd, 10000006);
                    EditUILabelText("txt_set_core_total_num03" + strAdd, "+ " + runeAttack);
                }
                else
                {
                    ActiveUI("txt_item_sub2_Status" + strAdd, false, false);
                    ActiveUI("txt_set_core_total_num03" + strAdd, false, false);
                }
                break;
            case CItem.e_ItemPart.shoes:
                // Shoes always show two rows and never the third.
                EditUILabelText("txt_item_base_Status" + strAdd, pLangControl.GetText(10000007) + " " + InsertComma(guardStartDefence.ToString()));
                EditUILabelText("txt_set_core_total_num" + strAdd, "+ " + runeDefence);
                ActiveUI("txt_item_sub_Status" + strAdd, true, false);
                ActiveUI("txt_set_core_total_num02" + strAdd, true, false);
                EditUILabelText("txt_item_sub_Status" + strAdd, pLangControl.GetText(10000005) + " " + InsertComma(fireStart.ToString()));
                EditUILabelText("txt_set_core_total_num02" + strAdd, "+ " + skillAttack);
                ActiveUI("txt_item_sub2_Status" + strAdd, false, false);
                ActiveUI("txt_set_core_total_num03" + strAdd, false, false);
                break;
        }


        // These are the default button states. The material branch below can hide the plain and
        // auto buttons in favour of the expansion button.
        ActiveUI("Btt_upgrade_item" + strAdd, true, false);
        ActiveUI("Btt_auto_upgrade_item" + strAdd, true, false);
        ActiveUI("Btt_expansion_item" + strAdd, false, false);
        EditButtonLinkScript("Btt_upgrade_item" + strAdd, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_upgrade_item" + strAdd, "EH_btn_equip_upgrade", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_auto_upgrade_item" + strAdd, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_auto_upgrade_item" + strAdd, "EH_btn_equip_upgrade_auto", UIButtonMessage.Trigger.OnClick);

        // The max-level marker is hidden first and shown again only in the else branch.
        ActiveUI("equip_max_set" + strAdd, false, false);
        // The cost area appears only while the part is below its max level.
        if (pSelectInfo.sMaxLevel > sUpgrade.sLevel)
        {
            ActiveUI("resource_slot01" + strAdd, true, false);
            ActiveUI("use_gold_slot" + strAdd, true, false);
            // The gold cost depends on part and current level. The label turns red when the user
            // holds less gold than that.
            int iUseGold = pItemCotrol.GetEquipGold(pSelectInfo.eItemPart, sUpgrade.sLevel);
            EditUILabelText("txt_equip_use_gold_num" + strAdd, InsertComma(iUseGold.ToString()));
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iUseGold)
                SetColor("txt_equip_use_gold_num" + strAdd, Color.red, false);
            else
                SetColor("txt_equip_use_gold_num" + strAdd, Color.white, false);

            // A material with iItemIndex 0 means no material is needed: the resource slot is
            // hidden and the material counts as enough.
            CItem pMaterialInfo = pItemCotrol.GetEquipMaterial(sUpgrade.sLevel, pSelectInfo.eItemPart);

            bool bEnough = false;
            if (pMaterialInfo.iItemIndex == 0)
            {
                ActiveUI("resource_slot01" + strAdd, false, false);
                bEnough = true;
            }
            else
            {
                ActiveUI("resource_slot01" + strAdd, true, false);
                stMaterialInfo pInfo = pItemCotrol.GetMaterialInfo(pMaterialInfo.iItemIndex);
                int iHaveCnt = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(pMaterialInfo.iItemIndex);

                EditUISprite("resource_image01" + strAdd, pInfo.strIcon);
                // Shows owned/required, e.g. "3/5".
                EditUILabelText("resource_Lv01" + strAdd, iHaveCnt + "/" + pMaterialInfo.iItemCount);
                SetColor("resource_rarity01" + strAdd, sAdvControl.GetMasteryColor(pInfo.btGrade), false);

                // When a material is required, only the expansion button is shown; bEnough below
                // decides what it does.
                ActiveUI("Btt_upgrade_item" + strAdd, false, false);
                ActiveUI("Btt_auto_upgrade_item" + strAdd, false, false);
                ActiveUI("Btt_expansion_item" + strAdd, true, false);

                // With enough material the count keeps its original colour, the icon is fully
                // opaque and the add marker is hidden.
                if (iHaveCnt >= pMaterialInfo.iItemCount)
                {
                    RevertOriginalColor("resource_Lv01" + strAdd, false);
                    SetAlpha("resource_image01" + strAdd, 1, false);
                    ActiveUI("resource_add" + strAdd, false, false);
                    bEnough = true;
                }
                else
                {
                    // A shortfall turns the count red, dims the icon to 30% alpha and shows the
                    // add marker.
                    SetColor("resource_Lv01" + strAdd, Color.red, false);
                    SetAlpha("resource_image01" + strAdd, 0.3f, false);
                    ActiveUI("resource_add" + strAdd, true, false);
                }

                // Tapping the slot calls EH_btn_GoItemStage with the material's index as data.
                EditButtonLinkScript("resource_slot01" + strAdd, this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("resource_slot01" + strAdd, "EH_btn_GoItemStage", UIButtonMessage.Trigger.OnClick);
                SetUIData("resource_slot01" + strAdd, pInfo.iIndex, UIButtonMessage.Trigger.OnClick);
            }

            // bEnough selects the expansion button's handler: the plain upgrade when materials
            // suffice, the cash-purchase popup when they do not. With no material required, the
            // expansion button stays hidden from the default state.
            if (bEnough)
            {
                SetUIButtonEnabled("Btt_upgrade_item" + strAdd, true, false);
                SetUIButtonEnabled("Btt_auto_upgrade_item" + strAdd, true, false);
                EditButtonLinkScript("Btt_expansion_item" + strAdd, this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("Btt_expansion_item" + strAdd, "EH_btn_equip_upgrade", UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                SetUIButtonEnabled("Btt_upgrade_item" + strAdd, true, false);
                SetUIButtonEnabled("Btt_auto_upgrade_item" + strAdd, true, false);
                EditButtonLinkScript("Btt_expansion_item" + strAdd, this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("Btt_expansion_item" + strAdd, "EH_btn_cash_upgrade", UIButtonMessage.Trigger.OnClick);
            }

            CCharacter pSelectCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
            // A part cannot be upgraded past the character's level. This only greys the buttons;
            // the handlers recheck the limit and show a system message.
            if (pSelectCharacter.sLevel <= sUpgrade.sLevel)
            {
                SetColor("Background_auto_upgrade_item" + strAdd, Color.gray, false);
                SetColor("Background_upgrade_item" + strAdd, Color.gray, false);
                SetColor("Background_expansion_item" + strAdd, Color.gray, false);
            }
            else
            {
                // Unity colours take 0–1 components, so the byte values are divided by 255.
                SetColor("Background_auto_upgrade_item" + strAdd, new Color(27f / 255f, 161f / 255f, 216f / 255f), false);
                SetColor("Background_upgrade_item" + strAdd, new Color(27f / 255f, 161f / 255f, 216f / 255f), false);
                SetColor("Background_expansion_item" + strAdd, new Color(1, 171f / 255f, 45f / 255f), false);
            }
        }
        else
        {
            ActiveUI("equip_max_set" + strAdd, true, false);
            ActiveUI("resource_slot01" + strAdd, false, false);
            ActiveUI("use_gold_slot" + strAdd, false, false);
            ActiveUI("Btt_upgrade_item" + strAdd, false, false);
            ActiveUI("Btt_auto_upgrade_item" + strAdd, false, false);
            ActiveUI("Btt_expansion_item" + strAdd, false, false);
        }

        // Runs after all labels are set: it initialises the rune scroll and refreshes new-item
        // marks.
        InitEquipRuneScroll();
        RefreshNewMark(true);
    }

    /// <summary>
    /// Opens the cash-purchase popup for missing upgrade material. It first rejects with a system
    /// message when the part is at max level or has reached the character's level.
    /// </summary>
    private void EH_btn_cash_upgrade()
    {
        CCharacter.cItemUpgrade sUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);

        if (sUpgrade == null)
            return;

        // This check reads the max level from the upgrade record's own equip info.
        if (sUpgrade.sEquipInfo.sMaxLevel <= sUpgrade.sLevel)
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(20000440));
            return;
        }

        CCharacter pSelectCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if (pSelectCharacter.sLevel <= sUpgrade.sLevel)
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(20000460));
            return;
        }

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pItemCotrol = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl sAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        stEquipInfo pSelectInfo = pItemCotrol.GetEquipInfo(iCharacter, m_eSelectPart);

        int iUseGold = pItemCotrol.GetEquipGold(pSelectInfo.eItemPart, sUpgrade.sLevel);
        CItem pMaterialInfo = pItemCotrol.GetEquipMaterial(sUpgrade.sLevel, pSelectInfo.eItemPart);
        int iMyCnt = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(pMaterialInfo.iItemIndex);
        // The expansion button is bound to this handler only when the owned count is below the
        // required count, so on that path iNeedCnt is positive.
        int iNeedCnt = pMaterialInfo.iItemCount - iMyCnt;
        stMaterialInfo pMaterialStatInfo = pItemCotrol.GetMaterialInfo(pMaterialInfo.iItemIndex);
        // Cash cost = missing count × per-unit cash. For example, needing 5, owning 3, at 40 each
        // costs 80.
        int iUseCash = iNeedCnt * pMaterialStatInfo.iBuyCash;

        string strAdd = "_need";
        // The popup is found by its clone name plus suffix. The prefab is instantiated and
        // registered only on the first call, and later calls reuse and relabel it.
        if (GetUI("popup_upgrade_cash_detail(Clone)" + strAdd) == null)
        {
            GameObject pPopupEquipCashDetail = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_upgrade_cash_detail"));
            AddDynamicUI(pPopupEquipCashDetail.transform, "Anchor", strAdd);
            AddPopupUI(pPopupEquipCashDetail.name, CChildUI.EChildID.none);
        }

        // OK runs EH_btn_buy_upgrade; cancel just closes the popup.
        EditButtonLinkScript("Btt_expansion_ok" + strAdd, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_expansion_ok" + strAdd, "EH_btn_buy_upgrade", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_expansion_cancel" + strAdd, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_expansion_cancel" + strAdd, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        // Pressing the material icon shows its details using the stored index, and releasing hides
        // them.
        EditButtonLinkScript("need_resource_item" + strAdd, this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction("need_resource_item" + strAdd, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        SetUIData("need_resource_item" + strAdd, pMaterialStatInfo.iIndex, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkScript("need_resource_item" + strAdd, this, UIButtonMessage.Trigger.OnRelease);
        EditButtonLinkFunction("need_resource_item" + strAdd, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        EditUISprite("resource_image" + strAdd, pMaterialStatInfo.strIcon);
        SetColor("resource_rarity" + strAdd, sAdvControl.GetMasteryColor(pMaterialStatInfo.btGrade), false);

        // Shows the same owned/required count as the main view, the cash cost and the user's
        // current cash.
        EditUILabelText("resource_count" + strAdd, iMyCnt + "/" + pMaterialInfo.iItemCount);
        EditUILabelText("txt_use_cash_num" + strAdd, InsertComma(iUseCash.ToString()));
        EditUILabelText("txt_cash_have" + strAdd, InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString()));
    }

    /// <summary>
    /// Recomputes need and cost from current state rather than reading the popup. It then checks
    /// max level, the character-level cap, gold and cash in that order before buying.
    /// </summary>
    private void EH_btn_buy_upgrade()
    {
        CCharacter.cItemUpgrade sUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(iCharacter, m_eSelectPart);

        if (sUpgrade == null)
            return;

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pItemCotrol = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stEquipInfo pSelectInfo = pItemCotrol.GetEquipInfo(iCharacter, m_eSelectPart);
        CItem pMaterialInfo = pItemCotrol.GetEquipMaterial(sUpgrade.sLevel, pSelectInfo.eItemPart);
        int iMyCnt = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(pMaterialInfo.iItemIndex);
        int iNeedCnt = pMaterialInfo.iItemCount - iMyCnt;
        stMaterialInfo pMaterialStatInfo = pItemCotrol.GetMaterialInfo(pMaterialInfo.iItemIndex);
        int iUseCash = iNeedCnt * pMaterialStatInfo.iBuyCash;
        if (sUpgrade.sEquipInfo.sMaxLevel <= sUpgrade.sLevel)
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(20000440));
            return;
        }

        CCharacter pSelectCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if (pSelectCharacter.sLevel <= sUpgrade.sLevel)
        {
            CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(20000460));
            return;
        }

        int iUseGold = pItemCotrol.GetEquipGold(pSelectInfo.eItemPart, sUpgrade.sLevel);
        // The gold check comes before RemovePopupUI, so a gold shortfall leaves the cash popup
        // open behind the gold popup.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iGold < iUseGold)
        {
            OpenNeedGoldPopup();
            return;
        }

        // The popup is closed before the cash check, so a cash shortfall shows only the cash
        // popup.
        RemovePopupUI();

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iCash < iUseCash)
        {
            OpenNeedCashPopup(0);
            return;
        }

        // Adding exactly the missing count brings the owned count up to the requirement before
        // equip_upgrade runs. The cash is deducted locally in the next line.
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(pMaterialInfo.iItemIndex, iNeedCnt);
        CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iUseCash;
        // Quest progress receives the amount of cash spent, and the tracking event records the
        // part name.
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iUseCash);
        CSingleton<CClient>.Instance.TrackEvent("Item", "UpgradeRuby", m_eSelectPart.ToString());


        equip_upgrade();
    }
}
