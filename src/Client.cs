using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Specifies the port to use to connect to the Ldap Server.
	/// </summary>
	public enum Port
	{
		/// <summary>Specifies an unencrypted port.  This generally will refer to port 389.</summary>
		UnencryptedPort = 389,
		/// <summary>Specifies an SSL port.  This generally will refer to port 636.</summary>
		SslPort = 636,
		/// <summary>Specifies the default port</summary>
		DefaultPort = -1
	}

	/// <summary>
	/// Specifies the version of the Ldap protocol to use when connecting to the Ldap Server.
	/// </summary>
	public enum ProtocolVersion
	{
		/// <summary>
		/// The values match the protocol version numbers sent to the server, so they must not be
		/// renumbered.
		/// </summary>
		Version3 = 3,
		Version2 = 2
	}

	/// <summary>
	/// Specifies the scope of the search operation
	/// </summary>
	public enum Scope
	{
		/// <summary>The entire subtree.</summary>
		SubTree = 2,
		/// <summary>One level from the base.</summary>
		OneLevel = 1,
		/// <summary>The base entry only.</summary>
		Base = 0
	}

	/// <summary>
	/// The sorting direction for entries in the entry collection
	/// </summary>
	public enum SortDirection
	{
		/// <summary>Ascending sort.</summary>
		Ascending = 1,
		/// <summary>Descending sort.</summary>
		Descending = 0
	}

	/// <summary>
	/// This interfaces provides simple access to the Ldap Server server to perform Ldap queries.
	/// </summary>
	public partial class Client : IDisposable
	{
		#region Public Constants

		/// <summary>
		/// This is an options constant indicating no search limit
		/// </summary>
		public const int NoSearchLimit = 0;

		/// <summary>
		/// This is an options constant indicating no timeoute
		/// </summary>
		public const int NoTimeout = 0;

		#endregion // Public Constants

		#region Data Members

		// Objects
		private RalraRo.Ldap.Connection m_connection;

		// Data Members
		private RalraRo.Ldap.Options m_options;

		// Flags
		private bool m_disposed;

		#endregion // Data Members
		
		/// <summary>
		/// The constructor for the class.
		/// </summary>
		public Client()
		{
			// Create the service object.
			m_connection = new Connection();
			m_options = new Options();
			m_disposed = false;
		}

		/// <summary>
		/// Connects to the Ldap server anonymously without SSL.
		/// </summary>
		/// <param name="serverName">The Ldap Server name to connect to. This will default
		/// to port 389 for unencrypted connection and 636 for an SSL connection.</param>
		public void Connect(string serverName)
		{
			// Port.DefaultPort lets the lower layer choose 389 or 636 from the SSL flag.
			Connect(serverName, (int)Port.DefaultPort, string.Empty, string.Empty, false);
		}

		/// <summary>
		/// Connects to the Ldap server anonymously.
		/// </summary>
		/// <param name="serverName">The Ldap Server name to connect to. This will default
		/// to port 389 for unencrypted connection and 636 for an SSL connection.</param>
		/// <param name="useSSL">If true, an SSL connection will be made.</param>
		public void Connect(string serverName, bool useSSL)
		{
			// Empty strings for user and password are what make this an anonymous bind.
			Connect(serverName, (int)Port.DefaultPort, string.Empty, string.Empty, useSSL);
		}

		/// <summary>
		/// Connects to the Ldap server with the given credentials.
		/// </summary>
		/// <param name="serverName">The Ldap Server name to connect to. This will default
		/// to port 389 for unencrypted connection and 636 for an SSL connection.</param>
		/// <param name="userName">The username to use to connect to the Ldap server.</param>
		/// <param name="password">The password to use to connect to the Ldap server</param>
		/// <param name="useSSL">If true, an SSL connection will be made.</param>
		public void Connect(string serverName, string userName, string password, bool useSSL)
		{
			// All connect overloads funnel into the five-argument form, so any change to
			// connection setup belongs there.
			Connect(serverName, (int)Port.DefaultPort, userName, password, useSSL);
		}

		/// <summary>
		/// Connects to the Ldap server with the given credentials without SSL.
		/// </summary>
		/// <param name="serverName">The Ldap Server name to connect to. This will default
		/// to port 389 for unencrypted connection and 636 for an SSL connection.</param>
		/// <param name="userName">The username to use to connect to the Ldap server.</param>
		/// <param name="password">The password to use to connect to the Ldap server</param>
		public void Connect(string serverName, string userName, string password)
		{
			Connect(serverName, (int)Port.DefaultPort, userName, password, false);
		}

		/// <summary>
		/// Connects to the Ldap server on the given port without SSL.
		/// </summary>
		/// <param name="serverName">The Ldap Server name to connect to.</param>
		/// <param name="port">The port to use to connect to the Ldap server.</param>
		/// <param name="userName">The username to use to connect to the Ldap server.</param>
		/// <param name="password">The password to use to connect to the Ldap server</param>
		public void Connect(string serverName, int port, string userName, string password)
		{
			// An explicit port is passed as given, with no check against the Port values.
			Connect(serverName, port, userName, password, false);
		}

		/// <summary>
		/// Performs an Ldap search operation.  This will search the subtree using the search filter.
		/// </summary>
		/// <param name="base">The base of the search</param>
		/// <param name="filter">The search filter</param>
		/// <returns>The resulting entries from the query.</returns>
		public EntryCollection Search(string @base, string filter)
		{
			// Subtree is the default scope, so a search without a scope covers the base and
			// everything under it.
			return Search(@base, filter, Scope.SubTree);
		}

		/// <summary>
		/// Performs an Ldap search operation with the specified scope.
		/// </summary>
		/// <param name="base">The base of the search.</param>
		/// <param name="filter">The search filter</param>
		/// <param name="scope">The search scope.</param>
		/// <returns>The resulting entries from the query.</returns>
		public EntryCollection Search(string @base, string filter, Scope scope)
		{
			// A null attribute list is passed through to mean that no particular attributes are
			// requested.
			return Search(@base, filter, scope, null);
		}

		/// <summary>
		/// Performs an Ldap search operation with the specified scope and specific attributes.
		/// </summary>
		/// <param name="base">The base of the search.</param>
		/// <param name="filter">The search filter.</param>
		/// <param name="scope">The search scope.</param>
		/// <param name="attributeNames">A string collection of attribute names to be returned.</param>
		/// <returns>The resulting entries from the query.</returns>
		public EntryCollection Search(string @base, string filter, Scope scope, StringCollection attributeNames)
		{
			// NoTimeout is 0, which this library uses for "no time limit" rather than an immediate
			// timeout.
			return Search(@base, filter, scope, attributeNames, NoTimeout);
		}

		/// <summary>
		/// Performs an Ldap search operation with the specified parameters.
		/// </summary>
		/// <param name="base">The base of the search.</param>
		/// <param name="filter">The search filter.</param>
		/// <param name="scope">The search scope.</param>
		/// <param name="attributeNames">A string collection of attribute names to be returned.</param>
		/// <param name="timeout">The search timeout in seconds.</param>
		/// <returns>The resulting entries from the query.</returns>
		public EntryCollection Search(string @base, string filter, Scope scope, StringCollection attributeNames, int timeout)
		{
			// The trailing false is passed to the full search overload, which holds the actual
			// search logic.
			return Search(@base, filter, scope, attributeNames, timeout, false);
		}

		/// <summary>
		/// Connects to the Ldap server on the given port with the given credentials.
		/// </summary>
		/// <param name="serverName">The Ldap Server name to connect to.</param>
		/// <param name="port">The port to use, or -1 for 389, or 636 with SSL.</param>
		/// <param name="userName">The username to use to connect to the Ldap server.</param>
		/// <param name="password">The password to use to connect to the Ldap server</param>
		/// <param name="useSSL">If true, an SSL connection will be made.</param>
		public void Connect(string serverName, int port, string userName, string password, bool useSSL)
		{
			checkDisposed();
			c_License.Check();
			m_connection.Connect(serverName, port, userName, password, useSSL, m_options);
		}

		/// <summary>
		/// Performs an Ldap search operation with the specified parameters.
		/// </summary>
		/// <param name="base">The base of the search.</param>
		/// <param name="filter">The search filter.</param>
		/// <param name="scope">The search scope.</param>
		/// <param name="attributeNames">A string collection of attribute names to be returned.</param>
		/// <param name="timeout">The search timeout in seconds.</param>
		/// <param name="attributesOnly">If true, the attributes are returned without values.</param>
		/// <returns>The resulting entries from the query.</returns>
		public unsafe EntryCollection Search(string @base, string filter, Scope scope, StringCollection attributeNames, int timeout, bool attributesOnly)
		{
			checkDisposed();
			m_connection.CheckConnection();

			ushort* szBase = (ushort*)Marshal.StringToHGlobalUni(@base).ToPointer();
			ushort* szFilter = (ushort*)Marshal.StringToHGlobalUni(filter).ToPointer();
			ushort** attributes = null;
			ldapmsg* message = null;
			l_timeval time;
			uint result;

			try
			{
				// A null list asks for every attribute.
				if (null != attributeNames)
				{
					attributes = (ushort**)Module.@new((uint)((attributeNames.Count + 1) * sizeof(ushort*)));
					for (int i = 0; i < attributeNames.Count; i++)
					{
						attributes[i] = (ushort*)Marshal.StringToHGlobalUni(attributeNames[i]).ToPointer();
					}
					attributes[attributeNames.Count] = null;
				}
				time.tv_sec = timeout;
				time.tv_usec = 0;
				result = Module.ldap_search_ext_sW(m_connection.GetLDAP(), szBase, (uint)scope, szFilter, attributes,
					attributesOnly ? 1u : 0u, null, null, (NoTimeout == timeout) ? null : &time,
					(uint)m_options.GetSearchSizeLimit(), &message);
			}
			finally
			{
				Marshal.FreeHGlobal(new IntPtr(szBase));
				Marshal.FreeHGlobal(new IntPtr(szFilter));
				Utilities.FreeStringArray(attributes);
			}

			// A result past the size limit still holds the entries that came back.
			if (LDAP_SUCCESS != result && LDAP_SIZELIMIT_EXCEEDED != result)
			{
				if (null != message)
				{
					Module.ldap_msgfree(message);
				}
				throw new LdapNetworkLibraryException((int)result);
			}
			return new EntryCollectionImpl(m_connection, new SearchResult(message), m_options);
		}

		/// <summary>
		/// Closes the connection to the Ldap server.
		/// </summary>
		public void Close()
		{
			m_connection.Close();
		}

		/// <summary>
		/// The protocol version used by the next Connect.
		/// </summary>
		public ProtocolVersion ProtocolVersion
		{
			get { return m_options.GetProtocolVersion(); }
			set { m_options.SetProtocolVersion(value); }
		}

		/// <summary>
		/// The most entries a search returns; NoSearchLimit for no limit.
		/// </summary>
		public int SearchSizeLimit
		{
			get { return m_options.GetSearchSizeLimit(); }
			set { m_options.SetSearchSizeLimit(value); }
		}

		/// <summary>
		/// The encoding between string values and the bytes on the server.
		/// </summary>
		public System.Text.Encoding Encoding
		{
			get { return m_options.GetEncoding(); }
			set { m_options.SetEncoding(value); }
		}

		private void checkDisposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException(RalraRo.Resources.Get("ObjectDisposed"));
			}
		}

		private const uint LDAP_SUCCESS = 0;
		private const uint LDAP_SIZELIMIT_EXCEEDED = 4;

		#region IDisposable Support

		/// <summary>
		/// Destruction of the client object.
		/// </summary>
		public virtual void Dispose()
		{
			// The flag makes repeated Dispose calls harmless; the connection is released only
			// once.
			if (!m_disposed)
			{
				m_connection.Dispose();
			}
			m_disposed = true;
		}
		#endregion // IDisposable Support

		#region License
		/// <summary>
		/// Created when the type is first used, so every client shares one licence object.
		/// </summary>
		private static License c_License = new License();

		#endregion // License
	}
}
