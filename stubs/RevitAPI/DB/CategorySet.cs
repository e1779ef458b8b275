// Stand-in for the CAD host's API type CategorySet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> categories = new List<Category>();

        public int Size => categories.Count;
        public bool IsEmpty => categories.Count == 0;
        public bool Contains(Category category) => categories.Contains(category);

        /// <summary>Adds the category unless it is already in the set.</summary>
        public bool Insert(Category category)
        {
            if (categories.Contains(category))
                return false;
            categories.Add(category);
            return true;
        }

        public IEnumerator<Category> GetEnumerator() => categories.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
