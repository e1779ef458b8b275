/*
 * Declares an empty Variable class with only a parameterless constructor and no state.
 */
namespace Tallenex.Revit.LE.Extentions.Common.FormulaCalculator
{
    public class Variable
    {
        public Variable()
        {

        }
    }
}
