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
    }
}
