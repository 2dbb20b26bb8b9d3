/*
 * Describes one purchasable shop product: display order, text, three parallel price strings with
 * their codes, event and icon data, and numeric amounts and prices. Each price string getter turns
 * null into an empty string and swaps backslashes for the won sign. Each number is stored offset
 * by CDefine.ANTI_CHEAT_I and recovered by its property, so an unset value reads as 0.
 */
using System;
using UnityEngine;

public class stShopPrice
{
	/// <summary>
	/// system is pinned to 0, so character, skin and notSale take 1, 2 and 3; reordering changes
	/// those values.
	/// </summary>
	public enum e_EtcType
	{
		system = 0,
		character,
		skin,
		notSale
	}

	public int iIndex;
	public e_EtcType eEtcType;

	public int iOrder;		// 샾 출력순서
	public string strName;

	public string strCaption;
	public string strItemPackSprite;

	/// <summary>
	/// This is a public backing field, so reading it directly skips the won-sign conversion done by
	/// strPriceMoney.
	/// </summary>
	public string m_strPriceMoney;
	public string strPriceMoney
	{
		set { m_strPriceMoney= value; }
		get 
		{
			// Null and empty both yield string.Empty, so callers need no null check; otherwise
			// every backslash becomes ￦, e.g. \1,100 reads as ￦1,100.
			if( string.IsNullOrEmpty( m_strPriceMoney) == true)
				return string.Empty;
			return m_strPriceMoney.Replace( '\\', '￦');
		}
	}

	public string strPriceCode;
	public string strSkuCode;

	public string m_strPriceMoneyPayRaiz;
	public string strPriceMoneyPayRaiz
	{
		set { m_strPriceMoneyPayRaiz= value; }
		get 
		{
			if( string.IsNullOrEmpty( m_strPriceMoneyPayRaiz) == true)
				return string.Empty;
			return m_strPriceMoneyPayRaiz.Replace( '\\', '￦');
		}
	}
	public string strPriceCodePayRaiz;
	public string strSkuCodePayRaiz;

	/// <summary>
	/// Unlike the other two price variants, the Kor variant has a price code but no SKU field.
	/// </summary>
	public string m_strPriceMoneyKor;
	public string strPriceMoneyKor
	{
		set { m_strPriceMoneyKor= value; }
		get 
		{
			if( string.IsNullOrEmpty( m_strPriceMoneyKor) == true)
				return string.Empty;
			return m_strPriceMoneyKor.Replace( '\\', '￦');
		}
	}
	public string strPriceCodeKor;

	public e_EventType eItemEvent;
	public string strIcon;
	public string strOption;

	public short sMaxLevel;
	public bool bDisplay;

	public int iCodeName;
	public int iCodeCaption;
	public int iCodeOption;

	public bool bOneItem;
	#region "상점 세팅 정보 사용"
	#region "캐시 금액!!"
	/// <summary>
	/// In the default unchecked context, int addition and subtraction wrap, so the round trip
	/// returns the value that was set even near the int limits.
	/// </summary>
	private int m_iCount = CDefine.ANTI_CHEAT_I;
	public int iCount{ get{ return m_iCount - CDefine.ANTI_CHEAT_I;}set{m_iCount = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iBonus = CDefine.ANTI_CHEAT_I;
	public int iBonus{ get{ return m_iBonus - CDefine.ANTI_CHEAT_I;}set{m_iBonus = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iTotal = CDefine.ANTI_CHEAT_I;
	/// <summary>
	/// iTotal is stored on its own and is not derived from iCount and iBonus, so setting those
	/// leaves it unchanged.
	/// </summary>
	public int iTotal{ get{ return m_iTotal - CDefine.ANTI_CHEAT_I;}set{m_iTotal = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iBonusNaver = CDefine.ANTI_CHEAT_I;
	public int iBonusNaver{ get{ return m_iBonusNaver - CDefine.ANTI_CHEAT_I;}set{m_iBonusNaver = CDefine.ANTI_CHEAT_I + value;}}
	#endregion

	private int m_iPresentPoint = CDefine.ANTI_CHEAT_I;
	public int iPresentPoint{ get{ return m_iPresentPoint - CDefine.ANTI_CHEAT_I;}set{m_iPresentPoint = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iPricePoint = CDefine.ANTI_CHEAT_I;
	public int iPricePoint{ get{ return m_iPricePoint - CDefine.ANTI_CHEAT_I;}set{m_iPricePoint = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iPriceGold = CDefine.ANTI_CHEAT_I;
	public int iPriceGold{ get{ return m_iPriceGold - CDefine.ANTI_CHEAT_I;}set{m_iPriceGold = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iPriceCash = CDefine.ANTI_CHEAT_I;
	public int iPriceCash{ get{ return m_iPriceCash - CDefine.ANTI_CHEAT_I;}set{m_iPriceCash = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iSalePoint = CDefine.ANTI_CHEAT_I;
	public int iSalePoint{ get{ return m_iSalePoint - CDefine.ANTI_CHEAT_I;}set{m_iSalePoint = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iSaleGold = CDefine.ANTI_CHEAT_I;
	public int iSaleGold{ get{ return m_iSaleGold - CDefine.ANTI_CHEAT_I;}set{m_iSaleGold = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iSaleCash = CDefine.ANTI_CHEAT_I;
	public int iSaleCash{ get{ return m_iSaleCash - CDefine.ANTI_CHEAT_I;}set{m_iSaleCash = CDefine.ANTI_CHEAT_I + value;}}

	private int m_iPriceKCoin = CDefine.ANTI_CHEAT_I;
	public int iPriceKCoin{ get{ return m_iPriceKCoin - CDefine.ANTI_CHEAT_I;}set{m_iPriceKCoin = CDefine.ANTI_CHEAT_I + value;}}
	#endregion
}
