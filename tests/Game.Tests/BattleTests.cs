// Mission select and play ready, the battle and the auto clear of a cleared stage, played through the host with the
// server stand-in.
using System.Linq;
using Xunit;

[Collection("game")]
public class BattleTests
{
	// A new player in the lobby, then stage 1-1 (1010) from the mission select and its play ready popup, and the fight:
	// the stick, then the attack button; two slimes come down to the heroes, the team kills them and wins.
	static readonly string[] FirstStage =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3",
		"tap Btt_select_mission", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 8", "show",
		"stick 0 1", "wait 0.5", "stick 0 0", "press Joystick_attack0", "wait 0.3", "release Joystick_attack0", "wait 15",
	};

	readonly ServerFixture m_server;
	public BattleTests(ServerFixture server) { m_server = server; }

	static string Play(params string[] commands)
	{
		var all = new System.Collections.Generic.List<string>(FirstStage);
		all.AddRange(commands);
		return new Play().Run(all.ToArray());
	}

	// A new player named strName, then the operator's mail (item index, count): the returned play goes on from the
	// title with ReceiveMail, which takes the mail and opens the hero screen.
	Play Mailed(string strName, params (int iItem, int iCount)[] items)
	{
		var play = new Play();
		play.Run(FirstStage.Take(10).Select(c => c == "type Hunter" ? "type " + strName : c).ToArray());
		foreach (var item in items)
			m_server.Server.pStore.SendMail(strName, "Mail", item.iItem, item.iCount);
		return play;
	}

	static readonly string[] ReceiveMail =
	{
		"wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3", "tap Btt_close_ok",
		"tap Btt_close", "tap Btt_new_hunter",
	};

	[Fact]
	public void FirstStageIsWonAndTheResultShown()
	{
		string output = Play("show", "tap Btt_hunter_deal", "tap Btt_hunter_deal", "wait 2", "show", "tap Btt_closedeal_damage", "show");
		Assert.Contains("scene GamePlay", output);
		Assert.Matches("hp_bar/Btt_team_hp1/team_uilabel_hp0: [0-9]+/1103", output);
		// The goal row: the win condition's text and the slimes killed of its two.
		Assert.Matches(@"txt_time_limit1: Defeat the slimes\s+label \S+/time_limit1: [0-2] / 2", output);
		Assert.Contains("ChangeEventState : ESTATE_RESULT", output);
		Assert.DoesNotContain("Exception", output);
		// The result: the stage, three stars, gold and exp, a line a hero, the drops and the energy spent.
		Assert.Contains("demong_result_Panel/txt_result_map_num: Great Forest (Forest Gate)", output);
		Assert.Contains("demong_result_Panel/Total_clear_rank03: star", output);
		Assert.Contains("demong_result_Panel/txt_result_reward_get_gold_num: + 100", output);
		Assert.Contains("hunter_rank/txt_hunter_rank_exp_num: + 10", output);
		Assert.Contains("character_element(Clone)1/character1/sprite_char_image1: icon_lucy", output);
		Assert.Contains("txt_reward_item_slot0: x ", output);
		Assert.Contains("demong_result_Panel/txt_result_reward_life_num: 25/30", output);
		Assert.DoesNotContain("no player skill", output);
		// The gold drop stays in stage 1010's row, 50..100.
		int iGold = int.Parse(System.Text.RegularExpressions.Regex.Match(output, "txt_reward_item_slot0: x ([0-9]+)").Groups[1].Value);
		Assert.InRange(iGold, 50, 100);
		// The damage chart: one copy however often its button is tapped, each hero's dealt and taken, closed by its button.
		string[] shows = output.Split("> show");
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(shows[3], "/txt_deal_num01deal_damage: "));
		Assert.Matches("/txt_deal_num01deal_damage: [1-9]", shows[3]);
		Assert.Matches("/txt_dam_num01deal_damage: [0-9]", shows[3]);
		Assert.DoesNotContain("popup_deal_progress", shows[4]);
	}

	// On 2026-12-30 the day's normal box falls on 1-3: randomTable[20261230 % 1000] = 1522, and 1522 % 8 normal stages = 2,
	// 1-3's place (1-1 and 1-2 end before a box 3-9 s in would come).
	static readonly System.DateTime BoxIn1_3Day = new System.DateTime(2026, 12, 30, 10, 0, 0, System.DateTimeKind.Utc);

	[Fact]
	public void OnItsDayTheRubyBoxIn1_3BreaksIntoFiftyRubiesOnce()
	{
		// Broken, the box's 50 rubies are picked up; the next 1-3 that day has no box.
		m_server.Server.ClockOffset = BoxIn1_3Day - System.DateTime.UtcNow;
		try
		{
			var commands = new System.Collections.Generic.List<string>(FirstStage.Take(10));
			commands.AddRange(new[] { "show", "tap Btt_select_mission", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 15", "tap Btt_result_next",
				"wait 15", "tap Btt_result_next", "wait 60", "tap Btt_result_back_home", "wait 3", "show", "tap Btt_select_mission", "wait 1",
				"tap Btt_mission1_30", "tap Btt_select_stage", "wait 60", "tap Btt_result_back_home", "wait 3", "show" });
			string[] shows = new Play().Run(commands.ToArray()).Split("> show");
			System.Func<string, int> Rubies = show => int.Parse(System.Text.RegularExpressions.Regex.Match(show, "txt_ruby_image001: ([0-9]+)").Groups[1].Value);
			Assert.Contains("TrackEvent Stage Ruby normal", shows[1]);
			Assert.Equal(Rubies(shows[1]) + 50, Rubies(shows[2]));
			Assert.DoesNotContain("TrackEvent Stage Ruby", shows[2]);
			Assert.Equal(Rubies(shows[2]), Rubies(shows[3]));
		}
		finally { m_server.Server.ClockOffset = System.TimeSpan.Zero; }
	}

	[Fact]
	public void TheGoblinsGoldPilesAddToTheBattlesGold()
	{
		// 1-1 played four times on a day whose box falls elsewhere: the fourth brings the goblin, and the heroes' hits
		// break it into gold piles, picked up into the battle's gold label and the result's gold (1-1's own 100 besides).
		m_server.Server.ClockOffset = BoxIn1_3Day - System.DateTime.UtcNow;
		try
		{
			var commands = new System.Collections.Generic.List<string>(FirstStage.Take(10));
			commands.AddRange(new[] { "tap Btt_select_mission", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 28", "show", "tap Btt_result_onemore", "wait 28",
				"show", "tap Btt_result_onemore", "wait 28", "show", "tap Btt_result_onemore", "wait 40", "show" });
			string[] shows = new Play().Run(commands.ToArray()).Split("> show");
			System.Func<string, int> Gold = show => int.Parse(System.Text.RegularExpressions.Regex.Match(show, "txt_result_reward_get_gold_num: \\+ ([0-9]+)").Groups[1].Value);
			Assert.Equal(100, Gold(shows[1]));
			Assert.Contains("TrackEvent Stage Goblin", shows[3]);
			// The piles share the stage's gold over the goblin's HP: more than 1-1's own 100 in all.
			Assert.True(Gold(shows[4]) > 200, "the fourth 1-1's gold: " + Gold(shows[4]));
		}
		finally { m_server.Server.ClockOffset = System.TimeSpan.Zero; }
	}

	[Fact]
	public void StandingStillTheTeamFallsToStage1_3()
	{
		// 1-1 and 1-2 are won, then the team stands in 1-3 until the great slime has felled it: the lose result.
		// The auto skill box is off in 1-3, then on when it is tried once more.
		string[] shows = Play("tap Btt_result_next", "wait 8", "stick 0 1", "wait 0.5", "stick 0 0", "wait 15", "tap Btt_result_next",
			"wait 8", "tap full_auto_Checkbox", "wait 90", "show", "tap Btt_result_onemore", "wait 8", "tap full_auto_Checkbox", "wait 30", "show")
			.Split("> tap full_auto_Checkbox");
		string output = shows[1];
		// Off, Lucy's ready skill waits for her hand; on, she casts it and its shock waves hit a slime.
		Assert.DoesNotContain("TripleShockWave", output);
		Assert.DoesNotContain("requestVibrate", output);	// vibration is off for a new player
		Assert.Contains("TripleShockWave : hit Slime", shows[2]);
		Assert.Contains("demong_result_Panel/txt_result_map_num: Great Forest (Old Ruins)", output);
		Assert.Contains("demong_result_Panel/txt_result_reward_get_gold_num: + 0", output);
		Assert.DoesNotContain("Total_clear_rank01", output);
	}

	[Fact]
	public void WithVibrationOnTheGreatSlimesBlowsVibrateThePhone()
	{
		// Vibration on in the options, then 1-1 and 1-2 won and the team standing in 1-3: the great slime strikes it.
		var commands = new System.Collections.Generic.List<string>(FirstStage);
		commands.InsertRange(10, new[] { "tap Btt_option", "wait 0.5", "tap Vibration_Checkbox01", "tap Btt_close" });
		commands.AddRange(new[] { "tap Btt_result_next", "wait 8", "stick 0 1", "wait 0.5", "stick 0 0", "wait 15", "tap Btt_result_next", "wait 45" });
		Assert.Contains("currentActivity.requestVibrate(50)", new Play().Run(commands.ToArray()));
	}

	[Fact]
	public void ASkillWaitsForItsGaugeAndIrenesSecondSkillIsCastByHerself()
	{
		// Irene's second skill, Magic Shield, chosen into her first slot; Lucy's button pressed 4 s into 1-1, then 15 s into 1-3
		// with the auto skill box off.
		var commands = new System.Collections.Generic.List<string>(FirstStage.Take(10)) { "tap Btt_new_hunter", "wait 1", "tap character_slot5",
			"wait 1", "tap Btt_menu_skill", "wait 1", "tap Btt_select_skill_slot01", "wait 1", "tap slot_2select_skill", "wait 1", "tap Btt_GoMain",
			"wait 1", "tap Btt_popup_set_ok_no_ok9999", "wait 1", "tap Btt_popup_set_ok9999", "tap Btt_GoMain", "wait 3" };
		commands.AddRange(FirstStage.Skip(10).Take(3).Concat(new[] { "wait 4", "press btt_skill_set0", "release btt_skill_set0", "wait 11",
			"tap Btt_result_next", "wait 20", "tap Btt_result_next", "wait 8", "tap full_auto_Checkbox", "wait 15", "press btt_skill_set0",
			"release btt_skill_set0", "wait 20" }));
		string[] stages = new Play().Run(commands.ToArray()).Split("> tap Btt_result_next");
		// Its gauge empty, the press casts nothing; full, it casts. The shield is cast by Irene's own AI.
		Assert.DoesNotContain("player skill", stages[0]);
		Assert.Contains("CAIManager : player skill luci1_TripleShockWave", stages[2]);
		Assert.Contains("CAIManager : player skill irene7_MagicShield", stages[2]);
	}

	[Fact]
	public void WithSlimemongsDivisionStage1_3Ends()
	{
		// Slimemong summoned from the operator's parts in Irene's place; 1-1 and 1-2 won, then in 1-3 each skill pressed as its
		// gauge fills: the great slime's blows reach the shrunken division units, and the stage ends.
		Play play = Mailed("Divider", (600004, 10), (300001, 1));
		var commands = new System.Collections.Generic.List<string>(ReceiveMail) { "wait 2", "tap character_slot4", "wait 1",
			"tap Btt_cha_find", "wait 1", "tap Btt_sumon_ok_sumon", "wait 2", "tap cha_get_bg02", "wait 1", "tap Btt_GoMain", "wait 3",
			"tap Btt_formation", "wait 1", "tap Btt_Character5formationUI", "tap Btt_Character4formationUI", "tap Btt_save_formationformationUI",
			"wait 1" };
		commands.AddRange(FirstStage.Skip(10).Concat(new[] { "tap Btt_result_next", "wait 8", "stick 0 1", "wait 0.5", "stick 0 0", "wait 15",
			"tap Btt_result_next", "wait 8", "tap full_auto_Checkbox", "wait 0.85" }));
		for (int i = 0; i < 14; i++)
			commands.AddRange(new[] { "press btt_skill_set0", "release btt_skill_set0", "press btt_skill_set1", "release btt_skill_set1",
				"press btt_skill_set2", "release btt_skill_set2", "wait 1" });
		commands.AddRange(new[] { "wait 25", "show" });
		string output = play.Run(commands.ToArray());
		Assert.Contains("CAIManager : player skill slimemong7_Attribute", output);
		Assert.Contains("demong_result_Panel/txt_result_map_num: Great Forest (Old Ruins)", output.Substring(output.LastIndexOf("> show")));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ClearedStageIsClearedAutomatically()
	{
		string output = Play("tap Btt_result_back_home", "wait 3", "tap Btt_select_mission", "wait 1", "show",
			"tap Btt_mission1_10", "wait 1", "show", "tap Btt_select_auto_clear_stage", "wait 2", "show");
		// The mission select shows the cleared stage with its stars, the play ready popup unlocks the auto clear.
		Assert.Contains("Btt_mission1_10/txt_mission1_10: Forest Gate", output);
		Assert.Contains("Btt_mission1_10/image_star03_1_10: star", output);
		Assert.Contains("demong_map_stage_detail_Panel/txt_Cleared: Cleared", output);
		Assert.Contains("demong_map_stage_detail_Panel/stage_Total_clear_rank03: star", output);
		// One clear's rewards without a battle.
		Assert.Contains("element_result_reward_set(Clone)auto0/result_reward_count_numauto0: 1", output);
		Assert.Contains("element_result_reward_set(Clone)auto0/txt_result_reward_get_gold_numauto0: + 100", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void WithNoActionPointsTheNeedPopupOpensAndCloses()
	{
		// Four more auto clears spend the last 20 action points; the fifth asks for more.
		var commands = new System.Collections.Generic.List<string> { "tap Btt_result_back_home", "wait 3", "tap Btt_select_mission", "wait 1",
			"tap Btt_mission1_10", "wait 1", "tap Btt_select_auto_clear_stage", "wait 2" };
		for (int i = 0; i < 4; i++) commands.AddRange(new[] { "tap Btt_result_reward_againauto", "wait 2" });
		commands.AddRange(new[] { "tap Btt_result_reward_againauto", "wait 1", "show", "tap Btt_need_auto_cancel3", "wait 1", "show" });
		string[] shows = Play(commands.ToArray()).Split("> show");
		Assert.Contains("Main_Panel/txt_action_image001: 0/30", shows[2]);
		Assert.Contains("popup_need_auto_Panel(Clone)3/auto_num3: 0", shows[2]);
		Assert.DoesNotContain("popup_need_auto_Panel", shows[3]);
	}

	[Fact]
	public void AZonesStarRewardPaysOnceAndNotShortOfStars()
	{
		// The team (Lucy, then the heroes in slots 1 and 5) raised to level 40 by mail (1-3's great slime fells a new team),
		// then 1-1 to 1-3 won with three stars each (no hero down): zone 1's nine stars claim its first star reward
		// (10 rubies) once; its second, at 18 stars, pays nothing.
		string[] shows = Mailed("Starer", (899996, 156000), (400005, 6)).Run(ReceiveMail.Concat(new[] {
			"wait 1", "tap Tab_cha_levelup", "tap Btt_use_exp_Slot05", "wait 3", "tap Btt_use_exp_Slot05", "wait 1",
			"tap character_slot1", "wait 1", "tap Btt_use_exp_Slot05", "wait 3", "tap Btt_use_exp_Slot05", "wait 1",
			"tap character_slot5", "wait 1", "tap Btt_use_exp_Slot05", "wait 3", "tap Btt_use_exp_Slot05", "wait 1", "tap Btt_GoMain", "wait 1", "tap Btt_select_mission", "wait 1", "tap Btt_mission1_10",
			"tap Btt_select_stage", "wait 15", "tap Btt_result_next", "wait 15", "tap Btt_result_next", "wait 60", "tap Btt_result_back_home",
			"wait 3", "tap Btt_select_mission", "wait 1", "tap Btt_normal_reward_1", "wait 1", "show", "tap Btt_area_reward", "wait 1",
			"tap Btt_receive_item_areareward", "tap Btt_normal_reward_1", "wait 1", "tap Btt_area_reward", "wait 1", "show", "tap Btt_close_area",
			"tap Btt_normal_reward_2", "wait 1", "tap Btt_area_reward", "wait 1", "show" }).ToArray()).Split("> show");
		System.Func<string, string, int> Count = (show, name) => int.Parse(System.Text.RegularExpressions.Regex.Match(show, name + ": ([0-9,]+)").Groups[1].Value.Replace(",", ""));
		Assert.Contains("demong_area_reward_set(Clone)/txt_area_reward_number: 9/9", shows[1]);
		Assert.Contains("demong_reward_item_slot(Clone)_area0/Btt_reward_item_area0/reward_item_slot_sprite_etc_area0: icon_ruby", shows[1]);
		// Claimed, then tapped again: paid once, and the popup shows it claimed.
		Assert.Equal(Count(shows[1], "txt_ruby_image001") + 10, Count(shows[2], "txt_ruby_image001"));
		Assert.Contains("demong_area_reward_set(Clone)/area_reward_clear: reward_clear", shows[2]);
		Assert.Contains("Btt_normal_reward_1/reward_normal_clear_1: reward_clear", shows[2]);
		Assert.Contains("demong_area_reward_set(Clone)/txt_area_reward_number: 9/18", shows[3]);
		Assert.Equal(Count(shows[2], "txt_gold_image001"), Count(shows[3], "txt_gold_image001"));
	}

	[Fact]
	public void AfterTheBattleThePadMovesThePointerInTheLobby()
	{
		// The pad plugged in the lobby, 1-1 won and back home: the stick moves the lobby's pointer at once.
		var commands = new System.Collections.Generic.List<string>(FirstStage);
		commands.Insert(10, "joypad Pad");
		commands.AddRange(new[] { "tap Btt_result_back_home", "wait 8", "stick -1 0", "wait 0.1", "stick 0 0", "wait 0.1", "show" });
		string output = new Play().Run(commands.ToArray()).Split("> tap Btt_result_back_home")[1];
		Assert.Contains("Main_Panel/Btt_shop_gold/demong_joypad_point(Clone)", output);
	}
}
