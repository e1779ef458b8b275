using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions
{
    /// <summary>
    /// The calls the part's files make on host objects as if they were their members: the
    /// element's phase, group, level, type and parameter values (as ElementInfoCS reads and writes
    /// them), a point moved to another height, the ids of a set, a room's or space's faces.
    /// </summary>
    public static class ElementExtensions
    {
        public static Phase GetPhase(this Element element)
        {
            return ElementInfoCS.GetPhase(element);
        }

        public static Group GetGroup(this Element element)
        {
            return ElementInfoCS.GetGroup(element);
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter parameter)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, parameter);
        }

        public static Level GetLevel(this Element element)
        {
            return ElementInfoCS.GetLevel(element);
        }

        public static ElementType GetObjectTypeAsElementType(this Element element)
        {
            return ElementInfoCS.GetObjectTypeAsElementType(element);
        }

        public static bool SetParameterValue(this Element element, BuiltInParameter parameter, object value)
        {
            return ElementInfoCS.SetParameterValue(element, parameter, value);
        }

        public static XYZ GetXYZWithZ(this XYZ point, double z)
        {
            return new XYZ(point.X, point.Y, z);
        }

        public static List<ElementId> GetElementIds(this ElementSet elementSet)
        {
            return ElementInfoCS.GetElementIds(elementSet);
        }

        /// <summary>
        /// The faces of the solids of the room's or space's closed shell.
        /// </summary>
        public static List<Face> GetClosedShellFaces(this SpatialElement spatialElement)
        {
            List<Face> faces = new List<Face>();
            GeometryElement shell = (spatialElement as Room)?.ClosedShell ?? (spatialElement as Space)?.ClosedShell;
            if (shell != null)
            {
                foreach (GeometryObject geometryObject in shell)
                {
                    if (geometryObject is Solid solid)
                    {
                        foreach (Face face in solid.Faces)
                            faces.Add(face);
                    }
                }
            }
            return faces;
        }
    }
}
