// Stand-in for the CAD host's API type Mechanical.SpaceSet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Mechanical
{
    public class SpaceSet : IEnumerable<Space>
    {
        private readonly List<Space> spaces = new List<Space>();

        public int Size => spaces.Count;
        public bool IsEmpty => spaces.Count == 0;

        public bool Insert(Space space)
        {
            if (spaces.Contains(space))
                return false;
            spaces.Add(space);
            return true;
        }

        public bool Contains(Space space) => spaces.Contains(space);
        public IEnumerator<Space> GetEnumerator() => spaces.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
