/*
 * Defines records for login events, daily rewards, event details, event rewards and event entries.
 * Most numeric fields sit behind properties whose backing field stores the value plus a CDefine
 * offset constant, and each getter subtracts that same constant. Callers therefore see the plain
 * value, and a new instance reads 0. Names, texts, code numbers and dates are plain fields.
 */
using UnityEngine;
using System;

public class stLoginEvent
{
    int m_iIndex = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// The backing field starts at CDefine.ANTI_CHEAT_I, so an unset iIndex reads 0. In C#'s
    /// default unchecked context, int addition and subtraction wrap, so any value that is set reads
    /// back unchanged.
    /// </summary>
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    public string strName;
    public DateTime dtStartDate;
    public DateTime dtEndDate;
}

public class stDailyReward
{
    byte m_btCount = CDefine.ANTI_CHEAT_BT;
    /// <summary>
    /// Both directions cast back to byte, so the stored sum wraps modulo 256 and the getter still
    /// recovers the value. For example, if the stored sum passed 255, subtracting the same constant
    /// wraps back to the original count.
    /// </summary>
    public byte btCount
    {
        get { return (byte)(m_btCount - CDefine.ANTI_CHEAT_BT); }
        set { m_btCount = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }
    int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    byte m_btItemType = CDefine.ANTI_CHEAT_BT;
    public byte btItemType
    {
        get { return (byte)(m_btItemType - CDefine.ANTI_CHEAT_BT); }
        set { m_btItemType = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }
    int m_iItemCount = CDefine.ANTI_CHEAT_I;
    public int iItemCount
    {
        get { return m_iItemCount - CDefine.ANTI_CHEAT_I; }
        set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; }
    }
}

public class stEventInfo
{
    int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    int m_iEventItem = CDefine.ANTI_CHEAT_I;
    public int iEventItem
    {
        get { return m_iEventItem - CDefine.ANTI_CHEAT_I; }
        set { m_iEventItem = CDefine.ANTI_CHEAT_I + value; }
    }
    public string strEventName;
    public string strEventExplain;

    /// <summary>
    /// These two are plain ints stored beside the name and explanation strings, unlike the
    /// offset-backed iIndex and iEventItem above.
    /// </summary>
    public int iCodeName;
    public int iCodeExplain;

    public DateTime dtStartDate;
    public DateTime dtEndDate;
}

/// <summary>
/// One reward line for an event: item, type and count plus gift card, event index, lottery and
/// trade count. Each is offset-backed and reads 0 until set.
/// </summary>
public class stEventReward
{
    int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    byte m_btItemType = CDefine.ANTI_CHEAT_BT;
    public byte btItemType
    {
        get { return (byte)(m_btItemType - CDefine.ANTI_CHEAT_BT); }
        set { m_btItemType = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }
    int m_iItemCount = CDefine.ANTI_CHEAT_I;
    public int iItemCount
    {
        get { return m_iItemCount - CDefine.ANTI_CHEAT_I; }
        set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iGiftCard = CDefine.ANTI_CHEAT_I;
    public int iGiftCard
    {
        get { return m_iGiftCard - CDefine.ANTI_CHEAT_I; }
        set { m_iGiftCard = CDefine.ANTI_CHEAT_I + value; }
    }
    int m_iEventIndex = CDefine.ANTI_CHEAT_I;
    public int iEventIndex
    {
        get { return m_iEventIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iEventIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iLottery = CDefine.ANTI_CHEAT_I;
    public int iLottery
    {
        get { return m_iLottery - CDefine.ANTI_CHEAT_I; }
        set { m_iLottery = CDefine.ANTI_CHEAT_I + value; }
    }

    int m_iTradeCount = CDefine.ANTI_CHEAT_I;
    public int iTradeCount
    {
        get { return m_iTradeCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTradeCount = CDefine.ANTI_CHEAT_I + value; }
    }
}

/// <summary>
/// Links an event and an item to an entry count. All three fields are offset-backed and read 0 on a
/// new instance.
/// </summary>
public class stEventEntry
{
    int m_iEventIndex = CDefine.ANTI_CHEAT_I;
    public int iEventIndex
    {
        get { return m_iEventIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iEventIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }
    int m_iEntryCount = CDefine.ANTI_CHEAT_I;
    public int iEntryCount
    {
        get { return m_iEntryCount - CDefine.ANTI_CHEAT_I; }
        set { m_iEntryCount = CDefine.ANTI_CHEAT_I + value; }
    }
}
