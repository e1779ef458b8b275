using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// The boundary of a space, as RoomUtilities gives a room's.
    /// </summary>
    public class SpaceUtilities
    {
        /// <summary>
        /// The curves of the space's boundary when it is one loop; null otherwise.
        /// </summary>
        public static List<Curve> GetBoundaryCurveList(Space space, SpatialElementBoundaryOptions options)
        {
            IList<IList<BoundarySegment>> loops = space.GetBoundarySegments(options);
            return loops.Count == 1 ? loops[0].Select(segment => segment.Curve).ToList() : null;
        }
    }
}
