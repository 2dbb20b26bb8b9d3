/*
 * Holds one player's whole account state in memory: currencies and counters, the character roster,
 * a flat item inventory, teams per content type, quest progress, rank points, timed boosts,
 * events, mail and purchase records. Life, gold, cash, level and several counters sit in private
 * fields that store the value plus a CDefine offset, and are read and written only through
 * matching properties. Lookups by character or item index are linear scans of lstCharacter or
 * lstItem. Many state changes also reach shared singletons as side effects: CClient controls,
 * CGlobalUI alarm flags, CFileControl saving and leaderboard reporting. Calls either name a
 * character index or forward to pMainCharacter, which ChangeCharacter sets, while quest progress
 * flows from QuestProcess through RequestQuestProcess into QuestProcessUpdate and dicQuestProcess.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CUserInfo
{
	#region Enum
	/// <summary>
	/// Values run from F at 0 to SS at 6 in declaration order, so comparing the underlying ints
	/// follows that order; max equals 7, the number of grades before it, and is not a grade itself.
	/// </summary>
	public enum e_MapResult : int
	{
		F = 0,	//실패
		D,		//최소 성공
		C,		//2개 성공
		B,		//3개 성공
		A,		//4개 성공
		S,		//현재 성공
		SS,		//일정 횟수내 클리어
		max,
	}

	/// <summary>
	/// Kept by value in m_dicLastSelect, so SetLastSelectMap replaces a whole entry instead of
	/// editing one in place; GetLastSelectCompare reads dtDate to find the newest normal or hard
	/// selection.
	/// </summary>
	public struct stLastClearMap
	{
		public int iMapIndex;
		public DateTime dtDate;
	}
	#endregion

	public int iDateKey;
	public bool bDailyLogin;
	public bool bExpUp;
	public bool bGoldUp;
	public bool bFlagOpening;
	public bool bFlagReview;
	public bool bFlagRename;
	public bool bFlagSelect;
	public bool bFlagAdmob;
	public bool bFlagSpecial;
	public bool bFirstLoginGoogle;
	public bool bFirstLoginFacebook;
	public bool bInGameLoginGoogle;
	public bool bInGameLoginFacebook;
	public int iFriendCount;
	public byte btBounsExp;
	public bool bResetRelic;
	public bool bResetShareMap;
	public bool bCloudMigrate;
	public int iRewardExp;
	public byte btLoginGroup;
	public byte btLoginReward;
	public int iLoginLastKey;
	public int iCharacterIndex;
	public int iCharacterSkin;
	public int iCharacterList;
	public int iComboMax;
	public byte btCharacterCount;
	public bool bEventSkinUpdateComplete;
	public byte btPVPTeam;
	public int iMaxGoldDungeonRound;
	public int iMaxExpDungeonRound;
	public int iMaxIllusionDungeonRound;
	public int iTodayAdsLifeCount;
	public int iStageLoseCount;
	public long lStageLosePopupDateKey;
	public int iTotalPointChallenge;
	public int iTotalPointIllusion;
	public int iTotalPointBoss;
	/// <summary>
	/// Best team power seen by CalcTeamPower; 0 means nothing is recorded yet, and the first
	/// calculation only seeds it without reporting.
	/// </summary>
	private int iPrevTeamPower;

	/// <summary>
	/// Placeholder that GetEquipCore returns when the character index is not owned, so callers
	/// always get a non-null CItem; the same instance is handed out every time, so a change to it
	/// is seen by every such caller.
	/// </summary>
	private CItem pNullEquipCore			= new CItem();

	/// <summary>
	/// One remembered map index and time per map type, written by SetLastSelectMap and read by
	/// GetLastSelectMap and GetLastSelectCompare.
	/// </summary>
	private Dictionary<stMapInfo.e_Type, stLastClearMap> m_dicLastSelect = new Dictionary<stMapInfo.e_Type, stLastClearMap>();
    public Dictionary<stMapInfo.e_Type, stLastClearMap> dicLastSelect { get { return m_dicLastSelect; } }

	/// <summary>
	/// Each property in this block stores value plus CDefine.ANTI_CHEAT_I in its private field and
	/// subtracts it again on read, so the raw field never equals the value shown: setting iLife to
	/// 5 stores ANTI_CHEAT_I + 5 and reading returns 5. The initializers set the raw field to the
	/// offset alone, so every property starts at 0. Add, compare and save through the property,
	/// never the field.
	/// </summary>
	private int m_iLife							= CDefine.ANTI_CHEAT_I;				public int iLife { get{ return m_iLife - CDefine.ANTI_CHEAT_I; } set{ m_iLife = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iGold							= CDefine.ANTI_CHEAT_I;				public int iGold { get{ return m_iGold - CDefine.ANTI_CHEAT_I; } set{ m_iGold = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iCash							= CDefine.ANTI_CHEAT_I;				public int iCash { get{ return m_iCash - CDefine.ANTI_CHEAT_I; } set{ m_iCash = CDefine.ANTI_CHEAT_I + value; } }
	/// <summary>
	/// Byte form of the same offset scheme: both directions cast to byte, so the stored value wraps
	/// modulo 256 and btLevel reads back what was set as long as it fits in a byte.
	/// </summary>
	private byte m_btLevel						= CDefine.ANTI_CHEAT_BT;			public byte btLevel { get{ return (byte)( m_btLevel - CDefine.ANTI_CHEAT_BT ); } set{ m_btLevel = (byte)( CDefine.ANTI_CHEAT_BT + value ); } }
	private int m_iPrevExp						= CDefine.ANTI_CHEAT_I;				public int iPrevExp { get{ return m_iPrevExp - CDefine.ANTI_CHEAT_I; } set{ m_iPrevExp = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iPrevGold						= CDefine.ANTI_CHEAT_I;				public int iPrevGold { get{ return m_iPrevGold - CDefine.ANTI_CHEAT_I; } set{ m_iPrevGold = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iRoundNow						= CDefine.ANTI_CHEAT_I;				public int iRoundNow { get{ return m_iRoundNow - CDefine.ANTI_CHEAT_I; } set{ m_iRoundNow = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iKillBoxCount					= CDefine.ANTI_CHEAT_I;				public int iKillBoxCount { get{ return m_iKillBoxCount - CDefine.ANTI_CHEAT_I; } set{ m_iKillBoxCount = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iKillMonsterCount				= CDefine.ANTI_CHEAT_I;				public int iKillMonsterCount { get{ return m_iKillMonsterCount - CDefine.ANTI_CHEAT_I; } set{ m_iKillMonsterCount = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iSkillPoint					= CDefine.ANTI_CHEAT_I;				public int iSkillPoint { get{ return m_iSkillPoint - CDefine.ANTI_CHEAT_I; } set{ m_iSkillPoint = CDefine.ANTI_CHEAT_I + value; } }

	
	/// <summary>
	/// Potion index to owned count; CheckPotion tests it and UsePotion decrements it.
	/// </summary>
	private Dictionary<int, int> m_dicHavePotion = new Dictionary<int, int>();			public Dictionary<int, int> dicHavePotion { get { return m_dicHavePotion; } }
	
	/// <summary>
	/// Flat inventory for all item types: stackable items keep one entry with iItemCount, while
	/// AddItem(int, int) stores runes one entry per unit with a count of 1. Entries may be null,
	/// and most scans below skip nulls.
	/// </summary>
	public List<CItem> lstItem					= new List<CItem>();
	
	private int m_iRankPoint					= CDefine.ANTI_CHEAT_I;					public int iRankPoint { get { return m_iRankPoint - CDefine.ANTI_CHEAT_I; } set { m_iRankPoint = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iHunterExp					= CDefine.ANTI_CHEAT_I;					public int iHunterExp { get { return m_iHunterExp - CDefine.ANTI_CHEAT_I; } set { m_iHunterExp = CDefine.ANTI_CHEAT_I + value; } }
	/// <summary>
	/// Short form of the offset scheme; AddHunterRankExp and SetHunterRankExp derive this rank from
	/// iHunterExp.
	/// </summary>
	private short m_sHunterRank					= CDefine.ANTI_CHEAT_S;					public short sHunterRank { get { return (short)( m_sHunterRank - CDefine.ANTI_CHEAT_S ); } set { m_sHunterRank = (short)( CDefine.ANTI_CHEAT_S + value ); } }
	
	public string strName						= "이름없음";
	
	public byte btFriendMax						= 30;
	/// <summary>
	/// The date keys below are longs in yyyyMMddHHmmss form; LimitAdTime parses lADTimeDateKey_1
	/// with that format and InitAdTime rewrites it from server time.
	/// </summary>
	public long lGlobalDateKey					= 20160415123022L;
	public long lLifeDateKey					= 20160415123022L;
	public long lMapNormalRubyDateKey			= 20160415123022L;
	public long lMapHardRubyDateKey			= 20160415123022L;
	public long lSkillPointDateKey				= 20160415123022L;
	public long lADTimeDateKey_1				= 20160415123022L;
	/// <summary>
	/// Taken from the local clock in yyyyMMdd form when the object is built and stored as an int.
	/// </summary>
	public int iQuestKey						= int.Parse(DateTime.Now.ToString("yyyyMMdd"));
	public DateTime dtExpUpDate					= DateTime.Now;

	/// <summary>
	/// Per-category entry cap that CheckInvenMax compares against; uses the byte offset scheme like
	/// btLevel.
	/// </summary>
	private byte m_btInvenMax					= CDefine.ANTI_CHEAT_BT;				public byte btInvenMax { get { return (byte)( m_btInvenMax - CDefine.ANTI_CHEAT_BT ); } set { m_btInvenMax = (byte)( CDefine.ANTI_CHEAT_BT + value ); } }

	public bool bAchieveSaveFile				= false;
	public bool bAchieveSaveFile2				= false;

	public bool bFirstShowPrivacyPanel;
	public bool bShowPrivacyPanel				= false;

	public CInput.e_JoypadType eJoypadType		= CInput.e_JoypadType.F;

	public List<CCharacter> lstCharacter		= new List<CCharacter>();
	public List<int> lstNewCharacterIndex			= new List<int>();	// 영웅 목록의 "새 영웅" 표시
	public List<int> lstNewAdvanceCharacterIndex	= new List<int>();	// 영웅 목록의 "승급" 표시
	/// <summary>
	/// Completed tutorial indices per tutorial type; the constructor seeds a list for each type so
	/// SaveMyTutorial can index it without a check.
	/// </summary>
	public Dictionary<stTutorial.e_Type, List<int>> lstTutorial = new Dictionary<stTutorial.e_Type, List<int>>();

	public List<int> lstAreaReward				= new List<int>();
	/// <summary>
	/// Claimed reward ids per dungeon key string; the constructor seeds every key, and
	/// GetDungeonReward and SaveDungeonReward index it directly.
	/// </summary>
	public Dictionary<string, List<int>> dicDungeonReward = new Dictionary<string, List<int>>();

	/// <summary>
	/// The character that the unindexed hunter, level and equipment calls act on; ChangeCharacter
	/// replaces it with the owned instance from lstCharacter, so both refer to the same object.
	/// </summary>
	public CCharacter pMainCharacter			= new CCharacter();
	
	public List<stFriend> lstInvite				= new List<stFriend>();
	public List<stFriend> lstRecommend			= new List<stFriend>();
	
	public List<cAdpopcornInfo> lstAdpopcornInfo    = new List<cAdpopcornInfo>();

	private List<string> m_lstPurchaseInfo		= new List<string>();						public List<string> lstPurchaseInfo { get { return m_lstPurchaseInfo; } }

	private List<string> m_lstInstallAppReward	= new List<string>();						public List<string> lstInstallAppReward { get { return m_lstInstallAppReward; } }

	public cDungeonSaveInfo pDungeonChallengeInfo = new cDungeonSaveInfo();
	public cDungeonSaveInfo pDungeonBossInfo      = new cDungeonSaveInfo();
	public List<cDungeonSaveInfo> lstDungeonTimeInfo = new List<cDungeonSaveInfo>();
	
	public cShopSaveInfo pShopSaveInfo				= new cShopSaveInfo();
	public List<BuyCashLog> lstBuyCashLog			= new List<BuyCashLog>();
	public List<int> lstFirstBuyEvent				= new List<int>();

	private Dictionary<int, byte> m_dicRankPoint	= new Dictionary<int, byte>();				public Dictionary<int, byte> dicRankPoint { get { return m_dicRankPoint; } }

	public cPvpInfo sPvpInfo						= new cPvpInfo();

	/// <summary>
	/// Teams per e_TeamType, created on first request by the GetTeam overloads.
	/// </summary>
	private Dictionary<e_TeamType, cTeamInfo> m_dicTeamInfo = new Dictionary<e_TeamType, cTeamInfo>();		public Dictionary<e_TeamType, cTeamInfo> dicTeamInfo { get { return m_dicTeamInfo; } set { m_dicTeamInfo = value; } }

	private List<string> m_lstiOSPurchaseInfo						= new List<string>();			public List<string> lstiOSPurchaseInfo { get { return m_lstiOSPurchaseInfo; } }
	private List<string> m_lstNoneConsumePurchaseInfo				= new List<string>();			public List<string> lstNoneConsumePurchaseInfo { get { return m_lstNoneConsumePurchaseInfo; } }

	/// <summary>
	/// Fallback that both GetEventInfo overloads return when no event matches; every such call
	/// returns this same value.
	/// </summary>
	private stEventInfo m_sTempEventInfo							= new stEventInfo();

	public List<stTeamBuff> lstTeamBuff								= new List<stTeamBuff>();

	/// <summary>
	/// Quest keys whose huntMonster progress was raised in memory but not yet sent through
	/// RequestQuestProcess; QuestProcessHuntMonster flushes and empties it.
	/// </summary>
	public List<int> m_lstQuestSaveTemp								= new List<int>();

	private List<int> m_lstBuyItem									= new List<int>();				public List<int> lstBuyItem { get { return m_lstBuyItem; } set { m_lstBuyItem = value; } }
	private List<stLoginEvent> m_lstLoginEvent						= new List<stLoginEvent>();		public List<stLoginEvent> lstLoginEvent { get { return m_lstLoginEvent; } set { m_lstLoginEvent = value; } }
	private List<stEventEntry> m_lstEventEntry						= new List<stEventEntry>();		public List<stEventEntry> lstEventEntry { get { return m_lstEventEntry; } set { m_lstEventEntry = value; } }
	private Dictionary<int, stEventReward> m_dicEventReward			= new Dictionary<int, stEventReward>();		public Dictionary<int, stEventReward> dicEventReward { get { return m_dicEventReward; } set { m_dicEventReward = value; } }
	private List<stEventInfo> m_lstEventInfo						= new List<stEventInfo>();		public List<stEventInfo> lstEventInfo { get { return m_lstEventInfo; } set { m_lstEventInfo = value; } }
	private List<stDailyReward> m_lstDailyReward					= new List<stDailyReward>();	public List<stDailyReward> lstDailyReward { get { return m_lstDailyReward; } set { m_lstDailyReward = value; } }
	/// <summary>
	/// Active timed items. AddBoost and AddLiveItem assign fields through the list indexer, which
	/// compiles only when stLiveItem is a reference type, so those writes update the stored entries
	/// in place.
	/// </summary>
	private List<stLiveItem> m_lstLiveItem							= new List<stLiveItem>();		public List<stLiveItem> lstLiveItem { get { return m_lstLiveItem; } set { m_lstLiveItem = value; } }
	/// <summary>
	/// Quest progress by quest index. Code below assigns fields through the dictionary indexer,
	/// which compiles only because stQuestProcess is a reference type, so those writes change the
	/// stored entry directly.
	/// </summary>
	private Dictionary<int, stQuestProcess> m_dicQuestProcess		= new Dictionary<int, stQuestProcess>();		public Dictionary<int, stQuestProcess> dicQuestProcess { get { return m_dicQuestProcess; } set { m_dicQuestProcess = value; } }
	
	private int m_iAutoCount										= CDefine.ANTI_CHEAT_I;			public int iAutoCount { get { return m_iAutoCount - CDefine.ANTI_CHEAT_I; } set { m_iAutoCount = CDefine.ANTI_CHEAT_I + value; } }
	private int m_iAutoCoolTime										= CDefine.ANTI_CHEAT_I;			public int iAutoCoolTime { get { return m_iAutoCoolTime - CDefine.ANTI_CHEAT_I; } set { m_iAutoCoolTime = CDefine.ANTI_CHEAT_I + value; } }
	public DateTime m_dtAutoDate									= new DateTime();

	/// <summary>
	/// Last value handed out by CreateCoreIndex; it is incremented before each check, so the first
	/// value returned is at least 2.
	/// </summary>
	public int iCoreIndexKey										= 1;

	#region CTOR
	/// <summary>
	/// Seeds the containers that other methods index without checking: five time-dungeon save
	/// slots, a tutorial list per type, and every dungeon reward key.
	/// </summary>
	public CUserInfo()
	{
		// Five slots, matching the five time reward keys added below.
		for(int i=0; i<5; ++i)
		{
			lstDungeonTimeInfo.Add(new cDungeonSaveInfo());
		}
		
		stTutorial.e_Type eTutorialType = stTutorial.e_Type.none;
		// Adds a list for each enum value starting at none while its underlying int stays below 5;
		// a tutorial type at 5 or above gets no list, and SaveMyTutorial would throw
		// KeyNotFoundException for it.
		while( (int)eTutorialType < 5 )			
		{
			lstTutorial.Add(eTutorialType, new List<int>());
			eTutorialType = eTutorialType + 1;
		}

		dicDungeonReward.Add(stMapInfo.e_Type.challenge.ToString(), new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.illusion.ToString(), new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.boss.ToString(), new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.pvp.ToString(), new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.tournament.ToString(), new List<int>());
		// Adding an int to the enum name concatenates strings, giving the keys time1 through
		// time5.
		dicDungeonReward.Add(stMapInfo.e_Type.time.ToString() + 1, new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.time.ToString() + 2, new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.time.ToString() + 3, new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.time.ToString() + 4, new List<int>());
		dicDungeonReward.Add(stMapInfo.e_Type.time.ToString() + 5, new List<int>());
	}
	#endregion

    #region MonoBehaviour Function
	/// <summary>
	/// Clears the roster and then nulls lstCharacter, after which every method that walks
	/// lstCharacter throws NullReferenceException, so this must be the last call made on the
	/// object.
	/// </summary>
	public void OnDestroy()
	{
		ClearCharacter();
		lstCharacter = null;
	}
    #endregion

    #region Function
	#region [Character Management]
	/// <summary>
	/// The loop only drops a local reference to each character; the roster is emptied by the Clear
	/// call at the end.
	/// </summary>
	public void ClearCharacter()
	{
		CCharacter pCharacter = null;
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( null != pCharacter )
			{
				pCharacter = null;
			}
		}
		
		lstCharacter.Clear();
	}

	/// <summary>
	/// Resets skills on the first character with this index and stops; nothing happens when the
	/// index is not owned.
	/// </summary>
	public void ResetSkill(int iCharacter)
	{
		CCharacter pCharacter = null;

		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				pCharacter.ResetSkill();
				break;
			}
		}
	}
	
	public void Init()
	{

	}

	/// <summary>
	/// Applies ResetStatsPoint to every owned character; the overload below targets one and ignores
	/// an unowned index.
	/// </summary>
	public void ResetStatsPoint()
	{
		CCharacter pCharacter = null;
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			pCharacter.ResetStatsPoint();
		}
	}
	
	public void ResetStatsPoint(int iCharacter)
	{
		CCharacter pCharacter = GetCharacter(iCharacter);
		if( null != pCharacter )
		{
			pCharacter.ResetStatsPoint();
		}
	}

	#endregion

	#region [Administrator]
	/// <summary>
	/// These forward to pMainCharacter, so they act on whichever character ChangeCharacter last
	/// made main.
	/// </summary>
	public CPlayerInfo GetMainPlayer()
	{
		return pMainCharacter.GetMainPlayer();
	}

	public CPlayerInfo GetPlayer(int iSlot)
	{
		return pMainCharacter.GetPlayer(iSlot);
	}

	/// <summary>
	/// The character must be owned: GetCharacter returns null for an unknown index and this call
	/// then throws NullReferenceException.
	/// </summary>
	public stSkillLevel GetSkillLevel(int iSkill, int _iCharacterIndex)
	{
		return GetCharacter(_iCharacterIndex).GetSkillLevel(iSkill);
	}
	
	
	

	public void SetMaxInvenSize(short sMaxInvenSize)
	{
		pMainCharacter.SetMaxInvenSize(sMaxInvenSize);
	}

	public void AddMaxInvenSize(short sAddInvenSize)
	{
		pMainCharacter.AddMaxInvenSize(sAddInvenSize);
	}

	
	
	
	
	
	public short GetLevel(int iExp = 0)
	{
		return pMainCharacter.GetLevel(iExp);
	}
	
	
	/// <summary>
	/// Creates and registers a character only when the index is not owned yet; a repeated index
	/// does nothing at all. Order matters: AddCharacter must run before AddSkin, SetSkillActive and
	/// SetItemUpgrade, because each of those searches lstCharacter for the index and silently does
	/// nothing if it is absent. Afterwards it raises UI alarms, advances getHunter quests with the
	/// new roster size, flags dungeons whose player limit equals that size and reports
	/// achievements.
	/// </summary>
	public void NewCharacter(int iIndex, bool bSelected = false)
	{
		if( !CheckCharacter(iIndex) )
		{
			CCharacter pCharacter = new CCharacter();
			pCharacter.iCharacterIndex				= iIndex;
			pCharacter.iExperience					= 0;
			pCharacter.iSkin						= 0;
			pCharacter.bSelected					= bSelected;
			pCharacter.btSkillPoint					= 0;
			pCharacter.btUseSkillPoint				= 0;
			pCharacter.btGrade						= 1;
			pCharacter.sMaxInvenSize				= 30;
			pCharacter.btMastery					= 1;
			pCharacter.btMasterRank					= 0;
			
			// Defaults are filled in before registration; AddCharacter runs ResetStatsPoint again
			// after it attaches the player info and this account.
			pCharacter.SetDefaultSkillLevel();
			pCharacter.ResetStatsPoint();
			AddCharacter(pCharacter);

			// Skin 0 becomes the first entry in the new character's skin list.
			AddSkin(pCharacter.iCharacterIndex, 0);
			
			// 액티브 스킬 완성
			CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);
			// The grade of 1 set above is replaced here by the table's minimum rank, after
			// registration.
			pCharacter.btGrade = sCharacterInfo.btMinimunRank;
			
			CCharacter.cSkillInfo pNewSkill = null;
			
			// One equipped active skill per table entry, slotted 1 to n in table order: with three
			// entries the slots are 1, 2 and 3, each at level 0 and grade 0.
			for(byte i=0; i<sCharacterInfo.lstSkillActive.Count; ++i)
			{
				pNewSkill = new CCharacter.cSkillInfo();
				
				pNewSkill.iIndex		= sCharacterInfo.lstSkillActive[i];
				pNewSkill.btSkillLevel	= 0;
				pNewSkill.btSlot		= (byte)(i+1);
				pNewSkill.bEquipSkill	= true;
				pNewSkill.iSkillPower	= 1;
				pNewSkill.btGrade		= 0;
				
				SetSkillActive(pCharacter.iCharacterIndex, pNewSkill);
			}
			
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			// Gives the new character a level-0 upgrade record for each equip definition tied to
			// its index, skipping definitions whose iIndex is 0.
			foreach(int key in pItemControl.dicEquipInfo.Keys)
			{
				if( !pItemControl.dicEquipInfo.ContainsKey(key) )
				{
					continue;
				}
				
				stEquipInfo pInfo = pItemControl.dicEquipInfo[key];
				if( 0 == pInfo.iIndex )
				{
					continue;
				}
				
				if(pInfo.iCharacter != pCharacter.iCharacterIndex)
				{
					continue;
				}
				
				SetItemUpgrade(pCharacter.iCharacterIndex, pInfo.iIndex, 0, 0);
			}

			// True only when this call switched the new-character alarm on; that is the only case
			// that triggers the save and UI refresh further down.
			bool bOnAlarmChange				= false;
			if( !CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter )
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmNewCharacter = bOnAlarmChange = true;
			}

			// The roster size is passed as iCondition1, but the getHunter branch of QuestProcess
			// reads lstCharacter.Count itself.
			QuestProcess(CQuestControl.e_Action.getHunter, 1, 0, lstCharacter.Count, 0);
			
			CMapControl pMapControl	= (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			Dictionary<stMapInfo.e_Type, stMapInfo> dicDungeonMapInfo = pMapControl.GetSortFirstDungeonMapInfo();

			foreach(stMapInfo.e_Type eType in dicDungeonMapInfo.Keys)
			{
				// A btLimitPlayer of 0 means no roster requirement; otherwise the alarm fires only
				// when the roster size equals the limit exactly, so a limit of 4 fires on the
				// fourth character and not on the fifth.
				if( 0 != dicDungeonMapInfo[eType].btLimitPlayer )
				{
					if( dicDungeonMapInfo[eType].btLimitPlayer == lstCharacter.Count )
					{
						switch(eType)
						{
						case stMapInfo.e_Type.day_of_week:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek = true;
							break;
							
						case stMapInfo.e_Type.challenge:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge = true;
							break;
							
						case stMapInfo.e_Type.boss:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss = true;
							break;
							
						case stMapInfo.e_Type.mirror:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror = true;
							break;
							
						case stMapInfo.e_Type.pvp:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP = true;
							break;
							
						case stMapInfo.e_Type.illusion:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion = true;
							break;
							
						case stMapInfo.e_Type.gold:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold = true;
							break;
							
						case stMapInfo.e_Type.exp:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP = true;
							break;
							
						case stMapInfo.e_Type.tournament:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament = true;
							break;
						}
					}
				}
			}
			
			// The save and refresh run only when the new-character alarm changed; dungeon alarms
			// set above do not save on their own.
			if( bOnAlarmChange )
			{
				CSingleton<CFileControl>.Instance.SaveAccount();
				if (null != CSingletonMono<CMainUI>.Instance)
				{
					CSingletonMono<CMainUI>.Instance.RefreshUI();
				}
			}

			if( CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google )
			{
				CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
				// The achievement lookup uses the current iCharacterIndex cast to byte and the
				// roster size; an empty id means no achievement exists for that count, and nothing
				// is reported.
				string strID = pAchieveControl.GetAchieveID(stAchieve.e_Type.hunter, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, lstCharacter.Count);
				if( !string.IsNullOrEmpty(strID) )
				{
					CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle		= true;
					CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve		= true;
					CSingleton<CClient>.Instance.SocialReportProgress(strID, 100);
				}
			}

			// Indices 0, 1, 3 and 5 are left out of the analytics event.
			if( iIndex != 0 && iIndex != 1 && iIndex != 3 && iIndex != 5 )
			{
				CSingleton<CClient>.Instance.TrackEvent("Character", "New", iIndex.ToString(), string.Empty, 1);
			}
		}
	}

	/// <summary>
	/// Attaches a new CPlayerInfo and this account to the character, appends it, and rebuilds
	/// lstTeamBuff from the whole roster. It does not check for duplicates; NewCharacter does that
	/// first. A character already marked selected also becomes the main one.
	/// </summary>
	public void AddCharacter(CCharacter pCharacter)
	{
		CPlayerInfo pNewPlayer = new CPlayerInfo();
		pNewPlayer.Init();

		pCharacter.pPlayer = pNewPlayer;
		pCharacter.SetUserInfo(this);
		pCharacter.ResetStatsPoint();
		
		lstCharacter.Add(pCharacter);

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		lstTeamBuff				= pAdvanceControl.GetTeamBuff(true, this);

		if( pCharacter.bSelected )
		{
			ChangeCharacter(pCharacter.iCharacterIndex, pCharacter.iSkin);			
		}
	}

	/// <summary>
	/// Makes the matching owned character main and selected with the given skin, and clears
	/// bSelected on every other entry, so at most one stays selected. An unowned index leaves
	/// everything unchanged. iCharacterIndex and iCharacterList are not touched here.
	/// </summary>
	public void ChangeCharacter(int iSelectCharacter, int iSkin)
	{
		if( !CheckCharacter(iSelectCharacter) )
		{
			return;
		}
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			if( lstCharacter[i].iCharacterIndex == iSelectCharacter )
			{
				pMainCharacter			= lstCharacter[i];

				iCharacterSkin			= iSkin;
				
				lstCharacter[i].bSelected = true;
				lstCharacter[i].iSkin	= iSkin;
			}
			else
			{
				lstCharacter[i].bSelected	= false;
			}
		}
	}

	public void RemoveCharacter(int iCharacterIndex)
	{
		CCharacter pCharacter = GetCharacter(iCharacterIndex);
		
		lstCharacter.Remove(pCharacter);
	}

	/// <summary>
	/// Replaces the stored character with the given one: the old entry is removed and the new one
	/// appended, so its list position moves to the end, which affects GetCharacterSelected because
	/// that method reads the list by position. The new object gets a fresh CPlayerInfo and becomes
	/// main again if it is marked selected.
	/// </summary>
	public void UpdateCharacter(CCharacter pCharacter)
	{
		CCharacter pOldCharacter = GetCharacter(pCharacter.iCharacterIndex);
		lstCharacter.Remove(pOldCharacter);
		
		CPlayerInfo pNewPlayer = new CPlayerInfo();
		pNewPlayer.Init();
		
		pCharacter.pPlayer		= pNewPlayer;
		pCharacter.SetUserInfo(this);
		
		lstCharacter.Add(pCharacter);

		if( pCharacter.bSelected )
		{
			ChangeCharacter(pCharacter.iCharacterIndex, pCharacter.iSkin);
		}
	}
	
	/// <summary>
	/// Linear search returning the first match, or null when the index is not owned; many callers
	/// below repeat this search inline.
	/// </summary>
	public CCharacter GetCharacter(int iIndex)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( pCharacter.iCharacterIndex == iIndex )
			{
				return pCharacter;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Does not search: it treats iCharacterList as a list position and returns that entry only
	/// when its index equals iCharacterIndex and it is selected. An out-of-range position or any
	/// mismatch gives null.
	/// </summary>
	public CCharacter GetCharacterSelected()
	{
		if( lstCharacter.Count > iCharacterList && lstCharacter[iCharacterList].iCharacterIndex == iCharacterIndex )
		{
			if( lstCharacter[iCharacterList].bSelected )
			{
				return lstCharacter[iCharacterList];
			}
		}
		
		return null;
	}
	
	public bool CheckCharacter(int iIndex)
	{
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			if( lstCharacter[i].iCharacterIndex == iIndex )
			{
				return true;
			}
		}
		
		return false;
	}
	#endregion

	#region [Skill Management]
	/// <summary>
	/// Writes one option level on the first character with this index; iOptionIndex must be inside
	/// arrSkillOptionLevel or the array access throws.
	/// </summary>
	public void SetSkillOptionLevel(int iCharacter, int iOptionIndex, byte btLevel)
	{
		CCharacter pCharacter = null;

		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex)
			{
				pCharacter.arrSkillOptionLevel[iOptionIndex] = btLevel;
				break;
			}
		}
	}

	/// <summary>
	/// Hands the skill to the first matching character, which decides how it is slotted; an unowned
	/// index does nothing.
	/// </summary>
	public void SetSkillActive(int iCharacterIndex, CCharacter.cSkillInfo pSkill)
	{
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			if( lstCharacter[i].iCharacterIndex == iCharacterIndex )
			{
				lstCharacter[i].SetSkillActive(pSkill);
				break;
			}
		}
	}
	#endregion

	#region [Skin Management]
	/// <summary>
	/// Appends to every character with this index, without looking for an existing entry, so
	/// repeated calls store the same skin more than once.
	/// </summary>
	public void AddSkin(int iCharacterIndex, int iSkinIndex)
	{
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			if( lstCharacter[i].iCharacterIndex == iCharacterIndex )
			{
				lstCharacter[i].lstSkin.Add(iSkinIndex);
			}
		}
	}

	/// <summary>
	/// Scans the matching character's skin list; false when the character is not owned or lacks the
	/// skin.
	/// </summary>
	public bool CheckHaveSkin(int iCharacterIndex, int iSkinIndex)
	{
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			if( lstCharacter[i].iCharacterIndex == iCharacterIndex )
			{
				for(int j=0; j<lstCharacter[i].lstSkin.Count; ++j)
				{
					if( lstCharacter[i].lstSkin[j] == iSkinIndex )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	#endregion

	#region [Hunter Management]
	/// <summary>
	/// The hunter calls in this region forward to pMainCharacter, passing the account-wide bGoldUp
	/// and bExpUp flags where the callee takes them.
	/// </summary>
	public bool AddHunterInfo(CUnit pUnit)
	{
		return pMainCharacter.AddHunterInfo(pUnit, bGoldUp, bExpUp);
	}

	public void ResetExperience()
	{
		pMainCharacter.ResetExperience();
	}

	public void SetHunterExp(int iValue)
	{
		pMainCharacter.SetHunterExp(iValue);
	}

	public int GetHunterExp()
	{
		return pMainCharacter.GetHunterExp();
	}

	public void AddHunterGold(int iAddGold)
	{
		pMainCharacter.AddHunterGold(iAddGold, bGoldUp);
	}

	public int GetPrevHunterGold()
	{
		return pMainCharacter.GetPrevHunterGold();
	}

	public int GetHunterGold()
	{
		return pMainCharacter.GetHunterGold();
	}

	public void AddGetItem(int iItemIndex, int iCount)
	{
		pMainCharacter.AddGetItem(iItemIndex, iCount);
	}

	public Dictionary<int, int> GetDropItem()
	{
		return pMainCharacter.GetDropItem();
	}
	
	public short GetPlusLevel()
	{
		return pMainCharacter.GetPlusLevel();
	}

	public Dictionary<int, int> GetHuntMonster()
	{
		return pMainCharacter.GetHuntMonster();
	}

	/// <summary>
	/// Reads the main character's level-up flag without clearing it; ResultLevelUp is the separate
	/// call that processes it.
	/// </summary>
	public bool CheckLevelUp()
	{
		return pMainCharacter.bLevelUp;
	}

	public bool ResultLevelUp()
	{
		return pMainCharacter.ResultLevelUp();
	}
	
	/// <summary>
	/// Sets an upgrade record on the first character with this index and stops; NewCharacter uses
	/// it with level 0 to create the starting records.
	/// </summary>
	public void SetItemUpgrade(int iCharacter, int iIndex, short sLevel, int iExperience = 0)
	{
		CCharacter pCharacter = null;

		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				pCharacter.SetItemUpgrade(iIndex, sLevel, iExperience);
				break;
			}
		}
	}

	/// <summary>
	/// Unlike the overload above, this one does not stop at the first match and applies to every
	/// entry with the index.
	/// </summary>
	public void SetItemUpgrade(int iCharacter, int iIndex)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				pCharacter.SetItemUpgrade(iIndex, true);
			}
		}
	}

	public void SetItemUpgrade(int iIndex, bool bResetStat = true)
	{
		pMainCharacter.SetItemUpgrade(iIndex, bResetStat);
	}

	/// <summary>
	/// Returns 1, not 0, when the character is not owned.
	/// </summary>
	public short GetEquipLevel(int iCharacter, int iIndex)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				return pCharacter.GetEquipLevel(iIndex);
			}
		}

		return 1;
	}

	/// <summary>
	/// Returns null when the character is not owned, so callers must check before use.
	/// </summary>
	public CCharacter.cItemUpgrade GetItemUpgrade(int iCharacter, CItem.e_ItemPart ePart)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				return pCharacter.GetItemUpgrade(ePart);
			}
		}

		return null;
	}

	public CCharacter.cItemUpgrade GetItemUpgrade(int iCharacter, int iIndex)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				return pCharacter.GetItemUpgrade(iIndex);
			}
		}

		return null;
	}
	
	public CCharacter.cItemUpgrade GetItemUpgrade(CItem.e_ItemPart ePart)
	{
		return pMainCharacter.GetItemUpgrade(ePart);
	}

	public CCharacter.cItemUpgrade GetItemUpgrade(int iIndex)
	{
		return pMainCharacter.GetItemUpgrade(iIndex);
	}

	public short GetEquipLevel(int iIndex)
	{
		return pMainCharacter.GetEquipLevel(iIndex);
	}

	#endregion

	#region [Hunter Level]
	/// <summary>
	/// Adds experience, caps the total, then recomputes the rank. When the rank changes it sets
	/// alarms, flags dungeons whose sLimitRank equals the new rank, saves the account, refreshes
	/// the main UI and, on Google login, reports achievement and leaderboard progress. The
	/// levelupHunter quest update at the end runs on every call.
	/// </summary>
	public void AddHunterRankExp(int iExp)
	{	
		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		
		iHunterExp						+= iExp;
		// The cap is the experience for rank 100: with a cap of 5000, 4900 exp plus 300 ends at
		// 5000, not 5200.
		int iMaxExp						= pUnitControl.LevelToExpHunter(100);
		if(iHunterExp > iMaxExp)
		{
			iHunterExp					= iMaxExp;
		}
		
		short sOldRank					= sHunterRank;
		
		sHunterRank						= pUnitControl.ExpToLevelHunter(iHunterExp);
		
		// Dungeon alarms fire only on an exact rank match, so jumping from rank 3 to 5 does not
		// flag a dungeon limited to rank 4.
		if( sOldRank != sHunterRank )
		{
			CSingleton<CGlobalUI>.Instance.bOnAlarmNewHunterRank = true;

			CMapControl pMapControl	= (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			Dictionary<stMapInfo.e_Type, stMapInfo> dicDungeonMapInfo = pMapControl.GetSortFirstDungeonMapInfo();
			
			foreach(stMapInfo.e_Type eType in dicDungeonMapInfo.Keys)
			{
				if( 0 != dicDungeonMapInfo[eType].sLimitRank )
				{
					if( dicDungeonMapInfo[eType].sLimitRank == sHunterRank )
					{
						switch(eType)
						{
						case stMapInfo.e_Type.day_of_week:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek = true;
							break;
							
						case stMapInfo.e_Type.challenge:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge = true;
							break;
							
						case stMapInfo.e_Type.boss:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss = true;
							break;
							
						case stMapInfo.e_Type.mirror:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror = true;
							break;
							
						case stMapInfo.e_Type.pvp:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP = true;
							break;
							
						case stMapInfo.e_Type.illusion:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion = true;
							break;
							
						case stMapInfo.e_Type.gold:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold = true;
							break;
							
						case stMapInfo.e_Type.exp:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP = true;
							break;

						case stMapInfo.e_Type.tournament:
							CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament = true;
							break;
						}
					}
				}
			}

			CSingleton<CFileControl>.Instance.SaveAccount();
			if (null != CSingletonMono<CMainUI>.Instance)
			{
				CSingletonMono<CMainUI>.Instance.RefreshUI();
			}

			if( CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google )
			{
				CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
				string strID = pAchieveControl.GetAchieveID(stAchieve.e_Type.hunterRank, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, sHunterRank);
				if( !string.IsNullOrEmpty(strID) )
				{
					CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle		= true;
					CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve		= true;
					CSingleton<CClient>.Instance.SocialReportProgress(strID, 100);
				}

				// The leaderboard id is looked up with 0 as its last argument, and the score sent
				// is the new rank.
				string strRanking = pAchieveControl.GetRankingID(stRanking.e_Type.hunterRank, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, 0);
				if( !string.IsNullOrEmpty(strRanking) )
				{
					CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle		= true;
					CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard	= true;
					CSingleton<CClient>.Instance.ReportScore(sHunterRank, strRanking);
				}
			}
		}

		// Runs whether or not the rank changed, so quests always see the current rank.
		QuestProcess(CQuestControl.e_Action.levelupHunter, 1, 0, sHunterRank, 0);
	}

	/// <summary>
	/// Sets experience and rank directly, without the cap, alarms, save or quest update that
	/// AddHunterRankExp applies; when the unit control is missing the rank keeps its old value.
	/// </summary>
	public void SetHunterRankExp(int iExp)
	{
		iHunterExp								= iExp;

		CUnitControl pUnitControl	= (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		if( null != pUnitControl )
		{
			sHunterRank								= pUnitControl.ExpToLevelHunter(iHunterExp);
		}
	}
	#endregion

	#region [Skill Passive]
	/// <summary>
	/// Forwards to the main character and returns its result; the next overload applies to every
	/// owned character with the index instead.
	/// </summary>
	public bool AddSkillPassive(int iIndex)
	{
		return pMainCharacter.AddSkillPassive(iIndex);
	}

	public void AddSkillPassive(int iCharacter, int iSkillIndex)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( iCharacter == pCharacter.iCharacterIndex )
			{
				pCharacter.AddSkillPassive(iSkillIndex);
			}
		}
	}
	#endregion

	#region [Last Select Map]
	/// <summary>
	/// Records the map under its own type with the local current time.
	/// </summary>
	public void SetLastSelectMap(stMapInfo sMapInfo)
	{
		SetLastSelectMap(sMapInfo.eType, sMapInfo.iIndex);
	}

	/// <summary>
	/// A non-empty strDate must parse with DateTime.Parse or this throws; an empty one uses the
	/// local current time. Any earlier entry for the type is removed and replaced.
	/// </summary>
	public void SetLastSelectMap(stMapInfo.e_Type eType, int iIndex, string strDate = "")
	{
		DateTime dtNow	= DateTime.Now;
		if( !string.IsNullOrEmpty(strDate) )
		{
			dtNow = DateTime.Parse(strDate);
		}

		if( m_dicLastSelect.ContainsKey(eType) )
		{
			m_dicLastSelect.Remove(eType);
		}
		
		stLastClearMap sInfo;
		sInfo.iMapIndex		= iIndex;
		sInfo.dtDate		= dtNow;
		
		m_dicLastSelect.Add(eType, sInfo);
    }

	/// <summary>
	/// 0 when nothing was stored for the type.
	/// </summary>
	public int GetLastSelectMap(stMapInfo.e_Type eType)
	{
		if( m_dicLastSelect.ContainsKey(eType) )
		{
			return m_dicLastSelect[eType].iMapIndex;
		}
		
		return 0;
	}

	/// <summary>
	/// Among normal and hard entries only, returns the map index whose date is latest; every other
	/// type is ignored. Ties keep the entry enumerated first, and 0 comes back when neither type is
	/// stored. Example: normal saved at 10:00 and hard at 11:00 returns the hard map index.
	/// </summary>
	public int GetLastSelectCompare()
	{
		DateTime dtForCompare						= new DateTime();
		bool bDateInit								= false;
		int iLastSelect								= 0;
		
		foreach(stMapInfo.e_Type eType in m_dicLastSelect.Keys)
		{
			if( stMapInfo.e_Type.normal != eType && stMapInfo.e_Type.hard != eType )
			{
				continue;
			}
			
			// The first qualifying entry seeds the comparison, so a default DateTime is never
			// compared against a real one.
			if( !bDateInit )
			{
				dtForCompare	= m_dicLastSelect[eType].dtDate;
				
				iLastSelect		= m_dicLastSelect[eType].iMapIndex;
				bDateInit		= true;
			}
			else
			{
				int iCompare	= DateTime.Compare(m_dicLastSelect[eType].dtDate, dtForCompare);
				if( iCompare > 0 )
				{
					dtForCompare	= m_dicLastSelect[eType].dtDate;
					
					iLastSelect		= m_dicLastSelect[eType].iMapIndex;
				}
			}
		}
		
		return iLastSelect;
	}
	#endregion

	#region [기타 아이템/물약/몬스터재료 관리]
	/// <summary>
	/// True only when the potion is present with a positive count.
	/// </summary>
	public bool CheckPotion(int iPotionIndex)
	{
		return m_dicHavePotion.ContainsKey(iPotionIndex) && 0 < m_dicHavePotion[iPotionIndex];
	}

	public void UsePotion(int iPotionIndex)
	{
		if( m_dicHavePotion.ContainsKey(iPotionIndex) )
		{
			m_dicHavePotion[iPotionIndex]--;
		}
	}

	/// <summary>
	/// Returns the count of the first non-null entry with the index. Since runes are stored one per
	/// entry, this gives 1 for a rune index no matter how many are owned. Index 0 always gives 0.
	/// </summary>
	public int GetItemCount(int iItemIndex)
	{
		if( 0 == iItemIndex )
		{
			return 0;
		}

		CItem pItem = null;

		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];

			if( null == pItem )
			{
				continue;
			}

			if( pItem.iItemIndex == iItemIndex )
			{
				return pItem.iItemCount;
			}
		}

		return 0;
	}
	
	/// <summary>
	/// First non-null entry with the index, or null; index 0 gives null without scanning.
	/// CreateCoreIndex uses the null result to find unused indices.
	/// </summary>
	public CItem GetItem(int iItemIndex)
	{
		if( 0 == iItemIndex )
		{
			return null;
		}
		
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}
			
			if( pItem.iItemIndex == iItemIndex )
			{
				return pItem;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Flags only the first entry with the index; equipped runes are then left out by every list
	/// builder below.
	/// </summary>
	public void EquipRune(int _iItemIndex, bool bEquip)
	{
		if( 0 == _iItemIndex )
		{
			return;
		}
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			if( lstItem[i].iItemIndex == _iItemIndex )
			{
				lstItem[i].bEquipRune = bEquip;
				
				break;
			}
		}
	}

	/// <summary>
	/// Consumes from the first matching entry only when it holds enough: with 3 owned, using 5
	/// changes nothing, while using 3 drops it to 0 and removes it. The removal waits until after
	/// the loop so the list is not changed while being indexed.
	/// </summary>
	public void UseItem(int _iItemIndex, int _iItemCount = 1)
	{
		if( 0 == _iItemIndex || 0 == _iItemCount )
		{
			return;
		}
		
		bool bRemove			= false;
		CItem pRemove			= null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			if( lstItem[i].iItemIndex == _iItemIndex )
			{
				if( lstItem[i].iItemCount >= _iItemCount )
				{
					lstItem[i].iItemCount -= _iItemCount;
					
					if( lstItem[i].iItemCount <= 0 )
					{
						bRemove		= true;
						pRemove		= lstItem[i];
					}
				}
				
				break;
			}
		}
		
		if( bRemove )
		{
			lstItem.Remove(pRemove);
		}
	}
	
	/// <summary>
	/// Appends a new entry with every field given, without merging into an existing stack; it
	/// refuses when both indices are 0 or the count is 0.
	/// </summary>
	public bool AddItem(int _iItemIndex, CItem.e_Type _eItemType, int _iItemCount, int _iInfoIndex = 0, int _iRuneExp = 0, byte _btRuneLevel = 0, bool _bEuqipRune = false)
	{
		if( (0 == _iItemIndex && 0 == _iInfoIndex) || 0 == _iItemCount )
		{
			return false;
		}
		
		lstItem.Add( new CItem(_iItemIndex, _eItemType, _iItemCount, _iInfoIndex, _iRuneExp, _btRuneLevel, _bEuqipRune) );
		
		return true;
	}

	/// <summary>
	/// Grants an item and returns the index of the entry it touched, or 0. Reserved indices add to
	/// account values instead of the inventory; a character item creates the character or, if
	/// already owned, converts into part items; runes add one entry per unit; anything else stacks
	/// onto an existing entry or adds one.
	/// </summary>
	public int AddItem(int _iItemIndex, int _iItemCount)
	{
		int iResultIndex = 0;
		
		if( 0 == _iItemIndex || 0 == _iItemCount )
		{
			return iResultIndex;
		}

		// 899995 adds to iRankPoint, 899996 goes through AddHunterRankExp, 899997 adds to iLife,
		// 899998 to iGold and 899999 to iCash; each returns 0 without touching lstItem.
		if( 899995 == _iItemIndex )
		{
			iRankPoint += _iItemCount;
			return iResultIndex;
		}
		
		if( 899996 == _iItemIndex )
		{
			AddHunterRankExp(_iItemCount);
			return iResultIndex;
		}
				
		if( 899997 == _iItemIndex )
		{
			iLife += _iItemCount;
			return iResultIndex;
		}
		
		if( 899998 == _iItemIndex )
		{
			iGold += _iItemCount;
			return iResultIndex;
		}
		
		if( 899999 == _iItemIndex )
		{
			iCash += _iItemCount;
			return iResultIndex;
		}
		
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type eItemType = pItemControl.GetItemType(_iItemIndex);
		
		if( CItem.e_Type.character == eItemType )
		{
			stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo(_iItemIndex);
			if( !CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(sItemChaInfo.iCharacterIndex) )
			{
				// The team buffs are copied before NewCharacter, which rebuilds lstTeamBuff
				// through AddCharacter, so the new list can be compared with the old one.
				List<stTeamBuff> lstCopyTemaBuff	= new List<stTeamBuff>();
				lstCopyTemaBuff.AddRange(lstTeamBuff.ToArray());
				
				CSingleton<CClient>.Instance.pUser.pUserInfo.NewCharacter(sItemChaInfo.iCharacterIndex, false);

				// Shows a message for the first buff absent from the snapshot, then sets the alarm
				// and saves; the break means further new buffs from the same call get no message.
				for(int i=0; i<lstTeamBuff.Count; ++i)
				{
					bool bResult		= false;

					stTeamBuff sBuff	= lstTeamBuff[i];

					for(int j=0; j<lstCopyTemaBuff.Count; ++j)
					{
						if( lstCopyTemaBuff[j].iIndex == sBuff.iIndex )
						{
							bResult		= true;
							break;
						}
					}

					if( !bResult )
					{
						CSystemMessageControl pSysMsg		= (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
						CLanguageControl m_pLanguageControl	= (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);						
					
						string strMsg = m_pLanguageControl.GetText(sBuff.iCodeBuff);
						// The [value] placeholder is filled with fValue rounded down, so 12.7
						// shows as 12.
						strMsg		  = strMsg.Replace("[value]", Mathf.FloorToInt(sBuff.fValue).ToString());	
						strMsg				= m_pLanguageControl.GetText(20001608) + "\n" + m_pLanguageControl.GetText(sBuff.iCodeName) + " - " + strMsg;

						pSysMsg.Add(E_SYS_MESSAGE.centerItem, 5.0f, strMsg);

						CSingleton<CGlobalUI>.Instance.bOnAlarmNewTeamBuff = true;
						CSingleton<CFileControl>.Instance.SaveAccount();
						break;
					}
				}
			}
			else
			{
				// Already owned: grants sRankInfo.iMinimumCount of the character's part item, for
				// the character's minimum rank, through a recursive AddItem; _iItemCount is not
				// used in this branch.
				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
				CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

				stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(sItemChaInfo.iCharacterIndex);
				stRank sRankInfo = pAdvanceControl.GetRankInfo(sCharacterInfo.btMinimunRank);

				CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(sItemChaInfo.iCharacterPart, sRankInfo.iMinimumCount);
			}
		}
		else if( CItem.e_Type.rune == eItemType )
		{
			// One entry per unit with count 1, so a count of 3 appends three separate entries and
			// returns the rune's index.
			for(int i=0; i<_iItemCount; ++i)
			{
				CItem pGetItem = new CItem(_iItemIndex, eItemType, 1);
				iResultIndex = pGetItem.iItemIndex;
				lstItem.Add(pGetItem);
			}
		}
		else
		{
			bool bExist = false;
			
			for(int i=0; i<lstItem.Count; ++i)
			{
				if( lstItem[i].iItemIndex == _iItemIndex )
				{
					iResultIndex = lstItem[i].iItemIndex;
					lstItem[i].iItemCount += _iItemCount;
					bExist = true;
					break;
				}
			}
			
			if( !bExist )
			{
				// Only types below e_Type.max are added, so an index that GetItemType reports as
				// max is dropped and 0 is returned.
				if( CItem.e_Type.max > eItemType )
				{
					CItem pItem		= new CItem(_iItemIndex, eItemType, _iItemCount);
					iResultIndex	= pItem.iItemIndex;
					lstItem.Add( pItem );
				}
			}
		}

		return iResultIndex;
	}

	/// <summary>
	/// Sets an absolute count: 0 deletes the first matching entry, and a missing entry is created
	/// with its type from the item table.
	/// </summary>
	public void SetItemCount(int _iItemIndex, int _iItemCount)
	{
		if( 0 == _iItemIndex )
		{
			return;
		}
		
		if( 0 == _iItemCount )
		{
			DeleteItem(_iItemIndex);
			return;
		}
		
		bool bExist = false;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			if( lstItem[i].iItemIndex == _iItemIndex )
			{
				lstItem[i].iItemCount = _iItemCount;
				bExist = true;
				break;
			}
		}
		
		if( !bExist )
		{
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			lstItem.Add( new CItem(_iItemIndex, pItemControl.GetItemType(_iItemIndex), _iItemCount) );
		}
	}
	
	/// <summary>
	/// Adds a signed delta to the first matching entry, or creates an entry with that count; unlike
	/// RemoveItem it never removes an entry that reaches 0.
	/// </summary>
	public void UpdateItemCount(int _iItemIndex, int _iItemCount)
	{
		if( 0 == _iItemIndex || 0 == _iItemCount )
		{
			return;
		}
		
		bool bExist = false;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			if( lstItem[i].iItemIndex == _iItemIndex )
			{
				lstItem[i].iItemCount += _iItemCount;
				bExist = true;
				break;
			}
		}
		
		if( !bExist )
		{
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			lstItem.Add( new CItem(_iItemIndex, pItemControl.GetItemType(_iItemIndex), _iItemCount) );
		}
	}
	
	/// <summary>
	/// Removes the first non-null entry with the index; an index not in the list changes nothing.
	/// </summary>
	public void DeleteItem(int _iItemIndex)
	{
		CItem pItem = null;

		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}
			
			if( pItem.iItemIndex == _iItemIndex )
			{
				lstItem.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Subtracts without a floor and removes the entry at 0 or below; it returns true whenever an
	/// entry was found, even if it held fewer than _iCount. Example: 2 owned, removing 3 leaves -1
	/// and the entry is dropped.
	/// </summary>
	public bool RemoveItem(int _iItemIndex, int _iCount = 1)
	{
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}
			
			if( pItem.iItemIndex == _iItemIndex )
			{
				pItem.iItemCount -= _iCount;
				if( 0 >= pItem.iItemCount )
				{
					lstItem.RemoveAt(i);
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds a new list of visible items: entries whose iInfoIndex is 400006, 400007 or 400008,
	/// the item index 440007, and equipped runes are skipped. Passing e_Type.max returns every
	/// remaining type.
	/// </summary>
	public List<CItem> GetItemList(CItem.e_Type eType)
	{
		List<CItem> lstResult = new List<CItem>();
		
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}

			if( 400006 == pItem.iInfoIndex || 400007 == pItem.iInfoIndex || 400008 == pItem.iInfoIndex || 440007 == pItem.iItemIndex )
			{
				continue;
			}

			if( pItem.bEquipRune )
			{
				continue;
			}
			
			if( CItem.e_Type.max == eType || pItem.eItemType == eType )
			{
				lstResult.Add(pItem);
			}
		}

		return lstResult;
	}

	/// <summary>
	/// Etc items only, with the same exclusions except 440007; passing e_SubType.max returns every
	/// sub type.
	/// </summary>
	public List<CItem> GetItemEtcList(stEtcInfo.e_SubType eSubType)
	{
		List<CItem> lstResult = new List<CItem>();
		
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}
			
			if( 400006 == pItem.iInfoIndex || 400007 == pItem.iInfoIndex || 400008 == pItem.iInfoIndex )
			{
				continue;
			}
			
			if( pItem.bEquipRune )
			{
				continue;
			}

			if( CItem.e_Type.etc != pItem.eItemType )
			{
				continue;
			}

			if( stEtcInfo.e_SubType.max == eSubType || pItem.sEtcInfo.eSubType == eSubType )
			{
				lstResult.Add(pItem);
			}
		}
		
		return lstResult;
	}
	
	/// <summary>
	/// Filters items of eType by material group: a weapon part accepts btGroup 1 only, and every
	/// other part accepts btGroup 2 only.
	/// </summary>
	public List<CItem> GetItemList(CItem.e_Type eType, CItem.e_ItemPart eSelectPart)
	{
		List<CItem> lstResult = new List<CItem>();
		
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}

			if( 400006 == pItem.iInfoIndex || 400007 == pItem.iInfoIndex || 400008 == pItem.iInfoIndex )
			{
				continue;
			}

			if( pItem.bEquipRune )
			{
				continue;
			}
			
			if( pItem.eItemType == eType )
			{
				if( CItem.e_ItemPart.weapon == eSelectPart )
				{
					if( pItem.sMaterialInfo.btGroup != 1 )
					{
						continue;
					}
				}
				else
				{
					if( pItem.sMaterialInfo.btGroup != 2 )	// 방어구 재료
					{
						continue;
					}
				}

				lstResult.Add(pItem);
			}
		}
		
		return lstResult;
	}
	
	/// <summary>
	/// Unequipped runes for one part with a non-zero count, after the same info-index exclusions.
	/// </summary>
	public List<CItem> GetRuneItemList(CItem.e_ItemPart ePart)
	{
		List<CItem> lstResult = new List<CItem>();
		
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}

			if( 400006 == pItem.iInfoIndex || 400007 == pItem.iInfoIndex || 400008 == pItem.iInfoIndex )
			{
				continue;
			}

			if( pItem.bEquipRune )
			{
				continue;
			}
			
			if( 0 == pItem.iItemCount )
			{
				continue;
			}
			
			if( CItem.e_Type.rune == pItem.eItemType && ePart == pItem.sRuneInfo.ePart )
			{
				lstResult.Add(pItem);
			}
		}
		
		return lstResult;
	}

	/// <summary>
	/// Counts entries, not quantities, per category and reports true when runes, materials or etc
	/// items exceed btInvenMax. With a cap of 30, 31 rune entries give true and 30 give false;
	/// other item types are not counted.
	/// </summary>
	public bool CheckInvenMax()
	{
		int iRuneCount = 0;
		int iItemCount = 0;
		int iEtcCount  = 0;
		
		CItem pItem = null;
		
		for(int i=0; i<lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			
			if( null == pItem )
			{
				continue;
			}
			
			switch(pItem.eItemType)
			{
			case CItem.e_Type.rune:
				iRuneCount++;
				break;
				
			case CItem.e_Type.material:
				iItemCount++;
				break;
				
			case CItem.e_Type.etc:
				iEtcCount++;
				break;
			}
		}
		
		return ( iItemCount > btInvenMax || iRuneCount > btInvenMax || iEtcCount > btInvenMax );
	}

	/// <summary>
	/// Returns whatever the part's upgrade record holds in that slot; an unowned character gives
	/// the shared pNullEquipCore.
	/// </summary>
	public CItem GetEquipCore(int iCharacterIndex, int iSlot, CItem.e_ItemPart ePart)
	{
		CCharacter pCharacter = null;

		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( pCharacter.iCharacterIndex == iCharacterIndex )
			{
				CCharacter.cItemUpgrade pItemUpgrade = pCharacter.GetItemUpgrade(ePart);
				return pItemUpgrade.GetRuneSlotItem(iSlot);
			}
		}
		
		return pNullEquipCore;
	}

	/// <summary>
	/// Records the rune by item index in the upgrade record of the rune's own part, taken from
	/// sRuneInfo, not a part the caller chooses.
	/// </summary>
	public void SetEquipCore(int iCharacterIndex, int iSlot, CItem pItem)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( pCharacter.iCharacterIndex == iCharacterIndex )
			{
				CCharacter.cItemUpgrade pItemUpgrade = pCharacter.GetItemUpgrade(pItem.sRuneInfo.ePart);
				pItemUpgrade.SetRuneInfo(iSlot, pItem.iItemIndex);
				break;
			}
		}
	}

	/// <summary>
	/// Removes the rune from the upgrade record of its own part, matching by item index.
	/// </summary>
	public void RemoveEquipCore(int iCharacterIndex, CItem pItem)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( pCharacter.iCharacterIndex == iCharacterIndex )
			{
				CCharacter.cItemUpgrade pItemUpgrade = pCharacter.GetItemUpgrade(pItem.sRuneInfo.ePart);
				pItemUpgrade.RemoveRuneInfo(pItem.iItemIndex);
				break;
			}
		}
	}
	#endregion

	#region [FriendSystem]
	/// <summary>
	/// Adds the invite unless one with the same lUserSeq is already listed.
	/// </summary>
	public void AddInvite(stFriend sInvite)
	{
		bool bResult	= false;
		for(int i=0; i<lstInvite.Count; ++i)
		{
			if( lstInvite[i].lUserSeq == sInvite.lUserSeq )
			{
				bResult	= true;
				break;
			}
		}

		if( !bResult )
		{
			lstInvite.Add(sInvite);
		}
	}

	/// <summary>
	/// Removes the first invite with this lUserSeq; a missing one changes nothing.
	/// </summary>
	public void RemoveInviteFriend(long lUserSeq)
	{
		bool bResult		= false;
		int iRemoveIndex	= 0;

		for(int i=0; i<lstInvite.Count; ++i)
		{
			if( lstInvite[i].lUserSeq == lUserSeq )
			{
				bResult			= true;
				iRemoveIndex	= i;
				break;
			}
		}

		if( bResult )
		{
			lstInvite.RemoveAt(iRemoveIndex);
		}
	}

	public List<stFriend> GetInviteFriend()
	{
		return lstInvite;
	}

	// lstRecommend에 저장
	public void AddRecommendFriend(stFriend sRecommend)
	{
		bool bResult	= false;

		for(int i=0; i<lstRecommend.Count; ++i)
		{
			if( lstRecommend[i].lUserSeq == sRecommend.lUserSeq )
			{
				bResult			= true;
				break;
			}
		}

		if( !bResult )
		{
			lstRecommend.Add(sRecommend);
		}
	}

	/// <summary>
	/// Returns the stored list itself, not a copy, when iCount is 0 or at least the list size;
	/// otherwise draws iCount distinct entries at random into a new list. Example: with 5 stored
	/// and iCount 2, two different positions from 0 to 4 are picked.
	/// </summary>
	public List<stFriend> GetRecommendFriend(int iCount)
	{
		if( lstRecommend.Count <= iCount || 0 == iCount )
		{
			return lstRecommend;
		}
		
		List<stFriend> lstResult		= new List<stFriend>();

		//랜덤 추출용 변수 추가
		List<int> lstIndex				= new List<int>();
		// Positions still available for drawing; each draw removes its position so no entry
		// repeats.
		for(int i=0; i<lstRecommend.Count; ++i)
		{
			lstIndex.Add(i);
		}

		for(int i=0; i<iCount; ++i)
		{
			//최초 랜덤 인덱스를 만들고
			int iRandIndex = UnityEngine.Random.Range(0, lstIndex.Count);

			//레스트 전체있는 아이템을
			lstResult.Add(lstRecommend[lstIndex[iRandIndex]]);
			//넘어온 인덱스에 맞는 아이템만 가져갔으니 중복이 나오지 않게 리스트에서 제거
			lstIndex.RemoveAt(iRandIndex);
		}

		return lstResult;
	}

	/// <summary>
	/// Removes the first recommendation with this lUserSeq; a missing one changes nothing.
	/// </summary>
	public void RemoveRecommendFriend(long lUserSeq)
	{
		bool bResult		= false;
		int iRemoveIndex	= 0;
		
		for(int i=0; i<lstRecommend.Count; ++i)
		{
			if( lstRecommend[i].lUserSeq == lUserSeq )
			{
				bResult			= true;
				iRemoveIndex	= i;
				break;
			}
		}
		
		if( bResult )
		{
			lstRecommend.RemoveAt(iRemoveIndex);
		}
	}
	#endregion

	#region [Rank Point]
	public void ClearRankPoint()
	{
		m_dicRankPoint.Clear();
	}

	/// <summary>
	/// Adds only when missing, so an existing level is never overwritten here.
	/// </summary>
	public void SetRankPoint(int iIndex, byte btLevel)
	{
		if( !m_dicRankPoint.ContainsKey(iIndex) )
		{
			m_dicRankPoint.Add(iIndex, btLevel);
		}
	}

	/// <summary>
	/// SetRankPoint ensures an entry at level 0 first, so the first upgrade yields level 1 and each
	/// later call adds 1.
	/// </summary>
	public void UpgradeRankPointLevel(int iIndex)
	{
		SetRankPoint(iIndex, 0);
		m_dicRankPoint[iIndex]++;
	}

	/// <summary>
	/// Sums the bonus of every rank-point definition with this buff type whose apply filter
	/// matches; a definition with slot 0, gender none or ui type none matches any argument. Each
	/// bonus is the owned level times fBuffValue, rounded by CDefine.ToHalfAdjust to one decimal
	/// when fBuffValue prints with a dot, else to a whole number. Example: level 3 with 1.5 gives
	/// 4.5, level 3 with 2 gives 6, and unowned definitions add 0.
	/// </summary>
	public float GetRankPointStats(cRankPointValue.e_BuffType eBuffType, byte btSkillSlot = 0, stCharacterInfo.e_Gender eGender = stCharacterInfo.e_Gender.none, stCardInfo.e_AttackType eUIType = stCardInfo.e_AttackType.none)
	{
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		float fResult = 0;
		for(int i=0; i<pAdvanceControl.lstRankPointValue.Count; ++i)
		{
			cRankPointValue pValue = pAdvanceControl.lstRankPointValue[i];

			if( null == pValue )
			{
				continue;
			}

			if( eBuffType != pValue.eBuffType )
			{
				continue;
			}

			bool bResult = true;

			switch(pValue.eApplyType)
			{
			case cRankPointValue.e_ApplyType.none:
				break;

			case cRankPointValue.e_ApplyType.skill:
				if( btSkillSlot != pValue.btSkillSlot && 0 != pValue.btSkillSlot )
				{
					bResult = false;
				}
				break;

			case cRankPointValue.e_ApplyType.gender:
				if( eGender != pValue.eGender && stCharacterInfo.e_Gender.none != pValue.eGender )
				{
					bResult = false;
				}
				break;
				
			case cRankPointValue.e_ApplyType.uiType:
				if( eUIType != pValue.eUIType && stCardInfo.e_AttackType.none != pValue.eUIType )
				{
					bResult = false;
				}
				break;
			}

			if( bResult )
			{
				float fValue = GetRankPointLevel(pValue.iIndex) * pValue.fBuffValue;
				if( pValue.fBuffValue.ToString().Contains(".") )
				{
					fValue = (float)CDefine.ToHalfAdjust(fValue, 1);
				}
				else
				{
					fValue = (float)CDefine.ToHalfAdjust(fValue, 0);
				}

				fResult += fValue;
			}
		}

		return fResult;
	}
	
	/// <summary>
	/// 0 for an index that was never set.
	/// </summary>
	public byte GetRankPointLevel(int iIndex)
	{
		if( m_dicRankPoint.ContainsKey(iIndex) )
		{
			return m_dicRankPoint[iIndex];
		}

		return 0;
	}

	/// <summary>
	/// For each owned entry of this point type, adds btPoint for every level from 1 up to the owned
	/// level, so level 3 adds the points of levels 1, 2 and 3; levels with no cRankPoint add
	/// nothing.
	/// </summary>
	public int GetTotalRankPoint(cRankPoint.e_PointType ePointType)
	{
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		int iResult = 0;

		foreach(int key in m_dicRankPoint.Keys)
		{
			cRankPointValue pValue = pAdvanceControl.GetRankPointValue(key);

			if( null == pValue )
			{
				continue;
			}

			if( pValue.ePointType != ePointType )
			{
				continue;
			}
			
			for(byte i=1; i<=m_dicRankPoint[key]; ++i)
			{
				cRankPoint pPoint = pAdvanceControl.GetRankPoint(pValue.ePointType, i);

				if( null == pPoint )
				{
					continue;
				}

				iResult += pPoint.btPoint;
			}
		}

		return iResult;
	}

	/// <summary>
	/// Same walk as GetTotalRankPoint across every point type, also summing gold per level; both
	/// outputs are reset to 0 first.
	/// </summary>
	public void CalcTotalRankPointGold(ref int _iPoint, ref int _iGold)
	{
		_iPoint					= 0;
		_iGold					= 0;

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		
		foreach(int key in m_dicRankPoint.Keys)
		{
			cRankPointValue pValue = pAdvanceControl.GetRankPointValue(key);
			
			if( null == pValue )
			{
				continue;
			}
			
			for(byte i=1; i<=m_dicRankPoint[key]; ++i)
			{
				cRankPoint pPoint = pAdvanceControl.GetRankPoint(pValue.ePointType, i);
				
				if( null == pPoint )
				{
					continue;
				}
				
				_iPoint			+= pPoint.btPoint;
				_iGold			+= pPoint.iGold;
			}
		}
	}
	#endregion

	#region PVP

	/// <summary>
	/// Clears the team of this type and puts back three fixed cTeamCharacter entries.
	/// </summary>
	public void ResetTeam(e_TeamType eTeamType)
	{
		cTeamInfo pTeam = GetTeam(eTeamType);
		pTeam.Reset();
		pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
		pTeam.AddTeamCharacter(new cTeamCharacter(1, 1, 0));
		pTeam.AddTeamCharacter(new cTeamCharacter(2, 5, 0));
	}

	public void AddTeamCharacter(e_TeamType eTeamType, cTeamCharacter pTeamCharacter)
	{
		cTeamInfo pTeam = GetTeam(eTeamType);
		pTeam.AddTeamCharacter(pTeamCharacter);
	}

	/// <summary>
	/// GetTeam(0) resolves to the int overload, so this edits the team of the currently selected
	/// map, or pve when no game mode exists.
	/// </summary>
	public void AddTeamCharacter(int iCharacterIndex, int iUnitIndex)
	{
		cTeamInfo pTeam = GetTeam(0);
		pTeam.AddTeamCharacter(iCharacterIndex, iUnitIndex);
	}

	/// <summary>
	/// 선택된 캐릭터 해제
	/// </summary>
	/// <param name="btSlot"></param>
	public void DiscardTeamCharacter(byte btSlot)
	{
		// Uses the team of the currently selected map, as GetTeam(0) does above.
		cTeamInfo pTeam = GetTeam(0);
		pTeam.RemoveTeamAuto(btSlot);
	}

	/// <summary>
	/// Searches the current map's team; null when the character is not in it.
	/// </summary>
	public cTeamCharacter GetTeamCharacter(int iCharacterIndex)
	{
		cTeamInfo pTeam = GetTeam(0);
		foreach(byte key in pTeam.dicTeamCharacter.Keys)
		{
			if( pTeam.dicTeamCharacter[key].iCharacterIndex == iCharacterIndex )
			{
				return pTeam.dicTeamCharacter[key];
			}
		}

		return null;
	}

	/// <summary>
	/// Picks the team type from a map: iSelectMapForce when non-zero, else the game mode's selected
	/// map. No game mode, a map index of 0 or less, or a map type not listed below gives pve. The
	/// team is created on first use, so this never returns null.
	/// </summary>
	public cTeamInfo GetTeam(int iSelectMapForce = 0)
	{
		e_TeamType eTeamType = e_TeamType.pve;

		if( null != CSingleton<CClient>.Instance.pGameMode )
		{
			int iMapIndex = iSelectMapForce;
			if( 0 == iMapIndex )
			{
				iMapIndex = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
			}

			if( 0 < iMapIndex )
			{
				CMapControl pMapControl	= (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
				stMapInfo sMapInfo = pMapControl.GetMapInfo(iMapIndex);

				// pvp and tournament maps use their Buffer team types; each other listed map type
				// uses the team type of the same name.
				if( stMapInfo.e_Type.pvp == sMapInfo.eType )
				{
					eTeamType = e_TeamType.pvpBuffer;
				}
				else if( stMapInfo.e_Type.challenge == sMapInfo.eType )
				{
					eTeamType = e_TeamType.challenge;
				}
				else if( stMapInfo.e_Type.gold == sMapInfo.eType )
				{
					eTeamType = e_TeamType.gold;
				}
				else if( stMapInfo.e_Type.exp == sMapInfo.eType )
				{
					eTeamType = e_TeamType.exp;
				}
				else if( stMapInfo.e_Type.illusion == sMapInfo.eType )
				{
					eTeamType = e_TeamType.illusion;
				}
				else if( stMapInfo.e_Type.boss == sMapInfo.eType )
				{
					eTeamType = e_TeamType.boss;
				}
				else if( stMapInfo.e_Type.mirror == sMapInfo.eType )
				{
					eTeamType = e_TeamType.mirror;
				}
				else if( stMapInfo.e_Type.time == sMapInfo.eType )
				{
					eTeamType = e_TeamType.time;
				}
				else if( stMapInfo.e_Type.day_of_week == sMapInfo.eType )
				{
					eTeamType = e_TeamType.day_of_week;
				}
				else if( stMapInfo.e_Type.tournament == sMapInfo.eType )
				{
					eTeamType = e_TeamType.tournamentBuffer;
				}
			}
		}

		if( !m_dicTeamInfo.ContainsKey(eTeamType) )
		{
			cTeamInfo pTeam = new cTeamInfo();
			pTeam.eTeamType = eTeamType;
			m_dicTeamInfo.Add(eTeamType, pTeam);
		}

		return m_dicTeamInfo[eTeamType];
	}

	/// <summary>
	/// Creates the team on first request, so this never returns null.
	/// </summary>
	public cTeamInfo GetTeam(e_TeamType eTeamType)
	{
		if( !m_dicTeamInfo.ContainsKey(eTeamType) )
		{
			cTeamInfo pTeam = new cTeamInfo();
			pTeam.eTeamType = eTeamType;
			m_dicTeamInfo.Add(eTeamType, pTeam);
		}
		
		return m_dicTeamInfo[eTeamType];
	}

	/// <summary>
	/// Counts members of the team, creating an empty team if none exists.
	/// </summary>
	public int GetTeamCharacterCount(e_TeamType eTeamType)
	{
		return GetTeam(eTeamType).CharacterCount();
	}

	public bool CheckTeam(e_TeamType eTeamType, int iIndex)
	{
		return GetTeam(eTeamType).CheckTeam(iIndex);
	}

	/// <summary>
	/// Sort comparison: order difference minus ten times the power difference, so power usually
	/// decides. Example: orders 3 and 1 with powers 100 and 90 give 2 - 100 = -98, putting a first
	/// despite its larger order.
	/// </summary>
	public static int SortByOrder(CCharacter a, CCharacter b)
	{
		int iPower_A = a.iCalcPower * 10;
		int iPower_B = b.iCalcPower * 10;

		return a.sCharacterInfo.iOrder - b.sCharacterInfo.iOrder - (iPower_A - iPower_B);
	}

	/// <summary>
	/// Sorts a copy so lstCharacter keeps its order, then sums iCalcPower of the first five, or of
	/// all when fewer are owned.
	/// </summary>
	public int GetHightTeamPower()
	{
		List<CCharacter> lstCharacter = new List<CCharacter>();
		lstCharacter.AddRange(this.lstCharacter.ToArray());
		lstCharacter.Sort(SortByOrder);
		
		int iResult						= 0;
		for(int i=0; i<5; ++i)
		{
			if( i < lstCharacter.Count )
			{
				iResult					+= lstCharacter[i].iCalcPower;
			}
		}

		return iResult;
	}

	/// <summary>
	/// Returns the team's power and, when it beats iPrevTeamPower, raises that record and on Google
	/// login reports the new value to the team-power leaderboard. The first call only seeds the
	/// record and reports nothing.
	/// </summary>
	public int CalcTeamPower(e_TeamType eTeamType)
	{
		int iResult			= GetTeam(eTeamType).CalcTeamPower(this);
		if(0 == iPrevTeamPower)
		{
			iPrevTeamPower	= iResult;
		}
		if(iPrevTeamPower < iResult)
		{
			iPrevTeamPower	= iResult;

			if( CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google )
			{
				CAchieveControl pAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
				string strID = pAchieveControl.GetRankingID(stRanking.e_Type.teamPower, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, 0);
				if( !string.IsNullOrEmpty(strID) )
				{
					CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle		= true;
					CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard	= true;
					CSingleton<CClient>.Instance.ReportScore(iResult, strID);
				}
			}
		}

		return iResult;
	}
	#endregion

	#region [Tutorial]
	/// <summary>
	/// Records a tutorial as done, along with every earlier tutorial of its type by order. Index 0
	/// from GetTutorial means none and is ignored; an already recorded tutorial, an index absent
	/// from dicTutorial, or one whose order has no entry stops here.
	/// </summary>
	public void SaveMyTutorial(int iTutorialIndex)
	{
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);

		stTutorial sTutorial = pTutorialControl.GetTutorial(iTutorialIndex);

		if(0 == sTutorial.iIndex)
		{
			//0은 없는 튜토리얼 이므로 넘어간다.
			return;
		}

		if(!lstTutorial[sTutorial.eType].Exists(delegate(int value)
			{
				return iTutorialIndex == value;
			}))
		{
			// 튜토리얼 리스트에 존재하는지 확인
			if(!pTutorialControl.dicTutorial.ContainsKey(iTutorialIndex))
			{
				return;
			}

			// Order 정보가 있는 튜토리얼인지 확인
			if(!pTutorialControl.dicOrderTutorial[sTutorial.eType].ContainsKey(pTutorialControl.dicTutorial[iTutorialIndex].iOrder))
			{
				return;
			}

			lstTutorial[sTutorial.eType].Add(iTutorialIndex);

			// 처리하지 못한 튜토리얼 추가
			foreach(int iOrder in pTutorialControl.dicOrderTutorial[sTutorial.eType].Keys)
			{
				// The break assumes order keys enumerate in ascending order; keys after the first
				// order at or past the current one are never visited.
				if( iOrder < pTutorialControl.dicTutorial[iTutorialIndex].iOrder )
				{
					if(!lstTutorial[sTutorial.eType].Exists(delegate(int value)
					{
						return pTutorialControl.dicOrderTutorial[sTutorial.eType][iOrder].iIndex == value;
					}))
					{
						lstTutorial[sTutorial.eType].Add(pTutorialControl.dicOrderTutorial[sTutorial.eType][iOrder].iIndex);
					}
				}
				else
				{
					break;
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// True when the area reward id has been saved.
	/// </summary>
	public bool GetAreaReward(int iAreaReward)
	{
		bool bCheck = true;
		return lstAreaReward.Exists(delegate(int value)
		{
			return iAreaReward == value;
		}) == bCheck;
	}

	/// <summary>
	/// Saves the id once; duplicates are ignored.
	/// </summary>
	public void SaveAreaReward(int iAreaReward)
	{

		if(!lstAreaReward.Exists(delegate(int value)
		{
			return iAreaReward == value;
		}))
		{
			lstAreaReward.Add(iAreaReward);
		}
	}

	/// <summary>
	/// strType must be a key seeded by the constructor, or the indexer throws KeyNotFoundException;
	/// the same holds for SaveDungeonReward.
	/// </summary>
	public	bool GetDungeonReward(string strType, int iPVPReward)
	{
		
		bool bCheck = true;
		return dicDungeonReward[strType].Exists(delegate(int value)
		{
			return iPVPReward == value;
		}) == bCheck;
	}

	public	void SaveDungeonReward(string strType, int iPVPReward)
	{
		if(!dicDungeonReward[strType].Exists(delegate(int value)
		{
			return iPVPReward == value;
		}))
		{
			dicDungeonReward[strType].Add(iPVPReward);
		}

	}	

	/// <summary>
	/// Adds the string once; ExistPurchaseInfo checks membership with ordinal string equality.
	/// </summary>
	public	void AddPurchaseInfo(string strValue)
	{
		if(!m_lstPurchaseInfo.Exists(delegate(string value)
		{
			return strValue == value;
		}))
		{
			m_lstPurchaseInfo.Add(strValue);
		}
	}
	public	bool ExistPurchaseInfo(string strValue)
	{
		for(int i=0; i<m_lstPurchaseInfo.Count; ++i)
		{
			if( m_lstPurchaseInfo[i] == strValue )
			{
				return true;
			}
		}
		
		return false;
	}
		
	/// <summary>
	/// Same add-once pattern for install-app rewards, checked by ExistAddInstallAppReward.
	/// </summary>
	public	void AddInstallAppReward(string strInstallAppReward)
	{
		if(!m_lstInstallAppReward.Exists(delegate(string value)
		                           {
			return strInstallAppReward == value;
		}))
		{
			m_lstInstallAppReward.Add(strInstallAppReward);
		}

	}
	public bool ExistAddInstallAppReward(string strInstallAppReward)
	{
		for(int i=0; i<m_lstInstallAppReward.Count; ++i)
		{
			if( m_lstInstallAppReward[i] == strInstallAppReward )
			{
				return true;
			}
		}
		
		return false;
	}
	
	#region Google/iOS Purchase Retry
	/// <summary>
	/// Same add-once list pattern for iOS purchase records and, below, non-consumable purchase
	/// records.
	/// </summary>
	public void AddiOSPurchaseInfo(string strValue)
	{
		if(!m_lstiOSPurchaseInfo.Exists(delegate(string value)
		{
			return strValue == value;
		}))
		{
			m_lstiOSPurchaseInfo.Add(strValue);
		}
	}

	public	bool ExistiOSPurchaseInfo(string strValue)
	{
		for(int i=0; i<m_lstiOSPurchaseInfo.Count; ++i)
		{
			if( m_lstiOSPurchaseInfo[i] == strValue )
			{
				return true;
			}
		}
		
		return false;
	}

	public void AddNoneConsumePurchaseInfo(string strValue)
	{
		if(!m_lstNoneConsumePurchaseInfo.Exists(delegate(string value)
		{
			return strValue == value;
		}))
		{
			m_lstNoneConsumePurchaseInfo.Add(strValue);
		}
	}

	public	bool ExistNoneConsumePurchaseInfo(string strValue)
	{
		for(int i=0; i<m_lstNoneConsumePurchaseInfo.Count; ++i)
		{
			if( m_lstNoneConsumePurchaseInfo[i] == strValue )
			{
				return true;
			}
		}
		
		return false;
	}
	#endregion

	/// <summary>
	/// Appends to the first matching character without a duplicate check.
	/// </summary>
	public void SetRelic(int iCharacterIndex, int iRelic)
	{
		CCharacter pCharacter = null;

		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];

			if( pCharacter.iCharacterIndex == iCharacterIndex )
			{
				pCharacter.lstRelic.Add(iRelic);
				break;
			}
		}
	}

	/// <summary>
	/// Plain per-account counters with add, reset and get; unlike the properties above they are
	/// stored without an offset.
	/// </summary>
	private int m_iEvadeCount = 0;						public void AddEvadeCount() { m_iEvadeCount++; }							public void ResetEvadeCount() { m_iEvadeCount = 0; }	public int GetEvadeCount() { return m_iEvadeCount; }
	private int m_iSkillUseCount = 0;					public void AddSkillUseCount() { m_iSkillUseCount++; }						public void ResetSkillUseCount() { m_iSkillUseCount = 0; }	public int GetSkillUseCount() { return m_iSkillUseCount; }
	private int m_iHittedCount = 0;						public void AddHittedCount() { m_iHittedCount++; }							public void ResetHittedCount() { m_iHittedCount = 0; }	public int GetHittedCount() { return m_iHittedCount; }

	#region Quest
	/// <summary>
	/// Creates progress entries for every quest from GetListQuest(0) and resets daily ones left
	/// from an earlier day. Date keys here come from the local clock in yyyyMMdd form, while
	/// QuestProcess and RequestQuestProcess use server time.
	/// </summary>
	public void QuestProcessRegist()
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);

		List<stQuest> lstQuest = pQuestControl.GetListQuest(0);

		int iQuestKey = int.Parse(string.Format("{0:yyyyMMdd}", DateTime.Now));
		for(int i=0; i<lstQuest.Count; ++i)
		{
			if( !dicQuestProcess.ContainsKey(lstQuest[i].iIndex) )
			{
				stQuestProcess sQuestProcess = new stQuestProcess();
				sQuestProcess.iIndex								= lstQuest[i].iIndex;
				sQuestProcess.iProcess								= 0;
				sQuestProcess.iClearCount							= 0;
				sQuestProcess.bClear								= false;
				sQuestProcess.bReward								= false;

				if( CQuestControl.e_QuestType.daily == lstQuest[i].eQuestType )
				{
					sQuestProcess.iDateKey							= iQuestKey;
				}

				dicQuestProcess.Add(sQuestProcess.iIndex, sQuestProcess);
			}
			else
			{
				if( CQuestControl.e_QuestType.daily == lstQuest[i].eQuestType )
				{
					// With the key held as a yyyyMMdd int, a smaller key means an earlier day;
					// only then are progress, clear and reward reset, while iClearCount is kept.
					if( dicQuestProcess[lstQuest[i].iIndex].iDateKey < iQuestKey )
					{
						dicQuestProcess[lstQuest[i].iIndex].iDateKey	= iQuestKey;
						dicQuestProcess[lstQuest[i].iIndex].iProcess	= 0;
						dicQuestProcess[lstQuest[i].iIndex].bClear		= false;
						dicQuestProcess[lstQuest[i].iIndex].bReward		= false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds empty entries for displayed quests that lack one, without setting a date key or
	/// resetting anything.
	/// </summary>
	public void QuestProcessDisplayUpdate(byte btQuestType)
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		
		List<stQuest> lstQuest = pQuestControl.GetListQuestDisplay(btQuestType);
		
		int iQuestKey = int.Parse(string.Format("{0:yyyyMMdd}", DateTime.Now));
		for(int i=0; i<lstQuest.Count; ++i)
		{
			if( !dicQuestProcess.ContainsKey(lstQuest[i].iIndex) )
			{
				stQuestProcess sQuestProcess = new stQuestProcess();
				sQuestProcess.iIndex								= lstQuest[i].iIndex;
				sQuestProcess.iProcess								= 0;
				sQuestProcess.iClearCount							= 0;
				sQuestProcess.bClear								= false;
				sQuestProcess.bReward								= false;
				dicQuestProcess.Add(sQuestProcess.iIndex, sQuestProcess);
			}
		}
	}

	/// <summary>
	/// Stores the given progress by copying its fields into an existing entry, or by adding the
	/// object itself when none exists. It restarts the mission mark UI when present, then queues a
	/// reward when the quest is cleared, not yet rewarded, bNoReserveItem is false and the quest
	/// type is not unvisible.
	/// </summary>
	public void QuestProcessUpdate(stQuestProcess sQuestProcess, bool bNoReserveItem = false)
	{
		if( !dicQuestProcess.ContainsKey(sQuestProcess.iIndex) )
		{
			dicQuestProcess.Add(sQuestProcess.iIndex, sQuestProcess);
		}
		else
		{
			dicQuestProcess[sQuestProcess.iIndex].iProcess		= sQuestProcess.iProcess;
			dicQuestProcess[sQuestProcess.iIndex].iDateKey		= sQuestProcess.iDateKey;
			dicQuestProcess[sQuestProcess.iIndex].iClearCount	= sQuestProcess.iClearCount;
			dicQuestProcess[sQuestProcess.iIndex].bClear		= sQuestProcess.bClear;
			dicQuestProcess[sQuestProcess.iIndex].bReward		= sQuestProcess.bReward;
		}

		if (null != CSingletonMono<CChildMissionMarkUI>.Instance)
		{
			CSingletonMono<CChildMissionMarkUI>.Instance.Start();
		}

		if( dicQuestProcess[sQuestProcess.iIndex].bClear && !dicQuestProcess[sQuestProcess.iIndex].bReward && !bNoReserveItem )
		{
			CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
			stQuest pQuestInfo = pQuestControl.GetQuestInfo(sQuestProcess.iIndex);
			if( CQuestControl.e_QuestType.unvisible != pQuestInfo.eQuestType )
			{
				pQuestControl.AddReservReward(sQuestProcess.iIndex);
			}
			
		}
	}

	public bool QuestCheckClear(int iIndex)
	{
		return dicQuestProcess.ContainsKey(iIndex) && dicQuestProcess[iIndex].bClear;
	}

	/// <summary>
	/// True only when the quest is both cleared and rewarded.
	/// </summary>
	public bool QuestCheckReward(int iIndex)
	{
		bool bCheck = true;
		if(dicQuestProcess.ContainsKey(iIndex))
		{
			return dicQuestProcess[iIndex].bClear && dicQuestProcess[iIndex].bReward == bCheck;
		}

		return false;
	}

	public int QuestProcessCount(int iIndex)
	{
		if( dicQuestProcess.ContainsKey(iIndex) )
		{
			return dicQuestProcess[iIndex].iProcess;
		}

		return 0;
	}

	/// <summary>
	/// Returns the stored entry itself when present, so changes to it change dicQuestProcess;
	/// otherwise a new empty object.
	/// </summary>
	public stQuestProcess QuestProcessInfo(int iIndex)
	{
		if( dicQuestProcess.ContainsKey(iIndex) )
		{
			return dicQuestProcess[iIndex];
		}

		return new stQuestProcess();
	}

	/// <summary>
	/// Grants each listed reward through AddItem, so reserved indices go to account values, then
	/// marks the quest rewarded; an index with no entry does nothing.
	/// </summary>
	public void QuestProcessReward(int iIndex)
	{
		if( dicQuestProcess.ContainsKey(iIndex) )
		{
			// 보상 아이템 지급
			CQuestControl pQuestControl				= (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
			stQuest pQuestInfo						= pQuestControl.GetQuestInfo(dicQuestProcess[iIndex].iIndex);
			
			if( pQuestInfo.lstReward.Count > 0 )
			{
				for(int i=0; i<pQuestInfo.lstReward.Count; ++i)
				{
					AddItem(pQuestInfo.lstReward[i].iRewardIndex, pQuestInfo.lstReward[i].iRewardCount);
				}
			}

			dicQuestProcess[iIndex].bReward			= true;
		}
	}

	/// <summary>
	/// Sends each queued huntMonster progress through RequestQuestProcess with its clear state and
	/// then empties the queue; every queued key must still be in dicQuestProcess.
	/// </summary>
	public void QuestProcessHuntMonster()
	{
		CQuestControl pQuestControl				= (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		for(int i=0; i<m_lstQuestSaveTemp.Count; ++i)
		{
			int iQuestIndex = m_lstQuestSaveTemp[i];
			
			stQuest pQuestInfo					= pQuestControl.GetQuestInfo(dicQuestProcess[iQuestIndex].iIndex);
			
			RequestQuestProcess(iQuestIndex, dicQuestProcess[iQuestIndex].iProcess, 
			                    (byte)pQuestInfo.eQuestType, 
			                    (byte)CQuestControl.e_Action.huntMonster, 
			                    (dicQuestProcess[iQuestIndex].iProcess >= pQuestInfo.iConditionCount));
		}
		
		m_lstQuestSaveTemp.Clear();
	}

    /// <summary>
    /// Advances every uncleared quest whose action matches eActionType. Counter actions add
    /// iConditionCount to stored progress, while getHunter, levelupHunter, levelupCharacter,
    /// starCharacter and areaClear report an absolute value. Each update goes through
    /// RequestQuestProcess, which marks the quest clear when progress reaches its iConditionCount.
    /// </summary>
    public void QuestProcess(CQuestControl.e_Action eActionType,	int iConditionCount,
	                         int iConditionArea = 0,
					         int iCondition1 = 0, 	int iCondition2 = 0,	int iCondition3 = 0,
					         int iCondition4 = 0,	int iCondition5 = 0,	int iCondition6 = 0,	int iCondition7 = 0, bool bNoReserveItem = false)
    {
		CQuestControl pQuestControl		= (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		DateTime now		= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int iQuestKey		= int.Parse(now.ToString("yyyyMMdd"));

		byte btType				= 0;
		byte btSection			= 0;

		List<int> lstQuestProcess = new List<int>();

		// Keys are copied first because RequestQuestProcess and NextQuestProcess can add entries
		// to dicQuestProcess, which would break enumeration of the dictionary itself.
		foreach(int key in dicQuestProcess.Keys)
		{
			if( dicQuestProcess[key].bClear )
			{
				continue;
			}
			
			lstQuestProcess.Add(key);
		}
		
		for(int i=0; i < lstQuestProcess.Count; ++i)
		{
			int iQuestIndex = lstQuestProcess[i];
			
			stQuest pQuestInfo = pQuestControl.GetQuestInfo(dicQuestProcess[iQuestIndex].iIndex);
			
			if( pQuestInfo.eAction == eActionType )
			{
				// Daily quests that CheckQuestDaily rejects are skipped entirely.
				if( pQuestInfo.eQuestType == CQuestControl.e_QuestType.daily )
				{
					if( !pQuestControl.CheckQuestDaily(iQuestIndex) )
					{
						continue;
					}
				}
				
				btType						= (byte)eActionType;
				btSection					= (byte)pQuestInfo.eQuestType;
				
				switch(eActionType)
				{
				case CQuestControl.e_Action.gachaGold:
				case CQuestControl.e_Action.gachaCash:
				case CQuestControl.e_Action.levelupCore:
				case CQuestControl.e_Action.admovie:
				case CQuestControl.e_Action.useRuby:
				case CQuestControl.e_Action.useLife:
				case CQuestControl.e_Action.useGold:
				{
					int iProcess			= dicQuestProcess[iQuestIndex].iProcess + iConditionCount;
					
					RequestQuestProcess(iQuestIndex, iProcess, 
					                    btSection, 
					                    btType, 
					                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
					break;
				}
					
				case CQuestControl.e_Action.missionClear:
				{
					// A quest condition of 0 acts as a wildcard for iCondition1 and iCondition2.
					if( 0 == pQuestInfo.iConditionClear1 || pQuestInfo.iConditionClear1 == iCondition1 )
					{
						if( 0 == pQuestInfo.iConditionClear2 || pQuestInfo.iConditionClear2 == iCondition2 )
						{
							int iProcess	= dicQuestProcess[iQuestIndex].iProcess + iConditionCount;
							
							RequestQuestProcess(iQuestIndex, iProcess, 
							                    btSection, 
							                    btType, 
							                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
						}
					}
					break;
				}
					
				case CQuestControl.e_Action.areaClear:
				{
					if( pQuestInfo.iConditionArea == iConditionArea )
					{
						if( pQuestInfo.iConditionClear1 == iCondition1 )
						{
							CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
							// Progress is the zone clear count from the map control, not an
							// increment, and needs an exact area and map-type match.
							int iProcess = pMapControl.GetZoneClearCount((ushort)iConditionArea, (stMapInfo.e_Type)iCondition1);
							
							RequestQuestProcess(iQuestIndex, iProcess, 
							                    btSection, 
							                    btType, 
							                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
						}
					}
					break;
				}
					
				case CQuestControl.e_Action.levelupWeapon:
				case CQuestControl.e_Action.levelupArmor:
				case CQuestControl.e_Action.levelupGlove:
				case CQuestControl.e_Action.levelupShoes:
				case CQuestControl.e_Action.levelupEquip:
				{
					// Counts when the quest's iConditionClear1 is at least the passed iCondition1.
					if( pQuestInfo.iConditionClear1 >= iCondition1 )
					{
						int iProcess = dicQuestProcess[iQuestIndex].iProcess + iConditionCount;
						
						RequestQuestProcess(iQuestIndex, iProcess, 
						                    btSection, 
						                    btType, 
						                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
					}
					break;
				}
					
				case CQuestControl.e_Action.getHunter:
				{
					// Progress is the roster size; when it meets the goal the next quest in the
					// chain starts at the same count.
					RequestQuestProcess(iQuestIndex, lstCharacter.Count,
					                    btSection, 
					                    btType, 
					                    (lstCharacter.Count >= pQuestInfo.iConditionCount), bNoReserveItem);

					if( lstCharacter.Count >= pQuestInfo.iConditionCount )
					{
						NextQuestProcess(iQuestIndex, lstCharacter.Count, eActionType);
					}
					break;
				}
					
				case CQuestControl.e_Action.getItem:
				case CQuestControl.e_Action.buyItem:
				{
					if( pQuestInfo.iConditionClear1 == iCondition1 || 0 == pQuestInfo.iConditionClear1 )
					{
						int iProcess = dicQuestProcess[iQuestIndex].iProcess + iConditionCount;
						RequestQuestProcess(iQuestIndex, iProcess,
						                    btSection,
						                    btType,
						                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
					}
					break;
				}
					
				case CQuestControl.e_Action.huntMonster:
				{
					if( pQuestInfo.iConditionArea == 0 || pQuestInfo.iConditionArea == iConditionArea )
					{
						bool bResult = false;
						
						// A quest condition of 0 matches any monster except 200002 and 200014,
						// which count only when named in one of the seven conditions.
						if( 0 == pQuestInfo.iConditionClear1 && (200002 != iCondition1 && 200014 != iCondition1) )
						{
							bResult = true;
						}
						else if(	pQuestInfo.iConditionClear1 == iCondition1 
								||	(0 != pQuestInfo.iConditionClear2 && pQuestInfo.iConditionClear2 == iCondition1)
								||	(0 != pQuestInfo.iConditionClear3 && pQuestInfo.iConditionClear3 == iCondition1)
								||	(0 != pQuestInfo.iConditionClear4 && pQuestInfo.iConditionClear4 == iCondition1)
								||	(0 != pQuestInfo.iConditionClear5 && pQuestInfo.iConditionClear5 == iCondition1)
								||	(0 != pQuestInfo.iConditionClear6 && pQuestInfo.iConditionClear6 == iCondition1)
								||	(0 != pQuestInfo.iConditionClear7 && pQuestInfo.iConditionClear7 == iCondition1))
						{
							bResult = true;
						}
						
						if( bResult )
						{
							// Progress is raised in memory first; only reaching the goal sends it
							// now, otherwise the key is queued for QuestProcessHuntMonster.
							// Example: goal 10 at progress 7, one kill stores 8 and queues the
							// key.
							dicQuestProcess[iQuestIndex].iProcess += iConditionCount;
							if( dicQuestProcess[iQuestIndex].iProcess >= pQuestInfo.iConditionCount )
							{
								RequestQuestProcess(iQuestIndex, dicQuestProcess[iQuestIndex].iProcess, 
								                    btSection, 
								                    btType, 
								                    (dicQuestProcess[iQuestIndex].iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
							}
							else
							{
								QuestSaveTemp(iQuestIndex);
							}
						}
					}
					break;
				}
					
				case CQuestControl.e_Action.missionSpecial:
				{
					if( pQuestInfo.iConditionArea == 0 || pQuestInfo.iConditionArea == iConditionArea )
					{
						if( pQuestInfo.iConditionClear1 == 0 || pQuestInfo.iConditionClear1 == iCondition1 )
						{
							int iProcess = dicQuestProcess[iQuestIndex].iProcess + iConditionCount;
							RequestQuestProcess(iQuestIndex, iProcess, 
							                    btSection, 
							                    btType, 
							                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
						}
					}
					break;
				}
					
				case CQuestControl.e_Action.levelupCharacter:
				{
					int iCharacterIndex = iCondition1;
					bool bExist = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex);
					if( bExist )
					{
						CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);
						if( iCondition1 == pQuestInfo.iConditionClear1 )
						{
							// Only a level higher than the recorded one is reported, so progress
							// never goes down.
							if( dicQuestProcess[iQuestIndex].iProcess < pCharacter.sLevel )
							{
								dicQuestProcess[iQuestIndex].iProcess = pCharacter.sLevel;
								RequestQuestProcess(iQuestIndex, pCharacter.sLevel, 
								                    btSection, 
								                    btType, 
								                    (pCharacter.sLevel >= pQuestInfo.iConditionCount), bNoReserveItem);
							}
						}
					}
					break;
				}
					
				case CQuestControl.e_Action.levelupHunter:
				{
					// Reports the current hunter rank; AddHunterRankExp triggers this after every
					// experience gain.
					RequestQuestProcess(iQuestIndex, sHunterRank,
					                    btSection, 
					                    btType, 
					                    (sHunterRank >= pQuestInfo.iConditionCount), bNoReserveItem);

					if( sHunterRank >= pQuestInfo.iConditionCount )
					{
						NextQuestProcess(iQuestIndex, sHunterRank, eActionType);
					}
					break;
				}
					
				case CQuestControl.e_Action.huntBoss:
				{
					if( pQuestInfo.iConditionArea == 0 || pQuestInfo.iConditionArea == iConditionArea )
					{
						// Counts when the passed iCondition1 is at least the quest's
						// iConditionClear1.
						if( pQuestInfo.iConditionClear1 <= iCondition1 )
						{
							int iProcess = dicQuestProcess[iQuestIndex].iProcess + iConditionCount;
							RequestQuestProcess(iQuestIndex, iProcess, 
							                    btSection, 
							                    btType, 
							                    (iProcess >= pQuestInfo.iConditionCount), bNoReserveItem);
						}
					}
					break;
				}
				
				case CQuestControl.e_Action.starCharacter:
				{
					int iCharacterIndex = iCondition1;
					bool bExist = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex);
					if( bExist )
					{
						CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);
						if( iCondition1 == pQuestInfo.iConditionClear1 )
						{
							// Tracks the character's grade the same way levelupCharacter tracks
							// level.
							if( dicQuestProcess[iQuestIndex].iProcess < pCharacter.btGrade )
							{
								dicQuestProcess[iQuestIndex].iProcess = pCharacter.btGrade;
								RequestQuestProcess(iQuestIndex, pCharacter.btGrade, 
								                    btSection, 
								                    btType, 
								                    (pCharacter.btGrade >= pQuestInfo.iConditionCount), bNoReserveItem);
							}
						}
					}
					break;
				}
					
				default:
					break;
				}
			}
		}
    }
	
	/// <summary>
	/// Finds the next quest in the chain for this action and seeds or overwrites its progress with
	/// iProcess; a returned index of 0 means no next quest.
	/// </summary>
	void NextQuestProcess(int iIndex, int iProcess, CQuestControl.e_Action eAction)
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);

		stQuest pNextQuest = pQuestControl.GetQuestNext(iIndex, eAction);
		if( 0 == pNextQuest.iIndex )
		{
			return;
		}

		if( !dicQuestProcess.ContainsKey(pNextQuest.iIndex) )
		{
			stQuestProcess sQuestProcess = new stQuestProcess();
			sQuestProcess.iIndex								= pNextQuest.iIndex;
			sQuestProcess.iProcess								= iProcess;
			sQuestProcess.iClearCount							= 0;
			sQuestProcess.bClear								= false;
			sQuestProcess.bReward								= false;
			
			dicQuestProcess.Add(sQuestProcess.iIndex, sQuestProcess);
		}
		else
		{
			dicQuestProcess[pNextQuest.iIndex].iProcess = iProcess;
		}
	}

	/// <summary>
	/// Adds the key once, keeping the queue free of duplicates.
	/// </summary>
	void QuestSaveTemp(int iKey)
	{
		bool bExist = false;
		for(int i = 0; i < m_lstQuestSaveTemp.Count; ++i)
		{
			if( m_lstQuestSaveTemp[i] == iKey )
			{
				bExist = true;
				break;
			}
		}
		
		if( !bExist )
		{
			m_lstQuestSaveTemp.Add(iKey);	
		}
	}
	
	/// <summary>
	/// Wraps the progress in a new object dated by server time, passes it to QuestProcessUpdate,
	/// then fills in display entries. iClearCount comes from the fresh object, and
	/// QuestProcessUpdate copies it over the stored count.
	/// </summary>
	void RequestQuestProcess(int iQuestIndex, int iProcess, byte btSection, byte btType, bool bClear, bool bNoReserveItem = false)
	{
		System.DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        int DateKey         = int.Parse(now.ToString("yyyyMMdd"));

		stQuestProcess sQuestProcess = new stQuestProcess();
		sQuestProcess.iIndex		= iQuestIndex;
		sQuestProcess.iProcess		= iProcess;
		sQuestProcess.iClearCount	+= 1;
		sQuestProcess.bClear		= bClear;
		sQuestProcess.iDateKey		= DateKey;

		QuestProcessUpdate(sQuestProcess, bNoReserveItem);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessDisplayUpdate(0);
	}

	/// <summary>
	/// Counts cleared, unrewarded quests of the given type; default(e_QuestType) counts every type.
	/// When filtering by daily, only quests passing CheckQuestDaily count. Returns 0 when the quest
	/// control is missing.
	/// </summary>
	public int ClearNewQuestCount(CQuestControl.e_QuestType eQuestType)
	{
		int iResult = 0;

		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		if( null == pQuestControl )
		{
			return 0;
		}

		foreach(int key in dicQuestProcess.Keys)
		{
			if( !dicQuestProcess[key].bClear )	// 완료 여부
			{
				continue;
			}

			if( dicQuestProcess[key].bReward )	// 보상 받았다면 체크
			{
				continue;
			}

			stQuest pQuestInfo = pQuestControl.GetQuestInfo(dicQuestProcess[key].iIndex);
			if( pQuestInfo.eQuestType == eQuestType || default(CQuestControl.e_QuestType) == eQuestType )
			{
				if( CQuestControl.e_QuestType.daily != eQuestType || ( CQuestControl.e_QuestType.daily == eQuestType && pQuestControl.CheckQuestDaily(key) ) )
				{
					iResult++;
				}
			}
		}

		return iResult;
	}
	#endregion

	#region Live Item
	/// <summary>
	/// Updates or adds a boost matched by btType as iItemIndex within the boost section, re-running
	/// Init after each change.
	/// </summary>
	public void AddBoost(byte btType, float fValue, DateTime dtUseDate, DateTime dtEndDate, DateTime dtServerDate, string strName, int iCodeName)
	{
		bool bResult = false;

		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].iItemIndex == btType && stLiveItem.e_Section.boost == m_lstLiveItem[i].eSection)
			{
				bResult								= true;
				m_lstLiveItem[i].dtUseDate			= dtUseDate;
				m_lstLiveItem[i].dtEndDate			= dtEndDate;
				m_lstLiveItem[i].dtServerDate		= dtServerDate;
				m_lstLiveItem[i].fItemValue			= fValue;
				m_lstLiveItem[i].strComment			= strName;
				m_lstLiveItem[i].iCodeName			= iCodeName;
				m_lstLiveItem[i].Init();
				break;
			}
		}

		if( !bResult )
		{
			stLiveItem sLiveItem				= new stLiveItem();
			sLiveItem.iItemIndex				= btType;
			sLiveItem.eLiveType					= (stLiveItem.e_LiveType)btType;
			sLiveItem.dtUseDate					= dtUseDate;
			sLiveItem.dtEndDate					= dtEndDate;
			sLiveItem.fItemValue				= fValue;
			sLiveItem.dtServerDate				= dtServerDate;
			sLiveItem.strComment				= strName;
			sLiveItem.iCodeName					= iCodeName;
			sLiveItem.eSection					= stLiveItem.e_Section.boost;
			sLiveItem.Init();

			m_lstLiveItem.Add(sLiveItem);
		}
	}

	/// <summary>
	/// Adds or refreshes a timed item from the etc table, ignoring indices whose etc info has
	/// iIndex 0. The match uses iItemIndex alone across sections, and the value comes from
	/// fEtcValue.
	/// </summary>
	public void AddLiveItem(int iIndex, DateTime dtUseDate, DateTime dtEndDate, DateTime dtServerDate)
	{
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEtcInfo pEtc = pItemControl.GetEtcInfo(iIndex);
		if( 0 == pEtc.iIndex )
		{
			return;
		}

		bool bResult = false;
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].iItemIndex == pEtc.iIndex )
			{
				bResult								= true;
				m_lstLiveItem[i].dtUseDate			= dtUseDate;
				m_lstLiveItem[i].dtEndDate			= dtEndDate;
				m_lstLiveItem[i].dtServerDate		= dtServerDate;
				m_lstLiveItem[i].fItemValue			= pEtc.fEtcValue;
				m_lstLiveItem[i].Init();
				break;
			}
		}
		
		if( !bResult )
		{
			stLiveItem sLiveItem				= new stLiveItem();
			sLiveItem.iItemIndex				= pEtc.iIndex;
			sLiveItem.eLiveType					= (stLiveItem.e_LiveType)pEtc.btEtcType;
			sLiveItem.dtUseDate					= dtUseDate;
			sLiveItem.dtEndDate					= dtEndDate;
			sLiveItem.fItemValue				= pEtc.fEtcValue;
			sLiveItem.dtServerDate				= dtServerDate;
			sLiveItem.eSection					= stLiveItem.e_Section.potion;
			sLiveItem.Init();
			
			m_lstLiveItem.Add(sLiveItem);
		}
	}

	/// <summary>
	/// An entry counts as active while LimitTime returns 0 or more.
	/// </summary>
	public int LiveItemCount(bool bInGame = false)
	{
		int iResult	= 0;
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 )
			{
				iResult++;
			}
		}
		return iResult;
	}

	/// <summary>
	/// Also prunes expired entries while scanning; the i-- keeps the loop on the element that slid
	/// into the removed slot.
	/// </summary>
	public bool IsLiveItem(bool bInGame = false)
	{
		bool bResult = false;
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 )
			{
				bResult = true;
			}
			else
			{
				m_lstLiveItem.RemoveAt(i);
				i--;
			}
		}

		return bResult;
	}

	public bool CheckGoldUp(bool bInGame = false)
	{
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 && m_lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.goldup )
			{
				return true;
			}
		}
		
		return false;
	}

	public bool CheckExpUp(bool bInGame = false)
	{
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 && m_lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.expup )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Sums each active gold boost's value minus 1, so values 1.5 and 1.2 give 0.7; 0 when none are
	/// active. ExpUpItem below does the same for experience.
	/// </summary>
	public float GoldUpItem(bool bInGame = false)
	{
		float fResult = 0;
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 && m_lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.goldup )
			{
				fResult += (m_lstLiveItem[i].fItemValue - 1.0f);
			}
		}
		
		return fResult;
	}

	public float ExpUpItem(bool bInGame = false)
	{
		float fResult = 0;
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 && m_lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.expup )
			{
				fResult += (m_lstLiveItem[i].fItemValue - 1.0f);
			}
		}

		return fResult;
	}

	/// <summary>
	/// True when an active mapopen item whose value rounds down to iIndex exists; a value of 12.0
	/// opens map 12.
	/// </summary>
	public bool CheckHiddenMapOpen(int iIndex, bool bInGame = false)
	{
		bool bResult = false;
		for(int i=0; i<m_lstLiveItem.Count; ++i)
		{
			if( m_lstLiveItem[i].LimitTime(bInGame) >= 0 && m_lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.mapopen && Mathf.FloorToInt(m_lstLiveItem[i].fItemValue) == iIndex )
			{
				bResult = true;
				break;
			}
		}
		
		return bResult;
	}
	#endregion

	#region Attendance
	/// <summary>
	/// Returns the rewards whose btCount equals the argument, in list order.
	/// </summary>
	public List<stDailyReward> GetDailyReward(byte btCount)
	{
		List<stDailyReward> lstResult	= new List<stDailyReward>();
		for(int i=0; i<lstDailyReward.Count; ++i)
		{
			if( lstDailyReward[i].btCount == btCount )
			{
				lstResult.Add(lstDailyReward[i]);
			}
		}

		return lstResult;
	}
	#endregion

	#region Event
	/// <summary>
	/// True when any event ends after the start of today on the local clock.
	/// </summary>
	public bool bCheckEvent()
	{
		if( 0 == m_lstEventInfo.Count )
		{
			return false;
		}

		bool bResult				= false;
		// Formatting the date and parsing it back with 00:00:00 yields today's local midnight.
		DateTime dtCurrentTime		= DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");
		for(int i=0; i<lstEventInfo.Count; ++i)
		{
			if( DateTime.Compare(lstEventInfo[i].dtEndDate, dtCurrentTime) > 0 )
			{
				bResult				= true;
				break;
			}
		}

		return bResult;
	}

	/// <summary>
	/// First event ending after today's midnight, else the shared fallback.
	/// </summary>
	public stEventInfo GetEventInfo()
	{
		if( 0 == m_lstEventInfo.Count )
		{
			return m_sTempEventInfo;
		}

		DateTime dtCurrentTime	= DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");
		for(int i=0; i<lstEventInfo.Count; ++i)
		{
			if( DateTime.Compare(lstEventInfo[i].dtEndDate, dtCurrentTime) > 0 )
			{
				return lstEventInfo[i];
			}
		}

		return m_sTempEventInfo;
	}

	/// <summary>
	/// Event with this index, else the shared fallback.
	/// </summary>
	public stEventInfo GetEventInfo(int iEventIndex)
	{
		if( 0 == m_lstEventInfo.Count )
		{
			return m_sTempEventInfo;
		}
		
		for(int i=0; i<lstEventInfo.Count; ++i)
		{
			if( lstEventInfo[i].iIndex == iEventIndex )
			{
				return lstEventInfo[i];
			}
		}
		
		return m_sTempEventInfo;
	}

	/// <summary>
	/// Collects every reward whose iEventIndex matches, in dictionary enumeration order.
	/// </summary>
	public List<stEventReward> GetEventReward(int iEventIndex)
	{
		List<stEventReward> lstResult = new List<stEventReward>();

		foreach(int key in dicEventReward.Keys)
		{
			if( dicEventReward[key].iEventIndex == iEventIndex )
			{
				lstResult.Add(dicEventReward[key]);
			}
		}

		return lstResult;
	}

	/// <summary>
	/// 0 when no entry matches the event and item pair.
	/// </summary>
	public int GetEntryCount(int iEventIndex, int iItemIndex)
	{
		int iResult = 0;
		for(int i=0; i<m_lstEventEntry.Count; ++i)
		{
			if( m_lstEventEntry[i].iEventIndex == iEventIndex && m_lstEventEntry[i].iItemIndex == iItemIndex )
			{
				iResult = m_lstEventEntry[i].iEntryCount;
				break;
			}
		}

		return iResult;
	}

	/// <summary>
	/// Increments the pair's count, or starts it at 1 when the pair is new.
	/// </summary>
	public void SetEntryCount(int iEventIndex, int iItemIndex)
	{
		bool bResult = false;
		for(int i=0; i<m_lstEventEntry.Count; ++i)
		{
			if( m_lstEventEntry[i].iEventIndex == iEventIndex && m_lstEventEntry[i].iItemIndex == iItemIndex )
			{
				m_lstEventEntry[i].iEntryCount++;
				bResult = true;
				break;
			}
		}

		if( !bResult )
		{
			stEventEntry sEventEntry = new stEventEntry();
			sEventEntry.iEventIndex = iEventIndex;
			sEventEntry.iItemIndex	= iItemIndex;
			sEventEntry.iEntryCount	= 1;
			m_lstEventEntry.Add(sEventEntry);
		}
	}
	#endregion

	/// <summary>
	/// True when the index appears anywhere in lstBuyItem.
	/// </summary>
	public bool CheckBuyItem(int iIndex)
	{
		for(int i=0; i<lstBuyItem.Count; ++i)
		{
			if( lstBuyItem[i] == iIndex )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Passes the date to InitFriendUseTime on each non-null character.
	/// </summary>
	public void RefreshUseTime(DateTime dtNowDate)
	{
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			
			if( null == pCharacter )
			{
				continue;
			}

			pCharacter.InitFriendUseTime(dtNowDate);
		}
	}

	#region Helper
	/// <summary>
	/// Sum of sLevel across non-null characters; 0 for an empty roster.
	/// </summary>
	public int GetTotalLevel()
	{
		int iResult = 0;
		
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			
			if( null == pCharacter )
			{
				continue;
			}

			iResult += pCharacter.sLevel;
		}

		return iResult;
	}

	public int GetHighLevel()
	{
		int iResult = 0;
		
		CCharacter pCharacter = null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			
			if( null == pCharacter )
			{
				continue;
			}

			if( iResult < pCharacter.sLevel )
			{
				iResult = pCharacter.sLevel;
			}
		}

		return iResult;
	}
	
	/// <summary>
	/// Index of the highest-level character; ties keep the first, and 0 comes back when the roster
	/// is empty or every level is 0 or less.
	/// </summary>
	public int GetHighLevelCharacter()
	{
		int iResult				= 0;
		int iLevel				= 0;
		
		CCharacter pCharacter	= null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			
			if( null == pCharacter )
			{
				continue;
			}

			if( iLevel < pCharacter.sLevel )
			{
				iLevel		= pCharacter.sLevel;
				iResult		= pCharacter.iCharacterIndex;
			}
		}

		return iResult;
	}

	/// <summary>
	/// Index of the most powerful character by iCalcPower, with the same tie and empty rules as
	/// GetHighLevelCharacter.
	/// </summary>
	public int GetHighPowerCharacter()
	{
		int iResult				= 0;
		int iPower				= 0;
		
		CCharacter pCharacter	= null;
		
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			
			if( null == pCharacter )
			{
				continue;
			}
			
			if( iPower < pCharacter.iCalcPower )
			{
				iPower		= pCharacter.iCalcPower;
				iResult		= pCharacter.iCharacterIndex;
			}
		}
		
		return iResult;
	}

	/// <summary>
	/// btRewardType 1 sets bRewardHonor and any other value clears it, on the first matching
	/// character only.
	/// </summary>
	public void SetHonorReward(int iCharacterIndex, byte btRewardType)
	{
		CCharacter pCharacter = null;
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			pCharacter = lstCharacter[i];
			if( pCharacter.iCharacterIndex == iCharacterIndex )
			{
				pCharacter.bRewardHonor = ( 1 == btRewardType );
				break;
			}
		}
	}

	#region ETC
	/// <summary>
	/// Advances iCoreIndexKey until the value is absent from the item table, reported as type max,
	/// and from the inventory, then returns it. The key stays on the object, so later calls
	/// continue from there.
	/// </summary>
	public int CreateCoreIndex()
	{
		bool bLoop = true;
		while( bLoop )
		{
			++iCoreIndexKey;

			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			if( CItem.e_Type.max == pItemControl.GetItemType(iCoreIndexKey) && null == GetItem(iCoreIndexKey) )
			{
				bLoop = false;
			}
		}

		return iCoreIndexKey;
	}
	#endregion

	/// <summary>
	/// Mail kept in arrival order; GetMail prunes it.
	/// </summary>
	private List<stMailInfo> m_lstMail						= new List<stMailInfo>();

	public void AddMail(stMailInfo sMail)
	{
		m_lstMail.Add(sMail);
	}

	/// <summary>
	/// Adds a mail unread and unreceived and returns true; a positive lMailSeq already present
	/// returns false, while 0 or negative seqs skip the check.
	/// </summary>
	public bool SendMail(long lMailSeq, string strTitle, int iItemIndex, int iItemCount, DateTime dtEndDate, int iCodeMessage = 0, byte btItemType = 0)
	{
		if( lMailSeq > 0 )
		{
			for(int i=0; i<m_lstMail.Count; ++i)
			{
				if( m_lstMail[i].lMailSeq == lMailSeq )
				{
					return false;
				}
			}
		}

		stMailInfo sNewMail		= new stMailInfo();
		sNewMail.lMailSeq		= lMailSeq;
		sNewMail.strTitle		= strTitle;
		sNewMail.iTitle			= iCodeMessage;
		sNewMail.dtEndDate		= dtEndDate;
		sNewMail.iItemIndex		= iItemIndex;
		sNewMail.iItemCount		= iItemCount;
		sNewMail.btItemType		= btItemType;
		sNewMail.bCheck			= false;
		sNewMail.bReceive		= false;

		m_lstMail.Add(sNewMail);

		return true;
	}

	/// <summary>
	/// Drops received or expired mail, judged by server time, from the stored list and returns that
	/// list itself, so callers hold the live list.
	/// </summary>
	public List<stMailInfo> GetMail()
	{
		List<stMailInfo> lstResult	= new List<stMailInfo>();

		DateTime dtNow				= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		
		for(int i=0; i<m_lstMail.Count; ++i)
		{
			if( !m_lstMail[i].bReceive )
			{	
				int iTime		= DateTime.Compare(m_lstMail[i].dtEndDate, dtNow);

				if( 0 < iTime )
				{
					lstResult.Add(m_lstMail[i]);
				}
			}
		}

		m_lstMail					= lstResult;
		return m_lstMail;
	}

	/// <summary>
	/// True when any unreceived mail has not expired by server time; unlike GetMail it removes
	/// nothing.
	/// </summary>
	public bool CheckNewMail()
	{
		bool bResult				= false;
		
		DateTime dtNow				= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		
		for(int i=0; i<m_lstMail.Count; ++i)
		{
			if( !m_lstMail[i].bReceive )
			{	
				int iTime		= DateTime.Compare(m_lstMail[i].dtEndDate, dtNow);
				
				if( 0 < iTime )
				{
					bResult = true;
					break;
				}
			}
		}

		return bResult;
	}

	/// <summary>
	/// Same result as GetHighPowerCharacter without the null check on entries.
	/// </summary>
	public int GetTopPowerCharacter()
	{
		int iCharacterPower = 0;
		int iCharacterIndex = 0;
		for(int i=0; i<lstCharacter.Count; ++i)
		{
			if( iCharacterPower < lstCharacter[i].iCalcPower )
			{
				iCharacterPower = lstCharacter[i].iCalcPower;
				iCharacterIndex = lstCharacter[i].iCharacterIndex;
			}
		}

		return iCharacterIndex;
	}
	#endregion

	/// <summary>
	/// Decides whether an item is of use to a character, returning true for an unowned character or
	/// any type not handled below. Materials, relics and cores match when their grade lies within
	/// one of the grade the character needs; example: a character at grade 3 accepts relics of
	/// grade 2, 3 or 4, and from grade 5 a relic of grade 5 is always accepted.
	/// </summary>
	public bool CheckNeedItem(int iCharIndex, int iItemIndex)
	{
		if( !CheckCharacter(iCharIndex) )
		{
			return true;
		}
		
		CCharacter pCharacter = GetCharacter(iCharIndex);

		CItemControl pItemControl					= (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CAdvanceControl pAdvanceControl				= (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CItem.e_Type eType = pItemControl.GetItemType(iItemIndex);
		bool bResult = false;

		switch( eType )
		{
		case CItem.e_Type.material:
		{
			// Material 600001 is always accepted.
			if( 600001 == iItemIndex )
			{
				bResult = true;
			}
			else
			{
				stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(iItemIndex);
				switch(sMaterialInfo.btGroup)
				{
				case 2:
				case 3:
				case 4:
				case 5:
				{
					// Groups 2 to 5 map to e_ItemPart by subtracting 1, and the needed grade comes
					// from the material required at the part's current upgrade level; when no
					// material is required the result stays false.
					CItem.e_ItemPart eItemPart	= (CItem.e_ItemPart)(sMaterialInfo.btGroup - 1);
					
					byte btNeedItemGrade		= 1;
					CCharacter.cItemUpgrade pItemUpgrade = GetItemUpgrade(pCharacter.iCharacterIndex, eItemPart);
					
					int iNeedMaterial			= pItemControl.GetEquipGradeMaterial(pItemUpgrade.sLevel, eItemPart);
					if( iNeedMaterial > 0 )
					{
						stMaterialInfo sNeedInfo= pItemControl.GetMaterialInfo(iNeedMaterial);
						btNeedItemGrade			= sNeedInfo.btGrade;

						if( sMaterialInfo.btGrade == btNeedItemGrade || sMaterialInfo.btGrade == (btNeedItemGrade+1) || sMaterialInfo.btGrade == (btNeedItemGrade-1) )
						{
							bResult	= true;
						}
					}

					break;
				}
					
				case 6:	// 사냥기술에 필요한 재료아이템
				{
					byte btNeedItemGrade		= 1;

					stMastery sMasterInfo		= pAdvanceControl.GetMasteryInfo(pCharacter.btMastery, pCharacter.btMasterRank);
					int iNeedMaterial			= pAdvanceControl.GetMasteryNeedItem(sMasterInfo.iIndex);
					if( iNeedMaterial > 0 )
					{
						stMaterialInfo sNeedInfo= pItemControl.GetMaterialInfo(iNeedMaterial);
						btNeedItemGrade			= sNeedInfo.btGrade;
					}
					else
					{
						// Without a required item the mastery value itself serves as the needed
						// grade.
						btNeedItemGrade	= sMasterInfo.btMastery;
					}
					
					if( sMaterialInfo.btGrade == btNeedItemGrade || sMaterialInfo.btGrade == (btNeedItemGrade+1) || sMaterialInfo.btGrade == (btNeedItemGrade-1) )
					{
						bResult = true;
					}
					
					break;
				}
					
				case 7:	// 타격술 재료
				case 8:	// 스킬의 재료
				case 9:	// 스킬의 재료
				{
					byte btMaxGrade = 1;
					// Group 7 looks at skill slot 5, group 8 at slots 1, 2 and 4, group 9 at slots
					// 3 and 6; the highest grade among them, at least 1, is the target.
					foreach(int iSkillActiveKey in pCharacter.dicSkillInfo.Keys)
					{
						if( 	(7 == sMaterialInfo.btGroup && 5 == pCharacter.dicSkillInfo[iSkillActiveKey].btSlot) 
						     || (8 == sMaterialInfo.btGroup && 1 == pCharacter.dicSkillInfo[iSkillActiveKey].btSlot) 
						     || (8 == sMaterialInfo.btGroup && 2 == pCharacter.dicSkillInfo[iSkillActiveKey].btSlot)
						     || (8 == sMaterialInfo.btGroup && 4 == pCharacter.dicSkillInfo[iSkillActiveKey].btSlot)
						     || (9 == sMaterialInfo.btGroup && 3 == pCharacter.dicSkillInfo[iSkillActiveKey].btSlot)
						     || (9 == sMaterialInfo.btGroup && 6 == pCharacter.dicSkillInfo[iSkillActiveKey].btSlot) )
						{
							if( btMaxGrade < pCharacter.dicSkillInfo[iSkillActiveKey].btGrade )
							{
								btMaxGrade = pCharacter.dicSkillInfo[iSkillActiveKey].btGrade;
							}
						}
					}
					
					if( sMaterialInfo.btGrade == btMaxGrade || sMaterialInfo.btGrade == (btMaxGrade+1) || sMaterialInfo.btGrade == (btMaxGrade-1) )
					{
						bResult = true;
					}
					
					break;
				}
				
				default:
					bResult = true;
					break;
				}
			}
			
			break;
		}

		case CItem.e_Type.relic:			// 유물
		{
			stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(iItemIndex);
			// The byte grade is promoted to int here, so grade 1 minus 1 compares against 0 rather
			// than wrapping.
			if( sRelicInfo.btGrade == pCharacter.btGrade || sRelicInfo.btGrade == pCharacter.btGrade + 1 || sRelicInfo.btGrade == pCharacter.btGrade - 1 || (pCharacter.btGrade >= 5 && sRelicInfo.btGrade == 5) )
			{
				bResult = true;
			}

			break;
		}

		case CItem.e_Type.rune:				// 코어
		{
			stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(iItemIndex);
			// Same one-grade band for cores, with e_Grade.xx always accepted from character grade
			// 5 up.
			if( sRuneInfo.eGrade == (CItem.e_Grade)pCharacter.btGrade || sRuneInfo.eGrade == (CItem.e_Grade)(pCharacter.btGrade+1) || sRuneInfo.eGrade == (CItem.e_Grade)(pCharacter.btGrade-1) || (5 <= pCharacter.btGrade && sRuneInfo.eGrade == CItem.e_Grade.xx) )
			{
				bResult = true;
			}

			break;
		}

		default:
			bResult = true;
			break;

		}

		return bResult;
	}
	#region Advertisement
	public enum e_AdsType : int
	{
		life,
		gold,
		cash
	}

	/// <summary>
	/// Stores the server time as a 14-digit yyyyMMddHHmmss long, starting a new ad window.
	/// </summary>
	public void InitAdTime()
	{
		DateTime now		= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		long lDate			= long.Parse(now.ToString("yyyyMMddHHmmss"));
		
		lADTimeDateKey_1	= lDate;
	}
	
	/// <summary>
	/// Returns seconds left in a 600-second window started by InitAdTime, going negative once it
	/// has passed; 120 seconds elapsed gives 480. An unparsable key is reset to now and the call
	/// returns 600. A key in the future gives more than 600, so InitAdTime restarts the window,
	/// though this call's return still uses the span measured before the reset.
	/// </summary>
	public int LimitAdTime()
	{
		DateTime now	= CSingletonMono<CWebManager>.newInstance.GetServerTime();
		DateTime test	= now;
		try
		{
			test				= DateTime.ParseExact(lADTimeDateKey_1.ToString(), "yyyyMMddHHmmss", null);
		}
		catch
		{
			// Convert -> DateTime
			lADTimeDateKey_1	= long.Parse(now.ToString("yyyyMMddHHmmss"));
		}

		TimeSpan span	= now - test;
		if((600 - (int)span.TotalSeconds) > 600)
		{
			InitAdTime();
		}

		return 600 - (int)span.TotalSeconds;
	}
	#endregion
	#endregion
}
