using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Library-specific type, distinct from System.ObjectDisposedException, so a catch for the
	/// system type will not see it.
	/// </summary>
	public class ObjectDisposedException : LdapException
	{
		protected ObjectDisposedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public ObjectDisposedException(String message, Exception innerException) : base(message, innerException)
		{
		}
		
		public ObjectDisposedException(String message) : base(message)
		{
		}
		
		public ObjectDisposedException() : base()
		{
		}
	}
}
