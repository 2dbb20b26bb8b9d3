// Stand-in for the internals of Unity.IO.Compression (the deflate port) that src/Unity/IO/Compression/CopyEncoder.cs
// uses: OutputBuffer (bit/byte writer into a caller's buffer) and DeflateInput (a window over the input bytes).
// Public here because they live in another assembly than their caller.
using System;

namespace Unity.IO.Compression
{
	public class OutputBuffer
	{
		byte[] m_buffer;
		int m_pos;
		uint m_bitBuf;
		int m_bitCount;

		public void UpdateBuffer(byte[] output) { m_buffer = output; m_pos = 0; }
		public int BytesWritten { get { return m_pos; } }
		public int FreeBytes { get { return m_buffer.Length - m_pos; } }
		// Bytes the pending bits may still take when flushed.
		public int BitsInBuffer { get { return (m_bitCount / 8) + 1; } }

		public void WriteUInt16(ushort value)
		{
			m_buffer[m_pos++] = (byte)value;
			m_buffer[m_pos++] = (byte)(value >> 8);
		}

		// Appends the low n bits of bits, least significant first (deflate bit order).
		public void WriteBits(int n, uint bits)
		{
			m_bitBuf |= bits << m_bitCount;
			m_bitCount += n;
			while (m_bitCount >= 8)
			{
				m_buffer[m_pos++] = (byte)m_bitBuf;
				m_bitBuf >>= 8;
				m_bitCount -= 8;
			}
		}

		public void FlushBits()
		{
			if (m_bitCount > 0) m_buffer[m_pos++] = (byte)m_bitBuf;
			m_bitBuf = 0;
			m_bitCount = 0;
		}

		public void WriteBytes(byte[] byteArray, int offset, int count)
		{
			if (m_bitCount == 0)
			{
				Array.Copy(byteArray, offset, m_buffer, m_pos, count);
				m_pos += count;
			}
			else
			{
				for (int i = 0; i < count; i++) WriteBits(8, byteArray[offset + i]);
			}
		}
	}

	public class DeflateInput
	{
		public byte[] Buffer { get; set; }
		public int Count { get; set; }
		public int StartIndex { get; set; }

		public void ConsumeBytes(int n)
		{
			StartIndex += n;
			Count -= n;
		}
	}
}
