// Stand-in for the game's chat server: TCP on 127.0.0.1, each accepted socket wrapped in the network library
// replacement's Server.Client, speaking the packets of the game's src/ChatServer/CChatPacket.cs (built here from
// the P* field types in the same order, since that file is not compiled). It answers login, logout, channel list,
// channel entry (with the channel's recent messages) and chat messages (relayed to every client in the channel),
// pings each logged-in client with keep-alive every 10 s and drops a client silent for 60 s.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetworkLibrary;
using NetworkLibrary.PacketType;

namespace ServerStandIn
{
	// Fields written in a fixed order, as the PackChat* types of CChatPacket.cs.
	public class PPack : PrimitiveType
	{
		protected PrimitiveType[] m_arrField;
		public override void ToBytes(byte[] buff, ref int pointer) { foreach (PrimitiveType f in m_arrField) f.ToBytes(buff, ref pointer); }
		public override void ToType(byte[] buff, ref int pointer) { foreach (PrimitiveType f in m_arrField) f.ToType(buff, ref pointer); }
		public override int GetSize() { return m_arrField.Sum(f => f.GetSize()); }
		public override void Assign(PrimitiveType value) { for (int i = 0; i < m_arrField.Length; i++) m_arrField[i].Assign(((PPack)value).m_arrField[i]); }
	}

	public class PackChatMessage : PPack
	{
		public PByte btType = new PByte();
		public PString strName = new PString();
		public PString strMessage = new PString();
		public PackChatMessage() { m_arrField = new PrimitiveType[] { btType, strName, strMessage }; }
	}

	public class PackChatChannel : PPack
	{
		public PInteger iIndex = new PInteger();
		public PString strCode = new PString();
		public PString strName = new PString();
		public PInteger iUserCount = new PInteger();
		public PackChatChannel() { m_arrField = new PrimitiveType[] { iIndex, strCode, strName, iUserCount }; }
	}

	public class ChatPacket : Packet.PKS_PACKET
	{
		// SUP: 0 client to chat server, 1 chat server to client. SUB: requests odd, their replies the next even.
		public const int REQ_LOGIN = 101, LOGOUT = 103, CHANNEL_LIST = 105, CHANNEL_ENTER = 107, MESSAGE = 109, KEEP_ALIVE = 1001;

		public ChatPacket(int sup, int sub, params PrimitiveType[] arrField) : base((byte)sup, (ushort)sub, arrField.Length)
		{
			arrField.CopyTo(fields, 0);
		}

		public string Str(int i) { return ((PString)fields[i]).str; }
		public int Int(int i) { return ((PInteger)fields[i]).n; }

		// A client request with its fields as CChatPacket.cs lays them out, or null for an unknown pair.
		public static ChatPacket Request(int sub)
		{
			switch (sub)
			{
				case REQ_LOGIN: return new ChatPacket(0, sub, new PByte(), new PByte(), new PByte(), new PString(), new PString(), new PString(), new PString());
				case LOGOUT: case CHANNEL_LIST: case KEEP_ALIVE: return new ChatPacket(0, sub);
				case CHANNEL_ENTER: return new ChatPacket(0, sub, new PInteger());
				case MESSAGE: return new ChatPacket(0, sub, new PString());
			}
			return null;
		}

		public static ChatPacket Reply(int sub, params PrimitiveType[] arrField) { return new ChatPacket(1, sub + 1, arrField); }
	}

	class ChatPacketTypes : Packet
	{
		public override object GetLastObject(int sup, int sub) { return sup == 0 ? ChatPacket.Request(sub) : null; }
	}

	class ChatSession : NetworkLibrary.Server.Client
	{
		readonly ChatServer m_server;
		public string strID, strName;
		public long lUserSeq;
		public int iChannel;			// 0: in no channel
		public double dLastRecv;

		public ChatSession(ChatServer server, string strIP, int iPort) : base(new ChatPacketTypes(), strIP, iPort, "chat")
		{
			m_server = server;
		}

