/*
 * Loads XML-serialized rule and category lists from a library folder, and keeps a grid of selected
 * components in step with a grid of rules while remembering which rule each component uses.
 * RulesSelection maps a component's integer "ID" cell to the Guid in the rules grid's "Id" column.
 * When the component selection changes, SelectedComponents_SelectionChanged binds that row's rule
 * table to the rules grid through SetRules. SetRules then restores the component's remembered rule
 * or defaults to the first row, and a later change of selection in the rules grid writes the
 * choice back. SetControls1 has to run first, because it creates RulesSelection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Button = System.Windows.Forms.Button;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewCell = System.Windows.Forms.DataGridViewCell;
using DataGridViewCellEventArgs = System.Windows.Forms.DataGridViewCellEventArgs;
using DataGridViewComboBoxCell = System.Windows.Forms.DataGridViewComboBoxCell;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using Label = System.Windows.Forms.Label;
using TreeView = System.Windows.Forms.TreeView;

namespace Tallenex.Revit.LorroZo.InsertElements.InsertElements
{
    /// <summary>
    /// The grids, labels and btRemovePlus are protected fields that this class only reads, so they
    /// have to be assigned before the selection methods run. A null control throws inside their try
    /// blocks and is only logged.
    /// </summary>
    public class InsertElementsControler
    {
        /// <summary>
        /// Both file names are joined to the folder passed to the static loaders, so the XML files
        /// are expected to sit directly in that folder.
        /// </summary>
        protected static string CategoryList_FileName = "CategoryList.xml";

        protected static string RulesList_FileName = "RulesList.xml";

        /// <summary>
        /// Holds the selected rule for every component
        /// </summary>
        public Dictionary<int, Guid> RulesSelection;

        public bool CloseForm;

        public FamilySymbolsData SelectedFamilySymbolsData;

        


        protected TreeView tvComponents;


        /// <summary>
        /// DataGridView that holds components
        /// </summary>
        protected DataGridView _dataGridViewSelectedComponents;

        protected Label lbInsertedElements;

        

        /// <summary>
        /// Button that removes components from the 'selected components datagridview'
        /// </summary>
        protected Button btRemovePlus;


        protected DataGridView dgElements;

        protected DataTable dtElements;

        protected Label labelElementsInserted;

        /// <summary>
        /// DataGridView that holds the rules
        /// </summary>
        protected DataGridView _dataGridViewRules;

        /// <summary>
        /// DataGridView that holds the parameters
        /// </summary>
        protected DataGridView _dataGridViewParameters;


        /// <summary>
        /// HeaderText of  _dataGridViewRules
        /// </summary>
        protected string Rules_HeaderText;


        /// <summary>
        /// True if the datasource of any component is set to null, so that the ValueChanged events won't be raised
        /// </summary>
        private bool _setsNull;

        /// <summary>
        /// RulesSelection stays null until SetControls1 is called.
        /// </summary>
        public InsertElementsControler()
        {
        }
        /// <summary>
        /// Gets the list with Rules
        /// </summary>
        /// <param name="libraryLocation"></param>
        /// <returns></returns>
        public static RulesList GetRulesList(string libraryLocation)
        {
            try
            {
                // For a folder named Lib, this gives Lib\RulesList.xml.
                var path = Path.Combine(libraryLocation, RulesList_FileName);
                // The "as" cast gives null instead of throwing when the deserialized object is not
                // a RulesList, so a wrong type and a failed read look the same to the caller.
                var list = Serializer.DeserializeXml(typeof(RulesList), path) as RulesList;
                return list;
            }
            catch (Exception exept)
            {
                DebugUtilities.WriteLine("  GetCategoryList()  ", exept);
            }
            // Any failure, such as a missing file or malformed XML, is logged and ends here, so
            // callers have to check for null.
            return null;
        }

        /// <summary>
        /// Gets the list with Categories
        /// </summary>
        /// <param name="libraryLocation"></param>
        /// <returns></returns>
        public static CategoryList GetCategoryList(string libraryLocation)
        {
            try
            {
                var path = Path.Combine(libraryLocation, CategoryList_FileName);
                // As with the rules list, a missing file, bad XML or a wrong type all end in a
                // null result.
                var list = Serializer.DeserializeXml(typeof(CategoryList), path) as CategoryList;
                return list;
            }
            catch (Exception exept)
            {
                DebugUtilities.WriteLine("  GetCategoryList()  ", exept);
            }
            return null;
        }


        /// <summary>
        /// Creates neccesary properties
        /// </summary>
        protected void SetControls1()
        {
            // The attached handler has an empty body, so edits to component cells never change
            // RulesSelection.
            _dataGridViewSelectedComponents.CellValueChanged += 
                new System.Windows.Forms.DataGridViewCellEventHandler(
                    _dataGridViewSelectedComponents_CellValueChanged);

            // A new dictionary discards every remembered choice, so calling this again resets each
            // component to its first rule.
            RulesSelection = new Dictionary<int, Guid>();
        }



        /// <summary>
        /// Sets the rules into the datagridview
        /// </summary>
        /// <param name="dataTable"></param>
        protected void SetRules(DataTable dataTable)
        {
            try
            {
                // The flag is raised around the null assignments and the new binding because
                // changing DataSource raises selection-change events on the grids; SetRulesSelection
                // returns early while it is set, so no rule is recorded for a grid being rebound.
                _setsNull = true;
                // Both grids are cleared even when dataTable is null; this is how
                // SelectedComponents_SelectionChanged empties them when no component is current.
                _dataGridViewRules.DataSource = null;
                _dataGridViewParameters.DataSource = null;

                if (dataTable != null)
                {
                    _dataGridViewRules.DataSource = dataTable;
                    // These named columns must exist in the table. If one is missing, the code
                    // throws, the catch clears the flag, and SetRulesSelection is never reached
                    // for this binding.
                    _dataGridViewRules.Columns["Id"].Visible = false;
                    _dataGridViewRules.Columns["RulesConfigurationItem"].Visible = false;
                    _dataGridViewRules.Columns["Name"].HeaderText = Rules_HeaderText;
                    // The flag is cleared before SetRulesSelection because that method does
                    // nothing while it is set.
                    _setsNull = false;
                    SetRulesSelection();
                }
                _setsNull = false;
            }
            catch (Exception exeption)
            {
                // Clearing the flag here keeps a failed binding from leaving all later selection
                // handling switched off.
                _setsNull = false;
                DebugUtilities.WriteLine(" SetRules(DataTable dataTable)  ", exeption);
            }
        }

        /// <summary>
        /// Sets the selected rule of RulesSelection, if setValue=true
        /// or sets the selected rule of the datagridview, if setValue=false
        /// </summary>
        /// <param name="setValue"></param>
        private void SetRulesSelection(bool setValue = false)
        {
            try
            {
                // Both modes do nothing while the rules grid is being rebound.
                if (!_setsNull)
                {
                    DataGridViewCell selectedCell = _dataGridViewSelectedComponents.CurrentCell;
                    if (selectedCell != null)
                    {
                        DataGridViewRow row = selectedCell.OwningRow;

                        // The cell is cast straight to int, so the components grid's "ID" column
                        // must hold int values.
                        int ID = (int)row.Cells["ID"].Value;

                        if (RulesSelection.ContainsKey(ID))
                        {
                            if (setValue)
                            {
                                // In setValue mode, the current rule row's Guid replaces the
                                // stored one for a component that already has an entry.
                                RulesSelection[ID] = (Guid)_dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;
                                return;
                            }
                            else
                            {
                                Guid guid = RulesSelection[ID];
                                // The stored Guid is searched for row by row, and the first match
                                // becomes the current cell without adding anything.
                                for (int i = 0; i < _dataGridViewRules.Rows.Count; i++)
                                {
                                    DataGridViewRow row1 = _dataGridViewRules.Rows[i];
                                    Guid guid1 = (Guid)row1.Cells["Id"].Value;
                                    if (guid1 == guid)
                                    {
                                        _dataGridViewRules.CurrentCell = _dataGridViewRules.Rows[i].Cells["Name"];
                                        return;
                                    }
                                }
                            }
                        }
                        // A component with no entry yet reaches this point in either mode. For
                        // example, ID 7 seen for the first time gets the Guid of rules row 0, and
                        // the next visit to ID 7 finds that Guid and selects the same row again.
                        // Rows[0] requires at least one rule row.
                        _dataGridViewRules.CurrentCell = _dataGridViewRules.Rows[0].Cells["Name"];
                        Guid taskSelectionValue = (Guid)_dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;
                        RulesSelection.Add(ID, taskSelectionValue);
                        return;
                    }
                }
            }
            catch (Exception exeption)
            {
                DebugUtilities.WriteLine(" SetRulesSelection()  ", exeption);
            }
        }


        /// <summary>
        /// Empty, so subscribing it in SetControls1 changes no state.
        /// </summary>
        protected void _dataGridViewSelectedComponents_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

        }


        /// <summary>
        /// Sets the rules
        /// </summary>
        public void SelectedComponents_SelectionChanged()
        {
            try
            {
                DataGridViewCell currentCell = _dataGridViewSelectedComponents.CurrentCell;
                if (currentCell != null)
                {
                    int RowIndex = currentCell.RowIndex;
                    DataGridViewRow row = _dataGridViewSelectedComponents.Rows[RowIndex];

                    var newRow = GetDataGridViewSelectedComponentsRowID();
                    // currentRow holds the component ID last bound, not a row index, so moving
                    // between cells of the same component leaves the rules grid and its selection
                    // alone.
                    if (currentRow != newRow)
                    {
                        if (RowIndex >= 0)
                        {
                            // The rules grid is rebound only when this row's "Rule" cell is a
                            // combo box whose data source is a DataTable with a Guid "Id" column.
                            // Otherwise currentRow keeps the previous ID and the grid keeps
                            // showing the previous rules.
                            var ruleCell = row.Cells["Rule"] as DataGridViewComboBoxCell;
                            if (ruleCell != null)
                            {
                                var rules = ruleCell.DataSource as DataTable;
                                if (rules != null)
                                {
                                    if (rules.Columns["Id"].DataType == typeof(Guid))
                                    {
                                        currentRow = newRow;
                                        SetRules(rules);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no current cell, the -1 reset makes the next selected component rebind
                    // even if it is the one shown before.
                    currentRow = -1;
                    SetRules(null);
                }
            
                // Runs on every path that does not throw, including when no rebinding happened.
                SetButtonsEnabled();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SelectedComponents_SelectionChanged()  ", e);
            }
        }

        /// <summary>
        /// Returns the current component's "ID", or -1 when there is no current cell or the value
        /// cannot be read as an int. -1 is also currentRow's starting value.
        /// </summary>
        int GetDataGridViewSelectedComponentsRowID()
        {
            try
            {
                DataGridViewCell cell = _dataGridViewSelectedComponents.CurrentCell;
                if (cell != null)
                {
                    return (int)cell.OwningRow.Cells["ID"].Value;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return -1;
        }

        /// <summary>
        /// Enables or disables the buttons.
        /// Is executed when a selectionchanged event is raised
        /// or a new component is inserted from an external event
        /// </summary>
        public void SetButtonsEnabled()
        {
            try
            {
                // Set back to true on every call, whatever the button state turns out to be.
                _showDataError = true;
                // The remove button is enabled whenever at least one cell is selected in the
                // components grid, even if that selection is not the current cell.
                if (_dataGridViewSelectedComponents.SelectedCells.Count > 0)
                {
                    btRemovePlus.Enabled = true;
                }
                else
                {
                    btRemovePlus.Enabled = false;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetButtonsEnabled()  ", e);
            }
        }


        protected void _dataGridViewRules_SelectionChanged(object sender, EventArgs e)
        {
            // The true argument stores the user's choice in the rules grid for the current
            // component. During SetRules, _setsNull blocks this for the rebinding itself.
            SetRulesSelection(true);
        }

        /// <summary>
        /// SetButtonsEnabled resets this to true on each call.
        /// </summary>
        protected bool _showDataError = true;



        /// <summary>
        /// Holds the ID of the component whose rules are bound in the rules grid, or -1 when none
        /// are bound. SelectedComponents_SelectionChanged compares against it to skip rebinding the
        /// same component.
        /// </summary>
        protected int currentRow = -1;


    }

}
