using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.AI;
using UnityEngine.UI;

public class CMainUI : CUI
{
	enum eStateCamera
		{
			zoomout = 0,
			zoomoutwork,
			zoomin,
			zoominwork,
		}
	enum eStateView
		{
			view = 0,
			view_work,
			hide,
			hide_work
		}

	private float m_fNewMarkUpdateTime;
	private float m_fUpdateHellGateTime;
	private float m_fUpdatePlayTime;
		
	private bool m_bStartMotion = false;
	private bool m_bCalcScreenRate = false;
	private float m_fCalcScreenRate = 0.0f;

	bool m_bPacketEnter = false;
	bool m_bLoadUI = false;
	bool m_bLayerUpdate = false;

	List<bool> m_lstDragCharacter = new List<bool>();
	List<float> m_lstXBack = new List<float>();
	List<CUnit> m_lstMonster = new List<CUnit>();
	List<CUnit> m_lstUnit = new List<CUnit>();
	Vector2 speed = new Vector2( 1f, 1f );	//wheel left / right, axis x y


	Vector2 m_v2DragCharacter = Vector2.zero;
		
	float x, y, fAccel;

	Vector3 v3MainPosition = Vector3.zero;
	
	List< CAnimatorController.e_State > m_lstPrevState = new List<CAnimatorController.e_State>();

	int m_iMaxRound = 0;
	ushort m_usMapNo = 0;
	ushort m_usZoneNo = 0;
	ushort m_usSubNo = 0;
	float m_fTime = 0.0f;

	GameObject m_goItemGold = null;
	GameObject m_goItemRuby = null;
	GameObject m_goItemTV = null;

	public GameObject m_pMainCamera;

	enum e_GoogleMenu
		{
			achieve,
			leaderboard,
		}
	e_GoogleMenu m_eGoogleMenu;

	List<stRotationComment> m_lstRotationComment = new List<stRotationComment>();
	List<Vector3> m_lstRotationCommentPosition = new List<Vector3>();
	
	//-----------------------------
	// Destroy
	//-----------------------------
	void OnDestroy()
	{
		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		pVisualManager.OffSetUseVisual();

		baseOnDestroy();
	}
	
	//-----------------------------
	// Awake
	//-----------------------------
	void Awake()
	{
		m_lstRotationCommentPosition.Add( new Vector3(36,-38,0) );
		m_lstRotationCommentPosition.Add( new Vector3(-93,-25,0) );
		m_lstRotationCommentPosition.Add( new Vector3(160,-25,0) );
		m_lstRotationCommentPosition.Add( new Vector3(-207,-10,0) );
		m_lstRotationCommentPosition.Add( new Vector3(268,-10,0) );

		GameObject pBackBlack = GameObject.Find("BackBlack(Clone)");
		if(pBackBlack != null)
			Destroy(pBackBlack);

        m_strThisScene = CDefine.strSceneMain;
        CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_MAIN;
        CSingleton<CClient>.Instance.Init();
        InitUI();
        Init3DUI();

		foreach (string strKey in dicUIButtonMessage.Keys)
		{
			foreach (UIButtonMessage.Trigger eKey in dicUIButtonMessage[strKey].Keys)
				{
					if (dicUIButtonMessage[strKey][eKey].name.Contains("Kamcord_")) {
		                continue;
		            }
	                dicUIButtonMessage[strKey][eKey].target = gameObject;
				}
		}
		AndroidManager.Instance.onCheckNetworkStateMainEvent = onCheckNetworkStateMain;
		AndroidManager.Instance.onRequestScreenShotEvent = onRequestScreenShot;
	}

	//-----------------------------
	// OnApplicationPause
	//-----------------------------
	void OnApplicationPause(bool pauseStatus)
	{
		base.OnApplicationPause(pauseStatus);

		if(pauseStatus) 
		{
		}
		else
		{
			CSingletonMono<CWebManager>.newInstance.ReTimeServer();
		}
	}

