using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.KeyNotes
{
    /// <summary>
    /// Finds the configuration entry that describes an element.
    /// </summary>
    public class KeyMatcher
    {
        /// <summary>
        /// The first entry all of whose properties the element (or its type) has with those
        /// values, as shown; null when none matches. An entry without properties matches nothing.
        /// </summary>
        public static KeyData Match(Element element, KeyDataFile keys)
        {
            foreach (KeyData keyData in keys.Elements)
            {
                if (keyData.Properties.Count > 0 && keyData.Properties.TrueForAll(p => p.PropertyValue == ValueOf(element, p.PropertyName)))
                    return keyData;
            }
            return null;
        }

        private static string ValueOf(Element element, string parameterName)
        {
            ElementInfoCS.GetParameterValueInstaceOrType(element, parameterName, out Parameter parameter);
            return parameter == null ? null : parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }
    }
}
