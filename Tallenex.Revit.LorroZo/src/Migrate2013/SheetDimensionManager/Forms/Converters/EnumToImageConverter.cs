namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Forms.Converters
{
    using System;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Tallenex.Revit.LorroZo.Common.Serializations;

    /// <summary>
    /// Field Direction Enum To Image.
    /// </summary>
    public class EnumToImageConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert the specified value to an Image.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The value of the accordText converted from the source value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source gives no image rather than an empty path.
            if (value == null)
            {
                return null;
            }

            // Values of any other type return this empty string, not null.
            var sip = string.Empty;

            if (value is string)
            {
                // Underscores are removed, so "A_B" maps to "../Resources/Images/AB.png".
                sip = "../Resources/Images/" + value.ToString().Replace("_", string.Empty) + ".png";
            }
            else if (value is KeyValue)
            {
                KeyValue tt = value as KeyValue;
                // Keys tagged "V" use a "V"-prefixed file, so key "A_B" becomes "VAB.png" instead
                // of "AB.png".
                if (tt.Tag == "V")
                {
                    sip = "../Resources/Images/V" + ((KeyValue)value).Key.Replace("_", string.Empty) + ".png";
                }
                else
                {

                    sip = "../Resources/Images/" + ((KeyValue)value).Key.Replace("_", string.Empty) + ".png";
                }
            }

            return sip;
        }

        /// <summary>
        /// Convert Back
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a two-way binding that writes back throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>The object value to set on the property where the markup extension is applied.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns itself so the converter can be used inline in XAML without declaring a
            // resource.
            return this;
        }
    }
}
