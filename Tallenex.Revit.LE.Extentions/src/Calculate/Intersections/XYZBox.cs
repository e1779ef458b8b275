using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LE.Extentions.Common;		

namespace Tallenex.Revit.LE.Extentions.Calculate.Intersections
{
    /// <summary>
    /// Box given by two corners, with P1 as the lower-left-bottom corner and P2 as the upper-right
    /// corner.
    /// </summary>
    public class XYZBox
    {
        /// <summary>
        /// Point in the left bottom corner of the Box
        /// </summary>
        private XYZ _p1;
        /// <summary>
        /// Point in the left bottom corner of the Box
        /// </summary>
        public XYZ P1
        {
            get { return _p1; }
            set { _p1 = value; }
        }
        /// <summary>
        /// Point in the right upper corner of the Box
        /// </summary>
        private XYZ _p2;
        /// <summary>
        /// Point in the right upper corner of the Box
        /// </summary>
        public XYZ P2
        {
            get { return _p2; }
            set { _p2 = value; }
        }
        public XYZBox(XYZ p1, XYZ p2)
        {
            _p1 = p1;
            _p2 = p2;
        }

        /// <param name="curve">Tested curve; its end points form the tested line</param>
        /// <returns>True when the line crosses the box.</returns>
        public bool IsIntersecting(Curve curve)
        {

            try
            {
                XYZ intersectionPoint = null;
                // Only the straight segment between the curve's two end points is tested. An arc
                // can bulge into the box while its chord misses it, and it then reports false. The
                // intersection point is discarded.
                return IntersectUtil.IsLineIntersectingBox(P1, P2,
                MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1), out intersectionPoint);

            }
            catch
            {

            }
            // Any exception, for example while reading end points, counts as no intersection.
            return false;
        }
    }
}
