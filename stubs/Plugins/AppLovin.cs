// Stand-in for the AppLovin Unity plugin (AppLovin): interstitials preload and show; events go to the listener
// object by name (onAppLovinEventReceived: LOADEDINTER, DISPLAYEDINTER, HIDDENINTER, LOADEDREWARDED...); each
// call is logged.
public static class AppLovin
{
	static string s_strListener;
	static bool s_bInterstitial, s_bShowing;

	public static void SetSdkKey(string key) { PluginPump.Log("AppLovin", "SetSdkKey"); }
	public static void InitializeSdk() { PluginPump.Log("AppLovin", "InitializeSdk"); }
	public static void SetHasUserConsent(string consent) { PluginPump.Log("AppLovin", "SetHasUserConsent " + consent); }
	public static void SetUnityAdListener(string gameObjectName) { PluginPump.Log("AppLovin", "SetUnityAdListener " + gameObjectName); s_strListener = gameObjectName; }

	static void Send(string ev) { PluginPump.SendTo(s_strListener, "onAppLovinEventReceived", ev); }

	public static void PreloadInterstitial(string placement)
	{
		PluginPump.Log("AppLovin", "PreloadInterstitial " + placement);
		PluginPump.Post(() => { s_bInterstitial = true; Send("LOADEDINTER"); });
	}

	public static bool HasPreloadedInterstitial(string placement) { return s_bInterstitial && !s_bShowing; }

	public static void ShowInterstitial()
	{
		PluginPump.Log("AppLovin", "ShowInterstitial");
		if (!HasPreloadedInterstitial(null)) { PluginPump.Post(() => Send("LOADINTERFAILED")); return; }
		s_bInterstitial = false;
		s_bShowing = true;
		PluginPump.Post(() => Send("DISPLAYEDINTER"));
		PluginPump.Post(() => { s_bShowing = false; Send("HIDDENINTER"); }, PluginPump.VideoSeconds);
	}

	public static void LoadRewardedInterstitial(string placement)
	{
		PluginPump.Log("AppLovin", "LoadRewardedInterstitial " + placement);
		PluginPump.Post(() => Send("LOADEDREWARDED"));
	}
}
