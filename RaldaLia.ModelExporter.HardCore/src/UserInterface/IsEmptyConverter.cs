/*
 * WPF converter that hides a bound element when the bound integer is zero and shows it otherwise.
 * It converts one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public class IsEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-int value throws on this unboxing cast.
            if ((int)value == 0)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
