/*
 * Reads the current process's private memory size and turns a list of Revit elements into a text
 * list of their integer ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Tallenex.Revit.LorroZo.Utilities
{
    public class LocalApplicationData
    {
    }
    public class DebugUtilities
    {
        public static void WriteLine(String source)
        {
        }

        public static void WriteLine(String source, Exception exception)
        {
        }

        public static void WriteLine(String source, Exception exception, object sourceObject)
        {
            try
            {
                if (sourceObject != null)
                {
                    sourceObject.ToString();
                }
            }
            catch
            {
            }
        }

        public static void WriteLine(Exception exception)
        {
        }

        public static long GetCurrentProcessPrivateMemorySize64()
        {
            return Process.GetCurrentProcess().PrivateMemorySize64;
        }

        /// <summary>
        /// Each id is followed by ", ", so ids 12 and 34 give "12, 34, " and an empty list gives
        /// "". If an exception occurs, it is passed to WriteLine and "" is returned.
        /// </summary>
        public static string GetElementListIds(List<Autodesk.Revit.DB.Element> elements)
        {
            try
            {
                string result = "";
                foreach (Autodesk.Revit.DB.Element element in elements)
                    result = result + element.Id.IntegerValue + ", ";
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return "";

        }
    }
}
