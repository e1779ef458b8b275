/*
 * Holds one selected parameter as a name, a value and a Revit built-in parameter, each readable
 * and writable through a property; setParameters fills all three at once.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class CORvtSelectedGroupParameters
    {
        String parameterName = String.Empty;
        String parameterValue = String.Empty;

        private Autodesk.Revit.DB.BuiltInParameter builtInParameter;
        public Autodesk.Revit.DB.BuiltInParameter oBuiltInParameter
        {
            get { return this.builtInParameter; }
            set { this.builtInParameter = value; }
        }

        public string ParameterName
        {
            get { return this.parameterName; }
            set { this.parameterName = value; }
        }
        public string ParameterValue
        {
            get { return this.parameterValue; }
            set { this.parameterValue = value; }
        }

        /// <summary>
        /// Stores all three arguments on the instance, then returns a new two-item list of just the
        /// name and the value, in that order; the built-in parameter is kept but not returned.
        /// </summary>
        public List<String> setParameters(string parameterName, string parameterValue, BuiltInParameter builtInParameter)
        {
            List<String> myList = new List<String>();

            this.builtInParameter = builtInParameter;
            this.parameterName = parameterName;
            this.parameterValue = parameterValue;

            myList.Add(parameterName);
            myList.Add(parameterValue);

            return myList;
        }
    }
}
