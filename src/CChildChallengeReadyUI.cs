#define _USING_ELEMENT_PVP
#define _USING_FORMATION_WORSHIP

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary> 챌린지 준비 UI </summary>
public class CChildChallengeReadyUI:CChildUI
{
  #region Member Variables
  private float		m_fDelayCoolTime = 1.0f;

  /// <summary> 이전 팀셋팅 </summary>
  private cTeamInfo	m_pPrevTeamInfo			= new cTeamInfo();
  ///<summary> 시작할때 가지고 시작될 팀 </summary>
  private cTeamInfo	m_pTeamInfo				= new cTeamInfo();
  /// <summary> 팀 정보가 어떤팀인가 </summary>
  private e_TeamType	m_eTeamType;
  /// <summary> 원본 UI를 사용하기 위한 식별자 </summary>
  private string		m_strIndex				= string.Empty;
  ///<summary> 모델리 필요한 리스트 </summary>
  private List<stCharacterInfo>	m_lstCharacterInfo = new List<stCharacterInfo>();

  private float m_fUpdateResetTime;

  private float m_fUpdateCoolTime;
  #endregion Member Variables
  #region Init & Update
  /// <summary> 초기화 : 어프/디스어프 된후 호출됨 </summary>
  private void OnDestroy()
  {
  }
  /// <summary> 시작시 호출 </summary>
  private void Awake()
  {
  }
  /// <summary> UI 초기화 </summary>
  public void Start()
  {
    bool bTrim = true;
    CItemControl			pItemControl				= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
    CMapControl				pMapControl					= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
    CLanguageControl		pLangControl				= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
    CAdvanceControl			pAdvanceControl				= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
    
    //1. 내가 선택한 2.구현체-현재 선택한 기본 정보 첫번째 맵 
    //서버로부터 Dungeon Info를 받아올때 맵정보에 대한 지역적 좌표도 가져옴.
    int iSelectMapIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iSelectMapIndex);
    bool bOpen = false;
    int iMapIndex = sMapInfo.iIndex;

