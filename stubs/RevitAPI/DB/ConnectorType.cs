// Stand-in for the CAD host's API type ConnectorType.
namespace Autodesk.Revit.DB
{
    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Reference = 128, Logical = 256 }
}
