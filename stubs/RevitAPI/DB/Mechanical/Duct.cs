// Stand-in for the CAD host's API type Duct.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        private Duct(Document document) : base(document, "Duct", BuiltInCategory.OST_DuctCurves) { }

        public DuctType DuctType
        {
            get { return Document.GetElement(GetTypeId()) as DuctType; }
            set { ChangeTypeId(value.Id); }
        }

        /// <summary>A duct of the type on the level from the start to the end point.</summary>
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Duct duct = new Duct(document) { LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) };
            duct.ChangeTypeId(ductTypeId);
            return duct;
        }
    }
}
