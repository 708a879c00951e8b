namespace RalraRo.Ldap
{
	using System;
	
	internal partial class ValueImpl : Value, ILdapCollectionItem
	{
		/// <summary>
		/// Wraps a value already on the server, so no directory change is made.
		/// </summary>
		public static ValueImpl CreateExisting(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection valueCollection,
			String entryDn, String attributeName, String stringValue)
		{
			ValueImpl impl;
			
			impl = new ValueImpl(connection, searchResult, options, valueCollection, entryDn, attributeName);
			impl.setData(Utilities.GetEncodedBytes(stringValue, options));

			return impl;
		}
		
		public unsafe static ValueImpl CreateExisting(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection valueCollection,
			String entryDn, String attributeName, berval* pBerval)
		{
			ValueImpl impl;
			
			impl = new ValueImpl(connection, searchResult, options, valueCollection, entryDn, attributeName);
			// Copies the native bytes now, because the berval array is freed right after the
			// collection is built.
			impl.setData(pBerval->bv_val, (int)pBerval->bv_len);

			return impl;
		}
		
		public static ValueImpl CreateNew(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection valueCollection,
			String entryDn, String attributeName, Byte[] newValue)
		{
			ValueImpl impl;
			
			impl = new ValueImpl(connection, searchResult, options, valueCollection, entryDn, attributeName);
			// The server is updated before the local copy, so a failed add leaves no local value
			// behind.
			impl.addValue(newValue);
			impl.setData(newValue);

			return impl;
		}
		
		public static ValueImpl CreateNew(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection valueCollection,
			String entryDn, String attributeName, String newValue)
		{
			return CreateNew(connection, searchResult, options, valueCollection,
				entryDn, attributeName, Utilities.GetEncodedBytes(newValue, options));
		}
		
		public static ValueImpl CreateNewFromFile(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection valueCollection,
			String entryDn, String attributeName, String filename)
		{
			return CreateNew(connection, searchResult, options, valueCollection,
				entryDn, attributeName, Utilities.ReadFile(filename));
		}
		
		private ValueImpl(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection valueCollection,
			String entryDn, String attributeName)
		{
			m_connection = connection;
			m_searchResult = searchResult;
			m_options = options;
			m_valueCollection = valueCollection;
			m_entryDn = entryDn;
			m_attributeName = attributeName;
			m_deleted = false;
			m_disposed = false;
			// Starts with an empty array so a value is never null before data is set.
			m_valueData = new Byte[0];
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					m_valueData = null;
				}
			}
			// Set outside the check so repeated calls stay harmless.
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

		/// <summary>
		/// Marks this value gone when its attribute or entry is deleted; the object itself stays in
		/// memory.
		/// </summary>
		public void OnParentDeleted()
		{
			m_deleted = true;
		}
		
		public void OnValueModified(String newValue)
		{
			setData(Utilities.GetEncodedBytes(newValue, m_options));
		}
		
		public override Byte[] BinaryValue
		{
			get
			{
				return m_valueData;
			}
			set
			{
				Utilities.CheckNotDeleted(m_deleted);
				changeValue(value);
				setData(value);
			}
		}

		public override String StringValue
		{
			get
			{
				return m_options.GetEncoding().GetString(m_valueData);
			}
			set
			{
				BinaryValue = Utilities.GetEncodedBytes(value, m_options);
			}
		}

		public override int RawByteSize
		{
			get
			{
				return m_valueData.Length;
			}
		}

		public override void ReadFromFile(String filename)
		{
			BinaryValue = Utilities.ReadFile(filename);
		}

		public override void WriteToFile(String filename)
		{
			Utilities.WriteToFile(filename, m_valueData);
		}

		/// <summary>
		/// Deletes this value alone from the attribute on the server.
		/// </summary>
		public override void Delete()
		{
			Utilities.CheckNotDeleted(m_deleted);
			Utilities.Modify(m_connection, m_entryDn, m_attributeName,
				new uint[] { Utilities.LDAP_MOD_DELETE }, new Byte[][] { m_valueData });
			m_deleted = true;
			m_valueCollection.OnItemDeleted(this);
		}

		private void setData(Byte[] data)
		{
			m_valueData = data;
		}

		private void addValue(Byte[] newValue)
		{
			Utilities.Modify(m_connection, m_entryDn, m_attributeName,
				new uint[] { Utilities.LDAP_MOD_ADD }, new Byte[][] { newValue });
		}

		private void changeValueUsingReplace(Byte[] newValue)
		{
			Utilities.Modify(m_connection, m_entryDn, m_attributeName,
				new uint[] { Utilities.LDAP_MOD_REPLACE }, new Byte[][] { newValue });
		}

		/// <summary>
		/// One request removes the old value and adds the new one, so the other values stay.
		/// </summary>
		private void changeValueUsingAddRemove(Byte[] newValue)
		{
			Utilities.Modify(m_connection, m_entryDn, m_attributeName,
				new uint[] { Utilities.LDAP_MOD_DELETE, Utilities.LDAP_MOD_ADD }, new Byte[][] { m_valueData, newValue });
		}

		private unsafe void setData(sbyte* szByteBuffer, int iByteCount)
		{
			int i;
			
			// A zero length or null buffer leaves the data null rather than empty.
			m_valueData = null;
			
			if (iByteCount > 0 && szByteBuffer != null)
			{
				m_valueData = new Byte[iByteCount];

				if (m_valueData == null)
				{
					throw new OutOfMemoryException();
				}

				for (i = 0; i < iByteCount; i++)
				{
					m_valueData[i] = (Byte)szByteBuffer[i];
				}
			}
		}
		
		private void changeValue(Byte[] newValue)
		{
			// With more than one value, replacing would wipe the siblings, so only this value is
			// removed and re-added.
			if (m_valueCollection != null && ((ValueCollection)m_valueCollection).Count > 1)
			{
				changeValueUsingAddRemove(newValue);
			} else {
				changeValueUsingReplace(newValue);
			}
		}
		
		private bool			m_disposed;
		private bool			m_deleted;
		private String			m_entryDn;
		private String			m_attributeName;
		private ILdapCollection	m_valueCollection;
		private Options			m_options;
		private Connection		m_connection;
		private SearchResult	m_searchResult;
		private Byte[]			m_valueData;
	}
}
