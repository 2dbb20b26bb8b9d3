// Mail (job 15), quests and daily login (job 16), special events (job 17), tutorial and notices (job 21), played
// through the host with the server stand-in.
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
}
