// Stand-in for the CAD host's API type FamilyInstance.
namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Element
    {
        /// <summary>Stand-in only: makes the instance inside the document, in the category.</summary>
        public FamilyInstance(Document document, string name, BuiltInCategory category) : base(document, name, category) { }
    }
}
