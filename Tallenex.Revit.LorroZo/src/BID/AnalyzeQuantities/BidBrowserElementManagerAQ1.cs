/*
 * Specialises BidBrowserElementManager by passing every constructor argument straight to the base;
 * GenerateMenuDl builds nothing and only sets the inherited _isLoaded flag to true.
 */
using Tallenex.Revit.LorroZo.Common.Controls;

namespace Tallenex.Revit.LorroZo.BID.AnalyzeQuantities
{
    internal class BidBrowserElementManagerAQ1 : BidBrowserElementManager
    {
        public BidBrowserElementManagerAQ1(BidBrowser formBidBrowser, string elementObjectColumnName, Autodesk.Revit.UI.ExternalCommandData commandData, System.Windows.Forms.Panel panel)
            : base(formBidBrowser, elementObjectColumnName, commandData, panel)
        {
        }

        private void miShowElementById_Click(object sender, System.EventArgs e)
        {
        }

        public void GenerateMenuDl()
        {
            _isLoaded = true;
        }
    }
}
