/*
 * Holds one level's tuning for a skill: animation speed, effect and sound assets, missile indices
 * and counts, motion and attack timing, range, angle and damage figures, charge limit, and option
 * lists. Numeric values follow the same scheme as stSkillInfo: private fields start at a CDefine
 * offset and public properties add it on write and subtract it on read, so each reads 0 until set.
 */
using System.Collections.Generic;
using UnityEngine;

public class stSkillLevel
{
	/// <summary>
	/// Implicit values always = 0 and special = 1, so a new eOptionInvoke field reads always;
	/// reordering the members changes both values.
	/// </summary>
	public enum e_OptionInvoke
	{
		always,
		special
	}

	/// <summary>
	/// Assign through iIndex; this field holds the value plus CDefine.ANTI_CHEAT_I.
	/// </summary>
	private int m_iIndex = CDefine.ANTI_CHEAT_I;

	private byte m_btLevel = CDefine.ANTI_CHEAT_BT;

	private float m_fAnimSpeed = CDefine.ANTI_CHEAT_F;

	public string strEffect1;

	public string strEffect2;

	public string strSound1;

	private int m_iMissileIndex = CDefine.ANTI_CHEAT_I;

	private int m_iMissileIndex2 = CDefine.ANTI_CHEAT_I;

	private int m_iAfterMissile = CDefine.ANTI_CHEAT_I;

	private byte m_btMissileCount = CDefine.ANTI_CHEAT_BT;

	private float m_fMissileDelay = CDefine.ANTI_CHEAT_F;

	private float m_fMissileDistance = CDefine.ANTI_CHEAT_F;

	private float m_fSearchDistance = CDefine.ANTI_CHEAT_F;

	private float m_fMotionDelay = CDefine.ANTI_CHEAT_F;

	private byte m_btMotionCount = CDefine.ANTI_CHEAT_BT;

	private float m_fAttackInterval = CDefine.ANTI_CHEAT_F;

	private float m_fAttackDistance = CDefine.ANTI_CHEAT_F;

	private byte m_btAttackCount = CDefine.ANTI_CHEAT_BT;

	private float m_fAttackDelay = CDefine.ANTI_CHEAT_F;

	private float m_fAttackAngle = CDefine.ANTI_CHEAT_F;

	private float m_fAttackAddDamage = CDefine.ANTI_CHEAT_F;

	private float m_fEffectScale = CDefine.ANTI_CHEAT_F;

	private byte m_btChargeMax = CDefine.ANTI_CHEAT_BT;

	public stSkillLevel.e_OptionInvoke eOptionInvoke;

	/// <summary>
	/// lstOption, lstOptionTime and lstOptionValue are separate lists left null until assigned;
	/// nothing in this class keeps their lengths equal.
	/// </summary>
	public List<stMonsterSkill.e_Option> lstOption;

	public List<float> lstOptionTime;

	public List<float> lstOptionValue;

	/// <summary>
	/// Declared after the lists but shifted like the other byte fields; read it through
	/// btMotionLevel.
	/// </summary>
	private byte m_btMotionLevel = CDefine.ANTI_CHEAT_BT;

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
	/// Byte properties cast the sum back to byte, so writes wrap modulo 256 and reads wrap back;
	/// any byte level round-trips under default unchecked arithmetic.
	/// </summary>
	public byte btLevel
	{
		get
		{
			return (byte)(this.m_btLevel - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btLevel = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	/// <summary>
	/// The getter subtracts the same offset its setter added, giving 0 for a fresh instance.
	/// </summary>
	public float fAnimSpeed
	{
		get
		{
			return this.m_fAnimSpeed - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAnimSpeed = CDefine.ANTI_CHEAT_F + value;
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
	/// A second missile index held apart from iMissileIndex and iAfterMissile, with its own shifted
	/// field.
	/// </summary>
	public int iMissileIndex2
	{
		get
		{
			return this.m_iMissileIndex2 - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iMissileIndex2 = CDefine.ANTI_CHEAT_I + value;
		}
	}

	public int iAfterMissile
	{
		get
		{
			return this.m_iAfterMissile - CDefine.ANTI_CHEAT_I;
		}
		set
		{
			this.m_iAfterMissile = CDefine.ANTI_CHEAT_I + value;
		}
	}

	/// <summary>
	/// Byte-sized, so the count stored and returned lies in 0–255.
	/// </summary>
	public byte btMissileCount
	{
		get
		{
			return (byte)(this.m_btMissileCount - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btMissileCount = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	public float fMissileDelay
	{
		get
		{
			return this.m_fMissileDelay - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fMissileDelay = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fMissileDistance
	{
		get
		{
			return this.m_fMissileDistance - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fMissileDistance = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fSearchDistance
	{
		get
		{
			return this.m_fSearchDistance - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fSearchDistance = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fMotionDelay
	{
		get
		{
			return this.m_fMotionDelay - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fMotionDelay = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public byte btMotionCount
	{
		get
		{
			return (byte)(this.m_btMotionCount - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btMotionCount = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	public float fAttackInterval
	{
		get
		{
			return this.m_fAttackInterval - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttackInterval = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fAttackDistance
	{
		get
		{
			return this.m_fAttackDistance - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttackDistance = CDefine.ANTI_CHEAT_F + value;
		}
	}

	/// <summary>
	/// Like btMissileCount, limited to 0–255 by its byte type.
	/// </summary>
	public byte btAttackCount
	{
		get
		{
			return (byte)(this.m_btAttackCount - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btAttackCount = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	public float fAttackDelay
	{
		get
		{
			return this.m_fAttackDelay - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttackDelay = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fAttackAngle
	{
		get
		{
			return this.m_fAttackAngle - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttackAngle = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fAttackAddDamage
	{
		get
		{
			return this.m_fAttackAddDamage - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fAttackAddDamage = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public float fEffectScale
	{
		get
		{
			return this.m_fEffectScale - CDefine.ANTI_CHEAT_F;
		}
		set
		{
			this.m_fEffectScale = CDefine.ANTI_CHEAT_F + value;
		}
	}

	/// <summary>
	/// Per-level charge limit, separate from stSkillInfo.btSkillChargeMax; this class does not
	/// consult that field.
	/// </summary>
	public byte btChargeMax
	{
		get
		{
			return (byte)(this.m_btChargeMax - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btChargeMax = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}

	public byte btMotionLevel
	{
		get
		{
			return (byte)(this.m_btMotionLevel - CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			this.m_btMotionLevel = (byte)((int)CDefine.ANTI_CHEAT_BT + (int)value);
		}
	}
}
