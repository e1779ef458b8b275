// Stand-in for the CAD host's API type ExporterIFCUtils.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        /// <summary>The area enclosed by the first loop less that of the others (holes); the loops
        /// are planar and their curves are taken by their end points (shoelace formula in the
        /// loop's plane).</summary>
        public static double ComputeAreaOfCurveLoops(IList<CurveLoop> curveLoops)
        {
            double area = 0;
            for (int i = 0; i < curveLoops.Count; i++)
            {
                XYZ sum = XYZ.Zero;
                foreach (Curve curve in curveLoops[i])
                    sum += curve.GetEndPoint(0).CrossProduct(curve.GetEndPoint(1));
                area += (i == 0 ? 1 : -1) * sum.GetLength() / 2;
            }
            return Math.Abs(area);
        }
    }
}
