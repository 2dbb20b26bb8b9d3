// Stand-in for the Tapjoy Unity SDK (TapjoyUnity): Connect succeeds on the next frame, placements load content,
// show it and dismiss it; the virtual-currency balance starts at 0 and only changes through SpendCurrency;
// each call is logged.
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		const string CURRENCY = "Currency";
		static int s_iBalance;

		public static bool IsConnected { get; private set; }
		public static event Action OnConnectSuccess, OnConnectFailure, OnVideoStart, OnVideoComplete;
		public static event Action<string> OnVideoError, OnAwardCurrencyResponseFailure, OnSpendCurrencyResponseFailure, OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnAwardCurrencyResponse, OnSpendCurrencyResponse, OnGetCurrencyBalanceResponse, OnEarnedCurrency;

		public static void Connect()
		{
			PluginPump.Log("Tapjoy", "Connect");
			PluginPump.Post(() => { IsConnected = true; if (OnConnectSuccess != null) OnConnectSuccess(); });
		}
		public static void SetUserID(string userId) { PluginPump.Log("Tapjoy", "SetUserID " + userId); }
		public static void SetAppDataVersion(string version) { PluginPump.Log("Tapjoy", "SetAppDataVersion " + version); }
		public static void SubjectToGDPR(bool gdpr) { PluginPump.Log("Tapjoy", "SubjectToGDPR " + gdpr); }
		public static void SetUserConsent(string consent) { PluginPump.Log("Tapjoy", "SetUserConsent " + consent); }

		public static void TrackEvent(string name, long value) { PluginPump.Log("Tapjoy", "TrackEvent " + name + " " + value); }
		public static void TrackEvent(string category, string name, long value) { PluginPump.Log("Tapjoy", "TrackEvent " + category + " " + name + " " + value); }
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
		{
			PluginPump.Log("Tapjoy", "TrackEvent " + category + " " + name + " " + parameter1 + " " + parameter2 + " " + value);
		}
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name, long value2, string value3Name, long value3)
		{
			PluginPump.Log("Tapjoy", "TrackEvent " + category + " " + name + " " + parameter1 + " " + parameter2 + " " + value1Name + "=" + value1 + " " + value2Name + "=" + value2 + " " + value3Name + "=" + value3);
		}
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			PluginPump.Log("Tapjoy", "TrackPurchase " + productId + " " + currencyCode + " " + productPrice + " " + campaignId);
		}

		public static void GetCurrencyBalance()
		{
			PluginPump.Log("Tapjoy", "GetCurrencyBalance");
			PluginPump.Post(() => { if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse(CURRENCY, s_iBalance); });
		}

		public static void SpendCurrency(int amount)
		{
			PluginPump.Log("Tapjoy", "SpendCurrency " + amount);
			PluginPump.Post(() =>
			{
				if (amount <= s_iBalance)
				{
					s_iBalance -= amount;
					if (OnSpendCurrencyResponse != null) OnSpendCurrencyResponse(CURRENCY, s_iBalance);
				}
				else if (OnSpendCurrencyResponseFailure != null) OnSpendCurrencyResponseFailure("Balance too low");
			});
		}
	}

	public class TJActionRequest
	{
		public void Completed() { PluginPump.Log("Tapjoy", "TJActionRequest.Completed"); }
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess, OnContentReady, OnContentShow, OnContentDismiss;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

		readonly string m_strName;
		bool m_bAvailable, m_bReady, m_bShowing;

		TJPlacement(string name) { m_strName = name; }

		public static TJPlacement CreatePlacement(string placementName)
		{
			PluginPump.Log("Tapjoy", "CreatePlacement " + placementName);
			return new TJPlacement(placementName);
		}

		public string GetName() { return m_strName; }
		public bool IsContentAvailable() { return m_bAvailable; }
		public bool IsContentReady() { return m_bReady; }

		public void RequestContent()
		{
			PluginPump.Log("Tapjoy", "RequestContent " + m_strName);
			if (!Tapjoy.IsConnected)
			{
				PluginPump.Post(() => { if (OnRequestFailure != null) OnRequestFailure(this, "Not connected"); });
				return;
			}
			PluginPump.Post(() =>
			{
				m_bAvailable = true;
				if (OnRequestSuccess != null) OnRequestSuccess(this);
				m_bReady = true;
				if (OnContentReady != null) OnContentReady(this);
			});
		}

		public void ShowContent()
		{
			PluginPump.Log("Tapjoy", "ShowContent " + m_strName);
			if (!m_bReady || m_bShowing) return;
			m_bShowing = true;
			m_bReady = m_bAvailable = false;
			PluginPump.Post(() => { if (OnContentShow != null) OnContentShow(this); });
			PluginPump.Post(() => { m_bShowing = false; if (OnContentDismiss != null) OnContentDismiss(this); }, PluginPump.VideoSeconds);
		}
	}
}
