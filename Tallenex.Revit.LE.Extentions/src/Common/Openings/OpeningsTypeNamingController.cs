/*
 * Opens the naming configuration dialog for a family symbol, passing an empty JSON string and the
 * symbol's category id, and returns its ntnReturn once the modal dialog closes.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Openings
{
    public class OpeningsTypeNamingController : ITypeNamingController
    {
        public NewTypeNaming ShowForm(FamilySymbol fs)
        {
            NamingConfigurationForm form = new NamingConfigurationForm();

            string pelreLiaElementJson = "";

            form.Initialize(pelreLiaElementJson, fs, fs.Category.Id.IntegerValue);
            form.ShowDialog();

            return form.ntnReturn;
        }
    }
}
