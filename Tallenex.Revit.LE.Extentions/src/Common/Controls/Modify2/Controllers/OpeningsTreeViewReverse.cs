/*
 * Rebuilds a WinForms tree of openings grouped under the elements they join to, reading the host
 * control's data table, its element-relation table and its additional-info rows. UpdateTree takes
 * each distinct JoinsToElementID value, finds the rows of the elements related to it, and groups
 * those rows by change-type nodes made through the host. Under each change-type node it builds a
 * chain of grouping-field nodes for the joined-to element, then adds opening nodes for the related
 * rows. While building, it fills the host's _treeRows map from tree nodes to the data rows they
 * stand for. The host's tree, tables and map are shared state, so bidBrowser must be set before
 * any method here runs.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Color = System.Drawing.Color;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Tree controller that puts the joined-to element at the top and its related openings beneath
    /// it. Invisible grouping fields are inherited from the base class and are used both to build
    /// nodes and to pick node images.
    /// </summary>
    public class OpeningsTreeViewReverse : OpeningsTreeViewInvisbleGroupingFields, ITreeViewController
    {
        #region Fields
        /// <summary>
        /// Column name used by this class's own lookups to match rows of the passed DataTable and
        /// to fill node tags. The lookups of additional info in UpdateTree use the host's UNIQUEID
        /// member instead.
        /// </summary>
        public static String UNIQUEID = "UNIQUE_ID";
        /// <summary>
        /// Host control that owns the tree view, the data and relation tables and the node-to-rows
        /// map that every method here reads or writes.
        /// </summary>
        public BidBrowserModify2 bidBrowser;
        #endregion
        #region Methods
        public void InitOpenings(
            Autodesk.Revit.DB.Document currentDocument,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData)
        {
        }

        /// <summary>
        /// Clears and refills the host tree from the relation table inside BeginUpdate/EndUpdate,
        /// then selects the root and refreshes the host. A null groupFields list counts as an empty
        /// one.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            // Works on a copy, so the caller's list is not changed by the removals and additions
            // below.
            List<string> safeGroupFields = new List<string>();
            if (groupFields != null) safeGroupFields.AddRange(groupFields);
            // List.Remove drops only the first occurrence, so a field given twice keeps one copy.
            // The change-type level is built separately from these grouping fields.
            safeGroupFields.Remove(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            safeGroupFields.Remove("OpeningUID");
            // The invisible fields are appended here, but they are stripped again from each
            // per-element copy, so only visible fields drive NewMethod.
            safeGroupFields.AddRange(InvisibleGroupingFields);

            bidBrowser.treeView.BeginUpdate();
            // Cleared before the nodes because its keys are TreeNode instances from the previous
            // tree, which would never match again.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            TreeNode rootNode = null;

            // The root caption is the project name when the document and its name are available.
            // Otherwise it falls back to a localized generic caption.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null && bidBrowser._uidoc.Document.ProjectInformation != null && !String.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
                rootNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            else
                rootNode = bidBrowser.treeView.Nodes.Add(Tallenex.Mui.Localization.GetString("globalCaptionDocument"));
            var RootNode = rootNode;

            var UniqueReletedToValues = GetUniqueReletedToValues();

            // Each distinct joined-to ID yields one group of branches. Matching is on the string
            // form of the value.
            foreach (string curUniqueReletedToValue in UniqueReletedToValues)
            {
                var UniqueIdFromXml = curUniqueReletedToValue;
                // Can be null when no row of the data table carries this ID. In that case
                // NewMethod adds no grouping levels and the opening nodes below are not created.
                DataRow dataRowUniqueID = GetDataRowUniqueID(ref bidBrowser._dataTable, UniqueIdFromXml);

                TreeNode parent = rootNode;

                // The per-element grouping list equals safeGroupFields minus every invisible
                // field, including any the caller passed in groupFields.
                var newGroupingFields = new List<string>();
                newGroupingFields.AddRange(safeGroupFields);
                newGroupingFields.RemoveAll(x => InvisibleGroupingFields.Contains(x));

                // Rows of the data table for the elements whose relations point at this joined-to
                // ID. An element related twice appears twice.
                List<DataRow> relatedRows = GetRelatedRowsFormJoinsTo(UniqueIdFromXml, ref bidBrowser._dataTable);

                // Collects one change-type node per distinct caption. A node with a caption
                // already collected is skipped even if its tag differs.
                var changedRows = new List<TreeNode>();
                if (relatedRows != null && relatedRows.Count > 0)
                    foreach (var curChengedRow in relatedRows)
                    {

                        bool IsVirtualRow = false;
                        try
                        {
                            IsVirtualRow = (bool)curChengedRow["IS_VIRTUAL_ROW"];
                        }
                        catch
                        { }

                        var AdditionalInfoOpenigChangeRow = bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(bidBrowser.AdditionalInfo, curChengedRow[bidBrowser.UNIQUEID].ToString());


                        // The host method finds or creates the change-type node under the root
                        // from the related row's additional-info row. Repeated calls for the same
                        // change value are expected to return the existing node.
                        var chengedNode = bidBrowser.FindCreteChangeRow(parent, AdditionalInfoOpenigChangeRow, InvisibleGroupingFields);

                        if (!changedRows.Any(x => x.Text == chengedNode.Text))
                            changedRows.Add(chengedNode);
                    }

                // For each change-type node the grouping chain of the joined-to element is built,
                // and then only related rows whose change value matches that node are attached
                // under it.
                foreach (var changedParent in changedRows)
                {
                    parent = changedParent;
                    // Passes true as the last argument so the joined-to row is not added to the
                    // leaf's row list here. The leaf is still registered in _treeRows with an
                    // empty list if it was new.
                    parent = NewMethod(newGroupingFields, parent, UniqueIdFromXml, dataRowUniqueID, true);


                    if (relatedRows != null && relatedRows.Count > 0)
                        foreach (var relatedRow in relatedRows)
                        {
                            bool IsVirtualRow = false;
                            try
                            {
                                IsVirtualRow = (bool)relatedRow["IS_VIRTUAL_ROW"];
                            }
                            catch
                            { }

                            var AdditionalInfoRelatedRow = bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(bidBrowser.AdditionalInfo, relatedRow[bidBrowser.UNIQUEID].ToString());


                            var changedRow = AdditionalInfoRelatedRow;

                            // The change value is read from the additional-info row, the same
                            // source FindCreteChangeRow used. This keeps the comparison with the
                            // node's tag consistent.
                            var prop = GlobalParametersOpenings.ChangeTypeOpeningFiledName;

                            var val = changedRow[prop];

                            TreeNode HasChangeType = null;

                            TreeNode node = changedParent;
                            var myTag = node.Tag as TreeViewTag;
                            // Boxed Equals compares both type and value. For example, a change
                            // value stored as an enum matches a tag holding the same enum value
                            // but not its integer.
                            if (myTag != null && val.Equals(myTag.FieldValue))
                                HasChangeType = node;


                            if (HasChangeType != null)
                            {
                                // Real rows go through CreateOpeningNode. Rows flagged
                                // IS_VIRTUAL_ROW get a synthetic "New Opening" branch instead. A
                                // missing or non-boolean flag counts as false because the cast
                                // failure is swallowed.
                                if (!IsVirtualRow)
                                    CreateOpeningNode(
                                    parent,
                                    relatedRow,
                                    dataRowUniqueID);
                                else
                                {
                                    TreeNode newParent = parent.Nodes.Add("New Opening");
                                    // A fresh GUID as FieldValue makes each such tag distinct, so
                                    // later value lookups never merge two new-opening nodes.
                                    newParent.Tag = new TreeViewTag("new", Guid.NewGuid().ToString(), "New Opening");
                                    try
                                    {
                                        // The first child shows the joined-to element's type name
                                        // and maps to the joined-to row. It is skipped silently if
                                        // that row has no element info or if the lookup throws.
                                        var elemInfo = dataRowUniqueID[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                                        if (elemInfo != null && elemInfo.Element != null)
                                        {
                                            string documetName = "";
                                            string categoryName = "";
                                            string typeName = "";
                                            Autodesk.Revit.DB.Mechanical.Space space =  null;
                                            ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documetName, ref categoryName, ref typeName, ref space);
                                            TreeNode childNode = newParent.Nodes.Add(typeName);
                                            childNode.Tag = new TreeViewTag("ahaaa", dataRowUniqueID[UNIQUEID], null);
                                            // Map entries are created on demand, so a node key
                                            // that is new gets an empty list before its row is
                                            // appended.
                                            if (!bidBrowser._treeRows.ContainsKey(childNode))
                                                bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                                            bidBrowser._treeRows[childNode].Add(dataRowUniqueID);
                                        }
                                    }
                                    catch { }

                                    // The second child always gets the fixed caption and maps to
                                    // the related virtual row. The family/type lookup inside fills
                                    // only local variables that are not used afterwards.
                                    try
                                    {
                                        string documetName = "";
                                        string categoryName = "";
                                        try
                                        {
                                            var elemInfo = dataRowUniqueID[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                                            if (elemInfo != null && elemInfo.Element != null)
                                            {
                                                string typeName = "";
                                                Autodesk.Revit.DB.Mechanical.Space space =  null;
                                                ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documetName, ref categoryName, ref typeName, ref space);
                                            }
                                        }
                                        catch { }
                                        TreeNode childNode2 = newParent.Nodes.Add("Opening form Xml");
                                        if (!bidBrowser._treeRows.ContainsKey(childNode2))
                                            bidBrowser._treeRows.Add(childNode2, new List<DataRow>());
                                        bidBrowser._treeRows[childNode2].Add(relatedRow);
                                    }
                                    catch { }
                                }
                            }

                        }
                }

            }

            // Root expansion, images and selection are applied before EndUpdate, so the tree
            // repaints once in its final state.
            RootNode.Expand();
            // Marks with image index 1 every node whose tag field is an invisible grouping field.
            // All other nodes keep the tree's default image.
            SetImages(RootNode, InvisibleGroupingFields);
            bidBrowser.treeView.SelectedNode = RootNode;
            bidBrowser.treeView.EndUpdate();
            // When the host sorts, the default view's sort expression is reset to empty after the
            // rebuild.
            if (bidBrowser.SortTreeView)
                bidBrowser._dataTable.DefaultView.Sort = "";

            
            bidBrowser.Refresh();
            bidBrowser.treeView.Refresh();
            // Runs after the tree refresh, so the grid reflects the newly selected root.
            bidBrowser.SelectFirstCellOfGrid();
        }

        /// <summary>
        /// Adds an "Opening" node tagged with the joined-to row's ID under parent, plus two
        /// children: the joined-to element's type mapped to dr and the related element's type
        /// mapped to relatedRow. Nothing is added when dr has no element info, and a null dr throws
        /// into the outer catch.
        /// </summary>
        private void CreateOpeningNode(TreeNode parent, DataRow relatedRow, DataRow dr)
        {
            try
            {
                var elemInfo = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (elemInfo != null && elemInfo.Element != null)
                {
                    // parent is reassigned, so both children below hang from the new "Opening"
                    // node and not from the grouping leaf.
                    parent = parent.Nodes.Add("Opening");
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                    // Each child sits in its own try, so a failure resolving one element still
                    // lets the other child be added.
                    try
                    {
                        elemInfo = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                        if (elemInfo != null && elemInfo.Element != null)
                        {
                            string documetName = "";
                            string categoryName = "";
                            string typeName = "";
                            Autodesk.Revit.DB.Mechanical.Space space = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documetName, ref categoryName, ref typeName, ref space);
                            TreeNode childNode = parent.Nodes.Add(typeName);
                            childNode.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);

                            if (!bidBrowser._treeRows.ContainsKey(childNode))
                                bidBrowser._treeRows.Add(childNode, new List<DataRow>());
                            bidBrowser._treeRows[childNode].Add(dr);
                        }
                    }
                    catch { }


                    try
                    {
                        elemInfo = relatedRow[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                        if (elemInfo != null && elemInfo.Element != null)
                        {
                            string documetName = "";
                            string categoryName = "";
                            string typeName = "";
                            Autodesk.Revit.DB.Mechanical.Space space = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documetName, ref categoryName, ref typeName, ref space);
                            TreeNode childNode2 = parent.Nodes.Add(typeName);
                            // The second child is tagged with the joined-to ID, not the related
                            // one. Only its caption and its mapped row come from relatedRow.
                            childNode2.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);

                            if (!bidBrowser._treeRows.ContainsKey(childNode2))
                                bidBrowser._treeRows.Add(childNode2, new List<DataRow>());
                            bidBrowser._treeRows[childNode2].Add(relatedRow);
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Finds or creates, directly under parent, the node for the row's change-type value and
        /// returns it. It returns parent unchanged when dr is null or the data table lacks the
        /// change-type column.
        /// </summary>
        private TreeNode FindCreteChangeRow(TreeNode parent, DataRow dr)
        {
            if (dr != null)
            {
                var prop = GlobalParametersOpenings.ChangeTypeOpeningFiledName;

                // The column check is made against the host data table even though the value is
                // read from dr.
                if (!bidBrowser._dataTable.Columns.Contains(prop)) return parent;

                object val = dr[prop];

                TreeNode node = null;
                // Reuses an existing child whose tag value equals the row's value, refreshing its
                // caption from the enum name when the value is an ElementChangeType.
                foreach (TreeNode curNode in parent.Nodes)
                {
                    var myTag = curNode.Tag as TreeViewTag;
                    if (myTag != null && val.Equals(myTag.FieldValue))
                    {
                        string curFieldValue = "";
                        if (dr[prop] is ElementChangeType)
                        {
                            curFieldValue = ElementChangeTypeUtils.GetName((ElementChangeType)dr[prop]);
                            myTag.Caption = curFieldValue;
                            curNode.Tag = myTag;
                        }
                        node = curNode;
                        break;
                    }
                }

                if (node == null)
                {
                    TreeViewTag tag = null;

                    string text = "";
                    Color color = Color.Black;
                    // A value that is not an ElementChangeType makes the cast throw. Text then
                    // stays empty and the color stays black, which steers the choice below.
                    try
                    {
                        ElementChangeType type = ((ElementChangeType)dr[prop]);
                        text = ElementChangeTypeUtils.GetName(type);
                        color = (ElementChangeTypeUtils.GetColor(type));
                    }
                    catch { }
                    // A DataRow yields DBNull for missing data, and its ToString is empty, so such
                    // rows land on the localized empty caption.
                    if (val == null || string.IsNullOrEmpty(val.ToString()))
                    {
                        node = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                        tag = new TreeViewTag(prop, val, text, color);
                    }
                    else if (text != "")
                    {
                        node = parent.Nodes.Add(text);
                        tag = new TreeViewTag(prop, val, text, color);
                    }
                    else
                    {
                        // Values of visible fields are shown as their plain string. Invisible
                        // fields fall through to the element-based captions below.
                        if (!InvisibleGroupingFields.Contains(prop))
                        {
                            node = parent.Nodes.Add(val.ToString());
                            tag = new TreeViewTag(prop, val, text, color);
                        }
                        else
                        {
                            string categoryName = string.Empty;
                            string documentName = string.Empty;
                            string typeName = string.Empty;
                            Autodesk.Revit.DB.Mechanical.Space space = null;
                            ElementChangeType type = ElementChangeType.None;
                            bool correctType = false;
                            try
                            {
                                type = ((ElementChangeType)dr[prop]);
                                correctType = true;
                            }
                            catch { }
                            // For an enum value only New creates a node here, with a GUID as its
                            // tag value so every such node stays distinct.
                            if (correctType)
                            {
                                switch (type)
                                {
                                    case ElementChangeType.New:
                                        node = parent.Nodes.Add("New Opening");
                                        tag = new TreeViewTag(prop, Guid.NewGuid().ToString(), "New Opening", color);
                                        break;
                                }
                            }
                            else
                            {

                                // For non-enum values the caption is the element's type name when
                                // element info exists. Otherwise it is the fixed window-opening
                                // caption.
                                var elemInfo = dr["AGAElementHid"] as ElementInfoCS;
                                if (elemInfo != null)
                                {
                                    ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documentName, ref categoryName, ref typeName, ref space);
                                    node = parent.Nodes.Add(typeName);
                                    tag = new TreeViewTag(prop, val, text, color);
                                }
                                else
                                {
                                    node = parent.Nodes.Add("New Window Opening");
                                    tag = new TreeViewTag(prop, val, text, color);
                                }
                            }
                        }

                    }

                    node.Tag = tag;
                    node.ForeColor = color;
                }
                // The returned node is the one found or created, so callers can nest further
                // levels beneath it.
                parent = node;
            }

            return parent;
        }

        /// <summary>
        /// Adds one child under parent captioned with the row's element type name, tags it with the
        /// row's ID and maps it to dr. It returns the new child, or parent when the row has no
        /// element or the lookup throws.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                var elemInfo = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (elemInfo != null && elemInfo.Element != null)
                {
                    string documetName = "";
                    string categoryName = "";
                    string typeName = "";
                    Autodesk.Revit.DB.Mechanical.Space space = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documetName, ref categoryName, ref typeName, ref space);
                    parent = parent.Nodes.Add(typeName);
                    parent.Tag = new TreeViewTag("ahaaa", dr[UNIQUEID], null);
                    if (!bidBrowser._treeRows.ContainsKey(parent))
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch { }
            return parent;
        }


        /// <summary>
        /// Walks groupingFields in order, finding or creating one nested node per field from dr's
        /// value, and returns the deepest node. For example, fields [Level, Category] with values
        /// L1 and Walls give parent &gt; L1 &gt; Walls, and the Walls node is returned. With a null
        /// dr, parent is returned untouched.
        /// </summary>
        private TreeNode NewMethod(List<string> groupingFields, TreeNode parent, string uid, DataRow dr, bool IsVirtualRow = false)
        {
            if (dr != null)
            {
                foreach (var grouping in groupingFields)
                {
                    // Fields that are not columns of the host table are skipped without adding a
                    // level, so the depth can be less than the list length.
                    if (bidBrowser._dataTable.Columns.Contains(grouping))
                    {
                        object val = dr[grouping];

                        TreeNode node = null;
                        // Only direct children of the current level are searched, so equal values
                        // under different parents become separate nodes.
                        foreach (TreeNode curNode in parent.Nodes)
                        {
                            var myTag = curNode.Tag as TreeViewTag;
                            if (myTag != null && val.Equals(myTag.FieldValue))
                            {
                                string curFieldValue = "";
                                if (dr[grouping] is ElementChangeType)
                                {
                                    curFieldValue = ElementChangeTypeUtils.GetName((ElementChangeType)dr[grouping]);
                                    myTag.Caption = curFieldValue;
                                    curNode.Tag = myTag;
                                }
                                node = curNode;
                                break;
                            }
                        }

                        if (node == null)
                        {
                            TreeViewTag tag = null;

                            string text = "";
                            Color color = Color.Black;
                            try
                            {
                                // Name and color are taken only for ElementChangeType values. Any
                                // other type leaves the caption empty and the color black.
                                if (dr[grouping] is ElementChangeType)
                                {
                                    ElementChangeType type = ((ElementChangeType)dr[grouping]);
                                    text = ElementChangeTypeUtils.GetName(type);
                                    color = (ElementChangeTypeUtils.GetColor(type));
                                }
                            }
                            catch { }
                            // DBNull and empty strings both show the localized empty caption while
                            // keeping the raw value in the tag for later matching.
                            if (val == null || string.IsNullOrEmpty(val.ToString()))
                            {
                                node = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(grouping, val, text, color);
                            }
                            else if (text != "")
                            {
                                node = parent.Nodes.Add(text);
                                tag = new TreeViewTag(grouping, val, text, color);
                            }
                            else
                            {
                                // Invisible grouping fields get element-derived or fixed captions
                                // instead of the raw value.
                                if (!InvisibleGroupingFields.Contains(grouping))
                                {
                                    node = parent.Nodes.Add(val.ToString());
                                    tag = new TreeViewTag(grouping, val, text, color);
                                }
                                else
                                {
                                    string categoryName = string.Empty;
                                    string documentName = string.Empty;
                                    string typeName = string.Empty;
                                    Autodesk.Revit.DB.Mechanical.Space space = null;
                                    ElementChangeType type = ElementChangeType.None;
                                    bool correctType = false;
                                    try
                                    {
                                        type = ((ElementChangeType)dr[grouping]);
                                        correctType = true;
                                    }
                                    catch { }
                                    // Reached only when the value cast to ElementChangeType. Only
                                    // the New case creates a node, tagged with a fresh GUID.
                                    if (correctType)
                                    {
                                        switch (type)
                                        {
                                            case ElementChangeType.New:
                                                node = parent.Nodes.Add("New Opening");
                                                tag = new TreeViewTag(grouping, Guid.NewGuid().ToString(), "New Opening", color);
                                                break;
                                        }
                                    }
                                    else
                                    {

                                        // Here the column is read by the literal name
                                        // "AGAElementHid" rather than through the shared constant
                                        // used elsewhere.
                                        var elemInfo = dr["AGAElementHid"] as ElementInfoCS;
                                        if (elemInfo != null)
                                        {
                                            ElementInfoCS.GetFamilyAndTypeInfo(elemInfo.Element, ref documentName, ref categoryName, ref typeName, ref space);
                                            node = parent.Nodes.Add(typeName);
                                            tag = new TreeViewTag(grouping, val, text, color);
                                        }
                                        else
                                        {
                                            node = parent.Nodes.Add("New Window Opening");
                                            tag = new TreeViewTag(grouping, val, text, color);
                                        }
                                    }
                                }

                            }

                            node.Tag = tag;
                            node.ForeColor = color;
                        }
                        // The next field nests under the node just found or made, which builds the
                        // chain one level per field.
                        parent = node;
                    }
                }

                // The leaf is always registered in the map, even when no row is added to it.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                // Despite its name, this flag only controls whether dr is recorded against the
                // leaf. UpdateTree passes true, so joined-to rows are not mapped at the grouping
                // leaf.
                if (!IsVirtualRow)
                    bidBrowser._treeRows[parent].Add(dr);
            }
            return parent;
        }

        /// <summary>
        /// Получанм уникальные значения из поля JoinsToElementID таблицы ElementRelations
        /// </summary>
        /// <returns></returns>
        public List<string> GetUniqueReletedToValues()
        {
            // Starts as an empty list, so any exception from the relation table (such as a missing
            // column) returns no values and UpdateTree builds only the root.
            List<string> UniqueReletedToValues = new List<string>();
            try
            {
                UniqueReletedToValues = (from r in bidBrowser.ElementRelations.AsEnumerable()
                                         select r["JoinsToElementID"].ToString()).Distinct().ToList();
            }
            catch { }


            return UniqueReletedToValues;
        }


        /// <summary>
        /// Looks up relations in the joins-to direction: every relation row whose JoinsToElementID
        /// equals UniqueId contributes the dt rows whose UNIQUE_ID equals that relation's
        /// ElementID. Exceptions are not caught here.
        /// </summary>
        public List<DataRow> GetRelatedRowsFormJoinsTo(string UniqueId, ref DataTable dt)
        {
            var relatedRows = bidBrowser.ElementRelations.AsEnumerable().Where(r => r["JoinsToElementID"].ToString() == UniqueId).ToList();
            List<DataRow> resultDataRows = new List<DataRow>();
            foreach (var drRel in relatedRows)
            {
                // Field<string> throws if the UNIQUE_ID column holds a non-string type. A DBNull
                // cell gives null, which never equals the ElementID string.
                EnumerableRowCollection<DataRow> query =
                    from myRow in dt.AsEnumerable()
                    where myRow.Field<string>(UNIQUEID) == drRel["ElementID"].ToString()
                    select myRow;

                // Results are appended in relation-row order, and duplicate relations give
                // duplicate rows.
                resultDataRows.AddRange(query.ToList<DataRow>());
            }
            return resultDataRows;
        }


        /// <summary>
        /// The reverse lookup: starting from an element's own ID, it returns the dt rows of the
        /// element it joins to. It returns an empty list when no relation row has that ElementID.
        /// </summary>
        public List<DataRow> GetRelatedRows(string UniqueId, ref DataTable dt)
        {
            List<DataRow> resultDataRows = new List<DataRow>();
            foreach (DataRow drRel in bidBrowser.ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {
                    EnumerableRowCollection<DataRow> query =
                        from myRow in dt.AsEnumerable()
                        where myRow.Field<string>(UNIQUEID) == drRel["JoinsToElementID"].ToString()
                        select myRow;

                    // Returns on the first matching relation, so any later relations of the same
                    // element are ignored.
                    return query.ToList<DataRow>();
                }
            }

            return resultDataRows;
        }

        /// <summary>
        /// Linear scan that returns the first row whose UNIQUE_ID string equals UniqueId, or null
        /// when none matches.
        /// </summary>
        public DataRow GetDataRowUniqueID(ref DataTable dt, string UniqueId)
        {
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    // Rows whose cell cannot be read are skipped. If the column does not exist at
                    // all, every row throws, so the result is null.
                    if (dr[UNIQUEID].ToString() == UniqueId) return dr;
                }
                catch { }
            }

            return null;
        }



        /// <summary>
        /// Sets image index 1 on every node in the subtree, root included, whose tag field name is
        /// in groupFields. Nodes without a TreeViewTag are left as they are.
        /// </summary>
        public void SetImages(TreeNode rootNode, List<string> groupFields)
        {
            // Children are handled before their parent (post-order), although each node is decided
            // independently of the others.
            foreach (TreeNode node in rootNode.Nodes)
                SetImages(node, groupFields);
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

        #endregion
    }
}
