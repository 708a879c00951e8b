using System;
using System.Text;

namespace RalraRo.Ldap
{
	/// <summary>
	/// Per-connection settings shared by every entry, attribute and value created from it.
	/// </summary>
	internal class Options : IDisposable
	{
		public Options()
		{
			// Defaults are protocol version 3, no search size limit and UTF-8 text encoding.
			m_protocolVersion = ProtocolVersion.Version3;
			m_searchSizeLimit = Client.NoSearchLimit;
			m_encoding = System.Text.Encoding.UTF8;
			
		}
		
		public virtual void Dispose()
		{
			
		}
		
		public ProtocolVersion  GetProtocolVersion()
		{
			return m_protocolVersion;
		}
		
		public void SetProtocolVersion(ProtocolVersion value)
		{
			// Version2 falls through to Version3 so both are stored as given; any other value
			// silently becomes Version3.
			switch (value)
			{
				case(ProtocolVersion.Version2):
					
				case(ProtocolVersion.Version3):
					
					m_protocolVersion = value;
					break;
				
				default:
					
					m_protocolVersion = ProtocolVersion.Version3;
					break;
			}
		}
		
		public Encoding GetEncoding()
		{
			return m_encoding;
		}
		
		public void SetEncoding(Encoding value)
		{
			m_encoding = value;
		}
		
		public int GetSearchSizeLimit()
		{
			return m_searchSizeLimit;
		}
		
		/// <summary>
		/// The value is stored as given with no range check.
		/// </summary>
		public void SetSearchSizeLimit(int value)
		{
			m_searchSizeLimit = value;
		}
		
		private ProtocolVersion	m_protocolVersion;
		private int				m_searchSizeLimit;
		private Encoding		m_encoding;
	};
}
