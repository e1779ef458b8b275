/*
 * Treats two Revit parameters as equal when their definition names match; a null name hashes to
 * zero.
 */
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
    public class RevitParamNameComparer : IEqualityComparer<Parameter>
    {
        public bool Equals(Parameter x, Parameter y)
        {
            return x.Definition.Name == y.Definition.Name;
        }

        public int GetHashCode(Parameter obj)
        {
            return obj.Definition.Name?.GetHashCode() ?? 0;
        }
    }
}
