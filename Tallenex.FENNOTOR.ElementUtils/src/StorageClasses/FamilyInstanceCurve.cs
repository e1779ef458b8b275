/*
 * Ties a family instance to its curve, a point, a horizontal slope angle and a plane given at
 * construction. It can write the angle between the curve and that plane into the instance's Slope
 * parameter.
 */
using Tallenex.MELVOTOR.Geometry;
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class FamilyInstanceCurve
    {
        public FamilyInstance InstanceElement;
        public Curve CurveOfInstance;
        public XYZ PointOfInstance;
        public double HorizontalSlopeAngle;

        /// <summary>
        /// Set only by the three-argument constructor, and it stays null after the parameterless
        /// one.
        /// </summary>
        private Plane _trussLocationLinePlane;

        public FamilyInstanceCurve()
        {
        }

        public FamilyInstanceCurve(FamilyInstance instance, Curve curve, Plane trussLocationLinePlane)
        {
            _trussLocationLinePlane = trussLocationLinePlane;
            InstanceElement = instance;
            CurveOfInstance = curve;
        }

        /// <summary>
        /// Treats the curve as a Line when measuring the angle. Nothing is written when the curve
        /// or the instance is null, and any exception is swallowed.
        /// </summary>
        public bool SetSlopeAngleForInstanceByHorizontalPlane()
        {
            try
            {
                if (CurveOfInstance != null && InstanceElement != null)
                {
                    InstanceElement.SetParameterValue("Slope", (CurveOfInstance as Line).GetAngleWithPlain(this._trussLocationLinePlane, true));
                }
            }
            catch
            { }

            return false;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
