namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.Converters
{
    using System;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Tallenex.Revit.LorroZo.Common.Serializations;

    /// <summary>
    /// Free End Enum To Image.
    /// </summary>
    public class FreeEndEnumToImageConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert the specified value .
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value of the accordText converted from the source value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Values that are neither string nor KeyValue return this empty string.
            var sip = string.Empty;

            // Every "F" is removed, not just a leading one, so "FFree" becomes "ree.png" and
            // lowercase "f" is kept.
            if (value is string)
            {
                sip = "../Resources/Images/" + value.ToString().Replace("F", string.Empty) + ".png";
            }
            else if (value is KeyValue)
            {
                sip = "../Resources/Images/" + ((KeyValue)value).Key.Replace("F", string.Empty) + ".png";
            }

            return sip;
        }

        /// <summary>
        /// Convert Back.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; writing back throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>The object value to set on the property where the markup extension is applied.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns itself so it can be used inline in XAML.
            return this;
        }
    }
}
