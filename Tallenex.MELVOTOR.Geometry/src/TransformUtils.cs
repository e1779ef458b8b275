/*
 * Maps a line through a transform, such as taking a model line into a family's own coordinates.
 */
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class TransformUtils
    {
        public static Line GetLineTransformed(Transform transform, Line line)
        {
            return line.CreateTransformed(transform) as Line;
        }
    }
}
