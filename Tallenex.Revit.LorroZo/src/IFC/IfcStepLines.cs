/*
 * Declares an empty internal class with no members or behaviour.
 */
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.IFC
{
    internal class IfcStepLines
    {

    }
}
