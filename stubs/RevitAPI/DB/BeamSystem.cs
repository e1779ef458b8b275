// Stand-in for the CAD host's API type BeamSystem.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class BeamSystem : Element
    {
        /// <summary>Stand-in only: settable, the beams' type and the system's outline.</summary>
        public FamilySymbol BeamType { get; set; }
        public CurveArray Profile { get; set; } = new CurveArray();

        private readonly List<ElementId> beamIds = new List<ElementId>();

        /// <summary>Stand-in only: makes the beam system of the beams inside the document.</summary>
        public BeamSystem(Document document, string name, IEnumerable<ElementId> beamIds) : base(document, name, BuiltInCategory.INVALID) { this.beamIds.AddRange(beamIds); }

        public ICollection<ElementId> GetBeamIds() => new List<ElementId>(beamIds);
    }
}
