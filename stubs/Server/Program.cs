// Stand-in for the game's servers: the console start. Reads the ports from the game's default settings
// (Assets/StreamingAssets/DefaultSetting.xml; GAME_ROOT or the first parent folder holding Assets/, or a
// path given as the first argument) and serves until Ctrl+C.
using System;
using System.Threading;

namespace ServerStandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			Settings settings = Settings.Load(args.Length > 0 ? args[0] : null);
			if (settings == null || settings.lstHttpPorts.Count == 0)
			{
				Console.Error.WriteLine("DefaultSetting.xml with an account port not found: run inside the repository, set GAME_ROOT or give its path");
				return 1;
			}
			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
			using (ServerHandle server = GameServerStandIn.Start(settings))
			{
				Console.WriteLine("settings " + settings.strPath);
				Console.WriteLine("http on 127.0.0.1:" + string.Join(",", settings.lstHttpPorts) + " (account, time), chat on 127.0.0.1:" + settings.iChatPort
					+ ", version " + settings.strVersionName + " (" + settings.iVersionCode + "); Ctrl+C stops");
				stop.Wait();
				Console.WriteLine("stopping");
			}
			return 0;
		}
	}
}
