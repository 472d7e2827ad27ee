using System.IO;
using System.Xml;
using Microsoft.Win32;
using MultiBase.Common;

namespace MultiBase.Configuration
{
	/// <summary>
	/// The Web.config of an installed Multi web site, whose path the registry value web.config holds.
	/// </summary>
	public class AServerConfig
	{
		private static AServerConfig mInstance = null;

		public string webConfigLocation;
		// The connection string's provider is SQL Server's
		public bool sqlServerDb;

		private static string GetWebConfigLocation()
		{
			using (RegistryKey multiKey = Utility.GetMultiRegistryKey())
				return (string)multiKey.GetValue("web.config");
		}

		public static bool CheckConfigFileExists()
		{
			string location = GetWebConfigLocation();
			return location != null && File.Exists(location);
		}

		public static AServerConfig instance()
		{
			if (mInstance == null)
			{
				mInstance = new AServerConfig();
				mInstance.webConfigLocation = GetWebConfigLocation();
				XmlDocument webConfig = new XmlDocument();
				webConfig.Load(mInstance.webConfigLocation);
				XmlNode provider = webConfig.SelectSingleNode("/configuration/connectionStrings/add/@providerName");
				mInstance.sqlServerDb = provider != null && provider.Value == "System.Data.SqlClient";
			}
			return mInstance;
		}
	}
}
