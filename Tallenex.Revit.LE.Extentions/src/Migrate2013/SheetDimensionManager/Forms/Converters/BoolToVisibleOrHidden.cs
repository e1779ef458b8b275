/*
 * Converts a bool to a WPF Visibility and back: true gives Visible, and false gives Collapsed
 * rather than Hidden. Because ProvideValue returns the instance itself, XAML can use the converter
 * inline as a markup extension without declaring it as a resource.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters
{
    class BoolToVisibleOrHidden : MarkupExtension, IValueConverter
    {
        public BoolToVisibleOrHidden ()
	{
	 
	}
        #region IValueConverter Members

        public object Convert(object value,
           Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast requires a boxed bool and throws for any other value.
            bool input = (bool)value;
            if (input == true)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;   

        }

        public object ConvertBack(object value,
          Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true, so both Hidden and Collapsed give false.
            Visibility input = (Visibility)value;
            if (input == Visibility.Visible)
                return true;
            else
                return false;

        }

        #endregion
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;

        }
    }
}
