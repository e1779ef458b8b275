using System.Data;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// A data file's table in a grid. Columns whose parameter the elements lack yet are shown
    /// yellow; with InsertOnlyYellowFieldsToConfigure only those are offered for creation.
    /// </summary>
    public class DataReaderControl : UserControl
    {
        public DataGridView dataGridView;

        /// <summary>
        /// Keep only the rows matching the project information (see DataReaderData).
        /// </summary>
        public bool UseProjectInfoFilter;
        public bool InsertOnlyYellowFieldsToConfigure;
        public string LibraryDirectory;
        public string InitialFilePath;

        public DataReaderData Data;
        public DataTable Table;

        public DataReaderControl()
        {
            dataGridView = new DataGridView { Name = "dataGridView", Dock = DockStyle.Fill, AllowUserToAddRows = false, EnableHeadersVisualStyles = false };
            Controls.Add(dataGridView);
        }

        /// <summary>
        /// Reads the file into the grid; false when it is not a data file.
        /// </summary>
        public bool OpenFileFromString(string fullPath, Document document, System.Func<string, bool> parameterExists)
        {
            Data = UseProjectInfoFilter ? new DataReaderData(document, fullPath) : new DataReaderData(fullPath, false);
            if (!Data.goodFormat)
                return false;
            Table = Data.ToDataTable(document);
            dataGridView.DataSource = Table;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (IsParameterColumn(column.Name) && !parameterExists(column.Name))
                    column.HeaderCell.Style.BackColor = System.Drawing.Color.Yellow;
            }
            if (LibraryDirectory == null)
                LibraryDirectory = Path.GetDirectoryName(fullPath);
            return true;
        }

        /// <summary>
        /// Whether the column names a parameter (not the row's type name nor its guid).
        /// </summary>
        public bool IsParameterColumn(string columnName)
        {
            return columnName != DataReaderGlobalParameters.columnName_Type && columnName != DataReaderGlobalParameters.columnName_Guid;
        }

        /// <summary>
        /// Whether the column is offered for creation.
        /// </summary>
        public bool IsColumnToConfigure(DataGridViewColumn column)
        {
            return IsParameterColumn(column.Name) && (!InsertOnlyYellowFieldsToConfigure || column.HeaderCell.Style.BackColor == System.Drawing.Color.Yellow);
        }
    }
}
