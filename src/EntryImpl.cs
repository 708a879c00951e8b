namespace RalraRo.Ldap
{
	using System;
	using System.Runtime.InteropServices;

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
			m_dn = new String((char*)pnwszDN);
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
		
		public override String DN
		{
			get
			{
				return m_dn;
			}
		}

		public override AttributeCollection Attributes
		{
			get
			{
				validateAttributeCollection();
				return m_attributes;
			}
		}

		public override unsafe void Delete()
		{
			Utilities.CheckNotDeleted(m_deleted);
			m_connection.CheckConnection();
			ushort* szDn = (ushort*)Marshal.StringToHGlobalUni(m_dn).ToPointer();
			uint result;

			try
			{
				result = Module.ldap_delete_sW(m_connection.GetLDAP(), szDn);
			}
			finally
			{
				Marshal.FreeHGlobal(new IntPtr(szDn));
			}

			if (0 != result)
			{
				throw new LdapNetworkLibraryException((int)result);
			}

			m_deleted = true;
			validateAttributeCollection();
			m_attributes.OnParentDeleted();
			m_entryCollection.OnItemDeleted(this);
		}

		public void OnParentDeleted()
		{
			m_deleted = true;
		}

		/// <summary>
		/// Gives the entry a new RDN under the same parent; the old RDN value is removed.
		/// </summary>
		public override void Rename(String rdn)
		{
			String[] parts = explodeDN();
			String oldRdn = parts[0];

			rename(rdn, null);
			parts[0] = rdn;
			m_dn = String.Join(",", parts);
			notifyAttributeChanged(oldRdn, rdn);
		}

		/// <summary>
		/// Puts the entry, with the same RDN, under another parent.
		/// </summary>
		public override void Move(String newParentDN)
		{
			String rdn = explodeDN()[0];

			rename(rdn, newParentDN);
			m_dn = rdn + "," + newParentDN;
		}

		private unsafe void rename(String rdn, String newParentDN)
		{
			Utilities.CheckNotDeleted(m_deleted);
			m_connection.CheckConnection();
			ushort* szDn = (ushort*)Marshal.StringToHGlobalUni(m_dn).ToPointer();
			ushort* szRdn = (ushort*)Marshal.StringToHGlobalUni(rdn).ToPointer();
			ushort* szParent = (ushort*)Marshal.StringToHGlobalUni(newParentDN).ToPointer();
			uint result;

			try
			{
				result = Module.ldap_rename_ext_sW(m_connection.GetLDAP(), szDn, szRdn, szParent, 1, null, null);
			}
			finally
			{
				Marshal.FreeHGlobal(new IntPtr(szDn));
				Marshal.FreeHGlobal(new IntPtr(szRdn));
				Marshal.FreeHGlobal(new IntPtr(szParent));
			}

			if (0 != result)
			{
				throw new LdapNetworkLibraryException((int)result);
			}
		}

		/// <summary>
		/// Splits the DN into its RDNs, the entry's own first.
		/// </summary>
		private unsafe String[] explodeDN()
		{
			ushort* szDn = (ushort*)Marshal.StringToHGlobalUni(m_dn).ToPointer();
			ushort** parts = Module.ldap_explode_dnW(szDn, 0);
			int count = 0;

			Marshal.FreeHGlobal(new IntPtr(szDn));

			while (null != parts[count])
			{
				count++;
			}

			String[] result = new String[count];

			for (int i = 0; i < count; i++)
			{
				result[i] = new String((char*)parts[i]);
			}

			Module.ldap_value_freeW(parts);
			return result;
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
