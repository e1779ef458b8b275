// Stand-in for the CAD host's API type AnnotationSymbol.
namespace Autodesk.Revit.DB
{
    public class AnnotationSymbol : FamilyInstance
    {
        /// <summary>Stand-in only: makes the annotation inside the document.</summary>
        public AnnotationSymbol(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
