using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A form that filters the browser's rows itself when a tree node is chosen.
    /// </summary>
    public interface IBidBrowserForm
    {
        void SetRowFilter(TreeNode node);
    }
}
