using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// The skill table: skills with their levels, skill options, passives, grade-up costs and skill power prices.
/// A missing index reads as an empty record (index 0), never null.
/// </summary>
public class CSkillControl : CControl {

	/// <summary>
	/// The six skill slots of a character, in slot order.
	/// </summary>
	public enum e_SkillType {
		Attack1,
		Attack2,
		Attack3,
		Passive1,
		Passive2,
		Passive3,
	}

	Dictionary<int, stSkillInfo>		m_dicSkillInfo		= new Dictionary<int, stSkillInfo>();		// 스킬
	Dictionary<int, stSkillOption>		m_dicSkillOption	= new Dictionary<int, stSkillOption>();		// 스킬 옵션
	Dictionary<int, stSkillPassive>		m_dicSkillPassive	= new Dictionary<int, stSkillPassive>();	// 패시브
	List<stSkillGrade>					m_lstSkillGrade		= new List<stSkillGrade>();					// 등급업 비용
	SortedDictionary<int, int>			m_dicSkillPrice		= new SortedDictionary<int, int>();			// 스킬 파워 → 골드

	stSkillInfo		m_sEmptySkillInfo	= new stSkillInfo();
	stSkillLevel	m_sEmptySkillLevel	= new stSkillLevel();
	stSkillPassive	m_sEmptySkillPassive	= new stSkillPassive();

	public CSkillControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {
		// Empty records carry empty lists, so callers can walk a missing skill's levels and
		// options without null checks.
		m_sEmptySkillInfo.lstLevel = new List<stSkillLevel>();
		m_sEmptySkillInfo.lstOption = new List<int>();
		m_sEmptySkillLevel.lstOption = new List<stMonsterSkill.e_Option>();
		m_sEmptySkillLevel.lstOptionTime = new List<float>();
		m_sEmptySkillLevel.lstOptionValue = new List<float>();
	}

	public override void OnDestroy() {
	}

	public override void Init() {
	}

	public override void Update() {
	}

