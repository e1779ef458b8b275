/*
 * Builds the tree view of a BidBrowserModify2 for a reverse interference check. Each host element
 * named in the browser's ElementRelations table gets one branch. The branch is made of
 * grouping-field nodes, then a node for the host instance, then one leaf per row returned by
 * GetRelatedRowsInterferenceReverse. Nodes are mapped to their data rows in the browser's
 * _treeRows. The browser field must be set before UpdateTree is called.
 */
namespace Tallenex.Revit.LorroZo.Common.InterferenceCheck.WithTable
{
    // Controls.Modify3.Classes.TreeViewTag
    using Tallenex.Gui.Utils.DataGridViewHelpers;
    using Tallenex.Mui;
    using Tallenex.Revit.LorroZo.BID;
    using Tallenex.Revit.LorroZo.Common.Controls;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
    using Tallenex.Revit.LorroZo.Common.Openings;
    using Tallenex.Revit.LorroZo.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using UnitUtils = Tallenex.Revit.LorroZo.Utilities.UnitUtils;
    using Visibility = Autodesk.Revit.DB.Visibility;

    internal class SprinklerSystemIntersectTreeView_Reverse_Controller : ITreeViewController
    {
        /// <summary>
        /// Must be assigned before UpdateTree runs; every method reads and writes its data table,
        /// tree and node-to-rows map.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        public void UpdateTree(List<string> groupFields)
        {

            // The node-to-rows map is cleared together with the nodes, because its keys are the
            // old nodes.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();

            TreeNode mainNode = null;

            // The root shows the project name when the document and its project information exist
            // and the name is not empty; otherwise it shows a localized document caption.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null
                && bidBrowser._uidoc.Document.ProjectInformation != null
                && !String.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                mainNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                mainNode = bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }


            TreeNode parent = mainNode;
            // Tracks host unique ids already drawn, so a host that appears in several relation
            // rows gets only one branch.
            HashSet<string> uidSet = new HashSet<string>();

            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {

                var hostUs1 = dr["JoinsToElementID"].ToString();

                if (!uidSet.Contains(hostUs1))
                {
                    uidSet.Add(hostUs1);

                    var relRow = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, hostUs1);
                    // Each branch starts again from the root.
                    parent = mainNode;

                    List<DataRow> hostInfoList1 = bidBrowser.GetRelatedRowsInterferenceReverse(hostUs1, ref bidBrowser._dataTable);  // OpeningRows


                    // The host row places the branch but is not added to the grouping node's rows,
                    // because addToTreeRows is false. If no host row is returned, CreateNode gives
                    // back the root and CreateInsatnceNode fails inside its catch, so the leaves
                    // hang directly under the root.
                    parent = CreateNode(groupFields, parent, relRow, false, hostUs1);

                    parent = CreateInsatnceNode(parent, relRow);


                    if (hostInfoList1 != null && hostInfoList1.Count > 0)
                    {
                        foreach (DataRow openingRow in hostInfoList1)
                        {
                            TreeNode childNd = null;
                            TreeViewTag tag = null;
                            // When the row has no ElementInfoCS, or its element is null, the leaf
                            // falls back to showing the unique id as its text.
                            var eleid = openingRow["AGAElementHid"] as ElementInfoCS;
                            if (eleid != null && eleid.Element != null)
                            {
                                var fullFamilyName = "";
                                var familyName = "";
                                var typeName = "";
                                Space fromroom = null;

                                ElementInfoCS.GetFamilyAndTypeInfo(eleid.Element, ref fullFamilyName, ref familyName, ref typeName, ref fromroom);

                                // Leaf text is the type name followed by the integer element id,
                                // for example "Pipe Type;  ID : 4521".
                                childNd = parent.Nodes.Add(typeName + ";  ID : " + eleid.Element.Id.IntegerValue);
                                tag = new TreeViewTag(openingRow[bidBrowser.UNIQUEID].ToString(), openingRow[bidBrowser.UNIQUEID].ToString());
                            }
                            else
                            {
                                childNd = parent.Nodes.Add(openingRow[bidBrowser.UNIQUEID].ToString());
                                tag = new TreeViewTag(openingRow[bidBrowser.UNIQUEID].ToString(), openingRow[bidBrowser.UNIQUEID].ToString());
                            }
                            childNd.Tag = tag;

                            // Each leaf row is recorded under its own new node.
                            if (!bidBrowser._treeRows.ContainsKey(childNd))
                            {
                                bidBrowser._treeRows.Add(childNd, new List<DataRow>());
                            }
                            bidBrowser._treeRows[childNd].Add(openingRow);

                        }
                    }

                }

            }

