/*
 * Payload attached to a tree node: the field name and value the node stands for, its caption,
 * optional opening data, the change type reported by the model trigger, and a display style.
 * ApplyStyleToNode turns that style into the node's colour and font, making bold any node whose
 * style asks for it or whose element was changed.
 */
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Openings;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes
{
    /// <summary>
    /// Информация об узле дерева
    /// </summary>
    public class TreeViewTag
    {
        public string FieldName;
        public object FieldValue;
        public string Caption;
        public OpeningInfo OpeningInf = null;
        /// <summary>
        /// Тип изменения элемента после тригера
        /// </summary>
        public ElementChangeType ChangeType;
        /// <summary>
        /// Each tag starts with its own style object; the constructor taking a style replaces it
        /// with the caller's instance, so later edits to that instance affect this tag too.
        /// </summary>
        public TreeViewNodeStyle Style = new TreeViewNodeStyle();

        public TreeViewTag()
        {
        }
        public TreeViewTag(string fieldName, object fieldValue, string caption = null)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
            Style.TextColor = Color.Black;
        }

        public TreeViewTag(string fieldName, object fieldValue, string caption, Color color)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
            Style.TextColor = color;
        }

        public TreeViewTag(string fieldName, object fieldValue, string caption, TreeViewNodeStyle nodeStyle)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
            Style = nodeStyle;
        }
        /// <summary>
        /// Применить стиль к узлу
        /// </summary>
        /// <param name="node"></param>
        public void ApplyStyleToNode(TreeNode node)
        {
            if (node != null)
            {
                try
                {
                    node.ForeColor = Style.TextColor;
                    // Any change type other than None makes the node bold regardless of
                    // Style.Bold.
                    if (Style.Bold || ChangeType != ElementChangeType.None)
                    {

                        // The bold font is derived from the owning TreeView's font; for a node not
                        // yet in a tree that access throws and the catch leaves only the colour
                        // applied.
                        node.NodeFont = new Font(node.TreeView.Font, FontStyle.Bold);
                        // Reassigning Text after switching to a wider bold font makes the TreeView
                        // re-measure the node so the text is not clipped.
                        node.Text = node.Text;
                        
                    }
                }
                catch
                {
                }
            }
        }
    }
    /// <summary>
    /// Стиль узла
    /// </summary>
    public class TreeViewNodeStyle
    {
        public string ImageKey;
        public bool Bold;
        public Color TextColor = Color.Black;
    }
}
