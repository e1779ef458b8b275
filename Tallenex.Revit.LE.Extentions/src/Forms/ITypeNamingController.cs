using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Forms;

namespace Tallenex.Revit.LE.Extentions.Forms
{
    /// <summary>
    /// Asks how new types made from a family type are named.
    /// </summary>
    public interface ITypeNamingController
    {
        NewTypeNaming ShowForm(FamilySymbol fs);
    }
}
