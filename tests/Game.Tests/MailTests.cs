// Mail, quests and daily login, special events, tutorial and notices, played through the host with the server
// stand-in.
using System.IO;
using Xunit;

[Collection("game")]
public class MailTests
{
	// A new player from the title to the lobby, then long enough there for the server's mail to arrive.
	static readonly string[] NewPlayer =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3",
	};

	static string[] Then(params string[] commands)
	{
		var all = new System.Collections.Generic.List<string>(NewPlayer);
		all.AddRange(commands);
		return all.ToArray();
	}

	// A new account's welcome mails (gold and ruby): listed, one received, then the rest at once.
	[Fact]
	public void WelcomeMailsAreListedAndReceived()
	{
		string output = new Play().Run(Then(
			"tap Btt_mail_menu", "wait 1", "show",
			"tap Btt_get_ok0", "wait 1", "show",
			"tap Btt_receive_item_ok", "tap Btt_mail_receive", "wait 1", "show",
			"tap Btt_receive_item_ok", "wait 1", "show"));
		string[] shows = output.Split("> show");
		Assert.Contains("mail_element(Clone)0/txt_mail0: Welcome", shows[1]);
		Assert.Contains("reward_count0: x10,000", shows[1]);
		Assert.Contains("mail_element(Clone)1/txt_mail1: Welcome", shows[1]);
		Assert.Contains("reward_count1: x100", shows[1]);
		Assert.Contains("receive_item_name0: Gold", shows[2]);
		Assert.Contains("txt_gold_image001: 10,000", shows[2]);
		Assert.DoesNotContain("mail_element(Clone)1", shows[2]);
		Assert.Contains("receive_item_name0: Ruby", shows[3]);
		Assert.Contains("txt_ruby_image001: 100", shows[3]);
		Assert.Contains("txt_mail_not_anymore: You have no mail.", shows[4]);
		Assert.DoesNotContain("mail_element(Clone)", shows[4]);
	}

	// Mail taken once is not given again: not on the next start, not by the server.
	[Fact]
	public void ReceivedMailDoesNotComeBack()
	{
		Play play = new Play();
		play.Run(Then("tap Btt_mail_menu", "wait 1", "tap Btt_mail_receive", "wait 1"));
		string output = play.Run("wait 6", "tap Btt_play", "wait 5", "tap Btt_mail_menu", "wait 1", "show");
		Assert.Contains("txt_gold_image001: 10,000", output);
		Assert.Contains("txt_ruby_image001: 100", output);
		Assert.Contains("txt_mail_not_anymore: You have no mail.", output);
		Assert.DoesNotContain("mail_element(Clone)", output);
	}

	// Daily login (the lobby's calendar) gives the first day's gold once; the quest board lists the story, daily and
	// achievement quests, and the achievement a new save has met is claimed for its ruby.
	[Fact]
	public void DailyLoginAndQuestBoard()
	{
		string output = new Play().Run(Then(
			"tap Btt_calendar_menu", "wait 2", "show", "tap Btt_close", "tap Btt_calendar_menu", "wait 2", "show", "tap Btt_close",
			"tap Btt_mission", "wait 1", "show", "tap Btt_Quest_tab_Daily", "wait 1", "show",
			"tap Btt_Quest_tab_Achieve", "wait 1", "show", "tap Btt_get_ok0", "wait 1", "show",
			"tap Btt_receive_item_quest", "tap Btt_get_ok0", "wait 1", "show"));
		string[] shows = output.Split("> show");
		Assert.Contains("popup_item_num1: x500", shows[1]);
		Assert.Contains("popup_login_check1: check", shows[1]);
		Assert.DoesNotContain("popup_login_check2", shows[1]);
		Assert.Contains("txt_gold_image001: 500", shows[1]);
		Assert.Contains("txt_gold_image001: 500", shows[2]);
		Assert.DoesNotContain("popup_login_check2", shows[2]);
		Assert.Contains("Quest_name0: First Mission", shows[3]);
		Assert.Contains("Quest_num_010: 0 / 1", shows[3]);
		Assert.Contains("Quest_name0: Daily Missions", shows[4]);
		Assert.Contains("Quest_name0: Lucy Joins", shows[5]);
		Assert.Contains("Quest_num_010: 1 / 1", shows[5]);
		Assert.Contains("Quest_name1: Monster Hunter", shows[5]);
		Assert.Contains("receive_item_name0: Ruby", shows[6]);
		Assert.Contains("txt_ruby_image001: 10", shows[6]);
		Assert.Contains("Quest_name0: Monster Hunter", shows[6]);
		Assert.DoesNotContain("Lucy Joins", shows[6]);
		Assert.Contains("txt_ruby_image001: 10", shows[7]);
	}

	// The login event counts the day's login; its ruby is claimed once. The first purchase pack is listed; buying it
	// through the store answers unpaid and gives nothing.
	[Fact]
	public void LoginEventRewardIsClaimedOnce()
	{
		string output = new Play().Run(Then(
			"tap Btt_event_menu", "wait 1", "tap special_group_event1", "wait 1", "show", "tap Btt_close_event",
			"tap Btt_calendar_menu", "wait 2", "tap Btt_close", "tap Btt_event_menu", "wait 1", "tap special_group_event1", "wait 1",
			"tap Btt_item_get", "wait 1", "show", "tap Btt_receive_item_event_reward", "tap Btt_item_get", "wait 1", "show",
			"tap first_event_set", "wait 1", "show", "tap btn_first_event_element611", "wait 1", "show"));
		string[] shows = output.Split("> show");
		Assert.Contains("txt_group_one: Login Event", shows[1]);
		Assert.Contains("txt_count_one: Log in 1 day(s) and get the reward.", shows[1]);
		Assert.Contains("reward1_count: x50", shows[1]);
		Assert.DoesNotContain("item_reward_ok_one", shows[1]);
		Assert.Contains("receive_item_name0: Ruby", shows[2]);
		Assert.Contains("receive_item_count0: x50", shows[2]);
		Assert.Contains("txt_ruby_image001: 50", shows[2]);
		Assert.Contains("item_reward_ok_one: reward_ok", shows[2]);
		Assert.Contains("txt_ruby_image001: 50", shows[3]);
		Assert.DoesNotContain("receive_item_name0", shows[3]);
		Assert.Contains("first_event_element_title611: First Purchase Reward", shows[4]);
		Assert.Contains("first_event_element_cash611: 1.99", shows[4]);
		// The store is asked for the pack by the index a paid answer credits (611..613 give the first purchase reward).
		Assert.Contains("doPurchase(611, firstbuy_1,", shows[4]);
		Assert.Contains("txt_popup_set_ok_contents9999: The purchase was not completed.", shows[5]);
		Assert.Contains("txt_ruby_image001: 50", shows[5]);
		Assert.DoesNotContain("first_event_element_buy_check611", shows[5]);
	}

	// The first time in the lobby, once the five main ads of the ad network have played (6 s of real time each), the
	// guide's talk (tutorial step 1) runs; when it is done, the day's notice shows, then (in an EU region) the privacy
	// choice, and after it the daily login reward.
	[Fact]
	public void GuideTalkThenNoticeThenDailyLogin()
	{
		var commands = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 5; i++) { commands.Add("sleep 6.1"); commands.Add("wait 0.2"); }
		commands.AddRange(new[] { "wait 3", "show", "tap Btt_next_talktalkBox", "wait 3", "show", "tap Btt_next_talktalkBox", "wait 1", "show",
			"tap Btt_attention_ok", "wait 2", "show", "tap Btt_privacy_ok", "wait 2", "show" });
		var play = new Play();
		play.Environment["LANG"] = "en_IE.UTF-8";
		string[] shows = play.Run(Then(commands.ToArray())).Split("> show");
		Assert.Contains("popup_talk_set(Clone)talkBox/event_txt0: Guide", shows[1]);
		Assert.Contains("event_txt0: Welcome to the lobby, hunter!", shows[1]);
		Assert.Contains("event_txt0: Your mail and missions hold rewards for you.", shows[2]);
		Assert.DoesNotContain("talkBox", shows[3]);
		Assert.Contains("txt_attention: Notice: thank you for playing!", shows[3]);
		Assert.DoesNotContain("popup_daily_panel", shows[3]);
		Assert.DoesNotContain("popup_attention_Panel", shows[4]);
		Assert.Contains("txt_privacy: May we and our ad partners use your data to show you personalised ads?", shows[4]);
		Assert.Contains("privacy_Checkbox/txt_privacy_agree: I agree", shows[4]);
		Assert.DoesNotContain("popup_daily_panel", shows[4]);
		// OK with the box left unticked: no consent, told to the ad networks.
		Assert.Contains("[Tapjoy stand-in] SetUserConsent 0", shows[4]);
		Assert.Contains("[AppLovin stand-in] SetHasUserConsent FALSE", shows[4]);
		Assert.DoesNotContain("popup_privacy_Panel", shows[5]);
		Assert.Contains("popup_item_num1: x500", shows[5]);
		Assert.Contains("popup_login_check1: check", shows[5]);
		Assert.Contains("txt_gold_image001: 500", shows[5]);
	}

	// Spending the first day's 500 gold in the gold shop clears today's quest: its reward pops up, is taken, and a
	// system message tells what was got, then goes.
	[Fact]
	public void ClearedQuestRewardPopsUpWithASystemMessage()
	{
		string[] shows = new Play().Run(Then("tap Btt_calendar_menu", "wait 3", "tap Btt_close", "tap Btt_shop_gold", "tap Btt_shop_tab_gold",
			"tap Btt_item01", "tap Btt_shop_buy_item_item", "wait 1", "show", "tap Btt_quest_reward_getreservReward", "wait 0.5", "show",
			"wait 3", "show")).Split("> show");
		Assert.Contains("Quest_namereservReward: Spend 500 gold today.", shows[1]);
		Assert.Contains("reward01_numreservReward: 10", shows[1]);
		Assert.DoesNotContain("popup_quest_reward_Panel", shows[2]);
		Assert.Contains("txt_ruby_image001: 10", shows[2]);
		Assert.Contains("ui_item_message(Clone)0/event_txt0: Got Ruby x10", shows[2]);
		Assert.DoesNotContain("ui_item_message", shows[3]);
	}

	// The lobby's community button and the battle pause's open the community page in the web view over the notice
	// frame; Escape or the frame's close button closes it.
	[Fact]
	public void CommunityPageOpensFromTheLobbyAndThePause()
	{
		string[] shows = new Play().Run(Then("tap Btt_community_menu", "wait 0.5", "show", "key Escape", "wait 0.5", "show",
			"tap Btt_select_mission", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 4", "key Escape", "wait 0.5",
			"tap Btt_stop_Communitystop", "wait 0.5", "show", "tap Btt_notice_close", "wait 0.5", "show")).Split("> show");
		Assert.Contains("[WebMediator stand-in] Show http", shows[0]);
		Assert.DoesNotContain("[WebMediator stand-in] Hide", shows[0]);
		Assert.Contains("[WebMediator stand-in] Hide", shows[1]);
		Assert.Contains("[WebMediator stand-in] Show http", shows[2]);
		Assert.DoesNotContain("[WebMediator stand-in] Hide", shows[2]);
		// shown over the pause, then closed
		Assert.Contains("txt_stopstop: Paused", shows[3]);
		Assert.Contains("[WebMediator stand-in] Hide", shows[3]);
	}

	// A game older than the server's version stops at the patch screen with the update popup, which opens the store.
	[Fact]
	public void ANewerVersionOnTheServerAsksForTheUpdate()
	{
		var play = new Play { Root = ServerFixture.Root + "-old" };
		foreach (string file in Directory.GetFiles(ServerFixture.Root, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(play.Root, Path.GetRelativePath(ServerFixture.Root, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy, true);
		}
		string settings = Path.Combine(play.Root, "Assets", "StreamingAssets", "DefaultSetting.xml");
		File.WriteAllText(settings, File.ReadAllText(settings).Replace("code=\"1\"", "code=\"0\""));
		string output = play.Run("wait 6", "show", "tap Btt_version_update", "wait 1");
		Assert.Contains("popup_version_update(Clone)/txt_version_update: A new version is out.", output);
		Assert.Contains("Application.OpenURL: market://details?id=", output);
	}
}
