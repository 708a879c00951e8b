using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace RalraRo.Ldap
{
	/// <summary>
	/// A network library error raised specifically when binding with the given credentials fails.
	/// </summary>
	public class AuthenticationFailedException : LdapNetworkLibraryException
	{
		protected AuthenticationFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public AuthenticationFailedException(String message, Exception innerException) : base(message, innerException)
		{
		}
		
		public AuthenticationFailedException(int errorCode) : base(errorCode)
		{
		}
		
		public AuthenticationFailedException(String message) : base(message)
		{
		}
		
		public AuthenticationFailedException() : base()
		{
		}
		
		/// <summary>
		/// Hides the base property but returns the same stored HResult.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return ((LdapNetworkLibraryException)this).ErrorCode;
			}
		}
	}
}
