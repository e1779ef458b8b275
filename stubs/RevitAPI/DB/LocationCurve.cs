// Stand-in for the CAD host's API type LocationCurve.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        /// <summary>
        /// The walls joined at the end of a wall: those with an end at that point (where their end
        /// allows joins too) or whose line passes by it, within half the thicker wall's width.
        /// None where the wall's end does not allow joins, and none for other elements.
        /// </summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            ElementArray joined = new ElementArray();
            if (!(owner is Wall wall) || !WallUtils.IsWallJoinAllowedAtEnd(wall, end))
                return joined;
            XYZ point = Curve.GetEndPoint(end);
            foreach (Wall other in wall.Document.Elements.OfType<Wall>())
            {
                if (other == wall || !(other.Location is LocationCurve location))
                    continue;
                double reach = Math.Max(wall.Width, other.Width) / 2 + 1e-6;
                int otherEnd = location.Curve.GetEndPoint(0).DistanceTo(point) <= reach ? 0
                    : location.Curve.GetEndPoint(1).DistanceTo(point) <= reach ? 1 : -1;
                if (otherEnd >= 0 ? WallUtils.IsWallJoinAllowedAtEnd(other, otherEnd) : location.Curve.Distance(point) <= reach)
                    joined.Append(other);
            }
            return joined;
        }

        public LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; set; }
    }
}
