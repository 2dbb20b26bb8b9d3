/*
 * A plain value type for one upgradeable skill option, its fields stored as given with no offset,
 * and GetCaption rendering its display text.
 */
using UnityEngine;

public struct stSkillOption
{
	/// <summary>
	/// Implicit values from 0 in declaration order, so inserting a member shifts every later value.
	/// </summary>
	public enum e_Type
	{
		flareLoad_attack,
		flareLoad_coolTime,
		flareLoad_reLoadCount,
		flareLoad_range,
		flareLoad_stun,
		flareLoad_biological,
		silverArrow_attack,
		silverArrow_coolTime,
		silverArrow_penetrate,
		silverArrow_shockRange,
		silverArrow_shockDamage,
		silverArrow_goldArrow,
		holyCross_attack,
		holyCross_coolTime,
		holyCross_penetrateDamage,
		holyCross_range,
		holyCross_stun,
		holyCross_devineCross,
		godsRevenge_attack,
		godsRevenge_coolTime,
		godsRevenge_fireCount,
		godsRevenge_followUpDamage,
		godsRevenge_knockBack,
		godsRevenge_diffusedReflection,
		godsFury_attack,
		godsFury_coolTime,
		godsFury_range,
		godsFury_bleeding,
		godsFury_slow,
		godsFury_rage,
		godsJudge_attack,
		godsJudge_coolTime,
		godsJudge_fireCount,
		godsJudge_range,
		godsJudge_stune,
		godsJudge_convict
	}

	public int iIndex;

	public stSkillOption.e_Type eType;

	public string strName;

	public byte btMaxLevel;

	public int iNeedOptionIndex;

	public byte btNeedOptionLevel;

	public byte btUseSkillPoint;

	public string strIcon;

	public float fBaseValue1;

	public float fBaseValue2;

	public float fBaseValue3;

	public float fLevelValue1;

	public float fLevelValue2;

	public float fLevelValue3;

	public int iMissileIndex;

	public string strValueUnit;

	public string strCaption;

	/// <summary>
	/// Level 0 yields an empty string; any other level yields the same text, strCaption + " +" +
	/// ToHalfAdjust(fBaseValue1, 0.0) + strValueUnit, e.g. "Range +12m" when ToHalfAdjust returns
	/// 12 with caption "Range" and unit "m".
	/// </summary>
	public string GetCaption(byte btLevel)
	{
		if (btLevel == 0)
		{
			return string.Empty;
		}
		return string.Concat(new object[]
		{
			this.strCaption,
			" +",
			CDefine.ToHalfAdjust((double)this.fBaseValue1, 0.0),
			this.strValueUnit
		});
	}
}
