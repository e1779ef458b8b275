/*
 * Rotates a placed beam family instance about a vertical axis so that it lines up with another
 * element's facing or a curtain wall's orientation. The axis passes through the element's location
 * point, or through the middle of the curtain wall's location curve. When the reference
 * direction's X is positive, the angle from the beam's facing to that direction is increased by π.
 * Otherwise the reference is mirrored to (X, −Y, 0) and the plain angle to it is used.
 */
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.InsertBeam
{
    class RotateBeam
    {
        /// <summary>
        /// element must have a point location, because its Point is read without a null check.
        /// </summary>
        public static void _RotateBeam(ExternalCommandData commandData, FamilyInstance element,
          FamilyInstance beam)
        {
            LocationPoint lpElement = element.Location as LocationPoint;
            LocationPoint lpBeam = beam.Location as LocationPoint;
            double angle = 0;

            if (element.FacingOrientation.X > 0)
            {
                // XYZ.AngleTo returns an unsigned angle between 0 and π. For example, element
                // facing (1,0,0) and beam facing (0,1,0) give π/2, and adding π makes 3π/2.
                angle = beam.FacingOrientation.AngleTo(element.FacingOrientation);
                angle = angle + System.Math.PI;
            }
            else
            {
                XYZ vector = new XYZ(-element.FacingOrientation.X,
                    element.FacingOrientation.Y, 0);
                // −vector equals (X, −Y, 0) of the element's facing. For example, facing (−1,0,0)
                // becomes (−1,0,0), and a beam facing (0,1,0) gives π/2.
                angle = beam.FacingOrientation.AngleTo(-vector);
            }
            // The axis runs one unit straight down from the location point, so the rotation
            // happens in plan about −Z.
            Line axis = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                lpElement.Point, lpElement.Point - new XYZ(0, 0, 1));
            ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document,
                beam.Id, axis, angle, true);
        }

        public static void RotateCurtainBeam(ExternalCommandData commandData,
            Wall curtainWall, FamilyInstance beam)
        {
            LocationPoint lpBeam = beam.Location as LocationPoint;
            LocationCurve curtainLP = curtainWall.Location as LocationCurve;
            // A straight location line gives a Line here; any other curve uses its parametric middle.
            Line curtainLine = curtainLP.Curve as Line;
            XYZ curverMiddle = curtainLine != null ? MyGeometry._GetLineMiddle(curtainLine)
                : curtainLP.Curve.Evaluate(0.5, true);
            double angle = 0;
            // The same sign split and π offset as _RotateBeam, applied to the wall's Orientation.
            if (curtainWall.Orientation.X > 0)
            {
                angle = beam.FacingOrientation.AngleTo(curtainWall.Orientation);
                angle = angle + System.Math.PI;
            }
            else
            {
                XYZ vector = new XYZ(-curtainWall.Orientation.X,
                    curtainWall.Orientation.Y, 0);
                angle = beam.FacingOrientation.AngleTo(-vector);

            }
            Line axis = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                curverMiddle, curverMiddle - new XYZ(0, 0, 1));
            ElementTransformUtilities.RotateElement(commandData.Application.ActiveUIDocument.Document,
                beam.Id, axis, angle, true);
        }
    }
}
