using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the built programs as a user does, and works their windows through xdotool.
	/// </summary>
	static class Programs
	{
		public static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
		public const string RegistryKeyName = "Software\\Ixrano\\MultiCdView";
		public static readonly string CommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

		public static Process Start(string exe, string args, string wd)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\" " + args);
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.WorkingDirectory = wd;
			startInfo.EnvironmentVariables["PATH"] = Path.Combine(Bin, "stubs") + ":" + startInfo.EnvironmentVariables["PATH"];
			return Process.Start(startInfo);
		}

		public static string Xdotool(string args)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("xdotool", args);
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			using (Process p = Process.Start(startInfo))
			{
				string output = p.StandardOutput.ReadToEnd().Trim();
				p.WaitForExit();
				return output;
			}
		}

		/// <summary>
		/// The id of the visible window titled title, once it is there.
		/// </summary>
		public static string WaitForWindow(string title)
		{
			for (int i = 0; i < 300; i++)
			{
				string found = Find(title);
				if (found.Length > 0)
					return found.Split('\n')[0];
				Thread.Sleep(100);
			}
			throw new TimeoutException("No window " + title);
		}

		/// <summary>
		/// Presses key in the window whose text is title, then waits pause milliseconds.
		/// </summary>
		public static void Key(string title, string key, int pause)
		{
			Xdotool("key --window " + WaitForWindow(title) + " " + key);
			Thread.Sleep(pause);
		}

		/// <summary>
		/// Clicks the control whose text is title, then gives its program time to answer.
		/// </summary>
		public static void Click(string title)
		{
			Xdotool("mousemove --window " + WaitForWindow(title) + " 6 8 click 1");
			Thread.Sleep(500);
		}

		static string Find(string title)
		{
			return Xdotool("search --onlyvisible --name \"^" + title + "$\"");
		}

		public static bool IsShown(string title)
		{
			return Find(title).Length > 0;
		}

		/// <summary>
		/// A disc under root holding the three data sets, one file in a subfolder, and the Setup.cfg
		/// that InstallChecker writes for it, with every set to go to root/data.
		/// </summary>
		public static void WriteSetup(string root)
		{
			foreach (string file in new[] { "Catalog/a.txt", "Catalog/sub/b.txt", "Chassi/c.txt", "Servinfo/d.txt" })
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, "disc", file)));
				File.WriteAllText(Path.Combine(root, "disc", file), file);
			}
			File.WriteAllLines(Path.Combine(CommonData, "Setup.cfg"), new[] {
				"SourceDir=" + Path.Combine(root, "disc"),
				"CatalogDataPath=" + Path.Combine(root, "data", "Catalog"),
				"ChassiDataPath=" + Path.Combine(root, "data", "Chassi"),
				"ServinfoDataPath=" + Path.Combine(root, "data", "Servinfo"),
				"Region=Europe", "InstallCatalog=True", "InstallChassi=True", "InstallServiceinfo=True", "InstallMode=Data" });
			Registry.LocalMachine.DeleteSubKeyTree(RegistryKeyName, false);
		}

		public static void Exits(Process p)
		{
			Assert.True(p.WaitForExit(30000), "the program did not end");
		}
	}
}
