using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// The place of an element about to get another type, taken before it changes.
    /// </summary>
    public class SelectedElementsInfo
    {
        public ElementId Id;
        public XYZ InsertionPoint;
        public Element Host;
        public XYZ FacingOrientation;
        public double Rotation;
        public XYZ HandOrientation;

        public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host, XYZ facingOrientation, double rotation, XYZ handOrientation)
        {
            Id = id;
            InsertionPoint = insertionPoint;
            Host = host;
            FacingOrientation = facingOrientation;
            Rotation = rotation;
            HandOrientation = handOrientation;
        }
    }
}
