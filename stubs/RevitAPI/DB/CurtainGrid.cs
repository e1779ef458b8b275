// Stand-in for the CAD host's API type CurtainGrid.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>The grid of a curtain wall; curtain walls here have no panels or mullions.</summary>
    public class CurtainGrid
    {
        private CurtainGrid() { }

        public ICollection<ElementId> GetPanelIds() => new List<ElementId>();
        public ICollection<ElementId> GetMullionIds() => new List<ElementId>();
    }
}
