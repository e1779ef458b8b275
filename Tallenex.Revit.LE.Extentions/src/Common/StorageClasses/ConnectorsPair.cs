using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    /// <summary>
    /// Two connectors that are (or were) connected to each other.
    /// </summary>
    public class ConnectorsPair
    {
        public Connector Connector1;
        public Connector Connector2;

        public ConnectorsPair(Connector connector1, Connector connector2)
        {
            Connector1 = connector1;
            Connector2 = connector2;
        }
    }
}
