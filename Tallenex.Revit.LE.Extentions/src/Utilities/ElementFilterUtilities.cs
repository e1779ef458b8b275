/*
 * Turns a set of categories, given as built-in category integers or as Category objects, into one
 * ElementCategoryFilter per category; the filters come back as a list and are not combined here.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
	public class ElementFilterUtilities
    {
        public static List<ElementFilter> GetCategoryFilter(ICollection<int> categorysIdInt)
        {
            List<ElementFilter> familyInstanceFilter = new List<ElementFilter>();

            foreach (int bic in categorysIdInt)
            {
                // Each int is cast straight to BuiltInCategory, so it must be a built-in category
                // value.
                familyInstanceFilter.Add(new ElementCategoryFilter((BuiltInCategory)bic));
            }

            return familyInstanceFilter;
        }

        public static List<ElementFilter> GetCategoryFilter(ICollection<Category> categorys)
        {
            List<ElementFilter> familyInstanceFilter = new List<ElementFilter>();

            foreach (Category category in categorys)
            {
                // Null entries are skipped, so the list can be shorter than the input.
                if(category!=null)
                familyInstanceFilter.Add(new ElementCategoryFilter(category.Id));
            }

            return familyInstanceFilter;
        }
    }
}
