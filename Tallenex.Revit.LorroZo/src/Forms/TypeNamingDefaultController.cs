/*
 * Opens the naming configuration dialog for a family type and returns whatever result the dialog
 * holds once it closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Interfaces;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Navigating;
using Tallenex.Revit.LorroZo.Type.NamingServices;
using Tallenex.Revit.LorroZo.UpdateFamilyAndTypeName.GeneralAbstractClasses;
using Tallenex.Revit.LorroZo.UpdateFamilyAndTypeName.Interfaces;

namespace Tallenex.Revit.LorroZo.Forms
{
    public class TypeNamingDefaultController : ITypeNamingController
    {

        public NewTypeNaming ShowForm(FamilySymbol fs)
        {


            var f = new NamingConfigurationForm();


            var revSystemName = "";
            string adskDisplayUnit = "";
            string adskSpecTypeId = "";

            // Looks up the display unit from the type's name; only that unit is passed on to the
            // form, together with the type and its category id.
            CategoryBrowserController.findUnitNameAddin(fs.Name, ref revSystemName, ref adskDisplayUnit, ref adskSpecTypeId);

            f.Initialize(adskDisplayUnit, fs, fs.Category.Id.IntegerValue);
            // ShowDialog blocks until the form closes, so ntnReturn is read only after the user
            // has finished.
            f.ShowDialog();

            return f.ntnReturn;
        }

    }
}
