// Replacement for the network library's packet base (NetworkLibrary.Packet, Packet.PKS_PACKET, Log).
// A packet on the wire: Int32 length of the rest, Byte SUP, UInt16 SUB, then the fields in order (all
// little-endian). A Packet subclass names the packet class for each received SUP/SUB (GetLastObject).
using System;
using NetworkLibrary.PacketType;

namespace NetworkLibrary
{
	public abstract class Packet
	{
		public const int HEADER_SIZE = 4 + 1 + 2;

		// An empty packet object for a received header, or null when the pair is unknown.
		public abstract object GetLastObject(int sup, int sub);

		public class PKS_PACKET
		{
			readonly byte m_sup;
			readonly ushort m_sub;
			public PrimitiveType[] fields;

			public PKS_PACKET(byte sup, ushort sub, int fieldCount)
			{
				m_sup = sup;
				m_sub = sub;
				fields = new PrimitiveType[fieldCount];
			}

			public byte GetSUP() { return m_sup; }
			public ushort GetSUB() { return m_sub; }

			public int GetSize()
			{
				int size = 0;
				foreach (PrimitiveType f in fields) size += f.GetSize();
				return size;
			}

			// The whole frame, header included.
			public byte[] ToBytes()
			{
				int size = HEADER_SIZE + GetSize();
				byte[] buff = new byte[size];
				int p = 0;
				PrimitiveType.WriteInt(buff, ref p, size - 4, 4);
				buff[p++] = m_sup;
				PrimitiveType.WriteInt(buff, ref p, m_sub, 2);
				foreach (PrimitiveType f in fields) f.ToBytes(buff, ref p);
				return buff;
			}

			// Reads the fields from a frame body (the bytes after SUB).
			public void ToType(byte[] body)
			{
				int p = 0;
				foreach (PrimitiveType f in fields) f.ToType(body, ref p);
			}
		}
	}

	public static class Log
	{
		public static void Print(string message) { Console.WriteLine("[NetworkLibrary] " + message); }
		public static void PrintError(string message) { Console.Error.WriteLine("[NetworkLibrary] " + message); }
	}
}
