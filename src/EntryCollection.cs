using System;
using System.Collections;

namespace RalraRo.Ldap
{
	public abstract class EntryCollection : ICollection , IDisposable
	{
		public abstract void ClearSort();
		public abstract void CopyTo(Array array, int index);
		public abstract void SortBy(String attributeName, SortDirection sortDirection);
		public abstract void SortBy(String attributeName);
		public abstract int Count { get; }
		public abstract Entry this[int index] { get; }
		public abstract bool IsSynchronized { get; }
		public abstract object SyncRoot { get; }
		public abstract IEnumerator GetEnumerator();
		public abstract void Dispose();
	}
}
