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
    }
}
