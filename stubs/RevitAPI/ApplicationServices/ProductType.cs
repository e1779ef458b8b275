// Stand-in for the CAD host's API type ProductType.
namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>Which edition of the host runs; the stand-in is none of them.</summary>
    public enum ProductType { Unknown = 0, Revit, MEP }
}
