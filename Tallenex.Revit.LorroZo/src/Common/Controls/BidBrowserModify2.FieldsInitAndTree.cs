/*
 * Shows a Revit-derived DataTable as a grouping tree beside a grid, inside a WinForms user
 * control. The Init overloads store the command data, table, controller and optional element
 * collections, read the grouping fields from the controller's filter, and call UpdateTree.
 * UpdateTree files each row under the leaf node reached by its grouping-field values and records
 * those rows per node in _treeRows. Selecting a node runs treeView_AfterSelect, which filters and
 * shows the matching rows in the grid. Reconfiguring the grouping snapshots sort, filter and cell
 * selection with CollectUiData, rebuilds the tree, then restores that state with SetUiData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Analysis;

using Tallenex.Revit.LorroZo.Enums;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LorroZo.Utilities.ClashElementsUtilities;
using Tallenex.Revit.LorroZo.Common.Openings;
using Tallenex.Revit.LorroZo.DrawDataTable;
using Tallenex.Revit.LorroZo.Export;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.UniformatClasificationReader;

using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.Forms;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
  public partial class BidBrowserModify2 : UserControl
  {
    #region Fields
    #region Storage Fields
    private int emptySpatialElementId = -1234567890;

    /// <summary>
    /// Keyed by element id integer value and filled from the keys of ElementsDictionary in the
    /// richest Init overload; when two keys share an id, the first one seen is kept.
    /// </summary>
    public Dictionary<int, Element> mainInterferenceCheckElements = new Dictionary<int, Element>();

    public List<string> Sort = new List<string>();

    /// <summary>
    /// Holds the tree-view row filter; SetUiData restores it from the snapshot in _rowFilterTmp
    /// before calling SetData.
    /// </summary>
    public List<KeyValue> RowFilter = new List<KeyValue>();

    /// <summary>
    /// Holds the grid-cell filter that SetUiData reapplies through FilterByCells; it is cleared
    /// when a node is selected while _resetRowFilterGrid is set.
    /// </summary>
    public List<KeyValue> RowFilterGrid = new List<KeyValue>();

    /// <summary>
    /// ColumnIndex and RowIndex of -1 mean no saved cell; CollectUiData fills them and SetUiData
    /// restores the cell and resets both to -1.
    /// </summary>
    public int ColumnIndex = -1;

    public int RowIndex = -1;

    public bool RefreshDataNeeded = true;

    #region Flat Fields

    public bool isFlat = true;
    #endregion //Flat Fields
    #endregion //Storage Fields

    #region Fields
    /// <summary>
    /// Snapshots taken by CollectUiData and consumed, then emptied, by SetUiData, so a later
    /// SetUiData without a new snapshot restores no sort or tree filter.
    /// </summary>
    List<string> _sortTmp = new List<string>();
    public List<KeyValue> _rowFilterTmp = new List<KeyValue>();

    public string Column_Code = GlobalParameters.Column_Code;

    #region Openings
    public List<OpeningInfo> allOpenings = new List<OpeningInfo>();
    #endregion
    public string UNIQUEID = "UNIQUE_ID";
    public string JOINS_TO_ELEMENT = "JoinsToElementID";
    public string VIRTUAL_ROW = "IS_VIRTUAL_ROW";
    #endregion //Fields

    #endregion //Fields



    #region Constructor
    public BidBrowserModify2()
    {
      InitializeComponent();

      // In the designer, runtime setup is skipped. At runtime the grouping, export and draw
      // buttons and the grid menu stay disabled until Init supplies the controller, command data
      // and table those handlers use.
      if (!this.DesignMode)
      {

        Localization.SetControlsText(this);
        SetMenuItemsMultiLanguage();

        _treeRows = new Dictionary<TreeNode, List<System.Data.DataRow>>();
        _newOldRows = new Dictionary<DataRow, DataRow>();
        _columnsWidths = new Dictionary<string, int>();

        buttonConfigureGrouping.Enabled = false;
        buttonExport2Excel.Enabled = false;
        buttonDrawTable.Enabled = false;
        cmGrid.Enabled = false;
      }
    }

    void SetMenuItemsMultiLanguage()
    {
      menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
      menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
      menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
      menuItemSort.Text = Localization.GetString("menuItemSort");
      menuItemFilterBySelectedData.Text = Localization.GetString("menuItemFilterBySelectedData");
      menuItemDistinctValues.Text = Localization.GetString("menuItemDistinctValues");
      menuItemRemoveFilter.Text = Localization.GetString("menuItemRemoveFilter");
      menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");
    }

    public void setRowCount()
    {
    }
    #region Init
    /// <summary>
    /// Base initializer that the other overloads end in. It builds a UIDocument from the active
    /// document and reads the filter from the controller. If reading fails, _filter,
    /// _filterSelected and _groupFields keep whatever values they already had. It then builds the
    /// tree and enables the controls.
    /// </summary>
    public virtual void Init(
      ExternalCommandData commandData,
      DataTable dataTable,
      BidBrowserControler controler)
    {
      _dataTable = dataTable;
      _commandData = commandData;
      _controler = controler;
      _document = _commandData.Application.ActiveUIDocument.Document;
      _uidoc = new UIDocument(_document);

      try
      {
        // _filterSelected captured here is the baseline that GetNewlyAddedGroups compares against,
        // until buttonConfigureGrouping_Click reads it again.
        _controler.GetFilter(out _filter, out _filterSelected);
        _groupFields = _filter.DeserializeSelected().Fields;
      }
      catch
      {
      }

      UpdateTree();
      buttonConfigureGrouping.Enabled = true;
      buttonExport2Excel.Enabled = true;
      buttonDrawTable.Enabled = true;
      cmGrid.Enabled = true;
    }

    public void Init(
      ExternalCommandData commandData,
      DataTable dataTable,
      List<string> visibleColumns,
      BidBrowserControler controler)
    {
      // Sets the visible columns first, so they are in place before the tree is built.
      _visibleColumns = visibleColumns;
      Init(commandData, dataTable, controler);
    }

    public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, List<Autodesk.Revit.DB.Document> allDocuments)
    {
      // Stores the elements and documents that FillMoreElementInfoIfNeeded later passes to
      // RefillDataTable.
      _allDocuments = allDocuments;
      _elements = elements;
      _visibleColumns = visibleColumns;
      Init(commandData, dataTable, controler);
    }

    /// <summary>
    /// Richest overload: it stores the clash data, collects the dictionary's key elements by id,
    /// then chains through the four-argument overload to the base Init. When ElementsDictionary is
    /// non-empty, UpdateTree takes the clash-tree path instead of grouping by fields.
    /// </summary>
    public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, Dictionary<Element, List<Element>> elementsDictionary, List<Autodesk.Revit.DB.Document> allDocuments, Dictionary<int, int> elementSpaceDictionary, I_InterferenceRun InterferenceRunManager)
    {
      _allDocuments = allDocuments;
      _elements = elements;
      this.ElementsDictionary = elementsDictionary;
      
      this.elementSpaceDictionary = elementSpaceDictionary;
      this.InterferenceRunManager = InterferenceRunManager;

      if (this.ElementsDictionary != null && this.ElementsDictionary.Count > 0)
      {
        if (mainInterferenceCheckElements == null)
        {
          mainInterferenceCheckElements = new Dictionary<int, Element>();
        }
        foreach (KeyValuePair<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> item in this.ElementsDictionary)
        {
          // Errors from a single key are swallowed, so one element whose id cannot be read does
          // not stop the others from being collected.
          try
          {
            if (item.Key.Id != null && !mainInterferenceCheckElements.ContainsKey(item.Key.Id.IntegerValue))
            {
              this.mainInterferenceCheckElements.Add(item.Key.Id.IntegerValue, item.Key);
            }
          }
          catch
          {
          }

        }
      }
      Init(commandData, dataTable, visibleColumns, controler);

    }
    #endregion


    #endregion

    #region Properties
    #region TreeViewController
    #endregion
    #endregion

    #region Public Functions

    #region Export2Excel
    private void buttonExport2Excel_Click(object sender, EventArgs e)
    {
      // Exports only when the grid is bound to data.
      if (this.dataGridView != null && this.dataGridView.DataSource != null)
      {
        Excel.ExportToExcel(this.dataGridView);
      }
    }
    #endregion


    #region DrawSchedule
    public virtual void buttonDrawTable_Click(object sender, EventArgs e)
    {

      var ar2 = this.FindForm();

      // Turns off the grid's new-row placeholder, so the blank editing row is not part of what the
      // modal formatting form receives.
      this.dataGridView.AllowUserToAddRows = false;
      TableDataFormatForm tdf = new TableDataFormatForm(this.dataGridView, _commandData);
      tdf.initTransaction4Modless = this.initTransaction4Modless;
      tdf.ShowDialog();

    }
    #endregion


    private void miCopyToClipboard_Click(object sender, EventArgs e)
    {
      // The clipboard is cleared before the check, so with no selected cells it ends up empty
      // instead of holding older content.
      Clipboard.Clear();
      if (dataGridView.SelectedCells.Count > 0)
      {
        Clipboard.SetDataObject(dataGridView.GetClipboardContent());
      }
    }

    #region select column

    /// <summary>
    /// Extends the selection to every row of the first selected cell's column, raising
    /// BeforeSelectionChanged and AfterSelectionChanged around the change.
    /// </summary>
    private void miSelectColumn_Click(object sender, EventArgs e)
    {
      if (this.BeforeSelectionChanged != null)
      {
        this.BeforeSelectionChanged(sender, e);
      }

      // With no selected cells the sequence is empty, the filter lambda never runs, c is null, and
      // nothing is selected.
      DataGridViewColumn c = this.dataGridView.SelectedCells.Cast<DataGridViewCell>()
        .Where(cell => cell.ColumnIndex == dataGridView.SelectedCells[0].ColumnIndex)
        .Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
      if (c != null)
      {
        foreach (DataGridViewRow r in dataGridView.Rows)
        {
          r.Cells[c.Index].Selected = true;
        }
      }

      if (this.AfterSelectionChanged != null)
      {
        this.AfterSelectionChanged(sender, e);
      }
    }
    #endregion


    #region re-filter
    /// <summary>
    /// Replays the AfterSelect handler on the current node, rebuilding the grid with the current
    /// filters.
    /// </summary>
    public void Refresh()
    {
      var tn = new TreeViewEventArgs(treeView.SelectedNode);
      this.treeView_AfterSelect(treeView, tn);
    }

    private void miRemoveFilter_Click(object sender, EventArgs e)
    {
      var tn = new TreeViewEventArgs(treeView.SelectedNode);
      // Setting this flag makes the replayed AfterSelect discard RowFilterGrid. This happens only
      // while DataSettingsStarted is false, because the reset sits inside that branch.
      _resetRowFilterGrid = true;
      treeView_AfterSelect(sender, tn);
      if (FilteredRows != null)
      {
        FilteredRows(dataGridView.Rows.Count, null);
      }
    }

    #endregion


    #region ElementInfoCS.ElementFieldGroups

    /// <summary>
    /// Reads the current filter from the controller and returns only the groups absent from the
    /// _filterSelected baseline.
    /// </summary>
    public ElementInfoCS.ElementFieldGroups GetSelectedGrouping()
    {
      ElementFilterSelected efs;
      DataSerializations.ElementFilter ef;
      _controler.GetFilter(out ef, out efs);

      ElementInfoCS.ElementFieldGroups newElementFieldGroups = this.GetNewlyAddedGroups(efs.Groups);
      return newElementFieldGroups;
    }

    /// <summary>
    /// Same as GetSelectedGrouping, but returns flags for every selected group regardless of the
    /// baseline.
    /// </summary>
    public ElementInfoCS.ElementFieldGroups GetSelectedGroups()
    {
      ElementFilterSelected efs;
      DataSerializations.ElementFilter ef;
      _controler.GetFilter(out ef, out efs);

      ElementInfoCS.ElementFieldGroups newElementFieldGroups = this.GetAllGroups(efs.Groups);
      return newElementFieldGroups;
    }

    /// <summary>
    /// Adds columns for groups selected since the baseline, then rebuilds the tree. For example,
    /// with the baseline ["Common"] and the current ["Common", "Costs"], only the Cost flag is set
    /// and RefillDataTable receives just that group.
    /// </summary>
    public void FillMoreElementInfoIfNeeded(object sender, EventArgs e)
    {
      ElementFilterSelected efs;
      DataSerializations.ElementFilter ef;
      _controler.GetFilter(out ef, out efs);

      ElementInfoCS.ElementFieldGroups newElementFieldGroups = this.GetNewlyAddedGroups(efs.Groups);
      // A value of None means no new groups, so the table and tree stay untouched.
      if (newElementFieldGroups != 0)
      {
        ElementsToDataTable e2DT = new ElementsToDataTable(false);

        // The parameter collections start empty; allPossibleParameters is a copy of the
        // still-empty allParameters. Both go to RefillDataTable by ref.
        Dictionary<string, ParameterInfo> allParameters = new Dictionary<string, ParameterInfo>();
        HashSet<string> errorReport = new HashSet<string>();
        Dictionary<string, ParameterInfo> allPossibleParameters = new Dictionary<string, ParameterInfo>(allParameters);
        List<ParameterInfo> allPossibleRowLevelParameters = new List<ParameterInfo>();

        this._dataTable = e2DT.RefillDataTable(this._elements, errorReport, ref allParameters, ref allPossibleParameters, this._allDocuments, true, this._dataTable, newElementFieldGroups, this._allDocuments);

        this.UpdateTree();
      }
    }

    /// <summary>
    /// Maps group names to combined flags, skipping names already in the baseline. Unrecognized
    /// names are ignored, duplicates are harmless because the flags are ORed, and the name "Costs"
    /// maps to the Cost flag. For example, with the baseline ["Host"], the list ["Host", "Costs",
    /// "Assembly"] yields Cost | Assembly.
    /// </summary>
    public ElementInfoCS.ElementFieldGroups GetNewlyAddedGroups(List<string> groupList)
    {
      ElementInfoCS.ElementFieldGroups elementFieldGroups = ElementInfoCS.ElementFieldGroups.None;

      foreach (string group in groupList)
      {
        if (!_filterSelected.Groups.Contains(group))
        {
          if (group == "Architectural")
          {
            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Architectural;
          }
          if (group == "Common")
          {
            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Common;
          }
          if (group == "Host")
          {
            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Host;
          }
          if (group == "Mechanical")
          {
            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
          }
          if (group == "Costs")
          {
            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Cost;
          }
          if (group == "Assembly")
          {
            elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Assembly;
          }
        }



      }


      return elementFieldGroups;
    }

    /// <summary>
    /// Maps each recognized group name to its flag and ORs them together; for example, ["Common",
    /// "Mechanical"] yields Common | Mechanical, and an empty list yields None.
    /// </summary>
    public ElementInfoCS.ElementFieldGroups GetAllGroups(List<string> groupList)
    {
      ElementInfoCS.ElementFieldGroups elementFieldGroups = ElementInfoCS.ElementFieldGroups.None;

      foreach (string group in groupList)
      {

        if (group == "Architectural")
        {
          elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Architectural;
        }
        if (group == "Common")
        {
          elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Common;
        }
        if (group == "Host")
        {
          elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Host;
        }
        if (group == "Mechanical")
        {
          elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Mechanical;
        }
        if (group == "Costs")
        {
          elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Cost;
        }
        if (group == "Assembly")
        {
          elementFieldGroups = elementFieldGroups | ElementInfoCS.ElementFieldGroups.Assembly;
        }


      }


      return elementFieldGroups;
    }
    #endregion


    #region buttonConfigureGrouping_Click
    /// <summary>
    /// Opens the grouping dialog on a freshly read filter, which also becomes the new
    /// _filterSelected baseline. On OK it snapshots the UI state, rebuilds the tree from the new
    /// fields, raises AfterConfigure and AfterConfigureQuantity, and restores the snapshot last.
    /// The restore comes last so any table changes made by event handlers are shown before sort and
    /// filters are reapplied.
    /// </summary>
    protected virtual void buttonConfigureGrouping_Click(
      object sender,
      EventArgs e)
    {
      if (this.BeforeConfigure != null)
      {
        this.BeforeConfigure(sender, e);
      }

      // Reset first, so ConfigureGroupingOK is true only when the dialog was confirmed and the
      // tree rebuilt.
      ConfigureGroupingOK = false;
      _controler.GetFilter(out _filter, out _filterSelected);

      // Passes the clicked button's text to the dialog; the sender must be a Button or the cast
      // throws.
      var theForm = new FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);

      theForm.ShowDialog();
      if (theForm.DialogResult == DialogResult.OK)
      {
        CollectUiData();

        _groupFields = _filter.DeserializeSelected().Fields;
        UpdateTree();
        ConfigureGroupingOK = true;

        if (AfterConfigure != null)
        {
          AfterConfigure(sender, e);
        }

        if (AfterConfigureQuantity != null)
        {
          AfterConfigureQuantity(this._dataTable, e);
        }


        SetUiData();
      }
    }

    #endregion

    #region UI Helpers
    /// <summary>
    /// Clones Sort and RowFilter so later edits to those lists do not alter the snapshot. With no
    /// selected cell, indexing SelectedCells throws and both indices fall back to -1.
    /// </summary>
    public void CollectUiData()
    {
      _sortTmp = Utilities.Utilities.Clone(Sort);
      _rowFilterTmp = KeyValue.Clone(RowFilter);
      try
      {
        ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
        RowIndex = dataGridView.SelectedCells[0].RowIndex;
      }
      catch (Exception exception)
      {
        ColumnIndex = -1;
        RowIndex = -1;
        DebugUtilities.WriteLine(" CollectUiData() ", exception);
      }
    }


    /// <summary>
    /// Restores state in order: tree filter, then grid-cell filter, then sort, then the current
    /// cell. Each step needs the rows produced by the step before. The snapshots are emptied
    /// afterward, so the same state is not applied twice.
    /// </summary>
    public void SetUiData()
    {
      try
      {
        if (_rowFilterTmp.Count > 0)
        {
          RowFilter = KeyValue.Clone(_rowFilterTmp); // filtering by tree-view
          // DataSettingsStarted is cleared before SetData, matching treeView_AfterSelect, which
          // updates RowFilter only while this flag is false.
          DataSettingsStarted = false;
          SetData();
        }

        try
        {
          // Errors from reapplying the grid filter are swallowed, so sorting and cell restore
          // still run.
          if (RowFilterGrid.Count > 0)
          {
            this.FilterByCells(RowFilterGrid); // filtering by grid-view
          }
        }
        catch
        {
        }

        if (_sortTmp.Count > 0)
        {
          Sort = Utilities.Utilities.Clone(_sortTmp);
          SortDataGridView(Sort);
        }
        _sortTmp = new List<string>();
        _rowFilterTmp = new List<KeyValue>();

        // A saved index that is out of range for the rebuilt grid throws, and the error is
        // ignored, leaving the current cell unchanged.
        if (ColumnIndex >= 0 && RowIndex >= 0)
        {
          try
          {
            dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
          }
          catch
          {
          }
        }

        ColumnIndex = -1;
        RowIndex = -1;
      }
      catch (Exception exception)
      {
        DebugUtilities.WriteLine(" SetUiData() ", exception);
      }
    }
    #endregion

    #region UpdateTree
    /// <summary>
    /// Update the treeView. Clear and repopulate it with the updated data.  
    /// </summary>
    public virtual void UpdateTree()
    {
      // A tree-view controller, when present, takes over tree building entirely and receives the
      // grouping fields.
      if (treeViewController != null)
      {
        treeViewController.UpdateTree(_groupFields);
        return;
      }

      // The field-grouped tree is built only when there is no clash dictionary or it is empty;
      // otherwise the clash tree branch below runs.
      if (this.ElementsDictionary == null || (this.ElementsDictionary != null && this.ElementsDictionary.Count == 0))
      {
        // _treeRows is keyed by TreeNode instances, so it must be cleared with the nodes or it
        // would keep rows for discarded nodes.
        _treeRows.Clear();
        treeView.Nodes.Clear();
        treeView.BeginUpdate();

        TreeNode tnRoot = null;

        // Root label precedence: TreeViewRootName if set, else the project name, else the
        // localized document caption.
        if (string.IsNullOrEmpty(this.TreeViewRootName))
        {
          if (this._uidoc != null && this._uidoc.Document != null && this._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(this._uidoc.Document.ProjectInformation.Name))
          {
            tnRoot = treeView.Nodes.Add(this._uidoc.Document.ProjectInformation.Name);
          }
          else
          {
            tnRoot = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
          }
        }
        else
        {
          tnRoot = treeView.Nodes.Add(TreeViewRootName);
        }

        // Sorting the default view by the grouping fields makes sibling nodes appear in sorted
        // order. If building the sort string fails, rows keep their current order. The sort is
        // cleared again after the tree is built.
        if (SortTreeView)
        {
          try
          {
            string sort = DataSetUtilities.GetSortString4DataView(_groupFields);
            _dataTable.DefaultView.Sort = sort;
          }
          catch
          {
            // ignored
          }
        }
        foreach (DataRowView drv in _dataTable.DefaultView)
        {
          DataRow r = drv.Row;
          TreeNode tnp = tnRoot;
          // Descends one level per grouping field. Fields missing from the table are skipped, so
          // they add no level. For example, with the fields [Level, Category], a row with Level L1
          // and Category Walls lands under Root > L1 > Walls, and a later row with the same values
          // reuses those nodes.
          foreach (string k in _groupFields)
          {
            if (_dataTable.Columns.Contains(k))
            {
              // A missing cell value comes back as DBNull, whose ToString is empty, so such rows
              // fall under the localized empty caption node.
              object key = r[k];

              TreeNode tn = null;
              // Child nodes are matched by Equals against the value stored in their tag, a linear
              // scan per level.
              foreach (TreeNode tn2 in tnp.Nodes)
              {
                var tnt = tn2.Tag as BidBrowserTreeViewTag;
                if (key.Equals(tnt.FieldValue))
                {
                  tn = tn2;
                  break;
                }
              }
              if (tn == null)
              {
                if (key == null || string.IsNullOrEmpty(key.ToString()))
                {
                  tn = tnp.Nodes.Add(Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                }
                else
                {
                  tn = tnp.Nodes.Add(key.ToString());
                }
                tn.Tag = new BidBrowserTreeViewTag(k, key, null);
              }

              tnp = tn;
            }
          }

          // Rows are recorded only on the deepest node reached; with no usable grouping fields
          // every row is attached to the root.
          if (!_treeRows.ContainsKey(tnp))
          {
            _treeRows.Add(tnp, new List<DataRow>());
          }
          _treeRows[tnp].Add(r);
        }
        treeView.EndUpdate();
        tnRoot.Expand();
        // Setting SelectedNode raises AfterSelect, which fills the grid with the root's rows.
        treeView.SelectedNode = tnRoot;

        if (SortTreeView)
        {
          _dataTable.DefaultView.Sort = string.Empty;
        }

        return;
      }
      else
      {
        if (_groupFields != null)
        {
          // The clash tree does not use grouping fields, so they are cleared.
          _groupFields.Clear();
        }
        // The clash tree is built only when the tree is empty. A checked inverse checkbox picks
        // the clash-element-first layout; an unchecked or absent checkbox picks the
        // element-dependence layout.
        if (treeView.Nodes.Count == 0)
        {
          if (_checkBoxInverseTreeDependence == null)
          {
            this.CreateTreeByDocumentCategoryElementDependence();
          }
          else if (_checkBoxInverseTreeDependence.Checked)
          {
            this.CreateTreeByDocumentCategoryClashElementElement();
          }
          else
          {
            this.CreateTreeByDocumentCategoryElementDependence();
          }
        }
        treeView.EndUpdate();
        if (treeView.Nodes.Count > 0 && treeView.SelectedNode == null)
        {
          treeView.SelectedNode = treeView.Nodes[0];
        }
        else
        {
          treeView.SelectedNode.Expand();
        }
        if (SortTreeView)
        {
          _dataTable.DefaultView.Sort = string.Empty;
        }
      }
    }
    #endregion
    #region GetDataRowByUniformatCode
    /// <summary>
    /// Scans the default view, so the current view filter and sort apply. Rows where reading or
    /// comparing the code column throws are skipped. Returns the first match, or null when none
    /// match.
    /// </summary>
    public DataRow GetDataRowByUniformatCode(string code)
    {
      DataRow r = null;

      foreach (DataRowView drv in this._dataTable.DefaultView)
      {
        DataRow r2 = drv.Row;
        try
        {
          if (r2[this.Column_Code].Equals(code))
          {
            return r2;
          }
        }
        catch
        {
          continue;
        }
      }


      return r;
    }
    #endregion GetDataRowByUniformatCode

    #region astreeNodeaAfterSelect
    /// <summary>
    /// Nodes tagged with TreeViewNodeCommands are handed to the hosting form when it implements
    /// ITreeViewNodeCommandsProceeder. Other nodes get their rows copied into a temporary table
    /// that is then shown. Any exception ends the handler silently, so a failed step can leave the
    /// grid partly updated.
    /// </summary>
    public virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
      try
      {
        var tnr = e.Node.Tag as TreeViewNodeCommands;
        if (tnr != null)
        {
          ITreeViewNodeCommandsProceeder tgDlg = this.FindForm() as ITreeViewNodeCommandsProceeder;
          if (tgDlg != null)
          {
            tgDlg.AfterSelect(ref this.dataGridView, e.Node);
          }
        }
        else
        {
          // The old-to-new row map is cleared before the temporary table is built, so it describes
          // only the rows shown for this node.
          this._newOldRows.Clear();
          DataTable tmpTable = GetTmpTable();

          // While data settings are in progress, the existing RowFilter is kept instead of being
          // replaced by the node's filter.
          if (DataSettingsStarted == false)
          {
            SetRowFilter(e.Node);
            if (_resetRowFilterGrid)
            {
              RowFilterGrid = new List<KeyValue>();
              _resetRowFilterGrid = false;
            }
          }

          ViewGridRows(tmpTable, e.Node);
          ShowTmpTable(tmpTable);

          if (this.AfterselectWithArgs != null)
          {
            this.AfterselectWithArgs(sender, e);
          }

          if (this.FilteredRows != null)
          {
            this.FilteredRows(this.dataGridView.Rows.Count, null);
          }

          if (this.SelectAllRowsAfterTreeViewSelectionChanged && this.dataGridView != null && this.dataGridView.Rows.Count > 0)
          {
            this.SelectAllRows(sender, e);
          }
        }
      }
      catch
      {
        return;
      }
    }
    #endregion

    #region RemoveElementsFromDataTableTreeView
    /// <summary>
    /// Removes rows whose Id column value is in the set, first from the table and then from the
    /// grid. The grid rows are removed separately because the grid may be bound to a temporary
    /// copy. The Id value is unboxed to int, so a value of any other type throws.
    /// </summary>
    public void RemoveElementsFromDataTableTreeView(HashSet<int> ElementIdsForRemove)
    {
      if (ElementIdsForRemove != null && ElementIdsForRemove.Count > 0)
      {
        HashSet<DataRow> RowsForRemove = new HashSet<DataRow>();
        foreach (DataRow dataRow in _dataTable.Rows)
        {
          if (ElementIdsForRemove.Contains((int)dataRow["Id"]))
          {
            if (!RowsForRemove.Contains(dataRow))
            {
              RowsForRemove.Add(dataRow);
            }
          }
        }
        if (RowsForRemove != null && RowsForRemove.Count > 0)
        {
          foreach (DataRow dataRow in RowsForRemove)
          {
            _dataTable.Rows.Remove(dataRow);
          }
          // AcceptChanges commits every pending change in the table, not only these removals.
          _dataTable.AcceptChanges();
        }

        try
        {
          // Iterates over a copied list, so removing grid rows does not disturb the enumeration.
          // One failing row ends the grid pass because the catch surrounds the whole loop.
          foreach (DataGridViewRow dataGridViewRow in this.dataGridView.Rows.Cast<DataGridViewRow>().ToList())
          {
            HashSet<DataGridViewRow> dataGridViewRowForRemove = new HashSet<DataGridViewRow>();

            if (ElementIdsForRemove.Contains((int)dataGridViewRow.Cells["Id"].Value))
            {
              if (!dataGridViewRowForRemove.Contains(dataGridViewRow))
              {
                dataGridViewRowForRemove.Add(dataGridViewRow);
              }
            }

            if (dataGridViewRowForRemove != null && dataGridViewRowForRemove.Count > 0)
            {
              foreach (DataGridViewRow dataGridViewRow2 in dataGridViewRowForRemove)
              {
                this.dataGridView.Rows.Remove(dataGridViewRow2);
              }
            }
          }
        }
        catch
        {
        }

      }
    }
    #endregion

    #region AddNewDataRowentryToTreeView
    /// <summary>
    /// Adds rows to the existing tree without clearing it. It reuses the first root node, or
    /// creates one when the tree is empty, and walks every row of the table rather than the default
    /// view, so no view sort or filter applies. Missing nodes are created the same way as in
    /// UpdateTree. The Contains check keeps rows already listed under a node from being added
    /// twice.
    /// </summary>
    public void AddNewDataRowentryToTreeView()
    {
      treeView.BeginUpdate();

      TreeNode tnRoot = null;

      if(this.treeView.Nodes == null || this.treeView.Nodes.Count == 0)
      {
        if (this._uidoc != null && this._uidoc.Document != null && this._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(this._uidoc.Document.ProjectInformation.Name))
        {
          tnRoot = treeView.Nodes.Add(this._uidoc.Document.ProjectInformation.Name);
        }
        else
        {
          tnRoot = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
        }
      }
      else
      {
        tnRoot = this.treeView.Nodes[0];
      }
      


      
      foreach (DataRow drv in _dataTable.Rows)
      {
        DataRow r = drv;
        TreeNode tnp = tnRoot;
        foreach (string k in _groupFields)
        {
          if (_dataTable.Columns.Contains(k))
          {
            object key = r[k];

            TreeNode tn = null;
            foreach (TreeNode tn2 in tnp.Nodes)
            {
              var tnt = tn2.Tag as BidBrowserTreeViewTag;
              if (key.Equals(tnt.FieldValue))
              {
                tn = tn2;
                break;
              }
            }
            if (tn == null)
            {
              if (key == null || string.IsNullOrEmpty(key.ToString()))
              {
                tn = tnp.Nodes.Add(Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
              }
              else
              {
                tn = tnp.Nodes.Add(key.ToString());
              }
              tn.Tag = new BidBrowserTreeViewTag(k, key, null);
            }

            tnp = tn;
          }
        }

        if (!_treeRows.ContainsKey(tnp))
        {
          _treeRows.Add(tnp, new List<DataRow>());
        }

        if (!_treeRows[tnp].Contains(r))
        {
          _treeRows[tnp].Add(r);
        }
      }

      treeView.EndUpdate();
    }
    #endregion

    #region GetDataRowByElementId
    /// <summary>
    /// Finds the first row in the default view whose AGAElementHid cell holds an ElementInfoCS with
    /// the given id. Rows where that cell is missing or holds another type are skipped, and null is
    /// returned when nothing matches.
    /// </summary>
    public DataRow GetDataRowByElementId(int elementId)
    {
      DataRow r = null;

      foreach (DataRowView drv in this._dataTable.DefaultView)
      {
        DataRow r2 = drv.Row;
        try
        {
          ElementInfoCS e = r2["AGAElementHid"] as ElementInfoCS;
          if (e != null && e.Id == elementId)
          {
            return r2;
          }
        }
        catch 
        {
        }
      }


      return r;
    }
    #endregion GetDataRowByElementId

    /// <summary>
    /// Returns each column that owns at least one selected cell once, in the order the cells are
    /// enumerated.
    /// </summary>
    public List<DataGridViewColumn> GetSelectedColumns()
    {
      return dataGridView.SelectedCells.Cast<DataGridViewCell>()
       .Select(cell => cell.OwningColumn).Distinct().ToList();
    }
    #endregion //Public Functions
  }
}
