using System;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.UnitUtilities
{
    public static partial class MyUnit
    {
        /// <summary>
        /// In the unit the document shows values of the unit type in, rounded to the decimals.
        /// </summary>
        public static double CovertFromAPI(Document document, UnitType unitType, double value, int decimals)
        {
            return Math.Round(CovertFromAPI(document, unitType, value), decimals);
        }

        /// <summary>
        /// The parameter's number in the unit it is shown in, rounded to the step the document
        /// shows values of its kind with (0.01 m with lengths shown to the centimetre).
        /// </summary>
        public static double CovertFromApiWithRounding(Parameter parameter)
        {
            double value = parameter.AsDouble().ConvertFromInternalUnitsParameter(parameter);
            double step = parameter.Element.Document.GetUnits().GetFormatOptions(parameter.Definition.GetDataType()).Accuracy;
            return step > 0 ? Math.Round(Math.Round(value / step) * step, 10) : value;
        }
    }
}
