namespace RalraRo.Ldap
{
	using System;
	using System.Collections;
	
	internal partial class ValueCollectionImpl : ValueCollection, ILdapCollection, ILdapCollectionItem
	{
		public static ValueCollectionImpl CreateNew(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection attribute,
			String parentDn, String attributeName, String newValue)
		{
			ValueCollectionImpl impl;
			
			impl = new ValueCollectionImpl(connection, searchResult, options, attribute, parentDn, attributeName);
			// The new collection writes its first value to the server straight away.
			impl.Add(newValue);

			return impl;
		}
		
		public static ValueCollectionImpl CreateNewFromFile(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection attribute,
			String parentDn, String attributeName, String filename)
		{
			ValueCollectionImpl impl;
			
			impl = new ValueCollectionImpl(connection, searchResult, options, attribute, parentDn, attributeName);
			impl.AddFromFile(filename);

			return impl;
		}
		
		public override void CopyTo(Array array, int index)
		{
			int i;
			
			if(array == null)
				throw new ArgumentNullException();
			// An index equal to the array length is rejected even for an empty collection.
			if(index >= array.Length)
				throw new ArgumentOutOfRangeException();
			// Example: an array of length 5 from index 3 holds only 2, so 3 values throw.
			if((array.Length - index) < m_values.Count)
				throw new ArgumentException();
			for(i = 0; i < m_values.Count; i++)
			{
				((IList)array)[i + index] = m_values[i];
			}
		}
		
		public unsafe static ValueCollectionImpl CreateExisting(Connection connection,
			SearchResult searchResult, ldapmsg* entryMessage, Options options,
			ILdapCollection attribute, String parentDn, String attributeName)
		{
			ValueCollectionImpl impl;
			berval** ppbvValues;
			ushort* szAttributeName;
			int i;
			berval* pGivenValue;
		
			impl = new ValueCollectionImpl(connection, searchResult, options, attribute, parentDn, attributeName);

			// The native call needs a wide string; it is freed in finally whether or not reading
			// succeeds.
			szAttributeName = (ushort *) (System.Runtime.InteropServices.Marshal.StringToHGlobalUni(attributeName)).ToPointer();

			try
			{
				ppbvValues = Module.ldap_get_values_lenW(connection.GetLDAP(), entryMessage, szAttributeName);
	
				// The value array is null-terminated, and each value copies its bytes before the
				// array is freed; an attributes-only result has no array at all.
				for (i=0; null != ppbvValues && null != (pGivenValue = *(ppbvValues + i)); i++)
				{
					impl.m_values.Add(ValueImpl.CreateExisting(connection, searchResult, options,
						impl, parentDn, attributeName, pGivenValue));
				}

				// Skipped if creating a value throws, in which case only the name string is
				// released.
				if (null != ppbvValues)
				{
					Module.ldap_value_free_len(ppbvValues);
				}
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(new IntPtr(szAttributeName));
			}

			return impl;
		}
		
		private ValueCollectionImpl(Connection connection,
			SearchResult searchResult, Options options, ILdapCollection parentAttribute,
			String entryDn, String attributeName)
		{
			m_attributeName = attributeName;
			m_connection = connection;
			m_deleted = false;
			m_disposed = false;
			m_entryDn = entryDn;
			m_options = options;
			m_parentAttribute = parentAttribute;
			m_searchResult = searchResult;
			m_values = new ArrayList();
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					// Dispose managed resources.
					foreach (System.IDisposable value in this)
					{
						value.Dispose();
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
		
		public override Value Add(String newValue)
		{
			Utilities.CheckNotDeleted(m_deleted);
			return add(ValueImpl.CreateNew(m_connection, m_searchResult, m_options, this, m_entryDn, m_attributeName, newValue));
		}

		public override Value Add(Byte[] newValue)
		{
			Utilities.CheckNotDeleted(m_deleted);
			return add(ValueImpl.CreateNew(m_connection, m_searchResult, m_options, this, m_entryDn, m_attributeName, newValue));
		}

		public override Value AddFromFile(String filename)
		{
			Utilities.CheckNotDeleted(m_deleted);
			return add(ValueImpl.CreateNewFromFile(m_connection, m_searchResult, m_options, this, m_entryDn, m_attributeName, filename));
		}

		public override int Count
		{
			get
			{
				return m_values.Count;
			}
		}

		public override Value this[int index]
		{
			get
			{
				return (Value)m_values[index];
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

		public override IEnumerator GetEnumerator()
		{
			return m_values.GetEnumerator();
		}

		/// <summary>
		/// Drops a deleted value; once none is left the attribute is gone on the server, so the
		/// attribute is told in turn.
		/// </summary>
		public void OnItemDeleted(ILdapCollectionItem item)
		{
			m_values.Remove(item);
			if (0 == m_values.Count)
			{
				m_deleted = true;
				m_parentAttribute.OnItemDeleted(this);
			}
		}

		public void OnParentDeleted()
		{
			m_deleted = true;
			foreach (ValueImpl value in m_values)
			{
				value.OnParentDeleted();
			}
		}

		/// <summary>
		/// Gives the value that was valueFrom the text valueTo, or adds valueTo locally when no
		/// such value is loaded; nothing is written to the server.
		/// </summary>
		public void OnValueModified(String valueFrom, String valueTo)
		{
			foreach (ValueImpl value in m_values)
			{
				if (value.StringValue == valueFrom)
				{
					value.OnValueModified(valueTo);
					return;
				}
			}
			add(ValueImpl.CreateExisting(m_connection, m_searchResult, m_options, this, m_entryDn, m_attributeName, valueTo));
		}

		private Value add(Value value)
		{
			m_values.Add(value);
			return value;
		}
		
		private bool			m_disposed;
		private bool			m_deleted;
		private String			m_entryDn;
		private String			m_attributeName;
		private ILdapCollection	m_parentAttribute;
		private Options			m_options;
		private Connection		m_connection;
		private SearchResult	m_searchResult;
		private ArrayList		m_values;
	}
}
