/*
 * Maps each AssemblyViewType to one ViewTypeAbstarct. Key sign and package-area views map to
 * TopBottom. Estimator front, acad and wall detail front, back and internal views map to
 * FrontBack. Estimator side and wall detail left and right views map to LeftRight.
 */
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Dimensions
{

    public static class ViewTypeAbstarctUtilities
    {
        public static ViewTypeAbstarct GetViewPosition(AssemblyViewType assViewType)
        {
            switch (assViewType)
            {
                case AssemblyViewType.KeySignFront:
                case AssemblyViewType.KeySignTop:
                case AssemblyViewType.DetailByPackageArea:
                    return ViewTypeAbstarct.TopBottom;
                case AssemblyViewType.EstimatorFront:
                case AssemblyViewType.AcadView:
                case AssemblyViewType.WallDetailFront:
                case AssemblyViewType.WallDetailBack:
                case AssemblyViewType.WallDetailInternal:
                    return ViewTypeAbstarct.FrontBack;
                case AssemblyViewType.EstimatorSide:
                case AssemblyViewType.WallDetailLeft:
                case AssemblyViewType.WallDetailRight:
                    return ViewTypeAbstarct.LeftRight;
                // Invalid, the isometric types and the other types listed here share the default
                // branch, so any value not named above also gets TopBottom.
                case AssemblyViewType.Invalid:
                case AssemblyViewType.EstimatorIsometric:
                case AssemblyViewType.Isometric:
                case AssemblyViewType.AnyExistingViewToAssembly:
                case AssemblyViewType.RCPFromInstallationPlan:
                default:
                    return ViewTypeAbstarct.TopBottom;
            }
        }
    }
}
