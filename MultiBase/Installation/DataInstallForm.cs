/*
 * Copies the chosen data sets from the disc to their data paths on a worker thread, with a
 * progress bar. The caller sets setupData and then calls HasSourceData, which fills mDataSets. It
 * then calls ComputeSizeRequirement, which totals the bytes the progress is measured against.
 * Showing the form starts the copy. The worker marshals each update to the UI thread through
 * Invoke. The form refuses to close until the copy ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MultiBase.Resources;

namespace MultiBase.Installation
{
	/// <summary>
	/// Copies the data sets (Catalog, Chassi, Servinfo under SourceDir) from the disc to their
	/// data paths, showing the progress, once shown.
	/// </summary>
	public class DataInstallForm : Form
	{
		public enum DataDiscToInstall { Disc1, Disc2 }
		public enum StartMode { StartedDirectly }

		public SetupData setupData;
		public StartMode startMode;
		/// <summary>
		/// Zero until ComputeSizeRequirement runs. In that case the percentage below divides by 1
		/// and is capped at 100.
		/// </summary>
		public long mTotalSize;

		// Source folder and data path of each data set to copy
		private List<string[]> mDataSets = new List<string[]>();
		private ProgressBar progressBar = new ProgressBar();
		private bool mCopying;

		public DataInstallForm(DataDiscToInstall disc)
		{
			Label label = new Label();
			label.Text = AResources.GetString("IDS_DVD_INSTALL_DATA");
			label.SetBounds(8, 8, 384, 16);
			progressBar.SetBounds(8, 32, 384, 16);
			Controls.Add(label);
			Controls.Add(progressBar);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 56);
			Text = AResources.GetString("IDS_DVD_INSTALL_COPY");
		}

		/// <summary>
		/// Disc 1 holds the data sets that setupData says to install, disc 2 Servinfo; those found
		/// under SourceDir are the ones copied.
		/// </summary>
		public bool HasSourceData(DataDiscToInstall disc)
		{
			// Cleared so that a second call, for the other disc, does not keep the first call's
			// sets.
			mDataSets.Clear();
			AddDataSet("Catalog", setupData.CatalogDataPath, disc == DataDiscToInstall.Disc1 && setupData.InstallCatalog);
			AddDataSet("Chassi", setupData.ChassiDataPath, disc == DataDiscToInstall.Disc1 && setupData.InstallChassi);
			// Servinfo uses OR: disc 2 always takes it, and disc 1 takes it only when
			// InstallServiceinfo is set. Catalog and Chassi are never copied from disc 2.
			AddDataSet("Servinfo", setupData.ServinfoDataPath, disc == DataDiscToInstall.Disc2 || setupData.InstallServiceinfo);
			return mDataSets.Count > 0;
		}

		private void AddDataSet(string name, string dataPath, bool install)
		{
			// With SourceDir disc, Catalog is looked for in disc\Catalog. A set whose folder is
			// missing is left out, and no error is raised.
			string sourcePath = Path.Combine(setupData.SourceDir, name);
			if (install && Directory.Exists(sourcePath))
				mDataSets.Add(new string[] { sourcePath, dataPath });
		}

		private IEnumerable<string> SourceFiles(string[] dataSet)
		{
			// Searches recursively, so files in subfolders such as Catalog\sub\b.txt are included.
			return Directory.GetFiles(dataSet[0], "*", SearchOption.AllDirectories);
		}

		public void ComputeSizeRequirement()
		{
			// Reset so that a new call does not add to an earlier total.
			mTotalSize = 0;
			foreach (string[] dataSet in mDataSets)
				foreach (string file in SourceFiles(dataSet))
					mTotalSize += new FileInfo(file).Length;
		}

		/// <summary>
		/// Free bytes on the drive that the data goes to; 0 when that is unknown.
		/// </summary>
		public long ComputeAvailableSize(SetupData setupData)
		{
			try
			{
				// The first set's target decides the drive. With no sets, CatalogDataPath is used.
				// A relative path is resolved against the current folder.
				string dataPath = Path.GetFullPath(mDataSets.Count > 0 ? mDataSets[0][1] : setupData.CatalogDataPath);
				DriveInfo dataDrive = null;
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					string root = drive.RootDirectory.FullName;
					// The longest matching root wins. If both / and /mnt/data are roots,
					// /mnt/data/Catalog picks /mnt/data.
					if (dataPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) && (dataDrive == null || root.Length > dataDrive.RootDirectory.FullName.Length))
						dataDrive = drive;
				}
				// Gives 0 when no root matches. The catch below also gives 0 if a path or drive
				// query throws.
				return dataDrive == null ? 0 : dataDrive.AvailableFreeSpace;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			mCopying = true;
			// The copy starts only once the window is shown, so its handle exists for the Invoke
			// calls. Because the thread is a background thread, it does not keep the process
			// alive.
			Thread copyThread = new Thread(new ThreadStart(copyData));
			copyThread.IsBackground = true;
			copyThread.Start();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The copy is not broken off halfway
			e.Cancel = mCopying;
			// Once copyData has cleared mCopying on the UI thread, this lets its own Close
			// through.
			base.OnFormClosing(e);
		}

		private void copyData()
		{
			string failure = null;
			try
			{
				long copiedSize = 0;
				foreach (string[] dataSet in mDataSets)
				{
					foreach (string file in SourceFiles(dataSet))
					{
						// The file's path below the source folder is kept. For example,
						// disc\Catalog\sub\b.txt goes to data\Catalog\sub\b.txt.
						string target = dataSet[1] + file.Substring(dataSet[0].Length);
						// Creates any missing parent folders, and does nothing if they already
						// exist.
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						// Files already at the target are overwritten.
						File.Copy(file, target, true);
						copiedSize += new FileInfo(file).Length;
						// Multiplying before dividing keeps integer precision: 100 of 400 bytes
						// gives 25. Math.Max avoids dividing by zero.
						int percent = (int)(copiedSize * 100 / Math.Max(mTotalSize, 1));
						// Invoke waits until the UI thread has set the bar, because controls may
						// only be touched there.
						Invoke((MethodInvoker)delegate { progressBar.Value = Math.Min(percent, 100); });
					}
				}
			}
			catch (Exception ex)
			{
				// The first error ends the whole copy. Files already copied stay where they are.
				failure = ex.Message;
			}
			// mCopying is cleared before Close, or OnFormClosing would cancel it. StartMode has
			// one member, so startMode's default value is StartedDirectly.
			Invoke((MethodInvoker)delegate
			{
				mCopying = false;
				if (failure != null)
					MessageBox.Show(this, failure, Text);
				if (startMode == StartMode.StartedDirectly)
					Close();
			});
		}
	}
}
