/*
 * Holds the data reader's shared static strings: the Name, Type and guid column names and the ID
 * header text.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.DataReader
{
    public class DataReaderGlobalParameters
    {
        public DataReaderGlobalParameters() { }

        public static string columnName_Name = "Name";
        public static string columnName_Type = "Type";
        public static string columnName_Guid = "guid";
        public static string header_ID = "ID";
    }
}
