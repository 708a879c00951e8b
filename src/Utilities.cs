using System;
using System.IO;
using System.Runtime.InteropServices;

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
		
		public const uint LDAP_MOD_ADD = 0;
		public const uint LDAP_MOD_DELETE = 1;
		public const uint LDAP_MOD_REPLACE = 2;
		private const uint LDAP_MOD_BVALUES = 0x80;

		/// <summary>
		/// Sends one modify request on an attribute of an entry, one change per operation; a null
		/// value sends that change without values (a whole attribute for LDAP_MOD_DELETE). Throws
		/// LdapNetworkLibraryException when the server refuses it.
		/// </summary>
		public unsafe static void Modify(Connection connection, String dn, String attributeName, uint[] operations, Byte[][] values)
		{
			connection.CheckConnection();

			int count = operations.Length;
			ldapmodW* mods = stackalloc ldapmodW[count];
			ldapmodW** pMods = stackalloc ldapmodW*[count + 1];
			berval* bervals = stackalloc berval[count];
			berval** pValues = stackalloc berval*[2 * count];
			GCHandle[] pins = new GCHandle[count];
			ushort* szDn = (ushort*)Marshal.StringToHGlobalUni(dn).ToPointer();
			ushort* szName = (ushort*)Marshal.StringToHGlobalUni(attributeName).ToPointer();
			uint result;

			try
			{
				for (int i = 0; i < count; i++)
				{
					mods[i].mod_op = operations[i] | LDAP_MOD_BVALUES;
					mods[i].mod_type = szName;
					mods[i].mod_vals = null;
					if (null != values[i])
					{
						pins[i] = GCHandle.Alloc(values[i], GCHandleType.Pinned);
						bervals[i].bv_len = (uint)values[i].Length;
						bervals[i].bv_val = (sbyte*)pins[i].AddrOfPinnedObject();
						pValues[2 * i] = &bervals[i];
						pValues[2 * i + 1] = null;
						mods[i].mod_vals = &pValues[2 * i];
					}
					pMods[i] = &mods[i];
				}
				pMods[count] = null;
				result = Module.ldap_modify_ext_sW(connection.GetLDAP(), szDn, pMods, null, null);
			}
			finally
			{
				foreach (GCHandle pin in pins)
				{
					if (pin.IsAllocated)
					{
						pin.Free();
					}
				}
				Marshal.FreeHGlobal(new IntPtr(szDn));
				Marshal.FreeHGlobal(new IntPtr(szName));
			}

			if (0 != result)
			{
				throw new LdapNetworkLibraryException((int)result);
			}
		}

		/// <summary>
		/// What was deleted on the server refuses further changes.
		/// </summary>
		public static void CheckNotDeleted(bool deleted)
		{
			if (deleted)
			{
				throw new InvalidStateException(RalraRo.Resources.Get("ObjectDeleted"));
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
