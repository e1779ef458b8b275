// Stand-in for the CAD host's API type AnnotationSymbolType.
namespace Autodesk.Revit.DB
{
    public class AnnotationSymbolType : FamilySymbol
    {
        /// <summary>Stand-in only: makes the annotation type of the family.</summary>
        public AnnotationSymbolType(Family family, string name) : base(family, name) { }
    }
}
