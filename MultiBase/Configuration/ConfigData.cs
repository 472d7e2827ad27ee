/*
 * Holds what to install and where, and saves it as Name=Value lines that Utility.ReadCfgFile can
 * read back. initData sets the defaults, the two LoadFrom overloads copy values in from SetupData
 * or AServerConfig, and ReadPermitFile overlays Permit.cfg. initData must run before
 * ReadPermitFile, because Permit.cfg is looked for under sourceDir. writeCfgFile then writes every
 * public field to Multi.cfg.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MultiBase.Common;
using MultiBase.Installation;

namespace MultiBase.Configuration
{
	/// <summary>
	/// What to install and where; saved as Multi.cfg in the common data folder.
	/// </summary>
	public class ConfigData
	{
		public string sourceDir;
		public string installPath;
		public string multiInstallType;
		public string webConfigLocation;
		public string initFileLocation;
		public Utility.InstalledMultiVersion multiVersion;
		public Utility.InstallationMode installationMode;
		public bool desktopIcon;
		public bool sqlServerDb;

		public void initData()
		{
			sourceDir = Utility.GetMultiSourceDir();
			// Program Files\Multi, beside Program Files\MultiUtility
			installPath = Path.Combine(Path.GetDirectoryName(Utility.MultiUtilityProgramFiles), "Multi");
			multiInstallType = "DVD1";
			multiVersion = Utility.InstalledMultiVersion.Access;
			installationMode = Utility.InstallationMode.AppAndData;
			desktopIcon = true;
		}

		/// <summary>
		/// This changes the ConfigData it is given and returns that same object. A later initData
		/// would put sourceDir back to the program's own folder.
		/// </summary>
		public static ConfigData LoadFrom(ConfigData configData, SetupData setupData)
		{
			configData.sourceDir = setupData.SourceDir;
			configData.installationMode = setupData.InstallMode;
			return configData;
		}

		public static ConfigData LoadFrom(ConfigData configData, AServerConfig aServerConfig)
		{
			configData.webConfigLocation = aServerConfig.webConfigLocation;
			configData.sqlServerDb = aServerConfig.sqlServerDb;
			return configData;
		}

		/// <summary>
		/// Permit.cfg on the disc holds MultiVersion=Access or SqlServer.
		/// </summary>
		public void ReadPermitFile()
		{
			// Names match fields whatever their case, so MultiVersion=SqlServer sets multiVersion.
			// Text that is no member of the enum makes Enum.Parse throw.
			Utility.ReadCfgFile(Path.Combine(sourceDir, "Permit.cfg"), this);
		}

		public void writeCfgFile()
		{
			List<string> lines = new List<string>();
			// Enum fields are written by name and bools as True or False, so Enum.Parse and
			// Convert.ChangeType accept them again on reading.
			foreach (FieldInfo field in GetType().GetFields())
			{
				lines.Add(field.Name + "=" + field.GetValue(this));
			}
			// The file is rewritten whole on each call.
			File.WriteAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Multi.cfg"), lines.ToArray());
		}
	}
}
