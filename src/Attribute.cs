using System;

namespace RalraRo.Ldap
{
	public abstract class Attribute : IDisposable
	{
		public abstract void			Delete();
		public abstract void			Dispose();
		public abstract String			Name { get; }
		public abstract ValueCollection	Values { get; }
		public abstract bool			IsDeleted { get; }
	}
}
