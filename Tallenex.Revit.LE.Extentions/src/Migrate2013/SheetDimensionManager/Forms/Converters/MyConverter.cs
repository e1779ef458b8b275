/*
 * Multi-value WPF converter that filters enumeration members by frame dimension type. values[0]
 * must be an EnumerationMember array and values[1] a FrameDimensionType. For Horizontal it returns
 * a copy without Left and Right, sorted by Description; for any other type it returns the original
 * array. ConvertBack throws, and ProvideValue returns the instance for inline XAML use.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.MarkupExtensions;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters
{
    public class MyConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Yields null when values[0] is not an EnumerationMember array. The default case
                // then returns null, while the Horizontal case throws and the exception is caught.
                var staticResource = values[0] as EnumerationExtension.EnumerationMember[];
                var frameType = (FrameDimensionType)values[1];
                switch (frameType)
                {
                    case FrameDimensionType.Horizontal:
                        var answ = staticResource.ToList();
                        answ.RemoveAll(x =>
                            (FrameDimensionPositionType) x.Value == FrameDimensionPositionType.Left ||
                            (FrameDimensionPositionType) x.Value == FrameDimensionPositionType.Right);
                        answ = answ.OrderBy(x => x.Description).ToList();
                    return answ.ToArray();
                    default:
                        return staticResource;
                }
            }
            catch { 
            }
            // Reached on any exception, such as values[1] not unboxing to FrameDimensionType, and
            // returns the first value unchanged.
            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Not implemented");
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
