// Shops (job 11), buying currency (job 12), gacha (job 13) and cores (job 14), played through the host from the lobby.
using System.Linq;
using Xunit;

[Collection("game")]
public class ShopTests
{
	// A new player reaches the lobby and takes the first daily login reward (500 gold).
	static readonly string[] LobbyWith500Gold =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3", "tap Btt_calendar_menu", "wait 3", "tap Btt_close",
	};

	static string Run(params string[] commands)
	{
		return new Play().Run(LobbyWith500Gold.Concat(commands).ToArray());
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
		string output = LastShow(Run("tap Btt_plus_ruby", "wait 1", "tap Btt_buy_ruby01", "wait 1", "show"));
		Assert.Contains("Btt_buy_ruby01/num_buy_ruby01: 100", output);
		Assert.Contains("txt_popup_set_ok_contents9999: The purchase was not completed.", output);
		Assert.Contains("demong_ui_buy_point_set(Clone)/shop_ruby_count: 0", output);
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
		Assert.Contains("group_one_result/txt_item_name_result: Upgrade Stone", output);
		Assert.Contains("Btt_shop_gold01/gold01: 1,000", output);
		Assert.Contains("gold_get_time01: 00:09:5", output);
		Assert.Contains("txt_gold_shop: 500", output);
	}
}
