using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;


namespace Tallenex.Revit.LE.Extentions.InsertBeam
{
    class CreateBeam
    {
        /// <summary>
        /// Places a beam above a point-based instance: the Z offset adds the element height and the
        /// beam height and subtracts the level elevation, because the instance is created on that
        /// level.
        /// </summary>
        public static FamilyInstance _CreateBeam(ExternalCommandData commandData, FamilyInstance element, FamilySymbol optimalBeam)
        {
            double height = 0;
            double width = 0;

            // get height and width of element
            Util.GetWidthAndHeight(element, ref width, ref height);

            // retrieve location point
            LocationPoint elemLocation = element.Location as LocationPoint;

            // set beam location point at absolute value of zOffset in Z direction
            XYZ pt = new XYZ(elemLocation.Point.X, elemLocation.Point.Y, elemLocation.Point.Z + height + Util.GetBeamH(optimalBeam) - element.Level.Elevation);

            // create beam with active[levelType] symbol at point and set it to host element level
            // set structural type to beam
            FamilyInstance newBeam = commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(pt, optimalBeam, element.Level, StructuralType.Beam);

            return newBeam;
        }
        /// <summary>
        /// Places a beam at the midpoint of a straight curtain wall's location line, raised by its
        /// unconnected height, the beam height and the top offset, relative to the wall's level.
        /// </summary>
        public static FamilyInstance CreateCurtainBeam(ExternalCommandData commandData, Wall curtainWall, FamilySymbol optimalCurtainBeam)
        {
            double height = 0;

            // get height and width of element
            double width = curtainWall.Width;

            // get Length, Unconnected Height and Co. From Curtain wall
            double length = curtainWall.get_Parameter("Length").AsDouble();
            // Parameters are looked up by their displayed name, so the lookup depends on the UI
            // language matching these names.
            height = curtainWall.get_Parameter("Unconnected Height").AsDouble();

            // get Height offset from level from Curtain wall
            double offset = curtainWall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();

            // retrieve location line
            LocationCurve curveLoc = curtainWall.Location as LocationCurve;
            // The cast yields null for arc walls, which use the curve's parametric middle.
            Line lineLoc = curveLoc.Curve as Line;


            // set beam firstPoint at absolute value ((_end0_X + _end1_X)/2,(_end0_Y + _end1_Y)/2, (_endpoint0.Z + _endpoint0.Z)/2) )
            XYZ firstPoint = lineLoc != null ? MyGeometry._GetLineMiddle(lineLoc) : curveLoc.Curve.Evaluate(0.5, true);

            firstPoint = new XYZ(firstPoint.X, firstPoint.Y, firstPoint.Z + height + Util.GetBeamH(optimalCurtainBeam) + offset - curtainWall.Level.Elevation);

            // create beam with active[levelType] symbol at point and set it to host element level
            // set structural type to beam
            FamilyInstance newBeam = commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(firstPoint, optimalCurtainBeam, curtainWall.Level, StructuralType.Beam);

            return newBeam;
        }
    }
}
