using System;
using System.Collections;
using Microsoft.VisualC;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Implementation class for EntryCollection.
	/// </summary>
	internal partial class EntryCollectionImpl : EntryCollection, ILdapCollection
	{
		#region Data Members

		// Objects
		private RalraRo.Ldap.Connection m_connection;
		/// <summary>
		/// The search result stays referenced for the collection's lifetime because every entry
		/// pointer walked from it lives inside that result message.
		/// </summary>
		private RalraRo.Ldap.SearchResult m_searchResult;
		/// <summary>
		/// Stays null until the first read (enumeration, Count, the indexer or CopyTo) fills it.
		/// </summary>
		private System.Collections.ArrayList m_entries;

		// Flags
		private bool m_createdArray;
		private bool m_disposed;
		/// <summary>
		/// True means nothing needs sorting; it only turns false when a sort level is added, so the
		/// first enumeration skips sorting.
		/// </summary>
		private bool m_sorted;

		// Comparers
		private EntryComparer m_entryComparer;

		// Data Members
		private Options m_options;

		#endregion // Data Members

		#region Public Methods

		/// <summary>
		/// The constructor of the class.
		/// </summary>
		/// <param name="connection">The current Ldap connection</param>
		/// <param name="searchResult">The result of the Search</param>
		/// <param name="options">Options for the Client</param>
		public EntryCollectionImpl(RalraRo.Ldap.Connection connection, RalraRo.Ldap.SearchResult searchResult, RalraRo.Ldap.Options options)
		{
			m_connection = connection;
			m_searchResult = searchResult;
			m_createdArray = false;
			m_entries = null;
			m_disposed = false;
			m_entryComparer = new EntryComparer();
			m_options = options;
			// Starts as sorted so an unsorted collection keeps the server's order instead of being
			// sorted with an empty comparer.
			m_sorted = true;
		}

		/// <summary>
		/// Copies the items from the current collection to an array
		/// </summary>
		/// <param name="array">The array to copy the entries to.</param>
		/// <param name="index">The starting index.</param>
		public override void CopyTo(System.Array array, int index)
		{
			if (null == array)
			{
				throw new ArgumentNullException();
			}
			this.createEntryArray();
			this.sort();
			// An empty destination is rejected even when there is nothing to copy, because any
			// index is then at or past its length.
			if (index >= array.Length)
			{
				throw new ArgumentOutOfRangeException();
			}
			// The whole collection must fit from index onwards; with 5 entries and an array of
			// length 8, the index can be at most 3.
			if ((array.Length - index) < m_entries.Count)
			{
				throw new ArgumentException();
			}

			// Writes go through IList so that any array type accepting the stored entry objects
			// can be filled.
			int i;
			for (i = 0; i < m_entries.Count; ++i)
			{
				((IList)array)[i + index] = m_entries[i];
			}
		}

		/// <summary>
		/// Adds a sort level (ascending) by an attribute name
		/// </summary>
		/// <param name="attributeName">The attribute name to sort by</param>
		public override void SortBy(string attributeName)
		{
			SortBy(attributeName, SortDirection.Ascending);
		}

		/// <summary>
		/// Adds a sort level by an attribute name; the next read sorts the entries.
		/// </summary>
		/// <param name="attributeName">The attribute name to sort by</param>
		/// <param name="sortDirection">The direction of this level</param>
		public override void SortBy(string attributeName, SortDirection sortDirection)
		{
			m_entryComparer.AddSort(attributeName, sortDirection);
			m_sorted = false;
		}

		/// <summary>
		/// Clears every sort level.
		/// </summary>
		public override void ClearSort()
		{
			m_entryComparer.ClearSort();
		}

		/// <summary>
		/// Drops an entry that was deleted from the directory.
		/// </summary>
		/// <param name="item">The deleted entry</param>
		public void OnItemDeleted(ILdapCollectionItem item)
		{
			m_entries.Remove(item);
		}

		#endregion // Public Methods

		#region Public Properties

		/// <summary>
		/// Indicates whether access to the collection is synchronized (thread-safe)
		/// </summary>
		public override bool IsSynchronized
		{
			get {return false;}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public override object SyncRoot
		{
			get {return this;}
		}

		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		public override int Count
		{
			get
			{
				this.createEntryArray();
				return m_entries.Count;
			}
		}

		/// <summary>
		/// Gets the entry at an index, in the sorted order.
		/// </summary>
		public override Entry this[int index]
		{
			get
			{
				this.createEntryArray();
				this.sort();
				return (Entry)m_entries[index];
			}
		}

		#endregion // Public Properties

		#region IDisposable Support

		// Microsoft Dispose method.
		protected virtual void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					// Dispose managed resources
					System.Collections.IEnumerator enumerator = this.GetEnumerator();
					// Enumeration runs through GetEnumerator, so disposing a collection never
					// enumerated first builds, and sorts, every entry only to dispose it.
					if (enumerator.MoveNext())
					{
						do
						{
							((IDisposable)enumerator.Current).Dispose();
						}
						while (enumerator.MoveNext());
					}
				}
				// Force references to null.
				m_entries = null;
				// The comparer is dropped so any later sort after disposal fails instead of
				// working on released entries.
				m_entryComparer = null;
			}
			// Set Flag.
			m_disposed = true;
		}

		public override void Dispose()
		{
			// Do not change this code.  Add clean up code to Dispose(bool disposing) above.
			Dispose(true);
			// Finalization is suppressed because Dispose(true) has already done all the cleanup.
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Creates an enumerator to iterate the collection.
		/// </summary>
		/// <returns>An System.Collections.IEnumerator enumerator object</returns>
		public override System.Collections.IEnumerator GetEnumerator()
		{
			// The entries are built before sorting because sort works on m_entries, which is null
			// until built.
			this.createEntryArray();
			this.sort();
			return m_entries.GetEnumerator();
		}

		/// <summary>
		/// Creates the array of entries.
		/// </summary>
		private unsafe void createEntryArray()
		{
			// only create the array of entries once
			if (!m_createdArray)
			{
				// Create the new array list.
				m_entries = new ArrayList();

				// Test the results.
				ldapmsg * entryMessage = Module.ldap_first_entry(m_connection.GetLDAP(), m_searchResult.GetMessage());
				// A null first entry means the search matched nothing, leaving an empty list
				// rather than a null one.
				if (null != entryMessage)
				{
					// create an entry class with the entry message
					do
					{
						// Each entry keeps the raw entry pointer, the connection and the result,
						// and receives this collection so it can report itself removed.
						RalraRo.Ldap.Entry entry = new EntryImpl(m_connection, m_searchResult, entryMessage, m_options, this);
						m_entries.Add(entry);
						// The next entry is found from the current one, so the walk visits entries
						// in the order the server returned them.
						entryMessage = Module.ldap_next_entry(m_connection.GetLDAP(), entryMessage);
					}
					while (null != entryMessage);
				}
			}
			// Set outside the branch so later calls never rebuild the list and lose entries
			// already handed out or sorted.
			m_createdArray = true;
		}

		/// <summary>
		/// Sorts the entries.
		/// </summary>
		private void sort()
		{
			if (!m_sorted)
			{
				// ArrayList.Sort is not stable, so entries that compare equal on every level may
				// change their relative order.
				m_entries.Sort(m_entryComparer);
				m_sorted = true;
			}
		}

		#endregion

		#region IComparer

		/// <summary>
		/// This class contains a comparison operator.
		/// </summary>
		private class EntryComparer : IComparer
		{
			// private data
			private System.Collections.ArrayList m_sortOrderList;

			/// <summary>
			/// The constructor for the class.
			/// </summary>
			public EntryComparer()
			{
				m_sortOrderList = new System.Collections.ArrayList();
			}

			/// <summary>
			/// Compares two entries against the sort order.
			/// </summary>
			/// <param name="entry1"></param>
			/// <param name="entry2"></param>
			/// <returns></returns>
			public virtual int Compare(object entry1, object entry2)
			{
				int iCompareResult;
				// With no sort levels, or when every level ties, entries compare equal.
				int iReturn = 0;
				if (null != m_sortOrderList)
				{
					bool finished = false;
					System.Collections.IEnumerator levels = m_sortOrderList.GetEnumerator();
					if (levels.MoveNext())
					{
						do
						{
							SortOrder order = (SortOrder)levels.Current;
							string sz1 = getValue(((Entry)entry1).Attributes, order.m_attributeName);
							string sz2 = getValue(((Entry)entry2).Attributes, order.m_attributeName);
							// A missing attribute or one with no values gives null, and
							// string.Compare puts null before any string, so such entries come
							// first in ascending order.
							iCompareResult = string.Compare(sz1, sz2);
							if (0 != iCompareResult)
							{
								// Descending negates the result; for example a comparison of -1
								// becomes 1.
								if (SortDirection.Ascending == order.m_sortDirection)
									iReturn = iCompareResult;
								else
									iReturn = -iCompareResult;
								// The first level that differs decides; later levels only break
								// ties.
								finished = true;
							}
						}
						while (levels.MoveNext() && !finished);
					}
				}
				return iReturn;
			}

			/// <summary>
			/// Clears the current sort levels.
			/// </summary>
			public void ClearSort()
			{
				m_sortOrderList.Clear();
			}

			/// <summary>
			/// Adds another sorting level.
			/// </summary>
			/// <param name="attributeName">The name of the attribute that is a part of the sorting level</param>
			/// <param name="sortDirection">The ascending or descending operation</param>
			public void AddSort(string attributeName, SortDirection sortDirection)
			{
				// Add a new sort order element to the sort order list.
				m_sortOrderList.Add(new SortOrder(attributeName, sortDirection));
			}

			/// <summary>
			/// Gets a string value from an attribute collection.
			/// </summary>
			/// <param name="attributes">The collection of attributes.</param>
			/// <param name="attributeName">The name of the attribute to get the value from.</param>
			/// <returns>The string representation of the attribute value.</returns>
			private static string getValue(AttributeCollection attributes, string attributeName)
			{
				// Only the first value of a multi-valued attribute takes part in sorting.
				string value = null;
				if (attributes.Exists(attributeName))
				{
					ValueCollection vc = attributes[attributeName].Values;
					if (0 < vc.Count)
					{
						value = vc[0].StringValue;
					}
				}
				return value;
			}
		}

		#endregion // IComparer

		#region SortOrder Class

		/// <summary>
		/// This clas stores an attribute and a sorting direction.
		/// </summary>
		private class SortOrder
		{
			/// <summary>
			/// Public fields, since this class is only a private record read by the comparer.
			/// </summary>
			public SortDirection m_sortDirection;
			public string m_attributeName;

			public SortOrder(string attributeName, SortDirection sortDirection)
			{
				m_attributeName = attributeName;
				m_sortDirection = sortDirection;
			}
		}

		#endregion // SortOrder Class
	}
}
