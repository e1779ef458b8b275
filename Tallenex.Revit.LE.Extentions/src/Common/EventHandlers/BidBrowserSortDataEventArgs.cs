/*
 * Carries the data of a browser sort event: a main table, a temporary table, the field names, and
 * a dictionary pairing rows as new and old. All four are stored exactly as passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace Tallenex.Revit.LE.Extentions.Common.EventHandlers
{
    public class BidBrowserSortDataEventArgs : EventArgs
    {
        public DataTable Main;
        public DataTable Temporary;

        public List<string> Fields;
        public Dictionary<DataRow, DataRow> NewOldRows;
        public BidBrowserSortDataEventArgs(DataTable main, DataTable temporary, List<string> fields, Dictionary<DataRow, DataRow> newOldRows)
        {
            Main = main;
            Temporary = temporary;
            Fields = fields;
            NewOldRows = newOldRows;
        }
    }
}
