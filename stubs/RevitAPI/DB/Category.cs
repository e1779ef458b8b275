// Stand-in for the CAD host's API type Category.
namespace Autodesk.Revit.DB
{
    public class Category
    {
        /// <summary>Stand-in only: settable, whether parameters can be bound to the category and
        /// subcategories added (model categories), and its kind.</summary>
        public bool AllowsBoundParameters { get; set; } = true;
        public bool CanAddSubcategory { get; set; } = true;
        public CategoryType CategoryType { get; set; } = CategoryType.Model;

        /// <summary>The subcategories made with Categories.NewSubcategory.</summary>
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        /// <summary>A subcategory of the category (Categories.NewSubcategory).</summary>
        internal Category(Category parent, string name, ElementId id)
        {
            Parent = parent;
            Name = name;
            Id = id;
        }

        public Category Parent { get; }

        internal Category(BuiltInCategory category)
        {
            Id = new ElementId((int)category);
            Name = category.ToString().Replace("OST_", "");
        }

        public ElementId Id { get; }
        public string Name { get; }

        /// <summary>The material and line weights the category draws with.</summary>
        public Material Material { get; set; }
        public Color LineColor { get; set; }
        /// <summary>Stand-in only: settable, whether elements of the category can be cut.</summary>
        public bool IsCuttable { get; set; }
        private readonly System.Collections.Generic.Dictionary<GraphicsStyleType, int> lineWeights = new System.Collections.Generic.Dictionary<GraphicsStyleType, int>();
        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) => lineWeights[graphicsStyleType] = lineWeight;
        public int? GetLineWeight(GraphicsStyleType graphicsStyleType) => lineWeights.TryGetValue(graphicsStyleType, out int w) ? w : (int?)null;

        /// <summary>The document's category, made on first request.</summary>
        /// <summary>Older API: whether the category shows in the view.</summary>
        public bool get_Visible(View view) => view.getVisibility(this);
        public void set_Visible(View view, bool visible) => view.setVisibility(this, visible);

        public static Category GetCategory(Document document, BuiltInCategory categoryId)
        {
            if (!document.categories.TryGetValue(categoryId, out Category category))
                document.categories[categoryId] = category = new Category(categoryId);
            return category;
        }
    }
}
