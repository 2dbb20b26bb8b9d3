/*
 * Builds and refreshes a dungeon-type selection popup that holds nine entry tiles, each with a
 * help button. Start creates the popup once (or reuses it), wires every tile and help button to
 * handlers on this component, and stores each button's dungeon type as its UI data. It then
 * computes per-type lock state, remaining-try labels, event badges and new-marks from the user
 * info, map control, daily event values and reward drop sets. When a button is clicked,
 * EH_btn_SelectType and EH_btn_popup_help read that stored type back by the clicked object's name,
 * so the SetUIData calls in Start must run before any click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Child UI that works entirely through the shared m_CUI owner, looking up and editing widgets by
/// name rather than holding widget references.
/// </summary>
public class CChildDungeonUI : CChildUI
{
	public CChildDungeonUI()
	{
	}

	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Runs every refresh as one straight pass, tile by tile. The lookups of the first sorted map
	/// entry for each type assume each list is non-empty. The count labels and marks are recomputed
	/// from live data each time Start runs.
	/// </summary>
	public void Start()
	{
		// The popup is instantiated only when no clone with this name exists. Instantiated prefabs
		// get the "(Clone)" suffix, which is why the lookup name includes it.
		if (this.m_CUI.GetUI("demong_dungeon_set(Clone)") == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_set")) as GameObject;
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", string.Empty);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.dungeon);
		}
		else
		{
			// An existing popup is not rebuilt; only its child ID is reassigned to dungeon, so a
			// reopen reuses the same widgets.
			this.m_CUI.SetPopupChildID("demong_dungeon_set(Clone)", CChildUI.EChildID.dungeon);
		}
		// The close button is linked to m_CUI itself, so RemovePopupUI is resolved on the owner
		// rather than on this child.
		this.m_CUI.EditButtonLinkScript("Btt_close_dungeon_set", this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_close_dungeon_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// Each tile follows the same pattern: link the script, name the handler, then attach the
		// dungeon type as click data. Both EH_btn_SelectType and EH_btn_popup_help depend on that
		// data being present.
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_week", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_week", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		// The type stored here is read back in EH_btn_SelectType via the button name. A tile
		// without data is ignored there by the null check.
		this.m_CUI.SetUIData("Btt_dungeon_type_week", stMapInfo.e_Type.day_of_week, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("week_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("week_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("week_help_set", stMapInfo.e_Type.day_of_week, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_challenge", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_challenge", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_challenge", stMapInfo.e_Type.challenge, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("challenge_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("challenge_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("challenge_help_set", stMapInfo.e_Type.challenge, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_gold", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_gold", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_gold", stMapInfo.e_Type.gold, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("gold_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("gold_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("gold_help_set", stMapInfo.e_Type.gold, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_mirror", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_mirror", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_mirror", stMapInfo.e_Type.mirror, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("mirror_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("mirror_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("mirror_help_set", stMapInfo.e_Type.mirror, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_exp", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_exp", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_exp", stMapInfo.e_Type.exp, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("exp_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("exp_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("exp_help_set", stMapInfo.e_Type.exp, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_fantasy", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_fantasy", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_fantasy", stMapInfo.e_Type.illusion, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("fantasy_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("fantasy_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("fantasy_help_set", stMapInfo.e_Type.illusion, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_boss", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_boss", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_boss", stMapInfo.e_Type.boss, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("boss_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("boss_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("boss_help_set", stMapInfo.e_Type.boss, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_arena", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_arena", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_arena", stMapInfo.e_Type.pvp, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("arena_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("arena_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("arena_help_set", stMapInfo.e_Type.pvp, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("Btt_dungeon_type_tournament", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_dungeon_type_tournament", "EH_btn_SelectType", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("Btt_dungeon_type_tournament", stMapInfo.e_Type.tournament, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkScript("tournament_help_set", this, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("tournament_help_set", "EH_btn_popup_help", UIButtonMessage.Trigger.OnClick);
		this.m_CUI.SetUIData("tournament_help_set", stMapInfo.e_Type.tournament, UIButtonMessage.Trigger.OnClick);
		// Controls are fetched once and reused for all tiles below. The map control comes from the
		// CI_START_INIT slot and is cast to CMapControl.
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CDailyControl dailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		// Event bonus counts are floored to whole tries, so a fractional event value such as 1.9
		// adds only 1.
		int weekPlus = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 3));
		int goldPlus = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 10));
		int expPlus = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 11));
		int arenaPlus = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 8));
		int mirrorPlus = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 7));
		int fantasyPlus = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, 9));
		// Only the first entry of the sorted list supplies the rank, player-count and try-count
		// limits used for this tile.
		stMapInfo mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week)[0];
		// Locked when a nonzero rank limit exceeds the hunter rank, or when the user owns fewer
		// characters than btLimitPlayer. A zero sLimitRank disables the rank check. The same test
		// is repeated for every tile and again on click.
		bool isLocked = (mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer;
		// Example: btTryCount 3, event bonus 2, 1 try already used gives remainCount 4 and
		// maxCount 5, shown as "4/5". Nothing clamps the result, so more uses than allowed show a
		// negative count.
		int remainCount = weekPlus + (int)mapInfo.btTryCount - mapControl.GetDayTypeTryCount(mapInfo.eType);
		int maxCount = (int)mapInfo.btTryCount + weekPlus;
		// The event badge appears only for a positive bonus.
		this.m_CUI.ActiveUI("type_week_lock", isLocked, false);
		this.m_CUI.ActiveUI("event_dungeon_type_week", weekPlus > 0, false);
		this.m_CUI.EditUILabelText("Label_dungeon_type_week_count", this.m_CUI.SbString(new object[]
		{
			remainCount,
			"/",
			maxCount
		}));
		// The new-mark is only touched while its parent is active; otherwise its previous state is
		// left as is.
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_week"))
		{
			// The mark shows on an unlocked tile when the global alarm flag is set, or when an
			// event bonus exists and tries remain.
			this.m_CUI.ActiveUI("new_mark_dungeon_type_week", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonDayOfWeek || (weekPlus != 0 && 0 < remainCount)), false);
		}
		// hasReward is reused per section and reset before each drop-set scan. The challenge scan
		// result also feeds the round logic below.
		bool hasReward = false;
		CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		List<stDropSet> dungeonDropSet = itemControl.GetDungeonDropSet(stMapInfo.e_Type.challenge.ToString());
		// The drop list is sorted in place with the comparison shared from CChildPvpMatchUI before
		// scanning.
		dungeonDropSet.Sort(new Comparison<stDropSet>(CChildPvpMatchUI.SortByOrderDescReward));
		// The scan stops at the first entry whose condition exceeds the user's points, so later
		// entries are never checked. Within reach, the first entry not yet marked as received by
		// GetDungeonReward flags a reward. An empty list leaves hasReward false.
		for (int i = 0; i < dungeonDropSet.Count; i++)
		{
			stDropSet dropSet = dungeonDropSet[i];
			if (dropSet.iCondition > pUserInfo.iTotalPointChallenge)
			{
				break;
			}
			// Drop sets and reward flags are both keyed by the enum name string, so the two calls
			// must use the same ToString value.
			if (!pUserInfo.GetDungeonReward(stMapInfo.e_Type.challenge.ToString(), dropSet.iIndex))
			{
				hasReward = true;
				break;
			}
		}
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.challenge)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		// Integer division runs before the cast, so iTodayRound 5 becomes 2 before ToRoundUp sees
		// it, and 1 is then added to that result.
		int challengeRound = (int)CDefine.ToRoundUp((double)(pUserInfo.pDungeonChallengeInfo.iTodayRound / 2), 0.0) + 1;
		DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// The server time is packed as a 14-digit number in yyyyMMddHHmmss form for the day
		// comparison below.
		long dateKey = long.Parse(serverTime.ToString("yyyyMMddHHmmss"));
		// Scaling by 1E-06 and truncating drops the HHmmss digits, so the two keys compare by
		// calendar day only. This branch applies when the stored yesterday key is from an earlier
		// day and a yesterday round was recorded.
		if ((long)((double)pUserInfo.pDungeonChallengeInfo.lYesterDateKey * 1E-06) < (long)((double)dateKey * 1E-06) && pUserInfo.pDungeonChallengeInfo.iYesterRound != 0)
		{
			// Integer math again: iYesterRound 9 gives 9 / 3 * 2 = 6, then 6 / 2 = 3 is passed to
			// ToRoundUp before adding 1.
			challengeRound = pUserInfo.pDungeonChallengeInfo.iYesterRound / 3 * 2;
			challengeRound = (int)CDefine.ToRoundUp((double)(challengeRound / 2), 0.0) + 1;
			if (!hasReward)
			{
				// An earlier claimable drop-set reward is never overwritten; this only decides
				// when the scan found nothing.
				hasReward = (challengeRound % 2 == 1 || 1 < challengeRound);
			}
		}
		else if (!hasReward)
		{
			// On the same day, an odd round count raises the reward mark.
			hasReward = (pUserInfo.pDungeonChallengeInfo.iTodayRound % 2 == 1);
		}
		// The round is clamped to 1..50 for display. A today round of exactly 100 then overrides
		// that to 0.
		if (challengeRound == 0)
		{
			challengeRound = 1;
		}
		if (50 < challengeRound)
		{
			challengeRound = 50;
		}
		if (pUserInfo.pDungeonChallengeInfo.iTodayRound == 100)
		{
			challengeRound = 0;
		}
		this.m_CUI.ActiveUI("type_challenge_lock", isLocked, false);
		// The challenge label uses a fixed "/50" denominator, matching the upper clamp above.
		this.m_CUI.EditUILabelText("Label_dungeon_type_challenge_count", this.m_CUI.SbString(new object[]
		{
			challengeRound,
			"/50"
		}));
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_challenge"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_challenge", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonChallenge || hasReward), false);
		}
		// Gold, mirror and exp repeat the weekly tile's try arithmetic, each with its own event
		// bonus and alarm flag.
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.gold)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		remainCount = goldPlus + (int)mapInfo.btTryCount - mapControl.GetDayTypeTryCount(mapInfo.eType);
		maxCount = (int)mapInfo.btTryCount + goldPlus;
		this.m_CUI.ActiveUI("type_gold_lock", isLocked, false);
		this.m_CUI.ActiveUI("event_dungeon_type_gold", goldPlus > 0, false);
		this.m_CUI.EditUILabelText("Label_dungeon_type_gold_count", this.m_CUI.SbString(new object[]
		{
			remainCount,
			"/",
			maxCount
		}));
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_gold"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_gold", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonGold || (goldPlus != 0 && 0 < remainCount)), false);
		}
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.mirror)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		remainCount = mirrorPlus + (int)mapInfo.btTryCount - mapControl.GetDayTypeTryCount(mapInfo.eType);
		maxCount = (int)mapInfo.btTryCount + mirrorPlus;
		this.m_CUI.ActiveUI("type_mirror_lock", isLocked, false);
		this.m_CUI.ActiveUI("event_dungeon_type_mirror", mirrorPlus > 0, false);
		this.m_CUI.EditUILabelText("Label_dungeon_type_mirror_count", this.m_CUI.SbString(new object[]
		{
			remainCount,
			"/",
			maxCount
		}));
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_mirror"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_mirror", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonMirror || (mirrorPlus != 0 && 0 < remainCount)), false);
		}
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.exp)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		remainCount = expPlus + (int)mapInfo.btTryCount - mapControl.GetDayTypeTryCount(mapInfo.eType);
		maxCount = (int)mapInfo.btTryCount + expPlus;
		this.m_CUI.ActiveUI("type_exp_lock", isLocked, false);
		this.m_CUI.ActiveUI("event_dungeon_type_exp", expPlus > 0, false);
		this.m_CUI.EditUILabelText("Label_dungeon_type_exp_count", this.m_CUI.SbString(new object[]
		{
			remainCount,
			"/",
			maxCount
		}));
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_exp"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_exp", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonEXP || (expPlus != 0 && 0 < remainCount)), false);
		}
		// Illusion combines both patterns: try counts from its map entry plus a reward scan
		// against iTotalPointIllusion.
		hasReward = false;
		dungeonDropSet = itemControl.GetDungeonDropSet(stMapInfo.e_Type.illusion.ToString());
		dungeonDropSet.Sort(new Comparison<stDropSet>(CChildPvpMatchUI.SortByOrderDescReward));
		for (int i = 0; i < dungeonDropSet.Count; i++)
		{
			stDropSet dropSet = dungeonDropSet[i];
			if (dropSet.iCondition > pUserInfo.iTotalPointIllusion)
			{
				break;
			}
			if (!pUserInfo.GetDungeonReward(stMapInfo.e_Type.illusion.ToString(), dropSet.iIndex))
			{
				hasReward = true;
				break;
			}
		}
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.illusion)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		remainCount = fantasyPlus + (int)mapInfo.btTryCount - mapControl.GetDayTypeTryCount(mapInfo.eType);
		maxCount = (int)mapInfo.btTryCount + fantasyPlus;
		this.m_CUI.ActiveUI("type_fantasy_lock", isLocked, false);
		this.m_CUI.ActiveUI("event_dungeon_type_fantasy", fantasyPlus > 0, false);
		this.m_CUI.EditUILabelText("Label_dungeon_type_fantasy_count", this.m_CUI.SbString(new object[]
		{
			remainCount,
			"/",
			maxCount
		}));
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_fantasy"))
		{
			// The illusion mark has three triggers: the alarm flag, an active bonus with tries
			// left, or an unclaimed reachable reward.
			this.m_CUI.ActiveUI("new_mark_dungeon_type_fantasy", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonIllusion || (fantasyPlus != 0 && 0 < remainCount) || hasReward), false);
		}
		hasReward = false;
		dungeonDropSet = itemControl.GetDungeonDropSet(stMapInfo.e_Type.boss.ToString());
		dungeonDropSet.Sort(new Comparison<stDropSet>(CChildPvpMatchUI.SortByOrderDescReward));
		for (int i = 0; i < dungeonDropSet.Count; i++)
		{
			stDropSet dropSet = dungeonDropSet[i];
			if (dropSet.iCondition > pUserInfo.iTotalPointBoss)
			{
				break;
			}
			if (!pUserInfo.GetDungeonReward(stMapInfo.e_Type.boss.ToString(), dropSet.iIndex))
			{
				hasReward = true;
				break;
			}
		}
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.boss)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		// The boss tile has no count label or event badge; only the lock and the reward/alarm mark
		// are updated.
		this.m_CUI.ActiveUI("type_boss_lock", isLocked, false);
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_boss"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_boss", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonBoss || hasReward), false);
		}
		hasReward = false;
		dungeonDropSet = itemControl.GetDungeonDropSet(stMapInfo.e_Type.pvp.ToString());
		dungeonDropSet.Sort(new Comparison<stDropSet>(CChildPvpMatchUI.SortByOrderDescReward));
		for (int i = 0; i < dungeonDropSet.Count; i++)
		{
			stDropSet dropSet = dungeonDropSet[i];
			// Arena rewards are measured against the PvP point total rather than a dungeon point
			// total.
			if (dropSet.iCondition > pUserInfo.sPvpInfo.iPoint)
			{
				break;
			}
			if (!pUserInfo.GetDungeonReward(stMapInfo.e_Type.pvp.ToString(), dropSet.iIndex))
			{
				hasReward = true;
				break;
			}
		}
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.pvp)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		// Arena tries come from the user's PvP remaining count instead of the map's try count and
		// daily usage. The maximum is a fixed 5 plus the bonus; with bonus 1 and 3 remaining, the
		// label shows "4/6".
		remainCount = arenaPlus + pUserInfo.sPvpInfo.iRemineCount;
		maxCount = arenaPlus + 5;
		this.m_CUI.ActiveUI("type_arena_lock", isLocked, false);
		this.m_CUI.ActiveUI("event_dungeon_type_arena", arenaPlus > 0, false);
		this.m_CUI.EditUILabelText("Label_dungeon_type_arena_count", this.m_CUI.SbString(new object[]
		{
			remainCount,
			"/",
			maxCount
		}));
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_arena"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_arena", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonPVP || hasReward || (arenaPlus != 0 && 0 < remainCount)), false);
		}
		CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		mapInfo = mapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.tournament)[0];
		isLocked = ((mapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < mapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)mapInfo.btLimitPlayer);
		this.m_CUI.ActiveUI("type_tournament_lock", isLocked, false);
		// A tournament reward is pending when saved wins reach the map's usRound and the
		// tournament index is still below the count from the advance control.
		bool canTournamentReward = (int)pUserInfo.sPvpInfo.iTournamentSaveWinCount >= mapInfo.usRound && pUserInfo.sPvpInfo.iTournamentIndex < advanceControl.GetTournamentCount();
		if (this.m_CUI.GetParentActiveUI("new_mark_dungeon_type_tournament"))
		{
			this.m_CUI.ActiveUI("new_mark_dungeon_type_tournament", !isLocked && (CSingleton<CGlobalUI>.Instance.bOnAlarmDungeonTournament || canTournamentReward), false);
		}
	}

	/// <summary>
	/// Returning false tells the caller this child does not handle the escape key itself.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Click handler for every dungeon tile. data is the clicked GameObject, and its name is the
	/// key for the type stored in Start.
	/// </summary>
	private void EH_btn_SelectType(object data)
	{
		// Buttons without stored data are ignored, which also guards the unboxing cast on the next
		// line.
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stMapInfo.e_Type type = (stMapInfo.e_Type)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		List<stMapInfo> sortCategoryTypeMapInfo = mapControl.GetSortCategoryTypeMapInfo(global::stMapInfo.e_Category.dungeon, type);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		stMapInfo stMapInfo = sortCategoryTypeMapInfo[0];
		// The lock test is rechecked on click, so a locked tile shows the map's explanation text
		// for 2 seconds instead of opening.
		if ((stMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < stMapInfo.sLimitRank) || pUserInfo.lstCharacter.Count < (int)stMapInfo.btLimitPlayer)
		{
			CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl clanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, clanguageControl.GetText(stMapInfo.iCodeExplain));
			return;
		}
		// Types without a case here fall through with no action after the lock check.
		switch (type)
		{
		case stMapInfo.e_Type.day_of_week:
			this.m_CUI.EH_btn_GoDayOfWeek();
			break;
		case stMapInfo.e_Type.challenge:
			this.m_CUI.EH_btn_GoChallengeList();
			break;
		case stMapInfo.e_Type.gold:
			// Gold, exp and tournament select the first sorted map before opening the ready
			// screen, which reads the selection from pGameMode.iSelectMap.
			CSingleton<CClient>.Instance.pGameMode.iSelectMap = sortCategoryTypeMapInfo[0].iIndex;
			this.m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.exp:
			CSingleton<CClient>.Instance.pGameMode.iSelectMap = sortCategoryTypeMapInfo[0].iIndex;
			this.m_CUI.EH_btn_GoChallengeReady();
			break;
		case stMapInfo.e_Type.illusion:
		{
			DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
			// The illusion map is indexed by the server day of the week, 0 for Sunday through 6
			// for Saturday, so the sorted list needs an entry for each day.
			CSingleton<CClient>.Instance.pGameMode.iSelectMap = sortCategoryTypeMapInfo[(int)serverTime.DayOfWeek].iIndex;
			this.m_CUI.EH_btn_GoChallengeReady();
			break;
		}
		// Boss, mirror and pvp open their own screens without setting iSelectMap here.
		case stMapInfo.e_Type.boss:
			this.m_CUI.EH_btn_GoBoss();
			break;
		case stMapInfo.e_Type.mirror:
			this.m_CUI.EH_btn_GoMirror();
			break;
		case stMapInfo.e_Type.pvp:
			this.m_CUI.EH_btn_GoPvp();
			break;
		case stMapInfo.e_Type.tournament:
			CSingleton<CClient>.Instance.pGameMode.iSelectMap = sortCategoryTypeMapInfo[0].iIndex;
			this.m_CUI.EH_btn_GoChallengeReady();
			break;
		}
	}

	/// <summary>
	/// Opens one shared help popup and fills its text for the clicked tile's type.
	/// </summary>
	private void EH_btn_popup_help(object data)
	{
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stMapInfo.e_Type type = (stMapInfo.e_Type)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		// The suffix is passed to AddDynamicUI and appended to every lookup. The lookups therefore
		// assume the popup's widget names carry "_help", keeping them apart from other instances
		// of the same prefab.
		string text = "_help";
		// The help popup is created only once and registered with the none child ID. Later clicks
		// reuse it and only change its text.
		if (this.m_CUI.GetUI("demong_challenge_help_set(Clone)" + text) == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_challenge_help_set")) as GameObject;
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", text);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		}
		// The OK button is relinked on every call. It closes through RemovePopupUI on m_CUI.
		this.m_CUI.EditButtonLinkScript("Btt_challenge_help_ok" + text, this.m_CUI, UIButtonMessage.Trigger.OnClick);
		this.m_CUI.EditButtonLinkFunction("Btt_challenge_help_ok" + text, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// content stays 0 when the type has no case below, and that 0 is what gets passed to the
		// label.
		int content = 0;
		switch (type)
		{
		case stMapInfo.e_Type.day_of_week:
			content = 20001731;
			break;
		case stMapInfo.e_Type.pvp:
			content = 20001732;
			break;
		case stMapInfo.e_Type.mirror:
			content = 20001733;
			break;
		case stMapInfo.e_Type.challenge:
			content = 20001734;
			break;
		case stMapInfo.e_Type.gold:
			content = 20001729;
			break;
		case stMapInfo.e_Type.exp:
			content = 20001730;
			break;
		case stMapInfo.e_Type.illusion:
			content = 20001736;
			break;
		case stMapInfo.e_Type.boss:
			content = 20001735;
			break;
		case stMapInfo.e_Type.time:
			content = 20001737;
			break;
		case stMapInfo.e_Type.tournament:
			content = 20001790;
			break;
		}
		// The label is set from the selected numeric text code, not from a literal string.
		this.m_CUI.EditUILabelText("txt_item_challenge_help" + text, content);
	}
}
