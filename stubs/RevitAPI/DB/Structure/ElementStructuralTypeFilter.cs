// Stand-in for the CAD host's API type ElementStructuralTypeFilter.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>Family instances of the structural type.</summary>
    public class ElementStructuralTypeFilter : ElementFilter
    {
        private readonly StructuralType structuralType;

        public ElementStructuralTypeFilter(StructuralType structuralType) { this.structuralType = structuralType; }

        internal override bool Passes(Element element) => (element as FamilyInstance)?.StructuralType == structuralType;
    }
}
