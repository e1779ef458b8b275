// Stand-in for the CAD host's API type Polyloop.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A closed polygon given by its points.</summary>
    public class Polyloop
    {
        private readonly List<XYZ> points;

        /// <summary>Stand-in only: the polygon through the points.</summary>
        public Polyloop(IEnumerable<XYZ> points) { this.points = new List<XYZ>(points); }

        public IList<XYZ> GetPoints() => new List<XYZ>(points);
    }
}
