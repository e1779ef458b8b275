// Stand-in for the CAD host's API type Creation.FamilyItemFactory (a family document's factory of elements).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class FamilyItemFactory
    {
        private readonly DB.Document document;

        internal FamilyItemFactory(DB.Document document) { this.document = document; }

        /// <summary>The same as the document's factory makes.</summary>
        public DB.SketchPlane NewSketchPlane(DB.Plane plane) => document.Create.NewSketchPlane(plane);
        public DB.ModelCurve NewModelCurve(DB.Curve curve, DB.SketchPlane sketchPlane) => document.Create.NewModelCurve(curve, sketchPlane);

        /// <summary>An instance for each item, of its type at its point.</summary>
        public ICollection<ElementId> NewFamilyInstances2(List<FamilyInstanceCreationData> dataList)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (FamilyInstanceCreationData data in dataList)
            {
                FamilyInstance instance = document.Create.NewFamilyInstance(data.Location, data.Symbol, null);
                instance.StructuralType = data.StructuralType;
                ids.Add(instance.Id);
            }
            return ids;
        }
    }
}
