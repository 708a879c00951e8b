using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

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

		/// <summary>
		/// Throws LicenseException unless the licence beside the assembly was found and is valid.
		/// </summary>
		public void Check()
		{
			if (!m_validLicense)
			{
				throw new LicenseException(RalraRo.Resources.Get("InvalidLicense"));
			}
		}

		/// <summary>
		/// Reads RalraRo.Ldap.lic from the assembly's folder: one LicenseInfo field a line, in the
		/// order they are declared, then the Base64 signature over those lines.
		/// </summary>
		protected bool loadLicenseInfo()
		{
			String path = Path.Combine(Path.GetDirectoryName(typeof(License).Assembly.Location), c_fileName);

			if (!File.Exists(path))
			{
				return false;
			}

			String[] lines = File.ReadAllLines(path);

			if (lines.Length < 8)
			{
				return false;
			}

			try
			{
				m_licenseInfo = new LicenseInfo();
				m_licenseInfo.productId = Int32.Parse(lines[0], CultureInfo.InvariantCulture);
				m_licenseInfo.deliveryId = new Guid(lines[1]);
				m_licenseInfo.isDemo = Boolean.Parse(lines[2]);
				m_licenseInfo.description = lines[3];
				m_licenseInfo.expiryDate = DateTime.Parse(lines[4], CultureInfo.InvariantCulture);
				m_licenseInfo.issueDate = DateTime.Parse(lines[5], CultureInfo.InvariantCulture);
				m_licenseInfo.hash = Int32.Parse(lines[6], CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return false;
			}

			m_signature = lines[7];
			m_signedText = String.Join("\n", lines, 0, 7);
			return true;
		}

		/// <summary>
		/// The signature must verify with the product's public key, the licence must be for this
		/// product, already issued and, for a demo, not expired.
		/// </summary>
		protected bool validateLicense()
		{
			String publicKey = RalraRo.Resources.Get("LicensePublicKey");

			if (String.IsNullOrEmpty(publicKey))
			{
				return false;
			}

			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				try
				{
					rsa.FromXmlString(publicKey);

					if (!rsa.VerifyData(Encoding.UTF8.GetBytes(m_signedText), "SHA256", Convert.FromBase64String(m_signature)))
					{
						return false;
					}
				}
				catch (Exception e) when (e is CryptographicException || e is FormatException)
				{
					return false;
				}
			}

			DateTime now = DateTime.Now;

			return c_productId == m_licenseInfo.productId && m_licenseInfo.issueDate <= now
				&& !(m_licenseInfo.isDemo && m_licenseInfo.expiryDate < now);
		}

		private const String	c_fileName = "RalraRo.Ldap.lic";
		private const Int32		c_productId = 1;

		private String			m_signedText;
		protected bool			m_validLicense;
		protected LicenseInfo	m_licenseInfo;
		protected String		m_signature;
	}
}