    GameObject copychallengeUI;
    if (m_CUI.GetUI(m_CUI.SbString("demong_dungeon_challenge_detail(Clone)")) == null)//인스턴스가 존재하지 않음.
    {
      copychallengeUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_challenge_detail"));
      m_CUI.AddDynamicUI(copychallengeUI.transform, "Anchor", string.Empty);
      m_CUI.AddPopupUI(copychallengeUI.name, EChildID.challengeReady);
    }
    // 변수 초기화
    //798
    m_CUI.SetLocalPosition(m_CUI.SbString("demong_map_stage_detail"), Vector3.zero);
    //버튼 연결, 원본 참조
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_fomation"), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_fomation"), "EH_btn_AutoFomation", UIButtonMessage.Trigger.OnClick);
    //버튼 연결, 원본 참조

    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_fomation_setting"), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_fomation_setting"), "EH_btn_SetFomation", UIButtonMessage.Trigger.OnClick);
    //Event Message 879
    //원본적으로 서버로 부터 이벤트 타입을 받아옴, 마스크 코드로 가져옴.
    CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
    int iUid = pDailyControl.GetSpecialEventIndex(e_EventSpecial.mappluscount, (byte)sMapInfo.eType);
    m_CUI.ActiveUI("txt_event_dungeon", false);
    int iMapEventTryCount = 0;
    if (iUid > 0 && pDailyControl.dicSpecialEvent.ContainsKey(iUid) && pDailyControl.dicSpecialEvent[iUid].Count > 0)
    {
      //디바이스, 공수가 추가 되어서 이벤트 타입으로 구분함.
      m_CUI.ActiveUI("txt_event_dungeon", true);
      iMapEventTryCount = Mathf.FloorToInt(pDailyControl.dicSpecialEvent[iUid][0].fValue);
      string strMapEventTxt = pLangControl.GetText(pDailyControl.dicSpecialEvent[iUid][0].iCodeSub);
      strMapEventTxt = strMapEventTxt.Replace("[value]", iMapEventTryCount.ToString());
      m_CUI.EditUILabelText("txt_event_dungeon", strMapEventTxt);
    }

    #region # Title
    //867
    string strText = m_CUI.SbString(pLangControl.GetText(sMapInfo.iCodeArea)," (", pLangControl.GetText(sMapInfo.iCodeName),")");
    if(string.IsNullOrEmpty(pLangControl.GetText(sMapInfo.iCodeArea)))
    {
      strText = pLangControl.GetText(sMapInfo.iCodeName);
    }
    m_CUI.EditUILabelText(m_CUI.SbString("txt_stage_name"), strText);
    //596
    m_CUI.EditUILabelText(m_CUI.SbString("txt_explain"), sMapInfo.iCodeExplain);
    m_CUI.EditUILabelText(m_CUI.SbString("txt_round_num"), m_CUI.SbString("Round ", sMapInfo.usRound));
    m_CUI.EditUILabelText(m_CUI.SbString("txt_hart_num"), sMapInfo.btWinEnergy.ToString());
    m_CUI.ActiveUI(m_CUI.SbString("txt_hart_num"), !(sMapInfo.btWinEnergy == 0));
    m_CUI.ActiveUI(m_CUI.SbString("hart_image"), !(sMapInfo.btWinEnergy == 0));
    m_CUI.ActiveUI(m_CUI.SbString("txt_hart"), !(sMapInfo.btWinEnergy == 0));
    //746
    m_CUI.ActiveUI(m_CUI.SbString("txt_limit_num"), !(sMapInfo.btTryCount == 0));
    if(sMapInfo.eType == stMapInfo.e_Type.time)
    {
      m_CUI.EditUILabelText(m_CUI.SbString("txt_limit_num"), 20001583);
    }
    else
    {
      m_CUI.EditUILabelText(m_CUI.SbString("txt_limit_num"), 10000197);
    }
    
    //745
    m_CUI.ActiveUI(m_CUI.SbString("txt_Clear_nm"), !(sMapInfo.btTryCount == 0));
    //txt_limit_num
    if(sMapInfo.eType == stMapInfo.e_Type.hard)
    {
      m_CUI.EditUILabelText(m_CUI.SbString("txt_Clear_nm"), m_CUI.SbString(sMapInfo.btTryCount - pMapControl.GetDayTryCount(iMapIndex), "/", sMapInfo.btTryCount));
    }
    else
    {
      //0501 불어남.
      m_CUI.EditUILabelText(m_CUI.SbString("txt_Clear_nm"), m_CUI.SbString(iMapEventTryCount + sMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(sMapInfo.eType), "/", sMapInfo.btTryCount + iMapEventTryCount));
    }
    //btt close
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close"), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close"), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
    #endregion
    #region # auto battle
    //738
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_stage"), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_stage"), "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
    m_CUI.SetUIData(m_CUI.SbString("Btt_select_stage"), iMapIndex);
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_stage"), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_stage"), "EH_btn_GoAutoPlay", UIButtonMessage.Trigger.OnClick);
    m_CUI.SetUIData(m_CUI.SbString("Btt_auto_stage"), iMapIndex);
    m_CUI.ActiveUI(m_CUI.SbString("Btt_auto_stage"), sMapInfo.eType == stMapInfo.e_Type.challenge);
    #region # auto clear
    //시작부터 스테이지 클리어에 관한 정보를 가져옴 클리어 정보 저장헤서 들고 있음.
    stClearMapInfo pClearMapInfo = pMapControl.GetClearMap(sMapInfo.iIndex);
    CUserInfo.e_MapResult eMapResult = CUserInfo.e_MapResult.F;
    if(pClearMapInfo != null)
    {
      eMapResult = pClearMapInfo.eMapResult;
    }
    //자동 전투 버튼, demong_dungeon_stage_general_out_off
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_auto_clear_stage"), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_auto_clear_stage"), "EH_btn_AutoClearStage", UIButtonMessage.Trigger.OnClick);
    m_CUI.SetUIData(m_CUI.SbString("Btt_select_auto_clear_stage"), iMapIndex);
    //버튼 네임에 대한 구분
    m_CUI.SetUIData2(m_CUI.SbString("Btt_select_auto_clear_stage"), 1);
    m_CUI.ActiveUI(m_CUI.SbString("auto_clear_stage_lock"), !(eMapResult == CUserInfo.e_MapResult.S));
    //자동 전투 on 비활성화
    m_CUI.ActiveUI(m_CUI.SbString("Btt_select_auto_clear_stage"), false);
    #endregion
    #region # 보상 표시
    //demong_dungeon_challenge_detail_01
    m_CUI.ActiveUI(m_CUI.SbString("result_grade_set"), sMapInfo.eType == stMapInfo.e_Type.day_of_week || sMapInfo.eType == stMapInfo.e_Type.mirror);
    m_CUI.ActiveUI(m_CUI.SbString("set_tournament"), sMapInfo.eType == stMapInfo.e_Type.tournament);

    if (sMapInfo.eType == stMapInfo.e_Type.day_of_week || sMapInfo.eType == stMapInfo.e_Type.mirror)
    {
      bool bCheck = pMapControl.CheckStageClear(iMapIndex);
      m_CUI.ActiveUI(m_CUI.SbString("txt_Cleared"), bCheck);
      m_CUI.ActiveUI(m_CUI.SbString("txt_new_land"), !bCheck);

      switch (eMapResult)
      {
        case CUserInfo.e_MapResult.S://별 3개
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank01"), true);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank02"), true);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank03"), true);
          break;
        case CUserInfo.e_MapResult.A://2개
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank01"), true);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank02"), true);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank03"), false);
          break;
        case CUserInfo.e_MapResult.B://1개
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank01"), false);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank02"), false);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank03"), true);
          break;
        default://클리어 X
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank01"), false);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank02"), false);
          m_CUI.ActiveUI(m_CUI.SbString("stage_Total_clear_rank03"), false);
          break;
      }
    }

    if (bOpen == false)
    {
      bOpen = true;
      //버튼 자동 선택 수동 1회성 on 최초 1회
      StopAllCoroutines();
      StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadSelectForce(0.1f, m_CUI.SbString("Btt_select_stage")));
    }
    #endregion
    #endregion
    //797 태그 구분,
    if (sMapInfo.eType == stMapInfo.e_Type.challenge)
    {
      m_eTeamType = e_TeamType.challenge;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.gold)
    {
      m_eTeamType = e_TeamType.gold;

    }
    else if (sMapInfo.eType == stMapInfo.e_Type.exp)
    {
      m_eTeamType = e_TeamType.exp;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.illusion)
    {
      m_eTeamType = e_TeamType.illusion;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.boss)
    {
      m_eTeamType = e_TeamType.boss;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.mirror)
    {
      m_eTeamType = e_TeamType.mirror;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.pvp)
    {
      m_eTeamType = e_TeamType.pvp;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.time)
    {
      m_eTeamType = e_TeamType.time;
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.day_of_week)
    {
      m_eTeamType = e_TeamType.day_of_week;
    }
    else if(sMapInfo.eType == stMapInfo.e_Type.tournament)
    {
      m_eTeamType = e_TeamType.tournament;
      //호출, demong 898
      CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
      if(pUserInfo.GetTeamCharacterCount(e_TeamType.tournament) == 0)
      {
        //기존에 사용하던 유저리스트에서 해당 하는 토너먼트 값으로 가지고 옴.
        //마스터 데이터의 인덱스에 따른 값을 가져오게되면 1인플레이시 오류.
        pUserInfo.sPvpInfo.iTournamentIndex = 1;
        m_CUI.m_btGachaType = 5;
        m_CUI.m_btGachaCount = 1;
        m_CUI.GachaEffectStart();
        //토너먼트명. 대결을 팀에 카피
        cTeamInfo pTournamentTeam = pUserInfo.GetTeam(e_TeamType.tournament);
        pTournamentTeam.Copy(pUserInfo.GetTeam(e_TeamType.pve));
        if (pTournamentTeam.CharacterCount() < 5)
        {
          for (int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count; i++)
          {
            if (pTournamentTeam.CharacterCount() == 5)
            {
              break;
            }
            CCharacter _pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter[i];
            if (pTournamentTeam.GetTeamCharacter(_pCharacter.iCharacterIndex) == null)
            {
              pTournamentTeam.AddTeamCharacter(_pCharacter.iCharacterIndex , 0);
            }
          }
        }
        CSingleton<CFileControl>.Instance.SaveFile();
      }
    }
    //UI 드랍템 생성
    for (byte j = 0; j < 5; j++)
    {
      m_CUI.ActiveUI(m_CUI.SbString("dropitem0", j + 1), false);
    }
    List<int> lstItemIndex = new List<int>();
    if(pItemControl.dicDropStage.ContainsKey(iMapIndex))
    {
      lstItemIndex.AddRange(pItemControl.dicDropStage[iMapIndex].GetViewDropSet());
    }
    
    bool bClearTotalSet = true;
    if (sMapInfo.eType == stMapInfo.e_Type.challenge)
    {
      //chapter으로 확장될 가능성이 있음. 보상 테이블이 추가 될 경우 테이블 강종하여 인덱스를 6자리 다르게 하여 인코딩을 체크함
      if (pItemControl.dicDropStage.ContainsKey(5000000 + CSingleton<CClient>.Instance.pGameMode.iSelectRound + 1))
      {
        List<int> lstChallenge = pItemControl.dicDropStage[5000000 + CSingleton<CClient>.Instance.pGameMode.iSelectRound + 1].GetViewDropSet();
        for (int i = 0; i < lstChallenge.Count; i++)
        {
          if (lstItemIndex.Exists(value => lstChallenge[i] == value) == false)
          {
            lstItemIndex.Add(lstChallenge[i]);
          }
        }
      }
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.tournament)
    {
      CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
      m_CUI.EditUILabelText(m_CUI.SbString("txt_monster_name"), 20001791);
      m_CUI.EditUILabelText(m_CUI.SbString("txt_select_stage"), 20001792);

      m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_tournament_league_up"), 
                pUserInfo.sPvpInfo.iTournamentSaveWinCount >= sMapInfo.usRound &&
                pUserInfo.sPvpInfo.iTournamentIndex < pAdvanceControl.GetTournamentCount());

      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_tournament_league_up"), m_CUI, UIButtonMessage.Trigger.OnClick);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_tournament_league_up"), "TournamentLeagueUp", UIButtonMessage.Trigger.OnClick);

      if(m_CUI.GetParentActiveUI("new_mark_tournament_league_up"))
      {
        m_CUI.ActiveUI("new_mark_tournament_league_up" ,  pUserInfo.sPvpInfo.iTournamentSaveWinCount >= sMapInfo.usRound &&
                pUserInfo.sPvpInfo.iTournamentIndex < pAdvanceControl.GetTournamentCount());
      }

      //처리 순서는 O - B - Y
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_tournament_info"), m_CUI, UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_tournament_info"), "press_mastery_info", UIButtonMessage.Trigger.OnPress);
      m_CUI.SetUIData(m_CUI.SbString("Btt_tournament_info"), (byte)1, UIButtonMessage.Trigger.OnPress);
           
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_tournament_info"), m_CUI, UIButtonMessage.Trigger.OnRelease);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_tournament_info"), "release_mastery_info", UIButtonMessage.Trigger.OnRelease);

      cTournament pTournament = pAdvanceControl.GetTournament(pUserInfo.sPvpInfo.iTournamentIndex);

      if (pTournament != null)
      {
        bClearTotalSet = pUserInfo.sPvpInfo.iTournamentReward != 0 &&
          (pUserInfo.GetDungeonReward(stMapInfo.e_Type.tournament.ToString(), pTournament.iLinkItemFirst) == bTrim);

        m_CUI.ActiveUI(m_CUI.SbString("Btt_date_pvp"), bClearTotalSet);
        //txt_tournament_info
        m_CUI.SetColor(m_CUI.SbString("sprite_tournament_info"), pAdvanceControl.GetMasteryColor((byte)pTournament.eGrade));
        m_CUI.SetColor(m_CUI.SbString("txt_tournament_info"), pAdvanceControl.GetMasteryColor((byte)pTournament.eGrade));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_tournament_info"), pAdvanceControl.GetTournamentName(pUserInfo.sPvpInfo.iTournamentIndex));
        //드롭 아이템.
        int iTournamentReward = pTournament.iLinkItemFirst;
        //최초 보상 획득 상태면 리턴 아이템
        if (pUserInfo.GetDungeonReward(stMapInfo.e_Type.tournament.ToString(), pTournament.iLinkItemFirst))
        {
          iTournamentReward = pTournament.iLinkItemNormal;
        }
        //드롭 정보를 추가.
        if (pItemControl.dicDropStage.ContainsKey(iTournamentReward)) //등록된 아이템이 있으면.
        {
          //이미 등록된 리스트 일부
          List<int> lstChallenge = pItemControl.dicDropStage[iTournamentReward].GetViewDropSet();
          for (int i = 0; i < lstChallenge.Count; i++)
          {
            if (lstItemIndex.Exists(value => lstChallenge[i] == value) == false)
            {
              lstItemIndex.Add(lstChallenge[i]);
            }
          }
        }
      }
    }
    //UI 드랍템 데이터 읽오옴. 
    for (byte j = 0; j < 5; j++)
    {
      if (j >= lstItemIndex.Count)
      {
        continue;
      }
      if(lstItemIndex[j] == 0)
      {
        continue;
      }
      //테이블을 확인해서 분리 해줌. 
      m_CUI.ActiveUI(m_CUI.SbString("dropitem0", j + 1), true);
      CItem.e_Type eType = pItemControl.GetItemType(lstItemIndex[j]);
      m_CUI.ActiveUI(m_CUI.SbString("drop_grade0", j + 1), eType == CItem.e_Type.rune);
      m_CUI.ActiveUI(m_CUI.SbString("drop_rune0", j + 1), eType == CItem.e_Type.rune);
      m_CUI.ActiveUI(m_CUI.SbString("drop_material0", j + 1), eType == CItem.e_Type.material);
      m_CUI.ActiveUI(m_CUI.SbString("drop_etc0", j + 1), eType == CItem.e_Type.etc);
      m_CUI.ActiveUI(m_CUI.SbString("drop_part0", j + 1), eType == CItem.e_Type.part);
      m_CUI.ActiveUI(m_CUI.SbString("drop_relic0", j + 1), eType == CItem.e_Type.relic);
      m_CUI.ActiveUI(m_CUI.SbString("drop_char0", j + 1), eType == CItem.e_Type.character);
      /// 이벤트를 재 연결함.
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dropitem0", j + 1), m_CUI, UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dropitem0", j + 1), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
      m_CUI.SetUIData(m_CUI.SbString("Btt_dropitem0", j + 1), lstItemIndex[j], UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_dropitem0", j + 1), m_CUI, UIButtonMessage.Trigger.OnRelease);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_dropitem0", j + 1), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
      m_CUI.SetUIData(m_CUI.SbString("Btt_dropitem0", j + 1), lstItemIndex[j], UIButtonMessage.Trigger.OnRelease);
      switch (eType)
      {

        //977 코드
        case CItem.e_Type.rune:
          stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(lstItemIndex[j]);
          m_CUI.EditUISprite(m_CUI.SbString("drop_rune0", j + 1), sRuneInfo.strIcon);

          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));
          m_CUI.EditUISprite(m_CUI.SbString("drop_grade0", j + 1), m_CUI.SbString("rarity_", (byte)sRuneInfo.eGrade));
          break;
        case CItem.e_Type.material:
          stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(lstItemIndex[j]);
          m_CUI.EditUISprite(m_CUI.SbString("drop_material0", j + 1), sMaterialInfo.strIcon);

          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade));
          break;
        case CItem.e_Type.etc:
          stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(lstItemIndex[j]);
          m_CUI.EditUISprite(m_CUI.SbString("drop_etc0", j + 1), sEtcInfo.strIcon);

          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));
          break;
        case CItem.e_Type.part:
          stPartInfo sPartInfo = pItemControl.GetPartInfo(lstItemIndex[j]);
          m_CUI.EditUISprite(m_CUI.SbString("drop_part0", j + 1), sPartInfo.strIcon);

          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));
          break;
        case CItem.e_Type.relic:
          stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(lstItemIndex[j]);
          m_CUI.EditUISprite(m_CUI.SbString("drop_relic0", j + 1), sRelicInfo.strIcon);

          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));
          break;
        case CItem.e_Type.character:
          stItemChaInfo sChaeterItemInfo = pItemControl.GetItemChaInfo(lstItemIndex[j]);
          m_CUI.EditUISprite(m_CUI.SbString("drop_char0", j + 1), sChaeterItemInfo.strIcon);

          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(sChaeterItemInfo.btGrade));
          break;
        case CItem.e_Type.group:
          //groupTBL.csv에 가보면 Earned 지급 방식, 사실 Rune 지급은 시스템적으로는 없으나 (최초 조각만 지급받음)
          //코드 상으로는 이 부분 처리가 가능함.
          stGroupInfo sGroupInfo = pItemControl.GetGroupInfo(lstItemIndex[j]);
          m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(sGroupInfo.btGrade));
          //7. 20161115
          if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_rune0", j + 1), sGroupInfo.strIcon) != null)
          {
            m_CUI.ActiveUI(m_CUI.SbString("drop_rune0", j + 1), true);
            m_CUI.EditUISprite(m_CUI.SbString("drop_rune0", j + 1), sGroupInfo.strIcon);
          }
          else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_material0", j + 1), sGroupInfo.strIcon) != null)
          {
            m_CUI.ActiveUI(m_CUI.SbString("drop_material0", j + 1), true);
            m_CUI.EditUISprite(m_CUI.SbString("drop_material0", j + 1), sGroupInfo.strIcon);
          }
          else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_etc0", j + 1), sGroupInfo.strIcon) != null)
          {
            m_CUI.ActiveUI(m_CUI.SbString("drop_etc0", j + 1), true);
            m_CUI.EditUISprite(m_CUI.SbString("drop_etc0", j + 1), sGroupInfo.strIcon);
          }
          else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_part0", j + 1), sGroupInfo.strIcon) != null)
          {
            m_CUI.ActiveUI(m_CUI.SbString("drop_part0", j + 1), true);
            m_CUI.EditUISprite(m_CUI.SbString("drop_part0", j + 1), sGroupInfo.strIcon);
          }
          else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_relic0", j + 1), sGroupInfo.strIcon) != null)
          {
            m_CUI.ActiveUI(m_CUI.SbString("drop_relic0", j + 1), true);
            m_CUI.EditUISprite(m_CUI.SbString("drop_relic0", j + 1), sGroupInfo.strIcon);
          }
          else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_char0", j + 1), sGroupInfo.strIcon) != null)
          {
            m_CUI.ActiveUI(m_CUI.SbString("drop_char0", j + 1), true);
            m_CUI.EditUISprite(m_CUI.SbString("drop_char0", j + 1), sGroupInfo.strIcon);
          }
          break;
      }
      if(sMapInfo.eType == stMapInfo.e_Type.tournament)
      {
        if(bClearTotalSet)
        {
          m_CUI.SetColor(m_CUI.SbString("Btt_dropitem0", j + 1), Color.gray, true);
        }
        else
        {
          m_CUI.RevertOriginalColor(m_CUI.SbString("Btt_dropitem0", j + 1));
          switch(eType)
          {
            case CItem.e_Type.rune:
              stRuneInfo _sRuneInfo = pItemControl.GetRuneInfo(lstItemIndex[j]);
              m_CUI.EditUISprite(m_CUI.SbString("drop_rune0", j + 1), _sRuneInfo.strIcon);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor((byte)_sRuneInfo.eGrade));
              m_CUI.EditUISprite(m_CUI.SbString("drop_grade0", j + 1), m_CUI.SbString("rarity_", (byte)_sRuneInfo.eGrade));
              break;
            case CItem.e_Type.material:
              stMaterialInfo _sMaterialInfo = pItemControl.GetMaterialInfo(lstItemIndex[j]);
              m_CUI.EditUISprite(m_CUI.SbString("drop_material0", j + 1), _sMaterialInfo.strIcon);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(_sMaterialInfo.btGrade));
              break;
            case CItem.e_Type.etc:
              stEtcInfo _sEtcInfo = pItemControl.GetEtcInfo(lstItemIndex[j]);
              m_CUI.EditUISprite(m_CUI.SbString("drop_etc0", j + 1), _sEtcInfo.strIcon);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(_sEtcInfo.btGrade));
              break;
            case CItem.e_Type.part:
              stPartInfo _sPartInfo = pItemControl.GetPartInfo(lstItemIndex[j]);
              m_CUI.EditUISprite(m_CUI.SbString("drop_part0", j + 1), _sPartInfo.strIcon);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(_sPartInfo.btGrade));
              break;
            case CItem.e_Type.relic:
              stRelicInfo _sRelicInfo = pItemControl.GetRelicInfo(lstItemIndex[j]);
              m_CUI.EditUISprite(m_CUI.SbString("drop_relic0", j + 1), _sRelicInfo.strIcon);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(_sRelicInfo.btGrade));
              break;
            case CItem.e_Type.character:
              stItemChaInfo _sChaeterItemInfo = pItemControl.GetItemChaInfo(lstItemIndex[j]);
              m_CUI.EditUISprite(m_CUI.SbString("drop_char0", j + 1), _sChaeterItemInfo.strIcon);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(_sChaeterItemInfo.btGrade));
              break;
            case CItem.e_Type.group:
              //groupTBL.csv에 가보면 Earned 지급 방식, 사실 Rune 지급은 시스템적으로는 없으나 (최초 조각만 지급받음)
              //코드 상으로는 이 부분 처리가 가능함.
              stGroupInfo _sGroupInfo = pItemControl.GetGroupInfo(lstItemIndex[j]);
              m_CUI.SetColor(m_CUI.SbString("drop_rarity0", j + 1), pAdvanceControl.GetMasteryColor(_sGroupInfo.btGrade));
              //7. 20161115
              if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_rune0", j + 1), _sGroupInfo.strIcon) != null)
              {
                m_CUI.ActiveUI(m_CUI.SbString("drop_rune0", j + 1), true);
                m_CUI.EditUISprite(m_CUI.SbString("drop_rune0", j + 1), _sGroupInfo.strIcon);
              }
              else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_material0", j + 1), _sGroupInfo.strIcon) != null)
              {
                m_CUI.ActiveUI(m_CUI.SbString("drop_material0", j + 1), true);
                m_CUI.EditUISprite(m_CUI.SbString("drop_material0", j + 1), _sGroupInfo.strIcon);
              }
              else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_etc0", j + 1), _sGroupInfo.strIcon) != null)
              {
                m_CUI.ActiveUI(m_CUI.SbString("drop_etc0", j + 1), true);
                m_CUI.EditUISprite(m_CUI.SbString("drop_etc0", j + 1), _sGroupInfo.strIcon);
              }
              else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_part0", j + 1), _sGroupInfo.strIcon) != null)
              {
                m_CUI.ActiveUI(m_CUI.SbString("drop_part0", j + 1), true);
                m_CUI.EditUISprite(m_CUI.SbString("drop_part0", j + 1), _sGroupInfo.strIcon);
              }
              else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_relic0", j + 1), _sGroupInfo.strIcon) != null)
              {
                m_CUI.ActiveUI(m_CUI.SbString("drop_relic0", j + 1), true);
                m_CUI.EditUISprite(m_CUI.SbString("drop_relic0", j + 1), _sGroupInfo.strIcon);
              }
              else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("drop_char0", j + 1), _sGroupInfo.strIcon) != null)
              {
                m_CUI.ActiveUI(m_CUI.SbString("drop_char0", j + 1), true);
                m_CUI.EditUISprite(m_CUI.SbString("drop_char0", j + 1), _sGroupInfo.strIcon);
              }
              break;
          }
        }
      }
        
    }

    InitTeamMember();

    DisplayTeamMatch();
    StartCoroutine(InitMonsterScroll(0.0f));
    #region# 8. 챌린지 샵 이동
    m_CUI.ActiveUI(m_CUI.SbString("Btt_shop_challenge_stone"), sMapInfo.eType == stMapInfo.e_Type.challenge);
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_challenge_stone"), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_challenge_stone"), "EH_btn_GoShopChallenge", UIButtonMessage.Trigger.OnClick);

    m_CUI.ActiveUI(m_CUI.SbString("Btt_shop_honor"), sMapInfo.eType == stMapInfo.e_Type.boss);
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_honor"), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_honor"), "EH_btn_GoShopHoner", UIButtonMessage.Trigger.OnClick);

    m_CUI.ActiveUI(m_CUI.SbString("Btt_shop_winner"), sMapInfo.eType == stMapInfo.e_Type.pvp);
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_winner"), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_winner"), "EH_btn_GoShopWinner", UIButtonMessage.Trigger.OnClick);
    #endregion
    #region# 8-2. 합산 보상 획득
    m_CUI.ActiveUI(m_CUI.SbString("Btt_total_point_reward"), sMapInfo.eType == stMapInfo.e_Type.challenge ||
           sMapInfo.eType == stMapInfo.e_Type.boss ||
           sMapInfo.eType == stMapInfo.e_Type.illusion ||
           sMapInfo.eType == stMapInfo.e_Type.time);
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_total_point_reward"), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_total_point_reward"), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
    #endregion
    RefreshNewMark();
    //자동 연출 구현
    CheckChallengeAutoPlay();
  }

  /// <summary>
  /// 자동으로 전투가 가능한지 체크
  /// </summary>
  private void CheckChallengeAutoPlay()
  {
    if (CSingleton<CClient>.Instance.pGameMode.bAutoFire == false)
    {
      return;
    }
    int iSelectMapIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iSelectMapIndex);

    if (sMapInfo.eType == stMapInfo.e_Type.challenge)
    {
        if (m_pTeamInfo.CharacterCount() < 5)
        {
          if (m_CUI.GetUI(m_CUI.SbString("Btt_auto_fomation")) != null)
          {
            EH_btn_AutoFomation(m_CUI.GetUI(m_CUI.SbString("Btt_auto_fomation")).gameObject);
          }
        }

        if (m_CUI.GetUI(m_CUI.SbString("Btt_auto_stage")) != null)
        {
          EH_btn_GoAutoPlay(m_CUI.GetUI(m_CUI.SbString("Btt_auto_stage")).gameObject);
        }
    }
  }

  /// <summary> 팀멤버를 초기화 함 </summary>
  private void InitTeamMember()
  {
    //launch_order_mission/202/202,202
    int iSelectMapIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iSelectMapIndex);

    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType);

    //챌린지나 보스 던전일 경우 해금체크
    if (sMapInfo.eType == stMapInfo.e_Type.challenge || sMapInfo.eType == stMapInfo.e_Type.boss)
    {
      cDungeonSaveInfo pDungeonInfo = pUserInfo.pDungeonChallengeInfo;
      if (sMapInfo.eType == stMapInfo.e_Type.boss)
      {
        pDungeonInfo = pUserInfo.pDungeonBossInfo;
      }
      //팀돌면서 행 가능 여부를 체크함.
      cDungeonSaveInfo.cChar pCharTemp = null;
      for (int i = 0; i < pDungeonInfo.lstChar.Count; i++)
      {
        pCharTemp = pDungeonInfo.lstChar[i];

        if (CheckGoPossibleCharacter(pCharTemp.iIndex , sMapInfo.iIndex) == false)
        {
          cTeamCharacter pTeam = pTeamInfo.GetTeamCharacter(pCharTemp.iIndex);
          if (pTeam != null)
          {
            pTeamInfo.RemoveTeamAuto(pTeam.btSlot);
          }
        }
      }
    }
    #region# 1-3. GoCondition -> 진입조건 체크(원본보다 간소화,남성,여성,원거리,근거리)

    if (sMapInfo.eGoCondition != stMapInfo.e_GoCondition.none)
    {
      CCharacterControl pCharaterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
      List<cTeamCharacter> lstTemp = new List<cTeamCharacter>();
      //팀 캐릭터 리스트
      foreach (byte bKey in pTeamInfo.dicTeamCharacter.Keys)
      {
        lstTemp.Add(pTeamInfo.dicTeamCharacter[bKey]);
      }

      for (int i = 0; i < lstTemp.Count; i++)
      {
        if (CheckGoPossibleCharacter(lstTemp[i].iCharacterIndex, sMapInfo.iIndex) == false)
        {
          cTeamCharacter pTeamCharacter = pTeamInfo.GetTeamCharacter(lstTemp[i].iCharacterIndex);
          if (pTeamCharacter != null)
          {
            pTeamInfo.RemoveTeamAuto(pTeamCharacter.btSlot);
          }
        }
      }
    }
    #endregion
    m_pTeamInfo.Copy(pTeamInfo);
  }
  #endregion
  #region # 최종 합산 보상메뉴로 들어간다.
  private void RefreshNewMark()
  {
        bool bRedDot = false;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        string strType = sMapInfo.eType.ToString();

        if (sMapInfo.eType == stMapInfo.e_Type.challenge || 
            sMapInfo.eType == stMapInfo.e_Type.illusion || 
            sMapInfo.eType == stMapInfo.e_Type.boss ||
            sMapInfo.eType == stMapInfo.e_Type.pvp ||
            sMapInfo.eType == stMapInfo.e_Type.time)
        {
          int iTimeDungeonPoint = 0;
          bool bDied = false;
      
          if(sMapInfo.eType == stMapInfo.e_Type.time)
          {
            strType += sMapInfo.usMapNo.ToString();//이로우 소봊은 맵 인덱스가 있기 때문에 붙여줘야됨. 원본은 공통 맵 인덱스
        
            if (pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count != 0)
            {
              for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count; i++)
              {
                stCardInfo pCard = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].iIndex);
                if (pCard.eGrade == stCardInfo.e_Grade.boss)
                {
                  iTimeDungeonPoint = (int)CDefine.ToHalfAdjust((1.0f - CDefine.CalPercent(pCard.fHP, pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].fHP)) * 100.0f, 0);
                  bDied = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].bDied;
                  break;
                }
              }
            }
          }

          CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
          List<stDropSet> lstDropSet = pItemControl.GetDungeonDropSet(strType);

		  lstDropSet.Sort(CChildPvpMatchUI.SortByOrderDescReward);

          for (int i = 0; i < lstDropSet.Count; i++)
          {
            stDropSet pDropSet = lstDropSet[i];
            if ((sMapInfo.eType == stMapInfo.e_Type.challenge && pDropSet.iCondition <= pUserInfo.iTotalPointChallenge) ||
                (sMapInfo.eType == stMapInfo.e_Type.illusion && pDropSet.iCondition <= pUserInfo.iTotalPointIllusion) ||
                (sMapInfo.eType == stMapInfo.e_Type.boss && pDropSet.iCondition <= pUserInfo.iTotalPointBoss) ||
                (sMapInfo.eType == stMapInfo.e_Type.pvp && pDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint) ||
                (sMapInfo.eType == stMapInfo.e_Type.time && pDropSet.iCondition != 100 && pDropSet.iCondition <= iTimeDungeonPoint) ||
                (sMapInfo.eType == stMapInfo.e_Type.time && pDropSet.iCondition == 100 && bDied == true))
            {
              if (pUserInfo.GetDungeonReward(strType, pDropSet.iIndex) == false)
              {
                bRedDot = true;
                break;
              }
            }
            else
            {
              break;
            }
          }

                if (m_CUI.GetParentActiveUI("new_mark_total_point_reward"))
                {
            m_CUI.ActiveUI("new_mark_total_point_reward" , bRedDot);
                }
        }

  }
  private void EH_btn_Reward(object data)
  {
    if (m_CUI.GetUI("popup_pvp_reward_Panel(Clone)") == null)
    {
      GameObject resPvpReward = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_pvp_reward_Panel"));
      m_CUI.AddDynamicUI(resPvpReward.transform, "Anchor", string.Empty);
      m_CUI.AddPopupUI(resPvpReward.name, EChildID.none);
    }
    m_CUI.EditButtonLinkScript("Btt_close_pvp_reward", m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction("Btt_close_pvp_reward", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

    m_CUI.EditButtonLinkScript("Btt_pvp_reward_all", this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction("Btt_pvp_reward_all", "EH_btn_reward_all", UIButtonMessage.Trigger.OnClick);

    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    switch (sMapInfo.eType)
    {
      case stMapInfo.e_Type.pvp:
        m_CUI.EditUILabelText("txt_my_point_num", m_CUI.InsertComma(pUserInfo.sPvpInfo.iPoint.ToString()));
        break;
      case stMapInfo.e_Type.challenge:
        //UI표시.
          m_CUI.EditUILabelText("popup_pvp_rewart_txt", 20001342);
                m_CUI.EditUILabelText("txt_my_point", 20001341);
        m_CUI.EditUILabelText("txt_my_point_num", m_CUI.InsertComma(pUserInfo.iTotalPointChallenge.ToString()));//코드상으로 증감치 100이거나 100 이하. 
        break;
      case stMapInfo.e_Type.illusion:
          m_CUI.EditUILabelText("popup_pvp_rewart_txt", 20001342);
                m_CUI.EditUILabelText("txt_my_point", 20001341);
        m_CUI.EditUILabelText("txt_my_point_num", m_CUI.InsertComma(pUserInfo.iTotalPointIllusion.ToString()));//코드상으로 증감치 100이거나 100 이하. 
        break;
      case stMapInfo.e_Type.boss:
          m_CUI.EditUILabelText("popup_pvp_rewart_txt", 20001342);
                m_CUI.EditUILabelText("txt_my_point", 20001341);
        m_CUI.EditUILabelText("txt_my_point_num", m_CUI.InsertComma(pUserInfo.iTotalPointBoss.ToString()));//코드상으로 증감치 100이거나 100 이하. 
        break;
      case stMapInfo.e_Type.time:
        {
          m_CUI.EditUILabelText("popup_pvp_rewart_txt", 20001553);
                    m_CUI.EditUILabelText("txt_my_point", 20001554);
          int iTimeDungeonPoint = 0;
          bool bDied = false;
          if (pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count != 0)
          {
            for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count; i++)
            {
              stCardInfo pCard = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].iIndex);
              if (pCard.eGrade == stCardInfo.e_Grade.boss)
              {
                iTimeDungeonPoint = (int)CDefine.ToHalfAdjust((1.0f - CDefine.CalPercent(pCard.fHP, pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].fHP)) * 100.0f, 0);
                bDied = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].bDied;
                break;
              }
            }
          }

          if (iTimeDungeonPoint == 100 && bDied == false)
          {
            m_CUI.EditUILabelText("txt_my_point_num", "99%");
          }
          else
          {
            m_CUI.EditUILabelText("txt_my_point_num", m_CUI.SbString(m_CUI.InsertComma(iTimeDungeonPoint.ToString()), "%"));//코드상으로 증감치 100이거나 100 이하. 
          }
        }

        break;
    }

    m_CUI.ActiveUI("reward_date_set", sMapInfo.eType == stMapInfo.e_Type.pvp || sMapInfo.eType == stMapInfo.e_Type.time);
    //남은 시간 체크.
    UpdateCoolTime(true);
    
    StartCoroutine(InitScrollReward(0.0f));
  }

    public IEnumerator InitScrollReward(float fDelay, bool bForce = false)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_CUI.GetUI("pvp_reward_grid") == null)
        {
            yield break;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        string strType = sMapInfo.eType.ToString();
        if (sMapInfo.eType == stMapInfo.e_Type.time)
        {
            strType += sMapInfo.usMapNo.ToString();//이로우 소봊은 맵 인덱스가 있기 때문에 붙여줘야됨. 원본은 공통 맵 인덱스
        }
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        List<stDropSet> lstDropSet = pItemControl.GetDungeonDropSet(strType);

		lstDropSet.Sort(CChildPvpMatchUI.SortByOrderTopReward);

        int iTimeDungeonPoint = 0;
        bool bDied = false;

        if (sMapInfo.eType == stMapInfo.e_Type.time)
        {
            if (pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count != 0)
            {
                for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count; i++)
                {
                    stCardInfo pCard = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].iIndex);
                    if (pCard.eGrade == stCardInfo.e_Grade.boss)
                    {
                        iTimeDungeonPoint = (int)CDefine.ToHalfAdjust((1.0f - CDefine.CalPercent(pCard.fHP, pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].fHP)) * 100.0f, 0);
                        bDied = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].bDied;
                        break;
                    }
                }
            }
        }
        bool bCheckReward = false;

        m_CUI.UIReuseGridClearItem("pvp_reward_grid");
        for (int i = 0; i < lstDropSet.Count; i++)
        {
          stDropSet pDropSet = lstDropSet[i];
          m_CUI.UIReuseGridAddItem("pvp_reward_grid", new CReuseCellData(i, pDropSet));

#if true// ACCESS BY ONLY UI LOGIC
          if (i < 5 && m_CUI.GetUI(m_CUI.SbString("element_pvp_reward(Clone)" , i)) == null) //인스턴스한 리스트가 없을 경우
          {
            //처리중 예외 상황이 없으려면 전부 1개만 넘어가게 하는게 좋음.
            UIReuseScrollViewCell instanceReuserCell = m_CUI.UIReuseGridGetScrollViewCell("pvp_reward_grid" , i);

            m_CUI.AddDynamicUI(instanceReuserCell.transform , "pvp_reward_grid" , i.ToString());
            instanceReuserCell.SetIndex(i.ToString());
          }
#endif
          if ((sMapInfo.eType == stMapInfo.e_Type.challenge && pDropSet.iCondition <= pUserInfo.iTotalPointChallenge) ||
              (sMapInfo.eType == stMapInfo.e_Type.illusion && pDropSet.iCondition <= pUserInfo.iTotalPointIllusion) ||
              (sMapInfo.eType == stMapInfo.e_Type.boss && pDropSet.iCondition <= pUserInfo.iTotalPointBoss) ||
              (sMapInfo.eType == stMapInfo.e_Type.pvp && pDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint) ||
              (sMapInfo.eType == stMapInfo.e_Type.time && pDropSet.iCondition != 100 && pDropSet.iCondition <= iTimeDungeonPoint) ||
              (sMapInfo.eType == stMapInfo.e_Type.time && pDropSet.iCondition == 100 && bDied == true))
          {
            if (pUserInfo.GetDungeonReward(strType, pDropSet.iIndex) == false)
            {
              bCheckReward = true;
            }
          }
        }

        m_CUI.SetUIButtonEnabled("Btt_pvp_reward_all", bCheckReward);

        m_CUI.UIReuseGridUpdateAllCellData("pvp_reward_grid");
    }

  private void EH_btn_reward_one(object data)
  {
    if (m_CUI.GetUIData(((GameObject)data).name) == null)
    {
      return;
    }


    int btIndex = (int)m_CUI.GetUIData(((GameObject)data).name);
    string name = "_pvp";
    if (m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)", name)) == null)
    {
      GameObject resPopupBuy = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));
      m_CUI.AddDynamicUI(resPopupBuy.transform, "Anchor", name);
      m_CUI.AddPopupUI(resPopupBuy.name, EChildID.none);//ACCESS BY EACH POPUP
    }
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", name), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", name), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", name), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", name), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

    GameObject resIcon = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
    GameObject copyIcon = null;

    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
    CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

    Dictionary<int, int> dicRewardItem = pItemControl.GetStageItem(btIndex);

    #region# 1.인터페이스 상의 아이템 및 재화를 획득함.
    if (dicRewardItem.Count > 0)
    {
      foreach (int iKey in dicRewardItem.Keys)
      {
        pUserInfo.AddItem(iKey, dicRewardItem[iKey]);
      }
    }
    #endregion

    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    string strType = sMapInfo.eType.ToString();
    if (sMapInfo.eType == stMapInfo.e_Type.time)
    {
      strType += sMapInfo.usMapNo.ToString();//이로우 소봊은 맵 인덱스가 있기 때문에 붙여줘야됨. 원본은 공통 맵 인덱스
    }
    pUserInfo.SaveDungeonReward(strType , btIndex);
    CSingleton<CFileControl>.Instance.SaveFile();
    StartCoroutine(InitScrollReward(0.0f, true));

    int curCnt = 0;
    //1.위에 처럼 받는 아이템이 한정되있으면 리스트를 다시 구석.프리팹에 변수에 따라 리스트가 바뀔수 있는
    //구조면 리스트를 돌면서 미인스턴스 되어있으면 유지하고. 또 가변하게 될 경우 해당 로직을 이어줌. CSingletonUI 새로운 UI가 생길 경우 해당 UI에 대한 연출.
    #region# 2.인터페이스 상에 세부 목록 분류 체크.
    foreach (int iKey in dicRewardItem.Keys)
    {
      if (m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", curCnt)) == null)//인스턴스한 리스트가 없을 경우
      {
        copyIcon = Instantiate(resIcon);
        m_CUI.AddDynamicUI(copyIcon.transform, m_CUI.SbString("item_receive_grid", name), curCnt.ToString());
      }
      CItem.e_Type eType = pItemControl.GetItemType(iKey);
      /** 공통 type 리스트 정리부분*/
      m_CUI.ActiveUI(m_CUI.SbString("receive_grade", curCnt), eType == CItem.e_Type.rune);
      #region# 아이템 버튼 연결.
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", curCnt), m_CUI, UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", curCnt), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
      m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", curCnt), iKey, UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", curCnt), m_CUI, UIButtonMessage.Trigger.OnRelease);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", curCnt), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
      m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", curCnt), iKey, UIButtonMessage.Trigger.OnRelease);
      #endregion
      //UI타입에 따라 아이템 rune,material,etc
      for (byte i = 0; i < 6; i++)
      {
        m_CUI.ActiveUI(m_CUI.SbString("receive_image_", i, curCnt), i == (byte)eType);
      }
      switch (eType)
      {
        case CItem.e_Type.rune:
          stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", curCnt), sRuneInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sRuneInfo.iCodeName);
          m_CUI.EditUISprite(m_CUI.SbString("receive_grade", curCnt), m_CUI.SbString("rarity_", (byte)sRuneInfo.eGrade));
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));
          break;
        case CItem.e_Type.material:
          stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", curCnt), sMaterialInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sMaterialInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade));
          break;
        case CItem.e_Type.etc:
          stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", curCnt), sEtcInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sEtcInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));
          break;
        case CItem.e_Type.part:
          stPartInfo sPartInfo = pItemControl.GetPartInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", curCnt), sPartInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sPartInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));
          break;
        case CItem.e_Type.relic:
          stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", curCnt), sRelicInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sRelicInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));
          break;
        case CItem.e_Type.character:
          stItemChaInfo sChaeterItemInfo = pItemControl.GetItemChaInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", curCnt), sChaeterItemInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sChaeterItemInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sChaeterItemInfo.btGrade));
          break;
      }
      m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", curCnt), m_CUI.SbString("x" , m_CUI.InsertComma(dicRewardItem[iKey].ToString())));

      curCnt++;
    }
    #endregion
    //830
    #region# 3. 오브젝트 포지션 재정렬.
    //842 
    m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", name), 0.0f));
    m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", name), true);
    #endregion
    #region# 4. 레드닷 및 연출 처리.
    CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
    pSoundControl.Play("fx_Get_item");
    //원본은 연출 후 자동 나가기.
    CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
    
    if(CSingletonMono<CChildDungeonUI>.Instance != null)
    {
      CSingletonMono<CChildDungeonUI>.Instance.Start();
    }
    if (CSingletonMono<CChildTimeDungeonUI>.Instance != null)
    {
      CSingletonMono<CChildTimeDungeonUI>.Instance.Start();
    }
    RefreshNewMark();
    #endregion

  }
  private void EH_btn_reward_all(object data)
  {
    string name = "_pvp";
    if (m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)", name)) == null)
    {
      GameObject resPopupBuy = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));
      m_CUI.AddDynamicUI(resPopupBuy.transform, "Anchor", name);
      m_CUI.AddPopupUI(resPopupBuy.name, EChildID.none);//ACCESS BY EACH POPUP
    }
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", name), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", name), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", name), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", name), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

    GameObject resIcon = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
    GameObject copyIcon = null;

    //1. 인터페이스 상의 아이템 및 재화를 획득함.
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
    CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    string strType = sMapInfo.eType.ToString();
    if (sMapInfo.eType == stMapInfo.e_Type.time)
    {
      strType += sMapInfo.usMapNo.ToString();//이로우 소봊은 맵 인덱스가 있기 때문에 붙여줘야됨. 원본은 공통 맵 인덱스
    }
    CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

    List<stDropSet> lstDropSet = pItemControl.GetDungeonDropSet(strType);

		lstDropSet.Sort(CChildPvpMatchUI.SortByOrderDescReward);

    int iTimeDungeonPoint = 0;
    bool bDied = false;

    if (sMapInfo.eType == stMapInfo.e_Type.time)
    {
      if (pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count != 0)
      {
        for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count; i++)
        {
          stCardInfo pCard = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].iIndex);
          if (pCard.eGrade == stCardInfo.e_Grade.boss)
          {
            iTimeDungeonPoint = (int)CDefine.ToHalfAdjust((1.0f - CDefine.CalPercent(pCard.fHP, pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].fHP)) * 100.0f, 0);
            bDied = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].bDied;
            break;
          }
        }
      }
    }

    Dictionary<int, int> dicTotalRewardItem = new Dictionary<int, int>();
    for (int i = 0; i < lstDropSet.Count; i++)
    {
      stDropSet pDropSet = lstDropSet[i];
      if ((sMapInfo.eType == stMapInfo.e_Type.challenge && pDropSet.iCondition <= pUserInfo.iTotalPointChallenge) ||
          (sMapInfo.eType == stMapInfo.e_Type.illusion && pDropSet.iCondition <= pUserInfo.iTotalPointIllusion) ||
          (sMapInfo.eType == stMapInfo.e_Type.boss && pDropSet.iCondition <= pUserInfo.iTotalPointBoss) ||
          (sMapInfo.eType == stMapInfo.e_Type.pvp && pDropSet.iCondition <= pUserInfo.sPvpInfo.iPoint) ||
          (sMapInfo.eType == stMapInfo.e_Type.time && pDropSet.iCondition != 100 && pDropSet.iCondition <= iTimeDungeonPoint) ||
          (sMapInfo.eType == stMapInfo.e_Type.time && pDropSet.iCondition == 100 && bDied == true))
      {
        if (pUserInfo.GetDungeonReward(strType, pDropSet.iIndex) == false)
        {
          pUserInfo.SaveDungeonReward(strType , pDropSet.iIndex);
          Dictionary<int, int> dicStage = pItemControl.GetStageItem((int)pDropSet.iIndex);
          foreach (int iKey in dicStage.Keys)
          {
            if (dicTotalRewardItem.ContainsKey(iKey))
            {
              dicTotalRewardItem[iKey] += dicStage[iKey];
            }
            else
            {
              dicTotalRewardItem.Add(iKey, dicStage[iKey]);
            }
          }
        }

      }
      else
      {
        break;
      }
    }

    if (dicTotalRewardItem.Count > 0)
    {
      foreach (int iKey in dicTotalRewardItem.Keys)
      {
        pUserInfo.AddItem(iKey, dicTotalRewardItem[iKey]);
      }
    }

    CSingleton<CFileControl>.Instance.SaveFile();
    StartCoroutine(InitScrollReward(0.0f, true));

    int curCnt = 0;
    //1.위에 처럼 받는 아이템이 한정되있으면 리스트를 다시 구석.프리팹에 변수에 따라 리스트가 바뀔수 있는
    //구조면 리스트를 돌면서 미인스턴스 되어있으면 유지하고. 또 가변하게 될 경우 해당 로직을 이어줌. CSingletonUI 새로운 UI가 생길 경우 해당 UI에 대한 연출.
    foreach (int iKey in dicTotalRewardItem.Keys)
    {
      if (m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", curCnt)) == null)//인스턴스한 리스트가 없을 경우
      {
        copyIcon = Instantiate(resIcon);
        m_CUI.AddDynamicUI(copyIcon.transform, m_CUI.SbString("item_receive_grid", name), curCnt.ToString());
      }
      CItem.e_Type eType = pItemControl.GetItemType(iKey);
      /** 공통 type 리스트 정리부분*/
      m_CUI.ActiveUI(m_CUI.SbString("receive_grade", curCnt), eType == CItem.e_Type.rune);
      #region# 아이템 버튼 연결.
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", curCnt), m_CUI, UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", curCnt), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
      m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", curCnt), iKey, UIButtonMessage.Trigger.OnPress);
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", curCnt), m_CUI, UIButtonMessage.Trigger.OnRelease);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", curCnt), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
      m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", curCnt), iKey, UIButtonMessage.Trigger.OnRelease);
      #endregion
      //UI타입에 따라 아이템 rune,material,etc
      for (byte i = 0; i < 6; i++)
      {
        m_CUI.ActiveUI(m_CUI.SbString("receive_image_", i, curCnt), i == (byte)eType);
      }
      switch (eType)
      {
        case CItem.e_Type.rune:
          stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", curCnt), sRuneInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sRuneInfo.iCodeName);
          m_CUI.EditUISprite(m_CUI.SbString("receive_grade", curCnt), m_CUI.SbString("rarity_", (byte)sRuneInfo.eGrade));
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));
          break;
        case CItem.e_Type.material:
          stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", curCnt), sMaterialInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sMaterialInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade));
          break;
        case CItem.e_Type.etc:
          stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", curCnt), sEtcInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sEtcInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));
          break;
        case CItem.e_Type.part:
          stPartInfo sPartInfo = pItemControl.GetPartInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", curCnt), sPartInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sPartInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));
          break;
        case CItem.e_Type.relic:
          stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", curCnt), sRelicInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sRelicInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));
          break;
        case CItem.e_Type.character:
          stItemChaInfo sChaeterItemInfo = pItemControl.GetItemChaInfo(iKey);
          m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", curCnt), sChaeterItemInfo.strIcon);
          m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", curCnt), sChaeterItemInfo.iCodeName);
          m_CUI.SetColor(m_CUI.SbString("receive_rarity", curCnt), pAdvanceControl.GetMasteryColor(sChaeterItemInfo.btGrade));
          break;
      }
      m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", curCnt), m_CUI.SbString("x" , m_CUI.InsertComma(dicTotalRewardItem[iKey].ToString())));

      curCnt++;
    }
    //10.28 select slot 1. 리스트 재정렬.
    m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", name), 0.0f));
    m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", name), true);

    CSoundControl pSoundControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL) as CSoundControl;
    pSoundControl.Play("fx_Get_item");
    //원본은 연출 후 자동 나가기.
    CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

    if (CSingletonMono<CChildDungeonUI>.Instance != null)
    {
      CSingletonMono<CChildDungeonUI>.Instance.Start();
    }
    if (CSingletonMono<CChildTimeDungeonUI>.Instance != null)
    {
      CSingletonMono<CChildTimeDungeonUI>.Instance.Start();
    }
    //보상 확인 할 것이 없으면 레드닷 해제
    RefreshNewMark();
  }
  #endregion

