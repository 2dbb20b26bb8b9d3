/*
 * Holds saved shop state: package and exchange counters, free gacha and core timers and counts,
 * per-shop dictionaries keyed by byte index, mission and reward maps, the tabs on sale, and
 * character gacha counters. Its only logic is MakeRandom and GetRandom. These build per-index
 * stRandom entries in dicRandom and hand out a number that changes on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class cShopSaveInfo
{
    public Dictionary<int, int> dicSpecialPackage = new Dictionary<int, int>();
    
    /// <summary>
    /// Fields in this class hold their values directly, with no offset constant.
    /// </summary>
    public int iTodayRubyToLife;
    public int iTodayRubyToGold;
    public byte btRubyToLifeCount;
    public byte btRubyToGoldCount;
    
    public byte btExchangeRubyToLifeCount;
    public byte btExchangeRubyToGoldCount;
    public byte btExchangeAutoClearCount;
    public byte btExchangeHardResetCount;

    public int iFreeGachaGoldKey;
    public int iFreeGachaRubyKey;

    public DateTime dtFreeGachaGold;
    public DateTime dtFreeGachaRuby;
    public byte btFreeGachaGold;
    public byte btFreeGachaRuby;
    public byte btGachaGoldCount;
    public byte btGachaRubyCount;

    public int iFreeCoreGoldKey;
    public int iFreeCoreRubyKey;

    public DateTime dtFreeCoreGold;
    public DateTime dtFreeCoreRuby;
    public byte btFreeCoreGold;
    public byte btFreeCoreRuby;
    public byte btCoreGoldCount;
    public byte btCoreRubyCount;

    public Dictionary<byte, long>   dicShopGold = new Dictionary<byte, long>();// 외상 골드. [KEY](Index) = [VALUE](CashCount).
    public Dictionary<byte, long>   dicShopRuby = new Dictionary<byte, long>();// 외상 루비. [KEY](Index) = [VALUE](CashCount).
    public Dictionary<byte, long>   dicShopHoner = new Dictionary<byte, long>();// 명예 교환. [KEY](Index) = [VALUE](CashCount).
    public Dictionary<byte, long>   dicShopWinner = new Dictionary<byte, long>();// 승리 교환. [KEY](Index) = [VALUE](CashCount).
    public Dictionary<byte, long>   dicShopChallenge = new Dictionary<byte, long>();// 도전 교환. [KEY](Index) = [VALUE](CashCount).
    public Dictionary<byte, long>   dicShopResetTime = new Dictionary<byte, long>();// 리셋된 시간. [KEY](Index) = [VALUE](CashCount).
    public Dictionary<byte, int>    dicShopResetcount = new Dictionary<byte, int>();// 리셋한 횟수. [KEY](Index) = [VALUE](CashCount).

    public Dictionary<int, int> dicDailyEvent = new Dictionary<int, int>();// 일일 미션. [KEY](EventIndex) = [VALUE](Count).
    public Dictionary<int, int> dicSpecialEvent = new Dictionary<int, int>();// 일회성 미션. [KEY](EventIndex) = [VALUE](iReset).
    /// <summary>
    /// Unlike the other maps, each key here maps to a list of ints rather than a single count.
    /// </summary>
    public Dictionary<int, List<int>> dicSpecialDate = new Dictionary<int, List<int>>();// 오토플레이시 캐릭 발견 횟수. [KEY](EventIndex) = [VALUE](CashCount).
    public Dictionary<int, int> dicSpecialReward = new Dictionary<int, int>();// 아티팩트 수집 보상 수령 체크. [KEY](EventIndex) = [VALUE](iReset).
    
    // 판매중 제품.
    public Dictionary<byte, List<stShopTab>> dicShopTab = new Dictionary<byte, List<stShopTab>>();

    public long lGachaCharacterDateKey = 20160415123022;
    public int iGachaCharacterCount;
    public int iGachaCharacterRewardCount;
    // 랜덤박스.
    public Dictionary<int, stRandom> dicRandom = new Dictionary<int, stRandom>();

    /// <summary>
    /// Creates an entry only when the index is absent, seeding iKey from CWebManager.guidToInt and
    /// setting iCount to 0. An existing entry is left untouched, so repeat calls never reseed it.
    /// </summary>
    public void MakeRandom(int iIndex)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            stRandom item = new stRandom();
            item.iIndex = iIndex;
            item.iKey = CSingletonMono<CWebManager>.Instance.guidToInt();
            item.iCount = 0;
            dicRandom.Add(item.iIndex, item);
        }
    }
    /// <summary>
    /// Ensures an entry exists, returns iIndex plus iKey plus iCount, then increments iCount.
    /// Successive calls for one index therefore give consecutive values: with iIndex 7, iKey 100
    /// and iCount 0, calls return 107, then 108.
    /// </summary>
    public int GetRandom(int iIndex)
    {
        if (dicRandom.ContainsKey(iIndex) == false)
        {
            MakeRandom(iIndex);
        }
        int resultRandom = dicRandom[iIndex].iIndex + dicRandom[iIndex].iKey + dicRandom[iIndex].iCount;
        dicRandom[iIndex].iCount += 1;
        return resultRandom;
    }
}
