using System.Globalization;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>Whether a text typed for a parameter can be its value.</summary>
    public class ParameterUtilities
    {
        /// <summary>
        /// Empty text always can; whole numbers for integer parameters (0 or 1 for yes/no);
        /// numbers (current or invariant culture) for numeric or double parameters; any text else.
        /// </summary>
        public static bool ValidateValue(bool isNumber, StorageType storageType, ParameterType parameterType, string value)
        {
            if (string.IsNullOrEmpty(value))
                return true;
            value = value.Trim();
            if (storageType == StorageType.Integer)
            {
                int i;
                if (!int.TryParse(value, out i))
                    return false;
                return parameterType != ParameterType.YesNo || i == 0 || i == 1;
            }
            if (isNumber || storageType == StorageType.Double)
            {
                double d;
                return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out d)
                    || double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }
            return true;
        }
    }
}
