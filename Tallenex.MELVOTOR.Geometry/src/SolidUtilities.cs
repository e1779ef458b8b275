/*
 * Copies a solid's faces into a new list that callers can index or reorder.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class SolidUtilities
    {
        public static List<Face> GetSolidFaces(Solid solid)
        {
            return new List<Face>(solid.Faces);
        }
    }
}
