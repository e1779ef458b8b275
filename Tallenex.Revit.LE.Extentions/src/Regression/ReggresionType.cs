/*
 * Declares an empty public class with no fields or methods.
 */
#region


#endregion

namespace Tallenex.Revit.LE.Extentions.Regression
{
    public class ReggresionType
    {
    }
}
