// Stand-in for the CAD host's API type Definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The parameter definitions of a group of a shared-parameter file.</summary>
    public class Definitions : IEnumerable<Definition>
    {
        private readonly DefinitionFile file;
        private readonly DefinitionGroup group;
        internal readonly List<ExternalDefinition> items = new List<ExternalDefinition>();

        internal Definitions(DefinitionFile file, DefinitionGroup group)
        {
            this.file = file;
            this.group = group;
        }

        public Definition this[string name] => items.FirstOrDefault(d => d.Name == name);

        /// <summary>Older API: adds a definition with a new GUID to the file (saved at once).</summary>
        public Definition Create(string name, ParameterType parameterType, bool visible)
        {
            ExternalDefinition definition = new ExternalDefinition(name, Guid.NewGuid(), parameterType, visible, group);
            items.Add(definition);
            file.Save();
            return definition;
        }

        public IEnumerator<Definition> GetEnumerator() => items.Cast<Definition>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
