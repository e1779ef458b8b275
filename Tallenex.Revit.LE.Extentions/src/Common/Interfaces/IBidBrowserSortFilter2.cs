using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A form whose sort-filter controller filters the browser's rows when a tree node is chosen.
    /// </summary>
    public interface IBidBrowserSortFilter2
    {
        SortFilterController2 SortFilterController { get; }
    }
}
