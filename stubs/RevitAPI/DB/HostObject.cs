// Stand-in for the CAD host's API type HostObject.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>An element that can host others (walls, floors, roofs).</summary>
    public class HostObject : Element
    {
        /// <summary>Stand-in only: makes the host inside the document, in the category.</summary>
        public HostObject(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>The family instances and openings this element hosts.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
            => Document.Elements.Where(e => (e as FamilyInstance)?.Host == this || (e as Opening)?.Host == this).Select(e => e.Id).ToList();
    }
}
