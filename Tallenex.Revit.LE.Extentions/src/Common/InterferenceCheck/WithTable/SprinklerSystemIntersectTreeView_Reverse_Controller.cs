/*
 * Fills the browser's tree view with a reverse interference view. Each distinct JoinsToElementID
 * in ElementRelations becomes one branch, and the elements related to it hang under that branch.
 * UpdateTree clears the tree and the node-to-rows map _treeRows, then builds each branch with
 * CreateNode (grouping levels) and CreateInsatnceNode (the element itself) before adding one child
 * per related row. _treeRows links every node it creates to the DataRows behind it, so it must be
 * kept in step with treeView.Nodes. All data comes from the bidBrowser field, which must be set
 * before UpdateTree is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tallenex.Revit.LE.Extentions.Common.InterferenceCheck;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using System.Data;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
    class SprinklerSystemIntersectTreeView_Reverse_Controller : Common.Controls.Modify3.Interfaces.ITreeViewController
    {
        /// <summary>
        /// Supplies the tree view, the data tables, the _treeRows map and the lookup helpers this
        /// controller uses.
        /// </summary>
        public Controls.BidBrowserModify2 bidBrowser;



        /// <summary>
        /// Rebuilds the tree from scratch; groupFields gives the grouping columns, in order, placed
        /// above each element node.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();

            // The root is labelled with the project name when it is available and non-empty,
            // otherwise with the localized "document" caption.
            TreeNode nodeDocument;
            if (bidBrowser._uidoc != null &&
                bidBrowser._uidoc.Document != null &&
                bidBrowser._uidoc.Document.ProjectInformation != null &&
                !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                nodeDocument = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                nodeDocument = bidBrowser.treeView.Nodes.Add(Mui.Localization.GetString("globalCaptionDocument"));
            }

            TreeNode currentParent = nodeDocument;

            // An element joined by several relation rows gets only one branch, built the first
            // time its ID is seen.
            HashSet<string> addedIDs = new HashSet<string>(); //contains all uids added to the tree
            // for each interference row: view it as a list of unique IDs and related objects.
            foreach (DataRow dr in bidBrowser.ElementRelations.Rows)
            {
                string uid = dr["JoinsToElementID"].ToString();
                if (!addedIDs.Contains(uid))
                {
                    addedIDs.Add(uid);
                    DataRow drUID = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, uid);

                    // Each branch starts again from the root, so grouping nodes are shared between
                    // branches only through CreateNode's reuse of matching children.
                    currentParent = nodeDocument;
                    List<DataRow> drsElementRelation = bidBrowser.GetRelatedRowsInterferenceReverse(uid, ref bidBrowser._dataTable);
                    
                    // addToTreeRows is false, so the grouping nodes get a _treeRows entry but not
                    // this row; the row is registered on the instance node instead. If drUID is
                    // null, CreateNode returns the root unchanged.
                    currentParent = CreateNode(groupFields, currentParent, drUID, false, uid); // create a node for this UID row
                    // When drUID is null, or the element is missing, this returns its parent
                    // unchanged, so the relatives are attached to the last grouping node or to the
                    // root.
                    currentParent = CreateInsatnceNode(currentParent, drUID); //create a node for its family & type instance


                    //and create a child for each relative
                    if (drsElementRelation != null && drsElementRelation.Count > 0)
                    {
                        foreach (DataRow drElementInfo in drsElementRelation)
                        {
                            TreeNode tn = null;
                            TreeViewTag tnt = null;
                            // Rows without element info, or whose element is gone, fall back to a
                            // node labelled by the unique ID alone.
                            ElementInfoCS eInfos = drElementInfo["AGAElementHid"] as ElementInfoCS;
                            // Example: a related pipe in category Pipes with element id 412 is
                            // shown as "Pipes;  ID : 412".
                            if (eInfos != null && eInfos.Element != null) //create insance nodes of the relatives
                            {
                                string families = "";
                                string types = "";
                                string category = "";
                                Space space = null;

                                ElementInfoCS.GetFamilyAndTypeInfo(eInfos.Element,
                                    ref families,
                                    ref types,
                                    ref category,
                                    ref space);


                                tn = tn = currentParent.Nodes.Add(category + ";  ID : " + eInfos.Element.Id.IntegerValue );

                                tnt = new TreeViewTag(
                                drElementInfo[bidBrowser.UNIQUEID].ToString(),
                                drElementInfo[bidBrowser.UNIQUEID].ToString(),
                                null);
                            }
                            
                            else
                            {
                                tn = currentParent.Nodes.Add(drElementInfo[bidBrowser.UNIQUEID].ToString());
                                tnt = new TreeViewTag(
                                    drElementInfo[bidBrowser.UNIQUEID].ToString(),
                                    drElementInfo[bidBrowser.UNIQUEID].ToString(),
                                    null);
                            }


                            // Every relative node is new, so in practice this adds a fresh
                            // _treeRows entry holding just that relation row.
                            tn.Tag = tnt;
                            if (!bidBrowser._treeRows.ContainsKey(tn))
                            {
                                bidBrowser._treeRows.Add(tn, new List<DataRow>());
                            }
                            bidBrowser._treeRows[tn].Add(drElementInfo);
                        }
                    }
                }
            }
            nodeDocument.Expand();

            // A single top-level child is also expanded, so a one-branch tree opens two levels
            // deep.
            if (nodeDocument.Nodes.Count == 1)
            {
                nodeDocument.Nodes[0].Expand();
            }

            bidBrowser.treeView.SelectedNode = nodeDocument;

            // Clears any sort on the table's default view after the tree is built.
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        /// <summary>
        /// Creates branch on the tree
        /// Creates node with name = value from column groupingFields[0] of dr and attach the node to the parent node
        /// Than creates node with name = value from column groupingFields[1] of dr and attach the node to the created on pevious step node
        /// And so on for all columns from the groupingFields list
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, DataRow dr, bool addToTreeRows = true, string uid = "")
        {
            // With a null row the method adds nothing to the tree or to _treeRows and returns the
            // parent unchanged.
            if (dr != null)
            {
                foreach (string tempField in groupingFields)
                {
                    // Grouping fields that are not columns of _dataTable are skipped without
                    // adding a level.
                    if (bidBrowser._dataTable.Columns.Contains(tempField))
                    {
                        object fieldValue = dr[tempField];

                        //В случае, если дата грид будет обновляться в контексте отношений
                        if (!string.IsNullOrEmpty(uid))
                        {
                            if (tempField.Equals("Space Name") ||
                                tempField.Equals("Space Number") ||
                                tempField.Equals("Room Name") ||
                                tempField.Equals("Room Number"))
                            {
                                var sp = bidBrowser.GetSpatialElementFromReletions(uid);
                                if (sp != null)
                                    fieldValue = sp.Name;
                            }

                        }

                        TreeNode t = null;
                        // Reuses an existing child whose tag holds an equal field value. Example:
                        // with fields Level and Category, two elements on L1 share one L1 node and
                        // split below it only if their categories differ.
                        foreach (TreeNode nextNode in parent.Nodes)
                        {
                            TreeViewTag tvt = nextNode.Tag as TreeViewTag;
                            if (tvt != null)
                            {
                                if (fieldValue.Equals(tvt.FieldValue))
                                {
                                    t = nextNode;
                                    break;
                                }
                            }
                        }

                        if (t == null)
                        {
                            TreeViewTag tvt = null;
                            string displayValue = "";
                            System.Drawing.Color fieldColor = System.Drawing.Color.Black;
                            // An empty or DBNull cell (DBNull gives an empty string) is shown with
                            // the localized empty caption, but the tag keeps the raw value, so
                            // later empty cells still match this node.
                            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                t = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                tvt = new TreeViewTag(tempField, fieldValue, displayValue, fieldColor);
                            }
                            else if (displayValue != "")
                            {
                                t = parent.Nodes.Add(displayValue);
                                tvt = new TreeViewTag(tempField, fieldValue, displayValue, fieldColor);
                            }
                            else
                            {
                                t = parent.Nodes.Add(fieldValue.ToString());
                                tvt = new TreeViewTag(tempField, fieldValue, displayValue, fieldColor);
                            }
                            t.Tag = tvt;
                            t.ForeColor = fieldColor;
                        }
                        parent = t;
                    }
                }
                // The deepest node reached always gets a _treeRows entry, even when the row itself
                // is not added.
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
        /// Adds one node for the row's element, labelled with its category and integer id, tags it
        /// with the row's unique ID and registers the row in _treeRows. Rows without element info,
        /// a missing element or any exception leave the tree as it was, and the given parent is
        /// returned.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, DataRow dr)
        {
            try
            {
                ElementInfoCS eInfos = dr[Tallenex.Revit.LE.Extentions.GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                if (eInfos != null && eInfos.Element != null)
                {
                    string families = "";
                    string types = "";
                    string category = "";
                    Space space = null;

                    ElementInfoCS.GetFamilyAndTypeInfo(eInfos.Element,
                        ref families,
                        ref types,
                        ref category,
                        ref space);

                    parent = parent.Nodes.Add(category + ";  ID : " + eInfos.Element.Id.IntegerValue );

                    parent.Tag = new TreeViewTag(
                        dr[bidBrowser.UNIQUEID].ToString(),
                        dr[bidBrowser.UNIQUEID].ToString(),
                        null);

                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            catch (Exception)
            {
            }


            // Returns the new instance node when one was added, so the caller attaches relatives
            // beneath it.
            return parent;
        }
    }
}
