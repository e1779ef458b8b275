/*
 * Adds to a DataTable one column per public field of the type argument, named after the field and
 * typed with the field's type.
 */
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Reflection;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class ReflectionUtilities
    {
        public static void GetDataColumnsFromClass<dataClass>(ref System.Data.DataTable table) where dataClass : class
        {
            FieldInfo[] fields = typeof(dataClass).GetFields();

            foreach (FieldInfo field in fields)
            {
                // Names that are already present are skipped, so calling this twice adds nothing
                // new.
                if (!table.Columns.Contains(field.Name))
                {
                    var column = new System.Data.DataColumn(field.Name, field.FieldType);
                    table.Columns.Add(column);
                }
            }
        }
    }
}
