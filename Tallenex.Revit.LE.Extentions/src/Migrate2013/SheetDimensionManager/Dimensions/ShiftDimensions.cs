/*
 * Moves one dimension so that its dimension line sits a set distance from another dimension's
 * line, where that distance is the snap distance scaled by the view scale. GetRealOffset measures
 * the perpendicular gap between the two lines within the view plane. It compares that gap with the
 * target type's snap distance times the view scale and returns a shift vector.
 * ChangeDimensionOffsetFromAnotherDimension applies that vector with ElementTransformUtils and
 * then regenerates the document. The remaining public helpers supply the line direction, start
 * point and snap distance used in that measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions
{
    public static class ShiftDimensions
    {
        /// <summary>
        /// When count exceeds 1 the same vector is applied a second time, doubling the move; any
        /// larger count still moves only twice. Any exception skips the remaining moves and the
        /// regeneration, and is swallowed.
        /// </summary>
        public static void ChangeDimensionOffsetFromAnotherDimension(Dimension dimensionToShift, Dimension dimensionToShiftTo, XYZ defaultPush, int count, int viewScale, XYZ viewDirection)
        {
            try
            {
                var item = GetRealOffset(dimensionToShift, dimensionToShiftTo, defaultPush, viewDirection, viewScale);

                ElementTransformUtils.MoveElement(dimensionToShift.Document, dimensionToShift.Id, item._shiftVec);

                if (count > 1)
                {
                    ElementTransformUtils.MoveElement(dimensionToShift.Document, dimensionToShift.Id, item._shiftVec);
                }

                // Regenerating lets later reads of the dimension's curve see its new position.
                DocumentManager.RegenerateDocument(dimensionToShift.Document);
            }
            catch
            { }
        }

        /// <summary>
        /// Example with snap distance 0.03 and viewScale 20, so the wanted gap is 0.6: a measured
        /// gap of 2 in the defaultPush direction gives 1.4, and the dimension is pulled 1.4 toward
        /// the target, leaving 0.6. A gap of 0.2 gives -0.4, and the dimension is pushed 0.4 away.
        /// A dimension without a location gets an empty item.
        /// </summary>
        private static ShiftDimensionLineItem GetRealOffset(Dimension dimensionToShift, Dimension dimensionToShiftTo, XYZ defaultPush, XYZ viewDirection, int viewScale = 20)
        {
            if (dimensionToShift.Location != null)
            {

                double neededOffset = GetDimensionSnapDistance(dimensionToShiftTo);
                XYZ dimStartPoint = GetDimensionStartPoint(dimensionToShiftTo);

                var realOffsets = new List<double>();

                var viewDirec = XYZ.BasisZ;
                XYZ dimVec = GetDimensionDirectionVec(dimensionToShift);
                viewDirec = viewDirection;
                // The plane contains the shifting dimension's line and the view direction, so its
                // normal lies in the view plane, perpendicular to that line.
                Plane dimPlane = new Plane(dimVec.CrossProduct(viewDirec), dimensionToShift.Curve.Evaluate(0, false));

                XYZ closestPoint = MyGeometry.PointProjectionOnPlane(dimPlane.Normal, dimPlane.Origin, dimStartPoint);
                closestPoint.Subtract(dimStartPoint).Normalize();

                // The distance from the target's start point to the plane is the perpendicular gap
                // between the two dimension lines.
                realOffsets.Add(dimStartPoint.DistanceTo(closestPoint));

                var item = new ShiftDimensionLineItem();

                item._dimPlane = dimPlane;
                item._realOffset = realOffsets.Min();
                // This is the unit vector from the target line toward the shifting line.
                item._elementToDimVec = closestPoint.Subtract(dimStartPoint).Normalize();
                item._neededOffset = neededOffset;
                item._distanceToShift = item._realOffset - item._neededOffset * viewScale;

                // Collinear lines give a zero vector, so defaultPush is used instead; in the
                // example a gap of 0 yields -0.6, a push of 0.6 along defaultPush.
                if (item._elementToDimVec.IsAlmostEqualTo(XYZ.Zero))
                {
                    item._elementToDimVec = defaultPush;
                }

                // When the shifting dimension lies on the side opposite defaultPush, the wanted
                // gap is added instead: a gap of 2 gives 2.6, carrying the dimension across the
                // target to 0.6 beyond it.
                if (!item._elementToDimVec.IsAlmostEqualTo(defaultPush))
                {
                    item._distanceToShift = item._realOffset + item._neededOffset * viewScale;
                }

                // A positive distance moves against elementToDimVec, toward the target; a negative
                // or zero distance moves along it, away from the target.
                if (item._distanceToShift > 0)
                {
                    item._shiftVec = item._elementToDimVec.Negate() * item._distanceToShift;
                }
                else
                {
                    item._shiftVec = item._elementToDimVec * Math.Abs(item._distanceToShift);
                }

                return item;
            }

            return new ShiftDimensionLineItem();
        }

        public static XYZ GetDimensionDirectionVec(Dimension dimension)
        {
            // The vector runs from the point at raw parameter 0.5 back to parameter 0, opposite to
            // the line's parameter direction. Its sign only flips the plane normal built from it,
            // which leaves the measured distance unchanged.
            return dimension.Curve.Evaluate(0.0, false).Subtract(dimension.Curve.Evaluate(0.5, false)).Normalize();
        }

        /// <summary>
        /// Returns 0 for a null dimension or when reading its type throws.
        /// </summary>
        public static double GetDimensionSnapDistance(Dimension dimensionToShiftTo)
        {
            try
            {
                if (dimensionToShiftTo != null)
                {
                    return GetDimensionSnapDistance(dimensionToShiftTo.DimensionType);
                }
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// The snap distance is read as a raw double in internal units. A missing parameter or any
        /// failure yields 0, which makes the wanted gap zero.
        /// </summary>
        public static double GetDimensionSnapDistance(DimensionType dt)
        {
            try
            {
                var p = dt.get_Parameter(BuiltInParameter.DIM_SNAP_DISTANCE);
                return p.AsDouble();
            }
            catch
            { }

            return 0;
        }

        public static XYZ GetDimensionStartPoint(Dimension dimension)
        {
            // Dimension lines can be unbound; the point at parameter 0 is then taken as the start
            // point.
            if (dimension.Curve.IsBound)
                return dimension.Curve.get_EndPoint(0);
            else
                return dimension.Curve.Evaluate(0.0, false);
        }
    }
}
