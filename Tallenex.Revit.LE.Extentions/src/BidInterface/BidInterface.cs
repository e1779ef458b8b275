/*
 * Shows the table-formatting dialog modally for the rows of a DataGridView. One overload also
 * passes a flag about opening a transaction for modeless use, and the other passes a caption. Both
 * give the form the task executor returned by ConfigAppDomain.
 */
using System;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.DrawDataTable;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.BidInterface
{
    public class BidInterface
    {
        public static void DrawTable(DataGridView dgData, ExternalCommandData commandData, Boolean initTransaction4Modless)
        {
            TableDataFormatForm tableDataFormatForm = new TableDataFormatForm(dgData, commandData,ConfigAppDomain.GetModellesTaskExecutor());
            // The flag is set after construction and before ShowDialog, so the form already has it
            // when the dialog runs.
            tableDataFormatForm.initTransaction4Modless = initTransaction4Modless;
            tableDataFormatForm.ShowDialog();
        }

        public static void DrawTable(DataGridView dgData, ExternalCommandData commandData, String caption)
        {
            TableDataFormatForm tableDataFormatForm = new TableDataFormatForm(dgData, commandData, caption, ConfigAppDomain.GetModellesTaskExecutor());
            tableDataFormatForm.ShowDialog();
        }

        
    }
}
