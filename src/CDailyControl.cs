/*
 * Loads an encrypted XML table of daily login rewards, hourly daily events, dated schedules with
 * their special-event groups, and first-buy, limited and donate offers, then answers queries
 * against it using the server clock. LoadFromFile must finish before the queries are useful,
 * because every lookup reads the lists and dictionaries that LoadItemTable fills. Schedules are
 * the hub: GetListEventGroup keeps the groups of schedules whose date range covers today, and the
 * special-event queries all filter that result. Login progress and saved special-event claims are
 * written into the current user's info objects, not kept here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Xml;
using System.Xml.Linq;

public class CDailyControl : CControl
{
	/// <summary>
	/// Largest login group number seen while loading; DailyLoginSetting resets the user's group to
	/// 1 once it passes this value.
	/// </summary>
	private byte m_btDailyGroupMax = 0;

	/// <summary>
	/// Login rewards as flat rows, found by a linear scan on group and day.
	/// </summary>
	private List<stDailyLogin> m_lstDailyLogin = new List<stDailyLogin>();
	/// <summary>
	/// Hourly events; an iDateKey of 0 marks an event that runs on every date.
	/// </summary>
	private List<stDailyEvent> m_lstDailyEvent = new List<stDailyEvent>();

	/// <summary>
	/// Default row that GetDailyLogin returns when no group and day pair matches; the same instance
	/// is returned for every miss.
	/// </summary>
	private stDailyLogin sDailyLoginTemp = new stDailyLogin();

	/// <summary>
	/// Schedules with yyyyMMdd start and end keys, each listing the special-event group keys it
	/// switches on.
	/// </summary>
	private List<stScheduleEvnet>								m_lstDailySchedule = new List<stScheduleEvnet>();
	/// <summary>
	/// Special-event rows keyed by their indexgroup attribute; several rows can share one group.
	/// </summary>
	private Dictionary<int, List<stSpecialEventGroup>>			m_dicSpecialEvent = new Dictionary<int, List<stSpecialEventGroup>>();
	/// <summary>
	/// Offer tables keyed by each row's index, one per section: firstbuy, limited and donate.
	/// </summary>
	private Dictionary<int, stFirstBuyEvent>					m_dicFirstBuyEvent = new Dictionary<int, stFirstBuyEvent>();
	private Dictionary<int, stFirstBuyEvent>					m_dicLimitBuyEvent = new Dictionary<int, stFirstBuyEvent>();
	private Dictionary<int, stFirstBuyEvent>					m_dicDonateBuyEvent = new Dictionary<int, stFirstBuyEvent>();


	public Dictionary<int, List<stSpecialEventGroup>> dicSpecialEvent		{ get { return m_dicSpecialEvent; } }
	public Dictionary<int, stFirstBuyEvent> dicFirstBuyEvent		{ get { return m_dicFirstBuyEvent; } }
	public Dictionary<int, stFirstBuyEvent> dicLimitBuyEvent		{ get { return m_dicLimitBuyEvent; } }
	public Dictionary<int, stFirstBuyEvent> dicDonateBuyEvent		{ get { return m_dicDonateBuyEvent; } }

	public CDailyControl(EControlID eControlID, float fUpdateTime) : base( eControlID, fUpdateTime) { }

	public override void OnDestroy()
	{
	}

	public override void Init()
	{
	}

	/// <summary>
	/// Coroutine that reads and parses the table once; a later call exits at once after loading has
	/// completed.
	/// </summary>
	public override IEnumerator LoadFromFile()
	{
		if (true == GetLoadFromFileComplete()) yield break;

		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_daily_table.lkt"; 
		
		string strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath);

		XElement Xmldoc = null;
		
		
		// On Android in asset-bundle mode and on the Windows Store players the file is fetched
		// through WWW, since streaming assets may not be readable as plain files there; elsewhere
		// it is decrypted straight from disk.
		if (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE || 
			Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				yield return wwwUrl;

				// An error is only logged; decryption still runs on whatever bytes the request
				// returned.
				if (wwwUrl.error != null)
				{
					CDefine.DebugLog("error : " + wwwUrl.error);
				}

				// The decryption key is the fixed prefix plus the table's name without its
				// extension; strFile already lacks the extension, so GetFileName leaves it
				// unchanged.
				System.IO.Stream srFile = new System.IO.MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_PREFIX_PLACEHOLDER" + System.IO.Path.GetFileName(strFile)));

				XmlReader reader = XmlReader.Create(srFile);
				
				Xmldoc = XElement.Load(reader);
			}

		}
        else
		{
			System.IO.Stream srFile = new System.IO.MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "KEY_PREFIX_PLACEHOLDER" + System.IO.Path.GetFileName(strFile)));
			XmlReader reader = XmlReader.Create(srFile);
			Xmldoc = XElement.Load(reader);
        }

		if (null != Xmldoc)
		{ 
			LoadItemTable(Xmldoc);
		}

		// Completion is flagged even when no document was parsed, so the early exit above also
		// skips a load that produced nothing.
		LoadFromFileComplete();
	}

	/// <summary>
	/// Walks the root's child sections by name and fills the matching collection; unknown sections
	/// and attributes are ignored. In every section an empty attribute value is skipped, so the
	/// field keeps its default, while a non-numeric value makes Parse throw and stops the load.
	/// </summary>
	private void LoadItemTable(XElement Xmldoc)
	{
		string strAt1 = string.Empty;
		string strAt2 = string.Empty;

		IEnumerable<XElement> Root = Xmldoc.Elements();

		foreach (XElement el in Root)
		{
			switch(el.Name.ToString())
			{
				
				case "login" :
				{
					IEnumerable<XElement> Login = el.Elements();

					foreach (XElement itElement in Login)
					{
						stDailyLogin	sLoginInfo = new stDailyLogin();
						
						IEnumerable<XAttribute> attributeList = itElement.Attributes();
						foreach (XAttribute attribute in attributeList)
						{
							if (string.IsNullOrEmpty(attribute.Value)) continue;

							switch(attribute.Name.ToString())
							{
								case "group" :
									sLoginInfo.btGroup = byte.Parse(attribute.Value);
									break;
								case "day" :
									sLoginInfo.btDaily = byte.Parse(attribute.Value);
									break;
								case "itemindex" :
									sLoginInfo.iItemIndex = int.Parse(attribute.Value);
									break;
								case "itemcount" :
									sLoginInfo.iItemCount = int.Parse(attribute.Value);
									break;
							}
						}

						// Keeps m_btDailyGroupMax at the highest group seen, which
						// CheckGroupMaxOver compares against.
						if(m_btDailyGroupMax < sLoginInfo.btGroup)
							m_btDailyGroupMax = sLoginInfo.btGroup;

						m_lstDailyLogin.Add(sLoginInfo);
					}
					break;
				}
				
				case "daily" :
				{
					IEnumerable<XElement> Daily = el.Elements();
					
					foreach (XElement itElement in Daily)
					{
						stDailyEvent	sEventInfo = new stDailyEvent();

						sEventInfo.dicReward = new Dictionary<int, int>();
						
						IEnumerable<XAttribute> attributeList = itElement.Attributes();
						foreach (XAttribute attribute in attributeList)
						{
							if (string.IsNullOrEmpty(attribute.Value)) continue;
							
							switch(attribute.Name.ToString())
							{
								case "index" :
									sEventInfo.iIndex = int.Parse(attribute.Value);
									break;
								case "datekey" :
									sEventInfo.iDateKey = int.Parse(attribute.Value);
									break;
								case "starttime" :
									sEventInfo.btStartTime = byte.Parse(attribute.Value);
									break;
								case "endtime" :
									sEventInfo.btEndTime = byte.Parse(attribute.Value);
									break;
								case "livetime" :
									sEventInfo.btLiveTime = byte.Parse(attribute.Value);
									break;
								case "commentcode" :
									sEventInfo.iCommentCode = int.Parse(attribute.Value);
									break;
								
								default :
									break;
							}
						}

						{
							// Reward pairs are numbered from 1 and read until the first number
							// missing either attribute, so itemindex1..3 with itemcount1..3 gives
							// three rewards, but a gap at 2 would drop 3 as well. A repeated item
							// index keeps its first count.
							int iNumber = 1;
							strAt1 = "itemindex" + iNumber;
							strAt2 = "itemcount" + iNumber;
							while(itElement.Attribute(strAt1) != null && itElement.Attribute(strAt2) != null)
							{
								int iIndex = int.Parse(itElement.Attribute(strAt1).Value);
								int iCount = int.Parse(itElement.Attribute(strAt2).Value);

								if(!sEventInfo.dicReward.ContainsKey(iIndex))
									sEventInfo.dicReward.Add(iIndex, iCount);

								iNumber++;
								strAt1 = "itemindex" + iNumber;
								strAt2 = "itemcount" + iNumber;
							}

							m_lstDailyEvent.Add(sEventInfo);
						}
					}
					break;
				}

				case "event" :
				{
                    IEnumerable<XElement> Evnet = el.Elements();
					
					foreach (XElement itElement in Evnet)
					{
						stSpecialEventGroup sGroupInfo = new stSpecialEventGroup();
						
						IEnumerable<XAttribute> attributeList = itElement.Attributes();
						foreach (XAttribute attribute in attributeList)
						{
							if (string.IsNullOrEmpty(attribute.Value)) continue;
							
							switch(attribute.Name.ToString())
							{
								case "indexgroup" :
									sGroupInfo.iGroupIndex = int.Parse(attribute.Value);
									break;
								case "indexsub" :
									sGroupInfo.iElemIndex = int.Parse(attribute.Value);
									break;
								case "eventtype" :
									sGroupInfo.eEvent = (e_EventSpecial)byte.Parse(attribute.Value);
									break;
								case "subtype" :
									sGroupInfo.btSubType = byte.Parse(attribute.Value);
									break;
								case "condition1" :
									sGroupInfo.iCondition1 = int.Parse(attribute.Value);
									break;
								case "condition2" :
									sGroupInfo.iCondition2 = int.Parse(attribute.Value);
									break;
								case "value" :
									sGroupInfo.fValue = float.Parse(attribute.Value);
									break;
								case "rewardindex1" :
									sGroupInfo.iRewardIndex1 = int.Parse(attribute.Value);
									break;
								case "rewardcount1" :
									sGroupInfo.iRewardCount1 = int.Parse(attribute.Value);
									break;
								case "rewardindex2" :
									sGroupInfo.iRewardIndex2 = int.Parse(attribute.Value);
									break;
								case "rewardcount2" :
									sGroupInfo.iRewardCount2 = int.Parse(attribute.Value);
									break;
								case "rewardindex3" :
									sGroupInfo.iRewardIndex3 = int.Parse(attribute.Value);
									break;
								case "rewardcount3" :
									sGroupInfo.iRewardCount3 = int.Parse(attribute.Value);
									break;
								case "iCodeName" :
									sGroupInfo.iCodeName = int.Parse(attribute.Value);
									break;
								case "iCodeContent" :
									sGroupInfo.iCodeContent = int.Parse(attribute.Value);
									break;
								case "iCodeSub" :
									sGroupInfo.iCodeSub = int.Parse(attribute.Value);
									break;
								default :
									break;
							}
						}

						// Rows are grouped by indexgroup in file order; the queries below treat
						// the first row of a group as describing the whole group's type and sub
						// type.
						if(!m_dicSpecialEvent.ContainsKey(sGroupInfo.iGroupIndex))
						{
							m_dicSpecialEvent.Add(sGroupInfo.iGroupIndex, new List<stSpecialEventGroup>());
						}

						m_dicSpecialEvent[sGroupInfo.iGroupIndex].Add(sGroupInfo);
                    }

                    break;
				}

				case "schedule" :
				{
					// Schedule keys in the file hold month and day only; adding the server year
					// times 10000 turns them into yyyyMMdd numbers, so 1220 becomes year*10000 +
					// 1220.
					System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
					int iAddKey = dtServerDate.Year * 10000;

					IEnumerable<XElement> Schedule = el.Elements();
					foreach (XElement itElement in Schedule)
					{
						stScheduleEvnet sSchedule = new stScheduleEvnet();
						sSchedule.lstGroup = new List<int>();
						
						IEnumerable<XAttribute> attributeList = itElement.Attributes();
						foreach (XAttribute attribute in attributeList)
						{
							if (string.IsNullOrEmpty(attribute.Value)) continue;
							
							switch(attribute.Name.ToString())
							{
								case "sdatekey" :
									sSchedule.iDateKeyStart = int.Parse(attribute.Value) + iAddKey;
									break;
								case "edatekey" :
									sSchedule.iDateKeyEnd = int.Parse(attribute.Value) + iAddKey;
									break;
							}
						}

						// A start later than the end is read as a range that wraps past New Year;
						// adding 10000 moves the end into the next year, e.g. start
						// 20241220, end 20240105 becomes 20250105, so the range closes in January.
						if(sSchedule.iDateKeyStart > sSchedule.iDateKeyEnd)
						{
							sSchedule.iDateKeyEnd += 10000;
						}
						
						// Reads event1 up to event10 and stops at the first missing one, so a
						// schedule holds at most ten groups.
						for(int i=1; i < 11; i++)
						{
							strAt1 = "event" + i;

							if(itElement.Attribute(strAt1) == null) break;

							sSchedule.lstGroup.Add(int.Parse(itElement.Attribute(strAt1).Value));
						}

						m_lstDailySchedule.Add(sSchedule);
					}

					break;
				}
				case "firstbuy" :
				case "limited" :
				case "donate" :
					{
						IEnumerable<XElement> Event = el.Elements();
						
						foreach (XElement itElement in Event)
						{
							stFirstBuyEvent sEvent = new stFirstBuyEvent();
							sEvent.lstReward = new List<CItem>();
							
							IEnumerable<XAttribute> attributeList = itElement.Attributes();
							foreach (XAttribute attribute in attributeList)
							{
								if (string.IsNullOrEmpty(attribute.Value)) continue;
								
								switch(attribute.Name.ToString())
								{
									case "index" :
										sEvent.iIndex = int.Parse(attribute.Value);
										break;
									case "codename" :
										sEvent.iCodeName = int.Parse(attribute.Value);
										break;
									case "rubycount" :
										sEvent.iRubyCount = int.Parse(attribute.Value);
										break;
								}
							}

							// Up to six item pairs, stopping at the first pair with either
							// attribute missing.
							for(int i=1; i < 7; i++)
							{
								strAt1 = "itemindex" + i;
								strAt2 = "itemcount" + i;
								
								if(itElement.Attribute(strAt1) == null) break;
								if(itElement.Attribute(strAt2) == null) break;

								CItem cItem = new CItem();

								cItem.iItemIndex = int.Parse(itElement.Attribute(strAt1).Value);
								cItem.iItemCount = int.Parse(itElement.Attribute(strAt2).Value);

								sEvent.lstReward.Add(cItem);
							}

							// The section name decides the target dictionary; a repeated index
							// within one section makes Add throw.
							if(el.Name == "limited")
							{
								m_dicLimitBuyEvent.Add(sEvent.iIndex, sEvent);
							}
							else if(el.Name == "donate")
							{
								m_dicDonateBuyEvent.Add(sEvent.iIndex, sEvent);
							}
							else
							{
								m_dicFirstBuyEvent.Add(sEvent.iIndex, sEvent);
							}
						}
						break;
					}
				default :
					break;
			}

		}

		// Clears the parsed tree once all rows have been copied out.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	public override void Update()
	{
	}

	/// <summary>
	/// True when the group number is above the largest group loaded.
	/// </summary>
	private bool CheckGroupMaxOver(byte btGroup)
	{
		if(btGroup > m_btDailyGroupMax) return true;

		return false;
	}

	/// <summary>
	/// True when at least one login row belongs to the group.
	/// </summary>
	private bool CheckDailyLogin(byte btGroup)
	{
		bool	bCheck = false;

		for(int i=0; i < m_lstDailyLogin.Count; i++)
		{
			if(m_lstDailyLogin[i].btGroup == btGroup)
			{
				bCheck = true;
				break;
			}
		}

		return bCheck;
	}

	/// <summary>
	/// Advances the current user's login progress and returns whether the server date is later than
	/// the user's stored date key. On a new day the reward counter rises; past 10 it wraps to 1 on
	/// a new day or 0 otherwise, and the group advances, so counter 10 on a new day becomes 11,
	/// then 1, and group 2 becomes 3. An unset group 0 starts at 1, and a group above the loaded
	/// maximum or with no rows falls back to 1.
	/// </summary>
	public bool	DailyLoginSetting()
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();

		// Dates are compared as yyyyMMdd integers, which order the same way the dates do.
		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));

		CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;


		bool	bNewDay = (cUserInfo.iDateKey < iStartKey) ? true : false;

		if(cUserInfo.btLoginGroup == 0)
			cUserInfo.btLoginGroup = 1;

		if(bNewDay == true)
			cUserInfo.btLoginReward ++;

		if(cUserInfo.btLoginReward > 10)
		{
			if(bNewDay == true)
				cUserInfo.btLoginReward = 1;
			else
				cUserInfo.btLoginReward = 0;

			cUserInfo.btLoginGroup ++;
		}

		if(CheckGroupMaxOver(cUserInfo.btLoginGroup) == true || 
		   CheckDailyLogin(cUserInfo.btLoginGroup) == false)
		{
			cUserInfo.btLoginGroup = 1;
		}

		return bNewDay;
	}

	/// <summary>
	/// Linear search on group, then day; a miss returns sDailyLoginTemp.
	/// </summary>
	public stDailyLogin GetDailyLogin(byte btGroup, byte btDaily)
	{
		for(int i=0; i < m_lstDailyLogin.Count; i++)
		{
			stDailyLogin	sTempLogin = m_lstDailyLogin[i];

			if(sTempLogin.btGroup == btGroup)
			{
				if(m_lstDailyLogin[i].btDaily == btDaily)
					return m_lstDailyLogin[i];
			}
		}

		return sDailyLoginTemp;
	}

	/// <summary>
	/// Collects events valid for the given date (iDateKey 0 or equal to its yyyyMMdd key) whose
	/// hour window holds the hour, start inclusive and end exclusive, so start 12 and end 14
	/// matches hours 12 and 13 only.
	/// </summary>
	public List<stDailyEvent>	GetDailyEvent(System.DateTime dtServerDate)
	{
		List<stDailyEvent>	lstEventGet = new List<stDailyEvent>();


		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));
		// The HH format is the 24-hour clock, giving 0 to 23.
		byte btEventTime = byte.Parse(dtServerDate.ToString("HH"));
		
		for(int i=0; i < m_lstDailyEvent.Count; i++)
		{
			if(m_lstDailyEvent[i].iDateKey == 0 || m_lstDailyEvent[i].iDateKey == iStartKey)
			{
				if(m_lstDailyEvent[i].btStartTime <= btEventTime && m_lstDailyEvent[i].btEndTime > btEventTime)
				{
					lstEventGet.Add(m_lstDailyEvent[i]);
				}
			}
		}
		
		return lstEventGet;
	}

	/// <summary>
	/// Returns an active schedule (start &lt;= today &lt;= end, both inclusive) that lists the
	/// group, or a new empty schedule whose lstGroup is null. The break leaves only the inner loop,
	/// so when several active schedules list the group the last one in the list is returned.
	/// </summary>
	public stScheduleEvnet	GetEventSchedule(int iGroupKey)
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));


		stScheduleEvnet		sSchedule = new stScheduleEvnet();
		
		for(int i=0; i < m_lstDailySchedule.Count; i++)
		{
			if(m_lstDailySchedule[i].iDateKeyStart > iStartKey) continue;
			if(m_lstDailySchedule[i].iDateKeyEnd < iStartKey) continue;

			for(int j=0; j < m_lstDailySchedule[i].lstGroup.Count; j++)
			{
				if(m_lstDailySchedule[i].lstGroup[j] == iGroupKey)
				{
					sSchedule = m_lstDailySchedule[i];
					break;
				}
			}
		
		}

		return sSchedule;
	}

	/// <summary>
	/// Same active-range test as GetEventSchedule, but returns the first match's end key, or 0 when
	/// no active schedule lists the group.
	/// </summary>
	public int	GetEventEndDate(int iGroupKey)
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));
		
		
		int		iEndDate = 0;
		
		for(int i=0; i < m_lstDailySchedule.Count; i++)
		{
			if(m_lstDailySchedule[i].iDateKeyStart > iStartKey) continue;
			if(m_lstDailySchedule[i].iDateKeyEnd < iStartKey) continue;
			
			for(int j=0; j < m_lstDailySchedule[i].lstGroup.Count; j++)
			{
				if(m_lstDailySchedule[i].lstGroup[j] == iGroupKey)
				{
					return m_lstDailySchedule[i].iDateKeyEnd;
				}
			}
			
		}

		return iEndDate;
	}

	/// <summary>
	/// Builds the groups switched on today: each group of each active schedule that has loaded
	/// rows, added once even if several schedules list it. Values are the same list objects held in
	/// m_dicSpecialEvent, so changing them changes the loaded table.
	/// </summary>
	public Dictionary<int, List<stSpecialEventGroup>> GetListEventGroup()
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));

		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = new Dictionary<int, List<stSpecialEventGroup>>();
		
		for(int i=0; i < m_lstDailySchedule.Count; i++)
		{
			if(m_lstDailySchedule[i].iDateKeyStart > iStartKey) continue;
			if(m_lstDailySchedule[i].iDateKeyEnd < iStartKey) continue;
			
			for(int j=0; j < m_lstDailySchedule[i].lstGroup.Count; j++)
			{
				if(!dicSpecialEvent.ContainsKey(m_lstDailySchedule[i].lstGroup[j])) continue;
				if(dicGroupGet.ContainsKey(m_lstDailySchedule[i].lstGroup[j])) continue;

				dicGroupGet.Add(m_lstDailySchedule[i].lstGroup[j], dicSpecialEvent[m_lstDailySchedule[i].lstGroup[j]]);
			}
		}

		return dicGroupGet;
	}

	/// <summary>
	/// True when any active group's first row has the given event type.
	/// </summary>
	public bool CheckSpecialEvent(e_EventSpecial eEventType)
	{
		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = GetListEventGroup();

		bool		bCheck = false;

		foreach(int iKey in dicGroupGet.Keys)
		{
			if(dicGroupGet[iKey].Count == 0) continue;
			
			if(dicGroupGet[iKey][0].eEvent != eEventType) continue;

			bCheck = true;
			break;
		}

		return bCheck;
	}

	/// <summary>
	/// Returns the key of the first active group, in dictionary enumeration order, whose first row
	/// has the event type and whose sub type is 0 or equal to btSubType; 0 means none matched. A
	/// row sub type of 0 matches any requested sub type.
	/// </summary>
	public int GetSpecialEventIndex(e_EventSpecial eEventType, byte btSubType = 0)
	{
		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = GetListEventGroup();
		
		int		iIndex = 0;
		
		foreach(int iKey in dicGroupGet.Keys)
		{
			if(dicGroupGet[iKey].Count == 0) continue;
			
			if(dicGroupGet[iKey][0].eEvent != eEventType) continue;
			if(dicGroupGet[iKey][0].btSubType != 0 && dicGroupGet[iKey][0].btSubType != btSubType) continue;

			iIndex = iKey;
			break;
		}
		
		return iIndex;
	}

	/// <summary>
	/// Same filter as GetSpecialEventIndex, but returns every matching group key.
	/// </summary>
	public List<int> GetSpecialEventList(e_EventSpecial eEventType, byte btSubType = 0)
	{
		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = GetListEventGroup();
		
		List<int> lstIndex = new List<int>();
		
		foreach(int iKey in dicGroupGet.Keys)
		{
			if(dicGroupGet[iKey].Count == 0) continue;
			
			if(dicGroupGet[iKey][0].eEvent != eEventType) continue;
			if(dicGroupGet[iKey][0].btSubType != 0 && dicGroupGet[iKey][0].btSubType != btSubType) continue;
			
			lstIndex.Add(iKey);
		}
		
		return lstIndex;
	}

	/// <summary>
	/// Looks up the map's type through the map control, then tests every row of each active group
	/// of that event type: a row matches when iCondition1 is the map index or 0 and btSubType is
	/// the map type or 0. Unlike the other queries, all rows are tested, not just the first.
	/// </summary>
	public bool CheckSpecialEventMap(e_EventSpecial eEventType, int iIndex)
	{
		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = GetListEventGroup();

		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		
		stMapInfo sMapInfo = pMapControl.GetMapInfo(iIndex);
		byte	btMapType = (byte)sMapInfo.eType;

		bool	bCheck = false;
		
		foreach(int iKey in dicGroupGet.Keys)
		{
			if(dicGroupGet[iKey].Count == 0) continue;
			
			if(dicGroupGet[iKey][0].eEvent != eEventType) continue;

			for(int i=0; i < dicGroupGet[iKey].Count; i++)
			{
				if(dicGroupGet[iKey][i].iCondition1 == iIndex || dicGroupGet[iKey][i].iCondition1 == 0)
				{
					if(dicGroupGet[iKey][i].btSubType == 0 || dicGroupGet[iKey][i].btSubType == btMapType)
					{
						bCheck = true;
						break;
					}
				}
			}
		}
		
		return bCheck;
	}
	
	/// <summary>
	/// Returns fValue of the first matching group's first row, with the same sub type matching as
	/// GetSpecialEventIndex, or 0 when nothing matches.
	/// </summary>
	public float GetSpecialEventValue(e_EventSpecial eEventType, byte btSubType = 0)
	{
		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = GetListEventGroup();
		
		float		fValue = 0;
		
		foreach(int iKey in dicGroupGet.Keys)
		{
			if(dicGroupGet[iKey].Count == 0) continue;
			
			if(dicGroupGet[iKey][0].eEvent != eEventType) continue;
			if(dicGroupGet[iKey][0].btSubType != 0 && dicGroupGet[iKey][0].btSubType != btSubType) continue;

			fValue = dicGroupGet[iKey][0].fValue;
			break;
		}
		
		return fValue;
	}

	/// <summary>
	/// True only when the group is active today and has at least one row.
	/// </summary>
	public bool CheckSpecialEventLive(int iKey)
	{
		Dictionary<int, List<stSpecialEventGroup>> dicGroupGet = GetListEventGroup();

		if(dicGroupGet.ContainsKey(iKey))
		{
			if(dicGroupGet[iKey].Count == 0) return false;
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Records group iKey in the shop save info under the end key of each active schedule that
	/// lists it with loaded rows, so a group in a schedule ending on key E is added to
	/// dicSpecialDate[E]. Nothing happens unless the save info's dicSpecialEvent already holds the
	/// key, and a group already listed under that end key is not added again.
	/// </summary>
	public void SaveSpecialEvent(int iKey)
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));

		cShopSaveInfo	cInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		if(!cInfo.dicSpecialEvent.ContainsKey(iKey)) return;
		
		for(int i=0; i < m_lstDailySchedule.Count; i++)
		{
			if(m_lstDailySchedule[i].iDateKeyStart > iStartKey) continue;
			if(m_lstDailySchedule[i].iDateKeyEnd < iStartKey) continue;
			
			for(int j=0; j < m_lstDailySchedule[i].lstGroup.Count; j++)
			{
				if(!dicSpecialEvent.ContainsKey(m_lstDailySchedule[i].lstGroup[j])) continue;
				if(dicSpecialEvent[m_lstDailySchedule[i].lstGroup[j]].Count == 0) continue;

				if(m_lstDailySchedule[i].lstGroup[j] != iKey) continue;
				
				if(CheckSavedSpecialEvent(iKey, m_lstDailySchedule[i].iDateKeyEnd) == true) continue;

				if(!cInfo.dicSpecialDate.ContainsKey(m_lstDailySchedule[i].iDateKeyEnd))
				{
					cInfo.dicSpecialDate.Add(m_lstDailySchedule[i].iDateKeyEnd, new List<int>());
				}

				cInfo.dicSpecialDate[m_lstDailySchedule[i].iDateKeyEnd].Add(iKey);


			}

		}
	}

	/// <summary>
	/// True when the group is recorded under the given end key; an end key with no entry gives
	/// false.
	/// </summary>
	public bool CheckSavedSpecialEvent(int iKey, int iEndDate)
	{
		cShopSaveInfo	cInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		if(!cInfo.dicSpecialDate.ContainsKey(iEndDate)) return false;

		bool	bCheck = false;

		for(int i=0; i < cInfo.dicSpecialDate[iEndDate].Count; i++)
		{
			if(cInfo.dicSpecialDate[iEndDate][i] == iKey)
			{
				bCheck = true;
				break;
			}
		}

		return bCheck;
	}

	/// <summary>
	/// Returns the group keys of schedules that start exactly today, without checking that the
	/// groups have rows; a group listed by two such schedules appears twice.
	/// </summary>
	public List<int> GetDayOpenEvent()
	{
		List<int> lstIndex = new List<int>();
		
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		int	iStartKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));

		for(int i=0; i < m_lstDailySchedule.Count; i++)
		{
			if(m_lstDailySchedule[i].iDateKeyStart != iStartKey) continue;
			
			for(int j=0; j < m_lstDailySchedule[i].lstGroup.Count; j++)
			{
				lstIndex.Add(m_lstDailySchedule[i].lstGroup[j]);
			}
		}

		return lstIndex;
	}

	/// <summary>
	/// Returns the yyyyMMdd key of the first day of the current seven-day period counted from a
	/// fixed anchor day; 15 days after the anchor gives 15 / 7 = 2 periods, so the key for the
	/// anchor plus 14 days.
	/// </summary>
	public int GetLimitedKey()
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		System.DateTime startDateKey = new System.DateTime(2016, 6, 27);

		System.TimeSpan distanceDate = dtServerDate - startDateKey;
		int iLimittedKeyOrigin = Mathf.FloorToInt(distanceDate.Days / 7) * 7;

		System.DateTime limittedDate = startDateKey.AddDays(iLimittedKeyOrigin);
		int	iStartKey = int.Parse(limittedDate.ToString("yyyyMMdd"));

		return iStartKey;
	}

	public stFirstBuyEvent GetLimitedEvent()
	{
		System.DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		System.DateTime startDateKey = new System.DateTime(2016, 6, 27);

		System.TimeSpan distanceDate = dtServerDate - startDateKey;
		// Days / 7 is already integer division; the period number then cycles through 1 to 19 and
		// is offset by 700 to form the offer index, so period 20 gives 20 % 19 + 1 = 2 and index
		// 702. A missing index returns a new default offer.
		int iLimittedKey = (Mathf.FloorToInt(distanceDate.Days / 7) % 19) + 1;

		int	iGetIndex = 700 + iLimittedKey;

		if(m_dicLimitBuyEvent.ContainsKey(iGetIndex))
		{
			return m_dicLimitBuyEvent[iGetIndex];
		}
		
		return new stFirstBuyEvent();
	}

	/// <summary>
	/// Returns the donate offer with that index, or a new default offer when none was loaded.
	/// </summary>
	public stFirstBuyEvent GetDonateEvent(int iKey)
	{
		if(m_dicDonateBuyEvent.ContainsKey(iKey))
		{
			return m_dicDonateBuyEvent[iKey];
		}
		
		return new stFirstBuyEvent();
	}
}

/// <summary>
/// Hourly event row; iDateKey 0 means every date, otherwise a yyyyMMdd key, and btStartTime and
/// btEndTime are hours with the end exclusive. dicReward maps item index to count.
/// </summary>
public class stDailyEvent
{
	public int	iIndex = 0;
	public int	iDateKey = 0;
	public byte	btStartTime = 0;
	public byte	btEndTime = 0;
	public byte	btLiveTime = 0;
	public int	iCommentCode = 0;

	public Dictionary<int, int>	dicReward = new Dictionary<int, int>();
}

/// <summary>
/// One row of a special-event group; the group queries read only the first row's eEvent, btSubType
/// and fValue, while CheckSpecialEventMap reads iCondition1 and btSubType of every row.
/// </summary>
public class stSpecialEventGroup
{
	public int				iGroupIndex = 0;
	public int				iElemIndex = 0;
	public e_EventSpecial	eEvent;
	public byte				btSubType = 0;

	public int				iCodeName = 0;
	public int				iCondition1 = 0;
	public int				iCondition2 = 0;
	public float			fValue = 0;
	public int				iRewardIndex1 = 0;
	public int				iRewardIndex2 = 0;
	public int				iRewardIndex3 = 0;
	public int				iRewardCount1 = 0;
	public int				iRewardCount2 = 0;
	public int				iRewardCount3 = 0;

	public int				iCodeContent = 0;
	public int				iCodeSub = 0;
}

/// <summary>
/// Date range with inclusive yyyyMMdd start and end keys and the group keys it activates; lstGroup
/// stays null until the loader sets it.
/// </summary>
public class stScheduleEvnet
{
	public int			iDateKeyStart = 0;
	public int			iDateKeyEnd = 0;
	public List<int>	lstGroup;
}
