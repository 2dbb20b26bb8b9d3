/*
 * Loads the encrypted item table once at startup into lookup dictionaries grouped by category,
 * then answers item, drop, reward and upgrade questions from them. LoadFromFile decrypts and
 * parses the XML, and LoadItemTable sends each top-level section to a parser that fills the
 * matching dictionary, so every query depends on that load having finished first. Most getters
 * return a default-constructed struct for an unknown key, and callers treat iIndex == 0 as "not
 * found". Drop and gacha picks walk cumulative percentages, using either Unity's Random or per-map
 * values from the user's shop save data run through the shared random table. The Possible* checks
 * combine these tables with the current user's characters, items and gold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Linq;
using System.Xml;
	
public class CItemControl : CControl {
	
	//================================================================================
	// 드롭 아이템 테이블
	//================================================================================
	
	stGachaItem sNullGachaItem = new stGachaItem();
	Dictionary<int, stDropSet>		m_dicDropBoss			= new Dictionary<int, stDropSet>();
	/// <summary>
	/// Keyed by stage index and filled from both the Stage_drop and dungeon_drop sections. The
	/// first row seen for an index is the one kept.
	/// </summary>
	Dictionary<int, stDropSet>		m_dicDropStage			= new Dictionary<int, stDropSet>();

	/// <summary>
	/// Holds only rows whose monster index passes the filter in LoadItemTable. The dicDropItem
	/// setter can replace it, and RemoveEventDropItem prunes it.
	/// </summary>
	Dictionary<int, stDropItem>		m_dicDropItem			= new Dictionary<int, stDropItem>();		// 드랍 아이템
	Dictionary<int, stRuneInfo>		m_dicRuneInfo			= new Dictionary<int, stRuneInfo>();		// 룬
	Dictionary<int, stMaterialInfo>	m_dicMaterialInfo		= new Dictionary<int, stMaterialInfo>();	// 재료
	Dictionary<int, stEtcInfo>		m_dicEtcInfo			= new Dictionary<int, stEtcInfo>();			// 기타
	Dictionary<int, stPartInfo>		m_dicPartInfo			= new Dictionary<int, stPartInfo>();		// 조각
	Dictionary<int, stRelicInfo>	m_dicRelicInfo			= new Dictionary<int, stRelicInfo>();		// 유물
	Dictionary<int, stGroupInfo>	m_dicGroupInfo			= new Dictionary<int, stGroupInfo>();		// 그룹
	Dictionary<int, stItemChaInfo>	m_dicItemChaInfo		= new Dictionary<int, stItemChaInfo>();		// 캐릭터

	/// <summary>
	/// One list per equipment part, in table row order: position i holds the gold for level i + 1,
	/// which is how GetEquipGold reads it.
	/// </summary>
	Dictionary<CItem.e_ItemPart, List<ANTI_INT>> m_dicEquipGold = new Dictionary<CItem.e_ItemPart, List<ANTI_INT>>();		//장비 초기화 강화 골드
	Dictionary<int, stEquipInfo>	m_dicEquipInfo					= new Dictionary<int, stEquipInfo>();			//장비 정보 

	Dictionary<int, stInfinityReward> m_dicInfinityReward			= new Dictionary<int, stInfinityReward>();	// 무한 던전 보상 테이블
	Dictionary<int, stPvpReward> m_dicPvpReward						= new Dictionary<int, stPvpReward>();		// Pvp 보상 테이블
	/// <summary>
	/// Keyed by equipment level. GetEquipGrade and GetEquipGradeMaterial scan its keys in
	/// enumeration order and expect them to rise.
	/// </summary>
	Dictionary<short, stEquipMaterial> m_dicEquipMaterial			= new Dictionary<short, stEquipMaterial>();		// 장비제작 비용 

	/// <summary>
	/// Parent type mapped to its rows in table order. Each row carries a running iPercentSum that
	/// the loader fills in.
	/// </summary>
	Dictionary<int, List<stGachaItem>> m_dicEtcPercentItem			= new Dictionary<int, List<stGachaItem>>();	// 확률 테이블
	/// <summary>
	/// Keyed only by the nine strings added in the constructor. LoadItemTable files each drop set
	/// here by its stage-index range.
	/// </summary>
	Dictionary<string, List<stDropSet>>	m_dicDungeonDropSet			= new Dictionary<string, List<stDropSet>>();

	/// <summary>
	/// Relics grouped by grade for GetRandomRelicGrade. Unlike m_dicRelicInfo, a duplicate index is
	/// still appended here.
	/// </summary>
	Dictionary<CItem.e_Grade, List<stRelicInfo>>	m_dicSortGradeRelicInfo	= new Dictionary<CItem.e_Grade, List<stRelicInfo>>();

	/// <summary>
	/// Creates the part lists and dungeon buckets up front, because the loader and
	/// GetDungeonDropSet use the indexer, which throws KeyNotFoundException on a missing key.
	/// </summary>
	public CItemControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {
		m_dicEquipGold.Add(CItem.e_ItemPart.weapon, new List<ANTI_INT>());
		m_dicEquipGold.Add(CItem.e_ItemPart.armor, new List<ANTI_INT>());
		m_dicEquipGold.Add(CItem.e_ItemPart.glove, new List<ANTI_INT>());
		m_dicEquipGold.Add(CItem.e_ItemPart.shoes, new List<ANTI_INT>());


		// Keys are the enum names. The time type is split into five buckets by suffixing "1" to
		// "5", matching the 17000xxx ranges tested in LoadItemTable.
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.pvp.ToString(), new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.challenge.ToString(), new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.illusion.ToString(), new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.boss.ToString(), new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.time.ToString() + "1", new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.time.ToString() + "2", new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.time.ToString() + "3", new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.time.ToString() + "4", new List<stDropSet>());
		m_dicDungeonDropSet.Add(stMapInfo.e_Type.time.ToString() + "5", new List<stDropSet>());

	}

	public override void OnDestroy() {
		
	}
	
	public override void Init() {
	}
	
	/// <summary>
	/// Coroutine that runs at most one real load: once LoadFromFileComplete has been called, later
	/// calls end at the first check.
	/// </summary>
	public override IEnumerator LoadFromFile() {
		if(GetLoadFromFileComplete())	yield break;
		
		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "domong_dropitem_table.lkt";
		// The decryption key is a fixed prefix plus the table's base name. strFile already has no
		// extension, so Path.GetFileName leaves it as it is.
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		System.Xml.Linq.XElement Xmldoc = null;

		// On Android in resources mode and on the Windows Store players, the bytes are fetched
		// through WWW and the coroutine yields until they arrive. Every other platform decrypts
		// straight from the file path.
		if((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM) {
			using(WWW wwwUrl = new WWW(strFilePath)) {
				yield return wwwUrl;
				// A download error is only logged. Decryption still runs on whatever bytes WWW
				// returned.
				if(wwwUrl.error != null)		CDefine.DebugLog("error : " + wwwUrl.error);
	
				// The decrypted bytes are wrapped in a MemoryStream so XmlReader can parse them
				// without a temporary file.
				Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "<xml-password>" + Path.GetFileName(strFile)));
				System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
				Xmldoc = XElement.Load(reader);
			}
		}
		else {
			Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "<xml-password>" + Path.GetFileName(strFile)));
			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
			Xmldoc = XElement.Load(reader);
		}

		// If no XML was produced, no table is filled, but the control is still marked complete
		// below.
		if(Xmldoc != null) {
			LoadItemTable(Xmldoc);
		}

		// Marking completion here is what makes later LoadFromFile calls return immediately.
		LoadFromFileComplete();
	}

	/// <summary>
	/// Each child of the root is a section, each child of a section is a row, and each attribute is
	/// a column. Empty attribute values are skipped, so those fields keep their defaults. A
	/// malformed number makes int.Parse or float.Parse throw, which stops the whole parse. Sections
	/// with unknown names are ignored.
	/// </summary>
	void LoadItemTable(XElement Xmldoc) {
		// Reused by the parsers that walk numbered attributes (type1, type2 and so on) until the
		// next number is missing.
		string strKey = string.Empty;

		IEnumerable<XElement> mains = Xmldoc.Elements();

		foreach(XElement main in mains)
		{
			string strMainName = main.Name.ToString();

			switch (strMainName) {
				case "dropitem":
				{
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs)
					{
						stDropItem info = new stDropItem();
						IEnumerable<XAttribute> atts = sub.Attributes();

						foreach(XAttribute att in atts)
						{
							if(string.IsNullOrEmpty(att.Value)) continue;

							string name = att.Name.ToString();
							switch (name) {
								case "인덱스":		info.iIndex						= int.Parse(att.Value); break;
								case "몬스터인덱스":		info.iMonsterIndex				= int.Parse(att.Value); break;
								case "몬스터등급":		info.btGrade					= byte.Parse(att.Value); break;
								case "드랍조건":		info.eCondition					= (stDropItem.e_DropCondition)byte.Parse(att.Value); break;
								case "기능":			info.eType						= (stDropItem.e_ItemType)int.Parse(att.Value); break;
								case "모델No":			info.strModel					= att.Value.ToString(); break;
								case "모델Size":		info.fModelSize					= float.Parse(att.Value); break;
								case "shadowScale":		info.fShadowSize				= float.Parse(att.Value); break;
								case "장비번호":		info.iItemIndex					= int.Parse(att.Value); break;
								case "피버타임":		info.fFeverTime					= float.Parse(att.Value); break;
								case "회복량":			info.fRecoverHp					= float.Parse(att.Value); break;
								case "회복시간":		info.fRecoverTime				= float.Parse(att.Value); break;
								// The percentage is stored in tenths of a percent, to match the
								// 0–999 roll in GetRandDropItem. For example, "12.5" becomes
								// FloorToInt(125.0) = 125.
								case "확률":			float fPer	= float.Parse(att.Value);	info.iPercent = Mathf.FloorToInt(fPer * 10); break;
							}
						}
						// Only rows for these four monster indices are kept. Rows for any other
						// monster never reach m_dicDropItem.
						if(info.iMonsterIndex == 1 || info.iMonsterIndex == 8 || info.iMonsterIndex == 200002 || info.iMonsterIndex == 200014) {
							// The first row for an index wins, and later duplicates are dropped.
							if(!m_dicDropItem.ContainsKey(info.iIndex))	m_dicDropItem.Add(info.iIndex, info);
						}
					}
					break;
				}
				
				case "relic": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stRelicInfo item = new stRelicInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "sell_price":		item.iSellPrice					= int.Parse(att.Value); break;
								case "option":			item.strOption					= att.Value.ToString(); break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								case "type":			item.eOption					= (CItem.e_OptionType)byte.Parse(att.Value); break;
								case "value1":			item.fOptionValue1				= float.Parse(att.Value); break;
								case "value2":			item.fOptionValue2				= float.Parse(att.Value); break;
								case "value3":			item.fOptionValue3				= float.Parse(att.Value); break;
								case "cooltime":		item.fCoolTime					= float.Parse(att.Value); break;
								case "grade":			item.btGrade					= byte.Parse(att.Value); break;
							}
						}
						if(!m_dicRelicInfo.ContainsKey(item.iIndex))		m_dicRelicInfo.Add(item.iIndex, item);

						// Grades are grouped by casting btGrade to e_Grade. The list is created
						// the first time a grade appears.
						if(!m_dicSortGradeRelicInfo.ContainsKey ((CItem.e_Grade)item.btGrade)) {
							m_dicSortGradeRelicInfo.Add((CItem.e_Grade)item.btGrade, new List<stRelicInfo>());
						}
						m_dicSortGradeRelicInfo[(CItem.e_Grade)item.btGrade].Add(item);
					}
					break;
				}
				
				case "rune": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stRuneInfo item = new stRuneInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value; break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "part":			item.ePart						= (CItem.e_ItemPart)byte.Parse(att.Value); break;
								case "grade":			item.eGrade						= (CItem.e_Grade)byte.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value; break;
								case "sell_price":		item.iSellPrice					= int.Parse(att.Value); break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain":			item.strExplain					= att.Value; break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								case "강화_증가치":		item.fUpgradeState				= float.Parse(att.Value); break;
								case "강화_레벨_경험치":	item.iLevelExp					= int.Parse(att.Value); break;
								case "경험치":			item.iUseExp					= int.Parse(att.Value); break;
								case "강화비용":		item.iUpgradePrice				= int.Parse(att.Value); break;
								case "합성비용":		item.iMixPrice					= int.Parse(att.Value); break;
							}
						}
						// Rune options come from numbered pairs, typeN with valueN, starting at 1.
						// The loop stops at the first missing typeN, so with type1 and type3 only
						// type1 is read. Every typeN needs a non-empty valueN, or Parse or the
						// null attribute throws.
						byte type = 1;
						strKey = "type" + type.ToString();
						
						if(sub.Attribute(strKey) != null) {
							// When there is no type1, lstRuneOption is not assigned here.
							// GetMixRuneItem reads element 0 of this list.
							item.lstRuneOption = new List<stRuneOption>();
							while(sub.Attribute(strKey) != null) {
								stRuneOption option = new stRuneOption();
							
								option.eType					= (CItem.e_OptionType)byte.Parse(sub.Attribute("type" + type).Value);
								option.fValue					= float.Parse(sub.Attribute("value" + type).Value);

								item.lstRuneOption.Add(option);

								strKey = "type" + (++type).ToString();
							}
						}
						
						if(!m_dicRuneInfo.ContainsKey(item.iIndex))		m_dicRuneInfo.Add(item.iIndex, item);
					}
					break;
				}

				case "material": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stMaterialInfo item = new stMaterialInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();

						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "sell_price":		item.iSellPrice					= int.Parse(att.Value); break;
								case "option":			item.strOption					= att.Value; break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain":			item.strExplain					= att.Value; break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								// For materials, the "part" column fills btGroup.
								case "part":			item.btGroup					= byte.Parse(att.Value); break;
								case "grade":			item.btGrade					= byte.Parse(att.Value); break;
								case "buy_cash":		item.iBuyCash					= int.Parse(att.Value); break;
							}
						}
						if(!m_dicMaterialInfo.ContainsKey(item.iIndex))		m_dicMaterialInfo.Add(item.iIndex, item);
					}
					break;
				}

				case "etc": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stEtcInfo item = new stEtcInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "sell_price":		item.iSellPrice					= int.Parse(att.Value); break;
								case "option":			item.strOption					= att.Value; break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain":			item.strExplain					= att.Value; break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								case "subtype":			item.eSubType					= (stEtcInfo.e_SubType)byte.Parse(att.Value); break;
								case "function_type":	item.btEtcType					= byte.Parse(att.Value); break;
								case "function_value":	item.fEtcValue					= float.Parse(att.Value); break;
								case "function_time":	item.iEtcTime					= int.Parse(att.Value); break;
								case "grade":			item.btGrade					= byte.Parse(att.Value); break;
								case "part":			item.btGroup					= byte.Parse(att.Value); break;
							}
						}
						if(!m_dicEtcInfo.ContainsKey(item.iIndex))	m_dicEtcInfo.Add(item.iIndex, item);
					}
					break;
				}

				case "part": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stPartInfo item = new stPartInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "sell_price":		item.iSellPrice					= int.Parse(att.Value); break;
								case "option":			item.strOption					= att.Value; break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain":			item.strExplain					= att.Value; break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								case "iCharacterIndex":	item.iCharacterIndex			= int.Parse(att.Value); break;
								case "grade":			item.btGrade					= byte.Parse(att.Value); break;
							}
						}
						if(!m_dicPartInfo.ContainsKey(item.iIndex))	m_dicPartInfo.Add(item.iIndex, item);
					}
					break;
				}
				
				case "equip": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stEquipInfo item = new stEquipInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();

						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "character":		item.iCharacter					= int.Parse(att.Value); break;
								case "parts":			item.eItemPart					= (CItem.e_ItemPart)byte.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "caption":			item.strCaption					= att.Value.ToString(); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "option":			item.strOption					= att.Value.ToString(); break;
								case "maxlevel":		item.sMaxLevel					= short.Parse(att.Value); break;
								case "효과1":			item.fValue1					= float.Parse(att.Value); break;
								case "효과2":			item.fValue2					= float.Parse(att.Value); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "caption_code":	item.iCodeCaption				= int.Parse(att.Value); break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "equipname_code":	item.iCodeEquipName				= int.Parse(att.Value); break;
							}
						}
						// Rows with no index are skipped, so index 0 stays free to act as the "not
						// found" value of GetEquipInfo.
						if(item.iIndex == 0)	continue;

						if(!m_dicEquipInfo.ContainsKey(item.iIndex))		m_dicEquipInfo.Add(item.iIndex, item);
					}

					break;
				}

				// Each row adds one value to every part list whose column is non-empty, so row n
				// becomes the cost of level n. A row with a blank column shifts all later levels
				// of that part down by one.
				case "equip_gold": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						IEnumerable<XAttribute> atts = sub.Attributes();

						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "weapon":
									m_dicEquipGold[CItem.e_ItemPart.weapon].Add(new ANTI_INT(int.Parse(att.Value)));
									break;
								case "armor":
									m_dicEquipGold[CItem.e_ItemPart.armor].Add(new ANTI_INT(int.Parse(att.Value)));
									break;
								case "glove":
									m_dicEquipGold[CItem.e_ItemPart.glove].Add(new ANTI_INT(int.Parse(att.Value)));
									break;
								case "shoes":
									m_dicEquipGold[CItem.e_ItemPart.shoes].Add(new ANTI_INT(int.Parse(att.Value)));
									break;
							}
						}
					}
					
					break;
				}

				case "equip_upgrade": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stEquipMaterial item = new stEquipMaterial();
						IEnumerable<XAttribute> atts = sub.Attributes();

						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "장비레벨":		item.sLevel						= short.Parse(att.Value); break;
								case "무기재료":		item.iMaterialWeapon			= int.Parse(att.Value); break;
								case "무기개수":		item.iCountWeapon				= int.Parse(att.Value); break;
								case "방어구재료":		item.iMaterialArmor				= int.Parse(att.Value); break;
								case "방어구개수":		item.iCountArmor				= int.Parse(att.Value); break;
								case "장갑재료":		item.iMaterialGlove				= int.Parse(att.Value); break;
								case "장갑개수":		item.iCountGlove				= int.Parse(att.Value); break;
								case "신발재료":		item.iMaterialShoes				= int.Parse(att.Value); break;
								case "신발개수":		item.iCountShoes				= int.Parse(att.Value); break;
							}
						}
						// The first row for a level is kept, and later rows with the same level
						// are ignored.
						if(!m_dicEquipMaterial.ContainsKey(item.sLevel)) m_dicEquipMaterial.Add(item.sLevel, item);
					}
					break;
				}

				case "pvp_reward": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stPvpReward item = new stPvpReward();
						IEnumerable<XAttribute> atts = sub.Attributes();

						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index": item.iIndex = int.Parse(att.Value); break;
								case "rank_start": item.iRankStart = int.Parse(att.Value); break;
								case "rank_end": item.iRankEnd = int.Parse(att.Value); break;
								case "rank_per": item.iRankPer = int.Parse(att.Value); break;
								case "itemindex": item.iItemIndex = int.Parse(att.Value); break;
								case "itemtype": item.btItemType = byte.Parse(att.Value); break;
								case "itemcount": item.iItemCount = int.Parse(att.Value); break;
							}
						}

						if(!m_dicPvpReward.ContainsKey(item.iIndex)) m_dicPvpReward.Add(item.iIndex, item);
					}

					break;
				}

				// Both section names share one parser and feed the same m_dicDropStage table.
				case "Stage_drop":
				case "dungeon_drop":
				{
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs)
					{
						stDropSet info = new stDropSet();
						// The list is created before parsing, so a row with no drop slots still
						// gives an empty list rather than null.
						info.lstDropItemSet = new List<stDropSetItem>();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts)
						{
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "스테이지인덱스":
									info.iIndex				= int.Parse(att.Value);
									break;
								case "조건":
									info.iCondition			= int.Parse(att.Value);
									break;
							}
						}

						// Drop slots are numbered from 1. Each slot reads the drop index, then the
						// percent, min and max attributes with the same number. The loop stops at
						// the first missing drop index, and the other three attributes must exist
						// once the index does.
						byte type = 1;
						strKey = "드롭인덱스" + type.ToString();

						while(sub.Attribute(strKey) != null) {
							stDropSetItem info_item = new stDropSetItem();

							info_item.iDropItem			= int.Parse(sub.Attribute(strKey).Value);
							strKey = "드롭확률" + type.ToString();

							info_item.iDropPercent			= int.Parse(sub.Attribute(strKey).Value);
							strKey = "드롭Min" + type.ToString();

							info_item.iDropMin			= int.Parse(sub.Attribute(strKey).Value);
							strKey = "드롭Max" + type.ToString();

							info_item.iDropMax			= int.Parse(sub.Attribute(strKey).Value);

							info.lstDropItemSet.Add(info_item);

							strKey = "드롭인덱스" + (++type).ToString();
						}
						// The map type defaults to 0 when the 타입 attribute is absent or parsing is
						// skipped.
						byte MapType = 0;
						strKey = "타입";
						if(sub.Attribute(strKey) != null) {
							MapType = byte.Parse(sub.Attribute(strKey).Value);
						}
						info.btMapType = MapType;

						// A duplicate stage index keeps its first entry in m_dicDropStage, but the
						// range check below still appends the duplicate to its dungeon bucket.
						if (!m_dicDropStage.ContainsKey(info.iIndex))
						{
							m_dicDropStage.Add(info.iIndex, info);
						}

						// Index ranges choose the bucket. For example, 14000050 goes to challenge
						// and 17000250 goes to "time2". Indices outside every range, such as
						// 17000050, live only in m_dicDropStage.
						if (info.iIndex >= 13000001 && info.iIndex <= 13100000) {
							m_dicDungeonDropSet [stMapInfo.e_Type.pvp.ToString ()].Add (info);
						} else if(info.iIndex >= 14000001 && info.iIndex <= 14100000) {
							m_dicDungeonDropSet [stMapInfo.e_Type.challenge.ToString ()].Add (info);
						} else if(info.iIndex >= 15000001 && info.iIndex <= 15100000) {
							m_dicDungeonDropSet [stMapInfo.e_Type.illusion.ToString ()].Add (info);
						} else if (info.iIndex >= 16000001 && info.iIndex <= 16100000) {
							m_dicDungeonDropSet [stMapInfo.e_Type.boss.ToString ()].Add (info);
						} else if (info.iIndex >= 17000101 && info.iIndex <= 17000200) {
							m_dicDungeonDropSet [stMapInfo.e_Type.time.ToString () + "1"].Add (info);
						} else if (info.iIndex >= 17000201 && info.iIndex <= 17000300) {
							m_dicDungeonDropSet [stMapInfo.e_Type.time.ToString () + "2"].Add (info);
						} else if (info.iIndex >= 17000301 && info.iIndex <= 17000400) {
							m_dicDungeonDropSet [stMapInfo.e_Type.time.ToString () + "3"].Add (info);
						} else if (info.iIndex >= 17000401 && info.iIndex <= 17000500) {
							m_dicDungeonDropSet [stMapInfo.e_Type.time.ToString () + "4"].Add (info);
						} else if (info.iIndex >= 17000501 && info.iIndex <= 17000600) {
							m_dicDungeonDropSet [stMapInfo.e_Type.time.ToString () + "5"].Add (info);
						} 
					}
					break;
				}
				
				case "group_item": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stGroupInfo item = new stGroupInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "option":			item.strOption					= att.Value; break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain":			item.strExplain					= att.Value; break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								case "grade":			item.btGrade					= byte.Parse(att.Value); break;
							}
						}
						// Group members come from item1, item2 and onward, in order, and stop at
						// the first missing number.
						byte type = 1;
						strKey = "item" + type.ToString();

						if(sub.Attribute(strKey) != null) {
							while(sub.Attribute(strKey) != null) {	
								item.lstItem.Add(int.Parse(sub.Attribute("item" + type).Value));
								
								strKey = "item" + (++type).ToString();
							}
						}
						if(!m_dicGroupInfo.ContainsKey(item.iIndex))	m_dicGroupInfo.Add(item.iIndex, item);
					}
					break;
				}

				case "character": {
					IEnumerable<XElement> subs = main.Elements();
					foreach(XElement sub in subs) {
						stItemChaInfo item = new stItemChaInfo();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach(XAttribute att in atts) {
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name) {
								case "index":			item.iIndex						= int.Parse(att.Value); break;
								case "name":			item.strName					= att.Value.ToString(); break;
								case "name_code":		item.iCodeName					= int.Parse(att.Value); break;
								case "icon":			item.strIcon					= att.Value.ToString(); break;
								case "sell_price":		item.iSellPrice					= int.Parse(att.Value); break;
								case "option":			item.strOption					= att.Value; break;
								case "option_code":		item.iCodeOption				= int.Parse(att.Value); break;
								case "explain":			item.strExplain					= att.Value; break;
								case "explain_code":	item.iCodeExplain				= int.Parse(att.Value); break;
								case "characterindex":	item.iCharacterIndex			= int.Parse(att.Value); break;
								case "characterpart":	item.iCharacterPart				= int.Parse(att.Value); break;
								case "grade":			item.btGrade					= byte.Parse(att.Value); break;
							}
						}
						if(!m_dicItemChaInfo.ContainsKey(item.iIndex))	m_dicItemChaInfo.Add(item.iIndex, item);
					}
					break;
				}
				case "etc_percent":
				{
					// Running totals per parent type, local to this section.
					Dictionary<int, int> dicPercentSum = new Dictionary<int, int>();

					IEnumerable<XElement> subs = main.Elements();
					foreach (XElement sub in subs)
					{
						stGachaItem item = new stGachaItem();
						IEnumerable<XAttribute> atts = sub.Attributes();
						
						foreach (XAttribute att in atts)
						{
							if(string.IsNullOrEmpty(att.Value)) continue;
							
							string name = att.Name.ToString();
							switch (name)
							{
								case "parent":					item.iType				= int.Parse(att.Value); break;
								case "iItemIndex":		item.iItemIndex			= int.Parse(att.Value); break;
								case "iItemCount":		item.iItemCount			= int.Parse(att.Value); break;
								case "iPercent":		item.iPercent			= int.Parse(att.Value); break;
							}
						}

						// Rows without a parent type are dropped.
						if(item.iType == 0)
							continue;

						if(!dicPercentSum.ContainsKey(item.iType))
							dicPercentSum.Add(item.iType, 0);

						// The cumulative sum is stored on each row. For example, parent 5 with
						// rows of 3000, 5000 and 2000 gets iPercentSum values of 3000, 8000 and
						// 10000.
						dicPercentSum[item.iType] += item.iPercent;
						item.iPercentSum = dicPercentSum[item.iType];

						if(!m_dicEtcPercentItem.ContainsKey(item.iType))
							m_dicEtcPercentItem.Add(item.iType, new List<stGachaItem>());

						m_dicEtcPercentItem[item.iType].Add(item);
					}
					break;
				}
			}
		}
	
		// Clears the parsed tree once every section has been copied into the dictionaries.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}
	
	public override void Update() {
		
	}

	//================================================================================
	// 드랍
	//================================================================================

	public bool CheckDropItem(int iIndex, byte btGrade, stDropItem.e_DropCondition eCondition) {
		// Returns true if any kept drop row could fire for this monster and condition. A row
		// monster of 0 or a row grade of 0 matches anything, and otherwise the row grade must not
		// exceed btGrade. Event index is not checked here.
		bool bTemp = false;

		foreach(int key in m_dicDropItem.Keys) {
			if(m_dicDropItem[key].iMonsterIndex == 0 || m_dicDropItem[key].iMonsterIndex == iIndex) {
				if(m_dicDropItem[key].eCondition == eCondition) {
					if(m_dicDropItem[key].btGrade == 0 || (m_dicDropItem[key].btGrade <= btGrade)) {
						bTemp = true;
						break;
					}
				}
			}
		}

		return bTemp;
	}

	/// <summary>
	/// Rolls 0–999 and adds the tenth-percent iPercent of each matching row, in dictionary
	/// enumeration order. The first row whose running total exceeds the roll is returned. With
	/// matching rows of 250 and 500 and a roll of 300, the totals are 250 and then 750, so the
	/// second row is chosen. If the totals never pass the roll, the result is a default stDropItem.
	/// Only rows whose iEventIndex equals the argument take part, so the default 0 selects
	/// non-event rows.
	/// </summary>
	public stDropItem GetRandDropItem(int iIndex, byte btGrade, stDropItem.e_DropCondition eCondition, int iEventIndex = 0) {
		int iRand 	= UnityEngine.Random.Range(0, 1000);
		int iPer 	= 0;

		foreach(int key in m_dicDropItem.Keys) {
			if(m_dicDropItem[key].iMonsterIndex == 0 || m_dicDropItem[key].iMonsterIndex == iIndex) {
				if(m_dicDropItem[key].eCondition == eCondition) {
					if(m_dicDropItem[key].btGrade == 0 || (m_dicDropItem[key].btGrade <= btGrade)) {
						if(m_dicDropItem[key].iEventIndex == iEventIndex) {
							iPer	+= m_dicDropItem[key].iPercent;

							if(iPer > iRand) {
								return m_dicDropItem[key];
							}
						}
					}
				}
			}
		}

		return new stDropItem();
	}

	/// <summary>
	/// Makes one regular pick, swaps an upgrade drop for a gold or fever drop when that equipment
	/// is already at max level, then may append an event pick.
	/// </summary>
	public List<stDropItem> GetRandDropItems(int iIndex, byte btGrade, stDropItem.e_DropCondition eCondition) {
		List<stDropItem> _lstResult = new List<stDropItem>();
		
		stDropItem sItem = GetRandDropItem(iIndex, btGrade, eCondition);

		if(sItem.eType == stDropItem.e_ItemType.upgrade) {
			stEquipInfo info = GetEquipInfo(sItem.iItemIndex);

			if(info.iIndex != 0) {
				// The last two digits of the dropped equipment index name the slot, and the
				// current character picks the row. For example, index 305 with character 0 gives
				// slot 5 and row 105.
				int iEquipIndex = info.iIndex % 100;
				int iIndex2 = (CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex + 1) * 100 + iEquipIndex;

				stEquipInfo info2 = GetEquipInfo(iIndex2);
				short sLevel = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipLevel(iIndex2);

				// At or above the max level, monster 200014 gets the first gold-type row instead,
				// and every other monster gets the first fever-type row.
				if(info2.sMaxLevel <= sLevel) {
					if(iIndex == 200014)	sItem = GetTypeItem(stDropItem.e_ItemType.gold);
					else sItem = GetTypeItem(stDropItem.e_ItemType.fever);
				}
			}
		}

		_lstResult.Add(sItem);

		// These two monsters never get an event drop, so their list has exactly one entry.
		if(iIndex == 200002 || iIndex == 200014) {
			return _lstResult;
		}

		stEventInfo sEventInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEventInfo();

		// An event drop is rolled only while an event is active (iIndex > 0). That roll can also
		// miss and append a default stDropItem.
		if(sEventInfo.iIndex > 0) {
			_lstResult.Add(GetRandDropItem(iIndex, btGrade, eCondition, sEventInfo.iIndex));

		}
		return _lstResult;
	}

	/// <summary>
	/// Returns the first row of the given type in enumeration order, or a default row when none
	/// exists. GetRandDropItems uses it for the max-level swap.
	/// </summary>
	public stDropItem GetTypeItem(stDropItem.e_ItemType eType) {
		foreach(int key in m_dicDropItem.Keys) {
			if(m_dicDropItem[key].eType == eType)	return m_dicDropItem[key];
		}

		return new stDropItem();
	}

	/// <summary>
	/// A linear scan by equipment or item index. The first match in enumeration order wins.
	/// </summary>
	public stDropItem GetDropItemIndex(int iItemIndex) {
		foreach(int key in m_dicDropItem.Keys) {
			if(m_dicDropItem[key].iItemIndex == iItemIndex)	{
				return m_dicDropItem[key];
			}
		}

		return new stDropItem();
	}

	/// <summary>
	/// This and the other single-key getters return a default struct for unknown keys. Callers
	/// check iIndex for 0.
	/// </summary>
	public stRuneInfo GetRuneInfo(int iIndex) {
		if(m_dicRuneInfo.ContainsKey(iIndex))
			return m_dicRuneInfo[iIndex];
		
		return new stRuneInfo();
	}
	
	public stPartInfo GetPartInfo(int iIndex) {
		if(m_dicPartInfo.ContainsKey(iIndex))
			return m_dicPartInfo[iIndex];
		
		return new stPartInfo();
	}
	
	public stRelicInfo GetRelicInfo(int iIndex) {

		if(m_dicRelicInfo.ContainsKey(iIndex))
			return m_dicRelicInfo[iIndex];
		
		return new stRelicInfo();
	}
	
	public stItemChaInfo GetItemChaInfo(int iIndex) {
		if(m_dicItemChaInfo.ContainsKey(iIndex))
			return m_dicItemChaInfo[iIndex];
		
		return new stItemChaInfo();
	}

	public stEquipInfo GetEquipInfo(int iIndex) {
		if(m_dicEquipInfo.ContainsKey(iIndex)) {
			return m_dicEquipInfo[iIndex];
		}

		return new stEquipInfo();
	}

	/// <summary>
	/// Scans every equipment row and returns the first whose character and part both match.
	/// </summary>
	public stEquipInfo GetEquipInfo(int iCharacterIndex, CItem.e_ItemPart ePart) {
		
		foreach(int key in m_dicEquipInfo.Keys) {
			if(m_dicEquipInfo[key].iCharacter == iCharacterIndex && m_dicEquipInfo[key].eItemPart == ePart) {
				return m_dicEquipInfo[key];
			}
		}

		return new stEquipInfo();
	}
	
	public stMaterialInfo GetMaterialInfo(int iIndex) {
		if(m_dicMaterialInfo.ContainsKey(iIndex))
			return m_dicMaterialInfo[iIndex];
		
		return new stMaterialInfo();
	}
	
	public stEtcInfo GetEtcInfo(int iIndex) {
		if(m_dicEtcInfo.ContainsKey(iIndex))
			return m_dicEtcInfo[iIndex];
		
		return new stEtcInfo();
	}
	
	public stGroupInfo GetGroupInfo(int iIndex) {
		if(m_dicGroupInfo.ContainsKey(iIndex))
			return m_dicGroupInfo[iIndex];
		
		return new stGroupInfo();
	}

	/// <summary>
	/// The tables are checked in a fixed order, so an index found in more than one table reports
	/// the first one. Equipment and drop tables are not consulted, and max means "not found".
	/// </summary>
	public CItem.e_Type GetItemType(int iIndex) {
		if(m_dicMaterialInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.material;
		}
		else if(m_dicEtcInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.etc;
		}
		else if(m_dicPartInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.part;
		}
		else if(m_dicRelicInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.relic;
		}
		else if(m_dicRuneInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.rune;
		}
		else if(m_dicItemChaInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.character;
		}
		else if(m_dicGroupInfo.ContainsKey(iIndex)) {
			return CItem.e_Type.group;
		}

		return CItem.e_Type.max;
	}

	/// <summary>
	/// iLevel is 1-based: level 3 reads list element 2. Level 0, negative levels and levels past
	/// the list all give 0.
	/// </summary>
	public int GetEquipGold(CItem.e_ItemPart ePart, int iLevel) {
		if(m_dicEquipGold.ContainsKey (ePart) && iLevel > 0 && iLevel <= m_dicEquipGold[ePart].Count) 
			return m_dicEquipGold [ePart] [iLevel - 1].value;

		return 0;
	}

	/// <summary>
	/// Walks the levels in enumeration order and keeps the material grade of each level below
	/// sLevel, stopping at the first key at or above it. With levels 1, 5 and 10 and sLevel 7, the
	/// result is the grade of level 5's material. With sLevel at or below the first key, the result
	/// is 0.
	/// </summary>
	public byte GetEquipGrade(short sLevel, CItem.e_ItemPart ePart) {
		byte btResult = 0;

		int iMaterial = 0;
		foreach(short key in m_dicEquipMaterial.Keys) {
			switch(ePart) {
				case CItem.e_ItemPart.weapon:	iMaterial	= m_dicEquipMaterial[key].iMaterialWeapon;		break;
				case CItem.e_ItemPart.armor	:	iMaterial	= m_dicEquipMaterial[key].iMaterialArmor;		break;
				case CItem.e_ItemPart.glove	:	iMaterial	= m_dicEquipMaterial[key].iMaterialGlove;		break;
				case CItem.e_ItemPart.shoes	:	iMaterial	= m_dicEquipMaterial[key].iMaterialShoes;		break;
			}
			if(key >= sLevel)	break;

			stMaterialInfo sInfo = GetMaterialInfo(iMaterial);
			btResult = sInfo.btGrade;
		}

		return btResult;
	}

	/// <summary>
	/// The material is assigned before the break test, so the result is the material of the first
	/// level greater than sLevel. With levels 1, 5 and 10, an sLevel of 5 or 7 returns level 10's
	/// material. When no key is greater, it returns the last level's material, and 0 for an empty
	/// table.
	/// </summary>
	public int GetEquipGradeMaterial(short sLevel, CItem.e_ItemPart ePart) {
		int iMaterial = 0;
		foreach(short key in m_dicEquipMaterial.Keys) {
			switch(ePart) {
				case CItem.e_ItemPart.weapon:	iMaterial	= m_dicEquipMaterial[key].iMaterialWeapon;		break;
				case CItem.e_ItemPart.armor	:	iMaterial	= m_dicEquipMaterial[key].iMaterialArmor;		break;
				case CItem.e_ItemPart.glove	:	iMaterial	= m_dicEquipMaterial[key].iMaterialGlove;		break;
				case CItem.e_ItemPart.shoes	:	iMaterial	= m_dicEquipMaterial[key].iMaterialShoes;		break;
			}
			if(key > sLevel)	break;

		}
		
		return iMaterial;
	}

	/// <summary>
	/// Needs an exact level match. An unknown level returns a CItem with the constructor's
	/// defaults. A part outside the four listed keeps the default index and count but is still
	/// typed as material.
	/// </summary>
	public CItem GetEquipMaterial(short sLevel, CItem.e_ItemPart ePart) {
		CItem cItem = new CItem();

		if(m_dicEquipMaterial.ContainsKey(sLevel)) {
			switch(ePart) {
				case CItem.e_ItemPart.weapon:	
					cItem.iItemIndex = m_dicEquipMaterial[sLevel].iMaterialWeapon;
					cItem.iItemCount = m_dicEquipMaterial[sLevel].iCountWeapon;
					break;
				case CItem.e_ItemPart.armor	:	
					cItem.iItemIndex = m_dicEquipMaterial[sLevel].iMaterialArmor;
					cItem.iItemCount = m_dicEquipMaterial[sLevel].iCountArmor;
					break;
				case CItem.e_ItemPart.glove	:	
					cItem.iItemIndex = m_dicEquipMaterial[sLevel].iMaterialGlove;
					cItem.iItemCount = m_dicEquipMaterial[sLevel].iCountGlove;
					break;
				case CItem.e_ItemPart.shoes	:	
					cItem.iItemIndex = m_dicEquipMaterial[sLevel].iMaterialShoes;
					cItem.iItemCount = m_dicEquipMaterial[sLevel].iCountShoes;
					break;
			}
			cItem.eItemType = CItem.e_Type.material;
		}
		return cItem;
	}

	/// <summary>
	/// Keys are collected first because removing from m_dicDropItem while enumerating its Keys
	/// throws InvalidOperationException. Only rows with a positive event index are removed.
	/// </summary>
	public void RemoveEventDropItem() {
		List<int> lstRemove = new List<int>();

		foreach(int key in m_dicDropItem.Keys) {
			if(m_dicDropItem[key].iEventIndex > 0) {
				lstRemove.Add(key);
			}
		}

		if(lstRemove.Count > 0) {
			for(int i = 0; i < lstRemove.Count; i++) {
				m_dicDropItem.Remove(lstRemove[i]);
			}
		}
	}

	/// <summary>
	/// For random rounds, an index or value of 0 is replaced by a roll in the inclusive start–end
	/// range. The + 1 is needed because Random.Range with ints excludes its maximum. The stored
	/// dictionary entry is not written back.
	/// </summary>
	public stInfinityReward GetInfiReward(int iRound) {
		stInfinityReward item = new stInfinityReward();
		if(m_dicInfinityReward.ContainsKey(iRound)) {
			item	= m_dicInfinityReward[iRound];
			if(item.bRand) {
				if(item.iItemIndex == 0) {
					item.iItemIndex	= UnityEngine.Random.Range(item.iRandIndexStart, item.iRandIndexEnd + 1);
				}
				if(item.iItemValue == 0) {
					item.iItemValue	= UnityEngine.Random.Range(item.iRandValueStart, item.iRandValueEnd + 1);
				}
			}
		}

		return item;
	}

	/// <summary>
	/// Builds the item-to-count result for one stage run. Every random draw comes from
	/// pShopSaveInfo.GetRandom for this map, passed through CRandomTable. Slots with a zero item,
	/// min or max are skipped.
	/// </summary>
	public Dictionary<int, int> GetStageItem(int iMapIndex) {
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		Dictionary<int, int> dicItem = new Dictionary<int, int>();
		int iPer = 0;
		int iCount = 0;

		if(m_dicDropStage.ContainsKey(iMapIndex)) {
			for(int i = 0; i < m_dicDropStage[iMapIndex].lstDropItemSet.Count; i++) {
				if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem == 0 
				   || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin == 0 
				   || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax == 0)	continue;

				bool bDrop = false;
				// A percent of 0 never drops and 100 always drops, and neither case uses a random
				// draw.
				if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropPercent == 0) {
					// 드랍하지 말라.
				}
				else if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropPercent == 100) {
					bDrop = true;
				}
				else {
					int iRand = pShopSaveInfo.GetRandom(iMapIndex);
					int iHalfRand = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRand);
					// Maps the random-table value into 1–100, and the slot drops when its percent
					// is at least that. For example, a value of 1234 gives 35, so a 30 percent
					// slot does not drop.
					iPer = ((iHalfRand) % 100) + 1;
					if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropPercent >= iPer) {
						bDrop = true;
					}
				}

				if(bDrop) {
					// 드랍 갯수 계산.
					if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin == m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax) {
						iCount = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin;
					}
					else {
						int iCountRand = pShopSaveInfo.GetRandom(iMapIndex);
						int iCountHalfRand = CSingleton<CRandomTable>.Instance.GetRandomNumber(iCountRand);
						// Scales the random value across the span max - min + 1. For min 2, max 4
						// and a value of 1499, 1500 × 3 / 3000 = 1, so the count is 3. The next
						// line raises any result below min back to min.
						iCount = (((iCountHalfRand) + 1) * (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax + 1 - m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin)) / 3000 + m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin;
						if(iCount < m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin)	iCount = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin;
					}
					// A count of 0 is raised to 1.
					if(iCount == 0)		iCount = 1;
					int iDropItem = 0;

					// A group id drops one of its members, chosen by another draw modulo the group
					// size. Any group reached here needs at least one item, or the modulo divides
					// by zero.
					if(m_dicGroupInfo.ContainsKey(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem)) {
						List<int> lstList = m_dicGroupInfo[m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem].lstItem;
						
						int iKey = pShopSaveInfo.GetRandom(iMapIndex);
						int iResultKey = CSingleton<CRandomTable>.Instance.GetRandomNumber(iKey);
						int iSelectKey = iResultKey % lstList.Count;
						
						iDropItem = lstList[iSelectKey];
					}
					else {
						iDropItem = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem;
					}

					// When two slots resolve to the same item, their counts are added together.
					if(!dicItem.ContainsKey(iDropItem))		dicItem.Add(iDropItem, 0);
					dicItem[iDropItem] += iCount;
				}
			}
		}

		return dicItem;
	}

	/// <summary>
	/// Returns the first valid slot of the stage whose item is a part (per GetItemType), or 0.
	/// Group ids are not expanded.
	/// </summary>
	public int GetHardModePartItem(int iMapIndex) {
		if(m_dicDropStage.ContainsKey(iMapIndex)) {
			for(int i = 0; i < m_dicDropStage[iMapIndex].lstDropItemSet.Count; i++) {
				if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem == 0 
				   || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin == 0 
				   || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax == 0)	continue;
				
				CItem.e_Type eType = GetItemType(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem);
				if(eType == CItem.e_Type.part) {
					return m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// The result has one grade above the first rune and the same part as the first rune. When both
	/// inputs share their first option type, only runes with that type qualify, and otherwise any
	/// option does. Both inputs, and every rune of the target grade and part, need at least one
	/// option. A default rune is returned when nothing qualifies.
	/// </summary>
	public stRuneInfo GetMixRuneItem(int iRuneIndex1, int iRuneIndex2) {
		if(m_dicRuneInfo.ContainsKey(iRuneIndex1) && m_dicRuneInfo.ContainsKey(iRuneIndex2)) {
			CItem.e_Grade grade = (CItem.e_Grade)((byte)m_dicRuneInfo[iRuneIndex1].eGrade + 1);
			CItem.e_ItemPart part = m_dicRuneInfo[iRuneIndex1].ePart;
			CItem.e_OptionType eOption = m_dicRuneInfo[iRuneIndex1].lstRuneOption[0].eType;
			bool bSameOption = (m_dicRuneInfo[iRuneIndex1].lstRuneOption[0].eType == m_dicRuneInfo[iRuneIndex2].lstRuneOption[0].eType);

			List<stRuneInfo> lstTemp = new List<stRuneInfo>();
			foreach(int key in m_dicRuneInfo.Keys) {
				if(m_dicRuneInfo[key].eGrade != grade)	continue;
				if(m_dicRuneInfo[key].ePart != part)	continue;
				if(m_dicRuneInfo[key].lstRuneOption[0].eType == eOption || bSameOption == false) {
					lstTemp.Add(m_dicRuneInfo[key]);
				}
			}

			if(lstTemp.Count > 0) {
				int iIndex = UnityEngine.Random.Range(0, lstTemp.Count);
				
				return lstTemp[iIndex];
			}
		}
		
		return new stRuneInfo();
	}

	/// <summary>
	/// Lists each stage whose slots name the item directly, once per stage because of the break.
	/// Items reached only through a group are not found.
	/// </summary>
	public List<stDropSet> GetListDropStage(int iItemIndex) {
		CMapControl pControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

		List<stDropSet> list = new List<stDropSet>();

		foreach(int key in m_dicDropStage.Keys) {
			for(int i = 0; i < m_dicDropStage[key].lstDropItemSet.Count; i++) {
				if(m_dicDropStage[key].lstDropItemSet[i].iDropItem == iItemIndex) {
					list.Add(m_dicDropStage[key]);
					break;
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Concatenates the per-item results, so a stage that drops several of the requested items
	/// appears once for each of them.
	/// </summary>
	public List<stDropSet> GetListDropStage(List<int> lstItemIndex) {
		List<stDropSet> list = new List<stDropSet>();

		for(int j = 0; j < lstItemIndex.Count; j++) {
			list.AddRange(GetListDropStage(lstItemIndex[j]));
		}
		return list;
	}

	/// <summary>
	/// Only direct slot matches count, so a group id must be passed to match a grouped drop.
	/// </summary>
	public bool CheckStageItem(int iMapIndex, int iItemIndex) {

		if(!m_dicDropStage.ContainsKey(iMapIndex))	return false;

		bool bResult = false;
		for(int i = 0; i < m_dicDropStage[iMapIndex].lstDropItemSet.Count; i++) {
			if(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem == iItemIndex) {
				bResult = true;
				break;
			}
		}

		return bResult;
	}
	
	/// <summary>
	/// Unknown relics and every option not listed give true. The six listed option types give
	/// false.
	/// </summary>
	public bool CheckRelicOptionPer(int iIndex) {
		stRelicInfo item = GetRelicInfo(iIndex);

		if(item.iIndex == 0) 		return true;

		bool bResult = true;
		CItem.e_OptionType eOption = item.eOption;

		switch(eOption) {
			case CItem.e_OptionType.hpIncrease:				return false;
			case CItem.e_OptionType.hpBlood:				return false;
			case CItem.e_OptionType.rageMaxiumReduce:		return false;
			case CItem.e_OptionType.attackPerDotDamage:		return false;
			case CItem.e_OptionType.attackIncrease:			return false;
			case CItem.e_OptionType.defenceIncrease:		return false;

		}

		return bResult;
	}
	
	/// <summary>
	/// The first relic in enumeration order with this option, or 0 when none has it.
	/// </summary>
	public int GetRelicOptionToIndex(CItem.e_OptionType eOption) {
		int iIndex = 0;
		foreach(int key in m_dicRelicInfo.Keys) {
			if(m_dicRelicInfo[key].eOption == eOption) {
				iIndex = key;
				break;
			}
		}
		return iIndex;
	}
	
	/// <summary>
	/// Maps each relic option to a fixed code. Unknown relics and unlisted options give 0. The
	/// early returns and the iCode assignments have the same effect.
	/// </summary>
	public int GetRelicOptionCode(int iIndex) {
		stRelicInfo item = GetRelicInfo(iIndex);
		
		if(item.iIndex == 0) 		return 0;

		int iCode = 0;
		CItem.e_OptionType eOption = item.eOption;
		
		switch(eOption) {
			case CItem.e_OptionType.hpIncrease:					return 20000444;
			case CItem.e_OptionType.hpBlood:					return 20000445;
			case CItem.e_OptionType.rageMaxiumReduce:			return 20000458;
			case CItem.e_OptionType.criticalPercentIncrease:	iCode = 20001585; break;
			case CItem.e_OptionType.criticalAttackIncrease:		iCode = 20000456; break;
			case CItem.e_OptionType.attackPerDotDamage:			iCode = 20000459; break;
			case CItem.e_OptionType.attackIncrease:				iCode = 20000442; break;
			case CItem.e_OptionType.defenceIncrease:			iCode = 20000443; break;
			case CItem.e_OptionType.avoidPercent:				iCode = 20000447; break;
			case CItem.e_OptionType.avoidPerDamageReduce:		iCode = 20000457; break;
			case CItem.e_OptionType.attackPerAttackUp:			iCode = 20000448; break;
			case CItem.e_OptionType.attackPerDeffenceUp:		iCode = 20000449; break;
			case CItem.e_OptionType.attackPerShield:			iCode = 20000450; break;
			case CItem.e_OptionType.attackPerFever:				iCode = 20000451; break;
			case CItem.e_OptionType.hitPerAttackUp:				iCode = 20000452; break;
			case CItem.e_OptionType.hitPerDeffenceUp:			iCode = 20000453; break;
			case CItem.e_OptionType.hitPerShield:				iCode = 20000454; break;
			case CItem.e_OptionType.hitPerFever:				iCode = 20000455; break;
		}

		return iCode;
	}

	/// <summary>
	/// Picks uniformly among all relics of the same grade, which can include the input itself. When
	/// the grade has no list, the input is returned unchanged.
	/// </summary>
	public stRelicInfo GetRandomRelicGrade(stRelicInfo sRelricInfo) {
		if(m_dicSortGradeRelicInfo.ContainsKey ((CItem.e_Grade)sRelricInfo.btGrade)) {
			int iIndex = UnityEngine.Random.Range(0, m_dicSortGradeRelicInfo [(CItem.e_Grade)sRelricInfo.btGrade].Count);

			return m_dicSortGradeRelicInfo [(CItem.e_Grade)sRelricInfo.btGrade][iIndex];
		}

		return sRelricInfo;
	}

	/// <summary>
	/// Rolls 0–9999 and returns the first row whose running total of iPercent reaches the roll.
	/// This is &gt;= here, so a roll of 0 selects the first row. If one pass totals less than the
	/// roll, the for loop starts again and keeps adding, so rows totalling 6000 with a roll of 8000
	/// end on the second pass.
	/// </summary>
	public stGachaItem GetEtcPercentItem(int iType) {
		if(m_dicEtcPercentItem.ContainsKey(iType)) {
			int iRand = UnityEngine.Random.Range(0, 10000);
			int iPer = 0;
			
			while(iPer < 10000) {
				for (int i = 0; i < m_dicEtcPercentItem[iType].Count; i++) {
					iPer += m_dicEtcPercentItem[iType][i].iPercent;
					
					if(iPer >= iRand) {
						return m_dicEtcPercentItem[iType][i];
					}
				}
			}
		}
		
		return sNullGachaItem;
	}
	
	/// <summary>
	/// Deterministic version of the above: the roll comes from the random table for iKey, scaled by
	/// 3.3333333, rounded by ToHalfAdjust to 0 digits, then taken modulo 10000. The same key and
	/// table always give the same item.
	/// </summary>
	public stGachaItem GetEtcPercentItem(int iType, int iKey) {
		if(m_dicEtcPercentItem.ContainsKey(iType)) {
			int iHalfRand = (int)CDefine.ToHalfAdjust(CSingleton<CRandomTable>.Instance.GetRandomNumber(iKey) * 3.3333333f, 0);
			int iRand = iHalfRand % 10000;
			int iPer = 0;
			while(iPer < 10000) {
				for (int i = 0; i < m_dicEtcPercentItem[iType].Count; i++) {
					iPer += m_dicEtcPercentItem[iType][i].iPercent;

					if(iPer >= iRand) {
						return m_dicEtcPercentItem[iType][i];
					}
				}
			}
		}

		return sNullGachaItem;
	}

	/// <summary>
	/// Character indices 22–25 can never be summoned. Otherwise the user must own the character's
	/// part item, must not already own the character, and must meet the part and material counts of
	/// the character's minimum-rank row.
	/// </summary>
	public bool PossibleSummon(int iCharacterIndex) {
		if(iCharacterIndex == 22 || iCharacterIndex == 23 || iCharacterIndex == 24 || iCharacterIndex == 25) {
			return false;
		}
		CCharacterControl pControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		stCharacterInfo sCharInfo = pControl.GetCharacterInfo(iCharacterIndex);
		CItem item = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(sCharInfo.iCharacterPart);
		if(item == null)	return false;

		bool bPossible = false;
		// A part bound to character -1 never allows a summon.
		if(item.sPartInfo.iCharacterIndex != -1 && (pUserInfo.GetCharacter(item.sPartInfo.iCharacterIndex) == null)) {
			stRank info = pAdvanceControl.GetRankInfo(sCharInfo.btMinimunRank);
			int iHave = item.iItemCount;
			stMaterialInfo mInfo = GetMaterialInfo(info.iMaterial);
			int iCount = 0;
			CItem item2 = pUserInfo.GetItem(mInfo.iIndex);
			if(item2 != null)	iCount = item2.iItemCount;

			bool bSummon1 = false;
			if(info.iPartCount <= iHave) {
				bSummon1 = true;
			}
			bool bSummon2 = false;
			if(info.iMaterialCount <= iCount) {
				bSummon2 = true;
			}
			if(bSummon1) {
				if(bSummon2) {
					bPossible = true;
				}
			}
		}

		return bPossible;
	}

	/// <summary>
	/// The next mastery row is the current row's index + 1. It must exist, and all five material
	/// slots, the gold and the level limit must be satisfied.
	/// </summary>
	public bool PossibleMasteryUp(int iCharacter) {
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter character = userInfo.GetCharacter(iCharacter);
		if(character == null)	return false;

		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		stMastery cMasteryInfo = pControl.GetMasteryInfo(character.btMastery, character.btMasterRank);
		
		if(cMasteryInfo.iIndex == 0)		return false;

		stMastery cNextMastery = pControl.GetMasteryInfo(cMasteryInfo.iIndex + 1);

		if(cNextMastery.iIndex == 0) {
			return false;
		}

		// 마스터리 사용가능 조건 체크
		bool bSlot1	= disp_mastery_slot(cNextMastery.iItemIndex1, cNextMastery.iItemCount1, 1);
		bool bSlot2	= disp_mastery_slot(cNextMastery.iItemIndex2, cNextMastery.iItemCount2, 2);
		bool bSlot3	= disp_mastery_slot(cNextMastery.iItemIndex3, cNextMastery.iItemCount3, 3);
		bool bSlot4	= disp_mastery_slot(cNextMastery.iItemIndex4, cNextMastery.iItemCount4, 4);
		bool bSlot5	= disp_mastery_slot(cNextMastery.iItemIndex5, cNextMastery.iItemCount5, 5);

		if(bSlot1 && bSlot2 && bSlot3 && bSlot4 && bSlot5) {
			if(userInfo.iGold >= cNextMastery.iGold) {
				if(cNextMastery.sLimitLevel <= character.sLevel) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// A slot with no item or a non-positive count needs nothing and passes. Otherwise the user's
	/// count must reach iItemCount. The iIndex argument does not affect the result.
	/// </summary>
	public bool disp_mastery_slot(int iItemIndex, int iItemCount, int iIndex) {
		bool bResult 	= false;

		if(iItemIndex > 0 && iItemCount > 0) {
			CItemControl pItemController = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			stMaterialInfo info	= pItemController.GetMaterialInfo(iItemIndex);

			int iHave = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(iItemIndex);

			if(iHave >= iItemCount) {
				bResult = true;
			}
		}
		else {
			bResult = true;
		}

		return bResult;

	}

	/// <summary>
	/// Checks the rank row for btGrade + 1, which must exist (btGrade != 0). Requirements shrink
	/// with btGradePart: with a part count of 50, 5 per part and btGradePart 3, 35 parts are
	/// needed. The gold needed is iGold × (10 - btGradePart), so 1000 becomes 7000.
	/// </summary>
	public bool PossibleRankUp(int iCharacter) {
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter character = userInfo.GetCharacter(iCharacter);
		if(character == null) {
			return false;
		}

		CCharacterControl pControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		stPartInfo cPartInfo = GetPartInfo(character.sCharacterInfo.iCharacterPart);
		stRank cRankInfo = cAdvanceControl.GetRankInfo((byte)(character.btGrade + 1));
		stMaterialInfo cMaterialInfo = GetMaterialInfo(cRankInfo.iMaterial);

		if(cRankInfo.btGrade == 0) {
			return false;
		}

		bool bParts 	= false;
		bool bCount		= false;
		
		// A rank row with a zero part count leaves bParts false, so the method returns false. The
		// material count below works the same way.
		if(cRankInfo.iPartCount > 0) {
			int iHavePart = userInfo.GetItemCount(cPartInfo.iIndex);
			if(iHavePart >= (cRankInfo.iPartCount - (character.btGradePart * cRankInfo.iPartCountPart))) {
				bParts 	= true;
			}
		}
		if(cRankInfo.iMaterialCount > 0) {
			int iHaveItem = userInfo.GetItemCount(cMaterialInfo.iIndex);
			if(iHaveItem >= (cRankInfo.iMaterialCount - (character.btGradePart * cRankInfo.iMaterialCountPart))) {
				bCount 	= true;
			}
		}
		
		if(bParts) {
			if(bCount) {
				if(userInfo.iGold >= cRankInfo.iGold * (10 - character.btGradePart)) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Open only once btGrade has reached GetRankCount(). The next potential row must be met in
	/// parts, in items 600001 and 600030, and in gold.
	/// </summary>
	public bool PossiblePotential(int iCharacter) {
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter character = userInfo.GetCharacter(iCharacter);
		if(character == null)			return false;
		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		if(character.btGrade < pControl.GetRankCount())	return false;

		cPotential cInfo = pControl.GetPotential(character.iPotential + 1);
		stPartInfo pInfo = GetPartInfo(character.sCharacterInfo.iCharacterPart);
		bool bPart = cInfo.iNeedPart <= userInfo.GetItemCount(pInfo.iIndex);
		bool bStar = cInfo.iNeedStar <= userInfo.GetItemCount(600001);
		bool bMate = cInfo.iNeedMaterial <= userInfo.GetItemCount(600030);
		bool bGold = cInfo.iNeedGold <= CSingleton<CClient>.Instance.pUser.pUserInfo.iGold;

		if(bPart && bStar && bMate && bGold)
			return true;		
		return false;
	}

	/// <summary>
	/// Fails when the equipment is at max level, when its level has caught up with the character
	/// level, or when the gold or material for the current level is short.
	/// </summary>
	public bool PossibleUpgradeItem(int iCharacter, CItem.e_ItemPart eItemPart) {
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter character = userInfo.GetCharacter(iCharacter);
		if(character == null) {
			return false;
		}

		CCharacter.cItemUpgrade pEquipInfo = userInfo.GetItemUpgrade(iCharacter, eItemPart);

		if(pEquipInfo == null)	return false;

		if(pEquipInfo.sEquipInfo.sMaxLevel <= pEquipInfo.sLevel)	return false;

		if(character.sLevel <= pEquipInfo.sLevel)	return false;

		CItemControl itemController = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		// Passing the current level to the 1-based GetEquipGold reads row sLevel, and level 0
		// costs nothing. An item index of 0 from GetEquipMaterial skips the material check.
		int iPrice = itemController.GetEquipGold(eItemPart, pEquipInfo.sLevel);
		if(userInfo.iGold < iPrice) {
			return false;
		}
		CItem item = itemController.GetEquipMaterial(pEquipInfo.sLevel, eItemPart);
		if(item.iItemIndex > 0 && userInfo.GetItemCount(item.iItemIndex) < item.iItemCount) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only slots below the character grade qualify, and slot 4 is always excluded. Skill power
	/// must be under both 100 and the character level, and at least one skill point and the price
	/// in gold are needed.
	/// </summary>
	public bool PossibleUpgradeSkill(int iCharacter, int iSlot) {
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter character = userInfo.GetCharacter(iCharacter);
		if(character == null) {
			return false;
		}
		bool bUnlock = (iSlot < character.btGrade);
		if(!bUnlock)	return false;

		if(iSlot == 4)	return false;

		CCharacterControl pControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		int iSkillIndex = pControl.GetCharacterSkillIndexAtSlot(iCharacter, iSlot);
		stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkillIndex);
		CCharacter.cSkillInfo cSkillInfo = character.GetSkill(iSkillIndex);
		if(cSkillInfo == null)	return false;

		if(100 <= cSkillInfo.iSkillPower)	return false;

		if(character.sLevel <= cSkillInfo.iSkillPower)	return false;

		if(userInfo.iSkillPoint <= 0)	return false;

		int iPrice = pSkillControl.GetSkillPrice(iCharacter, cSkillInfo.iIndex, cSkillInfo.iSkillPower);
		if(userInfo.iGold < iPrice) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Needs an unlocked slot, a skill grade below 7 and below the character's mastery, and enough
	/// of the grade row's material and gold.
	/// </summary>
	public bool PossibleRankUpSkill(int iCharacter, int iSlot) {
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter character = userInfo.GetCharacter(iCharacter);
		if(character == null) {
			return false;
		}
		bool bUnlock = (iSlot < character.btGrade);
		
		if(!bUnlock)	return false;
		
		CCharacterControl pControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		int iSkillIndex = pControl.GetCharacterSkillIndexAtSlot(iCharacter, iSlot);
		stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkillIndex);
		CCharacter.cSkillInfo cSkillInfo = character.GetSkill(iSkillIndex);
		if(cSkillInfo == null)	return false;

		stSkillGrade info = pSkillControl.GetSkillGrade(iCharacter, iSkillIndex, cSkillInfo.btGrade);
		CItemControl pItemController = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stMaterialInfo cMaterialInfo = pItemController.GetMaterialInfo(info.iItem);
		int iItemHave = userInfo.GetItemCount(cMaterialInfo.iIndex);

		if (7 <= cSkillInfo.btGrade)	return false;

		if(character.btMastery <= cSkillInfo.btGrade)	return false;

		if (iItemHave < info.iCount)	return false;

		int iPrice = info.iPrice;
		if(userInfo.iGold < iPrice) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// True when any owned character has any part, from weapon up to but not including max, at
	/// equip level 6 or higher.
	/// </summary>
	public bool PossibleCoreGacha()	{
		CCharacterControl pControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

		for(int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count; i++) {
			CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter[i];
			for(CItem.e_ItemPart eItemPart = CItem.e_ItemPart.weapon; eItemPart < (CItem.e_ItemPart.max); eItemPart++) {
				if(character.GetEquipLevel(eItemPart) >= 6) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns each parent type whose etc_percent rows contain the item, once per parent.
	/// </summary>
	public List<int> GetParentInChild(int iItemIndex) {
		List<int> lstChild = new List<int>();
		foreach(int key in m_dicEtcPercentItem.Keys) {
			if(m_dicEtcPercentItem[key].Count > 0)  {
				for (int i = 0; i < m_dicEtcPercentItem[key].Count; i++) {
					if(m_dicEtcPercentItem[key][i].iItemIndex == iItemIndex)
					{
						lstChild.Add(key);
						break;
					}
				}
			}
		}
		return lstChild;
	}

	/// <summary>
	/// Returns each group whose member list contains the item, once per group.
	/// </summary>
	public List<int> GetGroupInChild(int iItemIndex) {
		List<int> lstChild = new List<int>();
		foreach(int key in m_dicGroupInfo.Keys) {
			if(m_dicGroupInfo[key].lstItem.Count > 0)  {
				for (int i = 0; i < m_dicGroupInfo[key].lstItem.Count; i++) {
					if(m_dicGroupInfo[key].lstItem[i] == iItemIndex)
					{
						lstChild.Add(key);
						break;
					}
				}
			}
		}
		return lstChild;
	}

	/// <summary>
	/// Returns the stored list itself, not a copy. Any string other than the constructor's nine
	/// keys throws KeyNotFoundException.
	/// </summary>
	public List<stDropSet> GetDungeonDropSet(string strType)
	{
		return m_dicDungeonDropSet [strType];
	}

	/// <summary>
	/// Exposes the live dictionary. Setting it replaces the table that every drop query and
	/// RemoveEventDropItem use.
	/// </summary>
	public Dictionary<int, stDropItem> dicDropItem {
		get { return m_dicDropItem; }
		set { m_dicDropItem = value; }
	}

	/// <summary>
	/// Same live access as dicDropItem, for the pvp reward table.
	/// </summary>
	public Dictionary<int, stPvpReward> dicPvpReward {
		get { return m_dicPvpReward; }
		set { m_dicPvpReward = value; }
	}

	/// <summary>
	/// Read-only reference to the stage drop table. Callers can still change its contents.
	/// </summary>
	public Dictionary<int, stDropSet> dicDropStage {
		get { return m_dicDropStage; }
	}

	/// <summary>
	/// Read-only reference to the equipment table, keyed by nonzero index.
	/// </summary>
	public Dictionary<int, stEquipInfo> dicEquipInfo {
		get { return m_dicEquipInfo; }
	}
}
