// Stand-in for the CAD host's API type Dimension.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        /// <summary>Stand-in only: makes the dimension between the references inside the document.</summary>
        public Dimension(Document document, string name, IEnumerable<Reference> references) : base(document, name, BuiltInCategory.INVALID)
        {
            References = new List<Reference>(references);
        }

        public IList<Reference> References { get; }

        /// <summary>The line the dimension is drawn along, and its type.</summary>
        public Curve Curve { get; internal set; }
        public DimensionType DimensionType { get; set; }
    }
}
