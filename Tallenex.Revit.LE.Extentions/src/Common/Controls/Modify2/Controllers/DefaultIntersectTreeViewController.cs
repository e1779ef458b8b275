/*
 * Rebuilds the bid browser's tree view from its element relation table. The root is the project
 * name or a localized document caption. For each relation row, UpdateTree finds the matching data
 * row and walks or creates one grouping node per group field through CreateNode. It then adds a
 * node for the row's hosted element through CreateInsatnceNode, and a child under that for every
 * related row. All three methods fill the browser's _treeRows map, which ties each tree node to
 * the data rows it stands for and is cleared at the start of each rebuild.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    class DefaultIntersectTreeViewController: Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces.ITreeViewController
    {
        /// <summary>
        /// Browser whose tree view, tables and _treeRows this controller reads and fills; it must
        /// be assigned before UpdateTree runs, since every method dereferences it.
        /// </summary>
        public BidBrowserModify2 bidBrowser;

        /// <summary>
        /// Grouping fields apply in list order, so the first field gives the top level under the
        /// root; names that are not columns of the browser's data table are skipped by CreateNode.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            bidBrowser.treeView.BeginUpdate();
            TreeNode parent = null;

            // The project name is used only when the document, its project information and a
            // non-empty name all exist.
            if ((bidBrowser._uidoc != null) && (bidBrowser._uidoc.Document!=null) && (bidBrowser._uidoc.Document.ProjectInformation != null) && (!System.String.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name)))
            {
                parent = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                parent = bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }

            TreeNode root = parent;

            foreach (System.Data.DataRow elementDataRow in bidBrowser.ElementRelations.Rows)
			{

                string elementID = elementDataRow["ElementID"].ToString();

                System.Data.DataRow dataTableNewDR = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, elementID);
				parent = root;

                List<System.Data.DataRow> rows = bidBrowser.GetRelatedRows(elementID, bidBrowser._dataTable);
				// Passing false gives the grouping leaf a _treeRows key without adding this row to
				// it, because the row is recorded on the element node instead. If no data row
				// matched, CreateNode returns the root unchanged and the element step fails inside
				// its catch, so related rows attach straight to the root.
				parent = CreateNode(groupFields, parent, dataTableNewDR, false);
                // When the row has no element, parent stays the grouping leaf and the related rows
                // become its children.
                parent = CreateInsatnceNode(parent, dataTableNewDR);

				if (rows != null && rows.Count > 0)
				{
					foreach (System.Data.DataRow dr in rows)
					{
						TreeNode cNode = null;
                        TreeViewTag list = null;

                        // Rows without an element info object, or whose element is gone, fall back to
                        // their unique id as the label.
                        ElementInfoCS hosted = dr["AGAElementHid"] as ElementInfoCS;

                        if (hosted != null && hosted.Element != null)
                        {
                            string family       = "";
                            string type         = "";
                            string instanceName = "";
                            Space  space        = null;
                            ElementInfoCS.GetFamilyAndTypeInfo(hosted.Element, ref family, ref type, ref instanceName, ref space);

                            // Label example: an instance named "Head A" with id 1234 reads "Head
                            // A;  ID : 1234".
                            cNode = parent.Nodes.Add(instanceName + ";  ID : " + hosted.Element.Id.IntegerValue);

                            list = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString(), null);
                        }
                        else
                        {
                            cNode = parent.Nodes.Add(dr[bidBrowser.UNIQUEID].ToString());
                            list = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString(), null);
                        }

						cNode.Tag = list;
						if (!bidBrowser._treeRows.ContainsKey(cNode))
						{
							bidBrowser._treeRows.Add(cNode, new List<System.Data.DataRow>());
						}
						bidBrowser._treeRows[cNode].Add(dr);
					}
				}
			}

            bidBrowser.treeView.EndUpdate();
            root.Expand();
			
            // With a single top-level group, that group is opened too, one level deep.
            if (root.Nodes.Count == 1) 
            {
                root.Nodes[0].Expand();
            }

            bidBrowser.treeView.SelectedNode = root;

			if (bidBrowser.SortTreeView)
			{
				// When SortTreeView is set, the data table's default view sort expression is reset
				// to empty after the rebuild.
				bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }
        /// <summary>
        /// Returns the deepest node for the row: for each grouping column it reuses a child of
        /// parent whose tag holds an equal field value, or adds one, then descends. Example with
        /// fields Level and System: a row L1/S2 yields root, "L1", "S2"; a later row L1/S3 reuses
        /// "L1" and adds "S3". With a null row, parent comes back unchanged and nothing is
        /// recorded.
        /// </summary>
        private TreeNode CreateNode(List<string> groupingFields, TreeNode parent, System.Data.DataRow dr, bool addToTreeRows = true)
        {
            if (dr != null)
            {
                foreach (string fieldName in groupingFields)
                {
                    if (bidBrowser._dataTable.Columns.Contains(fieldName))
                    {
                        object fieldValue = dr[fieldName];
                        TreeNode cNode = null;
                        foreach (TreeNode node in parent.Nodes)
                        {
                            TreeViewTag list = node.Tag as TreeViewTag;
                            // Equals on the boxed value is type-aware, so an int 1 does not match
                            // a string "1".
                            if (list != null && fieldValue.Equals(list.FieldValue))
                            {
                                cNode = node;
                                break;
                            }
                        }
                        if (cNode == null)
                        {
                            TreeViewTag list = null;
                            string Title = "";
                            System.Drawing.Color c = System.Drawing.Color.Black;
                            // Null or blank values, including database nulls whose text is empty,
                            // are labelled with the "globalCaptionEmptyPlus" message text.
                            if ((fieldValue == null) || (string.IsNullOrEmpty(fieldValue.ToString())))
                            {
                                cNode = parent.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                list = new TreeViewTag(fieldName, fieldValue, Title, c);
                            }
                            else if (Title != "")
                            {
                                cNode = parent.Nodes.Add(Title);
                                list = new TreeViewTag(fieldName, fieldValue, Title, c);
                            }
                            else
                            {
                                cNode = parent.Nodes.Add(fieldValue.ToString());
                                list = new TreeViewTag(fieldName, fieldValue, Title, c);
                            }
                            cNode.Tag = list;
                            cNode.ForeColor = c;
                        }
                        parent = cNode;
                    }
                }
                // The leaf always gets a _treeRows key, even when the row itself is not added to
                // it.
                if (!bidBrowser._treeRows.ContainsKey(parent))
                {
                    bidBrowser._treeRows.Add(parent, new List<System.Data.DataRow>());
                }
                if (addToTreeRows)
                {
                    bidBrowser._treeRows[parent].Add(dr);
                }
            }
            return parent;
        }


        /// <summary>
        /// Adds a node for the row's hosted element under parent, labelled with instance name and
        /// integer id, and tagged by unique id. It records the row for that node in _treeRows and
        /// returns the node, while without an element parent is returned as passed. Exceptions are
        /// swallowed and the return is whatever parent held at that point, so a failure after the
        /// node was added still returns the new node.
        /// </summary>
        private TreeNode CreateInsatnceNode(TreeNode parent, System.Data.DataRow dr)
        {
            try
            {
                ElementInfoCS hosted = dr[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;

                if (hosted != null && hosted.Element !=null)
                {
                    string family = "";
                    string type = "";
                    string instanceName = "";
                    Space space = null;
                    ElementInfoCS.GetFamilyAndTypeInfo(hosted.Element, ref family, ref type, ref instanceName, ref space);

                    parent = parent.Nodes.Add(instanceName + ";  ID : " + hosted.Element.Id.IntegerValue);

                    parent.Tag = new TreeViewTag(dr[bidBrowser.UNIQUEID].ToString(), dr[bidBrowser.UNIQUEID].ToString(), null);
                    if (!bidBrowser._treeRows.ContainsKey(parent))
                    {
                        bidBrowser._treeRows.Add(parent, new List<System.Data.DataRow>());
                    }
                    bidBrowser._treeRows[parent].Add(dr);

                }
            }
            catch { }            

            return parent;
        }
    }
}
