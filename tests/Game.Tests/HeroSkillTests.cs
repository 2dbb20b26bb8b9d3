// Hero management's skills, gear and rank, played through the host with the server stand-in.
using Xunit;

[Collection("game")]
public class HeroSkillTests
{
	readonly ServerFixture m_server;
	public HeroSkillTests(ServerFixture server) { m_server = server; }

	// A new player from the title to the lobby, then the hero screen.
	static readonly string[] NewPlayer =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3", "tap Btt_new_hunter", "wait 1",
	};

	static string Play(params string[] commands)
	{
		var all = new System.Collections.Generic.List<string>(NewPlayer);
		all.AddRange(commands);
		return new Play().Run(all.ToArray());
	}

	[Fact]
	public void SkillViewShowsTheSkillAndHoldsItsLevelToTheHeros()
	{
		string output = Play("tap Btt_menu_skill", "wait 1", "tap group_skill01", "tap Btt_upgrade_skill", "wait 1", "show");
		Assert.Contains("UI_Skill/txt_skill_point_num: 20", output);
		Assert.Contains("group_skill01/txt_skill_lv01: Lv.1", output);
		Assert.Contains("UI_Skill/txt_skill_detail_type: Normal skill", output);
		Assert.Contains("UI_Skill/txt_skill_detail_name: Triple Shock Wave", output);
		Assert.Contains("skill_levelup_set/txt_use_gold_num: 100", output);
		// Lucy is level 1: her skill may not pass it, no point or gold is spent.
		Assert.Contains("ItemUILabel0: A skill cannot pass the hero's level.", output);
	}

	// A new player of its own team name (the operator's mail finds the team by it), left in the lobby.
	static Play NewTeam(string strNick)
	{
		var play = new Play();
		play.Run(NewPlayer[0], NewPlayer[1], NewPlayer[2], "type " + strNick, NewPlayer[4], NewPlayer[5], NewPlayer[6],
			NewPlayer[7], NewPlayer[8], NewPlayer[9]);
		return play;
	}

	[Fact]
	public void AMailedSkillBookRaisesTheSkillsGrade()
	{
		var play = NewTeam("Scholar");
		m_server.Server.pStore.SendMail("Scholar", "Book", 300101, 1);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Btt_menu_skill", "wait 1", "tap Tab_skill_rankup",
			"wait 1", "show", "tap Btt_skill_detail_upgrade_item", "wait 1", "show", "tap Btt_star_rank_upgrade_result", "tap Btt_GoMain",
			"wait 1", "show").Split("> show");
		Assert.Contains("skill_detail_resource_image01: icon_skill_book", shows[1]);
		Assert.Contains("skill_detail_resource_add_num: 1/1", shows[1]);
		Assert.Contains("skill_rankup_set/txt_use_skill_rank_gold_num: 1,000", shows[1]);
		// Grade 1 taken: the book and 1,000 gold spent; grade 2 asks for two books and 3,000 gold, and the hero's mastery.
		Assert.Contains("popup_skill_up_result_panel(Clone)/skill2_name: Triple Shock Wave", shows[2]);
		// The grade adds a tenth of the skill's damage (121 + 12).
		Assert.Contains("popup_skill_up_result_panel(Clone)/skill2_add_status: (+12)", shows[2]);
		Assert.Contains("skill_detail_resource_add_num: 0/2", shows[2]);
		Assert.Contains("skill_rankup_set/txt_use_skill_rank_gold_num: 3,000", shows[2]);
		Assert.Contains("UI_Skill/skill_mastery_Lock: lock", shows[2]);
		Assert.Contains("Main_Panel/txt_gold_image001: 9,000", shows[3]);
	}

	[Fact]
	public void MailedPartsAndStonesRaiseTheHerosRankByATenth()
	{
		var play = NewTeam("Ranker");
		// The operator mails Lucy's parts and upgrade stones; the player takes them with the welcome gold.
		m_server.Server.pStore.SendMail("Ranker", "Rank", 600100, 4);
		m_server.Server.pStore.SendMail("Ranker", "Rank", 300001, 2);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_rank", "wait 1",
			"press Btt_change_star_rank_up_plus", "release Btt_change_star_rank_up_plus", "show", "tap Btt_star_rank_up", "wait 3", "show",
			"tap Btt_star_rank_upgrade_result_rank", "tap Btt_GoMain", "wait 1", "show").Split("> show");
		// One tenth of grade 2: two parts, one stone and 4,000 gold.
		Assert.Contains("star_rank_up_Slot01/star_rank_up_01: part_lucy", shows[1]);
		Assert.Contains("star_rank_up_num01: 4/2", shows[1]);
		Assert.Contains("star_rank_up_num02: 2/1", shows[1]);
		Assert.Contains("txt_star_rank_up_need_gold_num: 4,000", shows[1]);
		Assert.Contains("uisprite_star_rank_up_exp_count: 10/100", shows[2]);
		Assert.Contains("star_rank_up_num01: 2/0", shows[2]);
		Assert.Contains("star_rank_up_num02: 1/0", shows[2]);
		Assert.Contains("popup_star_rank_upgrade_result_Panel(Clone)_rank/cha02_change_name_rank: Lucy", shows[2]);
		Assert.Contains("Main_Panel/txt_gold_image001: 6,000", shows[3]);
	}

	[Fact]
	public void AMailedCoreIsListedByItsGearAndSold()
	{
		var play = NewTeam("Corer");
		m_server.Server.pStore.SendMail("Corer", "Core", 500101, 1);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Btt_EquipSlot01", "wait 1", "tap Btt_core_inven_open",
			"wait 1", "show", "tap demong3_rune_item_reuse(Clone)0_coreList", "tap Btt_core_sell_core", "wait 1", "show",
			"tap Btt_core_sell_coresell", "wait 1", "show", "tap btt_core_inven_close_core", "tap Btt_GoMain", "wait 1", "show").Split("> show");
		// The weapon's cores: the attack core the mail brought.
		Assert.Contains("demong3_rune_item_reuse(Clone)0_coreList/slot_sprite0_coreList: icon_core_1_1", shows[1]);
		Assert.DoesNotContain("slot_select0_coreList", shows[1]);
		// Marked and put up for sale: its 50 gold.
		Assert.Contains("slot_select0_coreList: select", shows[2]);
		Assert.Contains("popup_core_sell_Panel(Clone)_coresell/txt_use_core_sell_gold_num_coresell: 50", shows[2]);
		Assert.DoesNotContain("popup_core_sell_Panel", shows[3]);
		Assert.DoesNotContain("slot_sprite0_coreList", shows[3]);
		Assert.Contains("Main_Panel/txt_gold_image001: 10,050", shows[4]);
	}

	[Fact]
	public void AMailedRelicGoesInTheSlotLucysMasteryOpens()
	{
		var play = NewTeam("Relic");
		// Team rank 10 (9,000 team exp), an XL exp potion, the stones of two mastery steps and a relic.
		foreach (var item in new[] { new[] { 899996, 9000 }, new[] { 400004, 1 }, new[] { 300001, 5 }, new[] { 510001, 1 } })
			m_server.Server.pStore.SendMail("Relic", "Relic", item[0], item[1]);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_levelup", "tap Btt_use_exp_Slot04", "wait 1",
			"tap Tab_cha_mastery", "wait 1", "tap Btt_mastery_up", "wait 3", "tap Btt_mastery_upgrade_result_mastery", "tap Btt_mastery_up",
			"wait 3", "tap Btt_mastery_upgrade_result_mastery", "tap Tab_cha_base", "wait 1", "show", "tap Btt_Equip_ruin_Slot01", "wait 1",
			"show", "tap Btt_Relic0_arti", "tap Btt_artifact_inven_setting_arti", "wait 1", "show").Split("> show");
		// Level 10 and mastery 3 open the first relic slot.
		Assert.Contains("Character_Panel/txt_character_Lv: Lv.10", shows[1]);
		Assert.Contains("Btt_Equip_ruin_Slot01/Equip_ruin01_add: add", shows[1]);
		Assert.Contains("Btt_Equip_ruin_Slot02/Equip_ruin_lock02: lock", shows[1]);
		Assert.Contains("ui_cha_info_set/playCri: 5%", shows[1]);
		Assert.Contains("relic_sprite0_arti: icon_relic_emblem", shows[2]);
		Assert.Contains("txt_relic0_arti: x1", shows[2]);
		// Set: its critical +5% counts.
		Assert.Contains("Btt_Equip_ruin_Slot01/Equip_ruin01: icon_relic_emblem", shows[3]);
		Assert.Contains("ui_cha_info_set/playCri: 10%", shows[3]);
		Assert.DoesNotContain("relic_sprite0_arti", shows[3]);
	}

	[Fact]
	public void AMailedCoreGoesInTheSlotTheSixthWeaponLevelOpens()
	{
		var play = NewTeam("Socketer");
		// Team rank 10, an XL exp potion (Lucy to level 10), stones for the weapon's fifth level and a core.
		foreach (var item in new[] { new[] { 899996, 9000 }, new[] { 400004, 1 }, new[] { 300001, 3 }, new[] { 500101, 1 } })
			m_server.Server.pStore.SendMail("Socketer", "Core", item[0], item[1]);
		var commands = new System.Collections.Generic.List<string> { "wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2",
			"tap Btt_mail_receive", "wait 3", "tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_levelup",
			"tap Btt_use_exp_Slot04", "wait 1", "tap Btt_EquipSlot01", "wait 1" };
		for (int i = 0; i < 4; i++) commands.AddRange(new[] { "tap Btt_upgrade_item", "wait 1" });
		commands.AddRange(new[] { "tap Btt_expansion_item", "wait 1", "show", "tap Btt_core_inven_open", "wait 1", "tap Btt_Rune0_core",
			"tap demong3_rune_item_reuse(Clone)0_coreList", "tap Btt_core_setting_core", "wait 1", "show" });
		string[] shows = play.Run(commands.ToArray()).Split("> show");
		// Weapon level 6 (the fifth step takes a stone) opens one core slot.
		Assert.Contains("item_info_slot_detail/item_info_Lv01: Lv.6", shows[1]);
		Assert.Contains("group_equip_core_setting/txt_set_core_slot_num: 0/1", shows[1]);
		// The core set in it: attack +10, gone from the held cores.
		Assert.Contains("group_equip_core_setting/txt_set_core_slot_num: 1/1", shows[2]);
		Assert.Contains("slot_sprite0_core: icon_core_1_1", shows[2]);
		Assert.Contains("popup_core_inven_panel(Clone)_core/txt_set_core_total_num_core: Attack + 10", shows[2]);
		Assert.DoesNotContain("slot_sprite0_coreList", shows[2]);
	}

	[Fact]
	public void AtTheTopRankPotentialTakesItsStonesAndFillsABar()
	{
		var play = NewTeam("Potent");
		// Gold, Lucy's parts and upgrade stones for six grades, a star and a potential stone.
		foreach (var item in new[] { new[] { 899998, 600000 }, new[] { 600100, 300 }, new[] { 300001, 60 }, new[] { 600001, 1 }, new[] { 600030, 1 } })
			m_server.Server.pStore.SendMail("Potent", "Potential", item[0], item[1]);
		var commands = new System.Collections.Generic.List<string> { "wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2",
			"tap Btt_mail_receive", "wait 3", "tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_rank", "wait 1" };
		for (int i = 0; i < 6; i++)
			commands.AddRange(new[] { "press Btt_change_star_rank_up_max", "release Btt_change_star_rank_up_max", "tap Btt_star_rank_up", "wait 3",
				"tap Btt_star_rank_upgrade_result_rank" });
		commands.AddRange(new[] { "tap Btt_star_potential_up", "wait 1", "show", "tap Btt_potential_item_potential", "wait 3", "show" });
		string[] shows = play.Run(commands.ToArray()).Split("> show");
		Assert.Contains("ui_cha_star_rank_upgrade_set/cha_rank_stars07: star", shows[1]);
		Assert.Contains("mastery_resource01_potential: part_lucy", shows[1]);
		Assert.Contains("mastery_resource_num01_potential: 30/1", shows[1]);
		Assert.Contains("mastery_resource_num03_potential: 1/1", shows[1]);
		Assert.Contains("txt_use_potential_gold_num_potential: 1,000", shows[1]);
		Assert.Contains("potential_count_potential: 0 / 100%", shows[1]);
		Assert.Contains("popup_potential_Panel(Clone)_potential/playAtt_potential: + 0", shows[1]);
		// One try: a part, the star and the stone spent, 30 of the 100 potential exp.
		Assert.Contains("popup_potential_result_Panel(Clone)_potential_result/potential_count_potential_result: 30 / 100%", shows[2]);
		Assert.Contains("mastery_resource_num01_potential: 29/1", shows[2]);
		Assert.Contains("mastery_resource_num03_potential: 0/1", shows[2]);
	}

	[Fact]
	public void AtLevel40TheAwakeningPopupAwakensASkill()
	{
		var play = NewTeam("Awaker");
		// Team rank 40 (156,000 team exp) and two XXL exp potions: Lucy to level 40.
		m_server.Server.pStore.SendMail("Awaker", "Awaken", 899996, 156000);
		m_server.Server.pStore.SendMail("Awaker", "Awaken", 400005, 2);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_levelup", "tap Btt_use_exp_Slot05", "wait 3",
			"tap Btt_use_exp_Slot05", "wait 1", "tap Btt_menu_skill", "wait 1", "tap Btt_awaken_point", "wait 1", "show",
			"tap slot_awakeing_1awaken", "wait 1", "show", "tap Btt_popup_set_ok_no_ok9999", "wait 1", "show").Split("> show");
		Assert.Contains("Character_Panel/txt_character_Lv: Lv.40", shows[1]);
		Assert.Contains("popup_skill_Awakening_Panel(Clone)awaken/Awakening_pointawaken: Awaken points: 1", shows[1]);
		Assert.Contains("slot_awakeing_1awaken/popup_txt_slot_Awakening_1awaken: Triple Shock Wave", shows[1]);
		Assert.Contains("txt_popup_set_ok_no_contents9999: Awaken this skill?", shows[2]);
		Assert.Contains("txt_popup_set_ok_contents9999: The skill awakened.", shows[3]);
		// The awakened skill spends the point.
		Assert.Contains("Awakening_pointawaken: Awaken points: 0", shows[3]);
	}

	[Fact]
	public void ASkillSwappedIntoAnotherSlotIsKeptAfterARestart()
	{
		var play = new Play();
		var commands = new System.Collections.Generic.List<string>(NewPlayer) { "tap Btt_menu_skill", "wait 1", "tap Btt_select_skill_slot01",
			"wait 1", "tap slot_2select_skill", "wait 1", "tap Btt_GoMain", "wait 1", "show", "tap Btt_popup_set_ok_no_ok9999", "wait 1" };
		string first = play.Run(commands.ToArray());
		// The swap is asked to be saved on leaving the skill view.
		Assert.Contains("txt_popup_set_ok_no_contents9999: Save the skill settings?", first);
		string second = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_new_hunter", "wait 1", "tap Btt_menu_skill", "wait 1",
			"tap Btt_select_skill_slot01", "wait 1", "show");
		Assert.Contains("popup_txt_name_1select_skill: Hurricane Cutter", second);
		Assert.Contains("popup_txt_name_2select_skill: Triple Shock Wave", second);
	}

	[Fact]
	public void CrowPastLevel10KeepsRaisingHisStats()
	{
		var play = NewTeam("Leveler");
		// Team rank 40 and an XL exp potion.
		m_server.Server.pStore.SendMail("Leveler", "Level", 899996, 156000);
		m_server.Server.pStore.SendMail("Leveler", "Level", 400004, 1);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap character_slot1", "wait 1", "show", "tap Tab_cha_levelup",
			"tap Btt_use_exp_Slot04", "wait 1", "tap Tab_cha_base", "wait 1", "show").Split("> show");
		Assert.Contains("Character_Panel/txt_character: Crow", shows[1]);
		Assert.Contains("ui_cha_info_set/playAtt: 111", shows[1]);
		// The potion's 10,000 exp take him to level 14: his level's attack (230) and the passive's.
		Assert.Contains("Character_Panel/txt_character_Lv: Lv.14", shows[2]);
		Assert.Contains("ui_cha_info_set/playAtt: 241", shows[2]);
	}
}
