// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): banners, interstitials and rewarded
// videos load on the next frame, show, and close after a played video; each call is logged.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }
	public enum Gender { Unknown, Male, Female }

	public class AdSize
	{
		public readonly int Width, Height;
		AdSize(int width, int height) { Width = width; Height = height; }
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
	}

	public class AdRequest
	{
		readonly List<string> m_lstKeywords = new List<string>();
		readonly Dictionary<string, string> m_dicExtras = new Dictionary<string, string>();
		Gender m_eGender;
		bool m_bChildDirected;

		public class Builder
		{
			readonly AdRequest m_request = new AdRequest();
			public Builder AddKeyword(string keyword) { m_request.m_lstKeywords.Add(keyword); return this; }
			public Builder SetGender(Gender gender) { m_request.m_eGender = gender; return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { m_request.m_bChildDirected = tag; return this; }
			public Builder AddExtra(string key, string value) { m_request.m_dicExtras[key] = value; return this; }
			public AdRequest Build() { return m_request; }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs { public string Message; }

	public class Reward : EventArgs { public string Type; public double Amount; }

	public static class MobileAds
	{
		public static void Initialize(string appId) { PluginPump.Log("AdMob", "Initialize " + appId); }
		public static void SetiOSAppPauseOnBackground(bool pause) { PluginPump.Log("AdMob", "SetiOSAppPauseOnBackground " + pause); }
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		readonly string m_strUnitId;
		readonly AdSize m_size;
		readonly AdPosition m_position;
		bool bLoaded, bVisible, bDestroyed;

		public BannerView(string adUnitId, AdSize adSize, AdPosition adPosition)
		{
			m_strUnitId = adUnitId; m_size = adSize; m_position = adPosition;
			PluginPump.Log("AdMob", "BannerView " + adUnitId + " " + adSize.Width + "x" + adSize.Height + " " + adPosition);
		}
		public void LoadAd(AdRequest request)
		{
			PluginPump.Log("AdMob", "BannerView.LoadAd " + m_strUnitId);
			PluginPump.Post(() => { if (bDestroyed) return; bLoaded = bVisible = true; if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
		}
		public void Show() { PluginPump.Log("AdMob", "BannerView.Show"); bVisible = true; }
		public void Hide() { PluginPump.Log("AdMob", "BannerView.Hide"); bVisible = false; }
		public void Destroy() { PluginPump.Log("AdMob", "BannerView.Destroy"); bDestroyed = true; bVisible = bLoaded = false; }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		readonly string m_strUnitId;
		bool m_bLoaded, m_bDestroyed;

		public InterstitialAd(string adUnitId) { m_strUnitId = adUnitId; PluginPump.Log("AdMob", "InterstitialAd " + adUnitId); }
		public void LoadAd(AdRequest request)
		{
			PluginPump.Log("AdMob", "InterstitialAd.LoadAd " + m_strUnitId);
			PluginPump.Post(() => { if (m_bDestroyed) return; m_bLoaded = true; if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
		}
		public bool IsLoaded() { return m_bLoaded; }
		public void Show()
		{
			PluginPump.Log("AdMob", "InterstitialAd.Show " + m_strUnitId);
			if (!m_bLoaded) return;
			m_bLoaded = false;
			PluginPump.Post(() => { if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty); });
			PluginPump.Post(() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); }, PluginPump.VideoSeconds);
		}
		public void Destroy() { PluginPump.Log("AdMob", "InterstitialAd.Destroy"); m_bDestroyed = true; m_bLoaded = false; }
	}

	public class RewardBasedVideoAd
	{
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();
		public static RewardBasedVideoAd Instance { get { return s_instance; } }
		bool m_bLoaded;
		string m_strUnitId;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			m_strUnitId = adUnitId;
			PluginPump.Log("AdMob", "RewardBasedVideoAd.LoadAd " + adUnitId);
			PluginPump.Post(() => { m_bLoaded = true; if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
		}
		public bool IsLoaded() { return m_bLoaded; }
		public void Show()
		{
			PluginPump.Log("AdMob", "RewardBasedVideoAd.Show " + m_strUnitId);
			if (!m_bLoaded) return;
			m_bLoaded = false;
			PluginPump.Post(() =>
			{
				if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
				if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
			});
			PluginPump.Post(() =>
			{
				if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "Reward", Amount = 1 });
				if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			}, PluginPump.VideoSeconds);
		}
	}
}
