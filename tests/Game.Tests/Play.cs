// Drives the game as a player would: the host (the start) runs in its own process with the player's commands on its
// standard input, and the server stand-in runs in this process. The game runs from a copy of Assets/ whose default
// settings point at the stand-in's free ports, so a server already running on the usual ports is left alone.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using ServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ServerFixture : IDisposable
{
	/// The folder holding the game's Assets/ copy, for the host's GAME_ROOT.
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-root-" + Guid.NewGuid().ToString("N"));
	public readonly ServerHandle Server;

	public ServerFixture()
	{
		string assets = Path.Combine(UnityEngine.EngineHost.RootPath, "Assets");
		foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(Root, "Assets", Path.GetRelativePath(assets, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		int http = FreePort(), chat = FreePort();
		string settings = Path.Combine(Root, "Assets", "StreamingAssets", "DefaultSetting.xml");
		string text = File.ReadAllText(settings);
		text = Regex.Replace(text, "(name=\"chat\"[^>]*port=\")\\d+", "${1}" + chat);
		text = Regex.Replace(text, "(name=\"(account|time\\d?)\"[^>]*port=\")\\d+", "${1}" + http);
		File.WriteAllText(settings, text);
		Server = GameServerStandIn.Start(http, chat);
	}

	static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public void Dispose() { Server.Stop(); }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

public class Play
{
	/// The save folder of this player; a new Play is a new device.
	public readonly string Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	/// The folder holding the Assets/ copy the game runs from.
	public string Root = ServerFixture.Root;
	/// More environment entries for the host, e.g. LANG (the activity stand-in's language and country).
	public readonly System.Collections.Generic.Dictionary<string, string> Environment = new System.Collections.Generic.Dictionary<string, string>();

	/// Starts the game, runs the commands, quits, and returns what the game printed.
	public string Run(params string[] commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		start.Environment["GAME_PERSISTENT"] = Persistent;
		start.Environment["GAME_ROOT"] = Root;
		foreach (var entry in Environment) start.Environment[entry.Key] = entry.Value;
		using (var host = Process.Start(start))
		{
			var error = host.StandardError.ReadToEndAsync();
			foreach (var command in commands) host.StandardInput.WriteLine(command);
			host.StandardInput.WriteLine("quit");
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output + error.Result;
		}
	}
}
