/*
 * Stores a Hermite spline as its periodic flag plus a list of XYZPoint control points, and
 * rebuilds a Revit HermiteSpline from them with HermiteSpline.Create.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class HermiteSplineLine
    {
        public bool IsPeriodic;
        public List<XYZPoint> ControlPoints;

        public HermiteSplineLine()
        {
        }

        /// <summary>
        /// A null spline, or one without control points, leaves ControlPoints null and IsPeriodic
        /// false.
        /// </summary>
        public HermiteSplineLine(HermiteSpline hermiteSpline)
        {
            if (hermiteSpline != null && hermiteSpline.ControlPoints != null)
            {
                IsPeriodic = hermiteSpline.IsPeriodic;
                ControlPoints = new List<XYZPoint>();
                foreach (var xyz in hermiteSpline.ControlPoints)
                {
                    ControlPoints.Add(new XYZPoint(xyz));
                }
            }
        }

        /// <summary>
        /// Returns null when ControlPoints is null, and otherwise returns new XYZ values in the
        /// same order.
        /// </summary>
        private IList<XYZ> GetXYZArray()
        {
            IList<XYZ> xyzArr = null;

            if (ControlPoints != null)
            {
                xyzArr = new List<XYZ>();
                foreach (var point in ControlPoints)
                {
                    xyzArr.Add(new XYZ(point.X, point.Y, point.Z));
                }
            }

            return xyzArr;
        }

        /// <summary>
        /// Builds the spline from the stored points and flag only.
        /// </summary>
        public HermiteSpline GetHermiteSpline(UIApplication uiApp)
        {
            return HermiteSpline.Create(GetXYZArray(), IsPeriodic);
        }
    }
}
