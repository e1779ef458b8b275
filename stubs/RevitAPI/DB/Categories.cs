// Stand-in for the CAD host's API type Categories.
namespace Autodesk.Revit.DB
{
    /// <summary>The categories of a document; only those of its elements exist here.</summary>
    public class Categories
    {
        private readonly Document document;

        internal Categories(Document document) { this.document = document; }

        public Category this[BuiltInCategory categoryId] => document.categories.TryGetValue(categoryId, out Category category) ? category : null;
    }
}
