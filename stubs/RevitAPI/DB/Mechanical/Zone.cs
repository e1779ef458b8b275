// Stand-in for the CAD host's API type Zone.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Zone : Element
    {
        /// <summary>Stand-in only: makes the zone inside the document.</summary>
        public Zone(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        private readonly List<Space> spaces = new List<Space>();

        /// <summary>Stand-in only: the zone every space is in until put in another.</summary>
        public bool IsDefaultZone { get; set; }

        public Phase Phase { get; internal set; }

        public SpaceSet Spaces
        {
            get
            {
                SpaceSet set = new SpaceSet();
                foreach (Space space in spaces)
                    set.Insert(space);
                return set;
            }
        }

        public bool AddSpaces(SpaceSet spaces)
        {
            foreach (Space space in spaces)
            {
                space.Zone?.spaces.Remove(space);
                this.spaces.Add(space);
                space.Zone = this;
            }
            return true;
        }

        public bool RemoveSpaces(SpaceSet spaces)
        {
            foreach (Space space in spaces)
            {
                this.spaces.Remove(space);
                if (space.Zone == this)
                    space.Zone = null;
            }
            return true;
        }
    }
}
