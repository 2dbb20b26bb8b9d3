// Dungeons (job 18) and PvP (job 19), played from the lobby through the host with the server stand-in.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[Collection("game")]
public class DungeonPvpTests
{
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
		string[] shows = Shows(new Play().Run(NewPlayer.Concat(new[]
		{
			"tap Btt_select_Dungeon", "tap Btt_dungeon_type_arena", "wait 2", "show",
			"tap Btt_refresh_pvp", "wait 1", "show",
			"tap Btt_reward_pvp", "tap Btt_pvp_reward_all", "show",
			"tap Btt_charge_pvp", "show",
			"tap Btt_rank_pvp", "show",
			"tap Btt_play_pvp0", "show",
			"tap Btt_PvP_startpvp_ready", "wait 1", "show",
			"tap Btt_fomation_settingpvp_ready", "tap team_slot1formation", "tap Btt_save_formationformation", "show",
		}).ToArray()));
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
		Assert.Equal("Battle 1", Label(shows[2], "Label_tab_challenge1"));
		Assert.Equal("Battle 2", Label(shows[2], "Label_tab_challenge3"));
		Assert.Equal("Reward", Label(shows[2], "Label_tab_challenge2"));
		Assert.Equal("Bronze League 5 Rounds", Label(shows[3], "txt_dungeon_week"));
		Assert.Equal("Round 5", Label(shows[3], "Label_tab_week4"));
		Assert.Equal("Round 1", Label(shows[4], "txt_tournament_vspvp_ready"));
		Assert.NotNull(Label(shows[4], "txt_enemy_namepvp_ready"));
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
}
