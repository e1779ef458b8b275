// Stand-in for the CAD host's API type PlanarFace.
namespace Autodesk.Revit.DB
{
    public abstract class PlanarFace : Face
    {
        /// <summary>Older API: the face's normal and a point on it.</summary>
        public abstract XYZ Normal { get; }
        public abstract XYZ Origin { get; }
        public XYZ FaceNormal => Normal;
        public abstract XYZ XVector { get; }
        public abstract XYZ YVector { get; }
    }
}
