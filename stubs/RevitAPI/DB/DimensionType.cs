// Stand-in for the CAD host's API type DimensionType.
namespace Autodesk.Revit.DB
{
    public class DimensionType : ElementType
    {
        public DimensionType(Document document, string name, DimensionStyleType styleType) : base(document, name, BuiltInCategory.INVALID) { StyleType = styleType; }

        public DimensionStyleType StyleType { get; }
    }
}
