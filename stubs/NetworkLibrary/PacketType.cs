// Replacement for the network library's packet field types (NetworkLibrary.PacketType): PrimitiveType and the
// P* fields, written to and read from bytes little-endian; a string is an Int32 byte count then UTF-8 bytes,
// an array an Int32 item count then its items.
using System;
using System.Collections.Generic;
using System.Text;

namespace NetworkLibrary.PacketType
{
	public abstract class PrimitiveType
	{
		public PrimitiveType() { }
		public abstract void ToBytes(byte[] buff, ref int pointer);
		public abstract void ToType(byte[] buff, ref int pointer);
		public abstract int GetSize();
		public abstract void Assign(PrimitiveType value);

		internal static void WriteInt(byte[] buff, ref int pointer, long value, int size)
		{
			for (int i = 0; i < size; i++) buff[pointer++] = (byte)(value >> (8 * i));
		}
		internal static long ReadInt(byte[] buff, ref int pointer, int size)
		{
			long v = 0;
			for (int i = 0; i < size; i++) v |= (long)buff[pointer++] << (8 * i);
			return v;
		}
	}

	public class PByte : PrimitiveType
	{
		public byte n;
		public override void ToBytes(byte[] buff, ref int pointer) { buff[pointer++] = n; }
		public override void ToType(byte[] buff, ref int pointer) { n = buff[pointer++]; }
		public override int GetSize() { return 1; }
		public override void Assign(PrimitiveType value) { n = ((PByte)value).n; }
	}

	public class PBool : PrimitiveType
	{
		public bool b;
		public override void ToBytes(byte[] buff, ref int pointer) { buff[pointer++] = (byte)(b ? 1 : 0); }
		public override void ToType(byte[] buff, ref int pointer) { b = buff[pointer++] != 0; }
		public override int GetSize() { return 1; }
		public override void Assign(PrimitiveType value) { b = ((PBool)value).b; }
	}

	public class PInteger : PrimitiveType
	{
		public int n;
		public override void ToBytes(byte[] buff, ref int pointer) { WriteInt(buff, ref pointer, n, 4); }
		public override void ToType(byte[] buff, ref int pointer) { n = (int)ReadInt(buff, ref pointer, 4); }
		public override int GetSize() { return 4; }
		public override void Assign(PrimitiveType value) { n = ((PInteger)value).n; }
	}

	public class PLong : PrimitiveType
	{
		public long n;
		public override void ToBytes(byte[] buff, ref int pointer) { WriteInt(buff, ref pointer, n, 8); }
		public override void ToType(byte[] buff, ref int pointer) { n = ReadInt(buff, ref pointer, 8); }
		public override int GetSize() { return 8; }
		public override void Assign(PrimitiveType value) { n = ((PLong)value).n; }
	}

	public class PString : PrimitiveType
	{
		public string str = string.Empty;
		public override void ToBytes(byte[] buff, ref int pointer)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(str ?? string.Empty);
			WriteInt(buff, ref pointer, bytes.Length, 4);
			Buffer.BlockCopy(bytes, 0, buff, pointer, bytes.Length);
			pointer += bytes.Length;
		}
		public override void ToType(byte[] buff, ref int pointer)
		{
			int len = (int)ReadInt(buff, ref pointer, 4);
			str = Encoding.UTF8.GetString(buff, pointer, len);
			pointer += len;
		}
		public override int GetSize() { return 4 + Encoding.UTF8.GetByteCount(str ?? string.Empty); }
		public override void Assign(PrimitiveType value) { str = ((PString)value).str; }
	}

	public class PArray<T> : PrimitiveType where T : PrimitiveType, new()
	{
		readonly List<T> m_list = new List<T>();
		public int Count { get { return m_list.Count; } }
		public T this[int index] { get { return m_list[index]; } }
		public void Add(T item) { m_list.Add(item); }

		public override void ToBytes(byte[] buff, ref int pointer)
		{
			WriteInt(buff, ref pointer, m_list.Count, 4);
			foreach (T item in m_list) item.ToBytes(buff, ref pointer);
		}
		public override void ToType(byte[] buff, ref int pointer)
		{
			int count = (int)ReadInt(buff, ref pointer, 4);
			if (count < 0 || count > buff.Length) throw new FormatException("PArray: bad count " + count);
			m_list.Clear();
			for (int i = 0; i < count; i++)
			{
				T item = new T();
				item.ToType(buff, ref pointer);
				m_list.Add(item);
			}
		}
		public override int GetSize()
		{
			int size = 4;
			foreach (T item in m_list) size += item.GetSize();
			return size;
		}
		public override void Assign(PrimitiveType value)
		{
			m_list.Clear();
			foreach (T src in ((PArray<T>)value).m_list)
			{
				T item = new T();
				item.Assign(src);
				m_list.Add(item);
			}
		}
	}
}
