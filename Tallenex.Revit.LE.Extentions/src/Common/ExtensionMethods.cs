/*
 * Adds a Contains overload for DataTable columns: case-sensitive lookups scan for an exact ordinal
 * name match, otherwise the call goes to the built-in name check, which ignores case.
 */
using System;
using System.Linq;
using System.Data;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public static class ExtensionMethods
    {
        public static bool Contains(this DataColumnCollection dcc, string columnName, bool caseSensitive)
        {
            if (caseSensitive)
            {
                foreach (DataColumn column in dcc)
                {
                    if (column.ColumnName == columnName)
                    {
                        return true;
                    }
                }
                return false; // not found
            }
            else
            {
                return dcc.Contains(columnName);
            }
        }
    }
}
