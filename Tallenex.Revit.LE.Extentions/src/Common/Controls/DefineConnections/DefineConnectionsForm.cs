/*
 * Builds a small dialog entirely in code. The combo is bound to key/value pairs, so SelectedValue
 * gives a SetLoad key while the user sees a localized caption; the caller reads it and the
 * checkbox after OK. Neither button has a click handler: their DialogResult values close the form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DefineConnections
{
    /// <summary>
    /// Asks how framing members are connected: at which end (cbAccordingTo: "Start", "End" or
    /// "Both") and whether the members work together there (a rigid connection).
    /// </summary>
    public class DefineConnectionsForm : Form
    {
        public ComboBox cbAccordingTo;
        public CheckBox checkBoxGoodCooperation;
        public Button buttonOK;
        public Button buttonCancel;

        public DefineConnectionsForm(string caption)
        {
            // DropDownList keeps the user from typing a value that is not one of the three keys.
            cbAccordingTo = new ComboBox { Name = "cbAccordingTo", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            // Value and Key are the KeyValuePair property names; they are set before DataSource so
            // the binding uses them at once.
            cbAccordingTo.DisplayMember = "Value";
            cbAccordingTo.ValueMember = "Key";
            // Both is listed first, so it is the item selected once the combo binds.
            cbAccordingTo.DataSource = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(SetLoad.Both, Localization.GetString("globalCaptionBoth")),
                new KeyValuePair<string, string>(SetLoad.Start, Localization.GetString("globalCaptionStart")),
                new KeyValuePair<string, string>(SetLoad.End, Localization.GetString("globalCaptionEnd"))
            };
            checkBoxGoodCooperation = new CheckBox { Name = "checkBoxGoodCooperation", Text = Localization.GetString("checkBoxGoodCooperation"), AutoSize = true };
            // With AcceptButton set as well, Enter or a click closes the form with OK.
            buttonOK = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), DialogResult = DialogResult.OK };
            buttonCancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.AddRange(new Control[] { cbAccordingTo, checkBoxGoodCooperation });
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            Text = caption;
            Name = "DefineConnectionsForm";
            ClientSize = new Size(260, 120);
            // CenterParent takes effect when the form is shown with an owner.
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.Add(panel);
            Controls.Add(buttons);
        }
    }
}
