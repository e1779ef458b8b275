/*
 * Holds the wall-join settings, a wall shortening type and a gap distance kept in feet, and
 * persists them as an XML file through ApplicationData. GetConfiguration reads that file and falls
 * back to the constructor's defaults when nothing usable is read. ShowConfigurationForm fills a
 * combo-box dialog from GetShorteningTypesDt and shows the stored gap in the active document's
 * length display units. On OK it converts the entry back and writes a new configuration over the
 * file, so later GetConfiguration calls see what the dialog last saved.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins.Configuration
{
    public class WallJoinsConfiguration
    {
        /// <summary>
        /// Shared by the read and write calls so both address the same file.
        /// </summary>
        private const String XmlFileName = "WallJoinsConfiguration.xml";

        public WallShorteningType ShorteringType { get; set; }
        /// <summary>
        /// Kept in Revit's internal length unit; the dialog converts it to and from the document's
        /// display units.
        /// </summary>
        public double GapDistanceInFeet { get; set; }

        /// <summary>
        /// These defaults also apply whenever the XML file cannot be read.
        /// </summary>
        public WallJoinsConfiguration()
        {
            ShorteringType = WallShorteningType.AtBothEnds;
            GapDistanceInFeet = 0;
        }

        static public WallJoinsConfiguration GetConfiguration()
        {
            // The 'as' cast gives null both when nothing is read and when the result is of another
            // type, and the check below covers both.
            var configuration = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;
            if (configuration == null)
            { configuration = new WallJoinsConfiguration(); }
            return configuration;
        }

        static public void ShowConfigurationForm(ExternalCommandData commandData, String formCaption = "")
        {
            if (String.IsNullOrWhiteSpace(formCaption))
                formCaption = Localization.GetString("menuItemWallJoinsConfiguration"); ;
            var frm = new FormGetValueComboBoxEPP(formCaption, typeof(double));
            // The combo box is bound to the enum values, so SelectedValue is a WallShorteningType
            // rather than the localized text.
            frm.comboBoxValues.DataSource=GetShorteningTypesDt().DefaultView;
            frm.comboBoxValues.DisplayMember = "Name";
            frm.comboBoxValues.ValueMember = "ShorteningType";
            frm.Width = 300;
            frm.FormBorderStyle = FormBorderStyle.FixedSingle;
            frm.labelValue.Text = Localization.GetString("globalCaptionGapDistance") + ":";
            frm.labelValueSelectComboBox.Text = "";
            WallJoinsConfiguration configuration = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;
            // Needs an open active document, because the gap is shown and read in its length
            // display units.
            var formatOptions = commandData.Application.ActiveUIDocument.Document.GetUnits().GetFormatOptions(UnitType.UT_Length);
            if (configuration != null)
            {
                // The stored feet value is converted to display units and rounded to three
                // decimals, e.g. 12.34567 is shown as 12.346.
                frm.tbValue.Text = Math.Round(MyUnit.CovertFromAPI(formatOptions.DisplayUnits, configuration.GapDistanceInFeet), 3).ToString();
                // Selects the row whose ShorteningType column equals the stored enum value.
                frm.comboBoxValues.SelectedValue = configuration.ShorteringType;
            }
            else
            {
                frm.tbValue.Text = "0";
                frm.comboBoxValues.SelectedValue = WallShorteningType.AtBothEnds;
            }
            // Cancelling leaves the saved file unchanged.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                WallShorteningType wallShorteningType = (WallShorteningType)frm.comboBoxValues.SelectedValue;
                double value = 0;
                // Text that does not parse leaves value at 0, so an invalid entry saves a zero
                // gap; parsing uses the current culture.
                Double.TryParse(frm.ReturnValue, out value);
                var newConfiguration = new WallJoinsConfiguration();
                newConfiguration.ShorteringType = wallShorteningType;
                // The entry is converted back from display units so GapDistanceInFeet stays in
                // feet on disk.
                newConfiguration.GapDistanceInFeet = MyUnit.CovertToAPI(value, formatOptions.DisplayUnits);
                ApplicationData.SerializeXml(newConfiguration, XmlFileName);
            }
        }

        /// <summary>
        /// Builds the combo source: the value column holds the enum and the display column holds
        /// localized captions, listed start, end, both.
        /// </summary>
        private static DataTable GetShorteningTypesDt()
        {
            var dt = new DataTable();
            dt.Columns.Add("ShorteningType", typeof(WallShorteningType));
            dt.Columns.Add("Name", typeof(String));
            dt.Rows.Add(WallShorteningType.AtStartPoint, Localization.GetString("globalCaptionStartPoint"));
            dt.Rows.Add(WallShorteningType.AtEndPoint, Localization.GetString("globalCaptionEndPoint"));
            dt.Rows.Add(WallShorteningType.AtBothEnds, Localization.GetString("globalCaptionBothEnds"));
            return dt;
        }
    }
}