#region # 9. 규칙 및 수정 드랍몹 몬스터 얼굴 생성, 스크롤뷰에 의한 생성.
  IEnumerator InitMonsterScroll(float fDelay)
  {
    yield return new WaitForSeconds(fDelay);

    if (m_CUI.GetUI("monster_list_grid") == null)
    {
      yield break;
    }
    //초기화
    GameObject resIcon = (GameObject)ResourceSwitcher.Load("Prefabs/UI/monster_list_element");
    GameObject newColume = null;

    int iIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iIndex);

    List<string> lstMonsterBoss = new List<string>();
    List<string> lstMonsterNormal =  new List<string>();

    if (sMapInfo.eType == stMapInfo.e_Type.challenge)
    {
      //다이나믹하게 바꿔도됨. 맵인덱스 체계를 확인함
      stMonsterImage sMonsterImage = pMapControl.GetMonsterImage(5000000 + CSingleton<CClient>.Instance.pGameMode.iSelectRound);
      lstMonsterBoss.AddRange(sMonsterImage.lstMonsterBoss);
      lstMonsterNormal.AddRange(sMonsterImage.lstMonsterNormal);
    }
    else if(sMapInfo.eType == stMapInfo.e_Type.pvp)
    {
            CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;

            cPvpRank pPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

      for (int i = 0; i < pPvpRank.lstCharacter.Count; i++)
      {
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pPvpRank.lstCharacter[i].iCharacterIndex);
        lstMonsterBoss.Add(sCharacterInfo.strIcon);
      }
    }
    else
    {
      lstMonsterBoss.AddRange(sMapInfo.lstMonsterBoss);
      lstMonsterNormal.AddRange(sMapInfo.lstMonsterNormal);
    }

    for(int i = 0; i < lstMonsterBoss.Count; i ++)
    {
      if (m_CUI.GetUI(m_CUI.SbString("monster_list_element(Clone)", i)) == null)//인스턴스한 리스트가 없을 경우
      {
        newColume = Instantiate(resIcon);
        m_CUI.AddDynamicUI(newColume.transform, "monster_list_grid", i.ToString());
      }

      m_CUI.ActiveUI(m_CUI.SbString("mon_text", i), true);//보스 연출 있는지 없는지.
      m_CUI.EditUISprite(m_CUI.SbString("mon_image", i), lstMonsterBoss[i]);
    }

    for (int i = 0; i < lstMonsterNormal.Count; i++)
    {
      int iSlot = lstMonsterBoss.Count + i;
      if (m_CUI.GetUI(m_CUI.SbString("monster_list_element(Clone)", iSlot)) == null)//인스턴스한 리스트가 없을 경우
      {
        newColume = Instantiate(resIcon);
        m_CUI.AddDynamicUI(newColume.transform, "monster_list_grid", iSlot.ToString());
      }
      m_CUI.ActiveUI(m_CUI.SbString("mon_text", iSlot), false);//보스 연출 있는지 없는지.
      m_CUI.EditUISprite(m_CUI.SbString("mon_image", iSlot), lstMonsterNormal[i]);
      m_CUI.SetColor(m_CUI.SbString("mon_boss_line", iSlot), Color.white);
    }

    m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("monster_list_panel", 0.0f));
    m_CUI.SetUIGridRepositionNow("monster_list_grid", true);
  }

