// The start and the local save file, played through the host with the server stand-in.
using Xunit;

[Collection("game")]
public class StartTests
{
	// A new player: the patch scene, the title, the team name, the first hero selection, the lobby.
	static readonly string[] NewPlayer =
	{
		"wait 6", "tap Btt_play", "tap Input_nick", "type Hunter", "tap Btt_nickname_ok", "tap Btt_popup_set_ok_no_ok9999",
		"wait 2", "tap Btt_ok", "tap Btt_select", "wait 3", "show",
	};

	[Fact]
	public void TitleReachesTheLobby()
	{
		string output = new Play().Run(NewPlayer);
		Assert.Contains("scene Main", output);
		Assert.Contains("txt_player_name: Hunter", output);
	}

	[Fact]
	public void SecondRunComesBackToTheLobbyWithTheSameHero()
	{
		Play play = new Play();
		play.Run(NewPlayer);
		string output = play.Run("wait 6", "tap Btt_play", "wait 3", "show");
		Assert.Contains("scene Main", output);
		Assert.Contains("txt_player_name: Hunter", output);
		Assert.Contains("main_char_set_0/cha_name_label_0: Lucy", output);
	}
}
