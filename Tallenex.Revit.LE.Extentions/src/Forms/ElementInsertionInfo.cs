using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// Where and how an element replaced by another type sat: its place, host, size (project
    /// units), facing and a temporary line through it; the name its new type gets.
    /// </summary>
    public class ElementInsertionInfo
    {
        public ElementId Id;
        public string Name;
        public double Length;
        public double Heigth;
        public double BaseOffset;
        public double Rotation;
        public Element Host;
        public XYZ InsertionPoint;
        public XYZ TempLinePoint1;
        public XYZ TempLinePoint2;
        public XYZ Direction;
        public XYZ HandOrientation;
        public bool FacingFliped;
        public bool HandFliped;
        public FamilySymbol FamilyFS;
    }
}
