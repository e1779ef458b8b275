/*
 * Declares an empty class in the subcategory manager namespace.
 */
namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    public class CategoryEnumerator
    {
    }
}
