/*
 * Wraps a serialized rule parameter so a data-bound form can edit it. Each redeclared setter
 * writes through to the base property and then raises PropertyChanged, and the IDataErrorInfo
 * indexer reports errors through an optional ValidationCallback. Numbers are held twice:
 * ValueDouble keeps the value exactly as passed in, and ValueString holds the text for display,
 * produced by MyUnit conversions for the document and unit type. The GetValue methods parse
 * ValueString back, falling back to a supplied default when parsing throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.UnitUtilitiesLD;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.RP
{
	public class RuleParameterExtended : Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters.RuleParameter, INotifyPropertyChanged,IDataErrorInfo
    {
   
   

		/// <summary>
		/// Static, so it is shared by every instance; when true, SetValueDouble throws away the
		/// rounded decimal text and uses MyUnit's fractional text instead.
		/// </summary>
		public static bool USE_FRACTIONAL =true;
        
      #region PropertyChanged

	        

	        #region PropertyChanged

	        public event PropertyChangedEventHandler PropertyChanged;

	        protected void OnPropertyChanged(string name)
	        {
		        // Copying the delegate first means a handler removed between the null check and
		        // the call cannot cause a NullReferenceException.
		        PropertyChangedEventHandler handler = PropertyChanged;
		        if (handler != null)
		        {
			        handler(this, new PropertyChangedEventArgs(name));
		        }
	        }


	        #endregion


        #endregion

       

       

        #region vista

        bool _isVisible = true;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged("IsVisible"); }
        }


        #endregion

        public RuleParameterExtended()
        {
           

        }
		 #region Properties

		/// <summary>
		/// These members are declared with new, so they hide the base members rather than override
		/// them; code that holds a plain RuleParameter reference sets the base property and raises
		/// no event.
		/// </summary>
		public new String Name
        {
            get { return base.Name; }
            set { base.Name = value;  OnPropertyChanged("Name"); }
        }

		public  object ValueObject
        {
            get { return _valueObject; }
			set { _valueObject = value; OnPropertyChanged("ValueObject"); }
        }

		public new string ValueString
        {
            get { return base.ValueString; }
			set { base.ValueString = value; OnPropertyChanged("ValueString"); }
        }

		public new string Caption
        {
            get { return base.Caption; }
			set { base.Caption = value; OnPropertyChanged("Caption"); }
        }

		public new bool ReadOnly
        {
            get { return base.ReadOnly; }
			set { base.ReadOnly = value; OnPropertyChanged("ReadOnly"); }
        }

		public new List<KeyValue> KeyValues
        {
            get { return base.KeyValues; }
			set { base.KeyValues = value; OnPropertyChanged("KeyValues"); }
        }

		/// <summary>
		/// Returns null for a valid value; when no callback is assigned, the indexer reports no
		/// error for any property.
		/// </summary>
		public Func<RuleParameterExtended, string> ValidationCallback;

		private object _valueObject;

		#endregion

        /// <summary>
        /// Group and Format are assigned before the notifying setters; no handler can be subscribed
        /// yet, so no events fire. SetValueDouble runs last and fills DataType, ValueString,
        /// ValueDouble and UnitType.
        /// </summary>
        public RuleParameterExtended(Document document, string name, string caption, UnitType unitType, double value, string format, bool useRevitRounding = false, bool readOnly = false, string group = "")
			: base()
		{

		
			this.Group = group;
            this.Format = format; ;
            Name = name;
            Caption = caption;

            ReadOnly = readOnly;

            SetValueDouble(document, unitType, value, useRevitRounding);
        }

        /// <summary>
        /// When parsing fails, the default is also passed through CovertToAPI, so callers must give
        /// the default in display units rather than API units.
        /// </summary>
        public double GetValueDouble(Document document, UnitType unitType, double defauldValue)
        {

            double valueDouble = GetValueDouble(defauldValue);

            valueDouble = MyUnit.CovertToAPI(valueDouble, document, unitType);
            return valueDouble;

        }

        public double GetValueDouble(double defauldValue)
        {
            double valueDouble = defauldValue;
            try
            {
                        valueDouble = System.Convert.ToDouble(ValueString);
                  return valueDouble;
            }
            catch (Exception e)
            {
                Utilities.DebugUtilities.WriteLine(" GetValueDouble(string name, double defauldValue)  ", e, this);
            }

           return valueDouble;
        }


        public int GetValueInteger(int defauldValue)
        {
            int valueInt = defauldValue;

            try
            {
                // A null string gives 0. Text like "2.5", or a number outside the Int32 range,
                // throws and yields the default.
                valueInt = System.Convert.ToInt32(ValueString);
                return valueInt;
            }
            catch (Exception)
            {
            }
            return valueInt;
        }

        public string GetValueString()
        {

            try
            {
                return ValueString;
            }
            catch (Exception)
            {
            }

            return null;
        }
        public Boolean GetValueBoolean()
        {
            Boolean valueBool = false;
            try
            {
                // Only "true" or "false", in any letter case, parse; any other text leaves the
                // result false.
                valueBool = System.Convert.ToBoolean(ValueString);
            }
            catch (Exception)
            {
            }
            return valueBool;
        }

        public void AddKeyValue(string Key, string Value, string tag="")
        {
            // The list is created through the notifying setter, but adding items to it raises no
            // event. Duplicate keys are accepted.
            if (KeyValues == null) KeyValues = new List<KeyValue>();
            var newKeyValue = new KeyValue(Key, Value);
            newKeyValue.Tag = tag;
            KeyValues.Add(newKeyValue);

        }
        public void SetDataType(Type type)
        {
            DataType = type;
            DataTypeString = type.ToString();
        }

        public void SetValueDouble(Document _document, UnitType unitType, double valueDouble, bool useRevitRounding = false)
        {
            SetDataType(typeof (double));

            double convertValue = 0;

            // The rounding path reads the document's current display units for this unit type. On
            // any exception, the raw API value becomes the text.
            if (useRevitRounding)
            {
                try
                {
                    convertValue = MyUnit.ConvertFromApiWithRounding(valueDouble, _document.ProjectUnit.get_FormatOptions(unitType).Units,unitType, _document);
                }
                catch
                {
                    convertValue = valueDouble;
                }
            }
            else
            {
                try
                {
                    // Rounds to three decimals, e.g. a converted 1.23456 becomes 1.235.
                    convertValue = System.Math.Round(MyUnit.CovertFromAPI(_document,unitType, valueDouble),3);
                }
                catch
                {
                    convertValue = valueDouble;
                }
            }

			ValueString = Convert.ToString(convertValue);
			if (USE_FRACTIONAL) {
				// The fractional text is built from the raw valueDouble, not from convertValue.
				ValueString = MyUnit.CovertFromAPI_Fractional(_document,unitType, valueDouble, true, 3);
			}

            // ValueDouble keeps the API value unchanged. UnitType is recorded so that
            // SetDataFromSerialization can rebuild the text later.
            ValueDouble = valueDouble;

            UnitType = unitType;
        }

        public void SetDataFromSerialization(Document document)
        {
            // Type.GetType returns null when DataTypeString cannot be resolved.
            DataType = Type.GetType(DataTypeString);

            // Without a unit type, the loaded ValueString is kept. This path ignores
            // USE_FRACTIONAL and always writes decimal text.
            if (UnitType != null)
            {
                var unitType = (UnitType)UnitType;

                var convertValue = ValueDouble;

                try
                {
                    convertValue = MyUnit.CovertFromAPI(document, unitType ,ValueDouble);
                }
                catch
                {
                }

                ValueString = Math.Round(convertValue, 3).ToString();
            }

        }

        #region IDataErrorInfo Members

        public string Error
        {
            // Always null, so no object-level error is reported; errors come only per property
            // through the indexer.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;

                if (ValidationCallback != null)
                {
                    // The callback ignores columnName, so the same message is shown for every
                    // bound property.
                    result = ValidationCallback(this);
                }

                return result;
            }
        }



		public double GetValueDoubleFromDoubleOfFractional(Document document, UnitType unitType, double defauldValue) {
			// Fractional text is converted without using the document or unit type. Other text is
			// parsed and then unit-converted.
			if (MyUnit.IsFractionalValue(ValueString))
			{
				return MyUnit.ConvertFractionalStringToApi(ValueString);
			}
			return this.GetValueDouble(document, unitType, defauldValue);
		}


		/// <summary>
		/// The fractional path converts through ConvertFractionalStringToApi, while other text is
		/// returned as parsed, with no unit conversion.
		/// </summary>
		public double GetValueDoubleFromDoubleForValidation(double defauldValue) {
			if (MyUnit.IsFractionalValue(ValueString))
			{
				return MyUnit.ConvertFractionalStringToApi(this.ValueString);
			}
			return this.GetValueDouble(defauldValue);
		}

		#endregion
	}
}
