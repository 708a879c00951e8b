using System;

namespace RalraRo.Ldap
{
	internal class SearchResult : IDisposable
	{
		/// <summary>
		/// Takes ownership of the native message, which is freed once on Dispose.
		/// </summary>
		public unsafe SearchResult(ldapmsg* message)
		{
			m_message = message;
			m_disposed = false;
		}
		
		public unsafe ldapmsg* GetMessage()
		{
			return m_message;
		}

		public virtual unsafe void Dispose()
		{
			// Clearing the pointer makes a second Dispose harmless.
			if (m_message != null)
			{
				Module.ldap_msgfree(m_message);
				m_message = null;
			}
		}
		
		private unsafe ldapmsg*	m_message;
		private bool			m_disposed;
	}
}
