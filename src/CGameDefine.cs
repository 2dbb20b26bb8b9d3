/*
 * Holds game data records: drop sets and their entries, relics, item groups, drop items, potions,
 * runes and rune options, materials, etc items, parts, equipment, character part pieces and
 * equipment upgrade materials. Most numeric members are properties whose private backing field
 * stores the value plus a constant from CDefine: ANTI_CHEAT_I for int, ANTI_CHEAT_F for float,
 * ANTI_CHEAT_BT for byte and ANTI_CHEAT_S for short. The setter adds the constant and the getter
 * subtracts it, so callers see the plain value. Each backing field starts at the constant itself,
 * so an unset property reads as zero. Strings, enums, lists and the remaining fields are public
 * and stored as they are. The only behavior beyond storage is stDropSet.GetViewDropSet, which
 * builds and caches a duplicate-free list of item indices from a set's entries.
 */
using UnityEngine;
using System.Collections.Generic;

#region 드랍셋
/// <summary>
/// Groups drop entries under one index. iIndex, iCondition and btMapType are plain public fields,
/// unlike the offset-encoded properties used elsewhere in this file.
/// </summary>
public class stDropSet
{
    public int iIndex;
    public int iCondition;
    public byte btMapType;
    public List<stDropSetItem> lstDropItemSet = new List<stDropSetItem>();

    /// <summary>
    /// Cache filled by GetViewDropSet. It stays empty until a call finds at least one entry in
    /// lstDropItemSet.
    /// </summary>
    private List<int> lstViewDropSet = new List<int>();
    /// <summary>
    /// Returns the distinct iDropItem values of lstDropItemSet in first-seen order; for example,
    /// entries with items 3, 5, 3 give [3, 5]. After a non-empty build the list is reused, so
    /// entries added to lstDropItemSet later do not appear. With no entries the cache stays empty
    /// and the loop runs again on each call. The cached list itself is returned, so a caller that
    /// edits it changes later results.
    /// </summary>
    public List<int> GetViewDropSet()
    {
        if (lstViewDropSet.Count == 0)
        {
            for (int i = 0; i < lstDropItemSet.Count; i++)
            {
                // Exists scans everything added so far, which keeps duplicates out at a cost that
                // grows with the square of the entry count.
                if (!lstViewDropSet.Exists(value => lstDropItemSet[i].iDropItem == value))
                {
                    lstViewDropSet.Add(lstDropItemSet[i].iDropItem);
                }
            }
        }

        return lstViewDropSet;
    }
}

