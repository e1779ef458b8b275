// Stand-in for the CAD host's API type Reference.
namespace Autodesk.Revit.DB
{
    /// <summary>A reference to an element.</summary>
    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }

        public ElementId ElementId { get; }
    }
}
