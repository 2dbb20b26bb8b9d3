// Stand-in for the game's servers: the entry for the console start and for tests in the same process.
// GameServerStandIn.Start(httpPort, chatPort) serves account and time URLs over HTTP and the chat over TCP on
// 127.0.0.1 (a port of 0 takes a free one); the version answered is the one in the game's default settings.
using System;
using System.Net;
using System.Net.Sockets;

namespace ServerStandIn
{
	public static class GameServerStandIn
	{
		public static ServerHandle Start(int httpPort, int chatPort)
		{
			Settings s = Settings.Load(null) ?? new Settings();
			s.lstHttpPorts.Clear();
			s.lstHttpPorts.Add(httpPort > 0 ? httpPort : FreePort());
			s.iChatPort = chatPort;
			return Start(s);
		}

		public static ServerHandle Start(Settings settings)
		{
			return new ServerHandle(settings);
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int iPort = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return iPort;
		}
	}

	public class ServerHandle : IDisposable
	{
		readonly AccountServer m_http;
		readonly ChatServer m_chat;
		public readonly AccountStore pStore;

		internal ServerHandle(Settings settings)
		{
			pStore = new AccountStore(settings.strVersionName, settings.iVersionCode);
			m_http = new AccountServer(settings.lstHttpPorts, pStore);
			try { m_chat = new ChatServer(settings.iChatPort, pStore); }
			catch { m_http.Stop(); throw; }
		}

		public int HttpPort { get { return m_http.iPort; } }
		public int ChatPort { get { return m_chat.iPort; } }

		// A store's answer is unpaid unless a test's own call sets this.
		public bool BillingPaid { get { return pStore.bBillingPaid; } set { pStore.bBillingPaid = value; } }
		// The time server's clock runs this far from real time (zero unless a test's own call sets it).
		public TimeSpan ClockOffset { get { return pStore.tsClockOffset; } set { pStore.tsClockOffset = value; } }

		public void Stop()
		{
			m_chat.Stop();
			m_http.Stop();
		}

		public void Dispose() { Stop(); }
	}
}
