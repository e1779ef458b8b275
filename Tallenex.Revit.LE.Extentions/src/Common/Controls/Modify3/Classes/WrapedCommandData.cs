/*
 * Wraps a Revit ExternalCommandData in a class so it can be shared by reference.
 */
using Autodesk.Revit.UI;
namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes
{
    public class WrapedCommandData
    {
        public ExternalCommandData commandData;


        public WrapedCommandData()
        {
        }
    }
}