#endregion
  #region# 4.파티 초기화,로그인 세팅 값 가져옴, 몬스터 얼굴
  /// <summary> 진입 가능한 캐릭터 수 </summary>
  /// <returns>진입 가능한 캐릭터 수</returns>
  public static int TotalCheckGoPossibleCharacter(int iMapIndex)
  {
    int iCount = 0;
    CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
    for (int i = 0; i < pCharacterControl.GetCharacterCount(); i++)
    {
      stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(i);

      if (sCharacterInfo.bActive == false)
      {
        continue;
      }

      if (CheckGoPossibleCharacter(sCharacterInfo.iIndex , iMapIndex))
      {
        iCount++;
      }
    }
    return iCount;
  }
  /// <summary> 캐릭터 진입 가능 여부 </summary>
  /// <returns>true/false</returns>
  public static bool CheckGoPossibleCharacter(int iCharacter , int iMapIndex)
  {
    CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iMapIndex);
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

    if (pUserInfo.CheckCharacter(iCharacter) == false)
    {
      return false;
    }

    if (sMapInfo.eType == stMapInfo.e_Type.challenge)
    {
      cDungeonSaveInfo.cChar pCharInfo = pUserInfo.pDungeonChallengeInfo.GetChar(iCharacter);

      if (pCharInfo != null)
      {
        if (pCharInfo.bDied)
        {
          return false;
        }
      }
    }
    else if (sMapInfo.eType == stMapInfo.e_Type.boss)
    {
      cDungeonSaveInfo.cChar pCharInfo = pUserInfo.pDungeonBossInfo.GetChar(iCharacter);
      if (pCharInfo != null)
      {
        return false;
      }
    }
    if (sMapInfo.eGoCondition != stMapInfo.e_GoCondition.none)
    {
      stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacter);

      switch (sMapInfo.eGoCondition)
      {
        case stMapInfo.e_GoCondition.male:
          if (sCharacterInfo.eGender == stCharacterInfo.e_Gender.female)
          {
            return false;
          }
          break;
        case stMapInfo.e_GoCondition.female:
          if (sCharacterInfo.eGender == stCharacterInfo.e_Gender.male)
          {
            return false;
          }
          break;
        case stMapInfo.e_GoCondition.melee:
          if (sCharacterInfo.eUIType == stCardInfo.e_AttackType.range ||
              sCharacterInfo.eUIType == stCardInfo.e_AttackType.mage)
          {
            return false;
          }
          break;
        case stMapInfo.e_GoCondition.range:
          if (sCharacterInfo.eUIType == stCardInfo.e_AttackType.melee)
          {
            return false;
          }
          break;
      }
    }
    return true;
  }
  #endregion
  #region#4-8. 파티 교정.
  void EH_btn_SetFomation(object data)
  {
    m_strIndex = "formation";//이녀석은 같은 값으로 유지하되 닫을때에 초기화 시켜줌., 또는 EditButtonLink Function의 name에 넣어줌.
    if (m_CUI.GetUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)" , m_strIndex)) == null)
    {
      GameObject resTeamFormation = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_challenge_formation"));
      m_CUI.AddDynamicUI(resTeamFormation.transform, "Anchor" , m_strIndex);
      m_CUI.AddPopupUI(resTeamFormation.name, EChildID.none);//ACCESS BY EACH POPUP
    }

    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_formation_setting_set" , m_strIndex), this , UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_formation_setting_set" , m_strIndex), "EH_btn_CloseFormationUI" , UIButtonMessage.Trigger.OnClick);
    ///세이브 버튼, 원본은 다른부분과 합침.
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_save_formation", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_save_formation", m_strIndex), "EH_btn_SaveFormation", UIButtonMessage.Trigger.OnClick);
    /// Button_2_DC_up
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_formation", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_formation", m_strIndex), "EH_btn_AutoFomation", UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_buff", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_buff", m_strIndex), "EH_btn_goTeamBuff", UIButtonMessage.Trigger.OnClick);
    /// 서버로 부터 캐릭터를 긁어 옴.
    DisplayTeamMatch();
  }
	#region# 4-2.파티 선정.
  public static int SortByOrderAutoFomation(CCharacter a, CCharacter b)
  {
    return b.iCalcPower - a.iCalcPower + a.sCharacterInfo.iOrder - b.sCharacterInfo.iOrder;
  }

  void EH_btn_AutoFomation(object data)
  {
    m_pPrevTeamInfo.Reset();
    m_pPrevTeamInfo.Copy(m_pTeamInfo);
    m_pTeamInfo.Reset();


    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    List<CCharacter> lstCharacter = new List<CCharacter>();
    CCharacter sCharacter = null;
    for (int i = 0; i < pUserInfo.lstCharacter.Count; i++)
    {
      sCharacter = pUserInfo.lstCharacter[i];
      if (CheckGoPossibleCharacter(sCharacter.iCharacterIndex, sMapInfo.iIndex))
      {
        lstCharacter.Add(sCharacter);
      }
    }
    lstCharacter.Sort(SortByOrderAutoFomation);

    if (((GameObject)data).name == "Btt_auto_fomation")
    {
      m_strIndex = string.Empty;
    }
    for (int i = 0; i < lstCharacter.Count; i++)
    {
      if(m_pTeamInfo.CharacterCount() < 5)
      {
        sCharacter = lstCharacter[i];
        m_pTeamInfo.AddTeamCharacter(sCharacter.iCharacterIndex, 0);
        cTeamCharacter pTeamCharacter = m_pTeamInfo.GetTeamCharacter(sCharacter.iCharacterIndex);
        if (pTeamCharacter != null && m_pPrevTeamInfo.IsSameCharacter(pTeamCharacter) == false)
        {
          m_CUI.AddImpactUI(m_CUI.SbString("team_slot", pTeamCharacter.btSlot + 1 , m_strIndex));
        }
      }
    }
    if (m_pTeamInfo.CharacterCount() == 0)
    {
      CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
      CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

      pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20001213));
    }

    DisplayTeamMatch();
  }
  #endregion
  #region# 6.선정된 캐릭터를 재테가 아닌 서버로부터 스크롤뷰와 연결하여 리스트를 가져옴.
  void DisplayTeamMatch()
  {
    CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;

    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    #region# 상단 슬롯 5칸.
    for (byte i = 0; i < 5; i++)
    {
      if (m_pTeamInfo.dicTeamCharacter.ContainsKey(i))
      {
        //서버에서 가져온 캐릭터 정보.
        CCharacter sCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[i].iCharacterIndex);

        m_CUI.ActiveUI(m_CUI.SbString("team_slot", i + 1, m_strIndex), true);

        /** 세로 스프라이트 */
        m_CUI.EditUISprite(m_CUI.SbString("slot_image0", i + 1, m_strIndex), sCharacter.sCharacterInfo.strIcon);
        //레벨 표시.0첫번째 슬롯 레벨. level
        m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_Lv0", i + 1, m_strIndex), m_CUI.SbString("Lv.", sCharacter.sLevel));
        //별6등급, 성급 별표시.
        for (byte j = 1; j < 8; j++)
        {
          m_CUI.ActiveUI(m_CUI.SbString("slot_star0", i + 1, "_0", j, m_strIndex), sCharacter.btGrade >= j);
        }
        //125 하단라인.
        m_CUI.SetColor(m_CUI.SbString("slot_rarity_line_0", i + 1, m_strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btMastery));

        //슬롯버튼에 연결을 시킴.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("team_slot", i + 1, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("team_slot", i + 1, m_strIndex), "EH_btn_team_discard", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("team_slot", i + 1, m_strIndex), m_pTeamInfo.dicTeamCharacter[i].btSlot, UIButtonMessage.Trigger.OnClick);

        if (sCharacter.btMasterRank > 0)
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), true);
          m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), m_CUI.SbString("+", sCharacter.btMasterRank));
          m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btMastery));
        }
        else
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity0", i + 1, m_strIndex), false);
        }
        //000값도 일단 가져옴, cDungeonSaveInfo 가져와서 체력 Percentage 비율 
        float fTemp = 1.0f;
        //챌린지, 보스 던전일 경우에만 표시
        if (sMapInfo.eType == stMapInfo.e_Type.challenge)
        {
          cDungeonSaveInfo.cChar pCharInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonChallengeInfo.GetChar(sCharacter.iCharacterIndex);

          if (pCharInfo != null && sCharacter != null)
          {
            fTemp = CDefine.CalPercent(sCharacter.GetMainPlayer().fMaxHP, pCharInfo.fHP);//그냥 체력 비율임.
          }
        }
        else if (sMapInfo.eType == stMapInfo.e_Type.boss)
        {
          cDungeonSaveInfo.cChar pCharInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonBossInfo.GetChar(sCharacter.iCharacterIndex);

          if (pCharInfo != null && sCharacter != null)
          {
            fTemp = CDefine.CalPercent(sCharacter.GetMainPlayer().fMaxHP, pCharInfo.fHP);
          }
        }
        m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_hp_bar" , i + 1 , m_strIndex), fTemp);
      }
      else
      {
        m_CUI.ActiveUI(m_CUI.SbString("team_slot", i + 1, m_strIndex), false);
      }
    }
    #endregion
    #region# 텍스트 전투력 합산
    m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num", m_strIndex), m_CUI.InsertComma(m_pTeamInfo.CalcTeamPower(CSingleton<CClient>.Instance.pUser.pUserInfo).ToString()));
    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_save_formation", m_strIndex), m_pTeamInfo.dicTeamCharacter.Count > 0 && CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo) == false);
    #endregion
    m_CUI.ActiveUI(m_CUI.SbString("txt_team_buff", m_strIndex) , false);
    #region# 스크롤뷰 리시트
    // 기존 리소스 프리팹에 넣어줌. 원본은 팀전 밸런스로 생성됨.
    //원본은 펫도 표시 해주게 되어있는데 인게임에도 나오는게 아니여서 목록에서 표시 해주지 않음.
    //팀전버프 미흡함.

    StartCoroutine(InitScroll(0.0f));
    #endregion
  }
	#endregion
  #region# 6-1. 스크롤 정렬 조건을 수정으로 보임 program권한에 의해 만들어질 가능성이 있음.
  public static int SortByOrder(stCharacterInfo a, stCharacterInfo b)
  {
    int aHadScore = 0;
    int bHadScore = 0;
    int aPossScore = 0;
    int bPossScore = 0;
    int aPowerScore = 0;
    int bPowerScore = 0;

    if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(a.iIndex))
    { aHadScore = 10000000; }
    if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(b.iIndex))
    { bHadScore = 10000000; }

    if (CChildChallengeReadyUI.CheckGoPossibleCharacter(a.iIndex, CSingleton<CClient>.Instance.pGameMode.iSelectMap))
    {
      aPossScore = 1000000;

      CCharacter sCharacterA = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(a.iIndex);
      aPowerScore = sCharacterA.iCalcPower * 10;
    }
    if (CChildChallengeReadyUI.CheckGoPossibleCharacter(b.iIndex, CSingleton<CClient>.Instance.pGameMode.iSelectMap))
    {
      bPossScore = 1000000;

      CCharacter sCharacterB = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(b.iIndex);
      bPowerScore = sCharacterB.iCalcPower * 10;
    }

    return a.iOrder - b.iOrder - (aHadScore - bHadScore) - (aPossScore - bPossScore) - (aPowerScore - bPowerScore);
  }
	#endregion
  #region# 6-2. 캐릭터 리스트 초기화
  IEnumerator InitScroll(float fDelay)
  {
    yield return new WaitForSeconds(fDelay);

    if (m_CUI.GetUI(m_CUI.SbString("select_formation_cha_grid" , m_strIndex)) == null)
    {
      yield break;
    }
    //초기화
    GameObject resIcon = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_dungeon_challenge_item");
    GameObject newColume = null;
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
    CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    //default
    m_lstCharacterInfo.Clear();
    foreach (int iKey in pCharacterControl.dicCharacterInfo.Keys)
    {
      if (pCharacterControl.dicCharacterInfo[iKey].bActive == false)//원본처럼 캐릭터 1~100 A~지금까지 있지만 
      {
        continue;
      }
      m_lstCharacterInfo.Add(pCharacterControl.dicCharacterInfo[iKey]);//차후 낮은 정렬순으로 보여줄 수 있게 끔 만들어줌.
    }
    //정렬조건
    m_lstCharacterInfo.Sort(SortByOrder);

    #region# 1-1. 테이블 상 1~100 캐릭터 정렬, 리스트 작업은 스크롤 프리팹 3*3칸 크기 만큼 하드 리시트 체크 방식.
    //reuse + grid = scroll
    //10024 루틴
    int iTotalCount = 0;
    int iRecordCount = 0;
    int iColumCount = 0;
    for (int i = 0; i < m_lstCharacterInfo.Count; i++)
    {
      if (iTotalCount % 5 == 0)
      {
        iRecordCount++;
        iColumCount = 0;

        if (m_CUI.GetUI(m_CUI.SbString("demong3_dungeon_challenge_cha_slot(Clone)" , iRecordCount)) == null)//인스턴스한 리스트가 없을 경우
        {
          GameObject resSlot = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_dungeon_challenge_cha_slot"));
          m_CUI.AddDynamicUI(resSlot.transform, m_CUI.SbString("select_formation_cha_grid" , m_strIndex), m_CUI.SbString(iRecordCount ,m_strIndex));
        }

      }
      iTotalCount++;
      iColumCount++;

      stCharacterInfo sCharacterInfo = m_lstCharacterInfo[i];
      int iCharacterIndex = sCharacterInfo.iIndex;

      if (m_CUI.GetUI(m_CUI.SbString("demong3_dungeon_challenge_item(Clone)" , iCharacterIndex , m_strIndex)) == null)//인스턴스한 리스트가 없을 경우
      {
        newColume = Instantiate(resIcon);
        m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot" , iColumCount - 1 , iRecordCount , m_strIndex), m_CUI.SbString(iCharacterIndex , m_strIndex));
      }
      //클릭 이미지.
      m_CUI.EditUISprite(m_CUI.SbString("team_item_image" , iCharacterIndex , m_strIndex), sCharacterInfo.strIcon);
      //999 hp도 가져옴.
      float fTemp = 1.0f;
      //챌린지, 보스 던전일 경우에만 표시
      if (sMapInfo.eType == stMapInfo.e_Type.challenge)
      {
        cDungeonSaveInfo.cChar pCharInfo = pUserInfo.pDungeonChallengeInfo.GetChar(sCharacterInfo.iIndex);

        if (pCharInfo != null)
        {
          CCharacter sCharacter = pUserInfo.GetCharacter(sCharacterInfo.iIndex);

          if (sCharacter != null)
          {
            fTemp = CDefine.CalPercent(sCharacter.GetMainPlayer().fMaxHP, pCharInfo.fHP);
          }
        }
      }
      else if (sMapInfo.eType == stMapInfo.e_Type.boss)
      {
        cDungeonSaveInfo.cChar pCharInfo = pUserInfo.pDungeonBossInfo.GetChar(sCharacterInfo.iIndex);

        if (pCharInfo != null)
        {
          CCharacter sCharacter = pUserInfo.GetCharacter(sCharacterInfo.iIndex);

          if (sCharacter != null)
          {
            fTemp = CDefine.CalPercent(sCharacter.GetMainPlayer().fMaxHP, pCharInfo.fHP);
          }
        }
      }
      m_CUI.EditUISpriteFillAmount(m_CUI.SbString("uisprite_item_hp_bar", iCharacterIndex, m_strIndex), fTemp);

      /* 버튼 타입과 포지션*/
      m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_Character" , iCharacterIndex , m_strIndex) , CheckGoPossibleCharacter(sCharacterInfo.iIndex, sMapInfo.iIndex));
      //이벤트 연결
      m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character" , iCharacterIndex , m_strIndex), this, UIButtonMessage.Trigger.OnClick);
      m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character" , iCharacterIndex , m_strIndex), "EH_btn_team_select", UIButtonMessage.Trigger.OnClick);
      m_CUI.SetUIData(m_CUI.SbString("Btt_Character" , iCharacterIndex , m_strIndex), iCharacterIndex, UIButtonMessage.Trigger.OnClick);

      /* 영입전 */
      //선택 체크 박스
      m_CUI.ActiveUI(m_CUI.SbString("team_item_select", iCharacterIndex , m_strIndex), false);
      //체크 이미지
      m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iCharacterIndex , m_strIndex), false);
      //휴식 표시 초기화
      m_CUI.ActiveUI(m_CUI.SbString("team_item_rest_set", iCharacterIndex , m_strIndex), false);

      //1. 캐릭터 영입이되어 있으면->레벨 부터~일반 구조 소유하고 있는 캐릭터 일 경우.
      if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex))
      {
        // Lv01  levl text 설정
        CCharacter sCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);

        m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv", iCharacterIndex, m_strIndex), true);
        m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", iCharacterIndex, m_strIndex), m_CUI.SbString("Lv.", sCharacter.sLevel));
        //별타입, grade
        for (byte j = 1; j < 8; j++)
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_star",j, iCharacterIndex, m_strIndex), sCharacter.btGrade >= j);  //슬롯 마다 성급 강화 정도를 표시함.
          if (sCharacter.btGrade >= j)
          {
            m_CUI.SetColor(m_CUI.SbString("team_item_star", j, iCharacterIndex, m_strIndex), Color.white);
          }
        }
        //이미 진행된 던전에 들어갈려고 할 경우(입장 불가)
        if (CheckGoPossibleCharacter(sCharacterInfo.iIndex, sMapInfo.iIndex))
        {
          m_CUI.SetColor(m_CUI.SbString("team_item_image", iCharacterIndex, m_strIndex), Color.white);
        }
        else
        {
          m_CUI.SetColor(m_CUI.SbString("team_item_image", iCharacterIndex, m_strIndex), Color.gray);
          if (sMapInfo.eType != stMapInfo.e_Type.illusion)
          {
            m_CUI.ActiveUI(m_CUI.SbString("team_item_rest_set",iCharacterIndex , m_strIndex), true);
          }
        }

        //선택 체크 //20161220;
        bool bCheckTeam = m_pTeamInfo.CheckTeam(iCharacterIndex);
        m_CUI.ActiveUI(m_CUI.SbString("team_item_select", iCharacterIndex, m_strIndex), bCheckTeam);
        m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iCharacterIndex, m_strIndex), bCheckTeam);
        //151
        //슬롯에 대한 라인.
        m_CUI.SetColor(m_CUI.SbString("team_rarity_line", iCharacterIndex, m_strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btMastery));

        //19 puls 영문
        if (sCharacter.btMasterRank > 0)
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), true);
          m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), m_CUI.SbString("+", sCharacter.btMasterRank));
          m_CUI.SetColor(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), pAdvanceControl.GetMasteryColor(sCharacter.btMastery));
        }
        else
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), false);
        }
      }
      else//161 캐릭터 영입 전 상태.
      {
        m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_lv", iCharacterIndex, m_strIndex), false);

        m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_rarity", iCharacterIndex, m_strIndex), false);

        for (byte j = 1; j < 8; j++)
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_star", j,iCharacterIndex, m_strIndex), sCharacterInfo.btMinimunRank >= j);
          if (sCharacterInfo.btMinimunRank >= j)
          {
            m_CUI.SetColor(m_CUI.SbString("team_item_star", j, iCharacterIndex, m_strIndex), Color.gray);
          }
        }

        m_CUI.SetColor(m_CUI.SbString("team_item_image", iCharacterIndex, m_strIndex), Color.gray);
      }
    }
    #endregion


    #region# 3.초기화 확인 및 레이아웃 재정렬 초기 큐타임 세팅
    UpdateResetTime(true);
    m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_pvp_cha_Panel", m_strIndex), 0.0f));
    m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_formation_cha_grid" , m_strIndex), true);
    #endregion
  }
  void UpdateResetTime(bool bForce = false)
  {
    if (m_fUpdateResetTime < Time.unscaledTime || bForce)
    {
      m_fUpdateResetTime = Time.unscaledTime + 1.0f;

      CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
      stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
      if (sMapInfo.eType == stMapInfo.e_Type.illusion)
      {
        return;
      }
      //서버 타임 받아옴.
      System.DateTime CurrentServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

      //날짜를 문자열화하여 서버 시간에 +1일 자정을 만들어 넣어줌.
      long iResetTime;
      System.DateTime date = CurrentServerTime.AddDays(1);
      iResetTime = long.Parse(date.ToString("yyyyMMdd")) * 1000000;
      System.DateTime iResetTimeCheck = System.DateTime.ParseExact(iResetTime.ToString(), "yyyyMMddHHmmss", null);
      //X-[년,월,일,시,분,초]의 차를 TimeSpan에 넣어줌.
      System.TimeSpan remainingTime = iResetTimeCheck - CurrentServerTime;

      string strHour = remainingTime.Hours.ToString();
      if (strHour.Length == 1)
      {
        strHour = "0" + strHour;
      }
      string strMinute = remainingTime.Minutes.ToString();
      if (strMinute.Length == 1)
      {
        strMinute = "0" + strMinute;
      }
      string strSeconds = remainingTime.Seconds.ToString();
      if (strSeconds.Length == 1)
      {
        strSeconds = "0" + strSeconds;
      }

      CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
      CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
      int iTotalCount = 0;
      int iRecordCount = 0;
      int iColumCount = 0;
      for (int i = 0; i < m_lstCharacterInfo.Count; i++)
      {
        if (iTotalCount % 5 == 0)
        {
          iRecordCount++;
          iColumCount = 0;
        }
        iTotalCount++;
        iColumCount++;

        stCharacterInfo sCharacterInfo = m_lstCharacterInfo[i];
        int iCharacterIndex = sCharacterInfo.iIndex;
        #region# 4.휴식 체크 확인.
        //캐릭터의 경우 1~100까지 테이블 상으로 확포하고 있으나 현재 입수한 캐릭터만 휴식 정보를 따름.
        m_CUI.ActiveUI(m_CUI.SbString("team_item_rest_set" , iCharacterIndex , m_strIndex), false);

        //20161206 유저가 가지고 있는 캐릭터에 대한 정보만 체크 해줌.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex) && CheckGoPossibleCharacter(sCharacterInfo.iIndex, sMapInfo.iIndex) == false)
        {
          m_CUI.ActiveUI(m_CUI.SbString("team_item_rest_set" , iCharacterIndex , m_strIndex), true);

          if (remainingTime.Days != 0)
          {
            m_CUI.EditUILabelText(m_CUI.SbString("team_item_rest_time" , iCharacterIndex , m_strIndex), m_CUI.SbString(remainingTime.Days, "d ", strHour, ":", strMinute, ":", strSeconds));
          }
          else if (remainingTime.Hours != 0)
          {
            m_CUI.EditUILabelText(m_CUI.SbString("team_item_rest_time", iCharacterIndex, m_strIndex), m_CUI.SbString(strHour, ":", strMinute, ":", strSeconds));
          }
          else
          {
            m_CUI.EditUILabelText(m_CUI.SbString("team_item_rest_time" , iCharacterIndex , m_strIndex), m_CUI.SbString(strMinute, ":", strSeconds));
          }
        }
        #endregion
      }
    }
  }
  #endregion

  #region# 0. 쿨타임
  void UpdateCoolTime(bool bForce = false)
  {
    if(m_fUpdateCoolTime < Time.time || bForce)
    {
      m_fUpdateCoolTime = Time.time + m_fDelayCoolTime;
      CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

      CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
      System.DateTime CurrentServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

      System.DateTime CreateTime = System.DateTime.ParseExact(pUserInfo.sPvpInfo.lResetDateKey.ToString(), "yyyyMMddHHmmss", null);
      System.TimeSpan remainTimeSpan = CreateTime.AddDays(1) - CurrentServerTime;

      m_CUI.EditUILabelText("date_count", m_CUI.SbString(remainTimeSpan.Days * 24 + remainTimeSpan.Hours , pLangControl.GetText(10010732) ," " ,remainTimeSpan.Minutes , pLangControl.GetText(10010733)));
      m_CUI.EditUILabelText("reward_date_count", m_CUI.SbString(remainTimeSpan.Days * 24 + remainTimeSpan.Hours, pLangControl.GetText(10010732), " ", remainTimeSpan.Minutes, pLangControl.GetText(10010733)));
    }
  }
