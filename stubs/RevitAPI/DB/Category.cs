// Stand-in for the CAD host's API type Category.
namespace Autodesk.Revit.DB
{
    public class Category
    {
        internal Category(BuiltInCategory category)
        {
            Id = new ElementId((int)category);
            Name = category.ToString().Replace("OST_", "");
        }

        public ElementId Id { get; }
        public string Name { get; }

        /// <summary>The document's category, made on first request.</summary>
        public static Category GetCategory(Document document, BuiltInCategory categoryId)
        {
            if (!document.categories.TryGetValue(categoryId, out Category category))
                document.categories[categoryId] = category = new Category(categoryId);
            return category;
        }
    }
}
