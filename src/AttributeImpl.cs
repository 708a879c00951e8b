namespace RalraRo.Ldap
{
	using System;

	internal partial class AttributeImpl : Attribute, ILdapCollectionItem, ILdapCollection
	{
		public unsafe static AttributeImpl CreateExisting(Connection connection,
			SearchResult searchResult, ldapmsg* entryMessage, Options options,
			ILdapCollection attributeCollection, String dn, String name)
		{
			AttributeImpl impl;
			
			impl = new AttributeImpl(connection, searchResult, options, attributeCollection, dn, name);
			// The values are built after the attribute exists so they can hold it as their parent.
			impl.m_values = ValueCollectionImpl.CreateExisting(connection, searchResult, entryMessage, options, impl, dn, name);

			return impl;
		}

		public static AttributeImpl CreateNew(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection attributeCollection,
			String dn, String name, String newValue)
		{
			AttributeImpl impl;
			
			impl = new AttributeImpl(connection, searchResult, options, attributeCollection, dn, name);
			// Creating a new attribute also writes its first value to the server.
			impl.m_values = ValueCollectionImpl.CreateNew(connection, searchResult, options, impl, dn, name, newValue);

			return impl;
		}
		
		public static AttributeImpl CreateNewFromFile(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection attributeCollection,
			String dn, String name, String filename)
		{
			AttributeImpl impl;
			
			impl = new AttributeImpl(connection, searchResult, options, attributeCollection, dn, name);
			impl.m_values = ValueCollectionImpl.CreateNewFromFile(connection, searchResult, options, impl, dn, name, filename);

			return impl;
		}
		
		private AttributeImpl(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection attributeCollection,
			String dn, String name)
		{
			m_disposed = false;
			m_deleted = false;
			m_dn = dn;
			m_name = name;
			m_values = null;
			m_attributeCollection = attributeCollection;
			m_options = options;
			m_connection = connection;
			m_searchResult = searchResult;
		}
		
		public override String Name
		{
			get
			{
				return m_name;
			}
		}

		public override ValueCollection Values
		{
			get
			{
				return m_values;
			}
		}

		public override bool IsDeleted
		{
			get
			{
				return m_deleted;
			}
		}

		/// <summary>
		/// Deletes the attribute with all its values from the entry on the server.
		/// </summary>
		public override void Delete()
		{
			Utilities.CheckNotDeleted(m_deleted);
			Utilities.Modify(m_connection, m_dn, m_name, new uint[] { Utilities.LDAP_MOD_DELETE }, new Byte[][] { null });
			OnParentDeleted();
			m_attributeCollection.OnItemDeleted(this);
		}

		/// <summary>
		/// Called by the values when the last one was deleted, which removes the attribute on the
		/// server too.
		/// </summary>
		public void OnItemDeleted(ILdapCollectionItem item)
		{
			m_deleted = true;
			m_attributeCollection.OnItemDeleted(this);
		}

		public void OnParentDeleted()
		{
			m_deleted = true;
			m_values.OnParentDeleted();
		}

		public void OnValueModified(String valueFrom, String valueTo)
		{
			m_values.OnValueModified(valueFrom, valueTo);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					// Dispose managed resources.
					m_values.Dispose();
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
		
		private bool				m_disposed;
		private bool				m_deleted;
		private String				m_dn;
		private String				m_name;
		private ValueCollectionImpl	m_values;
		private ILdapCollection		m_attributeCollection;
		private Options				m_options;
		private Connection			m_connection;
		private SearchResult		m_searchResult;
	}
}
