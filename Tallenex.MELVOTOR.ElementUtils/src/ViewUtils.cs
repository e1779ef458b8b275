using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

namespace Tallenex.MELVOTOR.ElementUtils {

    public static class ViewUtils {

        /// <summary>
        /// Unhides those of the elements that are hidden in the view; when none is, the view is
        /// left alone.
        /// </summary>
        public static void UnHideElements(View view, List<ElementId> elementIds) {
            List<ElementId> hidden = elementIds.Where(id => view.Document.GetElement(id)?.IsHidden(view) == true).ToList();
            if (hidden.Count > 0) {
                view.UnhideElements(hidden);
            }
        }
    }
}
