/*
 * Fills the browser's tree view by grouping the rows of its data table, first by opening change
 * type and then by opening UID. UpdateTree clears the tree and the node-to-rows map, then adds a
 * root node. For each row in the table's default view, it walks down one level per grouping field,
 * reusing a child whose tag holds the same value or creating a new one. Each row is added to
 * bidBrowser._treeRows under the node where its walk ends. The bidBrowser field must be assigned
 * before UpdateTree is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Autodesk.Revit.UI;

using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.Openings;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LorroZo.Utilities.Images;





namespace Tallenex.Revit.LorroZo.Common.Controls.Modify3.Controllers
{

    class OpeningsTreeViewController : ITreeViewController
    {
        private List<String> groupingFileds;
        public BidBrowser3 bidBrowser;


        #region ITreeViewController Members

        public void UpdateTree(List<String> groupFields)
        {
            // Both the map and the nodes are cleared, so rows from an earlier build are not
            // attached to discarded nodes.
            bidBrowser._treeRows.Clear();
            bidBrowser.treeView.Nodes.Clear();
            bidBrowser.treeView.BeginUpdate();
            TreeNode superNode = null;
            // The root is labelled with the project name when one is available, and otherwise with
            // the localized document caption.
            if (bidBrowser._uidoc != null && bidBrowser._uidoc.Document != null
                && bidBrowser._uidoc.Document.ProjectInformation != null
                && !String.IsNullOrEmpty(bidBrowser._uidoc.Document.ProjectInformation.Name))
            {
                superNode = bidBrowser.treeView.Nodes.Add(bidBrowser._uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                superNode = bidBrowser.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }
            #region Сортировка автоматом
            // Sorting is optional and uses bidBrowser._groupFields. If building or applying the
            // sort string fails, rows keep their current order. The sort is cleared again after
            // the tree is built.
            if (bidBrowser.SortTreeView)
            {
                string sortstring;
                try
                {
                    sortstring = DataSetUtilities.GetSortString4DataView(bidBrowser._groupFields);
                    bidBrowser._dataTable.DefaultView.Sort = sortstring;
                }
                catch
                {
                }
            }
            #endregion

            foreach (System.Data.DataRowView dataRowV in bidBrowser._dataTable.DefaultView)
            {
                DataRow row = dataRowV.Row;
                TreeNode currentNode = superNode;

                // The levels come from groupingFileds, which the constructor sets. A field missing
                // from the table is skipped, so the row stays at the current level.
                foreach (string fieldName in groupingFileds)
                {
                    if (bidBrowser._dataTable.Columns.Contains(fieldName))
                    {
                        object val = row[fieldName];
                        // Get the node at the current tree level representing val.
                        TreeNode existingNode = null;

                        foreach (TreeNode nextNode in currentNode.Nodes)
                        {
                            TreeViewTag nextNodeTag = nextNode.Tag as TreeViewTag;
                            // Values are compared with Equals, so rows with equal values share one
                            // node, and rows holding DBNull at a level also share one node.
                            if (val.Equals(nextNodeTag.FieldValue))
                            {
                                string updateCaption = "";
                                // When a matching node's value is a change type, its tag caption
                                // is refreshed from ElementChangeTypeUtils, but the node text
                                // stays the same.
                                if (row[fieldName] is ElementChangeType)
                                {
                                    updateCaption = ElementChangeTypeUtils.GetName((ElementChangeType)row[fieldName]);
                                    nextNodeTag.Caption = updateCaption;
                                    nextNode.Tag = nextNodeTag;
                                }
                                existingNode = nextNode;
                                break;
                            }
                        }
                        // Add a new node if needed.
                        if (existingNode == null)
                        {
                            string cap = "";
                            Color color = Color.Black;
                            try
                            {
                                // The cast throws when the value is not an ElementChangeType, for
                                // example a UID string. The catch then leaves the caption empty
                                // and the colour black, so the raw value becomes the node text.
                                ElementChangeType changeType = (ElementChangeType)row[fieldName];
                                cap = ElementChangeTypeUtils.GetName(changeType);
                                color = ElementChangeTypeUtils.GetColor(changeType);
                            }
                            catch
                            {
                            }


                            // An empty value gets the localized empty caption as its text. Its tag
                            // still stores the real value, so later rows with the same value find
                            // this node.
                            if (val == null || String.IsNullOrEmpty(val.ToString()))
                            {
                                existingNode = currentNode.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else
                            {

                                if (cap != "")
                                {
                                    existingNode = currentNode.Nodes.Add(cap);
                                }
                                else
                                {
                                    existingNode = currentNode.Nodes.Add(val.ToString());
                                }
                            }
                            existingNode.Tag = new TreeViewTag(fieldName, val, cap, color);
                            existingNode.ForeColor = color;
                        }
                        currentNode = existingNode;


                    }

                }

                // For example, two rows with change type A and UID "u1" both end at the u1 node
                // under A, so that node's list holds both rows. A row whose grouping columns are
                // all absent lands on the root.
                if (!bidBrowser._treeRows.ContainsKey(currentNode))
                {
                    bidBrowser._treeRows.Add(currentNode, new List<System.Data.DataRow>());
                }
                bidBrowser._treeRows[currentNode].Add(row);
            }
            // EndUpdate ends the batched redraw that BeginUpdate started, so the tree repaints
            // once after all nodes are added.
            bidBrowser.treeView.EndUpdate();
            superNode.Expand();
            bidBrowser.treeView.SelectedNode = superNode;
            if (bidBrowser.SortTreeView)
            {
                bidBrowser._dataTable.DefaultView.Sort = "";
            }
        }

        public OpeningsTreeViewController()
        {
            List<string> grouping = new List<string>();
            // The order of this list sets the tree's levels: change type nodes sit directly under
            // the root, and UID nodes sit beneath them.
            grouping.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            grouping.Add(GlobalParametersOpenings.OpeningUIDParamName);


            groupingFileds = grouping;
        }
        #endregion


    }
}
