/*
 * Geometry queries over a Revit CurveArray: the lowest and highest Z among its curves, an
 * axis-aligned Outline enclosing them, and whether the curves form a rectangle. Both Z searches
 * handle curves the same way. They sample the two end points of curves that are not cyclic and the
 * tessellated points of cyclic ones.
 */
using System;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class CurveArrayUtilities
    {

	  public static double FindSmallestZ(CurveArray cArrWall)
        {
          // An empty array returns Double.MaxValue here, and FindBiggestZ returns Double.MinValue.
          var z = Double.MaxValue;
            foreach (Curve crv in cArrWall)
            {
                // For a curve that is not cyclic, only the points at normalized parameters 0 and 1
                // are compared. For a cyclic curve, its tessellated points are scanned.
                if (!crv.IsCyclic)
                {
                    if (crv.Evaluate(0, true).Z < z)
                    {
                        z = crv.Evaluate(0, true).Z;
                    }
                    if (crv.Evaluate(1, true).Z < z)
                    {
                        z = crv.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    foreach (var v in crv.Tessellate())
                    {
                        if (v.Z < z)
                            z = v.Z;
                    }
                }
            }

            return z;
        }
	    
        public static double FindBiggestZ(CurveArray cArrWall)
        {
            var z = Double.MinValue;
            foreach (Curve crv in cArrWall)
            {
                if (!crv.IsCyclic)
                {
                    if (crv.Evaluate(0, true).Z > z)
                    {
                        z = crv.Evaluate(0, true).Z;
                    }
                    if (crv.Evaluate(1, true).Z > z)
                    {
                        z = crv.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    foreach (var v in crv.Tessellate())
                    {
                        if (v.Z > z)
                            z = v.Z;
                    }
                }
            }

            return z;
        }

        #region get outline


        public static Outline GeOutline(CurveArray newProfile)
        {
            Outline outline = null;
            foreach (Curve curve in newProfile)
            {
                // The first curve's end points seed the outline, and every tessellated point of
                // every curve then widens it. An empty array returns null.
                if (outline == null)
                    outline = new Outline(MyGeometry.GetEndPoint(curve, 0),
                                          MyGeometry.GetEndPoint(curve, 1));
                foreach (var v in curve.Tessellate())
                {
                    outline.AddPoint(v);
                }
            }
            return outline;
        }

        #endregion

        /// <summary>
        /// check if CurveArray rectangular or not
        /// </summary>
        /// <param name="curveArray"></param>
        /// <returns></returns>
        public static bool IsRectangular(CurveArray curveArray)
        {
            try
            {
                var cLoop = new CurveLoop();
                foreach (Curve c in curveArray)
                {
                    cLoop.Append(c);
                }
                // Curves are appended in array order. Any exception while building the loop or
                // reading its plane returns false.
                return cLoop.IsRectangular(cLoop.GetPlane());
            }
            catch 
            {
            }
            return false;
        }
    }
}
