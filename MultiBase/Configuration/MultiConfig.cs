using System.IO;
using System.Xml;
using MultiBase.Common;

namespace MultiBase.Configuration
{
	/// <summary>
	/// Reads an earlier installation's Multi.ini and edits the configuration files of the installed Multi.
	/// </summary>
	public class MultiConfig
	{
		public ConfigData configData;

		public MultiConfig(ConfigData configData)
		{
			this.configData = configData;
		}

		/// <summary>
		/// Multi.ini is in the install folder; throws when it is not there.
		/// </summary>
		public void LocateIniFile()
		{
			configData.initFileLocation = Path.Combine(configData.installPath, "Multi.ini");
			if (!File.Exists(configData.initFileLocation))
				throw new FileNotFoundException("No Multi.ini", configData.initFileLocation);
		}

		public void readIniFile(string path)
		{
			Utility.ReadCfgFile(path, configData);
		}

		/// <summary>
		/// Puts installPath into the Web.config's appSettings; with editMultiCfg also rewrites
		/// Multi.cfg, which MultiNet.exe reads.
		/// </summary>
		public void EditConfigFile(bool editMultiCfg)
		{
			XmlDocument webConfig = new XmlDocument();
			webConfig.Load(configData.webConfigLocation);
			XmlElement appSettings = (XmlElement)webConfig.SelectSingleNode("/configuration/appSettings");
			if (appSettings == null)
				appSettings = (XmlElement)webConfig.DocumentElement.AppendChild(webConfig.CreateElement("appSettings"));
			XmlElement setting = (XmlElement)appSettings.SelectSingleNode("add[@key='installPath']");
			if (setting == null)
			{
				setting = (XmlElement)appSettings.AppendChild(webConfig.CreateElement("add"));
				setting.SetAttribute("key", "installPath");
			}
			setting.SetAttribute("value", configData.installPath);
			webConfig.Save(configData.webConfigLocation);

			if (editMultiCfg)
				configData.writeCfgFile();
		}
	}
}
