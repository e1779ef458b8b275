using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.UniformatClasificationReader.Controls
{
    /// <summary>
    /// Finds a classification tree's node by text: the level chosen (Categories: a column's
    /// name to its tree level) and the text typed select the first node of that level whose
    /// text holds it.
    /// </summary>
    public class TreeSearchText : UserControl
    {
        public ComboBox comboBoxLevel;
        public TextBox textBoxSearch;

        public BidBrowserModify2 BidBrowser;
        public Dictionary<string, Definition> Categories;
        public Dictionary<Definition, List<string>> DefinitionNodes;
        public TreeView TreeView;

        public TreeSearchText()
        {
            comboBoxLevel = new ComboBox { Name = "comboBoxLevel", Dock = DockStyle.Left, DropDownStyle = ComboBoxStyle.DropDownList };
            textBoxSearch = new TextBox { Name = "textBoxSearch", Dock = DockStyle.Fill };
            textBoxSearch.TextChanged += (s, e) => Search(textBoxSearch.Text);
            Controls.Add(textBoxSearch);
            Controls.Add(comboBoxLevel);
            Height = textBoxSearch.Height;
        }

        public void InitializeControl()
        {
            comboBoxLevel.Items.Clear();
            comboBoxLevel.Items.AddRange(Categories.Keys.ToArray());
            if (comboBoxLevel.Items.Count > 0)
                comboBoxLevel.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects the first node of the chosen level whose text holds the text; false when none.
        /// </summary>
        public bool Search(string text)
        {
            if (string.IsNullOrEmpty(text) || comboBoxLevel.SelectedItem == null)
                return false;
            Definition level = Categories[(string)comboBoxLevel.SelectedItem];
            if (DefinitionNodes == null || !DefinitionNodes.ContainsKey(level) || !DefinitionNodes[level].Any(n => n.IndexOf(text, System.StringComparison.CurrentCultureIgnoreCase) >= 0))
                return false;
            TreeNode found = Find(TreeView.Nodes, level, text);
            if (found != null)
                TreeView.SelectedNode = found;
            return found != null;
        }

        private static TreeNode Find(TreeNodeCollection nodes, Definition level, string text)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is Definition && (Definition)node.Tag == level && node.Text.IndexOf(text, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return node;
                TreeNode child = Find(node.Nodes, level, text);
                if (child != null)
                    return child;
            }
            return null;
        }
    }
}
