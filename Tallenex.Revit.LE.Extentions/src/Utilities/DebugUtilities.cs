/*
 * Static diagnostics helpers: the process's private memory size, a text list of element IDs, and
 * WriteLine overloads taking a source, an exception and an object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;


namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class DebugUtilities
    {

        public static void WriteLine(string source)
        {
        }

        public static void WriteLine(string source, Exception exception)
        {
        }

        public static void WriteLine(string source, Exception exception, object sourceObject)
        {
            try
            {
                var str2 = "";
                try
                {
                    // ToString is guarded so that an override which throws cannot escape.
                    if (sourceObject != null) str2 = sourceObject.ToString();
                }
                catch
                { }
            }
            catch
            { }
        }

        public static void WriteLine(Exception exception)
        {
        }

        public static long GetCurrentProcessPrivateMemorySize64()
        {
            return Process.GetCurrentProcess().PrivateMemorySize64;
        }

        public static string GetElementListIds(List<Element> elements)
        {
            try
            {
                var str = "";
                // Each ID is followed by ", ", so IDs 101 and 205 give "101, 205, " and an empty
                // list gives an empty string.
                foreach (var lt in elements) str += lt.Id.IntegerValue + ", ";
                return str;
            }
            catch (Exception exception)
            {
                // A null list or null element lands here, and the method then returns an empty
                // string.
                WriteLine(" aaaa  ", exception);
            }
            return "";
        }
    }
}
