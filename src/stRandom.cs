/*
 * Per-index state that cShopSaveInfo.GetRandom sums and advances.
 */
using UnityEngine;

public class stRandom
{
    public int iIndex;
    public int iKey;
    public int iCount;
}
