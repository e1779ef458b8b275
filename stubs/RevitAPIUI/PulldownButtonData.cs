// Stand-in for the CAD host's API type PulldownButtonData.
namespace Autodesk.Revit.UI
{
    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }
}
