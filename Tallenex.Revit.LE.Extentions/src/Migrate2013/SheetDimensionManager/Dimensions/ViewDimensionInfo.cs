/*
 * Groups the detailed assembly view types into three broad view positions and defines a small
 * holder for a view's assembly type. The mapping is a pure switch with no state, while the holder
 * only carries a value that starts as Invalid.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Forms.RP;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions
{
    /// <summary>
    /// Used to map view types
    /// </summary>
    public static class ViewTypeAbstarctUtilities
    {
        /// <summary>
        /// Several members share one result, e.g. BackExploded and IsolatedView both give
        /// FrontBack, and Perspective gives TopBottom, so callers that need the exact view type
        /// must keep the original value.
        /// </summary>
        public static ViewTypeAbstarct GetViewPosition(AssemblyViewType assViewType)
        {
            AssemblyViewType viewType = assViewType;
            switch (viewType)
            {
                case AssemblyViewType.TopUnexploded:
                case AssemblyViewType.BottomUnexploded:
                case AssemblyViewType.Perspective:
                    return ViewTypeAbstarct.TopBottom;
                case AssemblyViewType.FrontExploded:
                case AssemblyViewType.FrontUnexploded:
                case AssemblyViewType.BackUnexploded:
                case AssemblyViewType.BackExploded:
                case AssemblyViewType.IsolatedView:
                    return ViewTypeAbstarct.FrontBack;
                case AssemblyViewType.LeftExploded:
                case AssemblyViewType.LeftUnexploded:
                case AssemblyViewType.RightUnexploded:
                    return ViewTypeAbstarct.LeftRight;
                // Any value not listed above, including Invalid, falls through to TopBottom, so an
                // unset view type is treated like a top or bottom view.
                default:
                    break;
            }
            return ViewTypeAbstarct.TopBottom;
        }
    }

    /// <summary>
    /// Used to gather unique configuration info for dimensions
    /// </summary>
    public class ViewDimensionConfigInfo
    {
        private ViewTypeAbstarct _viewTypeByPosition;

        public AssemblyViewType AssViewType
        {
            get { return _assViewType; }
            set { _assViewType = value; }
        }
        /// <summary>
        /// Stays Invalid until assigned, the same value GetAssemblyViewType returns for a view with
        /// no stored type.
        /// </summary>
        private AssemblyViewType _assViewType = AssemblyViewType.Invalid;

        public ViewDimensionConfigInfo()
        {
        }
    }
}