/// <summary>
/// One entry of a drop set. Every member is offset-encoded, and iDropItem is the value
/// GetViewDropSet collects.
/// </summary>
public class stDropSetItem
{
    /// <summary>
    /// Starting at the constant makes the getter read 0 before any set.
    /// </summary>
    int m_iDropItem = CDefine.ANTI_CHEAT_I;
    public int iDropItem
    {
        // Subtracting the constant undoes the setter: setting 7 stores ANTI_CHEAT_I + 7, and
        // reading returns 7. In C#'s default unchecked context the int sum wraps on overflow and
        // the subtraction wraps back, so the round trip still holds.
        get { return m_iDropItem - CDefine.ANTI_CHEAT_I; }
        set { m_iDropItem = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iDropPercent = CDefine.ANTI_CHEAT_I;
    public int iDropPercent
    {
        get { return m_iDropPercent - CDefine.ANTI_CHEAT_I; }
        set { m_iDropPercent = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iDropMin = CDefine.ANTI_CHEAT_I;
    public int iDropMin
    {
        get { return m_iDropMin - CDefine.ANTI_CHEAT_I; }
        set { m_iDropMin = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iDropMax = CDefine.ANTI_CHEAT_I;
    public int iDropMax
    {
        get { return m_iDropMax - CDefine.ANTI_CHEAT_I; }
        set { m_iDropMax = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region Relic
/// <summary>
/// Relic data. Display strings, the option type with its three float values, the cool time and the
/// grade are stored directly. Index, code and price integers go through the offset properties.
/// </summary>
public class stRelicInfo
{
    public string strName;
    public string strIcon;
    public string strOption;
    public string strExplain;
    public CItem.e_OptionType eOption;

    public float fOptionValue1;
    public float fOptionValue2;
    public float fOptionValue3;

    public float fCoolTime;
    public byte btGrade;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCodeName = CDefine.ANTI_CHEAT_I;
    public int iCodeName
    {
        get { return m_iCodeName - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeName = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCodeOption = CDefine.ANTI_CHEAT_I;
    public int iCodeOption
    {
        get { return m_iCodeOption - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeOption = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCodeExplain = CDefine.ANTI_CHEAT_I;
    public int iCodeExplain
    {
        get { return m_iCodeExplain - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeExplain = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region Item Group
/// <summary>
/// Item group data. lstItem holds plain int entries and is not offset-encoded, while the index,
/// name code, price, option code and explain code are.
/// </summary>
public class stGroupInfo
{
    public string strName;
    public string strIcon;
    public string strOption;
    public string strExplain;
    public byte btGrade;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCodeName = CDefine.ANTI_CHEAT_I;
    public int iCodeName
    {
        get { return m_iCodeName - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeName = CDefine.ANTI_CHEAT_I + value; }
    }

    public List<int> lstItem = new List<int>();

    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCodeOption = CDefine.ANTI_CHEAT_I;
    public int iCodeOption
    {
        get { return m_iCodeOption - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeOption = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCodeExplain = CDefine.ANTI_CHEAT_I;
    public int iCodeExplain
    {
        get { return m_iCodeExplain - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeExplain = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 드랍아이템 테이블
/// <summary>
/// Drop item data. The condition, type and model name are stored directly, and every numeric value,
/// including the byte grade and the float sizes and times, is offset-encoded.
/// </summary>
public class stDropItem
{
    public enum e_DropCondition
    {
        none,
        die,
        damage,
    }

    public enum e_ItemType
    {
        none,
        upgrade,//강화
        gold,
        fever,
        recoverHp,
        ruby,
        etc,

        /// <summary>
        /// pit is pinned at 99, so it does not continue the sequence after etc, which is 6. Any
        /// stored number cast to this enum must be 99 to mean pit.
        /// </summary>
        pit = 99,
    }

    public enum e_ItemSection
    {
        dropitem,
    }

    public e_DropCondition eCondition;
    public e_ItemType eType;
    public string strModel;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iMonsterIndex = CDefine.ANTI_CHEAT_I;
    public int iMonsterIndex
    {
        get { return m_iMonsterIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iMonsterIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Byte members use ANTI_CHEAT_BT. Both casts wrap modulo 256: setting v stores (BT + v) mod
    /// 256, and reading computes that minus BT mod 256, which gives v back for every byte value.
    /// </summary>
    byte m_btGrade = CDefine.ANTI_CHEAT_BT;
    public byte btGrade
    {
        get { return (byte)(m_btGrade - CDefine.ANTI_CHEAT_BT); }
        set { m_btGrade = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    int m_iPercent = CDefine.ANTI_CHEAT_I;
    public int iPercent
    {
        get { return m_iPercent - CDefine.ANTI_CHEAT_I; }
        set { m_iPercent = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Float members use ANTI_CHEAT_F in the same add-on-set, subtract-on-get way, and an unset one
    /// reads as zero.
    /// </summary>
    float m_fModelSize = CDefine.ANTI_CHEAT_F;
    public float fModelSize
    {
        get { return m_fModelSize - CDefine.ANTI_CHEAT_F; }
        set { m_fModelSize = CDefine.ANTI_CHEAT_F + value; }
    }

    float m_fShadowSize = CDefine.ANTI_CHEAT_F;
    public float fShadowSize
    {
        get { return m_fShadowSize - CDefine.ANTI_CHEAT_F; }
        set { m_fShadowSize = CDefine.ANTI_CHEAT_F + value; }
    }

    int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    float m_fFeverTime = CDefine.ANTI_CHEAT_F;
    public float fFeverTime
    {
        get { return m_fFeverTime - CDefine.ANTI_CHEAT_F; }
        set { m_fFeverTime = CDefine.ANTI_CHEAT_F + value; }
    }

    float m_fRecoverHp = CDefine.ANTI_CHEAT_F;
    public float fRecoverHp
    {
        get { return m_fRecoverHp - CDefine.ANTI_CHEAT_F; }
        set { m_fRecoverHp = CDefine.ANTI_CHEAT_F + value; }
    }

    float m_fRecoverTime = CDefine.ANTI_CHEAT_F;
    public float fRecoverTime
    {
        get { return m_fRecoverTime - CDefine.ANTI_CHEAT_F; }
        set { m_fRecoverTime = CDefine.ANTI_CHEAT_F + value; }
    }

    int m_iEventIndex = CDefine.ANTI_CHEAT_I;
    public int iEventIndex
    {
        get { return m_iEventIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iEventIndex = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 포션 테이블
/// <summary>
/// Potion data. eType chooses the effect, and fValue, fTime and iItemCode are offset-encoded like
/// the other numeric members.
/// </summary>
public class stPotion
{
    public enum e_PotionType
    {
        recovery,
        speed,
        fever,
        coolreset,
        cooldown,
        critical,
        defenceup,
        attackup,
    }

    public e_PotionType eType;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    float m_fValue = CDefine.ANTI_CHEAT_F;
    public float fValue
    {
        get { return m_fValue - CDefine.ANTI_CHEAT_F; }
        set { m_fValue = CDefine.ANTI_CHEAT_F + value; }
    }

    float m_fTime = CDefine.ANTI_CHEAT_F;
    public float fTime
    {
        get { return m_fTime - CDefine.ANTI_CHEAT_F; }
        set { m_fTime = CDefine.ANTI_CHEAT_F + value; }
    }

    int m_iItemCode = CDefine.ANTI_CHEAT_I;
    public int iItemCode
    {
        get { return m_iItemCode - CDefine.ANTI_CHEAT_I; }
        set { m_iItemCode = CDefine.ANTI_CHEAT_I + value; }
    }

}
#endregion

#region 룬 정보
/// <summary>
/// Rune data. iCodeName, iCodeOption and iCodeExplain are plain public ints here, while the index,
/// price, upgrade state, experience and price values are offset-encoded.
/// </summary>
public class stRuneInfo
{
    public string strName;
    public CItem.e_ItemPart ePart;
    public CItem.e_Grade eGrade;
    public string strIcon;
    public string strExplain;
    public int iCodeName;
    public int iCodeOption;
    public int iCodeExplain;

    /// <summary>
    /// A rune can carry several options, each with its own type, text, value and option code.
    /// </summary>
    public List<stRuneOption> lstRuneOption = new List<stRuneOption>();

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// The upgrade state is a float and uses ANTI_CHEAT_F, unlike the int experience and price
    /// values below it.
    /// </summary>
    float m_fUpgradeState = CDefine.ANTI_CHEAT_F;
    public float fUpgradeState
    {
        get { return m_fUpgradeState - CDefine.ANTI_CHEAT_F; }
        set { m_fUpgradeState = CDefine.ANTI_CHEAT_F + value; }
    }

    int m_iLevelExp = CDefine.ANTI_CHEAT_I;
    public int iLevelExp
    {
        get { return m_iLevelExp - CDefine.ANTI_CHEAT_I; }
        set { m_iLevelExp = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iUseExp = CDefine.ANTI_CHEAT_I;
    public int iUseExp
    {
        get { return m_iUseExp - CDefine.ANTI_CHEAT_I; }
        set { m_iUseExp = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iUpgradePrice = CDefine.ANTI_CHEAT_I;
    public int iUpgradePrice
    {
        get { return m_iUpgradePrice - CDefine.ANTI_CHEAT_I; }
        set { m_iUpgradePrice = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iMixPrice = CDefine.ANTI_CHEAT_I;
    public int iMixPrice
    {
        get { return m_iMixPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iMixPrice = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 룬 옵션
/// <summary>
/// One rune option: the type and text are stored directly, and the float value and int option code
/// are offset-encoded.
/// </summary>
public class stRuneOption
{
    public CItem.e_OptionType eType;
    public string strOption;

    float m_fValue = CDefine.ANTI_CHEAT_F;
    public float fValue
    {
        get { return m_fValue - CDefine.ANTI_CHEAT_F; }
        set { m_fValue = CDefine.ANTI_CHEAT_F + value; }
    }

    int m_iCodeOption = CDefine.ANTI_CHEAT_I;
    public int iCodeOption
    {
        get { return m_iCodeOption - CDefine.ANTI_CHEAT_I; }
        set { m_iCodeOption = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 재료 아이템 정보
/// <summary>
/// Material item data. The name, codes, texts, group and grade are plain fields, and the index,
/// sell price and cash price are offset-encoded.
/// </summary>
public class stMaterialInfo
{
    public string strName;
    public int iCodeName;
    public int iCodeOption;
    public int iCodeExplain;
    public string strIcon;
    public string strOption;
    public string strExplain;
    public byte btGroup;
    public byte btGrade;
    
    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    
    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iBuyCash = CDefine.ANTI_CHEAT_I;
    public int iBuyCash
    {
        get { return m_iBuyCash - CDefine.ANTI_CHEAT_I; }
        set { m_iBuyCash = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 기타 아이템 정보
/// <summary>
/// Etc item data. eSubType classifies the item, and btEtcType, fEtcValue and iEtcTime each go
/// through their own offset constant.
/// </summary>
public class stEtcInfo
{
    public enum e_SubType
    {
        etc,
        potion,
        inven_gacha,
        food,
        /// <summary>
        /// max comes after the last real subtype, so its numeric value equals the number of entries
        /// before it, 4.
        /// </summary>
        max,
    }


    public string strName;
    public int iCodeName;
    public int iCodeOption;
    public int iCodeExplain;
    public string strIcon;
    public string strOption;
    public string strExplain;
    public e_SubType eSubType;
    public byte btGrade;
    public byte btGroup;
    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Uses the byte constant with the same wrap-around round trip as the other byte members.
    /// </summary>
    byte m_btEtcType = CDefine.ANTI_CHEAT_BT;
    public byte btEtcType
    {
        get { return (byte)(m_btEtcType - CDefine.ANTI_CHEAT_BT); }
        set { m_btEtcType = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }
    
    float m_fEtcValue = CDefine.ANTI_CHEAT_F;
    public float fEtcValue
    {
        get { return m_fEtcValue - CDefine.ANTI_CHEAT_F; }
        set { m_fEtcValue = CDefine.ANTI_CHEAT_F + value; }
    }
    
    /// <summary>
    /// Unlike the float time members in other records, this time is an int and uses ANTI_CHEAT_I.
    /// </summary>
    int m_iEtcTime = CDefine.ANTI_CHEAT_I;
    public int iEtcTime
    {
        get { return m_iEtcTime - CDefine.ANTI_CHEAT_I; }
        set { m_iEtcTime = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 파츠 아이템 정보
/// <summary>
/// Part item data. The character index and grade are plain fields, and only the index and sell
/// price are offset-encoded.
/// </summary>
public class stPartInfo
{
    public string strName;
    public int iCodeName;
    public int iCodeOption;
    public int iCodeExplain;
    public string strIcon;
    public string strOption;
    public string strExplain;
    public int iCharacterIndex;
    public byte btGrade;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    
    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 장비 아이템 정보
/// <summary>
/// Equipment data. The part, names and text codes are stored directly, and the index, character,
/// maximum level and two float values are offset-encoded.
/// </summary>
public class stEquipInfo
{
	public enum e_EtcType
	{
		system = 0,
		character,
		skin
	}

    public CItem.e_ItemPart eItemPart;
    public string strName;
    public string strCaption;
    public string strOption;
    public string strIcon;
    public int iCodeName;
    public int iCodeCaption;
    public int iCodeOption;
    public int iCodeEquipName;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iCharacter = CDefine.ANTI_CHEAT_I;
    public int iCharacter
    {
        get { return m_iCharacter - CDefine.ANTI_CHEAT_I; }
        set { m_iCharacter = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Short members use ANTI_CHEAT_S. The casts wrap within 16 bits, so setting v and reading it
    /// back returns v for every short value.
    /// </summary>
    short m_sMaxLevel = CDefine.ANTI_CHEAT_S;
    public short sMaxLevel
    {
        get { return (short)(m_sMaxLevel - CDefine.ANTI_CHEAT_S); }
        set { m_sMaxLevel = (short)(CDefine.ANTI_CHEAT_S + value); }
    }

    float m_fValue1 = CDefine.ANTI_CHEAT_F;
    public float fValue1
    {
        get { return m_fValue1 - CDefine.ANTI_CHEAT_F; }
        set { m_fValue1 = CDefine.ANTI_CHEAT_F + value; }
    }

    float m_fValue2 = CDefine.ANTI_CHEAT_F;
    public float fValue2
    {
        get { return m_fValue2 - CDefine.ANTI_CHEAT_F; }
        set { m_fValue2 = CDefine.ANTI_CHEAT_F + value; }
    }
}
#endregion

#region 캐릭터 파츠 조각 정보
/// <summary>
/// Data for a piece of a character part. It is plain apart from the offset-encoded index and sell
/// price, and it records both the character index and the character part it belongs to.
/// </summary>
public class stItemChaInfo
{
    public string strName;
    public int iCodeName;
    public int iCodeOption;
    public int iCodeExplain;
    public string strIcon;
    public string strOption;
    public string strExplain;
    public int iCharacterIndex;
    public int iCharacterPart;
    public byte btGrade;

    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iSellPrice = CDefine.ANTI_CHEAT_I;
    public int iSellPrice
    {
        get { return m_iSellPrice - CDefine.ANTI_CHEAT_I; }
        set { m_iSellPrice = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion

#region 강화구 재료 정보
/// <summary>
/// Upgrade material requirements per level: a material index and a count for each of four slots,
/// weapon, armor, glove and shoes.
/// </summary>
public class stEquipMaterial
{
    /// <summary>
    /// These backing fields are public, so reading one directly gives the stored sum with the
    /// constant added. Use the matching property to get the plain value.
    /// </summary>
    public int m_iMaterialWeapon = CDefine.ANTI_CHEAT_I;
    public int m_iMaterialArmor = CDefine.ANTI_CHEAT_I;
    public int m_iMaterialGlove = CDefine.ANTI_CHEAT_I;
    public int m_iMaterialShoes = CDefine.ANTI_CHEAT_I;
    public int m_iCountWeapon = CDefine.ANTI_CHEAT_I;
    public int m_iCountArmor = CDefine.ANTI_CHEAT_I;
    public int m_iCountGlove = CDefine.ANTI_CHEAT_I;
    public int m_iCountShoes = CDefine.ANTI_CHEAT_I;

    /// <summary>
    /// The level is kept private and encoded like the other short members.
    /// </summary>
    short m_sLevel = CDefine.ANTI_CHEAT_S;
    public short sLevel
    {
        get { return (short)(m_sLevel - CDefine.ANTI_CHEAT_S); }
        set { m_sLevel = (short)(CDefine.ANTI_CHEAT_S + value); }
    }

    /// <summary>
    /// Like the other properties below it, this decodes a public backing field: setting it stores
    /// the constant plus the value, and reading subtracts the constant again.
    /// </summary>
    public int iMaterialWeapon
    {
        get { return m_iMaterialWeapon - CDefine.ANTI_CHEAT_I; }
        set { m_iMaterialWeapon = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iMaterialArmor
    {
        get { return m_iMaterialArmor - CDefine.ANTI_CHEAT_I; }
        set { m_iMaterialArmor = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iMaterialGlove
    {
        get { return m_iMaterialGlove - CDefine.ANTI_CHEAT_I; }
        set { m_iMaterialGlove = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iMaterialShoes
    {
        get { return m_iMaterialShoes - CDefine.ANTI_CHEAT_I; }
        set { m_iMaterialShoes = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// The count properties pair with the material properties slot by slot; iCountWeapon goes with
    /// iMaterialWeapon, and so on.
    /// </summary>
    public int iCountWeapon
    {
        get { return m_iCountWeapon - CDefine.ANTI_CHEAT_I; }
        set { m_iCountWeapon = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iCountArmor
    {
        get { return m_iCountArmor - CDefine.ANTI_CHEAT_I; }
        set { m_iCountArmor = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iCountGlove
    {
        get { return m_iCountGlove - CDefine.ANTI_CHEAT_I; }
        set { m_iCountGlove = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iCountShoes
    {
        get { return m_iCountShoes - CDefine.ANTI_CHEAT_I; }
        set { m_iCountShoes = CDefine.ANTI_CHEAT_I + value; }
    }
}
#endregion
