// Stand-in for the CAD host's API type Categories.
namespace Autodesk.Revit.DB
{
    /// <summary>The categories of a document; only those of its elements exist here.</summary>
    public class Categories : System.Collections.IEnumerable
    {
        public System.Collections.IEnumerator GetEnumerator() => document.categories.Values.GetEnumerator();

        private readonly Document document;

        internal Categories(Document document) { this.document = document; }

        [System.Runtime.CompilerServices.IndexerName("Category")]
        public Category this[BuiltInCategory categoryId] => get_Item(categoryId);

        /// <summary>A new subcategory of the name; the name must be new in the category.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (parentCategory.SubCategories.Contains(name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is used already: " + name);
            Category subcategory = new Category(parentCategory, name, new ElementId(-1000000 - ++subcategories));
            parentCategory.SubCategories.Insert(subcategory);
            return subcategory;
        }

        private static int subcategories;

        public Category get_Item(BuiltInCategory categoryId) => document.categories.TryGetValue(categoryId, out Category category) ? category : null;
    }
}
