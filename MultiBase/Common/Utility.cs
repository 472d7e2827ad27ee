using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MultiBase.Common
{
	public class Utility
	{
		public enum InstallationMode { Unknown, AppAndData, App, Data }
		public enum InstalledMultiVersion { Access, SqlServer }

		/// <summary>
		/// HKLM\Software\Ixrano\MultiCdView, writable, created when missing.
		/// </summary>
		public static RegistryKey GetMultiRegistryKey()
		{
			return Registry.LocalMachine.CreateSubKey("Software\\Ixrano\\MultiCdView");
		}

		/// <summary>
		/// The running program's own folder: the disc, for Install.
		/// </summary>
		public static string GetMultiSourceDir()
		{
			return Path.GetDirectoryName(Application.ExecutablePath);
		}

		public static string System
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.System); }
		}

		/// <summary>
		/// Full path of Program Files\MultiUtility. Where there is no Program Files folder
		/// (Mono), MultiUtility is taken from the current folder.
		/// </summary>
		public static string MultiUtilityProgramFiles
		{
			get { return Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MultiUtility")); }
		}

		public static Process Start(string cmd, string args, string wd)
		{
			return Start(cmd, args, wd, ProcessWindowStyle.Normal);
		}

		public static Process Start(string cmd, string args, string wd, ProcessWindowStyle windowStyle)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(cmd, args);
			startInfo.UseShellExecute = false;
			startInfo.WorkingDirectory = wd;
			startInfo.WindowStyle = windowStyle;
			return Process.Start(startInfo);
		}

		/// <summary>
		/// Reads a file of one Name=Value a line into the public properties or fields of target
		/// that bear those names, whatever their case; other names are passed over.
		/// </summary>
		internal static void ReadCfgFile(string path, object target)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			foreach (string line in File.ReadAllLines(path))
			{
				int separator = line.IndexOf('=');
				if (separator < 0)
					continue;
				string name = line.Substring(0, separator).Trim();
				string text = line.Substring(separator + 1).Trim();
				PropertyInfo property = target.GetType().GetProperty(name, flags);
				FieldInfo field = target.GetType().GetField(name, flags);
				Type type = property != null ? property.PropertyType : field != null ? field.FieldType : null;
				if (type == null)
					continue;
				object value = type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type);
				if (property != null)
					property.SetValue(target, value, null);
				else
					field.SetValue(target, value);
			}
		}
	}
}
