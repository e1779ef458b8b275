/*
 * A WinForms dialog that shows a RuleParameterSet as a grid, one row per parameter, and lets the
 * user edit the Value column. The parameter constructor builds a DataTable from the set with
 * ToDataTable, binds it, hides the Name and RuleParameter columns and makes only Value editable.
 * The Load handler then swaps Value cells for check boxes or list cells by each parameter's
 * settings, and styles read-only and separator rows. OK copies the table back with Refresh and
 * saves the set when it has a serialization name. The parameterless constructor alone leaves
 * ParameterSet null, which the Load handler then dereferences.
 */
using System;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// F1Help is met through OpenHelp, which the constructor attaches to HelpRequested so the F1
    /// key opens the help.
    /// </summary>
    public class FormRuleParameters : Form, Utilities.F1Help
    {
        /// <summary>
        /// Nothing in this class assigns components, so the null check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        internal System.Windows.Forms.TableLayoutPanel tlpCommands;
        internal System.Windows.Forms.Button buttonOK;
        internal System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.DataGridView dgData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is built here inside BeginInit/SuspendLayout pairs, and the Click and Load
        /// handlers are attached by method name, so renaming a handler must be matched here.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgData = new System.Windows.Forms.DataGridView();
            this.tlpCommands = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgData)).BeginInit();
            this.tlpCommands.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgData
            // 
            this.dgData.AllowUserToAddRows = false;
            this.dgData.AllowUserToDeleteRows = false;
            this.dgData.AllowUserToResizeRows = false;
            this.dgData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgData.Location = new System.Drawing.Point(12, 12);
            this.dgData.Name = "dgData";
            this.dgData.RowHeadersVisible = false;
            this.dgData.Size = new System.Drawing.Size(353, 278);
            this.dgData.TabIndex = 1;
            // 
            // tlpCommands
            // 
            this.tlpCommands.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpCommands.AutoSize = true;
            this.tlpCommands.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpCommands.ColumnCount = 2;
            this.tlpCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpCommands.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpCommands.Controls.Add(this.buttonOK, 0, 0);
            this.tlpCommands.Controls.Add(this.buttonCancel, 1, 0);
            this.tlpCommands.Location = new System.Drawing.Point(233, 296);
            this.tlpCommands.Name = "tlpCommands";
            this.tlpCommands.RowCount = 1;
            this.tlpCommands.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpCommands.Size = new System.Drawing.Size(132, 29);
            this.tlpCommands.TabIndex = 5;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(69, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // FormRuleParameters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(377, 337);
            this.Controls.Add(this.tlpCommands);
            this.Controls.Add(this.dgData);
            this.Name = "FormRuleParameters";
            this.ShowIcon = false;
            this.Text = "FormRuleParameters";
            this.Load += new System.EventHandler(this.FormRuleParameters_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgData)).EndInit();
            this.tlpCommands.ResumeLayout(false);
            this.tlpCommands.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public FormRuleParameters()
        {
            InitializeComponent();

            // When the designer hosts the form, localization and the help hook are skipped.
            if (!DesignMode)
            {
                Mui.Localization.SetControlsText(this);

                HelpRequested += new HelpEventHandler(OpenHelp);
            }
        }

        /// <summary>
        /// The table the grid is bound to; edits land here, and the OK handler hands it to Refresh.
        /// </summary>
        DataTable _data;

        /// <summary>
        /// Defaults to null and is passed unchanged to both ToDataTable and Refresh.
        /// </summary>
        Autodesk.Revit.DB.Document _document;


        /// <summary>
        /// The table built by ToDataTable must have Name, RuleParameter, Caption and Value columns,
        /// or the column lookups below throw.
        /// </summary>
        public FormRuleParameters(RuleParameterSet oParameterSet, string formText, bool columnHeadersVisible, Autodesk.Revit.DB.Document document = null)
            : this()
        {
            _document = document;
            ParameterSet = oParameterSet;

            _data = ParameterSet.ToDataTable(_document);

            // Binding creates the grid columns from the table's columns, so the lookups by name
            // below need this line first.
            dgData.DataSource = _data;

            dgData.Columns["Name"].Visible = false;
            dgData.Columns["Name"].ReadOnly = true;


            dgData.Columns["RuleParameter"].Visible = false;
            dgData.Columns["RuleParameter"].ReadOnly = true;

            dgData.Columns["Caption"].ReadOnly = true;

            dgData.Columns["Value"].ReadOnly = false;

            // Without headers the grid shows only caption and value cells side by side.
            dgData.ColumnHeadersVisible = columnHeadersVisible;


            // A width of 10 or less keeps the designer width, so an unset width of 0 cannot
            // collapse the column.
            if (oParameterSet.CaptionWidth > 10)
            {
                dgData.Columns["Caption"].Width = oParameterSet.CaptionWidth;
            }

            if (oParameterSet.ValueWidth > 10)
            {
                dgData.Columns["Value"].Width = oParameterSet.ValueWidth;
            }


            // A null formText keeps the designer text, which the parameterless constructor has
            // already localized.
            if (formText != null) this.Text = formText;
        }               

        /// <summary>
        /// Refresh is not called here, so the set is neither updated from the table nor saved.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Edited grid values are copied back into the set before it is saved, so the saved
            // file holds the new values.
            ParameterSet.Refresh(_data, _document);


            // With no serialization name, the edits stay only in the in-memory set and nothing is
            // written.
            if (ParameterSet.SerializationName != null && !string.IsNullOrEmpty(ParameterSet.SerializationName))
            {
                ParameterSet.Serialize(ParameterSet.SerializationName);
            }

            // ShowDialog returns OK, so the caller can tell the edits were accepted and saved.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region F1Help Members
        /// <summary>
        /// The sender and event arguments are ignored; every help request opens the same help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }


        /// <summary>
        /// Stays null unless the parameter constructor sets it.
        /// </summary>
        public RuleParameterSet ParameterSet;
        #endregion

        protected bool _isLoaded = false;



        /// <summary>
        /// Grid row i is taken to be RuleParameters[i], so ToDataTable must keep the parameter
        /// order and one row per parameter.
        /// </summary>
        private void FormRuleParameters_Load(object sender, EventArgs e)
        {
            #region work with cell disabling
            if (dgData.Rows.Count > 0)
            {
                try
                {
                    // This starts focus on the first Value cell. Any failure is ignored, and the
                    // grid keeps its default current cell.
                    dgData.CurrentCell = dgData.Rows[0].Cells["Value"];
                }
                catch { }
            }

            // Rows[index] throws if the grid has fewer rows than the list has parameters.
            for (int index = 0; index <= ParameterSet.RuleParameters.Count - 1; ++index)
            {
                // A bool type wins over KeyValues and DataSource, so such a row always gets a
                // check box.
                if (ParameterSet.RuleParameters[index].DataType != null && ParameterSet.RuleParameters[index].DataType.Equals(typeof(bool)))
                {
                    dgData.Rows[index].Cells["Value"] = new DataGridViewCheckBoxCell();

                }
                else if (ParameterSet.RuleParameters[index].KeyValues != null)
                {
                    // An empty KeyValues list leaves a plain text cell and also skips the
                    // DataSource branch.
                    if (ParameterSet.RuleParameters[index].KeyValues.Count > 0)
                    {
                        DataGridViewCell cell = dgData.Rows[index].Cells["Value"];
                        // The current cell goes in by ref and may come back as a different cell
                        // type, so it is put back into the row under the same column.
                        ParameterSet.RuleParameters[index].SetDataSource(ref cell);
                        dgData.Rows[index].Cells["Value"] = cell;
                    }
                }
                else if (ParameterSet.RuleParameters[index].DataSource != null)
                {
                    DataGridViewCell cell = dgData.Rows[index].Cells["Value"];
                    // Same swap as above, but the list comes from the parameter's DataSource
                    // through SetDataSource1.
                    ParameterSet.RuleParameters[index].SetDataSource1(ref cell);
                    dgData.Rows[index].Cells["Value"] = cell;

                    try
                    {
                        // An empty value takes the first row of the source's default view; an
                        // empty view throws here and the cell stays empty.
                        if (dgData.Rows[index].Cells["Value"].Value is DBNull)
                        {
                            // The value is read from the column named by ValueName in the first
                            // row of the sorted and filtered view, not the raw table.
                            dgData.Rows[index].Cells["Value"].Value = ParameterSet.RuleParameters[index].DataSource.DataTable.DefaultView[0][ParameterSet.RuleParameters[index].DataSource.ValueName];

                        }
                    }
                    catch { }


                }


                // Separator styling applies only to read-only rows.
                if (ParameterSet.RuleParameters[index].ReadOnly)
                {
                    // The row is locked as a whole, and its style depends on whether it is a
                    // separator.
                    dgData.Rows[index].ReadOnly = true;
                    if (ParameterSet.RuleParameters[index].Separtator)
                    {
                        DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();

                        cellStyle.BackColor = System.Drawing.Color.LightGray;

                        cellStyle.SelectionBackColor = System.Drawing.Color.LightGray;
                        cellStyle.SelectionForeColor = System.Drawing.Color.Black;

                        // The bold font is derived from the grid's own font, so size and family
                        // follow the grid.
                        cellStyle.Font = new System.Drawing.Font(dgData.Font, System.Drawing.FontStyle.Bold);
                        dgData.Rows[index].DefaultCellStyle = cellStyle;
                    }
                    else
                    {
                        // A non-separator read-only row just gets grey text on the default
                        // background.
                        DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
                        cellStyle.ForeColor = System.Drawing.Color.Gray;
                        dgData.Rows[index].DefaultCellStyle = cellStyle;
                    }

                    // Each cell is also flagged read-only, not just the row.
                    foreach (DataGridViewCell dgvCell in dgData.Rows[index].Cells)
                    {
                        dgvCell.ReadOnly = true;
                    }
                }

                // A null, empty or whitespace description leaves every cell in the row without a
                // tooltip.
                if (!string.IsNullOrWhiteSpace(ParameterSet.RuleParameters[index].ToolTipDescription))
                {
                    foreach (DataGridViewCell dgvCell in dgData.Rows[index].Cells)
                    {
                        // Tooltips go only on visible columns, so hidden Name and RuleParameter
                        // cells get none.
                        if (dgvCell.OwningColumn.Visible)
                        {
                            dgvCell.ToolTipText = ParameterSet.RuleParameters[index].ToolTipDescription;
                        }
                    }
                }
            }
            #endregion

            // The form is placed by the mouse position after the grid is set up and before it is
            // first shown.
            MyGUI.SetFormLocationByMouse(this);

            // This is set last, so it reads true only once all cell replacement and styling is
            // done.
            _isLoaded = true;
        }

    }
}
