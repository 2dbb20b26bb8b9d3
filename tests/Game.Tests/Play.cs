// Drives the game as a player would: the host (the start) runs in its own process with the player's commands on its
// standard input, and the server stand-in runs in this process on the ports of the game's default settings.
using System;
using System.Diagnostics;
using System.IO;
using ServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ServerFixture : IDisposable
{
	public readonly ServerHandle Server = GameServerStandIn.Start(18080, 18090);
	public void Dispose() { Server.Stop(); }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

public class Play
{
	/// The save folder of this player; a new Play is a new device.
	public readonly string Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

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
