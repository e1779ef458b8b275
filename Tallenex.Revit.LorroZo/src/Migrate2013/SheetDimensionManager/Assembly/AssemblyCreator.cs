/*
 * Revit helpers for assembly orientation. SetAssemblyTransform turns an assembly instance about
 * the vertical axis, and CalculateFacingOrientation reads an element's facing direction. Both
 * swallow every exception, doing nothing or returning null.
 */
using Tallenex.Revit.LorroZo.Common;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Assembly
{
    public class AssemblyCreator
    {
        /// <summary>
        /// Установка правильной трансформация сборки для корректной ориентации разверток в виде 3D
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="transformDirection"></param>
        private static void SetAssemblyTransform(AssemblyInstance instance, XYZ transformDirection)
        {
            try
            {
                if (instance != null && transformDirection != null)
                {
                    XYZ vecToAxisY = XYZ.BasisY.Negate();

                    // AngleOnPlaneTo measures counterclockwise about Z from -Y to the target, in
                    // the range 0 to 2π. For a target of +X the angle is π/2.
                    double angle = vecToAxisY.AngleOnPlaneTo(transformDirection, XYZ.BasisZ);
                    Transform rotate = Transform.get_Rotation(MyGeometry.GetLocationPointPoint(instance), XYZ.BasisZ, angle);
                    // The rotation is built about the location point, then its Origin is set to
                    // that same point. The instance's local origin therefore lands on its location
                    // point, with its axes turned by the angle.
                    rotate.Origin = MyGeometry.GetLocationPointPoint(instance);
                    instance.SetTransform(rotate);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Определение ориентации эл-та
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        public static XYZ CalculateFacingOrientation(Element el)
        {
            XYZ FacingOrientation;
            try
            {
                if (el != null)
                {
                    // Family instances give FacingOrientation and walls give Orientation. Any
                    // other element, or null, yields null.
                    if (el is FamilyInstance)
                    {
                        FacingOrientation = (el as FamilyInstance).FacingOrientation;
                        return FacingOrientation;
                    }
                    if (el is Wall)
                    {
                        FacingOrientation = (el as Wall).Orientation;
                        return FacingOrientation;
                    }
                }
            }
            catch
            {
            }

            return null;
        }



    }
}
