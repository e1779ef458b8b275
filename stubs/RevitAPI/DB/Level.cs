// Stand-in for the CAD host's API type Level.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        /// <summary>Stand-in only: makes the level inside the document.</summary>
        public Level(Document document, string name, double elevation) : base(document, name, BuiltInCategory.OST_Levels)
        {
            Elevation = elevation;
        }

        public double Elevation { get; }
        public double ProjectElevation => Elevation;
    }
}
