/*
 * Plain record for one mail with its title, expiry, attached item and flags.
 */
using UnityEngine;
using System;

public class stMailInfo
{
    public long lMailSeq;
    public string strTitle;
    public int iTitle;
    public DateTime dtEndDate;
    public int iItemIndex;
    public int iItemCount;
    public byte btItemType;
    public bool bCheck;
    public bool bReceive;
}
