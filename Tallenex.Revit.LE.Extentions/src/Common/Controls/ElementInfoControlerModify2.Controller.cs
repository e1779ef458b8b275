using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    // The part of the controller that serves an element browser: the browser and its grid's
    // context menu, which the controller fills with its commands.
    public partial class ElementInfoControlerModify2
    {
        public ElementBrowserModify2 _elementBrowser;
        public ContextMenuStrip GridContextMenu;

        /// <summary>
        /// Takes the browser and puts the controller's commands on its grid's context menu.
        /// </summary>
        public virtual void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            InitalizeMenuCommands();
        }

        /// <summary>
        /// The controller's commands on the grid's context menu; none here.
        /// </summary>
        public virtual void InitalizeMenuCommands()
        {
        }
    }
}
