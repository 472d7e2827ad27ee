/*
 * Modal dialog filled in from the ConfigData held by the MultiConfig. OK copies the folder text
 * and the icon choice back into that same object. Cancel or Escape leaves the object as it was.
 * The caller reads the choice from the dialog result.
 */
using System.Drawing;
using System.Windows.Forms;
using MultiBase.Configuration;
using MultiBase.Resources;

namespace MultiBase.Installation
{
	/// <summary>
	/// Lets the user say where to install and whether to put an icon on the desktop.
	/// </summary>
	public class Custom : Form
	{
		private TextBox installPathBox = new TextBox();
		private CheckBox desktopIconBox = new CheckBox();

		public Custom(MultiConfig multiConfig)
		{
			ConfigData configData = multiConfig.configData;
			Label label = new Label();
			label.Text = AResources.GetString("IDS_CUSTOM_FOLDER");
			label.SetBounds(8, 8, 384, 16);
			installPathBox.Text = configData.installPath;
			installPathBox.SetBounds(8, 28, 384, 20);
			desktopIconBox.Text = AResources.GetString("IDS_CUSTOM_DESKTOP_ICON");
			desktopIconBox.Checked = configData.desktopIcon;
			desktopIconBox.SetBounds(8, 56, 384, 20);
			Button okBtn = new Button();
			okBtn.Text = AResources.GetString("IDS_OK");
			okBtn.DialogResult = DialogResult.OK;
			okBtn.SetBounds(232, 88, 75, 23);
			// The folder text is copied just as typed, and it is not checked. Since the handler
			// runs before the modal dialog returns, the caller sees the new values as soon as OK
			// is reported.
			okBtn.Click += delegate
			{
				configData.installPath = installPathBox.Text;
				configData.desktopIcon = desktopIconBox.Checked;
			};
			Button cancelBtn = new Button();
			cancelBtn.Text = AResources.GetString("IDS_CANCEL");
			cancelBtn.DialogResult = DialogResult.Cancel;
			cancelBtn.SetBounds(317, 88, 75, 23);
			Controls.AddRange(new Control[] { installPathBox, desktopIconBox, okBtn, cancelBtn, label });
			// Enter clicks OK through the accept button, so the handler above runs too. Escape
			// closes the dialog with Cancel and copies nothing.
			AcceptButton = okBtn;
			CancelButton = cancelBtn;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			// The chained assignment sets all three to false.
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = AResources.GetString("IDS_CUSTOM");
			ClientSize = new Size(400, 120);
		}
	}
}
