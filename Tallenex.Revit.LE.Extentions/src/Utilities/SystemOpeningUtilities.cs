/*
 * Derives the size and placement of a rectangular opening, either from a Revit Opening's
 * BoundaryRect or from an Outline. Height is the Z difference of the two corners, and width is the
 * length of their difference after GetXYZWithZ(0). The location point is the minimum corner plus
 * half of that same difference. Outputs start at zero or null, so a non-rectangular opening, an
 * empty outline, null input or a thrown exception gives 0 or null.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
public static class SystemOpeningUtilities
{
    /// <summary>
    /// Example: corners 2 apart in Z give a Height of 2. Both outputs stay 0 when the opening is
    /// null or not a rectangle.
    /// </summary>
    public static void GetWidthAndHeight(Opening opening, ref double Width, ref double Height)
    {
        Width = 0;
        Height = 0;

        try
        {
            if (opening != null && opening.IsRectBoundary)
            {
                var openingBBOX = opening.BoundaryRect;
                // BoundaryRect is read as two corner points, with index 0 treated as the minimum
                // and index 1 as the maximum.
                var bboxMinPoint = opening.BoundaryRect[0];
                var bboxMaxPoint = opening.BoundaryRect[1];

                Height = bboxMaxPoint.Z - bboxMinPoint.Z;
                var zeroZPoint = (bboxMaxPoint - bboxMinPoint).GetXYZWithZ(0);

                Width = zeroZPoint.GetLength();
            }
        }
        catch
        {
        }
    }

    public static void GetWidthAndHeight(Autodesk.Revit.DB.Outline openingOutline, ref double Width, ref double Height)
    {
        Width = 0;
        Height = 0;

        try
        {

            // An empty outline is rejected before any corner is read, like the IsRectBoundary
            // check in the Opening overload.
            if (openingOutline != null && !openingOutline.IsEmpty)
            {
                Height = openingOutline.MaximumPoint.Z - openingOutline.MinimumPoint.Z;
                var zeroZPoint = (openingOutline.MaximumPoint - openingOutline.MinimumPoint).GetXYZWithZ(0);

                Width = zeroZPoint.GetLength();
            }
        }
        catch
        {
        }
    }

    public static XYZ GetLocationPoint(Opening opening)
    {
        XYZ locPoint = null;

        try 
        {
            if(opening!=null && opening.IsRectBoundary)
            {            
                var openingBBOX = opening.BoundaryRect;            
                var bboxMinPoint = opening.BoundaryRect[0];
                var bboxMaxPoint = opening.BoundaryRect[1];

                var zeroZPoint = (bboxMaxPoint - bboxMinPoint).GetXYZWithZ(0);

                // Only half of the GetXYZWithZ(0) difference is added, so the point's Z comes from
                // that offset and BoundaryRect[0].
                locPoint = bboxMinPoint + zeroZPoint.Divide(2d);
            }
        }
        catch 
        { 
        }

        return locPoint;
    }

    public static XYZ GetLocationPoint(Autodesk.Revit.DB.Outline openingOutline)
    {
        XYZ locPoint = null;

        try
        {
            // An empty outline returns null rather than a point computed from reversed corners.
            if (openingOutline != null && !openingOutline.IsEmpty)
            {
                var zeroZPoint = (openingOutline.MaximumPoint - openingOutline.MinimumPoint).GetXYZWithZ(0);
                locPoint = openingOutline.MinimumPoint + zeroZPoint.Divide(2d);
            }
        }
        catch
        {
        }

        return locPoint;
    }

}
}
