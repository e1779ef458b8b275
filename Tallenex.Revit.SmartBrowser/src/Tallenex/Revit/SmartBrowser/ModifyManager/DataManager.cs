/*
 * BuildDataTable makes the fixed columns and a string column per parameter name, then adds each
 * family's rows through AddRows and reports progress. UpdateDataTableEntries removes every row
 * whose path matches the family's and adds it again through AddRows, keeping the caller's set of
 * row keys in step. Because AddRows adds a column for any parameter name the table lacks, the
 * column set can grow after the first build.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.ModifyManager;

namespace Tallenex.Revit.LE.Extentions.FamilyUI.WinForms
{
    /// <summary>
    /// The family grid's table: a row per type of each family (its file, preview, names and the
    /// type's parameters as columns), the row's FamilyTypeInfo and oType kept in hidden columns.
    /// (The callers name the library's namespace; the table is made of this part's catalogue
    /// types, which the library cannot reference, so it is built here.)
    /// </summary>
    public static class DataManager
    {
        public static DataTable BuildDataTable(BackgroundWorker worker, Families families, Dictionary<string, List<ParameterData>> parameterNames,
            Document document, Dictionary<string, Dictionary<string, List<ParameterData>>> originalTypesAndParameters)
        {
            DataTable table = new DataTable();
            // The GUID column holds the row key, the family path and type name joined by "|": path
            // "Desk.rfa" and type "Large" give "Desk.rfa|Large".
            table.Columns.Add(ModifyGlobalConstants.column_GUID, typeof(string));
            table.Columns.Add(ModifyGlobalConstants.column_FullPath, typeof(string));
            table.Columns.Add(ModifyGlobalConstants.column_PngPath, typeof(string));
            table.Columns.Add(ModifyGlobalConstants.column_DwfxPath, typeof(string));
            table.Columns.Add(ModifyGlobalConstants.column_FamilyName, typeof(string));
            table.Columns.Add(ModifyGlobalConstants.column_TypeName, typeof(string));
            // These three columns hold the oFamily, a FamilyTypeInfo and the oType objects
            // themselves, so a row leads back to them.
            table.Columns.Add(ModifyGlobalConstants.column_AGAOriginalFamily, typeof(object));
            table.Columns.Add(ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo, typeof(object));
            table.Columns.Add(ModifyGlobalConstants.column_AGAoType, typeof(object));
            // A null dictionary adds no columns; the Contains check keeps one column per name.
            foreach (string name in (parameterNames ?? new Dictionary<string, List<ParameterData>>()).Keys)
                if (!table.Columns.Contains(name))
                    table.Columns.Add(name, typeof(string));
            // A null Families or OFamily gives an empty table with only the columns.
            List<oFamily> list = families == null || families.OFamily == null ? new List<oFamily>() : families.OFamily;
            for (int i = 0; i < list.Count; i++)
            {
                AddRows(table, list[i]);
                if (worker != null && worker.WorkerReportsProgress)
                    worker.ReportProgress((i + 1) * 100 / list.Count);
            }
            return table;
        }

        /// <summary>Replaces the family's rows with its types as they are now; the rows shown keep their keys.</summary>
        public static void UpdateDataTableEntries(ref DataTable dataTable, oFamily family, Document document, Families families, ref HashSet<string> currentDataGridRows)
        {
            // ToList copies the matches before removal so the table is not changed while being
            // enumerated. Removing all old rows first means a type that no longer exists loses its
            // row.
            foreach (DataRow row in dataTable.Rows.Cast<DataRow>().Where(r => (string)r[ModifyGlobalConstants.column_FullPath] == family.oPath).ToList())
            {
                // A null key set is skipped by the null-conditional call.
                currentDataGridRows?.Remove((string)row[ModifyGlobalConstants.column_GUID]);
                dataTable.Rows.Remove(row);
            }
            foreach (DataRow row in AddRows(dataTable, family))
                currentDataGridRows?.Add((string)row[ModifyGlobalConstants.column_GUID]);
        }

        private static List<DataRow> AddRows(DataTable table, oFamily family)
        {
            List<DataRow> rows = new List<DataRow>();
            // A family with null Types adds no rows.
            foreach (oType type in family.Types ?? new List<oType>())
            {
                DataRow row = table.NewRow();
                row[ModifyGlobalConstants.column_GUID] = family.oPath + "|" + type.TypeName;
                row[ModifyGlobalConstants.column_FullPath] = family.oPath;
                row[ModifyGlobalConstants.column_PngPath] = family.oPathPng;
                row[ModifyGlobalConstants.column_DwfxPath] = family.oPathDWFX;
                row[ModifyGlobalConstants.column_FamilyName] = family.oFamilyName;
                row[ModifyGlobalConstants.column_TypeName] = type.TypeName;
                row[ModifyGlobalConstants.column_AGAOriginalFamily] = family;
                // typeParamsCurrent refers to the type's own parameter list, not a copy.
                row[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo] = new FamilyTypeInfo { familyName = family.oFamilyName, filePath = family.oPath, typeName = type.TypeName, typeParamsCurrent = type.Parameters };
                row[ModifyGlobalConstants.column_AGAoType] = type;
                foreach (ParameterData parameter in type.Parameters ?? new List<ParameterData>())
                {
                    // A column added now reads DBNull in rows already in the table.
                    if (!table.Columns.Contains(parameter.ParameterName))
                        table.Columns.Add(parameter.ParameterName, typeof(string));
                    row[parameter.ParameterName] = parameter.ParameterValue;
                }
                table.Rows.Add(row);
                // The new rows are returned so UpdateDataTableEntries can record their keys.
                rows.Add(row);
            }
            return rows;
        }
    }
}
