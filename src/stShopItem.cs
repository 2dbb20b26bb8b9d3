/*
 * Holds one shop entry's item, text codes, daily limit and price type. Prices, item index and item
 * count are stored offset by CDefine.ANTI_CHEAT_I and restored by their getters.
 */
using UnityEngine;

public class stShopItem
{
	public int iIndex;
	public int m_iItemIndex;
	public int m_iItemCount;
	public string strName;
	public string strExplain;
	public int iNameCode;
	public int iExplainCode;
	public byte btDailyLimit;
	public bool bDisplay;
	public e_PriceType ePriceType;

	#region "상점 세팅 정보 사용"
	/// <summary>
	/// Starts at the offset, so an unset price reads 0; setting 300 stores ANTI_CHEAT_I + 300, and
	/// reading returns 300.
	/// </summary>
	private int m_iPriceCash = CDefine.ANTI_CHEAT_I;
	public int iPriceCash{ get{ return m_iPriceCash - CDefine.ANTI_CHEAT_I;}set{m_iPriceCash = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iPriceGold = CDefine.ANTI_CHEAT_I;
	public int iPriceGold{ get{ return m_iPriceGold - CDefine.ANTI_CHEAT_I;}set{m_iPriceGold = CDefine.ANTI_CHEAT_I + value;}}
	#region "아이템을 제어한다"
	/// <summary>
	/// These wrap the public m_ fields above, so code writing those fields directly must add the
	/// offset itself.
	/// </summary>
	public int iItemIndex{ get{ return m_iItemIndex - CDefine.ANTI_CHEAT_I;}set{m_iItemIndex = CDefine.ANTI_CHEAT_I + value;}}
	public int iItemCount{ get{ return m_iItemCount - CDefine.ANTI_CHEAT_I;}set{m_iItemCount = CDefine.ANTI_CHEAT_I + value;}}
	#endregion
	#endregion
}
