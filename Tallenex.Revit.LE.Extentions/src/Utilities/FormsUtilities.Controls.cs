using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Finding controls, menu places and columns of forms; an instance moves a grid to the row
    /// whose key field starts with the key typed.
    /// </summary>
    public partial class FormsUtilities
    {
        /// <summary>
        /// The column typing searches in.
        /// </summary>
        public string KeyFieldName;

        /// <summary>
        /// A key typed in the grid makes the first row whose key field starts with it current.
        /// </summary>
        public void DataGridView_SetCurrentCell(object sender, KeyPressEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            if (grid == null || KeyFieldName == null || !grid.Columns.Contains(KeyFieldName))
                return;
            string key = e.KeyChar.ToString();
            foreach (DataGridViewRow row in grid.Rows)
            {
                object value = row.Cells[KeyFieldName].Value;
                if (value != null && value.ToString().StartsWith(key, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    grid.CurrentCell = row.Cells[KeyFieldName];
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// The control of the name within the control (at any depth), or null.
        /// </summary>
        public static Control GetControlByName(Control parent, string name)
        {
            Control[] found = parent.Controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// The menu item of the name among the items (at any depth), or null.
        /// </summary>
        public static ToolStripMenuItem GetToolStripMenuItemByName(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = item.Name == name ? item : GetToolStripMenuItemByName(item.DropDownItems, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The index of the menu's first separator, or -1.
        /// </summary>
        public static int GetFirstMenuSeparatorIndex(ToolStripItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is ToolStripSeparator)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The grid's visible columns, in the order they are shown.
        /// </summary>
        public static List<DataGridViewColumn> GetVisibleColumns(DataGridView dataGridView)
        {
            return dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
        }
    }
}
