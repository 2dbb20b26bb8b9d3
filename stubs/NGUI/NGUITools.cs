// Replaces NGUI (the NGUI widget kit): NGUITools, here the helpers the replacement's own classes share.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class NGUITools
{
	/// A component's own list. A copy made by Instantiate shares its source's list objects, so a list is
	/// re-made (with the same items) the first time it is used by a component other than the one that made it.
	internal static List<T> Own<T>(object owner, ref List<T> list, ref int key)
	{
		int k = RuntimeHelpers.GetHashCode(owner);
		if (list == null) { list = new List<T>(); key = k; }
		else if (key != k) { list = new List<T>(list); key = k; }
		return list;
	}

	/// Seconds since the last frame, scaled or not.
	internal static float DeltaTime(bool ignoreTimeScale) { return ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime; }
}
