namespace RalraRo.Ldap
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;

	[System.ComponentModel.Editor("System.ComponentModel.Design.CollectionEditor, System.Design",
	 "System.Drawing.Design.UITypeEditor, System.Drawing")]
	internal partial class AttributeCollectionImpl : AttributeCollection, ILdapCollection
	{
		/// <summary>
		/// Reads the names of the entry's attributes and creates each attribute with its values.
		/// </summary>
		public unsafe AttributeCollectionImpl(Connection connection, SearchResult searchResult,
			ldapmsg* entryMessage, Options options, String dn)
		{
			berelement* ber = null;
			ushort* szName;

			m_disposed = false;
			m_deleted = false;
			m_dn = dn;
			m_attributes = new Attributes();
			m_options = options;
			m_connection = connection;
			m_searchResult = searchResult;
			m_entryMessage = entryMessage;

			szName = Module.ldap_first_attributeW(connection.GetLDAP(), entryMessage, &ber);
			while (null != szName)
			{
				String name = new String((char*)szName);
				Module.ldap_memfreeW(szName);
				m_attributes.Add(AttributeImpl.CreateExisting(connection, searchResult, entryMessage, options, this, dn, name));
				szName = Module.ldap_next_attributeW(connection.GetLDAP(), entryMessage, ber);
			}
			if (null != ber)
			{
				Module.ber_free(ber, 0);
			}
		}

		/// <summary>
		/// Adds a value to the attribute, creating the attribute when the entry has none by that
		/// name.
		/// </summary>
		public override Attribute Add(String attributeName, String value)
		{
			Utilities.CheckNotDeleted(m_deleted);
			if (m_attributes.Exists(attributeName))
			{
				AttributeImpl attribute = m_attributes.GetItem(attributeName);
				attribute.Values.Add(value);
				return attribute;
			}
			return add(AttributeImpl.CreateNew(m_connection, m_searchResult, m_options, this, m_dn, attributeName, value));
		}

		public override Attribute AddFromFile(String attributeName, String filename)
		{
			Utilities.CheckNotDeleted(m_deleted);
			if (m_attributes.Exists(attributeName))
			{
				AttributeImpl attribute = m_attributes.GetItem(attributeName);
				attribute.Values.AddFromFile(filename);
				return attribute;
			}
			return add(AttributeImpl.CreateNewFromFile(m_connection, m_searchResult, m_options, this, m_dn, attributeName, filename));
		}

		public override bool Exists(String attributeName)
		{
			return m_attributes.Exists(attributeName);
		}

		public override int Count
		{
			get
			{
				return m_attributes.GetCount();
			}
		}

		public override Attribute this[String index]
		{
			get
			{
				return m_attributes.GetItem(index);
			}
		}

		public override Attribute this[int index]
		{
			get
			{
				return m_attributes.GetItem(index);
			}
		}

		public override IEnumerator GetEnumerator()
		{
			return m_attributes.GetValueEnumerator();
		}

		public void OnItemDeleted(ILdapCollectionItem item)
		{
			m_attributes.Remove((Attribute)item);
		}

		/// <summary>
		/// Called when the entry is deleted: every attribute and value goes with it.
		/// </summary>
		public void OnParentDeleted()
		{
			m_deleted = true;
			foreach(AttributeImpl attribute in this)
			{
				attribute.OnParentDeleted();
			}
		}

		/// <summary>
		/// Passes a renamed entry's new RDN value to its naming attribute.
		/// </summary>
		public void OnValueModified(String name, String valueFrom, String valueTo)
		{
			if (m_attributes.Exists(name))
			{
				m_attributes.GetItem(name).OnValueModified(valueFrom, valueTo);
			}
		}

		private Attribute add(AttributeImpl attribute)
		{
			m_attributes.Add(attribute);
			return attribute;
		}

		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					// Dispose managed resources.
					foreach(Attribute attribute in this)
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
			
			public AttributeImpl GetItem(String name)
			{
				return (AttributeImpl)base.BaseGet(name);
			}
			
			public AttributeImpl GetItem(int index)
			{
				return (AttributeImpl)base.BaseGet(index);
			}
			
			public IEnumerator GetValueEnumerator()
			{
				return base.BaseGetAllValues().GetEnumerator();
			}
			
			public void Add(AttributeImpl attribute)
			{
				base.BaseAdd(attribute.Name, attribute);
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
