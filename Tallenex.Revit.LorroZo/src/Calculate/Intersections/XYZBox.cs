namespace Tallenex.Revit.LorroZo.Calculate.Intersections
{
    /// <summary>
    /// Прямоугольная область, заданная двумя точками
    /// </summary>
    public class XYZBox
    {
        /// <summary>
        /// The box is defined only by the two corner points P1 and P2; nothing here orders or
        /// validates them.
        /// </summary>
        private Autodesk.Revit.DB.XYZ _p1;
        public Autodesk.Revit.DB.XYZ P1 { get { return _p1; } set { _p1 = value; } }
        private Autodesk.Revit.DB.XYZ _p2;
        public Autodesk.Revit.DB.XYZ P2 { get { return _p2; } set { _p2 = value; } }

        public XYZBox(Autodesk.Revit.DB.XYZ p1, Autodesk.Revit.DB.XYZ p2) {
            _p1 = p1;
            _p2 = p2;
        }

        /// <summary>
        /// Метод определения пересечения секущей кривой с контуром
        /// </summary>
        /// <param name="curve">Кривая</param>
        /// <returns>True - есть пересечение, False - нет пересечения</returns>
        public bool IsIntersecting(Autodesk.Revit.DB.Curve curve) {
            // Only the curve's two end points are tested, as a straight segment, so a curved path
            // between them is ignored.
            try
            {
                // The intersection point is filled in by the call but not returned.
                Autodesk.Revit.DB.XYZ pointIntersection = null;
                bool result = IntersectUtil.IsLineIntersectingBox(this.P1, this.P2, Common.MyGeometry.GetEndPoint(curve, 0), 
                    Common.MyGeometry.GetEndPoint(curve, 1), ref pointIntersection);
                return result;
            }
            catch { }
            return false;
        }
    }
}
