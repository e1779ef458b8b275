/*
 * Builds the openings tree in a BidBrowser3 from the rows of its data table. It groups rows first
 * by the opening change-type field and then by OpeningUID. The root node shows the project name,
 * or a localized document caption when the name is unavailable. Each row walks down one level per
 * grouping field, and the walk reuses a child whose tag holds an equal value or else adds a new
 * one. Change-type values are captioned and coloured through ElementChangeTypeUtils. The row is
 * then recorded under its final node in bidBrowser._treeRows. bidBrowser must be assigned before
 * UpdateTree is called.
 */
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Controllers
{
    class OpeningsTreeViewController : ITreeViewController
    {
        private List<string> groupingFileds;
        public BidBrowser3 bidBrowser;

        /// <summary>
        /// The groupFields argument is not read. The levels come from groupingFileds, which the
        /// constructor fills, while the optional sort string is built from bidBrowser._groupFields.
        /// </summary>
        public void UpdateTree(List<string> groupFields)
        {
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            // BeginUpdate stops the control from repainting until EndUpdate, so many nodes can be
            // added without a redraw each time.
            bidBrowser.treeView.BeginUpdate();

            TreeNode targetNode = null;
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null
                && bidBrowser._uidoc.Document.ProjectInformation != null
                && !string.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name)) {
                targetNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else {
                targetNode = bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }
            if (bidBrowser.SortTreeView) {
                try {
                    string sortString = DataSetUtilities.GetSortString4DataView(bidBrowser._groupFields);
                    bidBrowser._dataTable.DefaultView.Sort = sortString;
                }
                catch { }
            }
            foreach (DataRowView drv in bidBrowser._dataTable.DefaultView) {
                DataRow rowFromView = drv.Row;
                TreeNode dirNode = targetNode;
                foreach (string str in groupingFileds.ToArray()) {
                    // A grouping column missing from the table is skipped, so its rows stay at the
                    // parent level instead of getting a node.
                    if (bidBrowser._dataTable.Columns.Contains(str)) {
                        object fieldValue = rowFromView[str];
                        TreeNode categoryTreeNode = null;
                        foreach (TreeNode node in dirNode.Nodes) {
                            TreeViewTag currentTag = node.Tag as TreeViewTag;
                            // DataRow returns DBNull for empty cells, and all DBNull values are
                            // equal, so rows with an empty value share one node.
                            if (fieldValue.Equals(currentTag.FieldValue)) {
                                string captionName = "";
                                // An existing change-type node only gets its tag caption
                                // refreshed. Its displayed text is left unchanged.
                                if (rowFromView[str] is ElementChangeType) {
                                    captionName = ElementChangeTypeUtils.GetName((ElementChangeType)rowFromView[str]);
                                    currentTag.Caption = captionName;
                                    node.Tag = currentTag;
                                }
                                categoryTreeNode = node;
                                break;
                            }
                        }
                        if (categoryTreeNode == null) {
                            string captionName = "";
                            Color nodeColor = System.Drawing.Color.Black;
                            try {
                                // The cast throws for values that are not ElementChangeType, such
                                // as the OpeningUID level. The empty catch then leaves an empty
                                // caption and black text, so the raw value is shown.
                                ElementChangeType classType = (ElementChangeType)rowFromView[str];
                                captionName = ElementChangeTypeUtils.GetName(classType);
                                nodeColor = ElementChangeTypeUtils.GetColor(classType);
                            }
                            catch { }
                            // A DBNull cell has an empty ToString, so it gets the localized
                            // empty-value placeholder caption.
                            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString())) {
                                categoryTreeNode = dirNode.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else {
                                if (captionName != "")
                                    categoryTreeNode = dirNode.Nodes.Add(captionName);
                                else
                                    categoryTreeNode = dirNode.Nodes.Add(fieldValue.ToString());
                            }
                            categoryTreeNode.Tag = new TreeViewTag(str, fieldValue, captionName, nodeColor);
                            categoryTreeNode.ForeColor = nodeColor;
                        }
                        dirNode = categoryTreeNode;
                    }
                }
                // _treeRows maps each leaf node to all of its rows. For example, two rows with the
                // same change type and OpeningUID end up in one list under a single node.
                if (!bidBrowser._treeRows.ContainsKey(dirNode)) {
                    bidBrowser._treeRows.Add(dirNode, new List<DataRow>());
                }
                bidBrowser._treeRows[dirNode].Add(rowFromView);
            }
            bidBrowser.treeView.EndUpdate();
            targetNode.Expand();
            bidBrowser.treeView.SelectedNode = targetNode;
            // The sort is cleared again so that the view goes back to the table's natural row
            // order once the tree is built.
            if (bidBrowser.SortTreeView) {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        public OpeningsTreeViewController()
        {
            List<string> list = new List<string>();
            list.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            list.Add("OpeningUID");
            groupingFileds = list;
        }
    }
}
