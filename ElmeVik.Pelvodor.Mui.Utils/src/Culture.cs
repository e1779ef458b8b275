/*
 * Reads the culture that a newly created thread would start with and can put it back on the
 * calling thread. It can also install a copy of that culture whose numbers use a period for
 * decimals and a comma for grouping.
 */
using System.Globalization;
using System.Threading;

namespace ElmeVik.Pelvodor.Mui.Utils
{
    public class Culture
    {
        public static void ResetCurrentCultureToOriginal()
        {
            Thread trt = new Thread(EmptyAsyncMethod);
            // This overwrites both cultures of the calling thread, which undoes any earlier call
            // to SetEnglishDecimalNumberFormat.
            Thread.CurrentThread.CurrentCulture = trt.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = trt.CurrentUICulture;
        }

        public static void SetEnglishDecimalNumberFormat()
        {
            CultureInfo clone = GetOriginalCulture().Clone() as CultureInfo;
            // A new NumberFormatInfo resets every number setting to invariant defaults, not only
            // the separators assigned below.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.CurrencyDecimalSeparator = ".";
            nfi.CurrencyGroupSeparator = ",";
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = ",";
            nfi.PercentDecimalSeparator = ".";
            nfi.PercentGroupSeparator = ",";
            clone.NumberFormat = nfi;
            Thread.CurrentThread.CurrentCulture = clone;
        }

        public static CultureInfo GetOriginalCulture()
        {
            Thread trt = new Thread(EmptyAsyncMethod);
            return trt.CurrentCulture;
        }

        public static CultureInfo GetOriginalUICulture()
        {
            Thread trt = new Thread(EmptyAsyncMethod);
            return trt.CurrentUICulture;
        }

        /// <summary>
        /// This method never runs, because the threads built with it are never started.
        /// </summary>
        private static void EmptyAsyncMethod()
        {
            // So the separate thread exists, but we don't need it to do anything
        }
    }
}
