using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces
{
    /// <summary>
    /// Shows the browser's table in the grid in its own way (openings).
    /// </summary>
    public interface IDislapayDataTable
    {
        DataTable GetTmpTable(DataTable dataTable, List<string> groupFields, List<string> visibleColumns);

        void ShowTmpTable(DataTable t, bool RefreshDataNeeded, DataGridView dataGridView, List<string> _groupFields, DataTable _dataTable, ParameterDataManager ParameterData, EventHandler DataSourceChanged, Dictionary<string, int> _columnsWidths);
    }
}