		public override void ProcessPacket(Packet.PKS_PACKET packet) { m_server.OnPacket(this, (ChatPacket)packet); }
		public override void OnDisconnected() { m_server.OnDisconnected(this); }
		public void Send(Packet.PKS_PACKET packet) { if (m_connection != null) m_connection.SendPacket(packet, false); }
	}

	class ChatServer
	{
		const int CHANNEL_COUNT = 3, LIMIT_CHAT = 100, HISTORY = 20;
		const double KEEP_ALIVE_SEC = 10, TIMEOUT_SEC = 60;

		readonly TcpListener m_listener;
		readonly AccountStore m_store;
		readonly List<ChatSession> m_lstSession = new List<ChatSession>();
		readonly List<PackChatMessage>[] m_arrHistory = new List<PackChatMessage>[CHANNEL_COUNT + 1];
		readonly Stopwatch m_clock = Stopwatch.StartNew();
		readonly Thread m_thread;
		volatile bool m_bStop;
		double m_dNextPing = KEEP_ALIVE_SEC;
		public readonly int iPort;

		public ChatServer(int iPort, AccountStore store)
		{
			m_store = store;
			for (int i = 0; i <= CHANNEL_COUNT; i++) m_arrHistory[i] = new List<PackChatMessage>();
			m_listener = new TcpListener(IPAddress.Loopback, iPort);
			m_listener.Start();
			this.iPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			m_thread = new Thread(Loop) { IsBackground = true, Name = "ChatServer" };
			m_thread.Start();
		}

		public void Stop()
		{
			if (m_bStop) return;
			m_bStop = true;
			m_thread.Join(2000);
			m_listener.Stop();
		}

		double Now { get { return m_clock.Elapsed.TotalSeconds; } }

		void Loop()
		{
			while (!m_bStop)
			{
				while (m_listener.Pending())
				{
					Socket socket = m_listener.AcceptSocket();
					IPEndPoint ep = (IPEndPoint)socket.RemoteEndPoint;
					ChatSession session = new ChatSession(this, ep.Address.ToString(), ep.Port) { dLastRecv = Now };
					session.InitClient(socket, false, false, false);
					m_lstSession.Add(session);
				}
				bool bPing = Now >= m_dNextPing;
				if (bPing) m_dNextPing = Now + KEEP_ALIVE_SEC;
				foreach (ChatSession s in m_lstSession.ToArray())
				{
					if (Now - s.dLastRecv > TIMEOUT_SEC)
					{
						Log("timeout " + Who(s) + " -> dropped");
						s.Disconnect();
						continue;
					}
					if (bPing && s.strID != null) s.Send(ChatPacket.Reply(ChatPacket.KEEP_ALIVE));
					s.Update();
				}
				Thread.Sleep(5);
			}
			foreach (ChatSession s in m_lstSession.ToArray()) s.ExitApplication();
		}

		public void OnDisconnected(ChatSession s)
		{
			m_lstSession.Remove(s);
			Log("disconnect " + Who(s));
		}

