/*
 * Resets or adjusts the calling thread's culture by reading the culture of a newly created thread
 * that is never started, which reports the default culture rather than any culture set on the
 * current thread. Only the current thread is written to.
 */
using System.Globalization;

namespace Tallenex.MELVOTOR.Pelvodor.Mui.Utils {
    public class Culture {
        /// <summary>
        /// Resets the current culture to original.
        /// </summary>
        public static void ResetCurrentCultureToOriginal() {
            // The thread only serves to read the defaults and is never started.
            var eams = new System.Threading.Thread(EmptyAsyncMethod);
            System.Threading.Thread.CurrentThread.CurrentCulture = eams.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = eams.CurrentUICulture;
        }

        /// <summary>
        /// Sets the decimal number format to english separators ('.' instead of ',').
        /// </summary>
        public static void SetEnglishDecimalNumberFormat() {
            // Cloning gives a writable copy, since assigning NumberFormat on a read-only culture
            // would throw.
            var culture = GetOriginalCulture().Clone() as CultureInfo;
            var nfi = new NumberFormatInfo();
            nfi.CurrencyDecimalSeparator = ".";
            nfi.CurrencyGroupSeparator = ",";
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = ",";
            nfi.PercentDecimalSeparator = ".";
            nfi.PercentGroupSeparator = ",";
            culture.NumberFormat = nfi;
            // Only CurrentCulture changes, so CurrentUICulture stays as it was.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }


        public static CultureInfo GetOriginalCulture() {
            var eams = new System.Threading.Thread(EmptyAsyncMethod);
            return eams.CurrentCulture;
        }


        public static CultureInfo GetOriginalUICulture() {
            // Same approach as GetOriginalCulture, but for the UI culture.
            var eams = new System.Threading.Thread(EmptyAsyncMethod);
            return eams.CurrentUICulture;
        }

        /// <summary>
            /// Empty asynchronous method.
            /// </summary>
        private static void EmptyAsyncMethod() { }
    }
}
