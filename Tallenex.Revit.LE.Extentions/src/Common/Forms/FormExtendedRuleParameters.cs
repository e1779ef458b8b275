using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// Edits a set of rule parameters in a grid of captions and values, with OK, Apply (the
    /// caller applies the values while the form stays open) and Cancel. OK takes the values only
    /// when the rule check accepts each number.
    /// </summary>
    public class FormExtendedRuleParameters : Form
    {
        public DataGridView dgData = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };
        public Button buttonApply = new Button { Text = "Apply", AutoSize = true };
        private readonly Button buttonOK = new Button { Text = "OK", AutoSize = true };
        private readonly Button buttonCancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
        private readonly Autodesk.Revit.DB.Document _document;
        private readonly Func<string, double, bool> _checkRule;
        private DataTable _data;

        public RuleParameterSet ParameterSet;
        public FormExitCodes ExitCode = FormExitCodes.Undefined;
        public bool applyPerformed;
        /// <summary>Opens the form where the mouse is.</summary>
        public bool LocateOnMousePoint;
        /// <summary>A click in the grid (the sender is the grid).</summary>
        public event DataGridViewCellEventHandler ExternalCellClickEventHandler;
        /// <summary>Checks the set on OK (the sender is the set); cancelling keeps the form open.</summary>
        public event System.ComponentModel.CancelEventHandler ExternalFormValidator;

        public FormExtendedRuleParameters(RuleParameterSet parameterSet, string formText, bool columnHeadersVisible, Autodesk.Revit.DB.Document document)
            : this(parameterSet, formText, columnHeadersVisible, document, null, VirtualGridType.Return, null)
        {
        }

        /// <summary>
        /// The grid type and manager are those of the virtual grid whose settings are edited.
        /// </summary>
        public FormExtendedRuleParameters(RuleParameterSet parameterSet, string formText, bool columnHeadersVisible, Autodesk.Revit.DB.Document document,
            Func<string, double, bool> checkRule, VirtualGridType gridType, IVirtualGridManager vgManager)
        {
            _document = document;
            _checkRule = checkRule;
            Text = formText;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK, buttonApply });
            Controls.Add(dgData);
            Controls.Add(buttons);
            CancelButton = buttonCancel;
            dgData.ColumnHeadersVisible = columnHeadersVisible;
            buttonOK.Click += ButtonOK_Click;
            dgData.CellClick += (s, e) => ExternalCellClickEventHandler?.Invoke(dgData, e);
            BindData(parameterSet);
            InitalizeGridLook();
        }

        /// <summary>
        /// Only OK and Cancel are offered.
        /// </summary>
        public void HideButtons()
        {
            buttonApply.Visible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (LocateOnMousePoint)
            {
                StartPosition = FormStartPosition.Manual;
                Location = Cursor.Position;
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Shows the set's parameters in the grid.
        /// </summary>
        public void BindData(RuleParameterSet parameterSet)
        {
            ParameterSet = parameterSet;
            _data = ParameterSet.ToDataTable(_document);
            dgData.DataSource = _data;
        }

        /// <summary>
        /// Only the captions and the values are shown, the captions not editable, the values of
        /// read-only parameters neither.
        /// </summary>
        public void InitalizeGridLook()
        {
            if (dgData.Columns.Count == 0)
                return;
            dgData.Columns["Name"].Visible = false;
            dgData.Columns["RuleParameter"].Visible = false;
            dgData.Columns["Caption"].ReadOnly = true;
            if (ParameterSet.CaptionWidth > 10)
                dgData.Columns["Caption"].Width = ParameterSet.CaptionWidth;
            if (ParameterSet.ValueWidth > 10)
                dgData.Columns["Value"].Width = ParameterSet.ValueWidth;
            foreach (DataGridViewRow row in dgData.Rows)
                row.Cells["Value"].ReadOnly = (row.Cells["RuleParameter"].Value as RuleParameter)?.ReadOnly == true;
        }

        /// <summary>
        /// Copies the grid's values into the set.
        /// </summary>
        public void RefreshParameterSet()
        {
            dgData.EndEdit();
            ParameterSet.Refresh(_data, _document);
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            dgData.EndEdit();
            if (_checkRule != null)
            {
                foreach (DataRow row in _data.Rows)
                {
                    RuleParameter rp = row["RuleParameter"] as RuleParameter;
                    if (rp != null && !rp.ReadOnly && double.TryParse(Convert.ToString(row["Value"]), NumberStyles.Float, CultureInfo.CurrentCulture, out double value)
                        && !_checkRule(rp.Name, value))
                        return;
                }
            }
            RefreshParameterSet();
            System.ComponentModel.CancelEventArgs check = new System.ComponentModel.CancelEventArgs();
            ExternalFormValidator?.Invoke(ParameterSet, check);
            if (check.Cancel)
                return;
            ExitCode = FormExitCodes.Ok;
            DialogResult = DialogResult.OK;
        }
    }
}
