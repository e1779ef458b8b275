// Stand-in for the CAD host's API type DefinitionFile.
namespace Autodesk.Revit.DB
{
    /// <summary>A shared-parameter file.</summary>
    public class DefinitionFile
    {
    }
}
