// Stand-in for the CAD host's API type MEPCurve.
namespace Autodesk.Revit.DB
{
    /// <summary>A pipe, duct or tray along its location curve; connectors are not modelled here, so
    /// it has none and belongs to no system.</summary>
    public class MEPCurve : Element
    {
        /// <summary>Stand-in only: makes the curve element inside the document, in the category.</summary>
        public MEPCurve(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
        public MEPSystem MEPSystem => null;
        public double Diameter => LookupParameter("Diameter")?.AsDouble() ?? 0;

        /// <summary>The level it is placed on.</summary>
        public Level ReferenceLevel
        {
            get { return Document.GetElement(LevelId) as Level; }
            set { LevelId = value.Id; }
        }
    }
}
