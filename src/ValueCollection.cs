using System;
using System.Collections;

namespace RalraRo.Ldap
{
	public abstract class ValueCollection : ICollection , IDisposable
	{
		public abstract Value		Add(String newValue);
		public abstract Value		Add(Byte[] newValue);
		public abstract Value		AddFromFile(String filename);
		public abstract void		CopyTo(Array array, int index);
		public abstract int			Count { get; }
		public abstract Value		this[int index] { get; }
		public abstract bool		IsSynchronized { get; }
		public abstract object		SyncRoot { get; }
		public abstract IEnumerator	GetEnumerator();
		public abstract void		Dispose();
	}
}
