/*
 * Drives a WinForms form that pairs a grid of selected components with a grid of rules, and loads
 * rule and category lists from XML files in a library folder. When the current component row
 * changes, SelectedComponents_SelectionChanged binds the rules grid to the table behind that row's
 * Rule combo box. SetRulesSelection then restores the rule stored for that row in RulesSelection.
 * When the user picks a rule, the rules grid's handler writes it back. The _setsNull flag keeps
 * rebinding from being recorded as a choice, and SetControls1 must run first because it creates
 * RulesSelection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses.Enum;
using Tallenex.Revit.LE.Extentions.Common.Serializations;

namespace Tallenex.Revit.LE.Extentions.InsertElements.InsertElements
{
    public class InsertElementsControler
    {
        /// <summary>
        /// Header text given to the Name column of the rules grid each time SetRules binds a table.
        /// </summary>
        protected string Rules_HeaderText;
        protected static string CategoryList_FileName = "CategoryList.xml";
        protected static string RulesList_FileName = "RulesList.xml";

        /// <summary>
        /// Maps a component row's int "ID" cell to the Guid in the "Id" cell of the rule chosen for
        /// it. A row gets an entry the first time its rules are shown, defaulting to the first rule
        /// row.
        /// </summary>
        public Dictionary<int, Guid> RulesSelection;

        /// <summary>
        /// Reads RulesList.xml from the given folder. Any deserialization error is logged and null
        /// is returned, and a file holding another type also yields null through the as cast, so
        /// callers must check for null.
        /// </summary>
        public static RulesList GetRulesList(string libraryLocation)
        {
            try
            {
                string ww = System.IO.Path.Combine(libraryLocation, RulesList_FileName);
                RulesList o = Serializer.DeserializeXml(typeof(RulesList), ww) as RulesList;
                return o;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GetCategoryList()  ", e);
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetRulesList but for CategoryList.xml, returning null when the file
        /// cannot be read as a CategoryList.
        /// </summary>
        public static CategoryList GetCategoryList(string libraryLocation)
        {
            try
            {
                string ww = System.IO.Path.Combine(libraryLocation, CategoryList_FileName);
                CategoryList o = Serializer.DeserializeXml(typeof(CategoryList), ww) as CategoryList;
                return o;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine("  GetCategoryList()  ", e);
            }

            return null;
        }


        public bool CloseForm = false;

        protected TreeView tvComponents;

        public FamilySymbolsData SelectedFamilySymbolsData = null;
        protected DataGridView _dataGridViewSelectedComponents;
        protected Label lbInsertedElements;
        protected Button btRemovePlus;
        protected DataGridView dgElements;
        protected DataTable dtElements;
        protected Label labelElementsInserted;

        protected DataGridView _dataGridViewRules;
        protected DataGridView _dataGridViewParameters;

        protected bool _showDataError = true;
        /// <summary>
        /// ID of the component row whose rules are bound, or -1 when no cell is current; it lets
        /// repeated selection events on the same row skip rebinding.
        /// </summary>
        protected int currentRow = -1;
        

        /// <summary>
        /// Without this call RulesSelection stays null, and every SetRulesSelection call throws
        /// into its catch and only logs. Calling it twice subscribes the handler twice and discards
        /// stored choices.
        /// </summary>
        protected void SetControls1()
        {
            _dataGridViewSelectedComponents.CellValueChanged += new DataGridViewCellEventHandler(_dataGridViewSelectedComponents_CellValueChanged);

            RulesSelection = new Dictionary<int, Guid>();
        }

        protected void SetRules(DataTable dataTable)
        {
            try
            {
                // Setting DataSource to null or to the new table fires selection events on the
                // rule grid; the flag makes SetRulesSelection ignore them.
                _setsNull = true;
                _dataGridViewRules.DataSource = null;
                _dataGridViewParameters.DataSource = null;

                // A null table leaves both grids unbound; this path is used when no component cell
                // is current.
                if (dataTable != null)
                {
                    _dataGridViewRules.DataSource = dataTable;

                    // The table must have Id, RulesConfigurationItem and Name columns; if one is
                    // missing, the lookup fails and the catch block handles it.
                    _dataGridViewRules.Columns["Id"].Visible = false;

                    // this last change is made for the selections's list
                    _dataGridViewRules.Columns["RulesConfigurationItem"].Visible = false;

                    _dataGridViewRules.Columns["Name"].HeaderText = Rules_HeaderText;

                    // The flag is cleared before the call, otherwise SetRulesSelection would
                    // return at once and the stored rule would never be restored.
                    _setsNull = false;
                    SetRulesSelection();
                }
                _setsNull = false;
                
            }
            catch (Exception e)
            {
                // Resetting here too keeps a failed bind from leaving rule selection tracking
                // switched off.
                _setsNull = false;
                DebugUtilities.WriteLine(" SetRules(DataTable dataTable)  ", e);
            }
        }

        /// <summary>
        /// With setValue false it restores the stored rule for the current component row, and with
        /// true it stores the rules grid's current rule. For example, row ID 7 stored with Guid G
        /// makes the Name cell of the rule row whose Id is G current. A row with no entry gets the
        /// first rule row and its Guid; an empty rules table makes Rows[0] throw, which is logged
        /// and adds no entry.
        /// </summary>
        private void SetRulesSelection(bool setValue = false)
        {
            try
            {
                // SetRules clears and rebinds the grid data sources inside a guarded block so the
                // selection events they raise do not record or restore a rule for a grid being
                // rebound.
                if (_setsNull) { return; }

                DataGridViewCell cell = _dataGridViewSelectedComponents.CurrentCell;

                if (cell == null) { return; }


                DataGridViewRow selectedRow = cell.OwningRow;

                // The "ID" cell must hold a boxed int, or the cast throws into the catch.
                int selectedRowId = (int)selectedRow.Cells["ID"].Value;

                if (RulesSelection.ContainsKey(selectedRowId))
                {
                    // setValue only matters once an entry exists; for a new row the default
                    // first-rule path runs instead.
                    if (setValue)
                    {
                        RulesSelection[selectedRowId] = (Guid)_dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;
                        return;
                    }

                    Guid selectedGuid = RulesSelection[selectedRowId];

                    for (int i = 0; i < _dataGridViewRules.Rows.Count; i++)
                    {
                        DataGridViewRow row = _dataGridViewRules.Rows[i];

                        Guid ww = (Guid)row.Cells["Id"].Value;

                        if (ww == selectedGuid)
                        {
                            _dataGridViewRules.CurrentCell = ((DataGridView)_dataGridViewRules).Rows[i].Cells["Name"];
                            return;
                        }
                    }
                }

                _dataGridViewRules.CurrentCell = ((DataGridView)_dataGridViewRules).Rows[0].Cells["Name"];

                Guid id = (Guid)(_dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value);

                RulesSelection.Add(selectedRowId, id);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetRulesSelection()  ", e);
            }


        }


        /// <summary>
        /// True only while SetRules is clearing or rebinding the grids; every exit of SetRules,
        /// including its catch, sets it back to false.
        /// </summary>
        bool _setsNull = false;



        protected void _dataGridViewSelectedComponents_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Rebinding happens only when the current row's ID differs from currentRow and its Rule
        /// cell is a combo box whose DataTable has a Guid Id column. For example, moving from row
        /// ID 3 to ID 5 sets currentRow to 5 and binds row 5's table, while clicking another cell
        /// of row 5 does nothing. If the table does not qualify, currentRow is not updated and the
        /// previous row's rules stay shown.
        /// </summary>
        public void SelectedComponents_SelectionChanged()
        {
            try
            {
                DataGridViewCell cell = _dataGridViewSelectedComponents.CurrentCell;
                if (cell != null)
                {
                    int rowIndex = cell.RowIndex;
                    DataGridViewRow rowSelected = _dataGridViewSelectedComponents.Rows[rowIndex]; // selected row on the _dataGridViewSelectedComponents

                    int id = GetDataGridViewSelectedComponentsRowID();

                    if (currentRow != id && rowIndex >= 0)
                    {
                        DataGridViewComboBoxCell combox = rowSelected.Cells["Rule"] as DataGridViewComboBoxCell;

                        if (combox != null)
                        {
                            DataTable dataTable = combox.DataSource as DataTable;

                            if (dataTable != null)
                            {
                                if (dataTable.Columns["Id"].DataType == typeof(Guid))
                                {
                                    currentRow = id;
                                    SetRules(dataTable);
                                }
                            }
                        }

                    }
                }
                else
                {
                    // With no current cell the rules grids are cleared, and -1 lets the next
                    // selected row always rebind.
                    currentRow = -1;
                    SetRules(null);
                }

                SetButtonsEnabled();

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SelectedComponents_SelectionChanged()  ", e);
            }
        }

        /// <summary>
        /// Returns the current row's int "ID" value, or -1 when there is no current cell or the
        /// value cannot be cast, which is logged.
        /// </summary>
        private int GetDataGridViewSelectedComponentsRowID()
        {
            try
            {
                DataGridViewCell cell = _dataGridViewSelectedComponents.CurrentCell;

                if (cell != null)
                {
                    return (int)(cell.OwningRow.Cells["ID"].Value);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

            return -1;
        }



        public void SetButtonsEnabled()
        {
            try
            {
                _showDataError = true;

                // checking selection for the items to be removed or moved.
                if (_dataGridViewSelectedComponents.SelectedCells.Count > 0)
                {
                    btRemovePlus.Enabled = true;
                }
                else
                    btRemovePlus.Enabled = false;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetButtonsEnabled()  ", e);
            }
        }

        /// <summary>
        /// Records the user's rule pick for the current component row; during SetRules rebinding
        /// the _setsNull check makes this a no-op.
        /// </summary>
        protected void _dataGridViewRules_SelectionChanged(object sender, EventArgs e)
        {
            SetRulesSelection(true);
        }

    }
}
