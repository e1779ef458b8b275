/*
 * Dialog that chooses which object kinds a family purge removes, stored as PurgeSettingsXML in
 * FamilyPurgeCleanSettings.xml. On load it centres itself on the mouse, reads the file, and writes
 * an all-false default when the read throws or gives null; the check boxes then mirror the
 * settings. OK copies the boxes back, saves the file and closes with OK, while Cancel closes
 * without saving.
 */
using System;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Common;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using LoadFamily.XMLUtils;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class CleanSettingsForm : Form
    {
        /// <summary>
        /// Public field, filled during Load and updated from the check boxes by OK.
        /// </summary>
        public PurgeSettingsXML CleanSettings;

        public CleanSettingsForm()
        {
            InitializeComponent();
            Localization.SetControlsText(this);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            CleanSettings.FillPatterns = checkBoxFillPatterns.Checked;
            CleanSettings.LinePatterns = checkBoxLinePatterns.Checked;
            CleanSettings.Materials = checkBoxMaterials.Checked;
            CleanSettings.SubCategories = checkBoxSubCategories.Checked;

            ApplicationData.SerializeXml(CleanSettings, "FamilyPurgeCleanSettings.xml");

            DialogResult = DialogResult.OK;
            Close();
        }

        private void CleanSettings_Load(object sender, EventArgs e)
        {
            textBoxRemarks.Text = Localization.GetString("msg005");

            FormLocation.SetFormLocationByMouse(this);

            // This fresh instance only supplies the type for deserialization; the next step
            // replaces it.
            CleanSettings = new PurgeSettingsXML();

            try
            {
                CleanSettings
                    = (PurgeSettingsXML)
                      ApplicationData.DeserializeXml(CleanSettings.GetType(), "FamilyPurgeCleanSettings.xml");
            }
            catch
            {
                // A failed read is handled like a missing file and falls through to the defaults
                // below.
                CleanSettings = null;
            }

            if (CleanSettings == null)
            {
                CleanSettings = new PurgeSettingsXML
                                    {
                                        FillPatterns = false,
                                        LinePatterns = false,
                                        Materials = false,
                                        SubCategories = false
                                    };

                // The defaults are written at once, so the next load finds a file.
                ApplicationData.SerializeXml(CleanSettings, "FamilyPurgeCleanSettings.xml");
            }

            checkBoxFillPatterns.Checked = CleanSettings.FillPatterns;
            checkBoxLinePatterns.Checked = CleanSettings.LinePatterns;
            checkBoxMaterials.Checked = CleanSettings.Materials;
            checkBoxSubCategories.Checked = CleanSettings.SubCategories;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
