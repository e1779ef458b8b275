// Stand-in for the CAD host's API type SpotDimensionType.
namespace Autodesk.Revit.DB
{
    public class SpotDimensionType : DimensionType
    {
        public SpotDimensionType(Document document, string name) : base(document, name, DimensionStyleType.SpotElevation) { }
    }
}
