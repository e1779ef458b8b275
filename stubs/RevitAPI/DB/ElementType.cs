// Stand-in for the CAD host's API type ElementType.
namespace Autodesk.Revit.DB
{
    /// <summary>A type of elements (as opposed to an instance).</summary>
    public class ElementType : Element
    {
        /// <summary>Stand-in only: makes the type inside the document, in the category.</summary>
        public ElementType(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>Its preview picture; pictures are the host's to draw, so it is blank here.</summary>
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) => new System.Drawing.Bitmap(size.Width, size.Height);

        /// <summary>The family's name for a family's type, else the category's.</summary>
        public string FamilyName => (this as FamilySymbol)?.Family.Name ?? Category?.Name;

        /// <summary>A new type of the name in the same family (or category), with this one's parameters and values.</summary>
        public ElementType Duplicate(string name)
        {
            ElementType copy = this is FamilySymbol symbol ? new FamilySymbol(symbol.Family, name)
                : this is WallType wallType ? new WallType(Document, name) { Function = wallType.Function, Kind = wallType.Kind }
                : new ElementType(Document, name, (BuiltInCategory)Category.Id.IntegerValue);
            if (this is HostObjAttributes attributes && copy is HostObjAttributes copyAttributes)
                copyAttributes.SetCompoundStructure(attributes.GetCompoundStructure()?.Copy());
            foreach (Parameter p in parameters)
                p.CopyTo(copy);
            return copy;
        }
    }
}
