/*
 * Stores a point as three public double coordinates and converts it to and from Revit's XYZ.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization
{
    public class PelreLiaCutPoint
    {

        public double X;
        public double Y;
        public double Z;


        /// <summary>
        /// Leaves X, Y and Z at zero.
        /// </summary>
        public PelreLiaCutPoint()
        {

        }


        public PelreLiaCutPoint(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;

        }


        /// <summary>
        /// A null xyz throws when its X is read.
        /// </summary>
        public PelreLiaCutPoint(XYZ xyz)
        {
            this.X = xyz.X;
            this.Y = xyz.Y;
            this.Z = xyz.Z;

        }


        /// <summary>
        /// Builds a new XYZ on each call, so later field changes show up in later calls.
        /// </summary>
        public XYZ GetXYZ()
        {
            return new XYZ(X, Y, Z);
        }


    }
}
