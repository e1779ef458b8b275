// Stand-in for the CAD host's API type ParameterSet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>The parameters of an element.</summary>
    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> parameters;

        internal ParameterSet(IEnumerable<Parameter> parameters) { this.parameters = new List<Parameter>(parameters); }

        public int Size => parameters.Count;

        public IEnumerator<Parameter> GetEnumerator() => parameters.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