		public void OnPacket(ChatSession s, ChatPacket p)
		{
			s.dLastRecv = Now;
			int sub = p.GetSUB();
			if (sub == ChatPacket.REQ_LOGIN)
			{
				string strID = p.Str(4);
				foreach (ChatSession old in m_lstSession.Where(x => x != s && x.strID == strID).ToArray())
				{
					old.Send(ChatPacket.Reply(ChatPacket.LOGOUT));
					old.Disconnect();
				}
				s.strID = strID;
				s.strName = p.Str(5);
				s.lUserSeq = m_store.UserSeq(strID);
				s.Send(ChatPacket.Reply(sub, new PLong { n = s.lUserSeq }, new PBool { b = true }, new PBool { b = false }, new PString()));
				Log("login id=" + strID + " name='" + s.strName + "' version=" + p.Str(3) + " language=" + p.Str(6) + " -> seq " + s.lUserSeq);
				return;
			}
			if (sub == ChatPacket.KEEP_ALIVE) return;	// the answer to the server's ping
			if (s.strID == null)
			{
				Log("sub " + sub + " before login -> ignored");
				return;
			}
			switch (sub)
			{
				case ChatPacket.LOGOUT:
					s.iChannel = 0;
					s.Send(ChatPacket.Reply(sub));
					Log("logout " + Who(s));
					s.strID = null;
					break;
				case ChatPacket.CHANNEL_LIST:
					{
						PArray<PackChatChannel> arr = new PArray<PackChatChannel>();
						for (int i = 1; i <= CHANNEL_COUNT; i++)
						{
							PackChatChannel ch = new PackChatChannel();
							ch.iIndex.n = i;
							ch.strCode.str = "CH" + i;
							ch.strName.str = "Channel " + i;
							ch.iUserCount.n = Users(i).Count();
							arr.Add(ch);
						}
						s.Send(ChatPacket.Reply(sub, arr));
						Log("channel list " + Who(s) + " -> " + CHANNEL_COUNT + " channels");
						break;
					}
				case ChatPacket.CHANNEL_ENTER:
					{
						int iIndex = p.Int(0);
						// An index out of range enters the channel with the fewest users.
						if (iIndex < 1 || iIndex > CHANNEL_COUNT)
							iIndex = Enumerable.Range(1, CHANNEL_COUNT).OrderBy(i => Users(i).Count()).First();
						s.iChannel = iIndex;
						PArray<PackChatMessage> arr = new PArray<PackChatMessage>();
						foreach (PackChatMessage m in m_arrHistory[iIndex]) arr.Add(m);
						s.Send(ChatPacket.Reply(sub, new PInteger { n = iIndex }, new PInteger { n = LIMIT_CHAT }, arr));
						Log("enter " + Who(s) + " requested " + p.Int(0) + " -> channel " + iIndex + ", " + Users(iIndex).Count() + " user(s), " + arr.Count + " recent message(s)");
						break;
					}
				case ChatPacket.MESSAGE:
					{
						string strText = p.Str(0) ?? string.Empty;
						if (s.iChannel == 0 || strText.Trim().Length == 0)
						{
							Log("message " + Who(s) + " -> ignored (" + (s.iChannel == 0 ? "in no channel" : "empty") + ")");
							break;
						}
						PackChatMessage m = new PackChatMessage();
						string strNick = m_store.Nick(s.lUserSeq);
						m.strName.str = strNick.Length > 0 ? strNick : s.strName;
						m.strMessage.str = strText.Length > LIMIT_CHAT ? strText.Substring(0, LIMIT_CHAT) : strText;
						List<PackChatMessage> lstHistory = m_arrHistory[s.iChannel];
						lstHistory.Add(m);
						if (lstHistory.Count > HISTORY) lstHistory.RemoveAt(0);
						List<ChatSession> lstTo = Users(s.iChannel).ToList();
						foreach (ChatSession to in lstTo)
						{
							PackChatMessage copy = new PackChatMessage();
							copy.Assign(m);
							ChatPacket reply = ChatPacket.Reply(sub, copy);
							to.Send(reply);
						}
						Log("message " + Who(s) + " '" + m.strMessage.str + "' -> relayed to " + lstTo.Count + " client(s) of channel " + s.iChannel);
						break;
					}
				default:
					Log("sub " + sub + " " + Who(s) + " -> ignored");
					break;
			}
		}

		IEnumerable<ChatSession> Users(int iChannel) { return m_lstSession.Where(x => x.iChannel == iChannel && x.strID != null); }

		static string Who(ChatSession s) { return s.strID == null ? "(not logged in)" : "'" + s.strName + "' seq " + s.lUserSeq; }

		static void Log(string strLine) { Console.WriteLine("[chat] " + strLine); }
	}
}
