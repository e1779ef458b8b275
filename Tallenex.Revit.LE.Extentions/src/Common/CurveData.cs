/*
 * Holds a curve with an index and a point, and compares such records by Index alone. Two records
 * with the same index count as equal in hashed collections or Distinct, even when their curves and
 * points differ.
 */
#region Namespaces
using Autodesk.Revit.DB;
using System.Collections.Generic;
#endregion //Namespaces

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class CurveData
    {
        public int Index;
        public XYZ Point;
        public Curve Curve;

        public CurveData()
        {

        }
        public CurveData(int Index, XYZ Point, Curve Curve)
        {
            this.Index = Index;
            this.Point = Point;
            this.Curve = Curve;
        }
    }
    public class CurveDataIndexComparer : IEqualityComparer<CurveData>
    {
        public bool Equals(CurveData x, CurveData y)
        {
            return x.Index.Equals(y.Index);
        }

        public int GetHashCode(CurveData obj)
        {
            return obj.Index.GetHashCode();
        }
    }
}
