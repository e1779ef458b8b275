// Stand-in for the CAD host's API type Grid.
namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        /// <summary>Stand-in only: makes the grid line inside the document.</summary>
        public Grid(Document document, string name, Curve curve) : base(document, name, BuiltInCategory.OST_Grids)
        {
            Curve = curve;
        }

        public Curve Curve { get; }
    }
}
