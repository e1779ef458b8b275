/*
 * Wraps RuleParameter for WPF data binding. Name, ValueString, Caption, ReadOnly and KeyValues are
 * redeclared with new so that their setters raise PropertyChanged. The value is kept twice:
 * ValueDouble holds the Revit API internal value, and ValueString holds the display text. The
 * MyUnit helpers convert between the two, optionally as fractional text. The typed getters parse
 * ValueString and fall back to a caller's default on failure. IDataErrorInfo validation is handed
 * to an optional callback.
 */
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic; 
using System.Linq;
using System.Windows.Markup;
using System.ComponentModel;  

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.RP
{
    public class RuleParameterExtended : RuleParameter, INotifyPropertyChanged, IDataErrorInfo
    {

        /// <summary>
        /// This flag is static, so it applies to every instance at once. When it is true,
        /// SetValueDouble replaces the plain numeric text with fractional text.
        /// </summary>
        public static bool USE_FRACTIONAL = true;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }




        bool _isVisible = true;
        public bool IsVisible
        {
            get { return this._isVisible; }
            set { this._isVisible = value; OnPropertyChanged("IsVisible"); }
        }


        #endregion

        public RuleParameterExtended()
        {

        }


        /// <summary>
        /// The new modifier hides the base member, so change notification happens only when code
        /// goes through a RuleParameterExtended reference; setting the value through a
        /// RuleParameter reference raises no event.
        /// </summary>
        new public string Name
        {
            get
            {
                return base.Name;
            }
            set
            {


                base.Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Nothing here keeps this value in step with ValueString or ValueDouble.
        /// </summary>
        object _valueObject;

        public object ValueObject
        {
            get { return _valueObject; }
            set { _valueObject = value; OnPropertyChanged("ValueObject"); }
        }

        new public string ValueString
        {
            get
            {
                 
                return base.ValueString;
            }
            set
            {
                base.ValueString = value;
                OnPropertyChanged("ValueString");
            }
        }

        new public string Caption
        {
            get
            {
                return base.Caption;
            }
            set
            {
                base.Caption = value;
                OnPropertyChanged("Caption");
            }
        }

        new public bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                OnPropertyChanged("ReadOnly");
            }
        }

        new public List<KeyValue> KeyValues
        {
            get
            {
                return base.KeyValues;
            }
            set
            {
                base.KeyValues = value;
                OnPropertyChanged("KeyValues");
            }
        }

        /// <summary>
        /// Group and Format are set without notification. SetValueDouble then fills in DataType,
        /// ValueString, ValueDouble and UnitType from the internal value.
        /// </summary>
        public RuleParameterExtended(Document document, string name, string caption, UnitType unitType, double value, string format, bool useRevitRounding = false, Boolean readOnly = false, string group = "")
        {
            Group = group;
            Format = format;

            this.Name = name;
            this.Caption = caption;
            this.ReadOnly = readOnly;
            this.SetValueDouble(document, unitType, value, useRevitRounding);
        }



        #region get methods


        /// <summary>
        /// The default goes through the same CovertToAPI conversion as a parsed value, so the
        /// caller must give it in display units.
        /// </summary>
        public double GetValueDouble(Document document, UnitType unitType, double defauldValue)
        {
            double ret = GetValueDouble(defauldValue);
            return MyUnit.CovertToAPI(ret, document, unitType);
        }
        /// <summary>
        /// Tries to resolve the value string as a double; returns the default value otherwise.
        /// </summary>
        /// <returns></returns>
        public double GetValueDouble( double defauldValue)
        {
            double ret = defauldValue;
            try
            {

                ret = Convert.ToDouble(this.ValueString);

                return ret;

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetValueDouble(string name, double defauldValue)  ", e, this);

            }
            return ret;
        }


        /// <summary>
        /// Text that is not a whole number, such as "2.5", returns the default; the exception is
        /// swallowed and not logged.
        /// </summary>
        public Int32 GetValueInteger(Int32 defauldValue)
        {
            Int32 ret = defauldValue;


            try
            {

                ret = Convert.ToInt32(this.ValueString);

                return ret;

            }
            catch (Exception e)
            {

            }

            return ret;
        }







        public string GetValueString()
        {


            try
            {

                string ret = this.ValueString;





                return ret;

            }
            catch (Exception e)
            {




            }
            return null;

        }

        public Boolean GetValueBoolean()
        {


            Boolean ret = false;
            try
            {

                // Convert.ToBoolean accepts "True" or "false" in any case and returns false for
                // null; other text such as "1" throws, so false is returned.
                ret = Convert.ToBoolean(this.ValueString);
                return ret;


            }
            catch (Exception e)
            {





            }

            return ret;
        }


        #endregion
        #region methods



        #region keyvalue


        /// <summary>
        /// The list is created on first use through the KeyValues setter, so PropertyChanged fires
        /// only when the list is created, not on each Add.
        /// </summary>
        public void AddKeyValue(string Key, string Value, string tag = "")
        { 
            if (this.KeyValues == null)
            {
                this.KeyValues = new List<KeyValue>();
            }
            KeyValue kv = new KeyValue(Key, Value);
            kv.Tag = tag;
            this.KeyValues.Add(kv);
        }

        #endregion


        #region Helpers

        public void SetDataType(Type type)
        {
            this.DataType = type;
            // DataTypeString keeps the type name for serialization, and SetDataFromSerialization
            // later resolves it back into DataType.
            this.DataTypeString = type.ToString();
        }

        /// <summary>
        /// This sets the DataType to Type: double. 
        /// </summary>
        /// <param name="valueDouble"></param>
        /// <param name="unitType"></param>
        public void SetValueDouble(Document _document, UnitType unitType, double valueDouble, bool useRevitRounding = false)
        {
            // The valueDouble argument is in API internal units. It is converted to display units
            // either with the display unit's rounding or plainly. If the conversion fails, the raw
            // value is used.
            this.SetDataType(typeof(double));
            double value = 0;
            if (useRevitRounding)
            {
                try
                {
                    value = MyUnit.ConvertFromApiWithRounding(valueDouble, _document.GetUnits().GetFormatOptions(unitType).DisplayUnits, unitType, _document);
                }
                catch { value = valueDouble; }
            }
            else
            {
                try
                {
                    value = MyUnit.CovertFromAPI(_document, unitType, valueDouble);
                }
                catch
                { value = valueDouble; }
            }

            this.ValueString = Convert.ToString(value);

            if (USE_FRACTIONAL)
            {
                // When the flag is set, this overwrites the text built on the line above, and the
                // conversion starts again from the raw internal value.
                this.ValueString = MyUnit.CovertFromAPI_Fractional(_document, unitType, valueDouble, true, 3);
            }
            // UnitType is nullable, so storing it here is what later lets SetDataFromSerialization
            // convert the value.
            this.ValueDouble = valueDouble;
            this.UnitType = unitType;

        }
        #endregion
        #region Serialization methods

        /// <summary>
        /// sets the appdata valuestring in the valuestring. Must be called before exported or read from File.
        /// </summary>
        /// <param name="document"></param>
        public void SetDataFromSerialization(Document document)
        {
            // Type.GetType returns null for a name it cannot resolve, and DataType is then null.
            DataType = Type.GetType(DataTypeString);
            if (UnitType != null)
            {
                UnitType unitType = UnitType.Value;

                double valueDouble = this.ValueDouble;
                try
                {
                    valueDouble = MyUnit.CovertFromAPI(document, unitType, this.ValueDouble);
                }
                catch
                { }
                // The text is rebuilt from ValueDouble and rounded to three places, with no
                // fractional formatting; for example, 1.23456 gives "1.235". If the conversion
                // fails, the internal value itself is written.
                this.ValueString = Math.Round(valueDouble, 3).ToString();
            }
        }



        #endregion

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Must be used for the Validate Method
        /// </summary>
        public string Error
        {
            get
            {
                // The object-level error is always null, so errors show up only through the
                // per-property indexer.
                return null;
            }
        }

        public Func<RuleParameterExtended, string> ValidationCallback;
        /// <summary>
        /// The column name is ignored: every property gets the same message from the callback, and
        /// null means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                if (ValidationCallback != null)
                {
                    return ValidationCallback(this);
                }

                return null;
            }
        }

        #endregion

        #region FRACTIONAL
        public double GetValueDoubleFromDoubleOfFractional(Document document, UnitType unitType, double defauldValue)
        {
            // Fractional text is converted straight to an API value without using document or
            // unitType. Any other text is parsed and converted by GetValueDouble.
            if (MyUnit.IsFractionalValue(this.ValueString))
            {
                return MyUnit.ConvertFractionalStringToApi(this.ValueString);
            }
            else
            {
                return GetValueDouble(document, unitType, defauldValue);

            }
        }
        /// <summary>
        /// use this for Validation.
        /// </summary>
        /// <returns></returns>
        public double GetValueDoubleFromDoubleForValidation(double defauldValue)
        {

            // Fractional text becomes an API value, while other text is returned as parsed, with
            // no unit conversion.
            if (MyUnit.IsFractionalValue(this.ValueString))
            {
                return MyUnit.ConvertFractionalStringToApi(this.ValueString);
            }
            else
            {
                return  GetValueDouble(defauldValue);
            }

        }

        #endregion
    }
}
