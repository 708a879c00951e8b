namespace RalraRo.Ldap
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;

	[System.ComponentModel.Editor("System.ComponentModel.Design.CollectionEditor, System.Design",
	 "System.Drawing.Design.UITypeEditor, System.Drawing")]
	internal partial class AttributeCollectionImpl : AttributeCollection, ILdapCollection
	{
		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					// Dispose managed resources.
					foreach(Attribute attribute in m_attributes)
					{
						attribute.Dispose();
					}
				}
			}
			
			m_disposed = true;
		}
		
		public override void Dispose()
		{
			// Call Dispose() method.
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize() to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}
		
		#region CollectionBase

		public override void CopyTo(Array array, int index)
		{
			int i;
			
			if(array == null)
				throw new ArgumentNullException();
			if(index >= array.Length)
				throw new ArgumentOutOfRangeException();
			if((array.Length - index) < m_attributes.Count)
				throw new ArgumentException();
			for(i = 0; i < m_attributes.Count; i++)
			{
				((IList)array)[i + index] = this[i];
			}
		}
		
		public override bool IsSynchronized
		{
			get
			{
				return false;
			}
		}
		
		public override object SyncRoot
		{
			get
			{
				return this;
			}
		}

		#endregion

		/// <summary>
		/// Keyed by attribute name; lookups and removal go by the name as given.
		/// </summary>
		class Attributes : NameObjectCollectionBase
		{
			public Attributes() : base()
			{
			}
			
			public bool Exists(String name)
			{
				// A stored null value counts as missing.
				return (null != base.BaseGet(name));
			}
			
			public int GetCount()
			{
				return Count;
			}
			
			public AttributeImpl GetItem(String index)
			{
				return (AttributeImpl)base.BaseGet(index);
			}
			
			public AttributeImpl GetItem(int index)
			{
				return (AttributeImpl)base.BaseGet(index);
			}
			
			public IEnumerator GetValueEnumerator()
			{
				return base.BaseGetAllValues().GetEnumerator();
			}
			
			public void Remove(Attribute attribute)
			{
				base.BaseRemove(attribute.Name);
			}
		};
		
		private bool				m_disposed;
		private bool				m_deleted;
		private String				m_dn;
		private Attributes			m_attributes;
		private Options				m_options;
		private Connection			m_connection;
		private SearchResult		m_searchResult;
		private unsafe ldapmsg*		m_entryMessage;
	}
}
