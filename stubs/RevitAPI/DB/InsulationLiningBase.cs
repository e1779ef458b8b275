// Stand-in for the CAD host's API type InsulationLiningBase.
namespace Autodesk.Revit.DB
{
    /// <summary>Insulation or lining on a duct or pipe.</summary>
    public class InsulationLiningBase : Element
    {
        /// <summary>Stand-in only: makes the insulation of the host inside the document.</summary>
        public InsulationLiningBase(Document document, string name, ElementId hostElementId) : base(document, name, BuiltInCategory.INVALID) { HostElementId = hostElementId; }

        public ElementId HostElementId { get; }
    }
}
