/*
 * Holds two public flags per grid column, telling whether it is read-only and whether it is
 * hidden.
 */
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Microsoft.VisualBasic;

namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    public class ColumnInfo
    {
        public bool ReadOnly;
        public bool Hidden;

        /// <summary>
        /// Both flags stay false.
        /// </summary>
        public ColumnInfo()
        {
        }

        public ColumnInfo(bool readOnly, bool hidden)
        {
            ReadOnly = readOnly;
            Hidden = hidden;
        }
    }
}
