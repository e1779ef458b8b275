using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.Properties;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// The browser's libraries ("XMLDataLoadConfiguration.xml", which the browser reads): the
    /// folder the library file is kept in, the library files listed, and reading a folder of
    /// families into the library file; on the company tab, the company's library file
    /// ("XMLCompanyDataLoadConfiguration.xml").
    /// </summary>
    public class FormBrowserOptions : Form
    {
        public const string FileName = "XMLDataLoadConfiguration.xml";
        public const string CompanyFileName = "XMLCompanyDataLoadConfiguration.xml";

        private readonly ExternalCommandData _commandData;
        private DataLoadConfigurationFields _configuration;
        private DataLoadConfigurationFields _companyConfiguration;

        public TabControl tabControlOptions;
        public TextBox textBoxLibraryFolder;
        public TextBox textBoxFamiliesFolder;
        public CheckBox checkBoxExportDWFX;
        public ListBox listBoxLibraries;
        public Button buttonCreateLibrary;
        public TextBox textBoxCompanyLibrary;
        public Button buttonOK;
        public Button buttonCancel;

        public FormBrowserOptions(ExternalCommandData commandData)
        {
            _commandData = commandData;
            Name = "FormBrowserOptions";
            Text = Tallenex.Mui.Localization.GetString("commandCreateXmlDataFile");
            ClientSize = new System.Drawing.Size(460, 320);
            tabControlOptions = new TabControl { Name = "tabControlOptions", Dock = DockStyle.Fill };
            TabPage local = new TabPage { Name = "tabPageLocal", Text = "Libraries" };
            TableLayoutPanel fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, Height = 110 };
            textBoxLibraryFolder = AddField(fields, "labelLibraryFolder", "Library file folder");
            textBoxFamiliesFolder = AddField(fields, "labelFamiliesFolder", "Families folder");
            checkBoxExportDWFX = new CheckBox { Name = "checkBoxExportDWFX", Text = "Export DWFX", AutoSize = true };
            fields.Controls.Add(checkBoxExportDWFX);
            buttonCreateLibrary = new Button { Name = "buttonCreateLibrary", Text = "Read families", AutoSize = true };
            buttonCreateLibrary.Click += (s, e) => CreateLibrary();
            fields.Controls.Add(buttonCreateLibrary);
            listBoxLibraries = new ListBox { Name = "listBoxLibraries", Dock = DockStyle.Fill };
            local.Controls.Add(listBoxLibraries);
            local.Controls.Add(fields);
            tabControlOptions.TabPages.Add(local);
            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
            buttonOK.Click += (s, e) => Save();
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            Controls.Add(tabControlOptions);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        private static TextBox AddField(TableLayoutPanel panel, string labelName, string text)
        {
            panel.Controls.Add(new Label { Name = labelName, Text = text, AutoSize = true });
            TextBox box = new TextBox { Name = labelName.Replace("label", "textBox"), Width = 300 };
            panel.Controls.Add(box);
            return box;
        }

        public void InitializeBrowserOptions()
        {
            _configuration = ApplicationData.DeserializeXml(typeof(DataLoadConfigurationFields), FileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct) as DataLoadConfigurationFields
                ?? new DataLoadConfigurationFields();
            textBoxLibraryFolder.Text = _configuration.Path;
            checkBoxExportDWFX.Checked = _configuration.exportDWFX;
            listBoxLibraries.Items.Clear();
            foreach (string path in _configuration.Paths ?? new List<string>())
                listBoxLibraries.Items.Add(path);
        }

        public void InitializeBrowserOptionsCompany()
        {
            _companyConfiguration = ApplicationData.DeserializeXml(typeof(DataLoadConfigurationFields), CompanyFileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct) as DataLoadConfigurationFields
                ?? new DataLoadConfigurationFields();
            TabPage company = new TabPage { Name = "tabPageCompany", Text = "Company" };
            TableLayoutPanel fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, Height = 40 };
            textBoxCompanyLibrary = AddField(fields, "labelCompanyLibrary", "Company library file");
            textBoxCompanyLibrary.Text = _companyConfiguration.Path;
            company.Controls.Add(fields);
            tabControlOptions.TabPages.Add(company);
        }

        /// <summary>
        /// Reads every family of the families folder into the library file in the library folder
        /// (the user's application data folder when none is given), lists it and keeps the settings.
        /// </summary>
        private void CreateLibrary()
        {
            HashSet<string> paths = new HashSet<string>();
            string rootFolder = string.Empty;
            string rootPath = textBoxFamiliesFolder.Text.TrimEnd('\\', '/');
            if (!Directory.Exists(rootPath) || !CommonFunctions.CommonFunctions.CollectRfaFilePathsFromRootPath(rootPath, ref paths, ref rootFolder))
                return;
            string folder = Directory.Exists(textBoxLibraryFolder.Text) ? textBoxLibraryFolder.Text
                : ApplicationData.GetFolderPath(Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
            string xmlPath = Path.Combine(folder, Resources.SmartBrowser_FamiliesFile);
            FamilyReader reader = new FamilyReader(_commandData.Application, xmlPath, paths, rootFolder, rootPath, checkBoxExportDWFX.Checked, string.Empty);
            if (!reader.ReadFamilies())
                return;
            if (!listBoxLibraries.Items.Contains(xmlPath))
                listBoxLibraries.Items.Add(xmlPath);
            Save();
        }

        private void Save()
        {
            _configuration.Path = textBoxLibraryFolder.Text;
            _configuration.exportDWFX = checkBoxExportDWFX.Checked;
            _configuration.Paths = new List<string>();
            foreach (string path in listBoxLibraries.Items)
                _configuration.Paths.Add(path);
            ApplicationData.SerializeXml(_configuration, FileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
            if (_companyConfiguration != null)
            {
                _companyConfiguration.Path = textBoxCompanyLibrary.Text;
                ApplicationData.SerializeXml(_companyConfiguration, CompanyFileName, Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
            }
        }
    }
}
