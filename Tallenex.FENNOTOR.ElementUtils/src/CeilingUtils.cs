namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Directions of a ceiling, read from its largest bottom face (the side seen from below).
    /// </summary>
    public static class CeilingUtils
    {
        public static XYZ GetNormal(Ceiling ceiling)
        {
            return GetFace(ceiling)?.FaceNormal;
        }

        public static XYZ GetOrigin(Ceiling ceiling)
        {
            return GetFace(ceiling)?.Origin;
        }

        /// <summary>
        /// The face's X direction.
        /// </summary>
        public static XYZ GetStartToEndDirection(Ceiling ceiling)
        {
            return GetFace(ceiling)?.XVector;
        }

        private static PlanarFace GetFace(Ceiling ceiling)
        {
            return HostObjectUtilities.GetPlanarFaces(ceiling, LayerType.Bottom)?.OrderByDescending(f => f.Area).FirstOrDefault();
        }
    }
}
