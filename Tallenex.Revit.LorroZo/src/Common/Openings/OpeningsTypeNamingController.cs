using System;

using Tallenex.Revit.LorroZo.Forms;

using Autodesk.Revit.DB;


namespace Tallenex.Revit.LorroZo.Common.Openings
{
    /// <summary>
    /// Type naming controller for management of naming process,
    /// during selection of elements for new symbol creation process.
    /// </summary>
    public class OpeningsTypeNamingController : ITypeNamingController
    {
        /// <summary>
        /// Shows new type naming form,
        /// and returns instatiated structure
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        public NewTypeNaming ShowForm(FamilySymbol fs)
        {
            NamingConfigurationForm ntnForm = new NamingConfigurationForm();

            // The form always starts with an empty proposed name; only the symbol and its category
            // id seed it.
            string newTypeName = "";
            ntnForm.Initialize(newTypeName, fs, fs.Category.Id.IntegerValue);
            // The dialog is modal, so ntnReturn is read only after the user closes it. The dialog
            // result is not checked, so a cancelled dialog returns whatever ntnReturn holds at
            // that point.
            ntnForm.ShowDialog();

            return ntnForm.ntnReturn;
        }
    }
}
