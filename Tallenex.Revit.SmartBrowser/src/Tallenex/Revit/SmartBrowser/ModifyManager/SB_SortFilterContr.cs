using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// The sort and filter setups of the family grid: the library's controller, applied to the
    /// family grid by setup name or by the path of a setup file.
    /// </summary>
    public class SB_SortFilterContr : SortFilterController2
    {
        public SB_SortFilterContr(string appSubFolder) : base(appSubFolder)
        {
        }

        public void SetSortAndFilter(ref SB_BidBrowser2 bidBrowser, string categoryName, string serializationName)
        {
            BidBrowserModify2 browser = bidBrowser;
            base.SetSortAndFilter(ref browser, categoryName, serializationName);
        }

        public void SetSortAndFilter(ref SB_BidBrowser2 bidBrowser, string sfsPath)
        {
            SortFilterSerialization2 sfs = this.Deserialize(sfsPath);
            if (sfs != null)
            {
                bidBrowser.Sort = sfs.Sort;
                bidBrowser.RowFilter = sfs.RowFilter;
                bidBrowser.RowFilterGrid = sfs.RowFilterGrid;
                bidBrowser.CollectUiData();
                bidBrowser.SetUiData();
            }
        }
    }
}
