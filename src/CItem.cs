/*
 * Describes one inventory item: its type, count, grade and, depending on the type, a copy of the
 * matching info record fetched from the item control. The value constructor picks the lookup by
 * e_Type, then fills iInfoIndex and eGrade from that record. For runes it may also take a new item
 * index from the user info. The count is stored offset by a constant and read back through
 * iItemCount, and GetSort maps types to a display order.
 */
using UnityEngine;

public class CItem
{
    public enum e_Type
    {
        rune,
        material,
        etc,
        part,
        relic,
        character,
        /// <summary>
        /// group and max carry explicit values, so they do not follow on from character; GetSort
        /// maps group to 6 and any value it does not list, including max, to 99.
        /// </summary>
        group = 9,

        max = 99
    }

    public enum e_Attribute
    {
        none,

        fire,
        water,
        earth,
        wind,
        holy,
        dark,
        dual,
    }

    public enum e_Grade
    {
        /// <summary>
        /// Grade values follow declaration order from none = 0, so the byte grades cast in the
        /// constructor map 1 to d, 6 to ss and 8 to xx.
        /// </summary>
        none,

        d,
        c,
        b,
        a,
        s,
        ss,

        x,
        xx,

        max,
    }

    public enum e_OptionType
    {
        none,

        attackUp,
        attackIncrease,
        attackSpeedIncrease,
        criticalPercentIncrease,
        criticalAttackIncrease,
        skillAttackUp,
        skillAttackIncrease,
        skillCoolTimeReduce,
        allAttackUp,
        allAttackIncrease,
        defenceUp,
        defenceIncrease,
        meleeDamageReduce,
        rangeDamageReduce,
        hpUp,
        hpIncrease,
        hpBlood,
        recoveryHP,
        moveSpeedIncrease,
        stateTimeReduce,

        avoidDistanceIncrease,
        avoidCoolTimeReduce,
        damageReflect,

        attackPerAttackUp,
        attackPerDeffenceUp,
        attackPerShield,
        attackPerFever,

        hitPerAttackUp,
        hitPerDeffenceUp,
        hitPerShield,
        hitPerFever,
        avoidPercent,

        avoidPerDamageReduce,
        rageMaxiumReduce,
        attackPerDotDamage,
    }

    public enum e_BuffType
    {
        none,

        AttackUp,
        DeffenceUp,
        Shield,
        Fever,
    }

    public enum e_ItemPart
    {
        none,

        weapon,
        armor,
        glove,
        shoes,

        max,
    }

    public int iItemIndex;
    public e_Type eItemType;
    public stRuneInfo sRuneInfo;
    public stMaterialInfo sMaterialInfo;
    public stEtcInfo sEtcInfo;
    public stPartInfo sPartInfo;
    public stRelicInfo sRelicInfo;
    public int iInfoIndex;
    public int iRuneExp;
    public byte btRuneLevel;
    /// <summary>
    /// Holds the count plus CDefine.ANTI_CHEAT_I rather than the count itself; this initializer
    /// makes a default-constructed item read as count 0 through iItemCount.
    /// </summary>
    int m_iItemCount = CDefine.ANTI_CHEAT_I;
    public int iUseCount;

    public e_Grade eGrade;
    public bool bEquipRune;

    public CItem()
    {

    }

    /// <summary>
    /// For rune items _iItemIndex is the rune info key when _iInfoIndex is 0; for the other types
    /// the switch handles, _iItemIndex is both the item index and the info index.
    /// </summary>
    public CItem(int _iItemIndex, e_Type _eItemType, int _iItemCount, int _iInfoIndex=0, int _iRuneExp=0, byte _btRuneLevel=0, bool _bEquipRune=false)
    {
        iItemIndex = _iItemIndex;
        eItemType = _eItemType;
        // Set before the switch, so the count is stored for every type, including character and
        // group, which the switch leaves without info record, grade or info index.
        iItemCount = _iItemCount;

        CItemControl itemcontrol = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        switch (eItemType)
        {
            case e_Type.rune:

                // With no info index the passed item index is the rune info key, and the item gets
                // a fresh index from CreateCoreIndex, so each such call takes a new index; with an
                // info index the passed item index is kept.
                if( _iInfoIndex == 0 )
                {
                    sRuneInfo = itemcontrol.GetRuneInfo(_iItemIndex);
                    iItemIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.CreateCoreIndex();
                }
                else
                {
                    sRuneInfo = itemcontrol.GetRuneInfo(_iInfoIndex);
                }
                // Taken from the looked-up record, so it holds the record's own index rather than
                // the argument.
                iInfoIndex = sRuneInfo.iIndex;
                iRuneExp = _iRuneExp;
                btRuneLevel = _btRuneLevel;
                bEquipRune = _bEquipRune;

                eGrade = sRuneInfo.eGrade;
                break;
            case e_Type.material:
                sMaterialInfo = itemcontrol.GetMaterialInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;

                eGrade = (e_Grade)sMaterialInfo.btGrade;
                break;
            case e_Type.etc:
                sEtcInfo = itemcontrol.GetEtcInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;

                eGrade = (e_Grade)sEtcInfo.btGrade;
                break;
            case e_Type.part:
                sPartInfo = itemcontrol.GetPartInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sPartInfo.btGrade;
                break;
            case e_Type.relic:
                sRelicInfo = itemcontrol.GetRelicInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sRelicInfo.btGrade;
                break;
        }
    }

    /// <summary>
    /// Reads and writes go through the offset: setting 5 stores ANTI_CHEAT_I + 5 and reading
    /// subtracts it again, so the backing field never holds the plain count.
    /// </summary>
    public int iItemCount
    {
        get { return m_iItemCount - CDefine.ANTI_CHEAT_I; }
        set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Returns a sort rank, etc first (0) and group last (6) among the listed types; unlisted
    /// values such as max get 99 and sort after all of them.
    /// </summary>
    public static int GetSort(e_Type _eType)
    {
        switch( _eType )
        {
            case e_Type.etc: return 0;
            case e_Type.material: return 1;
            case e_Type.part: return 2;
            case e_Type.rune: return 3;
            case e_Type.relic: return 4;
            case e_Type.character: return 5;
            case e_Type.group: return 6;
        }

        return 99;
    }
}