            // The root is expanded; a single top-level branch is also expanded so its contents
            // show at once.
            mainNode.Expand();
            if (mainNode.Nodes.Count == 1)
            {
                mainNode.Nodes[0].Expand();
            }
            bidBrowser.treeView.SelectedNode = mainNode;

            // With tree sorting on, any sort on the data table's default view is cleared.
            if (bidBrowser.SortTreeView)
                bidBrowser._dataTable.DefaultView.Sort = "";

        }


        /// <summary>
        /// Walks the grouping fields that exist in the data table and descends one level per field.
        /// At each level it reuses a child whose tag value equals the row's value, or adds a new
        /// one; fields the table lacks are skipped. Returns the deepest node reached. When dr is
        /// null it returns the given parent and makes no map entry.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true, string uid = "")
        {
            if (dr != null)
            {
                foreach (string fld in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(fld))
                    {
                        object value = dr[fld];
                        if (!String.IsNullOrEmpty(uid))
                        {
                            // When a host id is given, the four space and room fields take the
                            // Name of the spatial element found from the relations, when one is
                            // found, instead of the row's value.
                            if (fld.Equals("Space Name") ||
                                fld.Equals("Space Number") ||
                                fld.Equals("Room Name") ||
                                fld.Equals("Room Number"))
                            {
                                var space1 = bidBrowser.GetSpatialElementFromReletions(uid);
                                if (space1 != null)
                                    value = space1.Name;

                            }
                        }
                        TreeNode existingNode = null;

                        // Matching compares only the tag's FieldValue, not the field name, among
                        // this parent's children.
                        foreach (TreeNode childNode in parent.Nodes)
                        {
                            var tag = (childNode.Tag as TreeViewTag);
                            if (tag != null && value.Equals(tag.FieldValue))
                            {
                                existingNode = childNode;
                                break;
                            }
                        }

                        if (existingNode == null)
                        {
                            TreeViewTag tag = null;
                            String fldFotNode = "";
                            Color foreColor = Color.Black;
                            // An empty value gets the localized empty caption as its text, while
                            // the tag keeps the raw value, so later rows with the same empty value
                            // reuse this node.
                            if (value == null || String.IsNullOrEmpty(value.ToString()))
                            {
                                existingNode = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tag = new TreeViewTag(fld, value, fldFotNode, foreColor);
                            }
                            else if (fldFotNode != "")
                            {
                                existingNode = parent.Nodes.Add(fldFotNode);
                                tag = new TreeViewTag(fld, value, fldFotNode, foreColor);
                            }
                            else
                            {
                                existingNode = parent.Nodes.Add(value.ToString());
                                tag = new TreeViewTag(fld, value, fldFotNode, foreColor);
                            }
                            existingNode.Tag = tag;
                            existingNode.ForeColor = foreColor;
                        }

                        parent = existingNode;
                    }

                }

                // The deepest node always gets a map entry, even when the row itself is not added.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<DataRow>());
                }
                if (addToTreeRows)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }

        /// <summary>
        /// Adds a child showing the row's element type name and id, tags it with the row's unique
        /// id as both field and value, and records the row under it. Returns the new node, or the
        /// given parent when the row has no usable element or any step throws.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                var eleid = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (eleid != null && eleid.Element != null)
                {
                    var fullFamilyName = "";
                    var familyName = "";
                    var typeName = "";
                    Space fromroom = null;

                    ElementInfoCS.GetFamilyAndTypeInfo(eleid.Element, ref fullFamilyName, ref familyName, ref typeName, ref fromroom);

                    parent = parent.Nodes.Add(typeName + ";  ID : " + eleid.Element.Id.IntegerValue);
                    parent.Tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString());
                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch { }
            return parent;

        }
    }


}
