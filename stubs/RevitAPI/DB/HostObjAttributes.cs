// Stand-in for the CAD host's API type HostObjAttributes.
namespace Autodesk.Revit.DB
{
    /// <summary>The type of a host object.</summary>
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure compoundStructure;

        /// <summary>Stand-in only: makes the type inside the document, in the category.</summary>
        public HostObjAttributes(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>The layers of the type; null when it has none.</summary>
        public CompoundStructure GetCompoundStructure() => compoundStructure;
        public void SetCompoundStructure(CompoundStructure structure) => compoundStructure = structure;
    }
}
