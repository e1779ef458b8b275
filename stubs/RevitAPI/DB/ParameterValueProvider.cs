// Stand-in for the CAD host's API type ParameterValueProvider.
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Reads the value of the parameter with the id from an element.</summary>
    public class ParameterValueProvider
    {
        private readonly ElementId parameter;

        public ParameterValueProvider(ElementId parameter) { this.parameter = parameter; }

        internal string GetString(Element element) => element.Parameters.FirstOrDefault(p => p.Id == parameter)?.AsString();
    }
}
