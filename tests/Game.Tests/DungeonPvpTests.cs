// Dungeons, PvP and tournament, the pad in a paused battle, the last stage and its ending, hard mode and quick clear,
// played from the lobby through the host with the server stand-in.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[Collection("game")]
public class DungeonPvpTests
{
	readonly ServerFixture m_server;
	public DungeonPvpTests(ServerFixture server) { m_server = server; }

	static readonly string[] NewPlayer =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3",
	};

	/// What each `show` printed, in order.
	static string[] Shows(string output)
	{
		return output.Split("> show").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
	}

	static string Label(string show, string name)
	{
		Match m = Regex.Match(show, "/" + Regex.Escape(name) + ": (.*)");
		return m.Success ? m.Groups[1].Value.Trim() : null;
	}

	[Fact]
	public void DungeonMenuToTodaysDayOfWeekReadyAndItsStart()
	{
		Play play = new Play();
		string[] menu = Shows(play.Run(NewPlayer.Concat(new[] { "tap Btt_select_Dungeon", "show", "tap Btt_dungeon_type_week", "wait 1", "show" }).ToArray()));
		Assert.Equal("Day Dungeon", Label(menu[0], "Label_dungeon_type_week"));
		Assert.Equal("3/3", Label(menu[0], "Label_dungeon_type_week_count"));
		Assert.Equal("5/5", Label(menu[0], "Label_dungeon_type_arena_count"));
		// Only today's stage is listed; its row is named after its map.
		string day = Label(menu[1], "Label_week_day");
		string map = Regex.Match(menu[1], @"/Btt_dungeon_week(\d+)/").Groups[1].Value;
		Assert.NotNull(day);
		Assert.NotEqual("", map);

		string[] ready = Shows(play.Run("wait 6", "tap Btt_play", "wait 3", "tap Btt_select_Dungeon", "tap Btt_dungeon_type_week", "wait 1",
			"tap Btt_dungeon_week" + map, "wait 1", "show", "tap Btt_auto_fomation", "show", "tap Btt_select_stage", "wait 5", "show"));
		Assert.Equal(day + " (Day Dungeon)", Label(ready[0], "txt_stage_name"));
		Assert.Equal("3/3", Label(ready[0], "txt_Clear_nm"));
		Assert.Null(Label(ready[0], "slot_image01"));
		Assert.Equal("icon_lucy", Label(ready[1], "slot_image01"));
		Assert.Equal("icon_irene", Label(ready[1], "slot_image03"));
		// The battle starts with the day-of-week team.
		Assert.Contains("scene GamePlay", ready[2]);
		Assert.Equal("icon_irene", Label(ready[2], "team_hp_bar_sprite2"));
	}

	[Fact]
	public void PvpListRefreshRewardsChargeRankAndReady()
	{
		// The server's clock runs two days ahead of the phone's: the season's countdowns go by the server's.
		m_server.Server.ClockOffset = System.TimeSpan.FromDays(2);
		string[] shows;
		try { shows = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_arena", "wait 2", "show",
			"tap Btt_refresh_pvp", "wait 1", "show",
			"tap Btt_reward_pvp", "tap Btt_pvp_reward_all", "show",
			"tap Btt_charge_pvp", "show",
			"tap Btt_rank_pvp", "show",
			"tap Btt_play_pvp0", "show",
			"tap Btt_PvP_startpvp_ready", "wait 1", "show",
			"tap Btt_fomation_settingpvp_ready", "tap team_slot1formation", "tap Btt_save_formationformation", "show",
		}).ToArray())); }
		finally { m_server.Server.ClockOffset = System.TimeSpan.Zero; }
		string list = shows[0], refreshed = shows[1];
		Assert.Equal("1,000", Label(list, "fight_total_num_count"));
		Assert.Equal("5/5", Label(list, "energy_count"));
		Assert.Equal("FREE", Label(list, "label_refresh_pvp_free"));
		string[] names = Enumerable.Range(0, 10).Select(i => Label(list, "name_pvp" + i)).ToArray();
		Assert.All(names, n => Assert.NotNull(n));
		Assert.Equal(10, names.Distinct().Count());
		Assert.NotEqual(names, Enumerable.Range(0, 10).Select(i => Label(refreshed, "name_pvp" + i)).ToArray());

		// 1,000 points reach the first reward, 10 rubies; they buy one more entry.
		Assert.Equal("10", Label(shows[2], "txt_ruby_image001"));
		Assert.Equal("check", Label(shows[2], "Check2"));
		Assert.Equal("6/5", Label(shows[3], "energy_count"));
		Assert.Equal("0", Label(shows[3], "txt_ruby_image001"));
		Assert.Equal("15", Label(shows[3], "label_charge_count_pvp"));

		Assert.Equal("Hunter", Label(shows[4], "name_pvp_player_rank"));
		Assert.Equal("map_lucy", Label(shows[4], "slot1_pvp_player_rank"));
		Assert.Equal("1st", Label(shows[4], "rank_pvp_ranker1"));
		// The season resets at the server's next midnight, within a day, as the list's countdown shows too.
		Assert.True(int.Parse(Regex.Match(Label(shows[4], "date_count"), @"^(\d+) hours").Groups[1].Value) < 24, Label(shows[4], "date_count"));
		Assert.True(int.Parse(Regex.Match(Label(shows[4], "txt_pvp_rank_limit_count_rank"), @"\(ends in (\d+) hours").Groups[1].Value) < 24,
			Label(shows[4], "txt_pvp_rank_limit_count_rank"));

		Assert.Equal(Label(refreshed, "name_pvp0"), Label(shows[5], "txt_enemy_namepvp_ready"));
		Assert.Equal("Hunter", Label(shows[5], "txt_team_namepvp_ready"));
		Assert.Equal("icon_crow", Label(shows[5], "slot_image02pvp_ready"));
		// A match needs five heroes: with three the ready screen stays and no entry is used.
		Assert.Contains("scene Main", shows[6]);
		Assert.Equal("6/5", Label(shows[6], "energy_count"));
		// The PvP team setting: taking the leader out moves the others up.
		Assert.Equal("icon_crow", Label(shows[7], "slot_image01pvp_ready"));
		Assert.Equal("icon_irene", Label(shows[7], "slot_image02pvp_ready"));
		Assert.Null(Label(shows[7], "slot_image03pvp_ready"));
	}

	[Fact]
	public void MirrorBossChallengeAndTournamentLists()
	{
		string[] shows = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_mirror", "wait 1", "show", "tap Btt_close_dungeon_mirror_set",
			"tap Btt_dungeon_type_boss", "wait 1", "show", "tap Btt_close_dungeon_boss_set",
			"tap Btt_dungeon_type_challenge", "wait 1", "show", "tap Btt_close_dungeon_challenge_set",
			"tap Btt_dungeon_type_tournament", "wait 1", "tap Btt_select_stage", "wait 1", "show", "tap Btt_dungeon_week0", "wait 1", "show",
		}).ToArray()));
		// Today's three mirrored heroes are three different heroes.
		string[] mirrored = Regex.Matches(shows[0], @"/sprite_mirror_image\d+: (\w+)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(3, mirrored.Distinct().Count());
		Assert.Equal("Slime King", Label(shows[1], "Label_tab_boss_name100601"));
		Assert.Equal("Every day", Label(shows[1], "Label_boss_day100601"));
		Assert.Equal("Battle 1", Label(shows[2], "Label_tab_challenge1"));
		Assert.Equal("Battle 2", Label(shows[2], "Label_tab_challenge3"));
		Assert.Equal("Reward", Label(shows[2], "Label_tab_challenge2"));
		Assert.Equal("Bronze League 6 Rounds", Label(shows[3], "txt_dungeon_week"));
		Assert.Equal("Round 6", Label(shows[3], "Label_tab_week5"));
		Assert.Equal("Round 1", Label(shows[4], "txt_tournament_vspvp_ready"));
		Assert.NotNull(Label(shows[4], "txt_enemy_namepvp_ready"));
	}

	[Fact]
	public void ChallengeBattleTwoFollowsTheChestAndEndsInItsResult()
	{
		string[] shows = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_challenge", "wait 1", "tap Btt_dungeon_challenge1", "wait 1",
			"tap Btt_auto_fomation", "tap Btt_select_stage", "wait 20", "tap Btt_result_next", "wait 3", "tap Btt_dungeon_challenge_reward2",
			"wait 1", "show", "tap Btt_popup_challenge_reward_ok", "tap Btt_dungeon_challenge3", "wait 1",
			"tap Btt_total_point_reward", "wait 1", "tap Btt_get_ok0", "wait 1", "show", "tap Btt_receive_item_pvp", "tap Btt_close_pvp_reward",
			"tap Btt_select_stage", "wait 25", "show",
		}).ToArray()));
		Assert.Equal("x 200", Label(shows[0], "txt_reward_item_slot899998"));
		// Battle 1's 15 points reach the first points reward, 10 rubies: claimed, it goes last with its claimed mark.
		Assert.Equal("x10", Label(shows[1], "receive_item_count0"));
		Assert.Equal("15", Label(shows[1], "pvp_reward_explain3"));
		Assert.Equal("check", Label(shows[1], "Check3"));
		// Battle 2 (round 3) is won: its result takes the second battle's action points.
		Assert.Equal("Challenge", Label(shows[2], "txt_result_map_num"));
		Assert.Equal("20/30", Label(shows[2], "txt_result_reward_life_num"));
	}

	[Fact]
	public void MirrorAndItsRetryEndInTheirResults()
	{
		// A mirror plays the round of its map number (10), from the list and from the result's retry.
		string show = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_mirror", "wait 1", "tap Btt_dungeon_mirror_list0", "wait 1", "tap Btt_auto_fomation",
			"tap Btt_select_stage", "wait 25", "tap Btt_result_onemore", "wait 2", "tap Btt_select_stage", "wait 25", "show",
		}).ToArray()))[0];
		Assert.StartsWith("Reflection I (", Label(show, "txt_result_map_num"));
		Assert.Equal("20/30", Label(show, "txt_result_reward_life_num"));
	}

	[Fact]
	public void ItemStageShowsWhereAMissingHerosPartsAreGot()
	{
		string[] shows = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_new_hunter", "wait 1", "tap character_slot2", "wait 1", "tap Btt_cha_find", "wait 1", "show", "tap Btn_go_map0", "wait 1", "show",
		}).ToArray()));
		Assert.Equal("Freyja Part", Label(shows[0], "txt_get_item_name"));
		Assert.Equal("part_freyja", Label(shows[0], "slot_get_sprite_part"));
		Assert.Equal("Ruby Shop", Label(shows[0], "txt_get_map_name0"));
		// Going there opens the shop that sells it.
		Assert.Equal("Freyja Part", Label(shows[1], "txt_item_name01"));
	}

	[Fact]
	public void GoldDungeonBarAndStepsFollowTheDamage()
	{
		// The gold dungeon's boss revives once; its bar shows the step the team's damage is in (steps of 1,000, 2,000, 3,000,
		// 5,000 and 9,000 damage) and each step crossed pays its gold (200, 400, 800, 1,600, 3,200) on top of the fixed 100.
		string[] shows = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_gold", "wait 1", "tap Btt_auto_fomation", "tap Btt_select_stage", "wait 20",
			"show", "wait 50", "show",
		}).ToArray()));
		Assert.Matches(@"^Gold x[\d,]+$", Label(shows[0], "uilabel_namegold"));
		Assert.Contains(Label(shows[0], "txt_targetgold"), new[] { "1,000", "2,000", "3,000", "5,000", "9,000" });
		Assert.Contains(Label(shows[1], "txt_result_reward_get_gold_num"), new[] { "+ 700", "+ 1,500", "+ 3,100", "+ 6,300" });
	}

	[Fact]
	public void HellGateBossKeepsItsHpFromTryToTryAndItsDamagePaysByMailWhenTheGateCloses()
	{
		// The gate is open the first half hour of each hour of the game's clock (the server's time, then the frames run): a
		// start too late in it waits for the next one, and the end waits in the lobby until it closes.
		string[] tries =
		{
			"tap Btt_select_hellgate", "wait 1", "tap Btt_dungeon_hellgate101201", "wait 1", "tap Btt_auto_fomation", "tap Btt_select_stage",
			"wait 50", "tap Btt_result_map", "wait 1", "tap Btt_dungeon_hellgate101201", "wait 1", "tap Btt_total_point_reward", "wait 1",
			"show", "tap Btt_close_pvp_reward", "tap Btt_select_stage", "wait 40", "tap Btt_result_map", "wait 1", "show",
			"tap Btt_result_back_home", "wait 3",
		};
		int played = NewPlayer.Concat(tries).Where(c => c.StartsWith("wait ")).Sum(c => int.Parse(c.Substring(5)));
		int now = System.DateTime.UtcNow.Minute * 60 + System.DateTime.UtcNow.Second;
		int early = now + played + 180 < 1800 ? 0 : 3600 - now;
		int close = 1830 - (now + early + played) % 3600;
		string[] shows = Shows(new Play().Run(NewPlayer.Append("wait " + early).Concat(tries)
			.Concat(new[] { "wait " + close, "tap Btt_mail_menu", "wait 1", "show" }).ToArray()));
		// The first try's 30 s take most of the Slime King's HP, not all; the second try fells the rest before its time-out.
		Assert.InRange(int.Parse(Label(shows[0], "txt_my_point_num").TrimEnd('%')), 50, 99);
		Assert.InRange(int.Parse(Regex.Match(Label(shows[1], "txt_playTime"), @":(\d\d)\]").Groups[1].Value), 1, 29);
		Assert.Equal("clear", Label(shows[1], "image_clear_Boss_cha101201"));
		Assert.Equal("Every day", Label(shows[1], "Label_hellgate_day101201"));
		// Its rows 10%, 30%, 60% and 100% (the boss fallen) pay 500 gold, 2 stones and 10 + 20 rubies.
		string[] mail = Regex.Matches(shows[2], @"mail_element\(Clone\)(\d)/txt_mail\d: .* - Hell Gate reward")
			.Select(m => Label(shows[2], "reward_count" + m.Groups[1].Value)).ToArray();
		Assert.Equal(new[] { "x500", "x2", "x30" }, mail);
	}

	static string[] Named(string strName)
	{
		return NewPlayer.Select(c => c == "type Hunter" ? "type " + strName : c).ToArray();
	}

	// The welcome mail's ruby buys ten Freyja and ten Jcob parts, the gold their upgrade stones: five heroes.
	static readonly string[] FiveHeroes =
	{
		"tap Btt_mail_menu", "wait 1", "tap Btt_mail_receive", "wait 1", "tap Btt_receive_item_ok", "wait 1", "tap Btt_close", "wait 1",
		"tap Btt_shop_gold", "wait 1", "tap Btt_shop_tab_Ruby", "wait 1", "tap Btt_item01", "tap Btt_shop_buy_item_item", "wait 1",
		"tap Btt_item02", "tap Btt_shop_buy_item_item", "wait 1", "tap Btt_shop_tab_gold", "wait 1", "tap Btt_item05",
		"tap Btt_shop_buy_item_item", "wait 2", "tap Btt_close_shop_set", "wait 1", "tap Btt_new_hunter", "wait 2",
		"tap character_slot2", "wait 1", "tap Btt_cha_find", "wait 1", "tap Btt_sumon_ok_sumon", "wait 2", "tap cha_get_bg02", "wait 1",
		"tap character_slot3", "wait 1", "tap Btt_cha_find", "wait 1", "tap Btt_sumon_ok_sumon", "wait 2", "tap cha_get_bg02", "wait 1",
		"tap Btt_GoMain", "wait 3",
	};

	// A match from its start: the HUD at once and every three seconds for 36 (a fallen side's HUD stays over four), then
	// (61 s in) the result.
	const int iHudShows = 13;
	static readonly string[] Fight = Enumerable.Repeat(new[] { "wait 3", "show" }, iHudShows - 1).SelectMany(c => c)
		.Prepend("show").Prepend("wait 5").Prepend("tap Btt_PvP_startpvp_ready").Concat(new[] { "wait 20", "show" }).ToArray();

	/// Each HUD HP label of a side ("team_" or "enemy_") in a show: (left, max).
	static (int, int)[] Hp(string show, string side)
	{
		return Regex.Matches(show, side + @"uilabel_hp\d: (\d+)/(\d+)").Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))).ToArray();
	}

	static void AssertFought(string[] match, string name, string enemy)
	{
		Assert.Equal(name, Label(match[0], "player_name"));
		Assert.Equal(enemy, Label(match[0], "enemy_name"));
		Assert.Equal(5, Hp(match[0], "team_").Count(h => h.Item1 == h.Item2 && h.Item2 > 0));
		Assert.Equal(5, Hp(match[0], "enemy_").Count(h => h.Item1 == h.Item2 && h.Item2 > 0));
		// Both sides close in and hit; the match ends when one side has fallen, long before the time-out.
		string fight = string.Join("", match.Take(iHudShows));
		Assert.Contains(Hp(fight, "team_").Concat(Hp(fight, "enemy_")), h => h.Item1 < h.Item2);
		Assert.NotNull(Label(match[iHudShows], "txt_result_map_num"));
	}

	[Fact]
	public void TournamentRoundAndPvpMatchAreFoughtToTheirEnd()
	{
		string[] shows = Shows(new Play().Run(Named("Arena").Concat(FiveHeroes).Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_tournament", "wait 1", "tap Btt_select_stage", "wait 1", "tap Btt_dungeon_week0",
			"wait 1", "show",
		}).Concat(Fight).Concat(new[] { "wait 5", "tap Btt_result_back_home", "wait 3", "tap Btt_select_Dungeon",
			"tap Btt_dungeon_type_arena", "wait 2", "show", "tap Btt_play_pvp0" }).Concat(Fight).Concat(new[]
		{
			"wait 5", "tap Btt_result_back_home", "wait 3", "tap Btt_select_Dungeon", "tap Btt_dungeon_type_arena", "wait 2", "show",
		}).ToArray()));
		// The tournament's first round, before any PvP match: the opponent fields a team.
		Assert.Equal("Round 1", Label(shows[0], "txt_tournament_vspvp_ready"));
		AssertFought(shows.Skip(1).ToArray(), "Arena", Label(shows[0], "txt_enemy_namepvp_ready"));
		AssertFought(shows.Skip(iHudShows + 3).ToArray(), "Arena", Label(shows[iHudShows + 2], "name_pvp0"));
		// The result is the fight's: a win (the other side all down) gives 100 rank points, a loss 50.
		string last = shows.Skip(iHudShows + 3).Take(iHudShows).Last(show => Hp(show, "enemy_").Length == 5);
		bool won = Hp(last, "enemy_").All(h => h.Item1 == 0);
		Assert.True(won || Hp(last, "team_").All(h => h.Item1 == 0));
		Assert.Equal(won ? "1,100" : "1,050", Label(shows[2 * iHudShows + 4], "fight_total_num_count"));
	}

	[Fact]
	public void PadResumesAPausedBattleAndCancelsTheGiveUp()
	{
		string[] shows = Shows(new Play().Run(Named("Pauser").Concat(new[]
		{
			"tap Btt_select_mission", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 4", "joypad Pad", "wait 0.3",
			"key JoystickButton6", "wait 0.5", "show", "stick 0 -1", "wait 0.1", "stick 0 0", "wait 0.1", "stick 0 -1", "wait 0.1",
			"stick 0 0", "wait 0.1", "show", "key JoystickButton0", "wait 0.5", "show", "key JoystickButton4", "wait 0.5", "show",
			"stick -1 0", "wait 0.1", "stick 0 0", "wait 0.1", "show", "stick 1 0", "wait 0.1", "stick 0 0", "key JoystickButton0", "wait 0.5", "show",
		}).ToArray()));
		// The pointer goes to the popup's buttons, not to the battle panel's behind them, and the stick moves it
		// down the pause's buttons (resume, community, close) and between give up and cancel.
		Assert.Contains("popup_stop_Panel(Clone)stop/Btt_stop_okstop/demong_joypad_point(Clone)", shows[0]);
		Assert.Contains("popup_stop_Panel(Clone)stop/Btt_stop_closestop/demong_joypad_point(Clone)", shows[1]);
		Assert.DoesNotContain("popup_stop_Panel", shows[2]);
		Assert.Contains("popup_giveup_Panel(Clone)OpenGiveUp/Btt_giveup_cancelOpenGiveUp/demong_joypad_point(Clone)", shows[3]);
		Assert.Contains("popup_giveup_Panel(Clone)OpenGiveUp/Btt_giveup_okOpenGiveUp/demong_joypad_point(Clone)", shows[4]);
		Assert.DoesNotContain("popup_giveup_Panel", shows[5]);
		Assert.Contains("scene GamePlay", shows[5]);
	}

	[Fact]
	public void LastStageLeadsToTheEndingAndHardModeToQuickClear()
	{
		// Stages 1-1 to 1-8 in a row (rubies buy the action points), the ending after the last one, then hard
		// stages H1-1 to H3-1: zone 4 is reached and quick clear opens. Lucy is first raised to level 40 (team rank 40
		// and two XXL exp potions mailed): 1-3's great slime fells a new team; she fells it in about half a minute.
		// Then zone 4's five hard stages, each opened by the one before, won with three stars: its star reward pays
		// nothing at 12 stars and 30 rubies once at 15.
		Play play = new Play();
		play.Run(Named("Clearer"));
		m_server.Server.pStore.SendMail("Clearer", "Level", 899996, 156000);
		m_server.Server.pStore.SendMail("Clearer", "Level", 400005, 2);
		var commands = new[]
		{
			"wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3", "tap Btt_close_ok",
			"tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_levelup", "tap Btt_use_exp_Slot05", "wait 3",
			"tap Btt_use_exp_Slot05", "wait 1", "tap Btt_GoMain", "wait 1",
			"tap Btt_plus_action", "wait 1", "tap Btt_popup_buy_action_point", "wait 1", "tap Btt_buy_point_close", "wait 1",
			"tap Btt_select_mission", "wait 1", "show", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 15",
			"tap Btt_result_next", "wait 15", "tap Btt_result_next", "wait 60",
		}.Concat(Enumerable.Repeat(new[] { "tap Btt_result_next", "wait 15" }, 5).SelectMany(c => c)).Concat(new[]
		{
			"show", "tap Btt_result_view_ending", "wait 3", "show", "wait 20", "show",
			"tap Btt_select_mission", "wait 1", "tap Btt_select_hard", "wait 1", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 15",
			"tap Btt_result_next", "wait 15", "tap Btt_result_next", "wait 15", "tap Btt_result_back_home", "wait 3",
			"tap Btt_select_mission", "wait 1", "tap Btt_select_hard", "wait 1", "show", "tap Btt_quick_clear_set", "wait 1", "show",
			"tap Btt_quick_clearquick501010", "wait 2", "show",
			"tap Btt_result_reward_okauto", "tap Btt_close_quick_clear_set", "wait 1", "tap Btt_map_work", "wait 1",
			"tap Btt_popup_buy_action_point", "wait 1", "tap Btt_buy_point_close", "wait 1", "tap Btt_mission4_10", "tap Btt_select_stage",
			"wait 15", "tap Btt_result_next", "wait 15", "tap Btt_result_next", "wait 15", "tap Btt_result_next", "wait 15",
			"tap Btt_result_back_home", "wait 3", "tap Btt_select_mission", "wait 1", "tap Btt_hard_reward_1", "wait 1", "show",
			"tap Btt_area_reward", "wait 1", "tap Btt_close_area", "tap Btt_mission4_50", "tap Btt_select_stage", "wait 15",
			"tap Btt_result_back_home", "wait 3", "tap Btt_select_mission", "wait 1", "tap Btt_hard_reward_1", "wait 1", "show",
			"tap Btt_area_reward", "wait 1", "tap Btt_receive_item_areareward", "tap Btt_hard_reward_1", "wait 1", "tap Btt_area_reward",
			"wait 1", "show",
		});
		string[] shows = Shows(play.Run(commands.ToArray()));
		Assert.Equal("Dark Gate", Label(shows[0], "txt_mission1_80"));
		Assert.Equal("Great Forest (Dark Gate)", Label(shows[1], "txt_result_map_num"));
		Assert.Contains("scene Ending", shows[2]);
		Assert.Equal("The demon lord has fallen.", Label(shows[2], "txt_ending"));
		Assert.Equal("Staff", Label(shows[2], "txt_staff"));
		Assert.Contains("scene main_ver2", shows[3]);
		Assert.Equal("Clearer", Label(shows[3], "txt_player_name"));
		// Hard mode with zone 4 open; H1-1, cleared with three stars, is quick cleared without a battle.
		Assert.Equal("Quiet Lake", Label(shows[4], "txt_mission4_10"));
		Assert.Equal("2/3", Label(shows[5], "quick_clear_nmquick501010"));
		Assert.Equal("lock", Label(shows[5], "quick_clear_stage_lockquick504010"));
		Assert.Equal("1", Label(shows[6], "result_reward_count_numauto0"));
		Assert.Equal("+ 100", Label(shows[6], "txt_result_reward_get_gold_numauto0"));
		Assert.Equal("1/3", Label(shows[6], "quick_clear_nmquick501010"));
		// H4-2 stays locked until H4-1 is cleared; after H4-1 to H4-4, H4-5 is open.
		Assert.Null(Label(shows[4], "txt_count4_20"));
		Assert.Equal("Cleared", Label(shows[7], "txt_clear4_40"));
		Assert.Equal("star", Label(shows[7], "image_star03_4_40"));
		Assert.Equal("3/3", Label(shows[7], "txt_count4_50"));
		System.Func<string, int> Rubies = show => int.Parse(Label(show, "txt_ruby_image001").Replace(",", ""));
		Assert.Equal("12/15", Label(shows[7], "txt_area_reward_number"));
		Assert.Equal("15/15", Label(shows[8], "txt_area_reward_number"));
		Assert.Equal(Rubies(shows[7]), Rubies(shows[8]));
		Assert.Null(Label(shows[8], "area_reward_clear"));
		// Claimed, then tapped again: paid once, and the popup shows it claimed.
		Assert.Equal(Rubies(shows[8]) + 30, Rubies(shows[9]));
		Assert.Equal("reward_clear", Label(shows[9], "area_reward_clear"));
	}
}
