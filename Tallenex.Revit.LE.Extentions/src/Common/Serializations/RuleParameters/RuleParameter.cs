/*
 * Describes one parameter of a rule so it can be edited in a grid dialog and saved as XML. A
 * number keeps its API value in ValueDouble and its display text, converted through the document's
 * units, in ValueString. DataType is not serialized, so DataTypeString carries it and
 * SetDataFromSerialization must be called after loading to restore the type and text. The
 * SetDataSource methods fill a grid cell from KeyValues or from DataSource: a combo box for
 * either, or read-only text.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
#endregion //Namespaces
namespace Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameter
    {
        //Name that you see in Revit database.
        public string Name;
        //Name that you see in dialog box.
        public string Caption;
        public string Format = "{ 0, 0 }";
        public string Group;
        public string ValueString;

        [System.Xml.Serialization.XmlIgnore]
        public string ToolTipDescription;
        [System.Xml.Serialization.XmlIgnore]
        public Type DataType;
        public string DataTypeString;
        public List<KeyValue> KeyValues;
        public DataSourceData DataSource;
        public bool ReadOnly = false;
        public bool Separtator = false;
        public double ValueDouble;
        public UnitType? UnitType;
        public bool Hidden = false;
        /// <summary>
        /// KeyValues is created on the first add; a repeated key is appended again without any
        /// check.
        /// </summary>
        public void AddKeyValue(string Key, string Value)
        {
            if (KeyValues == null)
            {
                KeyValues = new List<KeyValue>();
            }
            KeyValues.Add(new KeyValue(Key, Value));
        }
        /// <summary>
        /// Keeps DataType and DataTypeString in step; a null type throws when ToString is called.
        /// </summary>
        public void SetDataType(Type type)
        {
            this.DataType = type;
            this.DataTypeString = type.ToString();
        }
        /// <summary>
        /// Replaces the caller's cell with a combo box that lists KeyValues, shows each Value and
        /// stores its Key. The cell is passed by ref so the new cell replaces the old reference.
        /// Throws if KeyValues is null.
        /// </summary>
        public void SetDataSource(ref DataGridViewCell cell )
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("Key");
            dataTable.Columns.Add("Value");
            foreach (var i in this.KeyValues)
            {
                dataTable.Rows.Add(i.Key, i.Value);
            }
            var c = new DataGridViewComboBoxCell();
            c.DataSource = dataTable;
            c.ValueMember = "Key";
            c.DisplayMember = "Value";
            cell = c;
        }
        /// <summary>
        /// Setting Sort on DefaultView changes the shared table's view, so the sort stays for
        /// anyone else bound to it.
        /// </summary>
        public void SetDataSource1(ref DataGridViewCell cell)
        {
            var c = new DataGridViewComboBoxCell();
            if (this.DataSource.SortName != null)
            {
                this.DataSource.DataTable.DefaultView.Sort = this.DataSource.SortName;
            }
            c.DataSource = this. DataSource.DataTable.DefaultView;
            c.ValueMember = this.DataSource.ValueName;
            c.DisplayMember = this.DataSource.DisplayName;
            cell = c;
        }
        /// <summary>
        /// Keeps the caller's cell and shows the data source's value strings as read-only text
        /// instead of a combo box.
        /// </summary>
        public void SetDataSource2(ref DataGridViewCell cell)
        {
            cell .Value = this.DataSource.ValueStrings_ToString();
            cell.ReadOnly = true;
        }
        
        /// <summary>
        /// If the unit conversion throws, the raw API value is shown unconverted, while ValueDouble
        /// always keeps the unconverted input.
        /// </summary>
        public void SetValueDouble(Document _document, UnitType unitType, double valueDouble, bool useRevitRounding = false)
        {
            SetDataType(typeof(double));
            double fromAPI = 0;

            if (useRevitRounding)
            {
                try
                {
                    fromAPI = MyUnit.ConvertFromApiWithRounding(valueDouble, _document.GetUnits().GetFormatOptions(unitType).DisplayUnits, unitType, _document);
                }
                catch
                {
                    fromAPI = valueDouble;
                }
            }
            else 
            {
                try
                {
                    fromAPI = MyUnit.CovertFromAPI(_document, unitType, valueDouble);
                }
                catch
                {
                    fromAPI = valueDouble;
                } 
            }
            // Convert.ToString uses the current culture, so the decimal separator follows the
            // user's settings.
            this.ValueString = Convert.ToString(fromAPI);

            this.ValueDouble = valueDouble;
            this.UnitType = unitType;
        }
        /// <summary>
        /// Returns the ObjectValueName column of the one row whose ValueName equals fieldValue.
        /// Returns null when there is no table, when zero or several rows match, or when an error
        /// occurs, which is logged.
        /// </summary>
        public object GetValueObject(string fieldValue)
        {
            try
            {
                if (DataSource != null && DataSource.DataTable != null)
                {
                    DataView dv = DataSetUtilities.GetDataView(DataSource.DataTable, DataSource.ValueName, fieldValue );
                    if (dv.Count == 1)
                    {
                        return dv[0][DataSource.ObjectValueName];
                    }
                }
            }
            catch ( Exception ex )
            {
                DebugUtilities.WriteLine(" GetValueObject()  ", ex, this);
            }
            return null;
           
        }
        
        /// <summary>
        /// ValueString is rebuilt only when a UnitType was saved; otherwise the stored text is kept
        /// as it is.
        /// </summary>
        public void SetDataFromSerialization(Document document)
        {
            this.DataType = Type.GetType(this.DataTypeString);

            if (this.UnitType != null)
            {
                var unit = (UnitType)this.UnitType;
                var valueDouble = this.ValueDouble;
                try
                {
                    // On failure the stored API value is used unconverted.
                    valueDouble = MyUnit.CovertFromAPI(document, unit, ValueDouble);
                }
                catch
                {
                   
                }
                // Rounds to three decimals, so 2.34567 becomes "2.346".
                this.ValueString = Math.Round(valueDouble, 3).ToString(); ; 
            }
        }
        

        /// <summary>
        /// Stores the value that matches the current display choice in the data source and marks
        /// the type as DataSourceData.
        /// </summary>
        public void UpdateDataSource(string caption)
        {
            var valueName = DataSource.GetValueByDisplayName();
            Caption = caption;
            SetDataType(typeof(DataSourceData));
            ValueString = valueName;
        }

    }
   
}
