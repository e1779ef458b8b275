using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    /// <summary>
    /// A face and the transform that places it in the model (null for a face of the host document).
    /// </summary>
    public class FaceAndTransfom
    {
        public FaceAndTransfom(Face face, Transform transform)
        {
            Face = face;
            Transform = transform;
        }

        public Face Face { get; }
        public Transform Transform { get; }
    }
}
