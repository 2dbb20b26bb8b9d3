/*
 * Holds one option type's costs and value, each stored shifted by a constant, plus a weight list
 * that GetPercent reads as cumulative ranges.
 */
using System.Collections.Generic;

public class cPotential
{
	public CItem.e_OptionType				eType;

	/// <summary>
	/// Every property here follows this pattern: the field starts at the constant, so an unset
	/// property reads 0, and the setter adds the constant that the getter subtracts.
	/// </summary>
	private int m_iIndex = CDefine.ANTI_CHEAT_I;
	public int iIndex
	{
		get
		{
			return (m_iIndex - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iIndex = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iNeedExp = CDefine.ANTI_CHEAT_I;
	public int iNeedExp
	{
		get
		{
			return (m_iNeedExp - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iNeedExp = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iNeedPart = CDefine.ANTI_CHEAT_I;
	public int iNeedPart
	{
		get
		{
			return (m_iNeedPart - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iNeedPart = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iNeedStar = CDefine.ANTI_CHEAT_I;
	public int iNeedStar
	{
		get
		{
			return (m_iNeedStar - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iNeedStar = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iNeedMaterial = CDefine.ANTI_CHEAT_I;
	public int iNeedMaterial
	{
		get
		{
			return (m_iNeedMaterial - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iNeedMaterial = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iNeedGold = CDefine.ANTI_CHEAT_I;
	public int iNeedGold
	{
		get
		{
			return (m_iNeedGold - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iNeedGold = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private float m_fValue = CDefine.ANTI_CHEAT_F;
	public float fValue
	{
		get
		{
			return (m_fValue - CDefine.ANTI_CHEAT_F);
		}
		set
		{
			m_fValue = CDefine.ANTI_CHEAT_F + value;
		}
	}

	public List<float>						lstPercent = new List<float>();

	/// <summary>
	/// Returns the first index whose running total reaches fPercent. With {10, 30, 60} and 25, the
	/// totals are 10 and then 40, so it returns 1. An empty list or a value above the sum returns
	/// 0.
	/// </summary>
	public byte GetPercent(float fPercent)
	{
		float fPercentPlus = 0;
		for (byte i = 0; i < lstPercent.Count; ++i)
		{
			fPercentPlus += lstPercent[i];

			if (fPercent <= fPercentPlus) return i;
		}

		return 0;
	}
}
