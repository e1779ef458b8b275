using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The browser of the project's family types, by category (the lists it offers).
    /// </summary>
    public partial class CategoryBrowserForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Adds the ids of the document's family types, of the categories given (any when none
        /// are), to the set (a new one for none), and their categories' ids to the list when one is given.
        /// </summary>
        public static void FillCategories(Document document, ref HashSet<ElementId> symbolIds, HashSet<BuiltInCategory> categories, List<int> categoryIds)
        {
            symbolIds = symbolIds ?? new HashSet<ElementId>();
            foreach (FamilySymbol symbol in new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>())
            {
                if (symbol.Category == null || (categories != null && categories.Count > 0 && !categories.Contains((BuiltInCategory)symbol.Category.Id.IntegerValue)))
                    continue;
                symbolIds.Add(symbol.Id);
                if (categoryIds != null && !categoryIds.Contains(symbol.Category.Id.IntegerValue))
                    categoryIds.Add(symbol.Category.Id.IntegerValue);
            }
        }
    }
}
