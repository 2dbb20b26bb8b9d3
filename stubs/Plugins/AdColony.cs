// Stand-in for the AdColony Unity plugin (AdColony): after Configure its zones have a video; ShowVideoAd plays
// it and calls OnVideoFinished; each call is logged.
public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool ad_was_shown);
	public static VideoFinishedDelegate OnVideoFinished;

	static string[] s_zones = new string[0];
	static bool s_bShowing;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		PluginPump.Log("AdColony", "Configure " + appVersion + " " + appId + " " + string.Join(",", zoneIds));
		s_zones = zoneIds;
	}

	public static bool IsVideoAvailable(string zoneId) { return !s_bShowing && System.Array.IndexOf(s_zones, zoneId) >= 0; }

	public static bool ShowVideoAd(string zoneId)
	{
		PluginPump.Log("AdColony", "ShowVideoAd " + zoneId);
		bool bShown = IsVideoAvailable(zoneId);
		if (bShown) s_bShowing = true;
		PluginPump.Post(() =>
		{
			s_bShowing = false;
			if (OnVideoFinished != null) OnVideoFinished(bShown);
		}, bShown ? PluginPump.VideoSeconds : 0);
		return bShown;
	}
}
