using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Grouping
{
    public partial class DefaultGroupingManager : IGroupingManager
    {
    }
}
