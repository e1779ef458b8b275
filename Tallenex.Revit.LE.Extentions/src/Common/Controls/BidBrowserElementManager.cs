using Autodesk.Revit.UI;
using Panel = System.Windows.Forms.Panel;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// Ties the rows of the plain element grid (the column that holds their elements) to the model.
    /// </summary>
    public class BidBrowserElementManager
    {
        protected BidBrowser _bidBrowser;
        protected string _objectColumnName;
        protected ExternalCommandData _commandData;
        protected Panel _panel;
        protected bool _isLoaded;

        public BidBrowserElementManager(BidBrowser formBidBrowser, string elementObjectColumnName, ExternalCommandData commandData, Panel panel)
        {
            _bidBrowser = formBidBrowser;
            _objectColumnName = elementObjectColumnName;
            _commandData = commandData;
            _panel = panel;
        }
    }
}
