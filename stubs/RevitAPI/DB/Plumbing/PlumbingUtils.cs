// Stand-in for the CAD host's API type PlumbingUtils.
namespace Autodesk.Revit.DB.Plumbing
{
    /// <summary>Joins pipe placeholders; the fittings between them are the host's to make, so here
    /// given connectors are only joined to each other, and placeholders given by id are not.</summary>
    public static class PlumbingUtils
    {
        public static bool ConnectPipePlaceholdersAtTee(Document document, Connector connector1, Connector connector2, Connector connector3) => Join(connector1, connector2, connector3);
        public static bool ConnectPipePlaceholdersAtCross(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4) => Join(connector1, connector2, connector3, connector4);
        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId id1, ElementId id2, ElementId id3) => false;
        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId id1, ElementId id2) => false;

        private static bool Join(params Connector[] connectors)
        {
            for (int i = 0; i < connectors.Length; i++)
                for (int j = i + 1; j < connectors.Length; j++)
                    connectors[i].ConnectTo(connectors[j]);
            return true;
        }
    }
}
