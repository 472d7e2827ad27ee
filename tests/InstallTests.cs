/*
 * Runs Install.exe under mono from a fresh copy of the Install folder, and drives its windows with
 * xdotool. The msiexec that the stubs folder on PATH supplies prints its command lines to the
 * redirected standard output. The tests check that output together with MultiInstall.log,
 * Multi.cfg, the data folder and Web.config. xUnit makes a new instance for each test, so each
 * test gets its own temporary root.
 */
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class InstallTests
	{
		string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		/// <summary>
		/// The log sits in the shared common data folder. StartInstall deletes it, so each test
		/// reads only its own run.
		/// </summary>
		string log = Path.Combine(Programs.CommonData, "MultiInstall.log");

		public InstallTests()
		{
			// WriteSetup also deletes the registry key, so an earlier test's UninstallGUID and
			// web.config values do not carry over.
			Programs.WriteSetup(root);
		}

		/// <summary>
		/// Starts Install from a copy of the disc whose Permit.cfg names version, from the folder
		/// that holds MultiUtility, once the wizard is shown.
		/// </summary>
		Process StartInstall(string version)
		{
			// Install's own folder is where Permit.cfg is read from, so the copy lets each test
			// choose the version. The working folder, Bin, holds MultiUtility.
			string disc = Directory.CreateDirectory(Path.Combine(root, "Install")).FullName;
			foreach (string file in Directory.GetFiles(Path.Combine(Programs.Bin, "Install")))
				File.Copy(file, Path.Combine(disc, Path.GetFileName(file)));
			File.WriteAllText(Path.Combine(disc, "Permit.cfg"), "MultiVersion=" + version);
			File.Delete(log);
			Process p = Programs.Start(Path.Combine(disc, "Install.exe"), "", Programs.Bin);
			Programs.WaitForWindow("Multi Install");
			return p;
		}

		/// <summary>
		/// Accepts the licence, picks choice, presses Next and installs to root/app.
		/// </summary>
		void Install(string choice)
		{
			Programs.Click("I accept the licence");
			Programs.Click(choice);
			Programs.Click("Next >");
			// Types root/app into the focused field of the Where to install window, and Return
			// accepts it.
			Programs.Xdotool("type --window " + Programs.WaitForWindow("Where to install") + " " + Path.Combine(root, "app"));
			Programs.Key("Where to install", "Return", 0);
		}

		[Fact]
		public void WizardLoadsTranslatedAndNextWaitsForTheLicence()
		{
			Process p = StartInstall("Access");
			foreach (string text in new[] { "What to install", "Application and data", "Application only", "Data only", "Licence agreement", "Cancel" })
				Assert.True(Programs.IsShown(text), text);
			// Without the licence accepted, Next must not open Where to install.
			Programs.Click("Next >");
			Assert.False(Programs.IsShown("Where to install"));

			// The pointer is put over Data only before F1. The OK window that follows is closed
			// with Return.
			Programs.Xdotool("mousemove --window " + Programs.WaitForWindow("Data only") + " 40 8");
			Programs.Key("Data only", "F1", 500);
			Programs.Key("OK", "Return", 500);

			Programs.Click("I accept the licence");
			Programs.Click("Next >");
			// Escape in Where to install must go back to the wizard, not end it.
			Programs.Key("Where to install", "Escape", 500);
			Assert.False(Programs.IsShown("Where to install"));
			Assert.True(Programs.IsShown("Multi Install"));

			Programs.Click("Cancel");
			Programs.Exits(p);
			Assert.DoesNotContain("InstallForm_Load failed", File.ReadAllText(log));
			// Cancelling must run no msiexec and log no load failure.
			Assert.DoesNotContain("msiexec", File.ReadAllText(log));
		}

		[Theory]
		[InlineData("Access", "OK")]
		[InlineData("SqlServer", "Change Disc")]
		public void InstallWithDataRunsMsiexecAndMultiData(string version, string lastWindow)
		{
			Process p = StartInstall(version);
			Install("Application and data");
			// The run ends at a different window per version: OK for Access, Change Disc for
			// SqlServer.
			Programs.Key(lastWindow, "Return", 0);
			Programs.Exits(p);

			Assert.Contains("msiexec /i", p.StandardOutput.ReadToEnd());
			Assert.Contains("TARGETDIR=\"" + Path.Combine(root, "app") + "\"", File.ReadAllText(log));
			Assert.Contains("installPath=" + Path.Combine(root, "app"), File.ReadAllText(Path.Combine(Programs.CommonData, "Multi.cfg")));
			// b.txt lies in a subfolder, so this shows the data was copied recursively.
			Assert.True(File.Exists(Path.Combine(root, "data", "Catalog", "sub", "b.txt")));
			Assert.DoesNotContain("Fatal error", File.ReadAllText(log));
		}

		[Fact]
		public void ApplicationUninstallsTheEarlierOneAndEditsTheWebConfig()
		{
			string webConfig = Path.Combine(root, "Web.config");
			// The SqlClient provider makes AServerConfig set sqlServerDb.
			File.WriteAllText(webConfig, "<configuration><connectionStrings><add name=\"Multi\" providerName=\"System.Data.SqlClient\" connectionString=\"\" /></connectionStrings></configuration>");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Programs.RegistryKeyName))
			{
				// This value is expected back in the first msiexec command line below.
				key.SetValue("UninstallGUID", "{0A1B2C3D}");
				key.SetValue("web.config", webConfig);
			}
			Process p = StartInstall("Access");
			Install("Application only");
			Programs.Key("OK", "Return", 0);
			Programs.Exits(p);

			string msiexec = p.StandardOutput.ReadToEnd();
			Assert.StartsWith("msiexec -x {0A1B2C3D} /qb", msiexec);
			Assert.Contains("msiexec /i", msiexec);
			XmlDocument edited = new XmlDocument();
			edited.Load(webConfig);
			// EditConfigFile creates appSettings and the installPath entry, since the file has
			// neither.
			Assert.Equal(Path.Combine(root, "app"), edited.SelectSingleNode("/configuration/appSettings/add[@key='installPath']/@value").Value);
			// Application only must copy no data.
			Assert.False(Directory.Exists(Path.Combine(root, "data")));
		}
	}
}
