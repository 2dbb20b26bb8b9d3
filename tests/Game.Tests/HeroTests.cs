// Hero management, formation and team buff, inventory, played through the host with the server stand-in.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[Collection("game")]
public class HeroTests
{
	readonly ServerFixture m_server;
	public HeroTests(ServerFixture server) { m_server = server; }

	// A new player from the title to the lobby: team name, first heroes (Lucy, Crow, Irene), team rank 1, no rubies.
	static readonly string[] NewPlayer =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3",
	};

	static string Play(params string[] commands)
	{
		var all = new System.Collections.Generic.List<string>(NewPlayer);
		all.AddRange(commands);
		return new Play().Run(all.ToArray());
	}

	[Fact]
	public void HeroScreenShowsTheStatusAndTheLevelUpPotions()
	{
		string output = Play("tap Btt_new_hunter", "wait 1", "show",
			"tap Tab_cha_levelup", "tap Btt_use_exp_Slot01", "wait 1", "show");
		Assert.Contains("scene Character", output);
		Assert.Contains("Character_Panel/txt_character: Lucy", output);
		Assert.Contains("ui_cha_info_set/playHP: 1,102", output);
		Assert.Contains("ui_cha_info_set/exp_count: 0 / 100", output);
		Assert.Contains("character_slot1/uISp_CharIllust/UIL_char_lever: 1", output);
		// The level-up tab: the next level's stats, and the first potion, none held, opens its shop.
		Assert.Contains("upgrade_next_state/cha_upgrade_playlevel_add: 2", output);
		Assert.Contains("Btt_use_exp_Slot01/Equip_use_exp_max01: +100XP", output);
		Assert.Contains("txt_item_name_buy: Exp Potion S", output);
		Assert.Contains("popup_txt_cost_num_buy: 1 / 0", output);
		Assert.Contains("txt_shop_potion_buy: Not enough rubies", output);
	}

	[Fact]
	public void FormationSavesTheTeamAndShowsTheTeamBuffs()
	{
		string output = Play("tap Btt_formation", "wait 1", "tap Btt_Character0formationUI", "tap Btt_save_formationformationUI",
			"wait 1", "show", "tap Btt_formation", "wait 1", "tap Btt_hunter_buffformationUI", "wait 1", "show");
		// Lucy left the team: Crow leads it in the lobby.
		Assert.Contains("main_char_set_0/cha_name_label_0: Crow", output);
		Assert.Contains("main_char_set_1/cha_name_label_1: Irene", output);
		Assert.DoesNotContain("cha_name_label_2:", output);
		Assert.Contains("txt_buff_name0: Two Partners", output);
		// The buff adds 5% HP (Lucy's 1,102 in the hero status), as it reads.
		Assert.Contains("txt_buff_content0: HP +5%", output);
	}

	[Fact]
	public void InventoryOpensOnEveryItemTab()
	{
		var play = new Play();
		string output = play.Run(NewPlayer.Select(c => c == "type Hunter" ? "type Opener" : c).Concat(new[] { "tap Btt_inventory", "wait 1",
			"show", "tap Btt_inven_material", "show", "tap Btt_inven_close", "show" }).ToArray());
		Assert.Contains("demong_ui_inven_set(Clone)/Btt_inven_all/sprite_select_all: select_tab", output);
		Assert.Contains("demong_ui_inven_set(Clone)/Btt_inven_material/sprite_select_material: select_tab", output);
		// A new player holds no items: nothing is selected.
		Assert.Contains("demong_ui_inven_set(Clone)/txt_Inven_item_info_num: No item selected.", output);
		string closed = output.Substring(output.LastIndexOf("> show"));
		Assert.DoesNotContain("demong_ui_inven_set", closed);

		// Twenty mailed stars swapped for two star boxes; the box chosen is a box to open, both opened at once.
		m_server.Server.pStore.SendMail("Opener", "Stars", 600001, 20);
		string[] shows = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3",
			"tap Btt_close_ok", "tap Btt_close", "tap Btt_inventory", "wait 1", "tap inven_element_all(Clone)0", "tap Btt_inven_item_info_use",
			"wait 1", "press Btt_change_star_max_swap", "release Btt_change_star_max_swap", "tap Btt_change_star_swap", "wait 3",
			"tap inven_element_all(Clone)0", "tap Btt_inven_item_info_use", "wait 1", "show", "press Btt_plus_sell", "release Btt_plus_sell",
			"show", "tap Btt_shop_sell_item_sell", "wait 3", "show").Split("> show");
		Assert.Contains("Btt_inven_etc/new_mark_inven_etc: new_mark", shows[1]);
		Assert.Contains("Btt_inven_item_info_use/new_mark_inven_item_info_use: new_mark", shows[1]);
		Assert.Contains("popup_sell_item_Panel(Clone)_sell/txt_popup_name_sell: Open boxes", shows[1]);
		Assert.Contains("popup_sell_item_Panel(Clone)_sell/popup_txt_num_sell: 1 / 2", shows[1]);
		Assert.Contains("popup_sell_item_Panel(Clone)_sell/popup_txt_num_sell: 2 / 2", shows[2]);
		Assert.Contains("Btt_shop_sell_item_sell/txt_shop_sell_item_sell: Open", shows[2]);
		// The roll is the box's own random table (a new key a player): whatever it gave, the boxes are gone and the
		// inventory holds just what is listed, after a restart too.
		var listed = new Dictionary<string, string>();
		foreach (Match m in Regex.Matches(shows[3], @"receive_image_\d(\d+): (\w+)"))
			listed[m.Groups[2].Value] = Regex.Match(shows[3], "receive_item_count" + m.Groups[1].Value + @": (x\d+)").Groups[1].Value;
		Assert.NotEmpty(listed);
		Assert.Equal(listed, Held(shows[3]));
		Assert.Equal(listed, Held(play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_inventory", "wait 1", "show")));
	}

	// The inventory's slots: each item's icon and count.
	static Dictionary<string, string> Held(string show)
	{
		var held = new Dictionary<string, string>();
		foreach (Match m in Regex.Matches(show, @"inven_element_all\(Clone\)(\d+)/slot_sprite_[a-z]+\d+: (\w+)"))
			held[m.Groups[2].Value] = Regex.Match(show, @"inven_element_all\(Clone\)" + m.Groups[1].Value + @"/txt_item_count\d+: (x\d+)").Groups[1].Value;
		return held;
	}

	[Fact]
	public void WelcomeRubiesBuyPotionsThatLevelTheHeroAndSell()
	{
		string output = Play("tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3", "tap Btt_close_ok", "tap Btt_close",
			"tap Btt_new_hunter", "wait 1", "tap Tab_cha_levelup", "tap Btt_use_exp_Slot01", "tap Btt_plus_buy", "tap Btt_shop_potion_buy",
			"tap Btt_buy_item_Q_ok_item", "wait 1", "tap Btt_use_exp_Slot01", "wait 1", "show",
			"tap Btt_GoMain", "wait 1", "tap Btt_inventory", "wait 1", "tap Btt_inven_item_info_sell", "tap Btt_shop_sell_item_sell", "wait 1", "show");
		// Two potions bought with two of the hundred welcome rubies; one used: its 100 exp stop one short of level 2,
		// since a hero may not pass the team's rank (1).
		Assert.Contains("ui_cha_level_upgrade_set/exp_levelup_count: 99 / 100", output);
		Assert.Contains("Btt_use_exp_Slot01/Equip_use_exp_num01: 1", output);
		Assert.Contains("Character_Panel/txt_character_Lv: Lv.1", output);
		// The last potion sold in the inventory for its 10 gold.
		Assert.Contains("Main_Panel/txt_gold_image001: 10,010", output);
		Assert.Contains("Main_Panel/txt_ruby_image001: 98", output);
	}

	[Fact]
	public void AnEmptyTeamIsNotSaved()
	{
		string output = Play("tap Btt_formation", "wait 1", "tap Btt_Character0formationUI", "tap Btt_Character1formationUI",
			"tap Btt_Character5formationUI", "tap Btt_save_formationformationUI", "tap Btt_close_formation_setting_setformationUI",
			"wait 1", "show");
		Assert.Contains("main_char_set_0/cha_name_label_0: Lucy", output);
		Assert.Contains("main_char_set_2/cha_name_label_2: Irene", output);
	}

	[Fact]
	public void FoodFromTheGoldShopFeedsLucysFirstSkill()
	{
		string output = Play("tap Btt_mail_menu", "wait 2", "tap Btt_mail_receive", "wait 3", "tap Btt_close_ok", "tap Btt_close",
			"tap Btt_shop_gold", "wait 1", "tap Btt_shop_tab_Ruby", "wait 1", "tap Btt_item01", "tap Btt_shop_buy_item_item", "wait 1",
			"tap Btt_item05", "tap Btt_shop_buy_item_item", "wait 1", "tap Btt_shop_tab_gold", "wait 1", "tap Btt_item01",
			"tap Btt_shop_buy_item_item", "wait 2", "tap Btt_item08", "tap Btt_shop_buy_item_item", "wait 2",
			"tap Btt_close_shop_set", "wait 1", "tap Btt_new_hunter", "wait 2", "tap character_slot2", "wait 1", "tap Btt_cha_find", "wait 1",
			"tap Btt_sumon_ok_sumon", "wait 2", "tap Btt_GoMain", "wait 1", "tap Btt_inventory", "wait 1",
			"tap inven_element_all(Clone)1", "tap inven_element_all(Clone)0", "tap Btt_inven_item_info_use", "wait 1",
			"tap Btt_food_element0foodUI", "wait 1", "show");
		// Freyja summoned with ten parts, a stone (500 gold) and 2,000 gold; her two parts left cannot rank her up, and are
		// chosen before the food. Five foods for 500 gold; one fed to the strongest hero fills her first skill's gauge by 10%.
		Assert.Contains("Main_Panel/txt_gold_image001: 7,000", output);
		Assert.Contains("txt_skill_name_num01foodUI: Triple Shock Wave", output);
		Assert.Contains("txt_skill_exp_num01foodUI: 10%", output);
		Assert.Contains("txt_food_num0foodUI: x4", output);
	}

	[Fact]
	public void TheTeamSetRenamesTheTeam()
	{
		string[] shows = Play("tap Btt_team_name_back", "wait 1", "tap Btt_change_team_name", "wait 1", "show", "tap Input_nick", "type Renamed",
			"tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999", "wait 1", "tap Btt_close_team", "wait 1", "tap Btt_team_name_back", "wait 1",
			"show").Split("> show");
		Assert.Contains("popup_nickname_Panel(Clone)/popup_txt_nick_Title: Change team name", shows[1]);
		Assert.Contains("Main_Panel/txt_player_name: Renamed", shows[2]);
		Assert.Contains("demong_team_set(Clone)/Label_team_name: Renamed", shows[2]);
	}
}
