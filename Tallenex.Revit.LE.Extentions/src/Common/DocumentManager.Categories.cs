using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class DocumentManager
    {
        /// <summary>
        /// The document's category of the (built-in) category id, or null.
        /// </summary>
        public static Category GetCategory(Document document, int categoryId)
        {
            return Category.GetCategory(document, (BuiltInCategory)categoryId);
        }
    }
}
