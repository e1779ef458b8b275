/*
 * Edits one rule parameter set in a grid bound to a DataTable built from that set, with an
 * optional group picture and an optional element-type preview. Init binds the table and sizes the
 * parts, and SetData then hides rows and swaps Value cells by row position. From then on, grid
 * events update the preview, open the selection dialog for DataSet sources and forward validation.
 * RefreshParameterSet and GetRuleParameterSet copy the edited cell values back into the same
 * RuleParameter objects, converting unit numbers with the Revit document. Throughout, grid row i
 * is assumed to hold RuleParameters[i].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Properties;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// Shows one RuleParameterSet as a two-column grid of captions and values, with an optional
    /// group picture on the left and a preview picture on the right. Call Init, then SetData.
    /// GetRuleParameterSet writes the edited values back into the same set.
    /// </summary>
    public class RuleParameterSetControl : UserControl
    {
        /// <summary>
        /// Forwarded from dataGrid_CellValidating only after SetData has set _isLoaded, so
        /// validation raised while the grid is being filled never reaches it.
        /// </summary>
        public DataGridViewCellValidatingEventHandler ExternalCellValidating;
        /// <summary>
        /// When null, double-clicking the group picture opens the built-in image dialog instead.
        /// </summary>
        public EventHandler ExternalGroupImageDoubleClick;
        public EventHandler ExternalVisualizationDoubleClick;
        /// <summary>
        /// Assigned in Init and read by every handler and by the write-back, so Init must run
        /// before the grid raises events that need it.
        /// </summary>
        public RuleParameterSet _parameterSet;
        /// <summary>
        /// Passed unchanged to the FormShowImages constructor. Nothing in this control changes it
        /// from false.
        /// </summary>
        public bool _showText = false;
        /// <summary>
        /// Set to true only at the end of SetData and never reset here.
        /// </summary>
        protected bool _isLoaded;

        private IContainer components;
        public PictureBox pictureBoxVisualization;
        public PictureBox pictureBoxGroupImage;
        public DataGridView dataGrid;
        private GroupBox groupBoxData;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;

        public RuleParameterSetControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bound as the grid's source, so it must provide the Name, RuleParameter, Caption and
        /// Value columns that Init looks up by name.
        /// </summary>
        private DataTable _data;







        /// <summary>
        /// The grid width is changed relative to its current width, so each call adds or subtracts
        /// the picture widths again.
        /// </summary>
        public void Init(RuleParameterSet parameterSet)
        {
            _parameterSet = parameterSet;
            groupBoxData.Text = parameterSet.Caption;
            _data = _parameterSet.ToDataTable(null);
            // Clearing the source first makes the grid rebuild its columns when Init is called
            // again with a new table.
            dataGrid.DataSource = null;
            dataGrid.DataSource = _data;
            // The write-back matches rows by the Name of the stored RuleParameter object, not by
            // this column.
            dataGrid.Columns["Name"].Visible = false;
            dataGrid.Columns["Name"].ReadOnly = true;
            // This hidden column holds each row's RuleParameter object. The click, preview and
            // write-back code read it from here.
            dataGrid.Columns["RuleParameter"].Visible = false;
            dataGrid.Columns["RuleParameter"].ReadOnly = true;
            // Value is the only editable column, so every user edit lands there.
            dataGrid.Columns["Caption"].ReadOnly = true;
            dataGrid.Columns["Value"].ReadOnly = false;
            dataGrid.ColumnHeadersVisible = false;
            dataGrid.RowHeadersVisible = false;

            // A width of 10 or less keeps the grid's default width for the column.
            if (_parameterSet.CaptionWidth > 10)
                dataGrid.Columns["Caption"].Width = _parameterSet.CaptionWidth;

            if (_parameterSet.ValueWidth > 10)
                dataGrid.Columns["Value"].Width = _parameterSet.ValueWidth;

            // A null Resource also leaves the group picture without a dialog source, so it is
            // hidden rather than left clickable.
            if (_parameterSet.Resource == null)
            {
                // When there is no group image, the grid takes over the hidden picture box's
                // width.
                dataGrid.Width += pictureBoxGroupImage.Width;
                pictureBoxGroupImage.Visible = false;
            }
            else
                pictureBoxGroupImage.Image = _parameterSet.Resource.GetImageDefault();


            // With no VisualisationSize the preview stays hidden, and RefreshVisualisation never
            // draws into it.
            if (_parameterSet.VisualisationSize == null)
            {
                dataGrid.Width += pictureBoxVisualization.Width;
                pictureBoxVisualization.Visible = false;
            }
            else
            {
                pictureBoxVisualization.Visible = true;
                int wOld = pictureBoxVisualization.Width;
                // The preview takes the set's requested size, and the layout column for it is
                // auto-sized.
                pictureBoxVisualization.Size = new Size(_parameterSet.VisualisationSize.Width, _parameterSet.VisualisationSize.Height);
                // The grid absorbs the change in width. For example, going from 85 to 120 wide
                // shrinks the grid by 35.
                dataGrid.Width += wOld - pictureBoxVisualization.Width;
            }

        }



        /// <summary>
        /// Public so a host can call or rewire it. It needs Resource to be set, or the dialog
        /// construction throws.
        /// </summary>
        public void PictureBoxGroupImage_DoubleClick(object sender, EventArgs e)
        {
            // An external handler replaces the built-in image dialog entirely.
            if (this.ExternalGroupImageDoubleClick != null)
            {
                ExternalGroupImageDoubleClick(sender, e);
                return;
            }

            // The sort list and the current Resource.Value are passed so the dialog can order the
            // images and mark the present choice.
            List<string> PictureSort = _parameterSet.GetPictureSort();
            FormShowImages FormShowImages = new FormShowImages(_parameterSet.Resource.Resource, pictureBoxGroupImage.Size, _parameterSet.Resource.Value, _showText, PictureSort);
            // FindForm returns null when the control is not on a form, so the control must be
            // placed on one before this runs.
            FormShowImages.Text = FindForm().Text;
            // The dialog always opens at a fixed 552 by 434, whatever size the host form has.
            FormShowImages.Width = 552;
            FormShowImages.Height = 434;
            FormShowImages.ShowDialog();
            if (FormShowImages.DialogResult == DialogResult.OK)
            {
                // The image key of the chosen item becomes the group's value.
                _parameterSet.Resource.Value = FormShowImages.ListViewImages.SelectedItems[0].ImageKey;
                // The picture shows the dialog's own image, not one reloaded from the new key.
                pictureBoxGroupImage.Image = FormShowImages.GetImage();
            }
        }



        /// <summary>
        /// Rows are addressed by position, so grid row i must belong to RuleParameters[i]. Value
        /// cells are swapped for checkbox or list cells according to each parameter's type.
        /// </summary>
        public void SetData()
        {
            // With no rows there is nothing to move the current cell to.
            if (dataGrid.Rows.Count > 0)
            {
                // If every parameter is hidden, FindIndex returns -1 and Rows[-1] throws, which is
                // then ignored.
                try
                {
                    // The current row of the bound grid cannot be hidden, so the current cell
                    // goes to the first row shown. A failure to move it is ignored.
                    dataGrid.CurrentCell = dataGrid.Rows[_parameterSet.RuleParameters.FindIndex(p => !p.Hidden)].Cells["Value"];
                }
                catch
                {
                }
            }


            // Expects at least as many grid rows as parameters. A missing row throws here and is
            // not caught.
            for (int i = 0; i <= _parameterSet.RuleParameters.Count - 1; i++)
            {
                RuleParameter ruleParameter = _parameterSet.RuleParameters[i];
                if (ruleParameter.Hidden)
                {
                    // Hidden rows stay in the grid so that row positions still match parameter
                    // positions.
                    this.dataGrid.Rows[i].Visible = false;
                }

                // A bool parameter gets a checkbox cell even if it also has KeyValues or a
                // DataSource, because this branch is tested first.
                if (ruleParameter.DataType != null && ruleParameter.DataType.Equals(typeof (bool)))
                {
                    dataGrid.Rows[i].Cells["Value"] = new DataGridViewCheckBoxCell();
                }
                else if (ruleParameter.KeyValues != null && ruleParameter.KeyValues.Count > 0)
                {
                    // The cell is passed by ref so SetDataSource can replace it, and the result is
                    // put back into the row.
                    DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
                    ruleParameter.SetDataSource(ref cell);
                    dataGrid.Rows[i].Cells["Value"] = cell;
                }
                else if (ruleParameter.DataSource != null)
                {
                    // A DataSource with an empty KeyValues list falls through to here. With a
                    // non-empty list, KeyValues wins.
                    if (ruleParameter.DataSource.DataSourceType == DataSourceDataType.DataSet)
                    {
                        DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
                        // A DataSet source keeps its cell. Its value is picked through the
                        // multi-selection dialog in dataGrid_CellClick.
                        ruleParameter.SetDataSource2(ref cell);

                    }
                    else
                    {
                        // Unlike the DataSet case, the cell from SetDataSource1 replaces the one
                        // in the row.
                        DataGridViewCell cell = dataGrid.Rows[i].Cells["Value"];
                        ruleParameter.SetDataSource1(ref cell);
                        dataGrid.Rows[i].Cells["Value"] = cell;
                        try
                        {
                            // The stored value's display name wins. An empty cell falls back to
                            // the first row of the source's default view. Any failure here leaves
                            // the cell as it is.
                            string name = ruleParameter.DataSource.GetValueByDisplayName();
                            if (!string.IsNullOrEmpty(name))
                            {
                                dataGrid.Rows[i].Cells["Value"].Value = name;
                            }
                            else if (this.dataGrid.Rows[i].Cells["Value"].Value is DBNull)
                            {
                                // DefaultView[0] throws on an empty table, and the catch below
                                // then leaves the cell as DBNull.
                                dataGrid.Rows[i].Cells["Value"].Value = ruleParameter.DataSource.DataTable.DefaultView[0][ruleParameter.DataSource.ValueName];
                            }

                        }
                        catch
                        {

                        }
                    }
                }
            }
            // Validation is forwarded only from this point on.
            _isLoaded = true;
        }

        private void pictureBoxGroupImage_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The row comes from the grid's current cell, not from the event's row index.
        /// </summary>
        private void dataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The shared combo-box click handling runs first for every click, whatever the
                // parameter's source.
                FormsUtilities.DataGridViewComboBox_CellClick(sender, e);
                RuleParameter ruleParameter = this.dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                if (ruleParameter != null)
                    if (ruleParameter.DataSource != null)
                        if (ruleParameter.DataSource.DataSourceType == DataSourceDataType.DataSet)
                        {
                            // The DataSet goes in by reference, and the dialog fills the table
                            // named Selected_TableName, which is read back below.
                            SelectForm selectForm = new SelectForm(ref ruleParameter.DataSource.DataSet, ruleParameter.DataSource.DataTableName, RuleParameterSet.Selected_TableName);
                            // Only the FamilyTypeName column is listed, under the header Material.
                            selectForm.VisibleColumns = new string[]
					{
						"FamilyTypeName"
					};
                            selectForm.VisibleColumnsHeaders = new string[]
					{
						"Material"
					};
                            selectForm.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                            DialogResult dialogResult = selectForm.ShowDialog();
                            if (dialogResult == DialogResult.OK)
                            {
                                // A confirmed selection replaces the previous list rather than
                                // adding to it. The DisplayName of every selected row is joined
                                // into ValueString.
                                ruleParameter.DataSource.ValueStrings = new List<string>();
                                // Every row in the selected table is read, so the dialog's table
                                // must hold only the current choice.
                                foreach (DataRow dataRow in ruleParameter.DataSource.DataSet.Tables[RuleParameterSet.Selected_TableName].Rows)
                                {
                                    ruleParameter.DataSource.ValueStrings.Add(dataRow[ruleParameter.DataSource.DisplayName].ToString());
                                }
                                ruleParameter.ValueString = ruleParameter.DataSource.ValueStrings_ToString();
                                // Writing the text into the cell lets RefreshParameterSet copy it
                                // back later like any typed value.
                                this.dataGrid.CurrentCell.OwningRow.Cells["Value"].Value = ruleParameter.ValueString;
                            }
                        }
            }
            catch (Exception ex)
            {
                // Errors from the click are logged and do not reach the user.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Cancelling is left entirely to the external handler. With none, every value passes.
        /// </summary>
        private void dataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (this._isLoaded && ExternalCellValidating != null)
                ExternalCellValidating(sender, e);

        }

        /// <summary>
        /// Having a handler here, even an empty one, stops the grid from showing its default
        /// data-error dialog.
        /// </summary>
        private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        /// <summary>
        /// Moving between rows updates the preview to the newly current row's value.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            RefreshVisualisation();
        }

        /// <summary>
        /// Called on both selection and value changes. Any error, including a missing current cell
        /// or an unset _parameterSet, is logged instead of thrown.
        /// </summary>
        private void RefreshVisualisation()
        {
            try
            {
                if (_parameterSet.VisualisationSize != null)
                {
                    RuleParameter ruleParameter = this.dataGrid.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                    if (ruleParameter != null)
                    {
                        // The cell text is turned back into the parameter's object. Only element
                        // types get a preview. An empty cell throws, and the catch below absorbs
                        // it.
                        var itemType = ruleParameter.GetValueObject(dataGrid.CurrentCell.OwningRow.Cells["Value"].Value.ToString()) as ElementType;

                        if (null != itemType)
                        {
                            // The bitmap is requested at the size given by GetSize, which may
                            // differ from the picture box size.
                            Size size = _parameterSet.GetSize();
                            System.Drawing.Bitmap preview = itemType.GetPreviewImage(size);
                            // A value that does not resolve to an ElementType leaves the previous
                            // preview in place.
                            pictureBoxVisualization.Image = preview;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RefreshVisualisation()  ", ex, this);
            }
        }

        /// <summary>
        /// Without this commit, checkbox and list edits stay pending until the cell loses focus.
        /// </summary>
        private void dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.dataGrid.IsCurrentCellDirty)
                {
                    // Committing at once makes checkbox and list edits raise CellValueChanged
                    // immediately, so the preview refreshes without leaving the cell.
                    this.dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);

                }
            }
            catch
            {

            }
        }

        private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            RefreshVisualisation();
        }

        /// <summary>
        /// No built-in action exists for the preview, so a double-click does nothing without a
        /// handler.
        /// </summary>
        private void pictureBoxVisualization_DoubleClick(object sender, EventArgs e)
        {
            if (ExternalVisualizationDoubleClick != null)
                this.ExternalVisualizationDoubleClick(sender, e);
        }

        /// <summary>
        /// Copies grid values into the parameters. A row is written only when its stored parameter
        /// has the same Name as the parameter at that position.
        /// </summary>
        public void RefreshParameterSet(Document doc)
        {
            try
            {
                DataGridView dataGrid = this.dataGrid;
                for (int i = 0; i < _parameterSet.RuleParameters.Count; i++)
                {
                    RuleParameter ruleParameter = _parameterSet.RuleParameters[i];
                    // A grid with fewer rows than parameters throws here. The outer catch logs it,
                    // and the rows after it are not written.
                    DataGridViewRow dataGridViewRow = dataGrid.Rows[i];
                    RuleParameter ruleParameterInGrid = dataGridViewRow.Cells["RuleParameter"].Value as RuleParameter;
                    // A row whose stored parameter has a different Name is skipped and keeps its
                    // earlier values.
                    if (ruleParameterInGrid != null && ruleParameterInGrid.Name == ruleParameter.Name)
                    {
                        // A DBNull cell gives an empty string here, which then fails the number
                        // parse below.
                        ruleParameter.ValueString = dataGridViewRow.Cells["Value"].Value.ToString();
                        // A value that does not parse leaves ValueDouble as it was.
                        if (ruleParameter.UnitType != null && double.TryParse(ruleParameter.ValueString, out double value_mm))
                        {
                            UnitType unitType = (UnitType)ruleParameter.UnitType;
                            // For example, a cell reading 250 parses to 250, and that number is
                            // stored as is if the conversion below throws.
                            double value_api = value_mm;
                            try
                            {
                                // If the conversion throws, ValueDouble keeps the unconverted
                                // number from the grid.
                                value_api = MyUnit.CovertToAPI(value_mm, doc, unitType);
                            }
                            catch
                            {

                            }
                            ruleParameter.ValueDouble = value_api;
                        }
                        // FormattedValue is the text the cell displays, so a list cell gives the
                        // shown name rather than the stored key.
                        if (ruleParameter.DataSource != null)
                            ruleParameter.DataSource.SelectedDisplayName = dataGridViewRow.Cells["Value"].FormattedValue.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RefreshParameterSet(Document doc)  ", ex, this);
            }
        }


        /// <summary>
        /// Returns the control's own set instance after updating it, not a copy.
        /// </summary>
        public RuleParameterSet GetRuleParameterSet(Document document)
        {
            // RefreshParameterSet logs its own errors, so the set is returned even when part of
            // the write-back failed.
            try
            {
                this.RefreshParameterSet(document);
                return this._parameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRuleParameterSet(Document document)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Also releases the designer's component container when it was created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The group box fills the control and holds a three-column table: an auto-sized group
        /// picture, the grid at 100 percent, and an auto-sized preview that starts hidden. All grid
        /// and picture event handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxData = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxGroupImage = new System.Windows.Forms.PictureBox();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.pictureBoxVisualization = new System.Windows.Forms.PictureBox();
            this.groupBoxData.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxData
            // 
            this.groupBoxData.Controls.Add(this.tableLayoutPanel1);
            this.groupBoxData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxData.Location = new System.Drawing.Point(0, 0);
            this.groupBoxData.Name = "groupBoxData";
            this.groupBoxData.Size = new System.Drawing.Size(537, 155);
            this.groupBoxData.TabIndex = 0;
            this.groupBoxData.TabStop = false;
            this.groupBoxData.Text = "groupBox1";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(531, 136);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.pictureBoxGroupImage, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.dataGrid, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.pictureBoxVisualization, 2, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(525, 130);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // pictureBoxGroupImage
            // 
            this.pictureBoxGroupImage.BackColor = System.Drawing.Color.White;
            this.pictureBoxGroupImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxGroupImage.Image = Properties.Resources._Blank128;
            this.pictureBoxGroupImage.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxGroupImage.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxGroupImage.Name = "pictureBoxGroupImage";
            this.pictureBoxGroupImage.Size = new System.Drawing.Size(85, 123);
            this.pictureBoxGroupImage.TabIndex = 7;
            this.pictureBoxGroupImage.TabStop = false;
            this.pictureBoxGroupImage.Click += new System.EventHandler(this.pictureBoxGroupImage_Click);
            this.pictureBoxGroupImage.DoubleClick += new System.EventHandler(this.PictureBoxGroupImage_DoubleClick);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Location = new System.Drawing.Point(88, 0);
            this.dataGrid.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new System.Drawing.Size(349, 127);
            this.dataGrid.TabIndex = 2;
            this.dataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellClick);
            this.dataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGrid_CellValidating);
            this.dataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellValueChanged);
            this.dataGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGrid_CurrentCellDirtyStateChanged);
            this.dataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
            this.dataGrid.SelectionChanged += new System.EventHandler(this.dataGrid_SelectionChanged);
            // 
            // pictureBoxVisualization
            // 
            this.pictureBoxVisualization.BackColor = System.Drawing.Color.White;
            this.pictureBoxVisualization.Image = Properties.Resources._Blank128;
            this.pictureBoxVisualization.Location = new System.Drawing.Point(440, 0);
            this.pictureBoxVisualization.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxVisualization.Name = "pictureBoxVisualization";
            this.pictureBoxVisualization.Size = new System.Drawing.Size(85, 123);
            this.pictureBoxVisualization.TabIndex = 6;
            this.pictureBoxVisualization.TabStop = false;
            this.pictureBoxVisualization.Visible = false;
            this.pictureBoxVisualization.DoubleClick += new System.EventHandler(this.pictureBoxVisualization_DoubleClick);
            // 
            // RuleParameterSetControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxData);
            this.Name = "RuleParameterSetControl";
            this.Size = new System.Drawing.Size(537, 155);
            this.groupBoxData.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
