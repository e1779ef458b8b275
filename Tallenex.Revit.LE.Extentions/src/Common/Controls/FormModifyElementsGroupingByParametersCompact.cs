/*
 * Shows a modal dialog that wraps an ElementBrowserCompact grid so the user can edit element
 * parameters. The constructor that takes a controller replaces the browser's own cell formatting
 * with this form's rule, which greys out and locks cells the row may not edit. The dialog closes
 * in one of three ways: OK, Cancel, or Adjust View. Adjust View also returns Cancel, so callers
 * must read ExitCode to tell it apart from a plain cancel. Saved form size and position are loaded
 * in the constructor and saved again when the form closes.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class FormModifyElementsGroupingByParametersCompact : System.Windows.Forms.Form, F1Help
    {
        public bool IsLoaded;

        /// <summary>
        /// Set to AdjustView by the Adjust View button. That button still returns
        /// DialogResult.Cancel, so this field is what marks the difference.
        /// </summary>
        public FormExitCodes ExitCode;
        public ExternalCommandData _commandData;

        /// <summary>
        /// Cached display name of the VIEW_NAME parameter, which is used as a column name. It stays
        /// null until some row supplies it, and once found it is never looked up again while the
        /// form lives.
        /// </summary>
        private string _viewName = null;

        private IContainer components;
        private ElementBrowserCompact elementBrowser;
        private TableLayoutPanel tableLayoutPanel4;
        private Button buttonCancel;
        private Button buttonOK;
        private Button buttonAdjustView;

        public FormModifyElementsGroupingByParametersCompact()
        {
            InitializeComponent();
            // Skipped when hosted in the designer, so only runtime instances localize their texts,
            // hook F1 help and restore saved form data.
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                HelpRequested += new HelpEventHandler(OpenHelp);
                FormSettingsManager.LoadFormData(this);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so localization and saved settings are
        /// applied before the grid is set up. The controller is assigned before Init, which is
        /// given the controller's parameters file name.
        /// </summary>
        public FormModifyElementsGroupingByParametersCompact(ExternalCommandData commandData, string caption, ElementInfoControler4SelectedParameters controller)
            : this()
        {
            _commandData = commandData;
            elementBrowser.controler = controller;
            elementBrowser.Init(controller.ParametersFileName);
            DataGridView grid = elementBrowser.bidBrowser.DataGridView;
            // Unhooks the browser's own formatting handler so that only this form's rule styles
            // the cells. Removal works with a new delegate because delegates compare equal by
            // target and method.
            grid.CellFormatting -= new DataGridViewCellFormattingEventHandler(elementBrowser.DataGridView_CellFormatting);
            elementBrowser.bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            elementBrowser.bidBrowser.GenericButton1.Visible = false;
            Text = caption;
        }

        private void InitializeComponent()
        {
            tableLayoutPanel4 = new TableLayoutPanel();
            buttonCancel = new Button();
            buttonOK = new Button();
            buttonAdjustView = new Button();
            elementBrowser = new ElementBrowserCompact();
            tableLayoutPanel4.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            tableLayoutPanel4.AutoSize = true;
            tableLayoutPanel4.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel4.ColumnCount = 3;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.Controls.Add(buttonCancel, 2, 0);
            tableLayoutPanel4.Controls.Add(buttonOK, 1, 0);
            tableLayoutPanel4.Controls.Add(buttonAdjustView, 0, 0);
            tableLayoutPanel4.Location = new System.Drawing.Point(547, 320);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new System.Drawing.Size(258, 29);
            tableLayoutPanel4.TabIndex = 6;
            // 
            // buttonCancel
            // 
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.Location = new System.Drawing.Point(175, 3);
            buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(80, 23);
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // buttonOK
            // 
            buttonOK.AutoSize = true;
            buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOK.Location = new System.Drawing.Point(89, 3);
            buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(80, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            // 
            // buttonAdjustView
            // 
            buttonAdjustView.AutoSize = true;
            buttonAdjustView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonAdjustView.Location = new System.Drawing.Point(3, 3);
            buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
            buttonAdjustView.Name = "buttonAdjustView";
            buttonAdjustView.Size = new System.Drawing.Size(80, 23);
            buttonAdjustView.TabIndex = 0;
            buttonAdjustView.Text = "Adjust View";
            buttonAdjustView.UseVisualStyleBackColor = true;
            buttonAdjustView.Click += new System.EventHandler(buttonAdjustView_Click);
            // 
            // elementBrowser
            // 
            elementBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            elementBrowser.Location = new System.Drawing.Point(9, 9);
            elementBrowser.Margin = new Padding(0);
            elementBrowser.Name = "elementBrowser";
            elementBrowser.Size = new System.Drawing.Size(799, 343);
            elementBrowser.TabIndex = 0;
            // 
            // FormModifyElementsGroupingByParametersCompact
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(817, 361);
            Controls.Add(tableLayoutPanel4);
            Controls.Add(elementBrowser);
            Name = "FormModifyElementsGroupingByParameters";
            ShowIcon = false;
            Text = "Modify Elements";
            FormClosed += new FormClosedEventHandler(FormModifyElementsGroupingByParametersCompact_FormClosed);
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        /// <summary>
        /// On each formatting call, it first makes sure the view-name column is known, then greys
        /// and locks the current cell if the row may not edit it.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (_viewName == null)
            {
                DataTable dt = elementBrowser.GetDataTable();
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows whose hidden cell is not an ElementInfoCS, or whose lookup throws, are
                    // skipped so that another row can supply the name.
                    try
                    {
                        Element element = (dr["AGAElementHid"] as ElementInfoCS).Element;
                        var prm = ElementInfoCS.GetParameter(element, BuiltInParameter.VIEW_NAME);
                        if (prm != null)
                        {
                            _viewName = prm.Definition.Name;
                            break;
                        }
                    }
                    catch { }
                }
            }

            // Until some row yields the view-name parameter, no cell is restyled.
            if (_viewName == null)
                return;

            DataGridView dgv = (DataGridView)sender;
            // Each row carries its own set of editable column names plus its ElementInfoCS. The
            // ElementInfoCS ReadOnly flag locks every editable column of that row.
            var ro = (HashSet<String>)dgv.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
            var ei = (ElementInfoCS)dgv.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
            // For example, a row whose set is {"Comments"} gets the "Mark" column locked if that
            // column is editable. "Comments" stays editable unless the element is read-only. The
            // view-name column is always locked, even when the column is already read-only.
            if (((!ro.Contains(dgv.Columns[e.ColumnIndex].Name) || ei.ReadOnly) && dgv.Columns[e.ColumnIndex].ReadOnly == false) || dgv.Columns[e.ColumnIndex].Name == _viewName)
            {
                e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
            }
            return;
        }

        private void btOK_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Stores the refresh flag on the inner browser before the modal loop starts, so the
        /// browser sees it when it shows.
        /// </summary>
        public DialogResult ShowDialog(bool RefreshDataNeeded)
        {
            elementBrowser.bidBrowser.RefreshDataNeeded = RefreshDataNeeded;
            return this.ShowDialog();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Returns Cancel like the Cancel button, so callers must check ExitCode to react to Adjust
        /// View.
        /// </summary>
        private void buttonAdjustView_Click(object sender, EventArgs e)
        {
            ExitCode = FormExitCodes.AdjustView;

            DialogResult = DialogResult.Cancel;
            Close();
        }

        public ElementBrowserCompact GetElementBrowser()
        {
            return elementBrowser;
        }

        /// <summary>
        /// Pairs with LoadFormData in the constructor, so the next instance of the form reopens
        /// with the stored layout.
        /// </summary>
        private void FormModifyElementsGroupingByParametersCompact_FormClosed(object sender, FormClosedEventArgs e)
        {
            FormSettingsManager.SaveFormData(this);
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
