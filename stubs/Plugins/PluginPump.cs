// Stand-in helper for the SDK plugins (stubs/Plugins): the native side of an SDK answers on a later frame;
// this pump runs those answers on the main thread from a hidden DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginPump : MonoBehaviour
{
	// A video or offer page "plays" this long in wall-clock time (the game measures watched ads with DateTime.Now).
	internal const double VideoSeconds = 6;

	struct Item { public DateTime at; public Action act; }
	static readonly List<Item> s_items = new List<Item>();
	static PluginPump s_pump;

	internal static void Log(string sdk, string call) { Debug.Log("[" + sdk + " stand-in] " + call); }

	// Runs act on a later frame, after delaySeconds of wall-clock time.
	internal static void Post(Action act, double delaySeconds = 0)
	{
		lock (s_items) s_items.Add(new Item { at = DateTime.UtcNow.AddSeconds(delaySeconds), act = act });
		if (s_pump == null)
		{
			GameObject go = new GameObject("PluginStandIns");
			DontDestroyOnLoad(go);
			s_pump = go.AddComponent<PluginPump>();
		}
	}

	// Sends an SDK event to a listener object by name, as UnitySendMessage does.
	internal static void SendTo(string objectName, string method, string arg)
	{
		GameObject go = string.IsNullOrEmpty(objectName) ? null : GameObject.Find(objectName);
		if (go != null) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		List<Item> due = new List<Item>();
		DateTime now = DateTime.UtcNow;
		lock (s_items)
		{
			for (int i = 0; i < s_items.Count; )
			{
				if (s_items[i].at <= now) { due.Add(s_items[i]); s_items.RemoveAt(i); }
				else ++i;
			}
		}
		foreach (Item it in due)
		{
			try { it.act(); }
			catch (Exception e) { Debug.LogError("[plugin stand-in] callback failed: " + e); }
		}
	}
}
