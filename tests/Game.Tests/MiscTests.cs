// Language, options, chat, ads/social/leaderboards, keys and joypad, played through the host with the server
// stand-in.
using Xunit;

[Collection("game")]
public class MiscTests
{
	// A new player up to the lobby, and a returning one.
	static readonly string[] NewPlayer = Named("Hunter");
	/// <summary>
	/// Passes the title, enters the nickname, confirms its popup and reaches the lobby. Use it only
	/// on a fresh Play.
	/// </summary>
	static string[] Named(string strName)
	{
		return new[] { "wait 6", "tap Btt_play", "tap Input_nick", "type " + strName, "tap Btt_nickname_ok",
			"tap Btt_popup_set_ok_no_ok9999", "wait 2", "tap Btt_ok", "tap Btt_select", "wait 3" };
	}
	/// <summary>
	/// For a later Run on the same Play, where the nickname is kept, so only the title is passed.
	/// </summary>
	static readonly string[] Returning = { "wait 6", "tap Btt_play", "wait 3" };

	/// <summary>
	/// Builds a new array and leaves first untouched, so the shared static sequences can be reused
	/// by every test.
	/// </summary>
	static string[] Then(string[] first, params string[] more)
	{
		return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(first, more));
	}

	[Fact]
	public void LanguageChosenOnTheTitleChangesTextsAndFlagAndIsKept()
	{
		Play play = new Play();
		string output = play.Run("wait 6", "show", "tap Btt_langage", "wait 0.5", "tap Btt_langage_kor_lang", "show");
		// This label comes from the first show, which runs before the language is changed. The
		// Korean texts come from the second show.
		Assert.Contains("Btt_langage/Label: Language", output);
		Assert.Contains("Btt_play/Label: 시작", output);
		Assert.Contains("Btt_langage/Label: 언어", output);
		Assert.Contains("image_flag: korea", output);
		// A second Run on the same Play restarts the game, so this checks the choice was kept.
		output = play.Run("wait 6", "show");
		Assert.Contains("Btt_play/Label: 시작", output);
		Assert.Contains("image_flag: korea", output);
	}

	[Fact]
	public void LanguageChosenInTheOptionsChangesTheLobbyAndTheOptions()
	{
		string output = new Play().Run(Then(NewPlayer, "tap Btt_option", "wait 0.5", "tap Btt_langage", "wait 0.5",
			"tap Btt_langage_kor_lang", "wait 0.5", "show"));
		Assert.Contains("Main_Panel/txt_Rank: 랭크", output);
		Assert.Contains("demong_option_set(Clone)/Label_option: 옵션", output);
		Assert.Contains("Btt_langage/image_flag: korea", output);
	}

	[Fact]
	public void SpanishChosenInTheOptionsReadsTheLobbyInSpanish()
	{
		string output = new Play().Run(Then(NewPlayer, "tap Btt_option", "wait 0.5", "tap Btt_langage", "wait 0.5",
			"tap Btt_langage_esp_lang", "wait 0.5", "show"));
		Assert.Contains("Main_Panel/txt_Rank: Rango", output);	// text 10000004 of the esp block
		Assert.Contains("Btt_langage/image_flag: spain", output);
	}

	[Fact]
	public void OptionsAreKeptAfterARestart()
	{
		Play play = new Play();
		play.Run(Then(NewPlayer, "tap Btt_option", "wait 0.5", "tap BGM_Checkbox02", "tap Vibration_Checkbox01",
			"tap graphic_Checkbox03", "tap control_Checkbox01", "tap event_Checkbox02", "wait 0.5", "tap Btt_close"));
		string output = play.Run(Then(Returning, "tap Btt_option", "wait 0.5", "show"));
		Assert.Contains("BGM_Checkbox02: on", output);
		Assert.Contains("FXS_Checkbox02: on", output);	// music off turns the effects off too
		Assert.Contains("Vibration_Checkbox01: on", output);
		Assert.Contains("graphic_Checkbox03: on", output);
		// Ticking graphic_Checkbox03 leaves 02 off, so only one graphics level is on at a time.
		Assert.Contains("graphic_Checkbox02: off", output);
		Assert.Contains("control_Checkbox01: on", output);
		Assert.Contains("event_Checkbox02: on", output);
	}

	[Fact]
	public void CouponEntryOpensTheCouponDialog()
	{
		string output = new Play().Run(Then(NewPlayer, "tap Btt_option", "wait 0.5", "tap Btt_coupon", "wait 0.5", "show"));
		Assert.Contains("[IGAWorks stand-in] showCouponDialog", output);
		Assert.Contains("scene Main", output);
	}

	[Fact]
	public void ChatMessageGoesToTheChatServerAndComesBackOnTheChatWindow()
	{
		// The sleeps between short waits give the chat round trip time to come back before the
		// window is read.
		string output = new Play().Run(Then(Named("Chatter"), "tap Btt_chat", "wait 0.1", "sleep 0.3", "wait 0.1",
			"tap Input_chat", "type Hello there", "tap Btt_chat_send", "wait 0.1", "sleep 0.3", "wait 0.1", "show",
			"tap Btt_chat_close", "show"));
		Assert.Contains("[SendBird stand-in] ActiveUI True", output);
		Assert.Contains("popup_chat(Clone)/Label_chat_list: Chatter : Hello there", output);
		// The input field is emptied once the message is sent.
		Assert.DoesNotContain("popup_chat(Clone)/Input_chat/Label_chat_input: Hello", output);
		Assert.Equal(1, output.Split("Label_chat_list").Length - 1);	// closed at the last show
	}

	[Fact]
	public void KeysCloseTheOptionsOpenTheChatAndAskToQuit()
	{
		// First Escape closes the options and KeypadEnter opens the chat. Of the next two Escapes,
		// one closes the chat and the other asks to quit.
		string output = new Play().Run(Then(NewPlayer, "tap Btt_option", "wait 0.5", "key Escape", "wait 0.2", "show",
			"key KeypadEnter", "wait 0.2", "show", "key Escape", "key Escape", "wait 0.2", "show",
			"tap Btt_quit_ok0", "show"));
		// Each show starts with "scene Main", so shows[0] holds what came before the first show
		// and shows[i] is the i-th show.
		string[] shows = output.Split("scene Main");
		Assert.DoesNotContain("demong_option_set(Clone)", shows[1]);
		Assert.Contains("popup_chat(Clone)/Label_chat_list", shows[2]);
		Assert.DoesNotContain("popup_chat(Clone)", shows[3]);
		Assert.Contains("popup_quit_Panel(Clone)0/Label_quit0: Quit the game?", shows[3]);
		// Quit ends the game: no command after it runs.
		Assert.Contains("> tap Btt_quit_ok0\nApplication.Quit\n", output);
		// Nothing after the quit may produce output.
		Assert.DoesNotContain("> show", output.Split("Application.Quit")[1]);
	}

	[Fact]
	public void JoypadMovesThePointerClicksAndGoesBack()
	{
		// Two pushes left, each released to 0 0, take the pointer from Btt_select_mission to
		// Btt_option. Button0 opens it and Button1 closes it. Button1 again, now in the lobby,
		// asks to quit. "joypad" with no name removes the pad and its pointer.
		string output = new Play().Run(Then(NewPlayer, "joypad Pad", "wait 0.5", "show", "stick -1 0", "wait 0.1", "stick 0 0",
			"stick -1 0", "wait 0.1", "stick 0 0", "wait 0.1", "show", "key JoystickButton0", "wait 0.5", "show",
			"key JoystickButton1", "wait 0.5", "show", "key JoystickButton1", "wait 0.5", "show", "stick -1 0", "wait 0.1",
			"stick 0 0", "wait 0.1", "show", "key JoystickButton0", "wait 0.5", "joypad", "wait 0.5", "show"));
		string[] shows = output.Split("scene Main");
		Assert.Contains("Btt_select_mission/demong_joypad_point(Clone)/demong_joypad_point_local: joypad_point", shows[1]);
		Assert.Contains("Btt_option/demong_joypad_point(Clone)", shows[2]);
		Assert.Contains("demong_option_set(Clone)/Label_option: Options", shows[3]);
		Assert.DoesNotContain("demong_option_set(Clone)", shows[4]);
		Assert.Contains("Label_quit0: Quit the game?", shows[5]);
		// The stick moves among the quit question's buttons, not the lobby's behind it; pad 0 cancels.
		Assert.Contains("popup_quit_Panel(Clone)0/Btt_quit_cancel0/demong_joypad_point(Clone)", shows[6]);
		Assert.DoesNotContain("Label_quit0", shows[7]);
		Assert.DoesNotContain("demong_joypad_point", shows[7]);
	}

	[Fact]
	public void ShareLeaderboardsAndAdsReachTheirStandInsAndTheGameGoesOn()
	{
		// Written out in full rather than with NewPlayer, because the screenshot is taken between
		// Btt_ok and Btt_select.
		string output = new Play().Run("wait 6", "tap Btt_play", "tap Input_nick", "type Sharer", "tap Btt_nickname_ok",
			"tap Btt_popup_set_ok_no_ok9999", "wait 2", "tap Btt_ok", "tap Btt_screenshot", "wait 0.5",
			"tap Btt_popup_ScreenShot_facebook", "tap Btt_popup_ScreenShot_etc", "tap Btt_close_ScreenShot", "tap Btt_select",
			"wait 3", "tap Btt_show_googleplay_menu", "wait 0.5", "show", "tap Btt_google_ShowLeaderboardUI", "wait 0.5",
			"tap Btt_google_ShowAchievementsUI", "wait 0.5", "tap Btt_googleplay_close", "key Escape", "wait 0.5", "show");
		Assert.Contains("requestScreenShot(My hunters, My hunters, Hunting monsters with my team!", output);
		Assert.Contains(".png, com.facebook.katana)", output);
		Assert.Contains("requestShare(My hunters", output);
		Assert.Contains("[Tapjoy stand-in] ShowContent Main1", output);
		Assert.Contains("demong_googleplay_set(Clone)/Btt_google_ShowLeaderboardUI/image_google_leader", output);
		Assert.Contains("SetGoogleApiClientShowLeaderboards()", output);
		Assert.Contains("SetGoogleApiClientShowAchievements()", output);
		Assert.Contains("[Tapjoy stand-in] ShowContent Exit", output);
		Assert.Contains("Label_quit0: Quit the game?", output);
	}

	[Fact]
	public void VideoAdPlaysOnItsStandInAndGivesActionPoints()
	{
		// The game drops an ad asked for within a second of the screen opening; the video lasts six seconds.
		string output = new Play().Run(Then(NewPlayer, "tap Btt_plus_action", "wait 0.5", "sleep 1", "tap Btt_show_ADpop_menu04",
			"wait 0.5", "sleep 6.2", "wait 1", "show", "tap Btt_popup_Adpopadpop", "wait 0.5", "show"));
		Assert.Contains("[AdMob stand-in] RewardBasedVideoAd.Show", output);
		string[] shows = output.Split("scene Main");
		Assert.Contains("popup_Adpop(Clone)adpop/ruby_numadpop: 50 Action Points", shows[1]);
		Assert.Contains("Main_Panel/txt_action_image001: 80/30", shows[1]);
		Assert.DoesNotContain("popup_Adpop", shows[2]);
	}

	/// <summary>
	/// The wait lets the battle scene load before the next command.
	/// </summary>
	static readonly string[] FirstStage = { "tap Btt_select_mission", "tap Btt_mission1_10", "tap Btt_select_stage", "wait 4" };

	[Fact]
	public void BattleIsPausedByKeyAndWonWithThePad()
	{
		string output = new Play().Run(Then(Then(Named("Padder"), FirstStage), "key Escape", "wait 0.5", "show", "key Escape",
			"wait 0.5", "show", "joypad Pad", "wait 0.5", "stick 0 1", "wait 0.5", "stick 0 0", "key JoystickButton0", "wait 15", "show"));
		string[] shows = output.Split("scene GamePlay");
		Assert.Contains("popup_stop_Panel(Clone)stop/txt_stopstop: Paused", shows[1]);
		Assert.DoesNotContain("popup_stop_Panel", shows[2]);
		// shows[3] is the result screen that the pad play reaches within the 15 seconds.
		Assert.Contains("demong_result_Panel/txt_result_map_num: Great Forest (Forest Gate)", shows[3]);
		Assert.Contains("demong_result_Panel/Total_clear_rank03: star", shows[3]);
	}

	[Fact]
	public void BattleSpeedAndAutoSkillAreKeptAfterARestart()
	{
		Play play = new Play();
		play.Run(Then(Then(Named("Setter"), FirstStage), "tap Checkbox_gamespeed", "tap full_auto_Checkbox", "wait 0.5"));
		// Restarting on the same Play as a returning player shows the battle settings saved in the
		// first run.
		string output = play.Run(Then(Then(Returning, FirstStage), "show"));
		Assert.Contains("play_base_panel/Checkbox_gamespeed/txt_gamespeed: x2", output);
		Assert.Contains("play_base_panel/Checkbox_gamespeed: on", output);
		Assert.Contains("play_base_panel/full_auto_Checkbox: off", output);
	}
}
