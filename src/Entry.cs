using System;

namespace RalraRo.Ldap
{
	public abstract class Entry : IDisposable
	{
		public abstract void				Delete();
		public abstract void				Dispose();
		public abstract void				Move(String newParentDN);
		public abstract void				Rename(String rdn);
		public abstract String				DN { get; }
		public abstract AttributeCollection	Attributes { get; }
	}
}
