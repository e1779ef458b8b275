/*
 * Fills the browser's tree from its relations table. Each distinct element in the ElementID column
 * that has a data row gets a node under the branches of its grouping values. The rows
 * GetRelatedRowsInterference returns for that element become its children. Every node added here
 * maps to its one row in the browser's _treeRows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
    /// <summary>
    /// Builds the interference tree: under the grouping branches, one node per element that meets
    /// others (the relations' ElementID), with the elements it meets beneath it.
    /// </summary>
    public class SprinklerSystemIntersectTreeViewController : Common.Controls.Modify3.Interfaces.ITreeViewController
    {
        public BidBrowserModify2 bidBrowser;

        public void UpdateTree(List<string> groupFields)
        {
            // The node-to-rows map is cleared together with the nodes, because every node is built
            // again.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            string projectName = bidBrowser._uidoc?.Document?.ProjectInformation?.Name;
            // When the project has no name, the root shows the localized document caption.
            TreeNode root = bidBrowser.treeView.Nodes.Add(string.IsNullOrEmpty(projectName) ? Mui.Localization.GetString("globalCaptionDocument") : projectName);
            foreach (string uid in bidBrowser.ElementRelations.Rows.Cast<DataRow>().Select(r => r["ElementID"].ToString()).Distinct())
            {
                DataRow row = bidBrowser.GetDataRowUniqueID(bidBrowser._dataTable, uid);
                if (row == null)
                    continue;
                TreeNode node = AddRowNode(AddGroupNodes(root, groupFields, row), row, uid);
                foreach (DataRow related in bidBrowser.GetRelatedRowsInterference(uid, ref bidBrowser._dataTable))
                    AddRowNode(node, related, related[bidBrowser.UNIQUEID].ToString());
            }
            root.Expand();
            // Selecting the root ends the build with the whole tree chosen.
            bidBrowser.treeView.SelectedNode = root;
        }

        private TreeNode AddGroupNodes(TreeNode parent, List<string> groupFields, DataRow row)
        {
            // Grouping fields that are not columns of the data table are skipped.
            foreach (string field in groupFields.Where(f => bidBrowser._dataTable.Columns.Contains(f)))
            {
                object value = row[field];
                // An existing branch is reused when its tag holds the same value. For example,
                // when grouping by Level and then System, two rows on "L1" share one "L1" branch
                // and split only below it.
                TreeNode node = parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Tag is TreeViewTag && value.Equals(((TreeViewTag)n.Tag).FieldValue));
                if (node == null)
                {
                    // DBNull turns into an empty string, so rows with missing values share the
                    // branch with the empty caption.
                    string text = value == null || value.ToString() == "" ? Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus") : value.ToString();
                    node = parent.Nodes.Add(text);
                    node.Tag = new TreeViewTag(field, value);
                }
                parent = node;
            }
            return parent;
        }

        private TreeNode AddRowNode(TreeNode parent, DataRow row, string uid)
        {
            ElementInfoCS info = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
            // The node shows the element's category and id when the row carries an element;
            // otherwise it shows the unique id.
            TreeNode node = parent.Nodes.Add(info != null && info.Element != null ? info.Element.Category?.Name + ";  ID : " + info.Element.Id.IntegerValue : uid);
            node.Tag = new TreeViewTag(uid, uid, null);
            // The rows shown for this node are just this one row.
            bidBrowser._treeRows[node] = new List<DataRow> { row };
            return node;
        }
    }
}
