// Stand-in for the CAD host's API type ConnectorSet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorSet : IEnumerable
    {
        internal readonly List<Connector> connectors = new List<Connector>();

        public int Size => connectors.Count;
        public IEnumerator GetEnumerator() => connectors.GetEnumerator();
    }
}
