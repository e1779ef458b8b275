/*
 * Returns the DescriptionAttribute text of an enum member. It returns null when the member has no
 * such attribute, or when the value matches no named member, as with a combined flags value or an
 * undefined number cast to the enum.
 */
using System;
using System.ComponentModel;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager
{
    public static class EnumExtensions
    {

        /// <summary>
        /// Получаем текст из Description Атрибута для заданного Enum'a
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                {
                    var attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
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
