/*
 * Static diagnostics helpers: one writes a source label and an exception's message to debug
 * output, and the other returns the current process's private memory size in bytes.
 */
using System;
using System.Diagnostics;

namespace Tallenex.Products.Licence
{
    public class DebugUtilities
    {
        public static void WriteLine(string source, Exception exception)
        {
            System.Diagnostics.Debug.WriteLine("== VelraTro == " + source + " ==> " + exception.Message);
        }

        public static long GetCurrentProcessPrivateMemorySize64()
        {
            long memorySize64;

            memorySize64 = Process.GetCurrentProcess().PrivateMemorySize64;

            return memorySize64;
        }
    }
}
