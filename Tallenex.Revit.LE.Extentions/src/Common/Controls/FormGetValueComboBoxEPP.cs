using System;
using System.Globalization;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Asks for a choice from a list and a value typed in a box; OK takes them only when the value
    /// reads as the type given.
    /// </summary>
    public class FormGetValueComboBoxEPP : Form
    {
        public ComboBox comboBoxValues = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        public TextBox tbValue = new TextBox { Dock = DockStyle.Top };
        public Label labelValue = new Label { Dock = DockStyle.Top, AutoSize = true };
        public Label labelValueSelectComboBox = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly Button buttonOK = new Button { Text = "OK", Dock = DockStyle.Bottom };
        private readonly Type valueType;

        /// <summary>
        /// The text of the value box when OK was pressed.
        /// </summary>
        public string ReturnValue { get; private set; }

        public FormGetValueComboBoxEPP(string caption, Type valueType)
        {
            Text = caption;
            this.valueType = valueType;
            Controls.Add(buttonOK);
            Controls.Add(tbValue);
            Controls.Add(labelValue);
            Controls.Add(comboBoxValues);
            Controls.Add(labelValueSelectComboBox);
            AcceptButton = buttonOK;
            buttonOK.Click += (s, e) =>
            {
                try
                {
                    Convert.ChangeType(tbValue.Text, valueType, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    tbValue.Focus();
                    return;
                }
                ReturnValue = tbValue.Text;
                DialogResult = DialogResult.OK;
            };
        }
    }
}
