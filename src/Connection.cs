using System;
using System.Runtime.InteropServices;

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
		
		/// <summary>
		/// Opens the session and binds; empty user and password bind anonymously.
		/// </summary>
		public unsafe void Connect(String serverName, int port, String userName, String password, bool useSSL, Options options)
		{
			if ((int)Port.DefaultPort == port)
			{
				port = (int)(useSSL ? Port.SslPort : Port.UnencryptedPort);
			}

			ushort* szServer = (ushort*)Marshal.StringToHGlobalUni(serverName).ToPointer();

			try
			{
				m_pLDAP = useSSL ? Module.ldap_sslinitW(szServer, (uint)port, 1) : Module.ldap_initW(szServer, (uint)port);
			}
			finally
			{
				Marshal.FreeHGlobal(new IntPtr(szServer));
			}

			if (null == m_pLDAP)
			{
				throw new LdapNetworkLibraryException(RalraRo.Resources.Get("InitFailed"));
			}

			int version = (int)options.GetProtocolVersion();
			Module.ldap_set_optionW(m_pLDAP, LDAP_OPT_PROTOCOL_VERSION, &version);

			ushort* szUser = (ushort*)Marshal.StringToHGlobalUni(userName).ToPointer();
			ushort* szPassword = (ushort*)Marshal.StringToHGlobalUni(password).ToPointer();
			uint result;

			try
			{
				result = Module.ldap_simple_bind_sW(m_pLDAP, szUser, szPassword);
			}
			finally
			{
				Marshal.FreeHGlobal(new IntPtr(szUser));
				Marshal.FreeHGlobal(new IntPtr(szPassword));
			}

			if (0 != result)
			{
				Dispose();
				throw new AuthenticationFailedException((int)result);
			}
		}

		public unsafe void CheckConnection()
		{
			if (null == m_pLDAP)
			{
				throw new InvalidStateException(RalraRo.Resources.Get("NotConnected"));
			}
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
		
		private const int			LDAP_OPT_PROTOCOL_VERSION = 0x11;

		private unsafe ldap*		m_pLDAP;
	}
}
