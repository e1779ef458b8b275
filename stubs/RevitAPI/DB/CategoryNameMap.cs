// Stand-in for the CAD host's API type CategoryNameMap.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Categories by name.</summary>
    public class CategoryNameMap : IEnumerable
    {
        /// <summary>
        /// A plain list here with no lookup by name, unlike the host's name-keyed map.
        /// </summary>
        private readonly List<Category> categories = new List<Category>();

        public int Size => categories.Count;
        public IEnumerator GetEnumerator() => categories.GetEnumerator();
        public bool Contains(string name) => categories.Exists(c => c.Name == name);
        internal void Insert(Category category) => categories.Add(category);
    }
}
