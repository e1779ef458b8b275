// Stand-in for the CAD host's API type CeilingType.
namespace Autodesk.Revit.DB
{
    public class CeilingType : HostObjAttributes
    {
        /// <summary>Stand-in only: makes the ceiling type inside the document.</summary>
        public CeilingType(Document document, string name) : base(document, name, BuiltInCategory.OST_Ceilings) { }
    }
}
