/*
 * Hosts a BidBrowserModify2 grid below a header strip that holds a grouping label, a dynamic panel
 * and a row-count label, and keeps the parameter and schedulable-field state the grid's handlers
 * read. The cell-formatting handler locks and greys cells an element cannot edit, and colours
 * columns whose parameters are missing from _schedulableFields or are on the no-filter list.
 * Adding a parameter to allParameters re-queries the schedulable fields for the active document
 * inside a transaction that is then rolled back. Cell edits go through a task executor when the
 * host form is modeless and run directly otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Color = System.Drawing.Color;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        #region Designer fields

        /// <summary>
        /// Designer container; Dispose releases it only when disposing managed resources.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public BidBrowserModify2 bidBrowser;
        public System.Windows.Forms.Panel pnDynamicSection123;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.Label labelNumberOfRows;
        public System.Windows.Forms.Label labelNumberOfRowsValue;
        public System.Windows.Forms.TableLayoutPanel tlpTop;
        public System.Windows.Forms.Label labelElementGrouping;
        public System.Windows.Forms.Panel pnDynamicSection;

        #endregion

        #region Auto-implemented	properties

        /// <summary>
        /// Fields the active categories can put in a schedule; the formatting handler matches
        /// columns against these by parameter id, and the refresh step replaces the list only once
        /// it is non-null.
        /// </summary>
        public IList<SchedulableField> _schedulableFields;
        public HashSet<string> CategoryNames;
        public Dictionary<string, Category> selectedCategories;
        List<ElementInfoCS> allElements;
        public string CategoryName;
        public HashSet<ElementInfoCS> selectedElements;
        public Dictionary<string, ParameterInfo> allParameters;
        /// <summary>
        /// 用於Grouping
        /// </summary>
        public Dictionary<string, ParameterInfo> groupingParameters;
        public HashSet<string> hiddenColumns; // 隱藏parameters
        public List<string> hiddenColumns4BimTree; // 隱藏列表
        public HashSet<string> HiddenParameters;
        public Dictionary<string, ParameterInfo> commonParameters;
        public DataTable _dataTable;
        protected ToolStripMenuItem miCopy;
        protected ToolStripMenuItem miPaste;
        protected ToolStripMenuItem miDefineConnections;
        public ToolStripMenuItem miCalculateValue;
        public ToolStripMenuItem menuItemCopyValue;
        public List<string> selectedParameters;
        public Modify2State _formState;
        public BidBrowserElementManagerModify2 _bem;
        public List<Autodesk.Revit.DB.Category> assCategories;

        /// <summary>
        /// 這個list用於記錄通過Commanes添加的參數到treeView,能在刷新樹的時候讀出來。
        /// </summary>
        public List<string> _addedSelectedParametersByCommans;

        public bool _isMultipleCategories;
        public ExternalCommandData commandData;
        public ElementInfoControler controler;
        public bool AddBidGoupingParameters;
        public List<Document> _allDocuments;
        public List<ElementInfoCS> _allElements;
        protected List<Autodesk.Revit.DB.Category> _selectedCategories;
        private List<ParameterInfo> _selectedParametersInfoList;
        public string _specifiedParametersFileName;
        protected bool ConfigureGroupingOK;
        private ToolStripMenuItem miCreateBluePrint;
        private int minRowIndex;
        private int minColumnIndex;
        private List<DataGridViewCell> cells;
        protected HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;

        #endregion

        #region Constructor

     

        #endregion

        #region Properties

        /// <summary>
        /// BidLibraryLocation with the bid library location folder path.
        /// </summary>
        public string BidLibraryLocation;

        /// <summary>
        /// MultiSelect represents is multi select of categories enabled or not.
        /// </summary>
        public bool MultiSelect;

        public Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController;


        /// <summary>
        /// LoadOptions represents how to load schedulable fields for the category.
        /// </summary>
        public Tallenex.Revit.LE.Extentions.Common.Enums.Modify2LoadOptions LoadOptions;


        /// <summary>
        /// 存放zonesBM data
        /// </summary>
        List<Autodesk.Revit.DB.Mechanical.Zone> _zones = new List<Autodesk.Revit.DB.Mechanical.Zone>();
        private ToolStripMenuItem menuItemShowGeneralParameterCreationForm;

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose call, not when the
            // finalizer runs, and only if the designer created it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a one-column, two-row layout: row 0 holds pnDynamicSection123 (grouping label
        /// plus tlpTop), and row 1 holds bidBrowser, which fills the rest. tlpTop puts
        /// pnDynamicSection in column 0 and the row-count caption and value in columns 1 and 2; all
        /// layouts are suspended during setup and resumed innermost-first at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.bidBrowser = new BidBrowserModify2();
            this.bidBrowser.SortTreeView = true;
            this.pnDynamicSection123 = new System.Windows.Forms.Panel();
            this.labelElementGrouping = new System.Windows.Forms.Label();
            this.tlpTop = new System.Windows.Forms.TableLayoutPanel();
            this.labelNumberOfRows = new System.Windows.Forms.Label();
            this.labelNumberOfRowsValue = new System.Windows.Forms.Label();
            this.pnDynamicSection = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnDynamicSection123.SuspendLayout();
            this.tlpTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.pnDynamicSection123, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(730, 308);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // bidBrowser
            // 
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.AutoSize = true;
            this.bidBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Location = new System.Drawing.Point(0, 25);
            this.bidBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(730, 283);
            this.bidBrowser.TabIndex = 0;
            // 
            // pnDynamicSection123
            // 
            this.pnDynamicSection123.Controls.Add(this.labelElementGrouping);
            this.pnDynamicSection123.Controls.Add(this.tlpTop);
            this.pnDynamicSection123.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnDynamicSection123.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection123.Margin = new System.Windows.Forms.Padding(0);
            this.pnDynamicSection123.MinimumSize = new System.Drawing.Size(10, 10);
            this.pnDynamicSection123.Name = "pnDynamicSection123";
            this.pnDynamicSection123.Size = new System.Drawing.Size(730, 25);
            this.pnDynamicSection123.TabIndex = 1;
            // 
            // labelElementGrouping
            // 
            this.labelElementGrouping.AutoSize = true;
            this.labelElementGrouping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelElementGrouping.Location = new System.Drawing.Point(0, 0);
            this.labelElementGrouping.Name = "labelElementGrouping";
            this.labelElementGrouping.Size = new System.Drawing.Size(79, 13);
            this.labelElementGrouping.TabIndex = 8;
            this.labelElementGrouping.Text = "aaaaaaaaaaaa";
            this.labelElementGrouping.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tlpTop
            // 
            this.tlpTop.AutoSize = true;
            this.tlpTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpTop.ColumnCount = 3;
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpTop.Controls.Add(this.labelNumberOfRows, 1, 0);
            this.tlpTop.Controls.Add(this.labelNumberOfRowsValue, 2, 0);
            this.tlpTop.Controls.Add(this.pnDynamicSection, 0, 0);
            this.tlpTop.Location = new System.Drawing.Point(183, 0);
            this.tlpTop.Name = "tlpTop";
            this.tlpTop.RowCount = 1;
            this.tlpTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTop.Size = new System.Drawing.Size(135, 13);
            this.tlpTop.TabIndex = 7;
            // 
            // labelNumberOfRows
            // 
            this.labelNumberOfRows.AutoSize = true;
            this.labelNumberOfRows.Location = new System.Drawing.Point(3, 0);
            this.labelNumberOfRows.Name = "labelNumberOfRows";
            this.labelNumberOfRows.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.labelNumberOfRows.Size = new System.Drawing.Size(96, 13);
            this.labelNumberOfRows.TabIndex = 6;
            this.labelNumberOfRows.Text = "Number of Rows";
            this.labelNumberOfRows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelNumberOfRowsValue
            // 
            this.labelNumberOfRowsValue.AutoSize = true;
            this.labelNumberOfRowsValue.Location = new System.Drawing.Point(105, 0);
            this.labelNumberOfRowsValue.Name = "labelNumberOfRowsValue";
            this.labelNumberOfRowsValue.Size = new System.Drawing.Size(27, 13);
            this.labelNumberOfRowsValue.TabIndex = 6;
            this.labelNumberOfRowsValue.Text = "N/A";
            this.labelNumberOfRowsValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnDynamicSection
            // 
            this.pnDynamicSection.AutoSize = true;
            this.pnDynamicSection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnDynamicSection.Location = new System.Drawing.Point(0, 0);
            this.pnDynamicSection.Margin = new System.Windows.Forms.Padding(0);
            this.pnDynamicSection.Name = "pnDynamicSection";
            this.pnDynamicSection.Size = new System.Drawing.Size(0, 0);
            this.pnDynamicSection.TabIndex = 7;
            // 
            // ElementBrowserModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ElementBrowserModify2";
            this.Size = new System.Drawing.Size(10, 10);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnDynamicSection123.ResumeLayout(false);
            this.pnDynamicSection123.PerformLayout();
            this.tlpTop.ResumeLayout(false);
            this.tlpTop.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes DataGridView CellFormatting Schedule.
        /// </summary>
        public void DataGridView_CellFormattingSchedule(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {

                // Each row carries two cells: "AGAElementHIDParameters" holds the parameter names
                // the element allows, and "AGAElementHid" holds its ElementInfoCS; if either is
                // missing or of another type, the outer catch leaves the cell with its default
                // style.
                DataGridView _dataGridView = (DataGridView)sender;
                HashSet<string> HIDParameters = (HashSet<string>)_dataGridView.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
                ElementInfoCS currentElementInfo = (ElementInfoCS)_dataGridView.Rows[e.RowIndex].Cells["AGAElementHid"].Value;

                // A cell is locked when its column's parameter is not in the element's set or the
                // element as a whole is read-only, but only in columns that are not already
                // read-only. Setting ReadOnly here during formatting keeps it on the cell after
                // painting.
                if ((!HIDParameters.Contains(_dataGridView.Columns[e.ColumnIndex].Name)) || currentElementInfo.ReadOnly)
                {
                    if (!_dataGridView.Columns[e.ColumnIndex].ReadOnly)
                    {
                        e.CellStyle.BackColor = Color.LightGray;
                        _dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                    }
                }
                try
                {
                    // Grouping columns are checked first; the first matching grouping parameter
                    // that is unschedulable or unfilterable sets the colour and ends the handler,
                    // so the selected-parameter check below is skipped.
                    if (bidBrowser.GroupFields.Contains(_dataGridView.Columns[e.ColumnIndex].Name))
                    {
                        try
                        {
                            foreach (var kvp in groupingParameters)
                            {
                                if (kvp.Value.Name == _dataGridView.Columns[e.ColumnIndex].Name)
                                {
                                    if (!_schedulableFields.Any(f => f.ParameterId.IntegerValue == kvp.Value.ParameterId))
                                    {
                                        e.CellStyle.BackColor = notSchedulableFieldColor;
                                        return;
                                    }
                                    else if (GlobalConstantsBid.ScheduleNoFiltersparameters.Contains(kvp.Value.ParameterId))
                                    {
                                        e.CellStyle.BackColor = notFilterableSchedulaleFieldColor;
                                        return;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    {
                        // This block runs for every column not returned from above, so a grouping
                        // column can still be coloured here if it is also a selected parameter
                        // without a schedulable field.
                        foreach (ParameterInfo parInfo in SelectedParametersInfoList)
                        {
                            if (parInfo.Name == _dataGridView.Columns[e.ColumnIndex].Name)
                            {
                                if (!_schedulableFields.Any(c => c.ParameterId.IntegerValue == parInfo.ParameterId))
                                {
                                    e.CellStyle.BackColor = notSchedulableFieldColor;
                                    return;
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Converts a fixed HSV triple to a colour; if the conversion or Color.FromArgb throws, the
        /// hard-coded light red ARGB value below is returned instead.
        /// </summary>
        public static Color GetColor()
        {
            try
            {
                double r = 255.0;
                double g = 159.0;
                double b = 159.0;
                HSVtoRGB(ref r, ref g, ref b, 0.0, 240.0, 195);
                Color color = Color.FromArgb((int)r, (int)g, (int)b);
                return color;
            }
            catch { }
            return Color.FromArgb(255, 255, 159, 159);
        }
        /// <summary>
        /// Standard HSV-to-RGB conversion with h in degrees and s as a fraction; outputs use the
        /// same scale as v. Example h=90, s=0.5, v=200: h becomes 1.5, i=1, f=0.5, p=100, q=t=150,
        /// so case 1 gives r=150, g=200, b=100.
        /// </summary>
        public static void HSVtoRGB(ref double r, ref double g, ref double b, double h, double s, double v)
        {
            Int32 i = 0;
            double f = 0.0;
            double p = 0.0;
            double q = 0.0;
            double t = 0.0;
            // With zero saturation every channel equals the value, producing grey.
            if (s == 0.0)
            {
                r = v;
                g = v;
                b = v;
                return;
            }
            // Dividing by 60 picks one of six hue sectors; i is the sector and f is the position
            // within it.
            h /= 60;
            i = (Int32)Math.Floor(h);
            f = h - i;
            p = v * (1 - s);
            q = v * (1 - s * f);
            t = v * (1 - s * (1 - f));
            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;
                // Covers sector 5 and any index outside 0 to 4, such as h=360 giving i=6.
                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
        }

        /// <summary>
        /// Registers a parameter by name, using the first element's parameter to build its
        /// ParameterInfo. Nothing is added when the name is already a key, the list is empty, or
        /// the first element lacks the parameter. The schedulable-field refresh runs in every case.
        /// </summary>
        public void AddToAllParametersIfNeeded(string parameterName, List<Element> elements)
        {
            if (!allParameters.Any(c => c.Key == parameterName) && elements.Count > 0)
            {
                Parameter parameter = elements[0].get_Parameter(parameterName);
                if (parameter != null)
                {
                    var parInfo = new ParameterInfo(parameter, true);
                    allParameters.Add(parameterName, parInfo);
                }
            }
            RefreshSchedulableFieldsIfNeeded();
        }

        void RefreshSchedulableFieldsIfNeeded()
        {
            try
            {
                // Fields are only re-queried once they have been loaded before; a null list stays
                // null.
                if (_schedulableFields != null)
                {
                    Transaction transaction = null;
                    try
                    {
                        // Start, Commit, Start leaves a transaction open on the active document
                        // while the fields are queried; the RollBack below discards any document
                        // changes made inside it.
                        transaction = new Transaction(commandData.Application.ActiveUIDocument.Document, "rollback");
                        transaction.Start();
                        transaction.Commit();
                        transaction.Start();
                    }
                    catch { }

                    try
                    {
                        // With more than one selected category the query uses InvalidElementId
                        // instead of a single category id. Any failure keeps the previous field
                        // list.
                        if (SelectedCategories.Count > 1)
                        {
                            _schedulableFields = Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields
                                        (commandData.Application.ActiveUIDocument.Document,
                                        ElementId.InvalidElementId);
                        }
                        else
                        {

                            _schedulableFields = Tallenex.Revit.LE.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields
                                        (commandData.Application.ActiveUIDocument.Document,
                                        SelectedCategories.First().Id);
                        }
                    }
                    catch { }
                    try
                    {
                        transaction.RollBack();
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs the edit handler on the task executor when the host form is modeless, and directly
        /// when it is modal. Any exception while finding the form or dispatching, such as FindForm
        /// returning null before the control is placed on a form, falls back to a direct call.
        /// </summary>
        public void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                System.Windows.Forms.Form form = this.FindForm();
                if (!form.Modal)
                {
                    Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() =>
                    {
                        DataGridView_CellValueChangedTask(sender, e);
                    });
                }
                else
                {
                    DataGridView_CellValueChangedTask(sender, e);
                }
            }
            catch
            {
                DataGridView_CellValueChangedTask(sender, e);
            }
        }

        #endregion
    }
}
