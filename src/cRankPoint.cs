/// <summary>
/// Describes one rank-point entry by index and point type. Level, point and gold are each stored as
/// a constant plus the value. The byte casts wrap modulo 256 on both set and get, so byte values
/// round-trip exactly.
/// </summary>
public class cRankPoint
{
	public enum e_PointType
	{
		none = 0,
		ability,
		gender,
		special,

		max,
	}

	public int									iIndex;
	public e_PointType							ePointType;
	private byte								m_btLevel = CDefine.ANTI_CHEAT_BT;
	public byte									btLevel	{ get { return (byte)(m_btLevel - CDefine.ANTI_CHEAT_BT); }	set { m_btLevel = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
	private byte								m_btPoint = CDefine.ANTI_CHEAT_BT;
	public byte									btPoint	{ get { return (byte)(m_btPoint - CDefine.ANTI_CHEAT_BT); }	set { m_btPoint = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
	private int									m_iGold = CDefine.ANTI_CHEAT_I;
	public int									iGold	{ get { return m_iGold - CDefine.ANTI_CHEAT_I; }			set { m_iGold = CDefine.ANTI_CHEAT_I + value; } }
}
