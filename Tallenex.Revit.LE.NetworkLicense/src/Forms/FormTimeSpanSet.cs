/*
 * Dialog that edits the stored inactivity time after which the licence is released. The picker
 * shows the stored time as hours and minutes of a day. Set refuses 00:00, saves the time and
 * closes with OK; Cancel closes without saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.NetworkLicense.Classes;

namespace Tallenex.Revit.LE.NetworkLicense.Forms
{
    /// <summary>
    /// Sets the time of inactivity (hours and minutes) after which the licence is released.
    /// </summary>
    public class FormTimeSpanSet : Form
    {
        private readonly DateTimePicker dateTimePickerTime = new DateTimePicker { Location = new Point(12, 12), Width = 100, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true };
        private readonly Button buttonSet = new Button { Location = new Point(124, 11), Width = 80 };
        private readonly Button buttonCancel = new Button { Location = new Point(214, 11), Width = 80, DialogResult = DialogResult.Cancel };

        public FormTimeSpanSet()
        {
            Text = Localization.GetString("FormTimeSpanSet");
            buttonSet.Text = Localization.GetString("buttonSet");
            buttonCancel.Text = Localization.GetString("buttonCancel");
            ClientSize = new Size(306, 46);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = buttonSet;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { dateTimePickerTime, buttonSet, buttonCancel });

            // The duration is shown as a time of day; for example, 90 stored minutes shows as
            // 01:30.
            dateTimePickerTime.Value = DateTime.Today + LicenceReleaseSettingsManager.GetSettings().ReleaseAfterInactivity;
            buttonSet.Click += (sender, e) => SetTime();
        }

        private void SetTime()
        {
            // TimeOfDay drops the date, so the range is 00:00 to 23:59 and a duration of a day or
            // more cannot be entered.
            TimeSpan releaseAfter = dateTimePickerTime.Value.TimeOfDay;
            if (releaseAfter == TimeSpan.Zero)
            {
                MessageBox.Show(Localization.GetString("messagePleaseSetTime"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A fresh settings object is saved, so 01:30, for example, is written as 90 minutes.
            LicenceReleaseSettingsManager.SaveSettings(new LicenceReleaseSettingsManager.LicenceReleaseSettings { ReleaseAfterInactivity = releaseAfter });
            // Setting DialogResult closes the modal form.
            DialogResult = DialogResult.OK;
        }
    }
}
