using Autodesk.Revit.DB;

namespace ElmeVik.Geometry.DataClasses
{
    /// <summary>
    /// A face with the transform that places it (null when it needs none).
    /// </summary>
    public class FaceAndReference
    {
        public Face Face { get; set; }
        public Transform T { get; set; }
    }
}
