using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Raised when an object is used in a state that does not allow the requested operation.
	/// </summary>
	public class InvalidStateException : LdapException
	{
		protected InvalidStateException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public InvalidStateException(String message, Exception innerException) : base(message, innerException)
		{
		}
		
		public InvalidStateException(String message) : base(message)
		{
		}
		
		public InvalidStateException() : base()
		{
		}
	}
}
