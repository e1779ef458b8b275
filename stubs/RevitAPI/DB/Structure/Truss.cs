// Stand-in for the CAD host's API type Truss.
namespace Autodesk.Revit.DB.Structure
{
    public class Truss : Element
    {
        /// <summary>Stand-in only: makes the truss inside the document.</summary>
        public Truss(Document document, string name) : base(document, name, BuiltInCategory.OST_StructuralTruss) { }

        private readonly System.Collections.Generic.Dictionary<ElementId, TrussMemberType> members = new System.Collections.Generic.Dictionary<ElementId, TrussMemberType>();

        /// <summary>Its members: those given it.</summary>
        public System.Collections.Generic.ICollection<ElementId> Members => new System.Collections.Generic.List<ElementId>(members.Keys);

        /// <summary>Stand-in only: makes the element a member of the truss, of the kind.</summary>
        public void AddMember(Element member, TrussMemberType memberType) => members[member.Id] = memberType;

        public TrussMemberInfo GetTrussMemberInfo(ElementId elemId) => members.TryGetValue(elemId, out TrussMemberType type) ? new TrussMemberInfo { memberTypeKey = type } : throw new Exceptions.ArgumentException("The element is no member of the truss.");

        public TrussType TrussType => Document.GetElement(GetTypeId()) as TrussType;

        /// <summary>A truss of the type along the curve (the sketch plane is not kept here).</summary>
        public static Truss Create(Document document, ElementId trussTypeId, ElementId sketchPlaneId, Curve trussCurve)
        {
            Truss truss = new Truss(document, "Truss") { Location = new LocationCurve(trussCurve) };
            truss.ChangeTypeId(trussTypeId);
            return truss;
        }
    }
}
