/*
 * Rebuilds the bid browser's WinForms tree from its element relations table, grouping each
 * element's data row under nested nodes by the requested grouping fields and then hanging opening
 * and related-row leaves below them. The base class holds the grouping fields that are kept out of
 * ordinary captioned group levels, and the controller inherits that list so NewMethod and the
 * browser's FindCreteChangeRow see the same names. UpdateTree clears the tree and
 * bidBrowser._treeRows, then for every relation row starts again at the root and goes through an
 * optional change-row level, NewMethod's grouping levels, an opening or "New Opening" node, and
 * the related rows. Nodes that carry data are registered in _treeRows so other browser code can
 * find the DataRows behind a node. bidBrowser has to be assigned before UpdateTree or SetImages
 * runs, because every step reads its tree view, tables and helpers.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Utilities;

using Tallenex.Mui;
using Color = System.Drawing.Color;

#endregion
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Supplies the default list of grouping field names that the tree handles specially rather
    /// than showing as plain value captions.
    /// </summary>
    public class OpeningsTreeViewInvisbleGroupingFields : ITreeViewInvisbleGroupingFields
    {
        /// <summary>
        /// Backing list shared by reference; the setter swaps in the caller's list without copying
        /// it, so later changes to that list show through InvisibleGroupingFields.
        /// </summary>
        private List<string> invisibleGroupingFields;

        public List<string> InvisibleGroupingFields
        {
            get
            {
                return this.invisibleGroupingFields;
            }

            set
            {
                this.invisibleGroupingFields = value;
            }
        }

        /// <summary>
        /// Seeds the change-type opening field and "OpeningUID", the same two names UpdateTree
        /// strips from the caller's grouping fields.
        /// </summary>
        public OpeningsTreeViewInvisbleGroupingFields()
        {
            var lstInvisible = new List<string>();
            lstInvisible.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            lstInvisible.Add("OpeningUID");
            this.invisibleGroupingFields = lstInvisible;
        }
    }

    /// <summary>
    /// Tree controller that fills bidBrowser.treeView and keeps bidBrowser._treeRows in step with
    /// the nodes it creates.
    /// </summary>
    public class OpeningsTreeView : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {
        /// <summary>
        /// Column name used to read a row's unique id into the tags of opening and related-row
        /// nodes.
        /// </summary>
        public static string UNIQUEID = "UNIQUE_ID";

        public OpeningsProjectInfoPersistence _openingsPersistance;
        /// <summary>
        /// Browser whose tree view, data tables, helper lookups and node-to-rows map are read and
        /// rewritten by every method here; it must be set before use.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// Clears and rebuilds the whole tree from bidBrowser.ElementRelations, grouping by
        /// groupFields and leaving the root selected and expanded.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Working copy, so removing the hidden fields never changes the caller's list; a null
            // groupFields gives an empty list, and rows then sit directly under the root or
            // change-row node.
            var lstGroup = new List<string>();

            if (groupFields != null)
            {
                lstGroup.AddRange(groupFields);
            }

            // List.Remove drops only the first match, so a name passed twice would still reach
            // NewMethod once. Example: ["Level", "OpeningUID"] becomes ["Level"].
            lstGroup.Remove(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            lstGroup.Remove("OpeningUID");

            this.bidBrowser.treeView.EndUpdate();

            // Repainting stays suspended from here to the EndUpdate after the loop, so the many
            // node additions are drawn only once.
            this.bidBrowser.treeView.BeginUpdate();

            // Both are cleared together because _treeRows is keyed by TreeNode; keeping old
            // entries would hold rows for nodes that are no longer in the tree.
            this.bidBrowser._treeRows.Clear();
            this.bidBrowser.treeView.Nodes.Clear();

            TreeNode rootNode = null;
            // The root caption is the project name when a document with a non-empty project name
            // is open; otherwise it falls back to a localized generic caption.
            if (this.bidBrowser._uidoc != null && this.bidBrowser._uidoc.Document != null && this.bidBrowser._uidoc.Document.ProjectInformation != null
                && !string.IsNullOrEmpty(this.bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                rootNode = this.bidBrowser.treeView.Nodes.Add(this.bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                rootNode = this.bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }

            var parent = rootNode;

            // Relation rows are processed in table order, and nodes for equal group values are
            // shared, so the first row with a given value decides where that group node appears.
            foreach (DataRow oneRelationRow in this.bidBrowser.ElementRelations.Rows)
            {
                // Get workin grow dr for working element
                var id = oneRelationRow["ElementID"].ToString();
                // The relation's ElementID is used as the unique id to find the element's working
                // row; if dr is null, NewMethod returns the parent unchanged and registers
                // nothing.
                var dr = this.bidBrowser.GetDataRowUniqueID(this.bidBrowser._dataTable, id);

                // Each element starts again from the root so its group chain does not nest under
                // the previous element's leaf.
                parent = rootNode;

                var openingRelations = this.bidBrowser.GetRelatedRows(id, this.bidBrowser._dataTable);

                bool isVirtualORW = false;
                // A null dr, a missing column or a DBNull value makes the cast throw, and the
                // empty catch leaves the row treated as non-virtual.
                try
                {
                    isVirtualORW = (bool)dr["IS_VIRTUAL_ROW"];
                }
                catch
                {
                }

                var drACR = this.bidBrowser.GetAditionalInfoDataRowUniqueID(this.bidBrowser.AdditionalInfo, id);
                // When the element has an additional-info row, a change-row level is inserted
                // first, and the grouping levels below are built under it.
                if (drACR != null)
                {
                    parent = this.bidBrowser.FindCreteChangeRow(parent, drACR, this.InvisibleGroupingFields);
                }

                //ORW.
                if (isVirtualORW)
                {
                    try
                    {
                        var drAditionalInfo = this.bidBrowser.GetAditionalInfoDataRowUniqueID(this.bidBrowser.AdditionalInfo, id);
                        if (drAditionalInfo != null)
                        {
                            var openingInfo = drAditionalInfo["OpeningInfo"];
                        }
                    }
                    catch
                    {
                    }

                    // With related rows present, grouping runs on a detached copy made by
                    // CopyDataRow that holds the same values; because isVirtualRow is true here,
                    // NewMethod stores neither the copy nor dr.
                    if (openingRelations != null && openingRelations.Count > 0)
                    {
                        var drNew = this.CopyDataRow(dr);

                        parent = this.NewMethod(lstGroup, parent, drNew, isVirtualORW);
                    }
                    else
                    {
                        parent = this.NewMethod(lstGroup, parent, dr, isVirtualORW);
                    }
                }
                else
                {
                    // Passing true here as well means NewMethod only gives the deepest group node
                    // an empty _treeRows entry; the element's row itself is registered by
                    // CreateOpeningNode on its category node.
                    parent = this.NewMethod(lstGroup, parent, dr, true);
                }

                if (!isVirtualORW)
                {
                    // Returns the new "Opening" node (or parent unchanged when the row has no
                    // element), so related rows below become siblings of its category child.
                    parent = this.CreateOpeningNode(parent, dr);
                }
                else
                {
                    // Virtual rows get a "New Opening" node whose tag value is a fresh GUID, so it
                    // can never equal another tag's value in NewMethod's lookup and is never
                    // shared between rows.
                    parent = parent.Nodes.Add("New Opening");
                    var tag = new TreeViewTag("new", Guid.NewGuid().ToString(), "New Opening");
                    var drAditionalInfo = this.bidBrowser.GetAditionalInfoDataRowUniqueID(this.bidBrowser.AdditionalInfo, dr[this.bidBrowser.UNIQUEID].ToString());
                    // Attaches the row's OpeningInfo from additional info when present; a missing
                    // row or a value of another type leaves it null.
                    tag.OpeningInf = drAditionalInfo != null ? drAditionalInfo["OpeningInfo"] as OpeningInfo : null;
                    parent.Tag = tag;
                }

                if (isVirtualORW)
                {
                    // Adds a child under "New Opening" that carries the virtual row in _treeRows,
                    // captioned from the host element's family and type when that lookup succeeds.
                    try
                    {
                        string family = "";
                        string type = "";

                        try
                        {
                            var asInfoExistsHostRO = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                            if (asInfoExistsHostRO != null && asInfoExistsHostRO.Element != null)
                            {
                                string category = "";
                                Space space = null;
                                ElementInfoCS.GetFamilyAndTypeInfo(asInfoExistsHostRO.Element, ref family, ref type, ref category, ref space);
                            }
                        }
                        catch
                        {
                        }

                        var createdNodeRO = "Opening from xml";
                        // Example: family "Wall" and type "Generic" give "Wall: Generic"; with
                        // both blank the caption stays "Opening from xml", and with only type "X"
                        // it becomes ": X".
                        if (!string.IsNullOrWhiteSpace(family) || !string.IsNullOrWhiteSpace(type))
                        {
                            createdNodeRO = family + ": " + type;
                        }

                        var createdNode = parent.Nodes.Add(createdNodeRO);
                        if (!this.bidBrowser._treeRows.ContainsKey(createdNode))
                        {
                            this.bidBrowser._treeRows.Add(createdNode, new List<DataRow>());
                        }

                        this.bidBrowser._treeRows[createdNode].Add(dr);
                    }
                    catch
                    {
                    }
                }

                // Each related row becomes a leaf under the current parent, captioned by the host
                // element's category or, without element info, by its unique id, and is registered
                // alone in _treeRows.
                if (openingRelations != null && openingRelations.Count > 0)
                {
                    foreach (var orwRow in openingRelations)
                    {
                        var drORW = orwRow;

                        TreeNode createdNodeRW = null;
                        TreeViewTag tagRW = null;
                        var ahs = drORW["AGAElementHid"] as ElementInfoCS;
                        if (ahs != null)
                        {
                            var family = "";
                            var type = "";
                            var categoryRW = "";
                            Space spaceRW = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(ahs.Element, ref family, ref type, ref categoryRW, ref spaceRW);

                            createdNodeRW = parent.Nodes.Add(categoryRW);
                            tagRW = new TreeViewTag("ahaaa", drORW[UNIQUEID].ToString(), null);
                        }
                        else
                        {
                            createdNodeRW = parent.Nodes.Add(drORW[UNIQUEID].ToString());
                            tagRW = new TreeViewTag("ahaaa", drORW[UNIQUEID].ToString(), null);
                        }

                        createdNodeRW.Tag = tagRW;

                        // add data row for additional information
                        if (!this.bidBrowser._treeRows.ContainsKey(createdNodeRW))
                        {
                            this.bidBrowser._treeRows.Add(createdNodeRW, new List<DataRow>());
                        }

                        this.bidBrowser._treeRows[createdNodeRW].Add(drORW);
                    }
                }
            }

            // When the root has exactly one top-level child, that child is expanded too, so a
            // single group is opened without an extra click.
            rootNode.Expand();

            if (rootNode.Nodes.Count == 1)
            {
                rootNode.Nodes[0].Expand();
            }

            this.bidBrowser.treeView.SelectedNode = rootNode;
            this.bidBrowser.treeView.EndUpdate();

            // With SortTreeView set, the data table's default view sort is cleared after the
            // rebuild.
            if (this.bidBrowser.SortTreeView)
            {
                this.bidBrowser._dataTable.DefaultView.Sort = "";
            }

            // Commits pending row changes in both tables, so their rows report RowState Unchanged
            // afterwards.
            this.bidBrowser.AdditionalInfo.AcceptChanges();
            this.bidBrowser.ElementRelations.AcceptChanges();

            this.bidBrowser.Refresh();
            this.bidBrowser.treeView.Refresh();

            // select first cell
            this.bidBrowser.SelectFirstCellOfGrid();
        }

        /// <summary>
        /// Builds a row with the same schema and values that is never added to the table, so it
        /// stays Detached and leaves the table's rows and counts untouched.
        /// </summary>
        private DataRow CopyDataRow(DataRow drOrg)
        {
            var ret = drOrg.Table.NewRow();
            ret.ItemArray = drOrg.ItemArray;
            return ret;
        }

        /// <summary>
        /// Walks down from parent one level per grouping field that exists as a column, reusing a
        /// child whose tag value equals the row's value or creating one, and returns the deepest
        /// node reached. Example: fields ["Level", "System"] and rows (L1, SA) then (L1, SB) give
        /// one L1 node holding SA and SB.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, DataRow dr, bool isVirtualRow=false)
        {
            if (dr != null)
            {
                foreach (string oneGroupField in groupingFields)
                {
                    // Fields that are not columns of _dataTable are skipped silently and add no
                    // level.
                    if (this.bidBrowser._dataTable.Columns.Contains(oneGroupField))
                    {
                        object fieldValue = dr[oneGroupField];
                        TreeNode createdNode = null;
                        foreach (TreeNode existsChildNode in parent.Nodes)
                        {
                            var tag = existsChildNode.Tag as TreeViewTag;
                            // Matching uses the boxed value's Equals, so a DBNull value matches
                            // another DBNull value and rows with empty values share one node.
                            if (tag != null && fieldValue.Equals(tag.FieldValue))
                            {
                                var caption = "";
                                // For a reused change-type node only the tag's caption is
                                // refreshed; the node's displayed text is left as it was created.
                                if (dr[oneGroupField] is ElementChangeType)
                                {
                                    caption = ElementChangeTypeUtils.GetName((ElementChangeType)dr[oneGroupField]);
                                    tag.Caption = caption;

                                    existsChildNode.Tag = tag;
                                }

                                createdNode = existsChildNode;

                                break;
                            }
                        }

                        if (createdNode == null)
                        {
                            TreeViewTag tag = null;

                            var caption = "";
                            Color color = Color.Black;

                            // Caption and color come from the change type only when the value is
                            // an ElementChangeType; any other value, or an exception, keeps an
                            // empty caption and black.
                            try
                            {
                                if (dr[oneGroupField] is ElementChangeType)
                                {
                                    var ct = (ElementChangeType)dr[oneGroupField];

                                    caption = ElementChangeTypeUtils.GetName(ct);
                                    color = ElementChangeTypeUtils.GetColor(ct);
                                }
                            }
                            catch
                            {
                            }

                            // DBNull.Value turns into an empty string, so missing values go here
                            // and get the localized empty caption.
                            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                createdNode = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(oneGroupField, fieldValue, caption, color);
                            }
                            else if (caption != "")
                            {
                                createdNode = parent.Nodes.Add(caption);
                                tag = new TreeViewTag(oneGroupField, fieldValue, caption, color);
                            }
                            else if (!this.InvisibleGroupingFields.Contains(oneGroupField))
                            {
                                createdNode = parent.Nodes.Add(fieldValue.ToString());
                                tag = new TreeViewTag(oneGroupField, fieldValue, caption, color);
                            }
                            else // We need add createUserNodes prewiew, and part
                            {
                                var family = "";
                                var type = "";
                                var category = "";
                                Space space = null;

                                var createType = ElementChangeType.None;

                                var pass = false;
                                try
                                {
                                    createType = (ElementChangeType)dr[oneGroupField];
                                    pass = true;
                                }
                                catch
                                {
                                }

                                if (pass)
                                {
                                    switch (createType)
                                    {
                                        // Both new-opening kinds get a fresh GUID as tag value, so
                                        // every such row gets its own "New Opening" node.
                                        case ElementChangeType.NewInstalled:
                                        case ElementChangeType.NewPrewiew :
                                            createdNode = parent.Nodes.Add("New Opening");
                                            tag = new TreeViewTag(oneGroupField, Guid.NewGuid().ToString(), "New Opening", color);

                                            break;
                                        case ElementChangeType.OpeningMoved:
                                        case ElementChangeType.OpeningResized:
                                        case ElementChangeType.OpeningDimensinDOWN:
                                        case ElementChangeType.OpeningDimensinUP:
                                            break ;
                                    }
                                }
                                else
                                {
                                    var ahs = dr["AGAElementHid"] as ElementInfoCS;
                                    if (ahs != null)
                                    {
                                        ElementInfoCS.GetFamilyAndTypeInfo(ahs.Element, ref family, ref type, ref category, ref space);

                                        createdNode = parent.Nodes.Add(category);
                                        tag = new TreeViewTag(oneGroupField, fieldValue, caption, color);
                                    }
                                    else
                                    {
                                        createdNode = parent.Nodes.Add("New Window Opening");
                                        tag = new TreeViewTag(oneGroupField, fieldValue, caption, color);
                                    }
                                }
                            }

                            createdNode.Tag = tag;
                            createdNode.ForeColor = color;
                        }

                        // Descends, so the next grouping field's node is created under this one.
                        parent = createdNode;
                    }
                }

                // add data row for additional information
                if (!this.bidBrowser._treeRows.ContainsKey(parent))
                {
                    this.bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                if(!isVirtualRow)
                    this.bidBrowser._treeRows[parent].Add(dr);
            }

            return parent;
        }

        /// <summary>
        /// Adds a category-captioned node tagged with the row's unique id and registers the row on
        /// it; returns that node, or parent unchanged when the row has no element or the lookup
        /// throws before the node is added.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                var ahs = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (ahs != null && ahs.Element != null)
                {
                    var family = "";
                    var type = "";
                    var category = "";
                    Space space = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(ahs.Element, ref family, ref type, ref category, ref space);
                    parent = parent.Nodes.Add(category);
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);

                    // add data row for additional information
                    if (!this.bidBrowser._treeRows.ContainsKey(parent))
                    {
                        this.bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }

                    this.bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch
            {
            }

            return parent;
        }

        /// <summary>
        /// Adds an "Opening" node and under it a category node that alone receives the row in
        /// _treeRows; returns the "Opening" node, or parent unchanged when the row has no element.
        /// </summary>
        private TreeNode CreateOpeningNode(TreeNode parent, DataRow dr)
        {
            try
            {
                var ahs = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (ahs != null && ahs.Element != null)
                {
                    parent = parent.Nodes.Add("Opening");
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);

                    try
                    {
                        ahs = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                        if (ahs != null && ahs.Element != null)
                        {
                            var family = "";
                            var type = "";
                            var category = "";
                            Space space = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(ahs.Element, ref family, ref type, ref category, ref space);
                            var createdNode = parent.Nodes.Add(category);
                            createdNode.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);

                            // add data row for additional information
                            if (!this.bidBrowser._treeRows.ContainsKey(createdNode))
                            {
                                this.bidBrowser._treeRows.Add(createdNode, new List<DataRow>());
                            }

                            this.bidBrowser._treeRows[createdNode].Add(dr);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return parent;
        }

        /// <summary>
        /// Visits children before the node itself, and gives image index 1 (normal and selected) to
        /// every node whose tag field name is in groupFields; all other nodes keep their current
        /// images.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                this.SetImages(node, groupFields);
            }

            if (rootNode.Tag != null && rootNode.Tag is TreeViewTag)
            {
                var tag = rootNode.Tag as TreeViewTag;

                if (groupFields.Contains(tag.FieldName))
                {
                    rootNode.ImageIndex = 1;
                    rootNode.SelectedImageIndex = 1;
                }
            }
        }
    }
}
