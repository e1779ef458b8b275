// Stand-in for the CAD host's API type CylindricalFace.
namespace Autodesk.Revit.DB
{
    /// <summary>A face on a cylinder; solids here have flat faces only, so none is ever made.</summary>
    public abstract class CylindricalFace : Face
    {
    }
}
