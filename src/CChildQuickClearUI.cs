/*
 * Builds and fills a popup listing hard-mode hunt stages. Each stage gets its clear mark, daily
 * try counter, reward item icon and a quick-clear button. Start attaches or re-registers the popup
 * and then launches the InitScroll coroutine. InitScroll creates rows of up to five stage elements
 * and binds their buttons to handlers on the shared m_CUI object. It then scrolls the list to a
 * position derived from another map list's scroll offset. RefreshTryCountUI recomputes one
 * element's lock, counter text and background colour from the map control's clear records and
 * daily try count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildQuickClearUI : CChildUI 
{

    /// <summary>
    /// Prefix passed to SbString together with a map index to build the name of each per-stage
    /// widget, so widgets of different stages never share a name.
    /// </summary>
    string m_strIndex = "quick";

    void OnDestroy()
    {
    }

	// Use this for initialization
	void Awake () 
    {
	}

    /// <summary>
    /// The popup prefab is created only when no instance is found, so reopening reuses the existing
    /// one and only updates its child ID. In both cases the close button is rewired and the list
    /// rebuilt.
    /// </summary>
    public void Start()
    {
        if (!m_CUI.GetUI("demong3_quick_clear_set(Clone)"))
        {
            GameObject pGoSub = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_quick_clear_set"));
            // The new instance is parented under the "Anchor" widget and registered as a popup
            // tagged quickClear, which is what the close button's RemovePopupUI call acts on.
            m_CUI.AddDynamicUI(pGoSub.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(pGoSub.name, CChildUI.EChildID.quickClear);
        }
        else m_CUI.SetPopupChildID("demong3_quick_clear_set(Clone)", CChildUI.EChildID.quickClear);
        m_CUI.EditButtonLinkScript("Btt_close_quick_clear_set", m_CUI, UIButtonMessage.Trigger.OnClick);               // 클릭
        m_CUI.EditButtonLinkFunction("Btt_close_quick_clear_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);          // 클릭
        // The list is built in a coroutine rather than inline. With a zero delay it still waits on
        // WaitForSeconds before touching the grid.
        StartCoroutine(InitScroll(0.0f));
    }

    /// <summary>
    /// Always reports that this child did not handle the escape input.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Comparator for List.Sort that orders maps by ascending iCalcOrderZoneMapSubNo. For example,
    /// values 7 and 3 give 4, which places the second map first.
    /// </summary>
    public static int SortByOrder(stMapInfo a, stMapInfo b)
    {
        return (a.iCalcOrderZoneMapSubNo - b.iCalcOrderZoneMapSubNo); 
    }

    /// <summary>
    /// Fills the grid and then positions the scroll view. Elements that already exist are reused
    /// and only their contents and bindings are rewritten, so running it again on an existing popup
    /// does not duplicate widgets.
    /// </summary>
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // Without the grid there is nowhere to parent rows, so the whole build is skipped,
        // including the scroll positioning.
        if (null == m_CUI.GetUI("select_quick_clear_grid"))
        {
            yield break;
        }

        // The element prefab is loaded once here and instantiated per stage only when that stage's
        // element is missing.
        GameObject prTD = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_quick_clear_element");

        GameObject pNewColume = null;

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CMapControl pMapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        List<stMapInfo> listMapInfo = pMapCtrl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.hunt, stMapInfo.e_Type.hard);

        listMapInfo.Sort(CChildQuickClearUI.SortByOrder);

        // Tracks the zone of the most recent open stage. It starts at zone 1, so a locked first
        // stage outside zone 1 stops the list before any element is made.
        ushort usProgressZone = 1;

        int iTotalCount = 0;
        int iRecordCount = 0;
        int iColumCount = 0;

        for (int i = 0; i < listMapInfo.Count; ++i)
        {
            stMapInfo pMapInfo = listMapInfo[i];
            int key = pMapInfo.iIndex;
            bool bCheckOpen = pMapCtrl.CheckOpenStage(pMapInfo.iIndex);
            // A stage counts as open when its own open check passes. Failing that, it counts as
            // open when it names an unlocking map (iOpenMap not 0) and that map has been cleared.
            if (!bCheckOpen)              //  스테이지 오픈 조건은 2 가지 경우의수가 잇다. 기본이 되는 스테이지 오픈이 false (이전꺼 클리어 해야함)
                if (pMapInfo.iOpenMap != 0)       // 오픈되는 스테이지가 설정되있는 경우를 나눠서 생각해준다.(잠겨잇는 스테이지)
                    bCheckOpen = pMapCtrl.CheckStageClear(pMapInfo.iOpenMap);

            if (bCheckOpen == true)
                usProgressZone = pMapInfo.usZoneNo;

            // Listing stops at the first stage whose zone differs from the latest open zone. For
            // example, with zone 1 open, zone 1 locked and then zone 2 locked, the loop breaks on
            // the zone 2 stage. If that zone 2 stage were open, the zone would advance to 2 and
            // the listing would continue.
            if (usProgressZone != pMapInfo.usZoneNo)
                break;

            // A new row starts every five stages. iTotalCount 0 gives row 1 and 5 gives row 2, and
            // iColumCount resets so elements go to slot0 through slot4 of that row.
            if ((iTotalCount) % 5 == 0)
            {
                iRecordCount++;
                iColumCount = 0;
                if (!m_CUI.GetUI(m_CUI.SbString("demong3_quick_clear_slot(Clone)", iRecordCount)))
                {
                    GameObject child = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_quick_clear_slot"));

                    m_CUI.AddDynamicUI(child.transform, "select_quick_clear_grid", iRecordCount.ToString());
                }
                // The row caption takes the continent code of the first stage placed in that row.
                m_CUI.EditUILabelText(m_CUI.SbString("txt_quick_area", iRecordCount), pMapInfo.iCodeContinent);
            }

            iTotalCount++;
            iColumCount++;

            // Elements are keyed by map index, so the same stage always maps to the same widget
            // names.
            if (!m_CUI.GetUI(m_CUI.SbString("demong3_quick_clear_element(Clone)", m_strIndex, key)))
            {
                pNewColume = (GameObject)GameObject.Instantiate(prTD);
                m_CUI.AddDynamicUI(pNewColume.transform, m_CUI.SbString("slot", iColumCount - 1, iRecordCount), m_CUI.SbString(m_strIndex, key));
            }
            //3단계 이름 변경
            m_CUI.EditUILabelText(m_CUI.SbString("txt_quick_clear_name", m_strIndex, key), pMapInfo.iCodeName);


            stClearMapInfo pClearInfo = pMapCtrl.GetClearMap(pMapInfo.iIndex);
            // A stage with no clear record is treated as result F, and only S shows the clear
            // mark.
            CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;
            if (pClearInfo != null)
                eMapResult = pClearInfo.eMapResult;

            //3단계 클리어 마크 부착
            m_CUI.ActiveUI(m_CUI.SbString("quick_clear_nm", m_strIndex, key), eMapResult == CUserInfo.e_MapResult.S);

            //3단계 클리어 횟수 UI 갱신
            RefreshTryCountUI(key);

            // Every listed stage must have an entry in dicDropStage, otherwise the dictionary
            // indexer throws. Its view drop set must hold at least two items, because index 1 is
            // the reward shown.
            List<int> listViewDropSet = pItemControl.dicDropStage[pMapInfo.iIndex].GetViewDropSet();
            CItem.e_Type eType = pItemControl.GetItemType(listViewDropSet[1]);

            // All seven icon widgets are toggled off or on by item type. Group items and any other
            // type leave all of them hidden until the switch below.
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_grade", m_strIndex, key),  eType == CItem.e_Type.rune);
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_rune",m_strIndex, key),     eType == CItem.e_Type.rune);
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_material",m_strIndex, key), eType == CItem.e_Type.material);
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_etc",m_strIndex, key),      eType == CItem.e_Type.etc);
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_part",m_strIndex, key),     eType == CItem.e_Type.part);
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_relic",m_strIndex, key),    eType == CItem.e_Type.relic);
            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_char",m_strIndex, key),     eType == CItem.e_Type.character);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, key), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, key), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            // The reward item id is stored on both the press and release bindings so the detail
            // handlers receive it.
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, key), listViewDropSet[1], UIButtonMessage.Trigger.OnPress);

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, key), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, key), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, key), listViewDropSet[1], UIButtonMessage.Trigger.OnRelease);



            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_quick_clear",m_strIndex, key),  m_CUI, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_quick_clear",m_strIndex, key),  "EH_btn_AutoClearStage", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_quick_clear",m_strIndex, key),  pMapInfo.iIndex, UIButtonMessage.Trigger.OnClick);


            // Event bonus tries for this map type, rounded down. For example, an event value of
            // 2.7 adds 2.
            int iAddCount = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)pMapInfo.eType));
            // The second data value is the daily try allowance, 3 plus the bonus, so a bonus of 2
            // passes 5 alongside the map index.
            m_CUI.SetUIData2(m_CUI.SbString("Btt_quick_clear",m_strIndex, key),  3 + iAddCount, UIButtonMessage.Trigger.OnClick);
            
     
            // Sets the icon from the item's info and tints the rarity frame by its grade. Rune
            // items also set the grade sprite to "rarity_" followed by the grade number. Types not
            // handled here keep the rarity colour unchanged.
            switch (eType)
            {
                case CItem.e_Type.rune:
                    {
                        stRuneInfo pInfo = pItemControl.GetRuneInfo(listViewDropSet[1]);
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_rune", m_strIndex, key), pInfo.strIcon);                        
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor((byte)pInfo.eGrade));
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_grade", m_strIndex, key), m_CUI.SbString("rarity_" , (byte)pInfo.eGrade));
                    }  break;
                case CItem.e_Type.material:
                    {
                        stMaterialInfo pInfo = pItemControl.GetMaterialInfo(listViewDropSet[1]);
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_material", m_strIndex, key), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor(pInfo.btGrade));
                    }  break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo pInfo = pItemControl.GetEtcInfo(listViewDropSet[1]);
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_etc",m_strIndex, key), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor(pInfo.btGrade));
                    }  break;
                case CItem.e_Type.part:
                    {
                        stPartInfo pInfo = pItemControl.GetPartInfo(listViewDropSet[1]);
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_part", m_strIndex, key), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor(pInfo.btGrade));
                    }  break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo pInfo = pItemControl.GetRelicInfo(listViewDropSet[1]);
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_relic", m_strIndex, key), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor(pInfo.btGrade));
                    }  break;
                case CItem.e_Type.character:
                    {
                        stItemChaInfo pInfo = pItemControl.GetItemChaInfo(listViewDropSet[1]);
                        m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_char", m_strIndex, key), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor(pInfo.btGrade));
                    }  break;
                // Group items have no icon slot of their own. The first icon widget whose atlas
                // contains the icon name is switched on and used. If no atlas has it, the slot
                // shows only the rarity colour.
                case CItem.e_Type.group:
                    {
                        stGroupInfo pInfo = pItemControl.GetGroupInfo(listViewDropSet[1]);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_rarity", m_strIndex, key), pAdvanceControl.GetMasteryColor(pInfo.btGrade));
                        if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString( "reward_item_slot_sprite_rune", m_strIndex, key), pInfo.strIcon))
                        {
                            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_rune", m_strIndex, key), true);
                            m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_rune", m_strIndex, key), pInfo.strIcon);
                        }
                        else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString( "reward_item_slot_sprite_material",m_strIndex, key), pInfo.strIcon))
                        {
                            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_material", m_strIndex, key), true);
                            m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_material", m_strIndex, key), pInfo.strIcon);
                        }
                        else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString( "reward_item_slot_sprite_etc", m_strIndex, key), pInfo.strIcon))
                        {
                            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_etc", m_strIndex, key), true);
                            m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_etc", m_strIndex, key), pInfo.strIcon);
                        }
                        else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString( "reward_item_slot_sprite_part",m_strIndex, key), pInfo.strIcon))
                        {
                            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_part", m_strIndex, key), true);
                            m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_part", m_strIndex, key), pInfo.strIcon);
                        }
                        else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString( "reward_item_slot_sprite_relic", m_strIndex, key), pInfo.strIcon))
                        {
                            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_relic", m_strIndex, key), true);
                            m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_relic", m_strIndex, key), pInfo.strIcon);
                        }
                        else if (null != m_CUI.GetUISpriteDataAtlas(m_CUI.SbString( "reward_item_slot_sprite_char", m_strIndex, key), pInfo.strIcon))
                        {
                            m_CUI.ActiveUI(m_CUI.SbString( "reward_item_slot_sprite_char", m_strIndex, key), true);
                            m_CUI.EditUISprite(m_CUI.SbString( "reward_item_slot_sprite_char", m_strIndex, key), pInfo.strIcon);
                        }
                    }
                    break;
            }
        }

        // Repositioning runs once after all rows exist so the grid lays them out in one pass.
        m_CUI.SetUIGridRepositionNow("select_quick_clear_grid");

        Vector3 v3OffSet = m_CUI.GetLocalPosition("map_select_list_Panel") * -1.0f;
        int iChildCount = m_CUI.GetUIGridChildCount("map_select_list_grid");
        int iCellWidth = (int)m_CUI.GetUIGridCellWidth("map_select_list_grid");
     
        // Estimates which column of the map select list is centred. With 10 children, a width of
        // 200 and an offset of 700: (700-100)=600, then 2000-600=1400, then 1400/200=7, giving
        // 10-7=3. Integer division truncates partial cells.
        int iSelectMapSlot = iChildCount - ((iCellWidth * iChildCount) - (int)(v3OffSet.x - (iCellWidth * 0.5f))) / iCellWidth;

        iCellWidth = (int)m_CUI.GetUIGridCellWidth("select_quick_clear_grid");
 
        Vector3 v3LastPos =  m_CUI.GetUIScrollViewLastPos("select_quick_clear_Panel");
        // The quick clear view is moved left by that slot count times its own cell width. For
        // example, slot 3 with a width of 300 gives x = -900.
        v3LastPos.x = iSelectMapSlot * iCellWidth * -1.0f;
        m_CUI.SetUIScrollViewLastPos("select_quick_clear_Panel", v3LastPos); 

        // Forcing the bounds restriction pulls the view back when the computed position lies past
        // the content, such as a slot beyond the last row.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_quick_clear_Panel", 0f));
    }

    // Reset try count;
    public void RefreshTryCountUI(int iKey)
    {
        // Called for each element during the build. It expects iKey to be a map index known to the
        // map control and the element with that key to exist, because the map info is used without
        // a null check.
        CMapControl pMapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo pMapInfo = pMapCtrl.GetMapInfo(iKey);

        stClearMapInfo pClearInfo = pMapCtrl.GetClearMap(pMapInfo.iIndex);
        CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;

        if (pClearInfo != null)
            eMapResult = pClearInfo.eMapResult;

        CLanguageControl pLanguageCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        int iAddTryCnt = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)pMapInfo.eType));
        CShopControl   pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem     pShopItemInfo = pShopCtrl.GetShopItemInfo(706);

        bool bHardMode = false;

        // True when a hard stage has used at least its full allowance today. For example, 3 base
        // tries plus 1 bonus against 4 used counts as exhausted.
        if (pMapInfo.eType == stMapInfo.e_Type.hard)
        {
            if (iAddTryCnt + pMapInfo.btTryCount <= pMapCtrl.GetDayTryCount(pMapInfo.iIndex))
                bHardMode = true;
        }

        bool bHardCompl = false;
        if (pMapInfo.eType == stMapInfo.e_Type.hard)
        {
            if (iAddTryCnt + pMapInfo.btTryCount <= pMapCtrl.GetDayTryCount(pMapInfo.iIndex))
                bHardCompl = true;
        }

        //3단계 잠금 클리어,    
        m_CUI.ActiveUI(m_CUI.SbString("quick_clear_stage_lock", m_strIndex, iKey), eMapResult != CUserInfo.e_MapResult.S && (bHardMode == false));

        //3단계 카운터 표시 및 초기화
        string strTryCnt = m_CUI.SbString(iAddTryCnt + pMapInfo.btTryCount, pLanguageCtrl.GetText(20001115));

        // Shows the remaining tries over the total. With 3 base tries, 1 bonus and 2 used, the
        // label reads "2/4".
        m_CUI.EditUILabelText(m_CUI.SbString("quick_clear_nm", m_strIndex, iKey), m_CUI.SbString(iAddTryCnt + pMapInfo.btTryCount - pMapCtrl.GetDayTryCount(pMapInfo.iIndex),"/"  , pMapInfo.btTryCount + iAddTryCnt));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_quick_clear_slot", m_strIndex, iKey), strTryCnt);

        // The background colour is reset first so gray from an earlier refresh does not persist
        // after the stage reaches S.
        m_CUI.RevertOriginalColor(m_CUI.SbString("quick_clear_slot_bg", m_strIndex, iKey));
        
        if(eMapResult != CUserInfo.e_MapResult.S)
        m_CUI.SetColor(m_CUI.SbString("quick_clear_slot_bg", m_strIndex, iKey), Color.gray);

        // An exhausted hard stage replaces the counter text with text id 20000698, and
        // m_ColorReset overrides any gray applied above.
        if (pMapInfo.eType == stMapInfo.e_Type.hard)
        {
            if (iAddTryCnt + pMapInfo.btTryCount <= pMapCtrl.GetDayTryCount(pMapInfo.iIndex))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_quick_clear_slot", m_strIndex, iKey), 20000698);
                m_CUI.SetColor(m_CUI.SbString("quick_clear_slot_bg", m_strIndex, iKey), m_ColorReset);
            }
        } 
    }

	/// <summary>
	/// Background tint applied to a hard stage whose daily tries are used up.
	/// </summary>
	Color m_ColorReset = new Color(00.0f, 1f, 1f, 0.5176471f);

}
