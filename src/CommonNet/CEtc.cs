/*
 * Converts marshalable structures to and from raw bytes through a temporary unmanaged buffer. The
 * packing helpers write lists, dictionary values or arrays as one contiguous run of fixed-size
 * records sized by GetStructSize, and ByteToList reads such a run back when given the same element
 * type and record count. Also builds a week-anchored day string, a timestamp and a shuffled index
 * list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CommonNet
{
	internal class CEtc
	{
		public CEtc()
		{
		}

		/// <summary>
		/// Marshals into freshly allocated unmanaged memory of the structure's marshalled size and
		/// copies those bytes out; fDeleteOld is false because the new block holds no earlier
		/// structure to release.
		/// </summary>
		public static byte[] StructureToByte(object structure)
		{
			int size = Marshal.SizeOf(structure);
			IntPtr intPtr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(structure, intPtr, false);
			byte[] bytes = new byte[size];
			Marshal.Copy(intPtr, bytes, 0, size);
			Marshal.FreeHGlobal(intPtr);
			return bytes;
		}

		public static object ByteToStructure(byte[] data, Type type)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(data.Length);
			Marshal.Copy(data, 0, intPtr, data.Length);
			object result = Marshal.PtrToStructure(intPtr, type);
			Marshal.FreeHGlobal(intPtr);
			// Rejects any input whose length differs from the result's marshalled size, e.g. 16
			// bytes for a 12-byte structure returns null.
			if (Marshal.SizeOf(result) != data.Length)
			{
				return null;
			}
			return result;
		}

		public static void ListToByte<T>(List<T> list, ref byte[] array)
		{
			int structSize = CEtc.GetStructSize(typeof(T));
			int count = list.Count;
			// Record i lands at offset i × structSize, e.g. three 8-byte records fill 24 bytes at
			// 0, 8 and 16; an empty list leaves a zero-length array.
			Array.Resize<byte>(ref array, count * structSize);
			int offset = 0;
			for (int i = 0; i < count; i++)
			{
				byte[] recordBytes = CEtc.StructureToByte(list[i]);
				Buffer.BlockCopy(recordBytes, 0, array, offset, structSize);
				offset += structSize;
			}
		}

		/// <summary>
		/// Only the values are written, in the dictionary's enumeration order; keys are not stored.
		/// </summary>
		public static void DicToByte<T1, T2>(Dictionary<T1, T2> dic, ref byte[] array)
		{
			int structSize = CEtc.GetStructSize(typeof(T2));
			int count = dic.Count;
			Array.Resize<byte>(ref array, count * structSize);
			int offset = 0;
			foreach (KeyValuePair<T1, T2> current in dic)
			{
				byte[] recordBytes = CEtc.StructureToByte(current.Value);
				Buffer.BlockCopy(recordBytes, 0, array, offset, structSize);
				offset += structSize;
			}
		}

		public static void ArrayToByte<T>(T[] arrSouce, ref byte[] array)
		{
			int structSize = CEtc.GetStructSize(typeof(T));
			int count = arrSouce.Length;
			Array.Resize<byte>(ref array, count * structSize);
			int offset = 0;
			for (int i = 0; i < count; i++)
			{
				byte[] recordBytes = CEtc.StructureToByte(arrSouce[i]);
				Buffer.BlockCopy(recordBytes, 0, array, offset, structSize);
				offset += structSize;
			}
		}

		/// <summary>
		/// Appends to whatever the list already holds; array needs at least nCount × structSize
		/// bytes or BlockCopy throws.
		/// </summary>
		public static void ByteToList<T>(byte[] array, int nCount, ref List<T> list)
		{
			int offset = 0;
			int structSize = CEtc.GetStructSize(typeof(T));
			byte[] recordBytes = new byte[structSize];
			for (int i = 0; i < nCount; i++)
			{
				Buffer.BlockCopy(array, offset, recordBytes, 0, structSize);
				offset += structSize;
				T t = (T)((object)CEtc.ByteToStructure(recordBytes, typeof(T)));
				if (t == null)
				{
					break;
				}
				list.Add(t);
			}
		}

		public static int GetStructSize(Type t)
		{
			return Marshal.SizeOf(t);
		}

		/// <summary>
		/// Moves the local date back to the latest Wednesday (Sunday −4, Monday −5 … Saturday −3),
		/// so every day from a Wednesday through the next Tuesday yields the same yyMMdd string.
		/// </summary>
		public static string GetRankDay()
		{
			DateTime dateTime = DateTime.Now;
			DayOfWeek dayOfWeek = dateTime.DayOfWeek;
			switch (dayOfWeek)
			{
			case DayOfWeek.Sunday:
				dateTime = dateTime.AddDays(-4.0);
				break;
			case DayOfWeek.Monday:
				dateTime = dateTime.AddDays(-5.0);
				break;
			case DayOfWeek.Tuesday:
				dateTime = dateTime.AddDays(-6.0);
				break;
			case DayOfWeek.Wednesday:
				break;
			case DayOfWeek.Thursday:
				dateTime = dateTime.AddDays(-1.0);
				break;
			case DayOfWeek.Friday:
				dateTime = dateTime.AddDays(-2.0);
				break;
			case DayOfWeek.Saturday:
				dateTime = dateTime.AddDays(-3.0);
				break;
			}
			return dateTime.ToString("yyMMdd");
		}

		/// <summary>
		/// "HH" is the 24-hour clock, so 1 AM and 1 PM produce different strings.
		/// </summary>
		public static string GetCurQeuryTime()
		{
			return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
		}

		/// <summary>
		/// Returns a random permutation of 0..nCount−1: each pass draws an index among the
		/// remaining slots, takes that key and moves the last remaining key into its place. With
		/// nCount 3, draws 1, 0, 0 give [1, 0, 2]; zero or negative nCount gives an empty list.
		/// </summary>
		public List<int> GetRandomKeys(int nCount)
		{
			List<int> keys = new List<int>();
			for (int i = 0; i < nCount; i++)
			{
				keys.Add(i);
			}
			List<int> shuffled = new List<int>();
			Random random = new Random();
			nCount--;
			for (int j = 0; j < keys.Count; j++)
			{
				int index = random.Next(nCount + 1);
				shuffled.Add(keys[index]);
				keys[index] = keys[nCount];
				nCount--;
			}
			return shuffled;
		}
	}
}
