/*
 * Shows a classification hierarchy as a tree beside a grid; selecting a node fills the grid with
 * the data rows of that node and all its descendants. Init stores the table, command data and
 * document, builds the tree from the inherited CCSSEntries, then wires a search control to the
 * tree and to a map of node labels grouped by Definition. UpdateTree and AddChildNodes fill
 * _treeRows, which links each node to the row found for its entry's GUID. treeView_AfterSelect
 * copies those rows into a fresh table with the same schema and binds it, and grid event handlers
 * then hide the id columns and resize columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader.BidBrowserController
{
    public class Bidbrowser2CCSS : BidBrowserModify2
    {
        public bool FilterDataByCategories = false;

        /// <summary>
        /// Labels of every tree node grouped by their Definition. The tree building fills it, and
        /// it is shared with treeSearch by reference.
        /// </summary>
        private Dictionary<Definition, List<String>> _definitionNodes;

        public string LevelTitle;

        public override void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            _definitionNodes = new Dictionary<Definition, List<string>>();

            this._dataTable = dataTable;
            this._commandData = commandData;
            _controler = controler;

            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);



            // Runs after _definitionNodes is created, because building the tree adds labels to it.
            UpdateTree();



            #region Buttons
            this.buttonConfigureGrouping.Enabled = false;
            this.buttonConfigureGrouping.Visible = false;
            try
            {
                // A failure here is ignored because the button is already disabled and hidden.
                this.tableLayoutPanelGrouping.Controls.Remove(this.buttonConfigureGrouping);
            }
            catch
            {
            }
            this.buttonExport2Excel.Enabled = true;

            this.buttonDrawTable.Enabled = true;
            this.buttonDrawTable.Visible = false;
            this.cmGrid.Enabled = true;
            #endregion

            HideGuidColumn();

            DataGridViewUtilities.SetAutoColumnWidths(this.dataGridView);

            // Each new DataSource regenerates the grid columns, so the GUID and ID columns must be
            // hidden again, and widths are recomputed once binding finishes.
            dataGridView.DataSourceChanged += new EventHandler(Bidbrowser2CCSS_DataSourceChanged);
            dataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(dataGridView_DataBindingComplete);

            // Maps the CCSS column names to a Definition value each, for the search control.
            Dictionary<string, Definition> Categories = new Dictionary<string, Definition>();
            Categories.Add(GlobalParameters.column_CCSSpaceClassCode, Definition.CLASS);
            Categories.Add(GlobalParameters.column_CCSSpaceMainClassDescription, Definition.SUBCLASS);
            Categories.Add(GlobalParameters.column_CCSSpaceClassDescription, Definition.SYNONIM);

            treeSearch.BidBrowser = this;
            treeSearch.Categories = Categories;
            treeSearch.DefinitionNodes = this._definitionNodes;
            treeSearch.TreeView = this.treeView;
            treeSearch.InitializeControl();
        }

        void dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            DataGridViewUtilities.SetAutoColumnWidths(this.dataGridView);
        }

        void Bidbrowser2CCSS_DataSourceChanged(object sender, EventArgs e)
        {
            HideGuidColumn();
        }

        private void HideGuidColumn()
        {
            // Both checks let the grid be bound to tables without these columns, or to a null
            // source, without throwing.
            if (dataGridView.Columns.Contains(GlobalParameters.column_GUID))
            {
                dataGridView.Columns[GlobalParameters.column_GUID].Visible = false;
            }

            if (dataGridView.Columns.Contains(GlobalParameters.column_ID))
            {
                dataGridView.Columns[GlobalParameters.column_ID].Visible = false;
            }
        }

        private void CollectAllRowsForEntry(CCSSEntry entry, List<DataRow> rows)
        {
            foreach (CCSSEntry cHildEntry in entry.Childs)
            {
                DataRow cHildrow = GetDataRowByUniformatCode(cHildEntry.Code);
                rows.Add(cHildrow);
                CollectAllRowsForEntry(cHildEntry, rows);
            }
        }


        public override void UpdateTree()
        {
            try
            {
                this._treeRows.Clear();
                this.treeView.Nodes.Clear();
                treeView.BeginUpdate();
                // Each top-level entry becomes a root node labelled Code - Description, tagged
                // with its Definition; for example, code 21 with description Offices gives 21 -
                // Offices.
                foreach (CCSSEntry unEntry in CCSSEntries)
                {
                    String nodeName = unEntry.Code + " - " + unEntry.Description;
                    TreeNode node = new TreeNode(nodeName);
                    node.Tag = unEntry.definition;

                    if (!_definitionNodes.ContainsKey(unEntry.definition))
                    {
                        _definitionNodes.Add(unEntry.definition, new List<string>());
                    }
                    _definitionNodes[unEntry.definition].Add(nodeName);

                    //UniformatClassificationTable Row
                    DataRow rowForNode = GetDataRowByUniformatCode(unEntry.GUID);

                    // Every node gets a _treeRows entry even when no row matched its GUID. The
                    // list is then empty, and the node contributes no rows of its own.
                    if (!this._treeRows.ContainsKey(node))
                    {
                        this._treeRows.Add(node, new List<DataRow>());
                    }

                    if (rowForNode != null)
                    {
                        this._treeRows[node].Add(rowForNode);
                    }

                    AddChildNodes(unEntry, node);
                    treeView.Nodes.Add(node);
                }
                treeView.EndUpdate();
                // With no entries, Nodes[0] throws and the empty catch ends the method without a
                // selection.
                treeView.SelectedNode = treeView.Nodes[0];
            }
            catch
            {
            }

        }

        /// <summary>
        /// Adds one node per child entry, depth first, registering labels and _treeRows entries the
        /// same way as for the roots.
        /// </summary>
        private void AddChildNodes(CCSSEntry unEntry, TreeNode parentNode)
        {
            foreach (CCSSEntry uChld in unEntry.Childs)
            {
                String nodeName = uChld.Code + " - " + uChld.Description;
                // SYNONIM children show only their description, so a child with code 21 and
                // description Offices reads Offices.
                if (uChld.definition == Definition.SYNONIM)
                {
                    nodeName = uChld.Description;
                }
                TreeNode node = parentNode.Nodes.Add(nodeName);
                node.Tag = uChld.definition;

                //UniformatClassificationTable Row
                DataRow rowForNode = GetDataRowByUniformatCode(uChld.GUID);

                if (!_definitionNodes.ContainsKey(uChld.definition))
                {
                    _definitionNodes.Add(uChld.definition, new List<string>());
                }
                _definitionNodes[uChld.definition].Add(nodeName);

                try
                {
                    if (!this._treeRows.ContainsKey(node))
                    {
                        this._treeRows.Add(node, new List<DataRow>());
                    }

                    if (rowForNode != null)
                    {
                        this._treeRows[node].Add(rowForNode);
                    }
                }
                catch
                {
                }

                if (uChld.Childs.Count > 0)
                {
                    AddChildNodes(uChld, node);
                }
            }
        }

        /// <summary>
        /// Builds an empty copy of the source schema with the same column names, types and ReadOnly
        /// flags, fills it from the selected subtree and binds it. Grid edits therefore change the
        /// copies, not the rows in _dataTable.
        /// </summary>
        public override void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DataTable tmpT = new DataTable();
            foreach (DataColumn uCol in _dataTable.Columns)
            {
                if (!tmpT.Columns.Contains(uCol.ColumnName))
                {
                    tmpT.Columns.Add(uCol.ColumnName, _dataTable.Columns[uCol.ColumnName].DataType);
                    tmpT.Columns[uCol.ColumnName].ReadOnly = _dataTable.Columns[uCol.ColumnName].ReadOnly;
                }
            }

            ViewGridRows(tmpT, e.Node);
            ShowTmpTable(tmpT);
        }

        /// <summary>
        /// Same empty schema copy as in treeView_AfterSelect, returned to the caller without rows.
        /// </summary>
        public override DataTable GetTmpTable()
        {
            DataTable tmpT = new DataTable();
            foreach (DataColumn uCol in _dataTable.Columns)
            {
                if (!tmpT.Columns.Contains(uCol.ColumnName))
                {
                    tmpT.Columns.Add(uCol.ColumnName, _dataTable.Columns[uCol.ColumnName].DataType);
                    tmpT.Columns[uCol.ColumnName].ReadOnly = _dataTable.Columns[uCol.ColumnName].ReadOnly;
                }
            }
            return tmpT;
        }

        public override void ShowTmpTable(DataTable t)
        {

            // Clearing the source first makes the next assignment a change even when t is already
            // bound, so DataSourceChanged fires and the handlers attached in Init run.
            this.dataGridView.DataSource = null;
            this.dataGridView.DataSource = t;

        }

        /// <summary>
        /// Adds the node's own rows, then recurses into each child, so a root node shows its whole
        /// subtree in tree order.
        /// </summary>
        public override void ViewGridRows(DataTable t, TreeNode node)
        {
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow uRow in this._treeRows[node])
                {
                    // Reading the values of a deleted row throws, and detached rows are no longer
                    // in the table, so both are skipped.
                    if (uRow.RowState != DataRowState.Deleted && uRow.RowState != DataRowState.Detached)
                    {
                        DataRow newRow = t.NewRow();
                        foreach (DataColumn unDataColumn in this._dataTable.Columns)
                        {
                            // Copies by column name, so t must hold every column of _dataTable, as
                            // the tables from treeView_AfterSelect and GetTmpTable do.
                            newRow[unDataColumn.ColumnName] = uRow[unDataColumn.ColumnName];
                        }
                        t.Rows.Add(newRow);
                    }

                }
            }

            foreach (TreeNode unChildNode in node.Nodes)
            {
                ViewGridRows(t, unChildNode);
            }
        }
    }
}
