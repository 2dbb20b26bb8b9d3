using UnityEngine;
using System.Collections.Generic;

//0----------------------------------------------------
public class stMapInfo  {

	/// <summary>
	/// Only one entry condition can be stored per map; the values are not flags.
	/// </summary>
	public enum e_GoCondition
	{//이곳으로 갈 수 있는 조건에 대한 종류
		none = 0,//조건 없음 : 이동가능
		male,//남자이면 이동가능
		female,//여자이면 이동 가능
		melee,//근딜이면 이동 가능
		range,//원딜이면 이동 가능
	}

	public enum e_Category
	{	
		hunt = 0,
		dungeon,
		boss,
	}

	//*2016-04-21 맵의 unity에서의 이름과 우리가 사용하는 이름이 다름
	//*서버 및 클라이언트에서 사용하는 맵 구조
	//*
	//*0~4000 	: 튜토리얼 + 1~5 [메인스테이지] 1-1~1-50
	//*,				   2~20	    [특수스테이지 (사냥,던전)]
	//*,			1~5 [보스스테이지] 1~5 [명예의 전당 : 주간(7보스),월간(5보스)] 1-1 ~ 1-50
	//*,			     6	        [명예의 전당 : 거인]    1-1 ~ 1-9 (Stage 1-10 Boss Quest 삭제되면서 9단계까지 변경)
	//*4001~5000 	6~11	 1~5 [미러스테이지] 1-1 ~ 1-50

	//* 자연몹 : 40000 + ZoneNo*10 + MapNo
	public int iIndex;
	public string strName;//이름
	public ushort usZoneNo;//구역 번호 : 세트 1부터 시작
	public ushort usMapNo;//맵 번호 : //메인스테이지 1부터 시작/1은 Tutorial이다
	public ushort usSubNo;//서브번호 : 특수스테이지(장소)의 번호
	public int iCondition;//진행조건 index
	public int iOpenMap;//Map상에 볼 수 있는 이미지는 이곳에 기입된다
	public string strMapFile;//로딩될 맵의 이름
	public e_Category eCategory;
#region rt ui design option
	/// <summary>
	/// Values are explicit from 1, so none of them is 0; a zero-initialized eType matches no
	/// member. tournament follows as 13 and max as 14, so max must stay last.
	/// </summary>
	public enum e_Type
	{
		normal	= 1,
		hard	= 2,
		day_of_week = 3,//명예의 전당 : 매주 몹이 다름
		infinity = 4,//무한 던전
		challenge = 5,
		boss = 6,//보스몹
		mirror = 7,//미러 던전
		pvp = 8,
		illusion = 9,//환영
        gold = 10,//골드 던전
        exp = 11,
		time = 12,//시간 제한 던전
		tournament,//시즌제 던전
		max,
	}

	//rt 고정 값
	public e_Type eType;
#endregion

#region rt ui mod
	public e_GoCondition eGoCondition;//이곳으로 갈 수 있는 조건에 대한 종류
	/// <summary>
	/// The sort key is kept as its own field; it must be refreshed whenever the zone, map or sub
	/// number changes.
	/// </summary>
	public int iCalcOrderZoneMapSubNo;//정렬 비교값

	/// <summary>
	/// Several BGM entries give a random pick; the example shows them written comma-separated in
	/// the data.
	/// </summary>
	public List<string> lstBGM;//만약 랜덤하게 하려면 쉼표로 구분해서 입력해주면 된다 (예:data/sound/bg_dama1.wav,data/sound/bg_dama2.wav)

	public CGlobalUI.E_DIFFICULT eDifficult;//몹들의 난이도에 대한 설정
	public int iCodeName;
	public int iCodeContinent;//대륙명
	public int iCodeArea;//지역명
	public int iCodeExplain;//설명
	public bool bBossStage;//보스 스테이지 여부
	public bool bHunterRank;//헌터랭크 여부 : 보스 및 명예의 전당
	public bool bEventMonster;//이벤트 몬스터 : 이벤트몹은 무조건 나오므로 보스는 있을 수 없다
	public bool bRelic;//유적 여부
	public List<int> lstDropItem;//드랍 아이템 종류를 보여준다
	public List<string> lstMonsterBoss;//보스 몬스터 리스트
	public List<string> lstMonsterNormal;//일반 몬스터 리스트

#endregion
	//ANTI CHEAT
	//-------------------------------
	private int m_iHonorStage = CDefine.ANTI_CHEAT_I;//명예의 전당 명으로 보면 됨, 이미 store된 상품의 index를 넘겨줘야 제대로 표시된다
	private int m_iHonorArea = CDefine.ANTI_CHEAT_I;//60시간 제한
	private ushort m_usStatue = CDefine.ANTI_CHEAT_US;//상태
	private ushort m_usCash = CDefine.ANTI_CHEAT_US;//보석 보상
	private ushort m_usRound = CDefine.ANTI_CHEAT_US; //차수
	private int m_iRewardGoldMin = CDefine.ANTI_CHEAT_I;//보상으로 주는 골드
	private int m_iRewardGoldMax = CDefine.ANTI_CHEAT_I;//보상으로 주는 골드
	private byte m_btContinue = CDefine.ANTI_CHEAT_BT;//이어하기 시간(분)
	/// <summary>
	/// A stage exp or gold of 0 means no reward is given.
	/// </summary>
	private int m_iStageExp = CDefine.ANTI_CHEAT_I;//스테이지 보상 : 0이면 보상없음
	private int m_iStageGold = CDefine.ANTI_CHEAT_I;//스테이지 보상 : 0이면 보상없음
	private int m_iHunterExp = CDefine.ANTI_CHEAT_I;//헌터 경험치 : 보스를 잡은 후에 이벤트 구름으로 날아가서 해당 유저들이 하나로 모이도록 하고 헌터 경험치를 보여줌
	private byte m_btWinEnergy = CDefine.ANTI_CHEAT_BT;//승리 보상 에너지량
	private byte m_btLoseEnergy = CDefine.ANTI_CHEAT_BT;//패배 보상 에너지량
	private byte m_btTryCount = CDefine.ANTI_CHEAT_BT;//입장 제한 횟수, 서버 데이타베이스에 저장이 됨
	private short m_sLimitRank = CDefine.ANTI_CHEAT_S;//진입 제한 : 최고 높은 레벨 기준 (최종 Rank처리)
	private byte m_btLimitPlayer = CDefine.ANTI_CHEAT_BT;//동시 접속 인원
	private int m_iFirstClearItem = CDefine.ANTI_CHEAT_I;//최초클리어 quest_reward index
	private int m_iFirstClearItemCount = CDefine.ANTI_CHEAT_I;//최초클리어시 퀘스트보상
	//<-------------------------------

