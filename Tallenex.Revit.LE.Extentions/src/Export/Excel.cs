using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Export
{
    /// <summary>
    /// Hands a table to the spreadsheet program: written as a CSV file in the temporary folder
    /// and opened with the program the system has for it.
    /// </summary>
    public class Excel
    {
        public static string ExportToExcel(DataTable dataTable)
        {
            StringBuilder csv = new StringBuilder();
            csv.AppendLine(string.Join(",", dataTable.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName))));
            foreach (DataRow row in dataTable.Rows)
                csv.AppendLine(string.Join(",", row.ItemArray.Select(v => Quote(Convert.ToString(v)))));
            return Open(csv.ToString());
        }

        /// <summary>
        /// The grid's visible columns, as shown.
        /// </summary>
        public static string ExportToExcel(DataGridView dataGridView)
        {
            DataGridViewColumn[] columns = dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToArray();
            StringBuilder csv = new StringBuilder();
            csv.AppendLine(string.Join(",", columns.Select(c => Quote(c.HeaderText))));
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (!row.IsNewRow)
                    csv.AppendLine(string.Join(",", columns.Select(c => Quote(Convert.ToString(row.Cells[c.Index].FormattedValue)))));
            }
            return Open(csv.ToString());
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }

        private static string Open(string csv)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllText(fileName, csv, Encoding.UTF8);
            try
            {
                Process.Start(fileName);
            }
            catch (Exception ex)
            {
                Utilities.DebugUtilities.WriteLine(" ExportToExcel: no program to show " + fileName, ex);
            }
            return fileName;
        }
    }
}
