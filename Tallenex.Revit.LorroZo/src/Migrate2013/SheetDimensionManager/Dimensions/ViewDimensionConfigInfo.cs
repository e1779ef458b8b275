/*
 * Stores a view's assembly view type, starting at AssemblyViewType.Invalid, which
 * ViewTypeAbstarctUtilities.GetViewPosition maps to TopBottom.
 */
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Dimensions
{

    public class ViewDimensionConfigInfo
    {
        private AssemblyViewType _assViewType = AssemblyViewType.Invalid;
        /// <summary>
        /// Тип вида сборки
        /// </summary>
        public AssemblyViewType AssViewType
        {
            get
            {
                return _assViewType;
            }
            set
            {
                _assViewType = value;
            }
        }


        private ViewTypeAbstarct _viewTypeByPosition;


    }
}
