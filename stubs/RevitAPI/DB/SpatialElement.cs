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

        /// <summary>Its number (stand-in: settable, else as its parameter holds it) and area (as its parameter holds it; 0 when it has none).</summary>
        private string number;
        public string Number { get => number ?? get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? ""; set => number = value; }
        public double Area => get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0;

        /// <summary>The sides of the element's box at its bottom, anticlockwise (none without a box).</summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            List<IList<BoundarySegment>> loops = new List<IList<BoundarySegment>>();
            BoundingBoxXYZ box = get_BoundingBox(null);
            if (box == null)
                return loops;
            XYZ[] corners = { new XYZ(box.Min.X, box.Min.Y, box.Min.Z), new XYZ(box.Max.X, box.Min.Y, box.Min.Z), new XYZ(box.Max.X, box.Max.Y, box.Min.Z), new XYZ(box.Min.X, box.Max.Y, box.Min.Z) };
            List<BoundarySegment> loop = new List<BoundarySegment>();
            for (int i = 0; i < 4; i++)
                loop.Add(new BoundarySegment(Line.CreateBound(corners[i], corners[(i + 1) % 4])));
            loops.Add(loop);
            return loops;
        }

        /// <summary>The solid it encloses; not computed here, so empty.</summary>
        public GeometryElement ClosedShell => new GeometryElement();

        /// <summary>Whether the point is in its box.</summary>
        internal bool Holds(XYZ point) => get_BoundingBox(null)?.Contains(point) == true;
    }
}
