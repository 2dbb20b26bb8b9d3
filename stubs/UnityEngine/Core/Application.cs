// Stand-in for the Unity engine (UnityEngine): Application (a desktop player; paths under EngineHost.RootPath) and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
		MetroPlayerX86 = 18, WSAPlayerX86 = 18, MetroPlayerX64 = 19, WSAPlayerX64 = 19, MetroPlayerARM = 20, WSAPlayerARM = 20
	}

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
		public static string dataPath => Path.Combine(EngineHost.RootPath, "Assets");
		public static string streamingAssetsPath => Path.Combine(EngineHost.RootPath, "Assets", "StreamingAssets");
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(EngineHost.RootPath, ".run");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}
		// Headless there is no picture: a blank screen-sized PNG, written where a phone writes a bare file name.
		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("Application.CaptureScreenshot: " + filename);
			File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename), new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}
}
