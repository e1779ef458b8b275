/*
 * Measures an opening from its first two boundary corners or from an Outline's extremes. Height is
 * their Z difference, and width is the length of their difference once GetXYZWithZ sets Z to 0.
 * The location point is the first corner moved half that horizontal offset. Size outputs are
 * zeroed first and location results start as null, so bad input or a caught exception leaves 0, 0
 * or null.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Utilities
{
    public static class SystemOpeningUtilities
    {
        /// <summary>
        /// Only rectangular openings are measured. Example: corners (0,0,0) and (3,4,2.5) give
        /// Height 2.5 and Width 5.
        /// </summary>
        public static void GetWidthAndHeight(Opening opening, ref double Width, ref double Height)
        {
            Width = 0;
            Height = 0;
            try
            {
                if (opening != null && opening.IsRectBoundary)
                {
                    XYZ[] boundaryRect = opening.BoundaryRect;
                    XYZ point1 = opening.BoundaryRect[0];
                    XYZ point2 = opening.BoundaryRect[1];
                    Height = point2.Z - point1.Z;
                    XYZ horizontalPart = MyGeometry.GetXYZWithZ(point2.Subtract(point1), 0);
                    Width = horizontalPart.GetLength();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Width is the XY diagonal of the box, not one side. Example: min (0,0,0), max (3,4,2)
        /// gives Width 5 and Height 2.
        /// </summary>
        public static void GetWidthAndHeight(Outline openingOutline, ref double Width, ref double Height)
        {
            Width = 0;
            Height = 0;
            try
            {
                if (openingOutline != null && !openingOutline.IsEmpty)
                {                    
                    Height = openingOutline.MaximumPoint.Z - openingOutline.MinimumPoint.Z;
                    XYZ horizontalPart = MyGeometry.GetXYZWithZ(openingOutline.MaximumPoint.Subtract(openingOutline.MinimumPoint), 0);
                    Width = horizontalPart.GetLength();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The point keeps the first corner's Z. Example: corners (0,0,1) and (4,0,3) give (2,0,1).
        /// </summary>
        public static XYZ GetLocationPoint(Opening opening)
        {
            XYZ result = null;
            try
            {
                if (opening != null && opening.IsRectBoundary)
                {
                    XYZ[] boundaryRect = opening.BoundaryRect;
                    XYZ point = opening.BoundaryRect[0];
                    XYZ point1 = opening.BoundaryRect[1];
                    XYZ horizontalPart = MyGeometry.GetXYZWithZ(point1.Subtract(point), 0);
                    result = point + horizontalPart.Divide(2);
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Returns the midpoint of the XY diagonal at the minimum point's Z, or null for a null or
        /// empty outline.
        /// </summary>
        public static XYZ GetLocationPoint(Outline openingOutline)
        {
            XYZ result = null;
            try
            {
                if (openingOutline != null && !openingOutline.IsEmpty)
                {
                    XYZ horizontalPart = MyGeometry.GetXYZWithZ(openingOutline.MaximumPoint.Subtract(openingOutline.MinimumPoint), 0);
                    result = openingOutline.MinimumPoint + horizontalPart.Divide(2);
                }
            }
            catch
            { }
            return result;
        }
    }
}
