// Stand-in for the CAD host's API type BeamSystem.
namespace Autodesk.Revit.DB
{
    public class BeamSystem : Element
    {
        /// <summary>Stand-in only: makes the beam system inside the document.</summary>
        public BeamSystem(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
