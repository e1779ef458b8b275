/*
 * Two one-way converters turn either a string or a KeyValue into a relative image path under
 * ../Resources/Images with a .png suffix. EnumToImageConverter removes underscores from the string
 * or key and adds a "V" prefix when the KeyValue's Tag is exactly "V". FreeEndEnumToImageConverter
 * instead removes every uppercase "F". A null input gives null, any other input type gives an
 * empty string, and converting back is not supported.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Markup;
using Tallenex.Revit.LE.Extentions.Common.Serializations; 

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.Converters
{
    /// <summary>
    /// Converter to images from EndsCoincidentPlanView and EndsCoincidentSectionView
    /// </summary>
    public class EnumToImageConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
      

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
                return null;






            // This empty path is what gets returned when the value is neither a string nor a
            // KeyValue.
            string Filename = "";
            if (value is string)
            {
                // For example, "End_A" becomes "../Resources/Images/EndA.png".
                Filename = "../Resources/Images/" + value.ToString().Replace("_", "") + ".png";
            }
            else if (value is KeyValue)
            {

                KeyValue kv = value as KeyValue;

                // A key of "End_A" with Tag "V" gives "../Resources/Images/VEndA.png", and any
                // other tag gives "../Resources/Images/EndA.png".
                if (kv.Tag == "V")
                {
                    Filename = "../Resources/Images/V" + ((KeyValue)value).Key.Replace("_", "") + ".png";

                }
                else
                {
                    Filename = "../Resources/Images/" + ((KeyValue)value).Key.Replace("_", "") + ".png";
                }
            }





            return Filename;



        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion
    }


    /// <summary>
    /// Converter to images from EndsCoincidentPlanView and EndsCoincidentSectionView
    /// </summary>
    public class FreeEndEnumToImageConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
      

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
                return null;






            string Filename = "";
            if (value is string)
            {
                // Every uppercase F is removed, wherever it appears: "FTop" gives
                // "../Resources/Images/Top.png".
                Filename = "../Resources/Images/" + value.ToString().Replace("F", "") + ".png";
            }
            else if (value is KeyValue)
            {



             
                Filename = "../Resources/Images/" + ((KeyValue)value).Key.Replace("F", "") + ".png";
                
            }





            return Filename;



        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion
    }
}
