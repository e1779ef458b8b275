/*
 * Stores Revit curves as plain points and numbers that can be serialized, and rebuilds Revit
 * curves from them. SerializableCurve keeps a start, an end and, for arcs, a midpoint, and hands
 * back a line, vector, length or arc. SerializableArc stores bound arcs by three points, and
 * SerializableArcUnbound stores unbound arcs by centre, normal and radius.
 * SerializableCurveFactory picks the ISerializableCurve type from the curve's class and whether it
 * is bound.
 */
using Autodesk.Revit.DB;
using Geometry = Tallenex.MELVOTOR.Geometry;
using System.Xml.Serialization;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class SerializableCurve
    {
        private XYZPoint startPoint;
        private XYZPoint endPoint;
        private XYZPoint midPoint;

        public XYZPoint StartPoint { get => startPoint; set => startPoint = value; }
        public XYZPoint EndPoint { get => endPoint; set => endPoint = value; }
        public XYZPoint MidPoint { get => midPoint; set => midPoint = value; }

        public SerializableCurve()
        {
        }

        /// <summary>
        /// A null curve or any exception leaves the points null. midPoint is filled only for an
        /// Arc, so GetArc works only on instances built from arcs.
        /// </summary>
        public SerializableCurve(Curve curve)
        {
            if (curve != null)
            {
                try
                {
                    startPoint = new XYZPoint(Geometry.CurveUtils.GetEndPoint(curve, 0));
                    endPoint = new XYZPoint(Geometry.CurveUtils.GetEndPoint(curve, 1));

                    if (curve is Arc)
                    {
                        midPoint = new XYZPoint(Geometry.CurveUtils.GetMiddlePointOfCurve(curve));
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Construct a serializable curve from a line.
        /// </summary>
        /// <param name="start">Start point of serializable curve.</param>
        /// <param name="end">End point of serializable curve.</param>
        public SerializableCurve(XYZ start, XYZ end)
        {
            try
            {
                startPoint = new XYZPoint(start);
                endPoint = new XYZPoint(end);
            }
            catch { }
        }

        /// <summary>
        /// Returns null when either end is missing or the line helper throws.
        /// </summary>
        public Line GetLine()
        {
            Line l = null;

            try
            {
                if (startPoint != null && endPoint != null)
                {
                    l = Geometry.LineUtils.NewLineBound(startPoint.GetXYZ(), endPoint.GetXYZ());
                }
            }
            catch { }

            return l;
        }

        /// <summary>
        /// Falls back to XYZ.Zero when an end is missing or the helper throws.
        /// </summary>
        public XYZ GetVector()
        {
            XYZ l = XYZ.Zero;

            try
            {
                if (startPoint != null && endPoint != null)
                {
                    l = Geometry.VectorUtils.GetVector(startPoint.GetXYZ(), endPoint.GetXYZ());
                }
            }
            catch { }

            return l;
        }

        /// <summary>
        /// A missing end throws a NullReferenceException inside the try, so the length reads 0.
        /// </summary>
        public double GetLength()
        {
            try
            {
                return this.StartPoint.GetXYZ().DistanceTo(this.EndPoint.GetXYZ());
            }
            catch { }

            return 0;
        }

        public SerializableCurve Clone()
        {
            return new SerializableCurve(startPoint.GetXYZ(), endPoint.GetXYZ());
        }

        /// <summary>
        /// Arc.Create takes the two ends and a point on the arc, so the stored midpoint fixes which
        /// way the arc bends. A null MidPoint throws.
        /// </summary>
        internal Arc GetArc()
        {
            return Arc.Create(this.StartPoint.GetXYZ(), this.EndPoint.GetXYZ(), this.MidPoint.GetXYZ());
        }
    }

    [System.Serializable]
    public class SerializableArc : ISerializableCurve
    {
        private XYZPoint startPoint;
        private XYZPoint endPoint;
        private XYZPoint midPoint;

        public XYZPoint StartPoint { get => startPoint; set => startPoint = value; }
        public XYZPoint EndPoint { get => endPoint; set => endPoint = value; }
        public XYZPoint MidPoint { get => midPoint; set => midPoint = value; }

        public SerializableArc()
        {
        }

        /// <summary>
        /// Unlike SerializableCurve, a null arc throws instead of leaving empty fields, and the
        /// midpoint is always stored.
        /// </summary>
        public SerializableArc(Arc curve)
        {
            if (curve == null)
                throw new System.ArgumentNullException("Curve cannot be null");

            startPoint = new XYZPoint(Geometry.CurveUtils.GetEndPoint(curve, 0));
            endPoint = new XYZPoint(Geometry.CurveUtils.GetEndPoint(curve, 1));
            midPoint = new XYZPoint(Geometry.CurveUtils.GetMiddlePointOfCurve(curve));
        }

        /// <summary>
        /// Get the stored curve as an Arc.
        /// </summary>
        /// <returns></returns>
        public Curve GetCurve()
        {
            return Arc.Create(this.StartPoint.GetXYZ(), this.EndPoint.GetXYZ(), this.MidPoint.GetXYZ());
        }
    }

    [System.Serializable]
    public class SerializableArcUnbound : ISerializableCurve
    {
        private XYZPoint center;
        private XYZPoint normal;
        private double radius;        

        public XYZPoint Center { get => center; set => center = value; }
        public XYZPoint Normal { get => normal; set => normal = value; }
        public double Radius { get => radius; set => radius = value; }        

        public SerializableArcUnbound()
        {
        }

        /// <summary>
        /// Only center, normal and radius are kept; the arc's own in-plane start direction is not
        /// stored.
        /// </summary>
        public SerializableArcUnbound(Arc curve)
        {
            if (curve == null || curve.IsBound)
                throw new System.ArgumentNullException("Curve cannot be null or bound");

            this.Center = new XYZPoint(curve.Center);
            this.Normal = new XYZPoint(curve.Normal);
            this.Radius = curve.Radius;            
        }

        /// <summary>
        /// Get the stored curve as an unbound Arc.
        /// </summary>
        /// <returns></returns>
        public Curve GetCurve()
        {
            // Rebuilds a full circle, from parameter 0 to 2π, on a plane through Center with
            // normal Normal. Where parameter 0 lies follows from the x direction that NewPlane
            // gives the plane.
            return Arc.Create(Geometry.PlaneUtils.NewPlane(this.Normal.GetXYZ(), this.Center.GetXYZ()), Radius, 0, System.Math.PI * 2);
        }
    }    

    public static class SerializableCurveFactory
    {
        /// <summary>
        /// Bound and unbound lines and arcs, and HermiteSpline, each get their own type. A null
        /// curve or any other curve class returns null.
        /// </summary>
        public static ISerializableCurve Create(Curve curve)
        {
            if (curve != null)
            {                
                if (curve is Line)
                {
                    if (curve.IsBound)
                        return new SerializableLine(curve as Line);
                    else
                        return new SerializableLineUnbound(curve as Line);
                }
                else if (curve is Arc)
                {
                    if (curve.IsBound)
                        return new SerializableArc(curve as Arc);
                    else
                        return new SerializableArcUnbound(curve as Arc);
                }
                else if (curve is HermiteSpline)
                {
                    return new SerializableHermiteSpline(curve as HermiteSpline);
                }
            }

            return null;
        }
    }
}
