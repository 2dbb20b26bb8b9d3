/// <summary>
/// Describes one buff granted by a rank-point slot: its point type and slot, the hunter rank, type,
/// point, index and level it requires, and the buff kind. It also has an apply kind, with fields
/// for skill slot, gender and UI attack type, plus icon and text codes. Only the maximum level and
/// buff value are kept shifted by a constant and unshifted on read; the rest are plain public
/// fields.
/// </summary>
public class cRankPointValue
{
	public enum e_ApplyType
	{
		none = 0,
		skill,
		gender,
		uiType,
	}

	public enum e_BuffType
	{
		none = 0,
		skill_point,
		skill_luck,
		skill_cooltime,
		skill_attack,
		damage_reduce,
		hp_factor,
		deffence_factor,
		attack_factor,
		damage_inc,
		hp,
		deffence,
		avoid_damage_reduce,
		critical,
		attack,
		critical_damage,
	}

	public int									iIndex;
	public cRankPoint.e_PointType				ePointType;
	public byte									btSlot;
	public short								sConditionHunterRank;
	public int									iConditionType;
	public int									iConditionPoint;
	public int									iConditionIndex;
	public byte									btConditionLevel;
	public e_BuffType							eBuffType;
	public e_ApplyType							eApplyType;
	public byte									btSkillSlot;
	public stCharacterInfo.e_Gender				eGender;
	public stCardInfo.e_AttackType				eUIType;
	public string								strIcon;
	public bool									bColor;
	public int									iCodeName;
	public int									iCodeExplain;
	public int									iCodeName2;
	public int									iCodeExplain2;
	private byte								m_btMaxLevel = CDefine.ANTI_CHEAT_BT;
	public byte									btMaxLevel	{ get { return (byte)(m_btMaxLevel - CDefine.ANTI_CHEAT_BT); }	set { m_btMaxLevel = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
	private float								m_fBuffValue = CDefine.ANTI_CHEAT_F;
	public float								fBuffValue	{ get { return m_fBuffValue - CDefine.ANTI_CHEAT_F; }			set { m_fBuffValue = CDefine.ANTI_CHEAT_F + value; } }
}
