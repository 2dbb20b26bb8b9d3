// Hero management's skills, gear and rank (job 8, the rest), played through the host with the server stand-in.
using Xunit;

[Collection("game")]
public class HeroSkillTests
{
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
}
