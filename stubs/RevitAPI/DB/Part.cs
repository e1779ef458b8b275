// Stand-in for the CAD host's API type Part.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A piece an element was divided into.</summary>
    public class Part : Element
    {
        private readonly List<LinkElementId> sources;

        /// <summary>Stand-in only: makes the part of the source element inside its document.</summary>
        public Part(Element source) : base(source.Document, "Part", BuiltInCategory.OST_Parts)
        {
            sources = new List<LinkElementId> { new LinkElementId(source.Id) };
        }

        public ICollection<LinkElementId> GetSourceElementIds() => new List<LinkElementId>(sources);
    }
}
