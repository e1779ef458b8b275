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

        public Category get_Item(BuiltInCategory categoryId) => document.categories.TryGetValue(categoryId, out Category category) ? category : null;
    }
}
