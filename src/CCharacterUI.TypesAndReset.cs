/*
 * Holds the character screen's nested enums and stat-result struct, plus the logic that restores
 * its submenu, resets core selection after a mix, and builds the character selection grid.
 * ResetDisplay applies a one-shot submenu request from CGlobalUI, or else the screen's own
 * remembered menu. InitCharacterSlot is a coroutine that waits, then groups the active characters
 * into slot containers of four. It creates each container and item object only if none is found,
 * then fills every item with team check, icon, click handler, level, stars and mastery color.
 * Finally it repositions the grid, optionally scrolls to the selected character's row, and clamps
 * the scroll view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CCharacterUI : CUI
{
    public enum e_DisplayUI
    {
        none,

        characterinfo,
        inventory,
        upgrade,
        costume,
        skill,
    }

    public enum e_InvenMenu
    {
        rune,
        material,
        etc,
    }

    private enum e_UpgradeMenu
    {
        basic,
        level,
        mastery,
        rank,
    }

    public enum e_EquipDetail
    {
        upgrade,
        core,
    }

    public enum e_UpgradePrice
    {
        gold,
        cash,
        box,
    }

    public enum e_SkillMenu
    {
        levelup,
        rankup,
    }

    public struct stPotentialResult
    {
        public float fNextPercent;

        public float fHP;
        public float fAttack;
        public float fDeffence;
        public float fCritical;
        public float fAvoid;

        public float fHP2;
        public float fAttack2;
        public float fDeffence2;
        public float fCritical2;
        public float fAvoid2;
    }

    public void ResetDisplay()
    {
	    // A pending submenu request from the global UI takes precedence over m_strSelectMenu.
	    if (!string.IsNullOrEmpty(CSingleton<CGlobalUI>.Instance.m_strGoSubMenu))
	    {
		    SetCharacterMenu(CSingleton<CGlobalUI>.Instance.m_strGoSubMenu);
		    // Clearing the request after use makes it apply once; later resets fall back to
		    // m_strSelectMenu.
		    CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = string.Empty;
	    }
	    else
	    {
		    SetCharacterMenu(m_strSelectMenu);
	    }
    }

    public void CoreMixAfterProcess(int iItemIndex)
    {
        // Minus one marks no core slot selected. The list is then left holding only the given item
        // index.
        m_iSelectCoreSlot = -1;
        m_lstSelectUseCoreIndex.Clear();
        m_lstSelectUseCoreIndex.Add(iItemIndex);
    }

    public e_DisplayUI eDisplayUI
    {
        get
        {
            return m_eDisplayUI;
        }
    }

    public e_InvenMenu eInvenMenu
    {
        get
        {
            return m_eInvenMenu;
        }
    }
    
	/// <summary>
	/// Runs as a coroutine, so it must be started through StartCoroutine; nothing is built until
	/// fDelay seconds have passed.
	/// </summary>
	private IEnumerator InitCharacterSlot(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // If the grid is not found, the whole build is skipped, including the scroll and new-mark
        // refresh at the end.
        if (GetUI(SbString("select_cha_grid")) != null)
        {
            GameObject goTeamItemOriginal = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_item");
            GameObject goTeamItem = null;

            CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CAdvanceControl pMasteryControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

            List<stCharacterInfo> lstCharacters = pCharacterControl.ListActiveCharacters();
            // After sorting, a character's position in this list becomes the iTeamIndex suffix on
            // its item's child object names.
            lstCharacters.Sort(SortByOrder);

            int iCount = 0;
            int iSlotCount = 0;
            int iSlotObjectCount = 0;
            int iSelectCharacterSlot = -1;

            for (int i = 0; i < lstCharacters.Count; i++)
            {
                // Each fourth character (i = 0, 4, 8, …) opens a new one-based slot container. For
                // example, i = 5 gives iSlotCount 2 and iSlotObjectCount 2, so the item goes under
                // cha_slot index 1 of slot 2.
                if (iCount % 4 == 0)
                {
                    iSlotCount++;
                    iSlotObjectCount = 0;

                    // The lookup-before-create check lets a rerun reuse existing containers
                    // instead of adding duplicates.
                    if (GetUI(SbString("demong3_select_cha_slot(Clone)", iSlotCount)) == null)
                    {
                        GameObject pSlotUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_cha_slot"));
                        AddDynamicUI(pSlotUI.transform, "select_cha_grid", iSlotCount.ToString());
                    }
                }

                iCount++;
                iSlotObjectCount++;

                stCharacterInfo ChaInfo = lstCharacters[i];

                int iTeamIndex = i;

                // Records the zero-based row of the selected character; it stays -1 when
                // iCharacter is not in the list.
                if ((iCharacter == ChaInfo.iIndex))
                {
                    iSelectCharacterSlot = iSlotCount - 1;
                }

                // Items are keyed by sorted position, so a reused item is refilled with whichever
                // character now sits at that position.
                if (GetUI(SbString("demong3_formation_item(Clone)", iTeamIndex)) == null)
                {
                    goTeamItem = GameObject.Instantiate(goTeamItemOriginal);
                    AddDynamicUI(goTeamItem.transform, SbString("cha_slot", iSlotObjectCount-1, iSlotCount), iTeamIndex.ToString());
                }

                ActiveUI(SbString("team_item_image_check", iTeamIndex), CSingleton<CClient>.Instance.pUser.pUserInfo.CheckTeam(e_TeamType.pve, ChaInfo.iIndex), false);
                EditUISprite(SbString("team_item_image", iTeamIndex), ChaInfo.strIcon);
                EditButtonLinkScript(SbString("Btt_Character", iTeamIndex), this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction(SbString("Btt_Character", iTeamIndex), "EH_btn_select_char_slot", UIButtonMessage.Trigger.OnClick);
                SetUIData(SbString("Btt_Character", iTeamIndex), ChaInfo.iIndex, UIButtonMessage.Trigger.OnClick);
                ActiveUI(SbString("team_item_select", iTeamIndex), ChaInfo.iIndex == iCharacter, false);

                // Owned characters show a level label, white stars up to btGrade, a white portrait
                // and a mastery-colored rarity line.
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(ChaInfo.iIndex) == true)
                {
					CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(ChaInfo.iIndex);

                    ActiveUI(SbString("team_item_txt_lv", iTeamIndex), true, false);
					EditUILabelText(SbString("team_item_txt_lv", iTeamIndex), SbString("Lv.", cCharacter.sLevel));

					// Stars run from 1 to 7, and star i2 shows when the grade is at least i2. For
					// example, grade 3 shows stars 1 to 3 and hides stars 4 to 7.
					for (byte i2 = 1; i2 < 8; i2++)
					{
                        ActiveUI(SbString("team_item_star", i2, iTeamIndex), (cCharacter.btGrade >= i2), false);

                        if ((cCharacter.btGrade >= i2))
                        {
                            SetColor(SbString("team_item_star", i2, iTeamIndex), Color.white, false);
                        }
					}

                    SetColor(SbString("team_item_image", iTeamIndex), Color.white, false);
                    SetColor(SbString("team_rarity_line", iTeamIndex), pMasteryControl.GetMasteryColor(cCharacter.btMastery), false);

					// The "+rank" label appears only for a positive btMasterRank and is explicitly
					// hidden otherwise, so a reused item keeps no stale text.
					if (cCharacter.btMasterRank > 0)
					{
                        ActiveUI(SbString("team_item_txt_rarity", iTeamIndex), true, false);
                        EditUILabelText(SbString("team_item_txt_rarity", iTeamIndex), SbString("+", cCharacter.btMasterRank));
                        SetColor(SbString("team_item_txt_rarity", iTeamIndex), pMasteryControl.GetMasteryColor(cCharacter.btMastery), false);
					}
					else
					{
                        ActiveUI(SbString("team_item_txt_rarity", iTeamIndex), false, false);
					}
                }
                else
                {
                    // Characters that are not owned hide both labels and instead show
                    // btMinimunRank stars and the portrait in gray.
                    ActiveUI(SbString("team_item_txt_lv", iTeamIndex), false, false);
                    ActiveUI(SbString("team_item_txt_rarity", iTeamIndex), false, false);

                    for (byte i2 = 1; i2 < 8; i2++)
                    {
                        ActiveUI(SbString("team_item_star", i2, iTeamIndex), (ChaInfo.btMinimunRank >= i2), false);

                        if (ChaInfo.btMinimunRank >= i2)
                        {
                            SetColor(SbString("team_item_star", i2, iTeamIndex), Color.gray, false);
                        }
                    }

                    SetColor(SbString("team_item_image", iTeamIndex), Color.gray, false);
                }
            }

            SetUIGridRepositionNow("select_cha_grid", true);

            // This is a one-shot flag, cleared before use. The scroll y is -115 plus row times
            // cell height, so row 2 with height 100 gives 85, and row -1 gives -215.
            if (m_bSelectCharacterRecordIndex == true)
            {
                m_bSelectCharacterRecordIndex = false;

                int iHeight = (int)GetUIGridCellHeight("select_cha_grid");
                Vector3 pos = GetUIScrollViewLastPos("select_cha_Panel");
                pos.y = -115f + (iSelectCharacterSlot * iHeight);
                SetUIScrollViewLastPos("select_cha_Panel", pos);
            }

            // Runs after any manual position change, so a computed position outside the content is
            // pulled back within bounds.
            StartCoroutine(UIScrollViewRestrictWithinBoundsForce("select_cha_Panel", 0f));
            RefreshNewMark(true);
        }
    }
}
