// Language (job 2), options (3), chat (20), ads/social/leaderboards (23), keys and joypad (24) and the ending (22),
// played through the host with the server stand-in.
using Xunit;

[Collection("game")]
public class MiscTests
{
	[Fact]
	public void LanguageChosenOnTheTitleChangesTextsAndFlagAndIsKept()
	{
		Play play = new Play();
		string output = play.Run("wait 6", "show", "tap Btt_langage", "wait 0.5", "tap Btt_langage_kor_lang", "show");
		Assert.Contains("Btt_langage/Label: Language", output);
		Assert.Contains("Btt_play/Label: 시작", output);
		Assert.Contains("Btt_langage/Label: 언어", output);
		Assert.Contains("image_flag: korea", output);
		output = play.Run("wait 6", "show");
		Assert.Contains("Btt_play/Label: 시작", output);
		Assert.Contains("image_flag: korea", output);
	}
}
