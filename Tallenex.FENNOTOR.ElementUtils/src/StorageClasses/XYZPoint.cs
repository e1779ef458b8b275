using System.Xml.Serialization;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    /// <summary>
    /// A point or vector as three plain numbers, so it can be serialized.
    /// </summary>
    [Serializable]
    public class XYZPoint
    {
        public double X;
        public double Y;
        public double Z;

        public XYZPoint()
        {
        }

        public XYZPoint(XYZ xyz)
        {
            X = xyz.X;
            Y = xyz.Y;
            Z = xyz.Z;
        }

        [XmlIgnore]
        public XYZ XYZ => GetXYZ();

        public XYZ GetXYZ()
        {
            return new XYZ(X, Y, Z);
        }
    }
}
