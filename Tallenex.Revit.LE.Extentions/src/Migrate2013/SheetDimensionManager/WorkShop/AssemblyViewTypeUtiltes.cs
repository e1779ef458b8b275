/*
 * Classifies assembly view types. IsSheetingView returns true for plan sheeting, plan detail,
 * elevation sheeting and elevation top views, and false for every other type.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
   public static class AssemblyViewTypeUtiltes
    {
       public static bool IsSheetingView(AssemblyViewType viewType)
       {
           try
           {
               // The four cases fall through to one shared return, and unmatched types leave the
               // switch.
               switch (viewType)
               {
                   case AssemblyViewType.PlanSheeting:
                   case AssemblyViewType.PlanDetail:

                   case AssemblyViewType.ElevationSheeting:
                   case AssemblyViewType.ElevationTop:
                       return true;
               }
           }
           catch
           {
           }
           return false;
       }
    }
}
