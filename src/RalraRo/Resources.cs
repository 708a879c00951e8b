using System.Resources;

namespace RalraRo
{
	/// <summary>
	/// Localized resources.
	/// </summary>
	class Resources
	{
		/// <summary>
		/// Shared across all callers; Get fails if no resource manager has been assigned to this
		/// field.
		/// </summary>
		static ResourceManager	c_resMgr;

		public static string Get(string name)
		{
			return c_resMgr.GetString(name);
		}
	}
}
