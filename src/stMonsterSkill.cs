/*
 * Holds one monster skill record: e_Type selects the behaviour and the other fields carry its
 * parameters, such as timing, jump, damage, status option, waves, missiles, rush, links, swim
 * heights, stat changes and move AI. The nested enums give explicit numeric codes for skill types,
 * options, changeable stats and whether a link points to a common or page skill. Two static checks
 * sort the movement-style skill types by the bKeep flag.
 */
using System.Collections.Generic;

public struct stMonsterSkill
{
	public enum e_LinkType
	{
		commonSkill = 0,
		pageSkill = 1,
	}

	public enum e_Option
	{
		none = 0,
		stune = 1,
		freeze = 2,
		electricShock = 3,
		slow_blue = 4,
		dotDamage = 5,
		chaos = 6,
		restraint = 7,
		knockBack = 8,
		restraint_violet = 9,
		removePassive = 10,
		addPassive = 11,
		dotDamagePercent = 12,
		slow_red = 13,
		castNet = 14,
		dotDamagePercentElectricShock = 15,
		dotDamagePercentRed = 16,
		dotDamageRed = 17,
		slow_move_yellow_no_text = 18,
		slow_none = 19,
		freeze_none = 20,
	}

	public enum e_Stats
	{
		none = 0,
		attack = 1,
		defence = 2,
		maxHP = 3,
		speedMS = 4,
		runSpeedMS = 5,
	}

	public enum e_Type
	{
		none = 0,
		walkRunChange = 1,
		walkRunChangeRandom = 2,
		rush = 3,
		rushEndDisappear = 4,
		rushAttackEndDisappear = 5,
		throwStone = 6,
		waveInvoke = 7,
		waveStop = 8,
		move = 9,
		rushReturn = 10,
		swim = 11,
		jump = 12,
		teleport = 13,
		stunFall = 14,
		defence = 15,
		superArmor = 16,
		run = 17,
		walk = 18,
		normalAttackImmune = 19,
		attackEscapeAndDisappear = 20,
		superArmorWeekPoint = 21,
		selfDestruct = 22,
		explosion = 23,
		attackPlayer = 24,
		attackObject = 25,
		attackAnything = 26,
		groggy = 27,
		escapeAndDisappear = 28,
		questTarget = 29,
		damagePercentImmune = 30,
		linkImmune = 31,
		knuckbackImmune = 32,
		optionImmune = 33,
		stunOptionImmune = 34,
		unbeatableOn = 35,
		unbeatableOff = 36,
		onlyWeakpointDamageOn = 37,
		onlyWeakpointDamageOff = 38,
		rushAction = 39,
		changeStats = 40,
		whiteTarget = 41,
		redTarget = 42,
		clearQuestTarget = 43,
		moveRandom = 44,
		hitKnuckBack = 45,
		impregnable = 46,
		divide = 47,
		changeMoveAI = 48,
		movePoisonOn = 49,
		movePoisonOff = 50,
		metamorphosis = 51,
		unbeatableKey = 52,
		afterEffectOn = 53,
		afterEffectOff = 54,
		unbeatableMarkOn = 55,
		unbeatableMarkOff = 56,
		vampiricOn = 57,
		vampiricOff = 58,
		superArmorRange = 59,
		autoTargetFalse = 60,
		pullImmune = 61,
		reflectOn = 62,
		reflectOff = 63,
		colorRed = 64,
		recovery = 65,
		revival = 66,
		skillImuneOptionImmune = 67,
		laserStopOn = 68,
		laserStopOff = 69,
		revertRemovedPassive = 70,
		revertAddedPassive = 71,
		bodyAttack = 72,
		createGroup = 73,
		destroyGroup = 74,
		nonetargetOn = 75,
		nonetargetOff = 76,
		normalAttackCount = 77,
		skillAttackCount = 78,
		allAttackCount = 79,
		destroyAttackCount = 80,
		flashDisappear = 81,
		numberCount = 82,
		backGroundBlackOn = 83,
		backGroundBlackOff = 84,
		mapSkillImmune = 85,
		normalAttackImmuneOff = 86,
		skillImuneOptionImmuneOff = 87,
		nextChange = 999,
		delay = 9999,
	}

	public int iIndex;
	public e_Type eType;
	/// <summary>
	/// Read together with eType by both static checks below.
	/// </summary>
	public bool bKeep;
	public int iChild;
	public string strName;
	public string strComment;
	public string strValue;
	public float fTime;
	public float fJumpHeight;
	public float fJumpDistance;
	public int iJumpCount;
	public byte btJumpCamera;
	public byte btJumpAttack;
	public float fDamagePercent;
	public e_Option eOption;
	public float fOptionTime;
	public float fOptionValue;
	public List<int> lstWaveIndex;
	public string strRegenPoint;
	public byte btMissileCount;
	public List<int> lstMissileIndex;
	public float fLastDelay;
	public string strAnimation;
	public float fMotionSpeed;
	public float fAttackStartDecisionTime;
	public float fAttackEndDecisionTime;
	public byte btRangeOn;
	public byte btAtCloseRangeTo;
	public byte btRushLead;
	public byte btRushType;
	public float fRushDistance;
	public byte btSuperArmor;
	public e_LinkType eLinkType;
	public float fLinkRange;
	public List<int> lstLinkMonster;
	public float fLinkDelay;
	public List<float> lstSwimHeight;
	public List<e_Stats> lstStats;
	public stMapRegen.e_MoveAI eMoveAI;
	public float fRoamingRange;
	public int iMetamorIndex;
	public bool bMetamorAlpha;
	public string strEffect;
	public string strGroup;

	/// <summary>
	/// For the sixteen listed movement-style types this returns true only when bKeep is false, and
	/// for any other type it returns false. Example: rush with bKeep false gives true, rush with
	/// bKeep true gives false, and walk gives false either way.
	/// </summary>
	public static bool IsDontMoveSkill(e_Type eType, bool bKeep)
	{
		switch (eType)
		{
			case e_Type.rush:
			case e_Type.rushEndDisappear:
			case e_Type.attackEscapeAndDisappear:
			case e_Type.rushAttackEndDisappear:
			case e_Type.throwStone:
			case e_Type.move:
			case e_Type.groggy:
			case e_Type.escapeAndDisappear:
			case e_Type.rushReturn:
			case e_Type.teleport:
			case e_Type.stunFall:
			case e_Type.defence:
			case e_Type.jump:
			case e_Type.rushAction:
			case e_Type.moveRandom:
			case e_Type.metamorphosis:
				return !bKeep;
		}
		return false;
	}

	/// <summary>
	/// Covers the same sixteen types as IsDontMoveSkill but returns bKeep itself, so for those
	/// types exactly one of the two checks is true and for any other type both are false. Both case
	/// lists must be edited together to keep that pairing.
	/// </summary>
	public static bool IsDontMoveSkill2(e_Type eType, bool bKeep)
	{
		switch (eType)
		{
			case e_Type.rush:
			case e_Type.rushEndDisappear:
			case e_Type.attackEscapeAndDisappear:
			case e_Type.rushAttackEndDisappear:
			case e_Type.throwStone:
			case e_Type.move:
			case e_Type.groggy:
			case e_Type.escapeAndDisappear:
			case e_Type.rushReturn:
			case e_Type.teleport:
			case e_Type.stunFall:
			case e_Type.defence:
			case e_Type.jump:
			case e_Type.rushAction:
			case e_Type.moveRandom:
			case e_Type.metamorphosis:
				return bKeep;
		}
		return false;
	}
}
