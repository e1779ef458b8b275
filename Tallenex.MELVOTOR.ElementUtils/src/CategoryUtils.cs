using Autodesk.Revit.DB;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.MELVOTOR.ElementUtils {

    public static class CategoryUtils {

        /// <summary>
        /// False for a null or deleted element and for one without a category.
        /// </summary>
        public static bool IsElementOfCategory(this Element element, BuiltInCategory bic) {
            if (element?.IsValidObject == true && element.Category != null) {
                return element.Category.Id.IntOrLong() == (int)bic;
            }
            return false;
        }
    }
}
