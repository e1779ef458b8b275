/*
 * Declares an empty Calculate class with no members or behavior.
 */
namespace Tallenex.Revit.LE.Extentions.Calculate
{
    public class Calculate
    {
    }
}
