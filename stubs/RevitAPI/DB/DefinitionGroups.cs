// Stand-in for the CAD host's API type DefinitionGroups.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The groups of a shared-parameter file.</summary>
    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> groups = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file) { this.file = file; }

        public DefinitionGroup this[string name] => groups.FirstOrDefault(g => g.Name == name);

        /// <summary>Adds the group to the file (saved at once).</summary>
        public DefinitionGroup Create(string name)
        {
            DefinitionGroup group = new DefinitionGroup(file, groups.Count + 1, name);
            groups.Add(group);
            file.Save();
            return group;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator() => groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
