/*
 * Declares four public static string fields naming the Name, Type and guid columns and the ID
 * header. They are not readonly, so an assignment anywhere changes the value every other user
 * sees.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    public class DataReaderGlobalParameters
    {
        public static string columnName_Name = "Name";
        public static string columnName_Type = "Type";
        public static string columnName_Guid = "guid";
        public static string header_ID = "ID";

        public DataReaderGlobalParameters()
        {
        }
    }
}
