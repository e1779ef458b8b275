using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Loads a library family (named as its file) into the active document, unless the document
    /// already has a family of that name.
    /// </summary>
    public class FamilyLoaderUtilities
    {
        public enum LoadFamilyResult
        {
            Unknown,
            Loaded,
            AlreadyLoaded,
            NotLoaded
        }

        /// <summary>
        /// The family of the file in the document: the one already there (unless asked to load the
        /// file over it), else the one loaded from the file; null when there is none.
        /// </summary>
        public static Family LoadFamilyOverwriteExisting(UIApplication application, string path, bool overwriteExisting, ref LoadFamilyResult result)
        {
            Document document = application.ActiveUIDocument.Document;
            string name = Path.GetFileNameWithoutExtension(path);
            Family family = new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == name);
            result = LoadFamilyResult.AlreadyLoaded;
            if (family == null || overwriteExisting)
            {
                Family loaded = null;
                result = File.Exists(path) && document.LoadFamily(path, out loaded) ? LoadFamilyResult.Loaded : LoadFamilyResult.NotLoaded;
                if (result == LoadFamilyResult.Loaded)
                    family = loaded;
            }
            return family;
        }

        /// <summary>
        /// The type of the name of that family; null when there is none.
        /// </summary>
        public static FamilySymbol LoadFamilySymbol(UIApplication application, string path, string symbolName, bool overwriteExisting, ref LoadFamilyResult result)
        {
            Family family = LoadFamilyOverwriteExisting(application, path, overwriteExisting, ref result);
            return family?.GetFamilySymbolIds().Select(id => family.Document.GetElement(id)).OfType<FamilySymbol>().FirstOrDefault(s => s.Name == symbolName);
        }
    }
}