#endregion Normal
  #region# 5. 캐릭터 슬릇 클릭 시,
  //유닛 선택
  void EH_btn_team_select(object data)
  {
    if (m_CUI.GetUIData(((GameObject)data).name) == null)
    {
      return;
    }
    int iCharacter = (int)m_CUI.GetUIData(((GameObject)data).name);

    if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacter) == false)
    {
      return;
    }
    //최초 등록.
    cTeamCharacter pTeam = m_pTeamInfo.GetTeamCharacter(iCharacter);

    if (pTeam != null)
    {
      m_pTeamInfo.RemoveTeamAuto(pTeam.btSlot);
      DisplayTeamMatch();
    }
    else
    {
      if (m_pTeamInfo.CharacterCount() < 5)
      {
        m_pTeamInfo.AddTeamCharacter(iCharacter, 0);
        cTeamCharacter pTeamCharacter = m_pTeamInfo.GetTeamCharacter(iCharacter);
        if(pTeamCharacter != null)
        {
          m_CUI.AddImpactUI(m_CUI.SbString("team_slot",pTeamCharacter.btSlot + 1 ,m_strIndex));
        }

        DisplayTeamMatch();
      }
    }
  }
  #endregion
  #region# 5-1. 슬릇 버튼 
  void EH_btn_team_discard(object data)
  {
    if(m_CUI.GetUIData(((GameObject)data).name) == null)
    {
      return;
    }
    byte btSlot = (byte)m_CUI.GetUIData(((GameObject)data).name);
    m_pTeamInfo.RemoveTeamAuto(btSlot);
    DisplayTeamMatch();
  }
  #endregion 
  #region# 7.교정 저장 및 닫는 버튼.
  void EH_btn_SaveFormation()
  {
    if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo) == false)
    {
      CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Copy(m_pTeamInfo);
      CSingleton<CFileControl>.Instance.SaveFile();

      //대전전 갱신을 시켜줌, 인터넷이 된다는 가정하에.
      if (CSingletonMono<CChildPvpMatchUI>.Instance != null)
      {
        CSingletonMono<CChildPvpMatchUI>.Instance.SetPVPButtonMenu();//다른버튼
      }
    }
    m_strIndex = string.Empty;
    DisplayTeamMatch();
    //원본은 원본 인덱스값이 실체화 되있어서 처리가 간편, 현재 리스트 네이밍은 리스트 데이터 인덱스 값을 가져가는 체계가 생김.
    m_CUI.RemovePopupUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)" , "formation"), true);
  }

  void EH_btn_CloseFormationUI()
  {
    m_strIndex = string.Empty;
    DisplayTeamMatch();
    //원본은 원본 인덱스값이 실체화 되있어서 처리가 간편, 현재 리스트 네이밍은 리스트 데이터 인덱스 값을 가져가는 체계가 생김.
    m_CUI.RemovePopupUI(m_CUI.SbString("demong_dungeon_challenge_formation(Clone)" , "formation"), true);
  }
  /// <summary> 현재 UI에서 뒤로가기 눌렀을때 처리할 함수 (true면 처리를 했다는 뜻이므로 아래쪽으로 뒤로가기가 이어지지 않음)</summary>
  public override bool Escape()
  {
    if (m_CUI.GetUI("demong_dungeon_challenge_formation(Clone)formation"))
    {
      EH_btn_CloseFormationUI();
      return true;
    }
    return false;
  }
  #endregion
  #endregion Init & Update
  #region 스테이지 이동, 실행.
  private void Update()
  {
      UpdateResetTime();
    UpdateCoolTime();
  }
  void EH_btn_GoPlay(object data)
  {
    if (m_CUI.GetUIData(((GameObject)data).name) == null)
    {
      return;
    }

    int iSelectMapIndex = (int)m_CUI.GetUIData(((GameObject)data).name);

    CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;

    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iSelectMapIndex);
    if (sMapInfo.iIndex == 0)
    {
      return;
    }

    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
    //동적 보상 타입별 도전횟수 리턴. @xls .seesec, .xls wf tralline.정책변경. UI출력 값 보정
    int iMapEventTryCount = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)sMapInfo.eType));
        #region # 이밴트 타임 가능6시체크
        if(sMapInfo.eType == stMapInfo.e_Type.time)
        {
            CEventControl pEventControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL) as CEventControl;

            if (pEventControl.CalcHellGateTime(true, true) == false)
            {
                CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20000859));

                return;
            }

            bool bCheckDie = false;
            CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;

            if (pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo-1].lstMon.Count != 0)
            {
                for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count; i++)
                {
                    stCardInfo pCard = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].iIndex);
                    if (pCard.eGrade == stCardInfo.e_Grade.boss)
                    {
                        bCheckDie = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo-1].lstMon[i].bDied;
                        break;
                    }
                }
            }

            if(bCheckDie)
            {
                CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20001545));

                return;
            }
        }
        else if (sMapInfo.eType == stMapInfo.e_Type.boss)
        {
            bool bCheckClear = false;

            if (pMapControl.CheckStageClear(sMapInfo.iIndex))
            {
                System.DateTime CreateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

                long iResetTimeToday = long.Parse(CreateTime.ToString("yyyyMMddHHmmss"));

                System.DateTime dtDate = pMapControl.GetStageDateTime(iSelectMapIndex);

                long iResetDateCheck = long.Parse(dtDate.ToString("yyyyMMddHHmmss"));

                if ((long)(iResetDateCheck * 0.000001) == (long)(iResetTimeToday * 0.000001))
                {
                    bCheckClear = true;
                }
            }

            if (bCheckClear)
            {
                CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20001545));

                return;
            }
        }
        #endregion
        //체크
        if (sMapInfo.eType == stMapInfo.e_Type.hard && sMapInfo.btTryCount + iMapEventTryCount <= pMapControl.GetDayTryCount(sMapInfo.iIndex) ||
            sMapInfo.eType != stMapInfo.e_Type.hard && sMapInfo.btTryCount + iMapEventTryCount != 0 && sMapInfo.btTryCount + iMapEventTryCount <= pMapControl.GetDayTypeTryCount(sMapInfo.eType))
    {
      CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
      CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

      pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20000812));
      return;
    }

    if (sMapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
    {
      m_CUI.OpenNeedAutoPopup();
      return;
    }
    if (m_pTeamInfo.CharacterCount() < 1 || (sMapInfo.eType == stMapInfo.e_Type.pvp && m_pTeamInfo.CharacterCount() < 5))
    {
      CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
      CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

      pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20000504));
      return;
    }
    //원래 속도 조정에 대한 부분 들어가나 사전 축약.
    if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo) == false)
    {
      CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Copy(m_pTeamInfo);
      CSingleton<CFileControl>.Instance.SaveFile();
    }

    if (sMapInfo.eType == stMapInfo.e_Type.tournament)
    {
            //대기실을 거쳐야됨.
      m_CUI.EH_btn_GoTournament();
      return;
    }

    CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
    CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
    CSingleton<CClient>.Instance.pUser.pUserInfo.SetLastSelectMap(sMapInfo);
    CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = iSelectMapIndex;
    CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();//사냥 몬스터 리스트 초기화.
    CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

    CSingleton<CFileControl>.Instance.SaveFile();

    if (sMapInfo.eType == stMapInfo.e_Type.pvp)
    {
            CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvpBuffer).Copy(m_pTeamInfo);

      if (CSingletonMono<CChildPvpMatchUI>.Instance != null)
      {
        CSingletonMono<CChildPvpMatchUI>.Instance.RequestPvpStart();
      }
    }
    m_CUI.requestNetworkStateLoadScene();
  }

  void EH_btn_GoAutoPlay(object data)
  {
    if (m_CUI.GetUIData(((GameObject)data).name) == null)
    {
      return;
    }

    int iSelectMapIndex = (int)m_CUI.GetUIData(((GameObject)data).name);

    CSingleton<CClient>.Instance.pGameMode.bAutoFire = true;

    CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

    stMapInfo sMapInfo = pMapControl.GetMapInfo(iSelectMapIndex);
    if (sMapInfo.iIndex == 0)
    {
      return;
    }

    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
    int iMapEventTryCount = Mathf.FloorToInt(pDailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)sMapInfo.eType));
        #region # 이밴트 타임 체크
        if (sMapInfo.eType == stMapInfo.e_Type.time)
        {
            CEventControl pEventControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL) as CEventControl;

            if (pEventControl.CalcHellGateTime(true, true) == false)
            {
                CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20000859));
                CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
                return;
            }

            bool bCheckDie = false;
            CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;

            if (pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count != 0)
            {
                for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon.Count; i++)
                {
                    stCardInfo pCard = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].iIndex);
                    if (pCard.eGrade == stCardInfo.e_Grade.boss)
                    {
                        bCheckDie = pUserInfo.lstDungeonTimeInfo[sMapInfo.usMapNo - 1].lstMon[i].bDied;
                        break;
                    }
                }
            }

            if (bCheckDie)
            {
                CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20001545));
                CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
                return;
            }
        }
        else if (sMapInfo.eType == stMapInfo.e_Type.boss)
        {
            bool bCheckClear = false;

            if (pMapControl.CheckStageClear(sMapInfo.iIndex))
            {
                System.DateTime CreateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();

                long iResetTimeToday = long.Parse(CreateTime.ToString("yyyyMMddHHmmss"));

                System.DateTime dtDate = pMapControl.GetStageDateTime(iSelectMapIndex);

                long iResetDateCheck = long.Parse(dtDate.ToString("yyyyMMddHHmmss"));

                if ((long)(iResetDateCheck * 0.000001) == (long)(iResetTimeToday * 0.000001))
                {
                    bCheckClear = true;
                }
            }

            if (bCheckClear)
            {
                CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

                pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20001545));
                CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
                return;
            }
        }
        #endregion
        if (sMapInfo.eType == stMapInfo.e_Type.hard && sMapInfo.btTryCount + iMapEventTryCount <= pMapControl.GetDayTryCount(sMapInfo.iIndex) ||
            sMapInfo.eType != stMapInfo.e_Type.hard && sMapInfo.btTryCount + iMapEventTryCount != 0 && sMapInfo.btTryCount + iMapEventTryCount <= pMapControl.GetDayTypeTryCount(sMapInfo.eType))
    {
      CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
      CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

      pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20000812));
      CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
      return;
    }

    if (sMapInfo.btWinEnergy > CSingleton<CClient>.Instance.pUser.pUserInfo.iLife)
    {
      m_CUI.OpenNeedAutoPopup();
      CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
      return;
    }
    if (m_pTeamInfo.CharacterCount() < 1 || (sMapInfo.eType == stMapInfo.e_Type.pvp && m_pTeamInfo.CharacterCount() < 5))
    {
      CSystemMessageControl pSystemMessageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
      CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

      pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLanguageControl.GetText(20000504));
      CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
      return;
    }
    //원래 속도 조정에 대한 부분 들어가나 사전 축약.
    if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Equal(m_pTeamInfo) == false)
    {
      CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType).Copy(m_pTeamInfo);
      CSingleton<CFileControl>.Instance.SaveFile();
    }

    if (sMapInfo.eType == stMapInfo.e_Type.tournament)
    {
            //대기실을 거쳐야됨.
      m_CUI.EH_btn_GoTournament();
      return;
    }

    CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
    CSingleton<CClient>.Instance.pUser.pUserInfo.ResetExperience();
    CSingleton<CClient>.Instance.pUser.pUserInfo.SetLastSelectMap(sMapInfo);
    CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = iSelectMapIndex;
    CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

    CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
    CSingleton<CFileControl>.Instance.SaveFile();

    if (sMapInfo.eType == stMapInfo.e_Type.pvp)
    {
            CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvpBuffer).Copy(m_pTeamInfo);

      if (CSingletonMono<CChildPvpMatchUI>.Instance != null)
      {
        CSingletonMono<CChildPvpMatchUI>.Instance.RequestPvpStart();
      }
    }
    m_CUI.requestNetworkStateLoadScene();
  }
  #endregion
}
