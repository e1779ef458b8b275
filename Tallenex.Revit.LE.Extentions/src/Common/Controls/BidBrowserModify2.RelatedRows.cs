/*
 * Keeps three tables on the control in step: the main grid table `_dataTable`, `ElementRelations`
 * (which pairs an `ElementID` with a `JoinsToElementID`) and `AdditionalInfo` (which holds opening
 * data per unique ID). Linear lookup helpers and `Select`-based queries follow relations forward
 * or in reverse, and add/delete helpers change the tables. `FindCreteChangeRow` reuses or creates
 * the tree grouping node for a row's change type. Deleting grid rows goes through a task executor
 * and a Revit transaction when the host form is modeless, and marked-deleted rows are rejected
 * back on failure. `InitIntersection` has to run before the rest, because it sets `_commandData`,
 * `_document`, `_controler`, the filters and the tree controller that the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Holds the literal "UNIQUE_ID". The filter strings and LINQ queries below also write this
        /// column name out directly rather than reading this field.
        /// </summary>
        public static string UNIQUEIDSatic = "UNIQUE_ID";

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted `DataTable.Select`
        /// expression, e.g. O'Neil becomes O''Neil. `Convert.ToString` turns a null value into an
        /// empty string, which then matches only rows whose key is empty.
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Scans the rows in table order and returns the first row whose column named by `UNIQUEID`
        /// has the same string form as `UniqueId`, or null if none does. An exception on a row,
        /// such as a missing column, is swallowed and that row is skipped. So a table without that
        /// column always yields null.
        /// </summary>
        public DataRow GetDataRowUniqueID(DataTable dt, string UniqueId)
        {
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    if (row[UNIQUEID].ToString() == UniqueId)
                    {
                        return row;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Same linear scan as `GetDataRowUniqueID`, but it compares the "ElementID" column.
        /// `RELATED_ELEMENT_DeleteByID` and `ADDITIONAL_INFO_DeleteByID` both use it, which works
        /// for `AdditionalInfo` because `ADDITIONAL_INFO_Add` writes the same uid into both
        /// UNIQUE_ID and ElementID.
        /// </summary>
        public DataRow GetAditionalInfoDataRowUniqueID(DataTable dt, string UniqueId)
        {
            foreach (DataRow row in dt.Rows)
            {
                try
                {

                    if (row["ElementID"].ToString() == UniqueId)
                    {
                        return row;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Same linear scan again, comparing the column named by `UNIQUEID`. Returns the first
        /// match or null.
        /// </summary>
        public DataRow GetAditionalInfoDataRowUniqueIDREFACTORED(DataTable dt, string UniqueId)
        {
            foreach (DataRow row in dt.Rows)
            {
                try
                {

                    if (row[UNIQUEID].ToString() == UniqueId)
                    {
                        return row;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the `openingID` of the `OpeningInfo` object stored in each row. A `DBNull` or
        /// wrongly typed cell makes the cast throw, and that row is skipped. Because `openingID` -1
        /// is excluded, passing `elId` -1 always returns null.
        /// </summary>
        public DataRow GetAditionalInfoDataRowOpInfoID(DataTable dt, int elId)
        {
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    Tallenex.Revit.LE.Extentions.Common.Openings.OpeningInfo opInfo = (Tallenex.Revit.LE.Extentions.Common.Openings.OpeningInfo)row["OpeningInfo"];
                    if (opInfo != null && opInfo.openingID != -1 && opInfo.openingID == elId)
                    {
                        return row;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            return null;
        }


        internal void MAIN_DATATABLE_DeleteByID(string uid)
        {
           // Only the first matching row is removed. `Rows.Remove` detaches it at once, so no
           // `RejectChanges` call can bring it back.
           DataRow drToDelet = GetDataRowUniqueID(this._dataTable, uid);
            if (drToDelet != null)
            {
                this._dataTable.Rows.Remove(drToDelet);
            }

        }

        /// <summary>
        /// Removes the first relation whose ElementID equals `uid`. Relations where `uid` is the
        /// `JoinsToElementID` are left in place.
        /// </summary>
        internal void RELATED_ELEMENT_DeleteByID(string uid)
        {
            DataRow drToDelet = GetAditionalInfoDataRowUniqueID(this.ElementRelations, uid);
            if (drToDelet != null)
            {
                this.ElementRelations.Rows.Remove(drToDelet);
            }
        }

        /// <summary>
        /// `Rows.Remove` takes the row out immediately rather than marking it deleted, so the
        /// removal can't be undone through `RejectChanges`.
        /// </summary>
        public void ADDITIONAL_INFO_DeleteByID(string uid)
        {
            DataRow drToDelet = GetAditionalInfoDataRowUniqueID(this.AdditionalInfo, uid);
            if (drToDelet != null)
            {
                this.AdditionalInfo.Rows.Remove(drToDelet);
            }
        }

        /// <summary>
        /// No duplicate check is made, so calling this twice with the same pair stores the relation
        /// twice, and both lookups below then return the target row twice.
        /// </summary>
        internal void RELATED_ELEMENT_Add(string uid1, string uid2)
        {
            DataRow dr  = this.ElementRelations.NewRow();
            dr["ElementID"] = uid1;
            dr["JoinsToElementID"] = uid2;
            this.ElementRelations.Rows.Add(dr);
            // `AcceptChanges` commits the new row as Unchanged, so a later `RejectChanges` on the
            // table keeps it.
            this.ElementRelations.AcceptChanges();
        }


       /// <summary>
       /// Stores the same uid under both UNIQUE_ID and ElementID, so lookups by either column find
       /// the row. The change type starts as `None` and the row is not virtual.
       /// </summary>
       internal void ADDITIONAL_INFO_Add(string uid, Tallenex.Revit.LE.Extentions.Common.Openings.OpeningInfo openingInfo)
        {
            DataRow dr = this.AdditionalInfo.NewRow();
            dr["UNIQUE_ID"] = uid;
            dr["OpeningInfo"] = openingInfo;
            dr["ElementID"] = uid;
            dr[Tallenex.Revit.LE.Extentions.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName] = Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType.None;
            dr["IS_VIRTUAL_ROW"] = false;
            this.AdditionalInfo.Rows.Add(dr);
            // Committed at once, like the relation rows, so the row is not in the Added state
            // afterwards.
            this.AdditionalInfo.AcceptChanges();
        }

        /// <summary>
        /// Returns the child of `parent` that groups rows by their change-type value, creating and
        /// styling it when none exists yet. The caller gets that node back to nest further under
        /// it. When `dr` is null, `parent` itself comes back unchanged.
        /// </summary>
        public TreeNode FindCreteChangeRow(TreeNode parent, DataRow dr, List<string> InvisibleGroupingFields)
        {

            if (dr!=null)
            {
                string ChangeTypeOpeningFiledName = Tallenex.Revit.LE.Extentions.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName;

                // A missing value arrives here as `DBNull`, whose `ToString()` is empty, so it
                // takes the placeholder branch further down.
                object caption = dr[ChangeTypeOpeningFiledName];
                TreeNode returnNode = null;
                foreach (TreeNode node in parent.Nodes)
                {
                    TreeViewTag tag = node.Tag as TreeViewTag;
                    // Matching uses `Equals` on the boxed value, so an enum value matches only a
                    // tag holding that same enum value, not its name or number.
                    if (tag != null && caption.Equals(tag.FieldValue))
                    {
                        string captionToAdd = "";
                        // When an existing node is reused, its caption is refreshed from the enum
                        // name before the node is returned.
                        if (dr[ChangeTypeOpeningFiledName] is Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType)
                        {
                            captionToAdd = Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeTypeUtils.GetName((Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType)dr[ChangeTypeOpeningFiledName]);
                            tag.Caption = captionToAdd;
                            node.Tag = tag;
                        }
                        returnNode = node;
                        break;
                    }
                }

                if (returnNode == null)
                {
                    TreeViewTag t = null;
                    string capt = "";
                    TreeViewNodeStyle treeViewNodeStyle = new TreeViewNodeStyle();
                    // The cast throws when the cell is `DBNull` or not an `ElementChangeType`. In
                    // that case `capt` stays empty and the default node style is used.
                    try
                    {
                        Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType et = (Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType)dr[ChangeTypeOpeningFiledName];
                        capt = Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeTypeUtils.GetName(et);
                        treeViewNodeStyle  = Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeTypeUtils.GetTreeViewNodeStyle(et);
                    }
                    catch 
                    {
                    }
                    // The branches are tried in order: empty value gets localized placeholder
                    // text, then a known enum name, then the raw value when the field is not in
                    // `InvisibleGroupingFields`, and otherwise the special handling below.
                    if (caption ==null||string.IsNullOrEmpty(caption.ToString()))
                    {
                        returnNode = parent.Nodes.Add(Tallenex.Revit.LE.Extentions.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                        t = new TreeViewTag(ChangeTypeOpeningFiledName, caption, capt, treeViewNodeStyle);
                    }
                    else if(capt!="")
                    {
                        // Reached when the enum name is non-empty, so the node shows that name and
                        // carries the style returned by `GetTreeViewNodeStyle`.
                        returnNode = parent.Nodes.Add(capt);
                        t = new TreeViewTag(ChangeTypeOpeningFiledName, caption, capt, treeViewNodeStyle);
                    }
                    else if (!InvisibleGroupingFields.Contains(ChangeTypeOpeningFiledName))
                    {
                        // A visible grouping field with no enum name falls back to the raw value's
                        // text.
                        returnNode = parent.Nodes.Add(caption.ToString());
                        t = new TreeViewTag(ChangeTypeOpeningFiledName, caption, capt, treeViewNodeStyle);
                    }
                    else
                    {
                        #region offencTree
                        string familyName = string.Empty;
                        string typeName = string.Empty;
                        string fullTypeName = string.Empty;
                        Space hostSpatialElement = null;
                        Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType elementChangeType = Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType.None;
                        // `goRight` becomes true only when the cell really casts to
                        // `ElementChangeType`. That choice decides between the switch on the
                        // change type and the host-element label.
                        bool goRight = false;
                        try
                        {
                            elementChangeType = (Tallenex.Revit.LE.Extentions.Common.Openings.ElementChangeType)dr[ChangeTypeOpeningFiledName];
                            goRight = true;
                        }
                        catch
                        {
                        }
                        if (goRight)
                        {
                            switch (elementChangeType)
                            {
                                case Common.Openings.ElementChangeType.AGAOpeningNew:
                                case Common.Openings.ElementChangeType.AGAOpeningEdit:
                                    break;
                                // The tag gets a fresh Guid as its field value, so no later row
                                // ever matches it in the search above. Each such row therefore
                                // gets its own "New Opening" node.
                                case Common.Openings.ElementChangeType.WindowOpeningNew:
                                    returnNode = parent.Nodes.Add("New Opening");
                                    t = new TreeViewTag(ChangeTypeOpeningFiledName, Guid.NewGuid().ToString(), "New Opening", treeViewNodeStyle);
                                    break;
                                case Common.Openings.ElementChangeType.Delete:
                                    break;
                                case Common.Openings.ElementChangeType.Split:
                                    break;
                            }
                        }
                        else
                        {
                            // Without a change-type value, the node is labelled from the host
                            // element's full type name and integer ID, e.g. "SomeType;  ID :
                            // 12345", or "New Window Opening" when the hidden AGAElementHid cell
                            // holds no `ElementInfoCS`.
                            ElementInfoCS hostEIC = dr["AGAElementHid"] as ElementInfoCS;
                            if (hostEIC != null)
                            {
                                ElementInfoCS.GetFamilyAndTypeInfo(hostEIC.Element, ref familyName, ref typeName, ref fullTypeName, ref hostSpatialElement);
                                returnNode = parent.Nodes.Add(fullTypeName + ";  ID : " + hostEIC.Element.Id.IntegerValue.ToString());
                                t = new TreeViewTag(ChangeTypeOpeningFiledName, caption, capt, treeViewNodeStyle);
                            }
                            else
                            {
                                returnNode = parent.Nodes.Add("New Window Opening");
                                t = new TreeViewTag(ChangeTypeOpeningFiledName, caption, capt, treeViewNodeStyle);
                            }
                        }
                        #endregion
                    }
                    // The tag is set before the style is applied, and the style is applied only
                    // when a tag was built.
                    returnNode.Tag = t;
                    if (t != null)
                    {
                        t.ApplyStyleToNode(returnNode);
                    }
                }
                // The found or created node takes the place of `parent`, so the caller continues
                // nesting under it.
                parent = returnNode;
            }
            return parent;
        }



        /// <summary>
        /// The form counts as modeless only when it is found and not `Modal`. Only then is a task
        /// executor fetched and the table form told to start its own transaction. A control with no
        /// form takes the modal path with a null executor.
        /// </summary>
        public virtual void buttonDrawTable_Click(Object sender, EventArgs e)
        {

            // find is there not modal. 

            System.Windows.Forms.Form frm = this.FindForm();
            bool isModeless = false;
            if (frm != null && frm.Modal == false)
            {
                isModeless = true;
            }

            Action<Action> taskExecutor = null;
            if (isModeless)
            {
                taskExecutor = ConfigAppDomain.GetModellesTaskExecutor();
            }

            // Hides the grid's blank new-row line before the grid is handed to the table-drawing
            // form.
            this.dataGridView.AllowUserToAddRows = false;

            var dataTableUiForm = new DrawDataTable.TableDataFormatForm(
                this.dataGridView,
                this._commandData,
                taskExecutor);
            dataTableUiForm.initTransaction4Modless = isModeless;
            dataTableUiForm.ShowDialog();

        }

        // Methods
        private void miDeleteRows_Click(object sender, EventArgs e)
        {
            // Modeless forms route the deletion through the shared task executor. If that executor
            // is null, nothing runs. Modal forms run the deletion directly.
            System.Windows.Forms.Form frm = this.FindForm();
            if (!frm.Modal)
            {
                Action<Action> taskExecutor = ConfigAppDomain.GetModellesTaskExecutor();
                if (taskExecutor != null)
                {
                    taskExecutor(delegate
                    {
                        this.miDeleteRows_ClickTask(sender, e);
                    });
                }
            }
            else
            {
                this.miDeleteRows_ClickTask(sender, e);
            }

        }



        /// <summary>
        /// Removes the selected grid rows together with their mapped counterpart rows and, when
        /// `RowDeleted` is set, the Revit elements behind them. It fires `BeforeDelete`,
        /// `AfterDelete` and `AfterDeletedAllOfSelected` around the work. Any exception rolls back
        /// the transaction and rejects the row deletions made so far.
        /// </summary>
        private void miDeleteRows_ClickTask(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                // Handle eventual errors with a transaction
                Autodesk.Revit.DB.Transaction transaction = null;
                List<KeyValuePair<DataRow, DataRow>> deletedRows = new List<KeyValuePair<DataRow, DataRow>>();
                try
                {
                    System.Windows.Forms.Form frm = this.FindForm();
                    if (!frm.Modal)
                    {
                        // A transaction is opened only for a modeless form. In the modal case
                        // `transaction` stays null and the commit below is skipped.
                        transaction = TransactionUtilities.Start(_document, frm.Text);
                    }

                    if (this.BeforeDelete != null)
                    {
                        this.BeforeDelete(sender, e);
                    }

                    // Get the list of selected elements
                    List<DataRow> list = new List<DataRow>(this.dataGridView.SelectedRows.Count); //should be faster
                    // Revit elements are gathered from the hidden AGAElementHid column, which may
                    // hold a plain `Element` or an `ElementInfoCS` wrapper. A plain `Element` is
                    // added only when `e` is not null. Insert failures are ignored, so one bad
                    // element doesn't stop the others.
                    ElementSet resultElements = new ElementSet();
                    foreach (DataGridViewRow selRow in this.dataGridView.SelectedRows)
                    {
                        list.Add(((DataRowView)selRow.DataBoundItem).Row);
                        if (this.RowDeleted != null && selRow.DataGridView.Columns.Contains("AGAElementHid")) //usefull for grid with same model
                        {


                            if ((selRow.Cells["AGAElementHid"].Value is Autodesk.Revit.DB.Element))
                            {
                                Autodesk.Revit.DB.Element element = selRow.Cells["AGAElementHid"].Value as Autodesk.Revit.DB.Element;
                                if (e != null)
                                {
                                    try
                                    {
                                        resultElements.Insert(element);
                                    }
                                    catch
                                    {
                                    }
                                }

                            }
                            if ((selRow.Cells["AGAElementHid"].Value is ElementInfoCS))
                            {
                                ElementInfoCS element = selRow.Cells["AGAElementHid"].Value as ElementInfoCS;
                                if (element != null && element.Element != null)
                                {
                                    try
                                    {
                                        resultElements.Insert(element.Element);
                                    }
                                    catch
                                    {
                                    }
                                }

                            }
                        }
                    }

                    // Delete the selected rows from the data table
                    DataTable dataTable = (DataTable)this.dataGridView.DataSource;

                    // Shows a marquee progress window. Both the success path and the catch path
                    // hide it again.
                    Tallenex.Gui.Forms.Progress.Show(Tallenex.Mui.Localization.GetString("messageBoxCaptionDeletingElements"), true);
                    Tallenex.Gui.Forms.Progress.ProgressMargue();
                    // `c` and `c1` both hold the total count and never change, so every progress
                    // comment shows the same two numbers, e.g. 3 and 3 for three selected rows.
                    int c = list.Count;
                    int c1 = list.Count;
                    for (int i = 0; i < list.Count; i++)
                    {
                        Tallenex.Gui.Forms.Progress.SetComment(string.Format(Tallenex.Mui.Localization.GetString("messageDeletingElement"), c.ToString(), c1));

                        // `_newOldRows` maps each grid row to its counterpart row. A selected row
                        // without an entry throws `KeyNotFoundException`, which lands in the catch
                        // block and rolls back.
                        DataRow _oldRow = this._newOldRows[list[i]];
                        this._newOldRows.Remove(list[i]);
                        // Recorded before deleting, so the catch block can reject exactly the
                        // pairs already processed and put them back in the map.
                        deletedRows.Add(new KeyValuePair<DataRow, DataRow>(list[i], _oldRow));
                        // `Delete` only marks a row as Deleted, so `RejectChanges` can restore it.
                        // A row still in the Added state is removed outright instead.
                        _oldRow.Delete();
                        list[i].Delete();
                        // This holds when i is the last index, because c is the list count. The
                        // AfterDelete handler therefore runs once after the final row, not once per row.
                        if ((c - 1) == i && AfterDelete != null)
                        {
                            this.AfterDelete(sender, e);

                        }


                    }

                    // The model elements are deleted only when RowDeleted is set. This matches the
                    // collection loop above, which gathers elements only under the same condition,
                    // so with RowDeleted null only grid rows are removed.
                    if (this.RowDeleted != null)
                    {
                        if (this.FilterElementsForDelete != null)
                        {
                            // The hook may replace the gathered set, e.g. to drop elements that
                            // must stay in the model.
                            resultElements = this.FilterElementsForDelete(resultElements);

                        }
                        DeleteElements(resultElements);
                    }

                    if (this.AfterDeletedAllOfSelected != null)
                    {
                        this.AfterDeletedAllOfSelected(sender, e);

                    }
                    Tallenex.Gui.Forms.Progress.Hide();

                    // The tree is rebuilt before the commit, so it reflects the rows marked
                    // deleted.
                    this.UpdateTree();
                    // Commit the transaction
                    if (transaction != null)
                    {
                        TransactionUtilities.Commit(transaction);
                    }

                }
                catch (System.Exception ex)
                {
                    // Undo the changes on any error
                    TransactionUtilities.RollBack(transaction);
                    // Rows are restored in reverse roles: each counterpart row, then the grid row,
                    // and the mapping entry is re-added. `AfterDelete` is then raised again so
                    // listeners refresh after the failure too.
                    Tallenex.Gui.Forms.Progress.Hide();
                    foreach (KeyValuePair<DataRow, DataRow> pair in deletedRows)
                    {
                        pair.Value.RejectChanges();
                        pair.Key.RejectChanges();
                        this._newOldRows[pair.Key] = pair.Value;
                    }
                    MessageBox.Show(ex.Message);
                    if (AfterDelete != null)
                    {
                        this.AfterDelete(sender, e);
                    };
                }

            }
        }

        /// <summary>
        /// Initializes the control with the interference check results.
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="dataTable"></param>
        /// <param name="visibleColumns"></param>
        /// <param name="controler"></param>
        /// <param name="currentDocument"></param>
        public  void InitIntersection(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, Dictionary<Element,List<Element>> elementsDictionary, Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager, Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces.ITreeViewController treeViewController = null)
        {
            // Stores the inputs that the other members read. This has to happen before
            // `UpdateTree`, which runs last.
            this.SelectedLinkedDocumentInformationData = SelectedLinkedDocumentInformationData;
            _visibleColumns = visibleColumns;
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            ElementsDictionary = elementsDictionary;
            this.elementSpaceDictionary = elementSpaceDictionary;
            this.InterferenceRunManagerTable = InterferenceRunManager;
            if (this.ElementsDictionary != null && this.ElementsDictionary.Count > 0)
            {
                if (this.mainInterferenceCheckElements == null)
                {
                    this.mainInterferenceCheckElements = new Dictionary<int, Element>();
                }
                foreach (KeyValuePair<Element, List<Element>> rowEl in this.ElementsDictionary)
                {
                    try
                    {
                        // Elements are keyed by their integer ID and the first one per ID is kept,
                        // so duplicate IDs are skipped. An element whose `Id` access throws is
                        // ignored.
                        if (rowEl.Key.Id != null && !this.mainInterferenceCheckElements.ContainsKey(rowEl.Key.Id.IntegerValue))
                        {
                            this.mainInterferenceCheckElements.Add(rowEl.Key.Id.IntegerValue, rowEl.Key);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The working document comes from the active UI document of `commandData`, and a new
            // `UIDocument` is built over it.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            // The controller supplies the grouping filter. The group fields are read from its
            // deserialized selection.
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
            // A null controller gets the default forward controller. A forward controller is kept.
            // Anything else is cast to the reverse controller; if it is neither type, `as` yields
            // null, setting `bidBrowser` throws, and the catch falls back to the default
            // controller.
            if (treeViewController == null)
            {
                SprinklerSystemIntersectTreeViewController defaultController = new SprinklerSystemIntersectTreeViewController();
                defaultController.bidBrowser = this;
                this.treeViewController = defaultController;
            }
            else
            {
                try
                {
                    if (treeViewController is SprinklerSystemIntersectTreeViewController)
                    {
                        var temp = treeViewController as SprinklerSystemIntersectTreeViewController;
                        temp.bidBrowser = this;
                        this.treeViewController = temp;
                    }
                    else
                    {
                        var temp = treeViewController as SprinklerSystemIntersectTreeView_Reverse_Controller;
                        temp.bidBrowser = this;
                        this.treeViewController = temp;
                    }
                }
                catch
                {
                    SprinklerSystemIntersectTreeViewController temp = new SprinklerSystemIntersectTreeViewController();
                    temp.bidBrowser = this;
                    this.treeViewController = temp;
                }

            }
            _displayDTController = new ShowDataTableOpenings();
            // Rebuilt last, once the data, filters, tree controller and display controller are all
            // set.
            UpdateTree();
        }

        /// <summary>
        /// Return Relayed child row 
        /// </summary>
        /// <param name="UniqueId"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<DataRow> GetRelatedRowsInterference(string UniqueId, ref DataTable dt)
        {
            // Follows relations forward: relations with ElementID equal to `UniqueId` give target
            // IDs, and every row of `dt` whose UNIQUE_ID equals a target is returned. E.g.
            // relations (A,B) and (A,C) with `UniqueId` A give the rows for B and C, in relation
            // order.
            List<DataRow> rows = new List<DataRow>();
            String strFilter = "[ElementID] = '" + EscapeFilterValue(UniqueId) + "'"; //Tace relation

            DataRow[] foundRows = ElementRelations.Select(strFilter);

            EnumerableRowCollection<DataRow> query;
            foreach (DataRow r in foundRows)
            {
                // `Field<string>` requires a string column. A `DBNull` UNIQUE_ID reads as null and
                // matches nothing.
                query = from order in dt.AsEnumerable()
                        where DataRowExtensions.Field<string>(order, "UNIQUE_ID") == r["JoinsToElementID"].ToString()
                        select order;

                if (query != null)
                {
                    foreach (DataRow row in query)
                    {
                        rows.Add(row);
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// For each ID, removes the relations where it is the ElementID and the `AdditionalInfo`
        /// rows where it is the UNIQUE_ID. Relations where it is only the `JoinsToElementID` stay.
        /// `Select` returns an array snapshot, so removing rows while looping over it is fine, and
        /// `Rows.Remove` detaches them permanently.
        /// </summary>
        public void RemoveRowsFromRelatedElement( HashSet<string> ElementsID)
        {
            foreach (string UniqueId in ElementsID)
            {

                // Errors while selecting or removing are swallowed per step, so a failure for one
                // ID doesn't stop the others.
                String strFilter = "[ElementID] = '" + EscapeFilterValue(UniqueId) + "'"; //Tace relation
                DataRow[] foundRows = null;
                try
                {
                    foundRows = this.ElementRelations.Select(strFilter);
                    if (foundRows != null && foundRows.Count() > 0)
                    {
                        foreach (DataRow r in foundRows)
                        {
                            try
                            {
                                this.ElementRelations.Rows.Remove(r);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    strFilter = "[UNIQUE_ID] = '" + EscapeFilterValue(UniqueId) + "'";
                    foundRows = this.AdditionalInfo.Select(strFilter);
                    if (foundRows != null && foundRows.Count() > 0)
                    {
                        foreach (DataRow r in foundRows)
                        {
                            try
                            {
                                this.AdditionalInfo.Rows.Remove(r);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }

            }

        }

        /// <summary>
        /// Related Element не должны повторяться. 1 - 1 Найти  - первый элемент
        /// </summary>
        /// <param name="UniqueId"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<DataRow> GetRelatedRowsInterferenceReverse(string UniqueId, ref DataTable dt)
        {
            // Mirror of `GetRelatedRowsInterference`: it finds relations whose `JoinsToElementID`
            // equals `UniqueId` and returns the rows of `dt` for their ElementIDs. E.g. relations
            // (A,C) and (B,C) with `UniqueId` C give the rows for A and B.
            List<DataRow> rows = new List<DataRow>();
            String strFilter = "[JoinsToElementID] = '" + EscapeFilterValue(UniqueId) + "'"; //Tace relation

            DataRow[] foundRows = ElementRelations.Select(strFilter);

            EnumerableRowCollection<DataRow> query;
            foreach (DataRow r in foundRows)
            {
                query = from order in dt.AsEnumerable()
                        where DataRowExtensions.Field<string>(order, "UNIQUE_ID") == r["ElementID"].ToString()
                        select order;

                if (query != null)
                {
                    foreach (DataRow row in query)
                    {
                        rows.Add(row);
                    }
                }
            }

            return rows;
        }


        /// <summary>
        /// Returns the first row of `dt` whose UNIQUE_ID equals `UniqueId`, or null. Any exception,
        /// such as a non-string UNIQUE_ID column, also yields null.
        /// </summary>
        public DataRow GetRowByUNIQUEID(string UniqueId, ref DataTable dt)
        {
            try
            {

                DataRow rows = null;

                EnumerableRowCollection<DataRow> query;

                query = from order in dt.AsEnumerable()
                        where DataRowExtensions.Field<string>(order, "UNIQUE_ID") == UniqueId
                        select order;

                if (query != null)
                {
                    foreach (DataRow row in query)
                    {
                        rows = row;
                        break;
                    }
                }

                return rows;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Looks up `uid` first as an ElementID and, if that finds nothing, as a
        /// `JoinsToElementID`. The ElementID of the first relation found is then used, so in the
        /// fallback case it is the other end of the pair: with relation (A,B), `uid` B resolves
        /// through A.
        /// </summary>
        public SpatialElement GetSpatialElementFromReletions(string uid)
        {
            try
            {
                List<DataRow> rows = new List<DataRow>();
                String strFilter = "[ElementID] = '" + EscapeFilterValue(uid) + "'"; //Tace relation

                DataRow[] foundRows = ElementRelations.Select(strFilter);
                if (foundRows == null || (foundRows != null && foundRows.Count() == 0))
                {
                    strFilter = "[JoinsToElementID] = '" + EscapeFilterValue(uid) + "'"; //Tace relation

                    foundRows = ElementRelations.Select(strFilter);
                }
                if (foundRows == null || (foundRows != null && foundRows.Count() == 0))
                {
                    return null;
                }

                // The `AdditionalInfo` row for that ElementID supplies SpatialElementId. A
                // `DBNull` there makes the int cast throw, and the method returns null.
                strFilter = "[" + UNIQUEID + "] = '" + EscapeFilterValue(foundRows[0]["ElementID"]) + "'"; //Tace relation

                DataRow[] foundRowsSpace = AdditionalInfo.Select(strFilter);


                if (foundRowsSpace == null || (foundRowsSpace != null && foundRowsSpace.Count() == 0))
                {
                    return null;
                }

                // The element is read from the active document. The `as` cast gives null when the
                // element is not a `SpatialElement`.
                return ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, (int)foundRowsSpace[0]["SpatialElementId"]) as SpatialElement;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Thin wrapper that fetches the element by integer ID from the active document. Any
        /// exception, or an element that is not a `SpatialElement`, gives null.
        /// </summary>
        public SpatialElement GetSpatialElement(int spatialId)
        {
            try
            {
                return ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, spatialId) as SpatialElement;

            }
            catch
            {
                return null;
            }
        }

       
    }
}
