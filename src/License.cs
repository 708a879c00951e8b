using System;
using System.Security.Cryptography;

namespace RalraRo.Ldap
{
	internal partial class License
	{
		/// <summary>
		/// Both dates start at the current time until license data is loaded.
		/// </summary>
		protected class LicenseInfo
		{
			public LicenseInfo()
			{
				expiryDate = DateTime.Now;
				issueDate = DateTime.Now;
			}

			public Int32			productId;
			public Guid				deliveryId;
			public bool				isDemo;
			public String			description;
			public DateTime			expiryDate;
			public DateTime			issueDate;
			public Int32			hash;
		}

		public License()
		{
			// m_validLicense stays false when the license information cannot be loaded.
			if (loadLicenseInfo())
			{
				m_validLicense = validateLicense();
			}
		}

		protected bool			m_validLicense;
		protected LicenseInfo	m_licenseInfo;
		protected String		m_signature;
	}
}
