/*
 * Plain record pairing a shop index with a purchase date.
 */
using UnityEngine;
using System;

public class BuyCashLog
{
    public int iShopIndex;
    public DateTime dtBuyDate;
}
