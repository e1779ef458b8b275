/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace Tallenex.Revit.LE.Extentions.Forms
{
    class Class1
    {
    }
}
