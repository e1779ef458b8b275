using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A form that fills the browser's grid itself when a tree node carrying commands is chosen.
    /// </summary>
    public interface ITreeViewNodeCommandsProceeder
    {
        void AfterSelect(ref DataGridView dataGridView, TreeNode node);
    }
}
