using System;
using System.Collections;

namespace RalraRo.Ldap
{
	public abstract class AttributeCollection : ICollection , IDisposable
	{
		public abstract Attribute Add(String attributeName, String value);
		public abstract Attribute AddFromFile(String attributeName, String filename);
		public abstract bool Exists(String attributeName);
		public abstract void CopyTo(Array array, int index);
		public abstract int Count { get; }
		public abstract Attribute this[String index] { get; }
		public abstract Attribute this[int index] { get; }
		public abstract bool IsSynchronized { get; }
		public abstract object SyncRoot { get; }
		public abstract IEnumerator GetEnumerator();
		public abstract void Dispose();
	}
}
