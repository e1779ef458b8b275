// Stand-in for the CAD host's API type Space.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        /// <summary>Stand-in only: makes the space inside the document.</summary>
        public Space(Document document, string name) : base(document, name, BuiltInCategory.OST_MEPSpaces) { }

        /// <summary>Stand-in only: settable, the zone the space is in.</summary>
        public Zone Zone { get; set; }
    }
}
