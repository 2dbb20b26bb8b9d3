/*
 * Loads one encrypted XML game table per instance through a Unity coroutine and then answers
 * read-only lookups over it. LoadFromFile reads the file either through a WWW request or straight
 * from disk, depending on the platform. It decrypts the bytes and hands the root element to
 * LoadItemTable. LoadItemTable fills one collection per section: mastery, rank, teambuff,
 * potential, tournament, rankpoint and rankpointvalue. The mastery color table is built once
 * loading is done. The getters search these collections, and the team buff queries combine the
 * table or a CUserInfo's active buff list with the user's characters.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Linq;

using System.Collections.Generic;

public class CAdvanceControl : CControl
{
	/// <summary>
	/// Maps a mastery level to its display color. SetDictionaryColor fills it after loading, and
	/// GetMasteryColor returns white for any level not listed here.
	/// </summary>
	private Dictionary<byte, Color> m_dicMasteryColor = new Dictionary<byte, Color>();
	/// <summary>
	/// Mastery rows keyed by iIndex. When two rows share an index, only the first is kept.
	/// GetMasteryNext and GetMasteryLimitLevel expect these keys to follow table order.
	/// </summary>
	private Dictionary<int, stMastery> m_dicMastery = new Dictionary<int, stMastery>();
	/// <summary>
	/// Rank rows keyed by btGrade. A later row with a grade already present is dropped.
	/// </summary>
	private Dictionary<byte, stRank> m_dicRank = new Dictionary<byte, stRank>();
	/// <summary>
	/// Team buff rows keyed by their index attribute. When indexes repeat, the first row wins.
	/// </summary>
	private Dictionary<int, stTeamBuff> m_dicTeamBuff = new Dictionary<int, stTeamBuff>();
	/// <summary>
	/// Potential rows keyed by index. GetPotential and CalcPotentialPower fold indexes above 100
	/// before they look a row up.
	/// </summary>
	private Dictionary<int, cPotential> m_dicPotential = new Dictionary<int, cPotential>();

    /// <summary>
    /// Tournament rows in file order, with no duplicate check. GetTournamentPowerIndex reads
    /// element 0, so it needs at least one row.
    /// </summary>
    private List<cTournament> m_lstTournament = new List<cTournament>();

    private List<cRankPoint> m_lstRankPoint=new List<cRankPoint>();                                                                       //점수별 소모 자원
    /// <summary>
    /// Holds the same cRankPoint objects as m_lstRankPoint, grouped by point type in file order. A
    /// type gets a key only after at least one row of that type has been loaded.
    /// </summary>
    private Dictionary<cRankPoint.e_PointType, List<cRankPoint>> m_dicSortRankPoint=new Dictionary<cRankPoint.e_PointType, List<cRankPoint>>(); //점수별 소모 자원
    private List<cRankPointValue> m_lstRankPointValue=new List<cRankPointValue>();                                                        //점수로 받는 보상
    /// <summary>
    /// Holds the same cRankPointValue objects as m_lstRankPointValue, grouped by point type in the
    /// same way.
    /// </summary>
    private Dictionary<cRankPoint.e_PointType, List<cRankPointValue>> m_dicSortRankPointValue=new Dictionary<cRankPoint.e_PointType, List<cRankPointValue>>(); //점수로 받는 보상

    /// <summary>
    /// Fallback that GetBuffInfo returns for an unknown index. This one field, created empty at
    /// construction, is handed out on every miss.
    /// </summary>
    private stTeamBuff sTempBuff = new stTeamBuff();

    public CAdvanceControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime){}

    public override void OnDestroy() { }

    public override void Init() { }

    public override IEnumerator LoadFromFile()
    {
        // Returning early here also stops SetDictionaryColor from running a second time on this
        // instance. A second run would throw, because it calls Dictionary.Add with fixed keys.
        if (GetLoadFromFileComplete())
            yield break;

        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_advance_table.lkt";
        // The decryption key is CDefine.ks_BIT_KEY followed by the file name without its
        // extension. Both branches below use this same key.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        // Android in RESOURCES mode and the three Windows Store player targets read through a WWW
        // request and yield until it finishes. Every other platform decrypts straight from the
        // file path, so this coroutine does not yield on them.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) || (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM))
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;
                #region DEBUG LOG
                // A WWW error is only logged. Nothing here stops the code from going on to decrypt
                // and parse wwwUrl.bytes.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }
                #endregion

                // XElement.Load reads the whole document into memory. After that, the reader and
                // the memory stream are no longer needed.
                Stream memStream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, CDefine.ks_BIT_KEY + Path.GetFileName(strFile)));
                XmlReader xmlDoc = XmlReader.Create(memStream); //이렇게 되면 읽기전용이라고 한다.
                Xmldoc = XElement.Load(xmlDoc);//XML 문서로딩
            }
        }
        else
        {
            Stream memStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, CDefine.ks_BIT_KEY + Path.GetFileName(strFile)));
            XmlReader xmlDoc = XmlReader.Create(memStream); //이렇게 되면 읽기전용이라고 한다.
            Xmldoc = XElement.Load(xmlDoc);//XML 문서로딩
        }	

        // LoadItemTable runs only when a document was built. The completion flag and the color
        // table are set either way.
        if (Xmldoc != null)
			LoadItemTable(Xmldoc);

		LoadFromFileComplete();
		SetDictionaryColor();
    }

	/// <summary>
	/// Each child of the root names a section, and each child of a section is one row whose
	/// attributes are matched by name. Empty attribute values are skipped and unknown attribute or
	/// section names are ignored, so missing fields keep their defaults. A value that Parse cannot
	/// read throws and ends the whole load.
	/// </summary>
	void LoadItemTable(XElement Xmldoc)
	{
		IEnumerable<XElement> xmlElements = Xmldoc.Elements();
		foreach (XElement element in xmlElements)
		{
			switch (element.Name.ToString())
			{
				case "mastery":
				{
					// These running totals, one set per attack type, start at zero for every
					// mastery section. They turn each row's own increments into cumulative iCalc
					// values.
					int iTotalAttack = 0;
					int iTotalDeffece = 0;
					int iTotalHp = 0;
					int iTotalAttackFinal = 0;

					int iTotalRangeAttack = 0;
					int iTotalRangeDeffece = 0;
					int iTotalRangeHp = 0;
					int iTotalRangeAttackFinal = 0;

					int iTotalMageAttack = 0;
					int iTotalMageDeffece = 0;
					int iTotalMageHp = 0;
					int iTotalMageAttackFinal = 0;

					IEnumerable<XElement> xmlItemIndex = element.Elements();
					foreach (XElement xmlItem in xmlItemIndex)
					{
						// Each row gets fresh state values, so a stat missing from a row counts as
						// 0 for that row and adds nothing to the totals.
						stMastery tempMastery = new stMastery();

						stMasteryState MeleeState = new stMasteryState();
						stMasteryState RangeState = new stMasteryState();
						stMasteryState MageState = new stMasteryState();

						IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
						foreach (XAttribute attr in xmlItemAttr)
						{
							if(string.IsNullOrEmpty(attr.Value))
								continue;

							switch (attr.Name.ToString())
							{
								case "iIndex":
									tempMastery.iIndex = int.Parse(attr.Value);
									break;

								case "btMastery":
									tempMastery.btMastery = byte.Parse(attr.Value);
									break;

								case "btMasterRank":
									tempMastery.btMasterRank = byte.Parse(attr.Value);
									break;

								case "iCodeMastery":
									tempMastery.iCodeMastery = int.Parse(attr.Value);
									break;

								case "iGold":
									tempMastery.iGold = int.Parse(attr.Value);
									break;

								case "iItemIndex1":
									tempMastery.iItemIndex1 = int.Parse(attr.Value);
									break;

								case "iItemCount1":
									tempMastery.iItemCount1 = int.Parse(attr.Value);
									break;

								case "iItemIndex2":
									tempMastery.iItemIndex2 = int.Parse(attr.Value);
									break;

								case "iItemCount2":
									tempMastery.iItemCount2 = int.Parse(attr.Value);
									break;

								case "iItemIndex3":
									tempMastery.iItemIndex3 = int.Parse(attr.Value);
									break;

								case "iItemCount3":
									tempMastery.iItemCount3 = int.Parse(attr.Value);
									break;

								case "iItemIndex4":
									tempMastery.iItemIndex4 = int.Parse(attr.Value);
									break;

								case "iItemCount4":
									tempMastery.iItemCount4 = int.Parse(attr.Value);
									break;

								case "iItemIndex5":
									tempMastery.iItemIndex5 = int.Parse(attr.Value);
									break;

								case "iItemCount5":
									tempMastery.iItemCount5 = int.Parse(attr.Value);
									break;

								case "attackMelee":
									MeleeState.iAttack = int.Parse(attr.Value);
									break;
								case "deffenceMelee":
									MeleeState.iDeffence = int.Parse(attr.Value);
									break;
								case "hpMelee":
									MeleeState.iHp = int.Parse(attr.Value);
									break;

								case "attackRange":
									RangeState.iAttack = int.Parse(attr.Value);
									break;
								case "deffenceRange":
									RangeState.iDeffence = int.Parse(attr.Value);
									break;
								case "hpRange":
									RangeState.iHp = int.Parse(attr.Value);
									break;

								case "attackMage":
									MageState.iAttack = int.Parse(attr.Value);
									break;
								case "deffenceMage":
									MageState.iDeffence = int.Parse(attr.Value);
									break;
								case "hpMage":
									MageState.iHp = int.Parse(attr.Value);
									break;

								case "LimitLevel":
									tempMastery.sLimitLevel = short.Parse(attr.Value);
									break;
							}
						}

						// Only a row with a new iIndex adds to the totals. A row with a duplicate
						// index is skipped entirely, so its stats never count. Example: two new
						// rows with attackMelee 10 and then 5 get iCalcAttack 10 and then 15,
						// while their iAttack stays 10 and 5.
						if (!m_dicMastery.ContainsKey(tempMastery.iIndex))
						{
							iTotalAttack += MeleeState.iAttack;
							iTotalDeffece += MeleeState.iDeffence;
							iTotalHp += MeleeState.iHp;

							MeleeState.iCalcAttack = iTotalAttack;
							MeleeState.iCalcDeffence = iTotalDeffece;
							MeleeState.iCalcHp = iTotalHp;

							iTotalRangeAttack += RangeState.iAttack;
							iTotalRangeDeffece += RangeState.iDeffence;
							iTotalRangeHp += RangeState.iHp;

							RangeState.iCalcAttack = iTotalRangeAttack;
							RangeState.iCalcDeffence = iTotalRangeDeffece;
							RangeState.iCalcHp = iTotalRangeHp;

							iTotalMageAttack += MageState.iAttack;
							iTotalMageDeffece += MageState.iDeffence;
							iTotalMageHp += MageState.iHp;

							MageState.iCalcAttack = iTotalMageAttack;
							MageState.iCalcDeffence = iTotalMageDeffece;
							MageState.iCalcHp = iTotalMageHp;

							// All three attack types are stored for every accepted row. This is
							// why GetMasteryState can find any type on a row that was found.
							tempMastery.dicState.Add(stCardInfo.e_AttackType.melee, MeleeState);
							tempMastery.dicState.Add(stCardInfo.e_AttackType.range, RangeState);
							tempMastery.dicState.Add(stCardInfo.e_AttackType.mage, MageState);

							m_dicMastery.Add(tempMastery.iIndex, tempMastery);
						}
					}
				}
				break;
				case "rank":
					IEnumerable<XElement> xmlItemRank = element.Elements();
					foreach (XElement xmlItem in xmlItemRank)
					{
						stRank tempRank = new stRank();

						IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
						foreach (XAttribute attr in xmlItemAttr)
						{
							if(string.IsNullOrEmpty(attr.Value))
								continue;

							switch (attr.Name.ToString())
							{
								case "btGrade":
									tempRank.btGrade = byte.Parse(attr.Value);
									break;
								case "iPartCount":
									tempRank.iPartCount = int.Parse(attr.Value);
									break;
								case "iMinimumCount":
									tempRank.iMinimumCount = int.Parse(attr.Value);
									break;
								case "iMaterial":
									tempRank.iMaterial = int.Parse(attr.Value);
									break;
								case "iMaterialCount":
									tempRank.iMaterialCount = int.Parse(attr.Value);
									break;
								case "iGold":
									tempRank.iGold = int.Parse(attr.Value);
									break;
								case "iAttackPer":
									tempRank.iAttackPer = int.Parse(attr.Value);
									break;
								case "iDeffencePer":
									tempRank.iDeffencePer = int.Parse(attr.Value);
									break;
								case "iHpPer":
									tempRank.iHpPer = int.Parse(attr.Value);
									break;
								case "Attack":
									tempRank.iAttackPlus = int.Parse(attr.Value);
									break;
								case "Deffence":
									tempRank.iDeffencePlus = int.Parse(attr.Value);
									break;
								case "Hp":
									tempRank.iHpPlus = int.Parse(attr.Value);
									break;
								// The attributes ending in 10 fill the separate Part fields. They
								// never overwrite the plain fields read just above.
								case "iPartCount10":
									tempRank.iPartCountPart = int.Parse(attr.Value);
									break;
								case "iMaterialCount10":
									tempRank.iMaterialCountPart = int.Parse(attr.Value);
									break;
								case "iAttackPer10":
									tempRank.iAttackPerPart= int.Parse(attr.Value);
									break;
								case "iDeffencePer10":
									tempRank.iDeffencePerPart = int.Parse(attr.Value);
									break;
								case "iHpPer10":
									tempRank.iHpPerPart = int.Parse(attr.Value);
									break;
								case "Attack10":
									tempRank.iAttackPlusPart = int.Parse(attr.Value);
									break;
								case "Deffence10":
									tempRank.iDeffencePlusPart = int.Parse(attr.Value);
									break;
								case "Hp10":
									tempRank.iHpPlusPart = int.Parse(attr.Value);
									break;
							}
						}

						// A row without a btGrade attribute is stored under grade 0.
						if (!m_dicRank.ContainsKey(tempRank.btGrade))
							m_dicRank.Add(tempRank.btGrade, tempRank);
					}
					break;

				case "teambuff":
					IEnumerable<XElement> xmlItemBuff = element.Elements();
					string strTagName = string.Empty;
					foreach (XElement xmlItem in xmlItemBuff)
					{
						stTeamBuff sTemp = new stTeamBuff();
						sTemp.lstCharacter = new List<int>();

						IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
						foreach (XAttribute attr in xmlItemAttr)
						{
							if(string.IsNullOrEmpty(attr.Value))
								continue;
							switch (attr.Name.ToString())
							{
								case "index":
									sTemp.iIndex = int.Parse(attr.Value);
									break;
								case "unit":
									sTemp.eSetType = (stTeamBuff.e_SetBuff)byte.Parse(attr.Value);
									break;
								case "buff":
									sTemp.eBuffType = (stTeamBuff.e_TypeBuff)byte.Parse(attr.Value);
									break;
								case "value":
									sTemp.fValue = float.Parse(attr.Value);
									break;

								case "codename":
									sTemp.iCodeName = int.Parse(attr.Value);
									break;
								case "codebuff":
									sTemp.iCodeBuff = int.Parse(attr.Value);
									break;
							}
						}

						// The attributes character1 to character7 are read in order, and reading
						// stops at the first one that is missing, so a character3 that comes after
						// a missing character2 is never read. These attributes are outside the
						// empty-value skip above, so an empty value makes int.Parse throw.
						for (byte i = 1; i < 8; ++i)
						{
							strTagName = "character" + i;
							if (xmlItem.Attribute(strTagName) == null)
								break;
							sTemp.lstCharacter.Add(int.Parse(xmlItem.Attribute(strTagName).Value));
						}

						// A buff row without an index attribute is stored under index 0, and any
						// further row without one is dropped.
						if (!m_dicTeamBuff.ContainsKey(sTemp.iIndex))
							m_dicTeamBuff.Add(sTemp.iIndex, sTemp);

					}
					break;

				case "potential":
					IEnumerable<XElement> xmlItemPotential= element.Elements();
					foreach (XElement xmlItem in xmlItemPotential)
					{
						cPotential sTemp = new cPotential();

						IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
						foreach (XAttribute attr in xmlItemAttr)
						{
							if(string.IsNullOrEmpty(attr.Value))
								continue;
							switch (attr.Name.ToString())
							{
								case "index":
									sTemp.iIndex = int.Parse(attr.Value);
									break;
								case "need_exp":
									sTemp.iNeedExp = int.Parse(attr.Value);
									break;
								case "need_part":
									sTemp.iNeedPart = int.Parse(attr.Value);
									break;
								case "need_star":
									sTemp.iNeedStar = int.Parse(attr.Value);
									break;
								case "need_material":
									sTemp.iNeedMaterial = int.Parse(attr.Value);
									break;
								case "need_gold":
									sTemp.iNeedGold = int.Parse(attr.Value);
									break;
								case "type":
									sTemp.eType = (CItem.e_OptionType)byte.Parse(attr.Value);
									break;
								case "value":
									sTemp.fValue = float.Parse(attr.Value);
									break;
							}
						}

						// The attributes percent1, percent2 and onward are added to lstPercent in
						// order until the first missing number. There is no upper limit on the
						// count.
						byte btPer = 1;
						string strPercent = "percent" + btPer;

						if (xmlItem.Attribute(strPercent) != null)
						{
							while (xmlItem.Attribute(strPercent) != null)
							{
								sTemp.lstPercent.Add(float.Parse(xmlItem.Attribute(strPercent).Value));
                                btPer+=1;
                                strPercent = "percent" + btPer;
							}
						}

						if (!m_dicPotential.ContainsKey(sTemp.iIndex))
							m_dicPotential.Add(sTemp.iIndex, sTemp);
					}
					break;

                case "tournament":
                    IEnumerable<XElement> xmlItemTournament = element.Elements();
                    foreach (XElement xmlItem in xmlItemTournament)
                    {
                        cTournament sTemp = new cTournament();

                        IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
                        foreach (XAttribute attr in xmlItemAttr)
                        {
                            if(string.IsNullOrEmpty(attr.Value))
                                continue;
                            switch (attr.Name.ToString())
                            {
                                case "index":
                                    sTemp.iIndex = int.Parse(attr.Value);
                                    break;
                                case "grade":
                                    sTemp.eGrade = (CItem.e_Grade)byte.Parse(attr.Value);
                                    break;
                                case "count":
                                    sTemp.iCount = int.Parse(attr.Value);
                                    break;
                                case "power_min":
                                    sTemp.iPowerMin = int.Parse(attr.Value);
                                    break;
                                case "power_max":
                                    sTemp.iPowerMax = int.Parse(attr.Value);
                                    break;
                                case "link_item_first":
                                    sTemp.iLinkItemFirst = int.Parse(attr.Value);
                                    break;
                                case "link_item_normal":
                                    sTemp.iLinkItemNormal = int.Parse(attr.Value);
                                    break;
                                case "codename":
                                    sTemp.iCodeName = int.Parse(attr.Value);
                                    break;
                            }
                        }

                        // Rows are only appended, so when indexes repeat, GetTournament finds the
                        // first row with that index.
                        m_lstTournament.Add(sTemp);
                    }
                    break;
                case "rankpoint":
                    IEnumerable<XElement> xmlItemRankPoint = element.Elements();
                    foreach (XElement xmlItem in xmlItemRankPoint)
                    {
                        cRankPoint sTemp = new cRankPoint();

                        IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
                        foreach (XAttribute attr in xmlItemAttr)
                        {
                            if (string.IsNullOrEmpty(attr.Value))
                                continue;
                            switch (attr.Name.ToString())
                            {
                                case "iIndex":
                                    sTemp.iIndex = int.Parse(attr.Value);
                                    break;
                                // These attribute names, and the Korean names in the
                                // rankpointvalue section, must match the table's column names
                                // character for character. Otherwise the value is silently
                                // ignored.
                                case "포인트타입":
                                    sTemp.ePointType = (cRankPoint.e_PointType)byte.Parse(attr.Value);
                                    break;
                                case "level":
                                    sTemp.btLevel = byte.Parse(attr.Value);
                                    break;

                                case "소모포인트":
                                    sTemp.btPoint = byte.Parse(attr.Value);
                                    break;
                                case "소모골드":
                                    sTemp.iGold = int.Parse(attr.Value);
                                    break;
                            }
                        }

                        // Each row goes both into the flat list and into the list for its point
                        // type. A row with no type attribute lands under the enum's zero value.
                        m_lstRankPoint.Add(sTemp);

                        if (!m_dicSortRankPoint.ContainsKey(sTemp.ePointType))
                            m_dicSortRankPoint.Add(sTemp.ePointType, new List<cRankPoint>());

                        m_dicSortRankPoint[sTemp.ePointType].Add(sTemp);
                    }
                    break;

                case "rankpointvalue":
                    IEnumerable<XElement> xmlItemRankPointValue = element.Elements();
                    foreach (XElement xmlItem in xmlItemRankPointValue)
                    {
                        cRankPointValue sTemp = new cRankPointValue();

                        IEnumerable<XAttribute> xmlItemAttr = xmlItem.Attributes();
                        foreach (XAttribute attr in xmlItemAttr)
                        {
                            if (string.IsNullOrEmpty(attr.Value))
                                continue;
                            switch (attr.Name.ToString())
                            {
                                case "iIndex":
                                    sTemp.iIndex = int.Parse(attr.Value);
                                    break;

                                case "포인트타입":
                                    sTemp.ePointType = (cRankPoint.e_PointType)byte.Parse(attr.Value);
                                    break;
                                case "슬롯":
                                    sTemp.btSlot = byte.Parse(attr.Value);
                                    break;

                                case "조건랭크":
                                    sTemp.sConditionHunterRank = short.Parse(attr.Value);
                                    break;
                                case "조건타입":
                                    sTemp.iConditionType = int.Parse(attr.Value);
                                    break;
                                case "조건포인트":
                                    sTemp.iConditionPoint = int.Parse(attr.Value);
                                    break;
                                case "조건번호":
                                    sTemp.iConditionIndex = int.Parse(attr.Value);
                                    break;
                                case "조건레벨":
                                    sTemp.btConditionLevel = byte.Parse(attr.Value);
                                    break;

                                case "맥스레벨":
                                    sTemp.btMaxLevel = byte.Parse(attr.Value);
                                    break;

                                case "버프타입":
                                    sTemp.eBuffType = (cRankPointValue.e_BuffType)byte.Parse(attr.Value);
                                    break;
                                case "수치":
                                    sTemp.fBuffValue = float.Parse(attr.Value);
                                    break;
                                case "적용타입":
                                    sTemp.eApplyType = (cRankPointValue.e_ApplyType)byte.Parse(attr.Value);
                                    break;
                                case "스킬슬롯":
                                    sTemp.btSkillSlot = byte.Parse(attr.Value);
                                    break;

                                case "성별":
                                    sTemp.eGender = (stCharacterInfo.e_Gender)byte.Parse(attr.Value);
                                    break;
                                case "UI타입":
                                    sTemp.eUIType = (stCardInfo.e_AttackType)byte.Parse(attr.Value);
                                    break;

                                case "icon":
                                    sTemp.strIcon = attr.Value.ToString();
                                    break;
                                case "color":
                                    // Only the value 1 sets bColor. Any other byte that parses
                                    // gives false.
                                    sTemp.bColor = byte.Parse(attr.Value) == 1 ? true : false;
                                    break;

                                case "name_code":
                                    sTemp.iCodeName = int.Parse(attr.Value);
                                    break;
                                case "explain_code":
                                    sTemp.iCodeExplain = int.Parse(attr.Value);
                                    break;
                                case "name_code2":
                                    sTemp.iCodeName2 = int.Parse(attr.Value);
                                    break;
                                case "explain_code2":
                                    sTemp.iCodeExplain2 = int.Parse(attr.Value);
                                    break;
                            }
                        }

                        // Rows are added with no index check, so GetRankPointValue returns the
                        // first row with a given iIndex.
                        m_lstRankPointValue.Add(sTemp);

                        if (!m_dicSortRankPointValue.ContainsKey(sTemp.ePointType))
                            m_dicSortRankPointValue.Add(sTemp.ePointType, new List<cRankPointValue>());

                        m_dicSortRankPointValue[sTemp.ePointType].Add(sTemp);
                    }
                    break;
                
			}
		}

		// Clears the parsed tree once every section has been copied into the fields.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	public override void Update()
	{
	}

	/// <summary>
	/// Fixed table of colors for mastery levels 0 to 8. The components are written as values from 0
	/// to 255 divided by 255f. Example: level 3 is red 0, green 135/255, blue 1.
	/// </summary>
	void SetDictionaryColor()
	{
		m_dicMasteryColor.Add(0, Color.gray);
		m_dicMasteryColor.Add(1, Color.white);
		m_dicMasteryColor.Add(2, Color.green);
		m_dicMasteryColor.Add(3, new Color(0f, 135f / 255f, 1f, 1f));
		m_dicMasteryColor.Add(4, new Color(1f, 50f / 255f, 150 / 255f, 1f));
		m_dicMasteryColor.Add(5, new Color(1f, 125f / 255f, 0f, 1f));
		m_dicMasteryColor.Add(6, new Color(170 / 255f, 100 / 255f, 1f, 1f));
		m_dicMasteryColor.Add(7, new Color(1f, 200 / 255f, 0f, 1f));
		m_dicMasteryColor.Add(8, new Color(1f, 227f / 255f, 0f, 1f));

	}

	#region public
	public Color GetMasteryColor(byte btMastery)
	{
		// Any level outside 0 to 8, or any call made before loading finishes, gets white.
		if (m_dicMasteryColor.ContainsKey(btMastery))
			return m_dicMasteryColor[btMastery];

		return Color.white;
	}

    public stMastery GetMasteryInfo(byte btMastery, byte btMasterRank)
    {
        // Scans the keys and returns the first row that matches both the mastery and the rank. On
        // a miss it returns a new stMastery, which GetMasteryState treats as not found through its
        // iIndex check.
        foreach (int BufferIndex in m_dicMastery.Keys)
        {
            if (m_dicMastery[BufferIndex].btMastery == btMastery && m_dicMastery[BufferIndex].btMasterRank == btMasterRank)
            {
                return m_dicMastery[BufferIndex];
            }
        }

        return new stMastery();
    }

	public stMasteryState GetMasteryState(byte btMastery, byte btMasterRank, stCardInfo.e_AttackType eStateType)
	{
		stMastery BufferMastery=GetMasteryInfo(btMastery,btMasterRank);
		// An iIndex above zero is the test for a found row. A row whose index is 0 or negative is
		// treated as missing, even if it is in the table.
		if(BufferMastery.iIndex>0 && BufferMastery.dicState.ContainsKey(eStateType))
			return BufferMastery.dicState[eStateType];

		return new stMasteryState();
	}

	// 계급(+N) 없이 숙련도 타입만의 명칭 코드: 그 타입 첫 계급의 명칭
	public int GetMasterySimpliyTextCode(byte btMastery)
	{
		// Looks up rank 0 through the same scan. If no such row exists, this gives the
		// iCodeMastery of a new stMastery.
		return GetMasteryInfo(btMastery, 0).iCodeMastery;
	}

	// 숙련도 타입의 아이콘 이름 (부르는 쪽이 "_Type"을 붙인다)
	public string GetStatusIconName(byte btMastery)
	{
		// Example: btMastery 3 gives "UIT_Icon_Mastery3".
		return "UIT_Icon_Mastery" + btMastery;
	}

	public stMastery GetMasteryInfo(int iIndex)
	{
        // A direct key lookup by row index. A miss returns a new stMastery.
        if (m_dicMastery.ContainsKey(iIndex))
        {
            return m_dicMastery[iIndex];
        }

        return new stMastery();
	}

    //가장큰수
	public int GetMasteryNeedItem(int iIndex)
	{
        // For each row that has a first item, BufferResult takes the item in that row's highest
        // filled slot from 1 to 4; slot 5 is not checked. The loop stops right after the first
        // such row whose key is above iIndex. Example: rows 1, 2 and 3 all have items and iIndex
        // is 2, so row 3 writes last and breaks, and its item is returned. The result is 0 if no
        // row has a first item.
        int BufferResult = 0;
		foreach(int BufferIndex in m_dicMastery.Keys)
		{
			if(m_dicMastery[BufferIndex].iItemIndex1 > 0)
			{
                if (m_dicMastery[BufferIndex].iItemIndex4 > 0)
                {
                    BufferResult = m_dicMastery[BufferIndex].iItemIndex4;
                }
                else if (m_dicMastery[BufferIndex].iItemIndex3 > 0)
                {
                    BufferResult = m_dicMastery[BufferIndex].iItemIndex3;
                }
                else if (m_dicMastery[BufferIndex].iItemIndex2 > 0)
                {
                    BufferResult = m_dicMastery[BufferIndex].iItemIndex2;
                }
                else
                {
                    BufferResult = m_dicMastery[BufferIndex].iItemIndex1;
                }

				if(BufferIndex > iIndex)
					break;
			}
		}

        return BufferResult;
	}

    //다음값요구
	public stMastery GetMasteryNext(byte btMastery, byte btMasterRank)
	{

		// Finds the row that matches the mastery and rank, then returns the row whose key is one
		// higher. No match, a gap in the keys, or the last row each give a new stMastery.
		foreach (int BufferIndex in m_dicMastery.Keys)
		{
			if (m_dicMastery[BufferIndex].btMastery == btMastery && m_dicMastery[BufferIndex].btMasterRank == btMasterRank)
			{
				if (m_dicMastery.ContainsKey(BufferIndex + 1))
					return m_dicMastery[BufferIndex + 1];

				break;
			}
		}

		return new stMastery();
	}

    public stMastery GetMasteryLimitLevel(short sLevel)
	{
		// Keeps the last key whose sLimitLevel is at most sLevel, and stops at the first row above
		// it. This relies on the limits rising in key order. Example: keys 1, 2 and 3 with limits
		// 1, 10 and 20 and an sLevel of 15 pick key 2. A level below the first limit leaves 0,
		// which returns the row keyed 0 if there is one.
		int BufferIndex = 0;

		foreach (int TempBufferIndex in m_dicMastery.Keys)
		{
			if (sLevel < m_dicMastery[TempBufferIndex].sLimitLevel)
				break;

			BufferIndex = TempBufferIndex;
		}

		if (m_dicMastery.ContainsKey(BufferIndex))
			return m_dicMastery[BufferIndex];

		return new stMastery();
	}

	public stRank GetRankInfo(byte btGrade)
	{
		// A miss returns a new stRank, not null.
		if (m_dicRank.ContainsKey(btGrade))
			return m_dicRank[btGrade];

		return new stRank();
	}

	public int GetRankCount()
	{
		// Counts the distinct grades that were loaded, not the highest grade.
		return m_dicRank.Count;
	}

	#region teambuff
    /// <summary>
    /// With bActive false, every buff is returned and pUserInfo is never touched. With bActive
    /// true, a buff is kept only when pUserInfo.CheckCharacter accepts every character it lists, so
    /// a buff that lists no characters always passes.
    /// </summary>
    public List<stTeamBuff> GetTeamBuff(bool bActive, CUserInfo pUserInfo)
	{
		List<stTeamBuff> lstActive = new List<stTeamBuff>();

		foreach (int index in m_dicTeamBuff.Keys)
		{
			if (!bActive)
				lstActive.Add(m_dicTeamBuff[index]);
			else
			{
				bool bCheck = true;

				for (int i = 0; i < m_dicTeamBuff[index].lstCharacter.Count; ++i)
				{
	                if(!pUserInfo.CheckCharacter(m_dicTeamBuff[index].lstCharacter[i]))
					{
					    bCheck = false;
						break;
					}

				}

				if (bCheck)
					lstActive.Add(m_dicTeamBuff[index]);
			}
		}

		return lstActive;
	}

	public stTeamBuff GetBuffInfo(int iIndex)
	{
		// The table is read by key here. The user-based methods below read pUserInfo.lstTeamBuff
		// instead.
		if (m_dicTeamBuff.ContainsKey(iIndex))
			return m_dicTeamBuff[iIndex];

		return sTempBuff;
	}

	public bool CheckTypeBuff(stTeamBuff.e_TypeBuff eBuff, CUserInfo pUserInfo)
	{
		if (null == pUserInfo)
		    return false;

		bool bTypeBuff = false;

		// Checks the user's own active buff list, not m_dicTeamBuff. A null user counts as having
		// no buff.
		List<stTeamBuff> BufferTeamBuff = pUserInfo.lstTeamBuff;

		for (int i = 0; i < BufferTeamBuff.Count; ++i)
		{
			if (BufferTeamBuff[i].eBuffType == eBuff)
			{
				bTypeBuff = true;
				break;
			}
		}

		return bTypeBuff;
	}

	//특정 버프 종류에 대한 값 얻기
	public float GetBuffValue(stTeamBuff.e_TypeBuff eBuff, CUserInfo pUserInfo)
	{
		if (null == pUserInfo)
		    return 0;

		float fBampValue = 0;

		List<stTeamBuff> BufferTeamBuff = pUserInfo.lstTeamBuff;

		// Returns the value of the first buff of the given type in the user's list. Several buffs
		// of the same type are not added together.
		for (int i = 0; i < BufferTeamBuff.Count; ++i)
		{
			if (BufferTeamBuff[i].eBuffType == eBuff)
			{
				fBampValue = BufferTeamBuff[i].fValue;
				break;
			}
		}

		return fBampValue;
	}

	public float GetBuffValueTeam(stTeamBuff.e_TypeBuff eBuff, int iCharacter, CUserInfo pUserInfo)
	{
		if (null == pUserInfo)
		    return 0;

		float fBampValue = 0;

		List<stTeamBuff> BufferTeamBuff = pUserInfo.lstTeamBuff;

		for (int i = 0; i < BufferTeamBuff.Count; ++i)
		{
			if (BufferTeamBuff[i].eBuffType != eBuff)
				continue;

			// A buff whose set type is self applies only when iCharacter appears in its character
			// list. Any other set type applies to every character. The value of the first buff
			// that applies is returned. Example: a self buff that lists 10 and 11 gives its value
			// for character 10 and is skipped for character 12.
			if (BufferTeamBuff[i].eSetType == stTeamBuff.e_SetBuff.self)
			{
				bool bCheck = false;

				for (int j = 0; j < BufferTeamBuff[i].lstCharacter.Count; ++j)
				{
					if (BufferTeamBuff[i].lstCharacter[j] == iCharacter)
					{
						bCheck = true;
						break;
					}
				}

				if (!bCheck)
					continue;
			}

			fBampValue = BufferTeamBuff[i].fValue;
			break;
		}

		return fBampValue;
	}
	#endregion

	#region potential
	public cPotential GetPotential(int iIndex)
	{
		int iTempIndex = iIndex;
		// Indexes above 100 fold to 100 plus their last digit: 123 reads row 103, 110 reads row
		// 100, and 100 stays 100. A missing row gives null.
		if (100 < iTempIndex)
		    iTempIndex = 100 + (iTempIndex % 10);

		if (m_dicPotential.ContainsKey(iTempIndex))
			return m_dicPotential[iTempIndex];

		return null;
	}

	public void CalcPotentialPower(int iIndex, ref float fHP, ref float fAttack, ref float fDeffence, ref float fCritical, ref float fAvoid)
	{
		// All five outputs are reset here, so values the caller passed in are lost.
		fHP = 0;
		fAttack = 0;
		fDeffence = 0;
		fCritical = 0;
		fAvoid = 0;

		// Each level from 1 to iIndex adds its row's fValue to the stat named by eType. Option
		// types other than these five are ignored. Because of the same folding as in GetPotential,
		// levels 101 to 125 add rows 101 to 109, then 100, and then 101 onward again. An iIndex of
		// 0 or less leaves everything at 0.
		for (int i = 1; i <= iIndex; ++i)
		{
		    int iTempIndex = i;
		    if (100 < iTempIndex)
		        iTempIndex = 100 + (iTempIndex % 10);

		    if (m_dicPotential.ContainsKey(iTempIndex))
			{
				cPotential item = m_dicPotential[iTempIndex];

				if (item != null)
				{
				    switch (item.eType)
					{
						case CItem.e_OptionType.hpUp:
						fHP += item.fValue;
						break;
						case CItem.e_OptionType.attackUp:
						fAttack += item.fValue;
						break;
						case CItem.e_OptionType.defenceUp:
						fDeffence += item.fValue;
						break;
						case CItem.e_OptionType.criticalPercentIncrease:
						fCritical += item.fValue;
						break;
						case CItem.e_OptionType.avoidPercent:
						fAvoid += item.fValue;
						break;
					}
				}
			}
		}
	}
	#endregion

	//대회
	public cTournament GetTournament(int iIndex)
	{
		// A linear search by iIndex. The first matching row wins, and a miss gives null.
		for (int i = 0; i < m_lstTournament.Count; ++i)
		{
		    if (m_lstTournament[i].iIndex == iIndex)
				return m_lstTournament[i];
		}

		return null;
	}

	public int GetTournamentCount()
	{
		return m_lstTournament.Count;
	}

	public string GetTournamentName(int iIndex)
	{
		cTournament sTourn = GetTournament(iIndex);

		if (sTourn != null)
		{
			CLanguageControl lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);

			// An index at or past the tournament count leaves the row's iCount out of the name. A
			// lower index puts iCount between the name text and the text for code 20001794.
			// Example: with 5 rows, index 5 gives the name, a space and the text, while index 3
			// gives the name, a space, iCount, a space and the text.
			if (iIndex >= GetTournamentCount())
				return lang.pUI.SbString(new object[] { lang.GetText(sTourn.iCodeName), " ", lang.GetText(20001794) });
			else
				return lang.pUI.SbString(new object[] { lang.GetText(sTourn.iCodeName), " ", sTourn.iCount, " ", lang.GetText(20001794) });
		}

		return string.Empty;
	}

    public int GetTournamentPowerIndex(int iPower)
	{
        // A power below the first row's minimum gives 0 without searching. Otherwise the first row
        // whose inclusive range from iPowerMin to iPowerMax holds iPower gives its iIndex. A power
        // that falls in no range also gives 0.
        if (iPower < m_lstTournament[0].iPowerMin)
            return 0;

        for (int i = 0; i < m_lstTournament.Count; ++i)
        {
            if (m_lstTournament[i].iPowerMin <= iPower && iPower <= m_lstTournament[i].iPowerMax)
            {
                return m_lstTournament[i].iIndex;
            }
        }
        return 0;
    }

    #region 각성 데이터

    /// <summary>
    /// These properties return the live lists themselves, so a caller that changes one also changes
    /// what the lookups see.
    /// </summary>
    public List<cTournament> lstTournament
    {
        get
        {
            return m_lstTournament;
        }

    }
    public List<cRankPoint> lstRankPoint //각성시스템 포인트에따라 소모 자원
    {
        get
        {
            return m_lstRankPoint;
        }

    }
    public List<cRankPointValue> lstRankPointValue //각성 시스템
    {
        get
        {
            return m_lstRankPointValue;
        }
    }
	#region public
    public cRankPoint GetRankPoint(cRankPoint.e_PointType ePointType, byte btLevel)
    {
        cRankPoint point = null;

        // The point type must have at least one loaded row, because the dictionary indexer throws
        // KeyNotFoundException otherwise. The method returns the first row of that type at
        // btLevel, or null.
        for (int i = 0; i < m_dicSortRankPoint[ePointType].Count; i++)
        {
            point = m_dicSortRankPoint[ePointType][i];
            if (point == null)
                continue;
            if (point.btLevel != btLevel) continue;
            return point;
        }
        return null;
    }
    public cRankPointValue GetRankPointValue(int iIndex)
    {
        cRankPointValue pointValue=null;

        // Searches across all point types by iIndex, and the first match wins.
        for (int i = 0; i < m_lstRankPointValue.Count; i++)
        {
            pointValue = m_lstRankPointValue[i];
            if (pointValue == null)
                continue;
            if (pointValue.iIndex != iIndex) continue;
            return pointValue;
        }
         return null;
    }
    public List<cRankPoint> GetRankPointByType(cRankPoint.e_PointType ePointType)
    {

        // Returns the live list for that type, in file order, under the same key rule as
        // GetRankPoint.
        return m_dicSortRankPoint[ePointType];
    }
    public List<cRankPointValue> GetRankPointValueByType(cRankPoint.e_PointType ePointType)
    {

        // Returns the live list of reward rows for that type. The type needs at least one
        // rankpointvalue row, or the indexer throws.
        return m_dicSortRankPointValue[ePointType];
    }
    #endregion
    #endregion
	#endregion
}
