/*
 * Drives the skin and skill parts of the character screen: costume buttons, switching and lazy
 * loading of skin models, the skill slot and awakening popups, and the item detail and rune mix
 * popups. Clicked widgets carry their arguments as UI data (and UI data 2), which each handler
 * reads back before acting. Skin models are cached per character and skin in m_DicUnit and are
 * shown or hidden rather than rebuilt. Skill edits go to the working copy m_dicSelectSkill first
 * and only reach the character's own skills when EH_btn_swap_skill or an awakening commits them.
 * Nearly every change ends by redrawing through swap_character and, where data changes, saving the
 * file.
 */
using System;
using System.Collections.Generic;

public partial class CCharacterUI : CUI
{
	System.Collections.IEnumerator InitSkinScroll(float fDelay, stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
		yield return new UnityEngine.WaitForSeconds(fDelay);

		
		UnityEngine.GameObject go = ResourceSwitcher.Load("Prefabs/UI/costume_element") as UnityEngine.GameObject;
		UnityEngine.GameObject newColume = null;

		int iGridChildCount = GetUIGridChildCount("costume_grid");
		for (int i=0; i<iGridChildCount; i++)
		{
			// Clears the previous costume buttons by clone name, using the grid's current child
			// count as the upper bound of the suffixes.
			RemoveDynamicUI("costume_element(Clone)" + i, true);
		}

		// iSkinCount is the button position (0, 1, 2…), used in widget names; iIndex is the skin
		// key, stored as the button's data so select_skin gets the skin and not the position.
		int iSkinCount = 0;
        foreach (int iIndex in sCharacterInfo.dicSkin.Keys)
		{
			// The lookup name is the prefab clone name plus the suffix passed to AddDynamicUI
			// below, so a button is only created when none exists for this position.
			if (GetUI("costume_element(Clone)" + iSkinCount) == null)
			{
				newColume = UnityEngine.Object.Instantiate(go) as UnityEngine.GameObject;
				AddDynamicUI(newColume.transform, "costume_grid", iSkinCount.ToString());
			}

            EditUILabelText("txt_Costume01" + iSkinCount, sCharacterInfo.dicSkin[iIndex].iNameCode);
            // The lock overlay is shown when the user does not own this skin of this character.
            ActiveUI("Lock01" + iSkinCount, !CSingleton<CClient>.Instance.pUser.pUserInfo.CheckHaveSkin(sCharacterInfo.iIndex, iIndex));
            ActiveUI("Selected01" + iSkinCount, m_dicSelectSkin[iCharacter] == iIndex);
            ActiveUI("magnet01" + iIndex, iIndex != 0); // 캐릭터 기본 스킨인 경우 false

			EditButtonLinkScript("Btt_select_costume" + iSkinCount, this);
			EditButtonLinkFunction("Btt_select_costume" + iSkinCount, "select_skin");
            SetUIData("Btt_select_costume" + iSkinCount, iIndex);
			iSkinCount++;
		}
		
		// The grid is repositioned and the scroll view forced back within bounds only after every
		// button exists.
		SetUIGridRepositionNow("costume_grid", true);
		StartCoroutine(UIScrollViewRestrictWithinBoundsForce("costume_panel", 0.0f));

        BuyButtonProcess(iCharacter);
	}

	/// <summary>
	/// Handles a costume button click: highlights it, shows the chosen skin's model (loading it if
	/// not yet cached), records the choice and refreshes the buy button.
	/// </summary>
	void select_skin(object data)
	{
        if (GetUIData(((UnityEngine.GameObject)data).name) == null)
			return;

        int iSkinIndex = (int)GetUIData(((UnityEngine.GameObject)data).name);

		CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacter);

		// Walks dicSkin in the same order as InitSkinScroll, so position n here matches button n
		// there, and only the button whose skin key equals the clicked one stays highlighted.
		int iSkinCount = 0;
        foreach (int iIndex in sCharacterInfo.dicSkin.Keys)
		{
			ActiveUI("Selected01" + iSkinCount, iSkinIndex == iIndex);
			iSkinCount++;
		}
		
