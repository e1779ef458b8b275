// Stand-in for the CAD host's API type FloorType.
namespace Autodesk.Revit.DB
{
    public class FloorType : HostObjAttributes
    {
        /// <summary>Stand-in only: makes the floor type inside the document.</summary>
        public FloorType(Document document, string name) : base(document, name, BuiltInCategory.OST_Floors) { }

        /// <summary>Stand-in only: settable, whether the type is a foundation slab's.</summary>
        public bool IsFoundationSlab { get; set; }
    }
}
