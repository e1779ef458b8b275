// Stand-in for the CAD host's API type ViewFamilyType.
namespace Autodesk.Revit.DB
{
    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, string name, ViewFamily viewFamily) : base(document, name, BuiltInCategory.INVALID) { ViewFamily = viewFamily; }

        public ViewFamily ViewFamily { get; }
    }
}
