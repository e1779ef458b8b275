/*
 * Declares a public class with no members in the MEP utilities namespace.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Utilities;
#endregion //Namespaces
namespace Tallenex.Revit.LE.Extentions.MEP.Utilities
{
    public class UtilitiesMEP
    {
    }
}
