/*
 * Switches the calling thread's culture between a baseline and a variant with dot decimal and
 * comma group separators. The baseline is read from a newly constructed thread that is never
 * started.
 */
using System.Globalization;
using System.Threading;

namespace Tallenex.FENNOTOR.Pelvodor.Mui.Utils;

public class Culture
{
    public static void ResetCurrentCultureToOriginal()
    {
        Thread t = new Thread(EmptyAsyncMethod);
        Thread.CurrentThread.CurrentCulture = t.CurrentCulture;
        Thread.CurrentThread.CurrentUICulture = t.CurrentUICulture;
    }

    public static void SetEnglishDecimalNumberFormat()
    {
        CultureInfo ci = GetOriginalCulture().Clone() as CultureInfo;
        // The new number format replaces the clone's, so the baseline's other settings stay, and
        // only CurrentCulture changes.
        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.CurrencyDecimalSeparator = ".";
        nfi.CurrencyGroupSeparator = ",";
        nfi.NumberDecimalSeparator = ".";
        nfi.NumberGroupSeparator = ",";
        nfi.PercentDecimalSeparator = ".";
        nfi.PercentGroupSeparator = ",";
        ci.NumberFormat = nfi;
        Thread.CurrentThread.CurrentCulture = ci;
    }

    public static CultureInfo GetOriginalCulture()
    {
        Thread t = new Thread(EmptyAsyncMethod);
        return t.CurrentCulture;
    }

    public static CultureInfo GetOriginalUICulture()
    {
        Thread t = new Thread(EmptyAsyncMethod);
        return t.CurrentUICulture;
    }

    /// <summary>
    /// Serves only as the delegate the Thread constructor needs; the threads are never started, so
    /// it never runs.
    /// </summary>
    private static void EmptyAsyncMethod() { }
}
