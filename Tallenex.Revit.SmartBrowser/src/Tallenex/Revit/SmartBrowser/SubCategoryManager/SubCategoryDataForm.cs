/*
 * A Windows Forms dialog, run from a Revit external command, that loads subcategory definitions
 * from text files into a grid and creates those subcategories in the active document. On load it
 * resolves a template path and reads SubCategories.txt through SubCategoryData. It keeps every row
 * in InitialDataTable and a working copy in dataTable, which is narrowed to the owner family's
 * category when Show All Categories is unchecked, and hands that copy to bidBrowser through Init.
 * The File menu opens, adds and saves files, and grid events handle inserted rows. OK runs
 * CreateSubCategories over the ticked rows of dataTable. Static fields carry the window bounds
 * from one instance to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;


namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    /// <summary> 
    /// This is the Main form for Create Subcategory command.
    /// The user will select the input file with subcategories.
    /// </summary>

    public partial class SubCategoryDataForm : System.Windows.Forms.Form, Tallenex.Revit.LE.Extentions.Utilities.F1Help
    {
        /// <summary> This contains the source data, read from file. </summary>
        private DataTable InitialDataTable = new DataTable();

        /// <summary> The data table containing subcategories. </summary>
        private DataTable dataTable;
        private Dictionary<string, ColumnInfo> columnInfo;
        /// <summary>
        /// Replaced by a new SubCategoryData for each file read, so after opening or adding several
        /// files it holds the last one built; both Save handlers call SaveToFile on whichever
        /// instance is here at that moment.
        /// </summary>
        private SubCategoryData fd;
        /// <summary>
        /// Created once in the constructor and passed unchanged to every bidBrowser.Init call in
        /// this form.
        /// </summary>
        private SubCategoryFormControler controler;
        /// <summary>
        /// The only route to the active Revit document; it supplies category names, the owner
        /// family category, materials, and the document that SubTransactions run against.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary> The Default parameters. </summary>
        private readonly List<ParameterInfo> _defaultParameters = new List<ParameterInfo>();
        /// <summary>
        /// Full paths of the files whose rows were loaded. Open and Open template directory clear
        /// it and refill it. Add File checks it so that a path already loaded is reported instead
        /// of being read twice.
        /// </summary>
        private List<string> _openFiles = new List<string>();

        /// <summary> 
        /// Express if CreateSubcategories show the information message if the category is not cuttable.  
        /// </summary>
        private bool showIsNotCutable = true;
        /// <summary> List of current DataGridView's rows (by its column named "guid") </summary>
        private HashSet<string> _currentDataGridRows = new HashSet<string>();
        /// <summary> XML file with saved user-selected columns (option "Select Parameters") </summary>
        private string _XmlSelectedParametersFile = "SubCategorySelectedParameters.xml";
        /// <summary>
        /// Plain column names that DataGridView_DataSourceChanged keeps visible. They are compared
        /// against GlobalParameters.GetColumnName of each grid column, so they must be stored in
        /// that plain form and not as raw grid column names.
        /// </summary>
        private List<string> selectedParameters;
        /// <summary>
        /// Reset to an empty dictionary by InitParameters and passed as the second argument to
        /// SelectElementsForm.
        /// </summary>
        Dictionary<string, ParameterInfo> commonParameters;
        /// <summary>
        /// Keyed by plain column name, with one entry per non-guid column of the last table given
        /// to InitParameters; it is the full list offered in the Select Parameters dialog.
        /// </summary>
        Dictionary<string, ParameterInfo> allParameters;
        /// <summary>
        /// Columns that come straight from the input file; SetReadOnly tints each of them that
        /// exists in the grid and is not a grouping field.
        /// </summary>
        private string[] inputColumns = new string[] { GlobalParameters.txtCategoryName, GlobalParameters.txtSubCategoryName, GlobalParameters.txtLineWeight, GlobalParameters.txtIsCuttable, GlobalParameters.txtLineWeightForCut, GlobalParameters.txtLineColor, GlobalParameters.txtMaterial };
        /// <summary> Contains the standart and localize names for all categories that can add SubCategories. </summary>
        private Dictionary<string, string> CategoryNamesList = new Dictionary<string, string>();
        /// <summary> Contains the guid for the recently added row. We use it to update the row. </summary>
        private string _newGuid = string.Empty;
        /// <summary>
        /// A template cell built once from CategoryNamesList. Each newly inserted row gets a Clone
        /// of it so that its category can be picked from a list. If building it throws, it stays
        /// null and inserted rows keep the ordinary category cell.
        /// </summary>
        private DataGridViewComboBoxCell _categoriesComboBoxCell = null;
        /// <summary>
        /// These four values are static, so the bounds saved by FormClosing outlive the instance
        /// and are reused by SetPosition in the next form opened in the same process. A locationX
        /// of 0 is read as "nothing saved yet".
        /// </summary>
        private static int locationX = 0;
        private static int locationY = 0;
        private static int height = 0;
        private static int width = 0;
        #region Constructors

        public SubCategoryDataForm(ExternalCommandData commandData)
        {
            // The designer controls must exist before localization, event wiring and property
            // changes touch them, so this call stays first.
            InitializeComponent();
            // The menu and button texts are set again below from localization keys, so those
            // specific strings override whatever SetControlsText assigned.
            Mui.Localization.SetControlsText(this);
            bidBrowser.hideCopyRow = false;
            bidBrowser.hideInserRow = false;
            bidBrowser.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            bidBrowser.InsertNewDataRow += new EventHandler(bidBrowser_InsertNewDataRow);
            bidBrowser.dataGridView.CurrentCellDirtyStateChanged += new EventHandler(dataGridView_CurrentCellDirtyStateChanged);
            bidBrowser.dataGridView.CellEndEdit += new DataGridViewCellEventHandler(dataGridView_CellEndEdit);
            bidBrowser.SortTreeView = true;
            bidBrowser.hideLastSeparator = true;
            bidBrowser.hideSearch = false;
            buttonOK.Text = Mui.Localization.GetString("buttonOk");
            buttonCancel.Text = Mui.Localization.GetString("buttonCancel");
            menuItemFile.Text = Mui.Localization.GetString("menuItemFile");
            menuItemOpen.Text = Mui.Localization.GetString("menuItemOpen");
            menuItemSave.Text = Mui.Localization.GetString("menuItemSave");
            menuItemAdd.Text = Mui.Localization.GetString("menuItemAdd");
            menuItemSaveView.Text = Mui.Localization.GetString("menuItemSaveView");
            menuItemOpenTemplateDirectory.Text = Mui.Localization.GetString("menuItemOpenTemplateDirectory");
            this.commandData = commandData;
            // The dictionary keys are the texts shown to the user and the values are what gets
            // stored in the category column; CreateCategoriesDataGridViewCombobox and the
            // dirty-state handler both rely on that direction.
            CategoryNamesList = Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.UnitTypeEnumerator.GetAllCategoryStandartName(commandData.Application.ActiveUIDocument.Document);
            // Any failure while building the template combo only turns off list picking for new
            // rows, so it must not stop the form from opening.
            try
            {
                _categoriesComboBoxCell = this.CreateCategoriesDataGridViewCombobox();
            }
            catch
            {
                _categoriesComboBoxCell = null;
            }
            controler = new SubCategoryFormControler();
            // Column visibility, tints, localized headers and the locked Selected cells are all
            // reapplied after each rebind and after each sort, through the two handlers wired
            // here.
            bidBrowser.DataGridView.DataSourceChanged += DataGridView_DataSourceChanged;
            bidBrowser.DataGridView.Sorted += DataGridView_Sorted;
            bidBrowser.GenericButton.Text = Mui.Localization.GetString("buttonSelectParameters");
            // Opens the Select Parameters dialog, which decides which columns stay visible.
            bidBrowser.GenericButton.Click += GenericButton_Click;

            // _defaultParameters is still empty at this point, so only an existing saved XML file
            // can give a list here. Without that file, selectedParameters starts empty and every
            // non-grouping column stays hidden until InitParameters fills the selection.
            List<ParameterInfo> selectedParams = LoadSelectedParameters();
            if (selectedParams != null)
            {
                selectedParameters = new List<string>(selectedParams.Select(x => x.Name));
            }
            else
            {
                selectedParameters = new List<string>();
            }
        }

        /// <summary>
        /// Stops typing in the category combo of a freshly inserted row: autocomplete is turned off
        /// and every key press is swallowed, so a value can only come from the drop-down list. If
        /// the editing control is not a ComboBox, the access through the null cast ends in the
        /// empty catch and nothing changes.
        /// </summary>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            try
            {
                System.Windows.Forms.ComboBox cb = e.Control as System.Windows.Forms.ComboBox;
                cb.AutoCompleteMode = AutoCompleteMode.None;
                cb.KeyPress += new KeyPressEventHandler(combo_KeyPress);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marking each key press as handled keeps the typed characters from reaching the combo's
        /// text.
        /// </summary>
        private void combo_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Adds a row with default values for a new subcategory. It goes directly after the
        /// selected row when one can be found, otherwise at the end of the table. Its category cell
        /// then becomes a pick list, and the dirty-state handler later writes the choice back.
        /// Every error is swallowed, so a failed insert leaves the grid as it was.
        /// </summary>
        private void bidBrowser_InsertNewDataRow(object sender, EventArgs e)
        {
            try
            {
                // Only acts when the grid is bound directly to a DataTable; any other data source
                // makes the whole insert a no-op.
                DataTable d = bidBrowser.dataGridView.DataSource as DataTable;
                if (d != null)
                {
                    DataGridViewRow selRow = null;
                    // A single fully selected row wins. Failing that, when the grid has exactly
                    // one row, the row of the first selected cell is used. In every other case
                    // selRow stays null and the new row is appended.
                    if (bidBrowser.dataGridView.SelectedRows.Count == 1)
                    {
                        selRow = bidBrowser.dataGridView.SelectedRows[0];
                    }
                    else if (bidBrowser.dataGridView.Rows.Count == 1 && bidBrowser.dataGridView.SelectedCells.Count > 0)
                    {
                        selRow = bidBrowser.dataGridView.SelectedCells[0].OwningRow;
                    }

                    TreeNode selNode = bidBrowser.TreeView.SelectedNode;
                    DataRow newRow = bidBrowser.DataTable.NewRow();
                    // Defaults: line weights of 1, black in the three-part semicolon form that
                    // CreateSubCategories splits on ';', and an empty material, which
                    // CreateSubCategories leaves untouched.
                    newRow[GlobalParameters.txtSubCategoryName] = "New SubCategory Name";
                    newRow[GlobalParameters.txtLineWeight] = 1;
                    newRow[GlobalParameters.txtLineWeightForCut] = 1;
                    newRow[GlobalParameters.txtLineColor] = "0;0;0";
                    newRow[GlobalParameters.txtMaterial] = "";
                    // The guid tags this row so that the dirty-state handler and the loop below
                    // can find it again after the grid has rebuilt its rows.
                    _newGuid = Guid.NewGuid().ToString();
                    newRow["guid"] = _newGuid;
                    if (selRow == null)
                    {
                        bidBrowser.DataTable.Rows.Add(newRow);
                    }
                    else
                    {
                        // Grid order can differ from table order after sorting or filtering, so
                        // the selected row's guid is looked up in the table and the new row goes
                        // right after that match. Example: if the selected guid sits at table
                        // index 4, the row is inserted at index 5.
                        int rowIndex = selRow.Index;
                        if (bidBrowser.DataTable.Columns.Contains("guid"))
                        {
                            for (int i = 0; i < bidBrowser.DataTable.Rows.Count; i++)
                            {
                                if (bidBrowser.DataTable.Rows[i]["guid"].ToString().Equals(selRow.Cells["guid"].Value.ToString()))
                                {
                                    rowIndex = i + 1;
                                    break;
                                }
                            }
                            bidBrowser.DataTable.Rows.InsertAt(newRow, rowIndex);
                        }
                    }
                    // Removed again in dataGridView_CellEndEdit, so key blocking only covers the
                    // edit that follows this insert.
                    bidBrowser.dataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridView_EditingControlShowing);
                    // Refreshes the browser from its DataTable so that the inserted row exists
                    // among the grid rows searched below.
                    bidBrowser.UpdateTree(null);

                    if (_categoriesComboBoxCell != null)
                    {
                        foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
                        {
                            // Only the inserted row, identified by _newGuid, gets its category
                            // cell replaced with an editable clone of the template combo.
                            if (row.Cells["guid"].Value.ToString().Equals(_newGuid))
                            {
                                row.Cells[GlobalParameters.txtCategoryName].ReadOnly = false;
                                row.Cells[GlobalParameters.txtCategoryName] = (DataGridViewComboBoxCell)(_categoriesComboBoxCell.Clone());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This method generate DataGridViewComboBoxCell to use when add a new row.
        /// </summary>
        /// <returns> DataGridViewComboBoxCell to use </returns>
        private DataGridViewComboBoxCell CreateCategoriesDataGridViewCombobox()
        {
            // Each dictionary pair is written in swapped order: the table's Key column holds the
            // dictionary value and its Value column holds the dictionary key. With ValueMember
            // "Key" and DisplayMember "Value", the list therefore shows the dictionary keys.
            // Example: a pair (A, B) displays A, and picking it makes the dirty-state handler
            // store CategoryNamesList[A], which is B.
            DataTable dTable = new DataTable();
            dTable.Columns.Add("Key");
            dTable.Columns.Add("Value");
            foreach (KeyValuePair<string, string> kvp in CategoryNamesList)
            { dTable.Rows.Add(new object[] { kvp.Value, kvp.Key }); }

            // A DataView over the table serves as the cell's list source; callers never use this
            // cell directly and only place clones of it into rows.
            var cb = new DataGridViewComboBoxCell
            {
                DataSource = new DataView(dTable),
                ValueMember = "Key",
                DisplayMember = "Value"
            };
            return cb;
        }
        /// <summary>
        /// This method execute after the user wants to validate the change in a DataGridViewRow.
        /// In our case we only handle the event for new row.
        /// </summary>
        /// <param name="sender"> The DataGridView sending the event. </param>
        /// <param name="e"> Event data </param>
        private void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Update the recently added row if we have any.
            if (!string.IsNullOrEmpty(_newGuid))
            {
                // This handler only acts while an inserted row is still waiting for its category
                // and the first selected cell is in the category column; every other edit passes
                // through untouched.
                DataGridView dgv = sender as DataGridView;
                if (dgv != null && dgv.SelectedCells.Count != 0 && dgv.SelectedCells[0].OwningColumn.Name.Equals(GlobalParameters.txtCategoryName))
                {
                    try
                    {
                        string categoryValue = string.Empty;
                        // A cell that is not a combo makes this cast throw into the empty catch,
                        // which leaves _newGuid set so that a later change can still complete the
                        // pick.
                        DataGridViewComboBoxCell cb = (DataGridViewComboBoxCell)dgv.SelectedCells[0];
                        if (cb != null)
                        {
                            // EditedFormattedValue is the text currently shown in the combo, which
                            // is a CategoryNamesList key; the mapped value is what gets written. A
                            // text that is not a key throws and is swallowed.
                            categoryValue = CategoryNamesList[cb.EditedFormattedValue.ToString()];
                            // The combo is swapped for a read-only text cell holding the chosen
                            // value, so each inserted row can have its category picked once only.
                            var tb = new DataGridViewTextBoxCell();
                            tb.Value = categoryValue;
                            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
                            {
                                if (row.Cells["guid"].Value.ToString().Equals(_newGuid))
                                {
                                    row.Cells[GlobalParameters.txtCategoryName] = (DataGridViewTextBoxCell)(tb.Clone());
                                    row.Cells[GlobalParameters.txtCategoryName].Value = categoryValue;
                                    row.Cells[GlobalParameters.txtCategoryName].ReadOnly = true;
                                }
                            }
                        }
                        // The edit is committed before the bound DataRow is written directly, so
                        // the table row and the grid cell end up holding the same category value.
                        bidBrowser.dataGridView.EndEdit();
                        foreach (DataRow row in bidBrowser.DataTable.Rows)
                        {
                            if (row["guid"].ToString().Equals(_newGuid))
                            {
                                row[GlobalParameters.txtCategoryName] = categoryValue;
                                break;
                            }
                        }
                        // Clearing the guid ends the pending-insert state; later category edits on
                        // any row are ignored by this handler until another row is inserted.
                        _newGuid = string.Empty;
                        // The tree is refreshed so the row can be grouped under its newly chosen
                        // category.
                        bidBrowser.UpdateTree(null);
                    }
                    catch { }
                }
            }
        }

        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Unsubscribes the handler added by bidBrowser_InsertNewDataRow, so ordinary edits
            // later on keep normal combo typing.
            bidBrowser.dataGridView.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(dataGridView_EditingControlShowing);

        }

        private void DataGridView_Sorted(object sender, EventArgs e)
        {
            // Sorting rebuilds the row order, so the Selected-cell locks are applied again to
            // whatever rows now show.
            DisableNotFamilyCategories();
        }


        /// <summary>
        /// Used when the caller already has a table: the File menu strip is hidden, the table is
        /// bound, and the parameter list is built from it. The Load handler still runs afterwards.
        /// If the template file exists and passes the format check, Load replaces this table; if it
        /// does not exist, Load shows a message.
        /// </summary>
        public SubCategoryDataForm(ExternalCommandData commandData, DataTable dataTable, Dictionary<string, ColumnInfo> columnInfo)
            : this(commandData)
        {
            menuStrip.Visible = false;
            bidBrowser.Init(commandData, dataTable, controler);
            this.columnInfo = columnInfo;
            this.dataTable = dataTable;
            // Rebuilding the parameters also rewrites the saved selection file with every column
            // of this table.
            InitParameters(dataTable);
        }

        #endregion

        private void SubCategoryDataForm_Load(object sender, EventArgs e)
        {

            // The browser's generic button, which the constructor wired to GenericButton_Click, is
            // disposed on every load; any exception from that is ignored.
            if (bidBrowser.GenericButton != null)
            {
                try
                {
                    bidBrowser.GenericButton.Dispose();
                }
                catch { }
            }
            #region Position the window

            // Restores the bounds saved when the previous instance closed, or places the window at
            // 100,100 if none were saved.
            SetPosition();

            #endregion

            try
            {
                // The template folder is the Path from DataLoadConfiguration.xml when it names an
                // existing directory. A missing, unreadable or invalid setting falls back to the
                // SubCategories folder under the program data folder. Either way SubCategories.txt
                // is appended to form the file name.
                string fileName = string.Empty;
                Forms.DataLoadConfigurationFields dataLoadFieldManage = new Forms.DataLoadConfigurationFields();
                try
                {
                    // Any deserialization failure is turned into null so that the fallback folder
                    // is used below.
                    dataLoadFieldManage = (Forms.DataLoadConfigurationFields)ApplicationData.DeserializeXml(dataLoadFieldManage.GetType(), "DataLoadConfiguration.xml", Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
                }
                catch { dataLoadFieldManage = null; }
                if (dataLoadFieldManage == null)
                {
                    fileName = CurrentComponent.ProgramDataFolder;
                    fileName = Path.Combine(fileName, "SubCategories");
                }
                else
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(dataLoadFieldManage.Path) && Directory.Exists(dataLoadFieldManage.Path))
                        { fileName = dataLoadFieldManage.Path; }
                        else
                        {
                            fileName = CurrentComponent.ProgramDataFolder;
                            fileName = Path.Combine(fileName, "SubCategories");
                        }
                    }
                    catch
                    {
                        fileName = CurrentComponent.ProgramDataFolder;
                        fileName = Path.Combine(fileName, "SubCategories");
                    }
                }
                fileName = Path.Combine(fileName, "SubCategories.txt");

                // A missing template only produces a message; the form stays empty and the Save
                // and Add menu items stay disabled.
                if (File.Exists(fileName))
                {
                    fd = new SubCategoryData(commandData, fileName);
                    // A file that fails the format check is skipped without a message, which also
                    // leaves the form empty.
                    if (fd.goodFormat)
                    {
                        dataTable = fd.ToDataTable();
                        // InitialDataTable keeps every loaded row. dataTable is what the grid, the
                        // Save handler and CreateSubCategories work with, and it may be narrowed
                        // below.
                        InitialDataTable = dataTable.Copy();
                        try
                        {
                            // Filtering only happens when Show All Categories is unchecked; the
                            // designer starts the box checked.
                            if (dataTable != null && !checkBoxShowAllCategories.Checked)
                            {
                                DataTable filtr = FilterDataTableByFamilyCategory();
                                // The result is copied because the filter can return
                                // InitialDataTable itself. Binding a copy keeps grid edits out of
                                // the unfiltered master table.
                                dataTable = null;
                                dataTable = filtr.Copy();
                            }
                        }
                        catch { }
                        _openFiles.Add(fileName);
                        // Parameters are built before Init so that selectedParameters already
                        // lists the columns when the grid first shows them.
                        InitParameters(dataTable);
                        bidBrowser.Init(commandData, dataTable, controler);
                        // Saving and adding only become possible once a table has been loaded
                        // successfully.
                        menuItemSave.Enabled = true;
                        menuItemSaveView.Enabled = true;
                        menuItemAdd.Enabled = true;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageTemplateFileDoesNotExist"), fileName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch { }
        }

        /// <summary>
        /// Restores the row subset captured in bidBrowser_BeforeConfigure. After the browser
        /// reconfigures, only rows whose guid was visible beforehand stay shown. An empty capture
        /// applies no filter, so every row shows.
        /// </summary>
        private void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0)
            {
                bidBrowser.FilterRows(new BidBrowser.ShowRow<object>(a => _currentDataGridRows.Contains((string)((DataRow)a)["guid"])));
            }
        }

        /// <summary>
        /// Takes a snapshot of the guids of the rows now in the grid, for bidBrowser_AfterConfigure
        /// to filter by. The set is always empty before filling, whether it was null or held an
        /// older snapshot.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            if (_currentDataGridRows == null)
            {
                _currentDataGridRows = new HashSet<string>();
            }
            if (_currentDataGridRows != null)
            {
                _currentDataGridRows.Clear();
            }

            foreach (DataGridViewRow r in bidBrowser.dataGridView.Rows)
            {
                // Without a guid column nothing is captured, so bidBrowser_AfterConfigure leaves
                // every row visible.
                if (bidBrowser.dataGridView.Columns.Contains("guid"))
                {
                    _currentDataGridRows.Add((string)r.Cells["guid"].Value);
                }
            }

        }


        #region Parameters

        /// <summary> Loads the selected parameters from XML. </summary>
        private List<ParameterInfo> LoadSelectedParameters()
        {
            // Has three outcomes. If the XML file exists, its list is returned. Otherwise, if
            // _defaultParameters has entries, they are saved, read back, copied into
            // selectedParameters and returned. Otherwise null is returned. Any exception also
            // returns null, which callers read as "no saved selection".
            try
            {
                if (File.Exists(ApplicationData.GetFilePath(_XmlSelectedParametersFile)))
                {
                    return ((List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _XmlSelectedParametersFile));
                }
                else if (_defaultParameters != null && _defaultParameters.Count > 0)
                {
                    SaveSelectedParameters(_defaultParameters);
                    // Reading the list back after saving returns it as stored in XML, not the
                    // in-memory default objects.
                    List<ParameterInfo> self = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _XmlSelectedParametersFile);
                    selectedParameters = new List<string>(self.Select(x => x.Name));
                    return self;
                }
                return null;
            }
            catch { return null; }
        }

        /// <summary> Saves the selected parameters. </summary>
        /// <param name="selectedParameters"> Selected parameters. </param>
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            // A save failure is reported in a message box and not rethrown, so callers carry on
            // with their in-memory selection.
            try
            {
                ApplicationData.SerializeXml(selectedParameters, _XmlSelectedParametersFile);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Offers every column, together with the current saved selection, in SelectElementsForm.
        /// On OK the choice is saved, reduced to plain names, and applied by rerunning the
        /// data-source handler without rebinding the grid.
        /// </summary>
        private void GenericButton_Click(object sender, EventArgs e)
        {
            SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(form.SelectedParameters);

                selectedParameters = new List<string>(form.SelectedParameters.Select(x => x.Name));
                // The grid is passed as sender because DataGridView_DataSourceChanged casts its
                // sender to DataGridView.
                this.DataGridView_DataSourceChanged(bidBrowser.DataGridView, e);
            }
        }

        /// <summary>
        /// Gives each input-file column that is present in the grid and not a grouping field the
        /// fixed background colour ARGB (255, 220, 231, 163).
        /// </summary>
        private void SetReadOnly(bool readOnly)
        {
            foreach (string cName in inputColumns)
            {
                if (bidBrowser.DataGridView.Columns.Contains(cName))
                {
                    if (!bidBrowser.GroupFields.Contains(cName))
                    {
                        bidBrowser.DataGridView.Columns[cName].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 220, 231, 163);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each rebind and when called from GenericButton_Click. A column stays visible
        /// only when its plain name is in selectedParameters or the browser groups by it. Then the
        /// count label, the localized headers and the locked Selected cells are refreshed, in that
        /// order.
        /// </summary>
        private void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dg = (DataGridView)sender;
            if (dg.Columns.Count > 0)
            {
                SetReadOnly(true);
            }
            foreach (DataGridViewColumn column in dg.Columns)
            {
                // Grid column names go through GlobalParameters.GetColumnName to match the plain
                // names in the selection list, while grouping fields are compared by raw column
                // name.
                string plainColumnName = GlobalParameters.GetColumnName(column.Name); ;
                column.Visible = selectedParameters.Contains(plainColumnName) || bidBrowser.GroupFields.Contains(column.Name);
            }
            // The label shows the localized prefix followed by the grid's current row count; with
            // a prefix P and 12 rows it reads P12.
            labelNumberOfElements.Text = Mui.Localization.GetString("labelNumberOfElements") + dg.Rows.Count.ToString();
            SetGridMultiLanguage();
            DisableNotFamilyCategories();
        }

        /// <summary>
        /// Creates one ParameterInfo per column except guid, each in the "BID Grouping" group with
        /// its global caption, and adds it to both _defaultParameters and allParameters. The
        /// defaults are then saved as the selection file, which replaces any earlier saved choice,
        /// and read back. After each load every column is selected again.
        /// </summary>
        private void InitParameters(DataTable dataTable)
        {
            allParameters = new Dictionary<string, ParameterInfo>();
            foreach (DataColumn dc in dataTable.Columns)
            {
                // guid is skipped, whatever its case, so it never appears in Select Parameters and
                // its grid column stays hidden unless the browser groups by it.
                if (!dc.ColumnName.ToLower().Equals("guid"))
                {
                    string _parameterName = GlobalParameters.GetColumnName(dc.ColumnName);
                    string _caption = GlobalParameters.GetGlobalCaptionName(dc.ColumnName);

                    this._defaultParameters.Add(new ParameterInfo(_parameterName, false, "BID Grouping", _caption));
                    allParameters.Add(_parameterName, new ParameterInfo(_parameterName, false, "BID Grouping", _caption));
                }
            }

            // This overwrites the saved selection from SelectElementsForm with the full column
            // list of the table just loaded.
            this.SaveSelectedParameters(_defaultParameters);
            {
                List<ParameterInfo> selectedParams = LoadSelectedParameters();
                // A null result from a failed read keeps the previous selectedParameters.
                if (selectedParams != null)
                {
                    selectedParameters = new List<string>(selectedParams.Select(x => x.Name));
                }
                commonParameters = new Dictionary<string, ParameterInfo>();
                // The Select Parameters button is made visible once there are columns to choose
                // from.
                bidBrowser.GenericButton.Visible = true;

            }

        }
        #endregion

        #region Menu functions
        /// <summary>
        /// Replaces the loaded data with one or more chosen files. The first file sets the column
        /// layout and must pass the format check; otherwise the data stays unchanged. Each further
        /// file is appended only when all of its columns exist in that layout. Example: a second
        /// file with the same columns is merged, and one that adds a column D is rejected with a
        /// message naming it.
        /// </summary>
        private void miOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fd.FilterIndex = 1;
            fd.RestoreDirectory = true;
            fd.Multiselect = true;

            if (fd.ShowDialog() == DialogResult.OK)
            {
                if (fd.FileNames != null && fd.FileNames.Count() > 0)
                {
                    // The list is cleared before the first file is checked and refilled only with
                    // files whose rows are actually taken in.
                    _openFiles.Clear();
                    this.fd = new SubCategoryData(commandData, fd.FileNames[0]);
                    if (this.fd.goodFormat)
                    {
                        dataTable = this.fd.ToDataTable();
                        _openFiles.Add(fd.FileNames[0]);
                        // The loop starts at index 1 because the first file already seeded
                        // dataTable and its columns.
                        for (int i = 1; i < fd.FileNames.Length; i++)
                        {
                            this.fd = new SubCategoryData(commandData, fd.FileNames[i]);
                            DataTable d = this.fd.ToDataTable();
                            bool addFile = true;
                            foreach (DataColumn col in d.Columns)
                            {
                                if (!dataTable.Columns.Contains(col.ColumnName))
                                {
                                    addFile = false;
                                }
                            }
                            if (addFile)
                            {
                                _openFiles.Add(fd.FileNames[i]);
                                foreach (DataRow row in d.Rows)
                                {
                                    // Values are copied column by column, by name, into a row of
                                    // dataTable's layout.
                                    DataRow newRow = dataTable.NewRow();
                                    foreach (DataColumn col in dataTable.Columns)
                                    {
                                        newRow[col.ColumnName] = row[col.ColumnName];
                                    }
                                    dataTable.Rows.Add(newRow);
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), fd.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                        try
                        {
                            // The merged set becomes the new master before any filtering, so the
                            // Show All toggle can restore it later.
                            InitialDataTable = dataTable.Copy();
                            if (dataTable != null && !checkBoxShowAllCategories.Checked)
                            {
                                DataTable filtr = FilterDataTableByFamilyCategory();
                                dataTable = null;
                                dataTable = filtr.Copy();
                            }
                        }
                        catch { }
                        // Rebuilding the parameters resets the visible columns to every column of
                        // the new table.
                        InitParameters(dataTable);
                        bidBrowser.Init(commandData, dataTable, controler);
                        menuItemSave.Enabled = true;
                        menuItemSaveView.Enabled = true;
                        menuItemAdd.Enabled = true;
                    }

                }
            }
        }

        /// <summary>
        /// Same flow as miOpen_Click, except that the dialog starts in the SubCategories folder
        /// under the program data folder when it exists. The Path from DataLoadConfiguration.xml is
        /// not consulted here.
        /// </summary>
        private void miOpenTemplateDirectory_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();

            string folder = CurrentComponent.ProgramDataFolder;
            folder = Path.Combine(folder, "SubCategories");
            if (Directory.Exists(folder))
            {
                fd.InitialDirectory = folder;
            }
            fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fd.FilterIndex = 1;
            fd.RestoreDirectory = true;
            fd.Multiselect = true;
            if (fd.ShowDialog() == DialogResult.OK)
            {
                if (fd.FileNames != null && fd.FileNames.Count() > 0)
                {
                    _openFiles.Clear();
                    // As in miOpen_Click, the first file decides the column layout and must pass
                    // the format check before anything is replaced.
                    this.fd = new SubCategoryData(commandData, fd.FileNames[0]);
                    if (this.fd.goodFormat)
                    {
                        dataTable = this.fd.ToDataTable();
                        _openFiles.Add(fd.FileNames[0]);
                        for (int i = 1; i < fd.FileNames.Length; i++)
                        {
                            this.fd = new SubCategoryData(commandData, fd.FileNames[i]);
                            DataTable d = this.fd.ToDataTable();
                            bool addFile = true;
                            foreach (DataColumn col in d.Columns)
                            {
                                if (!dataTable.Columns.Contains(col.ColumnName))
                                {
                                    addFile = false;
                                }
                            }
                            if (addFile)
                            {
                                _openFiles.Add(fd.FileNames[i]);
                                foreach (DataRow row in d.Rows)
                                {
                                    DataRow newRow = dataTable.NewRow();
                                    foreach (DataColumn col in dataTable.Columns)
                                    {
                                        newRow[col.ColumnName] = row[col.ColumnName];
                                    }
                                    dataTable.Rows.Add(newRow);
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), fd.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                        try
                        {
                            // The master copy is taken from the merged table before filtering, as
                            // in the other load paths.
                            InitialDataTable = dataTable.Copy();
                            if (dataTable != null && !checkBoxShowAllCategories.Checked)
                            {
                                DataTable filtr = FilterDataTableByFamilyCategory();
                                dataTable = null;
                                dataTable = filtr.Copy();
                            }
                        }
                        catch { }
                        InitParameters(dataTable);
                        bidBrowser.Init(commandData, dataTable, controler);
                        menuItemSave.Enabled = true;
                        menuItemSaveView.Enabled = true;
                        menuItemAdd.Enabled = true;
                    }

                }
            }
        }

        /// <summary>
        /// For each grid row whose category differs from the owner family's category name, the
        /// Selected cell is greyed, cleared and made read-only. The comparison ignores case and
        /// surrounding spaces. Outside a family document the name is empty, so every row is locked.
        /// Errors in a single row, such as a null category value, are swallowed and that row is
        /// left as it was.
        /// </summary>
        private void DisableNotFamilyCategories()
        {
            // Computed once, before the loop, since every row is compared against the same family
            // category.
            string FamilyCategoryOST = GetOwnerFamilyCategoryOST();
            if (bidBrowser != null && bidBrowser.dataGridView != null && bidBrowser.dataGridView.Rows != null && bidBrowser.dataGridView.Rows.Count > 0)
            {
                foreach (DataGridViewRow r in bidBrowser.dataGridView.Rows)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(FamilyCategoryOST) || r.Cells[GlobalParameters.txtCategoryName].Value.ToString().Trim().ToLower() != FamilyCategoryOST.Trim().ToLower())
                        {
                            r.Cells[GlobalParameters.Selected_ColumnHeaderName].Style.BackColor = System.Drawing.Color.LightGray;
                            // Clearing and locking the cell keeps the user from ticking rows that
                            // belong to other categories.
                            r.Cells[GlobalParameters.Selected_ColumnHeaderName].Value = false;
                            r.Cells[GlobalParameters.Selected_ColumnHeaderName].ReadOnly = true;
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Appends rows from more files to InitialDataTable. A path already listed in _openFiles,
        /// or a file whose columns are not all in dataTable, is reported and skipped. dataTable is
        /// then rebuilt from the master, filtered again when Show All is unchecked, given back the
        /// earlier Selected ticks by guid, and rebound.
        /// </summary>
        private void miAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fd.FilterIndex = 1;
            fd.RestoreDirectory = true;
            fd.Multiselect = true;

            if (fd.ShowDialog() == DialogResult.OK)
            {
                for (int i = 0; i < fd.FileNames.Length; i++)
                {
                    // A path that is already loaded is reported with a message instead of being
                    // read a second time.
                    if (!_openFiles.Contains(fd.FileNames[i]))
                    {
                        this.fd = new SubCategoryData(commandData, fd.FileNames[i]);
                        if (this.fd.goodFormat)
                        {
                            DataTable d = this.fd.ToDataTable();
                            bool addFile = true;

                            foreach (DataColumn col in d.Columns)
                            {
                                if (!dataTable.Columns.Contains(col.ColumnName))
                                {
                                    addFile = false;
                                }
                            }
                            if (addFile)
                            {
                                _openFiles.Add(fd.FileNames[i]);
                                foreach (DataRow row in d.Rows)
                                {
                                    // New rows go into InitialDataTable, not dataTable, because
                                    // dataTable is rebuilt from the master below.
                                    DataRow newRow = this.InitialDataTable.NewRow();
                                    foreach (DataColumn col in dataTable.Columns)
                                    {
                                        newRow[col.ColumnName] = row[col.ColumnName];
                                    }
                                    this.InitialDataTable.Rows.Add(newRow);
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageNotSameType"), fd.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageAlreadyOpen"), fd.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                {
                    try
                    {
                        // A snapshot of the current rows keeps the user's ticks so they survive
                        // the rebuild.
                        DataTable selectedData = null;
                        if (dataTable != null && dataTable.Rows != null)
                        {
                            try
                            {
                                selectedData = dataTable.Copy();
                            }
                            catch { selectedData = null; }
                        }
                        // The rebuilt working table is a copy, so the grid never edits the master
                        // table directly.
                        dataTable = this.InitialDataTable.Copy();
                        if (dataTable != null && !checkBoxShowAllCategories.Checked)
                        {
                            DataTable filtr = FilterDataTableByFamilyCategory();
                            dataTable = null;
                            dataTable = filtr.Copy();
                        }

                        // Ticks are carried over by guid matching in nested loops. Example: a row
                        // with guid g that was ticked before gets its Selected value copied to the
                        // rebuilt row with guid g, while rows that just came from added files keep
                        // the value read from their file.
                        if (selectedData != null && selectedData.Rows.Count > 0 && dataTable != null && dataTable.Rows.Count > 0)
                        {
                            try
                            {
                                foreach (DataRow row in selectedData.Rows)
                                {
                                    foreach (DataRow r in dataTable.Rows)
                                    {
                                        if (r["guid"].ToString().Equals(row["guid"].ToString()))
                                        {
                                            // DBNull and null values are skipped, so the rebuilt
                                            // row keeps its own value in those cases.
                                            if (row[GlobalParameters.txtSelected] != DBNull.Value && row[GlobalParameters.txtSelected] != null)
                                            {
                                                try
                                                {
                                                    r[GlobalParameters.txtSelected] = row[GlobalParameters.txtSelected];
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    catch { }

                    // The rebind sits outside the try, so the grid is refreshed with whatever
                    // dataTable holds even after an error.
                    bidBrowser.Init(commandData, dataTable, controler);
                }
            }
        }

        /// <summary>
        /// This method localize the header name for each of the grid table columns.
        /// </summary>
        public void SetGridMultiLanguage()
        {
            // Reads the saved selection from XML again on every call. For each entry with an
            // mlCode, it relabels the column that GlobalParameters.GettxtName maps that code to
            // with the localized string. The Selected column, when present, is made sortable. With
            // no saved list nothing changes.
            List<ParameterInfo> selectedParams = LoadSelectedParameters();
            DataGridView dg = bidBrowser.dataGridView;
            if (selectedParams != null)
            {
                foreach (ParameterInfo p in selectedParams)
                {
                    if (!string.IsNullOrEmpty(p.mlCode))
                    {
                        // The column name is derived from the localization code, not from the
                        // parameter name, so entries without an mlCode are left alone.
                        string tx = GlobalParameters.GettxtName(p.mlCode);
                        if (dg.Columns.Contains(tx))
                        {
                            dg.Columns[tx].HeaderText = Mui.Localization.GetString(p.mlCode);
                        }
                    }
                }

                try
                {
                    // The Selected column is looked up through its caption code
                    // "globalCaptionSelected".
                    string tx = GlobalParameters.GettxtName("globalCaptionSelected");
                    if (dg.Columns.Contains(tx))
                    {
                        dg.Columns[tx].SortMode = DataGridViewColumnSortMode.Automatic;
                    }
                }
                catch { }
            }

        }

        /// <summary>
        /// The dialog result follows the button the user presses in the summary box at the end of
        /// CreateSubCategories. Setting DialogResult closes a modal form in both cases.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            if (CreateSubCategories())
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handles each row of dataTable whose Selected value is true. It resolves the row's
        /// category by BuiltInCategory name, ignoring case, then creates the named subcategory or
        /// reuses an existing one, and sets its material, projection and cut line weights and line
        /// colour. Document changes run inside SubTransactions, which need an enclosing open
        /// transaction. The method returns true only when the user presses OK on the final summary.
        /// </summary>
        private bool CreateSubCategories()
        {
            int created = 0;
            int selectedElements = 0;
            // Reset at the start of each run so the "not cuttable" notice appears at most once per
            // run.
            this.showIsNotCutable = true;
            Dictionary<string, Category> listCategory = new Dictionary<string, Category>();

            // The keys are BuiltInCategory enum names in lower case, and each row's category text
            // is lower-cased and looked up among them. On a duplicate key the first category found
            // is kept.
            foreach (Category c in commandData.Application.ActiveUIDocument.Document.Settings.Categories)
            {
                if (c != null && c.Id != null)
                {
                    try
                    {
                        // An id with no matching enum member still casts, and its ToString gives
                        // the number; for example an id of 12345 becomes the key "12345".
                        var category = (BuiltInCategory)c.Id.IntegerValue;
                        if (category != null)
                        {
                            string bi_category = category.ToString();
                            if (!listCategory.ContainsKey(bi_category.ToLower()))
                            {
                                listCategory.Add(bi_category.ToLower(), c);
                            }
                        }
                    }
                    catch { }
                }
            }

            // Materials are keyed by lower-case name, so the material text in a row is matched
            // regardless of case.
            Dictionary<string, Material> listMaterials = new Dictionary<string, Material>();
            FilteredElementCollector col = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);
            List<Element> materials = col.OfCategory(BuiltInCategory.OST_Materials).OfClass(typeof(Autodesk.Revit.DB.Material)).ToList();
            foreach (Material m in materials)
            {
                if (m != null && !string.IsNullOrEmpty(m.Name) && !listMaterials.ContainsKey(m.Name))
                {
                    listMaterials.Add(m.Name.ToLower(), m);
                }
            }

            foreach (DataRow row in this.dataTable.Rows)
            {
                // DBNull counts as unticked. Any other value is cast to bool, and every row that
                // passes counts toward selectedElements.
                if (row[GlobalParameters.txtSelected] != DBNull.Value && (bool)row[GlobalParameters.txtSelected])
                {
                    selectedElements++;
                    if (!string.IsNullOrEmpty((string)row[GlobalParameters.txtCategoryName]))
                    {
                        string categoryName = (string)row[GlobalParameters.txtCategoryName];
                        if (listCategory.ContainsKey(categoryName.ToLower()))
                        {
                            Category c = listCategory[categoryName.ToLower()];
                            // Categories that cannot take subcategories are skipped without a
                            // message; such rows count as selected but not as created.
                            if (c.CanAddSubcategory)
                            {
                                Dictionary<string, Category> subcategories = new Dictionary<string, Category>();
                                // Existing subcategory names are collected for an exact,
                                // case-sensitive match against the row's name.
                                foreach (Category cSubs in c.SubCategories)
                                {
                                    if (!subcategories.ContainsKey(cSubs.Name))
                                    {
                                        subcategories.Add(cSubs.Name, cSubs);
                                    }
                                }
                                bool createSubCat = true;
                                bool continueSubcat = true;
                                string subCatName = (string)row[GlobalParameters.txtSubCategoryName];
                                // For an existing name, Yes reuses that subcategory and still
                                // applies the row's properties to it; No skips the row entirely.
                                if (subcategories.ContainsKey(subCatName))
                                {
                                    DialogResult subcExists = System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageSubcategoryAlreadyExists"), subCatName, c.Name), CurrentPackage.Package.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                                    if (subcExists == DialogResult.Yes)
                                    {
                                        createSubCat = false;
                                        continueSubcat = true;
                                        // A reused subcategory also counts toward created, so the
                                        // summary counts rows handled, not only new subcategories.
                                        created = created + 1;
                                    }
                                    else
                                    {
                                        createSubCat = false;
                                        continueSubcat = false;
                                    }
                                }
                                if (c != null && !string.IsNullOrEmpty(subCatName))
                                {
                                    Category c2 = null;
                                    if (createSubCat)
                                    {
                                        // Each new subcategory gets its own SubTransaction, so a
                                        // failure rolls back only this row's creation.
                                        SubTransaction subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                                        subTransaction.Start();
                                        try
                                        {
                                            c2 = commandData.Application.ActiveUIDocument.Document.Settings.Categories.NewSubcategory(c, (string)row[GlobalParameters.txtSubCategoryName]);
                                            subTransaction.Commit();
                                            created = created + 1;
                                        }
                                        catch (Exception ex)
                                        {
                                            // Rollback happens only while the subtransaction is
                                            // still started, because a failed Commit can leave it
                                            // in another state.
                                            if (subTransaction.GetStatus() == TransactionStatus.Started)
                                            {
                                                subTransaction.RollBack();
                                            }
                                            System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + c.Name, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            // A failed creation skips the whole row, so none of
                                            // its properties are applied.
                                            continue;
                                        }
                                    }
                                    else if (continueSubcat)
                                    {
                                        c2 = subcategories[subCatName];
                                    }
                                    // From here on c2 is either the subcategory just created or
                                    // the existing one the user chose to reuse.
                                    if (continueSubcat)
                                    {
                                        if (!string.IsNullOrEmpty((string)row[GlobalParameters.txtMaterial]))
                                        {
                                            string material = (string)row[GlobalParameters.txtMaterial];
                                            if (!string.IsNullOrEmpty(material.Trim()))
                                            {
                                                // The name is trimmed and lower-cased to match the
                                                // keys of listMaterials.
                                                if (listMaterials.ContainsKey(material.Trim().ToLower()))
                                                {
                                                    try
                                                    {
                                                        c2.Material = listMaterials[material.Trim().ToLower()];
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }
                                                }
                                                else
                                                {
                                                    // An unknown material name triggers a question; No
                                                    // leaves the subcategory's material unchanged.
                                                    DialogResult createMaterial = System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageMaterialDoesNotExist"), material.Trim()), CurrentPackage.Package.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                                                    if (createMaterial == DialogResult.Yes)
                                                    {
                                                        try
                                                        {
                                                            SubTransaction subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                                                            subTransaction.Start();
                                                            try
                                                            {
                                                                // Creating the material and assigning it happen
                                                                // inside one subtransaction, so a failure undoes
                                                                // both.
                                                                ElementId mID = Material.Create(commandData.Application.ActiveUIDocument.Document, material.Trim());
                                                                c2.Material = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, mID) as Material;
                                                                subTransaction.Commit();
                                                                // The new material is cached under its lower-case
                                                                // name, so a later row naming it again finds it
                                                                // without a new prompt.
                                                                listMaterials[material.Trim().ToLower()] = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, mID) as Material;
                                                                foreach (Material m in materials)
                                                                {
                                                                    if (m != null && !string.IsNullOrEmpty(m.Name) && !listMaterials.ContainsKey(m.Name.ToLower()))
                                                                    {
                                                                        listMaterials.Add(m.Name.ToLower(), m);
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                if (subTransaction.GetStatus() == TransactionStatus.Started)
                                                                {
                                                                    subTransaction.RollBack();
                                                                }
                                                                System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        try
                                        {
                                            // Projection weight: text that does not parse becomes
                                            // 1, values above 16 are capped at 16 with a notice,
                                            // and values up to 16 pass unchanged. Example: "20"
                                            // becomes 16 and "abc" becomes 1.
                                            if (!string.IsNullOrEmpty((string)row[GlobalParameters.txtLineWeight]))
                                            {
                                                string lineWeight = (string)row[GlobalParameters.txtLineWeight];
                                                int lw = 1;
                                                if (!string.IsNullOrEmpty(lineWeight))
                                                {
                                                    try
                                                    {
                                                        lw = Convert.ToInt32(lineWeight);
                                                    }
                                                    catch
                                                    {
                                                        lw = 1;
                                                    }
                                                }
                                                if (lw > 16)
                                                {
                                                    System.Windows.Forms.MessageBox.Show(Mui.Localization.GetString("messageToBigLineWeight"), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                    lw = 16;
                                                }
                                                try
                                                {
                                                    c2.SetLineWeight(lw, GraphicsStyleType.Projection);
                                                }
                                                catch (Exception ex)
                                                {
                                                    System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    // A failure here skips the rest of this row, so its
                                                    // cut weight and colour are not set.
                                                    continue;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }

                                        try
                                        {
                                            if (!string.IsNullOrEmpty((string)row[GlobalParameters.txtLineWeightForCut]))
                                            {
                                                // Cut weight uses the same parse and cap rules but
                                                // applies only to cuttable categories; other
                                                // categories get a single notice per run.
                                                if (c.IsCuttable)
                                                {
                                                    string lineWeight = (string)row[GlobalParameters.txtLineWeightForCut];
                                                    int lw = 1;
                                                    if (!string.IsNullOrEmpty(lineWeight))
                                                    {
                                                        try
                                                        {
                                                            lw = Convert.ToInt32(lineWeight);
                                                        }
                                                        catch
                                                        {
                                                            lw = 1;
                                                        }
                                                    }
                                                    if (lw > 16)
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(Mui.Localization.GetString("messageToBigLineWeight"), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                        lw = 16;
                                                    }
                                                    c2.SetLineWeight(lw, GraphicsStyleType.Cut);
                                                }
                                                else
                                                {
                                                    if (this.showIsNotCutable)
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageCategoryIsNotCuttable"), categoryName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                        this.showIsNotCutable = false;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }

                                        try
                                        {
                                            // The colour is the "a;b;c" form. Each part is parsed
                                            // as Int16, cast to byte, and passed in file order to
                                            // the Autodesk.Revit.DB.Color constructor, whose
                                            // parameters are red, green and blue. Example:
                                            // "255;0;0" yields red. In an unchecked context, a
                                            // part of 300 becomes 44 after the byte cast.
                                            string color = string.Empty;
                                            if (!string.IsNullOrEmpty((string)row[GlobalParameters.txtLineColor]))
                                            {
                                                color = (string)row[GlobalParameters.txtLineColor];
                                            }
                                            if (!string.IsNullOrEmpty(color))
                                            {
                                                string[] colorParts = color.Split(new char[] { ';' });
                                                // Any value without exactly three parts is ignored
                                                // and the colour stays as it was.
                                                if (colorParts.Length == 3)
                                                {
                                                    try
                                                    {
                                                        var blue = Convert.ToInt16(colorParts[0]);
                                                        var green = Convert.ToInt16(colorParts[1]);
                                                        var red = Convert.ToInt16(colorParts[2]);

                                                        c2.LineColor = new Autodesk.Revit.DB.Color((byte)blue, (byte)green, (byte)red);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        // A bad part skips the rest of the row; colour is
                                                        // the last property set, so nothing else is lost.
                                                        continue;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The summary shows the created count, which includes reused subcategories, and the
            // number of ticked rows. OK returns true and Cancel returns false.
            DialogResult res = System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageCreatedSubCategories"), created, selectedElements), CurrentPackage.Package.DisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            if (res == DialogResult.OK)
            { return true; }
            return false;
        }

        /// <summary>
        /// Writes the current dataTable, which is the filtered set when Show All Categories is off,
        /// using the SubCategoryData instance from the last file read.
        /// </summary>
        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fd.FilterIndex = 1;
            // The dialog starts in the user's Documents folder when that path resolves; otherwise
            // it restores the directory it was opened from.
            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
            {
                fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                fd.RestoreDirectory = true;
            }
            if (fd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    this.fd.SaveToFile(dataTable, fd.FileName);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Saves only the rows currently in the grid's data source, copied into a new table with
        /// dataTable's column names and types.
        /// </summary>
        private void miSaveView_Click(object sender, EventArgs e)
        {
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fd.FilterIndex = 1;
            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
            {
                fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                fd.RestoreDirectory = true;
            }
            if (fd.ShowDialog() == DialogResult.OK)
            {
                // The grid's data source is the table actually shown, which can differ from
                // dataTable after the browser rebinds it.
                DataTable data = (DataTable)bidBrowser.DataGridView.DataSource;
                DataTable newDataTable = new DataTable();
                foreach (DataColumn col in dataTable.Columns)
                {
                    newDataTable.Columns.Add(col.ColumnName, col.DataType);
                }
                {
                    foreach (DataRow row in data.Rows)
                    {
                        DataRow newRow = newDataTable.NewRow();
                        foreach (DataColumn col in data.Columns)
                        {
                            // Values are copied by the source table's column names, so every
                            // column of the grid source must also exist in dataTable.
                            newRow[col.ColumnName] = row[col.ColumnName];
                        }
                        newDataTable.Rows.Add(newRow);
                    }
                    try
                    {
                        this.fd.SaveToFile(newDataTable, fd.FileName);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// CheckBox toggles Checked before raising Click, so Checked here is already the new state.
        /// Checked restores every row from InitialDataTable and keeps the ticks; unchecked filters
        /// to the owner family's category.
        /// </summary>
        private void checkBoxShowAllCategories_Click(object sender, EventArgs e)
        {
            if (dataTable != null)
            {
                // show all categories
                if (checkBoxShowAllCategories.Checked)
                {
                    if (InitialDataTable != null)
                    {
                        try
                        {
                            // The current ticks are saved so they can be copied onto the restored
                            // full set by guid.
                            DataTable selectedData = null;
                            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                            {
                                try
                                {
                                    selectedData = dataTable.Copy();
                                }
                                catch { selectedData = null; }
                            }
                            dataTable = null;
                            // A copy of the master is bound, which keeps grid edits out of
                            // InitialDataTable.
                            dataTable = InitialDataTable.Copy();
                            if (selectedData != null && selectedData.Rows.Count > 0 && dataTable != null && dataTable.Rows.Count > 0)
                            {
                                try
                                {
                                    foreach (DataRow row in selectedData.Rows)
                                    {
                                        foreach (DataRow r in dataTable.Rows)
                                        {
                                            if (r["guid"].ToString().Equals(row["guid"].ToString()))
                                            {
                                                if (row[GlobalParameters.txtSelected] != DBNull.Value && row[GlobalParameters.txtSelected] != null)
                                                {
                                                    try
                                                    {
                                                        r[GlobalParameters.txtSelected] = row[GlobalParameters.txtSelected];
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch { }
                            }
                            bidBrowser.Init(commandData, dataTable, controler);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Even after an error the grid is rebound, so it never keeps pointing
                            // at a table that was replaced.
                            bidBrowser.Init(commandData, dataTable, controler);
                        }
                    }
                }
                // show informated categories
                else
                {
                    // The filter both empties and refills dataTable and copies the earlier ticks
                    // back itself, so nothing else is carried over here.
                    DataTable filtr = FilterDataTableByFamilyCategory();
                    if (dataTable != null)
                    {
                        try
                        {
                            dataTable = null;
                            // The result is copied because the filter may return InitialDataTable
                            // itself.
                            dataTable = filtr.Copy();
                            bidBrowser.Init(commandData, dataTable, controler);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            bidBrowser.Init(commandData, dataTable, controler);
                        }
                    }
                    else
                    {
                        if (InitialDataTable != null)
                        {
                            try
                            {
                                dataTable = null;
                                dataTable = InitialDataTable.Copy();
                                bidBrowser.Init(commandData, dataTable, controler);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                dataTable = null;
                                dataTable = InitialDataTable.Copy();
                                bidBrowser.Init(commandData, dataTable, controler);
                            }
                        }

                    }
                }
            }
            else
            {
                // With nothing loaded there is nothing to filter, so the box is forced back to
                // checked.
                checkBoxShowAllCategories.Checked = true;
            }
        }

        /// <summary>
        /// This method filter the input DataTable by Revit Family Category.
        /// If the InitialDataTable not conteine the conform data, then return the InitialDataTable.
        /// If the dataTable conteine any "Selected" values for input row, copy them to the filtered rows.
        /// </summary>
        /// <returns> Filtered DataTable </returns>
        private DataTable FilterDataTableByFamilyCategory()
        {
            // Filtering only applies in a family document. The owner family's category becomes its
            // BuiltInCategory name and is matched, trimmed and ignoring case, against each master
            // row's category. dataTable itself is emptied and refilled with the matches, which get
            // back the Selected values of the earlier rows by guid. Outside a family document
            // dataTable is returned unchanged.
            Document d = commandData.Application.ActiveUIDocument.Document;
            if (d != null && d.OwnerFamily != null && d.OwnerFamily.FamilyCategory != null && d.OwnerFamily.FamilyCategory.Id != null)
            {
                BuiltInCategory oribcat = (BuiltInCategory)d.OwnerFamily.FamilyCategory.Id.IntegerValue;
                if (oribcat != null)
                {
                    string familyCategoryOST = oribcat.ToString();
                    if (!string.IsNullOrEmpty(familyCategoryOST))
                    {
                        DataTable selectedData = null;
                        if (dataTable != null && dataTable.Rows != null)
                        {
                            try
                            {
                                selectedData = dataTable.Copy();
                            }
                            catch { selectedData = null; }
                            // Clearing only the rows keeps the column layout, so matching master
                            // rows can be copied in by column name.
                            dataTable.Rows.Clear();
                        }
                        else
                        {
                            // With no working table, one is built with the master's column names;
                            // no types are given, so each column gets the DataTable default type.
                            dataTable = new DataTable();
                            foreach (DataColumn col in InitialDataTable.Columns)
                            {
                                dataTable.Columns.Add(col.ColumnName);
                            }
                        }
                        {
                            if (dataTable != null && dataTable.Columns != null && dataTable.Columns.Count > 0)
                            {
                                foreach (DataRow inputFileRow in InitialDataTable.Rows)
                                {
                                    string rowCategory = string.Empty;
                                    try
                                    {
                                        rowCategory = (string)inputFileRow[GlobalParameters.txtCategoryName];
                                        if (!string.IsNullOrEmpty(rowCategory) && rowCategory.Trim().ToLower().Equals(familyCategoryOST.ToLower()))
                                        {
                                            DataRow newRow = dataTable.NewRow();
                                            foreach (DataColumn inpColumn in InitialDataTable.Columns)
                                            {
                                                newRow[inpColumn.ColumnName] = inputFileRow[inpColumn.ColumnName];
                                            }
                                            dataTable.Rows.Add(newRow);
                                        }
                                    }
                                    catch { }
                                }
                            }
                            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count == 0)
                            {
                                // When nothing matches, the box is rechecked and the full master
                                // is returned. Setting Checked in code does not raise Click, so
                                // the click handler is not re-entered.
                                checkBoxShowAllCategories.Checked = true;
                                System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageCategoryNotFoundInFile"), familyCategoryOST), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                return InitialDataTable;
                            }
                            {
                                // Ticks are copied only when both the snapshot and the filtered
                                // table have rows.
                                if (selectedData != null && selectedData.Rows.Count > 0 && dataTable != null && dataTable.Rows.Count > 0)
                                {
                                    try
                                    {
                                        foreach (DataRow row in selectedData.Rows)
                                        {
                                            foreach (DataRow r in dataTable.Rows)
                                            {
                                                if (r["guid"].ToString().Equals(row["guid"].ToString()))
                                                {
                                                    if (row[GlobalParameters.txtSelected] != DBNull.Value && row[GlobalParameters.txtSelected] != null)
                                                    {
                                                        try
                                                        {
                                                            r[GlobalParameters.txtSelected] = row[GlobalParameters.txtSelected];
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                }
                                return dataTable;
                            }
                        }
                    }
                    return InitialDataTable;
                }
                System.Windows.Forms.MessageBox.Show(string.Format(Mui.Localization.GetString("messageCategoryWasNotFoundInTxtFile"), d.OwnerFamily.FamilyCategory.Name), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return InitialDataTable;
            }
            // Outside a family document there is no owner category, so the working table is
            // returned as it stands.
            return dataTable;
        }
        /// <summary>
        /// Mehods get Revit Family Category name in OST format.
        /// </summary>
        /// <returns> Revit Family Category name in OST format </returns>
        private string GetOwnerFamilyCategoryOST()
        {
            // Returns the BuiltInCategory name of the owner family's category, or an empty string
            // outside a family document; DisableNotFamilyCategories then locks every row.
            string FamilyCategoryOST = string.Empty;
            Document familyDoc = commandData.Application.ActiveUIDocument.Document;
            if (familyDoc != null && familyDoc.OwnerFamily != null && familyDoc.OwnerFamily.FamilyCategory != null && familyDoc.OwnerFamily.FamilyCategory.Id != null)
            {
                BuiltInCategory oribcat = (BuiltInCategory)familyDoc.OwnerFamily.FamilyCategory.Id.IntegerValue;
                if (oribcat != null)
                {
                    FamilyCategoryOST = oribcat.ToString();
                }
            }
            return FamilyCategoryOST;
        }

        /// <summary>
        /// Saves the bounds into the static fields so the next instance opened in this process
        /// reopens at the same place and size.
        /// </summary>
        private void SubCategoryDataForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Point a = this.Location;
            SubCategoryDataForm.locationX = a.X;
            SubCategoryDataForm.locationY = this.Location.Y;
            SubCategoryDataForm.height = this.Height;
            SubCategoryDataForm.width = this.Width;
        }

        #region Helpers

        /// <summary>
        /// Saved bounds are restored only when locationX is non-zero. Otherwise the window goes to
        /// 100,100 and keeps its designer size of 795 by 405 client pixels.
        /// </summary>
        private void SetPosition()
        {
            if (SubCategoryDataForm.locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Wired to HelpRequested in the designer, so F1 in this form opens the product help
        /// through ConfigAppDomain.ShowHelp.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
        #endregion Helpers

        private void buttonCreateSubcategories_Click(object sender, EventArgs e)
        {
        }
    }
}
