// Stand-in for the CAD host's API type Family.
namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        /// <summary>Stand-in only: makes the family inside the document, for the category.</summary>
        public Family(Document document, string name, BuiltInCategory category) : base(document, name, BuiltInCategory.INVALID)
        {
            FamilyCategoryId = category;
        }

        internal BuiltInCategory FamilyCategoryId { get; }
    }
}
