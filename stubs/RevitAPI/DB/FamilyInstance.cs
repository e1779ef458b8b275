// Stand-in for the CAD host's API type FamilyInstance.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        /// <summary>Stand-in only: makes the instance inside the document, in the category.</summary>
        public FamilyInstance(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>Families here have no spatial calculation points and no nested families.</summary>
        public bool HasSpatialElementCalculationPoint => false;
        public bool HasSpatialElementFromToCalculationPoints => false;
        public XYZ GetSpatialElementCalculationPoint() => null;
        public IList<XYZ> GetSpatialElementFromToCalculationPoints() => new List<XYZ>();
        public ICollection<ElementId> GetSubComponentIds() => new List<ElementId>();
    }
}
