using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;
using System.Windows;


namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// One split data row. Values are read by column position, or by parameter name through the
    /// name-to-column map.
    /// </summary>
    public class FamilyDataRow
    {

        private string[] dataLine;
        private Dictionary<string, int> parameterIndex;
        private bool replace;

        internal FamilyDataRow(string[] dataLine, Dictionary<string, int> parameterIndex)
        {
            this.dataLine = dataLine;
            this.parameterIndex = parameterIndex;

            var ci = CultureInfo.CurrentCulture;
            // The data uses "." as the decimal separator. When the current culture uses another
            // separator, it is swapped in before parsing. For example, "1.5" becomes "1,5" and
            // parses to 1.5.
            replace = ci.NumberFormat.NumberDecimalSeparator != ".";
        }

        public string this[int key]
        {
            get
            {
                return dataLine[key];
            }
        }

        public string this[string key]
        {
            get
            {
                // An unknown name throws from the dictionary lookup.
                return dataLine[parameterIndex[key]];
            }
        }

        public double GetAsDouble(string key)
        {
            string valStr = dataLine[parameterIndex[key]];

            if (replace)
            {
                valStr = valStr.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            // Empty or non-numeric text throws a FormatException.
            return Double.Parse(valStr);
        }

        /// <summary>
        /// Any positive number means true. For example, "1" gives true, while "0" or "-1" gives
        /// false.
        /// </summary>
        public bool GetAsBool(string key)
        {
            double val = GetAsDouble(key);

            if (val > 0)
            { return true; }
            else
            { return false; }
        }
    }
}
