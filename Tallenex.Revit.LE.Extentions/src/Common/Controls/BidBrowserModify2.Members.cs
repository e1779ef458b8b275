namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    // Members the other pieces name without declaring.
    public partial class BidBrowserModify2
    {
        /// <summary>
        /// The column holding each row's host element id, by which rows are grouped into
        /// assemblies.
        /// </summary>
        private string elementHostCellName = GlobalConstantsBid.HostID;

        /// <summary>
        /// Keeps shown the rows the test passes, given each row and the tag.
        /// </summary>
        public void FilterRows<T>(System.Func<System.Data.DataRow, T, bool> showRow, T tag = default(T))
        {
            FilterRows(new ShowRow<object>(row => showRow((System.Data.DataRow)row, tag)));
        }
    }
}
