using System;
using System.IO;

namespace RalraRo.Ldap
{
	internal class Utilities
	{
		/// <summary>
		/// Expects a null-terminated array whose strings were allocated with AllocHGlobal; each
		/// string is freed before the array itself.
		/// </summary>
		public unsafe static void FreeStringArray(ushort** ar)
		{
			if(ar != null)
			{
				ushort* p;
			
				for (int i = 0; null != (p = ar[i]); i++)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(new IntPtr(p));
				}
			
				Module.delete(ar);
			}
		}
		
		public static Byte[] ReadFile(String filename)
		{
			// The reader owns the file stream, so closing it in finally also releases the file
			// even when reading throws.
			BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));
			Byte[] data = null;
			
			try
			{
				// The cast to int limits reads to files under 2 GB.
				data = reader.ReadBytes((int)reader.BaseStream.Length);
			}
			finally
			{
				reader.Close();
			}

			return data;
		}

		public static void WriteToFile(String filename, Byte[] data)
		{
			// FileMode.Create truncates any existing file before writing.
			BinaryWriter writer = new BinaryWriter(File.Open(filename, FileMode.Create));
			
			try
			{
				writer.Write(data);
			}
			finally
			{
				writer.Close();
			}
		}
		
		/// <summary>
		/// Compares byte by byte; both arrays must be non-null or this throws.
		/// </summary>
		public static bool IsEqual(Byte[] value1, Byte[] value2)
		{
			if (value1.Length != value2.Length)
			{
				return false;
			}

			for(int i = 0; i < value1.Length; i++)
			{
				if (value1[i] != value2[i])
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// The connection's encoding decides the bytes, so the same text can compare unequal under
		/// different options.
		/// </summary>
		public static Byte[] GetEncodedBytes(String value, Options options)
		{
			return options.GetEncoding().GetBytes(value);
		}
	}
}
