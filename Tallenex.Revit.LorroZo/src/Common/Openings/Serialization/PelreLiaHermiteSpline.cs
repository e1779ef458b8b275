/*
 * Converts a Revit Hermite spline into a plain form and back again. The constructor copies the
 * periodic flag and wraps each control point in a PelreLiaCutPoint. GetHermiteSpline rebuilds XYZ
 * points from their X, Y and Z values and asks the running Revit application to create a new
 * spline from them.
 */
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Common.Openings.Serialization
{
    public class PelreLiaHermiteSpline
    {
        public bool IsPeriodic;
        public List<PelreLiaCutPoint> ControlPoints;

        public PelreLiaHermiteSpline()
        {

        }
        public PelreLiaHermiteSpline(HermiteSpline hermiteSpline)
        {
            // If the spline or its control point list is null, IsPeriodic stays false and
            // ControlPoints stays null.
            if (hermiteSpline != null && hermiteSpline.ControlPoints != null)
            {
                this.IsPeriodic = hermiteSpline.IsPeriodic;
                this.ControlPoints = new List<PelreLiaCutPoint>();
                foreach (var item in hermiteSpline.ControlPoints)
                {
                    this.ControlPoints.Add(new PelreLiaCutPoint(item));
                }
            }
        }

        private IList<XYZ> GetXYZArray()
        {
            IList<XYZ> obj = new List<XYZ>();
            // When ControlPoints is null the result is an empty list, not an exception.
            if (this.ControlPoints != null)
            {
                foreach (var item in this.ControlPoints)
                {
                    obj.Add(new XYZ(item.X, item.Y, item.Z));
                }
            }
            return obj;
        }
        public HermiteSpline GetHermiteSpline(ExternalCommandData commandData)
        {
            IList<XYZ> hermitePoints = GetXYZArray();
            HermiteSpline ret = commandData.Application.Application.Create.NewHermiteSpline(hermitePoints, this.IsPeriodic);
            return ret;
        }

    }
}
