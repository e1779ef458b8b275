/*
 * Keeps lines and Hermite splines as plain serializable data and rebuilds host curves from that
 * data through ISerializableCurve.GetCurve. Each class has a parameterless constructor for the
 * serializer and a constructor that copies a host curve. GetCurve reads the stored pieces back
 * into a new curve.
 */
namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    [Serializable]
    public class SerializableLine : ISerializableCurve
    {
        public XYZPoint StartPoint { get; set; }
        public XYZPoint EndPoint { get; set; }

        /// <summary>
        /// The XML serializer needs this constructor; GetCurve cannot run until both points are
        /// set.
        /// </summary>
        public SerializableLine()
        {
        }

        public SerializableLine(Line line)
        {
            // End 0 becomes StartPoint and end 1 becomes EndPoint, so the rebuilt line keeps its
            // direction.
            StartPoint = new XYZPoint(line.GetEndPoint(0));
            EndPoint = new XYZPoint(line.GetEndPoint(1));
        }

        public Curve GetCurve()
        {
            return Line.CreateBound(StartPoint.GetXYZ(), EndPoint.GetXYZ());
        }
    }

    /// <summary>
    /// An unbound line has no ends, so it is kept as its origin and direction.
    /// </summary>
    [Serializable]
    public class SerializableLineUnbound : ISerializableCurve
    {
        public XYZPoint Origin { get; set; }
        public XYZPoint Direction { get; set; }

        public SerializableLineUnbound()
        {
        }

        public SerializableLineUnbound(Line line)
        {
            Origin = new XYZPoint(line.Origin);
            Direction = new XYZPoint(line.Direction);
        }

        public Curve GetCurve()
        {
            return Line.CreateUnbound(Origin.GetXYZ(), Direction.GetXYZ());
        }
    }

    [Serializable]
    public class SerializableHermiteSpline : ISerializableCurve
    {
        public HermiteSplineLine Spline { get; set; }

        public SerializableHermiteSpline()
        {
        }

        public SerializableHermiteSpline(HermiteSpline spline)
        {
            Spline = new HermiteSplineLine(spline);
        }

        public Curve GetCurve()
        {
            return Spline.GetHermiteSpline(null);
        }
    }
}
