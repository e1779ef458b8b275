using System;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// Reads the host's enumerations from the names data files give them: with or without their
    /// prefix ("Length" or "UT_Length", "mm" as "DUT_MILLIMETERS" or "MILLIMETERS", "Doors" or
    /// "OST_Doors"), case ignored. An unknown name gives null (0 for the ids).
    /// </summary>
    public static class UnitTypeEnumerator
    {
        public static object GetParameterType(string name)
        {
            return Parse<ParameterType>(name, "");
        }

        public static object GetUnitTypeFromFormatOptionsName(string name)
        {
            return Parse<UnitType>(name, "UT_");
        }

        public static object GetDisplayUnitType(string name)
        {
            return Parse<DisplayUnitType>(name, "DUT_");
        }

        public static int GetCategoryId(string name)
        {
            object category = Parse<BuiltInCategory>(name, "OST_");
            return category == null ? 0 : (int)category;
        }

        public static int GetParameterGroup(string name)
        {
            object group = Parse<BuiltInParameterGroup>(name, "PG_");
            return group == null ? 0 : (int)group;
        }

        /// <summary>The unit type a parameter type is measured in (022); UT_Undefined when none.</summary>
        public static UnitType GetUnitType(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.Length: return UnitType.UT_Length;
                case ParameterType.Number: return UnitType.UT_Number;
                default: return UnitType.UT_Undefined;
            }
        }

        /// <summary>The names of the parameter groups (022's shared parameter screen), each by itself.</summary>
        public static System.Collections.Generic.Dictionary<string, string> StandartGroupeNames()
        {
            System.Collections.Generic.Dictionary<string, string> names = new System.Collections.Generic.Dictionary<string, string>();
            foreach (BuiltInParameterGroup group in Enum.GetValues(typeof(BuiltInParameterGroup)))
                names[group.ToString()] = LabelUtils.GetLabelFor(group);
            return names;
        }

        /// <summary>The document's categories (022's subcategory screen): each name with its built-in name.</summary>
        public static System.Collections.Generic.Dictionary<string, string> GetAllCategoryStandartName(Document document)
        {
            System.Collections.Generic.Dictionary<string, string> names = new System.Collections.Generic.Dictionary<string, string>();
            foreach (Category category in document.Settings.Categories)
                names[category.Name] = ((BuiltInCategory)category.Id.IntegerValue).ToString();
            return names;
        }

        private static object Parse<T>(string name, string prefix) where T : struct
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            name = name.Trim();
            T value;
            if (Enum.TryParse(name, true, out value) || Enum.TryParse(prefix + name, true, out value))
                return value;
            return null;
        }
    }
}
