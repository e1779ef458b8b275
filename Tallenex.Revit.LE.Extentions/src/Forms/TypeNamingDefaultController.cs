/*
 * Shows a modal naming dialog for a family type and returns the naming result the form holds after
 * it closes.
 */
namespace Tallenex.Revit.LE.Extentions.Forms
{
    using System;
    using Autodesk.Revit.DB;
    using Tallenex.Revit.LE.Extentions.Common.Forms;

    /// <summary>
    /// Интерфейс к форме переименования типоразмера
    /// </summary>
    /// <param name="fs">Элемент системы семейств</param>
    /// <returns>Новое имя для типоразмера</returns>
    public class TypeNamingDefaultController : ITypeNamingController
    {
        public NewTypeNaming ShowForm(FamilySymbol fs)
        {
            NamingConfigurationForm form = new NamingConfigurationForm();
            String pfmtName = "";
            String dimmodif = "";
            String postfix = "";

            // The three strings are filled by reference from the type name; dimmodif is the one
            // handed to the form along with the type and its category id.
            CategoryBrowserController.findUnitNameAddin(fs.Name, ref pfmtName, ref dimmodif, ref postfix);

            form.Initialize(dimmodif, fs, fs.Category.Id.IntegerValue);
            // ShowDialog blocks until the form closes, so ntnReturn is read only after the user
            // has finished with it.
            form.ShowDialog();

            return form.ntnReturn;
        }
    }
}
