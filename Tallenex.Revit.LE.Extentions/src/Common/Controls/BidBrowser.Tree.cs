/*
 * Adds a grouping tree, a button row and a search box beside the grid; EnsureTree builds all of
 * them the first time any is needed. Init reads the group fields from the controller's saved
 * filter and binds the table, then UpdateTree builds one node level per group field from the rows
 * that pass the current row filter. Selecting a node, or setting a filter through FilterRows or
 * the search box, calls ShowNodeRows, which hides every grid row that fails the filter or the
 * selected node's path. The row filter and the group field list are shared by the tree build and
 * the row display.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// What 022's table screens use of the older grid: a tree grouping the table's rows by the
    /// controller's group fields (a node shows its rows in the grid), a row of buttons (configure,
    /// insert and copy row, one for the caller) with the search box, and row filters.
    /// </summary>
    public partial class BidBrowser
    {
        /// <summary>
        /// The predicate gets a DataRow boxed as object; a null filter anywhere here lets every row
        /// through.
        /// </summary>
        public delegate bool ShowRow<T>(T x);

        /// <summary>
        /// These are plain delegate fields, not events, so callers can assign them outright; the
        /// Configure button invokes them one right after the other, so any work has to happen
        /// inside the handlers.
        /// </summary>
        public EventHandler BeforeConfigure;
        public EventHandler AfterConfigure;
        public event EventHandler InsertNewDataRow;
        /// <summary>
        /// When true, UpdateTree sorts every level alphabetically after building; otherwise nodes
        /// keep the order in which their values first appear in the rows.
        /// </summary>
        public bool SortTreeView;
        /// <summary>
        /// hideSearch and hideInserRow are read only in Init, so changing them after Init has no
        /// effect until Init runs again.
        /// </summary>
        public bool hideCopyRow = true;
        public bool hideInserRow = true;
        public bool hideLastSeparator;
        public bool hideSearch = true;

        private TableLayoutPanel _buttons;
        private Button _insert;
        private TreeView _treeView;
        private Button _genericButton;
        private TextBox _search;
        /// <summary>
        /// Position i gives tree depth i+1, so the first field makes the nodes directly under the
        /// root; fields the table lacks are skipped both when building and when matching.
        /// </summary>
        private List<string> _groupFields = new List<string>();
        private ShowRow<object> _rowFilter;
        private ExternalCommandData _commandData;
        private BidBrowserControler _controler;

        public DataGridView DataGridView => dataGridView;
        public List<string> GroupFields => _groupFields;
        /// <summary>
        /// These getters call EnsureTree so callers can reach the tree or buttons before Init.
        /// </summary>
        public TreeView TreeView { get { EnsureTree(); return _treeView; } }
        public Button GenericButton { get { EnsureTree(); return _genericButton; } }
        public TableLayoutPanel tableLayoutPanel4 { get { EnsureTree(); return _buttons; } }

        /// <summary>Shows the table, grouped by the controller's selected fields.</summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            // This must come first: _search and _insert only exist after EnsureTree, and setting
            // Visible on them earlier would throw.
            EnsureTree();
            _commandData = commandData;
            _controler = controler;
            _search.Visible = !hideSearch;
            _insert.Visible = !hideInserRow;
            // Any failure while reading the saved filter leaves no grouping, so the tree shows
            // only the root.
            try
            {
                ElementFilter filter;
                ElementFilterSelected filterSelected;
                controler.GetFilter(out filter, out filterSelected);
                _groupFields = filter.DeserializeSelected().Fields ?? new List<string>();
            }
            catch
            {
                _groupFields = new List<string>();
            }
            // The table is bound before UpdateTree because the DataTable getter reads the grid's
            // DataSource.
            DataTable = dataTable;
            UpdateTree(null);
        }

        /// <summary>Builds the tree again from the table (the node given is selected when found, else the root).</summary>
        public void UpdateTree(TreeNode selectNode)
        {
            EnsureTree();
            _treeView.Nodes.Clear();
            // The root has an empty path in ShowNodeRows, so selecting it shows all rows that pass
            // the filter.
            TreeNode root = _treeView.Nodes.Add("All");
            DataTable table = DataTable;
            if (table != null)
            {
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => _rowFilter == null || _rowFilter(r)))
                {
                    TreeNode parent = root;
                    // Example: with fields Level then Type, a row with L1 and W1 lands at
                    // All/L1/W1, and a second such row reuses those nodes because children are
                    // matched by Text before one is added.
                    foreach (string field in _groupFields.Where(f => table.Columns.Contains(f)))
                    {
                        // DBNull converts to an empty string, so missing values group under a node
                        // with empty text.
                        string value = Convert.ToString(row[field]);
                        parent = parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == value) ?? parent.Nodes.Add(value);
                    }
                }
                if (SortTreeView)
                    _treeView.Sort();
            }
            root.Expand();
            // Clear discarded the old nodes, so the node is found again by FullPath; a path that
            // no longer exists falls back to the root. Setting SelectedNode raises AfterSelect,
            // which refreshes the grid rows.
            _treeView.SelectedNode = (selectNode == null ? null : Find(_treeView.Nodes, selectNode.FullPath)) ?? root;
        }

        /// <summary>Shows only the rows the filter lets through.</summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            _rowFilter = showRow;
            // FilterRows does not rebuild the tree, so nodes of rows that are now filtered out
            // stay until UpdateTree runs.
            ShowNodeRows(_treeView == null ? null : _treeView.SelectedNode);
        }

        private void ShowNodeRows(TreeNode node)
        {
            DataTable table = DataTable;
            if (table == null)
                return;
            List<string> path = new List<string>();
            // This walks up to, but not including, the root and inserts at the front, so All/L1/W1
            // gives ["L1","W1"].
            for (TreeNode n = node; n != null && n.Parent != null; n = n.Parent)
                path.Insert(0, n.Text);
            List<string> fields = _groupFields.Where(f => table.Columns.Contains(f)).ToList();
            // Binding is suspended because a bound DataGridView refuses to hide the row at the
            // currency manager's position.
            CurrencyManager manager = (CurrencyManager)BindingContext[table];
            manager.SuspendBinding();
            foreach (DataGridViewRow gridRow in dataGridView.Rows)
            {
                DataRow row = ((DataRowView)gridRow.DataBoundItem).Row;
                bool show = _rowFilter == null || _rowFilter(row);
                // Only as many levels are compared as both the path and the existing fields have.
                for (int i = 0; i < path.Count && show && i < fields.Count; i++)
                    show = Convert.ToString(row[fields[i]]) == path[i];
                gridRow.Visible = show;
            }
            manager.ResumeBinding();
        }

        private static TreeNode Find(TreeNodeCollection nodes, string fullPath)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.FullPath == fullPath)
                    return node;
                TreeNode found = Find(node.Nodes, fullPath);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The tree, the buttons and the search box, beside the grid (made on first use).</summary>
        private void EnsureTree()
        {
            if (_treeView != null)
                return;
            _treeView = new TreeView { Name = "treeView", Dock = DockStyle.Left, Width = 180, HideSelection = false };
            _treeView.AfterSelect += (s, e) => ShowNodeRows(e.Node);
            _genericButton = new Button { Name = "GenericButton", AutoSize = true, Visible = false };
            Button configure = new Button { Name = "buttonConfigureGrouping", Text = "Configure", AutoSize = true };
            configure.Click += (s, e) =>
            {
                BeforeConfigure?.Invoke(this, EventArgs.Empty);
                AfterConfigure?.Invoke(this, EventArgs.Empty);
            };
            _insert = new Button { Name = "buttonInsertRow", Text = "+" };
            _insert.Click += (s, e) => InsertNewDataRow?.Invoke(this, EventArgs.Empty);
            _search = new TextBox { Name = "textBoxSearch", Width = 150 };
            // Each keystroke replaces any filter set through FilterRows; empty text clears it. A
            // row matches when any column's text contains the search text, case ignored.
            _search.TextChanged += (s, e) =>
            {
                string text = _search.Text;
                FilterRows(string.IsNullOrEmpty(text) ? (ShowRow<object>)null
                    : r => ((DataRow)r).ItemArray.Any(v => Convert.ToString(v).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
            };
            _buttons = new TableLayoutPanel { Name = "tableLayoutPanel4", Dock = DockStyle.Top, Height = 32, ColumnCount = 5 };
            _buttons.Controls.Add(configure, 0, 0);
            _buttons.Controls.Add(_insert, 1, 0);
            _buttons.Controls.Add(_genericButton, 2, 0);
            _buttons.Controls.Add(_search, 3, 0);
            // The grid, added first, fills whatever space docking leaves. The buttons, added last,
            // are docked first and span the full top, and the tree takes the left edge below them.
            Controls.Add(_treeView);
            Controls.Add(_buttons);
        }
    }
}
