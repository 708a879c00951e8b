using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Raised when the license check does not pass; catching LdapException also catches it.
	/// </summary>
	public class LicenseException : LdapException
	{
		protected LicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		public LicenseException(String message, Exception innerException) : base(message, innerException)
		{
		}
		
		public LicenseException(String message) : base(message)
		{
		}
		
		public LicenseException() : base()
		{
		}
	}
}
