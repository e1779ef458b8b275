/*
 * Adds GetDescription to every enum value. It finds the enum field named after the value and
 * returns the text of that field's DescriptionAttribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;


namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager
{
    /// <summary>
    /// Provide static Methods for Get Enumerator Type Desctiunption.
    /// </summary>
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            // GetName returns null for a value that no member matches, for example a combination
            // of flags. In that case, and for a member without the attribute, the method returns
            // null.
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }
    }
}
