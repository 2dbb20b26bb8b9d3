// Replacement for the network library's TCP client (NetworkLibrary.Server.Client): wraps a connected socket
// (real System.Net.Sockets), frames packets as Packet.cs describes, queues sends and receives, and on Update
// sends the queued packets and hands each received packet to ProcessPacket on the caller's thread. A server
// wraps each accepted socket in a Client the same way. There is no cipher: the crypt setup that InitClient
// asks for completes at once, and OnInitCryptCallBack runs on the next Update.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace NetworkLibrary.Server
{
	public class ConnectInfo
	{
		public string strIP;
		public int iPort;
		public string strName;
		public double lTryConnectTime;
		public Socket socket;
	}

	public class Connection
	{
		readonly Socket m_socket;
		readonly Queue<byte[]> m_queueSend = new Queue<byte[]>();
		readonly Queue<byte[]> m_queueRecv = new Queue<byte[]>();
		volatile bool m_bClosed;

		public Connection(Socket socket)
		{
			m_socket = socket;
			Thread thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "NetworkLibrary.Receive" };
			thread.Start();
		}

		public bool IsClosed { get { return m_bClosed; } }

		// bCrypt: the packet would be enciphered; this replacement has no cipher.
		public void SendPacket(Packet.PKS_PACKET packet, bool bCrypt)
		{
			byte[] frame = packet.ToBytes();
			lock (m_queueSend) m_queueSend.Enqueue(frame);
		}

		public void Flush()
		{
			while (!m_bClosed)
			{
				byte[] frame;
				lock (m_queueSend)
				{
					if (m_queueSend.Count == 0) return;
					frame = m_queueSend.Dequeue();
				}
				try
				{
					int sent = 0;
					while (sent < frame.Length) sent += m_socket.Send(frame, sent, frame.Length - sent, SocketFlags.None);
				}
				catch (Exception e)
				{
					Log.PrintError("Send failed: " + e.Message);
					Close();
				}
			}
		}

		// A received frame's SUP, SUB and field bytes, or null when none is waiting.
		public byte[] Receive()
		{
			lock (m_queueRecv) return m_queueRecv.Count > 0 ? m_queueRecv.Dequeue() : null;
		}

		public void Close()
		{
			if (m_bClosed) return;
			m_bClosed = true;
			try { m_socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
			m_socket.Close();
		}

		bool ReadFull(byte[] buff)
		{
			int got = 0;
			while (got < buff.Length)
			{
				int n = m_socket.Receive(buff, got, buff.Length - got, SocketFlags.None);
				if (n <= 0) return false;
				got += n;
			}
			return true;
		}

		void ReceiveLoop()
		{
			try
			{
				byte[] len = new byte[4];
				while (!m_bClosed && ReadFull(len))
				{
					int size = BitConverter.ToInt32(len, 0);	// the machine is little-endian, as the wire
					if (size < 3) throw new FormatException("bad frame length " + size);
					byte[] frame = new byte[size];
					if (!ReadFull(frame)) break;
					lock (m_queueRecv) m_queueRecv.Enqueue(frame);
				}
			}
			catch (Exception e)
			{
				if (!m_bClosed) Log.PrintError("Receive failed: " + e.Message);
			}
			m_bClosed = true;
		}
	}

	public class Client
	{
		readonly Packet m_packetType;
		protected Connection m_connection;
		readonly ConnectInfo m_connectInfo;
		volatile bool m_bCryptPending;
		bool m_bExit;

		public Client(Packet packetType, string strIP, int iPort, string strName)
		{
			m_packetType = packetType;
			m_connectInfo = new ConnectInfo { strIP = strIP, iPort = iPort, strName = strName };
		}

		public ConnectInfo pConnectInfo { get { return m_connectInfo; } }

		public virtual void OnDisconnected() { }
		public virtual void ProcessPacket(Packet.PKS_PACKET packet) { }
		public virtual void OnInitCryptCallBack() { }

		// Takes over a connected socket. bUnused1/bUnused2: options of the original library, false at every call.
		public void InitClient(Socket socket, bool bUnused1, bool bEncrypt, bool bUnused2)
		{
			if (m_bExit) { socket.Close(); return; }
			Log.Print(m_connectInfo.strName + ": connected to " + socket.RemoteEndPoint);
			m_connection = new Connection(socket);
			m_bCryptPending = bEncrypt;
		}

		public bool IsAlive() { Connection c = m_connection; return c != null && !c.IsClosed; }

		public void Update()
		{
			Connection c = m_connection;
			if (c == null || m_bExit) return;
			if (m_bCryptPending)
			{
				m_bCryptPending = false;
				OnInitCryptCallBack();
			}
			c.Flush();
			byte[] frame;
			while (m_connection == c && (frame = c.Receive()) != null)
			{
				int p = 0;
				byte sup = frame[p++];
				ushort sub = (ushort)PacketType.PrimitiveType.ReadInt(frame, ref p, 2);
				Packet.PKS_PACKET packet = m_packetType.GetLastObject(sup, sub) as Packet.PKS_PACKET;
				if (packet == null)
				{
					Log.PrintError(m_connectInfo.strName + ": unknown packet " + sup + "-" + sub);
					continue;
				}
				byte[] body = new byte[frame.Length - p];
				Buffer.BlockCopy(frame, p, body, 0, body.Length);
				packet.ToType(body);
				ProcessPacket(packet);
			}
			c.Flush();
			if (c.IsClosed && m_connection == c)
			{
				m_connection = null;
				Log.Print(m_connectInfo.strName + ": disconnected");
				OnDisconnected();
			}
		}

		public void Disconnect()
		{
			Connection c = m_connection;
			if (c == null) return;
			c.Flush();
			c.Close();
			m_connection = null;
			OnDisconnected();
		}

		// The client is finished with: no further connection is taken or pumped.
		public void ExitApplication()
		{
			Disconnect();
			m_bExit = true;
		}
	}
}
