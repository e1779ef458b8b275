using System.Drawing;
using System.Drawing.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>
    /// Export image for selling: the active family's view as the 128 pixel preview saved beside
    /// the family file (its name and ".png"), as the catalogue keeps previews.
    /// </summary>
    public class ExternalCommandExportImageForSell
    {
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument)
            {
                message = Tallenex.Mui.Localization.GetString("messageOnlyInFamilyDocument");
                return Result.Failed;
            }
            Image image = CommonFunctions.CommonFunctions.ExportImageWithApi(document, 128);
            if (image == null)
                return Result.Failed;
            image.Save(document.PathName + ".png", ImageFormat.Png);
            return Result.Succeeded;
        }
    }
}
