/*
 * Moves one or both corners of an axis-aligned box along a given direction. The box can be a Revit
 * Outline, a BoundingBoxXYZ or a pair of XYZ points, and FixBBoxMinMax reorders corner coordinates
 * so min stays below max. To choose which corner to move, the methods place a check point beyond
 * the centre along the direction and compare each corner's distance to it. ExpandBBoxTwoTimes also
 * flattens its result to a thin slab in Z. Outline and BoundingBoxXYZ are edited through their
 * properties, while the point overloads need ref to return new points.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class BoundingBoxUtilities
    {
        /// <summary>
        /// Pushes one corner out by twice the outline's Y extent along expandVector, then turns the
        /// outline into a 0.1-high slab starting at the new centre's Z. Example: min (0,0,0), max
        /// (4,2,6) and vector (1,0,0) give a step of 4. The check point (6,1,3) is nearer the max,
        /// so max becomes (8,2,6) and the result spans (0,0,3) to (8,2,3.1). A null outline or
        /// vector leaves everything untouched.
        /// </summary>
        public static void ExpandBBoxTwoTimes(ref Autodesk.Revit.DB.Outline outline, XYZ expandVector, Instance instance = null)
        {
            if (outline != null && expandVector != null)
            {
                var maxPY = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MinimumPoint.Z);
                // maxPY differs from the minimum only in Y, so this is twice the Y extent; a box
                // with no Y extent gets a step of 0.
                var lengtSide = outline.MinimumPoint.DistanceTo(maxPY) * 2;

                // A flat outline (equal Z, as judged by the IsDoublesEqual helper) moves its
                // minimum corner without the distance test.
                if (outline.MinimumPoint.Z.IsDoublesEqual(outline.MaximumPoint.Z))
                {
                    outline.MinimumPoint = outline.MinimumPoint + expandVector * lengtSide;
                }
                else
                {
                    var center = (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
                    var checkPoint = center + expandVector * lengtSide;

                    // The corner nearer the check point, which lies on the expandVector side of
                    // the centre, is the one moved along the vector.
                    if (outline.MinimumPoint.DistanceTo(checkPoint) < outline.MaximumPoint.DistanceTo(checkPoint))
                    {
                        outline.MinimumPoint = outline.MinimumPoint + expandVector * lengtSide;
                    }
                    else
                    {
                        outline.MaximumPoint = outline.MaximumPoint + expandVector * lengtSide;
                    }
                }

                // If building the slab throws, or the slab is empty, the outline keeps the corner
                // moved above and its original Z range.
                try
                {
                    var instanceLocationCenter = (outline.MaximumPoint + outline.MinimumPoint) / 2.0;
        
                    var extDepthDirectionZ = XYZ.BasisZ;

                    var newBBoxMinPoint = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, instanceLocationCenter.Z);
                    // The slab's Z runs from the centre up by 0.1, whatever the original height
                    // was.
                    var newBBoxMaxPoint = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, (instanceLocationCenter + extDepthDirectionZ * 0.1).Z);

                    var newOutline = new Autodesk.Revit.DB.Outline(newBBoxMinPoint, newBBoxMaxPoint);
                    if (!newOutline.IsEmpty)
                        outline = newOutline;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Uses the same corner test with a fixed check distance of 10. A nearer minimum moves
        /// along expandVector; otherwise the maximum moves against it. Changes reach the caller
        /// through the Outline's point setters.
        /// </summary>
        public static void aa(Autodesk.Revit.DB.Outline outline, XYZ expandVector, double lengthenDistance)
        {
            var center = (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
            var checkPoint = center + expandVector * 10;
            if (outline.MinimumPoint.DistanceTo(checkPoint) < outline.MaximumPoint.DistanceTo(checkPoint))
            {
                outline.MinimumPoint = outline.MinimumPoint + expandVector * lengthenDistance;
            }
            else
            {
                outline.MaximumPoint = outline.MaximumPoint + expandVector.Negate() * lengthenDistance;
            }
        }

        //Изменение габаритного прямоугольника
        public static void Expand(BoundingBoxXYZ bbox, XYZ expandVector, double lengthenDistance)
        {
            // Same rule as aa, applied to a BoundingBoxXYZ; the Min or Max setter is what changes
            // the caller's box.
            var center = (bbox.Min + bbox.Max) / 2.0;
            var checkPoint = center + expandVector * 10;
            if (bbox.Min.DistanceTo(checkPoint) < bbox.Max.DistanceTo(checkPoint))
            {
                bbox.Min = bbox.Min + expandVector * lengthenDistance;
            }
            else
            {
                bbox.Max = bbox.Max + expandVector.Negate() * lengthenDistance;
            }
        }

        //Изменение габаритного прямоугольника
        public static void Expand(ref XYZ Min, ref XYZ Max, XYZ expandVector, double lengthenDistance)
        {
            // Same rule for two loose points; ref is what hands the moved point back to the
            // caller.
            var center = (Min + Max) / 2.0;
            var checkPoint = center + expandVector * 10;
            if (Min.DistanceTo(checkPoint) < Max.DistanceTo(checkPoint))
            {
                Min = Min + expandVector * lengthenDistance;
            }
            else
            {
                Max = Max + expandVector.Negate() * lengthenDistance;
            }
        }

        //Изменение габаритного прямоугольника
        public static void Expand3(BoundingBoxXYZ bbox, XYZ expandVector0, XYZ expandVector1, double lengthenDistance)
        {
            // Moves both faces along expandVector0, then along expandVector1, by lengthenDistance
            // each. Example: box (0,0,0)-(10,10,10), vector0 (1,0,0), distance 1. Max is nearer
            // the check point (15,5,5), so the box becomes (-1,0,0)-(11,10,10).
            var center = (bbox.Min + bbox.Max) / 2.0;
            var checkPoint = center + expandVector0 * 10;
            if (bbox.Min.DistanceTo(checkPoint) < bbox.Max.DistanceTo(checkPoint))
            {
                bbox.Min = bbox.Min + expandVector0 * lengthenDistance;
                bbox.Max = bbox.Max + expandVector0.Negate() * lengthenDistance;
            }
            else
            {
                bbox.Min = bbox.Min + expandVector0.Negate() * lengthenDistance;
                bbox.Max = bbox.Max + expandVector0 * lengthenDistance;
            }

            // The centre is recomputed from the already changed box. This test compares Max first,
            // yet for an axis-aligned vector and positive distance both passes widen the box along
            // that axis.
            center = (bbox.Min + bbox.Max) / 2.0;
            checkPoint = center + expandVector1 * 10;
            if (bbox.Max.DistanceTo(checkPoint) < bbox.Min.DistanceTo(checkPoint))
            {
                bbox.Max = bbox.Max + expandVector1 * lengthenDistance;
                bbox.Min = bbox.Min + expandVector1.Negate() * lengthenDistance;
            }
            else
            {
                bbox.Max = bbox.Max + expandVector1.Negate() * lengthenDistance;
                bbox.Min = bbox.Min + expandVector1 * lengthenDistance;
            }
        }

        /// <summary>
        /// When Revit reports the outline built from these points as empty, min and max are rebuilt
        /// from the smaller and larger coordinate on each axis; otherwise both are left as given.
        /// Example: min (5,0,2), max (1,3,4) become (1,0,2) and (5,3,4).
        /// </summary>
        public static void FixBBoxMinMax(ref XYZ min, ref XYZ max)
        {
            var outline = new Autodesk.Revit.DB.Outline(min, max);

            if (outline.IsEmpty)
            {
                // tagOutlinePointMax copies min and tagOutlinePointMin copies max; the per-axis
                // Min/Max below sort each axis, so the names do not change the result.
                var tagOutlinePointMax = new XYZ(min.X, min.Y, min.Z);
                var tagOutlinePointMin = new XYZ(max.X, max.Y, max.Z);

                min = new XYZ(new double[] { tagOutlinePointMax.X, tagOutlinePointMin.X }.Min(),
                              new double[] { tagOutlinePointMax.Y, tagOutlinePointMin.Y }.Min(),
                              new double[] { tagOutlinePointMax.Z, tagOutlinePointMin.Z }.Min());

                max = new XYZ(new double[] { tagOutlinePointMax.X, tagOutlinePointMin.X }.Max(),
                              new double[] { tagOutlinePointMax.Y, tagOutlinePointMin.Y }.Max(),
                              new double[] { tagOutlinePointMax.Z, tagOutlinePointMin.Z }.Max());
            }
        }
    }
}
