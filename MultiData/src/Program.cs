/*
 * Runs the data installer from the command line: Main opens a log file in the common application
 * data folder, checks the first argument, loads the setup settings and passes them to the install
 * routine for disc 1 or disc 2. Each routine prepares an install form for its disc and compares
 * the space needed with the space available, asking the user whether to continue if space is
 * short. If the user agrees, it writes data paths to the registry, runs the form, then writes
 * install flags once the form closes. Any exception raised in Main's flow is logged and shown in a
 * message box.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;
using System.Data;
using MultiBase.Common;
using MultiBase.Installation;
using MultiBase.Resources;

namespace MultiData
{
	class Program
	{
        static string registryKeyName = "Software\\Ixrano\\MultiCdView";

        /// <summary>
        /// Created first thing in Main so that both install routines and the exception handler
        /// write to the same log.
        /// </summary>
        static TraceToFile trace = null;

        /// <summary>
        /// Windows Forms windows and message boxes need the main thread to run in a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                trace = new TraceToFile();
                trace.mCatalog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                trace.mFileName = "MultiInstall.log";
                trace.write("Starting MultiData");
                // Arguments are logged before they are checked, so a rejected call still shows in
                // the log what it was given.
                foreach (string arg in args)
                {
                    trace.write("... " + arg);
                }

                if (args.Length == 0)
                    throw new Exception("Expected parameters");

                // The language is fixed before any resource strings are read, including the space
                // warning text used by the install routines.
                MultiBase.Resources.AResources.selectLanguage("en-gb");

                SetupData setupData = new SetupData();
                setupData.Load();

                Program program = new Program();

                // Accepted forms are "DVD2" alone, or "DVD1" plus exactly one more argument; for
                // example, "DVD1" alone or "DVD2 x" throws and ends in the failure message below.
                if (args[0] == "DVD2")
                {
                    if (args.Length != 1)
                        throw new Exception("Expected 1 parameter for DVD2");
                    program.InstallDisc2(setupData, args);
                }
                else if (args[0] == "DVD1")
                {
                    if (args.Length != 2)
                        throw new Exception("Expected 2 parameters for DVD1");
                    program.InstallDisc1(setupData, args);
                }
                else
                {
                    throw new Exception("Unexpected parameter: " + args[0]);
                }
			}
			catch (Exception ex)
            {
                // Every failure lands here, including bad arguments, and is reported under the
                // same data-loading title.
                trace.write("Data could not be loaded from disk", ex);
				MessageBox.Show("Data could not be loaded from disk: " + TraceToFile.GetMessageText(ex), "Failed to load data", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Installs catalog, chassis and service info data from the first disc, depending on the
        /// setup flags.
        /// </summary>
        private void InstallDisc1(SetupData setupData, string[] args)
        {
            trace.write("Install data");
            trace.write("...SourceDir " + setupData.SourceDir);
            trace.write("...ServinfoDataPath " + setupData.ServinfoDataPath);
            trace.write("...CatalogDataPath " + setupData.CatalogDataPath);
            trace.write("...ChassiDataPath " + setupData.ChassiDataPath);
            trace.write("...Region " + setupData.Region);

            DataInstallForm form = new DataInstallForm(DataInstallForm.DataDiscToInstall.Disc1);
            form.setupData = setupData;
            form.startMode = DataInstallForm.StartMode.StartedDirectly;

            form.HasSourceData(DataInstallForm.DataDiscToInstall.Disc1);
            form.ComputeSizeRequirement();

            DialogResult result = DialogResult.Yes;

            long availableSize = form.ComputeAvailableSize(setupData);
            // The prompt appears only when the available size is positive and below the
            // requirement; zero or a negative value skips the check and continues. Example: a need
            // of 3,221,225,472 bytes and 2,147,483,648 available shows 3072 MB and 2048 MB, since
            // integer division drops any partial megabyte.
            if (availableSize > 0 && availableSize < form.mTotalSize)
            {
                long totalMb = form.mTotalSize / (1024 * 1024);
                long availableMb = availableSize / (1024 * 1024);

                string title = AResources.GetString("IDS_DVD_INSTALL_COPY");
                string message = AResources.GetString("IDS_DVD_INSTALL_SPACE_REQ");
                string messageWithValues = string.Format(message, totalMb, availableMb);
                result = MessageBox.Show(form, messageWithValues, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            // Answering No skips the registry writes and never shows the form.
            if (result == DialogResult.Yes)
            {
                // Data paths are recorded before the form runs; the install flags below are
                // written only after the form closes.
                RegistryKey registryKey = Utility.GetMultiRegistryKey();
                if (setupData.InstallCatalog == true)
                {
                    registryKey.SetValue("dataInstalled.Catalog", setupData.CatalogDataPath);
                }
                if (setupData.InstallChassi == true)
                {
                    registryKey.SetValue("dataInstalled.Chassi", setupData.ChassiDataPath);
                }
                if (setupData.InstallServiceinfo == true)
                {
                    registryKey.SetValue("dataInstalled.Servinfo", setupData.ServinfoDataPath);
                }

				// Blocks until the form is closed.
				Application.Run(form);

                // Each flag is written only when it is true, so the stored value is always true.
                if (setupData.InstallCatalog == true)
                {
                    registryKey.SetValue("catalogInstalled", setupData.InstallCatalog);
                }
                if (setupData.InstallChassi == true)
                {
                    registryKey.SetValue("chassiInstalled", setupData.InstallChassi);
                }
                if (setupData.InstallServiceinfo == true)
                {
                    registryKey.SetValue("servinfoInstalled", setupData.InstallServiceinfo);
                }
                registryKey.Close();
            }
        }

        /// <summary>
        /// Installs only the service info data from the second disc.
        /// </summary>
        private void InstallDisc2(SetupData setupData, string[] args)
        {
            trace.write("Install data, disc 2");
            trace.write("...SourceDir " + setupData.SourceDir);
            trace.write("...ServinfoDataPath " + setupData.ServinfoDataPath);
            trace.write("...CurrentDirectory " + Directory.GetCurrentDirectory());

            DataInstallForm form = new DataInstallForm(DataInstallForm.DataDiscToInstall.Disc2);
            form.setupData = setupData;
            form.startMode = DataInstallForm.StartMode.StartedDirectly;

            form.HasSourceData(DataInstallForm.DataDiscToInstall.Disc2);
            form.ComputeSizeRequirement();

            DialogResult result = DialogResult.Yes;

            long availableSize = form.ComputeAvailableSize(setupData);
            // Same space check and prompt as for disc 1, in bytes converted to whole megabytes.
            if (availableSize > 0 && availableSize < form.mTotalSize)
            {
                long totalMb = form.mTotalSize / (1024 * 1024);
                long availableMb = availableSize / (1024 * 1024);

                string title = AResources.GetString("IDS_DVD_INSTALL_COPY");
                string message = AResources.GetString("IDS_DVD_INSTALL_SPACE_REQ");
                string messageWithValues = string.Format(message, totalMb, availableMb);
                result = MessageBox.Show(form, messageWithValues, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            if (result == DialogResult.Yes)
            {
                RegistryKey registryKey = Utility.GetMultiRegistryKey();
                if (setupData.InstallServiceinfo == true)
                {
                    registryKey.SetValue("dataInstalled.Servinfo", setupData.ServinfoDataPath);
                }

				// Blocks until the form closes, after which the service info flag is recorded.
				Application.Run(form);

                if (setupData.InstallServiceinfo == true)
                {
                    registryKey.SetValue("servinfoInstalled", setupData.InstallServiceinfo);
                }
                registryKey.Close();
            }
        }
    }
}
