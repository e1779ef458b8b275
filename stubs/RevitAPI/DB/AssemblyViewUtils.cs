// Stand-in for the CAD host's API type AssemblyViewUtils.
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Makes the views of an assembly: each looks at it along the assembly's axes, and its
    /// box is the assembly members' box.</summary>
    public static class AssemblyViewUtils
    {
        public static View3D Create3DOrthographic(Document document, ElementId assemblyInstanceId)
            => Place(new View3D(document, "3D Ortho") { ViewType = ViewType.ThreeD }, document, assemblyInstanceId, new XYZ(-1, -1, 1).Normalize(), XYZ.BasisZ, new XYZ(1, -1, 0).Normalize());

        /// <summary>The section looking at the side the orientation names (towards the viewer is
        /// the view direction, as in the host).</summary>
        public static ViewSection CreateDetailSection(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation orientation)
        {
            XYZ x = XYZ.BasisX, y = XYZ.BasisY, z = XYZ.BasisZ;
            switch (orientation)
            {
                case AssemblyDetailViewOrientation.ElevationTop:
                case AssemblyDetailViewOrientation.HorizontalDetail:
                    return Section(document, assemblyInstanceId, orientation, z, y, x);
                case AssemblyDetailViewOrientation.ElevationBottom:
                    return Section(document, assemblyInstanceId, orientation, z.Negate(), y, x.Negate());
                case AssemblyDetailViewOrientation.ElevationLeft:
                    return Section(document, assemblyInstanceId, orientation, x.Negate(), z, y.Negate());
                case AssemblyDetailViewOrientation.ElevationRight:
                case AssemblyDetailViewOrientation.DetailSectionB:
                    return Section(document, assemblyInstanceId, orientation, x, z, y);
                case AssemblyDetailViewOrientation.ElevationBack:
                    return Section(document, assemblyInstanceId, orientation, y, z, x.Negate());
                default:
                    return Section(document, assemblyInstanceId, orientation, y.Negate(), z, x);
            }
        }

        public static ViewSchedule CreatePartList(Document document, ElementId assemblyInstanceId) => Schedule(document, assemblyInstanceId, "Part List");
        public static ViewSchedule CreateMaterialTakeoff(Document document, ElementId assemblyInstanceId) => Schedule(document, assemblyInstanceId, "Material Takeoff");

        public static ViewSheet CreateSheet(Document document, ElementId assemblyInstanceId, ElementId titleBlockId)
        {
            ViewSheet sheet = ViewSheet.Create(document, titleBlockId);
            sheet.Name = Assembly(document, assemblyInstanceId).Name;
            sheet.AssociatedAssemblyInstanceId = assemblyInstanceId;
            return sheet;
        }

        private static ViewSection Section(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation orientation, XYZ viewDirection, XYZ up, XYZ right)
        {
            string name = System.Text.RegularExpressions.Regex.Replace(orientation.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            return Place(new ViewSection(document, name) { ViewType = ViewType.Section }, document, assemblyInstanceId, viewDirection, up, right);
        }

        private static ViewSchedule Schedule(Document document, ElementId assemblyInstanceId, string name)
        {
            Assembly(document, assemblyInstanceId);
            // The schedule made here has no fields, while the host's part list and material
            // takeoff come with fields for the assembly's members.
            ViewSchedule schedule = new ViewSchedule(document, name) { ViewType = ViewType.Schedule, AssociatedAssemblyInstanceId = assemblyInstanceId };
            return schedule;
        }

        private static T Place<T>(T view, Document document, ElementId assemblyInstanceId, XYZ viewDirection, XYZ up, XYZ right) where T : View
        {
            AssemblyInstance assembly = Assembly(document, assemblyInstanceId);
            Transform t = assembly.GetTransform();
            view.ViewDirection = t.OfVector(viewDirection);
            view.UpDirection = t.OfVector(up);
            view.RightDirection = t.OfVector(right);
            view.AssociatedAssemblyInstanceId = assemblyInstanceId;
            BoundingBoxXYZ box = null;
            foreach (BoundingBoxXYZ b in assembly.GetMemberIds().Select(id => document.GetElement(id)?.get_BoundingBox(null)).Where(b => b != null))
                box = box == null ? new BoundingBoxXYZ { Min = b.Min, Max = b.Max }
                    : new BoundingBoxXYZ { Min = new XYZ(System.Math.Min(box.Min.X, b.Min.X), System.Math.Min(box.Min.Y, b.Min.Y), System.Math.Min(box.Min.Z, b.Min.Z)),
                                           Max = new XYZ(System.Math.Max(box.Max.X, b.Max.X), System.Math.Max(box.Max.Y, b.Max.Y), System.Math.Max(box.Max.Z, b.Max.Z)) };
            view.SetBoundingBox(box);
            return view;
        }

        private static AssemblyInstance Assembly(Document document, ElementId assemblyInstanceId)
            => document.GetElement(assemblyInstanceId) as AssemblyInstance ?? throw new Exceptions.ArgumentException("The id is no assembly's.");
    }
}
