// Stand-in for the CAD host's API type RoofType.
namespace Autodesk.Revit.DB
{
    public class RoofType : HostObjAttributes
    {
        /// <summary>Stand-in only: makes the roof type inside the document.</summary>
        public RoofType(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
