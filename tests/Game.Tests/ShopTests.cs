// Shops, buying currency, gacha and cores, played through the host from the lobby.
using System.Linq;
using Xunit;

[Collection("game")]
public class ShopTests
{
	readonly ServerFixture m_server;
	public ShopTests(ServerFixture server) { m_server = server; }

	// A new player reaches the lobby and takes the first daily login reward (500 gold).
	static readonly string[] LobbyWith500Gold =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3", "tap Btt_calendar_menu", "wait 3", "tap Btt_close",
	};

	// A new player reaches the lobby and takes the server's welcome mails (10,000 gold and 100 ruby).
	static readonly string[] LobbyWithWelcomeMail =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3", "tap Btt_mail_menu", "wait 1", "tap Btt_mail_receive", "wait 1",
		"tap Btt_receive_item_ok", "wait 1", "tap Btt_close", "wait 1",
	};

	static string Run(params string[] commands)
	{
		return new Play().Run(LobbyWith500Gold.Concat(commands).ToArray());
	}

	static string RunWithMail(params string[] commands)
	{
		return new Play().Run(LobbyWithWelcomeMail.Concat(commands).ToArray());
	}

	// What the last `show` printed.
	static string LastShow(string output)
	{
		return output.Substring(output.LastIndexOf("> show"));
	}

	[Fact]
	public void GoldShopBuysTheFirstSlotWithGold()
	{
		string output = Run("tap Btt_shop_gold", "tap Btt_shop_tab_gold", "show", "tap Btt_item01", "tap Btt_shop_buy_item_item", "wait 1", "show");
		string before = output.Substring(0, output.LastIndexOf("> show"));
		Assert.Contains("txt_gold_shop: 500", before);
		Assert.Contains("Btt_item01/txt_item_price01: 500", before);
		string after = LastShow(output);
		Assert.Contains("txt_gold_shop: 0", after);
		Assert.Contains("Btt_item01/txt_item_sell_ok01: SOLD", after);
		Assert.Contains("core_mix_set(Clone)/txt_core_mix: Upgrade Stone", after);
	}

	[Fact]
	public void StorePurchaseOfRubyAnswersUnpaid()
	{
		string all = Run("tap Btt_plus_ruby", "wait 1", "tap Btt_buy_ruby01", "wait 1", "show");
		// The store is asked for the pack by the index a paid answer credits (601..606 add the pack's ruby).
		Assert.Contains("doPurchase(601, ruby_100,", all);
		string output = LastShow(all);
		Assert.Contains("Btt_buy_ruby01/num_buy_ruby01: 100", output);
		Assert.Contains("txt_popup_set_ok_contents9999: The purchase was not completed.", output);
		Assert.Contains("demong_ui_buy_point_set(Clone)/shop_ruby_count: 0", output);
	}

	// The extra exchanges and the paid ruby draw confirm with the good they sell; the offer wall opens once the phone
	// grants the account permission.
	[Fact]
	public void OfferWallOpensAndExtraExchangesAndThePaidRubyDrawShowWhatTheySell()
	{
		string[] shows = RunWithMail("tap Btt_plus_ruby", "wait 1", "tap Btt_show_ADpop_menu01", "wait 1", "tap Btt_buy_point_gold", "wait 1",
			"tap Btt_popup_buy_gold_add", "wait 1", "show", "tap Btt_close_item", "tap Btt_buy_point_action", "wait 1",
			"tap Btt_popup_buy_action_point_add", "wait 1", "show", "tap Btt_close_item", "tap Btt_buy_point_close", "wait 1",
			"tap Btt_shop_gold", "wait 1", "tap Btt_shop_cash01", "wait 3", "tap Btt_shop_cash01", "wait 1", "show").Split("> show");
		Assert.Contains("[IGAWorks stand-in] openOfferwall", shows[0]);
		Assert.Contains("txt_item_name_item: Extra Gold Purchase", shows[1]);
		Assert.Contains("txt_item_ex_item: Buy gold one more time today.", shows[1]);
		Assert.Contains("txt_item_name_item: Extra Action Point Purchase", shows[2]);
		Assert.Contains("txt_slot_num_item: x1", shows[2]);
		Assert.Contains("txt_item_name_item: Ruby Draw", shows[3]);
		Assert.Contains("txt_item_ex_item: Draws goods, hero parts or a hero.", shows[3]);
		Assert.Contains("popup_txt_cost_buy_item_num_item: 30", shows[3]);
	}

	// The core draws open at the weapon's sixth level; each button shows its own count.
	[Fact]
	public void CoreDrawButtonsShowTheirOwnCounts()
	{
		var play = new Play();
		play.Run(LobbyWith500Gold[0], LobbyWith500Gold[1], LobbyWith500Gold[2], "type Drawer", LobbyWith500Gold[4], LobbyWith500Gold[5],
			LobbyWith500Gold[6], LobbyWith500Gold[7], LobbyWith500Gold[8], LobbyWith500Gold[9]);
		// Team rank 10, an XL exp potion (Lucy to level 10) and stones for the weapon's fifth level.
		foreach (var item in new[] { new[] { 899996, 9000 }, new[] { 400004, 1 }, new[] { 300001, 3 } })
			m_server.Server.pStore.SendMail("Drawer", "Draw", item[0], item[1]);
		var commands = new System.Collections.Generic.List<string> { "wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 2",
			"tap Btt_mail_receive", "wait 3", "tap Btt_close_ok", "tap Btt_close", "tap Btt_new_hunter", "wait 1", "tap Tab_cha_levelup",
			"tap Btt_use_exp_Slot04", "wait 1", "tap Btt_EquipSlot01", "wait 1" };
		for (int i = 0; i < 4; i++) commands.AddRange(new[] { "tap Btt_upgrade_item", "wait 1" });
		commands.AddRange(new[] { "tap Btt_expansion_item", "wait 1", "tap Btt_core_gacha", "wait 1", "show" });
		string output = LastShow(play.Run(commands.ToArray()));
		Assert.Contains("Btt_core_gacha_gold01/txt_core_gacha_spc: 1 draw", output);
		Assert.Contains("Btt_core_gacha_cash01/txt_core_gacha_spc3: 1 draw", output);
		Assert.Contains("Btt_core_gacha_gold02/txt_core_gacha_spc02: 10  times", output);
	}

	[Fact]
	public void GoldExchangeWithoutRubyAsksToBuyRuby()
	{
		string all = Run("tap Btt_plus_gold", "wait 1", "show", "tap Btt_popup_buy_gold", "tap Btt_buy_cash_ok1", "wait 1", "show");
		Assert.Contains("txt_popup_buy_gold_max: (Today 5/5 times)", all);
		string output = LastShow(all);
		Assert.Contains("Btt_buy_ruby01/num_buy_ruby01: 100", output);
		Assert.Contains("sprite_select_buy_point_ruby: select_tab", output);
		Assert.Contains("demong_ui_buy_point_set(Clone)/shop_gold_count: 500", output);
	}

	[Fact]
	public void ShopGachaDrawsFreeThenCostsGold()
	{
		string output = LastShow(Run("tap Btt_shop_gold", "wait 1", "tap Btt_shop_gold01", "wait 2", "show"));
		Assert.Contains("txt_buy_EXP_name_result: Gold Draw", output);
		Assert.Matches("group_one_result/txt_item_name_result: \\S", output);
		Assert.Contains("Btt_shop_gold01/gold01: 1,000", output);
		Assert.Contains("gold_get_time01: 00:09:5", output);
		Assert.Contains("txt_gold_shop: 500", output);
	}

	[Fact]
	public void ShopResetCostsRubyAndPutsBackTheSoldSlot()
	{
		string all = RunWithMail("tap Btt_shop_gold", "wait 1", "tap Btt_shop_tab_gold", "wait 1", "tap Btt_item01",
			"tap Btt_shop_buy_item_item", "wait 1", "show", "tap Btt_reset_shop_set", "show", "tap Btt_buy_item_Q_ok_item", "wait 1", "show");
		string[] shows = all.Split("> show");
		Assert.Contains("Btt_item01/txt_item_sell_ok01: SOLD", shows[1]);
		Assert.Contains("txt_gold_shop: 9,500", shows[1]);
		Assert.Contains("popup_txt_goods_item: Shop Reset", shows[2]);
		Assert.Contains("cash_group_item/cash_price_item: 20", shows[2]);
		Assert.Contains("txt_ruby_shop: 80", shows[3]);
		Assert.DoesNotContain("txt_item_sell_ok01", shows[3]);
		Assert.Contains("Btt_item01/txt_item_price01: 500", shows[3]);
	}

	[Fact]
	public void RubyExchangesForGoldUpToTheDailyLimit()
	{
		string output = LastShow(RunWithMail("tap Btt_plus_gold", "wait 1", "tap Btt_popup_buy_gold", "wait 1", "show"));
		Assert.Contains("shop_gold_count: 11,000", output);
		Assert.Contains("shop_ruby_count: 90", output);
		Assert.Contains("txt_popup_buy_gold_max: (Today 4/5 times)", output);
		Assert.Contains("core_mix_set(Clone)/txt_core_mix: Gold x 1,000", output);
	}

	[Fact]
	public void GoldTenDrawGivesTenGoodsWithAtLeastTwoHeroParts()
	{
		string output = LastShow(RunWithMail("tap Btt_shop_gold", "wait 1", "tap Btt_shop_gold02", "wait 2", "show"));
		Assert.Contains("txt_buy_EXP_name_result: Gold Draw x10", output);
		Assert.Contains("txt_gold_shop: 1,000", output);
		for (int i = 1; i <= 10; i++)
			Assert.Contains("buy_slot" + (i < 10 ? "0" + i : "10") + "_result/", output);
		int parts = output.Split('\n').Count(line => line.Contains("/sprite_item_part") && line.Contains("_result: part_"));
		Assert.True(parts >= 2, "hero parts in a ten draw: " + parts);
	}

	[Fact]
	public void TenPartsFromTheRubyShopSummonFreyja()
	{
		string all = RunWithMail("tap Btt_shop_gold", "wait 1", "tap Btt_shop_tab_Ruby", "wait 1", "tap Btt_item01", "tap Btt_shop_buy_item_item",
			"wait 1", "tap Btt_shop_tab_gold", "wait 1", "tap Btt_item01", "tap Btt_shop_buy_item_item", "wait 2", "tap Btt_close_shop_set",
			"wait 1", "tap Btt_new_hunter", "wait 2", "tap character_slot2", "wait 1", "tap Btt_cha_find", "wait 1", "show",
			"tap Btt_sumon_ok_sumon", "wait 2", "show", "tap cha_get_bg02", "wait 1", "tap Btt_GoMain", "wait 3", "show");
		string[] shows = all.Split("> show");
		Assert.Contains("UI_character_buy/exp_cha_find_count: 10 / 10", shows[1]);
		Assert.Contains("Btt_cha_find/label_cha_find: Summon", shows[1]);
		Assert.Contains("txt_slot1_sumon: 10/10", shows[1]);
		Assert.Contains("txt_slot2_sumon: 1/1", shows[1]);
		Assert.Contains("txt_use_gold_num_sumon: 2,000", shows[1]);
		Assert.Contains("cha_get_set(Clone)/txt_cha_get_name: Freyja", shows[2]);
		Assert.Contains("Character_Panel/txt_power_value: 188", shows[2]);
		Assert.DoesNotContain("popup_sumon_panel", shows[2]);
		// The summon takes its 2,000 gold: 9,500 left after the stone, 7,500 after.
		Assert.Contains("Main_Panel/txt_gold_image001: 7,500", shows[3]);
	}

	// Eight attack cores from the gold shop, the first upgraded with the cores auto chosen for it.
	static readonly string[] EightCoresInTheCorePopup =
	{
		"tap Btt_shop_gold", "wait 1", "tap Btt_shop_tab_gold", "wait 1", "tap Btt_item02", "tap Btt_shop_buy_item_item", "wait 2",
		"tap Btt_item03", "tap Btt_shop_buy_item_item", "wait 2", "tap Btt_close_shop_set", "wait 1", "tap Btt_new_hunter", "wait 2",
		"tap Btt_menu_Upgrade", "wait 1", "tap Btt_core_inven_open", "wait 1", "show",
		"tap demong3_rune_item_reuse(Clone)0_coreList", "wait 1", "tap Btt_core_upgrade02_core", "wait 1",
		"tap Btt_core_auto_set_upgrade", "wait 1", "show", "tap Btt_core_upgrade_upgrade", "wait 3", "show",
		"press Btt_core_upgrade_item_upgrade", "show", "release Btt_core_upgrade_item_upgrade",
	};

	[Fact]
	public void CoreUpgradeFeedsFiveCoresToLevelFive()
	{
		string[] shows = RunWithMail(EightCoresInTheCorePopup).Split("> show");
		Assert.Contains("demong3_rune_item_reuse(Clone)7_coreList/slot_sprite7_coreList: icon_core_1_1", shows[1]);
		Assert.DoesNotContain("demong3_rune_item_reuse(Clone)8_coreList/slot_sprite8", shows[1]);
		Assert.Contains("popup_core_upgrade_item_name_upgrade: Attack Core", shows[2]);
		Assert.Contains("popup_txt_core_upgrade_stat01_pre_num_upgrade: 0", shows[2]);
		Assert.Contains("popup_txt_core_upgrade_stat01_next_num_upgrade: 5", shows[2]);
		Assert.Contains("txt_use_core_upgrade_gold_num_upgrade: 500", shows[2]);
		Assert.Contains("popup_txt_core_upgrade_stat01_pre_num_upgrade: 5", shows[3]);
		Assert.Contains("popup_txt_core_upgrade_stat02_pre_num_upgrade: +15", shows[3]);
		Assert.DoesNotContain("demong3_rune_item_reuse(Clone)3_coreList/slot_sprite3_coreList: icon_core", shows[3]);
		// Held, the upgraded core's detail shows its level and its stat at that level.
		Assert.Contains("Inven_item_info_upgradeItemDetail: +5", shows[4]);
		Assert.Contains("txt_Inven_item_statItemDetail: Attack +15", shows[4]);
	}

	[Fact]
	public void TwoLevelFiveCoresMixIntoOneOfTheNextGrade()
	{
		string[] upgrade = { "tap Btt_core_upgrade02_core", "wait 1", "tap Btt_core_auto_set_upgrade", "wait 1", "tap Btt_core_upgrade_upgrade",
			"wait 3", "tap btt_core_upgrade_close_upgrade", "wait 1" };
		var commands = new System.Collections.Generic.List<string> { "tap Btt_shop_gold", "wait 1", "tap Btt_shop_tab_gold", "wait 1" };
		foreach (string slot in new[] { "Btt_item02", "Btt_item03", "Btt_item04" })
			commands.AddRange(new[] { "tap " + slot, "tap Btt_shop_buy_item_item", "wait 2" });
		commands.AddRange(new[] { "tap Btt_close_shop_set", "wait 1", "tap Btt_new_hunter", "wait 2", "tap Btt_menu_Upgrade", "wait 1",
			"tap Btt_core_inven_open", "wait 1", "tap demong3_rune_item_reuse(Clone)0_coreList", "wait 1" });
		commands.AddRange(upgrade);
		// the level 5 core sorts last: unmark it, mark a new one and upgrade that too
		commands.AddRange(new[] { "tap demong3_rune_item_reuse(Clone)6_coreList", "wait 1", "tap demong3_rune_item_reuse(Clone)0_coreList", "wait 1" });
		commands.AddRange(upgrade);
		commands.AddRange(new[] { "tap Btt_core_mix02_core", "wait 1", "tap Btt_Rune0_list", "wait 1", "show", "tap Btt_mix_core_mix", "show", "wait 2", "show" });
		string[] shows = RunWithMail(commands.ToArray()).Split("> show");
		Assert.Contains("Btt_Rune0_list/rune_grade_num0_list: +5", shows[1]);
		Assert.Contains("popup_use_core_mix_price_mix: 1,000", shows[1]);
		Assert.Matches("core_mix_set\\(Clone\\)/txt_core_mix: Attack Core\\+|Critical Core\\+", shows[2]);
		Assert.Contains("demong3_rune_item_reuse(Clone)0_coreList/slot_sprite0_coreList: icon_core_1_2", shows[3]);
		Assert.DoesNotContain("demong3_rune_item_reuse(Clone)1_coreList/slot_sprite1_coreList: icon", shows[3]);
	}
}
