/*
 * Holds a named list of RuleParameter entries together with display settings (caption and value
 * widths, picture order, visualisation size, resource info), and reads and writes the whole set as
 * XML through ApplicationData. Each parameter keeps its value as a string, and the typed getters
 * find a parameter by Name and convert that string. When no parameter matches or the string cannot
 * be converted, they fall back to a default value or null. Values are edited by round-tripping
 * through a DataTable (ToDataTable, then one of the Refresh methods) or through a grid control.
 * For a double with a unit type, the table shows the value converted out of Revit API units, and
 * it is converted back into API units on refresh through MyUnit. A set read from XML needs Init or
 * the full Deserialize overload to restore data types and data sources before its values are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;

using Tallenex.Mui;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using System.Xml.Serialization;
using System.Resources;

namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameterSet
    {
        #region Property

        /// <summary>
        /// Table name given to the empty, schema-only table that is paired with a data source's
        /// real table, both in AddRuleParameter1 and when Deserialize rebinds sources through
        /// SetData.
        /// </summary>
        [XmlIgnore]
        static public string Selected_TableName = "Selected";

        public string Name;
        public string Caption;
        /// <summary>
        /// Order matters: Refresh(RuleParameterSetControl, Document) pairs entry i with grid row i.
        /// The parameterless constructor leaves this null; only the unit, format and string
        /// AddRuleParameter overloads create it.
        /// </summary>
        public List<RuleParameter> RuleParameters;
        public int CaptionWidth;
        public int ValueWidth;
        /// <summary>
        /// Base file name without extension; the parameterless Serialize appends ".xml" to it.
        /// </summary>
        public string SerializationName;
        /// <summary>
        /// After the full Deserialize overload, its Resource member is set from the supplied
        /// managers, but only when both Value and BaseName are non-empty and a matching manager is
        /// found.
        /// </summary>
        public RuleParameterSetResourceManager Resource;
        public List<String> PictureSort;
        /// <summary>
        /// Read by GetSize, which converts it to a System.Drawing.Size.
        /// </summary>
        public SizeAc VisualisationSize;

        #endregion

        #region Constructor

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; all fields, including
        /// RuleParameters, are left at their defaults.
        /// </summary>
        public RuleParameterSet()
        {

        }
        #endregion

        #region Public Methodes
        /// <summary>
        /// Builds "Caption=Value;" for each parameter in list order, e.g. two entries give
        /// "Width=200;Height=50;". Throws if RuleParameters is null.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            foreach (RuleParameter rp in RuleParameters)
                {
                    str = str + rp.Caption + "=" + rp.ValueString + ";";
                }
            return str;
        }
        /// <summary>
        /// Parses the stored string as in the overload below, then converts the number into Revit
        /// API units for unitType. The default is converted too when no parameter matches.
        /// </summary>
        public double GetValueDouble(Document document, UnitType unitType, string name, double defauldValue)
        {
            double valueDouble = GetValueDouble(name, defauldValue);
            return MyUnit.CovertToAPI(valueDouble, document, unitType);

        }
        public double GetValueDouble(string name, double defauldValue = 0)
        {
            double value = defauldValue;
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == name)
                    {
                        value = Convert.ToDouble(rp.ValueString);
                        return value;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueDouble(string name, double defauldValue)  ", ex, this);
            }
            return value;
        }
        /// <summary>
        /// Unlike GetValueDouble, this does not parse ValueString; it returns the ValueDouble
        /// member, which the Refresh methods set to the API-unit value.
        /// </summary>
        public double GetValueDouble1(string name, double defauldValue)
        {
            double value = defauldValue;
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == name)
                    {
                        return rp.ValueDouble;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueDouble1(string name, double defauldValue)  ", ex, this);
            }
            return value;
        }
        /// <summary>
        /// Any conversion or lookup failure is swallowed silently and the default is returned.
        /// </summary>
        public int GetValueInteger(string name, int defauldValue)
        {
            int value = defauldValue;
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == name)
                    {
                        value = Convert.ToInt32(rp.ValueString);
                        return value;
                    }
                }
            }
            catch
            {
            }
            return value;
        }
        /// <summary>
        /// Returns the raw string of the first parameter with this name, or null when none matches.
        /// </summary>
        public string GetValueString(string name)
        {
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == name)
                    {
                        return rp.ValueString;
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// The loop has no break, so with duplicate names the last convertible match wins.
        /// Convert.ToBoolean accepts "True"/"False" in any case; a missing name gives false.
        /// </summary>
        public bool GetValueBoolean(string name)
        {
            bool value = false;
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == name)
                    {
                        value = Convert.ToBoolean(rp.ValueString);
                    }
                }
            }
            catch
            {
            }
            return value;
        }
        /// <summary>
        /// Produces the editable table consumed by Refresh(DataTable, Document). Columns are Name,
        /// the RuleParameter object itself, Caption and Value, with one row per parameter in list
        /// order.
        /// </summary>
        public DataTable ToDataTable(Document document = null)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("RuleParameter", typeof(RuleParameter));
            dt.Columns.Add("Caption");
            dt.Columns.Add("Value");
            foreach (RuleParameter rp in this.RuleParameters)
            {
                // Value starts as the raw string; the block below may overwrite it with a
                // display-unit number.
                DataRow dr = dt.Rows.Add(rp.Name, rp, rp.Caption, rp.ValueString);
                try
                {
                    // Only doubles with a unit type are converted, and only when a document is
                    // given. ValueDouble is taken from API units into the document's units and
                    // rounded to 3 decimals, so 1234.56789 is shown as "1234.568". Any failure
                    // keeps the raw string.
                    if (document != null && rp.DataType.Equals(typeof(double)) && rp.UnitType.HasValue)
                    {
                        var unitType = rp.UnitType.Value;
           
                        var a = MyUnit.CovertFromAPI(document, unitType, rp.ValueDouble);
                        dr["Value"] = Math.Round(a, 3).ToString();
                    }
                }
                catch
                {
                }
            }
            return dt;
        }
        /// <summary>
        /// Reverse of ToDataTable: copies each row's Value back into the parameter with the same
        /// Name. Any exception, including a null table, is swallowed.
        /// </summary>
        public void Refresh(DataTable oDataTable, Document document = null)
        {
            try
            {
                // An empty table leaves every parameter unchanged.
                if (oDataTable.Rows.Count == 0)
                {
                    return;
                }

                DataView dv = null;
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    dv = null;
                    // The RowFilter expression needs single quotes doubled, so a name a'b becomes
                    // the filter [Name]='a''b'. A null Name filters on the empty string.
                    dv = new DataView(oDataTable, "[Name]='" + (rp.Name ?? string.Empty).Replace("'", "''") + "'", "", DataViewRowState.CurrentRows);

                    // A parameter is updated only when exactly one row has its name; zero or
                    // duplicate rows skip it.
                    if (dv != null && dv.Count == 1)
                    {
                        rp.ValueString = dv[0]["Value"].ToString();

                        try
                        {
                            // Converts the edited display-unit text back into API units for
                            // ValueDouble; text that does not parse sets ValueDouble to 0.
                            if (document != null && rp.DataType.Equals(typeof(double)) && rp.UnitType.HasValue)
                            {
                                try
                                {
                                    var unitType = rp.UnitType.Value;
                 
                                    var a = MyUnit.CovertToAPI(Convert.ToDouble(rp.ValueString), document, unitType);
                                    rp.ValueDouble = a;
                                }
                                catch
                                {
                                    try
                                    {
                                        rp.ValueDouble = 0;
                                    }
                                    catch
                                    {
                                        
                                    }
                                }
                                
                            }
                            // For sources not built on a DataSet, the Value cell holds display
                            // text, so the selection is set by display name.
                            if (rp.DataSource != null && rp.DataSource.DataSourceType != DataSourceDataType.DataSet)
                            {
                                rp.DataSource.SetSelectedDisplayName(dv[0]["Value"].ToString());
                            }
                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same lookup as Refresh, but also requires the row's IsValueChanged column to equal
        /// "True" (the text of true.ToString()). The table must have that column, or the DataView
        /// throws and the whole call is silently abandoned.
        /// </summary>
        public void RefreshOnlyChangedData(DataTable oDataTable)
        {
            try
            {
                if (oDataTable.Rows.Count == 0)
                {
                    return;
                }

                DataView dv = null;
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    dv = null;

                    dv = new DataView(oDataTable, " [Name]='" + (rp.Name ?? string.Empty).Replace("'", "''") + "' AND [IsValueChanged]='"+true.ToString()+"'    ", "", DataViewRowState.CurrentRows);

                    if (dv != null && dv.Count == 1)
                    {
                        // Only ValueString is copied here; ValueDouble and data-source selections
                        // are not updated.
                        rp.ValueString = dv[0]["Value"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Reads values straight from the control's grid, assuming row i shows parameter i, so the
        /// grid must list at least as many rows in the same order. Returns false without finishing
        /// when a cell is marked invalid or a unit value does not parse; parameters handled before
        /// that point keep their new values.
        /// </summary>
        public bool Refresh(RuleParameterSetControl control, Document doc)
        {
            try
            {
                DataGridView dataGridView = control.dataGrid;
                for (int i = 0; i < this.RuleParameters.Count; i++)
                {
                    RuleParameter rp = this.RuleParameters[i];
                    DataGridViewRow dataGridViewRow = dataGridView.Rows[i];
                    // A red background on the value cell marks input that was flagged as invalid;
                    // the warning is shown and no further rows are read.
                    if (dataGridViewRow.Cells[GlobalConstantsBid.Value_ColumnName].Style.BackColor == System.Drawing.Color.Red)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageWrongData"), MessageBoxIcon.Warning);
                        return false;
                    }

                    RuleParameter rp1 = dataGridViewRow.Cells["RuleParameter"].Value as RuleParameter;
                    // The row's RuleParameter cell must carry a parameter of the same name,
                    // otherwise the row is skipped.
                    if (rp1 != null && rp1.Name == rp.Name)
                    {
                        rp.ValueString = dataGridViewRow.Cells["Value"].Value.ToString();
                        if (rp.UnitType.HasValue)
                        {
                            var unitType = rp.UnitType.Value;
                            var valueDouble = 0d;
                            try
                            {
                                // For parameters with a unit type the text must parse as a number;
                                // otherwise the user is warned and the method returns false.
                                valueDouble = Convert.ToDouble(rp.ValueString);
                            }
                            catch
                            {
                                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageWrongData"), MessageBoxIcon.Warning);
                                return false;
                            }

                            var a = valueDouble;
                            // If the unit conversion throws, the unconverted number is stored as
                            // ValueDouble.
                            try
                            {
                                a = MyUnit.CovertToAPI(valueDouble, doc, unitType);
                            }
                            catch
                            {
                            }

                            rp.ValueDouble = a;
                        }
                        if (rp.DataSource != null)
                        {
                            // FormattedValue is the text shown in the cell, e.g. a combo box's
                            // display member, not its underlying value.
                            rp.DataSource.SelectedDisplayName = dataGridViewRow.Cells["Value"].FormattedValue.ToString();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Refresh(RuleParameterSetControl control)  ", ex, this);
            }

            return false;
        }
        /// <summary>
        /// Appends ".xml" to the given name; where the file lands is decided by
        /// ApplicationData.SerializeXml. Failures are logged.
        /// </summary>
        public void Serialize (string serializationName)
        {
            try
            {
                ApplicationData.SerializeXml(this, serializationName + ".xml");
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  Serialize(string serializationName)  ", ex, this);
            }
        }
        /// <summary>
        /// Uses fileName as given, without adding an extension.
        /// </summary>
        public void Serialize2FileName(string fileName)
        {
            try
            {
                ApplicationData.SerializeXml(this, fileName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  Serialize(string fileName)  ", ex, this);
            }
        }
        /// <summary>
        /// Uses SerializationName plus ".xml"; failures are swallowed without logging.
        /// </summary>
        public void Serialize()
        {
            try
            {
                ApplicationData.SerializeXml(this, this.SerializationName + ".xml");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads serializationName + ".xml", then restores each DataType from its stored type name;
        /// Type.GetType returns null for a name it cannot resolve. Any exception is logged and null
        /// returned.
        /// </summary>
        static public RuleParameterSet Init(string serializationName)
        {
            try
            {
                RuleParameterSet ruleParameterSet = ApplicationData.DeserializeXml(typeof(RuleParameterSet), serializationName + ".xml") as RuleParameterSet;
           
                foreach (RuleParameter rp in ruleParameterSet.RuleParameters)
                {
                    rp.DataType = Type.GetType(rp.DataTypeString);
                }
                return ruleParameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("RuleParameterSet Init(string serializationName)", ex);

            }
            return null;
        }
        /// <summary>
        /// Adds a numeric parameter whose value is set through SetValueDouble with the unit type,
        /// and creates the list when it is still null. Names are not checked for duplicates;
        /// lookups such as GetRuleParameter return the first match.
        /// </summary>
        public RuleParameter AddRuleParameter(Document document, string name, string caption, UnitType unitType, double value, bool useRevitRounding = false, bool readOnly = false, string group = null)
        {
            if(this.RuleParameters == null)
            {
                this.RuleParameters = new List<RuleParameter>();
            }

            RuleParameter rp = new RuleParameter();
            
            rp.Name = name;
            rp.Caption = caption;
            rp.ReadOnly = readOnly;
            rp.Group = group;
            rp.SetValueDouble(document, unitType, value, useRevitRounding);
            
            this.RuleParameters.Add(rp);

            return rp;
        }
        /// <summary>
        /// Same as the overload above but also stores a display format. Its group defaults to ""
        /// instead of null, so DeleteGroup(null) does not match these. Returns nothing.
        /// </summary>
        public void AddRuleParameter(Document document, string name, string caption, UnitType unitType, double value, string format, bool useRevitRounding = false, bool readOnly = false, string group = "")
        {
            if (this.RuleParameters == null)
            {
                this.RuleParameters = new List<RuleParameter>();
            }

            RuleParameter rp = new RuleParameter();
            rp.Group = group;
            rp.Format = format;
            rp.Name = name;
            rp.Caption = caption;
            rp.ReadOnly = readOnly;
            rp.SetValueDouble(document, unitType, value, useRevitRounding);

            this.RuleParameters.Add(rp);
        }
        /// <summary>
        /// Takes the table named exactly like the parameter from the DataSet; the collection
        /// indexer yields null when no such table exists.
        /// </summary>
        public void AddRuleParameter(string name, string caption, DataSet dataSet, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
        {
            DataTable dt = dataSet.Tables[name];
            this.AddRuleParameter(name, caption, dt, DisplayName, ValueName, SortName, ObjectValueName, SelectedDisplayName);
        }
        /// <summary>
        /// Unlike the numeric and string overloads, this one does not create RuleParameters, so the
        /// list must already exist.
        /// </summary>
        public void AddRuleParameter(string name, string caption, DataTable dt, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
        {
            RuleParameter rp = new RuleParameter();
            rp.Name = name;
            rp.Caption = caption;
            rp.DataSource = new DataSourceData(dt, DisplayName, ValueName, SortName, ObjectValueName);
            rp.DataSource.SelectedDisplayName = SelectedDisplayName;
            rp.SetDataType(typeof(DataSourceData));
            this.RuleParameters.Add(rp);
        }
        /// <summary>
        /// Wraps the caller's table in a new DataSet named "Data" holding a copy of the table plus
        /// an empty clone named "Selected" (same columns, no rows). The caller's table is not added
        /// to that DataSet.
        /// </summary>
        public RuleParameter AddRuleParameter1(string name, string caption, DataTable dt, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
        {

            RuleParameter rp = new RuleParameter();
            DataSet oDataSet = new DataSet("Data");
            oDataSet.Tables.Add(dt.Copy());
            DataTable dt1 = dt.Clone();
            dt1.TableName = Selected_TableName;
            oDataSet.Tables.Add(dt1);
            rp.Name = name;
            rp.Caption = caption;
            rp.DataSource = new DataSourceData(oDataSet, DisplayName, ValueName, SortName, ObjectValueName);
            rp.SetDataType(typeof(DataSourceData));
            this.RuleParameters.Add(rp);

            return rp;
        }
        /// <summary>
        /// For a data-source parameter, finds the row whose ValueName column equals the stored
        /// ValueString and returns that row's ObjectValueName column. Returns null when no row or
        /// several rows match, or when the name is unknown.
        /// </summary>
        public object GetValueObject(string name)
        {
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == name)
                    {
                        if (rp.DataSource != null && rp.DataSource.DataTable != null)
                        {
                            DataView dv = DataSetUtilities.GetDataView(rp.DataSource.DataTable, rp.DataSource.ValueName, rp.ValueString);
                            if (dv.Count == 1)
                            {
                                return dv[0][rp.DataSource.ObjectValueName];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueObject(string name)  ", ex);
            }
            return null;

        }
        /// <summary>
        /// Returns family information only for an element from a document with the same PathName as
        /// the given one. "FamilyType" returns the family name, "FamilyNameAndType" the combined
        /// text, and any other key an empty string.
        /// </summary>
        public static string GetDefaultElementName(Document document, Element element, string returnData)
        {
            try
            {
                string familyName = string.Empty;
                string typeName = string.Empty;
                string familyAndTypeName = string.Empty;
                Autodesk.Revit.DB.Mechanical.Space space = null;

                if (element != null)
                {
                    if (document.PathName == element.Document.PathName)
                    {
                        // An element without a category throws here and ends in the catch, which
                        // returns an empty string.
                        string elementCategory = element.Category.Name;

                        ElementInfoCS.GetFamilyAndTypeInfo(element, ref typeName, ref familyName, ref familyAndTypeName, ref space);
                        switch (returnData)
                        {
                            case "FamilyType":
                                {
                                    return familyName;

                                }
                            case "FamilyNameAndType":
                                {
                                    return familyAndTypeName;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDefaultElementName(Element element, string returnData)  ", ex);
            }
            return string.Empty;
        }
        public List<String> GetPictureSort()
        {
            return this.PictureSort;
        }
        /// <summary>
        /// Linear search returning the first parameter with this name, or null. A null list is
        /// logged and also yields null.
        /// </summary>
        public RuleParameter GetRuleParameter(string ruleParameterName)
        {
            try
            {
                foreach (RuleParameter rp in this.RuleParameters)
                {
                    if (rp.Name == ruleParameterName)
                    {
                        return rp;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetRuleParameter(string ruleParameterName)  ", ex, this);
            }
            return null;
        }
        /// <summary>
        /// Removes by reference, so only that exact object is taken out.
        /// </summary>
        public void RemoveRuleParameter(RuleParameter ruleParameter)
        {
            try
            {
                RuleParameters.Remove(ruleParameter);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RemoveRuleParameter(RuleParameter ruleParameter)  ", ex, this);
            }
        }
        /// <summary>
        /// Writes a new set containing only the named parameters, in the order given. Names not
        /// found are skipped, and the file is written only when at least one is found. Only
        /// CaptionWidth, Name, SerializationName and ValueWidth are carried over; the parameter
        /// objects themselves are shared with the source set, not cloned. ".xml" is appended to
        /// fileName.
        /// </summary>
        static public void Serialize(string fileName, RuleParameterSet sourceRuleParameterSet, string[] ruleParametersNames)
        {
            try
            {
                RuleParameterSet ruleParameterSet = new RuleParameterSet();
                ruleParameterSet.RuleParameters = new List<RuleParameter>();
                ruleParameterSet.CaptionWidth = sourceRuleParameterSet.CaptionWidth;
                ruleParameterSet.Name = sourceRuleParameterSet.Name;
                ruleParameterSet.SerializationName = sourceRuleParameterSet.SerializationName;
                ruleParameterSet.ValueWidth = sourceRuleParameterSet.ValueWidth;
                foreach (string ruleParameterName in ruleParametersNames)
                {
                    RuleParameter rp = sourceRuleParameterSet.GetRuleParameter(ruleParameterName);
                    if (rp!=null)
                    {
                        ruleParameterSet.RuleParameters.Add(rp);
                    }
                }
                if (ruleParameterSet != null)
                {
                    if (ruleParameterSet.RuleParameters != null)
                    {
                        if (ruleParameterSet.RuleParameters.Count > 0)
                        {
                            ApplicationData.SerializeXml(ruleParameterSet, fileName + ".xml");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Serialize(string fileName, RuleParameterSet sourceRuleParameterSet, string[] ruleParametersNames)  ", ex);

            }
        }

        /// <summary>
        /// Any exception while reading VisualisationSize yields a 0x0 size.
        /// </summary>
        public System.Drawing.Size GetSize()
        {
            try
            {
                System.Drawing.Size s = new System.Drawing.Size(this.VisualisationSize.Width, this.VisualisationSize.Height);
                return s;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSize()  ", ex, this);
            }

            return new System.Drawing.Size(0, 0);
        }
        /// <summary>
        /// Rebinds the combo box cell of the grid row for parameterName to dt, using the
        /// GlobalConstantsBid display and value columns. It selects the first row, in table order,
        /// whose value is at least value minus 0.001. Example: rows 1.5, 2.0, 2.5 with value 2.0
        /// give a threshold of 1.999 and select 2.0; a value of 2.2 selects 2.5. When no row
        /// qualifies, Value is not assigned here.
        /// </summary>
        static public void SetDataSource(DataGridView dgv, string parameterName, DataTable dt, double value)
        {
            try
            {
                foreach(DataGridViewRow oDataGridViewRow in dgv.Rows)
                {
                    RuleParameter oRuleParameter = oDataGridViewRow.Cells["RuleParameter"].Value as RuleParameter;
                    if (oRuleParameter != null && oRuleParameter.Name == parameterName)
                    {
                        DataGridViewComboBoxCell oDataGridViewComboBoxCell = oDataGridViewRow.Cells["Value"] as DataGridViewComboBoxCell;
                        if (oDataGridViewComboBoxCell != null)
                        {
                            double valueToCompire = value - 0.001;
                            oDataGridViewComboBoxCell.DataSource = null;
                            oDataGridViewComboBoxCell.DataSource = dt;
                            oDataGridViewComboBoxCell.DisplayMember = GlobalConstantsBid.Display_ColumnName;
                            oDataGridViewComboBoxCell.ValueMember = GlobalConstantsBid.Value_ColumnName;
                            foreach (DataRow dr in dt.Rows)
                            {
                                Double dv = Convert.ToDouble(dr[GlobalConstantsBid.Value_ColumnName]);
                                if (dv >= valueToCompire)
                                {
                                    oDataGridViewComboBoxCell.Value = dr[GlobalConstantsBid.Value_ColumnName];
                                    break;
                                }
                            }
                            // Stops after the first row for this parameter that has a combo box
                            // cell.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }
        /// <summary>
        /// Like the numeric overload, but first preselects the first row's value and then switches
        /// to valueSt when some row's value text equals it exactly. An empty table throws at
        /// Rows[0], and the exception is logged.
        /// </summary>
        static public void SetDataSource(DataGridView dgv, string parameterName, DataTable dt, string valueSt, string displayMember, string valueMember)
        {
            try
            {
                foreach (DataGridViewRow oDataGridViewRow in dgv.Rows)
                {
                    RuleParameter oRuleParameter = oDataGridViewRow.Cells["RuleParameter"].Value as RuleParameter;
                    if (oRuleParameter != null && oRuleParameter.Name == parameterName)
                    {
                        DataGridViewComboBoxCell oDataGridViewComboBoxCell = oDataGridViewRow.Cells["Value"] as DataGridViewComboBoxCell;
                        if (oDataGridViewComboBoxCell != null)
                        {
                            oDataGridViewComboBoxCell.DataSource = null;
                            oDataGridViewComboBoxCell.DataSource = dt;
                            oDataGridViewComboBoxCell.DisplayMember = displayMember;
                            oDataGridViewComboBoxCell.ValueMember = valueMember;
                            oDataGridViewComboBoxCell.Value = dt.Rows[0][valueMember].ToString();
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (dr[valueMember].ToString() == valueSt)
                                {
                                    oDataGridViewComboBoxCell.Value = valueSt;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }

        public void DeleteGroup(string name)
        {
            try
            {
                // The matches are copied into a separate list first, because removing from
                // RuleParameters while enumerating a LINQ query over it would throw.
                List<RuleParameter> rpl = this.RuleParameters.Where(item => item.Group == name).ToList();

                if (rpl.Count > 0)
                {
                    for (int i = rpl.Count - 1; i >= 0; i--)
                    {
                        RemoveRuleParameter(rpl[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Removes only the first parameter with this name.
        /// </summary>
        public void RemoveRuleParameter(string parameterName)
        {

            try
            {
                foreach(RuleParameter rp in this.RuleParameters)
                {
                    if(parameterName == rp.Name)
                    {
                        this.RemoveRuleParameter(rp);
                        // The break must follow the removal: continuing a foreach over a List
                        // after changing it throws InvalidOperationException.
                        break;
                    }
                }
               
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Stores the value as "True" or "False", which GetValueBoolean reads back. The list must
        /// already exist.
        /// </summary>
        public RuleParameter AddRuleParameterBoolean(string name, string caption, bool value)
        {
            RuleParameter rp = new RuleParameter();

            rp.Name = name;
            rp.Caption = caption;
            rp.ValueString = value.ToString();
            rp.SetDataType(typeof(bool));
            this.RuleParameters.Add(rp);

            return rp;
        }

        /// <summary>
        /// Reads the file name as given. Unlike Init and the overload below, it does not restore
        /// data types or rebind data sources.
        /// </summary>
        static public RuleParameterSet Deserialize(string fileName)
        {
            try
            {
                RuleParameterSet ruleParameterSet = ApplicationData.DeserializeXml(typeof(RuleParameterSet), fileName) as RuleParameterSet;
           
                return ruleParameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  Deserialize(string fileName)  ", ex);

            }
            return null;
        }

        /// <summary>
        /// When rps is supplied it is post-processed in place and no file is read; otherwise
        /// serializationName + ".xml" is read. It attaches the named resource manager, lets each
        /// parameter restore its data for the document, and rebinds each data source to the table
        /// of the same name in dataTables together with the "Selected" table. Returns null on any
        /// outer failure.
        /// </summary>
        static public RuleParameterSet Deserialize(string serializationName, List<ResourceManager> listResourceManager, DataSet dataTables, Document document, RuleParameterSet rps = null )
        {
            try
            {
                RuleParameterSet ruleParameterSet = rps;

                if(ruleParameterSet == null)
                {
                    ruleParameterSet = ApplicationData.DeserializeXml(typeof(RuleParameterSet), serializationName + ".xml") as RuleParameterSet;
                }

                if (ruleParameterSet == null)
                {
                    return null;
                }
                if (ruleParameterSet.Resource != null)
                {
                    if (!string.IsNullOrEmpty(ruleParameterSet.Resource.Value))
                    {
                        if (!string.IsNullOrEmpty(ruleParameterSet.Resource.BaseName))
                        {
                            ResourceManager res = ResourcesUtilities.GetResourceManager(listResourceManager, ruleParameterSet.Resource.BaseName);
                            if (res != null)
                            {
                                ruleParameterSet.Resource.Resource = res;
                            }
                        }
                    }
                }

                foreach (RuleParameter rp in ruleParameterSet.RuleParameters)
                {
                   rp.SetDataFromSerialization(document);
                    if (rp.DataSource != null)
                    {
                        DataTable dt = null;
                        try
                        {
                            // A missing table leaves the source unbound, and a failure here, e.g.
                            // a null dataTables, skips only this parameter.
                            dt = dataTables.Tables[rp.DataSource.DataTableName];
                            if(dt!=null)
                            {
                                rp.DataSource.SetData(dt, Selected_TableName);
                            }
                        }
                        catch
                        {
                        }
                    }

                }
                return ruleParameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("   Deserialize(string serializationName)  ", ex);

            }
            return null;
        }
        /// <summary>
        /// Opens the parameter editor modally on this set and blocks until it closes.
        /// </summary>
        public void EditData()
        {

            FormRuleParameters frp = new FormRuleParameters(this, this.Caption, false, null);
            frp.ShowDialog();
        }
        /// <summary>
        /// Adds a string parameter and creates the list if needed.
        /// </summary>
        public RuleParameter AddRuleParameter(string name, string caption, string value)
        {
            if (this.RuleParameters == null)
            {
                this.RuleParameters = new List<RuleParameter>();
            }

            RuleParameter rp = new RuleParameter();

            rp.Name = name;
            rp.Caption = caption;
            rp.ValueString = value;
            rp.SetDataType(typeof(string));
            this.RuleParameters.Add(rp);

            return rp;
        }

        public void UpdateRuleParameterDataSource(string name, string caption)
        {
            // GetRuleParameter returns null for an unknown name, so this line throws in that case.
            RuleParameter rp = this.GetRuleParameter(name);
            rp.UpdateDataSource(caption);
        }
        #endregion
    }
}
