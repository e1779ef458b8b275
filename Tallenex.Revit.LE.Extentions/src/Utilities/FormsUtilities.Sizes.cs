using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// What 022 adds: the width a text needs, the last separator of a menu and a grid's rows.
    /// </summary>
    public partial class FormsUtilities
    {
        /// <summary>The text's width in the font plus the margin, at least the minimum width.</summary>
        public static int GetWidthForText(string text, Font font, Graphics graphics, int minimumWidth, int margin)
        {
            int width = (int)Math.Ceiling(graphics.MeasureString(text ?? string.Empty, font).Width) + margin;
            return Math.Max(width, minimumWidth);
        }

        /// <summary>The index of the menu's last separator, or -1.</summary>
        public static int GetLastMenuSeparatorIndex(ToolStripItemCollection items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] is ToolStripSeparator)
                    return i;
            }
            return -1;
        }

        /// <summary>The grid's rows (without the row for a new entry).</summary>
        public static List<DataGridViewRow> GetDataGridViewRows(DataGridView dataGridView)
        {
            return dataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
        }
    }

    public static class DataGridViewRowsExtension
    {
        public static int GetFirstMenuSeparatorIndex(this ToolStripItemCollection items)
        {
            return FormsUtilities.GetFirstMenuSeparatorIndex(items);
        }

        public static List<DataGridViewRow> GetDataGridViewRows(this DataGridView dataGridView)
        {
            return FormsUtilities.GetDataGridViewRows(dataGridView);
        }
    }
}
