using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A controller that sets up the element browser it serves (its menus and handlers).
    /// </summary>
    public interface IModifyElementsController2
    {
        void InitController(ref ElementBrowserModify2 elementBrowser);
    }
}
