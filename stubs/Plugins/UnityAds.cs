// Stand-in for Unity Ads (UnityEngine.Advertisements): after Initialize a placement is ready; Show plays the
// video and reports Finished through ShowOptions.resultCallback; each call is logged.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
		public string gamerSid;
	}

	public static class Advertisement
	{
		static bool s_bInitialized, s_bShowing;

		public static void Initialize(string gameId, bool testMode)
		{
			PluginPump.Log("UnityAds", "Initialize " + gameId + " test=" + testMode);
			s_bInitialized = true;
		}

		public static bool IsReady(string placementId) { return s_bInitialized && !s_bShowing; }

		public static void Show(string placementId, ShowOptions options)
		{
			PluginPump.Log("UnityAds", "Show " + placementId);
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			if (result == ShowResult.Finished) s_bShowing = true;
			PluginPump.Post(() =>
			{
				s_bShowing = false;
				if (options != null && options.resultCallback != null) options.resultCallback(result);
			}, result == ShowResult.Finished ? PluginPump.VideoSeconds : 0);
		}
	}
}
