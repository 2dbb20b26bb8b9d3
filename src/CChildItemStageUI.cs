/*
 * Builds the popup that shows where an item can be obtained. Start creates or reuses the popup and
 * fills the header slot for the item index read from CGlobalUI. It then starts InitScroll, which
 * gathers normal and hard stages, dungeons, shop tabs and an optional event entry into one grid of
 * rows. Each row's Btn_go_map button is bound to EH_btn_select_map or EH_btn_select_shop on this
 * component, or to a handler on m_CUI, and most rows store their map info or shop tab as button
 * data. The click handlers read that data back by the clicked object's name and pass navigation to
 * m_CUI, while AddListItemUnique keeps the map list free of repeated entries as it is built.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Child panel driven through the inherited m_CUI helper; it declares no fields of its own, so
/// everything it needs is read from singletons each time Start and InitScroll run.
/// </summary>
public class CChildItemStageUI : CChildUI
{
    public CChildItemStageUI()
    {
    }

    private void OnDestroy()
    {

    }

    void Awake()
    {

    }

    /// <summary>
    /// Sets up the header for the item and leaves the list to InitScroll. The popup prefab is
    /// instantiated and registered only when no clone is already found, so opening the popup again
    /// reuses the existing one instead of stacking another.
    /// </summary>
    public void Start()
    {
        if (m_CUI.GetUI("popup_getitem_map_panel(Clone)") == null)
        {
            GameObject uiItemStage;
            uiItemStage = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_getitem_map_panel"));
            m_CUI.AddDynamicUI(uiItemStage.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(uiItemStage.name, EChildID.itemStage);
        }

        // The close button calls RemovePopupUI on m_CUI, not on this component.
        m_CUI.EditButtonLinkScript("Btt_get_close", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_get_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The item to show and, for runes, the linked owned item are read from CGlobalUI, so both
        // must be set before this panel starts; a parent index of 0 means no owned item.
        int iItemIndex = CSingleton<CGlobalUI>.Instance.iFindItemDropStage;
        int iParentItem = CSingleton<CGlobalUI>.Instance.iFindInfoDropStage;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CAdvanceControl pAdvenceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CItem.e_Type eItemType = pItemControl.GetItemType(iItemIndex);

        // At most one slot sprite stays visible, chosen by item type; the rarity sprite shows only
        // for runes, and the upgrade label starts hidden and is switched on later only for an
        // upgraded rune.
        m_CUI.ActiveUI("slot_get_sprite_rune", eItemType == CItem.e_Type.rune, false);
        m_CUI.ActiveUI("grade_sprite", eItemType == CItem.e_Type.rune, false);
        m_CUI.ActiveUI("slot_get_sprite_material", eItemType == CItem.e_Type.material, false);
        m_CUI.ActiveUI("slot_get_sprite_etc", eItemType == CItem.e_Type.etc, false);
        m_CUI.ActiveUI("slot_get_sprite_part", eItemType == CItem.e_Type.part, false);
        m_CUI.ActiveUI("slot_get_sprite_relic", eItemType == CItem.e_Type.relic, false);
        m_CUI.ActiveUI(m_CUI.SbString("slot_get_upgrade"), false, false);

        // Press and release on the item slot are routed to the detail handlers on m_CUI, and both
        // triggers carry the item index; only a rune's press trigger also carries the parent item
        // index as second data.
        m_CUI.EditButtonLinkScript("get_item_group", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("get_item_group", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("get_item_group", iItemIndex, UIButtonMessage.Trigger.OnPress);
        if (eItemType == CItem.e_Type.rune)
            m_CUI.SetUIData2("get_item_group", iParentItem, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("get_item_group", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("get_item_group", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData("get_item_group", iItemIndex, UIButtonMessage.Trigger.OnRelease);

        switch (eItemType)
        {
            case CItem.e_Type.rune:
                stRuneInfo infoRune = pItemControl.GetRuneInfo(iItemIndex);
                m_CUI.EditUISprite("slot_get_sprite_rune", infoRune.strIcon);
                m_CUI.EditUILabelText("txt_get_item_name", infoRune.iCodeName);
                m_CUI.EditUISprite("grade_sprite", m_CUI.SbString("rarity_", (byte)infoRune.eGrade));
                m_CUI.SetColor("slot_get_rarity", pAdvenceControl.GetMasteryColor((byte)infoRune.eGrade), false);

                // With a nonzero parent index the rune's option text comes from the owned item,
                // and a level above 0 shows a label such as "+3"; if the item is not found, only
                // the template data above is shown.
                if (iParentItem != 0)
                {
                    CItem item = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(iParentItem);

                    if (item != null)
                    {
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_Inven_item_stat"), m_CUI.strRuneOption(item, item.sRuneInfo));

                        if (item.btRuneLevel > 0)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("slot_get_upgrade"), true, false);
                            m_CUI.EditUILabelText(m_CUI.SbString("slot_get_upgrade"), m_CUI.SbString("+", item.btRuneLevel));
                        }
                    }
                }
                break;
            case CItem.e_Type.material:
                stMaterialInfo infoMaterial = pItemControl.GetMaterialInfo(iItemIndex);
                m_CUI.EditUISprite("slot_get_sprite_material", infoMaterial.strIcon);
                m_CUI.EditUILabelText("txt_get_item_name", infoMaterial.iCodeName);
                m_CUI.SetColor("slot_get_rarity", pAdvenceControl.GetMasteryColor(infoMaterial.btGrade), false);
                break;
            case CItem.e_Type.etc:
                stEtcInfo infoEtc = pItemControl.GetEtcInfo(iItemIndex);
                m_CUI.EditUISprite("slot_get_sprite_etc", infoEtc.strIcon);
                m_CUI.EditUILabelText("txt_get_item_name", infoEtc.iCodeName);
                m_CUI.SetColor("slot_get_rarity", pAdvenceControl.GetMasteryColor(infoEtc.btGrade), false);
                break;
            case CItem.e_Type.part:
                stPartInfo infoPart = pItemControl.GetPartInfo(iItemIndex);
                m_CUI.EditUISprite("slot_get_sprite_part", infoPart.strIcon);
                m_CUI.EditUILabelText("txt_get_item_name", infoPart.iCodeName);
                m_CUI.SetColor("slot_get_rarity", pAdvenceControl.GetMasteryColor(infoPart.btGrade), false);
                break;
            case CItem.e_Type.relic:
                stRelicInfo infoRelic = pItemControl.GetRelicInfo(iItemIndex);
                m_CUI.EditUISprite("slot_get_sprite_relic", infoRelic.strIcon);
                m_CUI.EditUILabelText("txt_get_item_name", infoRelic.iCodeName);
                m_CUI.SetColor("slot_get_rarity", pAdvenceControl.GetMasteryColor(infoRelic.btGrade), false);
                break;
        }

        // Runes hide the owned count; every other type shows the inventory count passed through
        // InsertComma, followed by localized text 10000026.
        if (eItemType == CItem.e_Type.rune)
        {
            m_CUI.ActiveUI("txt_get_item_take_num", false, false);
        }
        else
        {
            int iCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(iItemIndex);
            m_CUI.EditUILabelText("txt_get_item_take_num", m_CUI.SbString(m_CUI.InsertComma(iCount.ToString()), " ", pLangControl.GetText(10000026)));
        }

        // The coroutine's first step is a yield, so even with a delay of 0 the list is filled
        // after Start returns rather than inside it.
        StartCoroutine(InitScroll(iItemIndex, 0f));
    }

    void Update()
    {

    }

    /// <summary>
    /// Collects every place the item can come from into listMapItem (stages, then maps from
    /// GetListFirstItem, then dungeons) and renders one grid row per entry, followed by shop rows
    /// and the optional event row.
    /// </summary>
    IEnumerator InitScroll(int iItemIndex, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // The item's own drop stages form the base list; drop sets for the item returned by
        // GetParentInChild and for the one returned by GetGroupInChild are gathered into a second
        // list to be merged in below.
        List<stDropSet> listDropStage = pItemControl.GetListDropStage(iItemIndex);
        List<stDropSet> listParentDropSet = pItemControl.GetListDropStage(pItemControl.GetParentInChild(iItemIndex));
        listParentDropSet.AddRange(pItemControl.GetListDropStage(pItemControl.GetGroupInChild(iItemIndex)));
        List<stMapInfo> listFirstItemMap = pMapControl.GetListFirstItem(iItemIndex);
        foreach (stDropSet infoSet in listParentDropSet)
        {
            // Parent or group drop sets are appended only when no drop set with the same stage
            // index and map type is already listed, so shared stages are counted once.
            if (listDropStage.Exists(x => x.iIndex == infoSet.iIndex && x.btMapType == infoSet.btMapType) == false)
                listDropStage.Add(infoSet);
        }

        listParentDropSet.Clear();

        List<stMapInfo> listMapItem = new List<stMapInfo>();

        // Counts how many of the merged stages are normal and hard maps; the counts decide whether
        // stages are listed one by one or collapsed.
        int iNormalMap = 0, iHardMap = 0;
        for (int i = 0; i < listDropStage.Count; i++)
        {
            stMapInfo infoMap = pMapControl.GetMapInfo(listDropStage[i].iIndex);

            if (infoMap.eType == stMapInfo.e_Type.normal)
                iNormalMap++;
            else if (infoMap.eType == stMapInfo.e_Type.hard)
                iHardMap++;
        }

        // Large stage sets collapse into one row. With 120 or more normal stages the list gets a
        // single normal entry pointing at the user's last selected normal map, or 1010 when that
        // is 0, named by text 20001093. Because this is an else-if chain, hard stages are then not
        // listed at all. Example: 130 normal and 10 hard give one normal row; 50 normal and 80
        // hard give one hard row; 50 and 10 list all 60 stages.
        if (iNormalMap >= 120)
        {
            int iMapIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetLastSelectMap(stMapInfo.e_Type.normal);
            if (iMapIndex == 0)
                iMapIndex = 1010;

            stMapInfo infoMap = new stMapInfo();
            infoMap.iIndex = iMapIndex;
            infoMap.iCodeName = 20001093;
            infoMap.eType = stMapInfo.e_Type.normal;
            listMapItem.Add(infoMap);
        }
        else if (iHardMap >= 75)
        {
            int iMapIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetLastSelectMap(stMapInfo.e_Type.hard);
            if (iMapIndex == 0)
                iMapIndex = 501010;

            stMapInfo infoMap = new stMapInfo();
            infoMap.iIndex = iMapIndex;
            infoMap.iCodeName = 20001094;
            infoMap.eType = stMapInfo.e_Type.hard;
            listMapItem.Add(infoMap);
        }
        else
        {
            // Below both thresholds every normal or hard stage gets its own entry in drop-set
            // order; other map types are handled later, by type.
            for (int i = 0; i < listDropStage.Count; i++)
            {
                stMapInfo infoMap = pMapControl.GetMapInfo(listDropStage[i].iIndex);

                if ((infoMap.eType == stMapInfo.e_Type.normal || infoMap.eType == stMapInfo.e_Type.hard))
                    listMapItem.Add(infoMap);
            }
        }

        // Maps from GetListFirstItem are added only when no listed entry has the same index and
        // the map is not yet cleared, meaning there is no clear record or the recorded result is
        // F.
        if (listFirstItemMap.Count > 0)
        {
            for (int i = 0; i < listFirstItemMap.Count; i++)
            {
                bool bFind = false;
                for (int j = 0; j < listMapItem.Count; j++)
                {
                    if (listFirstItemMap[i].iIndex == listMapItem[j].iIndex)
                    {
                        bFind = true;
                        break;
                    }
                }

                if (bFind == false)
                {
                    stClearMapInfo infoClear = pMapControl.GetClearMap(listFirstItemMap[i].iIndex);
                    if (infoClear == null || infoClear.eMapResult == CUserInfo.e_MapResult.F)
                        listMapItem.Add(listFirstItemMap[i]);
                }
            }
        }

        // Drop sets whose map lookup yields index 0 or a day_of_week map are resolved through the
        // set's own btMapType to a representative dungeon entry. Each entry is added through
        // AddListItemUnique, so a type reached from several drop sets appears once.
        for (int i = 0; i < listDropStage.Count; i++)
        {
            stMapInfo infoMap = pMapControl.GetMapInfo(listDropStage[i].iIndex);
            if (infoMap.iIndex == 0 || infoMap.eType == stMapInfo.e_Type.day_of_week)
            {
                stMapInfo.e_Type eType = (stMapInfo.e_Type)listDropStage[i].btMapType;

                switch (eType)
                {
                    // Picks the day_of_week dungeon whose usZoneNo equals the server's DayOfWeek,
                    // where Sunday is 0 and Saturday 6; if none matches, nothing is added.
                    case stMapInfo.e_Type.day_of_week:
                        System.DateTime svrDOW = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                        List<stMapInfo> listDOW = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week);

                        for (int j = 0; j < listDOW.Count; j++)
                        {
                            if (listDOW[j].usZoneNo == (ushort)svrDOW.DayOfWeek)
                            {
                                AddListItemUnique(listMapItem, listDOW[j]);
                                break;
                            }
                        }
                        break;
                    case stMapInfo.e_Type.challenge:
                        List<stMapInfo> listChallenge = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.challenge);
                        if (listChallenge.Count > 0)
                            AddListItemUnique(listMapItem, listChallenge[0]);
                        break;
                    case stMapInfo.e_Type.boss:
                        List<stMapInfo> listBoss = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.boss);
                        if (listBoss.Count > 0)
                            AddListItemUnique(listMapItem, listBoss[0]);
                        break;
                    case stMapInfo.e_Type.mirror:
                        List<stMapInfo> listMirror = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.mirror);
                        if (listMirror.Count > 0)
                            AddListItemUnique(listMapItem, listMirror[0]);
                        break;
                    // PvP always resolves to the fixed map 1070001.
                    case stMapInfo.e_Type.pvp:
                        stMapInfo infoPvp = pMapControl.GetMapInfo(1070001);
                        AddListItemUnique(listMapItem, infoPvp);
                        break;
                    // Illusion dungeons are picked by position using the server's DayOfWeek, so a
                    // day past the end of the sorted list adds nothing. Example: with five
                    // entries, Sunday to Thursday (0 to 4) get a row and Friday and Saturday do
                    // not.
                    case stMapInfo.e_Type.illusion:
                        System.DateTime svrIlluse = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                        List<stMapInfo> listIlluse = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.illusion);
                        if (listIlluse.Count > (int)svrIlluse.DayOfWeek)
                            AddListItemUnique(listMapItem, listIlluse[(int)svrIlluse.DayOfWeek]);
                        break;
                    case stMapInfo.e_Type.gold:
                        List<stMapInfo> listGold = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.gold);
                        if (listGold.Count > 0)
                            AddListItemUnique(listMapItem, listGold[0]);
                        break;
                    case stMapInfo.e_Type.exp:
                        List<stMapInfo> listExp = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.exp);
                        if (listExp.Count > 0)
                            AddListItemUnique(listMapItem, listExp[0]);
                        break;

                    // Time bosses are listed only when the boss map has an entry in dicDropStage
                    // and that entry's viewable drop set contains this item index.
                    case stMapInfo.e_Type.time:
                        List<stMapInfo> listBossInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.boss, stMapInfo.e_Type.time);
                        if (listBossInfo.Count > 0)
                        {
                            for (int j = 0; j < listBossInfo.Count; j++)
                            {
                                if (pItemControl.dicDropStage.ContainsKey(listBossInfo[j].iIndex) == false)
                                    continue;

                                List<int> listViewItem = new List<int>();
                                listViewItem.AddRange(pItemControl.dicDropStage[listBossInfo[j].iIndex].GetViewDropSet());

                                bool bFind = false;
                                for (int k = 0; k < listViewItem.Count; k++)
                                {
                                    if (listViewItem[k] == iItemIndex)
                                    {
                                        bFind = true;
                                        break;
                                    }
                                }

                                if (bFind)
                                    AddListItemUnique(listMapItem, listBossInfo[j]);
                            }
                        }
                        break;
                }
            }
        }

        GameObject uiListElement = (GameObject)ResourceSwitcher.Load("Prefabs/UI/get_item_map_element");
        GameObject uiPanel = null;

        for (int i = 0; i < listMapItem.Count; i++)
        {
            // Rows are addressed by index from 0. An element is instantiated under
            // get_item_receive_grid, with the index passed as its suffix, only when no element for
            // that index exists yet, so earlier rows are reused and refilled.
            if (m_CUI.GetUI(m_CUI.SbString("get_item_map_element(Clone)", i)) == null)
            {
                uiPanel = (GameObject)GameObject.Instantiate(uiListElement);
                m_CUI.AddDynamicUI(uiPanel.transform, "get_item_receive_grid", i.ToString());
            }

            // Day_of_week and illusion rows use fixed name texts instead of the map's own code
            // name.
            int iCodeName = listMapItem[i].iCodeName;

            if (listMapItem[i].eType == stMapInfo.e_Type.day_of_week)
                iCodeName = 20000587;
            else if (listMapItem[i].eType == stMapInfo.e_Type.illusion)
                iCodeName = 10000153;

            m_CUI.EditUILabelText(m_CUI.SbString("txt_get_map_name", i), iCodeName);

            // The difficulty label is shown only on normal and hard rows and is hidden on all
            // others, because a reused element may still have it switched on.
            if (listMapItem[i].eType == stMapInfo.e_Type.normal)
            {
                m_CUI.ActiveUI(m_CUI.SbString("txt_get_item_type", i), true, false);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_get_item_type", i), 20000771);
            }
            else if (listMapItem[i].eType == stMapInfo.e_Type.hard)
            {
                m_CUI.ActiveUI(m_CUI.SbString("txt_get_item_type", i), true, false);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_get_item_type", i), 20000772);
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("txt_get_item_type", i), false, false);
            }

            // Both branches link the button to EH_btn_select_map with the row's map info as data.
            // Only normal and hard stages can be disabled, through CheckOpenStage; dungeon rows
            // stay enabled, and their rank and player checks happen in the click handler.
            if (listMapItem[i].eType == stMapInfo.e_Type.normal || listMapItem[i].eType == stMapInfo.e_Type.hard)
            {
                m_CUI.ActiveUI(m_CUI.SbString("Btn_go_map", i), true, false);
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btn_go_map", i), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btn_go_map", i), "EH_btn_select_map", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString("Btn_go_map", i), listMapItem[i], UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btn_go_map", i), pMapControl.CheckOpenStage(listMapItem[i].iIndex), false);
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("Btn_go_map", i), true, false);
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btn_go_map", i), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btn_go_map", i), "EH_btn_select_map", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString("Btn_go_map", i), listMapItem[i], UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btn_go_map", i), true, false);
            }
        }

        // Shop rows continue the numbering after the map rows. Example: with 3 map rows and 2 shop
        // tabs, the tabs use rows 3 and 4, and iCount becomes 5.
        int iCount = listMapItem.Count;
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        List<e_PriceType> listShop = pShopControl.GetShopTabSlotList(iItemIndex);

        for (int i = iCount; i < listShop.Count + iCount; i++)
        {
            if (m_CUI.GetUI(m_CUI.SbString("get_item_map_element(Clone)", i)) == null)
            {
                uiPanel = (GameObject)GameObject.Instantiate(uiListElement);
                m_CUI.AddDynamicUI(uiPanel.transform, "get_item_receive_grid", i.ToString());
            }

            // A price type not covered by the switch keeps the same name text as gold.
            int iNameID = 10000306;
            e_PriceType eType = listShop[i - iCount];

            switch (eType)
            {
                case e_PriceType.gold:
                    iNameID = 10000306;
                    break;
                case e_PriceType.cash:
                    iNameID = 10000307;
                    break;
                case e_PriceType.honer:
                    iNameID = 10000308;
                    break;
                case e_PriceType.winner:
                    iNameID = 10000309;
                    break;
                case e_PriceType.challenge:
                    iNameID = 10000310;
                    break;
            }

            // Line breaks in the localized name are replaced with spaces so the name shows on one
            // line of the row label.
            string strName = pLangControl.GetText(iNameID).Replace('\n', ' ');

            m_CUI.EditUILabelText(m_CUI.SbString("txt_get_map_name", i), strName);
            m_CUI.ActiveUI(m_CUI.SbString("txt_get_item_type", i), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("Btn_go_map", i), true, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btn_go_map", i), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btn_go_map", i), "EH_btn_select_shop", UIButtonMessage.Trigger.OnClick);
            // The stored price type is what EH_btn_select_shop reads back on click.
            m_CUI.SetUIData(m_CUI.SbString("Btn_go_map", i), listShop[i - iCount], UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btn_go_map", i), true, false);
        }
        iCount += listShop.Count;

        // One specific item index gets an extra row after the shop rows, wired to EH_btn_GoEvent
        // on m_CUI. No button data is set for it, so it bypasses this component's handlers.
        if (iItemIndex == 500026)
        {
            int iUnit = iCount;

            if (m_CUI.GetUI(m_CUI.SbString("get_item_map_element(Clone)", iUnit)) == null)
            {
                uiPanel = (GameObject)GameObject.Instantiate(uiListElement);
                m_CUI.AddDynamicUI(uiPanel.transform, "get_item_receive_grid", iUnit.ToString());
            }

            m_CUI.EditUILabelText(m_CUI.SbString("txt_get_map_name", iUnit), 20001618);
            m_CUI.ActiveUI(m_CUI.SbString("txt_get_item_type", iUnit), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("Btn_go_map", iUnit), true, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btn_go_map", iUnit), m_CUI, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btn_go_map", iUnit), "EH_btn_GoEvent", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btn_go_map", iUnit), true, false);

            iCount++;
        }

        // The empty label shows only when no map, shop or event row was added.
        m_CUI.ActiveUI("txt_get_item_empty", iCount == 0, false);

        // Bounds and grid layout are refreshed only after all rows exist, so the scroll view
        // matches the final row count.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("get_item_receive_panel", 0f));
        m_CUI.SetUIGridRepositionNow("get_item_receive_grid", true);
    }

    /// <summary>
    /// Handles a Btn_go_map click. The data is the clicked GameObject, whose name is used to fetch
    /// the stMapInfo stored by InitScroll; a button with no stored data is ignored.
    /// </summary>
    void EH_btn_select_map(System.Object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stMapInfo infoMap = (stMapInfo)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // Normal and hard stages skip the rank and player checks and go straight to the play-ready
        // screen with iSelectMap set.
        if(infoMap.eType == stMapInfo.e_Type.normal || infoMap.eType == stMapInfo.e_Type.hard)
        {
            CSingleton<CClient>.Instance.pGameMode.iSelectMap = infoMap.iIndex;
            m_CUI.EH_btn_GoPlayReady();
            return;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Other maps are blocked when a nonzero rank limit is above the hunter rank, or when the
        // user has fewer characters than btLimitPlayer; the map's explanation text is then shown
        // for 2 seconds. Example: limit 20 with rank 15 blocks, while a limit of 0 never blocks by
        // rank.
        if ((infoMap.sLimitRank != 0 && pUserInfo.sHunterRank < infoMap.sLimitRank) ||
            pUserInfo.lstCharacter.Count < infoMap.btLimitPlayer)
        {
            CSystemMessageControl pSysControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            pSysControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLangControl.GetText(infoMap.iCodeExplain));
            return;
        }

        // Dungeon types open their own screens. Gold, exp and illusion first set iSelectMap from
        // the sorted dungeon list, taking the first entry or, for illusion, the entry at the
        // server's DayOfWeek, the same pick InitScroll made. All boss-category maps open the time
        // dungeon screen.
        switch (infoMap.eCategory)
        {
            case stMapInfo.e_Category.dungeon:
                stMapInfo.e_Type eType = infoMap.eType;
                CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

                List<stMapInfo> listMap = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, eType);

                switch (eType)
                {
                    case stMapInfo.e_Type.day_of_week:
                        m_CUI.EH_btn_GoDayOfWeek();
                        break;
                    case stMapInfo.e_Type.challenge:
                        m_CUI.EH_btn_GoChallengeList();
                        break;
                    case stMapInfo.e_Type.gold:
                        CSingleton<CClient>.Instance.pGameMode.iSelectMap = listMap[0].iIndex;
                        m_CUI.EH_btn_GoChallengeReady();
                        break;
                    case stMapInfo.e_Type.exp:
                        CSingleton<CClient>.Instance.pGameMode.iSelectMap = listMap[0].iIndex;
                        m_CUI.EH_btn_GoChallengeReady();
                        break;
                    case stMapInfo.e_Type.illusion:
                        System.DateTime svrDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                        CSingleton<CClient>.Instance.pGameMode.iSelectMap = listMap[(int)svrDate.DayOfWeek].iIndex;
                        m_CUI.EH_btn_GoChallengeReady();
                        break;
                    case stMapInfo.e_Type.boss:
                        m_CUI.EH_btn_GoBoss();
                        break;
                    case stMapInfo.e_Type.mirror:
                        m_CUI.EH_btn_GoMirror();
                        break;
                    case stMapInfo.e_Type.pvp:
                        m_CUI.EH_btn_GoPvp();
                        break;
                }
                break;
            case stMapInfo.e_Category.boss:
                m_CUI.EH_btn_GoTimeDungeon();
                break;
        }
    }

    /// <summary>
    /// Turns the price type stored on the clicked shop row into the matching shop screen on m_CUI;
    /// a missing value or a type not covered by the switch does nothing.
    /// </summary>
    void EH_btn_select_shop(System.Object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        e_PriceType eShopTab = (e_PriceType)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        switch (eShopTab)
        {
            case e_PriceType.gold:
                m_CUI.EH_btn_GoShopGold();
                break;
            case e_PriceType.cash:
                m_CUI.EH_btn_GoShopCash();
                break;
            case e_PriceType.honer:
                m_CUI.EH_btn_GoShopHoner();
                break;
            case e_PriceType.winner:
                m_CUI.EH_btn_GoShopWinner();
                break;
            case e_PriceType.challenge:
                m_CUI.EH_btn_GoShopChallenge();
                break;
        }
    }

    /// <summary>
    /// Appends the item unless the list already holds an entry with the same index, or one with the
    /// same type and code name. Example: two day_of_week maps with different indices but the same
    /// type and code name give a single entry, so repeated drop sets do not add duplicate dungeon
    /// rows.
    /// </summary>
    private void AddListItemUnique(List<stMapInfo> lst, stMapInfo item)
    {
        bool bFind = false;

        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i].iIndex == item.iIndex)
            {
                bFind = true;
                break;
            }
            else if (lst[i].eType == item.eType && lst[i].iCodeName == item.iCodeName)
            {
                bFind = true;
                break;
            }
        }

        if (!bFind)
            lst.Add(item);
    }
}
