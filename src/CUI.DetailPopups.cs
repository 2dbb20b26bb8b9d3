/*
 * Shows hold-to-view detail popups for skills, special events, inventory items and mastery grades,
 * and also holds a talk-advance flag setter and a tournament league advance. Each press handler
 * reads the data bound to the pressed button, creates the popup prefab only if no copy exists yet,
 * then fills its widgets from the client's control singletons. The matching release handler
 * removes the popup again. Widget names carry a per-popup suffix (strFilter) that is given to
 * AddDynamicUI at creation, so every later SbString lookup must use that same suffix. Rune and
 * relic stat lines come from two string helpers that the item popup calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CUI : MonoBehaviour {
    //-----------------------------------------------------------------------------------------------------------
    //--스킬(CUI_Skill)
    //-----------------------------------------------------------------------------------------------------------
    public void EH_btn_PressSkillDetail(object data) {
        // Returns before anything is created when the button has no OnPress data bound. The same
        // lookup runs again on the next lines instead of being stored.
        if (GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        // Data holds the skill info and Data2 may hold the owning character. The `as` casts give
        // null on a type mismatch, and a null character only leaves the lock overlay showing.
        CCharacter.cSkillInfo pSkillInfo    = GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress) as CCharacter.cSkillInfo;
        CCharacter pCharacter               = GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnPress) as CCharacter;

        // This suffix is appended to every widget name in this popup. It must match the one passed
        // to AddDynamicUI, or the lookups below find nothing.
        string strFilter = "_skill_ex";

        // Creation and placement happen only when no suffixed copy exists. A repeated press reuses
        // the open popup and only refreshes its contents, so every widget state set below has to
        // be set explicitly on each press.
        if (GetUI(SbString("popup_skill_ex(Clone)", strFilter)) == null) {
            //팝업 UI
            GameObject pPopupUI = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_skill_ex")) as GameObject;
            // Registers the popup's children under the suffix, which is what lets the suffixed
            // names below resolve. AddPopupUI records the name Instantiate gave the copy, the
            // prefab name plus "(Clone)", and the release handler removes it by that name.
            AddDynamicUI(pPopupUI.transform, "Anchor", strFilter);
            AddPopupUI(pPopupUI.name, CChildUI.EChildID.none);

            //팝업 UI 위치.
            Vector3 v3Pos = GetGlobalPosition((data as GameObject).name);
            // Copying the button's global position first puts the popup's centre on the button's
            // centre. The local-space arithmetic that follows starts from that point.
            SetGlobalPosition(pPopupUI.name, v3Pos);

            // The background widget's size stands for the whole popup. It is used both for the
            // upward offset and for keeping the popup on screen.
            Vector2 v2PopupSize = GetUIWidgetSize(SbString("ex_bg", strFilter));
            v3Pos = GetLocalPosition(pPopupUI.name);
            float fxPos = v3Pos.y;
            float fxOrigin = v2PopupSize.y * 0.5f;

            // Uses the size of the first UISprite found on the pressed object or its children as
            // the button's size.
            Vector2 v2Size = ((data as GameObject).transform.GetComponentInChildren(typeof(UISprite)) as UISprite).localSize;
            // Lifts the popup by half its own height plus half the button's height. Example: local
            // y 0, popup height 200, button height 100 gives y = 0 + 100 + 50 = 150. The popup's
            // bottom edge (150 − 100 = 50) then lies on the button's top edge (0 + 50).
            v3Pos.y = fxPos + (fxOrigin + v2Size.y * 0.5f);

            // The position is written and then read back, so the clamping below works on the value
            // the transform actually holds.
            SetLocalPosition(pPopupUI.name, v3Pos);

            v3Pos = GetLocalPosition(pPopupUI.name);
            // Keeps the popup horizontally inside the screen. The left edge is checked first and
            // the right edge only if the left is fine. Example: half width 640, popup width 300, x
            // −600 gives a left edge of −750 < −640, so x becomes −640 + 150 = −490.
            if (v3Pos.x - v2PopupSize.x * 0.5f < -CDefine.v2ResolutionHalf.x) v3Pos.x = -CDefine.v2ResolutionHalf.x + v2PopupSize.x * 0.5f;
            else if (v3Pos.x + v2PopupSize.x * 0.5f > CDefine.v2ResolutionHalf.x) v3Pos.x = CDefine.v2ResolutionHalf.x - v2PopupSize.x * 0.5f;
            // Applies the same vertical clamp. Near the top of the screen this can pull the popup
            // back down over the button it was lifted above.
            if (v3Pos.y - v2PopupSize.y * 0.5f < -CDefine.v2ResolutionHalf.y) v3Pos.y = -CDefine.v2ResolutionHalf.y + v2PopupSize.y * 0.5f;
            else if (v3Pos.y + v2PopupSize.y * 0.5f > CDefine.v2ResolutionHalf.y) v3Pos.y = CDefine.v2ResolutionHalf.y - v2PopupSize.y * 0.5f;
            // All three positioned popups in this file get the same fixed local z of −2000.
            v3Pos.z = -2000;

            SetLocalPosition(pPopupUI.name, v3Pos);
        }

        // The lock is turned on before anything else. It is turned off below only for a skill the
        // character owns or a fury-type skill, so a reused popup never keeps the previous skill's
        // lock state.
        ActiveUI(SbString("Lock", strFilter), true);
        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        CSkillControl pSkillControl     = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        // Looks up the skill table entry by the bound skill's iIndex. The icon and both text codes
        // come from this entry, while level and grade come from the bound cSkillInfo.
        stSkillInfo stInfo = pSkillControl.GetSkillInfo(pSkillInfo.iIndex);
        EditUISprite(SbString("active_skill", strFilter), stInfo.strIcon);
        EditUILabelText(SbString("txt_skill_lv", strFilter), SbString("Lv.", pSkillInfo.iSkillPower));
        // The effect widget shows only when the grade equals exactly 7.
        ActiveUI(SbString("active_skill_fx", strFilter), pSkillInfo.btGrade == 7);
        // The grade widget's colour is taken from the advance control's mastery colour for the
        // skill's grade.
        SetColor(SbString("skill_grade", strFilter), pAdvanceControl.GetMasteryColor(pSkillInfo.btGrade));
        EditUILabelText(SbString("txt_skill_name_ex", strFilter), stInfo.iNameCode);
        EditUILabelText(SbString("txt_skill_ex", strFilter), stInfo.iSkillCode);
        // When no character is bound, the lock stays visible.
        if (pCharacter != null) {
            bool haveSkill = pCharacter.HaveSkill(stInfo.iIndex);
            if (haveSkill || stInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                ActiveUI(SbString("Lock", strFilter), false);
        }
    }

    public void EH_btn_ReleaseSkillDetail(object data) {
        // Removes the popup by its unsuffixed clone name, the name AddPopupUI recorded.
        RemovePopupUI("popup_skill_ex(Clone)");
    }

    //-----------------------------------------------------------------------------------------------------------
    //--이벤트
    //-----------------------------------------------------------------------------------------------------------
    public void EH_btn_PressEventDetail(object data) {
        // Returns early when no data is bound, as in the skill handler.
        if (GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        // Data is unboxed straight to e_EventSpecial. Data2 is optional and is read as a byte
        // index, which stays 0 when it is absent.
        e_EventSpecial eState           = (e_EventSpecial)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress);
        byte btIndex                    = 0;
        if (GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnPress) != null)
            btIndex = (byte)GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnPress);

        CDailyControl pDailyControl     = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
        // Several cases return before any popup is created: index 0, an index missing from
        // dicSpecialEvent, or an empty group list. In each case the press shows nothing.
        int iIndex = pDailyControl.GetSpecialEventIndex(eState, btIndex);
        if (iIndex == 0)
            return;

        if (!pDailyControl.dicSpecialEvent.ContainsKey(iIndex))
            return;

        if (pDailyControl.dicSpecialEvent[iIndex].Count == 0)
            return;

        // Only the first group entry under the index supplies the popup's text and end date.
        stSpecialEventGroup stGroup     = pDailyControl.dicSpecialEvent[iIndex][0];

        string strFilter = "_ev";

        // Creates and places the popup only once, the same way as the skill popup but measured
        // from the event background widget.
        if (GetUI(SbString("popup_event_simple_info(Clone)", strFilter)) == null) {
            //팝업 UI
            GameObject pPopupUI = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_event_simple_info")) as GameObject;
            AddDynamicUI(pPopupUI.transform, "Anchor", strFilter);
            AddPopupUI(pPopupUI.name, CChildUI.EChildID.none);

            //팝업 UI 위치.
            Vector3 v3Pos = GetGlobalPosition((data as GameObject).name);
            SetGlobalPosition(pPopupUI.name, v3Pos);

            // The event background widget gives the size used for the offset and the clamp.
            Vector2 v2PopupSize = GetUIWidgetSize(SbString("event_simple_info_back", strFilter));
            v3Pos = GetLocalPosition(pPopupUI.name);
            float fxPos = v3Pos.y;
            float fxOrigin = v2PopupSize.y * 0.5f;

            Vector2 v2Size = ((data as GameObject).transform.GetComponentInChildren(typeof(UISprite)) as UISprite).localSize;
            v3Pos.y = fxPos + (fxOrigin + v2Size.y * 0.5f);

            SetLocalPosition(pPopupUI.name, v3Pos);

            v3Pos = GetLocalPosition(pPopupUI.name);
            if (v3Pos.x - v2PopupSize.x * 0.5f < -CDefine.v2ResolutionHalf.x) v3Pos.x = -CDefine.v2ResolutionHalf.x + v2PopupSize.x * 0.5f;
            else if (v3Pos.x + v2PopupSize.x * 0.5f > CDefine.v2ResolutionHalf.x) v3Pos.x = CDefine.v2ResolutionHalf.x - v2PopupSize.x * 0.5f;
            if (v3Pos.y - v2PopupSize.y * 0.5f < -CDefine.v2ResolutionHalf.y) v3Pos.y = -CDefine.v2ResolutionHalf.y + v2PopupSize.y * 0.5f;
            else if (v3Pos.y + v2PopupSize.y * 0.5f > CDefine.v2ResolutionHalf.y) v3Pos.y = CDefine.v2ResolutionHalf.y - v2PopupSize.y * 0.5f;
            v3Pos.z = -2000;

            SetLocalPosition(pPopupUI.name, v3Pos);
        }

        // An end date of zero or less hides the date label. A positive value is expected to be an
        // eight-digit yyyyMMdd number.
        int iEventEndDate = pDailyControl.GetEventEndDate(stGroup.iGroupIndex);
        EditUILabelText(SbString("txt_event_simple_name", strFilter), stGroup.iCodeName);
        EditUILabelText(SbString("txt_event_simple_content", strFilter), stGroup.iCodeContent);
        if (iEventEndDate > 0) {
            CLanguageControl pLanguage = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            // Appending "235959" turns the day into its last second, which matches the
            // yyyyMMddHHmmss pattern. ParseExact throws FormatException if the number does not
            // have that form. Only the yyyy-MM-dd part is shown, followed by a language text.
            string strEndDate = iEventEndDate.ToString() + "235959";
            DateTime date = DateTime.ParseExact(strEndDate, "yyyyMMddHHmmss", null);
            ActiveUI(SbString("txt_event_simple_date", strFilter), true);
            EditUILabelText(SbString("txt_event_simple_date", strFilter), SbString(date.ToString("yyyy-MM-dd"), " ", pLanguage.GetText(10009251)));
        } else {
            ActiveUI(SbString("txt_event_simple_date", strFilter), false);
        }
    }

    public void EH_btn_ReleaseEventDetail(object data) {
        // Removes the event popup by its clone name.
        RemovePopupUI("popup_event_simple_info(Clone)");
    }

    //-----------------------------------------------------------------------------------------------------------
    //--아이템(CUI_InvenItem)
    //-----------------------------------------------------------------------------------------------------------
    public void EH_btn_PressItemDetail(object data) {
        // Returns early when no data is bound. Data must unbox to an int item index.
        if (GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        // Data2 is optional and is read as an int user-item index, which stays 0 when it is
        // absent. Only the rune case uses it to show the owned rune's upgraded stats.
        int iIndex          = (int)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress);
        int iItemIndex      = 0;
        if (GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnPress) != null)
            iItemIndex = (int)GetUIData2((data as GameObject).name, UIButtonMessage.Trigger.OnPress);

        // Records the pressed button's name on every press that passes the data check, including
        // presses that reuse an already open popup.
        m_strPressItemDetailButtonName = (data as GameObject).name;

        string strFilter = "ItemDetail";

        // Creates and places the popup only once, the same way as the skill popup, sized by the
        // item background widget.
        if (GetUI(SbString("popup_inven_item_info(Clone)", strFilter)) == null) {
            //팝업 UI
            GameObject pPopupUI = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_inven_item_info")) as GameObject;
            AddDynamicUI(pPopupUI.transform, "Anchor", strFilter);
            AddPopupUI(pPopupUI.name, CChildUI.EChildID.none);

            //팝업 UI 위치.
            Vector3 v3Pos = GetGlobalPosition((data as GameObject).name);
            SetGlobalPosition(pPopupUI.name, v3Pos);

            // The item popup is sized by this background widget.
            Vector2 v2PopupSize = GetUIWidgetSize(SbString("Inven_item_info_num_back", strFilter));
            v3Pos = GetLocalPosition(pPopupUI.name);
            float fxPos = v3Pos.y;
            float fxOrigin = v2PopupSize.y * 0.5f;

            Vector2 v2Size = ((data as GameObject).transform.GetComponentInChildren(typeof(UISprite)) as UISprite).localSize;
            v3Pos.y = fxPos + (fxOrigin + v2Size.y * 0.5f);

            SetLocalPosition(pPopupUI.name, v3Pos);

            v3Pos = GetLocalPosition(pPopupUI.name);
            if (v3Pos.x - v2PopupSize.x * 0.5f < -CDefine.v2ResolutionHalf.x) v3Pos.x = -CDefine.v2ResolutionHalf.x + v2PopupSize.x * 0.5f;
            else if (v3Pos.x + v2PopupSize.x * 0.5f > CDefine.v2ResolutionHalf.x) v3Pos.x = CDefine.v2ResolutionHalf.x - v2PopupSize.x * 0.5f;
            if (v3Pos.y - v2PopupSize.y * 0.5f < -CDefine.v2ResolutionHalf.y) v3Pos.y = -CDefine.v2ResolutionHalf.y + v2PopupSize.y * 0.5f;
            else if (v3Pos.y + v2PopupSize.y * 0.5f > CDefine.v2ResolutionHalf.y) v3Pos.y = CDefine.v2ResolutionHalf.y - v2PopupSize.y * 0.5f;
            v3Pos.z = -2000;

            SetLocalPosition(pPopupUI.name, v3Pos);
        }

        // pItem is the user's held copy of this item, which can be null. A null pItem only hides
        // the count at the end.
        CItem pItem                     = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(iIndex);
        CItemControl pItemControl       = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        CItem.e_Type eType              = pItemControl.GetItemType(iIndex);

        // Exactly one of these six groups is turned on when the type matches one of them. For the
        // group type, and for any other type, all six are turned off.
        ActiveUI(SbString("group_rune", strFilter), eType == CItem.e_Type.rune);
        ActiveUI(SbString("group_material", strFilter), eType == CItem.e_Type.material);
        ActiveUI(SbString("group_etc", strFilter), eType == CItem.e_Type.etc);
        ActiveUI(SbString("group_part", strFilter), eType == CItem.e_Type.part);
        ActiveUI(SbString("group_relic", strFilter), eType == CItem.e_Type.relic);
        ActiveUI(SbString("group_char", strFilter), eType == CItem.e_Type.character);

        // The upgrade label is hidden first on every press. Only a held rune with btRuneLevel
        // above 0 shows it again, so a reused popup does not keep a stale "+N".
        ActiveUI(SbString("Inven_item_info_upgrade", strFilter), false);
        // The stat line is active only for runes and relics, the two cases that write to it.
        ActiveUI(SbString("txt_Inven_item_stat", strFilter), eType == CItem.e_Type.relic || eType == CItem.e_Type.rune);

        switch (eType) {
            case CItem.e_Type.rune: {
                // Runes fill the stat line twice. It is first set from the table entry with no
                // upgrade, then overwritten with the held item's rune info and level when Data2
                // names an item the user has.
                stRuneInfo stInfo = pItemControl.GetRuneInfo(iIndex);
                EditUISprite(SbString("Inven_item_image_rune", strFilter), stInfo.strIcon);
                // The grade sprite name is "rarity_" followed by the numeric grade value.
                EditUISprite(SbString("Inven_item_info_grade", strFilter), SbString("rarity_", (byte)stInfo.eGrade));
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                // InsertComma formats the sell price. The sell button is enabled only for a
                // nonzero price, and the gold_txt label shows only when the price is zero, so
                // exactly one of the two applies.
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor((byte)stInfo.eGrade));
                EditUILabelText(SbString("txt_Inven_item_stat", strFilter), strRuneOption(null, stInfo));
                // Index 0 means no user item was bound, so the table-only stat stays.
                if (iItemIndex != 0) {
                    CItem pItemAtUser = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(iItemIndex);
                    if (pItemAtUser != null) {
                        EditUILabelText(SbString("txt_Inven_item_stat", strFilter), strRuneOption(pItemAtUser, pItemAtUser.sRuneInfo));
                        // Shows the level as "+N" only when it is above zero.
                        if (pItemAtUser.btRuneLevel > 0) {
                            ActiveUI(SbString("Inven_item_info_upgrade", strFilter), true);
                            EditUILabelText(SbString("Inven_item_info_upgrade", strFilter), SbString("+", pItemAtUser.btRuneLevel));
                        }
                    }
                }
                break;
            }
            case CItem.e_Type.material: {
                stMaterialInfo stInfo           = pItemControl.GetMaterialInfo(iIndex);
                EditUISprite(SbString("Inven_item_image_material", strFilter), stInfo.strIcon);
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor(stInfo.btGrade));
                break;
            }
            case CItem.e_Type.etc: {
                stEtcInfo stInfo                = pItemControl.GetEtcInfo(iIndex);
                EditUISprite(SbString("Inven_item_image_etc", strFilter), stInfo.strIcon);
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor(stInfo.btGrade));
                break;
            }
            case CItem.e_Type.part: {
                stPartInfo stInfo               = pItemControl.GetPartInfo(iIndex);
                EditUISprite(SbString("Inven_item_image_part", strFilter), stInfo.strIcon);
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor(stInfo.btGrade));
                break;
            }
            case CItem.e_Type.relic: {
                stRelicInfo stInfo              = pItemControl.GetRelicInfo(iIndex);
                EditUISprite(SbString("Inven_item_image_relic", strFilter), stInfo.strIcon);
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor(stInfo.btGrade));
                // Relics get their stat line from strRelricOption, which fills a text template.
                // Runes build theirs from fixed labels.
                EditUILabelText(SbString("txt_Inven_item_stat", strFilter), strRelricOption(stInfo));
                break;
            }
            case CItem.e_Type.character: {
                stItemChaInfo stInfo            = pItemControl.GetItemChaInfo(iIndex);
                EditUISprite(SbString("Inven_item_image_char", strFilter), stInfo.strIcon);
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor(stInfo.btGrade));
                break;
            }
            // The group type toggles no group above. Its icon is tried against each image widget's
            // atlas in a fixed order, and only the first widget whose atlas holds the sprite is
            // turned on and set. If none holds it, no image is set. The group type writes no stat
            // line.
            case CItem.e_Type.group: {
                //스페셜
                stGroupInfo stInfo              = pItemControl.GetGroupInfo(iIndex);
                SetColor(SbString("Inven_item_info_slot_rarity", strFilter), pAdvanceControl.GetMasteryColor(stInfo.btGrade));
                if (GetUISpriteDataAtlas(SbString("Inven_item_image_rune", strFilter), stInfo.strIcon) != null) {
                    ActiveUI(SbString("Inven_item_image_rune", strFilter), true);
                    EditUISprite(SbString("Inven_item_image_rune", strFilter), stInfo.strIcon);
                } else if (GetUISpriteDataAtlas(SbString("Inven_item_image_material", strFilter), stInfo.strIcon) != null) {
                    ActiveUI(SbString("Inven_item_image_material", strFilter), true);
                    EditUISprite(SbString("Inven_item_image_material", strFilter), stInfo.strIcon);
                } else if (GetUISpriteDataAtlas(SbString("Inven_item_image_etc", strFilter), stInfo.strIcon) != null) {
                    ActiveUI(SbString("Inven_item_image_etc", strFilter), true);
                    EditUISprite(SbString("Inven_item_image_etc", strFilter), stInfo.strIcon);
                } else if (GetUISpriteDataAtlas(SbString("Inven_item_image_part", strFilter), stInfo.strIcon) != null) {
                    ActiveUI(SbString("Inven_item_image_part", strFilter), true);
                    EditUISprite(SbString("Inven_item_image_part", strFilter), stInfo.strIcon);
                } else if (GetUISpriteDataAtlas(SbString("Inven_item_image_relic", strFilter), stInfo.strIcon) != null) {
                    ActiveUI(SbString("Inven_item_image_relic", strFilter), true);
                    EditUISprite(SbString("Inven_item_image_relic", strFilter), stInfo.strIcon);
                } else if (GetUISpriteDataAtlas(SbString("Inven_item_image_char", strFilter), stInfo.strIcon) != null) {
                    ActiveUI(SbString("Inven_item_image_char", strFilter), true);
                    EditUISprite(SbString("Inven_item_image_char", strFilter), stInfo.strIcon);
                }
                EditUILabelText(SbString("txt_Inven_item_name", strFilter), stInfo.iCodeName);
                EditUILabelText(SbString("txt_Inven_item_type", strFilter), stInfo.iCodeOption);
                EditUILabelText(SbString("txt_Inven_item_info", strFilter), stInfo.iCodeExplain);
                EditUILabelText(SbString("txt_Inven_item_info_gold_num", strFilter), InsertComma(stInfo.iSellPrice.ToString()));
                SetUIButtonEnabled(SbString("Btt_inven_item_info_sell", strFilter), stInfo.iSellPrice != 0);
                ActiveUI(SbString("txt_Inven_item_info_gold_txt", strFilter), stInfo.iSellPrice == 0);
                break;
            }
            // Types not listed fill nothing, so a reused popup keeps the previous item's texts.
            default: {
                break;
            }
        }

        //카운트
        if (eType == CItem.e_Type.max || pItem == null) {
            // The count is hidden for the max type or when the user holds none of the item.
            // Otherwise it reads "x" followed by the held count.
            ActiveUI(SbString("Inven_item_info_count", strFilter), false);
        } else {
            ActiveUI(SbString("Inven_item_info_count", strFilter), true);
            EditUILabelText(SbString("Inven_item_info_count", strFilter), SbString("x", pItem.iItemCount));
        }
    }

    public void EH_btn_ReleaseItemDetail(object data) {
        // Removes the item popup by its clone name.
        RemovePopupUI("popup_inven_item_info(Clone)");
    }

    /// <summary>
    /// Returns a rune's stat line as label text, " +" and a value. The value is btRuneLevel ×
    /// fUpgradeState + the first option's fValue, passed through ToHalfAdjust. A null pItem counts
    /// as level 0, which gives the table's base value. Example: level 3, fUpgradeState 1.5, fValue
    /// 10 gives 14.5 before ToHalfAdjust. Option types other than the five listed return an empty
    /// string.
    /// </summary>
    public string strRuneOption(CItem pItem, stRuneInfo sRuneInfo) {
        byte btAddUpgrade           = 0;
        if (pItem != null)
            btAddUpgrade            = pItem.btRuneLevel;

        CLanguageControl pLanguage  = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

        // Only the first entry of lstRuneOption decides the type and base value.
        switch (sRuneInfo.lstRuneOption[0].eType) {
            case CItem.e_OptionType.attackUp:
                return SbString(pLanguage.GetText(10000006), " +", CDefine.ToHalfAdjust((btAddUpgrade * sRuneInfo.fUpgradeState) + sRuneInfo.lstRuneOption[0].fValue));
            case CItem.e_OptionType.criticalPercentIncrease:
                // Percentage types pass 2 to ToHalfAdjust and add "%". The flat types use the
                // one-argument form.
                return SbString(pLanguage.GetText(10000010), " +", CDefine.ToHalfAdjust((btAddUpgrade * sRuneInfo.fUpgradeState) + sRuneInfo.lstRuneOption[0].fValue, 2), "%");
            case CItem.e_OptionType.defenceUp:
                return SbString(pLanguage.GetText(10000007), " +", CDefine.ToHalfAdjust((btAddUpgrade * sRuneInfo.fUpgradeState) + sRuneInfo.lstRuneOption[0].fValue));
            case CItem.e_OptionType.hpUp:
                return SbString(pLanguage.GetText(10000005), " +", CDefine.ToHalfAdjust((btAddUpgrade * sRuneInfo.fUpgradeState) + sRuneInfo.lstRuneOption[0].fValue));
            case CItem.e_OptionType.avoidPercent:
                return SbString(pLanguage.GetText(20000238), " +", CDefine.ToHalfAdjust((btAddUpgrade * sRuneInfo.fUpgradeState) + sRuneInfo.lstRuneOption[0].fValue, 2), "%");
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the relic's option text with "[value]" replaced by a number. The seven per-hit and
    /// per-attack types read fOptionValue2, and every other type reads fOptionValue1. If the text
    /// has no "[value]", it is returned unchanged.
    /// </summary>
    public string strRelricOption(stRelicInfo sRelicInfo) {
        CLanguageControl pcLanguage  = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CItemControl pcItemControl   = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

        int iCode               = pcItemControl.GetRelicOptionCode(sRelicInfo.iIndex);
        float fValue            = 0.0f;

        switch (sRelicInfo.eOption) {
            case CItem.e_OptionType.attackPerAttackUp:
            case CItem.e_OptionType.attackPerDeffenceUp:
            case CItem.e_OptionType.attackPerShield:
            case CItem.e_OptionType.hitPerAttackUp:
            case CItem.e_OptionType.hitPerDeffenceUp:
            case CItem.e_OptionType.hitPerShield:
            case CItem.e_OptionType.attackPerDotDamage:
                fValue = sRelicInfo.fOptionValue2; break;

            default:
                fValue = sRelicInfo.fOptionValue1; break;
        }

        string strRon = pcLanguage.GetText(iCode);

        if (sRelicInfo.eOption == CItem.e_OptionType.criticalPercentIncrease || sRelicInfo.eOption == CItem.e_OptionType.criticalAttackIncrease || sRelicInfo.eOption == CItem.e_OptionType.avoidPercent) {
            // Critical and avoid values are floored to one decimal: 12.37 × 10 = 123.7, floored to
            // 123, divided by 10 gives 12.3.
            fValue = Mathf.Floor(fValue * 10f) / 10f;
            strRon = strRon.Replace("[value]", fValue.ToString());
        } else {
            // When CheckRelicOptionPer is false, the value is inserted as its raw float ToString.
            if (!pcItemControl.CheckRelicOptionPer(sRelicInfo.iIndex)) {
                strRon = strRon.Replace("[value]", fValue.ToString());
            } else {
                // Percent options are scaled by 100 and floored to one decimal: 0.1234 × 1000 =
                // 123.4, floored to 123, divided by 10 gives 12.3.
                fValue = Mathf.Floor(fValue * 1000f) / 10f;
                strRon = strRon.Replace("[value]", fValue.ToString());
            }
        }
        return strRon;
    }

    //-----------------------------------------------------------------------------------------------------------
    //--스토리 대화
    //-----------------------------------------------------------------------------------------------------------
    void EH_btn_next_talk() {
        // Only raises the input singleton's flag. Acting on it and clearing it happen outside this
        // handler.
        CSingleton<CInput>.Instance.bNextTalk = true;
    }

    //-----------------------------------------------------------------------------------------------------------
    //--(CUI_CharEnchant)숙련도
    //-----------------------------------------------------------------------------------------------------------
    void press_mastery_info(object data) {
        // Returns early when no data is bound. Otherwise the data is unboxed to a byte that
        // selects the label form.
        if (GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        byte btIndex        = (byte)GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnPress);
        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;

        string strFilter = "_simple";

        // Unlike the other popups, this one is created without being placed relative to the
        // button.
        if (GetUI(SbString("popup_mastery_info(Clone)", strFilter)) == null) {
            //팝업 UI
            GameObject pPopupUI = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mastery_info")) as GameObject;
            AddDynamicUI(pPopupUI.transform, "Anchor", strFilter);
            AddPopupUI(pPopupUI.name, CChildUI.EChildID.none);
        }

        CLanguageControl pLanguage      = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        // Fills the seven labels txt_mastery_1 to txt_mastery_7. Each is coloured with its grade's
        // mastery colour and given text code 20000291 + i − 1, so codes run consecutively from
        // 20000291. When the index is 1, a second text is appended after a space.
        for (byte i = 1; i < 8; i++) {
            SetColor(SbString("txt_mastery_", i, strFilter), pAdvanceControl.GetMasteryColor(i));
            if (btIndex == 1) {
                EditUILabelText(SbString("txt_mastery_", i, strFilter), SbString(pLanguage.GetText(20000291 + i - 1), " ", pLanguage.GetText(20001794)));
            } else {
                EditUILabelText(SbString("txt_mastery_", i, strFilter), 20000291 + i - 1);
            }
        }
    }

    void release_mastery_info(object data) {
        // Removes the mastery popup by its clone name.
        RemovePopupUI("popup_mastery_info(Clone)");
    }

    //-----------------------------------------------------------------------------------------------------------
    //--리그 올리기
    //-----------------------------------------------------------------------------------------------------------
    private void TournamentLeagueUp() {
        // Uses the first tournament map entry's usRound as the saved-win threshold. With no
        // tournament maps the method does nothing.
        CMapControl pcMapControl    = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        List<stMapInfo> lstMapInfo  = pcMapControl.GetSortTypeMapInfo(stMapInfo.e_Type.tournament);
        if (lstMapInfo == null || lstMapInfo.Count == 0)
            return;

        CUserInfo pUserInfo         = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Example: usRound 5 with 4 saved wins returns here. With 5 or more saved wins the league
        // advances.
        if (pUserInfo.sPvpInfo.iTournamentSaveWinCount < lstMapInfo[0].usRound)
            return;

        // Moves the index up by one and zeroes all four tournament counters, so the next league
        // starts with a clean record.
        pUserInfo.sPvpInfo.iTournamentIndex += 1;
        pUserInfo.sPvpInfo.iTournamentSaveWinCount = 0;
        pUserInfo.sPvpInfo.iTournamentWinCount = 0;
        pUserInfo.sPvpInfo.iTournamentLoseCount = 0;
        pUserInfo.sPvpInfo.iTournamentRefreshCount = 0;

        // Sets the gacha type to 5 and the count to 1 immediately before GachaEffectStart.
        m_btGachaType = 5;
        m_btGachaCount = 1;
        GachaEffectStart();

        // Restarts the challenge-ready screen if it exists, and otherwise opens it through its
        // button handler. The dungeon screen is restarted only when present.
        if (CSingletonMono<CChildChallengeReadyUI>.Instance != null)
            CSingletonMono<CChildChallengeReadyUI>.Instance.Start();
        else
            EH_btn_GoChallengeReady();

        if (CSingletonMono<CChildDungeonUI>.Instance != null)
            CSingletonMono<CChildDungeonUI>.Instance.Start();

        // Closes both tournament reward popups by name.
        RemovePopupUI("demong_tournament_reward_set");
        RemovePopupUI("demong_tournament_reward_set2");

        // Saves after all the in-memory changes above, so the advanced index and the reset
        // counters are written together.
        CSingleton<CFileControl>.Instance.SaveFile();
    }
}
