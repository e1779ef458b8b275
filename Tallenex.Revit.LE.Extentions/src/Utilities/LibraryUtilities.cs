/*
 * Builds the path of a units-specific library folder. The folder name is chosen from the
 * document's display unit system, combined with the given location, and given a trailing
 * backslash.
 */
using System.IO;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class LibraryUtilities
    {
        public static string GetLibraryPath(Document doc, string libraryLocaton)
        {
            string path = string.Empty;

            string libraryName = GetLibraryFolderName(doc);

            path = Path.Combine(libraryLocaton, libraryName) + @"\";

            return path;

        }

        public static string GetLibraryFolderName(Document doc)
        {
            string folder = string.Empty;
            DisplayUnit unit = doc.DisplayUnitSystem;

            // Any unit system other than metric or imperial leaves the name empty. The path then
            // becomes the location plus a backslash, e.g. "Lib" gives "Lib\".
            switch (unit)
            {
                case DisplayUnit.METRIC:

                    folder = "Metric Library";
                    break;
                case DisplayUnit.IMPERIAL:

                    folder = "Imperial Library";
                    break;


            }


            return folder;
        }
    }
}
