/*
 * Empty class with only a parameterless constructor.
 */
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Interface.Sheduler;

namespace Tallenex.Revit.LorroZo.Common.FormulaCalculator
{
    public class Variable
    {

        public Variable()
        {

        }
    }
}
