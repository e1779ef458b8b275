/*
 * Restores or adjusts the calling thread's culture, using a newly created, never-started Thread to
 * read culture values that are separate from the caller's own. The other methods use
 * GetOriginalCulture as their baseline.
 */
using System.Globalization;
using System.Threading;

namespace RaldaLia.Pelvodor.Mui.Utils
{
    public class Culture
    {
        public static void ResetCurrentCultureToOriginal()
        {
            Thread thread = new Thread(EmptyAsyncMethod);
            // Both cultures are copied because they are independent, so resetting one would leave
            // formatting and resource lookup out of step.
            Thread.CurrentThread.CurrentCulture = thread.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = thread.CurrentUICulture;
        }

        public static void SetEnglishDecimalNumberFormat()
        {
            // Cloning gives a writable copy, since assigning NumberFormat on a read-only
            // CultureInfo throws InvalidOperationException.
            CultureInfo culture = Culture.GetOriginalCulture().Clone() as CultureInfo;
            // A new NumberFormatInfo starts from invariant values, so fields not set below, such
            // as currency symbol and negative patterns, are invariant ones. With these separators,
            // 1234.5 with "N" becomes "1,234.50".
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.CurrencyDecimalSeparator = ".";
            numberFormatInfo.CurrencyGroupSeparator = ",";
            numberFormatInfo.NumberDecimalSeparator = ".";
            numberFormatInfo.NumberGroupSeparator = ",";
            numberFormatInfo.PercentDecimalSeparator = ".";
            numberFormatInfo.PercentGroupSeparator = ",";
            culture.NumberFormat = numberFormatInfo;
            // Only the formatting culture changes, and CurrentUICulture stays as it was.
            Thread.CurrentThread.CurrentCulture = culture;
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
