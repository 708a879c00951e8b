using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Base type for every error this library raises, so callers can catch one type for all of
	/// them.
	/// </summary>
	public class LdapException : ApplicationException
	{
		protected LdapException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public LdapException(String message, Exception innerException) : base(message, innerException)
		{
		}
		
		public LdapException(String message) : base(message)
		{
		}
		
		public LdapException() : base()
		{
		}
	}
}
