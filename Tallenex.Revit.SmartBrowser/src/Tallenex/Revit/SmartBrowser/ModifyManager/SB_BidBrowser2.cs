/*
 * A grid control derived from BidBrowserModify2 that shows family types as rows and their
 * parameters as columns, lets the user edit parameter values and keeps the context menu in step
 * with the current selection. Each row carries a FamilyTypeInfo object in a hidden cell; handlers
 * look up the edited or selected parameter in its typeParamsCurrent list by matching the column
 * name. Edits pass through CellValidating, then CellValueChanged, which writes the new value into
 * the matching ParameterData and adds a line to a change log kept on the XmlController. The log is
 * flushed once per batch of cells changed by one edit, tracked by the shared counters cellCount, i
 * and steps. Every time the context menu opens, the Manage methods recompute which items are
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using LoadFamily;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        #region Private Data Members

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private List<ParameterInfo> _selectedParametersInfoList;
        /// <summary>
        /// Starts as an empty dictionary, so ParameterNamesWithAllData never returns null until a
        /// caller assigns null through the setter.
        /// </summary>
        private Dictionary<string, List<ParameterData>> _parameterNamesWithAllData = new Dictionary<string, List<ParameterData>>();
        /// <summary>
        /// Seven column-name constants, including the FamilyTypeInfo column that every handler
        /// below reads from the row.
        /// </summary>
        private List<string> _hiddenColumns = new List<string>()
        {
            ModifyGlobalConstants.column_GUID,
            ModifyGlobalConstants.column_FullPath,
            ModifyGlobalConstants.column_PngPath,
            ModifyGlobalConstants.column_DwfxPath,
            ModifyGlobalConstants.column_AGAOriginalFamily,
            ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo,
            ModifyGlobalConstants.column_AGAoType
        };

        private ConfigController _configurationController;
        /// <summary>
        /// Its XmlInformation.ModificationDescription receives the change log in
        /// dataGridView_CellValueChanged, so it must be assigned before the user finishes a batch
        /// of edits.
        /// </summary>
        private XMLController _xmlController;
        private string _originalFilePath;
        private LoadFamily.XMLDataClases.Families _originalFamilies;

        /// <summary>
        /// Looked up once, when the instance is constructed, so it is in the language that was
        /// active at that moment.
        /// </summary>
        private string _readingData = Mui.Localization.GetString("messageReadingData");
        private HashSet<string> _currentDataGridRows = new HashSet<string>();

        /// <summary>
        /// While true, dataGridView_CellValueChanged returns at once, so value changes made then
        /// are neither copied into ParameterData nor logged, and they do not count toward the
        /// batch.
        /// </summary>
        private bool _formulaDelete = false;

        Dictionary<string, TreeState> _treeStates = new Dictionary<string, TreeState>();

        /// <summary>
        /// Each Manage method checks its item for null before using it, so opening the menu works
        /// even when an item was never created.
        /// </summary>
        private ToolStripMenuItem menuItemCopyValue;
        private ToolStripMenuItem menuItemCreateSharedParameters;
        private ToolStripMenuItem menuItemAddSelectedParameters;
        private ToolStripMenuItem menuItemCreateFamilyParameters;
        private ToolStripMenuItem menuItemDeleteParameter;
        private ToolStripMenuItem menuItemRenameParameters;
        private ToolStripMenuItem menuItemChangeParameterTypeAndGroup;
        private ToolStripMenuItem menuItemAddFormula;
        private ToolStripMenuItem menuItemChangeFormula;
        private ToolStripMenuItem menuItemRemoveFormula;
        private ToolStripMenuItem menuItemRenameFamilyName;
        private ToolStripMenuItem menuItemDeleteFamily;
        private ToolStripMenuItem menuItemRenameTypeName;
        private ToolStripMenuItem menuItemDeleteType;
        private ToolStripMenuItem menuItemAddNewType;

        #endregion

        #region Public Data Members

        public LoadFamily.XMLDataClases.Families UserFamilies;
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> commonParameters;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent runs first so the components container exists. The handlers are then
        /// attached, and finally the menu is trimmed.
        /// </summary>
        public SB_BidBrowser2()
        {
            InitializeComponent();
            InitializeBackGroundWorker();
            this.GenericButton.Click += new EventHandler(GenericButton_Click);
            AddNewMenuItems();
            this.DataSourceChanged += new EventHandler(SB_BidBrowser2_DataSourceChanged);
            this.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            this.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);

            // Attached so the enabled state of the menu items is recomputed from the selection
            // each time the menu opens, not just once.
            this.cmGrid.Opening += new CancelEventHandler(cmGrid_Opening);
            this.dataGridView.Sorted += new EventHandler(dataGridView_Sorted);
            // CellValidating runs before the value is committed, so in string-typed columns only
            // text accepted by ValidateValue reaches this handler.
            this.dataGridView.CellValueChanged += new DataGridViewCellEventHandler(dataGridView_CellValueChanged);
            this.dataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(dataGridView_CellValidating);

            //Remove Delete empty rows menu item and following separator
            try
            {
                // If either call throws, the catch below swallows it and the hiding step is
                // skipped, so menuItemDeleteRows then stays visible.
                var lastMenuSeparatorIndex = FormsUtilities.GetLastMenuSeparatorIndex(this.cmGrid.Items); //Get the last menu separator index
                this.cmGrid.Items.RemoveAt(lastMenuSeparatorIndex);                                        //Remove the separator
                this.menuItemDeleteRows.Visible = false;                                                   //Set delete empty rows menu item visibility to false
            }
            catch { }
        }

        #endregion

        #region Component

        /// <summary>
        /// Standard dispose pattern: managed components are released only when disposing is true,
        /// and the base class is always disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only creates the container and sets font-based scaling. The grid and menu come from the
        /// base class.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Assigned by the host. Nothing in this class reads it.
        /// </summary>
        public ToolStripStatusLabel MessageLabel { get; set; }

        public Dictionary<string, List<ParameterData>> ParameterNamesWithAllData { get { return this._parameterNamesWithAllData; } set { this._parameterNamesWithAllData = value; } }

        public ConfigController ConfigurationController { get { return this._configurationController; } set { this._configurationController = value; } }

        public XMLController XmlController { get { return this._xmlController; } set { this._xmlController = value; } }

        public string OriginalFilePath { get { return this._originalFilePath; } set { this._originalFilePath = value; } }

        public Dictionary<string, TreeState> TreeStates { get { return this._treeStates; } set { this._treeStates = value; } }

        #endregion

        /// <summary>
        /// Only string-typed columns are checked. The parameter is looked up through the validated
        /// cell's row and column, and the typed text is passed to ValidateValue. Setting
        /// Cancel keeps the cell in edit mode until the text passes.
        /// </summary>
        public void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // With no selected cells, every edit is accepted without checking.
            if(dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                //This if needs parameter value type (currently has hard-coded string)) - must be the same as in ValidateValue Function
                if (this.dataGridView.Columns[e.ColumnIndex].ValueType == typeof(string))
                {
                    // The row's FamilyTypeInfo comes from its hidden column. The cast requires
                    // that cell to hold that type.
                    var familytypeinfo = (FamilyTypeInfo)dataGridView.Rows[e.RowIndex].Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                    var typeParamsCurrentList = familytypeinfo.typeParamsCurrent;

                    // The column name must equal ParameterName exactly, which is a case-sensitive
                    // comparison. If no parameter matches, the edit is accepted.
                    var filteredList = typeParamsCurrentList.Where(p => p.ParameterName.Equals(dataGridView.Columns[e.ColumnIndex].Name));
                    
                    if (filteredList != null && filteredList.Count() > 0)
                    {
                        var param = filteredList.First();
                        
                        // FormattedValue is the text as the user typed it, before it is parsed
                        // into the column's value type.
                        var validate = ParameterUtilities.ValidateValue(param.ParameterIsDouble, param.BuiltInStorageType, param.BuiltInParameterType, e.FormattedValue.ToString());
                        if(!validate)
                        {
                            e.Cancel = true;
                        }
                    }

                }
            }

        }

        #region Needed for writing changed data to file
        /// <summary>
        /// Number of CellValueChanged events expected in the current batch. Zero means no batch is
        /// open.
        /// </summary>
        private int cellCount;
        /// <summary>
        /// Number of events handled so far in the current batch. It decides whether a log entry
        /// ends with a newline and when the batch is flushed.
        /// </summary>
        private int i;
        private BackgroundWorker _bw;
        /// <summary>
        /// Log text for the current batch. It is cleared after each flush.
        /// </summary>
        private string cellValueChanges = String.Empty;
        /// <summary>
        /// Count of flushed batches. Zero makes the next flush replace ModificationDescription
        /// instead of appending to it.
        /// </summary>
        public int steps;
        #endregion
        /// <summary>
        /// Runs once per changed cell. The new value is copied into every matching ParameterData in
        /// the row's typeParamsCurrent, the API value is recomputed for parameters that have units,
        /// and an old-to-new entry is added to the batch log. When the batch is complete, the log
        /// is appended to ModificationDescription and the cells are recoloured.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if(_formulaDelete)
            {
                return;
            }
            #region This part is needed for writing changed data to file
            // One edit to several selected cells raises CellValueChanged once per cell. A count of
            // zero starts a new batch, and the selection size at that moment (or one for an edit
            // typed into the current cell) becomes the batch
            // length. For example, pasting into 3 selected cells gives cellCount 3, and the log is
            // written when i reaches 3.
            if (cellCount == 0)
            {
                cellCount = dataGridView.IsCurrentCellInEditMode ? 1 : dataGridView.SelectedCells.Count;
                i = 0;
            }
            #endregion

            try
            {
                // If the row's FamilyTypeInfo lookup throws, control jumps to the outer catch and
                // skips i++, so that event does not count toward the batch.
                var selectedRow = dataGridView.Rows[e.RowIndex];
                FamilyTypeInfo FTInfo = (FamilyTypeInfo)selectedRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;

                // When typeParamsCurrent is null, nothing is updated, but i still increases, so
                // the event still counts toward the batch.
                if (FTInfo.typeParamsCurrent != null)
                {
                    string paramName = dataGridView.Columns[e.ColumnIndex].Name;
                    // The loop does not stop at the first match, so every ParameterData with this
                    // name is updated and logged.
                    foreach (ParameterData pd in FTInfo.typeParamsCurrent)
                    {
                        if (pd.ParameterName == paramName)
                        {
                            try
                            {
                                // Old and new values are compared as strings. An unchanged value
                                // is neither logged nor flagged, but still counts toward the
                                // batch.
                                if(!pd.ParameterValue.Equals((dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value).ToString()))
                                {
                                    // Parameters without a display unit keep their
                                    // ParameterApiValue. Only the display string changes for them.
                                    if(pd.DisplayUnitTypeParameter != Autodesk.Revit.DB.DisplayUnitType.DUT_UNDEFINED)
                                    {
                                        if(dataGridView.Columns[e.ColumnIndex].ValueType == typeof(double))
                                        {
                                            // In double columns the cell already holds a double.
                                            // It is converted from display units to API units with
                                            // the parameter's DisplayUnitType.
                                            double APIvalue = (double)dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                                            APIvalue = MyUnit.CovertToAPI(APIvalue, pd.DisplayUnitTypeParameter);
                                            pd.ParameterApiValue = APIvalue;
                                        }
                                        else
                                        {
                                            // In other columns the text is parsed with the current
                                            // culture. Text such as "abc" fails the parse, so
                                            // ParameterApiValue is left as it was, while
                                            // ParameterValue below still takes the text.
                                            string value = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                                            double result = 0.0;
                                            if (Double.TryParse(value, out result))
                                            {
                                                result = MyUnit.CovertToAPI(result, pd.DisplayUnitTypeParameter);
                                                pd.ParameterApiValue = result;
                                            }
                                        }
                                    }

                                    #region This part is needed for writing changed data to file
                                    // Every entry except the batch's last ends with a newline.
                                    // With cellCount 3, the entries logged at i 0 and 1 get "\n"
                                    // and the one at i 2 does not. Because i also counts events
                                    // that logged nothing, the text can end with a newline.
                                    if (i != cellCount - 1)
                                    {
                                        // Format is "family:type - parameter : old -> new". The
                                        // old value must be read here, before ParameterValue is
                                        // overwritten below.
                                        cellValueChanges += FTInfo.familyName + ":" + FTInfo.typeName + " - " + pd.ParameterName + " : " + pd.ParameterValue + " -> " + dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() + "\n";
                                    }
                                    else
                                    {
                                        cellValueChanges += FTInfo.familyName + ":" + FTInfo.typeName + " - " + pd.ParameterName + " : " + pd.ParameterValue + " -> " + dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                                    }
                                    #endregion
                                    // Overwritten only after the log entry is built, so the log
                                    // keeps the previous value.
                                    pd.ParameterValue = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                                    // The state object is created on first change, then flagged to
                                    // mark this parameter as edited.
                                    if (pd.parameterState == null) 
                                    {
                                        pd.parameterState = new ParamInfoForModifyState();
                                    }
                                    pd.parameterState.changedValue = true;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                #region This part is needed for writing changed data to file

                // Reached only when nothing above has thrown out of the try block.
                i++;
            }
            catch { }
            // The batch is complete. Both counters are reset, so the next event opens a new batch.
            if (i == cellCount)
            {
                i = 0;
                cellCount = 0;

                // On the first flush while steps is zero, any earlier description is cleared
                // rather than appended to.
                if (steps == 0)
                {
                    this._xmlController.XmlInformation.ModificationDescription = String.Empty;
                }

                // Each batch becomes its own block, separated by a blank line. The localized
                // template is filled with the current time and the batch text.
                this._xmlController.XmlInformation.ModificationDescription += "\n\n" + String.Format(Mui.Localization.GetString("messageParametersValuesChanged"), Tallenex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), cellValueChanges);
                cellValueChanges = String.Empty;

                // steps goes 1, 2, 3, 4, 5. At 5 it is stepped back to 4 and ReininBrowserData is
                // called. As long as nothing else changes steps, every later flush takes it to 5
                // again and repeats the call.
                this.steps++;
                if (this.steps % 5 == 0)
                {
                    this.steps--;
                    this.ReininBrowserData(null, this._xmlController.XmlInformation, false, true);
                }
            }

            #endregion
            // Runs after every event, including those in the middle of a batch.
            this.ColorCels();
        }

        #region Context menu opening
        /// <summary>
        /// Each Manage method sets its own item from the current selection. The rows and columns
        /// are fetched once and shared by all of them.
        /// </summary>
        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            var selectedRows = GetSelectedRows();
            var selectedColumns = this.GetSelectedColumns();

            this.MangeRenameFamilyMenuItem(selectedRows);         //Manage Rename Family menu item
            this.ManageDeleteFamilyMenuItem();                    //Manage Delete Family menu item
                                                                         
            this.ManageAddNewTypeMenuItem(selectedRows);          //Manage Add New Type menu item
            this.ManageRenameTypeAndDeleteTypeMenuItems(selectedRows); //Manage Rename Type & Delete Type menu items
            this.ManageDeleteTypeMenuItem(selectedRows);               //Manage Delete Type menu item
                                                                         
            this.ManageCreateSharedParametersMenuItem();          //Manage Create ProjectParameter menu items
            this.ManageCreateFamilyParametersMenuItem();          //Manage Create FamilyParameter menu items
            this.ManageAddSelectedParametersMenuItem();           //Manage Add selected Parameters menu items
                                                                         
            this.ManageRenameParametersMenuItem();                //Manage Rename Parameters menu items
            this.ManageModifyParameterMenuItem(selectedColumns);  //Manage Change Parameter Type And Group menu items
            this.ManageDeleteParameterMenuItem(selectedRows, selectedColumns);    //Manage Delete Parameter menu items

            this.ManageCopyValueMenuItem(selectedColumns);        //Manage Copy Value Menu Item
            this.ManageAddFormulaMenuItem(selectedRows, selectedColumns);
            this.ManageChangeFormulaMenuItem(selectedRows, selectedColumns);
            this.ManageRemoveFormulaMenuItem(selectedRows, selectedColumns);
            // The lists are emptied only after every Manage method has read them.
            if(selectedRows!=null)
            {
                selectedRows.Clear();
            }
            if(selectedColumns!=null)
            {
                selectedColumns.Clear();
            }
        }

        /// <summary>
        /// The item is disabled first and enabled only if every selected cell passes. A cell passes
        /// when it is not in a group field or the type or family name column, its row has a
        /// FamilyTypeInfo, a parameter matches its column, that parameter has String storage, and
        /// no formula drives it. If no cells are selected, the loop does not run and the item is
        /// enabled.
        /// </summary>
        private void ManageAddFormulaMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (this.menuItemAddFormula != null)
            {
                this.menuItemAddFormula.Enabled = false;
                //Check whether cells under mouse are selected or not
                try
                {
                    foreach (var cell in dataGridView.SelectedCells)
                    {
                        if (GroupFields.Contains(((DataGridViewCell)cell).OwningColumn.Name))
                        {
                            return;
                        }
                        if (((DataGridViewCell)cell).OwningColumn.Name.Equals(ModifyGlobalConstants.column_TypeName) ||((DataGridViewCell)cell).OwningColumn.Name.Equals(ModifyGlobalConstants.column_FamilyName) )
                        {
                            return;
                        }

                        // A null FamilyTypeInfo returns at once. A null typeParamsCurrent makes
                        // Where throw, and the catch then leaves the item disabled.
                        var FTInfo = (FamilyTypeInfo)((DataGridViewCell)cell).OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                        if (FTInfo == null)
                        {
                            return;
                        }
                        var typeParamsCurrentList = FTInfo.typeParamsCurrent;

                        // The first parameter whose name equals the column name decides the cell's
                        // outcome.
                        var filteredList = typeParamsCurrentList.Where(p => p.ParameterName.Equals(((DataGridViewCell)cell).OwningColumn.Name));

                        if (filteredList != null && filteredList.Count() > 0)
                        {
                            var param = filteredList.First();
                            if (param.BuiltInStorageType != Autodesk.Revit.DB.StorageType.String)
                            {
                                return;
                            }
                            if (param.IsDeterminedByFormula)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    // Reached only when no cell returned early.
                    this.menuItemAddFormula.Enabled = true;
                }
                catch (Exception ex)
                {
                   // Any exception is logged and the item stays disabled.
                   DebugUtilities.WriteLine(ex);
                }
            }
        }
        
        /// <summary>
        /// Uses the same checks as ManageAddFormulaMenuItem, except that each parameter must be
        /// driven by a formula that passes CommonFunctions.ValidateFormula. For example, a String
        /// parameter with a formula that fails validation keeps the item disabled.
        /// </summary>
        private void ManageChangeFormulaMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (this.menuItemChangeFormula != null)
            {
                this.menuItemChangeFormula.Enabled = false;
                //Check whether cells under mouse are selected or not
                try
                {
                    foreach (var cell in dataGridView.SelectedCells)
                    {
                        if (GroupFields.Contains(((DataGridViewCell)cell).OwningColumn.Name))
                        {
                            return;
                        }
                        if (((DataGridViewCell)cell).OwningColumn.Name.Equals(ModifyGlobalConstants.column_TypeName) || ((DataGridViewCell)cell).OwningColumn.Name.Equals(ModifyGlobalConstants.column_FamilyName))
                        {
                            return;
                        }

                        var FTInfo = (FamilyTypeInfo)((DataGridViewCell)cell).OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                        if (FTInfo == null)
                        {
                            return;
                        }
                        var typeParamsCurrentList = FTInfo.typeParamsCurrent;

                        var filteredList = typeParamsCurrentList.Where(p => p.ParameterName.Equals(((DataGridViewCell)cell).OwningColumn.Name));

                        if (filteredList != null && filteredList.Count() > 0)
                        {
                            var param = filteredList.First();
                            if (param.BuiltInStorageType != Autodesk.Revit.DB.StorageType.String)
                            {
                                return;
                            }
                            if (!param.IsDeterminedByFormula)
                            {
                                return;
                            }
                            // A formula-driven cell whose formula fails this check disables the
                            // item for the whole selection.
                            if(!Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.ValidateFormula(param.Formula))
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    this.menuItemChangeFormula.Enabled = true;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Uses the same checks, in the same order, as ManageChangeFormulaMenuItem, so removing a
        /// formula needs the same selection as changing one.
        /// </summary>
        private void ManageRemoveFormulaMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (this.menuItemRemoveFormula != null)
            {
                this.menuItemRemoveFormula.Enabled = false;
                //Check whether cells under mouse are selected or not
                try
                {
                    foreach (var cell in dataGridView.SelectedCells)
                    {
                        if (GroupFields.Contains(((DataGridViewCell)cell).OwningColumn.Name))
                        {
                            return;
                        }
                        if (((DataGridViewCell)cell).OwningColumn.Name.Equals(ModifyGlobalConstants.column_TypeName) || ((DataGridViewCell)cell).OwningColumn.Name.Equals(ModifyGlobalConstants.column_FamilyName))
                        {
                            return;
                        }

                        var FTInfo = (FamilyTypeInfo)((DataGridViewCell)cell).OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                        if (FTInfo == null)
                        {
                            return;
                        }
                        var typeParamsCurrentList = FTInfo.typeParamsCurrent;

                        var filteredList = typeParamsCurrentList.Where(p => p.ParameterName.Equals(((DataGridViewCell)cell).OwningColumn.Name));

                        if (filteredList != null && filteredList.Count() > 0)
                        {
                            var param = filteredList.First();
                            if (param.BuiltInStorageType != Autodesk.Revit.DB.StorageType.String)
                            {
                                return;
                            }
                            if (!param.IsDeterminedByFormula)
                            {
                                return;
                            }
                            if (!Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.ValidateFormula(param.Formula))
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    this.menuItemRemoveFormula.Enabled = true;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Enabled only when the selection spans exactly one column. Cells from two columns disable
        /// it, and a null list throws, which the catch also turns into disabled.
        /// </summary>
        private void ManageCopyValueMenuItem(List<DataGridViewColumn> selectedColumns)
        {
            if (this.menuItemCopyValue != null)
            {
                try
                {
                    menuItemCopyValue.Enabled = ((selectedColumns.Count == 1) ? true : false);

                }
                catch
                {
                    this.menuItemCopyValue.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Starts enabled, and stays enabled when no cells are selected. It is disabled when any
        /// selected cell is in a group field column, when every selected cell has the
        /// color_noParameter back colour, or when any selected row has a built-in parameter in any
        /// selected column.
        /// </summary>
        private void ManageDeleteParameterMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (this.menuItemDeleteParameter != null)
            {
                this.menuItemDeleteParameter.Enabled = true;
                if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
                {
                    foreach (var cell in this.dataGridView.SelectedCells)
                    {
                        if (GroupFields.Contains(((DataGridViewCell)cell).OwningColumn.Name))
                        {
                            this.menuItemDeleteParameter.Enabled = false;
                            break;
                        }
                    }
                    if (menuItemDeleteParameter.Enabled)
                    {
                        int BgColorCount = 0;
                        foreach (var cell in this.dataGridView.SelectedCells)
                        {
                            if (((DataGridViewCell)cell).Style.BackColor == ModifyGlobalConstants.color_noParameter)
                            {
                                BgColorCount++;
                            }
                        }
                        // Only a selection made up entirely of empty-parameter cells disables the
                        // item. With 3 selected cells of which 2 are color_noParameter, the count
                        // is 2, not 3, so the item stays enabled.
                        this.menuItemDeleteParameter.Enabled = ((BgColorCount == this.dataGridView.SelectedCells.Count) ? false : true);            //Manage Delete Parameter menu items
                    }
                    if (menuItemDeleteParameter.Enabled && selectedRows != null && selectedColumns != null)
                    {
                        // Every pairing of a selected row with a selected column is checked, not
                        // just the selected cells. Selecting A1 and B2 also checks A2 and B1.
                        foreach (var row in selectedRows)
                        {
                            var FTInfo = (FamilyTypeInfo)row.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                            if (FTInfo == null || FTInfo.typeParamsCurrent == null)
                            {
                                continue;
                            }
                            foreach (var c in selectedColumns)
                            {
                                var typeParamsCurrentList = FTInfo.typeParamsCurrent;

                                var filteredList = typeParamsCurrentList.Where(p => p.ParameterName.Equals(c.Name));
                                if (filteredList != null && filteredList.Count() > 0)
                                {
                                    var param = filteredList.First();
                                    // A value other than INVALID marks a built-in parameter, which
                                    // disables deletion.
                                    if (param.BuiltInParam != Autodesk.Revit.DB.BuiltInParameter.INVALID)
                                    {
                                        menuItemDeleteParameter.Enabled = false;
                                        // Once disabled, the item stays disabled. The remaining
                                        // loops do not turn it back on.
                                        break;
                                    }
                                }
                                if (!menuItemDeleteParameter.Enabled)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when some cells are selected and they fall in exactly one column. It is
        /// then disabled if any selected cell is color_noParameter, or if the parameter in the
        /// selected column of any selected cell's row is built-in.
        /// </summary>
        private void ManageModifyParameterMenuItem(List<DataGridViewColumn> selectedColumns)
        {
            if (this.menuItemChangeParameterTypeAndGroup != null)
            {
                this.menuItemChangeParameterTypeAndGroup.Enabled = (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0) ? true : false;

                //Disable Change type and group menu item unless exactly one column is selected
                if (selectedColumns == null || (selectedColumns != null && selectedColumns.Count != 1))
                {
                    this.menuItemChangeParameterTypeAndGroup.Enabled = false;
                }

                //Disable change parameter properties if one of selected cells BackColor is color_noParameter
                if (this.menuItemChangeParameterTypeAndGroup.Enabled)
                {
                    foreach (var cell in this.dataGridView.SelectedCells)
                    {
                        // One empty-parameter cell is enough to disable the item and end the scan,
                        // unlike the delete check, which needs all selected cells to be empty.
                        if (((DataGridViewCell)cell).Style.BackColor == ModifyGlobalConstants.color_noParameter)
                        {
                            this.menuItemChangeParameterTypeAndGroup.Enabled = false;
                            break;
                        }

                        var FTInfo = (FamilyTypeInfo)((DataGridViewCell)cell).OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;

                        if (FTInfo != null && FTInfo.typeParamsCurrent != null)
                        {
                            foreach (var col in selectedColumns)
                            {
                                var typeParamsCurrentList = FTInfo.typeParamsCurrent;

                                var filteredList = typeParamsCurrentList.Where(p => p.ParameterName.Equals(col.Name));
                                if (filteredList != null && filteredList.Count() > 0)
                                {
                                    // A lookup failure here is swallowed and leaves the item's
                                    // current state unchanged.
                                    try
                                    {
                                        var param = filteredList.First();
                                        if (param.BuiltInParam != Autodesk.Revit.DB.BuiltInParameter.INVALID)
                                        {
                                            this.menuItemChangeParameterTypeAndGroup.Enabled = false;
                                            // This break ends only the column loop. Later cells
                                            // are still visited, but nothing in the loop sets the
                                            // item back to enabled.
                                            break;
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
