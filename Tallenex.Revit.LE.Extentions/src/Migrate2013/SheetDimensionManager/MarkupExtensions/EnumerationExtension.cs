/*
 * A XAML markup extension that turns an enum type, or a nullable enum type, into an array of
 * description and value pairs for binding in list controls. The constructor validates the type
 * through the EnumType setter. ProvideValue lists every enum value, labels each through
 * GetDescription and sorts the pairs by label. GetDescription uses the member's
 * DescriptionAttribute text and falls back to its name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.MarkupExtensions
{
    public class EnumerationExtension : MarkupExtension
    {
        /// <summary>
        /// One bindable entry: the label to show and the boxed enum value behind it.
        /// </summary>
        public class EnumerationMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }

        private Type _enumType;
        public EnumerationExtension(Type enumType)
        {
            // Rejects null here because the setter would otherwise fail inside
            // Nullable.GetUnderlyingType.
            if (enumType == null)
                throw new ArgumentNullException("enumType");
            EnumType = enumType;
        }

        public Type EnumType
        {
            get { return _enumType; }
            private set
            {
                if (_enumType == value)
                    return;

                // Unwraps Nullable<T> so that a nullable enum passes the check; the field keeps
                // the original type, so each reader unwraps again.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;

                if (enumType.IsEnum == false)
                    throw new ArgumentException("Type must be an Enum.");

                _enumType = value;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var enumValues = Enum.GetValues(Nullable.GetUnderlyingType(EnumType) ?? EnumType);

            return (
              from object enumValue in enumValues
              select new EnumerationMember
              {
                  Description = GetDescription(enumValue),
                  Value = enumValue
              }).OrderBy(x => x.Description).ToArray();
        }

        private string GetDescription(object enumValue)
        {
            // Finds the enum field by the value's name and reads its DescriptionAttribute, without
            // inherited attributes.
            var descriptionAttribute = (Nullable.GetUnderlyingType(EnumType) ?? EnumType)
              .GetField(enumValue.ToString())
              .GetCustomAttributes(typeof(DescriptionAttribute), false)
              .FirstOrDefault() as DescriptionAttribute;

            return descriptionAttribute != null
              ? descriptionAttribute.Description
              : enumValue.ToString();
        }
    }
}
