/*
 * Builds one ElementCategoryFilter per category, from built-in category numbers or from Category
 * objects. The filters are returned as a list, not combined.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Utilities
{
    public class ElementFilterUtilities
    {
        public static List<Autodesk.Revit.DB.ElementFilter> GetCategoryFilter(ICollection<int> categorysIdInt)
        {
            var filters = new List<Autodesk.Revit.DB.ElementFilter>();
            foreach (var categoryIdInt in categorysIdInt)
            {
                // Each integer is cast directly to BuiltInCategory.
                filters.Add(new ElementCategoryFilter((BuiltInCategory)categoryIdInt));
            }
            return filters;
                     
        }

	  public static List<Autodesk.Revit.DB.ElementFilter> GetCategoryFilter(ICollection<Autodesk.Revit.DB.Category> categorys )
        {
            var filters = new List<Autodesk.Revit.DB.ElementFilter>();
            foreach (var category in categorys)
            {
                // Null categories are skipped, so the list can be shorter than the input.
                if (category != null)
                    filters.Add(new ElementCategoryFilter(category.Id));
            }
            return filters;
                     
        }
    }
}
