// Stand-in for the game's Android activity (the Java side AndroidManager reaches as UnityPlayer.currentActivity):
// a phone with a network, storage and account permissions, this build installed and a Google account that signs in when asked,
// whose saved games are kept beside the device's files, and whose store answers every purchase unpaid (failed) and
// finds no earlier purchase. Direct calls answer at once; the others answer on a later
// frame through UnitySendMessage to the AndroidManager object (the store: to BillingManager), as the activity does.
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

internal class AndroidActivity : AndroidJavaObject
{
	const string Account = "player@example.com";
	static bool s_bSignedIn;

	internal AndroidActivity() : base("com.unity3d.player.UnityPlayer.currentActivity", true) { }

	public override void Call(string methodName, params object[] args)
	{
		Log(methodName, args);
		switch (methodName)
		{
			// package|versionName|versionCode|country|logger|device id
			case "requestCheckVersion": Send("onCheckVersion", string.Join("|", "com.example.actionrpg", Version("name"), Version("code"), Country(), 0, DeviceID())); break;
			case "requestCheckNetworkState": Send("onCheckNetworkState" + args[0], "TYPE_WIFI"); break;
			case "requestDefaultLanguage": Send("onDefaultLanguage", Language()); break;
			// not an installed package: there is no signing certificate to report
			case "requestCheckSign": Send("onCheckSign", string.Empty); break;
			case "requestCheckApp": Send("onCheckApp", "NO"); break;
			case "checkPermissionStorage": Send("onCheckPermissionStorage", "YES"); break;
			case "checkPermissionMovie": Send("onCheckPermissionMovie", "YES"); break;
			case "checkPermissionAccount": Send("onCheckPermissionAccount", "YES"); break;
			case "SetGoogleApiClientLogin": s_bSignedIn = true; Send("ResultSetGoogleApiClientLogin", Account); break;
			case "SetGoogleApiClientLogout": s_bSignedIn = false; break;
			case "checkPermissionCloud": Send("onCheckPermissionCloud", s_bSignedIn ? Account : "NO"); break;
			case "savedGamesUpdate":
				Directory.CreateDirectory(SavedGames());
				File.WriteAllText(Path.Combine(SavedGames(), "slot" + args[0]), (string)args[1]);
				Send("ResultSetGoogleApiClientSave", args[0].ToString());
				break;
			case "doPurchase": Send("PurchaseCallback_Google", "failed", "BillingManager"); break;
			case "doCheckPurchase": Send("PurchaseCallback_Google", "empty", "BillingManager"); break;
			case "savedGamesLoad":
				// a slot never written opens as a new, empty saved game
				string file = Path.Combine(SavedGames(), "slot" + args[0]);
				Send("ResultSetGoogleApiClientLoadSuccess", File.Exists(file) ? File.ReadAllText(file) : string.Empty);
				break;
		}
	}

	public override T Call<T>(string methodName, params object[] args)
	{
		Log(methodName, args);
		object answer = null;
		switch (methodName)
		{
			case "requestDirectCheckNetworkState": answer = true; break;
			case "IsPermissionStorage": answer = "YES"; break;
			case "IsConnectedGoogleApiClient": answer = s_bSignedIn; break;
		}
		return answer is T ? (T)answer : default(T);
	}

	static void Send(string method, string message, string objectName = "AndroidManager")
	{
		PluginPump.Post(() => PluginPump.SendTo(objectName, method, message));
	}

	// The installed build's version, as its default settings carry it.
	static string Version(string attribute)
	{
		XmlDocument doc = new XmlDocument { XmlResolver = null };
		doc.Load(Path.Combine(Application.streamingAssetsPath, "DefaultSetting.xml"));
		XmlElement e = doc.DocumentElement["Version"];
		return e != null ? e.GetAttribute(attribute) : string.Empty;
	}

	static string Language()
	{
		string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		return code == "iv" ? "en" : code;
	}

	static string Country()
	{
		string name = CultureInfo.CurrentUICulture.Name;
		return name.Contains("-") ? new RegionInfo(name).TwoLetterISORegionName : "US";
	}

	static string SavedGames()
	{
		return Path.Combine(Application.persistentDataPath, "google_saved_games");
	}

	// The device's id, made once and kept with the device's files.
	static string DeviceID()
	{
		string file = Path.Combine(Application.persistentDataPath, "android_id");
		if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
		return File.ReadAllText(file).Trim();
	}
}
