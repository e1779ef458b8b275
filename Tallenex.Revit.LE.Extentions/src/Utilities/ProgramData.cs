/*
 * Builds paths to files shipped in a Libraries folder beside an assembly and opens those files.
 * The overloads that take a Document choose a metric or imperial subfolder from the document's
 * display unit system. The parameterless overloads use the assembly that declares this class and
 * the Libraries folder itself. GetFullPath appends a file name to GetPath's folder, and OpenFile
 * builds on GetFullPath.
 */
using System;

using System.Reflection;
using System.Diagnostics;
using System.IO;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Finds files under the Libraries folder next to the add-in assembly.
    /// </summary>
    public class ProgramData
    {
        /// <summary>
        /// The folder comes from the assembly passed in, not necessarily this class's own. Example:
        /// an assembly in folder A with metric display units gives A\Libraries\Metric Library.
        /// </summary>
        public static string GetPath(Assembly assembly, Document document)
        {
            string path = "";

            string programPath = Path.GetDirectoryName(assembly.Location);
            string unitPath = "";
            DisplayUnit diUnit = document.DisplayUnitSystem;

            // Any other display unit leaves unitPath empty, so the path falls back to the assembly
            // folder itself.
            switch (diUnit)
            {
                case DisplayUnit.METRIC:
                    unitPath = @"Libraries\Metric Library";
                    break;
                case DisplayUnit.IMPERIAL:
                    unitPath = @"Libraries\Imperial Library";
                    break;
            }
            path = Path.Combine(programPath, unitPath);
            return path;
        }

        /// <summary>
        /// Always uses the assembly that declares ProgramData and adds no unit subfolder.
        /// </summary>
        public static string GetPath()
        {
            string path = "";

            Assembly assembly = typeof(ProgramData).Assembly;
            string programPath = Path.GetDirectoryName(assembly.Location);
            string unitPath = @"Libraries";
            path = Path.Combine(programPath, unitPath);
            return path;
        }

        public static string GetFullPath(Assembly assembly, Document document, string FileName)
        {
            string path = GetPath(assembly, document);
            // If FileName is an absolute path, Path.Combine returns it unchanged and the library
            // folder is ignored.
            return Path.Combine(path, FileName);
        }

        public static string GetFullPath(string FileName)
        {
            string path = GetPath();
            return Path.Combine(path, FileName);
        }

        /// <summary>
        /// Opens the file with its associated program. A missing file does nothing, and any failure
        /// is only logged, never thrown.
        /// </summary>
        public static void OpenFile(Assembly assembly, Document document, string FileName)
        {
            try  
            {  
                string fullPath = GetFullPath(assembly, document, FileName);
                if (File.Exists(fullPath))
                {
                    Process.Start(fullPath);  
                }
            }  
            catch(Exception ex)  
            {
                DebugUtilities.WriteLine(" OpenFile(Assembly assembly, Document document, string FileName)  ", ex);
            }
        }

        /// <summary>
        /// Resolves against this class's own Libraries folder, with no unit subfolder. Failures are
        /// logged under this overload's signature so the two overloads can be told apart.
        /// </summary>
        public static void OpenFile(string FileName)
        {
            try
            {
                string fullPath = GetFullPath(FileName);
                if (File.Exists(fullPath))
                {
                    Process.Start(fullPath);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" OpenFile(string FileName)  ", ex);
            }
        }

    }
}
