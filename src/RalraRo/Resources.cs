using System.Resources;

namespace RalraRo
{
	/// <summary>
	/// Localized resources.
	/// </summary>
	class Resources
	{
		/// <summary>
		/// Shared across all callers; reads the messages embedded from Resources.resx.
		/// </summary>
		static ResourceManager	c_resMgr = new ResourceManager("RalraRo.Resources", typeof(Resources).Assembly);

		public static string Get(string name)
		{
			return c_resMgr.GetString(name);
		}
	}
}
