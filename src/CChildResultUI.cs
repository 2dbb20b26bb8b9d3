/*
 * Builds and drives the end-of-stage result screen. Start runs the whole settlement in one pass,
 * writing to the shared user info: gold, hunter and per-character experience, item rewards,
 * ranking points, clear records, quest progress and alarm flags. It then schedules the fill-bar
 * and level-up animations through coroutines and timed m_CUI calls. Update waits on its guard
 * flags and then wires the result buttons a single time, choosing the next-stage target by map
 * category and type, and may open the auto-replay countdown. The button handlers read
 * m_iNowSelectMap, captured in Start, instead of the live selected map, and leave the screen
 * through m_CUI's scene-loading calls.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CChildResultUI : CChildUI
{
	DateTime m_dtStartMovieAd = DateTime.Now;
	bool m_bStartMovieAd;
	
	/// <summary>
	/// Starts true and is set true again near the end of Start. Update wires the result buttons
	/// only while this is true, m_bActiveButton is false and m_bGoEnding is false.
	/// </summary>
	bool m_bButtonActive = true;
	/// <summary>
	/// Set true at the end of Update's button setup. That block also starts joypad coroutines and
	/// may build the auto-replay popup, and this flag keeps it from running on later frames.
	/// </summary>
	bool m_bActiveButton;
	bool m_bUpdateExpBar;
	/// <summary>
	/// Latches the first touch made while the experience bars are animating, so Time.timeScale is
	/// raised to 5 only once. EndUpdateExpBar puts it back to 1.
	/// </summary>
	bool m_bTouch;
	/// <summary>
	/// True when the result is a win on a normal map that is the last stage of its chain. Update
	/// then wires the ending button to EH_btn_DirectEnding.
	/// </summary>
	bool m_bEnding;
	/// <summary>
	/// Set by EH_btn_ViewEnding. While it is true Update skips its whole button setup, so no result
	/// buttons are wired once the ending scene has been requested.
	/// </summary>
	bool m_bGoEnding;
	bool m_bSkillUp;
	
	/// <summary>
	/// Time.time plus the 0.5 s hunter-bar delay, set in Start. Update reads a non-zero value as
	/// meaning an animation was scheduled before it allows the touch speed-up.
	/// </summary>
	float m_fExpBarStartTime;
	/// <summary>
	/// Absolute Time.time at which the longest scheduled bar animation ends. A touch after this
	/// moment no longer speeds time up.
	/// </summary>
	float m_fEndUpdateExpBar;
	/// <summary>
	/// Set by ThisRemovePopupUI, the handler linked to Btt_close. A repeated call returns early
	/// without doing anything.
	/// </summary>
	bool m_bThisRemovePopupUI;
	
	/// <summary>
	/// Appended by SbString both to the clone names registered through AddDynamicUI and to every
	/// later lookup of the result widgets. Registration and lookup therefore have to use the same
	/// value or the lookups miss.
	/// </summary>
	string m_strIndex = string.Empty;

	bool m_bResponsResult;

	/// <summary>
	/// Guards ResultAutoPopup, so the auto-replay countdown is evaluated and built at most once per
	/// result screen.
	/// </summary>
	bool m_bResultAutoPopup;

	/// <summary>
	/// Map index copied from pGameMode.iSelectMap in Start and read by every later handler. The
	/// screen keeps pointing at the map just played even after NextStage or a dungeon handler
	/// writes a new iSelectMap.
	/// </summary>
	int m_iNowSelectMap;

	/// <summary>
	/// Opponent sequence copied from the game mode before friendReset removes that user. The PVP
	/// reward step later uses it to look up the opponent's rank.
	/// </summary>
	long m_l3v3UserSeq;

	public enum e_PressButton
	{
		none,
		goMain,
		oneMore,
	}

	public CChildResultUI()
	{

	}
	
	/// <summary>
	/// Resolves a manager through the CGamePlay singleton and returns null when no CGamePlay
	/// instance exists. Callers in this class cast the result and use it without a null check, so
	/// they rely on the gameplay scene still being loaded.
	/// </summary>
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		if (CSingletonMono<CGamePlay>.Instance == null)
		{
			return null;
		}
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}
	
	void OnDestroy()
	{

	}

	void Awake()
	{

	}

	/// <summary>
	/// Runs the settlement in a fixed order because later steps read values that earlier steps
	/// write. The rank is computed before gold is scaled by it. user.iHunterExp is read for the bar
	/// start before AddHunterRankExp changes it. Each character's old experience is read before it
	/// is increased. The stored clear record is checked for a first clear before SetClearMap
	/// replaces it.
	/// </summary>
	void Start()
	{
		CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// bLose still holds the value left by gameplay at this point. It is overwritten with !bWin
		// further down, so this first loss test also honours the in-game flag.
		if (CSingleton<CClient>.Instance.pGameMode.bWin == false || CSingleton<CClient>.Instance.pGameMode.bLose)
		{
			// Loss path. The gameplay backdrop texture is swapped for the gray dot atlas image and
			// faded in toward gray over 1 s.
			UnityEngine.Object mapTexture = ResourceSwitcher.Load("Atlas/grayDot", typeof(Texture2D));
    		CSingletonMono<CGamePlay>.Instance.textureBlack = (Texture2D)mapTexture;
			CSingletonMono<CGamePlay>.Instance.BackTextureColor(Color.gray, CGamePlay.e_BackColorMode.fadeIn, 1f);

			user.iStageLoseCount++;
			bool updatePopup = false;
			// The loss popup becomes due on the 1st loss and on every multiple of 5. Counts 1, 5,
			// 10 and 15 qualify; counts 2, 3, 4 and 6 do not.
			if (user.iStageLoseCount == 1 || user.iStageLoseCount % 5 == 0)
			{
				updatePopup = true;
			}
			// A stored key is a yyyyMMddHHmmss timestamp packed into a long, and zero means no key
			// has been stored. When a key exists, the popup also becomes due once more than one
			// day of server time has passed since it.
			if (user.lStageLosePopupDateKey != 0)
			{
				DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
				DateTime dtKey = DateTime.ParseExact(user.lStageLosePopupDateKey.ToString(), "yyyyMMddHHmmss", null);
				TimeSpan timeP = dtNow - dtKey;
				if (timeP.TotalDays > 1)
				{
					updatePopup = true;
				}
			}
			// Auto-play losses are only logged as AutoOn. The tutorial popup is considered only on
			// the AutoOff path, which covers any loss where auto-fire was not both requested and
			// active in input.
			if (CSingleton<CClient>.Instance.pGameMode.bAutoFire && CSingleton<CInput>.Instance.eAutoFire == CInput.e_AutoFire.autoFire)
			{
				CSingleton<CClient>.Instance.TrackEvent("Stage", "AutoOn", "");
			}
			else
			{
				CSingleton<CClient>.Instance.TrackEvent("Stage", "AutoOff", "");

				if (updatePopup)
				{
					DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
					// Records the show time in the same yyyyMMddHHmmss long layout that the check
					// above parses back. This restarts the one-day window.
					long lDateKey = long.Parse(dtNow.ToString("yyyyMMddHHmmss"));
					
					user.lStageLosePopupDateKey = lDateKey;

					CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
					// Fires tutorial event 90001 on a loss that passed both the count rule and the
					// day rule.
					pTutorialControl.ActiveTutorialEvent(90001);
				}
			}
		}

	    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
	    // Saves dungeon state from the unit manager before the result UI replaces the play HUD and
	    // before any unit data is read for ranking.
	    pUnitManager.DungeonSaveInfo();
		
		// Play HUD clones are looked up by their fixed clone names, without the m_strIndex suffix,
		// and passed false.
		m_CUI.ActiveUI("play_bossGold(Clone)gold", false, false);
		m_CUI.ActiveUI("play_base_set(Clone)", false, false);
		m_CUI.ActiveUI("play_pvp_base_set(Clone)", false, false);
		m_CUI.ActiveUI("play_stick_set(Clone)", false, false);
		m_CUI.ActiveUI("popup_kamcord_Panel(Clone)", false, false);
		
		// Resets any time scale left over from play, so the result animations start at normal
		// speed. Update may raise it to 5 later on a touch.
		Time.timeScale = 1f;
		
		// Reuses an existing result prefab whose suffixed clone name is already present and only
		// re-tags it as the result popup. Otherwise it instantiates the prefab under Anchor and
		// registers it as a popup.
		if (m_CUI.GetUI(m_CUI.SbString("demong_result_set(Clone)", m_strIndex)) == null)
  		{
			GameObject result = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_result_set"));
			m_CUI.AddDynamicUI(result.transform, "Anchor", m_strIndex);
	    	m_CUI.AddPopupUI(result.name, CChildUI.EChildID.result);
		}
		else
		{
			m_CUI.SetPopupChildID(m_CUI.SbString("demong_result_set(Clone)", m_strIndex), CChildUI.EChildID.result);
		}

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// On a loss the upgrade button is enabled and routed to m_CUI's EH_btn_GoItemUse, with
		// use_potion as its click data.
		if (CSingleton<CClient>.Instance.pGameMode.bWin == false || CSingleton<CClient>.Instance.pGameMode.bLose)
		{
			m_CUI.ActiveUI(m_CUI.SbString("Btt_result_upgrade", m_strIndex), true, false);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_result_upgrade", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_result_upgrade", m_strIndex), "EH_btn_GoItemUse", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("Btt_result_upgrade", m_strIndex), "use_potion", UIButtonMessage.Trigger.OnClick);
			
			m_CUI.ActiveUI(m_CUI.SbString("top_rank_back03"), false, false);
			m_CUI.ActiveUI(m_CUI.SbString("top_rank_back04"), false, false);

			// Checks every team-0 character for any possible improvement. That covers four
			// equipment parts, six skills for upgrade, the same six for rank-up, mastery, and
			// character rank.
			cTeamInfo pTeam = user.GetTeam(0);
			foreach (byte key in pTeam.dicTeamCharacter.Keys)
			{
				int characterIndex = pTeam.dicTeamCharacter[key].iCharacterIndex;
				stCharacterInfo info = pCharacterControl.GetCharacterInfo(characterIndex);
				
				bool bPossibleUpgradeItemWeapon = pItemControl.PossibleUpgradeItem(info.iIndex, CItem.e_ItemPart.weapon);
				bool bPossibleUpgradeItemArmor = pItemControl.PossibleUpgradeItem(info.iIndex, CItem.e_ItemPart.armor);
				bool bPossibleUpgradeItemGlove = pItemControl.PossibleUpgradeItem(info.iIndex, CItem.e_ItemPart.glove);
				bool bPossibleUpgradeItemShoes = pItemControl.PossibleUpgradeItem(info.iIndex, CItem.e_ItemPart.shoes);
				
				bool bPossibleUpgradeItem = bPossibleUpgradeItemWeapon || bPossibleUpgradeItemArmor || bPossibleUpgradeItemGlove || bPossibleUpgradeItemShoes;
				
				// Skills are addressed by slot index 0 to 5, and both the upgrade and the rank-up
				// checks use that same range.
				bool bPossibleUpgradeSkillMelee = pItemControl.PossibleUpgradeSkill(info.iIndex, 0);
				bool bPossibleUpgradeSkillPunch = pItemControl.PossibleUpgradeSkill(info.iIndex, 1);
				bool bPossibleUpgradeSkillKick = pItemControl.PossibleUpgradeSkill(info.iIndex, 2);
				bool bPossibleUpgradeSkill1 = pItemControl.PossibleUpgradeSkill(info.iIndex, 3);
				bool bPossibleUpgradeSkill2 = pItemControl.PossibleUpgradeSkill(info.iIndex, 4);
				bool bPossibleUpgradeSkill3 = pItemControl.PossibleUpgradeSkill(info.iIndex, 5);
				
				bool bPossibleUpgradeSkill = bPossibleUpgradeSkillMelee || bPossibleUpgradeSkillPunch || bPossibleUpgradeSkillKick ||
					bPossibleUpgradeSkill1 || bPossibleUpgradeSkill2 || bPossibleUpgradeSkill3;

				bool bPossibleRankUpSkillMelee = pItemControl.PossibleRankUpSkill(info.iIndex, 0);
				bool bPossibleRankUpSkillPunch = pItemControl.PossibleRankUpSkill(info.iIndex, 1);
				bool bPossibleRankUpSkillKick = pItemControl.PossibleRankUpSkill(info.iIndex, 2);
				bool bPossibleRankUpSkill1 = pItemControl.PossibleRankUpSkill(info.iIndex, 3);
				bool bPossibleRankUpSkill2 = pItemControl.PossibleRankUpSkill(info.iIndex, 4);
				bool bPossibleRankUpSkill3 = pItemControl.PossibleRankUpSkill(info.iIndex, 5);

				bool bPossibleRankUpSkill = bPossibleRankUpSkillMelee || bPossibleRankUpSkillPunch || bPossibleRankUpSkillKick ||
					bPossibleRankUpSkill1 || bPossibleRankUpSkill2 || bPossibleRankUpSkill3;

				bool bPossibleMasteryUp = pItemControl.PossibleMasteryUp(info.iIndex);
				bool bPossibleRankUp = pItemControl.PossibleRankUp(info.iIndex);
				// A single true flag is enough for this character to count as upgradable.
				bool bPossibleUpgrade = bPossibleUpgradeItem || bPossibleUpgradeSkill || bPossibleRankUpSkill || bPossibleMasteryUp || bPossibleRankUp;
				
				// The mark is touched only when its parent is active. Each pass sets it again, so
				// the state that remains is the one computed for the last key enumerated.
				if (m_CUI.GetParentActiveUI("new_mark_result_upgrade"))
				{
					m_CUI.ActiveUI("new_mark_result_upgrade", bPossibleUpgrade, false);
				}
			}
		}
		else
		{
			m_CUI.ActiveUI(m_CUI.SbString("Btt_result_upgrade", m_strIndex), false, false);
		}
		// All follow-up buttons start off here. Update enables and wires the ones that apply, in
		// its one-time setup.
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_movie_ad", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_next", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_review", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_back_home", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_onemore", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_map", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_result_view_ending", m_strIndex), false, false);
		
		// Captured before friendReset runs, because that method removes this sequence from the
		// user control.
		m_l3v3UserSeq = CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq;
		
		friendReset();
		
		messageReset();
		
		{
		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		// The played map is stored in m_iNowSelectMap, and every later step and handler reads that
		// copy.
		int iMapNum = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
		m_iNowSelectMap = iMapNum;
		stMapInfo info = pMapControl.GetMapInfo(m_iNowSelectMap);
		// 마지막 일반 스테이지를 이기면 결과 화면에서 엔딩을 볼 수 있다
		m_bEnding = CSingleton<CClient>.Instance.pGameMode.bWin && info.eType == stMapInfo.e_Type.normal && m_iNowSelectMap == pMapControl.GetLastStageIndex(m_iNowSelectMap);
		
		// For challenge maps the outcome is mirrored into bChallengeRememberWin on the game mode.
		if (info.eType == stMapInfo.e_Type.challenge)
		{
			CSingleton<CClient>.Instance.pGameMode.bChallengeRememberWin = CSingleton<CClient>.Instance.pGameMode.bWin;
		}
		
		// The map title is built as "Area (Name)". When the area text is empty it falls back to
		// the name alone, so an empty area and a name X give "X" rather than " (X)".
		string strMap = m_CUI.SbString(pLangControl.GetText(info.iCodeArea), " (", pLangControl.GetText(info.iCodeName), ")");
		if (string.IsNullOrEmpty(pLangControl.GetText(info.iCodeArea)))
		{
			strMap = pLangControl.GetText(info.iCodeName);
		}
		m_CUI.EditUILabelText("txt_result_map_num", strMap);
		
		// Btt_close is routed to this object's ThisRemovePopupUI. The screenshot button goes to
		// m_CUI, and the hunter-deal button goes to EH_btn_PopupDeal on this object.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", m_strIndex), "ThisRemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI(m_CUI.SbString("First_clear_set", m_strIndex), false, false);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_result_screenshot", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_result_screenshot", m_strIndex), "EH_btn_ScreenShot", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_deal", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_deal", m_strIndex), "EH_btn_PopupDeal", UIButtonMessage.Trigger.OnClick);

		// From here on bLose mirrors !bWin, so the later "bWin == false || bLose" tests reduce to
		// a plain loss check.
		CSingleton<CClient>.Instance.pGameMode.bLose = !CSingleton<CClient>.Instance.pGameMode.bWin;
		
		// Computed once and used three times: for the rank widgets, for the gold multiplier below,
		// and as eMapResult in the clear record.
		CUserInfo.e_MapResult eRank = GetStageRank();
		// Rank S lights all three rank widgets, A the first two, B only the third, and any other
		// rank none.
		switch (eRank)
		{
		case CUserInfo.e_MapResult.S:
		{
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), true, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), true, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), true, false);
			break;
		}
		case CUserInfo.e_MapResult.A:
		{
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), true, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), true, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), false, false);
			break;
		}
		case CUserInfo.e_MapResult.B:
		{
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), false, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), false, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), true, false);
			break;
		}
		default:
		{
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank01", m_strIndex), false, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank02", m_strIndex), false, false);
			m_CUI.ActiveUI(m_CUI.SbString("Total_clear_rank03", m_strIndex), false, false);
			break;
		}
		}
		
		// Gold multiplier by rank: S 1.0, A 0.8, B 0.6, and any other rank 0. F, the rank returned
		// on a loss, therefore scales gold to zero.
		float fStageBonus = 1f;
		switch (eRank)
		{
		case CUserInfo.e_MapResult.S:
			fStageBonus = 1f;
			break;
		case CUserInfo.e_MapResult.A:
			fStageBonus = 0.8f;
			break;
		case CUserInfo.e_MapResult.B:
			fStageBonus = 0.6f;
			break;
		default:
			fStageBonus = 0f;
			break;
		}
		
		// Records whether gold and exp multiplier items are in effect. The exp flag is reused
		// later for every character slot, and the gold flag also drives the txt_rank_multiple1
		// marker.
		bool bUseMultipleGold = user.CheckGoldUp(false);
		bool bUseMultipleExp = user.CheckExpUp(false);
		
		// Base stage rewards from the map table, before any multiplier is applied.
		int iTotalEarnGold = info.iStageGold;
		int iTotalEarnExp = info.iStageExp;
		
		// 헌터 경험치
		int iTotalEarnHunterExp = info.iHunterExp;
		
		// 곱연산 표시
		m_CUI.ActiveUI(m_CUI.SbString("txt_rank_multiple1", m_strIndex), bUseMultipleGold, false);
		
		// 곱연산 아이템 사용으로 획득 아이템 효과 구하기
		if (bUseMultipleGold)
		{
			// The item effect is added to 1 and the product floored. 1000 gold with an effect of
			// 0.5 gives FloorToInt(1000 * 1.5) = 1500.
			float fEffectMultipleGold = user.GoldUpItem(true);
			iTotalEarnGold = Mathf.FloorToInt(iTotalEarnGold * (1f + fEffectMultipleGold));
		}
		if (bUseMultipleExp)
		{
			float fEffectMultipleExp = user.ExpUpItem(true);
			iTotalEarnExp = Mathf.FloorToInt(iTotalEarnExp * (1f + fEffectMultipleExp));
		}
		
		// 연산 후
		float fMapCategoryBonusExp = 0;
		float fMapDayOfWeekBonusGold = 0;
		float fMapEventBonusGold = 0;
		float fMapEventBonusExp = 0;
		e_EventSpecial eSpecialEvent = e_EventSpecial.none;
		// A loss zeroes gold and both experience totals here, and the later multipliers keep them
		// at zero. GetHunterGold is still added afterwards, so it also applies on a loss.
		if (CSingleton<CClient>.Instance.pGameMode.bWin == false)
		{
			iTotalEarnGold = 0;
			iTotalEarnExp = 0;
			iTotalEarnHunterExp = 0;
			CSingleton<CClient>.Instance.TrackEvent("Stage", "Fail", info.iIndex.ToString());
		}
		else
		{
			CSingleton<CClient>.Instance.TrackEvent("Stage", "Success", info.iIndex.ToString());
			
			CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
			
			// For mapclearcount events, each listed reward index gets its counter created at 0 if
			// missing, raised by 1 and saved individually.
			bool bMapClearCount = pDailyControl.CheckSpecialEventMap(e_EventSpecial.mapclearcount, iMapNum);
			if (bMapClearCount)
			{
				cShopSaveInfo saveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
				List<int> lstRewardIndex = pDailyControl.GetSpecialEventList(e_EventSpecial.mapclearcount, (byte)info.eType);
				for (int i = 0; i < lstRewardIndex.Count; i++)
				{
					if (saveInfo.dicSpecialEvent.ContainsKey(lstRewardIndex[i]) == false)
					{
						saveInfo.dicSpecialEvent.Add(lstRewardIndex[i], 0);
					}
					saveInfo.dicSpecialEvent[lstRewardIndex[i]] += 1;
					
					pDailyControl.SaveSpecialEvent(lstRewardIndex[i]);
				}
			}
			
			// 지역 일반 보상 스테이지
			if (info.eType == stMapInfo.e_Type.normal)
			{
				// Only normal and hard maps choose a special event. Every other type leaves
				// eSpecialEvent at none, and all four bonus rates stay 0.
				eSpecialEvent = e_EventSpecial.mapnormalreward;
			}
			else if (info.eType == stMapInfo.e_Type.hard)
			{
				eSpecialEvent = e_EventSpecial.maphardreward;
			}
			// Reads four rates from the chosen event: index 1 feeds the category exp bonus, 2 the
			// day-of-week gold bonus, 3 the event gold bonus and 4 the event exp bonus, as the
			// receiving variables are named.
			if (eSpecialEvent != e_EventSpecial.none)
			{
				fMapCategoryBonusExp = pDailyControl.GetSpecialEventValue(eSpecialEvent, 1);
				
				fMapDayOfWeekBonusGold = pDailyControl.GetSpecialEventValue(eSpecialEvent, 2);
				
				fMapEventBonusGold = pDailyControl.GetSpecialEventValue(eSpecialEvent, 3);
				
				fMapEventBonusExp = pDailyControl.GetSpecialEventValue(eSpecialEvent, 4);
			}
			
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			// Each ranked type adds to its cumulative point total. The new total is reported as
			// the score only when the login type is google and a ranking id exists for the current
			// character.
			switch (info.eType)
			{
			case stMapInfo.e_Type.challenge:
				// Challenge wins add a flat 15 points.
				user.iTotalPointChallenge += 15;
				if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
				{
					CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
					string strRankingID = pAchieveControl.GetRankingID(stRanking.e_Type.challenge, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, 0);
					if (string.IsNullOrEmpty(strRankingID) == false)
					{
						CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
						CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = true;
						
						CSingleton<CClient>.Instance.ReportScore(user.iTotalPointChallenge, strRankingID);
					}
				}
				break;
			case stMapInfo.e_Type.illusion:
				// Illusion adds 25 points per gold-progress step beyond the first. A progress of 4
				// gives 25 * 3 = 75, and a progress of 1 adds nothing.
				user.iTotalPointIllusion += (25 * (pUIManager.GetGoldProgress() - 1));
				if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
				{
					CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
					string strRankingID = pAchieveControl.GetRankingID(stRanking.e_Type.illusion, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, 0);
					if (string.IsNullOrEmpty(strRankingID) == false)
					{
						CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
						CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = true;
						
						CSingleton<CClient>.Instance.ReportScore(user.iTotalPointIllusion, strRankingID);
					}
				}
				break;
			case stMapInfo.e_Type.boss:
				// Boss points grow by 10 per map number. Map 1 adds 30, map 4 adds 60 and map 10
				// adds 120; any number outside 1 to 10 adds nothing.
				switch(info.usMapNo)
				{
				case 1:
					user.iTotalPointBoss += 30;
					break;
				case 2:
					user.iTotalPointBoss += 40;
					break;
				case 3:
					user.iTotalPointBoss += 50;
					break;
				case 4:
					user.iTotalPointBoss += 60;
					break;
				case 5:
					user.iTotalPointBoss += 70;
					break;
				case 6:
					user.iTotalPointBoss += 80;
					break;
				case 7:
					user.iTotalPointBoss += 90;
					break;
				case 8:
					user.iTotalPointBoss += 100;
					break;
				case 9:
					user.iTotalPointBoss += 110;
					break;
				case 10:
					user.iTotalPointBoss += 120;
					break;
				}
				if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
				{
					CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
					string strRankingID = pAchieveControl.GetRankingID(stRanking.e_Type.boss, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, 0);
					if (string.IsNullOrEmpty(strRankingID) == false)
					{
						CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
						CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = true;
						
						CSingleton<CClient>.Instance.ReportScore(user.iTotalPointBoss, strRankingID);
					}
				}
				break;
			}
		}
			
		// Event icons 1 to 4 each carry the same special event plus their own index. They call
		// m_CUI's detail handler on press and its release handler on release.
		for (byte i = 1; i < 5; i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("event_image0", i), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("event_image0", i), "EH_btn_PressEventDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("event_image0", i), eSpecialEvent, UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData2(m_CUI.SbString("event_image0", i), i, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("event_image0", i), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("event_image0", i), "EH_btn_ReleaseEventDetail", UIButtonMessage.Trigger.OnRelease);
		}
		
		// An icon is shown only when its bonus is above zero. On a loss, or on maps that are
		// neither normal nor hard, all four rates are zero and all four icons stay off.
		m_CUI.ActiveUI("event_image01", fMapEventBonusExp > 0f, false);
		m_CUI.ActiveUI("event_image02", fMapDayOfWeekBonusGold > 0f, false);
		m_CUI.ActiveUI("event_image03", fMapEventBonusGold > 0f, false);
		m_CUI.ActiveUI("event_image04", fMapCategoryBonusExp > 0f, false);
		
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		// 버프 추가
		bool bUseBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.expup, user);
		// The exp buff scales the category bonus rate rather than the exp itself. A 0.2 rate with
		// a rounded buff of 10 becomes 0.2 + 0.2 * 0.10 = 0.22, and a zero rate stays zero.
		if (bUseBuff)
		{
			int iBuffValue = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValue(stTeamBuff.e_TypeBuff.expup, user), 0);
			fMapCategoryBonusExp += (fMapCategoryBonusExp * ((float)iBuffValue / 100f));
		}
		
		// Applies the rank multiplier, truncating through the int cast. 1500 gold at rank A gives
		// 1200.
		iTotalEarnGold = (int)((double)iTotalEarnGold * (double)fStageBonus);
		
		// The gold buff percentage is applied after the rank multiplier and rounded. 1200 gold
		// with a buff of 10 adds ToHalfAdjust(120) = 120, giving 1320.
		bUseBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.goldup, user);
		if (bUseBuff)
		{
			int iBuffValue = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValue(stTeamBuff.e_TypeBuff.goldup, user), 0);
			iTotalEarnGold += (int)CDefine.ToHalfAdjust(iTotalEarnGold * ((float)iBuffValue / 100f), 0);
		}
		
		// Hunter gold is added after the rank and buff steps, so neither of them scales it, but
		// the day-of-week bonus below does.
		iTotalEarnGold += user.GetHunterGold();
		
		// 스테이지 보너스
		iTotalEarnExp += Mathf.FloorToInt(iTotalEarnExp * fMapCategoryBonusExp);
		
		// 이벤트 보너스 계산
		iTotalEarnGold += Mathf.FloorToInt(iTotalEarnGold * fMapDayOfWeekBonusGold);
		// The event exp rate scales hunter exp, floored. 200 hunter exp with a 0.5 rate becomes
		// 300.
		iTotalEarnHunterExp += Mathf.FloorToInt(iTotalEarnHunterExp * fMapEventBonusExp);
		
		// Gold is credited once here. For example, 1320 plus 80 hunter gold gives 1400, and a 0.1
		// day-of-week rate then adds FloorToInt(140), for 1540.
		user.iGold += iTotalEarnGold;
		
		m_CUI.ActiveUI(m_CUI.SbString("Fx_rank", m_strIndex), false, false);
		m_CUI.ActiveUI(m_CUI.SbString("hunter_rank_lv_image", m_strIndex), false, false);
			
		int iCurrentExp = user.iHunterExp;
		
		int iGotHunterExp = iTotalEarnHunterExp;
		
		iCurrentExp += iGotHunterExp;
		
		// Hunter exp is capped at the level-100 threshold. With a threshold of 50000, current exp
		// 49900 and a gain of 300, the total of 50200 is 200 over, so only 100 is granted. A
		// hunter already past the cap gets 0.
		int iLevel100Exp = pUnitControl.LevelToExpHunter(100);
		if (iLevel100Exp <= iCurrentExp)
		{
			iGotHunterExp -= (iCurrentExp - iLevel100Exp);
			if (iGotHunterExp < 0)
			{
				iGotHunterExp = 0;
			}
		}
		
		// Both labels show the clamped gain, not iTotalEarnHunterExp.
		m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_rank_exp_num", m_strIndex), m_CUI.SbString("+ ", m_CUI.InsertComma(iGotHunterExp.ToString())));
		
		m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_get_exp_num", m_strIndex), m_CUI.SbString("+ ", m_CUI.InsertComma(iGotHunterExp.ToString())));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_get_gold_num", m_strIndex), m_CUI.SbString("+ ", m_CUI.InsertComma(iTotalEarnGold.ToString())));
		
		// Adjusts the particle render queue of the rank effect against the level label after 0.1
		// s.
		StartCoroutine(m_CUI.SetParticleRenderQ(0.1f, m_CUI.SbString("txt_hunter_rank_num", m_strIndex), m_CUI.SbString("Fx_rank", m_strIndex), 100, 0));
		
		// 시작 경험치
		int iStartExp = user.iHunterExp;
				
		// 시작 경험치로 구한 레벨
		short iStartLevel = pUnitControl.ExpToLevelHunter(iStartExp);
		
		// 상승전 현재 경험치
		int iOriginCurrentExpHunter = pUnitControl.LevelToGainExpHunter(iStartExp);
		
		// 변화없는 레벨에서 상승 가능한 경험치
		int iOriginLevelNeedExpHunter = pUnitControl.LevelNeedExpHunter(iStartLevel);
		
		// 최소치
		float fFirstExp = CDefine.CalPercent(iOriginLevelNeedExpHunter, iOriginCurrentExpHunter);
		
		// 획득 경험치로 구한 레벨
		int iAfterEndExp = user.iHunterExp + iGotHunterExp;
		// The end level comes from the clamped gain, so the bar never animates past the level-100
		// cap. fFirstExp and fEndExp are fractions of their level, as the * 100 used for the
		// percent labels shows.
		short iEndLevel = pUnitControl.ExpToLevelHunter(iAfterEndExp);
		
		// 시작했던 레벨에서 획득한 경험치로 구한 레벨까지 증가량
		int iResultCurrentExpHunter = pUnitControl.LevelToGainExpHunter(iAfterEndExp);
		
		// 새로운 레벨에서 최대 상승 가능한 경험치
		int iResultLevelNeedExpHunter = pUnitControl.LevelNeedExpHunter(iEndLevel);
		
		// 최대치
		float fEndExp = CDefine.CalPercent(iResultLevelNeedExpHunter, iResultCurrentExpHunter);
		
		// 변화된 레벨
		int iChangeLevel = iEndLevel - iStartLevel;
		// Bar, percent label and level label are first set to the starting position, and the timed
		// calls below animate from there.
		m_CUI.EditUILabelText(m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex), m_CUI.SbString(CDefine.ToHalfAdjust(fFirstExp * 100f, 0), "%"));
		m_CUI.EditUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex), fFirstExp);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_rank_num", m_strIndex), m_CUI.SbString("Lv.", iStartLevel));
		
		// 헌터 랭크 경험치 반영
		user.AddHunterRankExp(iGotHunterExp);
		
		// The hunter bar waits 0.5 s. Storing the start time tells Update that an animation
		// exists.
		float fStartDelayTime = 0.5f;
		m_fExpBarStartTime = Time.time + fStartDelayTime;
		float fAllTime = 0f;
		// Same level: one sweep from fFirstExp to fEndExp whose duration is their difference in
		// seconds. A move from 0.3 to 0.7 sweeps for 0.4 s after the 0.5 s delay.
		if (iChangeLevel == 0)
		{
			m_CUI.AddUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex), fStartDelayTime, fEndExp - fFirstExp, fFirstExp, fEndExp);
			m_CUI.EditUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_next_exp_bar", m_strIndex), fEndExp);
			m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex), fStartDelayTime, fEndExp - fFirstExp, CDefine.ToHalfAdjust(fFirstExp * 100f, 0), CDefine.ToHalfAdjust(fEndExp * 100f, 0), 0, "", "%");
			
			// fAllTime tracks the longest animation. This branch records the sweep length only,
			// without the start delay.
			if (fAllTime < fEndExp - fFirstExp)
			{
				fAllTime = fEndExp - fFirstExp;
			}
		}
		else
		{
			// Level change: a first sweep to full lasting 1 - fFirstExp seconds, then one full
			// 0-to-1 sweep per intermediate level at one-second steps, then a final 0-to-fEndExp
			// sweep. With fFirstExp 0.3, fEndExp 0.4 and two levels gained, the first sweep runs
			// from 0.5 to 1.2, the full sweep starts at 1.2, and the final sweep starts at 2.2 and
			// ends at 2.6.
			CSingleton<CClient>.Instance.TrackEvent("Level", "HunterRank", iEndLevel.ToString());

			// Number of full bars between the start and end levels. Gaining a single level gives 0
			// full sweeps.
			int iUpSpriteExpCount = iChangeLevel - 1;
			
			m_CUI.AddUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex), fStartDelayTime, 1f - fFirstExp, fFirstExp, 1f);
			for (int i = 0; i < iUpSpriteExpCount; i++)
			{
				StartCoroutine(m_CUI.AddUISpriteFillAmount(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex), 0f, 1f, 0f, 1f));
			}
			StartCoroutine(m_CUI.AddUISpriteFillAmount(fStartDelayTime + (1f - fFirstExp) + iUpSpriteExpCount, m_CUI.SbString("Hunter_Rank_uisprite_exp_bar", m_strIndex), 0f, fEndExp, 0f, fEndExp));
			
			// The next-level bar is held full during the climb and set to fEndExp when the final
			// sweep starts.
			m_CUI.EditUISpriteFillAmount(m_CUI.SbString("Hunter_Rank_uisprite_next_exp_bar", m_strIndex), 1f);
			StartCoroutine(m_CUI.EditUISpriteFillAmount(fStartDelayTime + (1f - fFirstExp) + iUpSpriteExpCount, m_CUI.SbString("Hunter_Rank_uisprite_next_exp_bar", m_strIndex), fEndExp));
			
			// The percent label follows the same schedule as the bar: fFirstExp to 100, then 0 to
			// 100 per full level, then 0 to fEndExp.
			m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex), fStartDelayTime, 1f - fFirstExp, CDefine.ToHalfAdjust(fFirstExp * 100f, 0), (double)(100f), 0, "", "%");
			for (int i = 0; i < iUpSpriteExpCount; i++)
			{
				StartCoroutine(m_CUI.AddEditUILabelTextNumber(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex), 0f, 1f, 0, (double)(100f), 0, "", "%"));
			}
			StartCoroutine(m_CUI.AddEditUILabelTextNumber(fStartDelayTime + (1f - fFirstExp) + iUpSpriteExpCount, m_CUI.SbString("Hunter_Rank_uisprite_exp_count", m_strIndex), 0f, fEndExp, 0, CDefine.ToHalfAdjust(fEndExp * 100f, 0), 0, "", "%"));
			
			// Runs once per level gained (0 to iUpSpriteExpCount inclusive), at the moment each
			// sweep reaches full. From Lv.7 with two levels gained, Lv.8 appears at 1.2 s and Lv.9
			// at 2.2 s. The off/on pairs with equal delays retrigger the level image and the
			// effect each time.
			for (int i = 0; i <= iUpSpriteExpCount; i++)
			{
				StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("hunter_rank_lv_image", m_strIndex), false, false));
				StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("hunter_rank_lv_image", m_strIndex), true, false));
				StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("Fx_rank", m_strIndex), false, false));
				StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("Fx_rank", m_strIndex), true, false));
				StartCoroutine(m_CUI.EditUILabelText(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("txt_hunter_rank_num", m_strIndex), m_CUI.SbString("Lv.", iStartLevel + i + 1)));
				StartCoroutine(m_CUI.AddImpactUI(fStartDelayTime + (1f - fFirstExp) + i, m_CUI.SbString("txt_hunter_rank_num", m_strIndex), 0, 0.8f, true, false, false));
			}
			// Total length is the start delay, the first sweep, the full sweeps and the final
			// fraction: 0.5 + 0.7 + 1 + 0.4 = 2.6 in the example above.
			if (fAllTime < fStartDelayTime + (1f - fFirstExp) + iUpSpriteExpCount + fEndExp)
			{
				fAllTime = fStartDelayTime + (1f - fFirstExp) + iUpSpriteExpCount + fEndExp;
			}
		}
		
		{
			// Covers team 0 slots 0 to 4. An element prefab is created for an occupied slot only
			// when no clone with that slot number exists yet.
			cTeamInfo pTeam = user.GetTeam(0);
			
			GameObject goCharacterElement = (GameObject)ResourceSwitcher.Load("Prefabs/UI/character_element");
			GameObject goColume = null;
			
			for (byte i = 0; i < 5; i++)
			{
				// 캐릭터가 있는지 없는지
				if (pTeam.dicTeamCharacter.ContainsKey(i))
				{
					if (m_CUI.GetUI(m_CUI.SbString("character_element(Clone)", i + 1)) == null)
					{
						goColume = (GameObject)GameObject.Instantiate(goCharacterElement);
						int iIndex = i + 1;
						// Registered with the 1-based slot number as suffix, matching the i + 1
						// used for every slot widget name below.
						m_CUI.AddDynamicUI(goColume.transform, "result_reward_cha_exp_grid", iIndex.ToString());
					}

					m_CUI.ActiveUI(m_CUI.SbString("Fx_lv", i + 1, m_strIndex), false, false);
					m_CUI.ActiveUI(m_CUI.SbString("lv_image", i + 1), false, false);
					
					CCharacter character = user.GetCharacter(pTeam.dicTeamCharacter[i].iCharacterIndex);
							
					// Character exp starts again from the raw stage exp rather than iTotalEarnExp,
					// and it is derived per character.
					int iGotExp = info.iStageExp;
					// 경험치 계산 ---------------
					if (CSingleton<CClient>.Instance.pGameMode.bWin == false)
					{
						iGotExp = 0;
					}
					
					if (bUseMultipleExp)
					{
						// The same multiplier item as the gold step. 200 exp with a 0.5 effect
						// becomes 300.
						float fEffectMultipleExp = user.ExpUpItem(true);
						iGotExp = Mathf.FloorToInt(iGotExp * (1f + fEffectMultipleExp));
					}
					
					CUnit pUnit = pUnitManager.GetUnit(pTeam.dicTeamCharacter[i].iUnitIndex, false);
					if (pUnit != null)
					{
						// A character whose unit has bLastHit gets 15% more, rounded. 200 becomes
						// 200 + 30 = 230. A character without a live unit skips this bonus.
						if (pUnit.pPlayerInfo.bLastHit == true)
						{
							iGotExp += (int)CDefine.ToHalfAdjust((iGotExp * 0.15f), 0);
						}
					}
					
					// 캐릭터가 최대 레벨 100에서 더 오를 수 없음
					iCurrentExp = character.iExperience + iGotExp;
					// First cap, at level 100, works the same way as the hunter cap above.
					iLevel100Exp = pUnitControl.LevelToExp(100);
					if (iLevel100Exp <= iCurrentExp)
					{
						iGotExp -= (iCurrentExp - iLevel100Exp);
						if (iGotExp < 0)
						{
							iGotExp = 0;
						}
					}
					
					// 캐릭터가 헌터 레벨과 같은 레벨 이상을 갈 수 없음
					iCurrentExp = character.iExperience + iGotExp;
					// Second cap: a character may not level past the hunter rank. If the gain
					// would put it above sHunterRank, the total is limited to one below the
					// threshold of rank + 1. With rank 20 the total may not exceed LevelToExp(21)
					// - 1, so the character stops inside level 20.
					iEndLevel = pUnitControl.ExpToLevel(iCurrentExp);
					if (user.sHunterRank < iEndLevel)
					{
						iLevel100Exp = pUnitControl.LevelToExp((short)(user.sHunterRank + 1)) - 1;
						if (iLevel100Exp <= iCurrentExp)
						{
							iGotExp -= (iCurrentExp - iLevel100Exp);
							if (iGotExp < 0)
							{
								iGotExp = 0;
							}
						}
					}
					
					// The start values come from the experience before this result. The character
					// itself is updated only after its animations have been scheduled.
					iCurrentExp = character.iExperience;
					iStartLevel = pUnitControl.ExpToLevel(iCurrentExp);
					int iOriginCurrentExp = pUnitControl.LevelToGainExp(iCurrentExp);
					
					int iOriginLevelNeedExp = pUnitControl.LevelNeedExp(iStartLevel);
					
					// Fraction of the current level already filled, used as the starting fill and,
					// times 100, as the starting percent.
					float fPercent = CDefine.CalPercent((float)iOriginLevelNeedExp, iOriginCurrentExp);
					
					// 획득 경험치로 구한 레벨
					iCurrentExp = character.iExperience + iGotExp;
					iEndLevel = pUnitControl.ExpToLevel(iCurrentExp);
					
					int iAfterCurrentExp = pUnitControl.LevelToGainExp(iCurrentExp);
					
					int iResultLevelNeedExp = pUnitControl.LevelNeedExp(iEndLevel);
					
					float fEndPercent = CDefine.CalPercent((float)iResultLevelNeedExp, iAfterCurrentExp);
					
					// 캐릭터 정보
					m_CUI.EditUILabelText(m_CUI.SbString("txt_exp", i + 1), m_CUI.SbString("Exp +", m_CUI.InsertComma(iGotExp.ToString())));
					
					// The slot shows the capped gain and the starting level. The level text is
					// advanced by the timed calls below.
					m_CUI.EditUILabelText(m_CUI.SbString("txt_lv", i + 1), m_CUI.SbString("Lv.", iStartLevel));
					
					m_CUI.EditUISprite(m_CUI.SbString("sprite_char_image", i + 1), character.sCharacterInfo.strIcon);
					
					// The rarity line takes the mastery color. A master rank above zero also shows
					// "+N" in the same color; otherwise that label is switched off.
					m_CUI.SetColor(m_CUI.SbString("char_rarity_line", i + 1), pAdvanceControl.GetMasteryColor(character.btMastery), false);
					if (character.btMasterRank > 0)
					{
						m_CUI.ActiveUI(m_CUI.SbString("char_txt_rarity", i + 1), true, false);
						m_CUI.EditUILabelText(m_CUI.SbString("char_txt_rarity", i + 1), m_CUI.SbString("+", character.btMasterRank));
						m_CUI.SetColor(m_CUI.SbString("char_txt_rarity", i + 1), pAdvanceControl.GetMasteryColor(character.btMastery), false);
					}
					else
					{
						m_CUI.ActiveUI(m_CUI.SbString("char_txt_rarity", i + 1), false, false);
					}
					
					StartCoroutine(m_CUI.SetParticleRenderQ(0.1f, m_CUI.SbString("txt_lv", i + 1, m_strIndex), m_CUI.SbString("Fx_lv", i + 1, m_strIndex), 100, 0));
					
					int iChangeLevelPlus = iEndLevel - iStartLevel;
					
					m_CUI.EditUILabelText(m_CUI.SbString("txt_lv_count", i + 1, m_strIndex), m_CUI.SbString(CDefine.ToHalfAdjust(fPercent * 100f, 0), "%"));
					m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_exp_bar", i + 1, m_strIndex), fPercent);
					
					m_CUI.EditUILabelText(m_CUI.SbString("txtlv_", i + 1, m_strIndex), m_CUI.SbString("Lv.", iStartLevel));
					
					// Character bars wait 1 s, half a second after the hunter bar starts.
					fStartDelayTime = 1f;
					// Uses the same timing scheme as the hunter bar, applied to this slot's
					// widgets.
					if (iChangeLevelPlus == 0)
					{
						m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_exp_bar", i + 1, m_strIndex), fStartDelayTime, fEndPercent - fPercent, fPercent, fEndPercent);
						m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_next_exp_bar", i + 1, m_strIndex), fEndPercent);
						
						m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("txt_lv_count", i + 1, m_strIndex), fStartDelayTime, fEndPercent - fPercent, CDefine.ToHalfAdjust(fPercent * 100f, 0), CDefine.ToHalfAdjust(fEndPercent * 100f, 0), 0, "", "%");
						
						// iChangeLevelPlus is 0 here, so the recorded length is the sweep length
						// alone, without the 1 s delay.
						if (fAllTime < iChangeLevelPlus + fEndPercent - fPercent)
						{
							fAllTime = iChangeLevelPlus + fEndPercent - fPercent;
						}
					}
					else
					{
						// Logs the character index and the new level whenever at least one level
						// is gained.
						CSingleton<CClient>.Instance.TrackEvent("Level", character.iCharacterIndex.ToString(), iEndLevel.ToString());

						int iUpExpCount = iChangeLevelPlus - 1;
						
						m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_exp_bar", i + 1, m_strIndex), fStartDelayTime, 1f - fPercent, fPercent, 1f);
						for (int k = 0; k < iUpExpCount; k++)
						{
							StartCoroutine(m_CUI.AddUISpriteFillAmount(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("uisprite_exp_bar", i + 1, m_strIndex), 0f, 1f, 0f, 1f));
						}
						StartCoroutine(m_CUI.AddUISpriteFillAmount(fStartDelayTime + (1f - fPercent) + iUpExpCount, m_CUI.SbString("uisprite_exp_bar", i + 1, m_strIndex), 0f, fEndPercent, 0f, fEndPercent));
						
						m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_next_exp_bar", i + 1, m_strIndex), 1f);
						StartCoroutine(m_CUI.EditUISpriteFillAmount(fStartDelayTime + (1f - fPercent) + iUpExpCount, m_CUI.SbString("uisprite_next_exp_bar", i + 1, m_strIndex), fEndPercent));
						
						m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("txt_lv_count", i + 1, m_strIndex), fStartDelayTime, 1f - fPercent, CDefine.ToHalfAdjust(fPercent * 100f, 0), (double)(100f), 0, "", "%");
						for (int k = 0; k < iUpExpCount; k++)
						{
							StartCoroutine(m_CUI.AddEditUILabelTextNumber (fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("txt_lv_count", i + 1, m_strIndex), 0f, 1f, 0, (double)(100f), 0, "", "%"));
						}
						StartCoroutine(m_CUI.AddEditUILabelTextNumber(fStartDelayTime + (1f - fPercent) + iUpExpCount, m_CUI.SbString("txt_lv_count", i + 1, m_strIndex), 0f, fEndPercent, 0, CDefine.ToHalfAdjust(fEndPercent * 100f, 0), 0, "", "%"));
						
							// Runs once per level gained, retriggering the slot's level image and
							// effect and writing Lv.(start + k + 1) as each sweep completes.
							for (int k = 0; k <= iUpExpCount; k++)
							{
								StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("lv_image", i + 1, m_strIndex), false, false));
								StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("lv_image", i + 1, m_strIndex), true, false));
								StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("Fx_lv", i + 1, m_strIndex), false, false));
								StartCoroutine(m_CUI.ActiveUI(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("Fx_lv", i + 1, m_strIndex), true, false));
								StartCoroutine(m_CUI.EditUILabelText(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("txt_lv", i + 1, m_strIndex), m_CUI.SbString("Lv.", iStartLevel + k + 1)));
								StartCoroutine(m_CUI.AddImpactUI(fStartDelayTime + (1f - fPercent) + k, m_CUI.SbString("txt_lv", i + 1, m_strIndex), 0, 0.8f, true, false, false));
							}
							
							// Keeps the larger of the current fAllTime and this slot's end time,
							// so the longest hunter or character animation wins.
							if (fAllTime < fStartDelayTime + (1f - fPercent) + iUpExpCount + fEndPercent)
							{
								fAllTime = fStartDelayTime + (1f - fPercent) + iUpExpCount + fEndPercent;
							}
					}
					
					// Applied after every read of the old value above. ResetStatsPoint is called
					// after it, so it runs on the new total.
					character.iExperience += iGotExp;

					character.ResetStatsPoint();

					// The level-up quest counts 1 per character, however many levels were gained.
					if (iEndLevel > iStartLevel)
					{
						user.QuestProcess(CQuestControl.e_Action.levelupCharacter, 1, 0, character.iCharacterIndex);
					}
					
					// On a loss each character element is tinted gray.
					if (CSingleton<CClient>.Instance.pGameMode.bWin == false || CSingleton<CClient>.Instance.pGameMode.bLose)
					{
						m_CUI.SetColor(m_CUI.SbString("character", i + 1), Color.gray, true);
					}
				}
			}
			
			// Repositions the grid immediately and forces the scroll view back within bounds,
			// because elements may have just been added.
			m_CUI.SetUIGridRepositionNow("result_reward_cha_exp_grid", true);
			m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("result_reward_cha_exp_Panel", 0f));
			
			// EndUpdateExpBar waits fAllTime seconds of scaled time, so a 5x touch speed-up also
			// shortens that wait, consistent with the Time.time comparison in Update.
			m_fEndUpdateExpBar = Time.time + fAllTime;
			base.StartCoroutine(EndUpdateExpBar(fAllTime));
			
			// The play-time label combines localized text 10000168 with GetPlayTime's mm:ss
			// string.
			m_CUI.EditUILabelText(m_CUI.SbString("txt_playTime", m_strIndex), m_CUI.SbString(pLangControl.GetText(10000168), " : [", GetPlayTime(), "]"));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_get_gold_num", m_strIndex), m_CUI.SbString("+ ", m_CUI.InsertComma(iTotalEarnGold.ToString())));
		}
		
		// 클리어 보상
		{
		// Values in this reward block are also read by the clear record built after it. They stay
		// 0 or false on a loss.
		int iCreditTemp = 0;
		long fStartTime = 0;
		bool bDungeonPart = false;
		if (CSingleton<CClient>.Instance.pGameMode.bWin)
		{
			// Elapsed play time is cast to long before the multiplication by 1000, so fractions of
			// a second are dropped. 83.7 s becomes 83000.
			fStartTime = (long)(Time.time - CSingleton<CClient>.Instance.pGameMode.fStartTime) * 1000;
			
			// On infinity maps the credit is the larger of GetInfinityRound and iRoundNow: 12 and
			// 15 give 15.
			iCreditTemp = user.iRoundNow;
			int iMaxCreditTemp = 0;
			if (info.eType == stMapInfo.e_Type.infinity)
			{
				iCreditTemp = iMaxCreditTemp = pMapControl.GetInfinityRound();
				if (iMaxCreditTemp < user.iRoundNow)
				{
					iCreditTemp = user.iRoundNow;
				}
			}
			
			int iDropItemMapIndex = iMapNum;
			
			// The stage item table is merged with the items dropped during play, summing counts
			// for shared keys. {A:1} plus drops {A:2, B:1} gives {A:3, B:1}.
			Dictionary<int, int> dicReward = pItemControl.GetStageItem(iDropItemMapIndex);
			Dictionary<int, int> dicKillAll = user.GetDropItem();
			foreach (int iKey in dicKillAll.Keys)
			{
				if (dicReward.ContainsKey(iKey))
				{
					dicReward[iKey] += dicKillAll[iKey];
				}
				else
				{
					dicReward.Add(iKey, dicKillAll[iKey]);
				}
			}
			
			//hard mode.
			if (info.eType == stMapInfo.e_Type.hard)
			{
				// Hard maps: any part among the rewards sets bDungeonPart, and then no guaranteed
				// part is added.
				foreach (int iKey in dicReward.Keys)
				{
					CItem.e_Type eItemType = pItemControl.GetItemType(iKey);
					if (eItemType == CItem.e_Type.part)
					{
						bDungeonPart = true;
						break;
					}
				}
				// Otherwise one part is added per day. This happens when the try limit plus the
				// event bonus is at most today's try count plus one, the map has a clear entry,
				// and no part was rewarded today. With btTryCount 3 and iPlus 0, a try count of 2
				// qualifies (3 <= 3) and a count of 1 does not.
				if (bDungeonPart == false)
				{
					CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
					int iPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)info.eType));
					if (iPlus + info.btTryCount <= pMapControl.GetDayTryCount(info.iIndex) + 1)
					{
						if (pMapControl.dicClearMapInfo.ContainsKey(iMapNum))
						{
							if (pMapControl.dicClearMapInfo[iMapNum].iDayRewardPartCount == 0)
							{
								// A part index of 0 means no part is configured for this map, and
								// nothing is added.
								int iPartIndex = pItemControl.GetHardModePartItem(iMapNum);
								if (iPartIndex != 0)
								{
									if (dicReward.ContainsKey(iPartIndex) == false)
									{
										dicReward.Add(iPartIndex, 1);
									}
									else
									{
										dicReward[iPartIndex] += 1;
									}
									bDungeonPart = true;
								}
							}
						}
					}
				}
			}
			else if (info.eType == stMapInfo.e_Type.mirror)
			{
				// Mirror maps drop key 600001 from the rewards whenever any part item is among
				// them.
				bool bReward = false;
				foreach (int iKey in dicReward.Keys)
				{
					CItem.e_Type eItemType = pItemControl.GetItemType(iKey);
					if (eItemType == CItem.e_Type.part)
					{
						bReward = true;
						break;
					}
				}
				if (bReward)
				{
					dicReward.Remove(600001);
				}
			}
			else if (info.eType == stMapInfo.e_Type.pvp)
			{
				// Bonus based on the gap between the opponent's rank points and the player's
				// stored points. A gap of 1000 or more adds 5 to key 400006, 500 to 999 adds 2,
				// and a smaller gap adds nothing.
				cPvpRank pvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(m_l3v3UserSeq);
				int iPVPTicket = 0;
				if (pvpRank.iPoint - user.sPvpInfo.iPoint >= 1000)
				{
					iPVPTicket += 5;
				}
				else if (pvpRank.iPoint - user.sPvpInfo.iPoint >= 500)
				{
					iPVPTicket += 2;
				}
				if (iPVPTicket > 0)
				{
					if (dicReward.ContainsKey(400006))
					{
						dicReward[400006] += iPVPTicket;
					}
					else
					{
						dicReward.Add(400006, iPVPTicket);
					}
				}
			}
			{
				// Every reward count is raised by the event gold rate and floored. A count of 3
				// with 0.5 gives 3 + 1 = 4. These boosted counts are what is granted, counted for
				// quests and shown.
				Dictionary<int, int> dicRewardPlus = new Dictionary<int, int>();
				if (dicReward.Count > 0)
				{
					foreach (int iKey in dicReward.Keys)
					{
						dicRewardPlus.Add(iKey, dicReward[iKey] + Mathf.FloorToInt(dicReward[iKey] * fMapEventBonusGold));
					}  
					
					foreach (int iKey in dicRewardPlus.Keys)
					{
						user.AddItem(iKey, dicRewardPlus[iKey]);
						user.QuestProcess(CQuestControl.e_Action.getItem, dicRewardPlus[iKey], 0, iKey);
					}
				}
				
				// An empty dictionary still runs the coroutine, which removes every leftover slot
				// from the grid.
				StartCoroutine(InitScrollRewardItem(0f, dicRewardPlus));
				// The nothing-label is shown only when the merged reward dictionary is empty.
				m_CUI.ActiveUI(m_CUI.SbString("txt_result_reward_nothing", m_strIndex), dicReward.Count == 0);
				
				// Life on a win: btLoseEnergy is added back and btWinEnergy taken. With 10 life, 2
				// and 5 give 10 + 2 - 5 = 7.
				user.iLife += info.btLoseEnergy;
				user.iLife -= info.btWinEnergy;
				m_CUI.ActiveUI(m_CUI.SbString("txt_result_reward_life_num", m_strIndex), info.btWinEnergy != 0, false);
				m_CUI.ActiveUI(m_CUI.SbString("result_reward_life_image", m_strIndex), info.btWinEnergy != 0, false);
				// The life label shows the new life over GetLifeCount for the current hunter rank.
				// It and its image are active only when the map has a win cost.
				m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_life_num", m_strIndex), m_CUI.SbString(user.iLife, "/", pUnitControl.GetLifeCount(user.sHunterRank)));
			}
		}
		// PVP rank points are added even on a loss: 100 for a win, 50 for a loss.
		if (info.eType == stMapInfo.e_Type.pvp)
		{
			if (CSingleton<CClient>.Instance.pGameMode.bWin)
			{
				user.sPvpInfo.iPoint += 100;
			}
			else
			{
				user.sPvpInfo.iPoint += 50;
			}
		}
		else if (info.eType == stMapInfo.e_Type.time)
		{
			// Time maps send the dungeon time reward request only when CalcHellGateTime(true,
			// true) returns false.
			CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
			if (pEventControl.CalcHellGateTime(true, true) == false)
			{
				CSingletonMono<CWebManager>.newInstance.SendDungeonTimeReward(true);
			}
		}
		else if (info.eType == stMapInfo.e_Type.tournament)
		{
			// Wins add to the streak and clear the loss and refresh counters. The sixth straight
			// win stores 6 in iTournamentSaveWinCount, resets the streak and opens the league-up
			// reward. A loss resets the win streak, and the sixth straight loss clears the loss
			// count and calls TournamentLeagueDown.
			if (CSingleton<CClient>.Instance.pGameMode.bWin)
			{
				user.sPvpInfo.iTournamentWinCount++;
				user.sPvpInfo.iTournamentLoseCount = 0;
				user.sPvpInfo.iTournamentRefreshCount = 0;
				if (user.sPvpInfo.iTournamentWinCount == 6)
				{
					user.sPvpInfo.iTournamentSaveWinCount = user.sPvpInfo.iTournamentWinCount;
					user.sPvpInfo.iTournamentWinCount = 0;

					EH_btn_TournamentLeagueUp();
				}
			}
			else
			{
				user.sPvpInfo.iTournamentWinCount = 0;
				user.sPvpInfo.iTournamentLoseCount++;
				if (user.sPvpInfo.iTournamentLoseCount == 6)
				{
					user.sPvpInfo.iTournamentLoseCount = 0;

					m_CUI.TournamentLeagueDown();
				}
			}
		}
		// The new record describes this play and copies the running counters from the stored
		// entry, if there is one, so the counters continue rather than restart.
		stClearMapInfo info2 = new stClearMapInfo();
		info2.iMapIndex = m_iNowSelectMap;
		info2.bMapClear = CSingleton<CClient>.Instance.pGameMode.bWin;
		info2.lClearTime = fStartTime;
		info2.dateTime = DateTime.Now;
		info2.eMapResult = eRank;
		if (pMapControl.dicClearMapInfo.ContainsKey(iMapNum))
		{
			info2.iClearCount = pMapControl.dicClearMapInfo[iMapNum].iClearCount;
			info2.iDayTryCount = pMapControl.dicClearMapInfo[iMapNum].iDayTryCount;
			info2.iDayRewardPartCount = pMapControl.dicClearMapInfo[iMapNum].iDayRewardPartCount;
		}
		
		// The clear count rises on a win, and on gold, exp and illusion maps even on a loss. Maps
		// with a daily try limit also count the try, and count the daily part when bDungeonPart
		// was set above.
		if (CSingleton<CClient>.Instance.pGameMode.bWin == true
			|| info.eType == stMapInfo.e_Type.gold
			|| info.eType == stMapInfo.e_Type.exp
			|| info.eType == stMapInfo.e_Type.illusion
		)
		{
			info2.iClearCount++;
			
			// 클리어 카운트 카운팅
			if (info.btTryCount != 0) // 일
			{
				info2.iDayTryCount++;
				if (bDungeonPart)
				{
					info2.iDayRewardPartCount++;
				}
			}
		}
		
		// Mirror maps write iMaxRound only on a win. Every other type always stores iCreditTemp,
		// which is 0 on a loss.
		if (info.eType == stMapInfo.e_Type.mirror)
		{
			if (CSingleton<CClient>.Instance.pGameMode.bWin == true)
			{
				info2.iMaxRound = iCreditTemp;
			}
		}
		else
		{
			info2.iMaxRound = iCreditTemp;
		}
		
		if (info.eType == stMapInfo.e_Type.normal
			|| info.eType == stMapInfo.e_Type.hard
		)
		{
			// 첫 클리어 보상
			if (CSingleton<CClient>.Instance.pGameMode.bWin == true)
			{
				// Checked against the stored record before SetClearMap replaces it. A missing
				// record or an eMapResult of 0 counts as no prior clear, so the first-clear item
				// is granted and queued for the gacha effect.
				stClearMapInfo clearMapCheck = pMapControl.GetClearMap(m_iNowSelectMap);
				if (clearMapCheck == null || clearMapCheck.eMapResult == 0)
				{
					if (info.iFirstClearItem != 0)
					{
						m_CUI.m_lstGachaIndex.Add(info.iFirstClearItem);
						m_CUI.m_lstGachaCount.Add(info.iFirstClearItemCount);
						m_CUI.GachaEffectInvoke();

						user.AddItem(info.iFirstClearItem, info.iFirstClearItemCount);
					}
				}
			}
		}
		
		// Stores the record for this play.
		pMapControl.SetClearMap(info2);
		m_bButtonActive = true;
		
		if (CSingleton<CClient>.Instance.pGameMode.bWin == true)
		{
			// Win quests cover mission, area and special-type clears plus the life spent at the
			// win cost. A loss only reports the life spent at the loss cost.
			user.QuestProcess(CQuestControl.e_Action.missionClear, 1, 0, info.iIndex, (byte)info.eType);
			user.QuestProcess(CQuestControl.e_Action.areaClear, 1, info.usZoneNo, (int)info.eType);
			user.QuestProcess(CQuestControl.e_Action.missionSpecial, 1, (byte)info.eType);
			user.QuestProcess(CQuestControl.e_Action.useLife, info.btWinEnergy);
		}
		else
		{
			user.QuestProcess(CQuestControl.e_Action.useLife, info.btLoseEnergy);
		}
		
		// Calls Start on an existing CChildDungeonUI instance.
		if (CSingletonMono<CChildDungeonUI>.Instance != null)
		{
			CSingletonMono<CChildDungeonUI>.Instance.Start();
		}
		
		// Settled state is saved, and only then are the per-play experience and the hunt-monster
		// tally cleared.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		user.ResetExperience();
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		
		// Clears the alarm flag for the played dungeon type and saves the account only when a flag
		// actually changed from true to false.
		bool bSaveAccount = false;
		switch (info.eType)
		{
		case stMapInfo.e_Type.day_of_week:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.challenge:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.boss:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.mirror:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.pvp:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.illusion:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.gold:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.exp:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP = false;
				bSaveAccount = true;
			}
			break;
		case stMapInfo.e_Type.tournament:
			if (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament)
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament = false;
				bSaveAccount = true;
			}
			break;
		}
		if (bSaveAccount)
		{
			CSingleton<CFileControl>.Instance.SaveAccount();
		}
		}
		}
	}
	
	/// <summary>
	/// Starts gacha effect type 6 and picks the reward popup. The base set is used, or set3 for the
	/// last tournament, whose index equals GetTournamentCount. When the first reward is already
	/// recorded and iTournamentReward is non-zero, set2 or set4 is used instead and nothing is
	/// granted.
	/// </summary>
	void EH_btn_TournamentLeagueUp()
	{
		m_CUI.m_btGachaType = 6;
		m_CUI.GachaEffectStart();

		CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Remains true, and so grants the reward below, unless the first reward is already
		// recorded and iTournamentReward is non-zero.
		bool bUnknown = true;
		string strPopup = "demong_tournament_reward_set";
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		cTournament info = pAdvanceControl.GetTournament(user.sPvpInfo.iTournamentIndex);
		if (info != null)
		{
			if (info.iIndex == pAdvanceControl.GetTournamentCount())
			{
				strPopup = "demong_tournament_reward_set3";
			}
			if (user.GetDungeonReward(stMapInfo.e_Type.tournament.ToString(), info.iLinkItemFirst) && user.sPvpInfo.iTournamentReward != 0)
			{
				bUnknown = false;
				strPopup = "demong_tournament_reward_set2";
				if (info.iIndex == pAdvanceControl.GetTournamentCount())
				{
					strPopup = "demong_tournament_reward_set4";
				}
			}
		}
		
		// The popup prefab is created only when no clone of that name exists, and it is registered
		// without a child id.
		if (m_CUI.GetUI(strPopup + "(Clone)") == null)
		{
			GameObject goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + strPopup));
			m_CUI.AddDynamicUI(goPopup.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
		}
		
		// Close and later both close the popup through m_CUI. League-up calls m_CUI's
		// TournamentLeagueUp.
		m_CUI.EditButtonLinkScript("Btt_close_tournament", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_tournament", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_tournament_later", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_tournament_later", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript("Btt_tournament_league_up", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_tournament_league_up", "TournamentLeagueUp", UIButtonMessage.Trigger.OnClick);
		
		// On the first grant the first-reward item is recorded. On later grants the normal item is
		// used and stored in iTournamentReward, which then makes the check above skip granting.
		// GetStageItem expands the chosen index into item counts, which are added and reported to
		// quests.
		if (bUnknown == true)
		{
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			int iItem = info.iLinkItemFirst;
			if (user.GetDungeonReward(stMapInfo.e_Type.tournament.ToString(), info.iLinkItemFirst))
			{
				iItem = info.iLinkItemNormal;
				user.sPvpInfo.iTournamentReward = info.iLinkItemNormal;
			}
			else
			{
				user.SaveDungeonReward(stMapInfo.e_Type.tournament.ToString(), info.iLinkItemFirst);
			}
			Dictionary<int, int> dicReward = pItemControl.GetStageItem(iItem);
			foreach (int iKey in dicReward.Keys)
			{
				user.AddItem(iKey, dicReward[iKey]);
				user.QuestProcess(CQuestControl.e_Action.getItem, dicReward[iKey], 0, iKey);
			}


			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_Get_item");


			// Saves right after granting, before the slot list is built.
			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
			
			StartCoroutine(InitScrollRewardItemTournament(0f, dicReward));
		}
	}
	
	/// <summary>
	/// Builds the tournament popup's reward slots in the same way as InitScrollRewardItem, but
	/// against the tournament grid and panel.
	/// </summary>
	IEnumerator InitScrollRewardItemTournament(float fDelay, Dictionary<int, int> dicItem)
	{
		yield return new WaitForSeconds(fDelay);

		int iChildCount = m_CUI.GetUIGridChildCount(m_CUI.SbString("tournament_reward_item_grid", m_strIndex));
		// Slots beyond the new item count are removed first. With 5 existing slots and 3 items,
		// slots 3 and 4 are removed.
		for (int i = dicItem.Count; i < iChildCount; i++)
		{
			m_CUI.RemoveDynamicUI(m_CUI.SbString("demong_reward_item_slot(Clone)", m_strIndex, i), true);
		}
		
		// Stops if the grid is missing; the surplus removal above has already run by then.
		if (m_CUI.GetUI(m_CUI.SbString("tournament_reward_item_grid", m_strIndex)) == null)
		{
			yield break;
		}
		
		GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_reward_item_slot");
		GameObject newColume = null;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		int iCount = 0;

		foreach (int iKey in dicItem.Keys)
		{
			// Slot iCount is reused when present. Otherwise it is instantiated under the grid with
			// suffix m_strIndex + iCount, the same name the lookups below use.
			if (m_CUI.GetUI(m_CUI.SbString("demong_reward_item_slot(Clone)", m_strIndex, iCount)) == null)
			{
				newColume = GameObject.Instantiate(go) as GameObject;
            	m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("tournament_reward_item_grid", m_strIndex), m_CUI.SbString(m_strIndex, iCount));
			}
            
			// Only the sprite matching the item type is switched on, and the grade sprite is shown
			// for runes only. Group items start with all six type sprites off.
			CItem.e_Type eItemType = pItemControl.GetItemType(iKey);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, iCount), eItemType == CItem.e_Type.rune, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), eItemType == CItem.e_Type.rune, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), eItemType == CItem.e_Type.material, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), eItemType == CItem.e_Type.etc, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), eItemType == CItem.e_Type.part, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), eItemType == CItem.e_Type.relic, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), eItemType == CItem.e_Type.character, false);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_item_slot", m_strIndex, iCount), m_CUI.SbString("x ", m_CUI.InsertComma(dicItem[iKey].ToString())));
			
			// Press and release both carry the item key, so m_CUI's detail handlers know which
			// item to show and hide.
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), iKey, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), iKey, UIButtonMessage.Trigger.OnRelease);
			
			switch(eItemType)
			{
				case CItem.e_Type.rune:
					stRuneInfo infoRune = pItemControl.GetRuneInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), infoRune.strIcon);
					// Runes take both color and grade sprite from their grade; the grade sprite
					// name is "rarity_" plus the grade byte.
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor((byte)infoRune.eGrade), false);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, iCount), m_CUI.SbString("rarity_", (byte)infoRune.eGrade));
					break;
				case CItem.e_Type.material:
					stMaterialInfo infoMaterial = pItemControl.GetMaterialInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), infoMaterial.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoMaterial.btGrade), false);
					break;
				case CItem.e_Type.etc:
					stEtcInfo infoEtc = pItemControl.GetEtcInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), infoEtc.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoEtc.btGrade), false);
					break;
				case CItem.e_Type.part:
					stPartInfo infoPart = pItemControl.GetPartInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), infoPart.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoPart.btGrade), false);
					break;
				case CItem.e_Type.relic:
					stRelicInfo infoRelic = pItemControl.GetRelicInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), infoRelic.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoRelic.btGrade), false);
					break;
				case CItem.e_Type.character:
					stItemChaInfo infoCha = pItemControl.GetItemChaInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), infoCha.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoCha.btGrade), false);
					break;
				// Group icons are probed against each slot sprite's atlas in the order rune,
				// material, etc, part, relic, character. The first atlas holding the icon name
				// gets it, and if none does the slot shows no icon.
				case CItem.e_Type.group:
					stGroupInfo infoGroup = pItemControl.GetGroupInfo(iKey);
					if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), infoGroup.strIcon);
					}
					break;
			}
			
			iCount++;
		}
		
		// 보상 칸에 패널
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("tournament_reward_item_Panel", m_strIndex), 0f));
		// The grid is repositioned after the bounds coroutine is started, so the restriction works
		// on the final layout of the grid.
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("tournament_reward_item_grid", m_strIndex), true);
	}
	
	/// <summary>
	/// Builds one slot per reward entry in the result grid. Start passes the boosted counts after
	/// they have been granted.
	/// </summary>
	IEnumerator InitScrollRewardItem(float fDelay, Dictionary<int, int> dicItem)
	{
		yield return new WaitForSeconds(fDelay);

		int iChildCount = m_CUI.GetUIGridChildCount(m_CUI.SbString("result_reward_item_grid", m_strIndex));
		// Same surplus rule as the tournament list: slots from dicItem.Count up to the old child
		// count are removed.
		for (int i = dicItem.Count; i < iChildCount; i++)
		{
			m_CUI.RemoveDynamicUI(m_CUI.SbString("demong_reward_item_slot(Clone)", m_strIndex, i), true);
		}
		
		if (m_CUI.GetUI(m_CUI.SbString("result_reward_item_grid", m_strIndex)) == null)
		{
			yield break;
		}
		
		GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_reward_item_slot");
		GameObject newColume = null;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		int iCount = 0;
		foreach (int iKey in dicItem.Keys)
		{
			if (m_CUI.GetUI(m_CUI.SbString("demong_reward_item_slot(Clone)", m_strIndex, iCount)) == null)
			{
				newColume = GameObject.Instantiate(go) as GameObject;
            	m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("result_reward_item_grid", m_strIndex), m_CUI.SbString(m_strIndex, iCount));
			}
			
			CItem.e_Type eItemType = pItemControl.GetItemType(iKey);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, iCount), eItemType == CItem.e_Type.rune, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), eItemType == CItem.e_Type.rune, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), eItemType == CItem.e_Type.material, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), eItemType == CItem.e_Type.etc, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), eItemType == CItem.e_Type.part, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), eItemType == CItem.e_Type.relic, false);
			m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), eItemType == CItem.e_Type.character, false);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_item_slot", m_strIndex, iCount), m_CUI.SbString("x ", m_CUI.InsertComma(dicItem[iKey].ToString())));
			
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), iKey, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, iCount), iKey, UIButtonMessage.Trigger.OnRelease);
			
			switch(eItemType)
			{
				case CItem.e_Type.rune:
					stRuneInfo infoRune = pItemControl.GetRuneInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), infoRune.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor((byte)infoRune.eGrade), false);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, iCount), m_CUI.SbString("rarity_", (byte)infoRune.eGrade));
					break;
				case CItem.e_Type.material:
					stMaterialInfo infoMaterial = pItemControl.GetMaterialInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), infoMaterial.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoMaterial.btGrade), false);
					break;
				case CItem.e_Type.etc:
					stEtcInfo infoEtc = pItemControl.GetEtcInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), infoEtc.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoEtc.btGrade), false);
					break;
				case CItem.e_Type.part:
					stPartInfo infoPart = pItemControl.GetPartInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), infoPart.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoPart.btGrade), false);
					break;
				case CItem.e_Type.relic:
					stRelicInfo infoRelic = pItemControl.GetRelicInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), infoRelic.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoRelic.btGrade), false);
					break;
				case CItem.e_Type.character:
					stItemChaInfo infoCha = pItemControl.GetItemChaInfo(iKey);
					m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), infoCha.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, iCount), pAdvanceControl.GetMasteryColor(infoCha.btGrade), false);
					break;
				case CItem.e_Type.group:
					stGroupInfo infoGroup = pItemControl.GetGroupInfo(iKey);
					if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, iCount), infoGroup.strIcon);
					}
					else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), infoGroup.strIcon) != null)
					{
						m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), true, false);
						m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, iCount), infoGroup.strIcon);
					}
					break;
			}
			
			iCount++;
		}
		
		// 보상 칸에 패널
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("result_reward_item_Panel", m_strIndex), 0f));
		
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("result_reward_item_grid", m_strIndex), true);
	}
	
	/// <summary>
	/// Only latches m_bThisRemovePopupUI; a second call returns at once.
	/// </summary>
	void ThisRemovePopupUI()
	{
		if (m_bThisRemovePopupUI)
		{
			return;
		}	
		m_bThisRemovePopupUI = true;
	}
	
	/// <summary>
	/// Handles the back key in priority order and returns true when handled. A pending m_CUI escape
	/// comes first and restores the option game speed. An active back-home button comes next, going
	/// to main after the tutorial check. An open auto-close popup is closed last, with data 1,
	/// which cancels auto-play.
	/// </summary>
	public override bool Escape()
	{
		if (m_CUI.ExistProcessEscape())
		{
			COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
			Time.timeScale = pOptionControl.GetGameSpeed();
			return true;
		}
		else if (m_CUI.GetActiveUI("Btt_result_back_home"))
		{
			CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			pTutorialControl.CheckClickButtonEnd("Btt_result_back_home");
			m_CUI.EH_btn_PlayGoMain();
			return true;
		}

		if (m_CUI.GetActiveUI("popup_auto_close_set(Clone)"))
		{
			EH_btn_Auto_Close(1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each frame handles touches first, then performs the one-time button setup once its guards
	/// allow it.
	/// </summary>
	void Update()
  	{		
		// Touches count only while the overlay singleton's GetActiveUI returns false.
		if (CSingletonMono<SendBirdManager>.newInstance.GetActiveUI() == false && CSingleton<CInput>.Instance.Touch)
		{			
			// The speed-up applies only inside the scheduled animation window and only for the
			// first touch; later touches do nothing here.
			if (m_fExpBarStartTime != 0 && Time.time < m_fEndUpdateExpBar && m_bTouch == false)
			{
				m_bTouch = true;
				Time.timeScale = 5f;
			}
			// A touch also closes the auto-close popup with data 1, which cancels auto-play, just
			// as Escape does.
			if (m_CUI.GetActiveUI("popup_auto_close_set(Clone)"))
			{
				EH_btn_Auto_Close(1);
			}
		}
		// The guards let this block run once. It is skipped entirely after EH_btn_ViewEnding.
		if (!m_bActiveButton && !m_bGoEnding && m_bButtonActive)
		{
			// Back-home and one-more are wired to this object's wrappers before the
			// category-specific buttons are set up.
			m_CUI.ActiveUI("Btt_result_back_home", true, false);
			m_CUI.EditButtonLinkScript("Btt_result_back_home", this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_result_back_home", "EH_btn_TryPopupFailYesOrNoMain", UIButtonMessage.Trigger.OnClick);
			m_CUI.ActiveUI("Btt_result_onemore", true, false);
			m_CUI.EditButtonLinkScript("Btt_result_onemore", this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_result_onemore", "EH_btn_TryPopupFailYesOrNoOneMore", UIButtonMessage.Trigger.OnClick);
			
			// 엔딩스토리보기
			if (m_bEnding && !m_bGoEnding)
			{
				m_CUI.ActiveUI("Btt_result_view_ending", true, false);
				m_CUI.EditButtonLinkScript("Btt_result_view_ending", this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction("Btt_result_view_ending", "EH_btn_DirectEnding", UIButtonMessage.Trigger.OnClick);
			}
			
			// The auto-replay popup is considered after the base buttons exist; its own flag keeps
			// it to a single run.
			ResultAutoPopup();
			
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
			
			m_CUI.ActiveUI("Btt_result_map", true, false);
			m_CUI.EditButtonLinkScript("Btt_result_map", m_CUI, UIButtonMessage.Trigger.OnClick);
			// The map button target depends on the category: hunt goes to mission select, dungeon
			// to the dungeon screen, and the boss category to the time dungeon. Next-stage
			// availability is decided per type below.
			switch (mapInfo.eCategory)
			{
				case stMapInfo.e_Category.hunt:
					m_CUI.EditButtonLinkFunction("Btt_result_map", "EH_btn_GoSelectMission", UIButtonMessage.Trigger.OnClick);
					
					// 다음 스테이지가 있다면 표시
					if (CSingleton<CClient>.Instance.pGameMode.bWin)
					{
						// Hunt wins show next when a last-stage index exists and the played map is
						// not that last stage.
						int iNextStageIndex = pMapControl.GetNextStageIndex(m_iNowSelectMap);
						
						int iLastStageIndex = pMapControl.GetLastStageIndex(m_iNowSelectMap);
						if (iLastStageIndex != 0)
						{
							if (m_iNowSelectMap != iLastStageIndex)
							{
								m_CUI.ActiveUI("Btt_result_next", true, false);
								m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
								m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
							}
						}
					}
					break;
					
				case stMapInfo.e_Category.dungeon:
					m_CUI.EditButtonLinkFunction("Btt_result_map", "EH_btn_GoDungeon", UIButtonMessage.Trigger.OnClick);
					switch (mapInfo.eType)
					{
						case stMapInfo.e_Type.day_of_week:
							if (CSingleton<CClient>.Instance.pGameMode.bWin)
							{
								// Day-of-week maps are narrowed to the played zone. RemoveAt
								// followed by i-- re-examines the element that slid into slot i,
								// so zones [1,2,2,1] filtered to zone 1 leave two entries.
								List<stMapInfo> infoList = new List<stMapInfo>();
								infoList.AddRange(pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType));
								for (int i = 0; i < infoList.Count; i++)
								{
									if (infoList[i].usZoneNo != mapInfo.usZoneNo)
									{
										infoList.RemoveAt(i);
										i--;
									}
								}
								// iIndexAt stays 0 when the played map is not in the list. The
								// next button appears whenever an entry follows position iIndexAt.
								int iIndexAt = 0;
								for (int i = 0; i < infoList.Count; i++)
								{
									if (infoList[i].iIndex == m_iNowSelectMap)
									{
										iIndexAt = i;
										break;
									}
								}
								if (iIndexAt + 1 < infoList.Count)
								{
									m_CUI.ActiveUI("Btt_result_next", true, false);
									m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
									m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
								}
							}
							break;
						// Challenge offers one-more on a loss and next on a win; the next handler
						// for challenge opens the challenge list.
						case stMapInfo.e_Type.challenge:
							m_CUI.ActiveUI("Btt_result_onemore", CSingleton<CClient>.Instance.pGameMode.bWin == false);
							m_CUI.ActiveUI("Btt_result_next", CSingleton<CClient>.Instance.pGameMode.bWin);
							m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
							m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
							break;
						case stMapInfo.e_Type.boss:
							if (CSingleton<CClient>.Instance.pGameMode.bWin)
							{
								List<stMapInfo> infoList = pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType);
								int iIndexAt = 0;
								for (int i = 0; i < infoList.Count; i++)
								{
									if (infoList[i].iIndex == m_iNowSelectMap)
									{
										iIndexAt = i;
										break;
									}
								}
								if (iIndexAt + 1 < infoList.Count)
								{
									m_CUI.ActiveUI("Btt_result_next", true, false);
									m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
									m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
								}
							}
							break;
						case stMapInfo.e_Type.mirror:
							if (CSingleton<CClient>.Instance.pGameMode.bWin)
							{
								List<stMapInfo> infoList = new List<stMapInfo>();
								infoList.AddRange(pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType));
								for (int i = 0; i < infoList.Count; i++)
								{
									if (infoList[i].usZoneNo != mapInfo.usZoneNo)
									{
										infoList.RemoveAt(i);
										i--;
									}
								}
								int iIndexAt = 0;
								for (int i = 0; i < infoList.Count; i++)
								{
									if (infoList[i].iIndex == m_iNowSelectMap)
									{
										iIndexAt = i;
										break;
									}
								}
								if (iIndexAt + 1 < infoList.Count)
								{
									m_CUI.ActiveUI("Btt_result_next", true, false);
									m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
									m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
								}
							}
							break;
						case stMapInfo.e_Type.pvp:
							m_CUI.ActiveUI("Btt_result_next", true, false);
							m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
							m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
							break;
						// Next is offered while the saved win count is below 6, or when it is 6
						// and a new streak of 1 to 5 wins is running.
						case stMapInfo.e_Type.tournament:
							if (CSingleton<CClient>.Instance.pGameMode.bWin)
							{
								bool bNextPopup = false;
								if (CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentSaveWinCount < 6)
								{
									bNextPopup = true;
								}
								if (CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentSaveWinCount == 6 && CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentWinCount > 0 && CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.iTournamentWinCount < 6)
								{
									bNextPopup = true;
								}
								if (bNextPopup)
								{
									m_CUI.ActiveUI("Btt_result_next", true, false);
									m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
									m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
								}
							}
							break;
					}
					break;
					
				case stMapInfo.e_Category.boss:
					m_CUI.EditButtonLinkFunction("Btt_result_map", "EH_btn_GoTimeDungeon", UIButtonMessage.Trigger.OnClick);
					switch (mapInfo.eType)
					{
						case stMapInfo.e_Type.time:
							if (CSingleton<CClient>.Instance.pGameMode.bWin)
							{
								List<stMapInfo> infoList = pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType);
								int iIndexAt = 0;
								for (int i = 0; i < infoList.Count; i++)
								{
									if (infoList[i].iIndex == m_iNowSelectMap)
									{
										iIndexAt = i;
										break;
									}
								}
								if (iIndexAt + 1 < infoList.Count)
								{
									m_CUI.ActiveUI("Btt_result_next", true, false);
									m_CUI.EditButtonLinkScript("Btt_result_next", this, UIButtonMessage.Trigger.OnClick);
									m_CUI.EditButtonLinkFunction("Btt_result_next", "EH_btn_NextStage", UIButtonMessage.Trigger.OnClick);
								}
							}
							break;
					}
					break;
			}
			
			// The next button's new-mark is set only for map 1010, and only when its parent is
			// active.
			if (m_CUI.GetParentActiveUI("new_mark_result_next"))
			{
				m_CUI.ActiveUI("new_mark_result_next", m_iNowSelectMap == 1010, false);
			}

			// Set before the ad, review and joypad steps. Those steps run this frame and never
			// again.
			m_bActiveButton = true;
			
			{
				COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
				// The ad button needs stage 1080 cleared, LimitAdTime() at or below 0, and
				// CanSelectVideoAds. Its label is 10 plus the rounded adrubyplus event value, so
				// an event value of 5 shows +15.
				if (pMapControl.CheckStageClear(1080) && CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime() <= 0 && pOptionControl.CanSelectVideoAds())
				{
					m_CUI.ActiveUI("Btt_result_movie_ad", true, false);
					m_CUI.EditButtonLinkScript("Btt_result_movie_ad", m_CUI, UIButtonMessage.Trigger.OnClick);
					m_CUI.EditButtonLinkFunction("Btt_result_movie_ad", "playAdsVideo", UIButtonMessage.Trigger.OnClick);
					m_CUI.SetUIData("Btt_result_movie_ad", CUserInfo.e_AdsType.cash, UIButtonMessage.Trigger.OnClick);
					m_CUI.SetUIButtonEnabled("Btt_result_movie_ad", CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime() <= 0, false);
					
					CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
					int iPlus = (int)CDefine.ToHalfAdjust(pDailyControl.GetSpecialEventValue(e_EventSpecial.adrubyplus), 0);
					int iRuby = 10 + iPlus;
					m_CUI.EditUILabelText("Label_movie_ad_gold", "+" + m_CUI.InsertComma(iRuby.ToString()));
				}
			}
			
			// The review button appears once stage 2080 is cleared and bFlagReview is still false.
			if (pMapControl.CheckStageClear(2080) && CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagReview == false)
			{
				m_CUI.ActiveUI("Btt_result_review", true, false);
				m_CUI.EditButtonLinkScript("Btt_result_review", this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction("Btt_result_review", "EH_btn_Review", UIButtonMessage.Trigger.OnClick);
			}
			
			CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			pTutorialControl.DirectCheckTutorialEvent(m_CUI.m_goUIRoot.name);
			
			// While the tutorial result panel exists, every button except back-home is switched
			// off and only back-home is registered with the joypad. Otherwise joypad navigation is
			// initialised for the whole UI root after 0.1 s.
			if (m_CUI.GetUI("popup_Tutorial_02_1_result_Panel(Clone)") != null)
			{
				m_CUI.ActiveUI("Btt_result_movie_ad", false, false);
				m_CUI.ActiveUI("Btt_result_onemore", false, false);
				m_CUI.ActiveUI("Btt_result_map", false, false);
				m_CUI.ActiveUI("Btt_result_next", false, false);
				m_CUI.ActiveUI("Btt_result_review", false, false);
				CSingletonMono<JoypadManager>.newInstance.InputJoyPadOne(JoypadManager.e_TryType.add, "Btt_result_back_home");
			}
			else
			{
				base.StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.init, m_CUI.m_goUIRoot.name));
			}
		}
	}

    /// <summary>
    /// Forwarded to m_CUI first. On resume, a pending review state sets bFlagReview and saves,
    /// while an ad state only closes the empty popup; none and cancel are left alone.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
	{
		m_CUI.OnApplicationPause(pauseStatus);
		if (pauseStatus == false)
		{
			if (m_CUI.m_eReview == CUI.e_Review.review)
			{
				m_CUI.m_eReview = CUI.e_Review.none;
				m_CUI.EH_btn_popup_empty();
				CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagReview = true;
				CSingleton<CFileControl>.Instance.SaveFile(false, false);
			}
			else if (m_CUI.m_eReview == CUI.e_Review.ad)
			{
				m_CUI.m_eReview = CUI.e_Review.none;
				m_CUI.EH_btn_popup_empty();
			}
		}
	}
	
	/// <summary>
	/// Returns false without building anything when a review is already recorded. Otherwise it
	/// builds the review popup with suffix Review and wires its review and cancel buttons to this
	/// object.
	/// </summary>
	bool SetReview()
	{
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagReview)
		{
			return false;
		}
		
		string strIndex = "Review";
		
		GameObject goReview = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_review_ok"));
    	m_CUI.AddDynamicUI(goReview.transform, "Anchor", strIndex);
		m_CUI.AddPopupUI(goReview.transform.name, CChildUI.EChildID.none);
		
		m_CUI.EditButtonLinkScript("Btt_result_review" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_result_review" + strIndex, "EH_btn_Review", UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript("Btt_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_cancel" + strIndex, "EH_btn_Review_Cancel", UIButtonMessage.Trigger.OnClick);
		
		return true;
	}
	
	/// <summary>
	/// Opens the store page for CDefine.APP_PACKAGE_NAME, closes the review popup, shows the empty
	/// popup and sets m_eReview to review. The resume branch of OnApplicationPause then records
	/// bFlagReview.
	/// </summary>
	void EH_btn_Review()
	{
		Application.OpenURL("market://details?id=" + CDefine.APP_PACKAGE_NAME);
		m_CUI.RemovePopupUI("popup_review_ok", true);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
		m_CUI.m_eReview = CUI.e_Review.review;
		
		m_CUI.ActiveUI("Btt_result_review", false, false);

		CSingleton<CClient>.Instance.TrackEvent("ETC", "Review", string.Empty);
	}

	/// <summary>
	/// Cancel closes the popup and sets m_eReview to cancel, which OnApplicationPause ignores.
	/// </summary>
	void EH_btn_Review_Cancel()
	{
		m_CUI.RemovePopupUI("popup_review_ok", true);
		m_CUI.EH_btn_popup_set_ok_OK();
		
		m_CUI.m_eReview = CUI.e_Review.cancel;
	}
	
	protected void EH_btn_TryPopupFailYesOrNoMain()
	{
		m_CUI.EH_btn_PlayGoMain();
	}
	
	/// <summary>
	/// Turns auto-fire off, then refuses a retry when the daily limit is reached. Hard maps compare
	/// the try limit plus the mappluscount bonus with today's tries for the map. Other types use
	/// the per-type count, and only when the limit is non-zero. With btTryCount 3 and iPlus 1, a
	/// hard map is blocked at 4 tries.
	/// </summary>
	protected void EH_btn_TryPopupFailYesOrNoOneMore()
	{
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
		int iMapNum = m_iNowSelectMap;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(iMapNum);
		
		if (mapInfo.iIndex == 0)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapInfo.eType));
		if ((mapInfo.eType == stMapInfo.e_Type.hard && iPlus + mapInfo.btTryCount <= pMapControl.GetDayTryCount(mapInfo.iIndex)) || mapInfo.eType != stMapInfo.e_Type.hard && iPlus + mapInfo.btTryCount != 0 && iPlus + mapInfo.btTryCount <= pMapControl.GetDayTypeTryCount(mapInfo.eType))
		{
			CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			stShopItem infoResetMission = pShopControl.GetShopItemInfo(706);
			stShopItem infoBuyResetMission = pShopControl.GetShopItemInfo(2001);
			// A blocked hard map first offers a daily reset while resets used are below shop item
			// 706's daily limit plus exchanged resets. Next it offers buying an exchange while
			// exchanges are below item 2001's limit. Otherwise it shows message 20000812.
			if (mapInfo.eType == stMapInfo.e_Type.hard && pMapControl.GetDayResetCount(mapInfo.iIndex) < infoResetMission.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount)
			{
				m_CUI.EH_btn_day_reset_check(mapInfo.iIndex);
				return;
			}
			if (mapInfo.eType == stMapInfo.e_Type.hard && CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount < infoBuyResetMission.btDailyLimit)
			{
				m_CUI.EH_btn_BuyExChangeHardResetCount();
				return;
			}
			CSystemMessageControl pSysMsg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			pSysMsg.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(20000812));
			return;
		}
		
		// The played map is selected again before dispatch, because the game mode may hold another
		// index by now.
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = m_iNowSelectMap;
		
		switch (mapInfo.eType)
		{
		// Normal and hard maps retry directly through OneMore when life covers the win cost;
		// otherwise m_CUI's need popup opens.
		case stMapInfo.e_Type.normal:
		case stMapInfo.e_Type.hard:
			if (mapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
			{
				m_CUI.OpenNeedAutoPopup();
			}
			else
			{
				OneMore();
			}
			break;
		case stMapInfo.e_Type.day_of_week:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.challenge:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.gold:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.exp:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.illusion:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.boss:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		// Mirror retries also restore the round from the map's usMapNo.
		case stMapInfo.e_Type.mirror:
			CSingleton<CClient>.Instance.pGameMode.iSelectRound = mapInfo.usMapNo;
			m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.pvp:
			m_CUI.EH_btn_GoPvpReady();
			break;
		case stMapInfo.e_Type.time:
			m_CUI.EH_btn_GoChallengeReady();
			break;
		// After a tournament win the tournament screen opens; after a loss the ready screen opens.
		case stMapInfo.e_Type.tournament:
			if (CSingleton<CClient>.Instance.pGameMode.bWin)
			{
				m_CUI.EH_btn_GoTournament();
			}
			else
			{
				m_CUI.EH_btn_GoChallengeReady();
			}
			break;
		}
	}
	
	/// <summary>
	/// Resets speed and auto-fire, then goes to main for a missing or infinity map. Otherwise it
	/// moves to the following map of the same category and type.
	/// </summary>
	void EH_btn_NextStage(object data)
	{
		Time.timeScale = 1f;
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
		int iMapNum = m_iNowSelectMap;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(iMapNum);
		
		if (mapInfo.iIndex == 0)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		if (mapInfo.eType == stMapInfo.e_Type.infinity)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int iPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapInfo.eType));
		
		switch (mapInfo.eCategory)
		{
		case stMapInfo.e_Category.hunt:
			// Stops this object's coroutines, including pending bar animations and
			// EndUpdateExpBar; the time scale was already reset above.
			base.StopAllCoroutines();
			int iNextIndex = pMapControl.GetNextStageIndex(iMapNum);
			int iLastIndex = pMapControl.GetLastStageIndex(iMapNum);
			stMapInfo infoNext = pMapControl.GetMapInfo(iNextIndex);
			if (iLastIndex != 0 && m_iNowSelectMap == iLastIndex)
			{
				m_CUI.EH_btn_PlayGoMain();
				return;
			}
			if (infoNext.iIndex == 0)
			{
				m_CUI.EH_btn_PlayGoMain();
				return;
			}
			// From here mapInfo is the next stage, so the try-limit and life checks are applied to
			// it.
			mapInfo = infoNext;
			if ((mapInfo.eType == stMapInfo.e_Type.hard && iPlus + mapInfo.btTryCount <= pMapControl.GetDayTryCount(mapInfo.iIndex)) || mapInfo.eType != stMapInfo.e_Type.hard && iPlus + mapInfo.btTryCount != 0 && iPlus + mapInfo.btTryCount <= pMapControl.GetDayTypeTryCount(mapInfo.eType))
			{
				CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
				stShopItem infoResetMission = pShopControl.GetShopItemInfo(706);
				stShopItem infoBuyResetMission = pShopControl.GetShopItemInfo(2001);
				if (mapInfo.eType == stMapInfo.e_Type.hard && pMapControl.GetDayResetCount(mapInfo.iIndex) < infoResetMission.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount)
				{
					m_CUI.EH_btn_day_reset_check(mapInfo.iIndex);
					return;
				}
				if (mapInfo.eType == stMapInfo.e_Type.hard && CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount < infoBuyResetMission.btDailyLimit)
				{
					m_CUI.EH_btn_BuyExChangeHardResetCount();
					return;
				}
				CSystemMessageControl pSysMsg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				pSysMsg.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(20000812));
				return;
			}
			
			if (mapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
			{
				m_CUI.OpenNeedAutoPopup();
			}
			else
			{
				// Switches to play state, hides the result set, moves the characters on and
				// schedules a black fade-out 1 s later. NextStage is called after 2 s and repeats
				// the index checks before loading.
				CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_PLAY;
		
				m_CUI.strThisScene = CDefine.strSceneGamePlay;

				CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
				pSoundControl.m_bBGMOff = false;
				m_CUI.ActiveUI("demong_result_set(Clone)", false, false);
				CSimulationManager pSimulationManager = (CSimulationManager)Manager(CManager.EManagerID.MI_SIMULATION_MANAGER);
				pSimulationManager.NextStageMoveCharacter(10f, 0f);
				
				CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				pTriggerManager.CreateTrigger(new CTriggerBackColorMode(Time.time + 1f, 1f, Color.black, CGamePlay.e_BackColorMode.fadeOut, 1f, 0));
				
				base.StartCoroutine(NextStageDelay(2f));
			}
			break;
		case stMapInfo.e_Category.dungeon:
			switch (mapInfo.eType)
			{
			case stMapInfo.e_Type.day_of_week:
				List<stMapInfo> infoList = new List<stMapInfo>();
				infoList.AddRange(pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType));
				for (int i = 0; i < infoList.Count; i++)
				{
					if (infoList[i].usZoneNo != mapInfo.usZoneNo)
					{
						infoList.RemoveAt(i);
						i--;
					}
				}
				int iIndexAt = 0;
				for (int i = 0; i < infoList.Count; i++)
				{
					if (infoList[i].iIndex == m_iNowSelectMap)
					{
						iIndexAt = i;
						break;
					}
				}
				// If no map follows in the zone, nothing happens and the result screen stays.
				if (iIndexAt + 1 < infoList.Count)
				{
					CSingleton<CClient>.Instance.pGameMode.iSelectMap = infoList[iIndexAt + 1].iIndex;
					m_CUI.EH_btn_GoChallengeReady();
				}
				break;
			case stMapInfo.e_Type.challenge:
				m_CUI.EH_btn_GoChallengeList();
				break;
			case stMapInfo.e_Type.boss:
				List<stMapInfo> infoList2 = pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType);
				int iIndexAt2 = 0;
				for (int j = 0; j < infoList2.Count; j++)
				{
					if (infoList2[j].iIndex == m_iNowSelectMap)
					{
						iIndexAt2 = j;
						break;
					}
				}
				if (iIndexAt2 + 1 < infoList2.Count)
				{
					CSingleton<CClient>.Instance.pGameMode.iSelectMap = infoList2[iIndexAt2 + 1].iIndex;
					m_CUI.EH_btn_GoChallengeReady();
				}
				break;
			case stMapInfo.e_Type.mirror:
				List<stMapInfo> infoList3 = new List<stMapInfo>();
				infoList3.AddRange(pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType));
				for (int k = 0; k < infoList3.Count; k++)
				{
					if (infoList3[k].usZoneNo != mapInfo.usZoneNo)
					{
						infoList3.RemoveAt(k);
						k--;
					}
				}
				int iIndexAt3 = 0;
				for (int l = 0; l < infoList3.Count; l++)
				{
					if (infoList3[l].iIndex == m_iNowSelectMap)
					{
						iIndexAt3 = l;
						break;
					}
				}
				if (iIndexAt3 + 1 < infoList3.Count)
				{
					CSingleton<CClient>.Instance.pGameMode.iSelectMap = infoList3[iIndexAt3 + 1].iIndex;
					CSingleton<CClient>.Instance.pGameMode.iSelectRound = infoList3[iIndexAt3 + 1].usMapNo;
					m_CUI.EH_btn_GoChallengeReady();
				}
				break;
			case stMapInfo.e_Type.pvp:
				m_CUI.EH_btn_GoPvp();
				break;
			// The opponent is the entry whose list position equals the current win streak, so a
			// streak of 2 picks lstTournament[2]. If the streak is past the end of the list, the
			// stored sequence is left unchanged.
			case stMapInfo.e_Type.tournament:
			{
				CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
				List<cPvpRank> lstTournament = CSingletonMono<PvpRankManager>.newInstance.GetTournamentList(user.sPvpInfo.iTournamentIndex);
				for (int i = 0; i < lstTournament.Count; i++)
				{
					if (user.sPvpInfo.iTournamentWinCount == i)
					{
						CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = lstTournament[i].lUserSeq;
						break;
					}
				}
				
				m_CUI.EH_btn_GoPvpReady();
				break;
			}
			}
			break;
		case stMapInfo.e_Category.boss:
			switch (mapInfo.eType)
			{
			case stMapInfo.e_Type.time:
				List<stMapInfo> infoList = pMapControl.GetSortCategoryTypeMapInfo(mapInfo.eCategory, mapInfo.eType);
				int iIndexAt = 0;
				for (int i = 0; i < infoList.Count; i++)
				{
					if (infoList[i].iIndex == m_iNowSelectMap)
					{
						iIndexAt = i;
						break;
					}
				}
				// The following time map is refused, with its iCodeExplain text, when its rank
				// limit is set and above the hunter rank, or when the player owns fewer characters
				// than btLimitPlayer.
				if (iIndexAt + 1 < infoList.Count)
				{
					CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
					stMapInfo infoClear = infoList[iIndexAt + 1];
					if ((infoClear.sLimitRank != 0 && pUserInfo.sHunterRank < infoClear.sLimitRank) || pUserInfo.lstCharacter.Count < infoClear.btLimitPlayer)
					{
						CSystemMessageControl pSysMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
						CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
						pSysMsgControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLangControl.GetText(infoClear.iCodeExplain));
						return;
					}
					CSingleton<CClient>.Instance.pGameMode.iSelectMap = infoList[iIndexAt + 1].iIndex;
					m_CUI.EH_btn_GoChallengeReady();
				}
				break;
			}
			break;
		}
	}
	
	public IEnumerator NextStageDelay(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
	    NextStage();
	}
	
	/// <summary>
	/// Repeats the guards of EH_btn_NextStage because it runs 2 s later. It then resets the start
	/// time and per-play exp, records the last map, sets both selected-map copies, saves and
	/// requests the scene load.
	/// </summary>
	protected void NextStage()
	{
		Time.timeScale = 1f;
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;

		int iMapNum = m_iNowSelectMap;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(iMapNum);
		
		if (mapInfo.iIndex == 0)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		if (mapInfo.eType == stMapInfo.e_Type.infinity)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		int iNextIndex = pMapControl.GetNextStageIndex(iMapNum);
		int iLastIndex = pMapControl.GetLastStageIndex(iMapNum);
		stMapInfo infoNext = pMapControl.GetMapInfo(iNextIndex);
		
		if (iLastIndex != 0 && m_iNowSelectMap == iLastIndex)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		if (infoNext.iIndex == 0)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}

		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
		CSingleton<CClient>.Instance.pUser.pUserInfo.SetLastSelectMap(infoNext);
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = CSingleton<CGlobalUI>.Instance.iSelectMap = infoNext.iIndex;
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		m_CUI.requestNetworkStateLoadScene();
	}
	
	/// <summary>
	/// Fades to black between 0 and 0.5 s and loads the ending scene after 1 s. It does not touch
	/// m_bGoEnding.
	/// </summary>
	protected void EH_btn_DirectEnding()
	{
		m_CUI.AddFadeUI("blackscreen", 0, 0.5f, true);
		StartCoroutine(m_CUI.LoadScene(CDefine.strSceneEnding, 1f));
	}
	
	/// <summary>
	/// Uses a later fade (2 to 2.5 s) and load (3 s), and sets m_bGoEnding so Update wires no
	/// buttons meanwhile.
	/// </summary>
	protected void EH_btn_ViewEnding()
	{
		m_CUI.AddFadeUI("blackscreen", 2f, 2.5f, true);
		m_bGoEnding = true;
		StartCoroutine(m_CUI.LoadScene(CDefine.strSceneEnding, 3f));
	}
	
	/// <summary>
	/// Same as OneMore except that bAutoFire is set, so the next result screen can chain again
	/// through ResultAutoPopup.
	/// </summary>
	public void OneMoreAuto()
	{
		Time.timeScale = 1f;
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = true;
		
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
		
		if (mapInfo.iIndex == 0)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
		
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = CSingleton<CGlobalUI>.Instance.iSelectMap = mapInfo.iIndex;
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		
		// The BackBlack prefab survives the scene load because of DontDestroyOnLoad.
		GameObject goFade = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/BackBlack"));
		DontDestroyOnLoad(goFade);
		
		m_CUI.requestNetworkStateLoadScene();
	}
	
	/// <summary>
	/// Restarts the same map with auto-fire off. A missing map goes to main instead.
	/// </summary>
	public void OneMore()
	{
		Time.timeScale = 1f;
		CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
		
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
		
		if (mapInfo.iIndex == 0)
		{
			m_CUI.EH_btn_PlayGoMain();
			return;
		}
		
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();

		CSingleton<CClient>.Instance.pGameMode.iSelectMap = CSingleton<CGlobalUI>.Instance.iSelectMap = mapInfo.iIndex;
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		
		GameObject goFade = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/BackBlack"));
		DontDestroyOnLoad(goFade);
		
		m_CUI.requestNetworkStateLoadScene();
	}
	
	/// <summary>
	/// Writes one countdown digit after fDelay and plays an impact on it.
	/// </summary>
	IEnumerator AutoCloseNumber(float fDelay, int iNum)
	{
		yield return new WaitForSeconds(fDelay);
		m_CUI.EditUILabelText("sprite_auto_num", iNum.ToString());
		m_CUI.AddImpactUI("sprite_auto_num", 0, 0.5f, true, false, false);
	}

	IEnumerator Auto_Close_Delay(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		EH_btn_Auto_Close(null);
	}
	
	/// <summary>
	/// Closes the auto-replay popup and, when auto-fire is still on, continues the chain.
	/// </summary>
	void EH_btn_Auto_Close(object data)
	{
		// StopCoroutine with a name only stops coroutines started by name, which is why
		// ResultAutoPopup starts the delay with the string overload.
		StopCoroutine("Auto_Close_Delay");
		// Non-null data comes from a user action: the button, a touch or Escape, which pass 1. It
		// cancels auto-play. The timer passes null, so auto mode stays on and the chain continues.
		if (data != null)
		{
			CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
			CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.none;
		}
		m_CUI.RemovePopupUI("popup_auto_close_set(Clone)", true);
		if (CSingleton<CClient>.Instance.pGameMode.bAutoFire)
		{
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
			// Hunt maps replay through OneMoreAuto and challenge maps open the challenge list. Any
			// other map only loses the popup.
			switch (mapInfo.eCategory)
			{
				case stMapInfo.e_Category.hunt:
					OneMoreAuto();
					break;
				default:
					switch (mapInfo.eType)
					{
						case stMapInfo.e_Type.challenge:
							m_CUI.EH_btn_GoChallengeList();
							break;
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Runs once per result screen and only when auto-fire is both requested and active. Hunt maps
	/// are stopped with an OK popup when life is below the win cost (text 20001312) or the daily
	/// try limit is reached (text 20001555).
	/// </summary>
	void ResultAutoPopup()
	{
		if (m_bResultAutoPopup)
		{
			return;
		}
		m_bResultAutoPopup = true;
		
		if (CSingleton<CClient>.Instance.pGameMode.bAutoFire && CSingleton<CInput>.Instance.eAutoFire == CInput.e_AutoFire.autoFire)
		{
			Time.timeScale = 1f;
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
			switch (mapInfo.eCategory)
			{
				case stMapInfo.e_Category.hunt:
					if (CSingleton<CClient>.Instance.pUser.pUserInfo.iLife < mapInfo.btWinEnergy)
					{
						CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
						CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(20001312), null, "RemovePopupUI", m_CUI);
						return;
					}
					
					CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
					int iPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)mapInfo.eType));
					if ((mapInfo.eType == stMapInfo.e_Type.hard && iPlus + mapInfo.btTryCount <= pMapControl.GetDayTryCount(mapInfo.iIndex)) || mapInfo.eType != stMapInfo.e_Type.hard && iPlus + mapInfo.btTryCount != 0 && iPlus + mapInfo.btTryCount <= pMapControl.GetDayTypeTryCount(mapInfo.eType))
					{
						CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
						CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(20001555), null, "RemovePopupUI", m_CUI);
						return;
					}
					break;
				case stMapInfo.e_Category.dungeon:
					switch (mapInfo.eType)
					{
						case stMapInfo.e_Type.challenge:
							break;
						default:
							break;
					}
					break;
			}
			
			// Builds the countdown popup and wires its button to EH_btn_Auto_Close, whose click
			// data is non-null and therefore cancels auto-play.
			GameObject goPopup = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_auto_close_set"));
		    m_CUI.AddDynamicUI(goPopup.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
			
			m_CUI.EditButtonLinkScript("Btt_auto_close", this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("Btt_auto_close", "EH_btn_Auto_Close", UIButtonMessage.Trigger.OnClick);
			
			// Countdown labels 3, 2, 1 and 0 appear at 0, 1, 2 and 3 s. The close fires at 4 s
			// unless EH_btn_Auto_Close runs first.
			StartCoroutine(AutoCloseNumber(0, 3));
			StartCoroutine(AutoCloseNumber(1, 2));
			StartCoroutine(AutoCloseNumber(2, 1));
			StartCoroutine(AutoCloseNumber(3, 0));
			
			StartCoroutine("Auto_Close_Delay", 4f);
		}
	}
	
	/// <summary>
	/// Clears the temporary users added for the match. Illusion users are removed first, then the
	/// hunter friend is handled, then the opponent, the long.MaxValue entry and the PVP enemy's
	/// friend type.
	/// </summary>
	void friendReset()
	{
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		
		pUserControl.RemoveAllillusion();
		
		// Compares the player's own sequence minus 2000000000 with the hunter-friend sequence. On
		// a match that entry is removed; otherwise it is set back to the list friend type.
		if (CSingleton<CClient>.Instance.pUser.lUserSeq - 2000000000L == CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq)
		{
			pUserControl.RemoveUser(CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq);
		}
		else
		{
			pUserControl.SetFriendType(CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq, CUser.e_FriendType.list);
		}
		
		pUserControl.RemoveUser(m_l3v3UserSeq);
		pUserControl.RemoveUser(long.MaxValue);
		pUserControl.SetFriendType(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.lEnemySeq, CUser.e_FriendType.none);
	}
	
	/// <summary>
	/// Clears queued drop-item system messages so they do not carry over onto the result screen.
	/// </summary>
	void messageReset()
	{
		CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		pSystemMessageControl.Clear(E_SYS_MESSAGE.dropitem);
	}
	
	/// <summary>
	/// Gold and exp maps always rank S, and illusion maps rank S once iMaxIllusionDungeonRound is
	/// non-zero. Other wins rank by the number of dead team units, and a loss ranks F.
	/// </summary>
	CUserInfo.e_MapResult GetStageRank()
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
		
		if (mapInfo.eType == stMapInfo.e_Type.gold || mapInfo.eType == stMapInfo.e_Type.exp)
		{
			return CUserInfo.e_MapResult.S;
		}
		else if (mapInfo.eType == stMapInfo.e_Type.illusion && CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxIllusionDungeonRound != 0)
		{
			return CUserInfo.e_MapResult.S;
		}

		if (CSingleton<CClient>.Instance.pGameMode.bWin)
		{
			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			
			cTeamInfo info = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
			
			int iDiedPlayer = 0;
			
			foreach (byte key in info.dicTeamCharacter.Keys)
			{
				//정령 인덱스로 현재 활성화되어있는 유닛인지를 찾아낸다.
				CUnit pUnit = pUnitManager.GetUnit(info.GetUnitIndex(key), false);
				if (pUnit == null)
				{
					continue;
				}
				
				if (pUnit.pUnitInfo.bDied == true)
				{
					iDiedPlayer++;
				}
				
				// 슬라임 보너스 - 슬라임이 다른 캐릭터 태워서 데미지 안받음
				if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
				{
					// A slimemong unit forgives one death when any unit names it as parent through
					// iParentIndex. The inner loop stops at the first such unit.
					for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
					{
						CUnit pCUnit = pUnitManager.lstUnit[i];
						if (pCUnit == null)
						{
							continue;
						}
						if (pCUnit.iParentIndex == pUnit.iIndex)
						{
							iDiedPlayer--;
							break;
						}
					}
				}
			}
			
			// 0 deaths gives S, 1 gives A, and any other count gives B.
			switch (iDiedPlayer)
			{
				case 0:
					return CUserInfo.e_MapResult.S;
				case 1:
					return CUserInfo.e_MapResult.A;
				default:
					return CUserInfo.e_MapResult.B;
			}
		}
		
		return CUserInfo.e_MapResult.F;
	}
	
	/// <summary>
	/// Formats GameTime as zero-padded mm:ss, so 125 s gives 02:05 and 5 s gives 00:05. Gold and
	/// exp maps above 59 s always show 01:00.
	/// </summary>
	string GetPlayTime()
	{
		CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
		
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
		
		if (mapInfo.eType == stMapInfo.e_Type.gold || mapInfo.eType == stMapInfo.e_Type.exp)
		{
			if (pGameMain.GameTime() > 59f)
			{
				return "01:00";
			}
		}
		
		int iRemainGameTime = (int)pGameMain.GameTime();
		
		string strMinute = (iRemainGameTime / 60).ToString();
		if (strMinute.Length == 1)
		{
			strMinute = "0" + strMinute;
		}
		string strSecond = (iRemainGameTime % 60).ToString();
		if (strSecond.Length == 1)
		{
			strSecond = "0" + strSecond;
		}
		
		return m_CUI.SbString(strMinute, ":", strSecond);
	}
	
	/// <summary>
	/// Opens or reuses the deal popup, suffixed deal_damage, and animates per-character dealt and
	/// received damage bars against the team maxima.
	/// </summary>
	void EH_btn_PopupDeal(object data)
	{
		string strIndex = "deal_damage";
		
		if (m_CUI.GetUI(m_CUI.SbString("popup_deal_progress(Clone)", strIndex)) == null)
	  	{
			GameObject result = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_deal_progress"));
			m_CUI.AddDynamicUI(result.transform, "Anchor", strIndex);
	    	m_CUI.AddPopupUI(result.name, CChildUI.EChildID.none);
		}
	    
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = pMapControl.GetMapInfo(m_iNowSelectMap);
		// Received damage is shown multiplied by dChangeRate, which is 27.3 on most maps and 1 on
		// PVP maps. The bars use the raw values.
		double dChangeRate = 27.3;
		if (mapInfo.IsPVP())
		{
			dChangeRate = 1;
		}
		
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The team here is looked up with m_iNowSelectMap, whereas the rest of this class uses
		// team 0.
		cTeamInfo pTeam = user.GetTeam(m_iNowSelectMap);
		
		double dMaxAttack = 0d;
		double dMaxReceive = 0d;
		List<byte> keyList = new List<byte>();
		// The first pass collects the slot keys and the largest dealt and received totals among
		// live units.
		foreach (byte key in pTeam.dicTeamCharacter.Keys)
		{
			keyList.Add(key);
			
			CUnit pUnit = pUnitManager.GetUnit(pTeam.GetUnitIndex(key), false);
			if (pUnit != null)
			{
				if (dMaxAttack < pUnit.pPlayerInfo.dTotalAttackDamage)
				{
					dMaxAttack = pUnit.pPlayerInfo.dTotalAttackDamage;
				}
				if (dMaxReceive < pUnit.pPlayerInfo.dTotalReceiveDamage)
				{
					dMaxReceive = pUnit.pPlayerInfo.dTotalReceiveDamage;
				}
			}
		}
		// Slot i shows the i-th key in dictionary enumeration order. Slots beyond the key count,
		// or without a live unit, are switched off.
		for (byte i = 0; i < 5; i++)
		{
			if (i < keyList.Count && pTeam.dicTeamCharacter.ContainsKey(keyList[i]))
			{
				m_CUI.ActiveUI(m_CUI.SbString("character_deal", i + 1, strIndex), true, false);
				CCharacter character = user.GetCharacter(pTeam.dicTeamCharacter[keyList[i]].iCharacterIndex);
				
				m_CUI.EditUISprite(m_CUI.SbString("sprite_deal_char_image", i + 1, strIndex), character.sCharacterInfo.strIcon);
				m_CUI.SetColor(m_CUI.SbString("char_deal_rarity_line_", i + 1, strIndex), pAdvanceControl.GetMasteryColor(character.btMastery), false);
				if (character.btMasterRank > 0)
				{
					m_CUI.ActiveUI(m_CUI.SbString("char_deal_txt_rarity_", i + 1, strIndex), true, false);
					m_CUI.EditUILabelText(m_CUI.SbString("char_deal_txt_rarity_", i + 1, strIndex), m_CUI.SbString("+", character.btMasterRank));
					m_CUI.SetColor(m_CUI.SbString("char_deal_txt_rarity_", i + 1, strIndex), pAdvanceControl.GetMasteryColor(character.btMastery), false);
				}
				else
				{
					m_CUI.ActiveUI(m_CUI.SbString("char_deal_txt_rarity_", i + 1, strIndex), false, false);
				}
				
				CUnit pUnit = pUnitManager.GetUnit(pTeam.GetUnitIndex(keyList[i]), false);
				if (pUnit != null)
				{
					// Each bar is scaled against the team maximum, so the top unit's bar fills
					// completely. Bar and number both animate over 1 s.
					float fPer = CDefine.CalPercent(dMaxAttack, pUnit.pPlayerInfo.dTotalAttackDamage);
					m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_deal_exp_bar", i + 1, strIndex), 0, 1f, 0, fPer);
					m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("txt_deal_num0", i + 1, strIndex), 0, 1f, 0, CDefine.ToHalfAdjust(pUnit.pPlayerInfo.dTotalAttackDamage, 0), 0, string.Empty, string.Empty);
					
					fPer = CDefine.CalPercent(dMaxReceive, pUnit.pPlayerInfo.dTotalReceiveDamage);
					m_CUI.AddUISpriteFillAmount(m_CUI.SbString("uisprite_dam_exp_bar", i + 1, strIndex), 0, 1f, 0, fPer);
					m_CUI.AddEditUILabelTextNumber(m_CUI.SbString("txt_dam_num0", i + 1, strIndex), 0, 1f, 0, CDefine.ToHalfAdjust(pUnit.pPlayerInfo.dTotalReceiveDamage * dChangeRate, 0), 0, string.Empty, string.Empty);
				}
				else
				{
					m_CUI.ActiveUI(m_CUI.SbString("character_deal", i + 1, strIndex), false, false);
				}
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("character_deal", i + 1, strIndex), false, false);
			}
		}

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_UI_progress");
	}
	
	
	/// <summary>
	/// With iLoop 0 the bar sweeps from start to end over 1 s. Otherwise it sweeps to full in 0.3 s
	/// and recurses after 0.31 s from 0 with one loop fewer. With iLoop 2 the full sweeps start at
	/// 0 and 0.31, and the final 1 s sweep to fPerEnd starts at 0.62.
	/// </summary>
	IEnumerator FillAmountExp(float fDelay, string strUI, float fPerStart, float fPerEnd, int iLoop = 0)
	{
		yield return new WaitForSeconds(fDelay);
		if (iLoop == 0)
		{
			m_CUI.AddUISpriteFillAmount(strUI, 0, 1f, fPerStart, fPerEnd);
		}
		else
		{
			m_CUI.AddUISpriteFillAmount(strUI, 0, 0.3f, fPerStart, 1f);
			StartCoroutine(FillAmountExp(0.31f, strUI, 0f, fPerEnd, iLoop - 1));
		}
	}
	
	/// <summary>
	/// Animates the percent label on the same schedule as FillAmountExp, with one decimal and a %
	/// suffix.
	/// </summary>
	IEnumerator EditUILabelTextNumber(float fDelay, string strUI, float fPerStart, float fPerEnd, int iLoop = 0)
	{
		yield return new WaitForSeconds(fDelay);
		if (iLoop == 0)
		{
			m_CUI.AddEditUILabelTextNumber(strUI, 0, 1f, fPerStart, fPerEnd, 1, string.Empty, "%");
		}
		else
		{
			m_CUI.AddEditUILabelTextNumber(strUI, 0, 0.3f, fPerStart, 1, 1, string.Empty, "%");
			StartCoroutine(EditUILabelTextNumber(0.31f, strUI, 0f, fPerEnd, iLoop - 1));
		}
	}
	
	/// <summary>
	/// Writes Lv.iLevel, then iLoop further levels at 0.31 s steps. Level 5 with iLoop 2 shows
	/// Lv.5, Lv.6 and Lv.7.
	/// </summary>
	IEnumerator EditLevelUpText(float fDelay, string strUI, int iLevel, int iLoop = 0)
	{
		yield return new WaitForSeconds(fDelay);
		m_CUI.EditUILabelText(strUI, m_CUI.SbString("Lv.", iLevel));
		if (iLoop > 0)
		{
			StartCoroutine(EditLevelUpText(0.31f, strUI, iLevel + 1, iLoop - 1));
		}
	}
	
	IEnumerator ActiveLevelUp(float fDelay, string strUI)
	{
		yield return new WaitForSeconds(fDelay);
		m_CUI.ActiveUI(strUI, true, false);
	}
	
	/// <summary>
	/// Restores normal speed after the longest scheduled animation, ending any 5x speed-up started
	/// in Update.
	/// </summary>
	IEnumerator EndUpdateExpBar(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		m_bUpdateExpBar = false;
		
		Time.timeScale = 1f;
	}
}
