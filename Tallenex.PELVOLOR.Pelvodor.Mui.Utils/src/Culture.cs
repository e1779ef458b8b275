/*
 * Switches the calling thread between the culture a freshly created thread would start with and a
 * copy of it that formats numbers with '.' decimals and ',' grouping. Each method reads that
 * default from a new, never-started Thread, so earlier changes to the current thread are ignored.
 */
using System.Globalization;
using System.Threading;

namespace Tallenex.PELVOLOR.Pelvodor.Mui.Utils
{
    public class Culture
    {
        public static void ResetCurrentCultureToOriginal()
        {
            // The thread is never started; it exists only to expose its starting culture.
            Thread thread = new Thread(EmptyAsyncMethod);
            Thread.CurrentThread.CurrentCulture = thread.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = thread.CurrentUICulture;
        }

        public static void SetEnglishDecimalNumberFormat()
        {
            // Cloned because the returned culture may be read-only, and setting NumberFormat on a
            // read-only culture throws.
            CultureInfo changedCultureInfo = GetOriginalCulture().Clone() as CultureInfo;
            // A new NumberFormatInfo holds invariant defaults, so the original culture's other
            // number settings, such as currency symbols, are dropped too.
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();

            numberFormatInfo.CurrencyDecimalSeparator = ".";
            numberFormatInfo.CurrencyGroupSeparator = ",";
            numberFormatInfo.NumberDecimalSeparator = ".";
            numberFormatInfo.NumberGroupSeparator = ",";
            numberFormatInfo.PercentDecimalSeparator = ".";
            numberFormatInfo.PercentGroupSeparator = ",";

            changedCultureInfo.NumberFormat = numberFormatInfo;
            // Only CurrentCulture changes; CurrentUICulture keeps its value.
            Thread.CurrentThread.CurrentCulture = changedCultureInfo;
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

        /// <summary>
        /// Needed only as the start delegate the Thread constructor requires; it is never run.
        /// </summary>
        private static void EmptyAsyncMethod()
        {
        }


    }
}
