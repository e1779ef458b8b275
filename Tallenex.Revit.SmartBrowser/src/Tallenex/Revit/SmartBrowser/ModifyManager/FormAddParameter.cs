/*
 * Builds a name box, a type and a group list filled with every value of Revit's ParameterType and
 * BuiltInParameterGroup enums, and an instance check box. The caller sets the mode with
 * InitForParameterAdd or InitForParamerModification before showing; modification fills the fields
 * from the parameter and locks name and type. OK checks the name, builds a ParameterData from the
 * choices and sets DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using LoadFamily;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// A family parameter to add (its name, type, group, and whether it is an instance one), or
    /// to change (the group and instance choice of the parameter given); OK gives it.
    /// </summary>
    public class FormAddParameter : Form
    {
        /// <summary>
        /// Stays null until OK passes the name check; read it after ShowDialog returns OK.
        /// </summary>
        public ParameterData ParameterForCreation;
        public TextBox textBoxName;
        public ComboBox comboBoxParameterType;
        public ComboBox comboBoxParameterGroup;
        public CheckBox checkBoxInstance;
        public Button buttonOK;

        /// <summary>
        /// The keys are the parameter names a new parameter must not reuse.
        /// </summary>
        private readonly Dictionary<string, List<ParameterData>> _existing;

        public FormAddParameter(Dictionary<string, List<ParameterData>> parameterNamesWithAllData, Document document)
        {
            // With a null dictionary no name counts as taken, so any non-empty name passes.
            _existing = parameterNamesWithAllData ?? new Dictionary<string, List<ParameterData>>();
            Name = "FormAddParameter";
            TableLayoutPanel fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            textBoxName = new TextBox { Name = "textBoxName", Width = 220 };
            // SelectedItem is then a boxed enum value, which the casts in buttonOK_Click rely on.
            comboBoxParameterType = new ComboBox { Name = "comboBoxParameterType", DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DataSource = Enum.GetValues(typeof(ParameterType)) };
            comboBoxParameterGroup = new ComboBox { Name = "comboBoxParameterGroup", DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, DataSource = Enum.GetValues(typeof(BuiltInParameterGroup)) };
            checkBoxInstance = new CheckBox { Name = "checkBoxInstance", Text = "Instance", AutoSize = true };
            // Two columns fill row by row, pairing each label with its field; the check box sits
            // alone in the last row.
            fields.Controls.AddRange(new Control[] { new Label { Text = "Name", AutoSize = true }, textBoxName, new Label { Text = "Type", AutoSize = true }, comboBoxParameterType,
                new Label { Text = "Group", AutoSize = true }, comboBoxParameterGroup, checkBoxInstance });
            // OK has no DialogResult of its own, so the form stays open unless buttonOK_Click sets
            // one.
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Dock = DockStyle.Bottom };
            buttonOK.Click += buttonOK_Click;
            Controls.Add(fields);
            Controls.Add(buttonOK);
            ClientSize = new System.Drawing.Size(340, 170);
            AcceptButton = buttonOK;
        }

        public void InitForParameterAdd()
        {
            // Modification disables these two fields, so adding enables them again when the same
            // form is reused.
            textBoxName.Enabled = true;
            comboBoxParameterType.Enabled = true;
        }

        public void InitForParamerModification(ParameterData parameter)
        {
            textBoxName.Text = parameter.ParameterName;
            // The disabled name box also turns off the duplicate check in buttonOK_Click, so a
            // modified parameter keeps its own name.
            textBoxName.Enabled = false;
            comboBoxParameterType.SelectedItem = parameter.BuiltInParameterType;
            comboBoxParameterType.Enabled = false;
            comboBoxParameterGroup.SelectedItem = parameter.BuiltInParamGroup;
            checkBoxInstance.Checked = parameter.ParameterIsInstance;
        }

        /// <summary>A new parameter needs a name the families do not have yet.</summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            string name = textBoxName.Text.Trim();
            // Trim makes a name of only spaces empty, and it is rejected; the taken-name check
            // uses the dictionary's key comparison.
            if (name.Length == 0 || (textBoxName.Enabled && _existing.ContainsKey(name)))
            {
                MessageBox.Show(Tallenex.Mui.Localization.GetString("messageParameterNameExists"), Text);
                return;
            }
            ParameterType type = (ParameterType)comboBoxParameterType.SelectedItem;
            BuiltInParameterGroup group = (BuiltInParameterGroup)comboBoxParameterGroup.SelectedItem;
            // Text or URL stores as String, Integer or YesNo as Integer, and any other type, such
            // as Length, as Double; the unit is left undefined and the group's label comes from
            // LabelUtils.
            ParameterForCreation = new ParameterData(name, type == ParameterType.Text || type == ParameterType.URL ? StorageType.String : type == ParameterType.Integer || type == ParameterType.YesNo ? StorageType.Integer : StorageType.Double,
                DisplayUnitType.DUT_UNDEFINED, type, group, BuiltInParameter.INVALID, LabelUtils.GetLabelFor(group), checkBoxInstance.Checked, false, false);
            // Setting DialogResult closes a form shown with ShowDialog and returns OK to the
            // caller.
            DialogResult = DialogResult.OK;
        }
    }
}
