/*
 * Runs MultiData.exe from its own folder with disc arguments, on the disc and Setup.cfg that
 * WriteSetup prepares. For a disc run, the tests check the copied files and the registry values
 * that record each data set's path and an installed flag. For failing runs, they check that the
 * error is logged and shown in a window that has to be closed.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class MultiDataTests
	{
		string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		string wd = Path.Combine(Programs.Bin, "MultiUtility", "MultiData");

		public MultiDataTests()
		{
			Programs.WriteSetup(root);
		}

		string Data(string file)
		{
			return Path.Combine(root, "data", file);
		}

		[Fact]
		public void Disc1CopiesEveryDataSetAndRegistersIt()
		{
			// DVD1 Access installs from disc 1, and Setup.cfg asks for all three sets.
			Programs.Exits(Programs.Start("MultiUtility/MultiData/MultiData.exe", "DVD1 Access", wd));

			// WriteSetup writes each file's relative path as its content, so an equal read shows
			// the bytes were copied.
			Assert.Equal("Catalog/sub/b.txt", File.ReadAllText(Data("Catalog/sub/b.txt")));
			foreach (string file in new[] { "Catalog/a.txt", "Chassi/c.txt", "Servinfo/d.txt" })
				Assert.True(File.Exists(Data(file)), file);
			RegistryKey key = Registry.LocalMachine.OpenSubKey(Programs.RegistryKeyName);
			// Each set's registry value holds the target folder it was copied to.
			Assert.Equal(Data("Catalog"), key.GetValue("dataInstalled.Catalog"));
			Assert.Equal(Data("Chassi"), key.GetValue("dataInstalled.Chassi"));
			Assert.Equal(Data("Servinfo"), key.GetValue("dataInstalled.Servinfo"));
			foreach (string flag in new[] { "catalogInstalled", "chassiInstalled", "servinfoInstalled" })
				Assert.Equal("True", key.GetValue(flag));
		}

		[Fact]
		public void Disc2CopiesServinfoAlone()
		{
			// Setup.cfg asks for all sets, yet disc 2 takes Servinfo only.
			Programs.Exits(Programs.Start("MultiUtility/MultiData/MultiData.exe", "DVD2", wd));

			Assert.True(File.Exists(Data("Servinfo/d.txt")));
			Assert.False(Directory.Exists(Data("Catalog")));
			RegistryKey key = Registry.LocalMachine.OpenSubKey(Programs.RegistryKeyName);
			Assert.Equal("True", key.GetValue("servinfoInstalled"));
			// WriteSetup deleted the key, so a flag that was never written reads as null.
			Assert.Null(key.GetValue("catalogInstalled"));
		}

		[Theory]
		[InlineData("", "Expected parameters")]
		[InlineData("DVD2", "Setup.cfg")]
		public void FailureIsLoggedAndShown(string args, string message)
		{
			// Empty arguments fail before Setup.cfg is read. The DVD2 case instead fails because
			// Setup.cfg is missing, and its message names the file.
			if (args.Length > 0)
				File.Delete(Path.Combine(Programs.CommonData, "Setup.cfg"));
			string log = Path.Combine(Programs.CommonData, "MultiInstall.log");
			File.Delete(log);
			var p = Programs.Start("MultiUtility/MultiData/MultiData.exe", args, wd);

			// The error window has to be closed before the program can exit.
			Programs.Key("Failed to load data", "Return", 0);
			Programs.Exits(p);
			Assert.Contains("Data could not be loaded from disk", File.ReadAllText(log));
			Assert.Contains(message, File.ReadAllText(log));
		}
	}
}
