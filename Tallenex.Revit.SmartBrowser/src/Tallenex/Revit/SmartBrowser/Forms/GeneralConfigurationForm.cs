using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.Properties;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// The general settings ("GeneralConfigurationFile.xml", which the start reads): whether the
    /// external browser starts by itself.
    /// </summary>
    public class GeneralConfigurationForm : Form
    {
        public const string FileName = "GeneralConfigurationFile.xml";
        public CheckBox checkBoxStartExternalSmartBrowserAutomaticaly;
        public Button buttonOK;

        public GeneralConfigurationForm(ExternalCommandData commandData)
        {
            Name = "GeneralConfigurationForm";
            Text = Tallenex.Mui.Localization.GetString("commandGeneralConfiguration");
            DataLoadConfigurationFields data = ApplicationData.DeserializeXml(typeof(DataLoadConfigurationFields), FileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct) as DataLoadConfigurationFields;
            checkBoxStartExternalSmartBrowserAutomaticaly = new CheckBox { Name = "checkBoxStartExternalSmartBrowserAutomaticaly", Text = "Start the external browser automatically", AutoSize = true, Dock = DockStyle.Top, Checked = data != null && data.StartExternalSmartBrowserAutomaticaly };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            buttonOK.Click += (s, e) =>
            {
                DataLoadConfigurationFields saved = data ?? new DataLoadConfigurationFields();
                saved.StartExternalSmartBrowserAutomaticaly = checkBoxStartExternalSmartBrowserAutomaticaly.Checked;
                ApplicationData.SerializeXml(saved, FileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
            };
            Controls.Add(checkBoxStartExternalSmartBrowserAutomaticaly);
            Controls.Add(buttonOK);
            ClientSize = new System.Drawing.Size(320, 90);
            AcceptButton = buttonOK;
        }
    }
}
