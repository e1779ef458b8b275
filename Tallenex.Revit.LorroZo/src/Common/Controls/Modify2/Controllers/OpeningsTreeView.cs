/*
 * Rebuilds a WinForms tree of openings from the browser's DataTables. Each row of ElementRelations
 * yields a path from a root node through grouping-value nodes to an opening node, with the row's
 * related rows hung beneath as leaves. Rows flagged IS_VIRTUAL_ROW get a "New Opening" node plus a
 * child captioned with family and type; other rows go through CreateOpeningNode. Every node
 * standing for data is entered in the browser's _treeRows map with its DataRows, so bidBrowser
 * must be assigned before UpdateTree runs. SetImages is a separate recursive pass that marks
 * grouping nodes.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
    using Tallenex.Revit.LorroZo.Common.Openings;
    using Tallenex.Revit.LorroZo.Utilities;
    using Autodesk.Revit.DB.Mechanical;

    public class OpeningsTreeView : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {
        public Tallenex.Revit.LorroZo.Common.Openings.OpeningsProjectInfoPersistence _openingsPersistance;
        public BidBrowserModify2 bidBrowser;
        /// <summary>
        /// Column name used for the unique id in node tags throughout this class; the
        /// virtual-opening branch of UpdateTree reads the browser's own UNIQUEID member instead.
        /// </summary>
        public static string UNIQUEID = "UNIQUE_ID";
        public void UpdateTree(List<string> groupFields)
        {
            // Copying into a new list keeps the removals below from touching the caller's list; a
            // null argument gives an empty list, and rows then hang directly under their start
            // node.
            List<string> groupingFields = new List<string>();
            if (groupFields != null)
            { groupingFields.AddRange(groupFields); }
            // The change-type field and OpeningUID never become grouping levels here; change-type
            // grouping is done by FindCreteChangeRow when an info row exists.
            groupingFields.Remove(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            groupingFields.Remove("OpeningUID");
            // In WinForms, BeginUpdate and EndUpdate are counted, so calling EndUpdate first
            // releases a BeginUpdate left open by an earlier pass and the closing EndUpdate can
            // repaint.
            bidBrowser.treeView.EndUpdate();
            bidBrowser.treeView.BeginUpdate();
            // _treeRows is keyed by TreeNode, so it is cleared together with the nodes to leave no
            // stale keys.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            TreeNode root = null;
            // The root is captioned with the project name when the document, its project
            // information and a non-empty name all exist; otherwise the localized
            // globalCaptionDocument text is used.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                root = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                root = bidBrowser.treeView.Nodes.Add(Mui.Localization.GetString("globalCaptionDocument"));
            }

            TreeNode parent = root;
            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string elementId = dr["ElementID"].ToString();
                DataRow uidr = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, elementId);
                // Each relation row starts again from the root, so rows share nodes only where
                // grouping values match.
                parent = root;
                List<DataRow> drelements = bidBrowser.GetRelatedRows(elementId, bidBrowser._dataTable);
                bool isVirtualRow = false;
                // A missing column, a null row or a DBNull value makes the cast throw; the empty
                // catch then leaves isVirtualRow false, and the row is treated as a real opening.
                try { isVirtualRow = (bool)uidr["IS_VIRTUAL_ROW"]; }
                catch { }
                DataRow infoRow = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, elementId);

                // With additional info present, FindCreteChangeRow supplies the node under which
                // everything for this row is built.
                if (infoRow != null)
                {
                    parent = bidBrowser.FindCreteChangeRow(parent, infoRow, InvisibleGroupingFields);
                }
                if (isVirtualRow)
                {
                    try
                    {
                        DataRow drInfo = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, elementId);
                        if (drInfo != null)
                        { object opInfo = drInfo["OpeningInfo"]; }
                    }
                    catch { }
                    if (drelements != null && drelements.Count > 0)
                    {
                        // A detached copy of the row (built with NewRow, never added to Rows) is
                        // handed to NewMethod, so building the tree adds nothing to _dataTable.
                        DataRow drOrg = CopyDataRow(uidr);
                        parent = NewMethod(groupingFields, parent, drOrg, isVirtualRow);
                    }
                    else
                    {
                        parent = NewMethod(groupingFields, parent, uidr, isVirtualRow);
                    }
                }
                else
                {
                    // True is passed here, so NewMethod registers the grouping node without
                    // storing the row; the row is instead stored on the type node that
                    // CreateOpeningNode creates when the row has an element.
                    parent = NewMethod(groupingFields, parent, uidr, true);
                }
                if (!isVirtualRow)
                {
                    // CreateOpeningNode returns the "Opening" node, or the grouping node unchanged
                    // when the row has no element or anything throws, and related rows attach to
                    // whichever node it returns.
                    parent = CreateOpeningNode(parent, uidr);
                }
                else
                {
                    parent = parent.Nodes.Add("New Opening");
                    // Each virtual row gets a fresh GUID as the tag value, so two virtual rows do
                    // not share one "New Opening" node.
                    TreeViewTag tvtnew = new TreeViewTag("new", System.Guid.NewGuid().ToString(), "New Opening");
                    // The info row is looked up here by the row's unique-id value rather than by
                    // ElementID; the tag's OpeningInf is null when no info row exists.
                    DataRow drAdib = bidBrowser.GetAditionalInfoDataRowUniqueID(bidBrowser.AdditionalInfo, uidr[bidBrowser.UNIQUEID].ToString());
                    tvtnew.OpeningInf = drAdib != null ? drAdib["OpeningInfo"] as OpeningInfo : null;
                    parent.Tag = tvtnew;
                }
                if (isVirtualRow)
                {
                    try
                    {
                        string _family = "";
                        string _type = "";
                        try
                        {
                            ElementInfoCS _aha = uidr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                            if (_aha != null && _aha.Element != null)
                            {
                                string _fs = "";
                                Autodesk.Revit.DB.Mechanical.Space _hi = null;
                                ElementInfoCS.GetFamilyAndTypeInfo(_aha.Element, ref _family, ref _type, ref _fs, ref _hi);
                            }
                        }
                        catch { }

                        // Fallback caption used when neither family nor type was resolved;
                        // otherwise the caption reads "Family: Type", for example family "Door"
                        // and type "900x2100" give "Door: 900x2100".
                        string tReal = "Opening from xml";

                        if (!string.IsNullOrWhiteSpace(_family) || !string.IsNullOrWhiteSpace(_type))
                        {
                            tReal = $"{_family}: {_type}";
                        }

                        var realOpening = parent.Nodes.Add(tReal);
                        if (!bidBrowser._treeRows.ContainsKey(realOpening)) { bidBrowser._treeRows.Add(realOpening, new List<DataRow>()); }
                        bidBrowser._treeRows[realOpening].Add(uidr); // ovo je virtuelni opening na koji se i sami kacimo

                    }
                    catch { }
                }

                // For a virtual row, parent is still the "New Opening" node, so related rows
                // become siblings of the family-and-type node rather than its children.
                if (drelements != null && drelements.Count > 0)
                {
                    foreach (DataRow drbf in drelements)
                    {
                        DataRow dr3 = drbf;
                        TreeNode nod3 = null;
                        TreeViewTag tag = null;
                        // The leaf caption is the element's final type name when element info
                        // exists, or the unique id otherwise; either way the tag carries the
                        // unique id and the node maps to its own row.
                        ElementInfoCS aha = dr3["AGAElementHid"] as ElementInfoCS;
                        if (aha != null)
                        {
                            string _family = "";
                            string _type = "";
                            string _finalType = "";
                            Autodesk.Revit.DB.Mechanical.Space ss = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(aha.Element, ref _family, ref _type, ref _finalType, ref ss);
                            nod3 = parent.Nodes.Add(_finalType);
                            tag = new TreeViewTag("ahaaa", dr3[UNIQUEID].ToString(), null);
                        }
                        else
                        {
                            nod3 = parent.Nodes.Add(dr3[UNIQUEID].ToString());
                            tag = new TreeViewTag("ahaaa", dr3[UNIQUEID].ToString(), null);
                        }

                        nod3.Tag = tag;
                        if (!bidBrowser._treeRows.ContainsKey(nod3)) { bidBrowser._treeRows.Add(nod3, new List<DataRow>()); }
                        bidBrowser._treeRows[nod3].Add(dr3);
                    }
                }
            }
            root.Expand();
            // With exactly one top-level group, that group is also expanded, so the first level of
            // real content is visible.
            if (root.Nodes.Count == 1)
            {
                root.Nodes[0].Expand();
            }
            bidBrowser.treeView.SelectedNode = root;
            bidBrowser.treeView.EndUpdate();
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
            // AcceptChanges marks every row of both tables Unchanged.
            bidBrowser.AdditionalInfo.AcceptChanges();
            bidBrowser.ElementRelations.AcceptChanges();
            bidBrowser.Refresh();
            bidBrowser.treeView.Refresh();
            bidBrowser.SelectFirstCellOfGrid();

        }
        private DataRow CopyDataRow(DataRow drOrg)
        {
            // NewRow creates a detached row with the table's schema; assigning ItemArray copies
            // all column values into it.
            DataRow dr2 = drOrg.Table.NewRow();
            dr2.ItemArray = drOrg.ItemArray;
            return dr2;

        }
        /// <summary>
        /// Descends one level per grouping field that exists as a column of _dataTable and skips
        /// the rest. At each level it reuses a child whose tag FieldValue equals the row's value by
        /// Equals, so values of different types (3 and "3") do not match, and otherwise creates a
        /// child. Returns the deepest node reached, which is also registered in _treeRows.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, DataRow dr, bool isVirtualRow = false)
        {
            if (dr != null)
            {
                foreach (string fieldName in groupingFields)
                {

                    if (bidBrowser._dataTable.Columns.Contains(fieldName))
                    {
                        object groupingValue = dr[fieldName];
                        TreeNode node = null;
                        foreach (TreeNode _node in parent.Nodes)
                        {
                            TreeViewTag t1 = _node.Tag as TreeViewTag;
                            if (t1 != null && groupingValue.Equals(t1.FieldValue))
                            {
                                string _cap = "";
                                // On a match, an ElementChangeType value refreshes the caption
                                // stored in the tag; the node's visible Text stays as it was.
                                if (dr[fieldName] is ElementChangeType)
                                {
                                    _cap = ElementChangeTypeUtils.GetName((ElementChangeType)dr[fieldName]);
                                    t1.Caption = _cap;
                                    _node.Tag = t1;
                                }
                                node = _node;
                                break;
                            }
                        }
                        if (node == null)
                        {
                            TreeViewTag t1 = null;
                            string newCaption = "";
                            Color foreNodeColor = Color.Black;
                            try
                            {
                                // The cast throws for any value that is not an ElementChangeType;
                                // newCaption then stays "" and the colour black, which steers the
                                // caption choice below.
                                ElementChangeType change = (ElementChangeType)dr[fieldName];
                                newCaption = ElementChangeTypeUtils.GetName(change);
                                foreNodeColor = ElementChangeTypeUtils.GetColor(change);
                            }
                            catch { }
                            // Captions are chosen in this order: an empty value (DBNull turns into
                            // "") gets the localized empty caption, then the change-type name,
                            // then the raw value for visible fields, and for invisible fields a
                            // caption worked out from the row.
                            if (groupingValue == null || string.IsNullOrEmpty(groupingValue.ToString()))
                            {
                                node = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                t1 = new TreeViewTag(fieldName, groupingValue, newCaption, foreNodeColor);
                            }
                            else if (newCaption != "")
                            {
                                node = parent.Nodes.Add(newCaption);
                                t1 = new TreeViewTag(fieldName, groupingValue, newCaption, foreNodeColor);
                            }
                            else if (!InvisibleGroupingFields.Contains(fieldName))
                            {
                                node = parent.Nodes.Add(groupingValue.ToString());
                                t1 = new TreeViewTag(fieldName, groupingValue, newCaption, foreNodeColor);
                            }
                            else
                            {
                                string family = string.Empty;
                                string type = string.Empty;
                                string final = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space space = null;
                                ElementChangeType change = ElementChangeType.None;
                                bool isCohange = false;
                                try
                                {
                                    change = (ElementChangeType)dr[fieldName];
                                    isCohange = true;
                                }
                                catch { }
                                if (isCohange)
                                {
                                    switch (change)
                                    {

                                        case ElementChangeType.InsertPositionAdding:
                                            break;
                                        case ElementChangeType.Source:
                                            break;
                                        case ElementChangeType.InsertType:
                                            break;
                                        case ElementChangeType.VirtualOpening:
                                            node = parent.Nodes.Add("New Opening");
                                            t1 = new TreeViewTag(fieldName, System.Guid.NewGuid().ToString(), "New Opening", foreNodeColor);
                                            break;
                                        case ElementChangeType.VirtualOpeningDuct:
                                            break;
                                        case ElementChangeType.VirtualOpeningPipe:
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // A value that is not a change type on an invisible field is
                                    // captioned with the element's final type name, or "New Window
                                    // Opening" when the row holds no element info.
                                    ElementInfoCS aha = dr["AGAElementHid"] as ElementInfoCS;
                                    if (aha != null)
                                    {
                                        ElementInfoCS.GetFamilyAndTypeInfo(aha.Element, ref family, ref type, ref final, ref space);
                                        node = parent.Nodes.Add(final);

                                        t1 = new TreeViewTag(fieldName, groupingValue, newCaption, foreNodeColor);
                                    }
                                    else
                                    {
                                        node = parent.Nodes.Add("New Window Opening");
                                        t1 = new TreeViewTag(fieldName, groupingValue, newCaption, foreNodeColor);
                                    }
                                }
                            }
                            node.Tag = t1;
                            // The colour comes from ElementChangeTypeUtils only for change-type
                            // values; other nodes are drawn black.
                            node.ForeColor = foreNodeColor;
                        }
                        // Moving parent to the matched or created node makes the next grouping
                        // field nest beneath it.
                        parent = node;
                    }
                }

                // The deepest node always gets an entry in _treeRows, even for virtual rows that
                // add no row, so its list may stay empty.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                if (!isVirtualRow)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }
        /// <summary>
        /// Adds one child captioned with the element's final type, tags it with the row's unique id
        /// and maps it to the row; it returns the original parent when the row has no element or
        /// anything throws.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {


            try
            {
                ElementInfoCS aha = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (aha != null && aha.Element != null)
                {
                    string _family = "";
                    string _type = "";
                    string _finalType = "";
                    Autodesk.Revit.DB.Mechanical.Space ss = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(aha.Element, ref _family, ref _type, ref _finalType, ref ss);
                    parent = parent.Nodes.Add(_finalType);
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                    if (!bidBrowser._treeRows.ContainsKey(parent)) { bidBrowser._treeRows.Add(parent, new List<DataRow>()); }
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch { }

            return parent;
        }
        /// <summary>
        /// Builds two levels: an "Opening" node, which carries the row's tag but has no _treeRows
        /// entry, and beneath it a final-type node that holds the row. The "Opening" node is
        /// returned, so later children attach beside the type node.
        /// </summary>
        private TreeNode CreateOpeningNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS aha = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (aha != null && aha.Element != null)
                {
                    parent = parent.Nodes.Add("Opening");
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);

                    try
                    {
                        aha = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                        if (aha != null && aha.Element != null)
                        {
                            string _family = "";
                            string _type = "";
                            string _finalType = "";
                            Autodesk.Revit.DB.Mechanical.Space ss = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(aha.Element, ref _family, ref _type, ref _finalType, ref ss);
                            var n = parent.Nodes.Add(_finalType);
                            n.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                            if (!bidBrowser._treeRows.ContainsKey(n)) { bidBrowser._treeRows.Add(n, new List<DataRow>()); }
                            bidBrowser._treeRows[n].Add(dr);
                        }
                    }
                    catch { }
                }
            }
            catch { }
            return parent;
        }
        /// <summary>
        /// Walks the tree post-order, children first, and gives image index 1 in both normal and
        /// selected state to each node whose tag's FieldName is in groupFields; every other node
        /// keeps its image.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                SetImages(node, groupFields);
            }

            if (rootNode.Tag != null && rootNode.Tag is TreeViewTag)
            {
                TreeViewTag tag = rootNode.Tag as TreeViewTag;
                if (groupFields.Contains(tag.FieldName))
                {
                    rootNode.ImageIndex = 1;
                    rootNode.SelectedImageIndex = 1;
                }
            }

        }
    }
}
