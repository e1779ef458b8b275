/*
 * Stores the wall joins settings, a shortening type and a gap distance, in an XML file under
 * application data, and lets the user edit them in a dialog. GetConfiguration reads the file and
 * falls back to defaults, which are both ends and a zero gap. ShowConfigurationForm fills a combo
 * box with the three shortening types and shows the saved gap converted to the project's length
 * units. On OK it converts the typed value back to internal feet and overwrites the file.
 */
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.UnitUtilitiesLD;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.BID.WallJoins.Configuration
{
    public class WallJoinsConfiguration
    {
        /// <summary>
        /// XML Filename
        /// </summary>
        private const string XmlFileName = "WallJoinsConfiguration.xml";
        /// <summary>
        /// Set default constructor values
        /// </summary>
        public WallJoinsConfiguration()
        {
            // These defaults apply both when nothing is saved and when a new instance is built for
            // saving.
            ShorteringType = WallShorteningType.AtBothEnds;
            GapDistanceInFeet = 0;
        }

        /// <summary>
        /// Shortering Type: Both Ends Or Start Point or End Point
        /// </summary>
        public WallShorteningType ShorteringType { get; set; }
        /// <summary>
        /// Gap Distance between two walls
        /// </summary>
        public double GapDistanceInFeet { get; set; }

        /// <summary>
        /// Return saved configuration
        /// </summary>
        /// <returns></returns>
        public static WallJoinsConfiguration GetConfiguration()
        {
            // The "as" cast gives null when the file yields no WallJoinsConfiguration, and that
            // case is replaced by defaults below.
            var res = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;

            if (res == null)
                res = new WallJoinsConfiguration();

            return res;
        }

        /// <summary>
        /// Show "Wall Joins Configuration" Form and get values from it
        /// </summary>
        /// <param name="commandData"></param>
        public static void ShowConfigurationForm(ExternalCommandData commandData, string formCaption = "")
        {
            if (string.IsNullOrWhiteSpace(formCaption))
                formCaption = Localization.GetString("menuItemWallJoinsConfiguration");

            // The form is created with typeof(double) as its value type.
            var frm = new FormGetValueComboBoxEPP(formCaption, typeof(double));

            // ValueMember is the enum column, so SelectedValue is read and set as a
            // WallShorteningType value and not as the display text.
            frm.comboBoxValues.DataSource = GetShorteningTypesDt().DefaultView;
            frm.comboBoxValues.DisplayMember = "Name";
            frm.comboBoxValues.ValueMember = "ShorteningType";
            frm.Width = 300;
            frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            frm.labelValue.Text = Localization.GetString("globalCaptionGapDistance") + ":";
            frm.labelValueSelectComboBox.Text = "";

            // The file is read directly, not through GetConfiguration, so a missing file is
            // handled by the else branch below.
            var config = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;

            // Gets the unit set for length display in the project, so the gap is shown and typed
            // in the same units the user works in.
            var units = commandData.Application.ActiveUIDocument.Document.ProjectUnit.GetFormatOptions(UnitType.UT_Length).Units;
            if (config != null)
            {
                // The stored gap is in feet and is shown rounded to 3 decimals; for example, 0.5
                // ft in a millimetre project is shown as 152.4.
                frm.tbValue.Text = Math.Round(MyUnit.CovertFromAPI(units, config.GapDistanceInFeet), 3).ToString();
                frm.comboBoxValues.SelectedValue = config.ShorteringType;
            }
            else
            {
                frm.tbValue.Text = "0";
                frm.comboBoxValues.SelectedValue = WallShorteningType.AtBothEnds;
            }

            if (frm.ShowDialog() == DialogResult.OK)
            {
                var selectedType = (WallShorteningType)frm.comboBoxValues.SelectedValue;
                double gap = 0;
                // If the text does not parse, TryParse leaves gap at 0, so a zero gap is saved.
                double.TryParse(frm.ReturnValue, out gap);

                var wallJoinsConfiguration = new WallJoinsConfiguration();

                wallJoinsConfiguration.ShorteringType = selectedType;
                // The value is converted from display units back to internal feet before saving;
                // for example, 152.4 mm becomes 0.5 ft.
                wallJoinsConfiguration.GapDistanceInFeet = MyUnit.CovertToAPI(gap, units);

                // A fresh object is written, so the file holds only the two values chosen in the
                // dialog.
                ApplicationData.SerializeXml(wallJoinsConfiguration, XmlFileName);
            }
        }

        /// <summary>
        /// Return a DataTable with WallShorteningType values
        /// </summary>
        /// <returns></returns>
        private static DataTable GetShorteningTypesDt()
        {
            var dt = new DataTable();

            // These column names must match the DisplayMember and ValueMember strings set in
            // ShowConfigurationForm.
            dt.Columns.Add("ShorteningType", typeof(WallShorteningType));
            dt.Columns.Add("Name", typeof(string));

            dt.Rows.Add(WallShorteningType.AtStartPoint, Localization.GetString("globalCaptionStartPoint"));
            dt.Rows.Add(WallShorteningType.AtEndPoint, Localization.GetString("globalCaptionEndPoint"));
            dt.Rows.Add(WallShorteningType.AtBothEnds, Localization.GetString("globalCaptionBothEnds"));

            return dt;
        }
    }
}
