// Stand-in for the CAD host's API type Reference.
namespace Autodesk.Revit.DB
{
    /// <summary>A reference to an element.</summary>
    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }

        /// <summary>Stand-in only: the element picked at the point.</summary>
        public Reference(Element element, XYZ globalPoint) : this(element) { GlobalPoint = globalPoint; }

        /// <summary>Stand-in only: a reference to a face or edge; it names its element once the
        /// element is given the geometry.</summary>
        internal Reference(GeometryObject target)
        {
            Target = target;
            ElementId = ElementId.InvalidElementId;
            number = ++count;
        }

        private static int count;
        private readonly int number;
        internal GeometryObject Target { get; }

        public ElementId ElementId { get; internal set; }

        /// <summary>References here point into the document itself, not into a link.</summary>
        public ElementId LinkedElementId => ElementId.InvalidElementId;
        public Reference CreateReferenceInLink() => this;

        /// <summary>The element's unique id, and for a face or edge its number.</summary>
        public string ConvertToStableRepresentation(Document document)
        {
            string uniqueId = document.GetElement(ElementId)?.UniqueId ?? "";
            return Target == null ? uniqueId : uniqueId + ":" + number;
        }

        /// <summary>The picked point; nothing is picked here.</summary>
        /// <summary>Where the user clicked; null for references not made by a pick.</summary>
        public XYZ GlobalPoint { get; }
    }
}
