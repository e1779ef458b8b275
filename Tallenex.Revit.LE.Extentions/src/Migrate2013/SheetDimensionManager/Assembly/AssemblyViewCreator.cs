/*
 * Creates Revit assembly views for a list of assemblies from a view configuration.
 * CreateAllAssemblyViews loops over every assembly and every enabled config item. For each pair,
 * CreateView picks the AssemblyViewUtils call that matches the item's AssemblieViewType, and the
 * new view is handed back to the item. Revit only creates elements inside an open transaction, so
 * the caller has to provide one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly
{
    /// <summary>
    /// Makes the views of assemblies that the view configuration asks for.
    /// </summary>
    public static class AssemblyViewCreator
    {
        /// <summary>
        /// For each assembly, each configured view is made and set up by its item (scale, name,
        /// detail, view kind, template); the item keeps the view it made last. Kinds the host
        /// cannot make for an assembly are skipped.
        /// </summary>
        public static void CreateAllAssemblyViews(Document doc, List<ElementId> assemblyIds, AssemblyViewConfig config)
        {
            foreach (ElementId id in assemblyIds)
            {
                // Null items and items with CreateView false are filtered out again for each
                // assembly. With three assemblies and two enabled items, up to six views are made.
                foreach (AssemblyViewConfigItem item in config.AssemblyViewConfigItems.Where(i => i != null && i.CreateView))
                {
                    View view = CreateView(doc, id, item);
                    // A null view comes from the default branch of CreateView. The item is then
                    // left untouched for this assembly.
                    if (view != null)
                    {
                        item.SetViewByConfig(view);
                        item.CreatedView = view;
                    }
                }
            }
        }

        private static View CreateView(Document doc, ElementId id, AssemblyViewConfigItem item)
        {
            switch (item.AssemblieViewType)
            {
                // Both kinds get the same 3D orthographic assembly view here.
                case AssemblyViewType.TreeDOrtho:
                case AssemblyViewType.Isometric:
                    return AssemblyViewUtils.Create3DOrthographic(doc, id);
                case AssemblyViewType.ElevationTop:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.ElevationTop);
                // PlanDetail maps to the horizontal detail orientation. The elevation and section
                // kinds below map to the orientation of the same name.
                case AssemblyViewType.PlanDetail:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.HorizontalDetail);
                case AssemblyViewType.ElevationFront:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.ElevationFront);
                case AssemblyViewType.ElevationBack:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.ElevationBack);
                case AssemblyViewType.ElevationRight:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.ElevationRight);
                case AssemblyViewType.DetailSectionA:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.DetailSectionA);
                case AssemblyViewType.DetailSectionB:
                    return AssemblyViewUtils.CreateDetailSection(doc, id, AssemblyDetailViewOrientation.DetailSectionB);
                case AssemblyViewType.SchedulePartList:
                    return AssemblyViewUtils.CreatePartList(doc, id);
                case AssemblyViewType.ScheduleMaterialakeoff:
                    return AssemblyViewUtils.CreateMaterialTakeoff(doc, id);
                case AssemblyViewType.Sheet:
                    // Only an AssemblyViewSheetConfigItem supplies a title block id. Any other
                    // item with kind Sheet passes InvalidElementId.
                    AssemblyViewSheetConfigItem sheetItem = item as AssemblyViewSheetConfigItem;
                    return AssemblyViewUtils.CreateSheet(doc, id, sheetItem != null ? sheetItem.GetTitleBlockId(doc) : ElementId.InvalidElementId);
                // Every kind without a case above, such as Perspective or Plan, makes no view and
                // is skipped by the caller.
                default:
                    return null;
            }
        }
    }
}
