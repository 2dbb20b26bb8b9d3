/*
 * Drives the character level-up panel and the potion purchase popups that feed it.
 * disp_upgrade_level fills in the character's current and next-level stats and binds the ten
 * experience-item slots, either to use handlers or, for the first five, to EH_btn_buyPotion when
 * none are owned. The purchase path runs EH_btn_buyPotion (opens the "_buy" popup), then
 * EH_btn_check_buy_potion (opens the "_item" confirmation), then EH_btn_BuyPotion (spends cash,
 * adds items, closes both popups and redraws the panel). The min, plus, max and press handlers
 * share the field m_iSelectBuyItemCount, which the confirm and buy steps then read as the purchase
 * quantity.
 */
using UnityEngine;

/// <summary>
/// 캐릭터의 성장을 담당하는 UI Class.
/// </summary>
public partial class CCharacterUI : CUI {
	/// <summary>
	/// 캐릭터 레벨업의 재료 보여주는 함수
	/// </summary>
	/// <param name="sCharacterInfo"></param>
	/// <param name="pHaveCharacter"></param>
	void disp_upgrade_level(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
	{
		// The controls are fetched from the client singleton on every redraw rather than cached,
		// and each is cast to its concrete type by control id.
		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl m_pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		// Stays false when there is no character or no next-level status entry, and most of the
		// slot and panel state below branches on it.
		bool bUpLevel = false;

		//플레이어 데이타
		if (pHaveCharacter != null) {
			// A fresh CStateDisplay is built from the user info and the owned character, so the
			// first set of attack, defence and HP labels shows the current level's computed stats.
			CStateDisplay pState = new CStateDisplay();
			pState.SetUserInfo(CSingleton<CClient>.Instance.pUser.pUserInfo);
			
			pState.SetState(pHaveCharacter);

			EditUILabelText("txt_levelup_baselevel", pHaveCharacter.sLevel.ToString());		//캐릭터의 기존 레벨
			EditUILabelText("txt_levelup_team_level", CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank.ToString());		//팀 랭크

			EditUILabelText("txt_character_Lv", SbString("Lv.", pHaveCharacter.sLevel));		

			// The gain and the requirement both come from the same total experience value: the
			// amount earned inside the current level over what that level needs, which also drives
			// the slider fraction.
			int iGainExp = pUnitControl.LevelToGainExp(pHaveCharacter.iExperience); //캐릭터 경험치
			int iLevelMaxExp = pUnitControl.LevelNeedExp(pUnitControl.ExpToLevel(pHaveCharacter.iExperience));
			float fPercent = CDefine.CalPercent(iLevelMaxExp, iGainExp);

			EditUILabelText("exp_levelup_count", SbString(iGainExp, " / ", iLevelMaxExp));

			EditUISliderValue("exp_levelup_Prog", fPercent);

			//-----------------------------------------
			// 업그레이드 연출 창
			//-----------------------------------------
			EditUILabelText("cha_upgrade_playlevel", pHaveCharacter.sLevel.ToString());
			EditUILabelText("cha_upgrade_playAtt", InsertComma(pState.iAttack.ToString()));
			EditUILabelText("cha_upgrade_playDef", InsertComma(pState.iDeffence.ToString()));
			EditUILabelText("cha_upgrade_playHP", InsertComma(pState.iHpMax.ToString()));

			EditUILabelText("txt_power_value", InsertComma(pHaveCharacter.iCalcPower.ToString()));

			EditUILabelText("txt_character_Lv", SbString("Lv.", pHaveCharacter.sLevel));

			// The next level is shown only if the status table has an entry for it and it does not
			// exceed 100. For example, level 99 gives 100 and may qualify, but level 100 gives 101
			// and always hides the next-state group.
			short sAfterLevel = (short)(pHaveCharacter.sLevel + 1);
			//-----------------------------------------
			// 캐릭터 성장에 관련한 정보
			//-----------------------------------------
			if (sCharacterInfo.dicStatus.ContainsKey(sAfterLevel) && sAfterLevel <= 100) {
				ActiveUI("upgrade_next_state", true);
				// This reuses the same pState, so after this call its stats are the next level's
				// values rather than the current ones already written above.
				pState.LevelToState(sAfterLevel);

				stStatus NowStatus = sCharacterInfo.dicStatus[pHaveCharacter.sLevel], UpStatus = sCharacterInfo.dicStatus[sAfterLevel];

				//-----------------------------------------
				// 업그레이드 연출 창
				//-----------------------------------------
				EditUILabelText("cha_upgrade_playlevel_add", sAfterLevel.ToString());
				EditUILabelText("cha_upgrade_playAtt_add", InsertComma(pState.iAttack.ToString()));
				EditUILabelText("cha_upgrade_playDef_add", InsertComma(pState.iDeffence.ToString()));
				EditUILabelText("cha_upgrade_playHP_add", InsertComma(pState.iHpMax.ToString()));

				// Marks that experience items can still be used, which enables their slot handlers
				// and the buy-potion shortcut below.
				bUpLevel = true;
			}
			else {
				// At the cap or without a next-level entry, the next-state preview is hidden and
				// bUpLevel stays false.
				ActiveUI("upgrade_next_state", false);
			}
		}

		// These ten item indexes map in order onto UI slots "01" to "10", and the first five are
		// the only ones that may open the purchase popup.
		int[] arEquip = { 400001, 400002, 400003, 400004, 400005
						, 400069, 400070, 400071, 400072, 400073};

		// Becomes true if at least one slot is usable, meaning the item is owned and a level-up is
		// possible. It gates the use-all button.
		bool bUse = false;

		string sSlotNum = string.Empty;
		for (int i = 0; i < arEquip.Length; i++)
		{
			// 아이템 정보
			stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(arEquip[i]);

			// Builds a two-digit suffix: i = 0 gives "01" and i = 8 gives "09", while i = 9 gives
			// "10" through the else branch.
			if (i + 1 < 10) {
				sSlotNum = SbString("0", i + 1);
			}
			else {
				sSlotNum = "10";
			}

			// 경험치 아이템 등록
			EditUISprite(SbString("Equip_use_exp", sSlotNum), sEtcInfo.strIcon);

			// 경험치 아이템 등급 표시
			SetColor(SbString("Equip_use_exp_rarity", sSlotNum), m_pAdvanceControl.GetMasteryColor((byte)sEtcInfo.btGrade));

			// The button target script is linked for click, press and release so that the function
			// names set in the branches below resolve against this UI.
			EditButtonLinkScript(SbString("Btt_use_exp_Slot", sSlotNum), this);
			EditButtonLinkScript(SbString("Btt_use_exp_Slot", sSlotNum), this, UIButtonMessage.Trigger.OnPress);
			EditButtonLinkScript(SbString("Btt_use_exp_Slot", sSlotNum), this, UIButtonMessage.Trigger.OnRelease);

			// 보유하고있는 포션 수
			int iNum = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(arEquip[i]);

			// 보유개수가 1개 이상이면,
			if (iNum > 0 && bUpLevel != false)
			{
				//-----------------------------------------
				// 아이템 옆에 개수 표시
				//-----------------------------------------
				ActiveUI(SbString("Equip_use_exp_num", sSlotNum), true);
				// Owned counts go through InsertComma, so 1200 is shown with a thousands
				// separator.
				EditUILabelText(SbString("Equip_use_exp_num", sSlotNum), InsertComma(iNum.ToString()));

				// An owned slot hides its "_add" marker and is drawn at full colour. All three
				// triggers route to the experience-use handlers and carry this item's stEtcInfo as
				// data.
				ActiveUI(SbString("Equip_use_exp", sSlotNum, "_add"), false);
				SetColor(SbString("Equip_use_exp", sSlotNum), UnityEngine.Color.white);
				EditButtonLinkFunction(SbString("Btt_use_exp_Slot", sSlotNum), "EH_btn_ExpUpClick");
				EditButtonLinkFunction(SbString("Btt_use_exp_Slot", sSlotNum), "EH_btn_ExpUpPress", UIButtonMessage.Trigger.OnPress);
				EditButtonLinkFunction(SbString("Btt_use_exp_Slot", sSlotNum), "EH_btn_ExpUpRelease", UIButtonMessage.Trigger.OnRelease);

				SetUIData(SbString("Btt_use_exp_Slot", sSlotNum), sEtcInfo, UIButtonMessage.Trigger.OnPress);
				SetUIData(SbString("Btt_use_exp_Slot", sSlotNum), sEtcInfo, UIButtonMessage.Trigger.OnRelease);
				SetUIData(SbString("Btt_use_exp_Slot", sSlotNum), sEtcInfo, UIButtonMessage.Trigger.OnClick);

				// A single usable slot is enough to enable the use-all button.
				bUse = true;
			}
			// 보유 개수가 0
			else {
				//-----------------------------------------
				// 아이템 옆에 개수 미표시
				//-----------------------------------------
				ActiveUI(SbString("Equip_use_exp_num", sSlotNum), false);
				// An unowned slot shows the "_add" marker and is dimmed to 30% alpha before
				// deciding whether the marker leads anywhere.
				ActiveUI(SbString("Equip_use_exp", sSlotNum, "_add"), true);

				// 아이템 램프 표시 기본 칼라..
				SetColor(SbString("Equip_use_exp", sSlotNum), new Color(1.0f, 1.0f, 1.0f, 0.3f));

				//-----------------------------------------
				// 추가 버튼 눌렀을 시 해당 기능 처리
				//-----------------------------------------
				// 레벨업이 가능하지만 포션이 없으면 상점으로. 최대5개까지
				if (bUpLevel && i < 5)
				{
					// Only the click trigger is rebound here, carrying the stEtcInfo that
					// EH_btn_buyPotion reads back and checks for a zero iIndex.
					EditButtonLinkFunction(SbString("Btt_use_exp_Slot", sSlotNum), "EH_btn_buyPotion");
                    SetUIData(SbString("Btt_use_exp_Slot", sSlotNum), sEtcInfo, UIButtonMessage.Trigger.OnClick);
                }
				else {
					// When levelling is not possible, or the slot is one of the last five, the
					// marker is hidden and the click function link is cleared.
					ActiveUI(SbString("Equip_use_exp", sSlotNum, "_add"), false);
					EditButtonLinkFunction(SbString("Btt_use_exp_Slot", sSlotNum), string.Empty);
				}
			}


			//-----------------------------------------
			// 미리보기 표시
			//-----------------------------------------
			int iExp = (int)CDefine.ToHalfAdjust(sEtcInfo.fEtcValue, 0.0);
			// The preview rounds the item's fEtcValue through ToHalfAdjust with 0.0 and shows it
			// as, for example, "+1,500XP" for a value of 1500.
			EditUILabelText(SbString("Equip_use_exp_max", sSlotNum), SbString("+", InsertComma(iExp.ToString()), "XP"));
		}

		// 올릴 레벨이 있으면,
		SetUIButtonEnabled("Btt_use_exp_all", bUse);
		// The use-all button is linked only when enabled. When disabled, its previous link is left
		// untouched.
		if (bUse)
		{
			EditButtonLinkScript("Btt_use_exp_all", this);
			EditButtonLinkFunction("Btt_use_exp_all", "EH_btn_ExpUpToLevel");
		}

		// Potion 확인 표시
		if (bUpLevel)
		{
			// Exactly one of the two potion groups is visible: the normal set while a level-up is
			// possible, otherwise the max set.
			ActiveUI("exp_potion_set", true);
			ActiveUI("exp_max_potion_set", false);
		}
		else {
			ActiveUI("exp_potion_set", false);
			ActiveUI("exp_max_potion_set", true);
		}

		// The character slot scroll is re-initialised on every redraw, including the one
		// EH_btn_BuyPotion triggers after a purchase.
		StartCoroutine(InitScrollCharSlot(0.0f));
	}

	/// <summary>
	/// Opens or refreshes the potion purchase popup for the clicked slot, with data being the slot
	/// button's GameObject.
	/// </summary>
	void EH_btn_buyPotion(object data)
	{
		// The stEtcInfo stored on the clicked button's OnClick data is required, and an iIndex of
		// 0 is treated as no item.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		stEtcInfo sEtcItemInfo = (stEtcInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		if (sEtcItemInfo.iIndex == 0)
			return;
        // 해당 UI 추가
        string sAdd = "_buy";
        // The popup is created only if no object named "popup_buy_potion_Panel(Clone)_buy" exists.
        // Repeated clicks reuse it, and the rest of this method rewrites its contents.
        if (GetUI(SbString("popup_buy_potion_Panel(Clone)", sAdd)) == null)
        {
            GameObject clone = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_potion_Panel"));
            AddDynamicUI(clone.transform, "Anchor", sAdd);
            AddPopupUI(clone.name);
        }

        // The "_buy" suffix is appended to every child name used below, so these names address the
        // children of this popup instance.
        EditButtonLinkScript(SbString("Btt_close", sAdd), this);
        EditButtonLinkFunction(SbString("Btt_close", sAdd), "RemovePopupUI");

		CAdvanceControl pAdvance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CLanguageControl LanguageCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		// 툴팁에 내용 표시
		ActiveUI(SbString("sprite_rune_slot", sAdd), false);
		// Of the slot sprites, only the etc-item slot is shown, and the grade sprite is hidden.
		ActiveUI(SbString("sprite_material_slot", sAdd), false);
		ActiveUI(SbString("sprite_etc_slot", sAdd), true);
		ActiveUI(SbString("sprite_part_slot", sAdd), false);
		ActiveUI(SbString("sprite_relic_slot", sAdd), false);
		ActiveUI(SbString("sprite_item_grade", sAdd), false);
		EditUISprite(SbString("sprite_etc_slot", sAdd), sEtcItemInfo.strIcon);
		EditUILabelText(SbString("txt_item_name", sAdd), sEtcItemInfo.iCodeName);
		EditUILabelText(SbString("txt_item_type", sAdd), sEtcItemInfo.iCodeOption);

		// Items in group 12 show a localized label followed by their rounded fEtcValue. Any other
		// group shows its explanation text code.
		if (sEtcItemInfo.btGroup == 12) {
			int iEtcValue = (int)CDefine.ToHalfAdjust(sEtcItemInfo.fEtcValue, 0.0);
			EditUILabelText(SbString("txt_item_base_Status", sAdd), SbString(LanguageCtrl.GetText(10000003), " +", InsertComma(iEtcValue.ToString())));
		}
		else
			EditUILabelText(SbString("txt_item_base_Status", sAdd), sEtcItemInfo.iCodeExplain);

		// 보유 개수가 있으면 수량 표시
		int iItemNum = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(sEtcItemInfo.iIndex);
		// The owned count label is hidden at zero, but its text is still written as "x0".
		ActiveUI(SbString("txt_slot_num", sAdd), iItemNum != 0);

		EditUILabelText(SbString("txt_slot_num", sAdd), SbString("x", InsertComma(iItemNum.ToString())));					
		SetColor(SbString("sprite_slot_rarity", sAdd), pAdvance.GetMasteryColor((byte)sEtcItemInfo.btGrade));

		// Press and release on the item element carry the item index for the detail handlers.
		EditButtonLinkScript(SbString("Btt_buy_item_element", sAdd), this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction(SbString("Btt_buy_item_element", sAdd), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		SetUIData(SbString("Btt_buy_item_element", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnPress);

		EditButtonLinkScript(SbString("Btt_buy_item_element", sAdd), this, UIButtonMessage.Trigger.OnRelease);
		EditButtonLinkFunction(SbString("Btt_buy_item_element", sAdd), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		SetUIData(SbString("Btt_buy_item_element", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnRelease);

		// The shop entry is looked up by the etc item's iIndex, and the same index is stored as
		// data on min, plus, max and the buy button, which each look it up again.
		CShopControl pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem m_sShopItemInfo = pShopCtrl.GetShopItemInfo(sEtcItemInfo.iIndex);

		// Min and plus are bound on click, press and release, with release going to the shared
		// handler that clears the press time. Max is bound on click only.
		EditButtonLinkScript(SbString("Btt_min", sAdd), this);
		EditButtonLinkFunction(SbString("Btt_min", sAdd), "EH_btn_item_click_min");
		SetUIData(SbString("Btt_min", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript(SbString("Btt_min", sAdd), this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction(SbString("Btt_min", sAdd), "EH_btn_item_detail_min", UIButtonMessage.Trigger.OnPress);
		SetUIData(SbString("Btt_min", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnPress);

		EditButtonLinkScript(SbString("Btt_min", sAdd),this, UIButtonMessage.Trigger.OnRelease);
		EditButtonLinkFunction(SbString("Btt_min", sAdd), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
		SetUIData(SbString("Btt_min", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnRelease);

		EditButtonLinkScript(SbString("Btt_plus", sAdd), this);
		EditButtonLinkFunction(SbString("Btt_plus", sAdd), "EH_btn_item_click_plus");
		SetUIData(SbString("Btt_plus", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript(SbString("Btt_plus", sAdd), this, UIButtonMessage.Trigger.OnPress);
		EditButtonLinkFunction(SbString("Btt_plus", sAdd), "EH_btn_item_detail_plus", UIButtonMessage.Trigger.OnPress);
		SetUIData(SbString("Btt_plus", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnPress);

		EditButtonLinkScript(SbString("Btt_plus", sAdd), this, UIButtonMessage.Trigger.OnRelease);
		EditButtonLinkFunction(SbString("Btt_plus", sAdd), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
		SetUIData(SbString("Btt_plus", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnRelease);

		EditButtonLinkScript(SbString("Btt_max", sAdd), this);
		EditButtonLinkFunction(SbString("Btt_max", sAdd), "EH_btn_item_click_max");
		SetUIData(SbString("Btt_max", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);

		int iHaveCash = CSingleton<CClient>.Instance.pUser.pUserInfo.iCash;
		EditUILabelText(SbString("popup_txt_cost_num", sAdd), SbString(InsertComma(m_sShopItemInfo.iPriceCash.ToString()), " / ", InsertComma(iHaveCash.ToString())));
		// If even one unit costs more than the user's cash, the popup shows the price in red with
		// a zero count and disabled quantity buttons, and the buy button only closes the popup.
		if (m_sShopItemInfo.iPriceCash > iHaveCash)
		{
			SetColor(SbString("popup_txt_cost_num", sAdd), Color.red);
			m_iSelectBuyItemCount = 0;
			SetUIButtonEnabled(SbString("Btt_min", sAdd), false);
			SetUIButtonEnabled(SbString("Btt_plus", sAdd), false);
			SetUIButtonEnabled(SbString("Btt_max", sAdd), false);
			ActiveUI(SbString("popup_txt_need_cash", sAdd), true);

			EditButtonLinkScript(SbString("Btt_shop_potion", sAdd), this);
			EditButtonLinkFunction(SbString("Btt_shop_potion", sAdd), "RemovePopupUI");
			EditUILabelText(SbString("txt_shop_potion", sAdd), 10011069);
		}
		else
		{
			RevertOriginalColor(SbString("popup_txt_cost_num", sAdd));
			// When affordable, the quantity starts at 1 and the buy button leads to
			// EH_btn_check_buy_potion with the item index as click data.
			m_iSelectBuyItemCount = 1;
			SetUIButtonEnabled(SbString("Btt_min", sAdd), true);
			SetUIButtonEnabled(SbString("Btt_plus", sAdd), true);
			SetUIButtonEnabled(SbString("Btt_max", sAdd), true);
			ActiveUI(SbString("popup_txt_need_cash", sAdd), false);

			EditButtonLinkScript(SbString("Btt_shop_potion", sAdd), this);
			EditButtonLinkFunction(SbString("Btt_shop_potion", sAdd), "EH_btn_check_buy_potion");

			EditUILabelText(SbString("txt_shop_potion", sAdd), 10000019);
			SetUIData(SbString("Btt_shop_potion", sAdd), sEtcItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		}

		// The count label reflects whichever branch ran: "0" when unaffordable and "1" otherwise.
		EditUILabelText(SbString("popup_txt_num", sAdd), m_iSelectBuyItemCount.ToString());
	}

    /// <summary>
    /// Opens the purchase confirmation popup for the quantity currently held in
    /// m_iSelectBuyItemCount.
    /// </summary>
    void EH_btn_check_buy_potion(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int _shopItemIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CShopControl pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem m_sShopItemInfo = pShopCtrl.GetShopItemInfo(_shopItemIndex);

        if (m_sShopItemInfo.iIndex == 0)
            return;

        // The total is price times quantity, for example 50 times 3 gives 150.
        int iBuyCost = m_sShopItemInfo.iPriceCash * m_iSelectBuyItemCount;
        //-----------------------------------------
        // 구매을 하겠냐는 UI 창 추가
        //-----------------------------------------
        GameObject clone5 = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));

        // The confirmation popup uses the "_item" suffix and is created on every call.
        // EH_btn_BuyPotion removes it by the matching name.
        string sAdd5 = "_item";
        AddDynamicUI(clone5.transform, "Anchor", sAdd5);
        AddPopupUI(SbString("popup_buy_item_Q_Panel(Clone)", sAdd5));

        EditButtonLinkScript(SbString("Btt_buy_item_Q_ok", sAdd5), this);
        EditButtonLinkFunction(SbString("Btt_buy_item_Q_ok", sAdd5), "EH_btn_BuyPotion");
        // The whole stShopItem struct is stored as click data, so the buy step does not look the
        // shop entry up again.
        SetUIData(SbString("Btt_buy_item_Q_ok", sAdd5), m_sShopItemInfo, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript(SbString("Btt_buy_item_Q_cancel", sAdd5), this);
        EditButtonLinkFunction(SbString("Btt_buy_item_Q_cancel", sAdd5), "RemovePopupUI");
        EditUILabelText(SbString("popup_txt_goods", sAdd5), m_sShopItemInfo.iNameCode);
        EditUILabelText(SbString("txt_cash_image001", sAdd5), (InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash.ToString())));
        ActiveUI(SbString("cash_group", sAdd5), true);
        EditUILabelText(SbString("cash_price", sAdd5), InsertComma(iBuyCost.ToString()));
    }

	/// <summary>
	/// Completes a potion purchase from the confirmation popup's OK button.
	/// </summary>
	void EH_btn_BuyPotion(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		stShopItem m_sShopItemInfo = (stShopItem)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		if (m_sShopItemInfo.iIndex == 0)
			return;
		
		// The cost is checked against cash again at this point, because the confirmation step only
		// displayed it. If cash is short, nothing changes and both popups stay open.
		int iBuyCost = m_sShopItemInfo.iPriceCash * m_iSelectBuyItemCount;
		// The order is: deduct cash, report spending to quests with the same cost, then add
		// m_iSelectBuyItemCount units of the shop entry's iItemIndex.
		if (iBuyCost > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
			return;

		// 구입 비용 차감
		CSingleton<CClient>.Instance.pUser.pUserInfo.iCash -= iBuyCost;

		// 다이아 사용 퀘스트
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iBuyCost);

		// 아이템 구매
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(m_sShopItemInfo.iItemIndex, m_iSelectBuyItemCount);

		// 사용이 끝난 레벨 상승 포션 구매 UI 와 구매 확실한가 UI 는 삭제 한다.
		RemovePopupUI(SbString("popup_buy_item_Q_Panel(Clone)", "_item"), true);
		// Both popups are removed by their suffixed clone names before the panel is redrawn.
		RemovePopupUI(SbString("popup_buy_potion_Panel(Clone)", "_buy"), true);

		CSoundControl m_pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		m_pSoundControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);

		// The user data is saved after the purchase has been applied, and then the level panel is
		// rebuilt for iCharacter so slot counts and bindings reflect the new items.
		CSingleton<CFileControl>.Instance.SaveFile(false);

		CCharacterControl pCharacter = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CCharacter pHaveCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacter);

		// The character lookup uses the iCharacter field, so the panel redraws for whichever
		// character that field currently names.
		disp_upgrade_level(pCharacter.GetCharacterInfo(pHaveCharacter.iCharacterIndex), pHaveCharacter);

        // Shop - Item
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", m_sShopItemInfo.iItemIndex.ToString(), string.Empty, 1);
    }

	/// <summary>
	/// -버튼 클릭
	/// </summary>
	void EH_btn_item_click_min(object data)
	{
		// Decreases the quantity, but never below 1. At 1 the click does nothing.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if (m_iSelectBuyItemCount > 1)
		{
			m_iSelectBuyItemCount--;
			// Reuses EH_btn_item_detail_plus on the "_buy" min button, whose press data holds the
			// item index, to redraw the count and cost labels and clamp the count to what cash
			// allows.
			EH_btn_item_detail_plus(GetUI("Btt_min_buy").gameObject);
		}
	}

	/// <summary>
	/// +버튼 클릭
	/// </summary>
	void EH_btn_item_click_plus(object data)
	{
		// Increases the quantity only if one more unit is still affordable.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		int _shopItemIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem m_sShopItemInfo = pShopCtrl.GetShopItemInfo(_shopItemIndex);

		if (m_sShopItemInfo.iIndex == 0)
			return;

		// For example, with a price of 50, cash of 120 and a count of 2, the next step would cost
		// 150, which exceeds 120, so the count stays 2.
		int iBuyCost = m_sShopItemInfo.iPriceCash * (m_iSelectBuyItemCount + 1);
		if (iBuyCost > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
			return;

		m_iSelectBuyItemCount++;
		// After incrementing, the labels are refreshed through the press handler using the "_buy"
		// plus button's press data.
		EH_btn_item_detail_plus(GetUI("Btt_plus_buy").gameObject);
	}

	/// <summary>
	/// Max 버튼 클릭
	/// </summary>
	void EH_btn_item_click_max(object data)
	{
		// Sets the quantity to the most units that cash covers.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		int _shopItemIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		CShopControl pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem m_sShopItemInfo = pShopCtrl.GetShopItemInfo(_shopItemIndex);

		if (m_sShopItemInfo.iIndex == 0)
			return;

		// This is integer division before FloorToInt, so a cash of 120 with a price of 50 gives 2
		// and a cost of 100. Cash below the price gives 0.
		m_iSelectBuyItemCount = Mathf.FloorToInt(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash / m_sShopItemInfo.iPriceCash);
		int iBuyCost = m_sShopItemInfo.iPriceCash * m_iSelectBuyItemCount;

		string sOption = "_buy";

		EditUILabelText(SbString("popup_txt_num", sOption), InsertComma(m_iSelectBuyItemCount.ToString()));
		int iHaveCash = CSingleton<CClient>.Instance.pUser.pUserInfo.iCash;
		EditUILabelText(SbString("popup_txt_cost_num", sOption), SbString(InsertComma(iBuyCost.ToString()), " / ", InsertComma(iHaveCash.ToString())));
	}

	/// <summary>
	/// -버튼 누르고 있을때
	/// </summary>
	void EH_btn_item_detail_min(object data)
	{
		// Runs on pressing the min button. It does not decrement; it only lifts a count below 1 up
		// to 1 and redraws the labels.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;

		int _shopItemIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

		CShopControl pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem m_sShopItemInfo = pShopCtrl.GetShopItemInfo(_shopItemIndex);

		if (m_sShopItemInfo.iIndex == 0)
			return;

		// For example, after Max produced 0, pressing min shows 1 and its one-unit cost.
		if (m_iSelectBuyItemCount < 1)
		{
			m_iSelectBuyItemCount = 1;
		}

		int iBuyCost = m_sShopItemInfo.iPriceCash * m_iSelectBuyItemCount;

		string sOption = "_buy";

		EditUILabelText(SbString("popup_txt_num", sOption), InsertComma(m_iSelectBuyItemCount.ToString()));
		int iHaveCash = CSingleton<CClient>.Instance.pUser.pUserInfo.iCash;
		EditUILabelText(SbString("popup_txt_cost_num", sOption), SbString(InsertComma(iBuyCost.ToString()), " / ", InsertComma(iHaveCash.ToString())));
	}

	/// <summary>
	/// +버튼 누르고 있을 때
	/// </summary>
	void EH_btn_item_detail_plus(object data)
	{
		// Runs on pressing plus and also serves as the label refresher for the click handlers. It
		// clamps the count down to what cash covers before drawing.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;

		int _shopItemIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

		CShopControl pShopCtrl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem m_sShopItemInfo = pShopCtrl.GetShopItemInfo(_shopItemIndex);

		if (m_sShopItemInfo.iIndex == 0)
			return;

		// If the current count is unaffordable, it is reduced to cash divided by price. For
		// example, a count of 5 at a price of 50 with cash of 120 becomes 2 with a cost of 100.
		int iBuyCost = m_sShopItemInfo.iPriceCash * m_iSelectBuyItemCount;
		if (iBuyCost > CSingleton<CClient>.Instance.pUser.pUserInfo.iCash)
		{
			m_iSelectBuyItemCount = Mathf.FloorToInt(CSingleton<CClient>.Instance.pUser.pUserInfo.iCash / m_sShopItemInfo.iPriceCash);
			iBuyCost = m_sShopItemInfo.iPriceCash * m_iSelectBuyItemCount;
		}

		string sOption = "_buy";

		EditUILabelText(SbString("popup_txt_num", sOption), InsertComma(m_iSelectBuyItemCount.ToString()));
		int iHaveCash = CSingleton<CClient>.Instance.pUser.pUserInfo.iCash;
		EditUILabelText(SbString("popup_txt_cost_num", sOption), SbString(InsertComma(iBuyCost.ToString()), " / ", InsertComma(iHaveCash.ToString())));
    }

	/// <summary>
	/// +,- 버튼 놓을 때
	/// </summary>
	void EH_btn_item_detail_release()
	{
		// Release of either min or plus resets m_fSelectBuyPressTime to zero.
		m_fSelectBuyPressTime = 0.0f;
	}
}
