/*
 * Reads or restores the culture that a new thread starts with, and sets a number format with '.'
 * decimals and ',' grouping on the current thread.
 */
using System.Globalization;
using System.Threading;

namespace Tallenex.Mui.Utils
{
    public class Culture
    {
        public static void ResetCurrentCultureToOriginal()
        {
            // The thread is only constructed, never started. Its culture properties report the
            // default for new threads, which changes made to the current thread do not affect.
            Thread thread = new Thread(EmptyAsyncMethod);

            Thread.CurrentThread.CurrentCulture = thread.CurrentCulture; 
            Thread.CurrentThread.CurrentUICulture = thread.CurrentUICulture; 
        }
        public static void SetEnglishDecimalNumberFormat()
        {
            // Clone gives a writable copy. The new NumberFormatInfo has invariant values for
            // everything except the six separators, and only CurrentCulture changes, not
            // CurrentUICulture.
            var cultureCloned = GetOriginalCulture().Clone() as CultureInfo;
            
            var numberFormat = new NumberFormatInfo();

            numberFormat.CurrencyDecimalSeparator = ".";
            numberFormat.CurrencyGroupSeparator = ",";
            numberFormat.NumberDecimalSeparator = ".";
            numberFormat.NumberGroupSeparator = ",";
            numberFormat.PercentDecimalSeparator = ".";
            numberFormat.PercentGroupSeparator = ",";

            cultureCloned.NumberFormat = numberFormat;

            Thread.CurrentThread.CurrentCulture = cultureCloned;
        }
        public static CultureInfo GetOriginalCulture()
        {
            Thread thread = new Thread(EmptyAsyncMethod);

            return thread.CurrentCulture;
        }
        public static CultureInfo GetOriginalUICulture()
        {
            Thread thread = new Thread(EmptyAsyncMethod);

            return thread.CurrentUICulture;
        }

        private static void EmptyAsyncMethod()
        {
        }
    }
}
