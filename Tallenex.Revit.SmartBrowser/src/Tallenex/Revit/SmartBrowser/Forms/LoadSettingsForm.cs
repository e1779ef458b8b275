/*
 * Reads the saved folder setting into a text box when the form is built, lets the user pick a
 * folder with a browse dialog, and writes the text box's value back to the same XML file when OK
 * is clicked. The settings object read in the constructor is captured by the OK handler, so a save
 * updates it when one was read.
 */
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.Properties;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// Where the subcategory table (SubCategories.txt) is read from: the folder kept in
    /// "DataLoadConfiguration.xml", which the subcategory screen reads.
    /// </summary>
    public class LoadSettingsForm : Form
    {
        public const string FileName = "DataLoadConfiguration.xml";
        public TextBox textBoxPath;
        public Button buttonBrowse;
        public Button buttonOK;
        public Button buttonCancel;

        public LoadSettingsForm()
        {
            Name = "LoadSettingsForm";
            DataLoadConfigurationFields data = ApplicationData.DeserializeXml(typeof(DataLoadConfigurationFields), FileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct) as DataLoadConfigurationFields;
            // The as cast gives null when nothing of that type is read, and then the box starts
            // empty.
            textBoxPath = new TextBox { Name = "textBoxPath", Dock = DockStyle.Top, Text = data == null ? string.Empty : data.Path };
            buttonBrowse = new Button { Name = "buttonBrowse", Text = "...", Dock = DockStyle.Top };
            buttonBrowse.Click += (s, e) =>
            {
                // The dialog opens at the current text and is disposed after each click;
                // cancelling it leaves the text as it was.
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = textBoxPath.Text })
                    if (dialog.ShowDialog() == DialogResult.OK)
                        textBoxPath.Text = dialog.SelectedPath;
            };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
            buttonOK.Click += (s, e) =>
            {
                // The box's text is saved as it stands, even when empty; a new settings object is
                // made only when none was read.
                DataLoadConfigurationFields saved = data ?? new DataLoadConfigurationFields();
                saved.Path = textBoxPath.Text;
                ApplicationData.SerializeXml(saved, FileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
            };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            // Right-to-left flow puts the first control added, Cancel, at the right edge and OK to
            // its left.
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            // WinForms docks controls from the last added to the first, so the text box takes the
            // top edge and the browse button sits under it.
            Controls.Add(buttonBrowse);
            Controls.Add(textBoxPath);
            Controls.Add(buttons);
            ClientSize = new System.Drawing.Size(380, 100);
            // Enter saves through OK; Esc closes through Cancel without saving.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }
    }
}
