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
}
