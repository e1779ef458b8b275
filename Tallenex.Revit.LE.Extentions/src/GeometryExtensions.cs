/*
 * Lets callers write point, curve, face, solid and element computations as member calls. Every
 * method except RoundOff passes its receiver and arguments unchanged to the MyGeometry method of
 * the same name and returns its result; RoundOff goes to DoubleUtilities. Because these are
 * extension methods, a null receiver causes no error at the call site and is handed on as an
 * argument.
 */
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;

namespace Tallenex.Revit.LE.Extentions
{
    /// <summary>
    /// The calls the part's files make on points, curves and placed elements as if they were
    /// their members: MyGeometry's computations under the names the callers use.
    /// </summary>
    public static class GeometryExtensions
    {
        public static XYZ GetVector(this XYZ p0, XYZ p1)
        {
            return MyGeometry.GetVector(p0, p1);
        }

        /// <summary>
        /// The default tolerance of 0.001 is passed to MyGeometry explicitly when the caller omits
        /// it.
        /// </summary>
        public static bool IsCollinearVectors(this XYZ vector1, XYZ vector2, double tolerance = 0.001)
        {
            return MyGeometry.IsCollinearVectors(vector1, vector2, tolerance);
        }

        public static bool IsVertical(this XYZ vector)
        {
            return MyGeometry.IsVertical(vector);
        }

        public static XYZ GetVectorOfCurve(this Curve curve)
        {
            return MyGeometry.GetVectorOfCurve(curve);
        }

        public static XYZ GetPointProjected(this Curve curve, XYZ point)
        {
            return MyGeometry.GetPointProjected(curve, point);
        }

        public static bool IsOnCurve(this Curve curve, XYZ point)
        {
            return MyGeometry.IsOnCurve(curve, point);
        }

        /// <summary>
        /// The face list is passed by ref, so whatever MyGeometry assigns to it reaches the
        /// caller's variable.
        /// </summary>
        public static List<XYZ> GetIntersections(this Curve curve, Element element, ref List<Face> faces)
        {
            return MyGeometry.GetIntersections(curve, element, ref faces);
        }

        /// <summary>
        /// This overload returns points paired with faces in PointAndFace values instead of filling
        /// a face list.
        /// </summary>
        public static List<PointAndFace> GetIntersections(this Curve curve, Element element)
        {
            return MyGeometry.GetIntersections(curve, element);
        }

        /// <summary>
        /// Takes a single face in place of an element, returning points only.
        /// </summary>
        public static List<XYZ> GetIntersections(this Curve curve, Face face)
        {
            return MyGeometry.GetIntersections(curve, face);
        }

        public static XYZ GetMiddlePoint(this XYZ point1, XYZ point2)
        {
            return MyGeometry.GetMiddlePoint(point1, point2);
        }

        public static XYZ GetMiddlePointOfCurve(this Curve curve)
        {
            return MyGeometry.GetMiddlePointOfCurve(curve);
        }

        public static XYZ GetMiddlePointOfFace(this Face face)
        {
            return MyGeometry.GetMiddlePointOfFace(face);
        }

        /// <summary>
        /// Returns a TriState rather than a bool, unlike IsVertical and IsHorizontal.
        /// </summary>
        public static TriState IsLineVertical(this Line line)
        {
            return MyGeometry.IsLineVertical(line);
        }

        public static bool IsHorizontal(this Curve curve)
        {
            return MyGeometry.IsHorizontal(curve);
        }

        /// <summary>
        /// Routed to DoubleUtilities, not MyGeometry; the number of decimals is a double as that
        /// method takes it.
        /// </summary>
        public static double RoundOff(this double value, double decimals)
        {
            return Utilities.DoubleUtilities.RoundOff(value, decimals);
        }

        public static Curve GetLocationCurveCurve(this Element element)
        {
            return MyGeometry.GetLocationCurveCurve(element);
        }

        public static List<Face> GetFacesAll(this Element element)
        {
            return MyGeometry.GetFacesAll(element);
        }

        /// <summary>
        /// Same name as the element overload, so the compiler picks by the receiver's static type,
        /// Element or Solid.
        /// </summary>
        public static List<Face> GetFacesAll(this Solid solid)
        {
            return MyGeometry.GetFacesAll(solid);
        }

        public static XYZ XYZDuplicate(this XYZ xyz)
        {
            return MyGeometry.XYZDuplicate(xyz);
        }

        public static XYZ GetPointRotated(this XYZ point, XYZ origin, XYZ axis, double angle)
        {
            return MyGeometry.GetPointRotated(point, origin, axis, angle);
        }

        public static bool IsCollinearCurves(this Curve curve1, Curve curve2)
        {
            return MyGeometry.IsCollinearCurves(curve1, curve2);
        }

        /// <summary>
        /// Overload resolution picks this or the point version of IsOnCurve by the argument's type,
        /// Curve or XYZ.
        /// </summary>
        public static bool IsOnCurve(this Curve curve1, Curve curve2)
        {
            return MyGeometry.IsOnCurve(curve1, curve2);
        }
    }
}
