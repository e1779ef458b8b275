using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    /// <summary>
    /// A point paired with the face it lies on.
    /// </summary>
    public class PointAndFace
    {
        public XYZ Point;
        public Face Face;

        public PointAndFace(XYZ point, Face face)
        {
            Point = point;
            Face = face;
        }
    }
}
