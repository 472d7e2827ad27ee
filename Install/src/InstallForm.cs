using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using MultiBase.Common;
using MultiBase.Configuration;
using MultiBase.Resources;
using MultiBase.Installation;
using Microsoft.Win32;

namespace Install
{
	/// <summary>
	/// Summary description for InstallForm.
	/// </summary>
	public class InstallForm : System.Windows.Forms.Form
	{
		// Callback functions to call UI from a worker-thread
		private delegate void SetTextCallback(string text);
		private delegate void SetCallback();
		private delegate void SetBoolCallback(bool status);
		private delegate void SetIntCallback(int nbr);
		private delegate int  GetIntCallback();

		// Callback functions to call UI from a worker-thread
		private void ThisClose()
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.InvokeRequired)
			{
				SetCallback clo = new SetCallback(ThisClose);
				this.Invoke(clo);
			}
			else
			{
				Close();
			}
		}
		private void ThisEnabled(bool val)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.InvokeRequired)
			{
				SetBoolCallback clo = new SetBoolCallback(ThisEnabled);
				this.Invoke(clo, new object[]{val});
			}
			else
			{
				this.Enabled = val;
			}
		}

		private int GetProgressBarValue()
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				GetIntCallback clo = new GetIntCallback(GetProgressBarValue);
				// Invoke returns object; the cast unboxes the int read on the UI thread.
				return (int)this.Invoke(clo);
			}
			else
			{
				return this.progressBar.Value;
			}
		}
		private void SetProgressBarIncrement(int val)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetIntCallback clo = new SetIntCallback(SetProgressBarIncrement);
				this.Invoke(clo, new object[]{val});
			}
			else
			{
				this.progressBar.Increment(val);
			}
		}
		private void SetProgressBarValue(int val)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetIntCallback clo = new SetIntCallback(SetProgressBarValue);
				this.Invoke(clo, new object[]{val});
			}
			else
			{
				this.progressBar.Value = val;
			}
		}
		private void SetProgressBarStep(int step)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetIntCallback clo = new SetIntCallback(SetProgressBarStep);
				this.Invoke(clo, new object[]{step});
			}
			else
			{
				this.progressBar.Step = step;
			}
		}
		private void SetProgressBarVisible(bool vis)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetBoolCallback clo = new SetBoolCallback(SetProgressBarVisible);
				this.Invoke(clo, new object[]{vis});
			}
			else
			{
				this.progressBar.Visible = vis;
			}
		}
		private void SetProgressBarMaximum(int max)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetIntCallback clo = new SetIntCallback(SetProgressBarMaximum);
				this.Invoke(clo, new object[]{max});
			}
			else
			{
				this.progressBar.Maximum = max;
			}
		}
		private void SetProgressBarMinimum(int min)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetIntCallback clo = new SetIntCallback(SetProgressBarMinimum);
				this.Invoke(clo, new object[]{min});
			}
			else
			{
				this.progressBar.Minimum = min;
			}
		}
		private void SetProgressBarPerformStep()
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.progressBar.InvokeRequired)
			{
				SetCallback clo = new SetCallback(SetProgressBarPerformStep);
				this.Invoke(clo);
			}
			else
			{
				this.progressBar.PerformStep();
			}
		}

		private Thread mWorkerThread;
		private MultiConfig mMultiConfig = null;
		private System.Windows.Forms.Button startBtn;
		private System.Windows.Forms.Button closeBtn;
		private static MultiBase.Common.TraceToFile trace = null;
		private System.Windows.Forms.RadioButton multiDataBtn;
		private System.Windows.Forms.RadioButton multiAppBtn;
		private System.Windows.Forms.RadioButton multiAppDataBtn;
		private System.Windows.Forms.GroupBox selectGroupBox;
		private System.Windows.Forms.CheckBox acceptBtn;
		private System.Windows.Forms.RichTextBox licensFile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InstallForm()
		{
			try
			{
				trace = new TraceToFile();
				trace.mFileName = "MultiInstall.log";
				trace.mCatalog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
			}
			catch (Exception ex)
			{
				// Only the message is shown; the form is still returned and later run by
				// Application.Run.
				MessageBox.Show("InstallForm() fatal", ex.Message);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallForm));
            this.startBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.multiDataBtn = new System.Windows.Forms.RadioButton();
            this.multiAppBtn = new System.Windows.Forms.RadioButton();
            this.multiAppDataBtn = new System.Windows.Forms.RadioButton();
            this.selectGroupBox = new System.Windows.Forms.GroupBox();
            this.acceptBtn = new System.Windows.Forms.CheckBox();
            this.licensFile = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.selectGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // startBtn
            // 
            this.startBtn.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.startBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.startBtn.Location = new System.Drawing.Point(328, 448);
            this.startBtn.Name = "startBtn";
            this.startBtn.Size = new System.Drawing.Size(75, 23);
            this.startBtn.TabIndex = 1;
            this.startBtn.Tag = "";
            this.startBtn.Text = "IDS_NEXT";
            this.startBtn.Click += new System.EventHandler(this.startBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeBtn.Location = new System.Drawing.Point(416, 448);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new System.Drawing.Size(75, 23);
            this.closeBtn.TabIndex = 2;
            this.closeBtn.Tag = "IDS_CANCEL_TAG";
            this.closeBtn.Text = "IDS_CANCEL";
            this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 416);
            this.progressBar.Maximum = 5;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(480, 16);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 10;
            // 
            // multiDataBtn
            // 
            this.multiDataBtn.Location = new System.Drawing.Point(8, 64);
            this.multiDataBtn.Name = "multiDataBtn";
            this.multiDataBtn.Size = new System.Drawing.Size(360, 16);
            this.multiDataBtn.TabIndex = 2;
            this.multiDataBtn.Tag = "IDS_INST_DATA_TAG";
            this.multiDataBtn.Text = "IDS_INST_DATA";
            this.multiDataBtn.CheckedChanged += new System.EventHandler(this.multiDataBtn_CheckedChanged);
            // 
            // multiAppBtn
            // 
            this.multiAppBtn.Location = new System.Drawing.Point(8, 40);
            this.multiAppBtn.Name = "multiAppBtn";
            this.multiAppBtn.Size = new System.Drawing.Size(360, 16);
            this.multiAppBtn.TabIndex = 1;
            this.multiAppBtn.Tag = "IDS_INST_APP_TAG";
            this.multiAppBtn.Text = "IDS_INST_APP";
            this.multiAppBtn.CheckedChanged += new System.EventHandler(this.multiAppBtn_CheckedChanged);
            // 
            // multiAppDataBtn
            // 
            this.multiAppDataBtn.Checked = true;
            this.multiAppDataBtn.Location = new System.Drawing.Point(8, 16);
            this.multiAppDataBtn.Name = "multiAppDataBtn";
            this.multiAppDataBtn.Size = new System.Drawing.Size(360, 16);
            this.multiAppDataBtn.TabIndex = 0;
            this.multiAppDataBtn.TabStop = true;
            this.multiAppDataBtn.Tag = "IDS_INST_APP_DATA_TAG";
            this.multiAppDataBtn.Text = "IDS_INST_APP_DATA";
            this.multiAppDataBtn.CheckedChanged += new System.EventHandler(this.multiAppDataBtn_CheckedChanged);
            // 
            // selectGroupBox
            // 
            this.selectGroupBox.Controls.Add(this.multiDataBtn);
            this.selectGroupBox.Controls.Add(this.multiAppBtn);
            this.selectGroupBox.Controls.Add(this.multiAppDataBtn);
            this.selectGroupBox.Location = new System.Drawing.Point(8, 8);
            this.selectGroupBox.Name = "selectGroupBox";
            this.selectGroupBox.Size = new System.Drawing.Size(392, 88);
            this.selectGroupBox.TabIndex = 0;
            this.selectGroupBox.TabStop = false;
            this.selectGroupBox.Text = "IDS_INST_SELECT_GRP";
            // 
            // acceptBtn
            // 
            this.acceptBtn.Location = new System.Drawing.Point(8, 440);
            this.acceptBtn.Name = "acceptBtn";
            this.acceptBtn.Size = new System.Drawing.Size(152, 16);
            this.acceptBtn.TabIndex = 14;
            this.acceptBtn.Text = "IDS_LIC_ACCEPT";
            this.acceptBtn.CheckedChanged += new System.EventHandler(this.acceptBtn_CheckedChanged);
            // 
            // licensFile
            // 
            this.licensFile.Location = new System.Drawing.Point(8, 128);
            this.licensFile.Name = "licensFile";
            this.licensFile.ReadOnly = true;
            this.licensFile.Size = new System.Drawing.Size(480, 280);
            this.licensFile.TabIndex = 15;
            this.licensFile.Text = "";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 112);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 16);
            this.label1.TabIndex = 16;
            this.label1.Text = "IDS_LICENS";
            // 
            // InstallForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(498, 480);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.licensFile);
            this.Controls.Add(this.acceptBtn);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.startBtn);
            this.Controls.Add(this.selectGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallForm";
            this.Text = "IDS_INST_INSTALL";
            this.Load += new System.EventHandler(this.InstallForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.InstallForm_Closing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.InstallForm_HelpRequested);
            this.selectGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string [] args) 
		{
			try
			{
				LocalMain(args);
			}
			catch (System.Security.SecurityException ex)
			{
				MessageBox.Show(ex.Message + " Relax .Net security policy with 'caspol' or copy the installation to a local disk.", "Security error");
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message, ex.GetType().Name + " Security error");
			}
		}
		/// <summary>
		/// NoInlining keeps LocalMain a separate method, so failures raised while it is compiled or
		/// while the MultiBase assemblies load happen at the call inside Main's try block and reach
		/// the SecurityException handler.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void LocalMain(string [] args)
		{
			try
			{
				// Locale language
				AResources.selectLanguage("en-GB");

				// Trace file
				trace = new TraceToFile();
				trace.mFileName = "MultiInstall.log";
				trace.mCatalog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				trace.write("");
				trace.write("===============");
				trace.write("Install started");

				InstallForm iform = new InstallForm();
				Application.Run(iform);
			}
			catch (System.Exception ex)
			{
				// Failures from Application.Run are logged and shown; Main only sees exceptions
				// thrown before this try block.
				trace.write("Install failed", ex);
				MessageBox.Show(TraceToFile.GetMessageText(ex), "Fatal error");
			}
		}
		private void translate(Control ctrl)
		{
			// Translate resource variables into provided language
			foreach(Control c in ctrl.Controls)
			{
				translate(c);
			}
			// Children are translated before the parent. Only Text or Tag values starting with
			// "IDS_" are resource keys; anything else is left as it is.
			if (ctrl.Text != null && ctrl.Text.StartsWith("IDS_"))
			{
				ctrl.Text = AResources.GetString(ctrl.Text);
			}
			// Tag is cast to string, so every control's Tag here must be a string or null.
			if (ctrl.Tag != null && ((string)ctrl.Tag).StartsWith("IDS_"))
			{
				ctrl.Tag = AResources.GetString((string)ctrl.Tag);
			}
		}

		private void InstallForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				translate(this);

				// Defaults are set in constructor, but may be overrided by readCfgFile()
				ConfigData configData = new ConfigData();
				configData.initData();

				// Read configData from Setup.cfg written by InstallChecker
				try
				{
					// Read Setup.cfg => SetupData
					SetupData setupData = new SetupData();
					setupData.Load();

					// Get notified by ConfigData if errors
					setupData.InstallMode = Utility.InstallationMode.Unknown;

					// SetupData => ConfigData
					configData = ConfigData.LoadFrom(configData, setupData);

					trace.write("Initiated ConfigData from SetupData configuration file");
				}
				catch
				{
					trace.write("Not initiated ConfigData from SetupData configuration file");
				}

				// Default source directory (may not be the current therefore).
				// ASP.NET directory may have been installed separately
				configData.sourceDir = Utility.GetMultiSourceDir();
				trace.write("Loaded source directory is: " + configData.sourceDir);

				// Read any config file Web.Config for ASP.NET
				if (AServerConfig.CheckConfigFileExists())
				{
					AServerConfig aServerConfig = AServerConfig.instance();
					configData = ConfigData.LoadFrom(configData, aServerConfig);
				}

				// Read permit file
				configData.ReadPermitFile();
				trace.write("From the Permit.cfg file: MultiVersion=" + configData.multiVersion);

				// Create MultiConfig object
				mMultiConfig = new MultiConfig(configData);

				// Locate and read Multi.ini file
				try
				{
					mMultiConfig.LocateIniFile();
					mMultiConfig.readIniFile(configData.initFileLocation);
				}
				catch (System.Exception)
				{
					// Multi.ini may be missing in the pre-defined location
				}

				// Defaults
				configData.desktopIcon = true;

				UpdateOptions();

				// Disable until we have accepted
				this.startBtn.Enabled = this.acceptBtn.Checked = false;

				// Licens file
				this.licensFile.LoadFile(Path.Combine(configData.sourceDir, "license.rtf"));
			}
			catch (System.Exception ex)
			{
				trace.write("InstallForm_Load failed", ex);
				MessageBox.Show(this, ex.Message, "Fatal error");
				this.ThisClose();
			}
		}
		private void startBtn_Click(object sender, System.EventArgs e)
		{
			if (this.multiAppDataBtn.Checked)
				mMultiConfig.configData.installationMode = Utility.InstallationMode.AppAndData;

			if (this.multiAppBtn.Checked)
				mMultiConfig.configData.installationMode = Utility.InstallationMode.App;

			if (this.multiDataBtn.Checked)
				mMultiConfig.configData.installationMode = Utility.InstallationMode.Data;

			// Let the user say what && where
			DialogResult result = DialogResult.Cancel;
			Custom custom = new Custom(mMultiConfig);
			result = custom.ShowDialog(this);
			// Cancel leaves the wizard open with its choices intact, so the user can change them
			// and press Start again.
			if (result == DialogResult.Cancel)
				return;  // Start again
			
			// Save configuration (needed if restart applies)
			mMultiConfig.configData.writeCfgFile();

			// Start install thread !
			ThisEnabled(false);
			ThreadStart threadStart = new ThreadStart(install);
			mWorkerThread = new Thread(threadStart);
			// A background thread does not keep the process alive once the form closes.
			// BelowNormal priority keeps the UI responsive while msiexec is awaited.
			mWorkerThread.IsBackground = true;
			mWorkerThread.Priority = ThreadPriority.BelowNormal;
			mWorkerThread.Start();
		}
		private void testUninstall()
		{
			RegistryKey multiKey = Utility.GetMultiRegistryKey();
			string guid = (string) multiKey.GetValue("UninstallGUID");
			multiKey.Close();
			// A missing value (null) or an empty string both mean there is nothing to uninstall,
			// and msiexec is not started.
			bool goUninstall = (guid!=null && guid!=String.Empty);
			if (!goUninstall)
				return;

			string cmd = "msiexec.exe";
			string args = String.Format("-x {0} /qb", guid);
			string wd = Utility.System;
			Process p = Utility.Start(cmd, args, wd);
			if (p != null)
				p.WaitForExit();
			else
				throw new Exception("Failure uninstalling Multi. MSIEXEC could not be started");

			trace.write(String.Format("Return code from MSIEXEC: {0} for uninstall of {1}", p.ExitCode, guid));

			// Success from msiexec is
			//   0  = Success and restart is not has been requested
			//   3010 = Success but restart has been requested
			if (p.ExitCode!=0 && p.ExitCode!=3010)
			{
				// This exception is not caught here, so it reaches install's catch, and the new
				// package is then never installed over a failed uninstall.
				throw new Exception(String.Format("Failure uninstalling Multi. MSIEXEC return code: {0}", p.ExitCode));
			}
		}
		private void install()
		{
			ConfigData configData = mMultiConfig.configData;

			// Save configuration now, since we may want to restart later
			configData.writeCfgFile();

			// New Multi.cfg in common directory
			string cfgFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Multi.cfg");
			string dtIconArg = "False";
			if (configData.desktopIcon)
				dtIconArg = "True";

			SetProgressBarValue(0);
			
			Process p = null;
			try
			{
				// New installations based on MSI of installer 2008 (MultiCdSetup.msi)
				if (this.multiAppDataBtn.Checked || this.multiAppBtn.Checked)
				{
					// Uninstall any previous installation first
					testUninstall();

					// MultiCdSetup.msi
					//
					//ALLUSERS	0/1  Currently video/audio/data all users or only current user for drivers etc.
					//DTICON	True/False  Display desktop icon / show shortcut
					//CFG MULTI.CFG  Location of the Multi-configuration file (default = user's home directory)
					string msi      = System.IO.Path.Combine(configData.sourceDir,"Utility\\MultiCdSetup\\MultiCdSetup.msi");
					string msiexec	= "msiexec.exe";
					//My documents and Desktop have deviciating path depending on W2k or XP/Vista...can be moved in Windows
					//ALLUSERS=1 (public/0 private) deprecated, using TARGETDIR
					string args = String.Format(" /i \"{0}\" ALLUSERS=1 TARGETDIR=\"{1}\" DTICON={2} CFG=\"{3}\" /qb", msi,  configData.installPath, dtIconArg, cfgFile);
					string wd = Utility.MultiUtilityProgramFiles;
					p = Utility.Start(msiexec, args, wd);
					trace.write(String.Format("Start: {0} Arg: {1} Wd: {2}", msiexec, args, wd));
                    SetProgressBarIncrement(1);
                    if (p != null)
                        p.WaitForExit();
                    else
                        throw new Exception("Failure installing Multi. MSIEXEC could not be started");

					trace.write(String.Format("Return code from MSIEXEC: {0} for MultiCdSetup.smi", p.ExitCode));

					// Success from msiexec is
					//   0  = Success and restart is not has been requested
					//   3010 = Success but restart has been requested
					if (p.ExitCode!=0 && p.ExitCode!=3010)
					{
						throw new Exception(String.Format("Failure installing Multi. MSIEXEC return code: {0}", p.ExitCode));
					}
				}

				// Still using old installer 2006/older (MultiSetup.msi) but also for measure to get the correct version enum
				if (this.multiAppDataBtn.Checked || this.multiDataBtn.Checked || mMultiConfig.configData.sqlServerDb)
				{
					// Data
					if (this.multiAppDataBtn.Checked || this.multiDataBtn.Checked)
					{
						string pathMultiDataExe = System.IO.Path.Combine(Utility.MultiUtilityProgramFiles, "MultiData");
						string pathMultiDataName = System.IO.Path.Combine(pathMultiDataExe, "MultiData.exe");
						// The arguments are the install type and the version separated by one
						// space, in that order.
						string args = String.Format("{0} {1}", mMultiConfig.configData.multiInstallType, mMultiConfig.configData.multiVersion);
						p = Utility.Start(pathMultiDataName, args, pathMultiDataExe);
                        SetProgressBarIncrement(1);
                        if (p != null)
                            p.WaitForExit();
					}
					
					// Edit config file for MultiNet.exe
					bool bEditMultiCfg = true;
					// The Multi configuration is left unedited only when data was not requested
					// and the database is SQL Server, that is an application-only install against
					// SQL Server.
					if ((!this.multiAppDataBtn.Checked) && (!this.multiDataBtn.Checked) && mMultiConfig.configData.sqlServerDb)
						bEditMultiCfg = false;

					// Re-edit any Web.config not done during install
					RegistryKey multiKey = Utility.GetMultiRegistryKey();
					string webConfigLocation = (string) multiKey.GetValue("web.config");
					multiKey.Close();
					// Web.config is edited only when the registry holds its location; with no
					// value, this step is silently skipped.
					if (webConfigLocation != null)
					{
						configData.webConfigLocation = webConfigLocation;
						mMultiConfig.EditConfigFile(bEditMultiCfg);
					}
				}
				
				// Display prompt to change disc to Disk 2
				bool requested_multi_data_install = (this.multiDataBtn.Checked || this.multiAppDataBtn.Checked);
				bool is_access_install = (mMultiConfig.configData.multiVersion == MultiBase.Common.Utility.InstalledMultiVersion.Access);
				// Access installs never get the disc prompt. Otherwise the prompt appears exactly
				// when data was requested, and in that case the success message is not shown.
				bool display_disk2_prompt = is_access_install ? false : requested_multi_data_install;
				if (display_disk2_prompt)
					this.DisplayDiskTwoPrompt();
				else
				  // install runs on the worker thread: the form's message box is shown on the UI thread
				  this.Invoke((SetCallback)delegate { System.Windows.Forms.MessageBox.Show(this,
				    AResources.GetString("IDS_INSTALL_SUCCESS"),"",MessageBoxButtons.OK); });
			}
			catch (System.Exception ex)
			{
				trace.write("Fatal error", ex);
				MessageBox.Show(TraceToFile.GetMessageText(ex), "Fatal error");
			}
			finally
			{
				// The form is re-enabled and then closed on every path, success or failure, so the
				// wizard ends after one attempt.
				ThisEnabled(true);
				ThisClose();
			}
		}

		private void StartMultiConfig()
		{
			string fpath = System.IO.Path.Combine(mMultiConfig.configData.installPath, "MultiCdConfig.exe");
			string wd = mMultiConfig.configData.installPath;
			string args = string.Empty;

			trace.write("Starting " + fpath);
			// The process is started without waiting for it to exit.
			Utility.Start(fpath, args, wd);
		}

		private void DisplayDiskTwoPrompt()
		{
			string wd = System.IO.Path.Combine(Utility.MultiUtilityProgramFiles, "InsertDisc2");
			string fpath = System.IO.Path.Combine(wd, "InsertDisc2.exe");
			string args = string.Empty;

			trace.write("Starting " + fpath);
			// Waiting here holds the worker, and therefore the closing of the form, until the disc
			// prompt program exits.
			Process p = Utility.Start(fpath, args, wd, ProcessWindowStyle.Hidden);
			if (p != null)
				p.WaitForExit();
		}

		private void closeBtn_Click(object sender, System.EventArgs e)
		{
			ThisClose();
		}

		private void InstallForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			Control c = (Control)sender;
			Point cp = new Point();
			Point hp = new Point();
			Control cc;
			string s;

			hp.X = hlpevent.MousePos.X;
			hp.Y = hlpevent.MousePos.Y;
			// Get control coordinates relative to Form
			cp = c.PointToClient(hp);
			// Get child control at those coordinates
			cc = c.GetChildAtPoint(cp);
			// Radio buttons sit inside selectGroupBox, so the hit test descends one level of group
			// box. Deeper nesting is not searched.
			if (cc != null && cc.GetType().FullName.Equals("System.Windows.Forms.GroupBox"))
			{
				// Get control coordinates relative to GroupBox
				cp = cc.PointToClient(hp);
				// Get child control at those coordinates
				cc = cc.GetChildAtPoint(cp);
			}

			// Display help
			if (cc != null)
			{
				if ((s=(string)cc.Tag) != null)
				{
					// An empty Tag (as on startBtn) shows no help and leaves the event unhandled.
					if(s.Length > 0)
					{
						MessageBox.Show(this, s);
						hlpevent.Handled=true;
					}
				}
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Windows asks for help on F1 by itself, Mono does not: ask for it here, where the mouse is
			if (keyData == Keys.F1)
			{
				OnHelpRequested(new HelpEventArgs(Control.MousePosition));
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void multiAppDataBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateOptions();
		}

		private void multiAppBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateOptions();
		}

		private void multiDataBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateOptions();
		}

		private void UpdateOptions()
		{
			ComputeProgress();
		}
		private void ComputeProgress()
		{
			// The three radio buttons share one group box, so at most one is checked and the
			// maximum is 0 or 1. ProgressBar.Increment clamps at Maximum, so with AppAndData the
			// two increments still stop at 1.
			int max = 0;
			if (multiAppDataBtn.Checked)
				max++;
			if (multiAppBtn.Checked)
				max++;
			if (multiDataBtn.Checked)
				max++;

			SetProgressBarMaximum(max);
			SetProgressBarStep(1);
		}

		private void fupBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			ComputeProgress();
		}

		private void multiCfgBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			ComputeProgress();
		}

		private void acrobatBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			ComputeProgress();
		}

		private void isoViewBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			ComputeProgress();
		}

		private void InstallForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Release Resources
			AResources.release();
		}

		private void acceptBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			this.startBtn.Enabled = acceptBtn.Checked;
		}
	}
}
