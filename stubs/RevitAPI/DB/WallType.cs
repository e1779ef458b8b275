// Stand-in for the CAD host's API type WallType.
namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
        /// <summary>Stand-in only: settable, the wall's use and kind.</summary>
        public WallFunction Function { get; set; } = WallFunction.Exterior;
        public WallKind Kind { get; set; } = WallKind.Basic;

        /// <summary>The sum of its layers' widths.</summary>
        public double Width => GetCompoundStructure() == null ? 0 : System.Linq.Enumerable.Sum(GetCompoundStructure().GetLayers(), l => l.Width);

        /// <summary>Stand-in only: makes the wall type inside the document.</summary>
        public WallType(Document document, string name) : base(document, name, BuiltInCategory.OST_Walls) { }
    }
}
