using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions
{
    /// <summary>
    /// How far and where a dimension line is moved to sit at its snap distance from another.
    /// </summary>
    public class ShiftDimensionLineItem
    {
        public Plane _dimPlane;
        public double _realOffset;
        public XYZ _elementToDimVec;
        public double _neededOffset;
        public double _distanceToShift;
        public XYZ _shiftVec;
    }
}
