/*
 * Declares an element browser subclass that adds nothing and only forwards to the base
 * constructor.
 */
using System.Windows.Forms;


namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public class ElementBrowserGroupingByParameters : ElementBrowser
    {
        public ElementBrowserGroupingByParameters()
            : base()
        {
        }
    }
}
