// Stand-in for the CAD host's API type SpatialElement.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A room, space or area.</summary>
    public class SpatialElement : Element
    {
        /// <summary>Stand-in only: makes the spatial element inside the document, in the category.</summary>
        public SpatialElement(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        public Level Level => Document.GetElement(LevelId) as Level;

        /// <summary>Its number and area, as its parameters hold them (empty and 0 when it has none).</summary>
        public string Number => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? "";
        public double Area => get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0;

        /// <summary>Its boundary; boundaries are not computed here, so there are none.</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => new List<IList<BoundarySegment>>();

        /// <summary>The solid it encloses; not computed here, so empty.</summary>
        public GeometryElement ClosedShell => new GeometryElement();

        /// <summary>Whether the point is in its box.</summary>
        internal bool Holds(XYZ point) => get_BoundingBox(null)?.Contains(point) == true;
    }
}
