using System;
using System.IO;
using MultiBase.Common;

namespace MultiBase.Installation
{
	/// <summary>
	/// What InstallChecker found and chose, read from Setup.cfg in the common data folder.
	/// </summary>
	public class SetupData
	{
		public string SourceDir { get; set; }
		public string CatalogDataPath { get; set; }
		public string ChassiDataPath { get; set; }
		public string ServinfoDataPath { get; set; }
		public string Region { get; set; }
		public bool InstallCatalog { get; set; }
		public bool InstallChassi { get; set; }
		public bool InstallServiceinfo { get; set; }
		public Utility.InstallationMode InstallMode { get; set; }

		/// <summary>
		/// Throws when Setup.cfg is missing.
		/// </summary>
		public void Load()
		{
			Utility.ReadCfgFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Setup.cfg"), this);
		}
	}
}
