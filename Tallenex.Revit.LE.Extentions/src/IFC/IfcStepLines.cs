/*
 * Declares an internal class IfcStepLines that has no members.
 */
namespace Tallenex.Revit.LE.Extentions.IFC
{
    class IfcStepLines
    {
    }
}
