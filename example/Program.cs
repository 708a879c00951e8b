using System;
using RalraRo.Ldap;

namespace Example
{
	/// <summary>
	/// Searches a directory and prints each entry's DN and attribute values.
	/// Arguments: server port user password base filter
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 6)
			{
				Console.WriteLine("usage: Example.exe server port user password base filter");
				return 2;
			}

			using (Client client = new Client())
			{
				try
				{
					client.Connect(args[0], int.Parse(args[1]), args[2], args[3]);
				}
				catch (LicenseException e)
				{
					Console.WriteLine(e.Message);
					return 1;
				}

				foreach (Entry entry in client.Search(args[4], args[5]))
				{
					Console.WriteLine(entry.DN);
					foreach (RalraRo.Ldap.Attribute attribute in entry.Attributes)
					{
						foreach (Value value in attribute.Values)
						{
							Console.WriteLine("  " + attribute.Name + ": " + value.StringValue);
						}
					}
				}
			}
			return 0;
		}
	}
}
