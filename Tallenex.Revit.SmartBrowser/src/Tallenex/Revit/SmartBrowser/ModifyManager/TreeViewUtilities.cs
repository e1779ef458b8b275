/*
 * Saves and restores which nodes of a tree are expanded and selected. Save walks the tree
 * depth-first and records each node's flags under its FullPath. Restore walks the rebuilt tree and
 * reapplies the flags to nodes whose path matches. Save must run before the nodes are replaced,
 * and Restore after.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>Whether a tree node was expanded and selected.</summary>
    public class TreeState
    {
        public bool IsExpanded;
        public bool IsSelected;
    }

    /// <summary>Keeps a tree's expanded and selected nodes across a reload, by node path.</summary>
    public static class TreeViewUtilities
    {
        public static Dictionary<string, TreeState> SaveTreeState(TreeView treeView)
        {
            Dictionary<string, TreeState> states = new Dictionary<string, TreeState>();
            Save(treeView.Nodes, states);
            return states;
        }

        public static void RestoreTreeState(TreeView treeView, Dictionary<string, TreeState> states)
        {
            Restore(treeView, treeView.Nodes, states);
        }

        private static void Save(TreeNodeCollection nodes, Dictionary<string, TreeState> states)
        {
            foreach (TreeNode node in nodes)
            {
                // Two siblings with the same text share a FullPath key, so the later one's flags
                // overwrite the earlier's; assigning through the indexer avoids a duplicate-key
                // exception.
                states[node.FullPath] = new TreeState { IsExpanded = node.IsExpanded, IsSelected = node.IsSelected };
                Save(node.Nodes, states);
            }
        }

        private static void Restore(TreeView treeView, TreeNodeCollection nodes, Dictionary<string, TreeState> states)
        {
            foreach (TreeNode node in nodes)
            {
                TreeState state;
                if (states.TryGetValue(node.FullPath, out state))
                {
                    // Only expands: nodes not in the dictionary, or saved as collapsed, keep the
                    // state the reload gave them.
                    if (state.IsExpanded) node.Expand();
                    if (state.IsSelected) treeView.SelectedNode = node;
                }
                Restore(treeView, node.Nodes, states);
            }
        }
    }
}
