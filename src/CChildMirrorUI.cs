/*
 * Builds the mirror-dungeon popup: Start loads or reuses the popup, links its close button and
 * starts InitScroll, which picks three distinct mirror characters from a daily seed and creates
 * one button per character. Each character button calls EH_btn_MirrorList, which highlights that
 * character and fills a second grid with its mirror maps, lock state and star grades.
 * m_lstCharacter is the state the two share: InitScroll fills it and EH_btn_MirrorList reads it to
 * toggle the selection sprites, so InitScroll must run before any handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildMirrorUI : CChildUI
{
    /// <summary>
    /// Numbers of the characters shown in the top grid. Each value is used both as a zone number,
    /// to match maps, and as a character number, to fetch the icon.
    /// </summary>
    List<int> m_lstCharacter = new List<int>();

    public CChildMirrorUI() : base()
    {
    }
    /**********************************************************************/
    void OnDestroy()
    {
    }
    /**********************************************************************/
    void Awake()
    {
    }
    /**********************************************************************/
    void Start()
    {
        // Unity appends "(Clone)" to instantiated objects, so a hit here means the popup already
        // exists; it is then reused, and only its child ID is set again.
        if (m_CUI.GetUI("demong_dungeon_mirror_set(Clone)") == null)
        {
            GameObject loadUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_mirror_set"));
            m_CUI.AddDynamicUI(loadUI.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(loadUI.name, EChildID.mirror);
        }
        else
        {
            m_CUI.SetPopupChildID("demong_dungeon_mirror_set(Clone)", EChildID.mirror);
        }

        // The close button is routed to m_CUI, so RemovePopupUI runs on the shared UI object
        // rather than on this child.
        m_CUI.EditButtonLinkScript("Btt_close_dungeon_mirror_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_dungeon_mirror_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        // Even with a zero delay, the coroutine yields once before building, so Start returns
        // first.
        StartCoroutine(InitScroll(0.0f));
    }
    /**********************************************************************/
    public override bool Escape()
    {
        return false;
    }
    /**********************************************************************/
    void Update()
    {
    }
    /**********************************************************************/
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // Without the grid nothing is built, and m_lstCharacter keeps whatever it held before.
        if (m_CUI.GetUI("select_dungeon_mirror_grid") == null) { yield break; }

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        GameObject loadObj = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_dungeon_mirror");
        GameObject newColume = null;

        System.DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        // The server time becomes a 14-digit number YYYYMMDDhhmmss; multiplying by 0.000001 and
        // truncating to int later leaves YYYYMMDD, so the seed changes once per day.
        long year = long.Parse(serverTime.ToString("yyyyMMddHHmmss"));

        m_lstCharacter.Clear();

        int iWhileCount = 0;
        // Duplicates are skipped but iWhileCount still advances, so each retry adds another 100 to
        // the seed and draws a new random number until three distinct characters are found.
        while (m_lstCharacter.Count < 3)
        {
            int iKeyNumber = CSingleton<CRandomTable>.Instance.GetRandomNumber((int)(year * 0.000001 + (iWhileCount * 100)));
            // The modulo maps the random number onto a position in the mirror character list; for
            // example, key 1234 with 5 characters gives position 4, which GetMirrorCharacterIndex
            // then turns into the real character number.
            int iCharacterNo = (iKeyNumber % (int)mapControl.GetMirrorCharacterCount());
            iCharacterNo = mapControl.GetMirrorCharacterIndex(iCharacterNo);
            if (m_lstCharacter.Exists(delegate(int value) { return iCharacterNo == value; }) == false)
            {
                m_lstCharacter.Add(iCharacterNo);
            }
            ++iWhileCount;
        }

        List<stMapInfo> lstMapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.mirror);
        bool bPushButton = false;
        for (int iIndex = 0; iIndex < m_lstCharacter.Count; ++iIndex)
        {
            int iZoneNo = (int)m_lstCharacter[iIndex];
            // An element is only instantiated when none with this zone suffix exists, so reopening
            // the popup reuses the existing entries.
            if (m_CUI.GetUI(m_CUI.SbString("element_dungeon_mirror(Clone)", iZoneNo)) == null)
            {
                newColume = Instantiate(loadObj) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, "select_dungeon_mirror_grid", iZoneNo.ToString());
            }

            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_dungeon_mirror", iZoneNo), true, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dungeon_mirror", iZoneNo), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dungeon_mirror", iZoneNo), "EH_btn_MirrorList", UIButtonMessage.Trigger.OnClick);
            // The zone number stored as click data is what EH_btn_MirrorList reads back to know
            // which character was picked.
            m_CUI.SetUIData(m_CUI.SbString("Btt_dungeon_mirror", iZoneNo), (object)iZoneNo, UIButtonMessage.Trigger.OnClick);

            // Every selection sprite starts hidden; EH_btn_MirrorList turns on the one that
            // matches the chosen character.
            m_CUI.ActiveUI(m_CUI.SbString("select_sprite_mirror", iZoneNo), false, false);

            // If no mirror map matches this zone, the label falls back to the first mirror map's
            // name.
            stMapInfo infoMap = lstMapInfo[0];
            for(int i = 0; i < lstMapInfo.Count; ++i)
            {
                if(lstMapInfo[i].usZoneNo == iZoneNo)
                {
                    infoMap = lstMapInfo[i];
                    break;
                }
            }
            m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_mirror", iZoneNo), infoMap.iCodeName);

            int iMapIndex = userInfo.GetLastSelectMap(stMapInfo.e_Type.mirror);
            stMapInfo selectMap = mapControl.GetMapInfo(iMapIndex);
            // The character whose zone matches the user's last selected mirror map is opened
            // automatically, and bPushButton limits this to the first match.
            if (bPushButton == false && selectMap.usZoneNo == infoMap.usZoneNo)
            {
                bPushButton = true;
                EH_btn_MirrorList(m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_mirror", iZoneNo)).gameObject);
            }

            stCharacterInfo characterInfo = characterControl.GetCharacterInfo(iZoneNo);
            m_CUI.EditUISprite(m_CUI.SbString("sprite_mirror_image", iZoneNo), characterInfo.strIcon);
        }

        // If none matched, the first drawn character is opened, so the map list is never left
        // empty on open.
        if(bPushButton == false)
        {
            bPushButton = true;
            EH_btn_MirrorList(m_CUI.GetUI(m_CUI.SbString("Btt_dungeon_mirror", m_lstCharacter[0])).gameObject);
        }

        // Bounds are restricted and the grid repositioned after all entries are added, so new
        // elements are laid out once.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_mirror_Panel", 0.0f));
        m_CUI.SetUIGridRepositionNow("select_dungeon_mirror_grid", true);
    }
    /**********************************************************************/
    void EH_btn_MirrorList(object data)
    {
        // Both the button message and InitScroll pass the button's GameObject; its name is the key
        // for the stored click data.
        GameObject tempObj = (GameObject)data;

        // A button without a stored zone number is ignored.
        if (m_CUI.GetUIData(tempObj.name, UIButtonMessage.Trigger.OnClick) == null) { return; }

        int iZoneNo = (int)m_CUI.GetUIData(tempObj.name, UIButtonMessage.Trigger.OnClick);

        if (m_CUI.GetUI("select_dungeon_mirror_list_grid") == null)
        {
            return;
        }

        // Only the sprite of the clicked character stays active; the other two are hidden.
        for(int i = 0; i < m_lstCharacter.Count; ++i)
        {
            m_CUI.ActiveUI(m_CUI.SbString("select_sprite_mirror", m_lstCharacter[i]), (m_lstCharacter[i] == iZoneNo), false);
        }

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        GameObject loadObj = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_dungeon_mirror_list");
        GameObject newColume = null;

        System.DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        long year = long.Parse(serverTime.ToString("yyyyMMddHHmmss"));

        // The maps of the chosen zone keep the order of the sorted mirror list, and that order
        // decides each slot's position and colour below.
        List<stMapInfo> lstMapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.mirror);
        List<stMapInfo> lstSelectMapInfo = new List<stMapInfo>();
        for (int iIndex = 0; iIndex < lstMapInfo.Count; ++iIndex)
        {
            if (lstMapInfo[iIndex].usZoneNo == iZoneNo)
            {
                lstSelectMapInfo.Add(lstMapInfo[iIndex]);
            }
        }

        for (int iIndex = 0; iIndex < lstSelectMapInfo.Count; ++iIndex)
        {
            stMapInfo mapInfo = lstSelectMapInfo[iIndex];
            // Slots are named by position (0, 1, 2…) rather than by map, so every character reuses
            // the same list elements.
            int iUIIndex = iIndex;

            if (m_CUI.GetUI(m_CUI.SbString("element_dungeon_mirror_list(Clone)", iUIIndex)) == null)
            {
                newColume = Instantiate(loadObj) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, "select_dungeon_mirror_list_grid", iUIIndex.ToString());
            }
			
			// A map unlocks when the map with the previous index is cleared. For example, the map
			// with iIndex 12 checks the record for 11. With no record, only the first slot is
			// enabled.
			stClearMapInfo mapClearInfo = mapControl.GetClearMap(mapInfo.iIndex - 1);
			bool bEnable = false;
			if(mapClearInfo == null)
			{
				bEnable = (iUIIndex == 0);
			}
			else
			{
				bEnable = mapClearInfo.bMapClear;
			}

            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_dungeon_mirror_list", iUIIndex), bEnable, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dungeon_mirror_list", iUIIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dungeon_mirror_list", iUIIndex), "EH_btn_PopChallengeReady", UIButtonMessage.Trigger.OnClick);

            // The map index and map number ride on the button as data and data2 for m_CUI's
            // EH_btn_PopChallengeReady.
            m_CUI.SetUIData(m_CUI.SbString("Btt_dungeon_mirror_list", iUIIndex), (object)mapInfo.iIndex, UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData2(m_CUI.SbString("Btt_dungeon_mirror_list", iUIIndex), (object)(int)mapInfo.usMapNo, UIButtonMessage.Trigger.OnClick);

            m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_mirror_list", iUIIndex), m_CUI.SbString(langControl.GetText(mapInfo.iCodeArea)));
            stCharacterInfo characterInfo = characterControl.GetCharacterInfo(iZoneNo);
            m_CUI.EditUISprite(m_CUI.SbString("sprite_mirror_list_image", iUIIndex), characterInfo.strIcon);
            // The rarity line colour follows position: slot 0 asks for mastery colour 1, slot 1
            // for colour 2, and so on.
            m_CUI.SetColor(m_CUI.SbString("mirror_list_rarity_line", iUIIndex), advanceControl.GetMasteryColor((byte)(iUIIndex + 1)), false);

            // The grade comes from this map's own clear record; a map with no record is treated as
            // grade F.
            mapClearInfo = mapControl.GetClearMap(mapInfo.iIndex);
            CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;
            if (mapClearInfo != null) { eMapResult = mapClearInfo.eMapResult; }

            // S shows all three stars, A the first two and B only the third; any other grade hides
            // all three.
            switch (eMapResult)
            {
                case CUserInfo.e_MapResult.S:
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("image_star01", iUIIndex), true, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star02", iUIIndex), true, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star03", iUIIndex), true, false);
                    }
                    break;
                case CUserInfo.e_MapResult.A:
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("image_star01", iUIIndex), true, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star02", iUIIndex), true, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star03", iUIIndex), false, false);
                    }
                    break;
                case CUserInfo.e_MapResult.B:
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("image_star01", iUIIndex), false, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star02", iUIIndex), false, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star03", iUIIndex), true, false);
                    }
                    break;
                default:
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("image_star01", iUIIndex), false, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star02", iUIIndex), false, false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_star03", iUIIndex), false, false);
                    }
                    break;
            }
            // For locked slots, the star backgrounds are reset to their original colour.
            if (bEnable == false)
            {
                m_CUI.RevertOriginalColor(m_CUI.SbString("image_back_star01", iUIIndex), false);
                m_CUI.RevertOriginalColor(m_CUI.SbString("image_back_star02", iUIIndex), false);
                m_CUI.RevertOriginalColor(m_CUI.SbString("image_back_star03", iUIIndex), false);
            }
        }

        // The list heading uses the code name of the chosen zone's first map.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_dungeon_mirror_list"), lstSelectMapInfo[0].iCodeName);

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_dungeon_mirror_list_Panel", 0.0f));
        m_CUI.SetUIGridRepositionNow("select_dungeon_mirror_list_grid", true);
    }
    /**********************************************************************/
}
