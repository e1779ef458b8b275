using System;
using System.Globalization;
using System.IO;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.UnitUtilities.HelperUtilities
{
    /// <summary>
    /// What a type catalog file needs from family parameters: their type and unit words and their
    /// values as text, and the catalog file itself.
    /// </summary>
    public static class TypeCatalogHelpers
    {
        /// <summary>
        /// The catalog word for the parameter's data type: length, area, volume, else other.
        /// </summary>
        public static string ParameterTypeDescription(this Definition definition)
        {
            ForgeTypeId spec = definition.GetDataType();
            return spec == SpecTypeId.Length ? "length" : spec == SpecTypeId.Area ? "area" : spec == SpecTypeId.Volume ? "volume" : "other";
        }

        public static bool HasDisplayUnitType(this ForgeTypeId spec)
        {
            return UnitUtils.IsMeasurableSpec(spec);
        }

        /// <summary>
        /// The catalog word for the unit the parameter is shown in, taken from the unit's id
        /// ("millimeters" for millimetres).
        /// </summary>
        public static string ParameterUnitsDescription(this FamilyParameter familyParameter)
        {
            string id = familyParameter.GetUnitTypeId().TypeId;
            int start = id.IndexOf(':') + 1;
            int end = id.LastIndexOf('-');
            return end > start ? id.Substring(start, end - start) : id.Substring(start);
        }

        /// <summary>
        /// The type's value of the parameter as text; empty when the type has none. Measured
        /// numbers are given in the document's display unit when asked, and written with a '.'
        /// decimal point in invariant culture when asked.
        /// </summary>
        public static string GetParameterValueAsString(this Document familyDoc, FamilyType familyType, FamilyParameter familyParameter, bool inDisplayUnits, bool invariantCulture)
        {
            if (!familyType.HasValue(familyParameter))
            {
                return string.Empty;
            }
            IFormatProvider culture = invariantCulture ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            double? number = familyType.AsDouble(familyParameter);
            if (number.HasValue)
            {
                double value = number.Value;
                if (inDisplayUnits && familyParameter.Definition.GetDataType().HasDisplayUnitType())
                {
                    value = UnitUtils.ConvertFromInternalUnits(value, familyParameter.GetUnitTypeId());
                }
                return value.ToString("0.######", culture);
            }
            int? integer = familyType.AsInteger(familyParameter);
            if (integer.HasValue)
            {
                return integer.Value.ToString(culture);
            }
            ElementId id = familyType.AsElementId(familyParameter);
            return id != null ? familyDoc.GetElement(id)?.Name ?? string.Empty : familyType.AsString(familyParameter) ?? string.Empty;
        }

        public static bool FileExists(this string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// True when the file is writable afterwards.
        /// </summary>
        public static bool RemoveReadOnlyAtribute(this string path)
        {
            try
            {
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
