// Stand-in for the IGAWorks Android plugin (IgaworksUnityAOS: Common sessions, Adbrix analytics, Adpopcorn
// offerwall, coupon dialog): calls are logged; the offerwall opens and closes with no reward earned, the coupon
// dialog sends no coupon, a reward confirmation is refused.
using System;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public static Action<string, string, string, string, string> OnGetRewardInfo;
		public static Action<bool, string> OnDidGiveRewardItemRequestResult;
		public static Action OnClosedOfferwallPage;
		public static Action<string, int, string, long> OnSendCouponSucceed;

		public static void InitPlugin() { PluginPump.Log("IGAWorks", "InitPlugin"); }

		public static class Common
		{
			public static void startApplication() { PluginPump.Log("IGAWorks", "startApplication"); }
			public static void startSession() { PluginPump.Log("IGAWorks", "startSession"); }
			public static void endSession() { PluginPump.Log("IGAWorks", "endSession"); }
			public static void setUserId(string userId) { PluginPump.Log("IGAWorks", "setUserId " + userId); }
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string name) { PluginPump.Log("IGAWorks", "firstTimeExperience " + name); }
			public static void retention(string name) { PluginPump.Log("IGAWorks", "retention " + name); }
			public static void buy(string name) { PluginPump.Log("IGAWorks", "buy " + name); }
		}

		public static class Adpopcorn
		{
			public static void setClientRewardEventListener() { PluginPump.Log("IGAWorks", "setClientRewardEventListener"); }
			public static void setAdpopcornOfferwallEventListener() { PluginPump.Log("IGAWorks", "setAdpopcornOfferwallEventListener"); }
			public static void setSensorLandscapeEnable(bool enable) { PluginPump.Log("IGAWorks", "setSensorLandscapeEnable " + enable); }
			public static void openOfferwall()
			{
				PluginPump.Log("IGAWorks", "openOfferwall");
				PluginPump.Post(() => { if (OnClosedOfferwallPage != null) OnClosedOfferwallPage(); }, PluginPump.VideoSeconds);
			}
			public static void didGiveRewardItem(string cv, string rewardKey)
			{
				PluginPump.Log("IGAWorks", "didGiveRewardItem " + cv + " " + rewardKey);
				PluginPump.Post(() => { if (OnDidGiveRewardItemRequestResult != null) OnDidGiveRewardItemRequestResult(false, rewardKey); });
			}
			public static void getClientPendingRewardItems() { PluginPump.Log("IGAWorks", "getClientPendingRewardItems: none pending"); }
		}

		public static class Coupon
		{
			public static void showCouponDialog(bool isActivityIndicatorVisible) { PluginPump.Log("IGAWorks", "showCouponDialog (closed, no coupon sent)"); }
		}
	}
}
