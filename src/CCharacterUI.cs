/*
 * Runs the character screen: it picks the selected character, builds per-character state, keeps
 * the "new" indicator marks current, and handles the escape key. Awake sets up the client and UI,
 * fills the overdrive table and chooses iCharacter, which Start then uses. Start builds the unit,
 * skin and skill dictionaries for each active character, applies any pending sub-menu, localizes
 * labels, wires the buttons and forces a first RefreshNewMark. RefreshNewMark reads the current
 * panel, part, skill tab, skill slot and upgrade tab to decide which marks to show. EscProcess
 * closes one layer per call in a fixed priority order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using ProtocolBuffer;
using Protocol;
using NetworkLibrary.http;
using NetworkLibrary.http.Error;
using com.ootii.Messages;
using System.Linq;
using NetworkLibrary.NetworkLibrary.Http;
using SendBirdDLL;

public partial class CCharacterUI : CUI
{
    private float m_fDelayTime = 1f;
    /// <summary>
    /// Unscaled-time deadline for RefreshNewMark: calls before this time do nothing unless forced,
    /// and each run moves the deadline 0.1 seconds past the current time.
    /// </summary>
    private float m_fNewMarkUpdateTime;

    /// <summary>
    /// Keyed by character index, with one empty inner dictionary added per active character in
    /// Start. Dictionary.Add throws on a repeated key, so Start's loop must not run twice on the
    /// same instance and character indices must be unique.
    /// </summary>
    Dictionary<int, Dictionary<int, CUnit>> m_DicUnit = new Dictionary<int, Dictionary<int, CUnit>>();
    /// <summary>
    /// Character index to selected skin. Start stores the owned character's iSkin, or 0 for an
    /// active character the user does not own.
    /// </summary>
    Dictionary<int, int> m_dicSelectSkin = new Dictionary<int, int>();
    /// <summary>
    /// Character index to skill index to skill info. For owned characters each entry is a new
    /// cSkillInfo built from the character's dicSkillInfo entry; unowned characters get an empty
    /// inner dictionary.
    /// </summary>
    Dictionary<int, Dictionary<int, CCharacter.cSkillInfo>> m_dicSelectSkill = new Dictionary<int, Dictionary<int, CCharacter.cSkillInfo>>();
    List<int> lstHaveIndex = new List<int>();

    float m_fUpdateTime;

    CItem m_pTempItem = new CItem();

    /// <summary>
    /// Which main panel is showing. RefreshNewMark hides the menu mark of the panel already open
    /// (upgrade, skill or characterinfo), so a mark only points at a panel the user is not looking
    /// at.
    /// </summary>
    CCharacterUI.e_DisplayUI m_eDisplayUI = CCharacterUI.e_DisplayUI.characterinfo;
    /// <summary>
    /// Selected equipment part. It decides which part's upgrade flag drives the upgrade,
    /// auto-upgrade and expansion marks, and which equip-detail tab has its mark hidden.
    /// </summary>
    CItem.e_ItemPart m_eSelectPart = CItem.e_ItemPart.weapon;
    List<int> lstUpgradeMaterial = new List<int>();

    /// <summary>
    /// Start overwrites this with the index of the active character that has the lowest iOrder.
    /// Because iMinOrder starts at int.MaxValue, the first active character always replaces the 999
    /// start value. On ties the first one found wins, since the comparison is strict.
    /// </summary>
    int iMinKey = 999;
    /// <summary>
    /// Index of the active character with the highest iOrder. iMaxOrder starts at 0 and the test is
    /// strict, so if every active order is 0 or less this stays 0. For orders 3, 1, 5 the key
    /// becomes the index of the order-5 character.
    /// </summary>
    int iMaxKey = 0;
    /// <summary>
    /// Index (not list position) of the character being shown. Awake sets it, and RefreshNewMark
    /// uses it to choose which character's detailed marks to update.
    /// </summary>
    public int iCharacter;
    /// <summary>
    /// Number of active characters, recounted from 0 by Start's setup loop.
    /// </summary>
    int iCharacterCount = 0;

    int m_iSelectBuyItemCount = 1;
    bool bUpgradeAuto = false;
    bool bCheckUpgrade = false;
    int iCharacterPrev = 1;

    int iSelectRelicSlot;

    /// <summary>
    /// Selected core slot, with -1 meaning none. It is reset to -1 when the core inventory popup is
    /// closed.
    /// </summary>
    int m_iSelectCoreSlot = -1;

    /// <summary>
    /// Core indices chosen for use. This list is cleared together with the slot reset when the core
    /// inventory popup closes.
    /// </summary>
    public List<int> m_lstSelectUseCoreIndex = new List<int>();

    CAnimatorController.e_State m_ePrevState;

    bool m_bPrevHaveCharacter;

    bool bSameSkillSetting = true;

    private CCharacterUI.e_DisplayUI m_ePrevSwapCharacter;
    private CCharacterUI.e_DisplayUI m_eSwapCharacter;

    CCharacterUI.e_InvenMenu m_eInvenMenu;
    CCharacterUI.e_UpgradeMenu m_eUpgradeMenu;
    CCharacterUI.e_UpgradePrice m_eUpgradePrice;

    bool m_bLayerUpdate = false;

    CCharacterUI.e_EquipDetail m_eEquipDetail;

    CCharacterUI.e_SkillMenu m_eSkillMenu;

    float fSpeed = 3000f;

    string m_strSelectMenu = string.Empty;

    bool m_bPotionInfo = false;

    #region Position

    Vector3 m_v3SelectPosition = new Vector3(0f, -125f, 500f);
    Vector3 m_v3PrevPosition = new Vector3(-700f, -125f, 500f);
    Vector3 m_v3NextPosition = new Vector3(400f, -125f, 500f);

    bool m_bDragCharacter = false;
    Vector2 speed = new Vector2(1, 1);
    Vector2 m_v2DragCharacter = Vector2.zero;

    float x;

    #endregion

    #region Alert Message

    int m_iSelectUsePotionCount;
    float m_fSelectSellPressTime;
    float m_fSelectBuyPressTime;
    float m_fGradePressTime;
    /// <summary>
    /// Extra grade-up count that RefreshNewMark adds to the character's btGradePart before
    /// comparing the result against the next rank's required part count.
    /// </summary>
    int m_iGradeUpCount;
    float m_fSelectSwapPressTime;
    int m_iSelectSwapItemCount;
    int m_iSelectItemIndex;
    CItem.e_Grade m_eSelectMixGrade;
    #endregion

    /// <summary>
    /// One entry per item part, from none up to but not including max. Awake creates every entry at
    /// 0, so lookups by any part in that range find a key.
    /// </summary>
    Dictionary<CItem.e_ItemPart, int> m_dicSelectOverDrive = new Dictionary<CItem.e_ItemPart, int>();

    #region Master 

    /// <summary>
    /// Selected skill slot, numbered 1 to 6. Slot n matches skill index n-1 in the
    /// PossibleUpgradeSkill and PossibleRankUpSkill calls, so slot 1 uses index 0.
    /// </summary>
    int m_iSelectSkillSlot = 1;

    /// <summary>
    /// Awake sets this to true whenever the global iSelectMainUICharacter is not 0; otherwise it
    /// stays false.
    /// </summary>
    bool m_bSelectCharacterRecordIndex = false;

    #endregion

    /// <summary>
    /// Turns off the visual manager's use-visual before the base teardown in baseOnDestroy runs.
    /// </summary>
    void OnDestroy()
    {
		CVisualManager pVisual = CSingleton<CVisualManager>.Instance;
		pVisual.OffSetUseVisual ();

        baseOnDestroy();
    }

    /// <summary>
    /// Runs before Start. It names the scene, sets the game state, initializes the client and then
    /// the 2D and 3D UI. After that it fills the overdrive table and chooses the starting
    /// character.
    /// </summary>
    void Awake()
    {
        m_strThisScene = CDefine.strSceneCharacter;
        CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_CHARACTER;

        CSingleton<CClient>.Instance.Init();

        InitUI();

        Init3DUI();

        // Adds a zero overdrive entry for every part value between none and max, so the dictionary
        // needs no missing-key checks later.
        for (CItem.e_ItemPart ePart = CItem.e_ItemPart.none; ePart < CItem.e_ItemPart.max; ePart++)
        {
            m_dicSelectOverDrive.Add(ePart, 0);
        }

        // A negative global selection means no character was chosen, so the first active character
        // after SortByOrder is used. Indexing list[0] throws if no character is active. A value of
        // 0 or more is used as the character index as it stands.
        if(CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter < 0)
        {
            CCharacterControl pConChar = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            List<stCharacterInfo> list = pConChar.ListActiveCharacters();
            list.Sort(SortByOrder);

            iCharacter = list[0].iIndex;
        }
        else
        {
            iCharacter = CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter;
        }

        if(CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter != 0)
        {
            m_bSelectCharacterRecordIndex = true;
        }
    }

    /// <summary>
    /// Builds per-character state for every active character, then applies a pending sub-menu,
    /// localizes labels, links buttons, shows the owned/active count and forces the first mark
    /// refresh. It relies on Awake having set iCharacter.
    /// </summary>
    void Start()
    {
        SetInfoCharacter();

         CCharacterControl conChar = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        Vector3 pos = Vector3.zero;

        iCharacterCount = 0;
        int iMinOrder = int.MaxValue;
        int iMaxOrder = 0;

        // Goes over every character definition and skips inactive ones. Each active one gets
        // entries in m_DicUnit, m_dicSelectSkin and m_dicSelectSkill, and is counted in
        // iCharacterCount.
        for (int i = 0; i < conChar.GetCharacterCount(); i++)
        {
            stCharacterInfo info = conChar.GetCharacterInfo(i);

            if (info.bActive == false)
                continue;

            if (iCharacter == info.iIndex)
            {
                pos = m_v3SelectPosition;
            }
            else
            {
                pos = m_v3PrevPosition;
            }

            if (iMinOrder > info.iOrder)
            {
                iMinOrder = info.iOrder;
                iMinKey = info.iIndex;
            }

            if (iMaxOrder < info.iOrder)
            {
                iMaxOrder = info.iOrder;
                iMaxKey = info.iIndex;
            }

            Dictionary<int, CUnit> unitList = new Dictionary<int, CUnit>();
            m_DicUnit.Add(info.iIndex, unitList);

            CCharacter pCharacter = null;
            // Linear search of the user's owned characters for this index. It stops at the first
            // match and leaves pCharacter null when the character is not owned.
            foreach (CCharacter pChar in CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter)
            {
                if(pChar.iCharacterIndex == info.iIndex)
                {
                    pCharacter = pChar;
                    break;
                }
            }

            m_dicSelectSkin.Add(info.iIndex, 0);
            m_dicSelectSkill.Add(info.iIndex, new Dictionary<int, CCharacter.cSkillInfo>());

            // An owned character gets its current skill info and equipped skin. An unowned one is
            // shown with skin 0. swap_skin is called in both cases.
            if (pCharacter != null)
            {
                foreach(int iSkillIndex in pCharacter.dicSkillInfo.Keys)
                {
                    m_dicSelectSkill[pCharacter.iCharacterIndex].Add(iSkillIndex, new CCharacter.cSkillInfo(pCharacter.dicSkillInfo[iSkillIndex]));
                }

                m_dicSelectSkin[info.iIndex] = pCharacter.iSkin;
                swap_skin(pCharacter.iCharacterIndex, pCharacter.iSkin);
            }
            else
            {
                swap_skin(info.iIndex, 0);
            }

            m_bLayerUpdate = false;
            iCharacterCount++;
        }

        // Applies the sub-menu that the global UI asked to open, then clears the request so it
        // does not apply again the next time this screen loads.
        this.SetCharacterMenu(CSingleton<CGlobalUI>.Instance.m_strGoSubMenu);
        CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = string.Empty;

        // 언어 적용
        EditLanguageText();

        CLanguageControl pLangCon = (CLanguageControl)(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));

        EditUILabelText("label_skin1", pLangCon.GetText(10008510));
        EditUILabelText("label_skin2", SbString(pLangCon.GetText(10000256), "1"));

        EditButtonLinkScript("Btt_buy_detail", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_buy_detail", "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_screenshot", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_screenshot", "EH_btn_ScreenShot", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_Formation", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_Formation", "EH_btn_GoFormation", UIButtonMessage.Trigger.OnClick);

        {
            // Counts the active characters again, for the label only. For example, 7 owned
            // characters and 12 active ones shows "7/12".
            int iCount = 0;
            for (int i = 0; i < conChar.GetCharacterCount(); i++)
            {
                stCharacterInfo info = conChar.GetCharacterInfo(i);

                if (info.bActive == false)
                    continue;

                iCount++;
            }

            EditUILabelText("txt_hunters_all_num", SbString(CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count, "/", iCount));

            // Hands this screen to the global item panel and ad-timer updates, then forces a full
            // mark refresh that ignores the throttle.
            CSingleton<CGlobalUI>.Instance.UseItemPanel(this);
            CSingleton<CGlobalUI>.Instance.AdTimeUpdate(this, true);

            RefreshNewMark(true);
        }
    }

    /// <summary>
    /// Recomputes every indicator mark from control queries. It is throttled to one run per 0.1
    /// seconds of unscaled time: a call at 5.00 sets the deadline to 5.10, and calls at 5.05 do
    /// nothing unless bForce is true. Every mark is only changed when its parent object is active.
    /// </summary>
    public void RefreshNewMark(bool bForce = false)
    {
        if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
        {
            m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

            CCharacterControl pCon = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CItemControl pItemCon = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            CMapControl pMapCon = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            CAdvanceControl pAdvanceCon = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

            DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

            var userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            // 영웅 메뉴
            if (GetParentActiveUI("new_mark_menu_Formation"))
            {
                // Shows the formation menu mark when the global new-character alarm is set.
                ActiveUI("new_mark_menu_Formation", CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter);
            }

            // 전투력 상승
            if (GetParentActiveUI("new_mark_hunter_buff"))
            {
                ActiveUI("new_mark_hunter_buff", CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff);
            }

            cShopSaveInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

            // The free core gacha mark needs both conditions: core gacha must be possible and
            // btFreeCoreGold must be greater than 0. The same value also feeds the upgrade menu
            // mark below.
            bool bFreeCoreGachaAlarm = pItemCon.PossibleCoreGacha() && pInfo.btFreeCoreGold > 0;
            if (GetParentActiveUI("new_mark_core_gacha"))
            {
                ActiveUI("new_mark_core_gacha", bFreeCoreGachaAlarm);
            }

            // 영웅들
            List<stCharacterInfo> list = pCon.ListActiveCharacters();
            list.Sort(SortByOrder);

            for (int i = 0; i < list.Count; i++)
            {
                stCharacterInfo ch = list[i];

                // 영웅 장비
                bool bCanEquipWeapon = pItemCon.PossibleUpgradeItem(ch.iIndex, CItem.e_ItemPart.weapon);
                bool bCanEquipArmor = pItemCon.PossibleUpgradeItem(ch.iIndex, CItem.e_ItemPart.armor);
                bool bCanEquipHand = pItemCon.PossibleUpgradeItem(ch.iIndex, CItem.e_ItemPart.glove);
                bool bCanEquipFoot = pItemCon.PossibleUpgradeItem(ch.iIndex, CItem.e_ItemPart.shoes);

                bool bCanEquip = 
                    bCanEquipWeapon || bCanEquipArmor || bCanEquipHand || bCanEquipFoot;

                // 영웅 스킬
                bool bCanSkillUp_1 = pItemCon.PossibleUpgradeSkill(ch.iIndex, 0);
                bool bCanSkillUp_2 = pItemCon.PossibleUpgradeSkill(ch.iIndex, 1);
                bool bCanSkillUp_3 = pItemCon.PossibleUpgradeSkill(ch.iIndex, 2);
                bool bCanSkillUp_4 = pItemCon.PossibleUpgradeSkill(ch.iIndex, 3);
                bool bCanSkillUp_5 = pItemCon.PossibleUpgradeSkill(ch.iIndex, 4);
                bool bCanSkillUp_6 = pItemCon.PossibleUpgradeSkill(ch.iIndex, 5);

                bool bCanSkillUp =
                    bCanSkillUp_1 || bCanSkillUp_2 || bCanSkillUp_3 || bCanSkillUp_4 || bCanSkillUp_5 || bCanSkillUp_6;

                // 영웅 스킬 등급 상승
                bool bCanSkillRankUp_1 = pItemCon.PossibleRankUpSkill(ch.iIndex, 0);
                bool bCanSkillRankUp_2 = pItemCon.PossibleRankUpSkill(ch.iIndex, 1);
                bool bCanSkillRankUp_3 = pItemCon.PossibleRankUpSkill(ch.iIndex, 2);
                bool bCanSkillRankUp_4 = pItemCon.PossibleRankUpSkill(ch.iIndex, 3);
                bool bCanSkillRankUp_5 = pItemCon.PossibleRankUpSkill(ch.iIndex, 4);
                bool bCanSkillRankUp_6 = pItemCon.PossibleRankUpSkill(ch.iIndex, 5);

                bool bCanSkillRankUp =
                    bCanSkillRankUp_1 || bCanSkillRankUp_2 || bCanSkillRankUp_3 || bCanSkillRankUp_4 || bCanSkillRankUp_5 || bCanSkillRankUp_6;

                // 영웅 마스터리
                bool bCanCharacterMasteryUp = pItemCon.PossibleMasteryUp(ch.iIndex);

                // 영웅 승격
                bool bCanCharacterGradeUp = pItemCon.PossibleRankUp(ch.iIndex);

                // 영웅 강림
                bool bCanCharacterSummon = pItemCon.PossibleSummon(ch.iIndex);

                // 포텐셜
                bool bCanCharacterPotential = pItemCon.PossiblePotential(ch.iIndex);

                // *** 탭
                bool bTeamAlarm =
                    bCanEquip ||
                    bCanSkillUp || bCanSkillRankUp ||
                    bCanCharacterMasteryUp || bCanCharacterGradeUp || bCanCharacterSummon || bCanCharacterPotential;

                // 영웅 목록 - 영웅
                if (GetParentActiveUI("new_mark_team_item" + i))
                {
                    ActiveUI("new_mark_team_item" + i, bTeamAlarm && iCharacter != ch.iIndex);
                }

                // Every mark below belongs to the selected character only, so it is updated just
                // once per refresh, on the loop pass for iCharacter.
                if (iCharacter == ch.iIndex)
                {
                    if (GetParentActiveUI("new_mark_menu_Upgrade"))
                    {
                        // The upgrade menu mark shows when free core gacha or any equipment
                        // upgrade is available, but not while the upgrade panel is already open.
                        ActiveUI("new_mark_menu_Upgrade", (bFreeCoreGachaAlarm || bCanEquip) && m_eDisplayUI != e_DisplayUI.upgrade);
                    }

                    if (GetParentActiveUI("new_mark_EquipSlot01"))
                    {
                        ActiveUI("new_mark_EquipSlot01", bCanEquipWeapon);
                    }

                    if (GetParentActiveUI("new_mark_EquipSlot02"))
                    {
                        ActiveUI("new_mark_EquipSlot02", bCanEquipArmor);
                    }

                    if (GetParentActiveUI("new_mark_EquipSlot03"))
                    {
                        ActiveUI("new_mark_EquipSlot03", bCanEquipHand);
                    }

                    if (GetParentActiveUI("new_mark_EquipSlot04"))
                    {
                        ActiveUI("new_mark_EquipSlot04", bCanEquipFoot);
                    }

                    if (GetParentActiveUI("new_mark_equip_detail_basic_detail"))
                    {
                        ActiveUI("new_mark_equip_detail_basic_detail", bCanEquip && m_eEquipDetail != e_EquipDetail.upgrade);
                    }

                    if (GetParentActiveUI("new_mark_equip_detail_1"))
                    {
                        // Each equip-detail tab shows its part's mark only when that part is not
                        // the one selected. The selected part's state is shown through the
                        // action-button marks in the switch that follows.
                        ActiveUI("new_mark_equip_detail_1", bCanEquipWeapon && m_eSelectPart != CItem.e_ItemPart.weapon);
                    }
                    if (GetParentActiveUI("new_mark_equip_detail_2"))
                    {
                        ActiveUI("new_mark_equip_detail_2", bCanEquipArmor && m_eSelectPart != CItem.e_ItemPart.armor);
                    }
                    if (GetParentActiveUI("new_mark_equip_detail_3"))
                    {
                        ActiveUI("new_mark_equip_detail_3", bCanEquipHand && m_eSelectPart != CItem.e_ItemPart.glove);
                    }
                    if (GetParentActiveUI("new_mark_equip_detail_4"))
                    {
                        ActiveUI("new_mark_equip_detail_4", bCanEquipFoot && m_eSelectPart != CItem.e_ItemPart.shoes);
                    }

                    // Picks the selected part's upgrade flag and applies it to the upgrade,
                    // auto-upgrade and expansion button marks. For none or any other part, these
                    // marks are left unchanged.
                    switch (m_eSelectPart)
                    {
                        case CItem.e_ItemPart.weapon:
                            {
                                if(GetParentActiveUI("new_mark_upgrade_item"))
                                {
                                    ActiveUI("new_mark_upgrade_item", bCanEquipWeapon);
                                }
                                if (GetParentActiveUI("new_mark_auto_upgrade_item"))
                                {
                                    ActiveUI("new_mark_auto_upgrade_item", bCanEquipWeapon);
                                }
                                if (GetParentActiveUI("new_mark_expansion_item"))
                                {
                                    ActiveUI("new_mark_expansion_item", bCanEquipWeapon);
                                }
                            }
                            break;
                        case CItem.e_ItemPart.armor:
                            {
                                if (GetParentActiveUI("new_mark_upgrade_item"))
                                {
                                    ActiveUI("new_mark_upgrade_item", bCanEquipArmor);
                                }
                                if (GetParentActiveUI("new_mark_auto_upgrade_item"))
                                {
                                    ActiveUI("new_mark_auto_upgrade_item", bCanEquipArmor);
                                }
                                if (GetParentActiveUI("new_mark_expansion_item"))
                                {
                                    ActiveUI("new_mark_expansion_item", bCanEquipArmor);
                                }
                            }
                            break;
                        case CItem.e_ItemPart.glove:
                            {
                                if (GetParentActiveUI("new_mark_upgrade_item"))
                                {
                                    ActiveUI("new_mark_upgrade_item", bCanEquipHand);
                                }
                                if (GetParentActiveUI("new_mark_auto_upgrade_item"))
                                {
                                    ActiveUI("new_mark_auto_upgrade_item", bCanEquipHand);
                                }
                                if (GetParentActiveUI("new_mark_expansion_item"))
                                {
                                    ActiveUI("new_mark_expansion_item", bCanEquipHand);
                                }
                            }
                            break;
                        case CItem.e_ItemPart.shoes:
                            {
                                if (GetParentActiveUI("new_mark_upgrade_item"))
                                {
                                    ActiveUI("new_mark_upgrade_item", bCanEquipFoot);
                                }
                                if (GetParentActiveUI("new_mark_auto_upgrade_item"))
                                {
                                    ActiveUI("new_mark_auto_upgrade_item", bCanEquipFoot);
                                }
                                if (GetParentActiveUI("new_mark_expansion_item"))
                                {
                                    ActiveUI("new_mark_expansion_item", bCanEquipFoot);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    // The skill menu mark combines level-up and rank-up availability and is hidden
                    // while the skill panel is open. Each tab mark below is hidden while its own
                    // tab is showing.
                    if (GetParentActiveUI("new_mark_menu_skill"))
                    {
                        ActiveUI("new_mark_menu_skill", 
                            (bCanSkillUp || bCanSkillRankUp) && m_eDisplayUI != e_DisplayUI.skill);
                    }

                    if (GetParentActiveUI("new_mark_tap_upgrade_skill"))
                    {
                        ActiveUI("new_mark_tap_upgrade_skill",
                            bCanSkillUp && m_eSkillMenu != e_SkillMenu.levelup);
                    }

                    if (GetParentActiveUI("new_mark_tap_rankup_skill"))
                    {
                        ActiveUI("new_mark_tap_rankup_skill",
                            bCanSkillRankUp && m_eSkillMenu != e_SkillMenu.rankup);
                    }

                    // The open skill tab decides whether the slot marks use level-up or rank-up
                    // flags. Each slot's mark is hidden for the selected slot, whose state goes to
                    // the action button instead.
                    switch (m_eSkillMenu)
                    {
                        case e_SkillMenu.levelup:
                            {
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill1",
                                        bCanSkillUp_1 && m_iSelectSkillSlot != 1);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill2",
                                        bCanSkillUp_2 && m_iSelectSkillSlot != 2);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill3",
                                        bCanSkillUp_3 && m_iSelectSkillSlot != 3);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill4",
                                        bCanSkillUp_4 && m_iSelectSkillSlot != 4);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill5",
                                        bCanSkillUp_5 && m_iSelectSkillSlot != 5);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill6",
                                        bCanSkillUp_6 && m_iSelectSkillSlot != 6);
                                }

                                // Applies the selected slot's level-up flag to the upgrade-skill
                                // button. A slot value outside 1 to 6 leaves that button mark
                                // unchanged.
                                switch (m_iSelectSkillSlot)
                                {
                                    case 1:
                                        {
                                            if(GetParentActiveUI("new_mark_upgrade_skill"))
                                            {
                                                ActiveUI("new_mark_upgrade_skill",
                                                    bCanSkillUp_1);
                                            }
                                        }
                                        break;
                                    case 2:
                                        {
                                            if (GetParentActiveUI("new_mark_upgrade_skill"))
                                            {
                                                ActiveUI("new_mark_upgrade_skill",
                                                    bCanSkillUp_2);
                                            }
                                        }
                                        break;
                                    case 3:
                                        {
                                            if (GetParentActiveUI("new_mark_upgrade_skill"))
                                            {
                                                ActiveUI("new_mark_upgrade_skill",
                                                    bCanSkillUp_3);
                                            }
                                        }
                                        break;
                                    case 4:
                                        {
                                            if (GetParentActiveUI("new_mark_upgrade_skill"))
                                            {
                                                ActiveUI("new_mark_upgrade_skill",
                                                    bCanSkillUp_4);
                                            }
                                        }
                                        break;
                                    case 5:
                                        {
                                            if (GetParentActiveUI("new_mark_upgrade_skill"))
                                            {
                                                ActiveUI("new_mark_upgrade_skill",
                                                    bCanSkillUp_5);
                                            }
                                        }
                                        break;
                                    case 6:
                                        {
                                            if (GetParentActiveUI("new_mark_upgrade_skill"))
                                            {
                                                ActiveUI("new_mark_upgrade_skill",
                                                    bCanSkillUp_6);
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        // Same as the level-up branch, but using rank-up flags and the rank-up
                        // button mark.
                        case e_SkillMenu.rankup:
                            {
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill1",
                                        bCanSkillRankUp_1 && m_iSelectSkillSlot != 1);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill2",
                                        bCanSkillRankUp_2 && m_iSelectSkillSlot != 2);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill3",
                                        bCanSkillRankUp_3 && m_iSelectSkillSlot != 3);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill4",
                                        bCanSkillRankUp_4 && m_iSelectSkillSlot != 4);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill5",
                                        bCanSkillRankUp_5 && m_iSelectSkillSlot != 5);
                                }
                                if (GetParentActiveUI("new_mark_skill1"))
                                {
                                    ActiveUI("new_mark_skill6",
                                        bCanSkillRankUp_6 && m_iSelectSkillSlot != 6);
                                }

                                switch (m_iSelectSkillSlot)
                                {
                                    case 1:
                                        {
                                            if (GetParentActiveUI("new_mark_rankup_skill"))
                                            {
                                                ActiveUI("new_mark_rankup_skill",
                                                    bCanSkillRankUp_1);
                                            }
                                        }
                                        break;
                                    case 2:
                                        {
                                            if (GetParentActiveUI("new_mark_rankup_skill"))
                                            {
                                                ActiveUI("new_mark_rankup_skill",
                                                    bCanSkillRankUp_2);
                                            }
                                        }
                                        break;
                                    case 3:
                                        {
                                            if (GetParentActiveUI("new_mark_rankup_skill"))
                                            {
                                                ActiveUI("new_mark_rankup_skill",
                                                    bCanSkillRankUp_3);
                                            }
                                        }
                                        break;
                                    case 4:
                                        {
                                            if (GetParentActiveUI("new_mark_rankup_skill"))
                                            {
                                                ActiveUI("new_mark_rankup_skill",
                                                    bCanSkillRankUp_4);
                                            }
                                        }
                                        break;
                                    case 5:
                                        {
                                            if (GetParentActiveUI("new_mark_rankup_skill"))
                                            {
                                                ActiveUI("new_mark_rankup_skill",
                                                    bCanSkillRankUp_5);
                                            }
                                        }
                                        break;
                                    case 6:
                                        {
                                            if (GetParentActiveUI("new_mark_rankup_skill"))
                                            {
                                                ActiveUI("new_mark_rankup_skill",
                                                    bCanSkillRankUp_6);
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                    }

                    // The character menu mark covers mastery, grade and potential but not summon.
                    // It is hidden while the characterinfo panel is open.
                    if (GetParentActiveUI("new_mark_menu_character"))
                    {
                        ActiveUI("new_mark_menu_character",
                            (bCanCharacterMasteryUp || bCanCharacterGradeUp || bCanCharacterPotential) &&
                            m_eDisplayUI != e_DisplayUI.characterinfo);
                    }

                    if (GetParentActiveUI("new_mark_tap_masteryup"))
                    {
                        ActiveUI("new_mark_tap_masteryup",
                            bCanCharacterMasteryUp && m_eUpgradeMenu != e_UpgradeMenu.mastery);
                    }

                    // The rank tab mark combines grade-up and potential availability, and is
                    // hidden while the rank tab is the open upgrade menu.
                    if (GetParentActiveUI("new_mark_tap_rankup"))
                    {
                        ActiveUI("new_mark_tap_rankup",
                            (bCanCharacterGradeUp || bCanCharacterPotential) && m_eUpgradeMenu != e_UpgradeMenu.rank);
                    }

                    switch (m_eUpgradeMenu)
                    {
                        case e_UpgradeMenu.mastery:
                            {
                                // 마스터리 업 버튼
                                if (GetParentActiveUI("new_mark_button_masteryup"))
                                {
                                    ActiveUI("new_mark_button_masteryup",
                                        bCanCharacterMasteryUp);
                                }
                            }
                            break;
                        case e_UpgradeMenu.rank:
                            {
                                // Both rank button marks are first cleared, so they stay off
                                // unless grade-up is possible and the branch below turns one of
                                // them on.
                                if (GetParentActiveUI("new_mark_button_rank_max"))
                                {
                                    ActiveUI("new_mark_button_rank_max", false);
                                }

                                if (GetParentActiveUI("new_mark_button_rankup"))
                                {
                                    ActiveUI("new_mark_button_rankup", false);
                                }

                                if (GetParentActiveUI("new_mark_button_potentialup"))
                                {
                                    ActiveUI("new_mark_button_potentialup", bCanCharacterPotential);
                                }

                                if (ch.iIndex == iCharacter)
                                {
                                    CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(ch.iIndex);

                                    if (pCharacter != null)
                                    {
                                        if(bCanCharacterGradeUp)
                                        {
                                            // Looks up the next grade's rank info; the byte cast
                                            // wraps 255+1 to 0. Example: m_iGradeUpCount 2,
                                            // btGradePart 3 and iPartCountPart 10 give adCount 50.
                                            // If iPartCount is 50 or less, the rank-up button mark
                                            // shows; otherwise the rank-max mark shows.
                                            stRank stRankInfo = pAdvanceCon.GetRankInfo((byte)(pCharacter.btGrade + 1));
                                            int adCount = (m_iGradeUpCount + pCharacter.btGradePart) * stRankInfo.iPartCountPart;
                                            if (adCount >= stRankInfo.iPartCount)
                                            {
                                                if (GetParentActiveUI("new_mark_button_rank_max"))
                                                {
                                                    ActiveUI("new_mark_button_rank_max", false);
                                                }
                                                if (GetParentActiveUI("new_mark_button_rankup"))
                                                {
                                                    ActiveUI("new_mark_button_rankup", true);
                                                }
                                            }
                                            else
                                            {
                                                if (GetParentActiveUI("new_mark_button_rank_max"))
                                                {
                                                    ActiveUI("new_mark_button_rank_max", true);
                                                }
                                                if (GetParentActiveUI("new_mark_button_rankup"))
                                                {
                                                    ActiveUI("new_mark_button_rankup", false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each call closes at most one layer, in priority order. The checks go: chat, notice,
    /// screenshot confirm, screenshot panel, potential result, then child UIs. The talk,
    /// mastery-up, rank-up, gacha and core effect or mix sets stop the key from doing anything
    /// while they exist. If none apply, the screen returns to main or resets its display.
    /// </summary>
    public void EscProcess()
    {
        if (CSingletonMono<SendBirdManager>.newInstance.GetActiveUI() == true)
        {
            CSingletonMono<SendBirdManager>.newInstance.ActiveUI(false);
            return;
        }

        if (IsExistPopUIName("popup_notice(Clone)"))
        {
            EH_btn_Notice_close();
            return;
        }

        // This must come before the plain screenshot check. Otherwise an open confirm popup on top
        // of the screenshot panel would be skipped and the panel closed underneath it.
        if (IsExistPopUIName("popup_ScreenShot(Clone)") == true && GetLastPopupUIName().Contains("popup_set_ok") == true)
        {
            EH_btn_popup_set_ok_OK();
            return;
        }

        if (IsExistPopUIName("popup_ScreenShot(Clone)") == true)
        {
            EH_btn_Close_ScreenShotPanel();
            return;
        }

        if (GetUI("popup_talk_set(Clone)talkBox") != null)
            return;

        if (GetUI("mastery_up_set(Clone)") != null)
            return;

		if (GetUI("Rank_up_set(Clone)") != null)
			return;
        
        if(IsExistPopUIName("popup_potential_result_Panel(Clone)_potential_result"))
        {
            Remove_PopupPotentialResult();
            return;
        }

        bool bSubClosed = false;
        // Each child UI gets Escape in the dictionary's enumeration order. The first one that
        // reports it closed something ends escape handling for this call.
        foreach(CChildUI childUI in m_dicChildUI.Values)
        {
            bSubClosed = childUI.Escape();

            if (bSubClosed)
                break;
        }

        if (bSubClosed)
            return;

        if(IsExistPopUIName("popup_cash_gacha_open(Clone)") || IsExistPopUIName("popup_gacha_open(Clone)") || IsExistPopUIName("popup_gacha_open_multi(Clone)"))
        {
            return;
        }

        if (IsExistPopUIName("popup_notice(Clone)"))
        {
            EH_btn_Notice_close();
            return;
        }

        if (GetUI("core_gacha_fx_set(Clone)") != null)
            return;

        if (GetUI("core_mix_set(Clone)") != null)
            return;

        // When ExistProcessEscape returns false the screen goes back to main. Otherwise the
        // display is reset through the singleton instance, not through this.
        if (ExistProcessEscape() == false)
        {
            EH_btn_UI_GoMain();
        }
        else
        {
            CSingletonMono<CCharacterUI>.Instance.ResetDisplay();
        }
    }

    #region RelicSlot

    /// <summary>
    /// Closes the core inventory popup and clears the core selection (slot -1, empty index list).
    /// If the upgrade panel is showing, it reopens the equip detail view.
    /// </summary>
    public void EH_btn_Close_popup_core_inven_panel()
    {
        RemovePopupUI("popup_core_inven_panel(Clone)");
        m_iSelectCoreSlot = -1;
        m_lstSelectUseCoreIndex.Clear();

        if (m_eDisplayUI == e_DisplayUI.upgrade)
        {
            PopupEquipDetail();
        }
    }
    #endregion

    private float m_fPotentialEffectTime = 0.0f;

    private stPotentialResult m_sPotentialResult = new stPotentialResult();
}