	public override IEnumerator LoadFromFile() {
		// A call after loading has finished returns without reading the file again.
		if(GetLoadFromFileComplete())	yield break;

		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_skill_table.lkt";
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;

		if((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM) {
			using(WWW wwwUrl = new WWW(strFilePath)) {
				yield return wwwUrl;
				if(wwwUrl.error != null)		CDefine.DebugLog("error : " + wwwUrl.error);

				// strFile already lacks the extension, so GetFileName leaves it as is and the key
				// ends with the bare file name.
				Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
				Xmldoc = XElement.Load(System.Xml.XmlReader.Create(stream));
			}
		}
		else {
			Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
			Xmldoc = XElement.Load(System.Xml.XmlReader.Create(stream));
		}

		if(Xmldoc != null) {
			LoadSkillTable(Xmldoc);
		}

		// Completion is marked even when no document was loaded, so later calls do not retry.
		LoadFromFileComplete();
	}

	void LoadSkillTable(XElement Xmldoc) {
		// Level rows are held back and attached after every section is read, so the level section
		// may come before the skill section.
		List<stSkillLevel> lstLevel = new List<stSkillLevel>();

		foreach(XElement main in Xmldoc.Elements()) {
			switch(main.Name.ToString()) {
				case "skill": {
					foreach(XElement sub in main.Elements()) {
						stSkillInfo info = new stSkillInfo();
						info.lstLevel = new List<stSkillLevel>();
						// The numbered attributes option1, option2 ... are read apart from the
						// plain attributes below.
						info.lstOption = ReadNumbered(sub, "option");

						foreach(XAttribute att in sub.Attributes()) {
							// An empty value leaves the field at its default. A malformed number
							// throws from Parse and aborts the whole load.
							if(string.IsNullOrEmpty(att.Value)) continue;

							switch(att.Name.ToString()) {
								case "index":				info.iIndex					= int.Parse(att.Value); break;
								case "type":				info.eType					= (stSkillInfo.e_Type)int.Parse(att.Value); break;
								case "invokeType":			info.eInvokeType			= (stSkillInfo.e_InvokeType)byte.Parse(att.Value); break;
								case "name":				info.strName				= att.Value; break;
								case "invokeLevel":			info.btInvokeLevel			= byte.Parse(att.Value); break;
								case "cooltime":			info.fCoolTime				= float.Parse(att.Value); break;
								case "invokePercent":		info.iInvokePercent			= int.Parse(att.Value); break;
								case "invokeSkill":			info.iInvokeSkill			= int.Parse(att.Value); break;
								case "needFury":			info.fNeedFury				= float.Parse(att.Value); break;
								case "chargeFury":			info.fChargeFury			= float.Parse(att.Value); break;
								case "needAttribute":		info.fNeedAttribute			= float.Parse(att.Value); break;
								case "chargeAttribute":		info.fChargeAttribute		= float.Parse(att.Value); break;
								case "attribute":			info.eAttribute				= (CItem.e_Attribute)byte.Parse(att.Value); break;
								case "attack":				info.fAttack				= float.Parse(att.Value); break;
								case "attackPer":			info.fAttackPer				= float.Parse(att.Value); break;
								case "weaponPer":			info.fWeaponPer				= float.Parse(att.Value); break;
								case "baseValue":			info.fBaseValue				= float.Parse(att.Value); break;
								case "increaseValue":		info.fIncreaseValue			= float.Parse(att.Value); break;
								case "gradeValue":			info.fGradeValue			= float.Parse(att.Value); break;
								case "value1":				info.fValue1				= float.Parse(att.Value); break;
								case "value2":				info.fValue2				= float.Parse(att.Value); break;
								case "value3":				info.fValue3				= float.Parse(att.Value); break;
								// Only a value of 1 reads as true. Any other byte reads as false.
								case "teamValue":			info.bTeamValue				= byte.Parse(att.Value) == 1; break;
								case "immediateFire":		info.bImmediateFire			= byte.Parse(att.Value) == 1; break;
								case "icon":				info.strIcon				= att.Value; break;
								case "startEffect":			info.strStartEffect			= att.Value; break;
								case "startEffectPosition":	info.strStartEffectPosition	= att.Value; break;
								case "startEffectDuration":	info.fStartEffectDuration	= float.Parse(att.Value); break;
								case "startSoundDelay":		info.fStartSoundDelay		= float.Parse(att.Value); break;
								case "startSound":			info.strStartSound			= att.Value; break;
								case "missile":				info.iMissileIndex			= int.Parse(att.Value); break;
								case "arrowEffect":			info.strArrowEffect			= att.Value; break;
								case "activeLevel":			info.btActiveLevel			= byte.Parse(att.Value); break;
								case "chargeMax":			info.btSkillChargeMax		= byte.Parse(att.Value); break;
								case "name_code":			info.iNameCode				= int.Parse(att.Value); break;
								case "skill_code":			info.iSkillCode				= int.Parse(att.Value); break;
								case "buffType":			info.bBuffType				= byte.Parse(att.Value) == 1; break;
								case "inactiveEvade":		info.bInactiveEvade			= byte.Parse(att.Value) == 1; break;
								case "chargeUseAll":		info.bChargeUseAll			= byte.Parse(att.Value) == 1; break;
							}
						}
						// The first row of an index wins, as in the other tables.
						if(!m_dicSkillInfo.ContainsKey(info.iIndex))	m_dicSkillInfo.Add(info.iIndex, info);
					}
					break;
				}

				case "level": {
					foreach(XElement sub in main.Elements()) {
						stSkillLevel level = new stSkillLevel();
						level.lstOption = new List<stMonsterSkill.e_Option>();
						level.lstOptionTime = new List<float>();
						level.lstOptionValue = new List<float>();

						// Options are read as option1, optionTime1, optionValue1 and so on until the first missing number.
						for(int iNo = 1; sub.Attribute("option" + iNo) != null; ++iNo) {
							level.lstOption.Add((stMonsterSkill.e_Option)int.Parse(sub.Attribute("option" + iNo).Value));
							// A missing optionTime or optionValue reads as 0, so the three lists
							// always keep the same length.
							level.lstOptionTime.Add(sub.Attribute("optionTime" + iNo) != null ? float.Parse(sub.Attribute("optionTime" + iNo).Value) : 0f);
							level.lstOptionValue.Add(sub.Attribute("optionValue" + iNo) != null ? float.Parse(sub.Attribute("optionValue" + iNo).Value) : 0f);
						}

						foreach(XAttribute att in sub.Attributes()) {
							if(string.IsNullOrEmpty(att.Value)) continue;

							switch(att.Name.ToString()) {
								case "index":				level.iIndex				= int.Parse(att.Value); break;
								case "level":				level.btLevel				= byte.Parse(att.Value); break;
								case "animSpeed":			level.fAnimSpeed			= float.Parse(att.Value); break;
								case "effect1":				level.strEffect1			= att.Value; break;
								case "effect2":				level.strEffect2			= att.Value; break;
								case "sound1":				level.strSound1				= att.Value; break;
								case "missile":				level.iMissileIndex			= int.Parse(att.Value); break;
								case "missile2":			level.iMissileIndex2		= int.Parse(att.Value); break;
								case "afterMissile":		level.iAfterMissile			= int.Parse(att.Value); break;
								case "missileCount":		level.btMissileCount		= byte.Parse(att.Value); break;
								case "missileDelay":		level.fMissileDelay			= float.Parse(att.Value); break;
								case "missileDistance":		level.fMissileDistance		= float.Parse(att.Value); break;
								case "searchDistance":		level.fSearchDistance		= float.Parse(att.Value); break;
								case "motionDelay":			level.fMotionDelay			= float.Parse(att.Value); break;
								case "motionCount":			level.btMotionCount			= byte.Parse(att.Value); break;
								case "attackInterval":		level.fAttackInterval		= float.Parse(att.Value); break;
								case "attackDistance":		level.fAttackDistance		= float.Parse(att.Value); break;
								case "attackCount":			level.btAttackCount			= byte.Parse(att.Value); break;
								case "attackDelay":			level.fAttackDelay			= float.Parse(att.Value); break;
								case "attackAngle":			level.fAttackAngle			= float.Parse(att.Value); break;
								case "attackAddDamage":		level.fAttackAddDamage		= float.Parse(att.Value); break;
								case "effectScale":			level.fEffectScale			= float.Parse(att.Value); break;
								case "chargeMax":			level.btChargeMax			= byte.Parse(att.Value); break;
								case "optionInvoke":		level.eOptionInvoke			= (stSkillLevel.e_OptionInvoke)byte.Parse(att.Value); break;
								case "motionLevel":			level.btMotionLevel			= byte.Parse(att.Value); break;
							}
						}
						// Every level row is kept, duplicates of the same skill and level
						// included.
						lstLevel.Add(level);
					}
					break;
				}

				case "option": {
					foreach(XElement sub in main.Elements()) {
						stSkillOption option = new stSkillOption();
						foreach(XAttribute att in sub.Attributes()) {
							if(string.IsNullOrEmpty(att.Value)) continue;

							switch(att.Name.ToString()) {
								case "index":				option.iIndex				= int.Parse(att.Value); break;
								case "type":				option.eType				= (stSkillOption.e_Type)int.Parse(att.Value); break;
								case "name":				option.strName				= att.Value; break;
								case "maxLevel":			option.btMaxLevel			= byte.Parse(att.Value); break;
								case "needOption":			option.iNeedOptionIndex		= int.Parse(att.Value); break;
								case "needOptionLevel":		option.btNeedOptionLevel	= byte.Parse(att.Value); break;
								case "useSkillPoint":		option.btUseSkillPoint		= byte.Parse(att.Value); break;
								case "icon":				option.strIcon				= att.Value; break;
								case "baseValue1":			option.fBaseValue1			= float.Parse(att.Value); break;
								case "baseValue2":			option.fBaseValue2			= float.Parse(att.Value); break;
								case "baseValue3":			option.fBaseValue3			= float.Parse(att.Value); break;
								case "levelValue1":			option.fLevelValue1			= float.Parse(att.Value); break;
								case "levelValue2":			option.fLevelValue2			= float.Parse(att.Value); break;
								case "levelValue3":			option.fLevelValue3			= float.Parse(att.Value); break;
								case "missile":				option.iMissileIndex		= int.Parse(att.Value); break;
								case "valueUnit":			option.strValueUnit			= att.Value; break;
								case "caption":				option.strCaption			= att.Value; break;
							}
						}
						if(!m_dicSkillOption.ContainsKey(option.iIndex))	m_dicSkillOption.Add(option.iIndex, option);
					}
					break;
				}

				case "passive": {
					foreach(XElement sub in main.Elements()) {
						stSkillPassive passive = new stSkillPassive();
						foreach(XAttribute att in sub.Attributes()) {
							if(string.IsNullOrEmpty(att.Value)) continue;

							switch(att.Name.ToString()) {
								case "index":				passive.iIndex				= int.Parse(att.Value); break;
								case "invokeType":			passive.eInvokeType			= (e_InvokeType)byte.Parse(att.Value); break;
								case "icon":				passive.strIcon				= att.Value; break;
								case "invokeEffect":		passive.strInvokeEffect		= att.Value; break;
								case "specialEffect":		passive.strSpecialEffect	= att.Value; break;
								case "sound":				passive.strSound			= att.Value; break;
								case "invoke_code":			passive.iCodeInvoke			= int.Parse(att.Value); break;
								case "name_code":			passive.iCodeName			= int.Parse(att.Value); break;
								case "comment_code":		passive.iCodeComment		= int.Parse(att.Value); break;
								case "invokePercent":		passive.iInvokePercent		= int.Parse(att.Value); break;
								case "invokePercentPVP":	passive.iInvokePercentPVP	= int.Parse(att.Value); break;
								case "spawn":				passive.iSpawnIndex			= int.Parse(att.Value); break;
								case "spawn2":				passive.iSpawnIndex2		= int.Parse(att.Value); break;
								case "missile":				passive.iMissileIndex		= int.Parse(att.Value); break;
								case "damagePercent":		passive.fDamagePercent		= float.Parse(att.Value); break;
								case "guardPercent":		passive.fGuardPercent		= float.Parse(att.Value); break;
								case "dotDamagePercent":	passive.fDotDamagePercent	= float.Parse(att.Value); break;
								case "skillCooltime":		passive.fSkillCooltime		= float.Parse(att.Value); break;
								case "baseGold":			passive.btBaseGold			= byte.Parse(att.Value); break;
								case "duration":			passive.fDuration			= float.Parse(att.Value); break;
								case "charge":				passive.btCharge			= byte.Parse(att.Value); break;
							}
						}
						if(!m_dicSkillPassive.ContainsKey(passive.iIndex))	m_dicSkillPassive.Add(passive.iIndex, passive);
					}
					break;
				}

				case "grade": {
					foreach(XElement sub in main.Elements()) {
						stSkillGrade grade = new stSkillGrade();
						// Grade rows keep file order and duplicates. GetSkillGrade's fallback
						// depends on that order.
						grade.lstSkill = ReadNumbered(sub, "skill");
						foreach(XAttribute att in sub.Attributes()) {
							if(string.IsNullOrEmpty(att.Value)) continue;

							switch(att.Name.ToString()) {
								case "index":				grade.iIndex				= int.Parse(att.Value); break;
								case "name":				grade.strName				= att.Value; break;
								case "count":				grade.iCount				= int.Parse(att.Value); break;
								case "price":				grade.iPrice				= int.Parse(att.Value); break;
								case "grade":				grade.btGrade				= byte.Parse(att.Value); break;
								case "item":				grade.iItem					= int.Parse(att.Value); break;
							}
						}
						m_lstSkillGrade.Add(grade);
					}
					break;
				}

				case "price": {
					foreach(XElement sub in main.Elements()) {
						// Both power and gold must be present, or the load throws. Only the first
						// row for each power is kept.
						int iPower = int.Parse(sub.Attribute("power").Value);
						if(!m_dicSkillPrice.ContainsKey(iPower))	m_dicSkillPrice.Add(iPower, int.Parse(sub.Attribute("gold").Value));
					}
					break;
				}
			}
		}

		// Levels join their skill in level order, so lstLevel[btLevel] is that level's row.
		lstLevel.Sort((a, b) => a.btLevel.CompareTo(b.btLevel));
		// Levels whose index is not in the skill section are dropped.
		for(int i = 0; i < lstLevel.Count; ++i) {
			if(m_dicSkillInfo.ContainsKey(lstLevel[i].iIndex))	m_dicSkillInfo[lstLevel[i].iIndex].lstLevel.Add(lstLevel[i]);
		}
	}

	/// <summary>
	/// Reads strName1, strName2 ... until the first missing number.
	/// </summary>
	List<int> ReadNumbered(XElement sub, string strName) {
		List<int> lstValue = new List<int>();
		for(int iNo = 1; sub.Attribute(strName + iNo) != null; ++iNo) {
			lstValue.Add(int.Parse(sub.Attribute(strName + iNo).Value));
		}
		return lstValue;
	}

	public stSkillInfo GetSkillInfo(int iIndex) {
		if(m_dicSkillInfo.ContainsKey(iIndex))	return m_dicSkillInfo[iIndex];

		return m_sEmptySkillInfo;
	}

	/// <summary>
	/// Every caller gets the same empty level, with the lists made in the constructor, so changing
	/// them changes them for all.
	/// </summary>
	public stSkillLevel GetEmptySkillLevel() {
		return m_sEmptySkillLevel;
	}

	/// <summary>
	/// A new empty equip record each call, since the skill that takes it keeps its gauge and charges there.
	/// </summary>
	public CPlayerInfo.cEquipSkill GetEmptyEquipSkill() {
		return new CPlayerInfo.cEquipSkill();
	}

	public stSkillOption GetSkillOption(int iIndex) {
		stSkillOption sOption;
		// A missing index yields whatever default TryGetValue leaves, not a shared empty record
		// like the other getters.
		m_dicSkillOption.TryGetValue(iIndex, out sOption);
		return sOption;
	}

	public stSkillOption GetSkillOption(stSkillOption.e_Type eType) {
		foreach(stSkillOption sOption in m_dicSkillOption.Values) {
			// When several options share a type, the first in the dictionary's enumeration order
			// wins.
			if(sOption.eType == eType)	return sOption;
		}
		return new stSkillOption();
	}

	public stSkillPassive GetSkillPassive(int iIndex) {
		if(m_dicSkillPassive.ContainsKey(iIndex))	return m_dicSkillPassive[iIndex];

		return m_sEmptySkillPassive;
	}

	/// <summary>
	/// The cost of raising the skill from btGrade to the next grade: the row of grade btGrade + 1 that lists the
	/// skill, or one that lists no skill.
	/// </summary>
	public stSkillGrade GetSkillGrade(int iCharacter, int iSkillIndex, byte btGrade) {
		stSkillGrade sFound = new stSkillGrade();
		for(int i = 0; i < m_lstSkillGrade.Count; ++i) {
			// btGrade + 1 is computed as int, so 255 asks for grade 256. No byte row matches it,
			// and an empty record comes back.
			if(m_lstSkillGrade[i].btGrade != btGrade + 1)	continue;

			// A row naming the skill wins at once. Otherwise the last skill-less row of that grade
			// is kept.
			if(m_lstSkillGrade[i].lstSkill.Contains(iSkillIndex))	return m_lstSkillGrade[i];
			if(m_lstSkillGrade[i].lstSkill.Count == 0)				sFound = m_lstSkillGrade[i];
		}
		return sFound;
	}

	/// <summary>
	/// Gold to raise the skill power by one from iSkillPower: the price row of the highest power not above it.
	/// </summary>
	public int GetSkillPrice(int iCharacter, int iSkillIndex, int iSkillPower) {
		int iPrice = 0;
		foreach(KeyValuePair<int, int> kvp in m_dicSkillPrice) {
			// Keys ascend, so the scan stops at the first power above iSkillPower. With rows
			// 0→100, 10→250 and 20→400, power 15 costs 250 and power 25 costs 400. A power below
			// the lowest row costs 0.
			if(kvp.Key > iSkillPower)	break;
			iPrice = kvp.Value;
		}
		return iPrice;
	}
}
