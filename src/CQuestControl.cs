/*
 * Loads an encrypted XML quest table into a dictionary keyed by quest index, then answers queries
 * that filter those quests by type, prerequisite, reward state and the current daily group. The
 * queries return nothing until LoadFromFile has finished. That method decrypts and parses the
 * table, and LoadItemTable fills m_dicQuest and records the highest daily group number, which
 * every date-based daily key calculation depends on. A separate queue of reserved rewards is
 * driven by Update, which shows its head entry for five seconds and then drops it, so entries
 * appear one at a time. stQuest and stQuestReward keep their integer fields offset by a constant
 * and undo the offset in their properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

public class CQuestControl : CControl
{
	// 그룹에서 선택된 퀘스트, 메인은 갱신안되는 상태임.
	private List<int> m_lstQuestDaily = new List<int>();
	public List<int> lstQuestDaily { get { return m_lstQuestDaily; } set { m_lstQuestDaily = value; } }
	// 퀘스트
	private Dictionary<int, stQuest> m_dicQuest = new Dictionary<int, stQuest>();
	/// <summary>
	/// Highest "group" value seen among daily quests during loading. It stays 0 if the table has no
	/// daily quests, which turns every daily key calculation into 0.
	/// </summary>
	private int m_iQuestDailyGroupMax;

	// 퀘스트 성공시 저장되는 보상리스트
	private List<cReservReward> m_lstReservReward = new List<cReservReward>();

	// 타입이 액션인것 중 보상 조건.
	public enum e_Action
	{
		none			= 0,
		gachaGold		= 1,	// 골드가챠.
		gachaCash		= 2,	// 캐쉬가챠.
		missionClear	= 3,	// 미션 클리어
		areaClear		= 4,	// 지역 클리어
		levelupCore		= 5,	// 코어 레벨업
		levelupWeapon	= 6,	// 무기 레벨업
		levelupArmor	= 7,	// 상의 레벨업
		levelupGlove	= 8,	// 하의 레벨업
		levelupShoes	= 9,	// 신발 레벨업
		levelupEquip	= 10,	// 모든 장비레벨업
		getItem			= 11,	// 아이템 획득
		getHunter		= 12,	// 헌터 획득
		buyItem			= 13,	// 아이템 구입
		missionSpecial	= 14,	// 특별 미션 클리어
		admovie			= 15,	// 광고 보기
		huntMonster		= 16,	// 몬스터 사냥
		levelupCharacter= 17,	// 캐릭터 레벨업
		levelupHunter	= 18,	// 헌터 레벨업
		useRuby			= 19,	// 캐시 사용
		huntBoss		= 20,	// 보스토벌 토벌
		useLife			= 21,	// 라이프 사용
		useGold			= 22,	// 골드 사용
		starCharacter	= 23,	// 캐릭터 별강
	}

	/// <summary>
	/// The table's "타입" byte is cast straight to this enum, so the values map by position: 0 is
	/// all, 1 is main, and so on up to 5 for unvisible.
	/// </summary>
	public enum e_QuestType
	{
		all,
		main,
		daily,
		special,
		achievement,
		unvisible,
	}
	public override void OnDestroy() { }

	public CQuestControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
	{
	}

	//추상메소드
	public override void Init()
	{
	}

	//데이터 로드
	public override IEnumerator LoadFromFile()
	{
		// Repeated calls after a successful load exit at once, so the table is parsed only once.
		if (GetLoadFromFileComplete())
			yield break;

		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_quests_table.lkt";
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;
		//웹에서 가져옴
		if (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE ||
			Application.platform == RuntimePlatform.MetroPlayerX86 ||
			Application.platform == RuntimePlatform.MetroPlayerX64 ||
			Application.platform == RuntimePlatform.MetroPlayerARM)
		{
			// On Android in asset-bundle mode and on the Metro players, the file is fetched with
			// WWW and the coroutine yields until it arrives. A request error is only logged and
			// loading carries on.
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				yield return wwwUrl;
				if (wwwUrl.error!=null)
					CDefine.DebugLog("error : " + wwwUrl.error);

				// The decryption key is a fixed prefix joined to the table's file name. Both
				// branches must build the same key.
				Stream ms = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "YOUR_CRYPTO_KEY" + Path.GetFileName(strFile)));
				XmlReader r = XmlReader.Create(ms);
				Xmldoc = XElement.Load(r);
			}
		}
		//파일에서 가져옴
		else
		{
			Stream ms = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "YOUR_CRYPTO_KEY" + Path.GetFileName(strFile)));
			XmlReader r = XmlReader.Create(ms);
			Xmldoc = XElement.Load(r);
		}

		// LoadFromFileComplete is still called when no document was produced, so a failed load is
		// marked complete and not retried.
		if (null != Xmldoc)
		{
			//퀘스트 데이터 읽기
			LoadItemTable(Xmldoc);
		}

		LoadFromFileComplete();

		yield break;
	}

	/// <summary>
	/// Reads only the quests_main, quests_daily and quests_achievement sections and ignores any
	/// other top-level element. Each child element becomes one stQuest.
	/// </summary>
	private void LoadItemTable(XElement Xmldoc)
	{
		string strRewardIndex = string.Empty;
		string strRewardCount = string.Empty;

		IEnumerable<XElement> elements = Xmldoc.Elements();
		foreach (XElement element in elements)
		{
			switch (element.Name.ToString())
			{
				case "quests_main":
				case "quests_daily":
				case "quests_achievement":
					{
						IEnumerable<XElement> childrens = element.Elements();
						foreach (XElement children in childrens)
						{
							stQuest sInfo = new stQuest();
							List<XAttribute> ListXAttribute = children.Attributes().ToList<XAttribute>();
							foreach (XAttribute xAttribute in ListXAttribute)
							{
								// Empty attribute values are skipped, so the field keeps its
								// default, which reads 0 or null. A non-empty value that is not
								// numeric makes int.Parse or byte.Parse throw and aborts the load.
								if (string.IsNullOrEmpty(xAttribute.Value))
									continue;

								switch (xAttribute.Name.ToString())
								{
									case "인덱스":
										sInfo.iIndex = int.Parse(xAttribute.Value);
										break;
									case "선행":
										sInfo.iConditionIndex = int.Parse(xAttribute.Value);
										break;
									case "name":
										sInfo.strName = xAttribute.Value;
										break;
									case "explain1":
										sInfo.strExplain1 = xAttribute.Value;
										break;
									case "explain2":
										sInfo.strExplain2 = xAttribute.Value;
										break;
									case "name_code":
										sInfo.iCodeName = int.Parse(xAttribute.Value);
										break;
									case "explain_code1":
										sInfo.iCodeExplain1 = int.Parse(xAttribute.Value);
										break;
									case "explain_code2":
										sInfo.iCodeExplain2 = int.Parse(xAttribute.Value);
										break;
									case "IconFile":
										sInfo.strIcon = xAttribute.Value;
										break;
									case "횟수제한":
										sInfo.btLoops = byte.Parse(xAttribute.Value);
										break;
									case "타입":
										sInfo.eQuestType = (e_QuestType)byte.Parse(xAttribute.Value);
										break;
									case "구분":
										sInfo.eAction = (e_Action)byte.Parse(xAttribute.Value);
										break;
									case "지역조건":
										sInfo.iConditionArea = int.Parse(xAttribute.Value);
										break;
									case "조건횟수":
										sInfo.iConditionCount = int.Parse(xAttribute.Value);
										break;
									case "조건1":
										sInfo.iConditionClear1 = int.Parse(xAttribute.Value);
										break;
									case "조건2":
										sInfo.iConditionClear2 = int.Parse(xAttribute.Value);
										break;
									case "조건3":
										sInfo.iConditionClear3 = int.Parse(xAttribute.Value);
										break;
									case "조건4":
										sInfo.iConditionClear4 = int.Parse(xAttribute.Value);
										break;
									case "조건5":
										sInfo.iConditionClear5 = int.Parse(xAttribute.Value);
										break;
									case "조건6":
										sInfo.iConditionClear6 = int.Parse(xAttribute.Value);
										break;
									case "조건7":
										sInfo.iConditionClear7 = int.Parse(xAttribute.Value);
										break;
									case "group":
										sInfo.btDailyKey = byte.Parse(xAttribute.Value);
										break;
								}
							}
							// The table has no date columns, so every loaded quest is marked as
							// having no date condition.
							sInfo.bConditionDate = false;
							//보상리스트
							byte btCount = 1;
							strRewardIndex = "rewardindex" + btCount;
							strRewardCount = "rewardcount" + btCount;

							// Reward pairs are read as rewardindex1/rewardcount1, then 2, and so
							// on, stopping at the first number where either attribute is missing.
							// For example, attributes for 1, 2 and 4 yield two rewards, and pair 4
							// is never read.
							while (null != children.Attribute(strRewardIndex) && null != children.Attribute(strRewardCount))
							{
								stQuestReward stReward = new stQuestReward();
								stReward.iRewardIndex = int.Parse(children.Attribute(strRewardIndex).Value);
								stReward.iRewardCount = int.Parse(children.Attribute(strRewardCount).Value);

								sInfo.lstReward.Add(stReward);
								btCount++;

								strRewardIndex = "rewardindex" + btCount;
								strRewardCount = "rewardcount" + btCount;
							}

							// When an index appears more than once, the first occurrence is kept
							// and later rows are dropped without notice.
							if (false == m_dicQuest.ContainsKey(sInfo.iIndex))
							{
								if (sInfo.eQuestType == e_QuestType.daily && sInfo.btDailyKey > m_iQuestDailyGroupMax)
								{
									m_iQuestDailyGroupMax = sInfo.btDailyKey;
								}
								m_dicQuest.Add(sInfo.iIndex, sInfo);
							}
						}
						break;
					}
			}
		}

		// Clears the parsed tree once all quests are copied out, since nothing else reads it.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	public override void Update()
	{
		UpdateReservReward();
	}

	// 보상을 한개씩 5초간 보여준다.
	public void AddReservReward(int iIndex)
	{
		// An index already in the queue is ignored, so the same reward cannot be queued twice.
		if (m_lstReservReward.Exists(value => iIndex == value.iIndex))
			return;

		cReservReward reward = new cReservReward();
		reward.iIndex = iIndex;
		reward.fOpenTime = 0.0f;
		reward.bOpen = false;
		m_lstReservReward.Add(reward);
	}
	public void RemoveReservReward(int iIndex)
	{
		for (int i = 0; i < m_lstReservReward.Count; i++)
		{
			if (m_lstReservReward[i].iIndex == iIndex)
			{
				m_lstReservReward.RemoveAt(i);
				// Steps back after RemoveAt so the element that moved into slot i is checked too;
				// otherwise two matches in a row would leave the second one.
				i--;
			}
		}
	}
	/// <summary>
	/// Drops only the head of the queue, the entry UpdateReservReward is showing.
	/// </summary>
	public void RemoveReservReward()
	{
		if (0 == m_lstReservReward.Count)
			return;

		m_lstReservReward.RemoveAt(0);
	}

	//예약된 보상을 가져옴
	public cReservReward GetReservReward()
	{
		if (0 == m_lstReservReward.Count)
			return null;

		return m_lstReservReward[0];
	}
	/// <summary>
	/// Handles only the head entry. On a first pass it opens the popup, unless the current scene is
	/// patch, title, character start or loading, in which case it waits for a later frame. After
	/// more than 5 seconds it closes the popup and removes the entry, and the next entry opens on a
	/// later Update.
	/// </summary>
	private void UpdateReservReward()
	{
		if( 0 == m_lstReservReward.Count )
			return;

		if (null == pUI)
			return;

		cReservReward reward = m_lstReservReward[0];
		//처음 오픈
		if( false == reward.bOpen)
		{
			//처음에는 오픈 안함. 씬 확인 후 오픈
			if (pUI.strThisScene == CDefine.strScenePatch ||
				pUI.strThisScene == CDefine.strSceneTitle ||
				pUI.strThisScene == CDefine.strSceneCharacterStart ||
				pUI.strThisScene == CDefine.strSceneLoading)
				return;

			reward.bOpen = true;
			reward.fOpenTime = Time.time;
			pUI.AddChildUI(CChildUI.EChildID.questReward);
		}
		//닫기
		else
		{
			if( reward.fOpenTime+5.0f < Time.time )
			{
				RemoveReservReward();
				pUI.ReleaseItemDetailQuestReward();
				pUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)reservReward", true);
				pUI.DestroyChildUI(CChildUI.EChildID.questReward);
			}
		}
	}
	//퀘스트 리스트.
	public List<stQuest> GetListQuest(byte btQuestType)
	{
		e_QuestType questType = (e_QuestType)btQuestType;
		List<stQuest> lstQuest = new List<stQuest>();

		//서버 시간
		System.DateTime dtServer = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// The server date as a yyyyMMdd integer, so the daily key changes once per server day.
		int iServerDate = int.Parse(dtServer.ToString("yyyyMMdd"));
		//데일리는 2~7라면서 7을 표시하려면 7%7+1이므로 1이 되서 1로..!
		int iDailyKey = (0 < m_iQuestDailyGroupMax) ? (iServerDate % m_iQuestDailyGroupMax) + 1 : 0;

		foreach (int index in m_dicQuest.Keys)
		{
			// Type all matches every quest. Any other type matches only quests of that exact type.
			if (m_dicQuest[index].eQuestType == questType || (int)questType == (int)e_QuestType.all)
			{
				//선행 키 있으면.
				if (0 < m_dicQuest[index].iConditionIndex)
				{
					//클리어되지 않았다면 패스.
					if (false == CSingleton<CClient>.Instance.pUser.pUserInfo.QuestCheckClear(m_dicQuest[index].iConditionIndex))
					{
						// A quest whose prerequisite is not cleared is skipped, except
						// achievements, which are listed even before their prerequisite is
						// cleared.
						if (m_dicQuest[index].eQuestType != e_QuestType.achievement)
							continue;
					}
				}

				//업적게시판의 업적은 보상받았더라도 다시 보여준다.
				if (true == CSingleton<CClient>.Instance.pUser.pUserInfo.QuestCheckReward(index))
				{
					// Once rewarded, main and achievement quests drop out of this list. Rewarded
					// daily and special quests stay in it.
					if(m_dicQuest[index].eQuestType == e_QuestType.main || m_dicQuest[index].eQuestType == e_QuestType.achievement)
						continue;
				}
				//데일리면 키가 다르면 패스.
				if(e_QuestType.daily == questType)
				{
					// The group check applies only when daily is requested. With type all, daily
					// quests from every group are returned.
					if (m_dicQuest[index].btDailyKey != iDailyKey)
						continue;
				}
				//물건.
				lstQuest.Add(m_dicQuest[index]);
			}
		}
		return lstQuest;
	}

	// 퀘스트 게시판.
	public List<stQuest> GetListQuestDisplay(byte btQuestType)
	{
		e_QuestType questType = (e_QuestType)btQuestType;
		List<stQuest> lstQuest = new List<stQuest>();

		//서버 시간
		System.DateTime dtServer = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int iServerDate = int.Parse(dtServer.ToString("yyyyMMdd"));
		//데일리는 2~7라면서 7을 표시하려면 7%7+1이므로 1이 되서 1로..!
		int iDailyKey = (0 < m_iQuestDailyGroupMax) ? (iServerDate % m_iQuestDailyGroupMax) + 1 : 0;

		foreach (int index in m_dicQuest.Keys)
		{
			bool bDisplay = false;
			if (m_dicQuest[index].eQuestType == questType || (int)questType == (int)e_QuestType.all)
				bDisplay = true;
			// 메인의 안보이는 거 미리 받기 예외 처리
			if (questType == e_QuestType.main && m_dicQuest[index].eQuestType == e_QuestType.unvisible)
			{
				if (false == CSingleton<CClient>.Instance.pUser.pUserInfo.QuestCheckClear(m_dicQuest[index].iIndex))
					continue;

				bDisplay = true;
			}
			
			if (bDisplay == true)
			{
				//선행 키 있으면.
				if (0 < m_dicQuest[index].iConditionIndex)
				{
					//클리어되지 않았다면 패스.
					if (false == CSingleton<CClient>.Instance.pUser.pUserInfo.QuestCheckClear(m_dicQuest[index].iConditionIndex))
					{
						continue;
					}
				}

				//업적게시판의 업적은 보상받았더라도 다시 보여준다.
				if (true == CSingleton<CClient>.Instance.pUser.pUserInfo.QuestCheckReward(index))
				{
					if (m_dicQuest[index].eQuestType == e_QuestType.main || m_dicQuest[index].eQuestType == e_QuestType.achievement || m_dicQuest[index].eQuestType == e_QuestType.daily || m_dicQuest[index].eQuestType == e_QuestType.unvisible)
						continue;
				}
				//데일리면 키가 다르면 패스.
				if (e_QuestType.daily == questType)
				{
					if (m_dicQuest[index].btDailyKey != iDailyKey)
						continue;
				}
				//물건.
				lstQuest.Add(m_dicQuest[index]);
			}
		}
		return lstQuest;
	}

	/// <summary>
	/// Adds a quest only if its index is new. An existing entry is never overwritten.
	/// </summary>
	public void SetQuestInfo(stQuest sQuest)
	{
		if (false == m_dicQuest.ContainsKey(sQuest.iIndex))
			m_dicQuest.Add(sQuest.iIndex, sQuest);
	}

	public stQuest GetQuestInfo(int iQuestIndex)
	{
		if (m_dicQuest.ContainsKey(iQuestIndex))
			return m_dicQuest[iQuestIndex];
		// A missing index yields a fresh empty stQuest instead of null, so its integer properties
		// read 0.
		return new stQuest();
	}
			
	/// <summary>
	/// Returns the first quest found whose prerequisite is iQuestIndex and whose action matches, or
	/// an empty stQuest if none matches. If several match, the result depends on the dictionary's
	/// enumeration order.
	/// </summary>
	public stQuest GetQuestNext(int iQuestIndex, e_Action eAction)
	{
		foreach (int index in m_dicQuest.Keys)
		{
			//선행 퀘스트키가 퀘스트번호가 같은 놈.
			if (m_dicQuest[index].iConditionIndex == iQuestIndex && m_dicQuest[index].eAction == eAction)
				return m_dicQuest[index];
		}
		return new stQuest();
	}

	/// <summary>
	/// True only if the quest exists and its group equals today's daily key, calculated as in
	/// GetListQuest. With no daily groups loaded the key is 0, so only quests with group 0 pass.
	/// </summary>
	public bool CheckQuestDaily(int iQuestIndex)
	{
		if (false == m_dicQuest.ContainsKey(iQuestIndex))
			return false;

		//서버 시간
		System.DateTime dtServer = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int iServerDate = int.Parse(dtServer.ToString("yyyyMMdd"));
		int iDailyKey = (0 < m_iQuestDailyGroupMax) ? (iServerDate % m_iQuestDailyGroupMax) + 1 : 0;

		return (m_dicQuest[iQuestIndex].btDailyKey == iDailyKey);
	}

	// 스페셜 퀘스트를 Reset...
	public void ResetSpecialQuest()
	{
		// Keys are collected first and removed afterwards, because removing from m_dicQuest while
		// enumerating its Keys would throw InvalidOperationException.
		List<int> lstQuestSpecial = new List<int>();

		foreach (int index in m_dicQuest.Keys)
		{
			if(m_dicQuest[index].eQuestType == e_QuestType.special)
			{
				lstQuestSpecial.Add(index);
			}
		}

		if (lstQuestSpecial.Count > 0)
		{
			for (int i = 0; i < lstQuestSpecial.Count; i++)
			{
				m_dicQuest.Remove(lstQuestSpecial[i]);
			}
		}
	}
}

//퀘스트 멤버들.
public class stQuest
{
	/// <summary>
	/// Holds one row of the quest table. It is a class, so every list returned by the query methods
	/// shares the same instances stored in m_dicQuest.
	/// </summary>
	public string strName;
	public string strExplain1;
	public string strExplain2;
	public string strIcon;
	public CQuestControl.e_QuestType eQuestType;
	public CQuestControl.e_Action eAction;
	public string strCondition;
	public byte btDailyKey;
	public bool bConditionDate;
	public System.DateTime dtDateStart;
	public System.DateTime dtDateEnd;

	/// <summary>
	/// Each backing field starts at the offset constant, so a property that was never set reads 0.
	/// </summary>
	private int m_iIndex				= CDefine.ANTI_CHEAT_I;
	private int m_iConditionIndex		= CDefine.ANTI_CHEAT_I;
	private int m_iCodeName				= CDefine.ANTI_CHEAT_I;
	private int m_iCodeExplain1			= CDefine.ANTI_CHEAT_I;
	private int m_iCodeExplain2			= CDefine.ANTI_CHEAT_I;
	private byte m_btLoops				= CDefine.ANTI_CHEAT_BT;
	private int m_iConditionArea		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionCount		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear1		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear2		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear3		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear4		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear5		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear6		= CDefine.ANTI_CHEAT_I;
	private int m_iConditionClear7		= CDefine.ANTI_CHEAT_I;

	/// <summary>
	/// The stored value is the real value plus the constant, and the getter subtracts it again. For
	/// example, setting 5 stores the constant plus 5 and reads back 5.
	/// </summary>
	public int iIndex					{ get { return m_iIndex - CDefine.ANTI_CHEAT_I; } set { m_iIndex = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionIndex			{ get { return m_iConditionIndex - CDefine.ANTI_CHEAT_I; } set { m_iConditionIndex = CDefine.ANTI_CHEAT_I + value; } }
	public int iCodeName				{ get { return m_iCodeName - CDefine.ANTI_CHEAT_I; } set { m_iCodeName = CDefine.ANTI_CHEAT_I + value; } }
	public int iCodeExplain1			{ get { return m_iCodeExplain1 - CDefine.ANTI_CHEAT_I; } set { m_iCodeExplain1 = CDefine.ANTI_CHEAT_I + value; } }
	public int iCodeExplain2			{ get { return m_iCodeExplain2 - CDefine.ANTI_CHEAT_I; } set { m_iCodeExplain2 = CDefine.ANTI_CHEAT_I + value; } }
	/// <summary>
	/// Byte arithmetic wraps modulo 256 on both casts, so every value from 0 to 255 still reads
	/// back unchanged.
	/// </summary>
	public byte btLoops					{ get { return (byte)(m_btLoops - CDefine.ANTI_CHEAT_BT); } set { m_btLoops = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
	public int iConditionArea			{ get { return m_iConditionArea - CDefine.ANTI_CHEAT_I; } set { m_iConditionArea = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionCount			{ get { return m_iConditionCount - CDefine.ANTI_CHEAT_I; } set { m_iConditionCount = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear1			{ get { return m_iConditionClear1 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear1 = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear2			{ get { return m_iConditionClear2 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear2 = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear3			{ get { return m_iConditionClear3 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear3 = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear4			{ get { return m_iConditionClear4 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear4 = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear5			{ get { return m_iConditionClear5 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear5 = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear6			{ get { return m_iConditionClear6 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear6 = CDefine.ANTI_CHEAT_I + value; } }
	public int iConditionClear7			{ get { return m_iConditionClear7 - CDefine.ANTI_CHEAT_I; } set { m_iConditionClear7 = CDefine.ANTI_CHEAT_I + value; } }
	/// <summary>
	/// Filled in attribute order by LoadItemTable, starting from an empty list.
	/// </summary>
	public List<stQuestReward> lstReward = new List<stQuestReward>();
}

//퀘스트 보상.
public class stQuestReward
{
	/// <summary>
	/// Uses the same offset scheme as stQuest, so an unset reward index or count reads 0.
	/// </summary>
	private int m_iRewardIndex = CDefine.ANTI_CHEAT_I;
	private int m_iRewardCount = CDefine.ANTI_CHEAT_I;

	public int iRewardIndex { get { return m_iRewardIndex - CDefine.ANTI_CHEAT_I; } set { m_iRewardIndex = CDefine.ANTI_CHEAT_I + value; } }
	public int iRewardCount { get { return m_iRewardCount - CDefine.ANTI_CHEAT_I; } set { m_iRewardCount = CDefine.ANTI_CHEAT_I + value; } }
}

/// <summary>
/// One queued reward. fOpenTime is the Time.time at which it was shown, and bOpen tells
/// UpdateReservReward whether to open the popup or wait to close it.
/// </summary>
public class cReservReward
{
	public int iIndex;
	public float fOpenTime;
	public bool bOpen;
}
