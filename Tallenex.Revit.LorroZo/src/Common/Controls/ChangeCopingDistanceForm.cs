/*
 * Dialog for editing coping distance settings held in a dictionary the caller passes in. On Load
 * it maps parameter keys to controls and fills them through FormConfiguration.SetControlValues. OK
 * checks both distance boxes and, only if they pass, copies the control values back into m_params
 * and closes with DialogResult.OK. The validation bounds are converted into the unit system named
 * in m_config, so the two-argument constructor must be used before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Tallenex.Mui;
using Tallenex.Gui;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.UnitUtilitiesLD;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class ChangeCopingDistanceForm : Form, Tallenex.Revit.LorroZo.Utilities.F1Help
    {
        /// <summary>
        /// Shared with the caller. It is read on Load and written back only on a valid OK.
        /// </summary>
        public Dictionary<string, Object> m_params;
        /// <summary>
        /// Maps each parameter key to the control that shows it. It is built in Load, so it stays
        /// null until the form has loaded.
        /// </summary>
        private Dictionary<string, Control> m_paramsCorrelation;
        private Dictionary<string, Object> m_config;

        public ChangeCopingDistanceForm()
        {

            InitializeComponent();

            // Localization and the F1 help hook are skipped in the designer.
            if (!this.DesignMode)
            {
                Tallenex.Mui.Localization.SetControlsText(this);
                this.HelpRequested += new HelpEventHandler(this.OpenHelp);
            }
        }

        public ChangeCopingDistanceForm(Dictionary<string, Object> paramsDictionary, Dictionary<string, Object> config) : this()
        {
            m_params = paramsDictionary;
            m_config = config;
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            // On failure the dialog stays open and m_params is left unchanged.
            if (!CheckFields(true))
            {
                return;
            }

            FormConfiguration.GetControlValues(ref m_params, m_paramsCorrelation);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        private bool CheckFields(bool showError)
        {
            bool areValidFields = true;

            // Uses &= rather than && so the To box is still checked, and can report its own error,
            // when the From box fails.
            areValidFields &= CheckField(this.TextBoxCopingDistanceFrom, showError, false);
            areValidFields &= CheckField(this.TextBoxCopingDistanceTo, showError, false);

            return areValidFields;
        }
        private bool CheckField(System.Windows.Forms.TextBox ctrl, bool showError, bool forCalc)
        {
            forCalc = false;

            // A hidden box counts as valid.
            if (!ctrl.Visible)
            {
                return true;
            }

            // showError decides the message flag: TriState.True when it is set, otherwise
            // UseDefault.
            TriState msgBoxVal = TriState.UseDefault;
            if (forCalc)
            {
                msgBoxVal = TriState.False;
            }
            if (showError)
            {
                msgBoxVal = TriState.True;
            }

            int maxVal = 2;

            switch (ctrl.Name)
            {
                case "TextBoxCopingDistanceFrom":
                case "TextBoxCopingDistanceTo":
                    // Both boxes share one range, 0 to 500 meters, converted with m_config["Unit
                    // System"] and rounded; with a conversion factor of 1 the range is 0 to 500.
                    return MyGUI.CheckNumber(ref ctrl, System.Math.Round(MyUnit.MetersToUserUnits(0, (string)m_config["Unit System"])), System.Math.Round(MyUnit.MetersToUserUnits(500, (string)m_config["Unit System"])), msgBoxVal, maxVal);
                default:
                    // Any other control name shows a message box and yields false.
                    Interaction.MsgBox("Error: CheckField: field '" + ctrl.Name + "' not supported", MsgBoxStyle.Exclamation, "CheckFieldError");
                    break;
            }

            return false;
        }

        private void RefreshTextBoxes()
        {
            // Only the From box follows the All distances check box; the To box stays editable.
            MyGUI.ReadOnlyField(ref this.TextBoxCopingDistanceFrom, checkBoxAll.Checked);
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void TextBoxCopingDistanceFrom_Leave(object sender, EventArgs e)
        {
            // Leaving a box rechecks it without forcing the error message, and the result is
            // discarded.
            CheckField(this.TextBoxCopingDistanceFrom, false, false);
        }

        private void TextBoxCopingDistanceTo_Leave(object sender, EventArgs e)
        {
            CheckField(this.TextBoxCopingDistanceTo, false, false);
        }

        private void CheckBoxAll_CheckedChanged(object sender, EventArgs e)
        {
            RefreshTextBoxes();
        }

        private void ChangeCopingDistance_Load(object sender, EventArgs e)
        {
            m_paramsCorrelation = new Dictionary<string, Control>();

            m_paramsCorrelation["CopingDistanceFrom"] = TextBoxCopingDistanceFrom;
            m_paramsCorrelation["CopingDistanceTo"] = TextBoxCopingDistanceTo;

            m_paramsCorrelation["CopingDistanceAll"] = checkBoxAll;

            m_paramsCorrelation["CopingInAllProject"] = radioButtonInAllProject;
            m_paramsCorrelation["CopingInSelectedElements"] = radioButtonInSelectedElements;

            // Controls are filled before validation so the check runs on the loaded values.
            FormConfiguration.SetControlValues(m_params, m_paramsCorrelation);

            CheckFields(false);
        }

        public void OpenHelp(System.Object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
    }
}
