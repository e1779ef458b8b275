// Stand-in for the CAD host's API type CableTray.
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        /// <summary>Stand-in only: makes the cable tray inside the document.</summary>
        public CableTray(Document document) : base(document, "Cable Tray", BuiltInCategory.OST_CableTray) { }
    }
}
