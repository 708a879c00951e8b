using System;

namespace RalraRo.Ldap
{
	internal partial class Connection : IDisposable
	{
		public unsafe Connection()
		{
			m_pLDAP = null;
		}
		
		public unsafe ldap* GetLDAP()
		{
			return m_pLDAP;
		}
		
		public void Close()
		{
			// Close checks the connection first, while Dispose alone is allowed on an unconnected
			// object.
			CheckConnection();
			Dispose();
		}
		
		public virtual unsafe void Dispose()
		{
			if (m_pLDAP != null)
			{
				// Unbinding both closes the session and frees the native handle, so the pointer is
				// cleared to stop a second unbind.
				Module.ldap_unbind(m_pLDAP);
				m_pLDAP = null;
			}
		}
		
		private unsafe ldap*		m_pLDAP;
	}
}
