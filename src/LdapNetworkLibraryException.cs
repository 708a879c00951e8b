using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace RalraRo.Ldap
{
	public class LdapNetworkLibraryException : LdapException
	{
		protected LdapNetworkLibraryException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public LdapNetworkLibraryException(String message, Exception innerException) : base(message, innerException)
		{
		}
		
		/// <summary>
		/// The message is the Windows LDAP text for the error code, and the code is kept as HResult
		/// so ErrorCode can return it.
		/// </summary>
		public unsafe LdapNetworkLibraryException(int errorCode) : base(new String((char*)Module.ldap_err2stringW((uint)errorCode)))
		{
			HResult = errorCode;
		}
		
		public LdapNetworkLibraryException(String message) : base(message)
		{
		}
		
		public LdapNetworkLibraryException() : base()
		{
		}
		
		/// <summary>
		/// Returns HResult, so it is only the LDAP error code when the int constructor was used.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return HResult;
			}
		}
	}
}
