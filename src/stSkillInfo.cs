/*
 * Describes one skill: its identity and trigger (type, invoke type, name and text codes), cost,
 * cooldown and damage parameters, presentation assets, and a per-level list of stSkillLevel
 * entries. Most numeric parameters live in private fields that hold the value plus a CDefine
 * offset, each initialised to that offset. The matching public property subtracts the offset when
 * read and adds it when written, so every such property reads 0 until assigned. Public fields such
 * as strName or lstLevel are stored as given.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class stSkillInfo
{
	/// <summary>
	/// Explicit codes grouped in blocks of ten per character, the last digit giving the slot from 1
	/// to 7, e.g. crow occupies 11–17; common3_fury_explosion sits apart at 9003. Because every
	/// value is written out, inserting a member does not renumber the others.
	/// </summary>
	public enum e_Type
	{
		none = 0,
		luci1_TripleShockWave = 1,
		luci2_HurricaneCutter = 2,
		luci3_DiveCrash = 3,
		luci4_WindBlade = 4,
		luci5_ChainDrive = 5,
		luci6_GuardianRush = 6,
		luci7_Attribute = 7,
		crow1_Flare = 11,
		crow2_Flurry = 12,
		crow3_HolyCross = 13,
		crow4_Napalm = 14,
		crow5_EvasionShoot = 15,
		crow6_CastNet = 16,
		crow7_Attribute = 17,
		freyja1_WrathOfGod = 21,
		freyja2_VengeanceOfGod = 22,
		freyja3_JudgementOfGod = 23,
		freyja4_ThunderOfGod = 24,
		freyja5_ArrowShower = 25,
		freyja6_FlyFireShoot = 26,
		freyja7_Heal = 27,
		jcob1_GigaStraight = 31,
		jcob2_NoPainNoGain = 32,
		jcob3_StepBackSurprise = 33,
		jcob4_FlickerJab = 34,
		jcob5_TyphoonUpper = 35,
		jcob6_CounterUpperCut = 36,
		jcob7_Attribute = 37,
		slimemong1_Tackle = 41,
		slimemong2_Beam = 42,
		slimemong3_BodyPress = 43,
		slimemong4_Rush = 44,
		slimemong5_Fire = 45,
		slimemong6_Impact = 46,
		slimemong7_Attribute = 47,
		irene1_IceBall = 51,
		irene2_ForceField = 52,
		irene3_Meteor = 53,
		irene4_IceBeam = 54,
		irene5_FireWall = 55,
		irene6_Blizzard = 56,
		irene7_MagicShield = 57,
		huma1_ShadowCutter = 61,
		huma2_ExplosionKnife = 62,
		huma3_ElectricRun = 63,
		huma4_Illusion = 64,
		huma5_FireKnife = 65,
		huma6_SpiralRush = 66,
		huma7_Attribute = 67,
		pica1_TrickShot = 71,
		pica2_DotgeAndShoot = 72,
		pica3_SmokeOnTheField = 73,
		pica4_GunAway = 74,
		pica5_KillersStep = 75,
		pica6_DeadManFlight = 76,
		pica7_Attribute = 77,
		xiao1 = 81,
		xiao2 = 82,
		xiao3 = 83,
		xiao4 = 84,
		xiao5 = 85,
		xiao6 = 86,
		xiao7_Attribute = 87,
		shura1 = 91,
		shura2 = 92,
		shura3 = 93,
		shura4 = 94,
		shura5 = 95,
		shura6 = 96,
		shura7_Attribute = 97,
		jin1_Arang = 101,
		jin2_Biyun = 102,
		jin3_GerHap = 103,
		jin4_GiBaek = 104,
		jin5_FokFung = 105,
		jin6_Baldo = 106,
		jin7_Attribute = 107,
		dubhe1 = 111,
		dubhe2 = 112,
		dubhe7_Resurrection = 117,
		merak1 = 121,
		merak2 = 122,
		merak7_Unconscious = 127,
		fekda1 = 131,
		fekda2 = 132,
		fekda7_Drunk = 137,
		alcarid1 = 141,
		alcarid2 = 142,
		alcarid7_Arrogance = 147,
		megrez1 = 151,
		megrez2 = 152,
		megrez7_Concentrate = 157,
		aliots1 = 161,
		aliots2 = 162,
		aliots7_Guardian = 167,
		mizar1 = 171,
		mizar2 = 172,
		mizar7_Baldo = 177,
		gang1 = 181,
		gang2 = 182,
		gang7_MagicShield = 187,
		dami1 = 191,
		dami2 = 192,
		dami7_Heal = 197,
		jaina1 = 201,
		jaina2 = 202,
		jaina7_Excite = 207,
		sera1 = 211,
		sera2 = 212,
		sera7_Talent = 217,
		slimemong_flower1 = 221,
		slimemong_flower2 = 222,
		slimemong_fun1 = 231,
		slimemong_fun2 = 232,
		slimemong_angry1 = 241,
		slimemong_angry2 = 242,
		slimemong_agent1 = 251,
		slimemong_agent2 = 252,
		yura1 = 261,
		yura2 = 262,
		mike1 = 271,
		mike2 = 272,
		mike7 = 277,
		engi1 = 281,
		engi2 = 282,
		engi7 = 287,
		mari1 = 291,
		mari2 = 292,
		mari7 = 297,
		kayla1 = 301,
		kayla2 = 302,
		kayla7 = 307,
		violet1 = 311,
		violet2 = 312,
		violet7 = 317,
		candy1 = 321,
		candy2 = 322,
		candy7 = 327,
		cherry1 = 331,
		cherry2 = 332,
		cherry7 = 337,
		ginger1 = 341,
		ginger2 = 342,
		ginger7 = 347,
		common3_fury_explosion = 9003
	}

	/// <summary>
	/// Trigger conditions numbered 0 to 9, with none as the default of an unset field.
	/// </summary>
	public enum e_InvokeType
	{
		none = 0,
		cooltime = 1,
		attackpercent = 2,
		hitpercent = 3,
		avoidpercent = 4,
		skillafter = 5,
		fury = 6,
		attribute = 7,
		passive = 8,
		die = 9
	}

	/// <summary>
	/// Holds the index plus CDefine.ANTI_CHEAT_I; go through iIndex, since a raw assignment here
	/// would be read back shifted by the offset.
	/// </summary>
	private int m_iIndex = CDefine.ANTI_CHEAT_I;

	public stSkillInfo.e_Type eType;

	public stSkillInfo.e_InvokeType eInvokeType;

	public string strName;

	/// <summary>
	/// Byte fields start at CDefine.ANTI_CHEAT_BT so btInvokeLevel reads 0 before any assignment.
	/// </summary>
	private byte m_btInvokeLevel = CDefine.ANTI_CHEAT_BT;

	private float m_fCoolTime = CDefine.ANTI_CHEAT_F;

	private int m_iInvokePercent = CDefine.ANTI_CHEAT_I;

	private int m_iInvokeSkill = CDefine.ANTI_CHEAT_I;

	private float m_fNeedFury = CDefine.ANTI_CHEAT_F;

	private float m_fChargeFury = CDefine.ANTI_CHEAT_F;

	private float m_fNeedAttribute = CDefine.ANTI_CHEAT_F;

	private float m_fChargeAttribute = CDefine.ANTI_CHEAT_F;

	public CItem.e_Attribute eAttribute;

	private float m_fAttack = CDefine.ANTI_CHEAT_F;

	private float m_fAttackPer = CDefine.ANTI_CHEAT_F;

	private float m_fWeaponPer = CDefine.ANTI_CHEAT_F;

	private float m_fBaseValue = CDefine.ANTI_CHEAT_F;

	private float m_fIncreaseValue = CDefine.ANTI_CHEAT_F;

	private float m_fGradeValue = CDefine.ANTI_CHEAT_F;

	private float m_fValue1 = CDefine.ANTI_CHEAT_F;

	private float m_fValue2 = CDefine.ANTI_CHEAT_F;

	private float m_fValue3 = CDefine.ANTI_CHEAT_F;

	public bool bTeamValue;

	/// <summary>
	/// Not initialised here, so it stays null until assigned.
	/// </summary>
	public List<int> lstOption;

	public bool bImmediateFire;

	public string strIcon;

	public string strStartEffect;

	public string strStartEffectPosition;

	private float m_fStartEffectDuration = CDefine.ANTI_CHEAT_F;

	/// <summary>
	/// Stored as given, without the offset used by fStartEffectDuration beside it.
	/// </summary>
	public float fStartSoundDelay;

	public string strStartSound;

	private int m_iMissileIndex = CDefine.ANTI_CHEAT_I;

	public string strArrowEffect;

	private byte m_btActiveLevel = CDefine.ANTI_CHEAT_BT;

	private byte m_btSkillChargeMax = CDefine.ANTI_CHEAT_BT;

	public int iNameCode;

	public int iSkillCode;

	public bool bBuffType;

	public bool bInactiveEvade;

	public bool bChargeUseAll;

	/// <summary>
	/// Per-level data for this skill; null until assigned, like lstOption.
	/// </summary>
	public List<stSkillLevel> lstLevel;

	/// <summary>
	/// Writes add the offset and reads subtract it; under default unchecked arithmetic an int sum
	/// that wraps past int.MaxValue unwraps again on read, so every int round-trips.
	/// </summary>
	public int iIndex
	{
		get
		{
			return this.m_iIndex - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}

	/// <summary>
	/// The int sum is cast back to byte, wrapping modulo 256, and the getter's difference wraps
	/// back the same way: with an offset of 200, writing 100 stores 44 (300 − 256) and reading
	/// gives (byte)(44 − 200) = 100, so all 256 values round-trip under unchecked arithmetic.
	/// </summary>
	public byte btInvokeLevel
	{
		get
		{
			return (byte)(this.m_btInvokeLevel - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btInvokeLevel = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	/// <summary>
	/// Float fields follow the same add-on-write, subtract-on-read rule; fCoolTime returns 0 for a
	/// new instance because m_fCoolTime starts at the offset itself.
	/// </summary>
	public float fCoolTime
	{
		get
		{
			return this.m_fCoolTime - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fCoolTime = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public int iInvokePercent
	{
		get
		{
			return this.m_iInvokePercent - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iInvokePercent = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iInvokeSkill
	{
		get
		{
			return this.m_iInvokeSkill - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iInvokeSkill = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public float fNeedFury
	{
		get
		{
			return this.m_fNeedFury - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fNeedFury = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fChargeFury
	{
		get
		{
			return this.m_fChargeFury - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fChargeFury = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fNeedAttribute
	{
		get
		{
			return this.m_fNeedAttribute - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fNeedAttribute = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fChargeAttribute
	{
		get
		{
			return this.m_fChargeAttribute - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fChargeAttribute = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fAttack
	{
		get
		{
			return this.m_fAttack - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttack = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fAttackPer
	{
		get
		{
			return this.m_fAttackPer - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttackPer = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fWeaponPer
	{
		get
		{
			return this.m_fWeaponPer - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fWeaponPer = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fBaseValue
	{
		get
		{
			return this.m_fBaseValue - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fBaseValue = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fIncreaseValue
	{
		get
		{
			return this.m_fIncreaseValue - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fIncreaseValue = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fGradeValue
	{
		get
		{
			return this.m_fGradeValue - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fGradeValue = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fValue1
	{
		get
		{
			return this.m_fValue1 - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fValue1 = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fValue2
	{
		get
		{
			return this.m_fValue2 - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fValue2 = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fValue3
	{
		get
		{
			return this.m_fValue3 - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fValue3 = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fStartEffectDuration
	{
		get
		{
			return this.m_fStartEffectDuration - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fStartEffectDuration = CDefine.ANTI_CHEAT_F + value;
		}
	}

	/// <summary>
	/// Independent of stSkillLevel.iMissileIndex; each class keeps its own shifted copy.
	/// </summary>
	public int iMissileIndex
	{
		get
		{
			return this.m_iMissileIndex - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iMissileIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public byte btActiveLevel
	{
		get
		{
			return (byte)(this.m_btActiveLevel - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btActiveLevel = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	/// <summary>
	/// Kept apart from stSkillLevel.btChargeMax; nothing in this class links the two.
	/// </summary>
	public byte btSkillChargeMax
	{
		get
		{
			return (byte)(this.m_btSkillChargeMax - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btSkillChargeMax = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}
}
