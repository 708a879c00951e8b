namespace RalraRo.Ldap
{
	using System;

	internal partial class EntryImpl : Entry, ILdapCollectionItem
	{
		public unsafe EntryImpl(Connection connection,
			SearchResult searchResult, ldapmsg* entryMessage,
			Options options, ILdapCollection entryCollection)
		{
			m_disposed = false;
			m_deleted = false;
			m_attributes = null;
			m_options = options;
			m_entryCollection = entryCollection;
			m_connection = connection;
			m_searchResult = searchResult;
			m_entryMessage = entryMessage;
			// The DN is copied into a managed string so the native buffer can be freed straight
			// away.
			ushort* pnwszDN = Module.ldap_get_dnW(m_connection.GetLDAP(), entryMessage);
			m_dn = new String((char*)(pnwszDN));
			Module.ldap_memfreeW(pnwszDN);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				// Attributes may never have been loaded, since they are created on first use.
				if(disposing && null != m_attributes)
				{
					// Dispose managed resources.
					m_attributes.Dispose();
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
		
		private unsafe void validateAttributeCollection()
		{
			// Creates the attribute collection on first use so entries that are never inspected
			// stay cheap.
			if(null == m_attributes)
			{
				m_attributes = new AttributeCollectionImpl(m_connection, m_searchResult, m_entryMessage, m_options, m_dn);
			}
		}
		
		void notifyAttributeChanged(String partChangedFrom, String partChangedTo)
		{
			String name, valueFrom;
			int equalsPos;
			
			// Expects both RDN parts in name=value form; example: "cn=a" to "cn=b" gives name cn,
			// from a, to b.
			equalsPos = partChangedTo.IndexOf('=');
			name = partChangedTo.Substring(0, equalsPos);
			String valueTo = partChangedTo.Substring(equalsPos + 1);
			equalsPos = partChangedFrom.IndexOf('=');
			valueFrom = partChangedFrom.Substring(equalsPos + 1);
			
			validateAttributeCollection();
			m_attributes.OnValueModified(name, valueFrom, valueTo);
		}
		
		private bool					m_disposed;
		private bool					m_deleted;
		private String					m_dn;
		private AttributeCollectionImpl	m_attributes;
		private Options					m_options;
		private ILdapCollection			m_entryCollection;
		private Connection				m_connection;
		private SearchResult			m_searchResult;
		private unsafe ldapmsg*			m_entryMessage;
	}
}
