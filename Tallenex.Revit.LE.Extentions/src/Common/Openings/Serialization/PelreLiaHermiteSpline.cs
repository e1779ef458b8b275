/*
 * Converts a Revit HermiteSpline to a plain form and back. The plain form is a periodic flag plus
 * control points held as PelreLiaCutPoint. The constructor copies each control point in order.
 * GetHermiteSpline rebuilds XYZ points from the stored coordinates and asks the application's
 * creation factory for a new spline with the same periodic flag.
 */
#region

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;


#endregion

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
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
            // When the spline or its control point list is null, both fields keep their defaults:
            // ControlPoints stays null and IsPeriodic stays false.
            if (hermiteSpline != null && hermiteSpline.ControlPoints != null)
            {
                IsPeriodic = hermiteSpline.IsPeriodic;

                ControlPoints = new List<PelreLiaCutPoint>();
                foreach (XYZ cp in hermiteSpline.ControlPoints)
                {
                    ControlPoints.Add(new PelreLiaCutPoint(cp));
                }
            }
        }

        private IList<XYZ> GetXYZArray()
        {
            // Returns null rather than an empty list when ControlPoints is null, and
            // GetHermiteSpline passes that null straight to NewHermiteSpline.
            IList<XYZ> cp = null;
            if (ControlPoints != null)
            {
                cp = new List<XYZ>();
                foreach (var c in ControlPoints)
                {
                    cp.Add(new XYZ(c.X, c.Y, c.Z));
                }
            }
            return cp;
        }

        public HermiteSpline GetHermiteSpline(ExternalCommandData commandData)
        {
            IList<XYZ> cps = GetXYZArray();
            return commandData.Application.Application.Create.NewHermiteSpline(cps, IsPeriodic);
        }
    }
}
