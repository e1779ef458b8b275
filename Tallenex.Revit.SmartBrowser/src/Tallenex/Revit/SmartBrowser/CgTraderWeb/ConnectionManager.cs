/*
 * Builds a "CGTRADER Families" branch for a WinForms tree view from a list of families. Each
 * family is placed under a path of nodes taken from the selected tree configuration fields.
 * UpdateTreeWithWeb sorts the family list in place by folder path and builds the branch in a
 * scratch TreeView. It then copies the branch into the target tree through
 * CommonFunctions.DublicateNode, which also rebuilds the static node-to-families map.
 * SearchForNode reports its match through the shared static _parentNode, so each caller resets it
 * to null before searching. The connection and data-table members only return constant results or
 * the dt field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using LoadFamily.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.CgTraderWeb
{
    class ConnectionManager
    {
        /// <summary>
        /// Maps each leaf node of the CGTRADER branch to the families placed under it; after
        /// UpdateTreeWithWeb it is keyed by the copied nodes in the target tree view, not by the
        /// scratch tree's nodes.
        /// </summary>
        public static Dictionary<TreeNode, List<oFamily>> _treeFamiliesWeb = new Dictionary<TreeNode, List<oFamily>>();
        public Families _families = new Families();
        private DataTable dt;
        /// <summary>
        /// Result slot for SearchForNode; null means no matching child was found.
        /// </summary>
        private static TreeNode _parentNode = null;
        internal ConnectionManager() { }

        internal bool ConnectToDataBase()
        {
            return false;
        }

        internal bool DisconectFromDataBase()
        {
            return false;
        }

        internal DataTable GetFamiliesFromDataBase()
        {
            return dt;
        }

        internal DataTable GetFamiliesDataTable()
        {
            return null;
        }

        internal void FillFamiliesDataFromDataTable(DataTable dataTable)
        { }

        private List<oType> RetrieveTypesFromHtmlTable(string familyDescription)
        {
            return new List<oType>();
        }

        /// <summary>
        /// Fill the tree view with the familier from cgtrader website
        /// </summary>
        /// <param name="families"></param>
        /// <param name="treeViewFamilies"></param>
        /// <param name="_cofiguration"></param>
        /// <returns></returns>
        internal static TreeNode UpdateTreeWithWeb(Families families, TreeView treeViewFamilies, Tallenex.Revit.SmartBrowser.XMLDataClases.TreeConfigurationSettings _cofiguration)
        {
            // Counts how many segments of the current family's folder path have been used; it is
            // reset for each family.
            int folderConfIndex = 0;
            TreeNode firstNode = null;
            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                if (families != null && families.OFamily.Count > 0)
                {
                    // Ordering by folder path and rewriting the same list means the caller's
                    // Families object comes back sorted.
                    var ordered = families.OFamily.OrderBy(kv => kv.oFolderParentName).ToList();
                    if (ordered != null)
                    {
                        families.OFamily.Clear();
                        foreach (var o in ordered)
                        {
                            families.OFamily.Add(o);
                        }
                    }
                }

                if (families != null && families.OFamily.Count > 0)
                {
                    // The map is rebuilt from scratch on every call, so nodes from an earlier
                    // build no longer resolve to families.
                    if (_treeFamiliesWeb == null)
                        _treeFamiliesWeb = new Dictionary<TreeNode, List<oFamily>>();
                    else
                        _treeFamiliesWeb.Clear();
                    treeViewFamilies.BeginUpdate();
                    // Nodes are built in a separate TreeView so the target control is not touched
                    // until the branch is complete.
                    TreeView tvWeb = new TreeView();
                    firstNode = tvWeb.Nodes.Add("CGTRADER Families");
                    var familiesCount = families.OFamily.Count;
                    for (int r = 0; r < familiesCount; r++)
                    {
                        oFamily fam = families.OFamily[r];
                        TreeNode tn = firstNode;
                        int size = 0;
                        folderConfIndex = 0;
                        // Each selected configuration field adds one level below the current node
                        // tn, in configuration order; unselected fields add no level.
                        for (int j = 0; j < _cofiguration.TreeConfigurationFields.Count; j++)
                        {
                            if (_cofiguration.TreeConfigurationFields[j].FilterFieldSelected)
                            {
                                TreeNode findedTn = null;
                                var dataFromFamily = Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.GetValueByFilterName(_cofiguration.TreeConfigurationFields[j].MlCode, fam);
                                // A folder field expands into one level per path segment. For
                                // "A\B\C", size is 3: the first pass takes "A", folderConfIndex
                                // becomes 1 and j-- repeats the same field; then "B", then "C",
                                // after which folderConfIndex equals size and the loop moves on.
                                if (_cofiguration.TreeConfigurationFields[j].MlCode.Equals("mlFolder"))
                                {
                                    var folders = fam.oFolderParentName.Split('\\');
                                    size = folders.Length;
                                    dataFromFamily = folders[folderConfIndex];
                                    folderConfIndex++;
                                }
                                // The reset is required because SearchForNode only writes on a
                                // match; a stale value would reuse the node found at the previous
                                // level.
                                _parentNode = null;
                                // Only the direct children of tn are searched, matching both text
                                // and tag. The last matching child wins.
                                SearchForNode(dataFromFamily, _cofiguration.TreeConfigurationFields[j].MlCode, tn);
                                if (_parentNode != null)
                                    findedTn = _parentNode;
                                if (findedTn == null)
                                {
                                    // Families with no value for this field are gathered under a
                                    // shared "<Empty>" child instead of a blank node.
                                    if (dataFromFamily == null || string.IsNullOrEmpty(dataFromFamily.ToString()))
                                    {
                                        _parentNode = null;
                                        SearchForNode("<Empty>", _cofiguration.TreeConfigurationFields[j].MlCode, tn);
                                        if (_parentNode == null)
                                            findedTn = tn.Nodes.Add("<Empty>");
                                        else
                                            findedTn = _parentNode;
                                    }
                                    else
                                    {
                                        findedTn = tn.Nodes.Add(dataFromFamily.ToString());
                                    }
                                    // The tag records which field produced the node; SearchForNode
                                    // matches on it, so equal text from different fields stays in
                                    // separate nodes, and SetImages picks the icon from it.
                                    findedTn.Tag = _cofiguration.TreeConfigurationFields[j].MlCode;
                                }
                                tn = findedTn;
                                if (_cofiguration.TreeConfigurationFields[j].MlCode.Equals("mlFolder") && folderConfIndex < size)
                                {
                                    j--;
                                }
                            }
                        }
                        // The family is attached to the deepest node reached; with no selected
                        // fields that is the root node.
                        if (!_treeFamiliesWeb.ContainsKey(tn))
                            _treeFamiliesWeb.Add(tn, new List<oFamily>());
                        _treeFamiliesWeb[tn].Add(fam);
                    }
                    if (tvWeb != null && tvWeb.Nodes != null && tvWeb.Nodes.Count > 0)
                    {
                        // Sorting orders the children alphabetically by text before the copy.
                        tvWeb.Sort();
                        Dictionary<TreeNode, List<oFamily>> NewData = new Dictionary<TreeNode, List<oFamily>>();
                        // DublicateNode returns a copy of the root and fills NewData with the
                        // families keyed by the copied nodes; NewData replaces the map only when a
                        // copy is returned.
                        var rootNodeDublicate = Tallenex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.DublicateNode(tvWeb.Nodes[0], _treeFamiliesWeb, ref NewData);//Use this only if there have data and only when load web library files
                        if (rootNodeDublicate != null)
                        {
                            treeViewFamilies.Nodes.Add(rootNodeDublicate);
                            _treeFamiliesWeb = NewData;
                        }
                        tvWeb.Dispose();
                    }
                    treeViewFamilies.EndUpdate();
                    // The copied root is found again by its text so it can be expanded and given
                    // icons; firstNode is replaced with it when found.
                    if (treeViewFamilies.Nodes != null && treeViewFamilies.Nodes.Count > 0)
                    {
                        foreach (TreeNode tv in treeViewFamilies.Nodes)
                        {
                            if (tv.Text == "CGTRADER Families")
                            {
                                tv.Expand();
                                firstNode = tv;
                                SetImages(firstNode);
                                break;
                            }
                        }
                    }
                }
            }
            // Null when families is null or empty.
            return firstNode;
        }

        /// <summary>
        /// Search for the node in the tree view
        /// </summary>
        /// <param name="value"></param>
        /// <param name="mlCode"></param>
        /// <param name="node"></param>
        private static void SearchForNode(object value, string mlCode, TreeNode node)
        {
            // A match needs value.Equals on the node text and an equal tag string; a null value
            // never matches.
            foreach (TreeNode treenode in node.Nodes)
            {
                if (value != null && value.Equals(treenode.Text) && mlCode.Equals(treenode.Tag))
                    _parentNode = treenode;
            }
        }

        /// <summary>
        /// Set icons to the nodes in the tree view
        /// </summary>
        /// <param name="rootNode"></param>
        private static void SetImages(TreeNode rootNode)
        {
            // Children are handled first, then the node itself.
            foreach (TreeNode node in rootNode.Nodes)
            {
                SetImages(node);
            }
            // The untagged root and folder levels get image 0; nodes from any other field get
            // image 1.
            if (rootNode.Tag == null || (rootNode.Tag != null && rootNode.Tag.ToString().Equals("mlFolder")))
            {
                rootNode.ImageIndex = 0;
                return;
            }
            if (rootNode.Tag != null && !rootNode.Tag.ToString().Equals("mlFolder"))
                rootNode.ImageIndex = 1;
        }
    }

}
