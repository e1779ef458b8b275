/*
 * Pairs a DataTable with the names of the columns used to show, look up, sort and return values,
 * and translates between a shown display text and its stored value. Every lookup filters DataTable
 * on one column through DataSetUtilities.GetDataView, then reads a column from the first matching
 * row. SelectedDisplayName is shared state: SetSelectedDisplayName writes it, and
 * GetValueByDisplayName, GetObjectValueBySelectedDisplayName and GetValue4Cell read it. In DataSet
 * mode, SetData splits the rows named in ValueStrings into a second table. Lookup errors are
 * logged, and the method then returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Analysis;

using Tallenex.Revit.LorroZo.Ribbon;
using Tallenex.Revit.LorroZo.Commands;
using Tallenex.Revit.LorroZo.Selections;
using Tallenex.Revit.LorroZo.Utilities;
using RevitUtilities = Tallenex.Revit.Utilities.Utilities;

using System.Xml.Serialization;
using System.Data;

namespace Tallenex.Revit.LorroZo.Common
{
    public class DataSourceData
    {
        /// <summary>
        /// XmlSerializer skips these two fields, so only the names, strings and type are written;
        /// after deserializing, DataTable stays null until SetData supplies one.
        /// </summary>
        [XmlIgnore]
        public DataTable DataTable;
        [XmlIgnore]
        public DataSet DataSet;
        public string DataTableName;

        /// <summary>
        /// DisplayName is the column matched against shown text, ValueName the column read as a
        /// string, SortName a DataView sort expression, and ObjectValueName the column returned as
        /// a raw object.
        /// </summary>
        public string DisplayName;
        public string ValueName;
        public string SortName;
        public string ObjectValueName;

        public string SelectedDisplayName;
        public List<string> ValueStrings;
        public DataSourceDataType DataSourceType;

        public DataSourceData()
        {
        }

        /// <summary>
        /// This overload leaves DataSet and ValueStrings null and DataSourceType at its default
        /// value, so SetData will not split rows for it.
        /// </summary>
        public DataSourceData(DataTable DataTable, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataTable = DataTable;
            DataTableName = DataTable.TableName;

            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            this.ObjectValueName = ObjectValueName;
        }
        public DataSourceData(DataSet DataSet, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataSet = DataSet;
            // Lookups run on a copy of the first table, so an empty set fails here; the sort below
            // finds the set's own table by the shared name, not the copy.
            this.DataTable = DataSet.Tables[0].Copy();
            DataTableName = DataTable.TableName;

            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;

            this.DataSet.Tables[DataTableName].DefaultView.Sort = this.SortName;
            this.ObjectValueName = ObjectValueName;

            ValueStrings = new List<string>();
            DataSourceType = DataSourceDataType.DataSet;
        }

        public string GetValueByDisplayName()
        {
            try
            {
                DataView dataView = DataSetUtilities.
                    GetDataView(DataTable, DisplayName, SelectedDisplayName);
                // The match must be exactly one row; zero or duplicate matches give null, while
                // the object lookups below take the first of any matches.
                if (dataView != null && dataView.Count == 1)
                    return (string)dataView[0][ValueName].ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }
            return null;
        }
        public object GetObjectValueByName(string fieldValue)
        {
            try
            {
                DataView dataView = DataSetUtilities.
                    GetDataView(DataTable, DisplayName, fieldValue);
                if (dataView != null && dataView.Count > 0)
                    return (object)dataView[0][ObjectValueName];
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
                DataView dataView = DataSetUtilities.
                    GetDataView(DataTable, DisplayName, SelectedDisplayName);
                if (dataView != null && dataView.Count > 0)
                    return (object)dataView[0][ObjectValueName];
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }
            return null;
        }
        public string ValueStrings_ToString()
        {
            try
            {
                string ValueString = "";
                // A null or empty list gives ""; ["A","B"] gives "A;B;", with a trailing
                // separator.
                if (ValueStrings == null || ValueStrings.Count == 0)
                    return ValueString;
                foreach (string v in ValueStrings)
                {
                    ValueString += (v + ";");
                }
                return ValueString;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return "";

        }
        public void SetData(DataTable dataTable, string Selected_TableName)
        {
            if (this.DataSourceType == DataSourceDataType.DataSet)
            {
                DataSet ds = new DataSet("Data");
                // dt0 is a full copy, and dt1 is a schema-only clone renamed to
                // Selected_TableName; ValueStrings must be non-null for the loop below.
                DataTable dt0 = dataTable.Copy();
                DataTable dt1 = dt0.Clone();
                dt1.TableName = Selected_TableName;

                foreach (string v in ValueStrings)
                {
                    // Each ValueStrings entry is matched in dt0 by DisplayName, and a found row is
                    // handed to MoveDataRow with dt1 as the target.
                    DataRow dr = DataSetUtilities.GetDataRow(dt0, this.DisplayName, v);
                    if (dr != null)
                        DataSetUtilities.MoveDataRow(ref dr, ref dt1);
                }

                ds.Tables.Add(dt0);
                ds.Tables.Add(dt1);
                // AcceptChanges commits the pending row states of both tables before the new set
                // replaces DataSet.
                ds.AcceptChanges();

                this.DataSet = ds;

                try
                {
                    // The sort goes on dt0 only when SortName is set, and an invalid sort
                    // expression is ignored.
                    if (!string.IsNullOrEmpty(this.SortName))
                    {
                        dt0.DefaultView.Sort = this.SortName;
                    }
                }
                catch { }
            }
            // DataTable takes the passed table itself, not dt0, in both modes, so later lookups
            // see every row.
            DataTable = dataTable;
        }
        public void SetSelectedDisplayName(string value)
        {
            try
            {
                // The reverse lookup matches ValueName, and it updates SelectedDisplayName only on
                // a single match; otherwise the earlier value stays.
                DataView dataView = DataSetUtilities.GetDataView(DataTable, ValueName, value);
                if (dataView != null && dataView.Count == 1)
                    SelectedDisplayName = dataView[0][DisplayName].ToString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }
        }

        public object GetValue4Cell()
        {
            try
            {
                string dd = this.GetValueByDisplayName();
                // When no single row matches SelectedDisplayName, the fallback is the ValueName of
                // the first row in SortName order, returned as a raw object.
                if (dd == null && this.DataTable != null)
                {
                    try
                    {
                        // The empty filter keeps all current rows; an empty table skips the
                        // return, and null comes back.
                        DataView dataView = new DataView(this.DataTable, "", this.SortName, DataViewRowState.CurrentRows);
                        if (dataView.Count > 0)
                            return dataView[0][ValueName];
                    }
                    catch { }
                }
                return dd;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
    }
}
