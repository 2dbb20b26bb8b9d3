/// <summary>
/// Holds one tournament row: an item grade plus index, count, minimum and maximum power, two linked
/// item indexes and a name code. Every int property stores its value with a constant added and
/// subtracts it on read. Each field starts at that constant, so a fresh instance reports 0 for all
/// of them. Int addition wraps rather than throwing unless checked arithmetic is on, and the
/// subtraction undoes the wrap.
/// </summary>
public class cTournament
{
	public CItem.e_Grade					eGrade;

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

	private int m_iCount = CDefine.ANTI_CHEAT_I;
	public int iCount
	{
		get
		{
			return (m_iCount - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iCount = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iPowerMin = CDefine.ANTI_CHEAT_I;
	public int iPowerMin
	{
		get
		{
			return (m_iPowerMin - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iPowerMin = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iPowerMax = CDefine.ANTI_CHEAT_I;
	public int iPowerMax
	{
		get
		{
			return (m_iPowerMax - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iPowerMax = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iLinkItemFirst = CDefine.ANTI_CHEAT_I;
	public int iLinkItemFirst
	{
		get
		{
			return (m_iLinkItemFirst - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iLinkItemFirst = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iLinkItemNormal = CDefine.ANTI_CHEAT_I;
	public int iLinkItemNormal
	{
		get
		{
			return (m_iLinkItemNormal - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iLinkItemNormal = CDefine.ANTI_CHEAT_I + value;
		}
	}

	private int m_iCodeName = CDefine.ANTI_CHEAT_I;
	public int iCodeName
	{
		get
		{
			return (m_iCodeName - CDefine.ANTI_CHEAT_I);
		}
		set
		{
			m_iCodeName = CDefine.ANTI_CHEAT_I + value;
		}
	}
}
