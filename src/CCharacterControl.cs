/*
 * Loads the encrypted player character table from streaming assets, decrypts it to XML and builds
 * a dictionary of character records keyed by index, each carrying its active skill list, per-level
 * status rows and skins. LoadFromFile is a coroutine that returns at once if loading already
 * finished; otherwise it flags the attempt, reads and decrypts the file, hands the root element to
 * LoadPlayerTable and marks completion, which the base class reports to the client.
 * LoadPlayerTable parses character rows first and then attaches skin and status rows to them. The
 * query methods below read the dictionary filled here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

public class CCharacterControl : CControl
{
	private enum GETTYPE
	{
		NONE = 0,
		PRICE = 1,
		GOLD = 2,
	}

	/// <summary>
	/// Fallback returned by GetCharacterInfo for unknown indices; every miss gets this same
	/// instance, and loading never fills it.
	/// </summary>
	private stCharacterInfo m_sTempCharacterInfo = new stCharacterInfo();
	/// <summary>
	/// Filled by LoadPlayerTable with keys taken from each character's index attribute; skins and
	/// status rows hang off these entries rather than living in maps of their own.
	/// </summary>
	private Dictionary<int, stCharacterInfo> m_dicCharacterInfo = new Dictionary<int, stCharacterInfo>();

	public CCharacterControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
	{
	}

	public override void OnDestroy()
	{
	}

	public override void Init()
	{
	}

	public override void Update()
	{
	}

	public Dictionary<int, stCharacterInfo> dicCharacterInfo
	{
		get { return m_dicCharacterInfo; }
	}

	public override IEnumerator LoadFromFile()
	{
		if (GetLoadFromFileComplete())
		{
			yield break;
		}
		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_player_table.lkt";
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		// Decryption key is a fixed prefix joined with the table's base name, demong_player_table
		// here; Path.GetFileName leaves that already extension-free name unchanged.
		string strKey = "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile);
		XElement Xmldoc = null;

		// Android in RESOURCES mode and the three Windows Store player architectures fetch the
		// file through WWW and decrypt the downloaded bytes; every other platform decrypts
		// straight from the file path.
		if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES)
			|| Application.platform == RuntimePlatform.WSAPlayerX86
			|| Application.platform == RuntimePlatform.WSAPlayerX64
			|| Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				// Yielding suspends the coroutine until the request finishes, so the bytes are
				// complete when they are decrypted.
				yield return wwwUrl;
				if (wwwUrl.error != null)
				{
					CDefine.DebugLog("error : " + wwwUrl.error);
				}
				Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, strKey));
				XmlReader xmlReader = XmlReader.Create(stream);
				Xmldoc = XElement.Load(xmlReader);
			}
		}
		else
		{
			Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, strKey));
			XmlReader xmlReader = XmlReader.Create(stream);
			Xmldoc = XElement.Load(xmlReader);
		}

		if (Xmldoc != null)
		{
			LoadPlayerTable(Xmldoc);
		}
		// Completion is marked whether or not a document was parsed, and GetLoadFromFileComplete
		// then makes any later call return at the top.
		LoadFromFileComplete();
	}

	/// <summary>
	/// Makes two passes over the root's child groups: the first builds characters from groups named
	/// character, and the second adds rows from skin groups to dicSkin and rows from every other
	/// group to dicStatus. Character entries must exist before their skins and status can be
	/// linked, so the passes cannot be merged. Rows naming an unknown character index are dropped
	/// without notice.
	/// </summary>
	private void LoadPlayerTable(XElement Xmldoc)
	{
		string strAttributeName = string.Empty;
		IEnumerable<XElement> groups = Xmldoc.Elements();

		foreach (XElement xGroup in groups)
		{
			if (xGroup.Name.ToString() != "character")
			{
				continue;
			}

			foreach (XElement xCharacter in xGroup.Elements())
			{
				stCharacterInfo sInfo = new stCharacterInfo();
				sInfo.lstSkillActive = new List<int>();
				sInfo.dicStatus = new Dictionary<short, stStatus>();
				sInfo.dicSkin = new Dictionary<int, stSkin>();

				foreach (XAttribute xAttr in xCharacter.Attributes())
				{
					// Empty values are skipped, leaving that field at its default, and attribute
					// names not listed fall through the switch and are ignored.
					if (string.IsNullOrEmpty(xAttr.Value))
					{
						continue;
					}
					switch (xAttr.Name.ToString())
					{
						case "index": sInfo.iIndex = int.Parse(xAttr.Value); break;
						case "순서": sInfo.iOrder = int.Parse(xAttr.Value); break;
						case "name": sInfo.strName = xAttr.Value; break;
						case "타입": sInfo.eAttackType = (stCardInfo.e_AttackType)byte.Parse(xAttr.Value); break;
						case "성별": sInfo.eGender = (stCharacterInfo.e_Gender)byte.Parse(xAttr.Value); break;
						case "UI타입": sInfo.eUIType = (stCardInfo.e_AttackType)byte.Parse(xAttr.Value); break;
						case "buttonSkill": sInfo.iButtonSkill = int.Parse(xAttr.Value); break;
						case "활성": sInfo.bActive = byte.Parse(xAttr.Value) == 1; break;
						case "후딜": sInfo.fAttackAfterDelay = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "icon": sInfo.strIcon = xAttr.Value; break;
						case "iconMap": sInfo.strIMapcon = xAttr.Value; break;
						case "name_code": sInfo.iCodeName = int.Parse(xAttr.Value); break;
						case "scale": sInfo.fScale = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "shadowScale": sInfo.fShadowScale = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "dashAttack": sInfo.bDashAttack = byte.Parse(xAttr.Value) == 1; break;
						case "dashRange": sInfo.fDashRange = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "comboCount": sInfo.btComboCount = byte.Parse(xAttr.Value); break;
						case "chargetype": sInfo.eChargeType = (stCharacterInfo.e_ChargeType)byte.Parse(xAttr.Value); break;
						case "chargecount": sInfo.btChargeMax = byte.Parse(xAttr.Value); break;
						case "chargecool": sInfo.fChargeCoolTime = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "missile": sInfo.iMissileIndex = int.Parse(xAttr.Value); break;
						case "missile2": sInfo.iMissileIndex2 = int.Parse(xAttr.Value); break;
						case "minimun_rank": sInfo.btMinimunRank = byte.Parse(xAttr.Value); break;
						case "iCharacterItem": sInfo.iCharacterItem = int.Parse(xAttr.Value); break;
						case "iCharacterPart": sInfo.iCharacterPart = int.Parse(xAttr.Value); break;
						case "luckItem1": sInfo.iLuckyItem1 = int.Parse(xAttr.Value); break;
						case "luckItem2": sInfo.iLuckyItem2 = int.Parse(xAttr.Value); break;
					}
				}

				// Numbered attributes are read from 1 upward until the first missing number, so
				// SkillActive1, SkillActive2 and SkillActive4 give two skills; list position is
				// the slot used by the skill slot lookups below.
				byte btNo = 1;
				strAttributeName = "SkillActive" + btNo;
				while (xCharacter.Attribute(strAttributeName) != null)
				{
					sInfo.lstSkillActive.Add(int.Parse(xCharacter.Attribute(strAttributeName).Value));
					btNo++;
					strAttributeName = "SkillActive" + btNo;
				}

				btNo = 1;
				strAttributeName = "공격판정시작" + btNo;
				// The decision-time lists are created only when the first numbered attribute
				// exists; otherwise this method leaves them unassigned.
				if (xCharacter.Attribute(strAttributeName) != null)
				{
					sInfo.lstAttackStartDecisionTime = new List<float>();
					while (xCharacter.Attribute(strAttributeName) != null)
					{
						sInfo.lstAttackStartDecisionTime.Add(float.Parse(xCharacter.Attribute(strAttributeName).Value, CultureInfo.InvariantCulture));
						btNo++;
						strAttributeName = "공격판정시작" + btNo;
					}
				}

				btNo = 1;
				strAttributeName = "공격판정끝" + btNo;
				if (xCharacter.Attribute(strAttributeName) != null)
				{
					sInfo.lstAttackEndDecisionTime = new List<float>();
					while (xCharacter.Attribute(strAttributeName) != null)
					{
						sInfo.lstAttackEndDecisionTime.Add(float.Parse(xCharacter.Attribute(strAttributeName).Value, CultureInfo.InvariantCulture));
						btNo++;
						strAttributeName = "공격판정끝" + btNo;
					}
				}

				// The enum is the raw index cast, so index 3 becomes e_Character value 3 whether
				// or not that value is named; Add throws ArgumentException on a repeated index.
				sInfo.eCharacter = (stCharacterInfo.e_Character)sInfo.iIndex;
				m_dicCharacterInfo.Add(sInfo.iIndex, sInfo);
			}
		}

		foreach (XElement xGroup in groups)
		{
			string strGroupName = xGroup.Name.ToString();
			if (strGroupName == "character")
			{
				continue;
			}

			if (strGroupName == "skin")
			{
				foreach (XElement xSkin in xGroup.Elements())
				{
					// default(stSkin) starts every field at zero or null before the attributes
					// overwrite it.
					stSkin sSkin = default(stSkin);
					foreach (XAttribute xAttr in xSkin.Attributes())
					{
						if (string.IsNullOrEmpty(xAttr.Value))
						{
							continue;
						}
						switch (xAttr.Name.ToString())
						{
							case "index": sSkin.iIndex = int.Parse(xAttr.Value); break;
							case "character": sSkin.iCharacterIndex = int.Parse(xAttr.Value); break;
							case "strModel": sSkin.strModel = xAttr.Value; break;
							case "shopSkin": sSkin.iShopSkin = int.Parse(xAttr.Value); break;
							case "nameCode": sSkin.iNameCode = int.Parse(xAttr.Value); break;
							case "skinSell": sSkin.btSkinSell = byte.Parse(xAttr.Value); break;
							case "BuyCode": sSkin.iBuyCode = int.Parse(xAttr.Value); break;
						}
					}
					if (m_dicCharacterInfo.ContainsKey(sSkin.iCharacterIndex))
					{
						// Skins are keyed by their own index within the character, so a repeated
						// skin index for the same character makes Add throw.
						m_dicCharacterInfo[sSkin.iCharacterIndex].dicSkin.Add(sSkin.iIndex, sSkin);
					}
				}
				continue;
			}

			foreach (XElement xStatus in xGroup.Elements())
			{
				stStatus sStatus = new stStatus();
				foreach (XAttribute xAttr in xStatus.Attributes())
				{
					if (string.IsNullOrEmpty(xAttr.Value))
					{
						continue;
					}
					switch (xAttr.Name.ToString())
					{
						case "Character": sStatus.iIndex = int.Parse(xAttr.Value); break;
						case "Level": sStatus.sLevel = short.Parse(xAttr.Value); break;
						case "체력": sStatus.fBaseHP = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "공격력": sStatus.fBaseAttack = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "방어력": sStatus.fBaseDeffence = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "공격속도": sStatus.fAttackSpeed = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "이동속도": sStatus.fMoveSpeed = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "치명타율": sStatus.fCritical = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "피하기거리": sStatus.fAvoidDistance = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "피하기쿨타임": sStatus.fAvoidCoolTime = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "회피율": sStatus.fAvoidPercent = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "탐색범위": sStatus.fSearchRange = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
						case "오토범위": sStatus.fAutoRange = float.Parse(xAttr.Value, CultureInfo.InvariantCulture); break;
					}
				}
				if (m_dicCharacterInfo.ContainsKey(sStatus.iIndex))
				{
					// Status rows are keyed by level, giving one row per level per character; a
					// repeated level makes Add throw.
					m_dicCharacterInfo[sStatus.iIndex].dicStatus.Add(sStatus.sLevel, sStatus);
				}
			}
		}

		// Clears the parsed tree after both passes; groups is a lazy query over this element, so
		// this call must stay after the second loop.
		Xmldoc.RemoveAll();
	}

	public int GetCharacterCount()
	{
		return m_dicCharacterInfo.Count;
	}

	/// <summary>
	/// Unknown indices return the shared fallback rather than null, so a miss cannot be detected by
	/// a null check.
	/// </summary>
	public stCharacterInfo GetCharacterInfo(int iIndex)
	{
		if (m_dicCharacterInfo.ContainsKey(iIndex))
		{
			return m_dicCharacterInfo[iIndex];
		}
		return m_sTempCharacterInfo;
	}

	/// <summary>
	/// Looks for the skin whose iShopSkin matches. The break leaves only the skin loop, so later
	/// characters are still scanned and a later match overwrites both outputs; with no match the
	/// ref values keep what the caller passed in.
	/// </summary>
	public void GetCharacterIndexAndSkinIndexByShopCharacter(int iShopIndex, ref int iCharacterIndex, ref int iSkin)
	{
		foreach (int iCharacter in m_dicCharacterInfo.Keys)
		{
			if (m_dicCharacterInfo.ContainsKey(iCharacter))
			{
				foreach (int iSkinIndex in m_dicCharacterInfo[iCharacter].dicSkin.Keys)
				{
					if (m_dicCharacterInfo[iCharacter].dicSkin[iSkinIndex].iShopSkin == iShopIndex)
					{
						iCharacterIndex = iCharacter;
						iSkin = iSkinIndex;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Both the character and the skin must exist, otherwise string.Empty comes back.
	/// </summary>
	public string GetStringModelFile(int iCharacterIndex, int iSkinIdex)
	{
		if (m_dicCharacterInfo.ContainsKey(iCharacterIndex) && m_dicCharacterInfo[iCharacterIndex].dicSkin.ContainsKey(iSkinIdex))
		{
			return m_dicCharacterInfo[iCharacterIndex].dicSkin[iSkinIdex].strModel;
		}
		return string.Empty;
	}

	/// <summary>
	/// Writes a new GUID for the given server number into the player's lGUID and attaches the
	/// character record; the dictionary itself is not changed.
	/// </summary>
	public void FillCard(byte btServerNo, stCharacterInfo sCharacterInfo, CPlayerInfo pPlayerInfo)
	{
		CDefine.CreateGUID(ref pPlayerInfo.lGUID, btServerNo);
		pPlayerInfo.sCharacterInfo = sCharacterInfo;
	}

	/// <summary>
	/// Scans the skins of each character in dictionary order and returns the first whose key equals
	/// iSkinIndex, so the same skin index under two characters yields the first one met. With no
	/// match it returns default(stSkin), whose iIndex is 0.
	/// </summary>
	public stSkin GetSkinInfo(int iSkinIndex)
	{
		foreach (int iCharacter in m_dicCharacterInfo.Keys)
		{
			foreach (int iSkin in m_dicCharacterInfo[iCharacter].dicSkin.Keys)
			{
				if (iSkin == iSkinIndex)
				{
					return m_dicCharacterInfo[iCharacter].dicSkin[iSkin];
				}
			}
		}
		return default(stSkin);
	}

	/// <summary>
	/// Returns the position of skill iIndex in the character's SkillActive list: for [501, 502] and
	/// skill 502 the result is 1. A result of 0 means either the first slot or no match.
	/// </summary>
	public int GetCharacterSkillSlot(int iCharacter, int iIndex)
	{
		stCharacterInfo sInfo = GetCharacterInfo(iCharacter);
		for (int iSlot = 0; iSlot < sInfo.lstSkillActive.Count; iSlot++)
		{
			if (sInfo.lstSkillActive[iSlot] == iIndex)
			{
				return iSlot;
			}
		}
		return 0;
	}

	/// <summary>
	/// The loop acts as a bounds check: a slot inside the list returns the skill stored there, and
	/// a negative or too-large slot returns 0.
	/// </summary>
	public int GetCharacterSkillIndexAtSlot(int iCharacter, int _iSlot)
	{
		stCharacterInfo sInfo = GetCharacterInfo(iCharacter);
		for (int iSlot = 0; iSlot < sInfo.lstSkillActive.Count; iSlot++)
		{
			if (iSlot == _iSlot)
			{
				return sInfo.lstSkillActive[iSlot];
			}
		}
		return 0;
	}

	/// <summary>
	/// Keeps characters whose bActive was set from an attribute value of 1, in the dictionary's
	/// enumeration order.
	/// </summary>
	public List<stCharacterInfo> ListActiveCharacters()
	{
		List<stCharacterInfo> lstActive = new List<stCharacterInfo>();
		foreach (int iCharacter in dicCharacterInfo.Keys)
		{
			if (!dicCharacterInfo[iCharacter].bActive)
			{
				continue;
			}
			lstActive.Add(dicCharacterInfo[iCharacter]);
		}
		return lstActive;
	}
}
