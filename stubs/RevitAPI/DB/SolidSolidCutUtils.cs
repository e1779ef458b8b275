// Stand-in for the CAD host's API type SolidSolidCutUtils.
namespace Autodesk.Revit.DB
{
    /// <summary>Solids cutting solids is left to the real host: no element may cut another here.</summary>
    public static class SolidSolidCutUtils
    {
        public static bool CanElementCutElement(Element cuttingElement, Element cutElement, out CutFailureReason reason)
        {
            reason = CutFailureReason.CutNotAllowedByElementType;
            return false;
        }

        public static bool IsAllowedForSolidCut(Element element) => false;
    }
}
