/*
 * Declares an empty class with no fields or methods.
 */
#region

using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

#endregion

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class TransformUtilities
    {

    }
}