		//옷 갈아입히기.
		swap_skin(iCharacter, iSkinIndex);
		m_dicSelectSkin[iCharacter] = iSkinIndex;
        BuyButtonProcess(iCharacter);

        // A skin without a cached unit shows the empty-character popup while LoadCharacter builds
        // the model; LoadCharacter closes that popup when done.
        if (m_DicUnit[sCharacterInfo.iIndex].ContainsKey(iSkinIndex) == false)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmptyCha(string.Empty, this);
            StartCoroutine(LoadCharacter(0.0f, sCharacterInfo.iIndex, iSkinIndex));
		}
		else
		{
			m_bLayerUpdate = false;
		}
	}
	
	/// <summary>
	/// Builds the unit for one skin after fDelay seconds, caches it in
	/// m_DicUnit[_iCharacter][_iSkin], places it under Btt_comment at m_v3SelectPosition, renders
	/// it and closes the empty-character popup; m_DicUnit must already hold an entry for
	/// _iCharacter.
	/// </summary>
	public System.Collections.IEnumerator LoadCharacter(float fDelay, int _iCharacter, int _iSkin)
	{
		yield return new UnityEngine.WaitForSeconds(fDelay);

		CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(_iCharacter);

		// 캐릭터 로드
        CUnit pUnit = CGlobalUI.MakeUserUnit(this, CSingleton<CClient>.Instance.pUser, new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), sCharacterInfo.dicSkin[_iSkin].strModel, _iCharacter, 130f);

		if (m_DicUnit[_iCharacter].ContainsKey(_iSkin) == false)
		{
			m_DicUnit[_iCharacter].Add(_iSkin, pUnit);
		}
		// The indexer assignment also replaces any unit already cached for this skin.
		m_DicUnit[_iCharacter][_iSkin] = pUnit;
		SetLayer(string.Empty, 8, true, m_DicUnit[_iCharacter][_iSkin].pVisual.pGameObject);
		
        m_DicUnit[_iCharacter][_iSkin].pVisual.pTransform.parent = GetUI("Btt_comment").gameObject.transform;
		m_DicUnit[_iCharacter][_iSkin].pVisual.pTransform.localPosition = m_v3SelectPosition;
		
		CGlobalUI.RenderPart(this, m_DicUnit[_iCharacter][_iSkin]);
        // The final scale is 130 times the character's fScale; for example fScale 1.2 gives 156.
        SetLocalScale(m_DicUnit[_iCharacter][_iSkin].pVisual.pGameObject.name, 130f * sCharacterInfo.fScale, m_DicUnit[_iCharacter][_iSkin].pVisual.pGameObject);

		EH_btn_popup_empty_cha();

		m_bLayerUpdate = false;
	}
	/// <summary>
	/// Renders only the cached unit of _iSkin and disables the renderers of every other cached skin
	/// of the character; does nothing for a character with no cache entry.
	/// </summary>
	void swap_skin(int _iCharacter, int _iSkin)
	{
		if (m_DicUnit.ContainsKey(_iCharacter) == false)
			return;

		foreach (int iSkin in m_DicUnit[_iCharacter].Keys)
		{
			if (iSkin == _iSkin)
			{
                CGlobalUI.RenderPart(this, m_DicUnit[_iCharacter][iSkin]);
			}
			else
			{
				RendererEnableUI(string.Empty, false, m_DicUnit[_iCharacter][iSkin].pVisual.pGameObject);
			}
		}
	}

	/// <summary>
	/// Fills one skill widget group per active skill, numbered from 1 (skill i sits in "…0" +
	/// (i+1), so the first skill uses active_skill01); every group is first reset to locked with
	/// effects off.
	/// </summary>
	void disp_skill(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;

		for(int i=0;i<sCharacterInfo.lstSkillActive.Count;i++){
            stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(sCharacterInfo.lstSkillActive[i]);
			ActiveUI("active_skill0" + (i+1) + "_fx", false);
			ActiveUI("skill0" + (i+1) + "_select", false);
			ActiveUI("Lock0" + (i+1), true);
			ActiveUI("Levelup0" + (i+1), false);
			EditUISprite("active_skill0" + (i+1), sSkillInfo.strIcon);

			EditButtonLinkScript("group_skill0" + (i+1), this);
			EditButtonLinkFunction("group_skill0" + (i+1), "EH_btn_skillinfo_active");
			// The info button carries the character index and the skill index; the slot button
			// below carries the skill index and its 1-based slot number, which
			// EH_btn_select_skill_slot reads back.
			SetUIData("group_skill0" + (i+1), sCharacterInfo.iIndex);
			SetUIData2("group_skill0" + (i+1), sSkillInfo.iIndex);
			EditButtonLinkScript("Btt_select_skill_slot0" + (i+1), this);
			EditButtonLinkFunction("Btt_select_skill_slot0" + (i+1), "EH_btn_select_skill_slot");
			SetUIData("Btt_select_skill_slot0" + (i+1), sSkillInfo.iIndex);
			SetUIData2("Btt_select_skill_slot0" + (i+1), i+1);
			// Level, grade effect and colour are only filled in when the user owns the character;
			// otherwise the group stays locked.
			if (pHaveCharacter != null)
			{
                CCharacter.cSkillInfo pInfo = pHaveCharacter.GetSkill(sSkillInfo.iIndex);
                EditUILabelText("txt_skill_lv0" + (i + 1), "Lv." + pInfo.iSkillPower);
                // The skill effect is shown only at grade 7.
                ActiveUI("active_skill0" + (i + 1) + "_fx", pInfo.btGrade == 7);
                SetColor("skill0" + (i + 1) + "_grade", pAdvanceControl.GetMasteryColor(pInfo.btGrade));

                bool bHaveSkill = pHaveCharacter.HaveSkill(sSkillInfo.iIndex);
                // A skill is unlocked when the character has it, or when its invoke type is fury
                // even if not owned.
                if (bHaveSkill || sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                {
                    ActiveUI("Lock0" + (i + 1), false);
                }
			}
		}
	}

	/// <summary>
	/// Opens (creating once) the awakening popup and lists the working-copy skills with the
	/// remaining awaken points; widget names carry the "awaken" suffix.
	/// </summary>
	void EH_btn_AwakenPoint()
	{
		string strExtension = "awaken";
		if (GetUI("popup_skill_Awakening_Panel(Clone)" + strExtension) == null)
		{
			UnityEngine.GameObject go = ResourceSwitcher.Load("Prefabs/UI/popup_skill_Awakening_Panel") as UnityEngine.GameObject;
			UnityEngine.GameObject ui = UnityEngine.Object.Instantiate(go) as UnityEngine.GameObject;
			AddDynamicUI(ui.transform, "Anchor", strExtension);
			
			AddPopupUI(ui.name);
		}

		EditButtonLinkScript("Btt_close" + strExtension, this);
		EditButtonLinkFunction("Btt_close" + strExtension, "RemovePopupUI");

        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        // If the character is not owned the popup still opens, but its content is not filled.
        if (pCharacter == null) return;

        int iRestPoint = pCharacter.RestAwakenPoint();
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		EditUILabelText("Awakening_point" + strExtension, pLanguageControl.GetText(10010657) + " " + iRestPoint);

        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;

		int iSlot = 0;
        CCharacter.cSkillInfo pSkillInfo = null;
        // Slots are numbered from 1 in the enumeration order of m_dicSelectSkill for the
        // character.
        foreach (int iSkillIndex in m_dicSelectSkill[iCharacter].Keys)
        {
            pSkillInfo = m_dicSelectSkill[iCharacter][iSkillIndex];
			iSlot++;

            // A slot can be clicked only while points remain, the skill is owned and it is not yet
            // at level 2 (awakened); owned awakened skills are shown bright instead.
            SetUIButtonEnabled("slot_awakeing_" + iSlot + strExtension, iRestPoint != 0 && pCharacter.HaveSkill(iSkillIndex) && pSkillInfo.btSkillLevel != 2);
            ActiveUI("Awakening_get_" + iSlot + strExtension, pCharacter.HaveSkill(iSkillIndex) && pSkillInfo.btSkillLevel == 2); // 밝게 표시
			ActiveUI("popup_item_Awakening_" + iSlot + "_fx" + strExtension, pCharacter.HaveSkill(iSkillIndex) && pSkillInfo.btSkillLevel == 2);

			EditButtonLinkScript("slot_awakeing_" + iSlot + strExtension, this);
			EditButtonLinkFunction("slot_awakeing_" + iSlot + strExtension, "EH_btn_SelectAwakenPointSkill");
            SetUIData("slot_awakeing_" + iSlot + strExtension, iSkillIndex);

            stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkillIndex);
            EditUILabelText("popup_txt_slot_Awakening_" + iSlot + strExtension, sSkillInfo.iNameCode);
			EditUISprite("popup_item_Awakening_" + iSlot + strExtension, sSkillInfo.strIcon);
		}

	}
	/// <summary>
	/// Asks for confirmation before awakening; iSkillIndex is handed to the popup, and the OK
	/// handler reads a skill index back from the data of the button it is called with.
	/// </summary>
	void EH_btn_SelectAwakenPointSkill(object data)
	{
        if (GetUIData(((UnityEngine.GameObject)data).name) == null)
            return;

        int iSkillIndex = (int)GetUIData(((UnityEngine.GameObject)data).name);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(10010656, iSkillIndex, "EH_btn_SelectAwakenPointSkillOK", "RemovePopupUI", this, this, this);
	}
	void EH_btn_SelectAwakenPointSkillOK(object data)
	{
        if (GetUIData(((UnityEngine.GameObject)data).name) == null)
            return;

        int iSkillIndex = (int)GetUIData(((UnityEngine.GameObject)data).name);

		// The confirmation popup is closed before the result popup opens.
		EH_btn_popup_set_ok_no_OK();

        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if (pCharacter == null) return;

        // The awakening is applied to the character's own skill and to the working copy, so the
        // redrawn popup and a later EH_btn_swap_skill both see level 2 (awakened).
        pCharacter.dicSkillInfo[iSkillIndex].btSkillLevel = 2;
        m_dicSelectSkill[iCharacter][iSkillIndex].btSkillLevel = 2;
	
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;		
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10010659), null, "RemovePopupUI", this);

        // The screen and the awakening popup are redrawn after the change so the slot just
        // awakened shows bright and disabled, then the data is saved.
        swap_character(CItem.e_ItemPart.weapon);
		EH_btn_AwakenPoint();

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
	}

	/// <summary>
	/// Opens the slot choice popup for one active skill: data is the skill index, data 2 its
	/// 1-based slot number.
	/// </summary>
	void EH_btn_select_skill_slot(object data)
	{
		if (GetUIData(((UnityEngine.GameObject)data).name) == null)
			return;

        int iActiveSkill = (int)GetUIData(((UnityEngine.GameObject)data).name);

        if (GetUIData2(((UnityEngine.GameObject)data).name) == null)
            return;

        int iChangeSkill = (int)GetUIData2(((UnityEngine.GameObject)data).name);

		ActiveUI("skill_select_back_0" + iChangeSkill, true);

		string strExtension = "select_skill";
		if (GetUI("popup_skill_select_slot_Panel(Clone)" + strExtension) == null)
		{
			UnityEngine.GameObject go = ResourceSwitcher.Load("Prefabs/UI/popup_skill_select_slot_Panel") as UnityEngine.GameObject;
			UnityEngine.GameObject ui = UnityEngine.Object.Instantiate(go) as UnityEngine.GameObject;
			AddDynamicUI(ui.transform, "Anchor", strExtension);
			
			AddPopupUI(ui.name);
		}

		EditButtonLinkScript("Btt_close" + strExtension, this);
		EditButtonLinkFunction("Btt_close" + strExtension, "EH_btn_Close_select_skill_slot_panel");

        CSkillControl pSkillControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;
        stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iActiveSkill);

        CCharacter.cSkillInfo pSkillInfo = null;
        // Only equipped entries of the working copy are drawn, each in the popup slot named by its
        // own btSlot.
        foreach (int iSkillIndex in m_dicSelectSkill[iCharacter].Keys)
		{
            pSkillInfo = m_dicSelectSkill[iCharacter][iSkillIndex];
            if (pSkillInfo == null)
                continue;

            if (pSkillInfo.bEquipSkill == false)
				continue;

            stSkillInfo sEquipSkillInfo = pSkillControl.GetSkillInfo(pSkillInfo.iIndex);

            EditUISprite("popup_item_" + pSkillInfo.btSlot + strExtension, sEquipSkillInfo.strIcon);
			EditUILabelText("popup_txt_name_" + pSkillInfo.btSlot + strExtension, sEquipSkillInfo.iNameCode);
            ActiveUI("popup_item_" + pSkillInfo.btSlot + "_fx" + strExtension, pSkillInfo.btSkillLevel == 2); // 밝게 표시

            // The slot already holding the chosen skill is disabled, as swapping a skill with
            // itself has no effect.
            if (sSkillInfo.iIndex == sEquipSkillInfo.iIndex) // 선택한 스킬과 유니크/기본 스킬이랑 같으면 false
            {
                SetUIButtonEnabled("slot_" + pSkillInfo.btSlot + strExtension, false);
            }

			EditButtonLinkScript("slot_" + pSkillInfo.btSlot + strExtension, this);
			EditButtonLinkFunction("slot_" + pSkillInfo.btSlot + strExtension, "EH_btn_select_choice_skill_slot");
            // Data is the chosen skill and data 2 the equipped skill's iIndex, which
            // EH_btn_select_choice_skill_slot uses as keys into m_dicSelectSkill.
            SetUIData("slot_" + pSkillInfo.btSlot + strExtension, iActiveSkill);
            SetUIData2("slot_" + pSkillInfo.btSlot + strExtension, pSkillInfo.iIndex);
		}
	}
	/// <summary>
	/// Closes the slot choice popup without changing any slot and redraws the screen.
	/// </summary>
	void EH_btn_Close_select_skill_slot_panel()
	{
		RemovePopupUI("popup_skill_select_slot_Panel(Clone)", true);
        swap_character(CItem.e_ItemPart.weapon);
	}
	/// <summary>
	/// Swaps the slot settings (those SetSlot copies) of the chosen skill and the equipped skill in
	/// the working copy.
	/// </summary>
	void EH_btn_select_choice_skill_slot(object data)
	{
		if (GetUIData(((UnityEngine.GameObject)data).name) == null)
			return;

        int iIndex = (int)GetUIData(((UnityEngine.GameObject)data).name);

        if (GetUIData2(((UnityEngine.GameObject)data).name) == null)
            return;

        int iSkillIndex = (int)GetUIData2(((UnityEngine.GameObject)data).name);

        // A copy of the chosen skill is taken first because the next line overwrites its slot
        // settings, which the skill at iSkillIndex still needs to receive.
        CCharacter.cSkillInfo pOldSkillInfo = new CCharacter.cSkillInfo(m_dicSelectSkill[iCharacter][iIndex]);

        m_dicSelectSkill[iCharacter][iIndex].SetSlot(m_dicSelectSkill[iCharacter][iSkillIndex]);
        m_dicSelectSkill[iCharacter][iSkillIndex].SetSlot(pOldSkillInfo);
        // Marks the working copy as differing from the character's committed skills until
        // EH_btn_swap_skill runs.
        bSameSkillSetting = false;

		RemovePopupUI("popup_skill_select_slot_Panel(Clone)", true);
        swap_character(CItem.e_ItemPart.weapon);
    }

	/// <summary>
	/// Commits the working copy of skill slots to the owned character, shows a confirmation,
	/// redraws and saves.
	/// </summary>
	void EH_btn_swap_skill()
	{
        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);
        if (pCharacter == null) return;

		int iSwapSkill1 = 0, 
		iSwapSkill2 = 0, 
		iSwapSkill3 = 0;
		byte btSlot1 = 0,
		btSlot2 = 0,
		btSlot3 = 0;
		//현재 장착중인 스킬 찾기
        foreach (int iSkillIndex in m_dicSelectSkill[iCharacter].Keys)
		{
            if (m_dicSelectSkill[iCharacter][iSkillIndex].bEquipSkill == false)
				continue;

            if (iSwapSkill1 == 0 && btSlot1 == 0)
			{
                iSwapSkill1 = m_dicSelectSkill[iCharacter][iSkillIndex].iIndex;
                btSlot1 = m_dicSelectSkill[iCharacter][iSkillIndex].btSlot;
			}
            else if (iSwapSkill2 == 0 && btSlot2 == 0)
			{
                iSwapSkill2 = m_dicSelectSkill[iCharacter][iSkillIndex].iIndex;
                btSlot2 = m_dicSelectSkill[iCharacter][iSkillIndex].btSlot;
			}
            else if (iSwapSkill3 == 0 && btSlot3 == 0)
			{
                iSwapSkill3 = m_dicSelectSkill[iCharacter][iSkillIndex].iIndex;
                btSlot3 = m_dicSelectSkill[iCharacter][iSkillIndex].btSlot;
			}
		} 

		// 스킬 설정창에서 설정한 스킬로 현재 장착 스킬로 변경
		bSameSkillSetting = true;
        // Every skill key of the character must also exist in m_dicSelectSkill for this character,
        // or the lookup throws KeyNotFoundException.
        foreach (int iSkillIndex in pCharacter.dicSkillInfo.Keys)
		{
            pCharacter.dicSkillInfo[iSkillIndex].SetSlot(m_dicSelectSkill[iCharacter][iSkillIndex]);
		}
		
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;		
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10000524),null,"RemovePopupUI", this);

        swap_character(CItem.e_ItemPart.weapon);
		
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
	}

	/// <summary>
	/// Each inventory tab handler only switches m_eInvenMenu and redraws the screen through
	/// swap_character.
	/// </summary>
	void EH_btn_inven_rune()
	{
		m_eInvenMenu = e_InvenMenu.rune;
        swap_character(CItem.e_ItemPart.weapon);
	}
	void EH_btn_inven_material()
	{
		m_eInvenMenu = e_InvenMenu.material;
        swap_character(CItem.e_ItemPart.weapon);
	}
	void EH_btn_inven_etc()
	{
		m_eInvenMenu = e_InvenMenu.etc;
        swap_character(CItem.e_ItemPart.weapon);
	}

	/// <summary>
	/// Shows the detail popup (created once, suffix "_detail") for a rune, material or etc item and
	/// moves the grid selection to that item; etc items hit no switch case, so only the shared
	/// widgets and sell binding are set for them.
	/// </summary>
	void popup_item_detail_Panel(CItem pItem)
	{
		string strExtension = "_detail";
		if (GetUI("popup_item_detail_Panel(Clone)" + strExtension) == null)
		{
			UnityEngine.GameObject go = ResourceSwitcher.Load("Prefabs/UI/popup_item_detail_Panel") as UnityEngine.GameObject;
			UnityEngine.GameObject ui = UnityEngine.Object.Instantiate(go) as UnityEngine.GameObject;
			AddDynamicUI(ui.transform, "Anchor", strExtension);
			
			AddPopupUI(ui.name);
		}

		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		
		ActiveUI("popup_item_rune" + strExtension, pItem.eItemType == CItem.e_Type.rune );
		ActiveUI("popup_item_material" + strExtension, pItem.eItemType == CItem.e_Type.material );
		ActiveUI("popup_item_etc" + strExtension, pItem.eItemType == CItem.e_Type.etc );
		
        ActiveUI("core_exp_Prog" + strExtension, false );
		
		ActiveUI("Btt_mix_core" + strExtension, pItem.eItemType == CItem.e_Type.rune );
		ActiveUI("Btt_etc_item" + strExtension, pItem.eItemType == CItem.e_Type.etc );
        ActiveUI("popup_image_gold" + strExtension, pItem.eItemType != CItem.e_Type.etc);
        ActiveUI("popup_txt_cost_num" + strExtension, pItem.eItemType != CItem.e_Type.etc);
        ActiveUI("Btt_sell_item" + strExtension, pItem.eItemType != CItem.e_Type.etc);

        ActiveUI("Btt_setting_core" + strExtension, pItem.eItemType == CItem.e_Type.rune);

		switch(pItem.eItemType)
		{
		case CItem.e_Type.rune:
			stRuneInfo sRuneInfo = pItem.sRuneInfo;
			EditUISprite("popup_item_rune" + strExtension, sRuneInfo.strIcon);
			EditUILabelText("popup_item_name" + strExtension, sRuneInfo.iCodeName);
			// The rarity sprite name is "rarity_" plus the numeric grade; a grade with value 3
			// gives "rarity_3".
			EditUISprite("popup_core_grade" + strExtension, "rarity_" + (byte)pItem.sRuneInfo.eGrade);
			
			string strOption = string.Empty;
			// Option texts are joined by line breaks with none before the first; two options give
			// "A\nB".
			for (int i=0; i<sRuneInfo.lstRuneOption.Count; i++)
			{
				if (i > 0)
				{
					strOption += "\n";
				}
				strOption += pLanguageControl.GetText(sRuneInfo.lstRuneOption[i].iCodeOption);
			}
			EditUILabelText("popup_txt_stat01" + strExtension, strOption);
			ActiveUI("popup_txt_stat01_num" + strExtension, false);
            EditUILabelText("popup_txt_stat02" + strExtension, sRuneInfo.iCodeExplain);
            ActiveUI("popup_txt_stat02_num" + strExtension, false);
			ActiveUI("popup_txt_stat03" + strExtension, false);

			ActiveUI("popup_txt_Lv" + strExtension, false);
		
			EditButtonLinkScript("Btt_close" + strExtension, this);
			EditButtonLinkFunction("Btt_close" + strExtension, "RemovePopupUI");
			
			EditButtonLinkScript("Btt_mix_core" + strExtension, this);
			EditButtonLinkFunction("Btt_mix_core" + strExtension, "EH_btn_popup_mix");
			SetUIData("Btt_mix_core" + strExtension, pItem);

            // 오버드라이브
            EditButtonLinkScript("Btt_setting_core" + strExtension, this);
            EditButtonLinkFunction("Btt_setting_core" + strExtension, "EH_btn_select_slot_overdrive");
            SetUIData("Btt_setting_core" + strExtension, pItem.sRuneInfo.ePart);

            // Viewing a rune records it as the overdrive choice for its part, before the overdrive
            // button is pressed.
            m_dicSelectOverDrive[pItem.sRuneInfo.ePart] = pItem.iItemIndex;

			ActiveUI("mail_item_info" + strExtension, false);
            
            // 선택 아이템 Off
            if (m_iSelectItemIndex != 0)
            {
                CItem pSelectItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);
                if (pSelectItem != null)
                {
                	UIReuseGridSelectReuseCellData("scrollview_grid_rune",  pSelectItem, false);
                }	
            }

            EditUILabelText("popup_txt_cost_num" + strExtension, InsertComma(sRuneInfo.iSellPrice.ToString()));
            // 선택 아이템 On
            UIReuseGridSelectReuseCellData("scrollview_grid_rune",  pItem, true);
			UIReuseGridUpdateAllCellData("scrollview_grid_rune");

            m_iSelectItemIndex = pItem.iItemIndex;
			break;
		case CItem.e_Type.material:
			stMaterialInfo sMaterialInfo = pItem.sMaterialInfo;
			EditUISprite("popup_item_material" + strExtension, sMaterialInfo.strIcon);
			EditUILabelText("popup_item_name" + strExtension, sMaterialInfo.iCodeName);
			ActiveUI("popup_core_grade" + strExtension, false);
			EditUILabelText("popup_txt_stat01" + strExtension, sMaterialInfo.iCodeOption);
			ActiveUI("popup_txt_stat01_num" + strExtension, false);
			EditUILabelText("popup_txt_stat02" + strExtension, sMaterialInfo.iCodeExplain);
			ActiveUI("popup_txt_stat02_num" + strExtension, false);
			ActiveUI("popup_txt_stat03" + strExtension, false);
			
			ActiveUI("popup_txt_Lv" + strExtension, false);
			
			ActiveUI("mail_item_info" + strExtension, false);

            if (m_iSelectItemIndex != 0)
            {
                CItem pSelectItem = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(m_iSelectItemIndex);
				if (pSelectItem != null)
				{
					UIReuseGridSelectReuseCellData("scrollview_grid_material",  pSelectItem, false);
				}
            }

            EditUILabelText("popup_txt_cost_num" + strExtension, InsertComma(sMaterialInfo.iSellPrice.ToString()));
            UIReuseGridSelectReuseCellData("scrollview_grid_material",  pItem, true);
			UIReuseGridUpdateAllCellData("scrollview_grid_material");
        
			m_iSelectItemIndex = pItem.iItemIndex;
			break;
		}
    
		// The sell button carries the item index for EH_btn_sell, bound for every type even though
		// it is hidden for etc items.
		EditButtonLinkScript("Btt_sell_item" + strExtension, this);
		EditButtonLinkFunction("Btt_sell_item" + strExtension, "EH_btn_sell");
        SetUIData("Btt_sell_item" + strExtension, pItem.iItemIndex);
    
		EditButtonLinkScript("Btt_close" + strExtension, this);
		EditButtonLinkFunction("Btt_close" + strExtension, "RemovePopupUI");

        EditUISprite("popup_image_gold" + strExtension, "Gold_image");
        ActiveUI("popup_txt_USD" + strExtension, false);
		ActiveUI("popup_rarity_num" + strExtension, false);
	}

	/// <summary>
	/// Handles picking a second rune for mixing: it must be a rune of the same grade as the base
	/// item stored on Btt_mix_core_mix, and is then shown and stored as that button's data 2.
	/// </summary>
	void EH_btn_select_mix(object data)
	{
        CItem pSelectItem = GetUIData(((UnityEngine.GameObject)data).name) as CItem;
		if (pSelectItem == null)
			return;
		
		// The selected item can only be its own partner when more than one is held; a count of 1
		// is rejected, a count of 2 is accepted.
		if (pSelectItem.iItemIndex == m_iSelectItemIndex && pSelectItem.iItemCount == 1)
			return;
		
		string strExtension = "_mix";
        CItem pItem = GetUIData("Btt_mix_core" + strExtension) as CItem;
        if (pItem == null)
            return;

        if (pItem.eItemType != CItem.e_Type.rune || pSelectItem.eItemType != CItem.e_Type.rune)
            return;

        if (pItem.sRuneInfo.eGrade != pSelectItem.sRuneInfo.eGrade)
            return;

		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		
        ActiveUI("popup_image_plus" + strExtension, true);
        ActiveUI("core_sub_set" + strExtension, true);

        EditUISprite("popup_sub_item_rune" + strExtension, pSelectItem.sRuneInfo.strIcon);
        EditUISprite("popup_sub_core_grade" + strExtension, "rarity_" + (byte)pSelectItem.sRuneInfo.eGrade);
        EditUILabelText("popup_sub_core_name" + strExtension, pSelectItem.sRuneInfo.iCodeName);
		
        string strOption = string.Empty;
        for (int i=0; i<pSelectItem.sRuneInfo.lstRuneOption.Count; i++)
        {
            if (i>0)
            {
                strOption += "\n";
            }
            strOption += pLanguageControl.GetText(pSelectItem.sRuneInfo.lstRuneOption[i].iCodeOption);
        }
        EditUILabelText("sub_core_txt_stat01" + strExtension, strOption);

        SetUIData2("Btt_mix_core" + strExtension, pSelectItem);
        SetUIButtonEnabled("Btt_mix_core" + strExtension, true);
    }

	/// <summary>
	/// Reads the equipment part from the clicked button, switches the upgrade menu to level and
	/// redraws for that part.
	/// </summary>
	void EH_btn_upgrade_upgrade(object data)
	{
		if (GetUIData(((UnityEngine.GameObject)data).name) == null)
			return;

        CItem.e_ItemPart iPart = (CItem.e_ItemPart)GetUIData(((UnityEngine.GameObject)data).name);

        m_eUpgradeMenu = e_UpgradeMenu.level;
		
		swap_character(iPart);
	}
}
