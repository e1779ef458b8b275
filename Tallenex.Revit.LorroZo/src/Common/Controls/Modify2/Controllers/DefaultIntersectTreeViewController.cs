/*
 * Fills the browser's tree view so that each element listed in ElementRelations appears under
 * grouping nodes, with an instance node for it and one child node per related row. UpdateTree
 * drives the walk: for every relation row it finds the element's data row and calls CreateNode to
 * descend or create one grouping level per field. It then calls CreateInsatnceNode to add the
 * element itself and adds the related rows beneath. Throughout, bidBrowser._treeRows maps each
 * created node to the DataRows it stands for. bidBrowser must be assigned before UpdateTree is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Tallenex.Revit.LorroZo.BID;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    class DefaultIntersectTreeViewController : ITreeViewController
    {
        /// <summary>
        /// Owning browser, which supplies the tree view, the data table, the relation rows and the
        /// node-to-row map.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        public void UpdateTree(List<string> groupFields)
        {
            // The node map and the nodes are both cleared before BeginUpdate, so no TreeNode keys
            // from an earlier build survive.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            bidBrowser.treeView.BeginUpdate();
            TreeNode parent = null;
            // The root is labelled with the project name when it is available and non-empty, and
            // otherwise with the localized document caption.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null
           && bidBrowser._uidoc.Document.ProjectInformation != null
           && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                parent = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                parent = bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }

            TreeNode rootNode = parent;
            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string elemUID = dr["ElementID"].ToString();
                // drFound is null when no data row has this unique id. CreateNode then returns the
                // root unchanged, CreateInsatnceNode's exception is swallowed, and the related
                // rows hang directly under the root.
                DataRow drFound = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, elemUID);

                // Each relation starts again from the root, so grouping paths do not nest across
                // elements.
                parent = rootNode;
                List<DataRow> listDr = bidBrowser.GetRelatedRows(elemUID, bidBrowser._dataTable);

                // With addToTreeRows false, the grouping leaf gets a _treeRows entry but not this
                // row; CreateInsatnceNode registers the row on the instance node instead.
                parent = CreateNode(groupFields, parent, drFound, false);
                parent = CreateInsatnceNode(parent, drFound);



                if (listDr != null && listDr.Count > 0)
                {
                    foreach (DataRow childDr in listDr)
                    {
                        TreeNode child = null;
                        TreeViewTag treeViewTag = null;
                        // A related row that has an element is labelled with its type name and
                        // integer element id; a row without one falls back to its unique id.
                        ElementInfoCS eici = childDr["AGAElementHid"] as ElementInfoCS;
                        if (eici != null && eici.Element != null)
                        {
                            string categoryName = "";
                            string familyName = "";
                            string typeName = "";
                            Space space = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(eici.Element
                            , out categoryName, out familyName, out typeName, out space);
                            child =
                           parent.Nodes.Add(typeName + ";  ID : " + eici.Element.Id.IntegerValue
                           );
                            treeViewTag = new TreeViewTag(childDr[bidBrowser.UNIQUEID].ToString(), childDr[bidBrowser.UNIQUEID].ToString());
                        }
                        else
                        {
                            child =
                            parent.Nodes.Add(childDr[bidBrowser.UNIQUEID].ToString()
                            );
                            treeViewTag = new TreeViewTag(childDr[bidBrowser.UNIQUEID].ToString(), childDr[bidBrowser.UNIQUEID].ToString());
                        }

                        child.Tag = treeViewTag;
                        if (!bidBrowser._treeRows.ContainsKey(child))
                        {
                            bidBrowser._treeRows.Add(child, new List<DataRow>());
                        }

                        // Each related row gets a fresh node, so every such node maps to a one-row
                        // list.
                        bidBrowser._treeRows[child].Add(childDr);
                    }
                }
            }
            bidBrowser.treeView.EndUpdate();
            rootNode.Expand();
            // When the root has exactly one child group, that child is expanded too, so its
            // contents are visible at once.
            if (rootNode.Nodes.Count == 1)
            {
                rootNode.Nodes[0].Expand();
            }
            bidBrowser.treeView.SelectedNode = rootNode;
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// Walks groupingFields in order, adding one tree level per field. Under the current parent
        /// it reuses the child whose tag FieldValue equals the row's value for that field, or adds
        /// a new one, and then descends. Fields that are not columns of the data table add no
        /// level. For fields Category and Family and a row with Walls and Basic, the row ends under
        /// Root &gt; Walls &gt; Basic. A null row returns parent untouched.
        /// </summary>
        TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true)
        {
            if (dr != null)
            {
                foreach (string groupField in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(groupField))
                    {
                        // The DataRow indexer returns DBNull.Value for missing data, and its
                        // ToString is empty, so such values get the localized empty caption below.
                        object itemFieldValue = dr[groupField];

                        TreeNode child = null;
                        foreach (TreeNode childChild in parent.Nodes)
                        {
                            TreeViewTag tagChild = childChild.Tag as TreeViewTag;
                            if (tagChild != null
                                && itemFieldValue.Equals(tagChild.FieldValue))
                            {
                                child = childChild;
                                break;
                            }
                        }

                        if (child == null)
                        {
                            TreeViewTag treeViewTag = null;
                            string tagTreeViewNodeText = "";
                            System.Drawing.Color treeViewTextColor =
                                System.Drawing.Color.Black;

                            if (itemFieldValue == null
                                || string.IsNullOrEmpty(itemFieldValue.ToString()))
                            {
                                child = parent.Nodes.Add(
                                    Utilities.Utilities.GetMessageText(
                                    "globalCaptionEmptyPlus")
                                    );
                                treeViewTag = new TreeViewTag(
                                    groupField, itemFieldValue, tagTreeViewNodeText, treeViewTextColor
                                    );
                            }
                            else if (tagTreeViewNodeText != "")
                            {
                                child = parent.Nodes.Add(tagTreeViewNodeText);
                                treeViewTag = new TreeViewTag(
                                    groupField, itemFieldValue, tagTreeViewNodeText, treeViewTextColor
                                    );
                            }
                            else
                            {
                                child = parent.Nodes.Add(itemFieldValue.ToString());
                                treeViewTag = new TreeViewTag(
                                    groupField, itemFieldValue, tagTreeViewNodeText, treeViewTextColor
                                    );
                            }

                            child.Tag = treeViewTag;
                            child.ForeColor = treeViewTextColor;
                        }
                        parent = child;
                    }
                }
                // The final node gets a list even when the row is not added to it, so UpdateTree's
                // grouping leaf always has a map entry.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                if (addToTreeRows)
                    bidBrowser._treeRows[parent].Add(dr);
            }
            return parent;
        }

        /// <summary>
        /// Adds a node for the row's element, labelled with its type name and integer id and tagged
        /// with the row's unique id, registers the row under it and returns it as the new parent.
        /// When the row holds no element info, or reading it throws (as for a null row), the given
        /// parent is returned.
        /// </summary>
        TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                System.Object value = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid];
                ElementInfoCS eici = value as ElementInfoCS;
                if (eici != null && eici.Element != null)
                {

                    string categoryName = "";
                    string familyName = "";
                    string typeName = "";
                    Space space = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(eici.Element
                        , out categoryName, out familyName, out typeName, out space);


                    parent =
                    parent.Nodes.Add(typeName + ";  ID : " + eici.Element.Id.IntegerValue
                    );

                    parent.Tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());

                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }

                    bidBrowser._treeRows[parent].Add(dr);
                }



            }
            catch
            {
            }
            return parent;
        }

        
    }
}
