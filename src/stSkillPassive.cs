/*
 * Describes a passive effect: its trigger, assets and text codes, a general and a PVP trigger
 * percent, spawn and missile indices, damage, guard, damage-over-time and cooldown values, base
 * gold, duration and charge. Numeric values use the same offset scheme as stSkillInfo, so each
 * property reads 0 until assigned.
 */
using UnityEngine;

public class stSkillPassive
{
	/// <summary>
	/// Go through iIndex; this field carries CDefine.ANTI_CHEAT_I added to the index.
	/// </summary>
	private int m_iIndex = CDefine.ANTI_CHEAT_I;

	public e_InvokeType eInvokeType;

	public string strIcon;

	public string strInvokeEffect;

	public string strSpecialEffect;

	public string strSound;

	public int iCodeInvoke;

	public int iCodeName;

	public int iCodeComment;

	private int m_iInvokePercent = CDefine.ANTI_CHEAT_I;

	/// <summary>
	/// Kept apart from m_iInvokePercent; neither property falls back to the other.
	/// </summary>
	private int m_iInvokePercentPVP = CDefine.ANTI_CHEAT_I;

	/// <summary>
	/// Two spawn indices, each with its own shifted field.
	/// </summary>
	private int m_iSpawnIndex = CDefine.ANTI_CHEAT_I;

	private int m_iSpawnIndex2 = CDefine.ANTI_CHEAT_I;

	private int m_iMissileIndex = CDefine.ANTI_CHEAT_I;

	private float m_fDamagePercent = CDefine.ANTI_CHEAT_F;

	private float m_fGuardPercent = CDefine.ANTI_CHEAT_F;

	private float m_fDotDamagePercent = CDefine.ANTI_CHEAT_F;

	private float m_fSkillCooltime = CDefine.ANTI_CHEAT_F;

	/// <summary>
	/// Byte-backed, so btBaseGold holds only 0–255; larger ints must be narrowed by the caller
	/// before assignment.
	/// </summary>
	private byte m_btBaseGold = CDefine.ANTI_CHEAT_BT;

	private float m_fDuration = CDefine.ANTI_CHEAT_F;

	private byte m_btCharge = CDefine.ANTI_CHEAT_BT;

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
	/// The setter adds the offset and the getter subtracts it, so iInvokePercent returns exactly
	/// what was last written.
	/// </summary>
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

	public int iInvokePercentPVP
	{
		get
		{
			return this.m_iInvokePercentPVP - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iInvokePercentPVP = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iSpawnIndex
	{
		get
		{
			return this.m_iSpawnIndex - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iSpawnIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iSpawnIndex2
	{
		get
		{
			return this.m_iSpawnIndex2 - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iSpawnIndex2 = CDefine.ANTI_CHEAT_I + value;
		}
	}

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

	/// <summary>
	/// Float properties undo the setter's offset on read; a new instance reports 0 for
	/// fDamagePercent.
	/// </summary>
	public float fDamagePercent
	{
		get
		{
			return this.m_fDamagePercent - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fDamagePercent = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fGuardPercent
	{
		get
		{
			return this.m_fGuardPercent - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fGuardPercent = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fDotDamagePercent
	{
		get
		{
			return this.m_fDotDamagePercent - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fDotDamagePercent = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fSkillCooltime
	{
		get
		{
			return this.m_fSkillCooltime - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fSkillCooltime = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public byte btBaseGold
	{
		get
		{
			return (byte)(this.m_btBaseGold - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btBaseGold = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	public float fDuration
	{
		get
		{
			return this.m_fDuration - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fDuration = CDefine.ANTI_CHEAT_F + value;
		}
	}

	/// <summary>
	/// The byte sum wraps modulo 256 on write and the subtraction wraps back on read, so every byte
	/// round-trips.
	/// </summary>
	public byte btCharge
	{
		get
		{
			return (byte)(this.m_btCharge - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btCharge = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}
}
