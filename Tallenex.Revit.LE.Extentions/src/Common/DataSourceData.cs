/*
 * Describes a lookup table whose rows pair a display text with a value and an object value, naming
 * the columns as strings so that only names and the current selection are kept when serialized to
 * XML. Lookups filter DataTable on one column through DataSetUtilities.GetDataView and read a
 * field of the first matching row; exceptions are logged and null is returned. SetData replaces
 * the table, and in DataSet mode also rebuilds DataSet as a full copy plus a table of the rows
 * chosen in ValueStrings. After deserialization DataTable is empty until a constructor or SetData
 * supplies it, so the lookups cannot find anything before that.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

using Tallenex.Revit.LE.Extentions.Utilities;

#endregion

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    ///     Datatable, with columns:
    ///     DisplayName - what user will see in html page
    ///     ValueName - value for real code
    ///     SortName - name for sorting data. Example: PatternName
    ///     ObjectValueName - value in oobject column.
    /// </summary>
    public class DataSourceData
    {
        /// <summary>
        ///     Where we take data from
        /// </summary>
        [XmlIgnore]
        public DataTable DataTable;

        /// <summary>
        /// Set by the DataSet constructor and replaced by SetData in DataSet mode; not serialized.
        /// </summary>
        [XmlIgnore]
        public DataSet DataSet;

        /// <summary>
        /// Name used to find the matching table inside DataSet when the sort is applied.
        /// </summary>
        public string DataTableName;

        /// <summary>
        ///     Column in DataTabe, whith DisplayNames
        /// </summary>
        public string DisplayName;

        /// <summary>
        ///     column in DataTable, where we take field values.
        /// </summary>
        public string ValueName;

        /// <summary>
        ///     Column used for sorting
        /// </summary>
        public string SortName;

        /// <summary>
        /// Column whose raw object is returned by the two GetObjectValue methods.
        /// </summary>
        public string ObjectValueName;

        /// <summary>
        /// Current display text, set by SetSelectedDisplayName and used as the filter by
        /// GetValueByDisplayName and GetObjectValueBySelectedDisplayName.
        /// </summary>
        public string SelectedDisplayName;

        /// <summary>
        /// Selected values of DisplayName
        /// </summary>
        public List<string> ValueStrings;

        /// <summary>
        /// Only the DataSet constructor sets this to DataSet, and SetData builds the two-table
        /// DataSet only in that mode.
        /// </summary>
        public DataSourceDataType DataSourceType;

        public DataSourceData()
        {
        }

        /// <summary>
        /// Keeps the caller's table itself, leaves ValueStrings null and DataSourceType at its
        /// default; a null table throws when its name is read.
        /// </summary>
        public DataSourceData(DataTable DataTable, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataTable = DataTable;
            this.DataTableName = DataTable.TableName;

            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            this.ObjectValueName = ObjectValueName;
        }

        /// <summary>
        /// Keeps a copy of the set's first table for lookups, while the sort is applied to the
        /// set's own table with that name, not to the copy.
        /// </summary>
        public DataSourceData(DataSet DataSet, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataSet = DataSet;
            this.DataTable = DataSet.Tables[0].Copy();
            this.DataTableName = DataTable.TableName;

            this.DisplayName = DisplayName;
            this.ValueName = ValueName;

            this.SortName = SortName;
            this.DataSet.Tables[this.DataTableName].DefaultView.Sort = this.SortName;
            this.ObjectValueName = ObjectValueName;

            this.ValueStrings = new List<string>();

            this.DataSourceType = DataSourceDataType.DataSet;
        }

        /// <summary>
        /// Returns the value only when exactly one row has the selected display text; zero or
        /// several matches, for example two rows shown as "Steel", give null.
        /// </summary>
        public string GetValueByDisplayName()
        {
            try
            {
                var dtv = DataSetUtilities.GetDataView(this.DataTable, this.DisplayName, this.SelectedDisplayName);
                if (dtv != null && dtv.Count == 1)
                {
                    var value = dtv[0][this.ValueName].ToString();

                    return value;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }

            return null;
        }

        /// <summary>
        /// Unlike GetValueByDisplayName, any number of matches is accepted and the first row in the
        /// view's order wins.
        /// </summary>
        public object GetObjectValueByName(string fieldValue)
        {
            try
            {
                var dtv = DataSetUtilities.GetDataView(this.DataTable, this.DisplayName, fieldValue);
                if (dtv != null && dtv.Count > 0)
                {
                    var value = dtv[0][this.ObjectValueName];

                    return value;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }

            return null;
        }

        public object GetObjectValueBySelectedDisplayName()
        {
            try
            {
                var dtv = DataSetUtilities.GetDataView(this.DataTable, this.DisplayName, this.SelectedDisplayName);
                if (dtv != null && dtv.Count > 0)
                {
                    var value = dtv[0][this.ObjectValueName];

                    return value;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }

            return null;
        }

        /// <summary>
        /// Joins the entries with a trailing separator: ["A", "B"] gives "A;B;", and a null or
        /// empty list gives "".
        /// </summary>
        public string ValueStrings_ToString()
        {
            try
            {
                var ret = "";

                if (this.ValueStrings == null || this.ValueStrings.Count == 0)
                {
                    return ret;
                }

                foreach (var str in this.ValueStrings)
                {
                    ret = ret + str + ";";
                }

                return ret;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return "";
        }

        /// <summary>
        /// In DataSet mode it builds a full copy and an empty clone named Selected_TableName, and
        /// passes each row whose display text is listed in ValueStrings to MoveDataRow with that
        /// clone; ValueStrings must not be null here. DataTable is always set to the argument
        /// itself, not to the copy.
        /// </summary>
        public void SetData(DataTable dataTable, string Selected_TableName)
        {
            // We must convert DataTable to DataSet
            if (this.DataSourceType == DataSourceDataType.DataSet)
            {
                var ds = new DataSet("Data");
                var dtNormal = dataTable.Copy();
                var dtSelected = dtNormal.Clone();
                dtSelected.TableName = Selected_TableName;

                foreach (var valueString in this.ValueStrings)
                {
                    var dtr = DataSetUtilities.GetDataRow(dtNormal, this.DisplayName, valueString);
                    if (dtr != null)
                    {
                        DataSetUtilities.MoveDataRow(ref dtr, ref dtSelected);
                    }
                }

                ds.Tables.Add(dtNormal);
                ds.Tables.Add(dtSelected);
                // Commits the rebuilt tables, so their rows start out Unchanged.
                ds.AcceptChanges();

                this.DataSet = ds;

                try
                {
                    // A sort expression naming a missing column throws, and the empty catch leaves
                    // the copy unsorted.
                    if (!String.IsNullOrEmpty(this.SortName))
                        dtNormal.DefaultView.Sort = this.SortName;
                }
                catch { }
            }

            this.DataTable = dataTable;
        }

        /// <summary>
        /// Reverse lookup from value to display text; the selection changes only on an exact single
        /// match, otherwise the previous SelectedDisplayName stays.
        /// </summary>
        public void SetSelectedDisplayName(string value)
        {
            try
            {
                var dtv = DataSetUtilities.GetDataView(this.DataTable, this.ValueName, value);
                if (dtv != null && dtv.Count == 1)
                {
                    this.SelectedDisplayName = dtv[0][this.DisplayName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }
        }

        /// <summary>
        /// Falls back to the first row in SortName order when the selected display text does not
        /// yield a value, so a cell gets a default value instead of null whenever the table has
        /// rows.
        /// </summary>
        public object GetValue4Cell()
        {
            try
            {
                var value = this.GetValueByDisplayName();
                if (value == null && this.DataTable != null)
                {
                    try
                    {
                        var dtv = new DataView(this.DataTable, "", this.SortName, DataViewRowState.CurrentRows);
                        if (dtv.Count > 0)
                        {
                            return dtv[0][this.ValueName];
                        }
                    }
                    catch
                    {
                    }
                }

                return value;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
    }
}
