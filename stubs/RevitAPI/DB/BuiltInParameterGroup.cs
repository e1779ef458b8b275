// Stand-in for the CAD host's API type BuiltInParameterGroup (older API).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameterGroup { INVALID = -1, PG_IDENTITY_DATA = -5000100, PG_TEMPERATURE = -5000101, PG_DATA = -5000103 }
}
