// Stand-in for the CAD host's API type View3D.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private BoundingBoxXYZ sectionBox;

        /// <summary>Stand-in only: makes the 3D view inside the document.</summary>
        public View3D(Document document, string name) : base(document, name) { }

        public BoundingBoxXYZ GetSectionBox() => sectionBox;

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
            => new View3D(document, "3D View") { ViewType = ViewType.ThreeD, ViewDirection = new XYZ(-1, 1, 1).Normalize(), UpDirection = new XYZ(1, -1, 2).Normalize() };

        /// <summary>The eye at the origin here, looking against the view direction.</summary>
        public ViewOrientation3D GetOrientation() => new ViewOrientation3D(Origin, UpDirection, ViewDirection.Negate());
        public void SetOrientation(ViewOrientation3D orientation)
        {
            Origin = orientation.EyePosition;
            UpDirection = orientation.UpDirection;
            ViewDirection = orientation.ForwardDirection.Negate();
        }
        public void SetSectionBox(BoundingBoxXYZ box) => sectionBox = box;
    }
}
