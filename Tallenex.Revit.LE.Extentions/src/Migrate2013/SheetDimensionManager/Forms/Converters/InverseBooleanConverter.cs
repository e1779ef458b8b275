/*
 * One-way WPF converter that returns the negation of a bool. When the binding target is a string,
 * the value is first parsed with bool.Parse, so "True" yields false. ConvertBack throws, and
 * ProvideValue returns the instance so it can be used inline as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string))
               value = bool.Parse((string)value);
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
