/*
 * Fills the browser's parameter data before use. It passes the command data and the categories
 * from the browser's GetAllElementsCategories to ParameterDataManager.Init and stores the result
 * on bidBrowser.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Autodesk.Revit.ApplicationServices;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.BID.AnalyzeQuantities
{
    public class AnalyseParametersController : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Only bidBrowser's ParameterData is written; the browser reference itself is not
        /// reassigned.
        /// </summary>
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            elementBrowser.bidBrowser.ParameterData = 
                ParameterDataManager.Init(elementBrowser.commandData, elementBrowser.GetAllElementsCategories());
        }
    }
}
