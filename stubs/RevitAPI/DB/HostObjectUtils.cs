// Stand-in for the CAD host's API type HostObjectUtils.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The faces of hosts, from the solids given them: top faces face up, bottom faces down.</summary>
    public static class HostObjectUtils
    {
        public static IList<Reference> GetTopFaces(HostObject hostObject) => Faces(hostObject, n => n.Z > 1e-9);
        public static IList<Reference> GetBottomFaces(HostObject hostObject) => Faces(hostObject, n => n.Z < -1e-9);

        /// <summary>A wall's faces towards its exterior (its orientation) or interior side; other
        /// hosts have none.</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            if (!(hostObject is Wall wall))
                return new List<Reference>();
            XYZ outward = side == ShellLayerType.Exterior ? wall.Orientation : wall.Orientation.Negate();
            return Faces(hostObject, n => n.IsAlmostEqualTo(outward, 1e-6));
        }

        private static IList<Reference> Faces(HostObject hostObject, System.Func<XYZ, bool> facing)
            => hostObject.get_Geometry(new Options()).OfType<Solid>().SelectMany(s => s.Faces).OfType<PlanarFace>().Where(f => facing(f.FaceNormal)).Select(f => f.Reference).ToList();
    }
}
