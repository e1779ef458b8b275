/*
 * Builds and drives the right-click menus for an openings tree view and its data grid.
 * InitalizeMenuCommands creates the items and hooks the Opening and MouseUp events. The Opening
 * handlers enable or hide items from the current selection and the comparingNeededWithReal mode.
 * Each click handler gathers OpeningInfo objects from the selected grid rows or tree subtree, then
 * hands them to OpeningsManagerWALL to create/update, agree or undo, and rebuilds the tree. The
 * class shares state with its base through _elementBrowser and GridContextMenu, and
 * InitalizeMenuCommands has to run before either menu opens, because the handlers dereference the
 * item fields it assigns. GetFilter adds Category, Family and Type as default grouping fields when
 * no saved grouping is found.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Group = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.Group;


namespace Tallenex.Revit.LE.Extentions.Common.Openings.Controllers
{
  /// <summary>
  /// Relies on the inherited _elementBrowser and GridContextMenu. If either is null when
  /// InitalizeMenuCommands runs, the catch blocks stop initialization silently and the item fields
  /// stay null.
  /// </summary>
  public class MenuCommandsController : Controls.Modify2.Controllers.Modify2CommonCommandsCntroller
  {
    /// TREE
    ToolStripMenuItem menuItemProccessTree4DataTable = null;
    /// <summary>
    /// Each item is created in InitalizeMenuCommands. Names ending in 4TreeView go on
    /// treeContextMenuStrip and names ending in 4DataTable go on GridContextMenu. cmGrid_Opening
    /// reads the grid fields without null checks.
    /// </summary>
    ToolStripMenuItem menuItemProccessTree4TreeView = null;
    ToolStripMenuItem menuItemRefreshElementInterferenceInTree = null;
    ToolStripMenuItem menuItemRefreshAllInterferenceInTree = null;
    ToolStripMenuItem menuItemShowElementById = null;
    ToolStripMenuItem menuItemIsolateSelectedElementsInActiveView = null;
    ToolStripMenuItem menuItemUnhideHiddenElements = null;
    ToolStripMenuItem menuItemReverseSort = null;
    ToolStripMenuItem menuItemAgreeWithChanges4TreeView = null;
    ToolStripMenuItem menuItemAgreeWithChanges4DataTable = null;
    ToolStripMenuItem menuItemUndoChanges4TreeView = null;
    ToolStripMenuItem menuItemUndoChanges4DataTable = null;
    ToolStripMenuItem menuItemRefreshChanges4treeView = null;
    ToolStripMenuItem menuItemRefreshChanges4Datatable = null;

    /// <summary>
    /// Callback set by the owner. Both refresh items invoke it with true, and clicking them does
    /// nothing while it is null.
    /// </summary>
    public Action<bool> RefreshChanges = null;

    /// <summary>
    /// Chooses the menu mode when the selection contains changes. True enables Create Openings and
    /// hides Agree/Undo; false disables Create Openings and enables Agree/Undo instead.
    /// </summary>
    public bool comparingNeededWithReal = true;

    /// <summary>
    /// Replaced by a new strip in InitalizeMenuCommands. It is shown manually from treeViewMouseUp
    /// rather than being attached to the tree view.
    /// </summary>
    System.Windows.Forms.ContextMenuStrip treeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
    /// <summary>
    /// Node under the most recent right-click. Only treeViewMouseUp assigns it.
    /// </summary>
    System.Windows.Forms.TreeNode foundNode = null;

    public MenuCommandsController()
      : base()
    {
    }
    /// <summary>
    /// Hides two inherited grid items if they exist. It then appends items to the tree menu and
    /// inserts items into the grid menu at index 0, and finally hooks both Opening events and the
    /// tree's MouseUp. Only the tree strip is recreated, so each call inserts another set of items
    /// into GridContextMenu and adds another handler to each event. Any exception ends the method
    /// silently, and the fields not yet assigned stay null.
    /// </summary>
    public override void InitalizeMenuCommands()
    {
      try
      {
        // Both items are looked up by name. A missing item is simply left alone, so hiding happens
        // only when the inherited menu contains that name.
        System.Windows.Forms.ToolStripMenuItem miCalculateValue = Utilities.FormsUtilities.GetToolStripMenuItemByName(GridContextMenu.Items, "miCalculateValue");
        if (miCalculateValue != null)
          miCalculateValue.Visible = false;

        System.Windows.Forms.ToolStripMenuItem menuItemCopyValue = Utilities.FormsUtilities.GetToolStripMenuItemByName(GridContextMenu.Items, "menuItemCopyValue");
        if (menuItemCopyValue != null)
          menuItemCopyValue.Visible = false;

        #region tree commands
        try
        {
          // Discards the strip created by the field initializer, so only items added below appear
          // in the tree menu.
          treeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();

          //////////////////////////////////////////////////////////////////
          menuItemProccessTree4TreeView = new System.Windows.Forms.ToolStripMenuItem();
          menuItemProccessTree4TreeView.Name = "menuItemProccessTree4treeView";
          menuItemProccessTree4TreeView.Size = new System.Drawing.Size(203, 22);
          menuItemProccessTree4TreeView.Text = Mui.Localization.GetString("menuItemProccessTree"); //Create Openings
          menuItemProccessTree4TreeView.Click += new System.EventHandler(this.menuItemProccessTree4TreeView_Click);
          treeContextMenuStrip.Items.Add(menuItemProccessTree4TreeView);

          treeContextMenuStrip.Items.Add(new ToolStripSeparator());

          //////////////////////////////////////////////////////////////////
          menuItemAgreeWithChanges4TreeView = new System.Windows.Forms.ToolStripMenuItem();
          menuItemAgreeWithChanges4TreeView.Name = "menuItemAgreeWithChanges4TreeView";
          menuItemAgreeWithChanges4TreeView.Size = new System.Drawing.Size(203, 22);
          menuItemAgreeWithChanges4TreeView.Text = Mui.Localization.GetString("menuItemAgreeWithChanges4TreeView");
          menuItemAgreeWithChanges4TreeView.Click += new System.EventHandler(this.menuItemAgreeWithChanges4TreeView_Click);
          treeContextMenuStrip.Items.Add(menuItemAgreeWithChanges4TreeView);


          //////////////////////////////////////////////////////////////////
          menuItemUndoChanges4TreeView = new System.Windows.Forms.ToolStripMenuItem();
          menuItemUndoChanges4TreeView.Name = "menuItemUndoChanges4TreeView";
          menuItemUndoChanges4TreeView.Size = new System.Drawing.Size(203, 22);
          menuItemUndoChanges4TreeView.Text = Mui.Localization.GetString("menuItemUndoChanges4TreeView");
          menuItemUndoChanges4TreeView.Click += new System.EventHandler(this.menuItemUndoChanges4TreeView_Click);
          treeContextMenuStrip.Items.Add(menuItemUndoChanges4TreeView);

          /////////////////////////////////////////////////////////
          menuItemRefreshChanges4treeView = new System.Windows.Forms.ToolStripMenuItem();
          menuItemRefreshChanges4treeView.Name = "menuItemRefreshChanges";
          menuItemRefreshChanges4treeView.Size = new System.Drawing.Size(203, 22);
          menuItemRefreshChanges4treeView.Text = Mui.Localization.GetString("menuItemRefreshChanges");
          // The tree and grid refresh items share this handler, so both route to RefreshChanges.
          menuItemRefreshChanges4treeView.Click += new System.EventHandler(this.menuItemRefreshChanges_Click);
          treeContextMenuStrip.Items.Add(menuItemRefreshChanges4treeView);

          //////////////////////////////////////////////////////////////////
          treeContextMenuStrip.Items.Add(new ToolStripSeparator());
          /////////////////////////////////////////////////////////
          menuItemUndoChanges4DataTable = new System.Windows.Forms.ToolStripMenuItem();
          menuItemUndoChanges4DataTable.Name = "menuItemUndoChanges4DataTable";
          menuItemUndoChanges4DataTable.Size = new System.Drawing.Size(203, 22);
          // The grid Undo and Agree items reuse the tree view's localization keys, so both menus
          // show the same captions.
          menuItemUndoChanges4DataTable.Text = Mui.Localization.GetString("menuItemUndoChanges4TreeView");
          menuItemUndoChanges4DataTable.Click += new System.EventHandler(menuItemUndoChanges4DataTable_Click);
          GridContextMenu.Items.Insert(0, menuItemUndoChanges4DataTable);
          /////////////////////////////////////////////////////////
          menuItemAgreeWithChanges4DataTable = new System.Windows.Forms.ToolStripMenuItem();
          menuItemAgreeWithChanges4DataTable.Name = "menuItemAgreeWithChanges4DataTable";
          menuItemAgreeWithChanges4DataTable.Size = new System.Drawing.Size(203, 22);
          menuItemAgreeWithChanges4DataTable.Text = Mui.Localization.GetString("menuItemAgreeWithChanges4TreeView");
          menuItemAgreeWithChanges4DataTable.Click += new System.EventHandler(menuItemAgreeWithChanges4DataTable_Click);
          GridContextMenu.Items.Insert(0, menuItemAgreeWithChanges4DataTable);
          /////////////////////////////////////////////////////////
          GridContextMenu.Items.Insert(0, new ToolStripSeparator());
          /////////////////////////////////////////////////////////
          menuItemRefreshChanges4Datatable = new System.Windows.Forms.ToolStripMenuItem();
          menuItemRefreshChanges4Datatable.Name = "menuItemRefreshChanges4Datatable";
          menuItemRefreshChanges4Datatable.Size = new System.Drawing.Size(203, 22);
          menuItemRefreshChanges4Datatable.Text = Mui.Localization.GetString("menuItemRefreshChanges");
          menuItemRefreshChanges4Datatable.Click += new System.EventHandler(this.menuItemRefreshChanges_Click);
          GridContextMenu.Items.Insert(0, menuItemRefreshChanges4Datatable);
          /////////////////////////////////////////////////////////
          GridContextMenu.Items.Insert(0, new ToolStripSeparator());
          /////////////////////////////////////////////////////////
          menuItemProccessTree4DataTable = new System.Windows.Forms.ToolStripMenuItem();
          menuItemProccessTree4DataTable.Name = "menuItemProccessTree";
          menuItemProccessTree4DataTable.Size = new System.Drawing.Size(203, 22);
          menuItemProccessTree4DataTable.Text = Mui.Localization.GetString("menuItemProccessTree"); //Create Openings
          menuItemProccessTree4DataTable.Click += new System.EventHandler(this.menuItemProccessTree4DataTable_Click);
          GridContextMenu.Items.Insert(0, menuItemProccessTree4DataTable);
          /////////////////////////////////////////////////////////
          menuItemReverseSort = new System.Windows.Forms.ToolStripMenuItem();
          // This initial check is overwritten by cmGridTreeView_Opening every time the tree menu
          // opens, based on the current tree controller type.
          menuItemReverseSort.Checked = true;
          menuItemReverseSort.Name = "menuItemReverseSort";
          menuItemReverseSort.Size = new System.Drawing.Size(203, 22);
          menuItemReverseSort.Text = Mui.Localization.GetString("menuItemReverseOrdering");
          menuItemReverseSort.Click += new System.EventHandler(this.menuItemReverseSort_Click);
          treeContextMenuStrip.Items.Add(menuItemReverseSort);

          //////////////////////////////////////////////////////////////////
          treeContextMenuStrip.Items.Add(new ToolStripSeparator());

          menuItemShowElementById = new System.Windows.Forms.ToolStripMenuItem();
          menuItemShowElementById.Name = "menuItemShowElementById";
          menuItemShowElementById.Tag = "menuItemShowElementById";
          menuItemShowElementById.Size = new System.Drawing.Size(203, 22);
          menuItemShowElementById.Text = Mui.Localization.GetString("menuItemShowElementById");
          menuItemShowElementById.Click += new System.EventHandler(this.menuItemShowElementById_Click);
          treeContextMenuStrip.Items.Add(menuItemShowElementById);

          menuItemIsolateSelectedElementsInActiveView = new System.Windows.Forms.ToolStripMenuItem();
          menuItemIsolateSelectedElementsInActiveView.Name = "menuItemIsolateSelectedElementsInActiveView";
          menuItemIsolateSelectedElementsInActiveView.Tag = "menuItemIsolateSelectedElementsInActiveView";
          menuItemIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
          menuItemIsolateSelectedElementsInActiveView.Text = Mui.Localization.GetString("menuItemIsolateSelectedElementsInActiveView");
          menuItemIsolateSelectedElementsInActiveView.Click += new System.EventHandler(this.menuItemIsolateSelectedElementsInActiveView_Click);
          treeContextMenuStrip.Items.Add(menuItemIsolateSelectedElementsInActiveView);

          menuItemUnhideHiddenElements = new System.Windows.Forms.ToolStripMenuItem();
          menuItemUnhideHiddenElements.Name = "menuItemUnhideHiddenElements";
          menuItemUnhideHiddenElements.Tag = "menuItemUnhideHiddenElements";
          menuItemUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
          menuItemUnhideHiddenElements.Text = Mui.Localization.GetString("menuItemUnhideHiddenElements");
          menuItemUnhideHiddenElements.Click += new System.EventHandler(this.menuItemUnhideHiddenElements_Click);
          treeContextMenuStrip.Items.Add(menuItemUnhideHiddenElements);

          // Both handlers recompute Enabled and Visible from the current selection each time a
          // menu is about to show.
          treeContextMenuStrip.Opening += new CancelEventHandler(cmGridTreeView_Opening);
          GridContextMenu.Opening += new CancelEventHandler(cmGrid_Opening);

          // The tree menu is displayed only through this handler, because it is never assigned to
          // the tree view's ContextMenuStrip property.
          _elementBrowser.bidBrowser.TreeView.MouseUp += new MouseEventHandler(treeViewMouseUp);
        }
        catch
        {
        }
        #endregion tree commands
      }
      catch
      {
      }
    }

    /// <summary>
    /// With no table rows, both menus are disabled. Otherwise the selected node is tested through
    /// HasNodeChangedElements and the mode flag picks which items are usable. When nothing changed,
    /// only Create Openings is touched; Agree/Undo keep whatever Enabled and Visible state they had
    /// from the previous opening. All exceptions are swallowed, so the menu still opens.
    /// </summary>
    public virtual void cmGridTreeView_Opening(object sender, EventArgs e)
    {
      try
      {
        try
        {
          // The check mark shows whether the reverse-order controller is active. If the lookup
          // throws, the inner catch leaves the check as it was and the rest of the handler still
          // runs.
          if (_elementBrowser.bidBrowser.treeViewController is Controls.Modify2.Controllers.OpeningsTreeViewReverse)
            menuItemReverseSort.Checked = true;
          else
            menuItemReverseSort.Checked = false;
        }
        catch
        { }

        // Both menus are enabled or disabled together here, so the tree and grid menus stay in
        // step.
        if (_elementBrowser._dataTable != null && _elementBrowser._dataTable.Rows.Count > 0)
        {
          treeContextMenuStrip.Enabled = true;
          GridContextMenu.Enabled = true;

          bool isChanged = HasNodeChangedElements(_elementBrowser.bidBrowser.TreeView.SelectedNode);
          if (isChanged)
          {
            if (comparingNeededWithReal)
            {
              menuItemProccessTree4TreeView.Enabled = true;
              menuItemAgreeWithChanges4TreeView.Enabled = false;
              menuItemUndoChanges4TreeView.Enabled = false;

              // In comparing mode the tree menu also shows its refresh item, which lets the user
              // reload the comparison before creating openings.
              menuItemRefreshChanges4treeView.Visible = true;
              menuItemAgreeWithChanges4TreeView.Visible = false;
              menuItemUndoChanges4TreeView.Visible = false;
            }
            else
            {
              menuItemProccessTree4TreeView.Enabled = false;
              menuItemAgreeWithChanges4TreeView.Enabled = true;
              menuItemUndoChanges4TreeView.Enabled = true;
            }
          }
          else
            menuItemProccessTree4TreeView.Enabled = false;
        }
        else
        {
          treeContextMenuStrip.Enabled = false;
          GridContextMenu.Enabled = false;
        }
      }
      catch
      { }
    }

    /// <summary>
    /// Grid counterpart of the tree handler. It reads the change types of the rows behind the
    /// selected cells and enables items if any one of them is a changed type. Its helpers swallow
    /// their own errors, but this method has no try/catch. An exception from reading
    /// _elementBrowser here leaves the Opening event.
    /// </summary>
    public virtual void cmGrid_Opening(object sender, EventArgs e)
    {
      if (_elementBrowser._dataTable != null && _elementBrowser._dataTable.Rows.Count > 0)
      {
        treeContextMenuStrip.Enabled = true;
        GridContextMenu.Enabled = true;

        // An empty selection yields an empty list, which IsChangeNeeded reports as false. In that
        // case Create Openings is disabled.
        List<ElementChangeType> elementPairs = (GetSelectedChangeTypes());
        bool isChanged = IsChangeNeeded(elementPairs);
        if (isChanged)
        {
          if (comparingNeededWithReal)
          {
            menuItemProccessTree4DataTable.Enabled = true;
            menuItemAgreeWithChanges4DataTable.Enabled = false;
            menuItemUndoChanges4DataTable.Enabled = false;

            menuItemAgreeWithChanges4DataTable.Visible = false;
            menuItemUndoChanges4DataTable.Visible = false;
          }
          else
          {
            menuItemProccessTree4DataTable.Enabled = false;
            menuItemAgreeWithChanges4DataTable.Enabled = true;
            menuItemUndoChanges4DataTable.Enabled = true;
          }
        }
        else
          menuItemProccessTree4DataTable.Enabled = false;
      }
      else
      {
        treeContextMenuStrip.Enabled = false;
        GridContextMenu.Enabled = false;
      }
    }

    /// <summary>
    /// Acts only on a right-button release. It selects the node under the cursor before showing the
    /// menu, because the Opening handler and the tree click handlers read SelectedNode. A click on
    /// empty space finds no node and shows nothing. The point is in tree-view client coordinates,
    /// which is what Show(control, point) expects.
    /// </summary>
    private void treeViewMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        // Point where mouse is clicked.
        foundNode = _elementBrowser.bidBrowser.TreeView.GetNodeAt(e.X, e.Y);
        System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
        if (foundNode != null)
        {
          _elementBrowser.bidBrowser.TreeView.SelectedNode = foundNode;
          // Showing the ContextMenu on Right click of the TreeView control.
          if (_elementBrowser.bidBrowser.TreeView.SelectedNode != null)
          {
            treeContextMenuStrip.Show(_elementBrowser.bidBrowser.TreeView, p);
          }
        }
      }
    }

    /// <summary>
    /// Returns true if the node itself, one of its direct children (deeper descendants are not
    /// checked), or any ancestor up to the root is a changed group node. For example, in Root &gt;
    /// changed group &gt; element, selecting the element succeeds through the ancestor walk, and
    /// selecting Root succeeds through the child check. A null node or any exception returns false.
    /// </summary>
    public bool HasNodeChangedElements(System.Windows.Forms.TreeNode selectedNode)
    {
      bool stat = false;
      try
      {
        if (selectedNode != null)
        {
          if (IsChangedNode(selectedNode))
            return true;

          foreach (TreeNode node in selectedNode.Nodes)
          {
            if (IsChangedNode(node))
              return true;
          }

          // Walking upward lets a leaf under a changed group count as changed, even though the
          // leaf's own tag may not be a group tag.
          TreeNode parentNode = selectedNode;
          while (parentNode.Parent != null)
          {
            parentNode = parentNode.Parent;
            if (IsChangedNode(parentNode))
              return true;
          }
        }
      }
      catch (Exception ex)
      {
      }
      return stat;
    }

    /// <summary>
    /// A node counts as changed only when its tag is a TreeViewTag grouped on the change-type field
    /// and its caption text appears in ElementChangeTypeUtils.NodesWithChanges. The match is made
    /// on the caption string, not on an enum value.
    /// </summary>
    static bool IsChangedNode(TreeNode node)
    {
      try
      {
        if (node != null)
        {
          TreeViewTag tag = node.Tag as TreeViewTag;
          if (tag != null && tag.FieldName == GlobalParametersOpenings.ChangeTypeOpeningFiledName)
          {
            if (ElementChangeTypeUtils.NodesWithChanges.Contains(tag.Caption))
            {
              return true;
            }
          }
        }
      }
      catch
      { }
      return false;
    }

    /// <summary>
    /// Maps the selected cells to their owning rows and removes repeats, so three selected cells in
    /// one row contribute one entry. Rows whose change-type cell is DBNull are skipped, and so is
    /// any row whose value fails the cast. If the grid lacks the change-type column, the result is
    /// empty.
    /// </summary>
    public List<ElementChangeType> GetSelectedChangeTypes()
    {
      var ret = new List<ElementChangeType>();
      try
      {
        // Distinct works on DataGridViewRow references, which makes each row appear once no matter
        // how many of its cells are selected.
        foreach (DataGridViewRow dr in _elementBrowser.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct())
        {
          try
          {
            if (_elementBrowser.bidBrowser.dataGridView.Columns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
              if (!(dr.Cells[GlobalParametersOpenings.ChangeTypeOpeningFiledName].Value is DBNull))
              {

                // Direct cast, so the column must hold ElementChangeType values. A value of any
                // other type throws, and the per-row catch drops that row.
                var ct = (ElementChangeType)dr.Cells[GlobalParametersOpenings.ChangeTypeOpeningFiledName].Value;
                ret.Add(ct);
              }
            }
          }
          catch
          {
          }
        }
      }
      catch
      { }
      return ret;
    }

    /// <summary>
    /// Stops at the first type that ElementChangeTypeUtils.IsChangedChangeType accepts. An empty
    /// list or an exception returns false.
    /// </summary>
    private bool IsChangeNeeded(List<ElementChangeType> elementPairs)
    {
      bool isNeded = false;
      try
      {
        foreach (ElementChangeType el in elementPairs)
        {
          if (ElementChangeTypeUtils.IsChangedChangeType(el))
            return true;
        }
      }

      catch
      { }
      return isNeded;
    }

    private void menuItemCalculateValue_Click(object sender, System.EventArgs e)
    {
      try
      {
        _elementBrowser.RegenerateTree(false);
      }
      catch
      {
      }
    }

    /// <summary>
    /// This handler and the two below delegate to _bem and do nothing while it is null.
    /// </summary>
    private void menuItemShowElementById_Click(object sender, EventArgs e)
    {
      if (_elementBrowser._bem != null)
        _elementBrowser._bem.ShowElement();
    }

    private void menuItemIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
    {
      if (_elementBrowser._bem != null)
        _elementBrowser._bem.IsoleteSelectedElementsInDataGrid();
    }

    private void menuItemUnhideHiddenElements_Click(object sender, EventArgs e)
    {
      if (_elementBrowser._bem != null)
        _elementBrowser._bem.UnhideHiddenElemens();
    }

    private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      if (foundNode == null)
      {
        e.Cancel = true;
        return;
      }
      if (foundNode != _elementBrowser.bidBrowser.TreeView.SelectedNode)
      {
        e.Cancel = true;
        return;
      }

      if (menuItemRefreshElementInterferenceInTree != null && menuItemRefreshAllInterferenceInTree != null)
      {
        menuItemRefreshElementInterferenceInTree.Enabled = true;
        menuItemRefreshAllInterferenceInTree.Enabled = true;

        if (_elementBrowser.bidBrowser.TreeView.SelectedNode == null)
        {
          menuItemRefreshElementInterferenceInTree.Enabled = false;
          return;
        }

        bool enable = true;
        if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Parent == null)
          enable = false;

        if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes == null
          || _elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes != null && _elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes.Count == 0)
          enable = false;

        if (!_elementBrowser.bidBrowser._treeRows.ContainsKey(_elementBrowser.bidBrowser.TreeView.SelectedNode))
          enable = false;

        menuItemRefreshElementInterferenceInTree.Enabled = enable;
      }
    }

    private void menuItemRefreshAllInterferenceInTree_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Toggles ordering by swapping the tree controller. A controller that is an OpeningsTreeView
    /// is replaced by an OpeningsTreeViewReverse, and any other controller is replaced by a plain
    /// OpeningsTreeView. The new controller must get bidBrowser before UpdateTree rebuilds the
    /// nodes with it.
    /// </summary>
    private void menuItemReverseSort_Click(object sender, EventArgs e)
    {
      if (_elementBrowser.bidBrowser.treeViewController is OpeningsTreeView)
      {
        OpeningsTreeViewReverse newTreeView = new OpeningsTreeViewReverse();
        newTreeView.bidBrowser = _elementBrowser.bidBrowser;
        _elementBrowser.bidBrowser.treeViewController = newTreeView;
        _elementBrowser.bidBrowser.UpdateTree();
        return;
      }

      OpeningsTreeView normalTreeView = new OpeningsTreeView();
      normalTreeView.bidBrowser = _elementBrowser.bidBrowser;
      _elementBrowser.bidBrowser.treeViewController = normalTreeView;
      _elementBrowser.bidBrowser.UpdateTree();
    }

    /// <summary>
    /// Grid create/update path. Each selected grid row is mapped to its DataRow, the matching row
    /// in _dataTable is found by UNIQUEID, and those rows are turned into OpeningInfo objects. A
    /// row whose lookup throws or returns null is skipped.
    /// </summary>
    private void menuItemProccessTree4DataTable_Click(object sender, EventArgs e)
    {
      List<OpeningInfo> openings = new List<OpeningInfo>();
      List<DataRow> selectedRows = new List<DataRow>();
      List<DataRow> selectedRowsDistinct = new List<DataRow>();

      List<DataGridViewRow> selectedDataGridViewRows = DataGridViewUtilities.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
      foreach (DataGridViewRow row in selectedDataGridViewRows)
      {
        // The cast to DataRowView requires the grid to be bound through a DataView. A row without
        // a bound item, such as a new-row placeholder, would throw here outside any try block.
        selectedRowsDistinct.Add(((DataRowView)row.DataBoundItem).Row);
      }

      foreach (DataRow rowDistinct in selectedRowsDistinct)
      {
        try
        {
          DataRow row1 = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(_elementBrowser.bidBrowser._dataTable, rowDistinct[_elementBrowser.bidBrowser.UNIQUEID].ToString());
          if (row1 != null)
            selectedRows.Add(row1);
        }
        catch
        {
        }
      }

      GetOpeningsFromRows(openings, selectedRows);
      ProccesOpeningsInsertUpdate(openings);
    }

    /// <summary>
    /// Collects rows exactly as the grid create path does, then runs the undo operation on the
    /// resulting openings.
    /// </summary>
    private void menuItemUndoChanges4DataTable_Click(object sender, EventArgs e)
    {
      List<OpeningInfo> openings = new List<OpeningInfo>();
      List<DataRow> selectedRows = new List<DataRow>();
      List<DataRow> selectedRowsDistinct = new List<DataRow>();

      List<DataGridViewRow> selectedDataGridViewRows = DataGridViewUtilities.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
      foreach (DataGridViewRow row in selectedDataGridViewRows)
      {
        selectedRowsDistinct.Add(((DataRowView)row.DataBoundItem).Row);
      }

      foreach (DataRow rowDistinct in selectedRowsDistinct)
      {
        try
        {
          DataRow row1 = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(_elementBrowser.bidBrowser._dataTable, rowDistinct[_elementBrowser.bidBrowser.UNIQUEID].ToString());
          if (row1 != null)
            selectedRows.Add(row1);
        }
        catch
        {
        }
      }

      GetOpeningsFromRows(openings, selectedRows);
      ProccesOpeningsUndoChanges(openings);
    }

    private void menuItemRefreshChanges_Click(object sender, EventArgs e)
    {
      if (RefreshChanges != null)
        RefreshChanges(true);
    }

    /// <summary>
    /// Tree undo path. It gathers the rows mapped to the selected node and all its descendants,
    /// plus the OpeningInfo tags found in the same subtree. SelectedNode must not be null, because
    /// ViewGridRows reads its Nodes without a check.
    /// </summary>
    private void menuItemUndoChanges4TreeView_Click(object sender, EventArgs e)
    {
      List<OpeningInfo> openings = new List<OpeningInfo>();

      var selectedNode = _elementBrowser.bidBrowser.treeView.SelectedNode;

      List<DataRow> t = new List<DataRow>();
      ViewGridRows(t, selectedNode);
      GetOpeningsFromRows(openings, t);

      List<OpeningInfo> openings4Tree = new List<OpeningInfo>();
      FindOpeningsFromNodes(ref openings4Tree, selectedNode);

      foreach (OpeningInfo o4t in openings4Tree)
      {
        // Only openings found from tags are tested against what is already in the list; duplicates
        // that came from rows are kept. For example, if the rows give UIDs A and B and the tags
        // give B and C, the list becomes A, B, C, and B keeps the row's OpeningInfo.
        if (openings.Any(x => x.openingUID == o4t.openingUID) == false)
          openings.Add(o4t);
      }

      ProccesOpeningsUndoChanges(openings);
    }

    /// <summary>
    /// Same grid row collection as the create path, ending in the agree operation.
    /// </summary>
    private void menuItemAgreeWithChanges4DataTable_Click(object sender, EventArgs e)
    {
      List<OpeningInfo> openings = new List<OpeningInfo>();
      List<DataRow> selectedRows = new List<DataRow>();
      List<DataRow> selectedRowsDistinct = new List<DataRow>();

      List<DataGridViewRow> selectedDataGridViewRows = DataGridViewUtilities.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
      foreach (DataGridViewRow row in selectedDataGridViewRows)
      {
        selectedRowsDistinct.Add(((DataRowView)row.DataBoundItem).Row);
      }

      foreach (DataRow rowDistinct in selectedRowsDistinct)
      {
        try
        {
          DataRow row1 = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(_elementBrowser.bidBrowser._dataTable, rowDistinct[_elementBrowser.bidBrowser.UNIQUEID].ToString());
          if (row1 != null)
            selectedRows.Add(row1);
        }

        catch
        {
        }
      }

      GetOpeningsFromRows(openings, selectedRows);
      ProccesOpeningsAgreeWithChanges(openings);
    }

    /// <summary>
    /// Same subtree collection and UID merge as the tree undo path, ending in the agree operation.
    /// </summary>
    private void menuItemAgreeWithChanges4TreeView_Click(object sender, EventArgs e)
    {

      List<OpeningInfo> openings = new List<OpeningInfo>();

      var selectedNode = _elementBrowser.bidBrowser.treeView.SelectedNode;

      List<DataRow> t = new List<DataRow>();
      ViewGridRows(t, selectedNode);
      GetOpeningsFromRows(openings, t);

      List<OpeningInfo> openings4Tree = new List<OpeningInfo>();
      FindOpeningsFromNodes(ref openings4Tree, selectedNode);

      foreach (OpeningInfo o4t in openings4Tree)
      {
        if (openings.Any(x => x.openingUID == o4t.openingUID) == false)
          openings.Add(o4t);
      }

      ProccesOpeningsAgreeWithChanges(openings);
    }

    /// <summary>
    /// Same subtree collection and UID merge as the tree undo path, ending in create/update.
    /// </summary>
    private void menuItemProccessTree4TreeView_Click(object sender, EventArgs e)
    {
      List<OpeningInfo> openings = new List<OpeningInfo>();

      var selectedNode = _elementBrowser.bidBrowser.treeView.SelectedNode;

      List<DataRow> t = new List<DataRow>();
      ViewGridRows(t, selectedNode);
      GetOpeningsFromRows(openings, t);

      List<OpeningInfo> openings4Tree = new List<OpeningInfo>();
      FindOpeningsFromNodes(ref openings4Tree, selectedNode);

      foreach (OpeningInfo o4t in openings4Tree)
      {
        if (openings.Any(x => x.openingUID == o4t.openingUID) == false)
          openings.Add(o4t);
      }

      ProccesOpeningsInsertUpdate(openings);
    }

    /// <summary>
    /// Appends to the caller's list rather than returning a new one. For each row, it finds the
    /// AdditionalInfo row with the same UNIQUEID and reads its OpeningInfo column. Rows with no
    /// match, or whose value is not an OpeningInfo, add nothing. There is no try/catch, so an
    /// exception from the lookup leaves the calling click handler.
    /// </summary>
    void GetOpeningsFromRows(List<OpeningInfo> openings, List<DataRow> selectedRowsDistinct)
    {
      foreach (DataRow row in selectedRowsDistinct)
      {
        // This is a second lookup. The grid paths have already resolved rows in _dataTable; this
        // call resolves the same UNIQUEID in AdditionalInfo, which holds the OpeningInfo objects.
        DataRow row1 = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(_elementBrowser.bidBrowser.AdditionalInfo, row[_elementBrowser.bidBrowser.UNIQUEID].ToString());
        {
          if (row1 != null)
          {
            OpeningInfo oi = row1["OpeningInfo"] as OpeningInfo;
            if (oi != null)
            {
              openings.Add(oi);
            }
          }
        }
      }
    }

    /// <summary>
    /// If any opening's UID no longer resolves to an element in the active document, the user is
    /// first asked to pick a Windows-category family symbol for the new openings. A null pick
    /// cancels everything. The manager then processes the list against the selected linked document
    /// data and returns how many openings it could not create. That count is reported, and the tree
    /// is rebuilt. Any exception is swallowed, so a failure shows no message and skips the rebuild.
    /// </summary>
    void ProccesOpeningsInsertUpdate(List<OpeningInfo> openings)
    {
      try
      {
        // True when at least one opening has no element in the active document, so a new element
        // must be placed and needs a type.
        bool forCategoryBrowserController = IsNewOpeningsNeeded(openings);
        FamilySymbol wallOpeningType = null;
        if (forCategoryBrowserController)
        {
          Tallenex.Revit.LE.Extentions.Forms.CategoryBrowserController categoryBrowserController = new Tallenex.Revit.LE.Extentions.Forms.CategoryBrowserController();
          wallOpeningType = SelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.commandData, BuiltInCategory.OST_Windows,
            Tallenex.Mui.Localization.GetString("globalCaptionSelectOpeningType"), categoryBrowserController);
        }

        // Proceeds when no prompt was needed, in which case wallOpeningType stays null, or when
        // the user picked a type.
        if (!forCategoryBrowserController || wallOpeningType != null)
        {
          {
            OpeningsManagerWALL openingsManager = new OpeningsManagerWALL(_elementBrowser.commandData.Application.ActiveUIDocument.Document);
            int notAddedOpenings = openingsManager.ProccessOpeningsAndAddNew(_elementBrowser.commandData.Application.ActiveUIDocument.Document, openings, _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, wallOpeningType, _elementBrowser);
            // For example, a return of 2 shows a message starting with "2 Openings"; a return of 0
            // shows nothing.
            if (notAddedOpenings > 0)
              MessageBoxUtilities.ShowMessage1(notAddedOpenings.ToString() + " Openings were not created, because they didn't have Builtin Width and Heigth parameters.", MessageBoxIcon.Information);
            _elementBrowser.bidBrowser.UpdateTree();
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Follows the same prompt-and-gate sequence as create/update, but calls the agree operation
    /// and reports no count.
    /// </summary>
    void ProccesOpeningsAgreeWithChanges(List<OpeningInfo> openings)
    {
      try
      {
        bool forCategoryBrowserController = IsNewOpeningsNeeded(openings);
        FamilySymbol wallOpeningType = null;
        if (forCategoryBrowserController)
        {
          Tallenex.Revit.LE.Extentions.Forms.CategoryBrowserController categoryBrowserController = new Tallenex.Revit.LE.Extentions.Forms.CategoryBrowserController();
          wallOpeningType = SelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.commandData, BuiltInCategory.OST_Windows,
            Tallenex.Mui.Localization.GetString("globalCaptionSelectOpeningType"), categoryBrowserController);
        }

        if (!forCategoryBrowserController || wallOpeningType != null)
        {
          {
            OpeningsManagerWALL openingsManager = new OpeningsManagerWALL(_elementBrowser.commandData.Application.ActiveUIDocument.Document);
            openingsManager.ProccessOpeningsAndAddNewAgree(_elementBrowser.commandData.Application.ActiveUIDocument.Document, openings, _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, wallOpeningType, _elementBrowser);
            _elementBrowser.bidBrowser.UpdateTree();
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Undo also prompts for a type when an opening's element is missing, because the same manager
    /// entry point receives wallOpeningType.
    /// </summary>
    void ProccesOpeningsUndoChanges(List<OpeningInfo> openings)
    {
      try
      {
        bool forCategoryBrowserController = IsNewOpeningsNeeded(openings);
        FamilySymbol wallOpeningType = null;
        if (forCategoryBrowserController)
        {
          Tallenex.Revit.LE.Extentions.Forms.CategoryBrowserController categoryBrowserController = new Tallenex.Revit.LE.Extentions.Forms.CategoryBrowserController();
          wallOpeningType = SelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.commandData, BuiltInCategory.OST_Windows,
            Tallenex.Mui.Localization.GetString("globalCaptionSelectOpeningType"), categoryBrowserController);
        }

        if (!forCategoryBrowserController || wallOpeningType != null)
        {
          {
            OpeningsManagerWALL openingsManager = new OpeningsManagerWALL(_elementBrowser.commandData.Application.ActiveUIDocument.Document);
            openingsManager.ProccessOpeningsAndAddNewUndo(_elementBrowser.commandData.Application.ActiveUIDocument.Document, openings, _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, wallOpeningType, _elementBrowser);
            _elementBrowser.bidBrowser.UpdateTree();
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns true at the first non-null opening whose openingUID finds no element in the active
    /// document. Null entries are ignored, and an empty list gives false. An exception also gives
    /// false, which means the type prompt is skipped.
    /// </summary>
    private bool IsNewOpeningsNeeded(List<OpeningInfo> openings)
    {
      bool ret = false;
      try
      {
        foreach (OpeningInfo oi in openings)
        {
          if (oi != null)
          {
            var el = ElementInfoCS.GetElement(_elementBrowser.commandData.Application.ActiveUIDocument.Document, oi.openingUID);
            if (el == null)
              return true;
          }
        }
      }
      catch
      { }
      return false;
    }

    /// <summary>
    /// Depth-first, children before the node itself, so descendants' openings come before the
    /// parent's in the list. Only nodes tagged with a TreeViewTag that carries OpeningInf add
    /// entries, and repeats are not filtered here.
    /// </summary>
    void FindOpeningsFromNodes(ref List<OpeningInfo> list, TreeNode node)
    {
      foreach (TreeNode n in node.Nodes)
      {
        FindOpeningsFromNodes(ref list, n);
      }
      if (node.Tag != null && node.Tag is TreeViewTag)
      {
        var tag = node.Tag as TreeViewTag;
        if (tag != null)
        {
          if (tag.OpeningInf != null)
            list.Add(tag.OpeningInf);
        }
      }
    }

    /// <summary>
    /// Collects the rows mapped through _treeRows for the node and every descendant, children
    /// first. Deleted rows are skipped because reading a deleted DataRow's current values throws,
    /// and Detached rows are skipped along with them.
    /// </summary>
    void ViewGridRows(List<DataRow> t, System.Windows.Forms.TreeNode node)
    {
      foreach (TreeNode n in node.Nodes)
      {
        ViewGridRows(t, n);
      }

      if (_elementBrowser.bidBrowser._treeRows.ContainsKey(node))
      {
        foreach (DataRow dr in _elementBrowser.bidBrowser._treeRows[node])
        {
          if (dr.RowState != DataRowState.Deleted && dr.RowState != DataRowState.Detached)
            t.Add(dr);
        }
      }
    }

    void menuItemRefreshElementInterferenceInTree_Click(object sender, EventArgs e)
    {
    }

    void menuItemRefreshAllInterference_Click(object sender, EventArgs e)
    {
    }

    void menuItemRefreshElementInterference_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The saved selection from groupingFileName is read before the base filter is built. If none
    /// is found, or it has no fields, Category, Family and Type are added to the base selection
    /// when missing, and the result is saved. For example, if the base returns [Type], the result
    /// becomes [Type, Category, Family].
    /// </summary>
    public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
    {
      bool needAddingSelectedGroups = false;

      //1Filter will serialize selcted fields. It mustn't serilaize fields, the file is created just for deserializing fields from there
      ElementFilter filterDeserializedFieldss = new ElementFilter();
      filterDeserializedFieldss.Fields = new List<Field>();
      filterDeserializedFieldss.Groups = new List<Group>();
      filterDeserializedFieldss.SerializationName = groupingFileName;
      // A null result and an empty field list are treated the same way, both counting as no saved
      // grouping.
      ElementFilterSelected filterDeserializedFields = filterDeserializedFieldss.DeserializeSelected();
      if (filterDeserializedFields == null)
        needAddingSelectedGroups = true;
      else if (filterDeserializedFields.Fields.Count == 0)
        needAddingSelectedGroups = true;

      base.GetFilter(out filter, out filterSelected);

      if (needAddingSelectedGroups)
      {
        if (filterSelected.Fields.Contains("Category") == false)
        {
          filterSelected.Fields.Add("Category");
        }

        if (filterSelected.Fields.Contains("Family") == false)
        {
          filterSelected.Fields.Add("Family");
        }

        if (filterSelected.Fields.Contains("Type") == false)
        {
          filterSelected.Fields.Add("Type");
        }

        // Saves the extended selection through the filter returned by the base class.
        filter.SerializeSelected(filterSelected);
      } 
    }

  }

}