	//ANTI CHEAT
	public int iHonorStage
	{
		get{ return m_iHonorStage - CDefine.ANTI_CHEAT_I; }
		set{ m_iHonorStage = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iHonorArea
	{
		get{ return m_iHonorArea - CDefine.ANTI_CHEAT_I; }
		set{ m_iHonorArea = CDefine.ANTI_CHEAT_I + value; }
	}
	public ushort usStatue
	{
		get{ return (ushort)(m_usStatue - CDefine.ANTI_CHEAT_US); }
		set{ m_usStatue = (ushort)(CDefine.ANTI_CHEAT_US + value); }
	}
	public ushort usCash
	{
		get{ return (ushort)(m_usCash - CDefine.ANTI_CHEAT_US); }
		set{ m_usCash = (ushort)(CDefine.ANTI_CHEAT_US + value); }
	}
	public ushort usRound
	{
		get{ return (ushort)(m_usRound - CDefine.ANTI_CHEAT_US); }
		set{ m_usRound = (ushort)(CDefine.ANTI_CHEAT_US + value); }
	}
	public int iRewardGoldMin
	{
		get{ return m_iRewardGoldMin - CDefine.ANTI_CHEAT_I; }
		set{ m_iRewardGoldMin = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iRewardGoldMax
	{
		get{ return m_iRewardGoldMax - CDefine.ANTI_CHEAT_I; }
		set{ m_iRewardGoldMax = CDefine.ANTI_CHEAT_I + value; }
	}
	public byte btContinue
	{
		// This byte uses the ushort offset in both get and set; the same constant is used both
		// ways, so the stored byte still reads back as written after the cast.
		get{ return (byte)(m_btContinue - CDefine.ANTI_CHEAT_US); }
		set{ m_btContinue = (byte)(CDefine.ANTI_CHEAT_US + value); }
	}
	public int iStageExp
	{
		get{ return m_iStageExp - CDefine.ANTI_CHEAT_I; }
		set{ m_iStageExp = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iStageGold
	{
		get{ return m_iStageGold - CDefine.ANTI_CHEAT_I; }
		set{ m_iStageGold = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iHunterExp
	{
		get{ return m_iHunterExp - CDefine.ANTI_CHEAT_I; }
		set{ m_iHunterExp = CDefine.ANTI_CHEAT_I + value; }
	}
	public byte btWinEnergy
	{
		get{ return (byte)(m_btWinEnergy - CDefine.ANTI_CHEAT_BT); }
		set{ m_btWinEnergy = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public byte btLoseEnergy
	{
		get{ return (byte)(m_btLoseEnergy - CDefine.ANTI_CHEAT_BT); }
		set{ m_btLoseEnergy = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public byte btTryCount
	{
		// The try count is a byte, so limits above 255 wrap; the value is also kept in the server
		// database.
		get{ return (byte)(m_btTryCount - CDefine.ANTI_CHEAT_BT); }
		set{ m_btTryCount = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public short sLimitRank
	{
		get{ return (short)(m_sLimitRank - CDefine.ANTI_CHEAT_S); }
		set{ m_sLimitRank = (short)(CDefine.ANTI_CHEAT_S + value); }
	}
	public byte btLimitPlayer
	{
		get{ return (byte)(m_btLimitPlayer - CDefine.ANTI_CHEAT_BT); }
		set{ m_btLimitPlayer = (byte)(CDefine.ANTI_CHEAT_BT + value); }
	}
	public int iFirstClearItem
	{
		get{ return m_iFirstClearItem - CDefine.ANTI_CHEAT_I; }
		set{ m_iFirstClearItem = CDefine.ANTI_CHEAT_I + value; }
	}
	public int iFirstClearItemCount
	{
		get{ return m_iFirstClearItemCount - CDefine.ANTI_CHEAT_I; }
		set{ m_iFirstClearItemCount = CDefine.ANTI_CHEAT_I + value; }
	}

	//*생성자
	public stMapInfo()
	{
	}
	public void OnDestroy()
	{
	}
	public void Init()
	{
	}

	/// <summary>
	/// The tutorial is zone 1 with map number 0; any other map number in zone 1 is a normal stage.
	/// </summary>
	public bool IsTutorial()
	{
		return ( this.usZoneNo == 1 && this.usMapNo == 0 );
	}

	/// <summary>
	/// Tournament maps count as PvP alongside pvp, so PvP-only checks cover both.
	/// </summary>
	public bool IsPVP()
	{
		return ( this.eType == e_Type.pvp || this.eType == e_Type.tournament );
	}

	public bool IsTournamentPvP()
	{
		return ( this.eType == e_Type.tournament );
	}
}
