/*
 * Static helpers for System.Data tables and views: building RowFilter and sort expressions,
 * looking up rows or values by field, checking table shape, and copying or moving rows between
 * tables. Filter strings come from GetString4RowFilter(field, value) and GetDataView, which put
 * column names in brackets and pass string values through SqlEncode so that embedded quotes are
 * doubled. Most readers catch exceptions, log some through DebugUtilities.WriteLine, and return a
 * neutral value (empty string, null, false or 0) instead of throwing. Tag lists are walked from
 * last to first, so filters and key lists come out in reverse list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Serializations;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class DataSetUtilities
    {
        /// <summary>
        /// The table and column lookups fail if a name is absent, and Relations.Add throws on
        /// problems such as a duplicate relation name.
        /// </summary>
        public static void AddRelation(ref DataSet dsData, String relationName, String parentTableName, String parentColumnName, String childTableName, String childColumnName)
        {
            DataColumn col1 = dsData.Tables[parentTableName].Columns[parentColumnName];
            DataColumn col2 = dsData.Tables[childTableName].Columns[childColumnName];
            DataRelation dr = new DataRelation(relationName, col1, col2);
            dsData.Relations.Add(dr);

        }

        /// <summary>
        /// Joins per-tag conditions with AND from the last tag to the first, and Substring(5)
        /// strips the leading " AND ". With string values, tags (Level, "L1") then (Type, "A") give
        /// "[Type]= 'A' AND [Level]= 'L1'". An empty list makes Substring throw, and the catch
        /// turns that into an empty string.
        /// </summary>
        public static String GetString4RowFilter(List<BidBrowserTreeViewTag> list)
        {
            try
            {
                string s = "";
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    BidBrowserTreeViewTag bidTag = list[i];
                    s += " AND " + GetString4RowFilter(bidTag.FieldName, bidTag.FieldValue);
                }
                s = s.Substring(5);
                return s;
            }
            catch { }
            return "";
        }


        /// <summary>
        /// Also walks the list in reverse; a null FieldValue makes ToString throw, and the catch
        /// then returns only the pairs added so far.
        /// </summary>
        public static List<KeyValue> GetKeyValueList4RowFilter(List<BidBrowserTreeViewTag> list)
        {
            List<KeyValue> returnValue = new List<KeyValue>();
            try
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    BidBrowserTreeViewTag bidTag = list[i];

                    returnValue.Add(new KeyValue(bidTag.FieldName, bidTag.FieldValue.ToString()));
                }
                return returnValue;
            }
            catch { }
            return returnValue;
        }


        /// <summary>
        /// Same as the overload above, for TreeViewTag items.
        /// </summary>
        public static List<KeyValue> GetKeyValueList4RowFilter(List<TreeViewTag> list)
        {
            List<KeyValue> returnValue = new List<KeyValue>();
            try
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    TreeViewTag bidTag = list[i];

                    returnValue.Add(new KeyValue(bidTag.FieldName, bidTag.FieldValue.ToString()));
                }
                return returnValue;
            }
            catch { }
            return returnValue;
        }


        /// <summary>
        /// Null and DBNull become an "is null" test and strings are quoted. Double, int and bool
        /// are written with the invariant culture, so 2.5 gives "[W]= 2.5" with a point and true
        /// gives "[W]= True". Any other type, such as long or decimal, yields an empty string.
        /// </summary>
        public static String GetString4RowFilter(String field, object value)
        {
            if ((value is DBNull) || ((value == null)))
            {
                return "[" + field + "] is null";
            }

            if (value is String)
            {
                return "[" + field + "]= '" + SqlEncode(value.ToString()) + "'";
            }
            else
            {
                if (value is double || value is int || value is bool)
                    return "[" + field + "]= " + SqlEncode(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }

            return "";
        }

        /// <summary>
        /// Doubles each single quote, so it's becomes it''s, which a quoted filter literal reads
        /// back as one quote.
        /// </summary>
        static public string SqlEncode(String str)
        {
            return str.Replace("'", "''");
        }

        /// <summary>
        /// Each field is prefixed with ", " and bracketed, and Substring(2) drops the first
        /// separator, so ["A","B"] gives "[A], [B]". An empty list throws in Substring and is
        /// logged, then an empty string is returned.
        /// </summary>
        public static String GetSortString4DataView(List<String> list)
        {
            string s = "";
            try
            {
                foreach (string item in list)
                {
                    s = s + ", [" + item + "]";
                }
                s = s.Substring(2);
                return s;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("GetSortString4DataView(List<string> list) ", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Compares names with ==, so matching is exact and case-sensitive; the result keeps the
        /// input order.
        /// </summary>
        public static List<String> GetMissingColumns(DataTable dataTable, List<String> list)
        {
            List<string> returnValue = new List<string>();
            foreach (string item in list)
            {
                bool contain = false;
                foreach (DataColumn column in dataTable.Columns)
                {
                    if (item == column.ColumnName)
                    {
                        contain = true;
                        break;
                    }
                }
                if (contain == false) // the missing column
                    returnValue.Add(item);
            }

            return returnValue;
        }

        /// <summary>
        /// For each source row, filters dtTo's default view to sKeyColumn equal to that row's key
        /// and writes into every matching row. The key is inserted unquoted, so it must form a
        /// valid filter literal on its own, such as a number. A negative iPrecision copies the
        /// value as-is; otherwise the value is parsed from its text and rounded, so 3.14159 at
        /// precision 2 becomes 3.14.
        /// </summary>
        public static void UpdateAllDoubleRows(ref DataTable dtFrom, ref DataTable dtTo, string sKeyColumn, string sReadColumn, string sWriteColumn, int iPrecision)
        {
            DataView dv = dtTo.DefaultView;
            foreach (DataRow drFrom in dtFrom.Rows)
            {
                dv.RowFilter = sKeyColumn + "=" + drFrom[sKeyColumn];
                foreach (DataRowView drv in dv)
                {
                    if (iPrecision < 0)
                        drv.Row[sWriteColumn] = drFrom[sReadColumn];
                    else
                        drv.Row[sWriteColumn] = Math.Round(double.Parse(drFrom[sReadColumn].ToString()), iPrecision);
                }
            }
            // Clears the filter because DefaultView is shared with anything else that uses dtTo's
            // default view.
            dv.RowFilter = "";

        }

        public static DataView GetDataView(DataTable dataTable, string fieldName, string fieldValue)
        {

            // An exact string match over current rows only, so deleted rows are excluded, with no
            // sort order.
            return new DataView(dataTable, "[" + fieldName + "]='" + DataSetUtilities.SqlEncode(fieldValue) + "'", "", DataViewRowState.CurrentRows);
        }


        public static object GetValueObject(DataTable dataTable, string fieldName, string fieldValue, string valueField)
        {
            try
            {
                DataView dv = DataSetUtilities.GetDataView(dataTable, fieldName, fieldValue);
                // Returns a value only when exactly one row matches; zero or several matches, or a
                // filter or column error, give null.
                if (dv.Count == 1)
                {
                    return dv[0][valueField];

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// fieldValues needs at least as many entries as fieldNames, and the conditions are joined
        /// with AND in array order. Empty arrays make Substring throw, and this method does not
        /// catch it.
        /// </summary>
        public static DataView GetDataView(DataTable dataTable, string[] fieldNames, string[] fieldValues)
        {
            string filter = "";

            for (int i = 0; i < fieldNames.Length; i++)
            {
                String fieldName = fieldNames[i];
                String fieldValue = fieldValues[i];

                filter = filter + " AND [" + fieldName + "]='" + DataSetUtilities.SqlEncode(fieldValue) + "'";
            }

            filter = filter.Substring(5);
            return new DataView(dataTable, filter, "", DataViewRowState.CurrentRows);
        }

        public static bool GetValueBool(DataRow dataRow, string fieldName)
        {

            try
            {
                // DBNull gives false; a non-bool value fails the cast, and a missing column fails
                // the lookup, and both are logged and also give false.
                if (dataRow[fieldName] is DBNull)
                {
                    return false;
                }
                else
                {
                    if ((bool)dataRow[fieldName])
                        return true;
                    else
                        return false;

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueBool(DataRow dataRow, string fieldName)  ", ex);
            }

            return false;
        }


        /// <summary>
        /// Compares table name, column count, CaseSensitive and that every column name of the first
        /// table exists in the second; column types and order are not compared.
        /// </summary>
        public static bool CheckDataTableStructure(DataTable dataTable1, DataTable dataTable2)
        {
            try
            {
                if (dataTable1.TableName != dataTable2.TableName)
                    return false;
                if (dataTable1.Columns.Count != dataTable2.Columns.Count)
                    return false;
                if (dataTable1.CaseSensitive!= dataTable2.CaseSensitive)
                    return false; 

                foreach (DataColumn item in dataTable1.Columns)
                {
                    if (!dataTable2.Columns.Contains(item.ColumnName))
                        return false; 
                     
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CheckDataTableStructure(DataTable dataTable1, DataTable dataTable2)  ", ex);
            }

            return false;
        }

        public static Double GetValueDouble(DataRowView drv, string fieldName)
        {

            try
            {
                // DBNull and conversion errors both give 0, so callers cannot tell a stored zero
                // from a missing or bad value.
                if (drv.Row[fieldName] is DBNull)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToDouble(drv.Row[fieldName]);

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return 0;
        }

        public static DataTable GetDataTable4DataSource()
        {
            DataTable dt = new DataTable();
            // Columns added by name alone are string-typed.
            dt.Columns.Add("Value");
            dt.Columns.Add("Display");
            return dt;
        }

        /// <summary>
        /// Returns null for no fields. The first field is used as given without brackets, and later
        /// fields are bracketed and comma-separated.
        /// </summary>
        public static String GetSortString(IEnumerable<String> fields)
        {
            string s = null;
            foreach (string item in fields)
            {
                if (string.IsNullOrEmpty(s))
                {
                    s = item;
                }
                else
                {
                    s = s + ", [" + item + "]";
                }
            }
            return s; 
        }

        public static String GetStringValue(Object value, String defaultValue="")
        {
            // Only DBNull maps to defaultValue; any other value uses its ToString().
            if (value is System.DBNull)
            {
                return defaultValue;
            }
            else
            {
                return value.ToString();
            }

        }

        public static DataTable createFilterTable()
        {
            DataTable dtFilter = new DataTable("Filter");
            dtFilter.Columns.Add("Name");
            dtFilter.Columns.Add("Value");
            return dtFilter;
        }
 

        /// <summary>
        /// Copies only the columns both tables share, then adds the new row to dtTo and deletes the
        /// source row. If adding fails the source row is left in place; an error in deleting is
        /// ignored, so the row may be copied but not deleted.
        /// </summary>
        public static void MoveDataRow(ref  DataRow oDataRow, ref DataTable dtTo)
        {
            DataRow drTo = dtTo.NewRow();

            foreach (DataColumn col in oDataRow.Table.Columns)
            {
                string colName = col.ColumnName;

                if (dtTo.Columns.Contains(colName))
                {
                    drTo[colName] = oDataRow[colName];
                }

            }
            try
            {
                dtTo.Rows.Add(drTo);
            }
            catch { return; }
            try
            {
                // Delete removes a newly added row outright, but a row that is unchanged or
                // modified is only marked Deleted until AcceptChanges.
                oDataRow.Delete();
            }
            catch { }
        }



        public static DataRow GetDataRow(DataTable dt, string fieldName, string fieldValue)
        {
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Compares text forms; DBNull's ToString() is empty, so an empty fieldValue
                    // matches null cells, and the first match wins.
                    if (dr[fieldName].ToString() == fieldValue)
                    {
                        return dr;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
    }
}