	//-----------------------------
	// Start
	//-----------------------------
	void Start()
	{
		AddFadeUI("BGM_pop", 10f, 1f, false);
		ActiveUI("Btt_event_gold_set", false, false);

		CNoticeControl pNoticeControl = (CNoticeControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NOTICE_CONTROL);
		pNoticeControl.init();

		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		pVisualControl.ResetLobbyMotion();

		SetMainEnter();

		GameObject pMainObject = GameObject.Find(CSingleton<CGlobalUI>.Instance.strMainCharacterModelFile);
		if (pMainObject == null)
		{
			CSingleton<CGlobalUI>.Instance.bReDrawCharacter = true;
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.bReDrawCharacter = false;
		}
		CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition = !CSingleton<CGlobalUI>.Instance.bReDrawCharacter;

		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		pMapControl.GetLastZoneRound(ref m_usZoneNo, ref m_usMapNo, ref m_usSubNo, ref m_iMaxRound);

		EditButtonLinkScript("Btt_show_googleplay_menu", this);
		EditButtonLinkFunction("Btt_show_googleplay_menu", "EH_btn_ShowGoogleMenu", UIButtonMessage.Trigger.OnClick);
		
		EditButtonLinkScript("Btt_team_name_back", this);
		EditButtonLinkFunction("Btt_team_name_back", "EH_btn_TeamName", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_inventory", this);
		EditButtonLinkFunction("Btt_inventory", "EH_btn_GoInventory", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_shop_gold", this);
		EditButtonLinkFunction("Btt_shop_gold", "EH_btn_GoShop", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_calendar_menu", this);
		EditButtonLinkFunction("Btt_calendar_menu", "DailyLoginPopup", UIButtonMessage.Trigger.OnClick);
		
		EditButtonLinkScript("Btt_event_menu", this);
		EditButtonLinkFunction("Btt_event_menu", "EH_btn_GoEvent", UIButtonMessage.Trigger.OnClick);
		
		EditButtonLinkScript("Btt_select_mission", this);
		EditButtonLinkFunction("Btt_select_mission", "EH_btn_GoSelectMission", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_select_Dungeon", this);
		EditButtonLinkFunction("Btt_select_Dungeon", "EH_btn_GoDungeon", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_select_hellgate", this);
		EditButtonLinkFunction("Btt_select_hellgate", "EH_btn_GoTimeDungeon", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_team_point", this);
		EditButtonLinkFunction("Btt_team_point", "EH_btn_GoRankPoint", UIButtonMessage.Trigger.OnClick);
		
		ActiveUI("googleplay_set", true, false);
		ActiveUI("bg_googleplay", true, false);
		ActiveUI("bg_gamecenter", false, false);
		ActiveUI("bg_gamecircle", false, false);


        ActiveUI("image_none_cloud", false, false);
        ActiveUI("image_google_cloud", true, false);
        EditButtonLinkScript("Btt_cloud", CSingletonMono<LoginManager>.newInstance);
        EditButtonLinkFunction("Btt_cloud", "EH_btn_Cloud", UIButtonMessage.Trigger.OnClick);
        CSingletonMono<LoginManager>.newInstance.m_bCloudLoadOK = false;


		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.QuestProcessRegist();


		//Cloud에 저장 안되는 부분을 찾아서 저장되도록 구조적 수정 - 1차 이후에 참조할 수 있도록 2차 플래그를 뺌
		if(pUserInfo.bAchieveSaveFile == false || pUserInfo.bAchieveSaveFile2 == false)  
		{
			if(pUserInfo.bAchieveSaveFile == false)
			{
				//원정 완료 보상미수령 - 구버전에 받은 보상
				CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

				Dictionary<int, int> dicRewardGold = new Dictionary<int, int>();

				for(int i = 0; i < pUserInfo.lstAreaReward.Count; i++ )
				{
					Dictionary<int, int> dicReward = pItemControl.GetStageItem(pUserInfo.lstAreaReward[i]);
					
					if(0 < dicReward.Count)
					{	
						foreach( int key in dicReward.Keys )
						{
							if(key == 899995)
							{
								if (!dicRewardGold.ContainsKey(key)) dicRewardGold.Add(key, 0);
								dicRewardGold[key] = dicRewardGold[key] + dicReward[key];
							}
						}
					}
				}

				//우편 발송.
				if(0 < dicRewardGold.Count)
				{
					foreach( int key in dicRewardGold.Keys )
					{
						CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
						
						DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
						DateTime dtTimeOut = dtNow.AddDays(30);
						
						pUserInfo.SendMail(0, string.Empty, key, dicRewardGold[key], dtTimeOut, 20001895, 0 );
					}
				}
			}

			if(pUserInfo.bAchieveSaveFile2 == false)
			{
				//trophy 개수 획득 업적 미완료 업적해금용
				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

				for(int i = 0; i < pUserInfo.lstCharacter.Count; i++ )
				{
					CCharacter pCharacter = pUserInfo.lstCharacter[i];
					
					if(pCharacter != null)
					{
						pUserInfo.QuestProcess(CQuestControl.e_Action.levelupCharacter, 1, 0,
												   pCharacter.iCharacterIndex, 0, 0, 0, 0, 0, 0, true);
						
						pUserInfo.QuestProcess(CQuestControl.e_Action.starCharacter, 1, 0,
												   pCharacter.iCharacterIndex, 0, 0, 0, 0, 0, 0, true);
					}
				}
			}

			//예전데이터 보상했다 처리하자.
			pUserInfo.bAchieveSaveFile = true;
			pUserInfo.bAchieveSaveFile2 = true;
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
		}

		EndProcessTutorial();
		
		CSingleton<CGlobalUI>.Instance.UseItemPanel(this);

		//Init SET Hell Gate
		{
			CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
			pEventControl.CalcHellGateTime(true, false);
		}

		m_fTime = Time.time;

		if(CSingleton<CGlobalUI>.Instance.m_iInvenSelectItem != 0)
			EH_btn_GoInventory();

		friendReset();
		UpdatePlayTime(true);
		RefreshUI();
		RefreshNewMark(true);

		CSingletonMono<LoginManager>.newInstance.RequestMailInfo();	//메일 있어요 아이콘 가져오기
	}			

	//-----------------------------
	// friendReset
	//-----------------------------
	void friendReset()
	{
		// reset
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		pUserControl.RemoveAllillusion();

		if(CSingleton<CClient>.Instance.pUser.lUserSeq - 2000000000L == CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq)
		{
			pUserControl.RemoveUser(CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq);
		}
		else
		{
			pUserControl.SetFriendType(CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq, CUser.e_FriendType.list);
		}
		pUserControl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);			
		pUserControl.RemoveUser(long.MaxValue);			
		pUserControl.SetFriendType(CSingleton<CClient>.Instance.pUser.pUserInfo.sPvpInfo.lEnemySeq, CUser.e_FriendType.none);			
	}

	//-----------------------------
	// RefreshUI
	//-----------------------------
	public void RefreshUI()
	{
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		List<stMapInfo> lstMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.gold);		
		stMapInfo sMapInfo = lstMapInfo[0];
		ActiveUI("Btt_select_Dungeon", sMapInfo.sLimitRank <= pUserInfo.sHunterRank, false);
	}

	//-----------------------------
	// RefreshNewMark
	//-----------------------------
	public void RefreshNewMark(bool bForce = false)
	{
		if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce == true)
		{
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

			if (CSingleton<CClient>.Instance == null)
			{
				return;
			}

			if (CSingleton<CClient>.Instance.pUser == null)
			{
				return;
			}

			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			int iNowDay = int.Parse(dt.ToString("yyyyMMdd"));

			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			cShopSaveInfo pSaveInfo = pUserInfo.pShopSaveInfo;

			int iLastClearMap = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.normal);
			int iLastHardMap = pMapControl.GetLastClearMapInfo(stMapInfo.e_Type.hard);
			if (GetParentActiveUI("new_mark_select_mission") == true) ActiveUI("new_mark_select_mission", (iLastClearMap != 0 || iLastHardMap != 0), false);	

			if (iLastClearMap == 1010) //1.2 임시조치
			{
				if (GetParentActiveUI("new_mark_shop_main") == true) ActiveUI("new_mark_shop_main", false, false);

				if (GetParentActiveUI("new_mark_formation") == true) ActiveUI("new_mark_formation", false, false);
				if (GetParentActiveUI("new_mark_mission") == true) ActiveUI("new_mark_mission", false, false);
				if (GetParentActiveUI("new_mark_nickname") == true) ActiveUI("new_mark_nickname", false, false);
				if (GetParentActiveUI("new_mark_new_ruby") == true) ActiveUI("new_mark_new_ruby", false, false);
				if (GetParentActiveUI("new_mark_AD_03side") == true) ActiveUI("new_mark_AD_03side", false, false);
				
				if (GetParentActiveUI("new_mark_community") == true) ActiveUI("new_mark_community", false, false);
				if (GetParentActiveUI("new_mark_mail_menu") == true) ActiveUI("new_mark_mail_menu", false, false);
				if (GetParentActiveUI("new_mark_calendar_menu") == true) ActiveUI("new_mark_calendar_menu", false, false);
				if (GetParentActiveUI("new_mark_google") == true) ActiveUI("new_mark_google", false, false);

				if (GetParentActiveUI("new_mark_select_hellgate") == true) ActiveUI("new_mark_select_hellgate", false, false);
				if (GetParentActiveUI("new_mark_inven") == true) ActiveUI("new_mark_inven", false, false);
				if (GetParentActiveUI("new_mark_new_hunter") == true) ActiveUI("new_mark_new_hunter", false, false);
				if (GetParentActiveUI("new_mark_select_Dungeon") == true) ActiveUI("new_mark_select_Dungeon", false, false);
				if (GetParentActiveUI("new_mark_event_menu") == true) ActiveUI("new_mark_event_menu", false, false);
				if (GetParentActiveUI("new_mark_team_point") == true) ActiveUI("new_mark_team_point", false, false);
				
				cTeamInfo pTeamInfo = pUserInfo.GetTeam(e_TeamType.pve);
				foreach (byte key in pTeamInfo.dicTeamCharacter.Keys)
				{
					if (GetParentActiveUI("new_mark_char_set_" + key) == true) ActiveUI("new_mark_char_set_" + key, false, false);
				}
			}
			else
			{
				CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);

				//20006 tutorial start gatcha setting
				bool bTutorialBlink = pTutorialControl.CheckTutorialOrder(20006);


				if (GetParentActiveUI("new_mark_shop_main") == true) ActiveUI("new_mark_shop_main", (pSaveInfo.btFreeGachaGold > 0 && DateTime.Compare(pSaveInfo.dtFreeGachaGold, dt) <= 0) || 0 < pSaveInfo.btFreeGachaRuby
					|| bTutorialBlink
					, false);


				if (GetParentActiveUI("new_mark_formation") == true) ActiveUI("new_mark_formation", CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter || CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff, false);
			
				if (GetParentActiveUI("new_mark_mission") == true) ActiveUI("new_mark_mission", pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.all) != 0, false);

				if (GetParentActiveUI("new_mark_nickname") == true) ActiveUI("new_mark_nickname", CSingleton<CGlobalUI>.Instance.bOnAlarmNewHunterRank, false); 
				if (GetParentActiveUI("new_mark_new_ruby") == true) ActiveUI("new_mark_new_ruby", 0 >= pUserInfo.LimitAdTime(), false);
				if (GetParentActiveUI("new_mark_AD_03side") == true) ActiveUI("new_mark_AD_03side", 0 >= pUserInfo.LimitAdTime(), false);
				
				if (GetParentActiveUI("new_mark_community") == true) ActiveUI("new_mark_community", false, false);

				if (GetParentActiveUI("new_mark_mail_menu") == true) ActiveUI("new_mark_mail_menu", pUserInfo.CheckNewMail(), false);	//메일 신청여부 if문
				if (GetParentActiveUI("new_mark_calendar_menu") == true) ActiveUI("new_mark_calendar_menu", (CSingleton<CClient>.Instance.pUser.pUserInfo.iDateKey < iNowDay), false);	//달력 신청여부 if문
				if (GetParentActiveUI("new_mark_google") == true) ActiveUI("new_mark_google", CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle, false);

				CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);

				if (GetParentActiveUI("new_mark_select_hellgate") == true) ActiveUI("new_mark_select_hellgate", pEventControl.CalcHellGateTime(true, true), false);

				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

				CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

				CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

				bool bSummon = false;
				bool bUpgrade = false;
				
				List<CItem> lstItem = pUserInfo.GetItemList(CItem.e_Type.part);
				for (int i = 0; i < lstItem.Count; i++)
				{
					CItem pPart = lstItem[i];
					if (pPart == null) continue;

					bSummon = pItemControl.PossibleSummon(pPart.sPartInfo.iCharacterIndex);
					bUpgrade = pItemControl.PossibleRankUp(pPart.sPartInfo.iCharacterIndex);
					if (bSummon || bUpgrade) break;
				}

				bool bInvenGacha = false;

				List<CItem> lstInvenItem = pUserInfo.GetItemList(CItem.e_Type.etc);
				for (int i = 0; i < lstInvenItem.Count; i++)
				{
					CItem pPart = lstInvenItem[i];
					if (pPart == null) continue;

					bInvenGacha = (pPart.sEtcInfo.eSubType == stEtcInfo.e_SubType.inven_gacha);
					if (bInvenGacha) break;
				}

				if (GetParentActiveUI("new_mark_inven") == true) ActiveUI("new_mark_inven", bSummon || bUpgrade || bInvenGacha, false);

				cTeamInfo pTeamInfo = pUserInfo.GetTeam(e_TeamType.pve);
				foreach (byte key in pTeamInfo.dicTeamCharacter.Keys)
				{
					int iTeamCharacterIndex = pTeamInfo.dicTeamCharacter[key].iCharacterIndex;
					stCharacterInfo pTeamCharacter = pCharacterControl.GetCharacterInfo(iTeamCharacterIndex);

					bool bEquipUpgradeWeapon = pItemControl.PossibleUpgradeItem(pTeamCharacter.iIndex, CItem.e_ItemPart.weapon);
					bool bEquipUpgradeArmor = pItemControl.PossibleUpgradeItem(pTeamCharacter.iIndex, CItem.e_ItemPart.armor);
					bool bEquipUpgradeGlove = pItemControl.PossibleUpgradeItem(pTeamCharacter.iIndex, CItem.e_ItemPart.glove);
					bool bEquipUpgradeShoes = pItemControl.PossibleUpgradeItem(pTeamCharacter.iIndex, CItem.e_ItemPart.shoes);

					bool bEquipUpgrade = bEquipUpgradeWeapon || bEquipUpgradeArmor 
											|| bEquipUpgradeGlove || bEquipUpgradeShoes;


					bool bItemLevelWeapon = pItemControl.PossibleUpgradeSkill(pTeamCharacter.iIndex, 0);
					bool bItemLevelArmor = pItemControl.PossibleUpgradeSkill(pTeamCharacter.iIndex, 1);
					bool bItemLevelGlove = pItemControl.PossibleUpgradeSkill(pTeamCharacter.iIndex, 2);
					bool bItemLevelShoes = pItemControl.PossibleUpgradeSkill(pTeamCharacter.iIndex, 3);
					bool bItemLevelAmulet = pItemControl.PossibleUpgradeSkill(pTeamCharacter.iIndex, 4);
					bool bItemLevelRing = pItemControl.PossibleUpgradeSkill(pTeamCharacter.iIndex, 5);

					bool bItemLevel = bItemLevelWeapon || bItemLevelArmor
													   || bItemLevelGlove || bItemLevelShoes
													   || bItemLevelAmulet || bItemLevelRing; 

					bool bItemStarUpWeapon = pItemControl.PossibleRankUpSkill(pTeamCharacter.iIndex, 0);
					bool bItemStarUpArmor = pItemControl.PossibleRankUpSkill(pTeamCharacter.iIndex, 1);
					bool bItemStarUpGlove = pItemControl.PossibleRankUpSkill(pTeamCharacter.iIndex, 2);
					bool bItemStarUpShoes = pItemControl.PossibleRankUpSkill(pTeamCharacter.iIndex, 3);
					bool bItemStarUpAmulet = pItemControl.PossibleRankUpSkill(pTeamCharacter.iIndex, 4);
					bool bItemStarUpRing = pItemControl.PossibleRankUpSkill(pTeamCharacter.iIndex, 5);
					bool bItemStarUp = bItemStarUpWeapon || bItemStarUpArmor
															|| bItemStarUpGlove || bItemStarUpShoes
															|| bItemStarUpAmulet || bItemStarUpRing;

					bool bMasteryUp = pItemControl.PossibleMasteryUp(pTeamCharacter.iIndex);
					
					bool bGlobalUp = pItemControl.PossibleRankUp(pTeamCharacter.iIndex);
					
					bool bPotentialUp = pItemControl.PossiblePotential(pTeamCharacter.iIndex);

					bool bCommand = bEquipUpgrade || bItemLevel || bItemStarUp || bMasteryUp || bGlobalUp || bPotentialUp;

					if (GetParentActiveUI("new_mark_char_set_" + key) == true) ActiveUI("new_mark_char_set_" + key, bCommand, false);
				}

				bool bCommandAll = false;
				for (int i = 0; i < pCharacterControl.GetCharacterCount(); ++i)
				{
					stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(i);
					if (pCharacterInfo.bActive == false) continue;

					bool bEquipUpgradeWeapon = pItemControl.PossibleUpgradeItem(pCharacterInfo.iIndex, CItem.e_ItemPart.weapon);
					bool bEquipUpgradeArmor = pItemControl.PossibleUpgradeItem(pCharacterInfo.iIndex, CItem.e_ItemPart.armor);
					bool bEquipUpgradeGlove = pItemControl.PossibleUpgradeItem(pCharacterInfo.iIndex, CItem.e_ItemPart.glove);
					bool bEquipUpgradeShoes = pItemControl.PossibleUpgradeItem(pCharacterInfo.iIndex, CItem.e_ItemPart.shoes);

					bool bEquipUpgrade = bEquipUpgradeWeapon || bEquipUpgradeArmor 
											|| bEquipUpgradeGlove || bEquipUpgradeShoes;


					bool bItemLevelWeapon = pItemControl.PossibleUpgradeSkill(pCharacterInfo.iIndex, 0);
					bool bItemLevelArmor = pItemControl.PossibleUpgradeSkill(pCharacterInfo.iIndex, 1);
					bool bItemLevelGlove = pItemControl.PossibleUpgradeSkill(pCharacterInfo.iIndex, 2);
					bool bItemLevelShoes = pItemControl.PossibleUpgradeSkill(pCharacterInfo.iIndex, 3);
					bool bItemLevelAmulet = pItemControl.PossibleUpgradeSkill(pCharacterInfo.iIndex, 4);
					bool bItemLevelRing = pItemControl.PossibleUpgradeSkill(pCharacterInfo.iIndex, 5);

					bool bItemLevel = bItemLevelWeapon || bItemLevelArmor
													   || bItemLevelGlove || bItemLevelShoes
													   || bItemLevelAmulet || bItemLevelRing; 

					bool bItemStarUpWeapon = pItemControl.PossibleRankUpSkill(pCharacterInfo.iIndex, 0);
					bool bItemStarUpArmor = pItemControl.PossibleRankUpSkill(pCharacterInfo.iIndex, 1);
					bool bItemStarUpGlove = pItemControl.PossibleRankUpSkill(pCharacterInfo.iIndex, 2);
					bool bItemStarUpShoes = pItemControl.PossibleRankUpSkill(pCharacterInfo.iIndex, 3);
					bool bItemStarUpAmulet = pItemControl.PossibleRankUpSkill(pCharacterInfo.iIndex, 4);
					bool bItemStarUpRing = pItemControl.PossibleRankUpSkill(pCharacterInfo.iIndex, 5);
					bool bItemStarUp = bItemStarUpWeapon || bItemStarUpArmor
															|| bItemStarUpGlove || bItemStarUpShoes
															|| bItemStarUpAmulet || bItemStarUpRing;

					bool bMasteryUp = pItemControl.PossibleMasteryUp(pCharacterInfo.iIndex);
					
					bool bGlobalUp = pItemControl.PossibleRankUp(pCharacterInfo.iIndex);
					
					bool bPotentialUp = pItemControl.PossiblePotential(pCharacterInfo.iIndex);

					bool bCommand = bEquipUpgrade || bItemLevel || bItemStarUp || bMasteryUp || bGlobalUp || bPotentialUp;
					if (bCommand == true)
					{
						bCommandAll = true;
						break;
					}
				}

                cShopSaveInfo pSaveInfoN = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
                bool bCoreGachaNotice = pItemControl.PossibleCoreGacha() && (0 < pSaveInfoN.btFreeCoreGold);	//코어 소환 가능 조건 추가.

				if (GetParentActiveUI("new_mark_new_hunter") == true) ActiveUI("new_mark_new_hunter", bCommandAll || bCoreGachaNotice, false);
				
				bool bEvent = false;

				CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);			

				int iClearMapPlus = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 3));
				int iClearMapPlusH = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 10));
				int iClearMapPlusT = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 7));
				int iClearMapPlusDbreak = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 9));
				int iClearMapPlusDBossRush = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 8));
				int iClearMapPlusDExp = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 11));
				
				{
					stMapInfo pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week)[0];
					bool bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

					bEvent = (bCheckDayMap == false && ( CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek == true || iClearMapPlus != 0 
                        && 0 < (iClearMapPlus + pMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(pMapInfo.eType))));
					
					if (bEvent == false)
					{
						bool bTodayCompensation = false;				
		
						List<stDropSet> lstChallenge = pItemControl.GetDungeonDropSet(stMapInfo.e_Type.challenge.ToString());
						
						lstChallenge.Sort(CChildPvpMatchUI.SortByOrderDescReward);
						int i;
						stDropSet pDropSet;
						for (i = 0 ; i < lstChallenge.Count ; i++)
						{
							pDropSet = lstChallenge[i];
							if (pDropSet.iCondition <= pUserInfo.iTotalPointChallenge)
							{
								if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.challenge.ToString(), pDropSet.iIndex) == false)
								{
									bTodayCompensation = true;
									break;
								}
							}
							else break;
						}
						
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.challenge)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						int iPlusChallengeCount = (int)CDefine.ToRoundUp((float)(pUserInfo.pDungeonChallengeInfo.iTodayRound / 2), 0) + 1;
						long lDate = long.Parse(dt.ToString("yyyyMMddHHmmss"));

                        if ((((long)(pUserInfo.pDungeonChallengeInfo.lYesterDateKey * 0.000001)) < ((long)(lDate * 0.000001))) && (pUserInfo.pDungeonChallengeInfo.iYesterRound != 0))
						{
							iPlusChallengeCount = pUserInfo.pDungeonChallengeInfo.iYesterRound / 3 * 2;
							iPlusChallengeCount = (int)CDefine.ToRoundUp((float)(iPlusChallengeCount / 2), 0) + 1;
							if (bTodayCompensation == false)
							{
								bTodayCompensation = (iPlusChallengeCount % 2) == 1 || 1 < iPlusChallengeCount;
							}
						}
						else if (bTodayCompensation == false)
						{
							bTodayCompensation = (pUserInfo.pDungeonChallengeInfo.iTodayRound % 2) == 1;
						}

						bEvent = (bCheckDayMap == false && ((CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge == true) ? true : bTodayCompensation));
					}
					
					if (bEvent == false)
					{
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.gold)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						bEvent =  (bCheckDayMap == false && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold == true || iClearMapPlusH != 0
							&& 0 < (iClearMapPlusH + pMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(pMapInfo.eType))));
					}

					if (bEvent == false)
					{
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.mirror)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						bEvent = (bCheckDayMap == false && ( CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror == true || iClearMapPlusT != 0
							&& 0 < (iClearMapPlusT + pMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(pMapInfo.eType))));
					}
					
					if (bEvent == false)
					{
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.exp)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						bEvent =  (bCheckDayMap == false && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP == true || iClearMapPlusDExp != 0
							&& 0 < (iClearMapPlusDExp + pMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(pMapInfo.eType))));
					}

					if (bEvent == false)
					{
						bool bIllusionRewards = false;				

						List<stDropSet> lstIllusion = pItemControl.GetDungeonDropSet(stMapInfo.e_Type.illusion.ToString());
						
						lstIllusion.Sort(CChildPvpMatchUI.SortByOrderDescReward);						
						for (int i = 0 ; i < lstIllusion.Count ; i++)
						{
							stDropSet pDropSet = lstIllusion[i];
							if (pDropSet.iCondition <= pUserInfo.iTotalPointIllusion)
							{
								if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.illusion.ToString(), pDropSet.iIndex) == false)
								{
									bIllusionRewards = true;
									break;
								}
							}
							else break;
						}
						
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.illusion)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						bEvent =  (bCheckDayMap == false && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion == true || iClearMapPlusDbreak != 0 
							&& 0 < (iClearMapPlusDbreak + pMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(pMapInfo.eType)) ||
								bIllusionRewards == true));
					}
					
					if (bEvent == false)
					{
						bool bBossRewards = false;				

						List<stDropSet> lstDungeonBoss = pItemControl.GetDungeonDropSet(stMapInfo.e_Type.boss.ToString());
						
						lstDungeonBoss.Sort(CChildPvpMatchUI.SortByOrderDescReward);
						for (int i = 0 ; i < lstDungeonBoss.Count ; i++)
						{
							stDropSet pDropSet = lstDungeonBoss[i];
							if (pDropSet.iCondition <= pUserInfo.iTotalPointBoss)
							{
								if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.boss.ToString(), pDropSet.iIndex) == false)
								{
									bBossRewards = true;
									break;
								}
							}
							else break;
						}
						
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.boss)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						bEvent = (bCheckDayMap == false && ( CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss == true || bBossRewards == true ) );
					}
					
					if (bEvent == false)
					{
						bool bPvpRewards = false;				

						List<stDropSet> lstPvp = pItemControl.GetDungeonDropSet(stMapInfo.e_Type.pvp.ToString());
						
						lstPvp.Sort(CChildPvpMatchUI.SortByOrderDescReward);
						for (int i = 0 ; i < lstPvp.Count ; i++)
						{
							stDropSet pDropSet = lstPvp[i];
							if (pDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint)
							{
								if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.pvp.ToString(), pDropSet.iIndex) == false)
								{
									bPvpRewards = true;
									break;
								}
							}
							else break;
						}
						
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.pvp)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;
						int iDayOfTryCount = iClearMapPlusDBossRush + pUserInfo.sPvpInfo.iRemineCount;

						bEvent = (bCheckDayMap == false && ( CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP == true || bPvpRewards == true 
							|| iClearMapPlusDBossRush != 0  && 0 < iDayOfTryCount));
					}

					if (GetParentActiveUI("new_mark_select_Dungeon") == true) ActiveUI("new_mark_select_Dungeon", bEvent, false);

					if (bEvent == false)
					{
						pMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.tournament)[0];
						bCheckDayMap = pMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pMapInfo.sLimitRank ||		
										pUserInfo.lstCharacter.Count < pMapInfo.btLimitPlayer;

						bool bTodayCompensation = (pUserInfo.sPvpInfo.iTournamentSaveWinCount >= pMapInfo.usRound &&
										pUserInfo.sPvpInfo.iTournamentIndex < pAdvanceControl.GetTournamentCount());
						
						bEvent = (bCheckDayMap == false && ((CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament == true) ? true : bTodayCompensation));
					}

					if (GetParentActiveUI("new_mark_select_Dungeon") == true) ActiveUI("new_mark_select_Dungeon", bEvent, false);

					{
						bool bSpecialNew = false;
						
						foreach (int key in pDailyControl.dicSpecialEvent.Keys)
						{
							bool bNewSpecial = false;
							
							if (pDailyControl.dicSpecialEvent[key].Count > 0)
							{
								List<stSpecialEventGroup> lstDailySpecial = pDailyControl.dicSpecialEvent[key];
								for (int i = 0; i < lstDailySpecial.Count; i++)
								{
									if (lstDailySpecial[i].iRewardIndex1 == 0) continue;
									
									int iValueSpecial = 0;
									int iValueLimitSpecial = 0;

									if(pSaveInfo.dicSpecialEvent.ContainsKey(lstDailySpecial[i].iGroupIndex))
									{
										iValueSpecial = pSaveInfo.dicSpecialEvent[lstDailySpecial[i].iGroupIndex];
									}

									switch (lstDailySpecial[i].eEvent)
									{
										case e_EventSpecial.mapclearcount:
										case e_EventSpecial.buycashitem:
											iValueLimitSpecial = lstDailySpecial[i].iCondition2;
											break;
										default:
											iValueLimitSpecial = lstDailySpecial[i].iCondition1;
											break;
									}

									if( iValueSpecial >= iValueLimitSpecial && !pSaveInfo.dicSpecialReward.ContainsKey( lstDailySpecial[i].iElemIndex ) ) //회차수로 일단바꿈
									{
										bNewSpecial = true;
										break;
									}
								}
							}

							bSpecialNew = bNewSpecial;
							
							if (bSpecialNew == true) break;
						}

						if (bSpecialNew == false)
						{
							foreach (int key in CSingleton<CGlobalUI>.Instance.dicSpecialAlarm.Keys)
							{
								if( CSingleton<CGlobalUI>.Instance.dicSpecialAlarm[key] == false )
								{
									bSpecialNew = true;
									break;
								}
							}
						}
						
						if (GetParentActiveUI("new_mark_event_menu") == true) ActiveUI("new_mark_event_menu", bSpecialNew, false);
					}

					{
						bool bNewRankPoint = false;
						
						cRankPointValue pRankPoint = null;
						for (cRankPoint.e_PointType i = cRankPoint.e_PointType.ability; i < cRankPoint.e_PointType.max; ++i)
						{
							if (bNewRankPoint == true) break;

							bool bFirstValueCheck = false;
							bool bFirstRankCheck = false;

							List<cRankPointValue> lstRankPointValue = pAdvanceControl.GetRankPointValueByType(i);
							for (int j = 0; j < lstRankPointValue.Count; j++)
							{
								pRankPoint = lstRankPointValue[j];
								if (pRankPoint == null) continue;

								bool bPossibleUp = true;

								if (pUserInfo.sHunterRank < pRankPoint.sConditionHunterRank) bPossibleUp = false;

								if (bFirstValueCheck == false)
								{
									bFirstValueCheck = true;

									if (pRankPoint.iConditionType != 0)
									{
										cRankPointValue pPreRankPoint = pAdvanceControl.GetRankPointValue(pRankPoint.iConditionType);
										if (pPreRankPoint != null && pUserInfo.GetTotalRankPoint(pPreRankPoint.ePointType) < pRankPoint.iConditionPoint)
										{
											bFirstRankCheck = true;
										}
									}
								}

								if (bFirstRankCheck == true) bPossibleUp = false;

								if (bFirstRankCheck == false)
								{
									cRankPointValue pPreRankPoint = pAdvanceControl.GetRankPointValue(pRankPoint.iConditionIndex);
									if (pPreRankPoint != null)
									{
										byte btPreLevel = pUserInfo.GetRankPointLevel(pRankPoint.iConditionIndex);
										if (btPreLevel < pRankPoint.btConditionLevel)
										{
											bPossibleUp = false;
										}
									}
								}

								if (bPossibleUp == true)
								{
									cRankPoint pNextRankPoint = pAdvanceControl.GetRankPoint(pRankPoint.ePointType, (byte)(pUserInfo.GetRankPointLevel(pRankPoint.iIndex) + 1));
									if (pNextRankPoint != null && pNextRankPoint.btPoint <= pUserInfo.iRankPoint && pNextRankPoint.iGold <= pUserInfo.iGold) 
									{
										bNewRankPoint = true;
										break;
									}
								}
							}
						}

						if (GetParentActiveUI("new_mark_team_point") == true) ActiveUI("new_mark_team_point", bNewRankPoint, false);
					}
				}
			}
		}
	}

	//-----------------------------
	// EscProcess
	//-----------------------------
	public void EscProcess()
	{
		if( CSingletonMono<SendBirdManager>.newInstance.GetActiveUI() == true )
			CSingletonMono<SendBirdManager>.newInstance.ActiveUI( false, string.Empty );
		else if (IsExistPopUIName("popup_notice(Clone)") == true)
		{
			EH_btn_Notice_close();
		}
		else if (GetUI("core_gacha_fx_set(Clone)") != null)
		{
			return;
		}
		else if (GetUI("core_mix_set(Clone)") != null)
		{
			return;
		}
		else if (IsExistPopUIName("popup_set_go_title(Clone)") == true)
		{
			ThisCloseEH_btn_GoTitle();
		}
		else if (IsExistPopUIName("popup_ScreenShot(Clone)") == true && GetLastPopupUIName().Contains("popup_set_ok") == true)
		{
			EH_btn_popup_set_ok_OK();
		}
		else if (IsExistPopUIName("popup_ScreenShot(Clone)") == true)
		{
			EH_btn_Close_ScreenShotPanel();
		}
		else if (GetUI("popup_talk_set(Clone)talkBox") != null)
		{
			return;
		}
		else if (IsExistPopUIName("popup_quit_Panel(Clone)") == true)
		{
			RemoveQuitPanel();
		}
		else
		{
			bool bChildProcess = false;
			foreach (CChildUI pChildUI in m_dicChildUI.Values)
			{	
				bChildProcess = pChildUI.Escape();
				if (bChildProcess == true) break;
			}
			
			if (bChildProcess == true) return;
			else if (IsExistPopUIName("popup_cash_gacha_open(Clone)") == true ||
					IsExistPopUIName("popup_gacha_open(Clone)") == true ||
					IsExistPopUIName("popup_gacha_open_multi(Clone)") == true)
			{
				return;
			}
			else
			{
				if (IsExistPopUIName("popup_notice(Clone)") == true)
				{
					EH_btn_Notice_close();
					return;
				}
				if (ExistProcessEscape())
				{
					return;
				}
				else
				{
					OpenQuit();
				}
			}
		}
	}

	//-----------------------------
	// Update
	//-----------------------------
	void Update()
	{
		if (CSingleton<CClient>.Instance == null)
		{
			return;
		}

		if (CSingleton<CClient>.Instance.pUser == null)
		{
			return;
		}

		if (m_bPacketEnter == true)
		{
			if (CSingleton<CGlobalUI>.Instance.bReDrawCharacter == true)
			{
				CSingleton<CGlobalUI>.Instance.bReDrawCharacter = false;
				MakeUserCharacter();
			}

			if (CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition == true)
			{
				MakeUserCharacter();
				CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition = false;
			}

			m_bLoadUI = true;
		}

		CSingleton<CClient>.Instance.Update();
		UpdateUI();
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			EscProcess();
		}
		
		if (m_bLoadUI == true)
		{
			if (m_lstUnit == null)
			{
				return;
			}

			if (m_lstUnit.Count == 0)
			{
				return;
			}

			if (m_lstUnit[0] == null)
			{
				return;
			}

			if(m_lstUnit[0].bAnimatorLoaded == false)
				return;

			if (m_lstUnit[0].pAnimatorController == null)
			{
				return;
			}

			if( RestPopupUI() == false )
			{
	            if (GetUI("popup_talk_set(Clone)talkBox") == null)
	            {
	                if (!CSingletonMono<SendBirdManager>.newInstance.GetActiveUI())
	                {
	                    for (int i = 0; i < m_lstUnit.Count; ++i)
	                    {
	                        if (m_lstXBack.Count <= i) m_lstXBack.Add(0f);

	                        if (m_lstDragCharacter.Count <= i) m_lstDragCharacter.Add(false);
	                    }

	                    if (CSingleton<CInput>.Instance.IsCanScreen())
	                    {
	                        Vector2 v2MousePosition = CSingleton<CInput>.Instance.GetStartPosition();
	                        if (m_v2DragCharacter != v2MousePosition)
	                        {
	                            Ray ray = UICamera.currentCamera.ScreenPointToRay(new Vector3(v2MousePosition.x, v2MousePosition.y));
	                            RaycastHit hit;
	                            Physics.Raycast(ray, out hit);

	                            for (int i = 0; i < m_lstUnit.Count; ++i)
	                            {
	                                m_lstDragCharacter[i] = (i < m_lstUnit.Count
	                                                            && hit.transform != null
	                                                    && hit.transform.name.Contains(m_lstUnit[i].pAnimatorController.gameObject.name));
	                            }
	                        }

	                        for (int i = 0; i < m_lstUnit.Count; ++i)
	                        {
	                            if (m_lstDragCharacter[i] == true)
	                            {
	                                if (m_lstXBack.Count <= i) m_lstXBack.Add(0f);

	                                m_lstXBack[i] += Input.GetAxis("Mouse X") * speed.x;
	                            }
	                        }

	                        m_v2DragCharacter = v2MousePosition;
	                    }
	                    else if (CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen) == true && AllButtonPressed() == false)
	                    {
	                        Vector2 v2Position = CSingleton<CInput>.Instance.GetStartPosition();
	                        Ray ray = UICamera.currentCamera.ScreenPointToRay(new Vector3(v2Position.x, v2Position.y));
	                        RaycastHit hit;
	                        Physics.Raycast(ray, out hit);

	                        for (int i = 0; i < m_lstUnit.Count; ++i)
	                        {
	                            if (i < m_lstUnit.Count
	                                && hit.transform != null
	                                && hit.transform.name.Contains(m_lstUnit[i].pAnimatorController.gameObject.name))
	                            {
	                                CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = m_lstUnit[i].iCharacterIndex;
	                                EH_btn_GoSelectCharacter(null);
	                                break;
	                            }
	                        }
	                    }

	                    for (int i = 0; i < m_lstUnit.Count; ++i)
	                    {
	                        if (m_lstXBack.Count <= i) m_lstXBack.Add(0f);

	                        m_lstXBack[i] += Input.GetAxis("3rd axis") * speed.x;
	                    }
	                    if (Input.GetKey(KeyCode.RightArrow))
	                    {
	                        for (int i = 0; i < m_lstUnit.Count; ++i)
	                        {
	                            if (m_lstXBack.Count <= i) m_lstXBack.Add(0f);

	                            m_lstXBack[i] += speed.x * 0.1f;
	                        }
	                    }
	                    else if (Input.GetKey(KeyCode.LeftArrow))
	                    {
	                        for (int i = 0; i < m_lstUnit.Count; ++i)
	                        {
	                            if (m_lstXBack.Count <= i) m_lstXBack.Add(0f);

	                            m_lstXBack[i] -= speed.x * 0.1f;
	                        }
	                    }
	                }
	            }
			}

			for (int i = 0; i < m_lstUnit.Count; ++i)
			{
				if (m_lstXBack.Count <= i) m_lstXBack.Add(0f);

				m_lstXBack[i] /= 1.2f;		//드래그해서 넘어가는 정도
				if (i < m_lstUnit.Count)
					m_lstUnit[i].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -m_lstXBack[i]);
			}
			x /= 1.2f;
			
			if( !m_bLayerUpdate )
			{
				CSingletonMono<TapjoyManager>.newInstance.ShowContent ( TapjoyManager.e_TapjoyMenu.Main1);
				m_bLayerUpdate = true;
				RendererEnableUI( "ArrowSocket", false, GameObject.Find( "ArrowSocket" ) );
				for( int i=0; i<m_lstUnit.Count; i++ )
				{
					m_lstUnit[i].SetAnimState( (int)CAnimatorController.e_State.Select, false );
					m_lstUnit[i].SetAnimState( (int)CAnimatorController.e_State.Idle, false );
				}
				
				if( CSingleton<CGlobalUI>.Instance.bSelectMissionLoad == true )
				{
					CSingleton<CGlobalUI>.Instance.bSelectMissionLoad = false;
					
					CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
					if( RestPopupUI() == false && pTutorialControl.CheckProcessTutorial() == eTutorialEvent.none )
					{
						EH_btn_GoSelectMission();
					}
				}
			}
			
			UpdateLobbyMotion();
			UpdateComment();
		}
		
		//메인화면. 퀘스트. 특정 동작 이행시. 버튼 블링크 처리 // 튜토리얼이 버튼 블링크시 없도록 코드 방어 처리 
		UpdateMainFlow();

		if( CSingleton<CInput>.Instance.Touch )
			tutorial_touch();

		if( Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			EH_btn_Chat();
		}
		
		CSingleton<CGlobalUI>.Instance.UseItemUpdate(this, false);		//ItemPanel
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(this, false);

		UpdateHellGateTime();
		UpdatePlayTime(false);
		
		//실행중 변경 사항에 대해서 뉴마크 on/off 처리
		RefreshNewMark(false );
	}

	void UpdateHellGateTime()
	{
		if (m_fUpdateHellGateTime < Time.time)
		{
			m_fUpdateHellGateTime = Time.time + 1.0f;
			CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
			pEventControl.CalcHellGateTime(false, false);
		}
	}
	
	void UpdatePlayTime(bool bForce = false)
	{
		if (m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1.0f;

			long dTicks = (long)CSingleton<CGlobalUI>.Instance.dPlayTime * TimeSpan.TicksPerSecond;
			TimeSpan time = new TimeSpan(dTicks);

			string strHours;
			strHours = time.Hours.ToString();
			if (strHours.Length == 1) strHours = "0" + strHours;
			string strMinutes;
			strMinutes = time.Minutes.ToString();
			if (strMinutes.Length == 1) strMinutes = "0" + strMinutes;
			string strSeconds = time.Seconds.ToString();
			if (strSeconds.Length == 1) strSeconds = "0" + strSeconds;
			if (time.Days != 0)
			{
				EditUILabelText("txt_playtime", time.Days + "d " + strHours + ":" + strMinutes + ":" + strSeconds);
				SetUIWidgetSize("Background2_playtime", new Vector2(110, 36));
			}
			else if (time.Hours != 0)
			{
				EditUILabelText("txt_playtime", strHours + ":" + strMinutes + ":" + strSeconds);
				SetUIWidgetSize("Background2_playtime", new Vector2(90, 36));
			}
			else
			{
				EditUILabelText("txt_playtime", strMinutes + ":" + strSeconds);
				SetUIWidgetSize("Background2_playtime", new Vector2(70, 36));
			}
		}
	}

	//-----------------------------
	// UpdateMainFlow
	//-----------------------------
	void UpdateMainFlow()
	{
		if (CSingletonMono<LoginManager>.newInstance.m_bCloudLoadOK)
		{
			return;
		}		

		if (CSingletonMono<TapjoyManager>.newInstance.ReadyMainContent())
		{
			return;
		}	

		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		if (pTutorialControl.CheckDoneTutorial(1) == false)
		{
			return;
		}

		ShowAttentionPanel();
		if (GetUI("popup_attention_Panel(Clone)") != null)
		{
			return;
		}

		ShowPrivacyPanel();
		if (GetUI("popup_privacy_Panel(Clone)") != null)
		{
			return;
		}

		CheckDailyPopup();
	}

	//-----------------------------
	// ShowPrivacyPanel
	//-----------------------------
	void ShowPrivacyPanel()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		if (pUserInfo.bFirstShowPrivacyPanel == true)
		{
			return;
		}

		pUserInfo.bFirstShowPrivacyPanel = true;
		EH_btn_Privacy_Panel();
	}

	//-----------------------------
	// EH_btn_Privacy_Panel
	//-----------------------------
	void EH_btn_Privacy_Panel()
	{
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		if(pOptionControl.isEuropeanUnion() == false)
		{
			return;
		}

		if (GetUI("popup_privacy_Panel(Clone)") == null)
		{
			GameObject goUIPrivacy = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_privacy_Panel"));			
			AddDynamicUI(goUIPrivacy.transform, "Anchor", string.Empty);
			AddPopupUI(goUIPrivacy.name, CChildUI.EChildID.none);
		}

		EditButtonLinkScript("Btt_privacy_ok", this);
		EditButtonLinkFunction("Btt_privacy_ok", "EH_btn_Privacy_OK", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_privacy_link", this);
		EditButtonLinkFunction("Btt_privacy_link", "EH_btn_Privacy_Link", UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		SetUICheckbox("privacy_Checkbox", pUserInfo.bShowPrivacyPanel);
	}

	//-----------------------------
	// EH_btn_Privacy_OK
	//-----------------------------
	void EH_btn_Privacy_OK()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.bShowPrivacyPanel = GetUICheckbox("privacy_Checkbox");
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		
		RemovePopupUI("popup_privacy_Panel(Clone)", true);

		CSingletonMono<TapjoyManager>.newInstance.ConfigureGDPR(pUserInfo.bShowPrivacyPanel);
		if (pUserInfo.bShowPrivacyPanel)
		{
			AppLovin.SetHasUserConsent("TRUE");
		}
		else
		{
			AppLovin.SetHasUserConsent("FALSE");
		}
	}

	//-----------------------------
	// EH_btn_Privacy_Link
	//-----------------------------
	void EH_btn_Privacy_Link()
	{
		Application.OpenURL("http://game.nanoo.so/DemongHunter/forum/580497");
	}

	//-----------------------------
	// MakeUserCharacter
	//-----------------------------
	void MakeUserCharacter(bool bForce = false)
	{
		m_bLayerUpdate = false;
		
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		if (CSingleton<CClient>.Instance.pUser == null)
		{
			return;
		}

		if (CSingleton<CClient>.Instance.pUser.pUserInfo == null)
		{
			return;
		}

		string strTeamPower = "Team_power_label_num";
		int iTotalPower = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.pve);
		EditUILabelText(strTeamPower, InsertComma(iTotalPower.ToString()));

		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		pVisualManager.OffSetUseVisual();

		m_lstUnit.Clear();

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		int iCount = 0;
		
		cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve);
		foreach (byte key in pTeamInfo.dicTeamCharacter.Keys)
		{
			iCount++;
			
			int iTeamCharacterIndex = pTeamInfo.dicTeamCharacter[key].iCharacterIndex;
			CCharacter pTeamCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(pTeamInfo.dicTeamCharacter[key].iCharacterIndex);
			stCharacterInfo pTeamCharacterInfo = pCharacterControl.GetCharacterInfo(iTeamCharacterIndex);

			CUnit pMainCharacter = CGlobalUI.MakeUserUnit(this, CSingleton<CClient>.Instance.pUser,
				new Vector3(0.0f, -0.15f, 0.0f), pTeamCharacterInfo.dicSkin[pTeamCharacter.iSkin].strModel, pTeamCharacterInfo.iIndex, 150.0f);
			
			m_lstUnit.Add(pMainCharacter);
			
			float fRotationY = 165.0f;
			if (key == 1) fRotationY = 180.0f;
			else if (key == 2) fRotationY = 150.0f;
			else if (key == 3) fRotationY = 195.0f;
			else if (key == 4) fRotationY = 135.0f;
			
			SetLocalRotation(pMainCharacter.pVisual.pGameObject.name, new Vector3(0.0f, fRotationY, 0.0f), pMainCharacter.pVisual.pGameObject);
			SetLayer(pMainCharacter.pVisual.pGameObject.name, 8, true, pMainCharacter.pVisual.pGameObject);
			RendererEnableUI(pMainCharacter.pVisual.pGameObject.name, true, pMainCharacter.pVisual.pGameObject);

			CGlobalUI.RenderPart(this, pMainCharacter);
			
			ActiveUI("main_char_set_" + key, true, false);
			pMainCharacter.pVisual.pTransform.parent = GetUI("main_char_set_" + key).transform;
			SetLocalScale(pMainCharacter.pVisual.pGameObject.name, 150.0f * pTeamCharacterInfo.fScale, pMainCharacter.pVisual.pGameObject);
			
			CDefine.v3Temp.x = CDefine.v3Temp.y = CDefine.v3Temp.z = 0.0f;
			CDefine.v3Temp.z = 100.0f;
			pMainCharacter.pVisual.pTransform.localPosition = CDefine.v3Temp;
			
			pMainCharacter.EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);
			
			RestoreShader(pMainCharacter.pVisual);

			SetColor("cha_name_label_" + key, pAdvanceControl.GetMasteryColor(pTeamCharacter.btMastery));
			if (pTeamCharacter.btMasterRank > 0)
				EditUILabelText("cha_name_label_" + key, pLanguageControl.GetText(pTeamCharacterInfo.iCodeName) + "+" + pTeamCharacter.btMasterRank);
			else
				EditUILabelText("cha_name_label_" + key, pTeamCharacterInfo.iCodeName);

			EditUILabelText("Level_label_" + key, "Lv."+pTeamCharacter.sLevel);

			for (byte i = 1; i < 8; i++)
			{
				ActiveUI("star" + i + "_cha_" + key, pTeamCharacter.btGrade >= i);
			}
		}

		for (int i = iCount; i < 5; ++i)
		{
			ActiveUI("main_char_set_" + i, false, false);
		}

		RefreshNewMark(true);
	}

	//-----------------------------
	// ResetMainCharacter
	//-----------------------------
	public void ResetMainCharacter()
	{
		CSingleton<CGlobalUI>.Instance.bReDrawCharacterPosition = true;
	}

	//-----------------------------
	// SetCharacterUI
	//-----------------------------
	public void SetCharacterUI()
	{
		EditUILabelText("txt_player_name", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
		EditUILabelText("txt_hunter_rank_num", CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank.ToString());

		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		string strComplete = pUnitControl.ExpToLevel(CSingleton<CClient>.Instance.pUser.pUserInfo.pMainCharacter.iExperience).ToString();

		EditUILabelText("Lv_count", strComplete);

		int iGainExp = pUnitControl.LevelToGainExp(CSingleton<CClient>.Instance.pUser.pUserInfo.pMainCharacter.iExperience);
		int iNeedExp = pUnitControl.LevelNeedExp(pUnitControl.ExpToLevel(CSingleton<CClient>.Instance.pUser.pUserInfo.pMainCharacter.iExperience));
		float fPercent = CDefine.CalPercent(iNeedExp, iGainExp);

		EditUILabelText("exp_count", CDefine.ToHalfAdjust(fPercent * 100.0f, 1) + "%");

		EditUISliderValue("exp_Prog", fPercent);
	}

	//-----------------------------
	// ThisEH_btn_GoTitle
	//-----------------------------
	void ThisEH_btn_GoTitle()
	{
		StartCoroutine(LoadScene(CDefine.strSceneTitle));
	}

	//-----------------------------
	// ThisCloseEH_btn_GoTitle
	//-----------------------------
	void ThisCloseEH_btn_GoTitle()
	{
		RemovePopupUI("popup_set_go_title", true);
	}

	//-----------------------------
	// UpdateComment
	//-----------------------------
	void UpdateComment()
	{
		//Comment에 관해서 PopupUI의 State 상황을 체크하여서 처리
		CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
		if (PopupUICount() != 0)
		{
			m_lstRotationComment.Clear();
			pEventControl.ClearMessageProcessCommentList();
			return;
		}

		//Ban Popup Check
		if (GetUI("popup_talk_set(Clone)talkBox") != null)
		{
			m_lstRotationComment.Clear();
			pEventControl.ClearMessageProcessCommentList();
			return;
		}



		UpdateRotationComment();

		if (pEventControl.IsProgresComment() == false)
		{
			if (CSingleton<CGlobalUI>.Instance.fRotationComment + 20.0f <= Time.time)
			{
				CSingleton<CGlobalUI>.Instance.fRotationComment = Time.time;

				int iCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeamCharacterCount(e_TeamType.pve);
				int iIndex = pEventControl.CommentTypeToIndex(stCommentInfo.e_Type.rotation);

				List<int> lstRandom = new List<int>();
				int i;
				for (i = 0; i < iCount; i++)
				{
					lstRandom.Add(i);
				}

				List<int> lstResult = new List<int>();
				lstResult.AddRange(lstRandom.ToArray());
				lstRandom.Clear();

				for (i = 0; i < lstResult.Count; i--, i++)
				{
					int iRandom = UnityEngine.Random.Range(0, lstResult.Count);
					lstRandom.Add(lstResult[iRandom]);
					lstResult.RemoveAt(iRandom);
				}

				if (0 < lstRandom.Count) AddRotationComment(Time.time, iIndex, 0, m_lstRotationCommentPosition[lstRandom[0]]);
				if (1 < lstRandom.Count) AddRotationComment(Time.time + 3.0f, iIndex, 1, m_lstRotationCommentPosition[lstRandom[1]]);
				if (2 < lstRandom.Count) AddRotationComment(Time.time + 6.0f, iIndex, 2, m_lstRotationCommentPosition[lstRandom[2]]);
			}
		}
	}

	//-----------------------------
	// UpdateRotationComment
	//-----------------------------
	void UpdateRotationComment()
	{
		for (int i = 0; i < m_lstRotationComment.Count; ++i)
		{
			stRotationComment pRotationComment = m_lstRotationComment[i];
			if (pRotationComment.fStartTime < Time.time)
			{
				CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
				pEventControl.AddSelectComment(pRotationComment.iIndex, 0, null, pRotationComment.iCommentSlot, pRotationComment.v3Pos);
				m_lstRotationComment.RemoveAt(i);
				break;
			}
		}
	}

	//-----------------------------
	// AddRotationComment
	//-----------------------------
	public void AddRotationComment(float fStartTime, int iIndex, int iCommentSlot, Vector3 v3Pos)
	{
		stRotationComment pRotationComment = new stRotationComment();
		pRotationComment.fStartTime = fStartTime;
		pRotationComment.iIndex = iIndex;
		pRotationComment.iCommentSlot = iCommentSlot;
		pRotationComment.v3Pos = v3Pos;
		m_lstRotationComment.Add(pRotationComment);
	}

	//-----------------------------
	// UpdateCommentSleep
	//-----------------------------
	void UpdateCommentSleep()
	{
		CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
		float fLastTouchTime = CSingleton<CInput>.Instance.GetLastTouchTime();
		if (fLastTouchTime + 180.0f <= Time.time && Time.time < fLastTouchTime + 300.0f)
		{
			stCommentInfo pCommentInfo = pEventControl.GetCommentInfo(pEventControl.iLatelyComment);
			if (pCommentInfo.eType != stCommentInfo.e_Type.min3)
			{
				CSingleton<CGlobalUI>.Instance.fRotationComment = Time.time;
				pEventControl.SetSelectComment(pEventControl.CommentTypeToIndex(stCommentInfo.e_Type.min3), 0);
			}
		}
		if (fLastTouchTime + 300.0f <= Time.time && Time.time < fLastTouchTime + 600.0f)
		{
			stCommentInfo pCommentInfo = pEventControl.GetCommentInfo(pEventControl.iLatelyComment);
			if (pCommentInfo.eType != stCommentInfo.e_Type.min5)
			{
				CSingleton<CGlobalUI>.Instance.fRotationComment = Time.time;
				pEventControl.SetSelectComment(pEventControl.CommentTypeToIndex(stCommentInfo.e_Type.min5), 0);
			}
		}
		if (fLastTouchTime + 600.0f < Time.time)
		{
			stCommentInfo pCommentInfo = pEventControl.GetCommentInfo(pEventControl.iLatelyComment);
			if (pCommentInfo.eType != stCommentInfo.e_Type.min10)
			{
				CSingleton<CGlobalUI>.Instance.fRotationComment = Time.time;
				pEventControl.SetSelectComment(pEventControl.CommentTypeToIndex(stCommentInfo.e_Type.min10), 0);
			}
		}
	}

	//-----------------------------
	// UpdateStartMotion
	//-----------------------------
	void UpdateStartMotion()
	{
		if (m_bStartMotion == true) return;

		if (m_lstUnit.Count == 0) return;

		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		int iAnimStateType = -1;
		float fAnimSubState = 0.0f;
		pVisualControl.UpdateLobbyMotion(ref iAnimStateType, ref fAnimSubState);

		for (int i = 0; i < m_lstUnit.Count; ++i)
		{
			CAnimatorController.e_State eAnimState = CAnimatorController.e_State.Select;
			if (m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.merak) eAnimState = CAnimatorController.e_State.Idle;

			if (m_lstUnit[i].GetAnimState() != eAnimState)
			{
				m_lstUnit[i].SetAnimState((int)eAnimState);
			}
			else m_bStartMotion = true;
		}
	}

	//-----------------------------
	// UpdateLobbyMotion
	//-----------------------------
	void UpdateLobbyMotion()
	{
		if (m_bStartMotion == false)
		{
			UpdateStartMotion();
			return;
		}

		if (m_lstUnit.Count == 0) return;

		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		int iAnimStateType = -1;
		float fAnimSubState = 0.0f;
		pVisualControl.UpdateLobbyMotion(ref iAnimStateType, ref fAnimSubState);

		//아캄 화살표
		if (iAnimStateType != -1)
		{
			for (int i = 0; i < m_lstUnit.Count; ++i)
			{
				m_lstUnit[i].SetAnimState(iAnimStateType);
				m_lstUnit[i].SetAnimSubState(fAnimSubState);

				if ((m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja && iAnimStateType == (int)CAnimatorController.e_State.Bow && fAnimSubState == 1.0f) ||
					(m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez && iAnimStateType == (int)CAnimatorController.e_State.Bow && fAnimSubState == 1.0f))
				{
					RendererEnableUI("arrow", true, GameObject.Find("arrow"));
				}
			}
		}

		for (int i = 0; i < m_lstUnit.Count; ++i)
		{
			if (m_lstPrevState.Count <= i) m_lstPrevState.Add(CAnimatorController.e_State.None);

			CAnimatorController.e_State eAnimState = CAnimatorController.e_State.Select;		
			
			eAnimState = m_lstUnit[i].GetAnimState();
			
			if (m_lstPrevState[i] != eAnimState)
			{
				if (eAnimState == CAnimatorController.e_State.Select)
				{
					m_lstUnit[i].SetAnimSubState(0.0f);
				}
			
				if (m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja && m_lstPrevState[i] == CAnimatorController.e_State.Win ||
					m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez && m_lstPrevState[i] == CAnimatorController.e_State.Win)
				{
					RendererEnableUI("arrow", false, GameObject.Find("arrow"));
				}
			}
			
			m_lstPrevState[i] = eAnimState;		
		}
	}

	//-----------------------------
	// SetMainEnter
	//-----------------------------
	void SetMainEnter()
	{
		SetCharacterUI();

		m_bPacketEnter = true;
	}

	//-----------------------------
	// EventTouchScreen
	//-----------------------------
	void EventTouchScreen()
	{

		if (CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen) && RestPopupUI() == false)
		{		
			Vector3 v3 = CSingleton<CInput>.Instance.GetTouchMovePosition(CInput.e_Touch.screen);

			Ray ray = m_pMainCamera.GetComponent<Camera>().ScreenPointToRay(v3);
			RaycastHit hit;
			Physics.Raycast(ray, out hit);
			if (hit.transform != null)
			{
			}
		}
	}

	//-----------------------------
	// ObjectPostionSet
	//-----------------------------
	void ObjectPostionSet(string strUI, Vector3 v3pos)
	{
		if (GetUI(strUI))
		{
			if (GetUI(strUI).gameObject == null)
			{
				return;
			}

			Vector3 v3 = GetUI(strUI).gameObject.transform.position;

			v3.x = v3.x + v3pos.x;
			v3.y = v3.y + v3pos.y;
			v3.z = v3.z + v3pos.z;

			GetUI(strUI).gameObject.transform.position = v3;
		}
	}

	//-----------------------------
	// NavMeshSamplePosition
	//-----------------------------
	void NavMeshSamplePosition(CUnit pUnit)
	{
		if (pUnit == null)
		{
			return;
		}

        if (NavMesh.SamplePosition(pUnit.pVisual.pTransform.position, out CDefine.pNavMeshHit, 100.0f, CDefine.MESH_VISITED))
		{
			CDefine.v3Temp = CDefine.pNavMeshHit.position;
			if (Mathf.Abs(pUnit.pVisual.pTransform.position.y - CDefine.v3Temp.y) > 0.1f)
			{
				pUnit.pMove.vPosition.y = CDefine.v3Temp.y;
				Vector3 v3 = pUnit.pVisual.pTransform.position;
				v3.y = CDefine.v3Temp.y;
				pUnit.pVisual.pTransform.position = v3;
			}
		}
	}

	void EH_btn_ChangeTeamName()
	{
		Nickname_Change("NicknameChangeResult");
	}

	//-----------------------------
	// EH_btn_TeamName
	//-----------------------------
	void EH_btn_TeamName()
	{
		if (GetUI("demong_team_set(Clone)") == null)
		{
			GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_team_set"));
			AddDynamicUI(pUI.transform, "Anchor", string.Empty);
			AddPopupUI(pUI.name, CChildUI.EChildID.none);
		}

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		EditButtonLinkScript("Btt_close_team", this);
		EditButtonLinkFunction("Btt_close_team", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		EditButtonLinkScript("Btt_change_team_name", this);
		EditButtonLinkFunction("Btt_change_team_name", "EH_btn_ChangeTeamName", UIButtonMessage.Trigger.OnClick);
		EditUILabelText("Label_team_name", pUserInfo.strName);
		EditUILabelText("Label_team_Lv_num", "" + pUserInfo.sHunterRank);

		EditUILabelText("Label_team_hunters_num", pUserInfo.lstCharacter.Count + pLanguageControl.GetText(20000047));

		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		int iGainExp = pUnitControl.LevelToGainExpHunter(pUserInfo.iHunterExp);
		int iNeedExp = pUnitControl.LevelNeedExpHunter(pUserInfo.sHunterRank);
		float fPercent = CDefine.CalPercent(iNeedExp, iGainExp);

		EditUILabelText("exp_team_power_count", CDefine.ToHalfAdjust(fPercent * 100.0f,1) + "%");
		EditUISpriteFillAmount("uisprite_exp_team_power_bar", fPercent);

		EditUILabelText("Label_team_power_num", InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.pve).ToString()));

		if (CSingleton<CGlobalUI>.Instance.bOnAlarmNewHunterRank == true)
		{
			CSingleton<CGlobalUI>.Instance.bOnAlarmNewHunterRank = false;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}
	}
	
	public void EH_btn_ShowGoogleMenu()
	{
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.showGoogleMenu))
        {
            return;
        }

		if (CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle == true)
		{
			CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = false;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}

        if( GetUI("demong_googleplay_set(Clone)") == null )
        {
            GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_googleplay_set"));
            AddDynamicUI(pUI.transform, "Anchor", string.Empty);
            AddPopupUI(pUI.name, CChildUI.EChildID.none);
        }

		EditButtonLinkScript("Btt_googleplay_close", this);
		EditButtonLinkFunction("Btt_googleplay_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	
		EditButtonLinkScript("Btt_google_ShowAchievementsUI", this);
		EditButtonLinkFunction("Btt_google_ShowAchievementsUI", "EH_btn_ShowAchievementsUI", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_google_ShowLeaderboardUI", this);
		EditButtonLinkFunction("Btt_google_ShowLeaderboardUI", "EH_btn_ShowLeaderboardUI", UIButtonMessage.Trigger.OnClick);

		ActiveUI("image_none_achive", false, false);
		ActiveUI("image_none_leader", false, false);

		ActiveUI("image_google_achive", true, false);
		ActiveUI("image_google_leader", true, false);

		ActiveUI("new_mark_Achievements", CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve, false);
		ActiveUI("new_mark_Leaderboard", CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard, false);
		
	}

	public void EH_btn_ShowAchievementsUI()
	{
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.showAchievement))
        {
            return;
        }

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(pLanguageControl.GetText(10006045), this);

        m_eGoogleMenu = e_GoogleMenu.achieve;
        AndroidManager.Instance.requestCheckNetworkState("Main");
    }

	public void EH_btn_ShowLeaderboardUI()
	{
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.showLeaderboard))
        {
            return;
        }

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(pLanguageControl.GetText(10006045), this);

        m_eGoogleMenu = e_GoogleMenu.leaderboard;
        AndroidManager.Instance.requestCheckNetworkState("Main");
    }
		
	void EH_btn_ShowADPopMenu()
	{		
		string strPostFix = "side";
		
		if (GetUI(CDefine.DEMONG_K_FREE_GOLD_SET + "(Clone)" + strPostFix) == null)
		{
			GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_K_FREE_GOLD_SET));
			AddDynamicUI(pUI.transform, "Anchor", strPostFix);
			AddPopupUI(pUI.name, CChildUI.EChildID.none);
		}
		
		EditButtonLinkScript("Btt_freegold_close" + strPostFix, this);
		EditButtonLinkFunction("Btt_freegold_close" + strPostFix, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	
		EditButtonLinkScript("Btt_show_ADpop_menu01" + strPostFix, this);
		EditButtonLinkFunction("Btt_show_ADpop_menu01" + strPostFix, "requestAdpopcorn", UIButtonMessage.Trigger.OnClick);
			
		EditButtonLinkScript("Btt_show_ADpop_menu02" + strPostFix, this);
		EditButtonLinkFunction("Btt_show_ADpop_menu02" + strPostFix, "requestTapjoy", UIButtonMessage.Trigger.OnClick);
		
		EditButtonLinkScript("Btt_show_ADpop_menu03" + strPostFix, this);
		EditButtonLinkFunction("Btt_show_ADpop_menu03" + strPostFix, "playAdsVideo", UIButtonMessage.Trigger.OnClick);
		SetUIData("Btt_show_ADpop_menu03" + strPostFix, CUserInfo.e_AdsType.cash, UIButtonMessage.Trigger.OnClick);
		SetUIButtonEnabled("Btt_show_ADpop_menu03" + strPostFix, 0 >= CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime(), false);

        EditButtonLinkScript("Btt_add_banner01" + strPostFix, this);
        EditButtonLinkFunction("Btt_add_banner01" + strPostFix, "EH_btn_demong1", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_add_banner02" + strPostFix, this);
        EditButtonLinkFunction("Btt_add_banner02" + strPostFix, "EH_btn_demong2", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_add_banner03" + strPostFix, this);
        EditButtonLinkFunction("Btt_add_banner03" + strPostFix, "EH_btn_demong3", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_add_banner04" + strPostFix, this);
        EditButtonLinkFunction("Btt_add_banner04" + strPostFix, "EH_btn_dungeonbreakers", UIButtonMessage.Trigger.OnClick);

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		
		bool bSpecialReward = pDailyControl.CheckSpecialEvent(e_EventSpecial.adrubyplus);
		if (bSpecialReward == true)
		{
			int iAddRuby = (int)CDefine.ToHalfAdjust(pDailyControl.GetSpecialEventValue(e_EventSpecial.adrubyplus, 0), 0);
			ActiveUI("event_ad_ruby" + strPostFix, true, false);
			EditUILabelText("txt_show_ADpopplus_03" + strPostFix, "+" + (10 + iAddRuby));
			SetColor("txt_show_ADpopplus_03" + strPostFix, Color.green);
		}
		else
		{
			ActiveUI("event_ad_ruby" + strPostFix, false, false);
			EditUILabelText("txt_show_ADpopplus_03" + strPostFix, "+10");
			SetColor("txt_show_ADpopplus_03" + strPostFix, Color.white);
		}

		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(this, true);
		RefreshNewMark(true);
	}

    void EH_btn_demong1()
    {
#if !UNITY_WSA
        Application.OpenURL("market://details?id=com.calmetro.demonghunter");
#endif
    }

    void EH_btn_demong2()
    {
#if !UNITY_WSA
        Application.OpenURL("market://details?id=com.calmetro.demonghunter2");
#endif
    }

    void onRequestScreenShot(string strMessage)
	{
		EH_btn_popup_empty();

		if (string.IsNullOrEmpty(strMessage)) return;

		if (strMessage.Contains("Fail") == true)
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			if (strMessage.Contains("facebook") == true)
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10010758), 0, "RemovePopupUI", pLanguageControl.pUI);
			}
			else
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10010759), 0, "RemovePopupUI", pLanguageControl.pUI);
			}
		}
	}

	void tutorial_touch()
	{
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		pTutorialControl.NextTutorialEvent();
	}
	
	void onCheckNetworkStateMain(string strResult)
	{
        EH_btn_popup_empty();

        if (string.IsNullOrEmpty(strResult) || strResult.Contains("TYPE_NONE") == true)
        {
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[109]"), null, "RemovePopupUI", this);
        }
		else
		{
			switch (m_eGoogleMenu)
			{
			case e_GoogleMenu.achieve:

                        if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() == true)
                        {
                            try
                            {
                                AndroidManager.Instance.SetGoogleApiClientShowAchievements();
                            }
                            catch (Exception e)
                            {
                                Debug.Log("Exception ShowAchievementsUI : " + e.Message);
                            }

                            if (CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve == true)
                            {
                                CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = false;
                                CSingleton<CFileControl>.Instance.SaveAccount();
                            }

                            ActiveUI("new_mark_Achievements", CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve, false);
                        }

                break;

			case e_GoogleMenu.leaderboard:

                        if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() == true)
                        {
                            try
                            {
                                AndroidManager.Instance.SetGoogleApiClientShowLeaderboards();
                            }
                            catch (Exception e)
                            {
                                Debug.Log("Exception ShowLeaderboardUI : " + e.Message);
                            }

                            
                            if (CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard == true)
                            {
                                CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = false;
                                CSingleton<CFileControl>.Instance.SaveAccount();
                            }

                            ActiveUI("new_mark_Leaderboard", CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard, false);
                        }

                break;
			}
		}
	}

	void ShowAttentionPanel()
	{
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		if (pOptionControl.bShowAttentionPanel == true)
		{
			return;
		}
		
		if (CSingleton<CGlobalUI>.Instance.bShowAttentionPanelToday == true)
		{
			return;
		}
		CSingleton<CGlobalUI>.Instance.bShowAttentionPanelToday = true;

		if (GetUI("popup_attention_Panel(Clone)") == null)
		{
			GameObject goUIAttention = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_attention_Panel"));
			AddDynamicUI(goUIAttention.transform, "Anchor", string.Empty);
			AddPopupUI(goUIAttention.name, CChildUI.EChildID.none);
		}

		EditButtonLinkScript("Btt_attention_ok", this);
		EditButtonLinkFunction("Btt_attention_ok", "EH_btn_Attention_OK", UIButtonMessage.Trigger.OnClick);
	}

	void EH_btn_Attention_OK()
	{
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		pOptionControl.bShowAttentionPanel = GetUICheckbox("attention_Checkbox");
		CSingleton<CFileControl>.Instance.SaveAccount();
		RemovePopupUI("popup_attention_Panel(Clone)", true);
	}

	void ShowCloudMigratePanel()
	{
		if (GetUI("popup_attention_Panel(Clone)") != null)
		{
			return;
		}

		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		if (pTutorialControl.CheckDoneTutorial(eTutorialEvent.explain_start) == false)
		{
			return;
		}

		if (CSingleton<CClient>.Instance.pUser.pUserInfo.bCloudMigrate)
		{
			return;
		}
		
		if (CSingleton<CGlobalUI>.Instance.bShowCloudMigratePanelToday == true)
		{
			return;
		}
		CSingleton<CGlobalUI>.Instance.bShowCloudMigratePanelToday = true;
		
		if (GetUI("popup_CloudMigrate_Panel(Clone)") == null)
		{
			GameObject goUICloudMigrate = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_CloudMigrate_Panel"));
			AddDynamicUI(goUICloudMigrate.transform, "Anchor", string.Empty);
			AddPopupUI(goUICloudMigrate.name, CChildUI.EChildID.none);
		}

		EditButtonLinkScript("Btt_CloudMigrate_ok", this);
		EditButtonLinkFunction("Btt_CloudMigrate_ok", "EH_btn_CloudMigrate_OK", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_CloudMigrate_cancel", this);
		EditButtonLinkFunction("Btt_CloudMigrate_cancel", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}
	
	public void EH_btn_CloudMigrate_OK()
	{
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.cloudMigrate))
        {
            return;
        }

		RemovePopupUI("popup_CloudMigrate_Panel(Clone)", true);
		CSingleton<CFileControl>.Instance.CloudMigrate();
	}

	public void Convert3Dto2D(Vector3 v3Source, ref Vector3 v3Result)
	{
		if (m_bCalcScreenRate == false)
		{
			m_bCalcScreenRate = true;

			float fOrigin = CDefine.v2Resolution.y / CDefine.v2Resolution.x;
			float fReal = (float)Screen.height / (float)Screen.width;
			
			if(fOrigin != fReal)
			{
                float coef = fOrigin / fReal;
                coef = 1.0f-coef;

                m_fCalcScreenRate = CDefine.v2ResolutionHalf.y * coef;
			}
		}

		Camera pCamera = (Camera)m_pMainCamera.GetComponent(typeof(Camera));
		CDefine.v3Temp = pCamera.WorldToScreenPoint (v3Source);
		v3Result.x = CDefine.v2Resolution.x * CDefine.CalPercent(Screen.width,CDefine.v3Temp.x) - CDefine.v2ResolutionHalf.x;
		v3Result.y = CDefine.v2Resolution.y * CDefine.CalPercent(Screen.height,CDefine.v3Temp.y) - CDefine.v2ResolutionHalf.y + m_fCalcScreenRate;
	}

	public float GetCalcScreenRate()
	{
		return m_fCalcScreenRate;
	}

	void CheckDailyPopup()
	{
		DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int iNowDay = int.Parse(dt.ToString("yyyyMMdd"));

		if (CSingleton<CClient>.Instance.pUser.pUserInfo.iDateKey < iNowDay)
		{
			DailyLoginPopup();
		}
	}

	void DailyLoginPopup()
	{
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		bool bGotoday = pDailyControl.DailyLoginSetting();

		if (GetUI("popup_daily_panel(Clone)") == null)
		{
			GameObject goUIDailyLogin = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_daily_panel"));
			AddDynamicUI(goUIDailyLogin.transform, "Anchor", string.Empty);
			AddPopupUI(goUIDailyLogin.name, CChildUI.EChildID.none);
		}

		EditButtonLinkScript("Btt_close", this);
		EditButtonLinkFunction("Btt_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		for (byte i = 1; i < 11; i++)
		{
			stDailyLogin stDaily = pDailyControl.GetDailyLogin(CSingleton<CClient>.Instance.pUser.pUserInfo.btLoginGroup, i);

			CItem.e_Type eType = pItemControl.GetItemType(stDaily.iItemIndex);
				
			ActiveUI("popup_item_rune" + i, eType == CItem.e_Type.rune, false);
			ActiveUI("popup_item_material" + i, eType == CItem.e_Type.material, false);
			ActiveUI("popup_item_etc" + i, eType == CItem.e_Type.etc, false);
			ActiveUI("popup_item_part" + i, eType == CItem.e_Type.part, false);
			ActiveUI("popup_item_relic" + i, eType == CItem.e_Type.relic, false);
			ActiveUI("popup_item_cha" + i, eType == CItem.e_Type.character, false);
			ActiveUI("popup_core_grade" + i, eType == CItem.e_Type.rune, false);
			ActiveUI("popup_login_check" + i, i <= CSingleton<CClient>.Instance.pUser.pUserInfo.btLoginReward, false);

			if (bGotoday == true && i == CSingleton<CClient>.Instance.pUser.pUserInfo.btLoginReward)
			{
				AddImpactUI("popup_login_check" + i, 0.0f, 0.5f, 3.0f, 0, false, false);
			}

			EditButtonLinkScript("Btt_daily_element" + i, this, UIButtonMessage.Trigger.OnPress);
			EditButtonLinkFunction("Btt_daily_element" + i, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			SetUIData("Btt_daily_element" + i, stDaily.iItemIndex, UIButtonMessage.Trigger.OnPress);
		    
			EditButtonLinkScript("Btt_daily_element" + i, this, UIButtonMessage.Trigger.OnRelease);
			EditButtonLinkFunction("Btt_daily_element" + i, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			SetUIData("Btt_daily_element" + i, stDaily.iItemIndex, UIButtonMessage.Trigger.OnRelease);

			switch (eType)
			{
			case CItem.e_Type.rune:

				stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(stDaily.iItemIndex);
				EditUISprite("popup_item_rune" + i, pRuneInfo.strIcon);
				EditUISprite("popup_core_grade" + i, "rarity_" + (byte)pRuneInfo.eGrade);

				SetColor("popup_item_rarity" + i, pAdvanceControl.GetMasteryColor((byte)pRuneInfo.eGrade));
				break;


			case CItem.e_Type.material:

				stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(stDaily.iItemIndex);
				EditUISprite("popup_item_material" + i, pMaterialInfo.strIcon);
				SetColor("popup_item_rarity" + i, pAdvanceControl.GetMasteryColor(pMaterialInfo.btGrade));
				break;

			case CItem.e_Type.etc:

				stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(stDaily.iItemIndex);
				EditUISprite("popup_item_etc" + i, pEtcInfo.strIcon);
				SetColor("popup_item_rarity" + i, pAdvanceControl.GetMasteryColor(pEtcInfo.btGrade));
				break;

			case CItem.e_Type.part:

				stPartInfo pPartInfo = pItemControl.GetPartInfo(stDaily.iItemIndex);
				EditUISprite("popup_item_part" + i, pPartInfo.strIcon);
				SetColor("popup_item_rarity" + i, pAdvanceControl.GetMasteryColor(pPartInfo.btGrade));
				break;

			case CItem.e_Type.relic:

				stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(stDaily.iItemIndex);
				EditUISprite("popup_item_relic" + i, pRelicInfo.strIcon);
				SetColor("popup_item_rarity" + i, pAdvanceControl.GetMasteryColor(pRelicInfo.btGrade));
				break;

			case CItem.e_Type.character:

				stItemChaInfo pItemChaInfo = pItemControl.GetItemChaInfo(stDaily.iItemIndex);
				EditUISprite("popup_item_cha" + i, pItemChaInfo.strIcon);
				SetColor("popup_item_rarity" + i, pAdvanceControl.GetMasteryColor(pItemChaInfo.btGrade));
				break;
			}

			//2자리 숫자면 문제2->12 같은 식으로 출력되므로 x1, x100 식으로 표기
			EditUILabelText("popup_item_num" + i, "x" + InsertComma(stDaily.iItemCount.ToString()));
		}

		if (bGotoday == true)
		{
			DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			int iNowDay2 = int.Parse(dtNow.ToString("yyyyMMdd"));
			CSingleton<CClient>.Instance.pUser.pUserInfo.iDateKey = iNowDay2;
			
			stDailyLogin stDaily = pDailyControl.GetDailyLogin(CSingleton<CClient>.Instance.pUser.pUserInfo.btLoginGroup, CSingleton<CClient>.Instance.pUser.pUserInfo.btLoginReward);

			bool bSpecialEvent = pDailyControl.CheckSpecialEvent(e_EventSpecial.logincountreward);
			if (bSpecialEvent == true)
			{
				List<int> lstIndex = pDailyControl.GetSpecialEventList(e_EventSpecial.logincountreward, 0);
				cShopSaveInfo pSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
				for (int i = 0; i < lstIndex.Count; i++)
				{
					if(!pSaveInfo.dicSpecialEvent.ContainsKey(lstIndex[i]))
						pSaveInfo.dicSpecialEvent.Add(lstIndex[i], 0);
					
					pSaveInfo.dicSpecialEvent[lstIndex[i]]++;
					
					pDailyControl.SaveSpecialEvent(lstIndex[i]);
				}
			}

			CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(stDaily.iItemIndex, stDaily.iItemCount);
			CSingleton<CFileControl>.Instance.SaveFile(false, false);

			StartCoroutine(DailyEffect(1.0f, stDaily));
		}
	}

	IEnumerator DailyEffect(float fDelay, stDailyLogin sDailyLogin)
	{
		yield return new WaitForSeconds(fDelay);

		m_lstGachaIndex.Add(sDailyLogin.iItemIndex);
		m_lstGachaCount.Add(sDailyLogin.iItemCount);
		GachaEffectInvoke();

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");

		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
	}

	//Continue Game 라던지 Back으로 했을때. Destory 되었다가 다시 생성되었을때 튜토리얼 체크 처리를 해준다.
	public void EndProcessTutorial()
	{
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		pTutorialControl.DirectCheckTutorialEvent(m_goUIRoot.name);
	}
}
