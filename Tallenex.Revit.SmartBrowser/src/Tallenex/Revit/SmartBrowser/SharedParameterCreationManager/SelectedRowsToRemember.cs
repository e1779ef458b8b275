/*
 * Holds the selected table rows for shared parameter creation, with each row stored as a list of
 * column-name and cell-value pairs.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.SmartBrowser.SharedParameterCreationManager
{
    /// <summary>
    /// One cell of a remembered row: the column it belongs to and the value it held.
    /// </summary>
    public class ColumnNameValue
    {
        public string columnName;
        public string rowValue;

        public ColumnNameValue()
        { }

        public ColumnNameValue(string columnName, string rowValue)
        {
            this.columnName = columnName;
            this.rowValue = rowValue;
        }
    }

    public class SelectedRowsToRemember
    {
        /// <summary>
        /// Each inner list is one row. The initializer and the parameterless constructor both
        /// create an empty list, so a new instance never holds null unless null is passed in.
        /// </summary>
        public List<List<ColumnNameValue>> selectedRows = new List<List<ColumnNameValue>>();

        public SelectedRowsToRemember()
        {
            this.selectedRows = new List<List<ColumnNameValue>>();
        }

        /// <summary>
        /// Stores the given list reference as is, so later changes made through the caller's list
        /// show up here, and a null argument leaves the field null.
        /// </summary>
        public SelectedRowsToRemember(List<List<ColumnNameValue>> selectedRows)
        {
            this.selectedRows = selectedRows;
        }
    }
}
