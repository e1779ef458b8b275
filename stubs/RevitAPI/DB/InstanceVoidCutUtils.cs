// Stand-in for the CAD host's API type InstanceVoidCutUtils.
namespace Autodesk.Revit.DB
{
    /// <summary>Families here carry no voids, so nothing cuts with one.</summary>
    public static class InstanceVoidCutUtils
    {
        public static bool CanBeCutWithVoid(Element element) => false;
        public static bool IsVoidInstanceCuttingElement(Element element) => false;
    }
}
