/*
 * A multi-binding converter that returns the item of a list (first value) at an index (second
 * value). It returns Binding.DoNothing, leaving the target unchanged, when fewer than two values
 * arrive, the list or the int index is missing, or the index is out of range.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace RaldaLia.ModelExporter.HardCore.UserInterface.Tools
{
    public class ListIndexToValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
                return Binding.DoNothing;

            var itemsSource = values[0] as IList;
            if (itemsSource is IList == false || values[1] == null || values[1] is int == false)
                return Binding.DoNothing;

            var index = (int)values[1];
            if (index < 0 || index >= itemsSource.Count)
                return Binding.DoNothing;

            return itemsSource[index];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
