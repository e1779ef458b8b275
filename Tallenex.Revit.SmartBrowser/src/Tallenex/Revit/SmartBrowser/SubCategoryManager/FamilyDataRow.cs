using System;
using System.Collections.Generic;

using System.Globalization;

using Tallenex.Revit.SmartBrowser.ParameterUtils;
namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    /// <summary>
    /// Contains the line of file with data for one family
    /// </summary>
    public class FamilyDataRow
    {
        string[] dataLine;
        Dictionary<string, int> parameterIndex;
        //field to store internal info for convert type
        bool replace;

        /// <summary>
        /// parameterIndex maps parameter names to column positions in dataLine. Numbers in the line
        /// are expected to use '.', so a culture with another decimal separator makes GetAsDouble
        /// rewrite the text before parsing.
        /// </summary>
        internal FamilyDataRow(string[] dataLine, Dictionary<string, int> parameterIndex)
        {
            this.dataLine = dataLine;
            this.parameterIndex = parameterIndex;
            //check for symbol '.'
            replace = (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".");
        }

       /// <summary>
       /// obtains value for specified field
       /// </summary>
       /// <param name="key">zero based index of the field</param>
       /// <returns></returns>
       public string this[int key]
       {
          get
          {
             return dataLine[key];
          }
       }

       /// <summary>
       /// obtains value for specified field
       /// </summary>
       /// <param name="key">name of the parameter (if the family is typical then header words "Key1,...,KeyN should be skipped)</param>
       /// <returns></returns>
       public string this[string key]
        {
           get
            {
                return dataLine[parameterIndex[key]];
            }
        }

       /// <summary>
       /// obtains value for specified field and converts to a double representation, if it is possible
       /// </summary>
       /// <param name="key">name of the parameter (if the family is typical then header words "Key1,...,KeyN should be skipped)</param>
       /// <returns></returns>
       public double GetAsDouble(string key)
       {
           // An unknown key throws KeyNotFoundException. Empty or non-numeric text makes
           // Double.Parse throw. Example: where the separator is ',', "2.5" becomes "2,5" and
           // parses as 2.5.
           string paramValue = dataLine[parameterIndex[key]];
           if (replace)
               paramValue = paramValue.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
           return Double.Parse(paramValue);
       }

       /// <summary>
       /// obtains value for specified field and converts to a boolean representation, if it is possible
       /// </summary>
       /// <param name="key">name of the parameter (if the family is typical then header words "Key1,...,KeyN should be skipped)</param>
       /// <returns></returns>
       public bool GetAsBool(string key)
       {
           // Any value above zero is true; zero and negative values are false. Parse errors from
           // GetAsDouble propagate.
           double doubleValue = GetAsDouble(key);
           if (doubleValue > 0)
               return true;
           return false;
       }
    }
}
