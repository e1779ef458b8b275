/*
 * Dialog that edits the path of the general licence file in the user's licence record. It opens
 * with the stored path, and Browse fills the text box from a file dialog. Set reloads the record,
 * puts the trimmed path in and checks it with CheckLicensePath. It saves and closes with OK only
 * if the check passes. PromptForLicenceFolder is a separate helper that asks only for a folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.SerializableObjects;

namespace Tallenex.Revit.LE.NetworkLicense.Forms
{
    /// <summary>
    /// Sets the path of the general licence file in the user's licence record; a path without a
    /// licence file that can be opened is refused.
    /// </summary>
    public class LicenseLocationForm : Form
    {
        private readonly Label labelFullLicensePath = new Label { Location = new Point(12, 12), AutoSize = true };
        private readonly TextBox textBoxPath = new TextBox { Location = new Point(12, 32), Width = 440 };
        private readonly Button buttonBrowse = new Button { Location = new Point(460, 30), Width = 90 };
        private readonly Label labelFomat = new Label { Location = new Point(12, 64), Size = new Size(538, 150) };
        private readonly Button buttonSet = new Button { Location = new Point(380, 224), Width = 80 };
        private readonly Button buttonCancel = new Button { Location = new Point(470, 224), Width = 80, DialogResult = DialogResult.Cancel };

        public LicenseLocationForm()
        {
            Text = Localization.GetString("LicenseLocationForm");
            labelFullLicensePath.Text = Localization.GetString("labelFullLicensePath");
            labelFomat.Text = Localization.GetString("labelFomat");
            buttonBrowse.Text = Localization.GetString("buttonBrowse");
            buttonSet.Text = Localization.GetString("buttonSet");
            buttonCancel.Text = Localization.GetString("buttonCancel");
            ClientSize = new Size(562, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = buttonSet;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { labelFullLicensePath, textBoxPath, buttonBrowse, labelFomat, buttonSet, buttonCancel });

            UserLicence userLicence = NetworkLicenseManager.OpenUserLicense();
            // With no stored record, the box starts empty.
            textBoxPath.Text = userLicence != null ? userLicence.LicensePath : "";

            buttonBrowse.Click += (sender, e) =>
            {
                // CheckFileExists is off, so any typed name comes back; the path is checked only
                // when Set is pressed.
                using (OpenFileDialog dialog = new OpenFileDialog { Title = Localization.GetString("globalCaptionSelectLicenseFile"), Filter = "*.lic|*.lic", CheckFileExists = false })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        textBoxPath.Text = dialog.FileName;
            };
            buttonSet.Click += (sender, e) => SetLocation();
        }

        private void SetLocation()
        {
            // The record is read again at Set, so values saved since the form opened are kept;
            // when none is stored, a default one is made.
            UserLicence userLicence = NetworkLicenseManager.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
            if (userLicence == null)
                return;
            userLicence.LicensePath = textBoxPath.Text.Trim();
            string message;
            // Refused, with the reason shown, when the path is empty, its folder or file is
            // missing, or the file is locked; the form then stays open.
            if (!NetworkLicenseLocationManager.CheckLicensePath(userLicence, out message))
            {
                MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Saved only after the check passes, so this form writes no path that failed it.
            NetworkLicenseManager.SaveUserLicense(userLicence);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Asks for the folder of the licence file; "" when cancelled.
        /// </summary>
        public static string PromptForLicenceFolder(string path)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Localization.GetString("globalCaptionSelectLicenseFileLocation") })
            {
                // A path that is not an existing folder is treated as a file and its folder is
                // used; for example, \\srv\lic\a.lic starts the dialog in \\srv\lic.
                if (!string.IsNullOrEmpty(path))
                    dialog.SelectedPath = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : "";
            }
        }
    }
}
